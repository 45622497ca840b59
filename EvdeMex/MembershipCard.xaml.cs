/*
 * Shows the current member's name, id and level from App.fbo and encodes that id as an 800 by 800
 * barcode. Each button sets App.lastpage to 4 and replaces the master-detail Detail with a fresh
 * navigation page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MembershipCard : ContentPage
    {
        public MembershipCard()
        {
            // Must run first so the named controls exist before they are filled.
            InitializeComponent();

            fboname.Text = App.fbo.Name;
            fboid.Text = App.fbo.FBO_id;
            fbolevel.Text = App.fbo.LevelString;

            fboqr.BarcodeOptions.Width = 800;
            fboqr.BarcodeOptions.Height = 800;
            // Encodes the same id shown in fboid.
            fboqr.BarcodeValue = App.fbo.FBO_id;
        }

        void cmdClose_Clicked(object sender, EventArgs e)
        {
            // Close, home and back all lead to a new Home page.
            App.lastpage = 4;
            App.HomePage.Detail = new NavigationPage(new Home());
        }

        void cmdCategory_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 4;
            App.HomePage.Detail = new NavigationPage(new Category());
        }

        void cmdCart_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 4;
            App.HomePage.Detail = new NavigationPage(new Cart());
        }

        void cmdHome_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 4;
            App.HomePage.Detail = new NavigationPage(new Home());
        }

        void cmdBack_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 4;
            App.HomePage.Detail = new NavigationPage(new Home());
        }

        protected override bool OnBackButtonPressed()
        {
            // Unlike the buttons, this leaves App.lastpage unchanged; returning true suppresses
            // the default back navigation.
            App.HomePage.Detail = new NavigationPage(new Home());
            return true;
        }
    }
}
