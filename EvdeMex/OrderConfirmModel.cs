/*
 * Plain data holder pairing an order id with a reference string and status.
 */
namespace EvdeMex
{
    public class OrderConfirmModel
    {
        public int ord_id { get; set; }
		public string ref_id { get; set; }
		public string order_status { get; set; }
    }
}
