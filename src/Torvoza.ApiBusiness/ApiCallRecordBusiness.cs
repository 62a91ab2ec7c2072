/*
 * Counts API calls per day without making callers wait: AddRecoredAsync puts each five-string
 * record on a shared queue, and one background thread, started by the static constructor, takes
 * records in order and updates or inserts rows of KS2_ApiCallRecord.
 */
namespace Torvoza.ApiBusiness
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;
    using Torvoza.Common.Dal;

    /// <summary>
    /// 接口调用统计：记录交给后台线程，逐条写入 KS2_ApiCallRecord
    /// </summary>
    public static class ApiCallRecordBusiness
    {
        private static readonly BlockingCollection<List<string>> Records = new BlockingCollection<List<string>>();

        static ApiCallRecordBusiness()
        {
            // As a background thread it does not keep the process alive, so records still queued
            // at exit are not written.
            new Thread(WriteRecords) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Queues the record (company, seller, platform, API, detail) and returns at once.
        /// </summary>
        public static void AddRecoredAsync(List<string> messageList)
        {
            try
            {
                Records.Add(messageList);
            }
            catch (Exception ex)
            {
                Log.Instance.SaveLog("ApiCallRecordBusiness.AddRecoredAsync", ex);
            }
        }

        /// <summary>
        /// Raises the count of the day's row for the company, seller, platform and API, or
        /// inserts that row.
        /// </summary>
        private static void WriteRecords()
        {
            // Blocks while the queue is empty; CompleteAdding is never called, so this loop runs
            // for the process's life.
            foreach (List<string> record in Records.GetConsumingEnumerable())
            {
                try
                {
                    // The UPDATE binds @p0 to @p4; Detail (@p5) is only stored by the first
                    // insert, and a second call that day raises CallCount from 1 to 2.
                    object[] values = { record[0], record[1], record[2], record[3], DateTime.Today, record[4] };
                    if (Commons.Execute("UPDATE KS2_ApiCallRecord SET CallCount=CallCount+1 WHERE CompanyName=@p0 AND SellerName=@p1 AND PlatformName=@p2 AND ApiName=@p3 AND CallDate=@p4", values) == 0)
                    {
                        Commons.Execute("INSERT INTO KS2_ApiCallRecord (CompanyName, SellerName, PlatformName, ApiName, CallDate, Detail, CallCount) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1)", values);
                    }
                }
                catch (Exception ex)
                {
                    // Catching here keeps the writer thread alive after a bad record.
                    Log.Instance.SaveLog("ApiCallRecordBusiness.AddRecoredAsync", ex);
                }
            }
        }
    }
}
