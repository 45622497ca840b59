/*
 * Checkout payment screen: shows App's order number and amount, and loads the server's payment
 * page for them in the web view, with returnurl given as the way back. It watches navigation for
 * that address; when it comes, the load is stopped, result and ref from its query go into App, and
 * the detail shows PurchaseResult. The back button leads to Home instead.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Payment : ContentPage
    {
        /// <summary>
        /// The gateway sends the browser here when it is done; this page catches it and never loads it.
        /// </summary>
        string returnurl = App.url + "payment/return";

        public Payment()
        {
            InitializeComponent();

            lblorder_id.Text = "訂單號:" + App.order_id.ToString();
            lblamount.Text = "總金額: $" + string.Format("{0:N}", App.checkoutamount);
            // The invariant culture keeps the decimal point a dot in the query, so 1234.5 gives
            // "1234.5" even where the phone's language writes "1234,5".
            webPayment.Source = App.url + "payment?ord_id=" + App.order_id.ToString()
                + "&amount=" + App.checkoutamount.ToString(CultureInfo.InvariantCulture)
                + "&return_url=" + Uri.EscapeDataString(returnurl);
        }

        private void webPayment_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (!e.Url.StartsWith(returnurl))
                return;

            e.Cancel = true;
            foreach (string pair in new Uri(e.Url).Query.TrimStart('?').Split('&'))
            {
                string[] kv = pair.Split('=');
                if (kv[0] == "result")
                    App.result = Uri.UnescapeDataString(kv[1]);
                else if (kv[0] == "ref")
                    App.referenceno = Uri.UnescapeDataString(kv[1]);
            }
            App.lastpage = 6;
            App.HomePage.Detail = new NavigationPage(new PurchaseResult());
        }

        protected override bool OnBackButtonPressed()
        {
            App.HomePage.Detail = new NavigationPage(new Home());
            return true;
        }
    }
}
