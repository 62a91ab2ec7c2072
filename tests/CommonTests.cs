/*
 * Checks Common's signing, pre-download stock alert, API error translation, call counting,
 * receiver comparison and trace status marking against the shared test database. AddOption writes
 * options keyed by shop ID, and each test uses its own shops (S8, S9) or company name, so the
 * tests stay independent.
 */
namespace Torvoza.Kingshop.Api.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using Torvoza.Common.Dal;
    using Torvoza.Kingshop.Api.Common;
    using Torvoza.Kingshop.Api.Interface;
    using Torvoza.Kingshop.Entity;
    using Xunit;

    public class CommonTests : DatabaseTest
    {
        /// <summary>
        /// Format template in which {0} is the error code and {1} the sub_code. The trailing XML
        /// comment, and in one case text around the XML, check that the response is still found
        /// inside a longer message.
        /// </summary>
        private const string TopError = "<?xml version=\"1.0\" encoding=\"utf-8\"?><error_response><code>{0}</code><msg>Invalid</msg><sub_code>{1}</sub_code><sub_msg>原因</sub_msg></error_response><!--top-->";

        private static void AddOption(string shop, string key, string data)
        {
            Commons.Execute("INSERT INTO KS2_Options (KSCustomer_ID, [Key], DATA) VALUES (@p0, @p1, @p2)", shop, key, data);
        }

        [Fact]
        public void SignsSortedParametersWithTheSecret()
        {
            // Worked example: keys sort ordinally, so B comes before a and a before b. The empty
            // key is dropped, each key is followed by its value, and the secret wraps the whole:
            // "s" + "B3a1b2" + "s". The MD5 of its UTF-8 bytes, as upper-case hex, is the sign.
            string sign = Common.GetSign(new Dictionary<string, string> { { "b", "2" }, { "a", "1" }, { "B", "3" }, { "", "x" } }, "s");

            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("sB3a1b2s"));
            Assert.Equal(string.Concat(hash.Select(b => b.ToString("X2"))), sign);
        }

        /// <summary>
        /// Records the start time of each Download call, so the test can see whether the stock
        /// alert started a download and from what time.
        /// </summary>
        private class RecordingOrder : IOrder
        {
            public string KSCustomer_ID { get; set; }
            public List<DateTime?> Starts { get; } = new List<DateTime?>();

            public void Download(DateTime? startTime, DateTime? endTime, string status)
            {
                Starts.Add(startTime);
            }
        }

        [Fact]
        public void RunsTheStockAlertOnlyWhenTheShopsOptionIsOn()
        {
            // S8 has the option on and a last run time, and the expected download start is half an
            // hour earlier (10:00 gives 9:30). S9 has the option at '0', so nothing is downloaded
            // and the recorder stays empty. The call also sets the order's shop ID.
            AddOption("S8", "订单下载前自动执行订单库存预警", "1");
            AddOption("S8", "LastAutoStockTime", "2024-01-02 10:00:00");
            AddOption("S9", "订单下载前自动执行订单库存预警", "0");
            var order = new RecordingOrder();

            new Common().StockInventoryBeforeDownOrder(order, "S9");
            Assert.Empty(order.Starts);

            new Common().StockInventoryBeforeDownOrder(order, "S8");
            Assert.Equal(new DateTime?[] { new DateTime(2024, 1, 2, 9, 30, 0) }, order.Starts);
            Assert.Equal("S8", order.KSCustomer_ID);
        }

        /// <summary>
        /// A connection failure gets an RDS hint appended. TOP code 27 means an expired session,
        /// even inside a longer message. Code 15 with sub_code "invalid detail status" gets its own
        /// message, and any other code 15 falls back to the sub_msg.
        /// </summary>
        [Theory]
        [InlineData("Unable to connect to the remote server", "Unable to connect to the remote server,请检查RDS能否正常浏览")]
        [InlineData("服务器无法处理请求。 ---> " + TopError + " at Call()", "SessionKey已过期，请重新授权。", "27", "isv.x")]
        [InlineData(TopError, "面单已经被揽收,签收或回收，不允许还原！", "15", "invalid detail status")]
        [InlineData(TopError, "原因", "15", "isv.x")]
        public void TurnsApiErrorsIntoMessages(string error, string message, params object[] codes)
        {
            Assert.Equal(message, Common.ErrorProcess(string.Format(error, codes)));
        }

        [Fact]
        public void LogsAnErrorThatDoesNotParseAndKeepsIt()
        {
            // Text that is not XML comes back unchanged, and one row is written to KS2_Log with
            // source Common.ErrorProcess.
            Assert.Equal("timeout <b>", Common.ErrorProcess("timeout <b>"));
            Assert.Equal(1L, Commons.GetScalar("SELECT COUNT(*) FROM KS2_Log WHERE Source='Common.ErrorProcess'"));
        }

        [Fact]
        public void RecordsApiCallsPerDay()
        {
            // Calls are recorded under the company name taken from the shop-less CompanyName
            // option.
            AddOption("", "CompanyName", "示例公司");

            Common.CallApiSuccess("seller", "淘宝", "taobao.trades.sold.get");
            Common.CallApiSuccess("seller", "淘宝", "taobao.trades.sold.get");

            object count = null;
            // The test allows the count to appear late: it polls up to 100 times at 100 ms, about
            // ten seconds, until the count reaches 2.
            for (int i = 0; i < 100 && !Equals(count, 2); i++)
            {
                Thread.Sleep(100);
                count = Commons.GetScalar("SELECT CallCount FROM KS2_ApiCallRecord WHERE CompanyName='示例公司' AND SellerName='seller' AND PlatformName='淘宝' AND ApiName='taobao.trades.sold.get'");
            }
            Assert.Equal(2, count);
        }

        /// <summary>
        /// A stored order row whose Receiver columns hold each property name upper-cased and padded
        /// with spaces, plus an oaid column.
        /// </summary>
        private static DataRow StoredReceiver(string oaid)
        {
            var table = new DataTable();
            var values = new List<object>();
            foreach (var property in typeof(KS2_RetailOrderInfo).GetProperties().Where(p => p.Name.StartsWith("Receiver")))
            {
                table.Columns.Add(property.Name);
                values.Add(" " + property.Name.ToUpper() + " ");
            }
            table.Columns.Add("oaid");
            values.Add(oaid);
            return table.Rows.Add(values.ToArray());
        }

        /// <summary>
        /// API-side info whose Receiver fields hold each property name lower-cased. It differs from
        /// the stored row only by case and padding, unless the mobile is changed.
        /// </summary>
        private static KS2_RetailOrderInfo ApiReceiver(int platformID, string oaid, string mobile = "receivermobile")
        {
            var info = new KS2_RetailOrderInfo { PlatformID = platformID, OAID = oaid };
            foreach (var property in typeof(KS2_RetailOrderInfo).GetProperties().Where(p => p.Name.StartsWith("Receiver")))
            {
                property.SetValue(info, property.Name.ToLower());
            }
            info.ReceiverMobile = mobile;
            return info;
        }

        [Fact]
        public void MatchesReceiverInfo()
        {
            // Equal non-empty OAIDs match whatever the other fields hold, and different OAIDs do
            // not. With no OAID on either side, fields are compared ignoring case and padding, so
            // only the changed mobile breaks the match. With an OAID only on the API side,
            // platform 2 still matches and platform 1 does not.
            Assert.True(Common.IsReceiverInfoMatched(StoredReceiver("o1"), new KS2_RetailOrderInfo { OAID = "o1" }));
            Assert.False(Common.IsReceiverInfoMatched(StoredReceiver("o1"), ApiReceiver(1, "o2")));

            Assert.True(Common.IsReceiverInfoMatched(StoredReceiver(""), ApiReceiver(1, "")));
            Assert.False(Common.IsReceiverInfoMatched(StoredReceiver(""), ApiReceiver(1, "", "138")));

            Assert.True(Common.IsReceiverInfoMatched(StoredReceiver(""), ApiReceiver(2, "o3", "138")));
            Assert.False(Common.IsReceiverInfoMatched(StoredReceiver(""), ApiReceiver(1, "o3", "138")));
        }

        [Fact]
        public void MarksEveryRowOfATracedOrderSent()
        {
            // Order IDs are compared ignoring case, so both the "A1" and "a1" rows get 1 and "B2"
            // stays 0.
            var orders = new DataTable();
            orders.Columns.Add("EOrderID");
            orders.Columns.Add("SendSuccess", typeof(int));
            orders.Rows.Add("A1", 0);
            orders.Rows.Add("a1", 0);
            orders.Rows.Add("B2", 0);
            var request = new XiaoDianTraceBatchRecordRequest
            {
                trace_list = new List<XiaoDianTraceBatchRecordRequest.TraceRecord> { new XiaoDianTraceBatchRecordRequest.TraceRecord { order_id = "A1" } }
            };

            Common.UpdateTraceBatchRecordSendStatus(orders, request);

            Assert.Equal(new[] { 1, 1, 0 }, orders.AsEnumerable().Select(r => r.Field<int>("SendSuccess")));
        }
    }
}
