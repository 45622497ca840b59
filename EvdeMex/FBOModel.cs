/*
 * Plain settable data holder for an FBO record; every property is a string except the numeric
 * discount.
 */
namespace EvdeMex
{
    public class FBOModel
    {
        public string Name { get; set; }
        public string FBO_id { get; set; }
        public string Level { get; set; }

        public string LevelString { get; set; }

        public string NCP { get; set; }
        public double discount { get; set; }

        public string password { get; set; }
    }
}
