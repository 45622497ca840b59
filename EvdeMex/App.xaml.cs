/*
 * Holds the app's shared state in static fields that any page can read or write, and starts the
 * app on a navigation stack rooted at MainPage. The constructor fills the product, order-line and
 * banner collections and sets the version before it builds the first page, so that page finds them
 * non-null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;

namespace EvdeMex
{
    public partial class App : Application
    {

        public static FBOModel fbo;
        public static ShippingAddressModel ship_addr;
        /// <summary>
        /// These static collections stay null until an App is constructed.
        /// </summary>
        public static ObservableCollection<OrderDetailModel> orderdetail { get; set; }
        public static List<BannerModel> banners;

        public static ObservableCollection<ProductModel> products { get; set; }

        /// <summary>
        /// Money amounts use decimal to avoid binary rounding, and each starts at zero.
        /// </summary>
        public static decimal checkoutamount = 0;
        public static decimal after_discount = 0;
        public static decimal transporation_fee = 0;
        public static string result;
        public static string referenceno;
        public static FlyoutPage1 HomePage;

        public static int prod_details_id = 0;
        public static int prod_by_category_id = 0;
        public static int lastpage = 0;
        public static int order_id = 0;
        public static int pricelist_ver = 0;

        public static decimal app_ver = 0;
        

        // Base address of the shop's web API; the phone stand-in points it at its server.
        public static string url = "http://api.example/";
        public static string connstring = "data source=172.23.4.250;initial catalog=FLPNDP;user id=sa;password=<password>;Connect Timeout=60";
        public App()
        {
            InitializeComponent();

            
            products = new ObservableCollection<ProductModel>();
            orderdetail = new ObservableCollection<OrderDetailModel>();
            banners = new List<BannerModel>();
            app_ver = 1.03m;
            // Wrapping the first page in NavigationPage lets later pages be pushed onto a back
            // stack.
            MainPage = new NavigationPage(new MainPage());
            
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
