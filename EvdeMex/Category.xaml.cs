/*
 * Renders the product category screen: a header with the current FBO's name, id and level, and
 * buttons that swap App.HomePage.Detail for a new page. Each handler records 2 in the shared
 * App.lastpage before navigating. The back button uses that number to pick the page to rebuild.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex {
	
	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Category : ContentPage {
		
		public Category() {
			InitializeComponent();
			// If App.fbo or any property read throws, the exception is swallowed and the later
			// labels stay unset.
			try {
				fboname.Text = App.fbo.Name;
				fboid.Text = App.fbo.FBO_id;
				fbolevel.Text = App.fbo.LevelString;
			}
			catch (Exception) {
			}
		}
		
		private void ImageButton_Clicked(object sender, EventArgs e) {
			App.lastpage = 2;
			// The tapped button's CommandParameter becomes the category id that ProductByCategory
			// will use. For example, "3" becomes 3 and null becomes 0, but non-numeric text throws
			// FormatException.
			App.prod_by_category_id = Convert.ToInt32(((ImageButton)sender).CommandParameter);
			App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProductByCategory)));
		}
		
		private void cmdHome_Clicked(object sender, EventArgs e) {
			App.lastpage = 2;
			App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
		}
		
		private void cmdShoppingCart_Clicked(object sender, EventArgs e) {
			App.lastpage = 2;
			App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Cart)));
		}
		
		private void cmdBack_Clicked(object sender, EventArgs e) {
			// Maps the earlier page code to a page type: 1 Cart, 2 Category, 3 Checkout, 4 Home, 5
			// MainPage, 6 Payment, 7 ProdDetails, 8 ProductByCategory, 9 PurchaseResult. Any other
			// value leaves the page unchanged.
			if (App.lastpage == 1) {
				App.lastpage = 2;
				App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Cart)));
			}
			else if (App.lastpage == 2) {
				App.lastpage = 2;
				App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Category)));
			}
			else if (App.lastpage == 3) {
				App.lastpage = 2;
				App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Checkout)));
			}
			else if (App.lastpage == 4) {
				App.lastpage = 2;
				App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
			}
			else if (App.lastpage == 5) {
				App.lastpage = 2;
				App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(MainPage)));
			}
			else if (App.lastpage == 6) {
				App.lastpage = 2;
				App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Payment)));
			}
			else if (App.lastpage == 7) {
				App.lastpage = 2;
				App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProdDetails)));
			}
			else if (App.lastpage == 8) {
				App.lastpage = 2;
				App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(ProductByCategory)));
			}
			else if (App.lastpage == 9) {
				App.lastpage = 2;
				App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(PurchaseResult)));
			}
		}
		
		protected override bool OnBackButtonPressed() {
			// Returning true marks the hardware back press as handled, so the default back action
			// doesn't also run.
			App.HomePage.Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(Home)));
			return true;
		}
	}
}
