using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using ImageType = Welbetor.LS.PFAnalysis.Image.ImageType;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// DPC projection of a Z stack, the slices a DPC channel reads, and the DPC Z search: of the
    /// plane pairs range apart, the one whose difference varies most is chosen.
    /// </summary>
    public class DPCImageProjectorTests
    {
        private static IImage Plane(Func<int, int, int> value)
        {
            var image = new YImage(ImageType.U16, 4, 4);
            for (var y = 0; y < image.Height; y++)
            {
                for (var x = 0; x < image.Width; x++)
                {
                    Marshal.WriteInt16(image.ImageData + y * image.Stride + x * 2, (short)value(x, y));
                }
            }
            return image;
        }

        [Fact]
        public void SimpleProjectionUsesOnlyTheFirstAndLastPlanes()
        {
            var stack = new List<ImageData>
            {
                new ImageData { Data = Plane((x, y) => 1000) },
                new ImageData { Data = Plane((x, y) => 1000 + 300 * x) },
                new ImageData { Data = Plane((x, y) => 1000) },
            };
            var parameter = new DPCParameter { Filter = "S", Alpha = 5, Beta = 10, ContrastAbsValue = 1, Scale = 12, DPCMode = DPCModeType.Simple };

            var image = DPCImageProjector.Projection(stack, parameter);

            // Equal outer planes have no difference, so every pixel lands in the middle of the
            // 12-bit range.
            Assert.Equal(ImageType.U16, image.Type);
            Assert.Equal(4, image.Width);
            var values = new HashSet<double>();
            for (var y = 0; y < image.Height; y++)
            {
                for (var x = 0; x < image.Width; x++)
                {
                    values.Add(image[x, y]);
                }
            }
            Assert.InRange(Assert.Single(values), 2047, 2048);
        }

        private class StackBlock : MeasurementBlock
        {
            public override List<ImageInfo> GetImageFileList(int col, int row, int? area, int? field, int? time, int? z, int? ch, string projection)
                => new List<ImageInfo> { new ImageInfo { ZIndex = 2 }, new ImageInfo { ZIndex = 1 }, new ImageInfo { ZIndex = 3 } };
        }

        [Fact]
        public void ChannelWithoutParameterReadsTheOuterSlices()
        {
            // A DPC channel without a Z parameter reads as Simple mode: the lowest and highest slice.
            var method = typeof(VirtualChannelImageInfoCreator).GetMethod("LoadImageZRange", BindingFlags.Instance | BindingFlags.NonPublic);
            var args = new object[] { new StackBlock(), 1, 1, 1, 1, 1, ProjectionType.DPC, null, null, false, 0d, 0d, new List<Exception>() };

            var slices = (List<ImageInfo>)method.Invoke(new VirtualChannelImageInfoCreator(), args);

            Assert.Equal(new[] { 1, 3 }, slices.Select(info => info.ZIndex));
        }

        [Fact]
        public void SearchPicksThePairWhoseDifferenceVariesMost()
        {
            // Planes 0/1 and 2/3 differ by a flat offset; planes 1/2 differ by a checker pattern
            // whose differences cancel out in their sum.
            var planes = new Dictionary<int, Func<int, int, int>>
            {
                { 0, (x, y) => 1000 },
                { 1, (x, y) => 1005 },
                { 2, (x, y) => 1005 + ((x + y) % 2 == 0 ? 50 : -50) },
                { 3, (x, y) => 1010 + ((x + y) % 2 == 0 ? 50 : -50) },
            };

            var pair = DPCImageProjector.SearchZIndex(z => Plane(planes[z]), 0, 3, 1);

            Assert.Equal(new[] { 1, 2 }, pair);
        }
    }
}
