/*
 * Plain data holder for an app status, its message, a price list version and a minimum app
 * version.
 */
namespace EvdeMex
{
    public class AppStatusModel
    {
        public string app_status { get; set; }
        public string app_status_message { get; set; }
        public int pricelist_ver { get; set; }
        public decimal min_app_ver { get; set; }
    }
}
