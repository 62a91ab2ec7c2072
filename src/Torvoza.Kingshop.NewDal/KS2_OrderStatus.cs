/*
 * Reads one platform's order-status mapping, pairing each offline status ID with the platform's
 * MappingID text; the tests expect "WAIT_SEND" on platform 99 to give 3.
 */
namespace Torvoza.Kingshop.NewDal
{
    using System.Data;
    using Torvoza.Common.Dal;

    /// <summary>
    /// 平台订单状态与线下状态的映射（KS2_OrderStatusAdd）
    /// </summary>
    public class KS2_OrderStatus
    {
        public DataSet SelectByPlatformID(int platformID)
        {
            return Commons.GetDataSet("SELECT ID, MappingID FROM KS2_OrderStatusAdd WHERE PlatformID=@p0", platformID);
        }
    }
}
