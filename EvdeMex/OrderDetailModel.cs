/*
 * Plain data holder for one product line of an order: ids, display name, image, quantity, and
 * decimal prices.
 */
using Xamarin.Forms;

namespace EvdeMex
{
    public class OrderDetailModel
    {
        public int ord_id { get; set; }
        public int prod_id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public int qty { get; set; }
        public decimal unit_price { get; set; }
        public decimal sale_price { get; set; }
        public decimal dist_price { get; set; }
        public decimal case_credit { get; set; }
        /// <summary>
        /// These four subtotals are only stored; nothing here derives them from qty or the prices.
        /// </summary>
        public decimal discounted_subtotal { get; set; }
        public decimal cc_subtotal { get; set; }
        public decimal dist_price_subtotal { get; set; }
        public decimal sale_price_subtotal { get; set; }
    }
}
