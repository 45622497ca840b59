/*
 * Shows the outcome of a payment and lets the user leave the page. The constructor reads shared
 * static state on App (result, order_id, referenceno) and sets the image, message, colour and
 * which of the Home or Pay buttons is visible. Each click handler records a value in App.lastpage,
 * then replaces App.HomePage.Detail with a new navigation stack rooted at the chosen page.
 */
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseResult : ContentPage
    {
        public PurchaseResult()
        {
            InitializeComponent();
            // The comparison is exact and case-sensitive. Any value other than the three tested
            // here, including null, falls through to the last branch.
            if(App.result == "Success")
            {
                imgresult.Source = "http://apps.store.example/app/check.png";
                txtResult.Text = "訂單號:" + App.order_id.ToString() + " 已支付成功!，參考編號:" + App.referenceno + "謝謝" ;
                txtResult.TextColor = Color.Green;
                // Only the success branch clears App.orderdetail. The failure branches keep it and
                // show the Pay button, which reopens Checkout.
                App.orderdetail.Clear();
                icmd_Home.IsVisible = true;
                icmd_Pay.IsVisible = false;
            }
            else if(App.result == "SystemError")
            {
                imgresult.Source = "http://apps.store.example/app/delete-button.png";
                txtResult.Text = "付款不成功，參考編號:" + App.referenceno+",請重試 ";
                txtResult.TextColor = Color.Red;
                icmd_Home.IsVisible = false;
                icmd_Pay.IsVisible = true;
            }
            else if (App.result == "Rejected")
            {
                imgresult.Source = "http://apps.store.example/app/delete-button.png";
                txtResult.Text = "付款被拒，參考編號:" + App.referenceno + ",請聯繫銀行 ";
                txtResult.TextColor = Color.Red;
                icmd_Home.IsVisible = false;
                icmd_Pay.IsVisible = true;
            }
            else
            {
                // Unlike the error and rejection branches, this fallback offers Home rather than
                // Pay.
                imgresult.Source = "http://apps.store.example/app/delete-button.png";
                txtResult.Text = "交易取消，參考編號:" + App.referenceno;
                txtResult.TextColor = Color.Red;
                icmd_Home.IsVisible = true;
                icmd_Pay.IsVisible = false;
            }
        }

       

        private void cmd_Home_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 9;
            App.HomePage.Detail = new NavigationPage(new Home());
        }

        private void cmd_Pay_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 9;
            App.HomePage.Detail = new NavigationPage(new Checkout());
        }
        private void cmdHome_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 9;
            App.HomePage.Detail = new NavigationPage(new Home());
        }

        private void cmdCategory_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 9;
            App.HomePage.Detail = new NavigationPage(new Category());
        }

        private void cmdShoppingCart_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 9;
            App.HomePage.Detail = new NavigationPage(new Cart());

        }

        /// <summary>
        /// This is the only handler that stores 4 instead of 9 before navigating.
        /// </summary>
        private void cmdBack_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 4;
            App.HomePage.Detail = new NavigationPage(new Home());

        }
        /// <summary>
        /// Returning true consumes the hardware back press, so the page can only be left through
        /// its buttons.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
