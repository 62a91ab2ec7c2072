/*
 * Reads one platform's logistics-code mapping as LogisticsID and PlatformCode columns; a platform
 * with no rows gives an empty table.
 */
namespace Torvoza.Kingshop.NewDal
{
    using System.Data;
    using Torvoza.Common.Dal;

    /// <summary>
    /// 平台物流公司编码与物流公司的映射（KS2_LogisticsAdd）
    /// </summary>
    public class KS2_Logistics
    {
        public DataSet SelectLogisticsAddByPlatformID(int platformID)
        {
            return Commons.GetDataSet("SELECT LogisticsID, PlatformCode FROM KS2_LogisticsAdd WHERE PlatformID=@p0", platformID);
        }
    }
}
