namespace Torvoza.Kingshop.NewDal
{
    using System.Data;
    using Torvoza.Common.Dal;
    using Torvoza.Kingshop.Dal.KSCommon;

    public class KS2_Commons
    {
        public static DataSet GetTableBySql(string sql)
        {
            return Commons.GetDataSet(sql);
        }

        /// <summary>
        /// The DATA of the option that belongs to no shop, "" when there is none.
        /// </summary>
        public string GetOptionsData(string key)
        {
            return new KS2_OptionsProcess().GetOptionsData("", key);
        }
    }
}
