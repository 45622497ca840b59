/*
 * Detail content page whose layout is built from its compiled XAML by InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FlyoutPage1Detail : ContentPage
	{

		public FlyoutPage1Detail ()
		{
			InitializeComponent ();
		}
	}
}
