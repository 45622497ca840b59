/*
 * Builds a two-column grid of the products whose category matches App.prod_by_category_id, shows
 * the member's name, id and level in the header, and moves to other pages by replacing
 * App.HomePage.Detail. The constructor reads shared App state, so App.prod_by_category_id, App.fbo
 * and App.products must be set before this page is created. Every navigation handler first writes
 * 8 into App.lastpage, the value that cmdBack_Clicked maps back to this page.
 */
using System;
using System.Linq;
using  System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductByCategory : ContentPage
    {
        public ProductByCategory()
        {
            InitializeComponent();
            // Read once at construction, so changing App.prod_by_category_id later does not
            // refresh this grid.
            int catid = App.prod_by_category_id;
            // Any exception thrown while filling the header or the grid is swallowed, so the page
            // still shows whatever was added before the failure.
            try
            {
                fboname.Text = App.fbo.Name;
                fboid.Text = App.fbo.FBO_id;
                fbolevel.Text = App.fbo.LevelString;

                // products is a deferred query, so both Count() below and the foreach run the
                // filter over App.products again. An empty result leaves the grid with no rows or
                // cells.
                var products = from w in App.products
                               where w.ProductCategory.Equals(catid)
                               select w;
                // Category 3 (bee products) swaps the header image; every other category keeps the
                // one set in the XAML.
                if (catid == 3)
                {
                    imgCategory.Source = "http://assets.shop.example/App/Cat/category_2021_Bee.png";
                }
                   
                int row = 0;
                int col = 0;
                // This adds one Auto-height row per product, which is more rows than get filled
                // because two products share each row.
                for (int i = 0; i < products.Count(); i++)
                {
                    gridProduct.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                foreach (ProductModel w in products)
                { 
                    StackLayout st = new StackLayout();
                    st.Orientation = StackOrientation.Vertical;

                    ImageButton btn = new ImageButton();
                    btn.Source = w.Image;
                    btn.HorizontalOptions = LayoutOptions.Center;
                    // The product id travels on the button so that ImageButton_Clicked can get it
                    // back from the sender.
                    btn.CommandParameter = w.prod_id;
                    btn.Clicked += ImageButton_Clicked;

                    Label lblName = new Label();
                    lblName.Text = "#" + w.prod_id.ToString() + " " +w.Name;
                    lblName.FontSize = 14;
                    lblName.HorizontalOptions = LayoutOptions.Center;
                    Label lblRetail = new Label();
                    lblRetail.Text = string.Format("零售價格:HK${0:N}", w.ListPrice);
                    lblRetail.FontSize = 14;
                    // The list price is struck through and the member price is shown in red
                    // beneath it. {0:N} formats each price as a number with group separators.
                    lblRetail.TextDecorations = TextDecorations.Strikethrough;
                    lblRetail.HorizontalOptions = LayoutOptions.Center;
                    Label lblPrice = new Label();
                    lblPrice.Text = string.Format("你的價格:HK${0:N}", w.memberPrice);
                    lblPrice.FontSize = 14;
                    lblPrice.TextColor = Color.Red;
                    lblPrice.HorizontalOptions = LayoutOptions.Center;

                    st.Children.Add(btn);
                    st.Children.Add(lblName);
                    st.Children.Add(lblRetail);
                    st.Children.Add(lblPrice);

                    // Cells fill left to right and then wrap. For five products the (col,row)
                    // positions are (0,0), (1,0), (0,1), (1,1) and (0,2).
                    gridProduct.Children.Add(st, col, row);
                    if (col == 0)
                    {
                        col = 1;
                    }
                    else
                    {
                        col = 0;
                        row++;
                    }

                }
                
            }
            catch(Exception)
            {
            }
        }
        
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // App.lastpage is set before the new page is built, so that page can see where it came
            // from.
            App.lastpage = 8;
            ImageButton btnClicked = (ImageButton)sender;
            // CommandParameter holds the prod_id set when the cell was built. Convert.ToInt32
            // turns the boxed value back into an int and stores it in App.prod_details_id before
            // ProdDetails is constructed.
            App.prod_details_id = Convert.ToInt32(btnClicked.CommandParameter);
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProdDetails)));
        }
        private void cmdHome_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 8;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
        }

        private void cmdCategory_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 8;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Category)));
        }

        private void cmdShoppingCart_Clicked(object sender, EventArgs e)
        {
            App.lastpage = 8;
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Cart)));
        }

        private void cmdBack_Clicked(object sender, EventArgs e)
        {
            // The branch is chosen from the value already in App.lastpage, and each branch then
            // overwrites it with 8. Each value from 1 to 9 opens one page, and 8 reloads this
            // page. Any other value leaves Detail unchanged.
            if (App.lastpage == 1)
            {
                App.lastpage = 8;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Cart)));
            }
            else if (App.lastpage == 2)
            {
                App.lastpage = 8;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Category)));
            }
            else if (App.lastpage == 3)
            {
                App.lastpage = 8;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Checkout)));
            }
            else if (App.lastpage == 4)
            {
                App.lastpage = 8;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
            }
            else if (App.lastpage == 5)
            {
                App.lastpage = 8;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPage)));
            }
            else if (App.lastpage == 6)
            {
                App.lastpage = 8;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Payment)));
            }
            else if (App.lastpage == 7)
            {
                App.lastpage = 8;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProdDetails)));
            }
            else if (App.lastpage == 8)
            {
                App.lastpage = 8;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProductByCategory)));
            }
            else if (App.lastpage == 9)
            {
                App.lastpage = 8;
                App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(PurchaseResult)));
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // App.lastpage is not updated on this path, unlike the on-screen buttons.
            App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
            // Returning true marks the back press as handled, so the hardware back button opens
            // Home instead of running the default back behaviour.
            return true;
        }
    }
}
