/*
 * Swaps the detail pane whenever a flyout menu item is selected, building a fresh page from the
 * item's target type.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FlyoutPage1 : FlyoutPage
	{
		public FlyoutPage1 ()
		{
			InitializeComponent ();
			FlyoutPage.ListView.ItemSelected += ListView_ItemSelected;
		}

		void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{

			var item = e.SelectedItem as FlyoutPage1FlyoutMenuItem;
			if (item == null)
				return;

			var page = (Page)Activator.CreateInstance(item.TargetType);
			page.Title = item.Title;

			Detail = new NavigationPage(page);
			IsPresented = false;

			// Clearing the selection lets the same item fire ItemSelected again when tapped next.
			FlyoutPage.ListView.SelectedItem = null;
		}
	}
}
