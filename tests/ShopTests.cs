using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xunit;

namespace EvdeMex.Tests
{
    public class ShopTests : PhoneTest
    {
        public ShopTests()
        {
            SignIn();
        }

        [Fact]
        public void HomeShowsTheMemberBannersAndFeaturedProductsTwoARow()
        {
            string screen = Show();

            Assert.Contains("黃美玲", screen);
            Assert.Contains("FBO# 1003 職級 主管", screen);
            Assert.Contains("carousel TheCarousel: B1.png, B2.png, B3.png", screen);
            // Two products share a row, separated by " | ". #27 is not among Home's products.
            Assert.Contains("#15 蘆薈汁 零售價格:HK$150.00 你的價格:HK$120.00 | [imagebutton 16.png 16] #16 蘆薈莓果汁", screen);
            Assert.DoesNotContain("#27 ", screen);
            Assert.Contains("[imagebutton cmdCategory] | [imagebutton cmdShoppingCart] | [imagebutton cmdback]", screen);
        }

        [Fact]
        public void TheCarouselMovesThroughEveryBannerAndStartsAgain()
        {
            // Waits for the carousel to step to banner 1, then 2, then wrap back to 0, allowing
            // several seconds for each step.
            Until("; at 1", 8);
            Until("; at 2", 5);
            Until("; at 0", 5);

            // Once Home is left, its carousel is moved no more.
            var carousel = ((NavigationPage)App.HomePage.Detail).CurrentPage.FindByName<CarouselView>("TheCarousel");
            Do("tap cmdCategory");
            int scrolls = 0;
            carousel.ScrollToRequested += (s, e) => scrolls++;
            Thread.Sleep(3500);
            Assert.Equal(0, scrolls);
        }

        [Fact]
        public void HomeSearchesByNumberAndByNameAndResets()
        {
            Do("tap cmdSearch");
            // An empty search lists every product, down to #999.
            Assert.Contains("#999 ", Show());

            Do("type txt_search 27", "tap cmdSearch");
            string screen = Show();
            Assert.Contains("#27 蜂膠", screen);
            // The number search matches #27 but not #26, and hides the carousel.
            Assert.DoesNotContain("#26 ", screen);
            Assert.DoesNotContain("carousel", screen);

            Do("type txt_search 蘆薈", "tap cmdSearch");
            screen = Show();
            Assert.Contains("#15 蘆薈汁", screen);
            Assert.Contains("#61 蘆薈潤膚露", screen);
            Assert.Contains("#28 蘆薈牙膏", screen);
            Assert.DoesNotContain("#26 ", screen);

            Do("tap cmdReset");
            screen = Show();
            // After reset, the entry's text is empty while 蘆薈 still stands in its brackets. Home's
            // carousel and product list return, again without #27.
            Assert.Contains("[entry txt_search:  (蘆薈)]", screen);
            Assert.Contains("carousel", screen);
            Assert.Contains("#65 深海魚油", screen);
            Assert.DoesNotContain("#27 ", screen);
        }

        [Fact]
        public void ACategoryListsItsProductsUnderItsHeader()
        {
            Do("tap cmdCategory");
            // Counts the category buttons, whose image names hold an underscore; there should be
            // 9.
            Assert.Equal(9, Show().Split('\n').Count(l => l.StartsWith("[imagebutton ") && l.Contains("_")));

            Do("tap 3_BeeProducts.png");
            string screen = Show();
            Assert.Contains("image category_2021_Bee.png", screen);
            // Category 3 shows its header image and only its own products, two to a row.
            Assert.Contains("#26 蜂花粉 零售價格:HK$180.00 你的價格:HK$144.00 | [imagebutton 27.png 27] #27 蜂膠", screen);
            Assert.DoesNotContain("#65 ", screen);

            Do("tap cmdCategory", "tap 4_Nutritional.png");
            screen = Show();
            Assert.Contains("image AVG_category_Drinks.png", screen);
            Assert.Contains("#65 深海魚油", screen);
            Assert.Contains("#48 蒜頭素", screen);
        }

        [Fact]
        public void ProductDetailsShowTheProductAndAddItToTheCart()
        {
            Do("tap 65.png 65");
            // Waits for the description fetched from proddetails, which is printed after the page
            // itself.
            string screen = Until("web: 奧米加3");
            Assert.Contains("image 65.png | 產品編號: 65 深海魚油 零售價格:HK$260.00 你的價格:HK$208.00 箱積分:0.180", screen);

            Do("type qty_stepper 3");
            Assert.Contains("[entry order_qty: 3 ()]", Show());
            Assert.Contains("[toast] 成功加入購物車!", Do("tap 加到購物車"));

            OrderDetailModel line = Assert.Single(App.orderdetail);
            Assert.Equal(65, line.prod_id);
            Assert.Equal(3, line.qty);
            // 624 = 3 × the $208.00 member price.
            Assert.Equal(624m, line.dist_price_subtotal);
        }

        [Fact]
        public void AddingAgainAddsToTheLineAlreadyThere()
        {
            AddToCart(15, 2);
            AddToCart(15, 3);

            OrderDetailModel line = Assert.Single(App.orderdetail);
            // The second add merges into the existing line. The quantity is 2 + 3 = 5, the case
            // credits 5 × 0.1 = 0.5, and the subtotal 5 × $120.00 = $600.00.
            Assert.Equal(5, line.qty);
            Assert.Equal(0.5m, line.cc_subtotal);
            Assert.Equal(600m, line.dist_price_subtotal);
        }

        [Fact]
        public void ThePurchaseLimitIsKeptForNewAndExistingLines()
        {
            // #27's limit is 2. Three units are refused on a new line, and one more is refused
            // once the line already holds 2.
            Assert.Contains("[注意] 限購2件", AddToCart(27, 3));
            Assert.Empty(App.orderdetail);

            AddToCart(27, 2);
            Assert.Contains("[注意] 限購2件", Do("type order_qty 1", "tap 加到購物車"));
            Assert.Equal(2, Assert.Single(App.orderdetail).qty);
        }

        [Fact]
        public void OutOfStockDisablesTheButton()
        {
            Do("type txt_search 48", "tap cmdSearch", "tap 48.png 48");

            // #48 has no stock, so its add button is disabled and tapping it adds nothing.
            Assert.Contains("[button 缺貨] (disabled)", Show());
            Assert.Contains("disabled: 缺貨", Do("tap 缺貨"));
            Assert.Empty(App.orderdetail);
        }
    }
}
