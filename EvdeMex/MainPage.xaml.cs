/*
 * Signs a user in and loads the shop catalogue. A button click runs CheckAppStatus, which asks the
 * web service whether the app may be used. If it may, Sign_in_WS fetches the account by the
 * entered id and checks the password, and fillupproductlist_WS loads products and banners and
 * opens FlyoutPage1. connectDB and fillupproductlist fill the same static App.fbo and App.products
 * straight from SQL tables instead. All results are passed on through static App members rather
 * than return values.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using Acr.UserDialogs;

namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        int count = 0;
        public MainPage()
        {            
            InitializeComponent();
        }

        /// <summary>
        /// Every exception from the chain ends here, including HttpRequestException let through by
        /// the filter in Sign_in_WS, and shows one generic retry message. Clearing lblerror first
        /// keeps an earlier error from lingering.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            try  { lblerror.Text = ""; await CheckAppStatus(); }  catch (Exception ex) { lblerror.Text = "請稍後再試!"; }
        }

        private void connectDB()
        {
            using (SqlConnection connection = new SqlConnection("data source=db.example;initial catalog=FLPNDP;user id=sa;password=<password>;Connect Timeout=60"))
            {
                connection.Open();
                using (SqlCommand cmd = new SqlCommand("select  * from tblappliciant where dist_id=@dist_id", connection))
                {
                    // A null id is sent as DBNull. Under SQL's default null comparison, dist_id =
                    // NULL matches no row.
                    cmd.Parameters.AddWithValue("@dist_id", (object)fboid.Text ?? DBNull.Value);

                    using (SqlDataReader r = cmd.ExecuteReader())
                    {
                        // Each matching row replaces App.fbo, so the last row wins. No rows leaves
                        // App.fbo as it was.
                        while (r.Read())
                        {
                            App.fbo = new FBOModel();
                            App.fbo.FBO_id = r["dist_id"].ToString();
                            App.fbo.Name = r["name"].ToString();
                            App.fbo.Level = r["DistLevel"].ToString();
                            App.fbo.NCP = r["NDP"].ToString();

                            // Level maps to a label and a discount rate, e.g. "4" gives 0.13.
                            // Levels outside "1" to "5" leave LevelString and discount unset here.
                            if (App.fbo.Level == "1")
                            {
                                App.fbo.LevelString = "特選顧客";
                                App.fbo.discount = 0.00;
                            }
                            else if (App.fbo.Level == "2")
                            {
                                App.fbo.LevelString = "助理主管";
                                App.fbo.discount = 0.00;
                            }
                            else if (App.fbo.Level == "3")
                            {
                                App.fbo.LevelString = "主管";
                                App.fbo.discount = 0.08;
                            }
                            else if (App.fbo.Level == "4")
                            {
                                App.fbo.LevelString = "助理經理";
                                App.fbo.discount = 0.13;
                            }
                            else if (App.fbo.Level == "5")
                            {
                                App.fbo.LevelString = "經理";
                                App.fbo.discount = 0.18;
                            }
                        }
                    }
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Adds every row with show='Y' without clearing App.products, so repeated calls append.
        /// ncp "Y" takes ND_PRICE as memberPrice, any other value takes DIST_PRICE. A null price
        /// column makes Convert.ToDecimal throw.
        /// </summary>
        private void fillupproductlist(string ncp)
        {
            using (SqlConnection connection = new SqlConnection("data source=db.example;initial catalog=FLPNDP;user id=sa;password=<password>;Connect Timeout=60"))
            {
                connection.Open();
                using (SqlCommand cmd = new SqlCommand("select  * from tbl_app_product where show='Y'", connection))
                {

                    using (SqlDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            if (ncp == "Y")
                            {
                                App.products.Add(new ProductModel { Name = r["CDESCN"].ToString(), ListPrice = Convert.ToDecimal(r["SALE_PRICE"]), memberPrice = Convert.ToDecimal(r["ND_PRICE"]), CC = Convert.ToDecimal(r["CASE_CC"]), Image = "http://shop.example/app/FP/" + r["image"].ToString(), prod_id = Convert.ToInt32(r["prod_id"]), ProductCategory = Convert.ToInt16(r["ProductCategory"]), home = Convert.ToInt16(r["home"]) });
                            }
                            else
                            {
                                App.products.Add(new ProductModel { Name = r["CDESCN"].ToString(), ListPrice = Convert.ToDecimal(r["SALE_PRICE"]), memberPrice = Convert.ToDecimal(r["DIST_PRICE"]), CC = Convert.ToDecimal(r["CASE_CC"]), Image = "http://shop.example/app/FP/" + r["image"].ToString(), prod_id = Convert.ToInt32(r["prod_id"]), ProductCategory = Convert.ToInt16(r["ProductCategory"]), home = Convert.ToInt16(r["home"]) });
                            }
                        }
                    }
                }
                connection.Close();
            }            
        }

        /// <summary>
        /// The ncp flag is passed to the service, so the server chooses the price column. Both
        /// collections are cleared only after the product response arrives. If the banner request
        /// then fails, products stay filled, banners stay empty, and the exception propagates.
        /// </summary>
        private async Task fillupproductlist_WS(string ncp)
        {

            //First declare a client variable
            var client = new HttpClient();

            //Get the data from the URL
            var results = await client.GetStringAsync(App.url + @"api/product?ncp=" + ncp);


            //Deserialize the results from JSON to C#
            var products = JsonConvert.DeserializeObject<List<ProductModel>>(results);

            //Add the results to our ObservableCollection
            App.products.Clear();
            App.banners.Clear();
            foreach (var i in products)
            {
                App.products.Add(i);
            }

            var results1 = await client.GetStringAsync(App.url + @"api/banner");
            var banners = JsonConvert.DeserializeObject<List<BannerModel>>(results1);
            foreach (var i in banners)
            {
                App.banners.Add(i);
            }

            // The flyout page is kept in App.HomePage so other code can reach it after navigation.
            FlyoutPage1 f = new FlyoutPage1();
            App.HomePage = f;
            App.lastpage = 5;
            Navigation.PushAsync(f);

        }

        /// <summary>
        /// The profile GET sits outside the try, so network and HTTP errors go straight to
        /// Button_Clicked. App.ship_addr and App.fbo are reset before any check, so a failed
        /// attempt leaves them empty.
        /// </summary>
        private async Task Sign_in_WS()
        {
            App.ship_addr = new ShippingAddressModel();

            var client = new HttpClient();

            //Get the data from the URL
            var results = await client.GetStringAsync(App.url + @"api/fbo/" + fboid.Text);

            try
            {
                App.fbo = new FBOModel();
                var tmp_fbo = JsonConvert.DeserializeObject<FBOModel>(results);

                // An empty Name does nothing and shows no message. A null result or null Name
                // throws NullReferenceException, which the filter below turns into the id message.
                if (tmp_fbo.Name.Length > 0)
                {
                    App.fbo.Name = tmp_fbo.Name;
                    App.fbo.FBO_id = tmp_fbo.FBO_id;
                    App.fbo.Level = tmp_fbo.Level;
                    App.fbo.NCP = tmp_fbo.NCP;
                    App.fbo.LevelString = tmp_fbo.LevelString;

                    //update discount rate
                    if (App.fbo.Level == "1")
                    {
                        App.fbo.discount = 0.00;
                    }
                    else if (App.fbo.Level == "2")
                    {
                        App.fbo.discount = 0.00;
                    }
                    else if (App.fbo.Level == "3")
                    {
                        App.fbo.discount = 0.08;
                    }
                    else if (App.fbo.Level == "4")
                    {
                        App.fbo.discount = 0.13;
                    }
                    else if (App.fbo.Level == "5")
                    {
                        App.fbo.discount = 0.18;
                    }

                    //valide the password
                    if (txtpassword.Text != tmp_fbo.password)
                    {
                        lblerror.Text = "密碼錯誤,請重試 ";
                        return;
                    }

                    await fillupproductlist_WS(tmp_fbo.NCP);
                }
            }
            catch (Exception ex) when (!(ex is HttpRequestException))
            {
                lblerror.Text = "FBO 號碼不正確或尚未註冊,請重試 ";
            }
        }


        /// <summary>
        /// Gates sign-in. Only status "N" continues; any other status shows the server's message.
        /// </summary>
        private async Task<bool> CheckAppStatus()
        {
            var client = new HttpClient();

            var results = await client.GetStringAsync(App.url + @"api/appstatus");
            var tmp_appstatus = JsonConvert.DeserializeObject<AppStatusModel>(results);

            if (tmp_appstatus.app_status != "N")
            {
                lblerror.Text = tmp_appstatus.app_status_message;
                return false;
            }           

            // For example, with min_app_ver 3 and App.app_ver 2, the user is asked to update and
            // sign-in stops.
            if (tmp_appstatus.min_app_ver > App.app_ver)
            {
                UserDialogs.Instance.Alert("請更新應用程序", "注意");
                return false;
            }

            // Stored before sign-in, so it is kept even if sign-in fails.
            App.pricelist_ver = tmp_appstatus.pricelist_ver;

            await Sign_in_WS();

            return true;
        }
    }
}
