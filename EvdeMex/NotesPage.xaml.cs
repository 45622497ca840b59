/*
 * Shows the logged-in account's name, id and level above a product list, and loads that list from
 * a SQL Server table into the shared App.products collection only when the collection is empty.
 * The search box switches the list's source between the full collection and a view filtered by
 * numeric product id. Tapping a row stores that product's id in App.prod_details_id and then opens
 * the details page. Logout empties the shared products and order details and clears App.fbo, so
 * the next login reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Linq;
using Xamarin.Forms;

namespace EvdeMex
{
    public partial class NotesPage : ContentPage
    {
        /// <summary>
        /// Only assigned when the search box is cleared, and then it holds App.products itself.
        /// </summary>
        private ObservableCollection<ProductModel> bindingproducts { get; set; }

        public FBOModel fboi;
        /// <summary>
        /// True while the search box holds any text, false once it is emptied.
        /// </summary>
        private bool filter;

        public NotesPage ()
		{
			InitializeComponent ();

            try
            {
                fboname.Text = App.fbo.Name;
                fboid.Text = App.fbo.FBO_id;
                fbolevel.Text = App.fbo.LevelString;              

                // App.products outlives this page, so the query runs once per login; later
                // instances, such as those pushed by the home button, reuse the loaded list.
                if (App.products.Count == 0)
                {
                    connectDB(App.fbo.NCP);
                }              
            }
            catch (Exception ex)
            {
                err.Text = ex.Message.ToString();
            }
            // This sits outside the try so the list is bound even if loading throws, and rows read
            // before the failure still show.
            lstView.ItemsSource = App.products;
        }
        // When an item of the list view is tapped
        private void lstView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (filter == false)
                {
                    // The tapped index is looked up in whatever ItemsSource currently holds, so
                    // during a search it points into the filtered results rather than
                    // App.products.
                    App.prod_details_id = ((IEnumerable<ProductModel>)lstView.ItemsSource).ElementAt(e.ItemIndex).prod_id;
                }
                if (filter == true)
                {
                    App.prod_details_id = ((IEnumerable<ProductModel>)lstView.ItemsSource).ElementAt(e.ItemIndex).prod_id;
                }
                Navigation.PushAsync(new ProdDetails());
            }
            catch (Exception ex)
            {
                err.Text = ex.Message.ToString();
                return;
            }
        }
        //Read from live database
        private void connectDB(string ncp)
        {
            using (SqlConnection connection = new SqlConnection(App.connstring))
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand("select  * from tbl_app_product", connection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // With ncp equal to "Y", the member price comes from ND_PRICE; any
                            // other value, including null, takes DIST_PRICE. The image column is
                            // appended to a fixed base URL.
                            if (ncp == "Y")
                            {
                                App.products.Add(new ProductModel { Name = reader["CDESCN"].ToString(), ListPrice = Convert.ToDecimal(reader["SALE_PRICE"]), memberPrice = Convert.ToDecimal(reader["ND_PRICE"]), CC = Convert.ToDecimal(reader["CASE_CC"]), Image = "http://shopapp.example/app/" + reader["image"].ToString() , prod_id = Convert.ToInt32(reader["prod_id"]) });
                            }
                            else
                            {
                                App.products.Add(new ProductModel { Name = reader["CDESCN"].ToString(), ListPrice = Convert.ToDecimal(reader["SALE_PRICE"]), memberPrice = Convert.ToDecimal(reader["DIST_PRICE"]), CC = Convert.ToDecimal(reader["CASE_CC"]), Image = "http://shopapp.example/app/" + reader["image"].ToString(), prod_id = Convert.ToInt32(reader["prod_id"]) });
                            }


                        }
                    }
                    connection.Close();
                }
            }
        }
        //cart page
        private void cmdCart_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Cart());
        }
        private void cmdHome_Clicked(object sender, EventArgs e)
        {
            // This pushes a fresh copy of this page; because App.products is already filled, its
            // constructor skips the database.
            Navigation.PushAsync(new NotesPage());
        }

        //chagne to search result
        private void txtsearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtsearch.Text == "")
            {
                filter = false;
                bindingproducts = App.products;
                lstView.ItemsSource = bindingproducts;
                err.Text = "暢銷產品";
            }
            else
            {
                int number;
                filter = true;
                err.Text = "搜尋結果";
                // Numeric text must equal a product id exactly, so "12" shows product 12 but not
                // 120. Text that is not a number filters on id 0 instead.
                if (int.TryParse(txtsearch.Text, out number))
                {
                    IEnumerable<ProductModel> filteredSearch = App.products.Where(w => w.prod_id.Equals(number));
                    lstView.ItemsSource = filteredSearch;
                    
                }
                else
                {
                    IEnumerable<ProductModel> filteredSearch = App.products.Where(w => w.prod_id.Equals(0));
                    lstView.ItemsSource = filteredSearch;
                }

            } 
        }

        private void cmdlogout_Clicked(object sender, EventArgs e)
        {
            // Emptying the shared list makes the next NotesPage constructor query the database
            // again.
            App.products.Clear();
            App.fbo = null;
            App.orderdetail.Clear();
            Navigation.PushAsync(new MainPage());
        }
    }
}
