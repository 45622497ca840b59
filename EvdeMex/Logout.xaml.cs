/*
 * Shows the current account's name, id and level, then either clears the shared App session state
 * and opens MainPage, or swaps a fresh Home page into the detail view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Logout : ContentPage
    {
        public Logout()
        {
           
            InitializeComponent();
            // If reading App.fbo fails, for example because it is null, the error is swallowed and
            // the labels keep their XAML values.
            try
            {
                fboname.Text = App.fbo.Name;
                fboid.Text = App.fbo.FBO_id;
                fbolevel.Text = App.fbo.LevelString;
            }
            catch (Exception ew)
            {

            }
        }

        private void cmdLogout_Clicked(object sender, EventArgs e)
        {
            App.products.Clear();
            App.banners.Clear();
            App.fbo = null;
            App.orderdetail.Clear();
            App.ship_addr = null;
            Navigation.PushAsync(new MainPage());

        }

        private void cmdContinue_Clicked(object sender, EventArgs e)
        {
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
        }

        protected override bool OnBackButtonPressed()
        {

            // Returning true consumes the hardware back press, so the user cannot leave this page
            // that way.
            return true;
        }

    }
}
