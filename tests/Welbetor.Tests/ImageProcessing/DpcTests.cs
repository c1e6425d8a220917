using System;
using System.Runtime.InteropServices;
using Welbetor.LS.DPC;
using Xunit;

namespace Welbetor.Tests
{
    public class DpcTests
    {
        /// <summary>
        /// W and H differ, so swapped x and y would show up in the checks.
        /// </summary>
        const int W = 24, H = 20;

        /// <summary>
        /// Each frame holds 16-bit pixels with a row stride of W * 2 bytes.
        /// </summary>
        static IntPtr Frame(Func<int, int, int> value)
        {
            var p = Marshal.AllocHGlobal(W * H * 2);
            for (var y = 0; y < H; y++)
                for (var x = 0; x < W; x++)
                    Marshal.WriteInt16(p, (y * W + x) * 2, (short)value(x, y));
            return p;
        }

        static float[] Dpc(Action<IntPtr> create)
        {
            // The output holds floats with a row stride of W * 4 bytes. It is freed once it has
            // been copied out.
            var dst = Marshal.AllocHGlobal(W * H * 4);
            create(dst);
            var result = new float[W * H];
            Marshal.Copy(dst, result, 0, result.Length);
            Marshal.FreeHGlobal(dst);
            return result;
        }

        [Fact]
        public void DpcOfAPairPeaksWhereTheFirstFrameIsBrighterAndFlipsSignWhenSwapped()
        {
            // A Gaussian spot of height 800 sits on a base of 1000, centred at (7, 12).
            var spot = Frame((x, y) => 1000 + (int)(800 * Math.Exp(-((x - 7) * (x - 7) + (y - 12) * (y - 12)) / 4.0)));
            var flat = Frame((x, y) => 1000);

            var dpc = Dpc(dst => DPCCreator.CreateDPCImage(spot, flat, dst, W, H, W * 2, W * 4, FilterType.S, 2.5f));
            var swapped = Dpc(dst => DPCCreator.CreateDPCImage(flat, spot, dst, W, H, W * 2, W * 4, FilterType.S, 2.5f));

            var max = 0;
            // The index of the maximum gives x = max % W and y = max / W.
            for (var i = 0; i < dpc.Length; i++) if (dpc[i] > dpc[max]) max = i;
            Assert.Equal(7, max % W);
            Assert.Equal(12, max / W);
            Assert.True(dpc[max] > 0);
            // Swapping the two frames must negate every pixel, to 3 decimal places.
            for (var i = 0; i < dpc.Length; i++) Assert.Equal(-dpc[i], swapped[i], 3);
        }

        [Fact]
        public void AllInFocusUsesThePairAroundTheSharpPlane()
        {
            // Equal RMS (1250) in every frame, so no frame is rescaled; only frames 2 and 3 differ.
            var blurred = Frame((x, y) => 1250);
            // Checkerboard: sqrt((1750² + 250²) / 2) = sqrt(1562500) = 1250, the same RMS as the
            // flat frames.
            var sharp = Frame((x, y) => (x + y) % 2 == 0 ? 1750 : 250);
            var stack = new[] { blurred, blurred, blurred, sharp };

            // This uses gridSize 10 and zStep 1. The result must equal the pair DPC of frames 2
            // and 3.
            var allInFocus = Dpc(dst => DPCCreator.CreateDPCImage(stack, dst, W, H, W * 2, W * 4, FilterType.T, 3f, 1250, 10, 1));
            var pair = Dpc(dst => DPCCreator.CreateDPCImage(blurred, sharp, dst, W, H, W * 2, W * 4, FilterType.T, 3f));

            Assert.Contains(pair, v => Math.Abs(v) > 1e-3);
            for (var i = 0; i < pair.Length; i++) Assert.Equal(pair[i], allInFocus[i], 4);
        }

        [Fact]
        public void AllInFocusCountsTheLastImageRowInTheLastTileRow()
        {
            // Only the last row differs between frames 2 and 3, with the same RMS as the others.
            var blurred = Frame((x, y) => 1250);
            // Only the last row holds the 1750/250 alternation, and its RMS is also 1250.
            var sharp = Frame((x, y) => y < H - 1 ? 1250 : x % 2 == 0 ? 1750 : 250);
            var stack = new[] { blurred, blurred, blurred, sharp };

            var allInFocus = Dpc(dst => DPCCreator.CreateDPCImage(stack, dst, W, H, W * 2, W * 4, FilterType.T, 3f, 1250, 10, 1));
            var pair = Dpc(dst => DPCCreator.CreateDPCImage(blurred, sharp, dst, W, H, W * 2, W * 4, FilterType.T, 3f));

            Assert.Contains(pair, v => Math.Abs(v) > 1e-3);
            // With H = 20 and gridSize 10, the last image row falls in the last tile row, so only
            // that row is compared.
            for (var i = (H - 1) * W; i < pair.Length; i++) Assert.Equal(pair[i], allInFocus[i], 4);
        }

        [Fact]
        public void StackArgumentsOutOfRangeAreRejected()
        {
            var f = Frame((x, y) => 1);
            var stack = new[] { f, f, f };
            Action<float, int, int> run = (alpha, grid, zStep) => Dpc(dst => DPCCreator.CreateDPCImage(stack, dst, W, H, W * 2, W * 4, FilterType.S, alpha, 100, grid, zStep));
            // An alpha of 2.4 is rejected while 2.5 and 3 work above. A gridSize equal to H is
            // rejected. With three frames, a zStep of 3 is out of range.
            Assert.Equal("alpha is out of range.", Assert.Throws<ArgumentException>(() => run(2.4f, 10, 1)).Message);
            Assert.Equal("gridSize is out of range.", Assert.Throws<ArgumentException>(() => run(3, H, 1)).Message);
            Assert.Equal("zRange is out of range.", Assert.Throws<ArgumentException>(() => run(3, 10, 3)).Message);
        }

        [Fact]
        public void FloatToUshortClampsOutsideTheWindowAndMapsLinearlyInside()
        {
            var src = Marshal.AllocHGlobal(3 * 4);
            Marshal.Copy(new[] { -150f, 0f, 150f }, 0, src, 3);
            var dst = Marshal.AllocHGlobal(3 * 2);
            // The output is 12-bit (0..4095). -150 clamps to 0, 150 clamps to 4095, and 0 maps to
            // the midpoint, 2047.
            DPCCreator.ConvertImageFolatToUshort(src, dst, 3, 1, 12, 6, 100, 12);
            var result = new short[3];
            Marshal.Copy(dst, result, 0, 3);
            Assert.Equal(new short[] { 0, 2047, 4095 }, result);
        }

        [Fact]
        public void DefaultContrastIsMeanPlusRatioTimesSdOrItsMagnitudeForANonPositiveMean()
        {
            var src = Marshal.AllocHGlobal(2 * 4);
            Marshal.Copy(new[] { 1f, 3f }, 0, src, 2);
            // For {1, 3}, the mean is 2 and the sample SD is sqrt(((1-2)² + (3-2)²) / 1) =
            // sqrt(2). The expected value is 2 + 5·sqrt(2), about 9.07.
            Assert.Equal(2 + 5 * Math.Sqrt(2), DPCCreator.GetDefaultContrastAbsValue(src, 2, 1, 8, out var average, out var sd), 4);
            Assert.Equal(2, average);

            Marshal.Copy(new[] { -1f, -3f }, 0, src, 2);
            // With a mean of -2, the result is the magnitude |-2 - 5·sqrt(2)|, about 9.07.
            Assert.Equal(Math.Abs(-2 - 5 * Math.Sqrt(2)), DPCCreator.GetDefaultContrastAbsValue(src, 2, 1, 8, out average, out sd), 4);
        }
    }
}
