using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Welbetor.LS.PFAnalysis.Image;
using Xunit;

namespace Welbetor.Tests
{
    public class ImageTests
    {
        static IImage Filled(IImage image, Func<int, int, int> value)
        {
            // One byte per pixel writes bytes. Any other size writes 16-bit values.
            var size = ImageTypeUtil.GetByteSizeByImageType(image.Type);
            for (var y = 0; y < image.Height; y++)
                for (var x = 0; x < image.Width; x++)
                {
                    // Rows start at multiples of Stride, which can be larger than Width * size.
                    var p = image.ImageData + y * image.Stride + x * size;
                    if (size == 1) Marshal.WriteByte(p, (byte)value(x, y)); else Marshal.WriteInt16(p, (short)value(x, y));
                }
            return image;
        }

        [Fact]
        public void ImageStackRoundTripsThroughItsStreamKeepingEachImageType()
        {
            // The stack mixes two image classes, and the round trip must restore each concrete
            // type.
            var stack = new ImageStack
            {
                { 0, Filled(new OpenCVImage(ImageType.U8, 5, 3), (x, y) => x * 10 + y) },
                { 1, Filled(new YImage(ImageType.U16, 4, 2), (x, y) => 1000 * x + y) },
            };

            var stream = stack.GetStream();
            // The stream is rewound before reading, because GetStream's position is not relied on.
            stream.Position = 0;
            var back = ImageStack.FromStream(stream);

            Assert.IsType<OpenCVImage>(back[0]);
            Assert.IsType<YImage>(back[1]);
            Assert.True(stack.Check(back));
            // x = 4, y = 2 gives 4·10 + 2 = 42. x = 3, y = 1 gives 1000·3 + 1 = 3001.
            Assert.Equal(42, back[0][4, 2]);
            Assert.Equal(3001, back[1][3, 1]);
        }

        [Fact]
        public void TruncatedImageDataIsRejected()
        {
            var binary = ImageBinaryConverter.ToBinary(Filled(new YImage(ImageType.U16, 4, 4), (x, y) => x));
            var raw = new MemoryStream();
            // The data is decompressed, its last 2 bytes are dropped, and it is recompressed. The
            // gzip stays valid, so only the shortened content can cause the rejection.
            using (var gz = new GZipStream(new MemoryStream(binary), CompressionMode.Decompress)) gz.CopyTo(raw);
            var cut = new MemoryStream();
            using (var gz = new GZipStream(cut, CompressionLevel.Optimal, true)) gz.Write(raw.ToArray(), 0, (int)raw.Length - 2);

            Assert.Throws<FormatException>(() => ImageBinaryConverter.FromBinary(cut.ToArray()));
        }

        [Fact]
        public void DownSamplingAveragesBlocksRoundingUpAndAddsAPixelForAPartialBlock()
        {
            IImage output = null;
            // Row 0 is 0,1,2,3,7 and row 1 is 2,3,4,5,7. The blocks average (0+1+2+3)/4 = 1.5 → 2
            // and (2+3+4+5)/4 = 3.5 → 4. The partial column gives (7+7)/2 = 7. Width is ceil(5/2)
            // = 3.
            var image = Filled(new YImage(ImageType.U16, 5, 2), (x, y) => x == 4 ? 7 : x + 2 * y);
            ImageScaler.DownSampleImage(image, 2, ref output);

            Assert.Equal(3, output.Width);
            Assert.Equal(1, output.Height);
            Assert.Equal(new double[] { 2, 4, 7 }, new[] { output[0, 0], output[1, 0], output[2, 0] });
        }

        [Fact]
        public void DownSamplingAFloatImageStoresTheMeanAsAFloat()
        {
            IImage output = null;
            var image = new YImage(ImageType.F32, 4, 2);
            var row = new float[] { 0, 0.5f, 1, 1.5f };
            for (var y = 0; y < image.Height; y++) Marshal.Copy(row, 0, image.ImageData + y * image.Stride, row.Length);
            ImageScaler.DownSampleImage(image, 2, ref output);

            // The means are (0 + 0.5) / 2 = 0.25 and (1 + 1.5) / 2 = 1.25, with no rounding to
            // whole numbers.
            Assert.Equal(new double[] { 0.25, 1.25 }, new[] { output[0, 0], output[1, 0] });
        }

        [Fact]
        public void ScalingToASizeKeepsTheAspectRatioWithNearestNeighbourPixels()
        {
            IImage image = Filled(new OpenCVImage(ImageType.U8, 10, 5), (x, y) => 10 * y + x);
            // 10×5 at width 4 keeps the 2:1 ratio, giving 4×2. Source columns 0, 3, 5, 8 and rows
            // 0, 3 give the values 10y + x.
            ImageScaler.ScaleImage(ref image, 4);

            Assert.Equal(4, image.Width);
            Assert.Equal(2, image.Height);
            Assert.Equal(new double[] { 0, 3, 5, 8, 30, 33, 35, 38 }, new[] { image[0, 0], image[1, 0], image[2, 0], image[3, 0], image[0, 1], image[1, 1], image[2, 1], image[3, 1] });
        }
    }
}
