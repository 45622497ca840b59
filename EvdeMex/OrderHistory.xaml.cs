/*
 * Shows the signed-in FBO's header details and a list of past orders fetched as JSON from the web
 * service at App.url. The constructor fills the labels from App.fbo and starts the download
 * without waiting for it, so the list appears once the request finishes. Each navigation action
 * replaces App.HomePage.Detail with a new page, and the category, cart and home buttons first
 * record 10 in App.lastpage.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Acr.UserDialogs;

namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderHistory : ContentPage
    {
        private ObservableCollection<OrderHistoryModel> orderhistorys;

        public OrderHistory()
        {
            InitializeComponent();

            fboname.Text = App.fbo.Name;
            fboid.Text = App.fbo.FBO_id;
            fbolevel.Text = App.fbo.LevelString;

            orderhistorys = new ObservableCollection<OrderHistoryModel>();

            fill_OrderHistory_WS();
        }


        private async Task fill_OrderHistory_WS()
        {
            HttpClient httpClient = new HttpClient();

            // A null FBO id is sent as an empty parameter, and escaping turns an id such as "A B"
            // into "A%20B".
            var content = await httpClient.GetStringAsync(App.url + $"api/orderhistory?fbo_id={Uri.EscapeDataString(App.fbo.FBO_id ?? string.Empty)}");

            var orderhistoryItems = JsonConvert.DeserializeObject<List<OrderHistoryModel>>(content);

            foreach (OrderHistoryModel orderhistory in orderhistoryItems)
            {
                orderhistorys.Add(orderhistory);
            }
            lstOrderHistory.ItemsSource = orderhistorys;

        }

        private void cmdCategory_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 10;
            App.HomePage.Detail = new NavigationPage(new Category());
        }


        private void cmdCart_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 10;
            App.HomePage.Detail = new NavigationPage(new Cart());
        }
        private void cmdHome_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 10;
            App.HomePage.Detail = new NavigationPage(new Home());
        }


        private void cmdBack_Clicked(object sender, EventArgs e)
        {
            // Unlike the other buttons, this leaves App.lastpage unchanged.
            App.HomePage.Detail = new NavigationPage(new Home());
        }

        protected override bool OnBackButtonPressed()
        {


            App.HomePage.Detail = new NavigationPage(new Home());
            // Returning true stops the platform's own back handling, so the press only shows Home.
            return true;


        }

    }
}
