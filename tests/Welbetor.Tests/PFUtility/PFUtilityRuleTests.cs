/*
 * Checks unit formatting: SIValue splits a number into scaled text and an SI prefix, and the Exif
 * helpers build unsigned rationals that read back as seconds or pixels per centimetre.
 */
using Welbetor.LS.PF.Utility;
using Xunit;

namespace Welbetor.Tests
{
    public class PFUtilityRuleTests
    {
        [Theory]
        [InlineData(12345d, "12.35", "k")]
        [InlineData(0.005d, "5", "m")]
        [InlineData(0d, "0", "")]
        public void SIValueScalesToThePrefixBelow(double value, string text, string prefix)
        {
            // Item1 is the scaled text and Item2 the prefix; 12345 is 12.345 k and comes out as
            // "12.35".
            var formed = SIValue.GetFormedText(value);
            Assert.Equal(text, formed.Item1);
            Assert.Equal(prefix, formed.Item2);
        }

        [Fact]
        public void ExifRationalReadsBackAsSeconds()
        {
            Assert.Equal(1.5m, Exif.ParseUnsignedRational(Exif.CreateUnsignedRationalFromMilliSeconds(1500)));
        }

        [Fact]
        public void ExifFocalPlaneResolutionIsPixelsPerCentimetre()
        {
            // A 12.5 um pixel gives 10000 / 12.5 = 800 pixels per centimetre.
            Assert.Equal(800m, Exif.ParseUnsignedRational((ulong)Exif.CreateUnsignedRationalCentiFromMicron(12.5m)));
        }
    }
}
