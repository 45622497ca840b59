/*
 * Checks the cart page of member 1003: line text, totals, delivery fee hints, the plus, minus and
 * delete buttons, and the checks made when 結帳 is tapped. xUnit makes a new instance for each test,
 * so every test begins on a newly started phone with its own sign-in.
 */
using Xunit;

namespace EvdeMex.Tests
{
    public class CartTests : PhoneTest
    {
        public CartTests()
        {
            SignIn();
        }

        [Fact]
        public void TheCartTotalsApplyTheDiscountAndTheDeliveryFee()
        {
            // One #475 traced: $2,000.00 less the $200.00 discount gives $1,800.00, and the $50.00
            // fee makes $1,850.00. The hint's $1,200.00 is what $1,800.00 lacks of $3,000.00.
            AddToCart(475, 1);
            Do("tap cmdShoppingCart");
            string screen = Show();

            Assert.Contains("1. image 475.png #475 營養套裝 單價:$2,000.00 數量:1", screen);
            Assert.Contains("箱積分:2.000\n小計:$2,000.00\n折扣後: $1,800.00\n運費: $50.00\n總金額: $1,850.00", screen);
            Assert.Contains("可以免費到產品中心自取 或 選購多 $1,200.00可以免費送貨", screen);

            Do("tap cmdAdd 475");
            screen = Show();
            Assert.Contains("數量:2", screen);
            // With two units, 2 × $1,800.00 = $3,600.00 and the fee falls to $0.00.
            Assert.Contains("折扣後: $3,600.00\n運費: $0.00\n總金額: $3,600.00", screen);
            Assert.Contains("可以免費到產品中心自取或送貨", screen);
        }

        [Fact]
        public void MinusDownToZeroRemovesTheLineAndDeleteRemovesIt()
        {
            AddToCart(15, 2);
            AddToCart(16, 1);
            Do("tap cmdShoppingCart", "tap cmdSubtract 15");
            Assert.Contains("#15 蘆薈汁 單價:$120.00 數量:1", Show());

            Do("tap cmdSubtract 15");
            string screen = Show();
            Assert.DoesNotContain("#15 ", screen);
            Assert.Contains("1. image 16.png #16", screen);

            Do("tap cmdDelete 16");
            Assert.Empty(App.orderdetail);
            // With the cart empty, the $50.00 fee is still the whole total.
            Assert.Contains("總金額: $50.00", Show());
        }

        [Fact]
        public void PlusMinusAndDeleteTakeProductNumbersAbove32767()
        {
            // Renumbers product 999 to 40000, past short.MaxValue (32767). The phone is started
            // again and signed in because the product list is loaded at sign-in.
            EditData("999", "40000");
            global::Phone.Phone.Start(Server);
            SignIn();
            AddToCart(40000, 1);

            Do("tap cmdShoppingCart", "tap cmdAdd 40000");
            Assert.Equal(2, Assert.Single(App.orderdetail).qty);
            Do("tap cmdSubtract 40000");
            Assert.Equal(1, Assert.Single(App.orderdetail).qty);
            Do("tap cmdDelete 40000");
            Assert.Empty(App.orderdetail);
        }

        [Fact]
        public void PlusIsRefusedPastThePurchaseLimit()
        {
            AddToCart(27, 2);
            Do("tap cmdShoppingCart");

            // #27 has a limit of 2, so the third unit is refused and the quantity stays 2.
            Assert.Contains("[注意] 限購2件", Do("tap cmdAdd 27"));
            Assert.Equal(2, Assert.Single(App.orderdetail).qty);
        }

        [Fact]
        public void CheckoutIsRefusedBelow500()
        {
            AddToCart(15, 1);
            Do("tap cmdShoppingCart");

            Assert.Contains("[注意] 訂單最低金額為$500!", Do("tap 結帳"));
            Assert.StartsWith("== Cart ==", Show());
        }

        [Fact]
        public void CheckoutIsAllowedAt26CaseCreditsAndRefusedPastThem()
        {
            // #475 carries 2 case credits a unit. Thirteen units make 26, which is still allowed,
            // and a fourteenth makes 28, which is refused.
            AddToCart(475, 13);
            Do("tap cmdShoppingCart", "tap 結帳");
            Assert.StartsWith("== Checkout ==", Show());

            Do("tap cmdShoppingCart", "tap cmdAdd 475");
            Assert.Contains("已超過上限26CC", Do("tap 結帳"));
            Assert.StartsWith("== Cart ==", Show());
        }
    }
}
