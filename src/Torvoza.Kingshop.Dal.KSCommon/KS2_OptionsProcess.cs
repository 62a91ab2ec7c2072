namespace Torvoza.Kingshop.Dal.KSCommon
{
    using Torvoza.Common.Dal;
    using Torvoza.Kingshop.Commons;

    /// <summary>
    /// 店铺的选项（KS2_Options）
    /// </summary>
    public class KS2_OptionsProcess
    {
        public enum OptionsKey
        {
            订单下载前自动执行订单库存预警,
        }

        /// <summary>
        /// True when the shop's option named after the key has DATA '1'.
        /// </summary>
        public bool IsOptionsTrue(string ksCustomer_ID, OptionsKey key)
        {
            return GetOptionsData(ksCustomer_ID, key.ToString()) == "1";
        }

        /// <summary>
        /// The shop's DATA for the key, "" when there is none. A blank shop ID reads the options
        /// that belong to no shop.
        /// </summary>
        public string GetOptionsData(string ksCustomer_ID, string key)
        {
            return ConvertService.ConvertToString(Commons.GetScalar(
                "SELECT DATA FROM KS2_Options WHERE COALESCE(KSCustomer_ID, '')=@p0 AND [Key]=@p1", ksCustomer_ID ?? "", key));
        }
    }
}
