namespace Torvoza.Kingshop.Api.Tests
{
    using System.Collections.Generic;
    using System.Net;
    using Torvoza.Kingshop.Api.Common;
    using Xunit;

    public class HttpTests : DatabaseTest
    {
        [Fact]
        public void PostsUrlEncodedFormAndRetriesAFailure()
        {
            using (var server = new TestServer(n => n == 1 ? (500, "busy") : (200, "成功")))
            {
                string result = Common.DoPost(server.Url + "form", new Dictionary<string, string> { { "a", "1" }, { "b", "x y&z" } });

                Assert.Equal("成功", result);
                Assert.Equal(new[] { "POST /form a=1&b=x+y%26z", "POST /form a=1&b=x+y%26z" }, server.Requests);
            }
        }

        [Fact]
        public void RethrowsAfterTheLastTry()
        {
            using (var server = new TestServer(n => (500, "busy")))
            {
                Assert.Throws<WebException>(() => Common.DoPost(server.Url, new Dictionary<string, string>(), null, 1));
                Assert.Single(server.Requests);
            }
        }

        [Fact]
        public void PostsParametersInTheQueryString()
        {
            using (var server = new TestServer(n => (200, "已收到")))
            {
                string result = new Common().DoPost(server.Url + "api", new Dictionary<string, string> { { "a", "1" }, { "b", "2" } });

                Assert.Equal("已收到", result);
                Assert.Equal(new[] { "POST /api?a=1&b=2 " }, server.Requests);
            }
        }

        [Fact]
        public void DownloadsAUrlsText()
        {
            using (var server = new TestServer(n => (200, "图片")))
            {
                Assert.Equal("图片", Common.DownImage(server.Url + "img.png"));
                Assert.Equal(new[] { "GET /img.png " }, server.Requests);
            }
        }
    }
}
