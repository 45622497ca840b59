namespace EvdeMex {
	
	
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class Category : global::Xamarin.Forms.ContentPage {
		
		/// <summary>
		/// Page for browsing product categories; every outgoing navigation sets App.lastpage to 2
		/// so other pages know this page was last shown.
		/// </summary>
		public Category() {
			this.InitializeComponent();
			// Empty catch leaves the labels blank rather than failing page construction when
			// App.fbo or its members cannot be read.
			try {
				this.fboname.Text = App.fbo.Name;
				this.fboid.Text = App.fbo.FBO_id;
				this.fbolevel.Text = App.fbo.LevelString;
			}
			catch (global::System.Exception ) {
			}
		}
		
		private void ImageButton_Clicked(object sender, global::System.EventArgs e) {
			App.lastpage = 2;
			// CommandParameter is the category number set per button in the XAML (1 through 9);
			// Convert.ToInt32 throws if a button lacks a numeric parameter.
			App.prod_by_category_id = global::System.Convert.ToInt32(((global::Xamarin.Forms.ImageButton)(sender)).CommandParameter);
			// Replacing Detail with a new NavigationPage discards the current stack, so the
			// product page is rebuilt from the shared App fields rather than pushed.
			App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.ProductByCategory)))));
		}
		
		private void cmdHome_Clicked(object sender, global::System.EventArgs e) {
			App.lastpage = 2;
			App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.Home)))));
		}
		
		private void cmdShoppingCart_Clicked(object sender, global::System.EventArgs e) {
			App.lastpage = 2;
			App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.Cart)))));
		}
		
		/// <summary>
		/// Maps the App.lastpage code to the page to rebuild, e.g. 3 opens Checkout and 7 opens
		/// ProdDetails; any value outside 1 to 9 leaves the screen unchanged.
		/// </summary>
		private void cmdBack_Clicked(object sender, global::System.EventArgs e) {
			if ((App.lastpage == 1)) {
				App.lastpage = 2;
				App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.Cart)))));
			}
			else {
				if ((App.lastpage == 2)) {
					// Assigning 2 again keeps every branch consistent, so the reopened page still
					// records this page as the previous one.
					App.lastpage = 2;
					App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.Category)))));
				}
				else {
					if ((App.lastpage == 3)) {
						App.lastpage = 2;
						App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.Checkout)))));
					}
					else {
						if ((App.lastpage == 4)) {
							App.lastpage = 2;
							App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.Home)))));
						}
						else {
							if ((App.lastpage == 5)) {
								App.lastpage = 2;
								App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.MainPage)))));
							}
							else {
								if ((App.lastpage == 6)) {
									App.lastpage = 2;
									App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.Payment)))));
								}
								else {
									if ((App.lastpage == 7)) {
										App.lastpage = 2;
										App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.ProdDetails)))));
									}
									else {
										if ((App.lastpage == 8)) {
											App.lastpage = 2;
											App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.ProductByCategory)))));
										}
										else {
											if ((App.lastpage == 9)) {
												App.lastpage = 2;
												App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.PurchaseResult)))));
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returning true consumes the hardware back press so the app goes to Home instead of
		/// popping or closing.
		/// </summary>
		protected override bool OnBackButtonPressed() {
			App.HomePage.Detail = new global::Xamarin.Forms.NavigationPage(((global::Xamarin.Forms.Page)(global::System.Activator.CreateInstance(typeof(global::EvdeMex.Home)))));
			return true;
		}
	}
}
