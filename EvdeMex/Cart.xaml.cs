/*
 * Shows the shared order list App.orderdetail as a cart, lets the user raise, lower or remove line
 * quantities, and totals the order. Each quantity handler finds its line by the product id in the
 * tapped button's CommandParameter, recomputes that line's subtotals, then calls GetTotal and
 * rebinds the list. Within this class, GetTotal alone writes the subtotal and totalcc fields and
 * App.checkoutamount, App.after_discount and App.transporation_fee, which the pay button reads.
 * Navigation swaps App.HomePage.Detail for a new page, and App.lastpage picks where
 * cmdBack_Clicked goes.
 */
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using Newtonsoft.Json;
using System.Data;
using System.Net.Http.Headers;
using Acr.UserDialogs;


namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cart
    {
        /// <summary>
        /// Discounted subtotal from the last GetTotal run; cmd_Pay_Clicked checks it against the
        /// 500 minimum.
        /// </summary>
        private decimal subtotal;
        /// <summary>
        /// Total case credits from the last GetTotal run; cmd_Pay_Clicked blocks checkout above 26.
        /// </summary>
        private decimal totalcc;
        public Cart()
        {
            InitializeComponent();

            BindingContext = this;
            // The list shows the shared App.orderdetail collection itself, so quantity edits here
            // change the order that other pages see.
            lstView.ItemsSource = App.orderdetail;
            // Fills the total labels and the subtotal and totalcc fields before any button is
            // tapped, so paying at once still sees current values.
            GetTotal();
        }


        private void cmdAdd_Clicked(object sender, EventArgs e)
        {
            var btn = (ImageButton)sender;
            int prod_id = Convert.ToInt32(btn.CommandParameter.ToString());

            // The tapped product must be in both App.orderdetail and App.products; if it is
            // missing, FirstOrDefault gives null, IndexOf returns -1 and the indexing below
            // throws.
            int i = App.orderdetail.IndexOf(App.orderdetail.Where(X => X.prod_id == prod_id).FirstOrDefault());
            int j = App.products.IndexOf(App.products.Where(X => X.prod_id == prod_id).FirstOrDefault());



            // A max_order_qty of zero or less means no limit. With a limit of 3 and qty already 3,
            // the new qty 4 exceeds it, so an alert shows and nothing changes.
            if ((App.orderdetail[i].qty + 1) > App.products[j].max_order_qty && App.products[j].max_order_qty > 0)
            {
                UserDialogs.Instance.Alert("限購" + App.products[j].max_order_qty.ToString() + "件", "注意");
                return;

            }
            App.orderdetail[i].qty += 1;
            // Each line subtotal is unit value times the new qty, recomputed from scratch rather
            // than incremented.
            App.orderdetail[i].cc_subtotal = App.orderdetail[i].case_credit * App.orderdetail[i].qty;
            App.orderdetail[i].dist_price_subtotal = App.orderdetail[i].dist_price * App.orderdetail[i].qty;
            App.orderdetail[i].sale_price_subtotal = App.orderdetail[i].sale_price * App.orderdetail[i].qty;
            // Applies the order-wide App.fbo.discount rate to the retail price; with sale_price
            // 100, discount 0.2 and qty 2 this gives 100 × 0.8 × 2 = 160.
            App.orderdetail[i].discounted_subtotal = App.orderdetail[i].sale_price * (1 - Convert.ToDecimal(App.fbo.discount)) * App.orderdetail[i].qty;
            GetTotal();
            // Clearing and reassigning ItemsSource makes the ListView rebuild its rows, so the
            // changed qty and subtotal values are shown.
            lstView.ItemsSource = "";
            lstView.ItemsSource = App.orderdetail;
        }

        private void GetTotal()
        {
            // This local shadows the totalcc field; the field is only set from it further down.
            decimal totalcc = 0;
            decimal subtotaldist = 0;
            decimal subtotalretail = 0;
            decimal discount = 0;
            decimal transporations = 0;

            for (int i = 0; i < App.orderdetail.Count; i++)
            {
                subtotaldist = subtotaldist + App.orderdetail[i].dist_price_subtotal;

                totalcc = totalcc + App.orderdetail[i].cc_subtotal;
                subtotalretail = subtotalretail + App.orderdetail[i].sale_price_subtotal;

            }
            // The discount is taken from the retail total but subtracted from the distributor
            // total. With dist 2500, retail 3000 and rate 0.1: discount 300, subtotal 2200.
            discount = subtotalretail * Convert.ToDecimal(App.fbo.discount);
            subtotal = subtotaldist - discount;

            // Orders under 3000 after discount pay a flat 50 delivery; the 2200 example gives a
            // grand total of 2250.
            if (subtotal < 3000) { transporations = 50; }
            decimal grand_total = subtotal + transporations;

            lbl_total_cc.Text = "箱積分:" + string.Format("{0:0.000}",totalcc);
            lbl_total_dist.Text = "小計:$" + string.Format("{0:N}",subtotaldist);
            lbl_total_discount.Text = "折扣: $" + string.Format("{0:N}",discount);
            lbl_total_discount.Text = "折扣後: $" + string.Format("{0:N}", subtotal);
            lbl_transporations.Text = "運費: $" + string.Format("{0:N}", transporations);
            lbl_grand_total.Text = "總金額: $" + string.Format("{0:N}",grand_total);

            // These shared App values carry the totals to later pages.
            App.checkoutamount = grand_total;
            App.after_discount = subtotal;
            App.transporation_fee = transporations;

            this.totalcc = totalcc;
            // Amounts still needed to reach the 500 pickup and 3000 delivery thresholds; they go
            // negative once passed, which is why each is only shown in the branch below it that
            // needs it.
            decimal waive500 = 500 - subtotal;
            decimal waive3000 = 3000 - subtotal;
            if (subtotal < 500)
            {
                txtmessage.Text = "選購多 $" + string.Format("{0:N}", waive500) + "可以免費到產品中心自取 或 選購多 $" + string.Format("{0:N}", waive3000) + "可以免費送貨 ";
            }
            else if (subtotal >= 500 && subtotal < 3000)
            {
                txtmessage.Text = "可以免費到產品中心自取 或 選購多 $" + string.Format("{0:N}", waive3000) + "可以免費送貨 ";
            }
            else
            {
                txtmessage.Text = "可以免費到產品中心自取或送貨 ";
            }

        }
        private void cmdCart_Clicked(object sender, EventArgs e)
        {

        }

        private void cmdSubtract_Clicked(object sender, EventArgs e)
        {
            var btn = (ImageButton)sender;
            int prod_id = Convert.ToInt32(btn.CommandParameter.ToString());
            int i = App.orderdetail.IndexOf(App.orderdetail.Where(X => X.prod_id == prod_id).FirstOrDefault());
            // A qty of 1 drops to 0 and the line is removed from the order instead of being kept
            // with zero subtotals.
            App.orderdetail[i].qty -= 1;
            if (App.orderdetail[i].qty == 0)
            {
                App.orderdetail.RemoveAt(i);
            }
            else
            {
                // Same recomputation as in cmdAdd_Clicked, so both handlers keep every per-line
                // subtotal equal to unit value times qty.
                App.orderdetail[i].cc_subtotal = App.orderdetail[i].case_credit * App.orderdetail[i].qty;
                App.orderdetail[i].dist_price_subtotal = App.orderdetail[i].dist_price * App.orderdetail[i].qty;
                App.orderdetail[i].sale_price_subtotal = App.orderdetail[i].sale_price * App.orderdetail[i].qty;
                App.orderdetail[i].discounted_subtotal = App.orderdetail[i].sale_price * (1 - Convert.ToDecimal(App.fbo.discount)) * App.orderdetail[i].qty;
            }
            GetTotal();
            lstView.ItemsSource = "";
            lstView.ItemsSource = App.orderdetail;

        }

        /// <summary>
        /// Checkout is blocked when the discounted subtotal is below 500 or the case credits pass
        /// 26. Both values come from the last GetTotal run.
        /// </summary>
        private void cmd_Pay_Clicked(object sender, EventArgs e)
        {
            if (subtotal < 500)
            {
                UserDialogs.Instance.Alert("訂單最低金額為$500!", "注意");
                return;
            }
            if (totalcc > 26)
            {
                UserDialogs.Instance.Alert("閣下購買的訂單總箱積分已超過上限26CC，需要跟客戶服務部提出申請才可以繼續購買。如有任何疑問，請致電 (852) 0000 0000 顧客服務熱線。", "注意");
                return;
            }
            // Sets App.lastpage to 1, the value cmdBack_Clicked maps to Cart.
            App.lastpage = 1;
            // Each navigation builds a fresh page and replaces the Detail, so the new page starts
            // from the shared App state, not from this instance.
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Checkout)));
        }









        private void cmdHome_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 1;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
        }

        private void cmdCategory_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 1;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Category)));

        }
        private void cmdDelete_Clicked(object sender, EventArgs e)
        {
            var btn = (ImageButton)sender;
            int prod_id = Convert.ToInt32(btn.CommandParameter.ToString());
            int i = App.orderdetail.IndexOf(App.orderdetail.Where(X => X.prod_id == prod_id).FirstOrDefault());

            // Removes the whole line whatever its qty; the same not-found precondition as the
            // other handlers applies.
            App.orderdetail.RemoveAt(i);

            GetTotal();

            lstView.ItemsSource = "";
            lstView.ItemsSource = App.orderdetail;

        }


        /// <summary>
        /// Returning true marks the hardware back press as handled, so instead of the default back
        /// action the Detail is replaced with Home.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
            return true;
        }

        /// <summary>
        /// Maps App.lastpage 1 to 9 to a page type and resets lastpage to 1 before navigating; any
        /// other value leaves the page unchanged.
        /// </summary>
        private void cmdBack_Clicked(object sender, EventArgs e)
        {

            if (App.lastpage == 1)
            {
                App.lastpage = 1;
                // A value of 1 builds a new Cart, which reloads this page from App.orderdetail and
                // reruns GetTotal.
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Cart)));
                return;
            }
            if (App.lastpage == 2)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Category)));
                return;
            }
            if (App.lastpage == 3)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Checkout)));
                return;
            }
            if (App.lastpage == 4)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
                return;
            }
            if (App.lastpage == 5)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPage)));
                return;
            }
            if (App.lastpage == 6)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Payment)));
                return;
            }
            if (App.lastpage == 7)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProdDetails)));
                return;
            }
            if (App.lastpage == 8)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProductByCategory)));
                return;
            }
            if (App.lastpage == 9)
            {
                App.lastpage = 1;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(PurchaseResult)));
                return;
            }




        }
    }
}
