/*
 * Drives checkout against the in-process shop server and checks what reaches it. The tests cover
 * the order sent, the alerts for missing choices, pickup without a fee, the price-list check,
 * server failures and the gateway's paid and unpaid answers. Every test starts on Checkout with
 * one #475 in the cart. The gateway rejects payment unless a test sets
 * ShopServer.Shop.GatewayPays, which PhoneTest resets before each test.
 */
using System.Linq;
using System.Text.Json;
using Xunit;

namespace EvdeMex.Tests
{
    public class OrderTests : PhoneTest
    {
        public OrderTests()
        {
            SignIn();
            AddToCart(475, 1);
            Do("tap cmdShoppingCart", "tap 結帳");
            // Waits until the first row naming the member is printed, so the checkout page has its
            // data before a test taps anything.
            Until("1. 黃美玲");
        }

        [Fact]
        public void CheckoutToANewAddressSubmitsTheOrderAndOpensPayment()
        {
            Do("tap chkNewAddr", "type txt_recepient 黃先生", "type txt_tel 91112222", "type txt_addr 九龍塘1號", "type txt_remarks 下午送", "tap 付款");
            Until("== PurchaseResult ==");

            // The order is read straight from the server's in-memory list. Its grand_total of
            // 1,850 is 2,000 less the 200 line discount plus the 50 fee.
            ShopServer.Order order = ShopServer.Shop.Orders.Last();
            Assert.Equal(App.order_id, order.ord_id);
            Assert.Equal("1003", order.dist_id);
            Assert.Equal(1850m, order.grand_total);
            Assert.Equal(2m, order.total_cc);
            JsonElement line = Assert.Single(order.lines);
            Assert.Equal(200m, line.GetProperty("total_discount").GetDecimal());
            Assert.Equal(475, line.GetProperty("prod_id").GetInt32());
            Assert.Equal("WSP", line.GetProperty("price_level").GetString());
            Assert.Equal("黃先生", line.GetProperty("ship_attn").GetString());
            Assert.Equal("九龍塘1號", line.GetProperty("ship_addr1").GetString());
            Assert.Equal("91112222", line.GetProperty("ship_tel").GetString());
            Assert.Equal("下午送", line.GetProperty("ship_remarks").GetString());
        }

        [Fact]
        public void EachMissingChoiceGetsItsAlert()
        {
            // Each alert answers a different missing choice. The unchanged order count afterwards
            // shows that none of these taps posted an order.
            int orders = ShopServer.Shop.Orders.Count;
            Assert.Contains("[注意] 請選擇送貨方式", Do("tap 付款"));
            Assert.Contains("[注意] 請選擇取貨中心", Do("tap chkPickup", "tap 付款"));
            Assert.Contains("[注意] 請選擇送貨地址", Do("tap chkStoredAddr", "tap 付款"));
            Assert.Contains("[注意] 請填寫地址、電話、收件人", Do("tap chkNewAddr", "type txt_recepient 黃先生", "type txt_tel 91112222", "tap 付款"));
            Assert.Equal(orders, ShopServer.Shop.Orders.Count);
        }

        [Fact]
        public void PickupWaivesTheDeliveryFee()
        {
            Assert.Contains("運費: $50.00", Show());

            // Choosing the second pickup centre removes the $50.00 fee, so the total equals the
            // discounted $1,800.00. The centre's name is then sent as ship_addr1.
            Do("tap chkPickup", "pick lstPickup 2");
            string screen = Show();
            Assert.Contains("折扣後: $1,800.00\n運費: $0.00\n總金額: $1,800.00", screen);

            Do("tap 付款");
            Until("== PurchaseResult ==");
            Assert.Equal(1800m, ShopServer.Shop.Orders.Last().grand_total);
            Assert.Equal("元朗購貨中心", ShopServer.Shop.Orders.Last().lines[0].GetProperty("ship_addr1").GetString());
        }

        [Fact]
        public void APriceListChangeClearsTheSession()
        {
            // The server reads its data file at each request, so this edit applies to the next
            // call without a restart.
            EditData("\"pricelist_ver\": 1", "\"pricelist_ver\": 2");
            int orders = ShopServer.Shop.Orders.Count;

            Do("tap chkStoredAddr", "pick lstView 1", "tap 付款");
            Until("[注意] 價目表已更新，請重新登錄!");

            Assert.Contains("== MainPage ==", Show());
            Assert.Null(App.fbo);
            Assert.Empty(App.products);
            Assert.Empty(App.orderdetail);
            // The unchanged count shows that the price-list check stops the order before it is
            // posted.
            Assert.Equal(orders, ShopServer.Shop.Orders.Count);
        }

        [Fact]
        public void PayingWhileTheServerIsDownAsksToTryLater()
        {
            Do("tap chkStoredAddr", "pick lstView 1");
            // Points the app at a port the test expects to give no answer. Both the stored-address
            // path and the pickup path must show the try-later alert and stay on Checkout.
            App.url = "http://127.0.0.1:9/";
            Do("tap 付款");
            Until("[注意] 請稍後再試!");

            Do("tap chkPickup", "pick lstPickup 1", "tap 付款");
            Until("[注意] 請稍後再試!");
            Assert.Contains("== Checkout ==", Show());
        }

        [Fact]
        public void AnUnpaidOrderIsRejectedAndKeepsTheCart()
        {
            // PhoneTest has reset GatewayPays to false, so the gateway redirects with Rejected and
            // the cart keeps its one line.
            Do("tap chkStoredAddr", "pick lstView 1", "tap 付款");
            string screen = Until("== PurchaseResult ==");

            Assert.Contains("付款被拒，參考編號:" + App.referenceno + ",請聯繫銀行", screen);
            Assert.Contains("[button 再試一次]", screen);
            Assert.Single(App.orderdetail);

            Do("tap 再試一次");
            Assert.StartsWith("== Checkout ==", Show());
        }

        [Fact]
        public void APaidOrderShowsItsNumberAndEmptiesTheCart()
        {
            // Set before paying, because the gateway reads it when the payment page is requested.
            ShopServer.Shop.GatewayPays = true;
            Do("tap chkStoredAddr", "pick lstView 1", "tap 付款");
            string screen = Until("== PurchaseResult ==");

            Assert.Contains("訂單號:" + App.order_id + " 已支付成功!，參考編號:" + App.referenceno, screen);
            Assert.Contains("[button 返回首頁]", screen);
            Assert.Empty(App.orderdetail);

            Do("tap 返回首頁");
            Assert.StartsWith("== Home ==", Show());
        }

        [Fact]
        public void OrderHistoryListsTheOrderSent()
        {
            Do("tap chkStoredAddr", "pick lstView 1", "tap 付款");
            Until("== PurchaseResult ==");

            Do("menu 購貨記錄");
            Until(App.order_id + " ");
            // A history row reads: order number, today's date in the current culture's short
            // pattern, the source APP set by the server, the 2 case credits to three places, and
            // the grand total.
            Assert.Contains(App.order_id + " " + System.DateTime.Now.ToString("d") + " APP 2.000 $1,850.00", Show());
        }
    }
}
