/*
 * Plain data holders with auto-properties and no logic or validation: ShippingAddressModel keeps a
 * contact name, phone, three address lines, remarks and an integer rid; StockModel pairs a stock
 * count with max_order; TestOrderModel flattens one order line, its price and total figures and
 * its shipping contact into a single object. Nothing here links the classes, so any copying
 * between them happens in calling code, and unset strings stay null while numbers start at zero.
 */
namespace EvdeMex {
    public class ShippingAddressModel {
        public string Attn {
            get;
            set;
        }
        public string Tel {
            get;
            set;
        }
        public string Addr1 {
            get;
            set;
        }
        public string Addr2 {
            get;
            set;
        }
        public string Addr3 {
            get;
            set;
        }
        public string remarks {
            get;
            set;
        }
        public int rid {
            get;
            set;
        }
    }

    public class StockModel {
        /// <summary>
        /// Both counts default to 0, and nothing here checks stock against max_order or rejects
        /// negative values.
        /// </summary>
        public int max_order {
            get;
            set;
        }
        public int stock {
            get;
            set;
        }
    }
    /// <summary>
    /// Declared without an access modifier, so the class is internal and usable only inside this
    /// assembly.
    /// </summary>
    class TestOrderModel {
        public int ord_id {
            get;
            set;
        }
        public int prod_id {
            get;
            set;
        }
        public int qty {
            get;
            set;
        }
        public decimal unit_price {
            get;
            set;
        }
        public decimal sale_price {
            get;
            set;
        }
        public decimal dist_price {
            get;
            set;
        }
        public decimal cc {
            get;
            set;
        }
        public decimal discounted_subtotal {
            get;
            set;
        }
        public string dist_id {
            get;
            set;
        }
        public string price_level {
            get;
            set;
        }
        public decimal grand_total {
            get;
            set;
        }
        public decimal total_discount {
            get;
            set;
        }
        public decimal total_sale {
            get;
            set;
        }
        public decimal total_dist {
            get;
            set;
        }
        public decimal total_cc {
            get;
            set;
        }
        /// <summary>
        /// A double, unlike the decimal money fields; C# has no implicit conversion between the
        /// two, so combining it with them needs an explicit cast.
        /// </summary>
        public double discount_level {
            get;
            set;
        }
        public decimal total_transporation {
            get;
            set;
        }
        public string ship_attn {
            get;
            set;
        }
        public string ship_addr1 {
            get;
            set;
        }
        public string ship_addr2 {
            get;
            set;
        }
        public string ship_addr3 {
            get;
            set;
        }
        public string ship_tel {
            get;
            set;
        }
        public string ship_remarks {
            get;
            set;
        }
        public string prod_name {
            get;
            set;
        }
    }
}
