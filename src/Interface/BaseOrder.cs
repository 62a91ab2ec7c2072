/*
 * Base class for platform order downloaders. Subclasses supply PlatformID and the download and
 * conversion logic; the base translates platform order status, refund status and logistics codes
 * into local IDs and provides option checks that abort a download. Each mapping table is loaded on
 * first use for the instance's PlatformID and then reused, and setting the public table properties
 * preloads or replaces it.
 */
namespace Torvoza.Kingshop.Api.Interface
{
    using Torvoza.Kingshop.Commons;
    using Torvoza.Kingshop.NewDal;
    using System;
    using System.Data;
    using Torvoza.Kingshop.Dal.KSCommon;
    using Torvoza.Common.Dal;

    public abstract class BaseOrder:IOrder
    {
        public abstract int PlatformID { get; set; }

        public abstract int ConvertNoteType(string noteType);
        public abstract int ConvertPaymentType(string paymentType);
        public abstract int ConvertInvoiceType(string invoiceType);
        public abstract void Download(DateTime? startTime, DateTime? endTime, String status);
        public abstract void GetTraderates(DateTime? startTime, DateTime? endTime);
        public abstract void O2oDownload(string O2oCustomerID, DateTime? startTime, DateTime? endTime);
        public abstract void Download(string EOrderID);

        public string KSCustomer_ID { get; set; }
        public DataTable KS2_PlatformDataMapping { get; set; }
        public DataTable KS2_RefundStatusMapping { get; set; }
        public DataTable KS2_PlatformDataLogistics { get; set; }
        private DataTable _ks2_Area;
        /// <summary>
        /// Loads the whole area table once per instance; it does not depend on PlatformID.
        /// </summary>
        public DataTable KS2_Area
        {
            get
            {
                if (_ks2_Area == null)
                {
                    _ks2_Area = KS2_Commons.GetTableBySql("SELECT * FROM ks2_Area").Tables[0];
                }
                return _ks2_Area;
            }
        }
     
        // 转换
        public virtual int ConvertOrderStatusID(string orderStatus)
        {
            // The mapped ID string goes through Convert.ToInt16, so a non-numeric ID throws
            // FormatException and an unmapped status throws ArgumentException.
            return Convert.ToInt16(this.GetOrderStatusID(orderStatus));
        }
        public virtual String ConvertRefundStatus(string strMapping)
        {
            return GetRefundStatus(strMapping);
        }

        //获取物流公司
        public virtual string ConvertLogisticsID(string LogisticsCode) 
        {
            return this.GetLogisticsID(LogisticsCode);
        }

        #region // 公共方法

        // 订单状态转换
        private string GetOrderStatusID(string mappingID) 
        {
            // 获取映射表中的数据
            if (this.KS2_PlatformDataMapping == null)
            {
                this.KS2_PlatformDataMapping = new KS2_OrderStatus().SelectByPlatformID(PlatformID).Tables[0];
            }

            // When several rows share a MappingID, the first one wins. No match throws, so a new
            // platform status has to be added to the mapping table before orders carrying it can
            // convert.
            DataRow[] selectedRows = this.KS2_PlatformDataMapping.Select("MappingID = '" + mappingID + "'");
            // 若找到MappingID = mappingID的值,则返回对应的ID
            if (selectedRows.GetLength(0) > 0)
            {
                return selectedRows[0]["ID"].ToString();
            }
            else
            {
                throw new ArgumentException(string.Format("线上订单状态转换成线下状态失败：店铺“{0}”不包含MappingID = '{1}'的订单状态。", this.KSCustomer_ID, mappingID), "mappingID");
            }
        }
        private string GetRefundStatus(string mappingID)
        {
            // 获取映射表中的数据
            if (this.KS2_RefundStatusMapping == null)
            {
                // Cached for the instance's PlatformID, as it was when this first ran.
                this.KS2_RefundStatusMapping = Torvoza.Kingshop.NewDal.KS2_Commons.GetTableBySql("SELECT StatusID,MappingID FROM KS2_OrderGoodsRefundStatusAdd WHERE PlatformID=" + PlatformID + " ").Tables[0];
            }

            DataRow[] selectedRows = this.KS2_RefundStatusMapping.Select("MappingID = '" + mappingID + "'");
            // 若找到MappingID = mappingID的值,则返回对应的ID
            if (selectedRows.GetLength(0) > 0)
            {
                return selectedRows[0]["StatusID"].ToString();
            }
            else
            {
                throw new ArgumentException(string.Format("线上退款状态转换成线下状态失败：店铺“{0}”不包含MappingID = '{1}'的订单状态。", this.KSCustomer_ID, mappingID), "mappingID");
            }
        }

        /// <summary>
        /// 获取物流公司的ID
        /// </summary>
        /// <param name="LogisticsCode">物流公司编码</param>
        /// <returns>物流公司的ID</returns>
        private string GetLogisticsID(string LogisticsCode) 
        {
            // 获取映射表中的数据
            if (this.KS2_PlatformDataLogistics == null)
            {
                /*查询出物流公司信息*/
                this.KS2_PlatformDataLogistics = new KS2_Logistics().SelectLogisticsAddByPlatformID(PlatformID).Tables[0];
            }

            // Unlike the status lookups, an unknown logistics code returns null instead of
            // throwing, so callers must handle null.
            DataRow[] selectedRows = this.KS2_PlatformDataLogistics.Select("PlatformCode = '" + LogisticsCode + "'");
            // 若找到PlatformCode = LogisticsCode的值,则返回对应的LogisticsID
            if (selectedRows.GetLength(0) > 0)
            {
                return selectedRows[0]["LogisticsID"].ToString();
            }
            else
            {
                return null;
            }
        }

        // 在下Api单之前调用，判断Options表里是否包含不下载订单的选项
        protected void JudgeNotDownloadOrder()
        {
            // GetScalar gives null when no row matches, and Convert.ToInt16(null) is 0, so an
            // absent option allows the download. Doubling single quotes keeps the customer ID
            // inside the SQL string literal.
            if (Convert.ToInt16(Torvoza.Common.Dal.Commons.GetScalar("SELECT 1 FROM KS2_Options WHERE KSCustomer_ID='" + (this.KSCustomer_ID ?? "").Replace("'", "''") + "'  AND DATA='1' AND [Key]='KS2_NotDownloadOrder' ")) == 1)
            {
                throw new Exception("已开启不下载订单的选项，不允许下载");
            }
        }
        // 在下Api单之前调用，判断Options表里是否包含不下载售后的选项
        protected void JudgeNotDownloadRefundReturnGoods()
        {
            // Same check as above for the after-sales option; both are meant to be called before a
            // download so that the throw stops it.
            if (Convert.ToInt16(Torvoza.Common.Dal.Commons.GetScalar("SELECT 1 FROM KS2_Options WHERE KSCustomer_ID='" + (this.KSCustomer_ID ?? "").Replace("'", "''") + "'  AND DATA='1' AND [Key]='KS2_NotDownloadRefundAndReturnGoods' ")) == 1)
            {
                throw new Exception("已开启不下载退款退货的选项，不允许下载");
            }
        }
        #endregion

    }
}
