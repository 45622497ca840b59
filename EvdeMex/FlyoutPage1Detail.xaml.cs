namespace EvdeMex
{
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class FlyoutPage1Detail : global::Xamarin.Forms.ContentPage
	{

		/// <summary>
		/// InitializeComponent builds the page's single label from its XAML.
		/// </summary>
		public FlyoutPage1Detail ()
		{
			InitializeComponent ();
		}
	}
}
