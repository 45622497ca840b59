/*
 * Checks pages reached from the flyout menu after signing in as 1003. It covers the menu entries,
 * the membership card's QR code, logout and its cancel, the back buttons steered by App.lastpage,
 * the phone's own back key, best sellers and the timer page.
 */
using Xunit;

namespace EvdeMex.Tests
{
    public class PageTests : PhoneTest
    {
        public PageTests()
        {
            SignIn();
        }

        [Fact]
        public void TheFlyoutMenuListsThePagesAndOpensTheOneTapped()
        {
            Assert.Contains("  主頁\n  產品分類\n  購物車\n  購貨記錄\n  會員卡\n  暢銷產品\n  計時器\n  登出\n", Do("menu"));

            Do("menu 產品分類");
            Assert.StartsWith("== Category ==", Show());
        }

        [Fact]
        public void TheMembershipCardShowsTheMemberNumberAsAQrCode()
        {
            Do("menu 會員卡");
            string screen = Show();

            Assert.Contains("FBO# 1003 職級 主管", screen);
            Assert.Contains("qr QR_CODE: 1003\n", screen);
            Assert.Contains("██████████████", screen);
        }

        [Fact]
        public void LogoutClearsTheSessionAndOpensSignIn()
        {
            AddToCart(15, 1);
            Do("menu 登出");
            Assert.Contains("[button 登出] [button 繼續購物]", Show());

            Do("tap 登出");
            Assert.StartsWith("== MainPage ==", Show());
            Assert.Null(App.fbo);
            Assert.Empty(App.products);
            Assert.Empty(App.orderdetail);
        }

        [Fact]
        public void ContinueShoppingOpensHome()
        {
            Do("menu 登出", "tap 繼續購物");

            Assert.StartsWith("== Home ==", Show());
            Assert.NotNull(App.fbo);
        }

        [Fact]
        public void BackButtonsOpenThePageRecordedInLastpage()
        {
            Do("menu 購物車");
            // App.lastpage is set directly to choose where cmdBack goes. A value of 2 opens
            // Category; 8 with prod_by_category_id 3 opens ProductByCategory and leaves lastpage
            // at 2; 1 opens Cart.
            App.lastpage = 2;
            Do("tap cmdBack");
            Assert.StartsWith("== Category ==", Show());

            App.lastpage = 8;
            App.prod_by_category_id = 3;
            Do("tap cmdBack");
            Assert.StartsWith("== ProductByCategory ==", Show());
            Assert.Equal(2, App.lastpage);

            // Back from a product opened in the category list returns to that list.
            Do("tap 27.png 27", "tap cmdBack");
            Assert.StartsWith("== ProductByCategory ==", Show());

            App.lastpage = 1;
            Do("menu 暢銷產品", "pick lstView 深海魚油");
            Do("tap cmdBack");
            Assert.StartsWith("== Cart ==", Show());
        }

        [Fact]
        public void ThePhonesBackButtonOpensHomeOrIsIgnored()
        {
            // The phone's back key opens Home from Home and from Cart, but does nothing on the
            // Logout page.
            Do("back");
            Assert.StartsWith("== Home ==", Show());

            Do("tap cmdShoppingCart", "back");
            Assert.StartsWith("== Home ==", Show());

            Do("menu 登出", "back");
            Assert.StartsWith("== Logout ==", Show());
        }

        [Fact]
        public void BestSellersListsEveryProductSearchesByNumberAndOpensARow()
        {
            Do("menu 暢銷產品");
            string screen = Show();
            // All 12 products are listed, so #999 is row 12. Searching for 65 then leaves a single
            // row.
            Assert.Contains("  12. 999 聖誕優惠裝", screen);

            Do("type txtsearch 65");
            screen = Show();
            Assert.Contains("搜尋結果", screen);
            Assert.Contains("  1. 65 深海魚油", screen);
            Assert.DoesNotContain("  2. ", screen);

            Do("pick lstView 1");
            Assert.Contains("產品編號: 65 深海魚油", Show());
        }

        [Fact]
        public void BestSellersWithNoProductsReadsTheDatabase()
        {
            // With the product list emptied, the page shows a view mentioning SQL Server in place
            // of the best-seller title.
            App.products.Clear();
            Do("menu 暢銷產品");

            string screen = Show();
            Assert.DoesNotContain("暢銷產品", screen);
            Assert.Contains("SQL Server", screen);
        }

        [Fact]
        public void TheTimerCountsEachSecondAndTheButtonWritesHelloWorld()
        {
            Do("menu 計時器");
            // Allows up to 5 seconds for the counter's first tick to print 1.
            Until("== Timer ==\n1\n", 5);

            Do("tap cmdUpdate");
            Assert.Contains("[entry txtMessage: Hello World ()]", Show());
        }
    }
}
