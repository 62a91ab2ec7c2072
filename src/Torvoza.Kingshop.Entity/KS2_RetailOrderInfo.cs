/*
 * Carries a retail order's receiver details from a platform API, together with the OAID and
 * platform ID, for comparison with a stored order row through Common.IsReceiverInfoMatched.
 */
namespace Torvoza.Kingshop.Entity
{
    /// <summary>
    /// 零售订单的收件人信息
    /// </summary>
    public class KS2_RetailOrderInfo
    {
        public int PlatformID { get; set; }
        public string OAID { get; set; }
        public string ReceiverName { get; set; }
        /// <summary>
        /// Each receiver field has a paired StringIndex property; the tests' reflection over names
        /// starting with "Receiver" fills both.
        /// </summary>
        public string ReceiverNameStringIndex { get; set; }
        public string ReceiverMobile { get; set; }
        public string ReceiverMobileStringIndex { get; set; }
        public string ReceiverPhone { get; set; }
        public string ReceiverPhoneStringIndex { get; set; }
        public string ReceiverState { get; set; }
        public string ReceiverCity { get; set; }
        public string ReceiverDistrict { get; set; }
        public string ReceiverAddress { get; set; }
        public string ReceiverAddressStringIndex { get; set; }
    }
}
