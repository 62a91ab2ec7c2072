/*
 * Checks the lookups and option checks that BaseOrder gives a platform's order class.
 * PlatformOrder fixes PlatformID at 99 and makes two of the checks callable. Its other overrides
 * throw, because these tests never download. Mapping rows for platform 98 sit beside those for 99,
 * so a lookup that ignored the platform could return platform 98's value and fail.
 */
namespace Torvoza.Kingshop.Api.Tests
{
    using System;
    using System.Data;
    using System.Linq;
    using Torvoza.Common.Dal;
    using Torvoza.Kingshop.Api.Interface;
    using Xunit;

    public class BaseOrderTests : DatabaseTest
    {
        /// <summary>
        /// A platform's order class as a caller declares it, with only what the base class needs.
        /// </summary>
        private class PlatformOrder : BaseOrder
        {
            /// <summary>
            /// Every mapping lookup in these tests has to pick platform 99's rows over platform
            /// 98's.
            /// </summary>
            public override int PlatformID { get; set; } = 99;

            /// <summary>
            /// Public wrappers, so the test can reach checks that only a derived class can call.
            /// </summary>
            public void CheckOrders() { JudgeNotDownloadOrder(); }
            public void CheckRefunds() { JudgeNotDownloadRefundReturnGoods(); }

            public override int ConvertNoteType(string noteType) => throw new NotSupportedException();
            public override int ConvertPaymentType(string paymentType) => throw new NotSupportedException();
            public override int ConvertInvoiceType(string invoiceType) => throw new NotSupportedException();
            public override void Download(DateTime? startTime, DateTime? endTime, string status) => throw new NotSupportedException();
            public override void GetTraderates(DateTime? startTime, DateTime? endTime) => throw new NotSupportedException();
            public override void O2oDownload(string O2oCustomerID, DateTime? startTime, DateTime? endTime) => throw new NotSupportedException();
            public override void Download(string EOrderID) => throw new NotSupportedException();
        }

        [Fact]
        public void MapsThePlatformsOrderCodes()
        {
            // Each mapping has the same platform code on both platforms with a different offline
            // value: 1 on platform 98, and 3, 5 and 12 on platform 99. The assertions therefore
            // show that the platform filter is applied.
            Commons.Execute("INSERT INTO KS2_OrderStatusAdd (PlatformID, ID, MappingID) VALUES (98, 1, 'WAIT_SEND'), (99, 3, 'WAIT_SEND')");
            Commons.Execute("INSERT INTO KS2_OrderGoodsRefundStatusAdd (PlatformID, StatusID, MappingID) VALUES (98, 1, 'SUCCESS'), (99, 5, 'SUCCESS')");
            Commons.Execute("INSERT INTO KS2_LogisticsAdd (PlatformID, LogisticsID, PlatformCode) VALUES (98, 1, 'SF'), (99, 12, 'SF')");
            Commons.Execute("INSERT INTO ks2_Area (AreaID, AreaName, ParentID) VALUES (110000, '北京', 0)");
            var order = new PlatformOrder { KSCustomer_ID = "S15" };

            Assert.Equal(3, order.ConvertOrderStatusID("WAIT_SEND"));
            Assert.Equal("5", order.ConvertRefundStatus("SUCCESS"));
            Assert.Equal("12", order.ConvertLogisticsID("SF"));
            // An unknown logistics code gives null. An unknown order status throws an
            // ArgumentException whose message names the shop.
            Assert.Null(order.ConvertLogisticsID("NONE"));
            Assert.Contains("S15", Assert.Throws<ArgumentException>(() => order.ConvertOrderStatusID("CLOSED")).Message);
            // KS2_Area is expected to hold exactly the one row inserted above.
            Assert.Equal(new object[] { "北京" }, order.KS2_Area.AsEnumerable().Select(r => r["AreaName"]));
        }

        [Fact]
        public void RefusesDownloadsThatTheShopsOptionsForbid()
        {
            // S16 forbids orders and has the refund option at '0', while S17 forbids only refunds.
            // Each check reads only its own key, so the two crossed calls below must not throw.
            Commons.Execute("INSERT INTO KS2_Options (KSCustomer_ID, [Key], DATA) VALUES ('S16', 'KS2_NotDownloadOrder', '1'), ('S16', 'KS2_NotDownloadRefundAndReturnGoods', '0'), ('S17', 'KS2_NotDownloadRefundAndReturnGoods', '1')");
            var forbidsOrders = new PlatformOrder { KSCustomer_ID = "S16" };
            var forbidsRefunds = new PlatformOrder { KSCustomer_ID = "S17" };

            Assert.Equal("已开启不下载订单的选项，不允许下载", Assert.Throws<Exception>(() => forbidsOrders.CheckOrders()).Message);
            forbidsOrders.CheckRefunds();
            Assert.Equal("已开启不下载退款退货的选项，不允许下载", Assert.Throws<Exception>(() => forbidsRefunds.CheckRefunds()).Message);
            forbidsRefunds.CheckOrders();
        }
    }
}
