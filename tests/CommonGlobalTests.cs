/*
 * Checks CommonGlobal's stock-export progress map, keyed by a GUID string, and its JDSendGoodsName
 * option. An unknown or removed key is expected to read as 0, and removing a key that was never
 * added must not throw. Other keys keep their values when one is updated or removed.
 */
namespace Torvoza.Kingshop.Api.Tests
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Torvoza.Common.Dal;
    using Xunit;

    public class CommonGlobalTests : DatabaseTest
    {
        [Fact]
        public void TracksStockExportProgress()
        {
            CommonGlobal.RemoveStockProgressDic("never added");
            Assert.Equal(0, CommonGlobal.GetStockProgressDic("g1"));

            CommonGlobal.AddOrUpdateStockProgressDic("g1", 10);
            CommonGlobal.AddOrUpdateStockProgressDic("g2", 20);
            CommonGlobal.AddOrUpdateStockProgressDic("g1", 30);
            Assert.Equal(30, CommonGlobal.GetStockProgressDic("g1"));
            Assert.Equal(20, CommonGlobal.GetStockProgressDic("g2"));

            CommonGlobal.RemoveStockProgressDic("g1");
            Assert.Equal(0, CommonGlobal.GetStockProgressDic("g1"));
            Assert.Equal(20, CommonGlobal.GetStockProgressDic("g2"));
        }

        [Fact]
        public void TracksProgressFromManyTasksAtOnce()
        {
            // 20000 distinct keys are written and read from parallel threads. The 30-second wait
            // makes a deadlock fail the test instead of hanging it.
            string[] guids = Enumerable.Range(0, 20000).Select(i => "task" + i).ToArray();

            Task run = Task.Run(() => Parallel.ForEach(guids, guid =>
            {
                CommonGlobal.AddOrUpdateStockProgressDic(guid, 50);
                CommonGlobal.GetStockProgressDic(guid);
            }));
            Assert.True(run.Wait(TimeSpan.FromSeconds(30)));

            Assert.All(guids, guid => Assert.Equal(50, CommonGlobal.GetStockProgressDic(guid)));
            Parallel.ForEach(guids, CommonGlobal.RemoveStockProgressDic);
            Assert.All(guids, guid => Assert.Equal(0, CommonGlobal.GetStockProgressDic(guid)));
        }

        [Fact]
        public void ReadsTheJDGoodsCategoryOption()
        {
            // The shop's own row has to be ignored: the property reads the option that belongs to
            // no shop.
            Commons.Execute("INSERT INTO KS2_Options (KSCustomer_ID, [Key], DATA) VALUES ('S14', 'KS2_JDSendGoodsName', '一家店的')");
            Commons.Execute("INSERT INTO KS2_Options (KSCustomer_ID, [Key], DATA) VALUES (NULL, 'KS2_JDSendGoodsName', '数码')");

            Assert.Equal("数码", CommonGlobal.JDSendGoodsName);
        }
    }
}
