/*
 * Checks how Common.GetApiInfo builds an ApiInfo from a shop's KS2_Customer row, which shops it
 * refuses, and how RefreshApiInfoKey reloads keys. Each test adds its shops through AddShop to the
 * one database that DatabaseTest creates. Tests do not clean up, so each test uses its own shop
 * IDs (A1 to A7) to stay clear of the others.
 */
namespace Torvoza.Kingshop.Api.Tests
{
    using System;
    using Torvoza.Common.Dal;
    using Torvoza.Kingshop.Api.Common;
    using Torvoza.Kingshop.Entity;
    using Xunit;

    public class ApiInfoTests : DatabaseTest
    {
        /// <summary>
        /// Only AutoID, platform, AccessThridPartType and the app key and secret vary; seller,
        /// session key and its expiry are the same for every shop, so assertions on them hold for
        /// any shop added here.
        /// </summary>
        private static void AddShop(string id, int autoID, int platformID, string thirdPartType, string appKey = "key", string appSecret = "secret")
        {
            Commons.Execute("INSERT INTO KS2_Customer (AutoID, KSCustomer_ID, PlatformID, AccessThridPartType, SellerNo, AppKey, AppSecret, SessionKey, SessionKeyExpireTime) VALUES (@p0, @p1, @p2, @p3, 'seller', @p4, @p5, 'session', @p6)",
                autoID, id, platformID, thirdPartType, appKey, appSecret, new DateTime(2030, 1, 2, 3, 4, 5));
        }

        [Fact]
        public void LoadsShopApiInfo()
        {
            // Platform 1 with type "2" is expected to give code jushuitan and a central shop; the
            // theory below shows that platform 1 with an empty type gives neither.
            AddShop("A1", 101, 1, "2");

            ApiInfo info = new Common().GetApiInfo("A1");

            Assert.Equal(1, info.PlatformID);
            Assert.Equal("jushuitan", info.PlatformCode);
            Assert.True(info.IsCentral);
            Assert.Equal("101", info.AutoID);
            Assert.Equal("key", info.AppKey);
            Assert.Equal("secret", info.AppSecret);
            Assert.Equal("session", info.SessionKey);
            Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), info.SessionKeyExpireTime);
            Assert.Null(info.RefreshKeyExpireTime);
        }

        /// <summary>
        /// Where the type gives no code, the code follows the platform ID: 36 and 39 give xiaodian
        /// and kuaishou with a null or unmatched type, while platform 1 with an empty type gives a
        /// null code and no central flag.
        /// </summary>
        [Theory]
        [InlineData("A2", 36, null, "xiaodian", true)]
        [InlineData("A3", 39, "9", "kuaishou", true)]
        [InlineData("A4", 1, "", null, false)]
        public void PlatformCodeFallsBackToPlatformID(string id, int platformID, string thirdPartType, string code, bool isCentral)
        {
            AddShop(id, 0, platformID, thirdPartType);

            ApiInfo info = new Common().GetApiInfo(id);

            Assert.Equal(code, info.PlatformCode);
            Assert.Equal(isCentral, info.IsCentral);
        }

        [Fact]
        public void RefusesMissingOfflineAndKeylessShops()
        {
            // Platform 0 counts as an offline shop, and an empty AppSecret is refused even though
            // the AppKey is set. The messages are compared exactly, so changing their text breaks
            // these assertions.
            AddShop("A5", 0, 0, "");
            AddShop("A6", 0, 1, "", appSecret: "");

            Assert.Equal("没有找到对应的店铺信息!", Assert.Throws<Exception>(() => new Common().GetApiInfo("none")).Message);
            Assert.Equal("线下店铺无法与线上交互!", Assert.Throws<Exception>(() => new Common().GetApiInfo("A5")).Message);
            Assert.Equal("没有对应的AppKey!", Assert.Throws<Exception>(() => new Common().GetApiInfo("A6")).Message);
        }

        [Fact]
        public void RefreshesKeysFromTheRowWithTheAutoID()
        {
            AddShop("A7", 107, 1, "");
            ApiInfo info = new Common().GetApiInfo("A7");
            // The update selects the row by AutoID rather than by shop ID, so the test checks that
            // RefreshApiInfoKey finds the row through info.AutoID ("107").
            Commons.Execute("UPDATE KS2_Customer SET AppKey='key2', SessionKey='session2', RefreshKey='refresh2', RefreshKeyExpireTime=@p0 WHERE AutoID=107", new DateTime(2031, 1, 1));

            // The same instance comes back, changed in place.
            Assert.Same(info, Common.RefreshApiInfoKey(info));

            Assert.Equal("key2", info.AppKey);
            Assert.Equal("session2", info.SessionKey);
            Assert.Equal("refresh2", info.RefreshKey);
            Assert.Equal(new DateTime(2031, 1, 1), info.RefreshKeyExpireTime);
        }
    }
}
