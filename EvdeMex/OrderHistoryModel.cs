using System;

namespace EvdeMex
{
    /// <summary>
    /// One past order of the member, as the server's order history lists it.
    /// </summary>
    public class OrderHistoryModel
    {
        public int ord_id { get; set; }
        public DateTime order_date { get; set; }
        public string source { get; set; }
        public decimal total_cc { get; set; }
        public decimal grand_total { get; set; }
    }
}
