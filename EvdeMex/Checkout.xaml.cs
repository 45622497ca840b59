/*
 * Runs the checkout page. The user picks store pickup, a saved address or a new address, and that
 * choice sets the shipping fee and the totals shown, all held in static App fields. Saved
 * addresses come from the web API into shipaddresses, which backs lstView; the two pickup centres
 * are built in the constructor. Pressing pay copies the chosen address into App.ship_addr.
 * CheckAppStatus then asks the server whether ordering is allowed, and if so SubmitOrder posts the
 * cart and the page moves to payment. Navigation handlers record page code 3 in App.lastpage
 * before switching pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Data.SqlClient;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Checkout : ContentPage
    {
        /// <summary>
        /// Saved delivery addresses for the current distributor, bound to lstView;
        /// delivery_selected_index indexes straight into it, so its order must match the list's
        /// rows.
        /// </summary>
        public ObservableCollection<ShippingAddressModel> shipaddresses { get; set; }
        /// <summary>
        /// Row chosen in lstPickup; -1 means none chosen yet, which cmd_Pay rejects.
        /// </summary>
        int pickup_selected_index = -1;
        /// <summary>
        /// Row chosen in lstView; -1 means none chosen yet, which cmd_Pay rejects.
        /// </summary>
        int delivery_selected_index = -1;
        /// <summary>
        /// Last highlighted cell, kept so the next tap can reset its background.
        /// </summary>
        ViewCell lastCell;
        public Checkout()
        {
            InitializeComponent();

            // The order of these two entries matters: cmd_Pay treats pickup index 0 as the first
            // name and any other index as the second, and writes the same text into Addr1.
            ObservableCollection<CenterModel> list = new ObservableCollection<CenterModel>();
            list.Add(new CenterModel() { Center = "尖沙咀購貨中心" });
            list.Add(new CenterModel() { Center = "元朗購貨中心" });
            
            lstPickup.ItemsSource = list;

            //totalpaymenttextoutput
            lbl_total_discount.Text = "折扣後: $" + string.Format("{0:N}", App.after_discount);
            // The N format gives thousands separators and two decimals in the current culture,
            // e.g. 1234.5 shows as 1,234.50 in en-US.
            lbl_transporations.Text = "運費: $" + string.Format("{0:N}", App.transporation_fee);
            lbl_grand_total.Text = "總金額: $" + string.Format("{0:N}", App.checkoutamount);

            try
            {
                // The collection must exist before fillshipaddress_WS appends to it.
                shipaddresses = new ObservableCollection<ShippingAddressModel>();
                // The returned task is not awaited, so the constructor finishes first and the list
                // fills when the response arrives.
                fillshipaddress_WS();
            }

            catch (Exception ex)
            {
                txterr.Text = ex.Message.ToString();
            }
        }

        /// <summary>
        /// Pushes Cart onto the navigation stack, unlike the other buttons, which replace
        /// App.HomePage.Detail.
        /// </summary>
        private void cmdCart_Clicked(object sender, EventArgs e)
        {
            // Page code 3 marks Checkout as the page the user came from.
            App.lastpage = 3;
            Navigation.PushAsync(new Cart());
        }

        /// <summary>
        /// Reads tblshippingAddress rows for the logged-in distributor through SqlClient and
        /// appends each one to shipaddresses, so shipaddresses must already be created.
        /// </summary>
        void ConnectDB()
        {
            using (SqlConnection conn = new SqlConnection("data source=203.0.113.10;initial catalog=FLPNDP;user id=sa;password=<DB_PASSWORD>;Connect Timeout=60"))
            {
                conn.Open();

                using (SqlCommand cmd = new SqlCommand("select  * from tblshippingAddress where distid=@distid", conn))
                {
                    cmd.Parameters.AddWithValue("@distid", App.fbo.FBO_id);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            shipaddresses.Add(new ShippingAddressModel { Attn = reader["attn"].ToString(), Tel = reader["tel"].ToString(), Addr1 = reader["addr1"].ToString(), Addr2 = reader["addr2"].ToString(), Addr3 = reader["addr3"].ToString(), rid = Convert.ToInt32(reader["rid"]) });
                        }
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Gives the tapped cell a highlight and clears the previous one. lastCell only moves when
        /// the tapped cell has a View, so a cell without one leaves the old highlight off but still
        /// remembered.
        /// </summary>
        void ViewCell_Tapped(object sender, EventArgs e)
        {
            if (lastCell != null)
            {
                lastCell.View.BackgroundColor = Color.Transparent;
            }
                
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = Color.FromHex("#FFC700");
                lastCell = viewCell;
            }
        }

        private void cmdHome_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 3;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
        }

        /// <summary>
        /// The checks run pickup, then stored address, then new address, so the first checked
        /// option decides the path. Every path fills App.ship_addr before calling CheckAppStatus,
        /// because SubmitOrder reads it.
        /// </summary>
        private async void cmd_Pay_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 3;
            if (chkPickup.IsChecked == false && chkStoredAddr.IsChecked == false && chkNewAddr.IsChecked == false)
            {
                UserDialogs.Instance.Alert("請選擇送貨方式", "注意", null);
            }
            else if (chkPickup.IsChecked == true)
            {
                if (pickup_selected_index < 0)
                {
                    UserDialogs.Instance.Alert("請選擇取貨中心", "注意", null);
                }
                else
                {
                    // Index 0 maps to the first centre added in the constructor; any other index
                    // maps to the second.
                    if (pickup_selected_index == 0)
                    {
                        App.ship_addr.Attn = App.fbo.Name;
                        App.ship_addr.Addr1 = "尖沙咀購貨中心";
                        App.ship_addr.Addr2 = "";
                        App.ship_addr.Addr3 = "";
                        App.ship_addr.Tel = "";
                        App.ship_addr.remarks = txt_remarks.Text;
                    }
                    else
                    {
                        App.ship_addr.Attn = App.fbo.Name;
                        App.ship_addr.Addr1 = "元朗購貨中心";
                        App.ship_addr.Addr2 = "";
                        App.ship_addr.Addr3 = "";
                        App.ship_addr.Tel = "";
                        App.ship_addr.remarks = txt_remarks.Text;
                    }

                    // The pickup path runs a one-second timer alongside the request. appstatus
                    // stays null until CheckAppStatus returns or throws. If the request finishes
                    // after 3.5 s, the tick at 4 s sees a value and hides the spinner. If it never
                    // finishes, ticks 1 to 10 count SecondsElapsed up to 10, and tick 11 hides the
                    // spinner, shows the timeout alert and opens Cart.
                    int SecondsElapsed = 0;
                    int MaxSeconds = 10;
                    bool? appstatus = null;
                    UserDialogs.Instance.ShowLoading("Please Wait");

                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {

                        if (SecondsElapsed < MaxSeconds && appstatus == null)
                        {
                            SecondsElapsed++;
                            return true;
                        }

                        UserDialogs.Instance.HideLoading();
                        if (appstatus == null)
                        {
                            UserDialogs.Instance.Alert("操作超時", "注意", null);
                            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Cart)));
                        }
 
                        // Returning false stops the timer; returning true above keeps it ticking.
                        return false;  
                    });
                    // Any failure in the status check or the order post ends up here. Setting
                    // appstatus to false makes the next tick stop the timer without the timeout
                    // alert.
                    try { appstatus = await CheckAppStatus(); } catch (Exception) { appstatus = false; UserDialogs.Instance.Alert("請稍後再試!", "注意", null); }
                }
            }
            else if (chkStoredAddr.IsChecked == true)
            {
                if (delivery_selected_index < 0)
                {
                    UserDialogs.Instance.Alert("請選擇送貨地址", "注意", null);
                }
                else
                {
                    // This index is valid because shipaddresses is lstView's ItemsSource, so the
                    // selected row and the collection share positions.
                    App.ship_addr.Attn = shipaddresses[delivery_selected_index].Attn;
                    App.ship_addr.Addr1 = shipaddresses[delivery_selected_index].Addr1;
                    App.ship_addr.Addr2 = shipaddresses[delivery_selected_index].Addr2;
                    App.ship_addr.Addr3 = shipaddresses[delivery_selected_index].Addr3;
                    App.ship_addr.Tel = shipaddresses[delivery_selected_index].Tel;
                    App.ship_addr.remarks = txt_remarks.Text;

                    // The Loading handle hides the spinner when the using block ends, after the
                    // awaited call completes.
                    using (UserDialogs.Instance.Loading("請稍候"))
                    {
                        try { await CheckAppStatus(); } catch (Exception) { UserDialogs.Instance.Alert("請稍後再試!", "注意", null); }
                    }
                }
            }
            else if (chkNewAddr.IsChecked == true)
            {
                // All three of address, recipient and phone must be non-empty; remarks is
                // optional.
                if (string.IsNullOrEmpty(txt_addr.Text) || string.IsNullOrEmpty(txt_recepient.Text) || string.IsNullOrEmpty(txt_tel.Text))
                {
                    UserDialogs.Instance.Alert("請填寫地址、電話、收件人", "注意", null);
                }
                else
                {
                    App.ship_addr.Attn = txt_recepient.Text;
                    App.ship_addr.Addr1 = txt_addr.Text;
                    App.ship_addr.Addr2 = "";
                    App.ship_addr.Addr3 = "";
                    App.ship_addr.Tel = txt_tel.Text;
                    App.ship_addr.remarks = txt_remarks.Text;

                    using (UserDialogs.Instance.Loading("請稍候"))
                    {
                        try { await CheckAppStatus(); } catch (Exception) { UserDialogs.Instance.Alert("請稍後再試!", "注意", null); }
                    }
                }
            }
        }

        /// <summary>
        /// Returns to the page named by App.lastpage: 1 Cart, 2 Category, 3 Checkout itself, 4
        /// Home, 5 MainPage, 6 Payment, 7 ProdDetails, 8 ProductByCategory, 9 PurchaseResult. Any
        /// other value does nothing. Every branch then sets the code back to 3.
        /// </summary>
        private void cmdBack_Clicked(object sender, EventArgs e)
        {
            if (App.lastpage == 1)
            {
                App.lastpage = 3;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Cart)));
            }
            else if (App.lastpage == 2)
            {
                App.lastpage = 3;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Category)));
            }
            else if (App.lastpage == 3)
            {
                App.lastpage = 3;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Checkout)));
            }
            else if (App.lastpage == 4)
            {
                App.lastpage = 3;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
            }
            else if (App.lastpage == 5)
            {
                App.lastpage = 3;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPage)));
            }
            else if (App.lastpage == 6)
            {
                App.lastpage = 3;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Payment)));
            }
            else if (App.lastpage == 7)
            {
                App.lastpage = 3;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProdDetails)));
            }
            else if (App.lastpage == 8)
            {
                App.lastpage = 3;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProductByCategory)));
            }
            else if (App.lastpage == 9)
            {
                App.lastpage = 3;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(PurchaseResult)));
            }
        }

        private void cmdCategory_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 3;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Category)));
        }

        /// <summary>
        /// GETs api/Shipaddress for the distributor, copies six fields of each returned item into
        /// new models appended to shipaddresses, and only then binds lstView. Calling it twice
        /// appends the addresses twice.
        /// </summary>
        async Task fillshipaddress_WS()
        {
            HttpClient client = new HttpClient();

            var address = await client.GetStringAsync(App.url + "api/Shipaddress?dist_id=" + App.fbo.FBO_id);

            List<ShippingAddressModel> addresses = JsonConvert.DeserializeObject<List<ShippingAddressModel>>(address);

            foreach (ShippingAddressModel item in addresses)
            {
                shipaddresses.Add(new ShippingAddressModel 
                { 
                    Attn = item.Attn, 
                    Tel = item.Tel, 
                    Addr1 = item.Addr1, 
                    Addr2 = item.Addr2, 
                    Addr3 = item.Addr3, 
                    rid = item.rid 
                });
            }

            lstView.ItemsSource = shipaddresses;
        }

        /// <summary>
        /// Enables only the pickup list and clears any saved-address selection.
        /// </summary>
        private void chkPickup_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (chkPickup.IsChecked == true)
            {
                lstPickup.IsEnabled = true;
                lstView.SelectedItem = null;
                lstView.IsEnabled = false;
                // Below 3000 after discount, pickup costs nothing: for 2500 the total becomes
                // 2500. At 3000 or more the fee and totals are left unchanged.
                if (App.after_discount < 3000)
                {
                    App.transporation_fee = 0;
                    App.checkoutamount = App.after_discount;
                    //totalpaymenttextoutput
                    lbl_total_discount.Text = "折扣後: $" + string.Format("{0:N}", App.after_discount);
                    lbl_transporations.Text = "運費: $" + string.Format("{0:N}", App.transporation_fee);
                    lbl_grand_total.Text = "總金額: $" + string.Format("{0:N}", App.checkoutamount);
                }
            }
        }

        /// <summary>
        /// Enables only the saved-address list and clears any pickup selection.
        /// </summary>
        private void chkStoredAddr_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (chkStoredAddr.IsChecked == true)
            {
                lstView.IsEnabled = true;
                lstPickup.SelectedItem = null;
                lstPickup.IsEnabled = false;
                // Below 3000 after discount, delivery adds a fee of 50: for 2500 the total becomes
                // 2550. At 3000 or more the fee and totals are left unchanged.
                if (App.after_discount < 3000)
                {
                    App.transporation_fee = 50;
                    App.checkoutamount = App.after_discount + App.transporation_fee;
                    //totalpaymenttextoutput
                    lbl_total_discount.Text = "折扣後: $" + string.Format("{0:N}", App.after_discount);
                    lbl_transporations.Text = "運費: $" + string.Format("{0:N}", App.transporation_fee);
                    lbl_grand_total.Text = "總金額: $" + string.Format("{0:N}", App.checkoutamount);
                }
            }
        }

        /// <summary>
        /// Typing a new address disables both lists and clears both selections.
        /// </summary>
        private void chkNewAddr_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (chkNewAddr.IsChecked == true)
            {
                lstView.SelectedItem = null;
                lstView.IsEnabled = false;
                lstPickup.SelectedItem = null;
                lstPickup.IsEnabled = false;
                // Same 50 fee rule as saved-address delivery.
                if (App.after_discount < 3000)
                {
                    App.transporation_fee = 50;
                    App.checkoutamount = App.after_discount + App.transporation_fee;
                    //totalpaymenttextoutput
                    lbl_total_discount.Text = "折扣後: $" + string.Format("{0:N}", App.after_discount);
                    lbl_transporations.Text = "運費: $" + string.Format("{0:N}", App.transporation_fee);
                    lbl_grand_total.Text = "總金額: $" + string.Format("{0:N}", App.checkoutamount);
                }
            }
        }

        private void lstPickup_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            pickup_selected_index = e.SelectedItemIndex;
        }

        private void lstView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            delivery_selected_index = e.SelectedItemIndex;
        }

        /// <summary>
        /// Checks in this order: app_status must be "N", the server's minimum app version must not
        /// exceed App.app_ver, and the server price list version must not exceed App.pricelist_ver.
        /// Any failing check shows a message, clears the cart, order lines, distributor and
        /// shipping address, returns to MainPage and gives false. Only when all three pass is the
        /// order submitted.
        /// </summary>
        private async Task<bool> CheckAppStatus()
        {
            HttpClient client = new HttpClient();
            var response = await client.GetStringAsync(App.url + "api/appstatus");
            AppStatusModel status = JsonConvert.DeserializeObject<AppStatusModel>(response);

            if (status.app_status != "N")
            {
                UserDialogs.Instance.Alert(status.app_status_message, "注意", null);
                App.products.Clear();
                App.fbo = null;
                App.orderdetail.Clear();
                App.ship_addr = null;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPage)));
                return false;
            }
            else if (status.min_app_ver > App.app_ver)
            {
                UserDialogs.Instance.Alert("請更新應用程序", "注意", null);
                App.products.Clear();
                App.fbo = null;
                App.orderdetail.Clear();
                App.ship_addr = null;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPage)));
                return false;
            }
            else if (status.pricelist_ver > App.pricelist_ver)
            {
                UserDialogs.Instance.Alert("價目表已更新，請重新登錄!", "注意", null);
                App.products.Clear();
                App.fbo = null;
                App.orderdetail.Clear();
                App.ship_addr = null;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPage)));
                return false;
            }

            // SubmitOrder returns "0" on an HTTP failure, and also when the server's id is "0";
            // both stay on this page.
            if (await SubmitOrder() == "0")
                return false;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Payment)));
            return true;
        }

        /// <summary>
        /// Builds one TestOrderModel per cart line and puts all order-level fields on the first
        /// element only, then posts the whole list as a JSON array. An empty App.orderdetail makes
        /// orders[0] throw, which the caller's catch reports.
        /// </summary>
        private async Task<string> SubmitOrder()
        {
            List<TestOrderModel> orders = new List<TestOrderModel>();

            decimal diffprice = 0;
            decimal total_sale = 0;
            decimal total_dist = 0;
            decimal total_cc = 0;

            foreach (OrderDetailModel item in App.orderdetail)
            {
                TestOrderModel temp = new TestOrderModel();
                temp.ord_id = 0;
                temp.prod_id = item.prod_id;
                temp.prod_name = item.Name;
                temp.qty = item.qty;
                temp.cc = item.case_credit;
                temp.unit_price = item.unit_price;
                temp.sale_price = item.sale_price;
                temp.dist_price = item.dist_price;
                // Line price minus the distributor discount on the sale price. Example: unit 100,
                // qty 2, sale 80, discount 0.1 gives 200 - 160 × 0.1 = 184.
                temp.discounted_subtotal = (item.unit_price * item.qty) - (temp.sale_price * item.qty) * Convert.ToDecimal(App.fbo.discount);
                orders.Add(temp);
                // Adds up the discount amount; for the example above, 200 - 184 = 16.
                diffprice += (item.qty * item.unit_price) - temp.discounted_subtotal;
                total_sale += item.sale_price * item.qty;
                total_dist += item.dist_price * item.qty;
                total_cc += item.case_credit * item.qty;
            }

            orders[0].dist_id = App.fbo.FBO_id;

            // NCP "Y" selects price level NDP; any other value, including null, selects WSP.
            if (App.fbo.NCP == "Y")
            {
                orders[0].price_level = "NDP";
            }
            else
            {
                orders[0].price_level = "WSP";
            }

            // Uses the total set by the delivery checkbox handlers, so it already includes the
            // transport fee.
            orders[0].grand_total = App.checkoutamount;
            orders[0].total_discount = diffprice;
            orders[0].total_sale = total_sale;
            orders[0].total_dist = total_dist;
            orders[0].total_cc = total_cc;
            orders[0].discount_level = App.fbo.discount;
            orders[0].total_transporation = App.transporation_fee;
            orders[0].ship_attn = App.ship_addr.Attn;
            orders[0].ship_addr1 = App.ship_addr.Addr1;
            orders[0].ship_addr2 = App.ship_addr.Addr2;
            orders[0].ship_addr3 = App.ship_addr.Addr3;
            orders[0].ship_tel = App.ship_addr.Tel;

            // A null remark is sent as an empty string.
            if (App.ship_addr.remarks == null)
            {
                orders[0].ship_remarks = "";
            }
            else
            {
                orders[0].ship_remarks = App.ship_addr.remarks;
            }

            var content = new StringContent(JsonConvert.SerializeObject(orders), Encoding.UTF8, "application/json");
            HttpClient client = new HttpClient();
            
            var ord = await client.PostAsync(App.url + "api/Order", content);

            if (ord.IsSuccessStatusCode)
            {
                string res = await ord.Content.ReadAsStringAsync();
                // The body is read as a JSON string holding the new order id. A non-numeric value
                // makes Convert.ToInt32 throw, which reaches the caller's catch.
                string result = JsonConvert.DeserializeObject<string>(res);
                App.order_id = Convert.ToInt32(result);
                UserDialogs.Instance.Alert("Async Method Messagebox -Success", "注意", null);
                return result;
            }
            else
            {
                string res = await ord.Content.ReadAsStringAsync();
                JsonConvert.DeserializeObject<string>(res);
                UserDialogs.Instance.Alert("Async Method Messagebox -Fail", "注意", null);
                return "0";
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the default pop does not run and
        /// Home replaces the detail page instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
            return true;
        }
    }
}
