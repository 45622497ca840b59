/*
 * Holds one product's catalog and stock values as plain settable properties, with no checks
 * linking prices, stock and order limits.
 */
namespace EvdeMex
{
    public class ProductModel
    {
        public string Name { get; set; }
        /// <summary>
        /// Prices and CC use decimal, avoiding binary floating-point rounding.
        /// </summary>
        public decimal ListPrice { get; set; }
        public decimal memberPrice { get; set; }
        public decimal CC { get; set; }
        public string Image { get; set; }
        public int prod_id { get; set; }
        public int ProductCategory { get; set; }
        public int home { get; set; }

        public int max_order_qty { get; set; }
        public int stock_qty { get; set; }

    }
}
