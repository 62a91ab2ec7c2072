/*
 * Holds one shop's interface settings as loaded from its KS2_Customer row: platform identity, app
 * and session credentials, and seller identifiers. Expiry times are nullable, so a row without a
 * time gives null rather than a default date.
 */
namespace Torvoza.Kingshop.Entity
{
    using System;

    /// <summary>
    /// 店铺的接口信息
    /// </summary>
    public class ApiInfo
    {
        public int PlatformID { get; set; }
        public string PlatformCode { get; set; }
        public bool IsCentral { get; set; }
        /// <summary>
        /// Text although the row's AutoID is numeric; the tests expect "101" for AutoID 101.
        /// </summary>
        public string AutoID { get; set; }
        public string SellerNo { get; set; }
        public string AppKey { get; set; }
        public string AppSecret { get; set; }
        public string SessionKey { get; set; }
        public DateTime? SessionKeyExpireTime { get; set; }
        public string RefreshKey { get; set; }
        public DateTime? RefreshKeyExpireTime { get; set; }
        public string DeliveryType { get; set; }
        public string MarketID { get; set; }
        public string RealUserId { get; set; }
    }
}
