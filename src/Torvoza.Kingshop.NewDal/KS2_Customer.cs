namespace Torvoza.Kingshop.NewDal
{
    using System.Data;
    using Torvoza.Common.Dal;

    /// <summary>
    /// 店铺（KS2_Customer）
    /// </summary>
    public class KS2_Customer
    {
        /// <summary>
        /// The shop's row, or null.
        /// </summary>
        public DataRow GetApiInfo(string ksCustomer_ID)
        {
            return Commons.GetRow("SELECT * FROM KS2_Customer WHERE KSCustomer_ID=@p0", ksCustomer_ID);
        }

        /// <summary>
        /// The row with that AutoID, or null.
        /// </summary>
        public static DataRow SelectThirdPlatformInfo(string autoID)
        {
            return Commons.GetRow("SELECT * FROM KS2_Customer WHERE AutoID=@p0", autoID);
        }
    }
}
