/*
 * Plain data holder for one banner's address, kept as a string.
 */
namespace EvdeMex
{
    public class BannerModel
    {
        public string banner_url { get; set; }
    }
}
