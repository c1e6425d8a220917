using System;
using System.Linq;
using System.Runtime.InteropServices;
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using Xunit;

namespace Welbetor.Tests
{
    public class ImageProcessingTests
    {
        /// <summary>
        /// The table covers every 16-bit value, shifted by add and wrapped to a byte. For example,
        /// Lut(1) maps 255 to 0.
        /// </summary>
        private static byte[] Lut(int add) => Enumerable.Range(0, 65536).Select(v => (byte)((v + add) & 0xFF)).ToArray();

        [Fact]
        public void ContrastLutMapsGray16ToGray8()
        {
            // The high byte becomes the output: 10 maps to 0, 256 to 1 and 65535 to 255.
            var lut = Enumerable.Range(0, 65536).Select(v => (byte)(v >> 8)).ToArray();

            Assert.Equal(new byte[] { 0, 1, 255 }, ContrastEnhancer.Gray16ToGray8(new ushort[] { 10, 256, 65535 }, lut));
        }

        [Fact]
        public void AllComposersPutEachChannelInItsByteAndLeaveMissingChannelZero()
        {
            // More pixels than one chunk of ComposeToRGBA_V5 (100000) and one partition of ComposeToRGBA (262144).
            const int n = 300001;
            var ch1 = Enumerable.Range(0, n).Select(i => (ushort)i).ToArray();
            var ch2 = Enumerable.Range(0, n).Select(i => (ushort)(i * 3)).ToArray();
            // The ushort cast wraps. For i = 300000, i * 7 = 2100000 becomes 2848.
            var ch4 = Enumerable.Range(0, n).Select(i => (ushort)(i * 7)).ToArray();
            var l1 = Lut(0); var l2 = Lut(1); var l4 = Lut(2);

            // Four bytes per pixel in channel order. Channel 3 is passed as null, so byte 2 of
            // each pixel stays at the array's initial 0.
            var expected = new byte[n * 4];
            for (int i = 0; i < n; i++)
            {
                expected[i * 4] = l1[ch1[i]];
                expected[i * 4 + 1] = l2[ch2[i]];
                expected[i * 4 + 3] = l4[ch4[i]];
            }

            Assert.Equal(expected, RGBMaker.ComposeToRGBA1(ch1, l1, ch2, l2, null, null, ch4, l4));
            Assert.Equal(expected, RGBMaker.ComposeToRGBA3(ch1, l1, ch2, l2, null, null, ch4, l4));
            Assert.Equal(expected, RGBMaker.ComposeToRGBA4(ch1, l1, ch2, l2, null, null, ch4, l4));

            var mem = Marshal.AllocHGlobal(n * 4);
            try
            {
                var result = new byte[n * 4];
                // AllocHGlobal does not clear memory, so the block is zeroed first. Otherwise the
                // untouched channel-3 byte could hold anything.
                Marshal.Copy(new byte[n * 4], 0, mem, n * 4);
                RGBMaker.ComposeToRGBA_V5(ch1, l1, ch2, l2, null, null, ch4, l4, mem);
                Marshal.Copy(mem, result, 0, n * 4);
                Assert.Equal(expected, result);

                // The block is zeroed again so the second composer cannot pass on the first one's
                // output.
                Marshal.Copy(new byte[n * 4], 0, mem, n * 4);
                RGBMaker.ComposeToRGBA(ch1, l1, ch2, l2, null, null, ch4, l4, mem);
                Marshal.Copy(mem, result, 0, n * 4);
                Assert.Equal(expected, result);
            }
            finally
            {
                Marshal.FreeHGlobal(mem);
            }
        }

        [Fact]
        public void ComposersRefuseChannelsOfDifferentSize()
        {
            var a = new ushort[4];
            var b = new ushort[5];
            var l = Lut(0);

            // Channels 1 and 3 hold 4 and 5 pixels.
            Assert.Throws<ArgumentOutOfRangeException>(() => RGBMaker.ComposeToRGBA1(a, l, null, null, b, l, null, null));
            Assert.Throws<ArgumentOutOfRangeException>(() => RGBMaker.ComposeToRGBA3(a, l, null, null, b, l, null, null));
            // IntPtr.Zero works here only because the size check throws before anything is
            // written.
            Assert.Throws<ArgumentOutOfRangeException>(() => RGBMaker.ComposeToRGBA(a, l, null, null, b, l, null, null, IntPtr.Zero));
        }

        [Fact]
        public void SingleGrayUsesColorLutAsWholePixel()
        {
            var lut = new uint[65536];
            // Pixel 5 takes the whole 32-bit entry, low byte first, so 0x11223344 gives 44 33 22
            // 11. Pixel 6 has entry 0.
            lut[5] = 0x11223344;

            Assert.Equal(new byte[] { 0x44, 0x33, 0x22, 0x11, 0, 0, 0, 0 }, RGBMaker.SingleGray16ToColor24(new ushort[] { 5, 6 }, lut));
        }

        [Fact]
        public void HsvConvertsFromAndBackToRgb()
        {
            // For 255,0,51 the max is 255 and the min is 0, so saturation is 1. Hue is 360 + 60 *
            // (0 - 51) / 255 = 348.
            var hsv = HSV.FromRGB(255, 0, 51);
            Assert.Equal(348, hsv.Hue, 6);
            Assert.Equal(1, hsv.Saturation, 6);
            Assert.Equal("#FF0033", hsv.ToColorName());

            var gray = HSV.FromRGB("#808080");
            Assert.Equal(0, gray.Saturation);
            Assert.Equal("#808080", gray.ToColorName());

            // An eight-digit value with a trailing ';' is accepted. The leading pair is dropped
            // and the last six digits are kept. The three-digit short form is refused.
            Assert.Equal("#00FF00", HSV.FromRGB("CC00FF00;").ToColorName());
            Assert.Throws<ArgumentException>(() => HSV.FromRGB("#FFF"));
        }

        [Fact]
        public void MaxMinAveStdvOfUshortAndTwoDimensionalData()
        {
            // The mean of 1 and 3 is 2, and the deviation is 1. That is the population deviation;
            // the sample deviation would be about 1.41.
            var u = MaxMinAveStdv.GetMaxMinAveStdv(new ushort[] { 1, 3 });
            Assert.Equal((ushort)3, u.Max);
            Assert.Equal((ushort)1, u.Min);
            Assert.Equal((ushort)2, u.Ave);
            Assert.Equal((ushort)1, u.StDv);

            var d = MaxMinAveStdv.GetMaxMinAveStdv(new double[,] { { 1, 2, 3 }, { 4, 5, 6 } });
            Assert.Equal(6, d.Max);
            Assert.Equal(1, d.Min);
            Assert.Equal(3.5, d.Ave, 9);
            // For the values 1 to 6, the mean is 3.5 and the squared deviations sum to 17.5.
            // Divided over all six cells, that gives a variance of 35/12.
            Assert.Equal(Math.Sqrt(35.0 / 12), d.StDv, 9);
        }

        [Fact]
        public void HsvWithoutSaturationIsTheGrayOfItsValueWhateverTheHue()
        {
            // Value 0.5 scales to 127.5, which must show as 0x80, so halves round up.
            var gray = new HSV() { Hue = 120, Saturation = 0, Value = 0.5 };

            Assert.Equal("#808080", gray.ToColorName());
        }

        [Fact]
        public void MaxMinAveStdvOfConstantFractionsHasNoDeviation()
        {
            // Equal demands exactly 0. The rounding that comes from 0.1 not being exact in binary
            // must not leave a tiny deviation.
            Assert.Equal(0, MaxMinAveStdv.GetMaxMinAveStdv(new double[] { 0.1, 0.1, 0.1 }).StDv);
            Assert.Equal(0, MaxMinAveStdv.GetMaxMinAveStdv(new double[,] { { 0.1, 0.1, 0.1 } }).StDv);
        }
    }
}
