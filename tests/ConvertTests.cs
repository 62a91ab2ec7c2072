/*
 * Checks Common's number, date and timestamp conversions; none of them touch the database, so the
 * class does not derive from DatabaseTest.
 */
namespace Torvoza.Kingshop.Api.Tests
{
    using System;
    using Torvoza.Kingshop.Api.Common;
    using Xunit;

    public class ConvertTests
    {
        [Fact]
        public void ConvertsNumbersDatesAndTimestamps()
        {
            Assert.Equal(42L, Common.ConvertToInt64(" 42 "));
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), Common.ConvertToDateTime("2024-01-02 03:04:05"));
            // The compact form is date and time digits followed by milliseconds and a zone suffix.
            // The test expects the digits kept as written, 03:04:05.123, not shifted by the +0800.
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5, 123), Common.ConvertToDateTime("20240102030405123+0800"));

            // Ten digits are read as seconds and thirteen as milliseconds since the epoch.
            // ConvertTimeStamp reverses this and drops the milliseconds unless it is asked to keep
            // them.
            DateTime seconds = Common.ConvertLongDateTime("1700000000");
            Assert.Equal(seconds.AddMilliseconds(123), Common.ConvertLongDateTime("1700000000123"));
            Assert.Equal(1700000000L, Common.ConvertTimeStamp(seconds));
            Assert.Equal(1700000000123L, Common.ConvertTimeStamp(seconds.AddMilliseconds(123), true));
            Assert.Equal(1700000000L, Common.ConvertTimeStamp(seconds.AddMilliseconds(123), false));

            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}$", Common.GetRequestTime());
        }

        [Fact]
        public void BadInputGivesZeroNullOrThrows()
        {
            // Null and text with a trailing non-digit give 0, while the surrounding spaces above
            // are accepted. A damaged compact date throws ArgumentException, and other unparsable
            // text throws FormatException.
            Assert.Equal(0L, Common.ConvertToInt64(null));
            Assert.Equal(0L, Common.ConvertToInt64("12x"));
            Assert.Null(Common.ConvertToDateTime(DBNull.Value));
            Assert.Throws<ArgumentException>(() => Common.ConvertToDateTime("2024x102030405123+0800"));
            Assert.Throws<FormatException>(() => Common.ConvertToDateTime("not a date"));
        }
    }
}
