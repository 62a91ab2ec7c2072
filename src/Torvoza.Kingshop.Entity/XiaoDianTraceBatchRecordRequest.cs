/*
 * Lists the orders in one batch of trace records; UpdateTraceBatchRecordSendStatus reads each
 * entry's order_id to mark rows sent.
 */
namespace Torvoza.Kingshop.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// 小店批量回传溯源记录的请求
    /// </summary>
    public class XiaoDianTraceBatchRecordRequest
    {
        public List<TraceRecord> trace_list { get; set; }

        public class TraceRecord
        {
            public string order_id { get; set; }
        }
    }
}
