/*
 * Checks UsFormatterConverter. A DateTime written under en-US must read back unchanged, time
 * included, under de-DE, and a null string must be written as empty.
 */
using System;
using System.Globalization;
using System.Threading;
using RentaRa.IO;
using Xunit;

namespace Tests.RentaRa
{
    public class UsFormatterConverterTests
    {
        [Fact]
        public void DateWithTimeReadsBackOnAnotherCulture()
        {
            var converter = new UsFormatterConverter();
            var written = new DateTime(2024, 3, 15, 14, 30, 5);
            var culture = Thread.CurrentThread.CurrentCulture;
            // The thread culture is restored in finally, so a failed assertion cannot leave de-DE
            // set for later tests on this thread.
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                var text = converter.ToString(written);
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(written, converter.ToDateTime(text));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NullStringIsWrittenEmpty()
        {
            Assert.Equal(string.Empty, new UsFormatterConverter().ToString(null));
        }
    }
}
