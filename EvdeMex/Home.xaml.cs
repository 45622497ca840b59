/*
 * Builds the home page: a banner carousel that advances every three seconds, labels filled from
 * App.fbo, and a two-column grid of product tiles from App.products. The search and reset handlers
 * clear that grid and refill it, either with products matching the search box or with the
 * home-flagged products again. The constructor, the search handler and the reset handler all use
 * the same tile-building code. Each navigation handler sets App.lastpage to 4 and then replaces
 * App.HomePage.Detail with a new NavigationPage, so the target page is built fresh each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Home : ContentPage
	{
		/// <summary>
		/// Loads the carousel, starts the auto-scroll timer, then fills the header labels and the
		/// product grid. Any exception inside the try block is swallowed, so the page keeps
		/// whatever labels and tiles were already added.
		/// </summary>
		public Home()
		{
			InitializeComponent();

			// The banner URLs become the carousel's items, and this list's Count also sets where
			// the timer's index wraps back to 0.
			List<string> fboBanners = new List<string>();
			foreach (var banner in App.banners)
            {
				fboBanners.Add(banner.banner_url);
            }
			TheCarousel.ItemsSource = fboBanners;

			// The timer lambda captures curt, so its value carries over from one tick to the next.
			int curt = 0;
			// Timer callback runs every 3 s on the UI thread; it repeats while this page is the
			// flyout's detail page and stops once the page is replaced.
			Device.StartTimer(TimeSpan.FromSeconds(3.0), () =>
			{
				if (Parent != App.HomePage.Detail)
					return false;
				TheCarousel.ScrollTo(curt, -1, ScrollToPosition.MakeVisible, true);
				
				// Wraps the index after the last banner: with three banners 0, 1, 2, 0, and so on.
				if (curt >= fboBanners.Count - 1)
					curt = 0;
				else
					curt = curt + 1;
				return true;
			});

			try
			{
				fboname.Text = App.fbo.Name;
				fboid.Text = App.fbo.FBO_id;
				fbolevel.Text = App.fbo.LevelString;

				// Row and Column place the tiles left to right, two per row.
				int Row = 0, Column = 0;
				var products = App.products.Where(w => w.home.Equals(1));
				// The row count is the product count divided by 2, rounded up. With 5 products, 5
				// / 2 = 2.5, which rounds up to 3 auto-height rows. The products query is
				// deferred, so the foreach below runs it a second time.
				int rowCount = Convert.ToInt16(Math.Ceiling(Convert.ToDecimal(products.Count()) / 2));
				for (int i = 0; i < rowCount; i++)
				{
					gridProduct.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				}
				foreach (var item in products)
				{
					StackLayout stackIn = new StackLayout();
					stackIn.Orientation = StackOrientation.Vertical;

					ImageButton popularImage = new ImageButton();
					popularImage.Source = item.Image;
					popularImage.HorizontalOptions = LayoutOptions.Center;
					// The product id rides on the button and is read back in ImageButton_Clicked.
					popularImage.CommandParameter = item.prod_id;
					popularImage.Clicked += ImageButton_Clicked;

					Label popularName = new Label();
					popularName.Text = "#" + item.prod_id.ToString() + " " + item.Name;
					popularName.FontSize = 14;
					popularName.HorizontalOptions = LayoutOptions.Center;

					Label popularPrice = new Label();
					// The N format uses the current culture's number format, so 1234.5 shows as
					// 1,234.50 under a typical English culture.
					popularPrice.Text = String.Format("零售價格:HK${0:N}", item.ListPrice);
					popularPrice.FontSize = 14;
					popularPrice.TextDecorations = TextDecorations.Strikethrough;
					popularPrice.HorizontalOptions = LayoutOptions.Center;

					Label memberPrice = new Label();
					memberPrice.Text = String.Format("你的價格:HK${0:N}", item.memberPrice);
					memberPrice.FontSize = 14;
					memberPrice.TextColor = Color.Red;
					memberPrice.HorizontalOptions = LayoutOptions.Center;

					stackIn.Children.Add(popularImage);
					stackIn.Children.Add(popularName);
					stackIn.Children.Add(popularPrice);
					stackIn.Children.Add(memberPrice);

					gridProduct.Children.Add(stackIn, Column, Row);

					// The column toggles 0 → 1, and the row advances after column 1. Items 0, 1
					// and 2 go to (0,0), (1,0) and (0,1).
					if (Column == 0)
						Column++;
					else
					{
						Column = 0;
						Row++;
					}
				}
			}
			catch (Exception er)
			{ }
        }

		/// <summary>
		/// The tapped product's id is stored in App.prod_details_id before ProdDetails is created
		/// and shown as the new detail page.
		/// </summary>
		void ImageButton_Clicked(object sender, EventArgs e)
		{
			App.lastpage = 4;
			App.prod_details_id = Convert.ToInt32(((ImageButton)sender).CommandParameter);
			App.HomePage.Detail = new NavigationPage(new ProdDetails());
		}

		void cmdShoppingCart_Clicked(object sender, EventArgs e)
		{
			App.lastpage = 4;
			App.HomePage.Detail = new NavigationPage(new Cart());
		}

		void cmdCategory_Clicked(object sender, EventArgs e)
		{
			App.lastpage = 4;
			App.HomePage.Detail = new NavigationPage(new Category());
		}

		/// <summary>
		/// Returning true consumes the hardware back button, so the page is not popped. Going back
		/// goes through cmdback_Clicked instead.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return true;
		}

		/// <summary>
		/// Rebuilds the page recorded in App.lastpage and resets the value to 4. Values 4 and 5
		/// both rebuild Home. Any value outside 1–9 leaves the current page in place.
		/// </summary>
		void cmdback_Clicked(object sender, EventArgs e)
		{
			if (App.lastpage == 1)
			{
				App.lastpage = 4;
				App.HomePage.Detail = new NavigationPage(new Cart());
			}
			else if (App.lastpage == 2)
			{
				App.lastpage = 4;
				App.HomePage.Detail = new NavigationPage(new Category());
			}
			else if (App.lastpage == 3)
			{
				App.lastpage = 4;
				App.HomePage.Detail = new NavigationPage(new Checkout());
			}
			else if (App.lastpage == 4)
			{
				App.lastpage = 4;
				App.HomePage.Detail = new NavigationPage(new Home());
			}
			else if (App.lastpage == 5)
			{
				App.lastpage = 4;
				App.HomePage.Detail = new NavigationPage(new Home());
			}
			else if (App.lastpage == 6)
			{
				App.lastpage = 4;
				App.HomePage.Detail = new NavigationPage(new Payment());
			}
			else if (App.lastpage == 7)
			{
				App.lastpage = 4;
				App.HomePage.Detail = new NavigationPage(new ProdDetails());
			}
			else if (App.lastpage == 8)
			{
				App.lastpage = 4;
				App.HomePage.Detail = new NavigationPage(new ProductByCategory());
			}
			else if (App.lastpage == 9)
			{
				App.lastpage = 4;
				App.HomePage.Detail = new NavigationPage(new PurchaseResult());
			}
		}

		/// <summary>
		/// Hides the carousel, empties the grid and refills it with the products that match the
		/// search box.
		/// </summary>
		void cmdSearch_Clicked(object sender, EventArgs e)
		{
			TheCarousel.IsVisible = false;

			// Count is taken first because RemoveAt(0) shrinks the collection on each pass;
			// removing index 0 count times empties it. RowDefinitions are cleared too, so rows
			// do not build up across searches.
			var count = gridProduct.Children.Count;

			for (int i = 0; i < count; i++)
			{
				gridProduct.Children.RemoveAt(0);
			}
			gridProduct.RowDefinitions.Clear();

			try
			{
				int Row = 0, Column = 0;
				IEnumerable<ProductModel> products;

				// Text that parses as an int is matched exactly against prod_id, so "12" shows
				// product 12 and not names containing "12". Other text is an ordinal,
				// case-sensitive substring match on Name. Empty text matches every product whose
				// name is non-null. If Text is null, Contains throws, and the catch leaves the
				// grid empty.
				if(int.TryParse(txt_search.Text, out int n) == true)
					products = App.products.Where(w => w.prod_id.Equals(Convert.ToInt32(txt_search.Text)));
				else
					products = App.products.Where(w => w.Name.Contains(txt_search.Text));

				// The row count uses the same ceiling-of-half rule as the constructor. A search
				// with no matches gives 0 rows and no tiles.
				int rowCount = Convert.ToInt16(Math.Ceiling(Convert.ToDecimal(products.Count()) / 2));
				for (int i = 0; i < rowCount; i++)
				{
					gridProduct.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				}
				foreach (var item in products)
				{
					StackLayout stackIn = new StackLayout();
					stackIn.Orientation = StackOrientation.Vertical;

					ImageButton popularImage = new ImageButton();
					popularImage.Source = item.Image;
					popularImage.HorizontalOptions = LayoutOptions.Center;
					popularImage.CommandParameter = item.prod_id;
					popularImage.Clicked += ImageButton_Clicked;

					Label popularName = new Label();
					popularName.Text = "#" + item.prod_id.ToString() + " " + item.Name;
					popularName.FontSize = 14;
					popularName.HorizontalOptions = LayoutOptions.Center;

					Label popularPrice = new Label();
					popularPrice.Text = String.Format("零售價格:HK${0:N}", item.ListPrice);
					popularPrice.FontSize = 14;
					popularPrice.TextDecorations = TextDecorations.Strikethrough;
					popularPrice.HorizontalOptions = LayoutOptions.Center;

					Label memberPrice = new Label();
					memberPrice.Text = String.Format("你的價格:HK${0:N}", item.memberPrice);
					memberPrice.FontSize = 14;
					memberPrice.TextColor = Color.Red;
					memberPrice.HorizontalOptions = LayoutOptions.Center;

					stackIn.Children.Add(popularImage);
					stackIn.Children.Add(popularName);
					stackIn.Children.Add(popularPrice);
					stackIn.Children.Add(memberPrice);

					// Tiles are placed in the grid by the same column toggle used in the
					// constructor.
					gridProduct.Children.Add(stackIn, Column, Row);

					if (Column == 0)
						Column++;
					else
					{
						Column = 0;
						Row++;
					}
				}
			}
			catch (Exception er)
			{ }
		}

		/// <summary>
		/// Restores the default view: shows the carousel, clears the search text and rebuilds the
		/// grid from the home-flagged products, as the constructor does. The carousel timer is not
		/// restarted here, because it kept running while the carousel was hidden.
		/// </summary>
		void cmdReset_Clicked(object sender, EventArgs e)
		{
			TheCarousel.IsVisible = true;
			txt_search.Text = "";

			// Count is read once before the loop, for the same reason as in cmdSearch_Clicked.
			var count = gridProduct.Children.Count;

			for (int i = 0; i < count; i++)
			{
				gridProduct.Children.RemoveAt(0);
			}
			// Clearing the row definitions stops rows from a previous search from adding to the
			// new layout.
			gridProduct.RowDefinitions.Clear();

			try
			{
				int Row = 0, Column = 0;
				var products = App.products.Where(w => w.home.Equals(1));
				int rowCount = Convert.ToInt16(Math.Ceiling(Convert.ToDecimal(products.Count()) / 2));
				for (int i = 0; i < rowCount; i++)
				{
					gridProduct.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				}
				foreach (var item in products)
				{
					StackLayout stackIn = new StackLayout();
					stackIn.Orientation = StackOrientation.Vertical;

					ImageButton popularImage = new ImageButton();
					popularImage.Source = item.Image;
					popularImage.HorizontalOptions = LayoutOptions.Center;
					popularImage.CommandParameter = item.prod_id;
					popularImage.Clicked += ImageButton_Clicked;

					Label popularName = new Label();
					popularName.Text = "#" + item.prod_id.ToString() + " " + item.Name;
					popularName.FontSize = 14;
					popularName.HorizontalOptions = LayoutOptions.Center;

					Label popularPrice = new Label();
					popularPrice.Text = String.Format("零售價格:HK${0:N}", item.ListPrice);
					popularPrice.FontSize = 14;
					popularPrice.TextDecorations = TextDecorations.Strikethrough;
					popularPrice.HorizontalOptions = LayoutOptions.Center;

					Label memberPrice = new Label();
					memberPrice.Text = String.Format("你的價格:HK${0:N}", item.memberPrice);
					memberPrice.FontSize = 14;
					memberPrice.TextColor = Color.Red;
					memberPrice.HorizontalOptions = LayoutOptions.Center;

					stackIn.Children.Add(popularImage);
					stackIn.Children.Add(popularName);
					stackIn.Children.Add(popularPrice);
					stackIn.Children.Add(memberPrice);

					gridProduct.Children.Add(stackIn, Column, Row);

					if (Column == 0)
						Column++;
					else
					{
						Column = 0;
						Row++;
					}
				}
			}
			catch (Exception er)
			{ }
		}
	}
}
