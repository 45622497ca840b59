/*
 * Checks sign-in on the first page. It covers what a right password loads, that a second sign-in
 * does not duplicate products or banners, the server's maintenance and minimum-version answers,
 * refused members, server failures, each level's discount and the NCP price. Nothing signs in
 * beforehand, so every test starts on MainPage of a newly started phone.
 */
using Xunit;

namespace EvdeMex.Tests
{
    public class SignInTests : PhoneTest
    {
        [Fact]
        public void StartShowsTheSignInPage()
        {
            string screen = Show();

            Assert.StartsWith("== MainPage ==", screen);
            Assert.Contains("[entry fboid:", screen);
            Assert.Contains("[button 登入]", screen);
        }

        [Fact]
        public void RightPasswordLoadsProductsAndBannersAndOpensHome()
        {
            SignIn("1003", "3333");

            Assert.Equal("黃美玲", App.fbo.Name);
            // Sign-in loads 12 products and 3 banners, and a second sign-in must leave these
            // counts unchanged.
            Assert.Equal(12, App.products.Count);
            Assert.Equal(3, App.banners.Count);
            Assert.IsType<FlyoutPage1>(App.HomePage);
        }

        [Fact]
        public void SigningInAgainLoadsEachProductAndBannerOnce()
        {
            SignIn("1002", "2222");
            Do("menu 登出", "tap 登出");
            SignIn("1002", "2222");

            Assert.Equal(12, App.products.Count);
            Assert.Equal(3, App.banners.Count);
        }

        [Fact]
        public void MaintenanceShowsTheServersMessage()
        {
            // Turns the server's app_status to Y. The app must then show the maintenance message
            // and stay on the sign-in page.
            EditData("\"app_status\": \"N\"", "\"app_status\": \"Y\"");
            Do("type fboid 1003", "type txtpassword 3333", "tap 登入");

            string screen = Until("系統維護中");
            Assert.StartsWith("== MainPage ==", screen);
        }

        [Fact]
        public void AnOlderAppVersionIsAskedToUpdate()
        {
            // Raising min_app_ver to 1.04 expects the app's own version to count as too old.
            EditData("\"min_app_ver\": 1.00", "\"min_app_ver\": 1.04");
            Do("type fboid 1003", "type txtpassword 3333", "tap 登入");

            string screen = Until("[注意] 請更新應用程序");
            Assert.StartsWith("== MainPage ==", screen);
        }

        [Fact]
        public void UnknownMemberAndWrongPasswordAreRefused()
        {
            Do("type fboid 9999", "type txtpassword 3333", "tap 登入");
            Until("FBO 號碼不正確或尚未註冊,請重試");

            Do("type fboid 1003", "type txtpassword 1234", "tap 登入");
            string screen = Until("密碼錯誤,請重試");
            Assert.StartsWith("== MainPage ==", screen);
        }

        [Fact]
        public void ServerNotAnsweringAsksToTryLater()
        {
            // Points the app at an address the test expects to refuse. The steps that follow make
            // the server itself fail, one request at a time.
            App.url = "http://127.0.0.1:9/";
            Do("type fboid 1003", "type txtpassword 3333", "tap 登入");

            Until("請稍後再試!");

            // The member request fails, then the product request.
            App.url = Server;
            EditData("\"members\"", "\"nobody\"");
            Do("tap 登入");
            Until("請稍後再試!");

            EditData("\"nobody\"", "\"members\"");
            EditData("\"products\"", "\"nothing\"");
            Do("tap 登入");
            Until("請稍後再試!");
            Assert.Contains("== MainPage ==", Show());
        }

        [Fact]
        public void EachLevelGetsItsDiscount()
        {
            string[,] members = { { "1001", "1111" }, { "1002", "2222" }, { "1003", "3333" }, { "1004", "4444" }, { "1005", "5555" } };
            double[] discounts = { 0, 0, 0.08, 0.13, 0.18 };
            for (int i = 0; i < discounts.Length; i++)
            {
                // Restarting the phone before each sign-in gives every member a fresh session.
                // Members 1001 and 1002 get no discount, 1003 gets 0.08, 1004 gets 0.13 and 1005
                // gets 0.18.
                global::Phone.Phone.Start(Server);
                SignIn(members[i, 0], members[i, 1]);
                Assert.Equal(discounts[i], App.fbo.discount);
            }
        }

        [Fact]
        public void NcpMemberGetsTheNdPrice()
        {
            SignIn("2001", "6666");

            Do("type txt_search 475", "tap cmdSearch");
            // Member 2001 is NCP, so #475 shows its nd_price of $1,850.00 instead of the $2,000.00
            // dist_price.
            Assert.Contains("#475 營養套裝 零售價格:HK$2,500.00 你的價格:HK$1,850.00", Show());
        }
    }
}
