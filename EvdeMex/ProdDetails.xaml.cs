/*
 * Shows one product from App.products, picked by App.prod_details_id, and lets the user add the
 * stepper quantity to the shared cart list App.orderdetail within the product's max_order_qty. The
 * labels are filled in the constructor, and the HTML description is fetched from the web API
 * afterwards. The navigation buttons replace App.HomePage.Detail with a new page instance and set
 * App.lastpage, and the back button reads App.lastpage to pick which page to rebuild.
 */
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Data.SqlClient;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Threading.Tasks;
namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProdDetails : ContentPage
    {
        public int listid;
        /// <summary>
        /// The product on display; it stays a blank ProductModel when no product in App.products
        /// has the requested id.
        /// </summary>
        ProductModel prod;
        string imageurl;
        public ProdDetails()
        {
            InitializeComponent();
            ObservableCollection<ProductModel> products = App.products;
            int prod_id = App.prod_details_id;
            prod = new ProductModel();
            // When nothing matches, FirstOrDefault yields null and IndexOf normally returns -1, so
            // the blank model is kept.
            int index = products.IndexOf(products.Where(X => X.prod_id == prod_id).FirstOrDefault());
            if (index > -1)
            {
                prod = products[index];
            }
            prod_image.Source = prod.Image.ToString();
            imageurl = prod.Image.ToString();
            lblprod_id.Text = "產品編號: " + prod.prod_id.ToString();
            lblprod_name.Text = prod.Name.ToString();
            // The N format uses the current culture's separators and two decimals, e.g. 1234.5
            // becomes 1,234.50.
            prod_listprice.Text = string.Format("零售價格:HK${0:N}", prod.ListPrice);
            prod_memberprice.Text = string.Format("你的價格:HK${0:N}", prod.memberPrice);
            // Case credit always shows three decimals, e.g. 0.5 becomes 0.500.
            prod_cc.Text = string.Format("箱積分:{0:0.000}", prod.CC);
            // Only a stock of exactly zero disables the add button and relabels it as out of
            // stock; a negative stock leaves it enabled.
            if (prod.stock_qty == 0)
            {
                cmd_addtoCart.IsEnabled = false;
                cmd_addtoCart.Text = "缺貨";
            }

            fboname.Text = App.fbo.Name;
            fboid.Text = App.fbo.FBO_id;
            fbolevel.Text = App.fbo.LevelString;

            // This call is not awaited, so the constructor returns and the page shows before the
            // description arrives; prod_desc is filled when the request completes.
            getProddetails_WS();
        }

        private void qty_stepper_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // This handler and order_qty_TextChanged mirror each other. Each one sets the other
            // control only through a change event, so the echo stops once both hold the same
            // value.
            order_qty.Text = qty_stepper.Value.ToString();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// An existing cart line with the same prod_id is increased; otherwise a new line is added.
        /// The limit counts what is already in the cart: with max_order_qty 5 and 3 in the cart,
        /// adding 3 gives 6 and shows the alert, while adding 2 gives 5 and is accepted. A
        /// max_order_qty of 0 or less means no limit.
        /// </summary>
        private void cmd_addtoCart_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (App.orderdetail.IndexOf(App.orderdetail.Where(X => X.prod_id == prod.prod_id).FirstOrDefault()) >= 0)
                {
                    int index = App.orderdetail.IndexOf(App.orderdetail.Where(X => X.prod_id == prod.prod_id).FirstOrDefault());
                    if (App.orderdetail[index].qty + Convert.ToInt32(qty_stepper.Value) > prod.max_order_qty && prod.max_order_qty > 0)
                    {
                        UserDialogs.Instance.Alert("限購" + prod.max_order_qty.ToString() + "件", "注意");
                    }
                    else
                    {
                        // The subtotals are recomputed from the prices and credit stored on the
                        // cart line, not from prod, so they stay consistent with that line's own
                        // unit values.
                        App.orderdetail[index].qty += Convert.ToInt32(qty_stepper.Value);
                        App.orderdetail[index].cc_subtotal = App.orderdetail[index].case_credit * App.orderdetail[index].qty;
                        App.orderdetail[index].dist_price_subtotal = App.orderdetail[index].dist_price * App.orderdetail[index].qty;
                        App.orderdetail[index].sale_price_subtotal = App.orderdetail[index].sale_price * App.orderdetail[index].qty;
                        var toastConfig = new ToastConfig("成功加入購物車!");
                        toastConfig.SetDuration(2000);
                        toastConfig.SetBackgroundColor(Color.DimGray);
                        toastConfig.SetMessageTextColor(Color.FromRgb(255, 198, 0));
                        UserDialogs.Instance.Toast(toastConfig);
                    }
                }
                else
                {
                    if (Convert.ToInt32(qty_stepper.Value) > prod.max_order_qty && prod.max_order_qty > 0)
                    {
                        UserDialogs.Instance.Alert("限購" + prod.max_order_qty.ToString() + "件", "注意");
                    }
                    else
                    {
                        // A new line takes its retail price from ListPrice and both unit_price and
                        // dist_price from memberPrice; each subtotal is that unit value times qty.
                        OrderDetailModel p = new OrderDetailModel();
                        p.prod_id = prod.prod_id;
                        p.sale_price = prod.ListPrice;
                        p.unit_price = prod.memberPrice;
                        p.qty = Convert.ToInt32(qty_stepper.Value);
                        // The name comes from the label, which the constructor set from prod.Name.
                        p.Name = lblprod_name.Text;
                        p.Image = imageurl;
                        p.case_credit = prod.CC;
                        p.cc_subtotal = prod.CC * p.qty;
                        p.dist_price_subtotal = prod.memberPrice * p.qty;
                        p.dist_price = prod.memberPrice;
                        p.case_credit = prod.CC;
                        p.sale_price_subtotal = prod.ListPrice * p.qty;
                        App.orderdetail.Add(p);
                        var toastConfig = new ToastConfig("成功加入購物車!");
                        toastConfig.SetDuration(2000);
                        toastConfig.SetBackgroundColor(Color.DimGray);
                        toastConfig.SetMessageTextColor(Color.FromRgb(255, 198, 0));
                        UserDialogs.Instance.Toast(toastConfig);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private void cmdCart_Clicked(object sender, EventArgs e)
        {
            // Value 7 is the one cmdBack maps to ProdDetails, so the page opened here can route
            // back through App.lastpage. Each navigation builds a fresh page instance.
            App.lastpage = 7;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Cart)));
        }

        private void cmdHome_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 7;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
        }

        void getproductdetailimage(int prod_id)
        {
            using (SqlConnection c = new SqlConnection(App.connstring))
            {
                c.Open();

                using (SqlCommand cmd = new
                SqlCommand("select  * from tbl_app_productdetails where prod_id=@prod_id", c))
                {
                    cmd.Parameters.AddWithValue("@prod_id", prod_id);
                    using (SqlDataReader d = cmd.ExecuteReader())
                    {
                        while (d.Read())
                        {
                            productdetailimage.Children.Add(new Image { Source = "http://fboapps.example/app/PD/" + d["detail_image"].ToString(), VerticalOptions = LayoutOptions.CenterAndExpand });
                        }
                        d.Close();
                    }
                    c.Close();
                }
            }
        }

        private void cmdCategory_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 7;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Category)));
        }

        /// <summary>
        /// App.lastpage values 1 to 9 each rebuild one page; any other value leaves the current
        /// page in place. Most branches then set lastpage to 7, but the branches for 1 and 6 set it
        /// to 1.
        /// </summary>
        private void cmdBack_Clicked(object sender, EventArgs e)
        {
            if (App.lastpage == 1)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Cart)));
            }
            else if (App.lastpage == 2)
            {
                App.lastpage = 7;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Category)));
            }
            else if (App.lastpage == 3)
            {
                App.lastpage = 7;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Checkout)));
            }
            else if (App.lastpage == 4)
            {
                App.lastpage = 7;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
            }
            else if (App.lastpage == 5)
            {
                App.lastpage = 7;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPage)));
            }
            else if (App.lastpage == 6)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Payment)));
            }
            else if (App.lastpage == 7)
            {
                App.lastpage = 7;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProdDetails)));

            }
            else if (App.lastpage == 8)
            {
                App.lastpage = 7;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProductByCategory)));
            }
            else if (App.lastpage == 9)
            {
                App.lastpage = 7;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(PurchaseResult)));
            }
        }

        /// <summary>
        /// Sends a GET to App.url plus api/proddetails/ and the product id. The body is a JSON
        /// string literal, so DeserializeObject&lt;string&gt; strips the quotes and escapes to give
        /// raw HTML for the WebView.
        /// </summary>
        async Task getProddetails_WS()
        {
            HttpClient client = new HttpClient();
            var content = await client.GetStringAsync(App.url + "api/proddetails/" + prod.prod_id.ToString());
            string c = JsonConvert.DeserializeObject<string>(content);
            HtmlWebViewSource source = new HtmlWebViewSource();
            source.Html = c;
            prod_desc.Source = source;
        }

        /// <summary>
        /// The hardware back button always goes to Home, whatever App.lastpage holds. Returning
        /// true stops the platform's default back handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
            return true;
        }

        private void order_qty_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int qty;
                // Empty or non-numeric text is ignored and leaves the stepper unchanged. A number
                // outside the stepper's Minimum and Maximum is clamped by the Stepper, and the
                // clamped value is then written back to the entry through ValueChanged.
                if (int.TryParse(e.NewTextValue, out qty))
                {
                    qty_stepper.Value = qty;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
