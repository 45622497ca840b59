/*
 * Side menu page of the flyout: once the XAML is built, it fills the menu list with eight entries,
 * each pairing a title with the page type to open. It then publishes that list through ListView so
 * the owner can react to a selection.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvdeMex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutPage1Flyout : ContentPage
    {
        /// <summary>
        /// The menu list; FlyoutPage1 opens the page of the item selected in it.
        /// </summary>
        public ListView ListView;

        public FlyoutPage1Flyout()
        {
            InitializeComponent();

            // Entries appear on screen in this order; every one sets TargetType, so the
            // constructor's FlyoutPage1Detail default is not kept for any of them.
            MenuItemsListView.ItemsSource = new List<FlyoutPage1FlyoutMenuItem>
            {
                new FlyoutPage1FlyoutMenuItem { Title = "主頁", TargetType = typeof(Home) },
                new FlyoutPage1FlyoutMenuItem { Title = "產品分類", TargetType = typeof(Category) },
                new FlyoutPage1FlyoutMenuItem { Title = "購物車", TargetType = typeof(Cart) },
                new FlyoutPage1FlyoutMenuItem { Title = "購貨記錄", TargetType = typeof(OrderHistory) },
                new FlyoutPage1FlyoutMenuItem { Title = "會員卡", TargetType = typeof(MembershipCard) },
                new FlyoutPage1FlyoutMenuItem { Title = "暢銷產品", TargetType = typeof(NotesPage) },
                new FlyoutPage1FlyoutMenuItem { Title = "計時器", TargetType = typeof(Timer) },
                new FlyoutPage1FlyoutMenuItem { Title = "登出", TargetType = typeof(Logout) },
            };
            ListView = MenuItemsListView;
        }
    }
}
