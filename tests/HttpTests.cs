/*
 * Runs Common's post and download helpers against a local TestServer and checks the returned text
 * along with each request the server recorded, written as method, path with query and body joined
 * by spaces.
 */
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
            // The handler gets the 1-based request count, so only the first try gets a 500 and the
            // second gets 200.
            using (var server = new TestServer(n => n == 1 ? (500, "busy") : (200, "成功")))
            {
                string result = Common.DoPost(server.Url + "form", new Dictionary<string, string> { { "a", "1" }, { "b", "x y&z" } });

                Assert.Equal("成功", result);
                // Two identical entries show the failed post was sent again unchanged, with x y&z
                // encoded as x+y%26z.
                Assert.Equal(new[] { "POST /form a=1&b=x+y%26z", "POST /form a=1&b=x+y%26z" }, server.Requests);
            }
        }

        [Fact]
        public void RethrowsAfterTheLastTry()
        {
            using (var server = new TestServer(n => (500, "busy")))
            {
                // With 1 as the last argument, the test expects a single request and the
                // WebException to reach the caller.
                Assert.Throws<WebException>(() => Common.DoPost(server.Url, new Dictionary<string, string>(), null, 1));
                Assert.Single(server.Requests);
            }
        }

        [Fact]
        public void PostsParametersInTheQueryString()
        {
            using (var server = new TestServer(n => (200, "已收到")))
            {
                string result = new Common().DoPost(server.Url + "api", new Dictionary<string, string> { { "a", "1" }, { "b", "x y&z" } });

                Assert.Equal("已收到", result);
                // The trailing space marks an empty body, because these pairs travel in the query
                // string.
                Assert.Equal(new[] { "POST /api?a=1&b=x+y%26z " }, server.Requests);
            }
        }

        [Fact]
        public void DownloadsAnImagesBytes()
        {
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0xFF, 0x00 };
            // Setting Bytes makes the server send these bytes as the body instead of the handler's
            // text.
            using (var server = new TestServer(n => (200, "")) { Bytes = png })
            {
                Assert.Equal(png, Common.DownImage(server.Url + "img.png"));
                Assert.Equal(new[] { "GET /img.png " }, server.Requests);
            }
        }
    }
}
