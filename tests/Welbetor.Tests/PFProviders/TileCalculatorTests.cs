using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Tile calculation (Image Alignment): the fields of an area are placed by their stage
    /// position, each knows its right and bottom neighbour and half their overlap, and the
    /// correction runs from the bottom-right field back so that neighbours come first. (The
    /// correlation itself uses WPF's Point3D and the metadata holds WPF colours, so the rest runs
    /// only under .NET.)
    /// </summary>
    public class TileCalculatorTests
    {
        private static ImageInfo Field(int field, int z, double x, double y)
        {
            // ImageInfo's size is set only inside the metadata library; TileImageInfo.Clone hands one
            // out with its size (its FieldIndex is the area index it stands for).
            return new TileImageInfo { FieldIndex = field, ZIndex = z, X = x, Y = y }.Clone(new TileImageSize { PixelWidth = 100, PixelHeight = 80 });
        }

        [Fact]
        public void FieldsOfAnAreaArePlacedByStagePositionWithTheirOverlap()
        {
            // 2 x 2 fields of 100 x 80 pixels at 0.5 um per pixel, 10 pixels overlapping; field 1
            // has two Z slices, field 4 sits 2 pixels lower than field 3.
            var images = new List<ImageInfo>
            {
                Field(1, 1, 1000.0, 2000.0), Field(1, 2, 1000.0, 2000.0),
                Field(2, 1, 1045.0, 2000.0),
                Field(3, 1, 1000.0, 2035.0),
                Field(4, 1, 1045.0, 2036.0),
            };

            var layout = TileLayout.Create(images, 0.5);

            Assert.Equal(new[] { 0, 0 }, new[] { layout.Locations[1].Item1, layout.Locations[1].Item2 });
            Assert.Equal(new[] { 90, 0 }, new[] { layout.Locations[2].Item1, layout.Locations[2].Item2 });
            Assert.Equal(new[] { 0, 70 }, new[] { layout.Locations[3].Item1, layout.Locations[3].Item2 });
            Assert.Equal(new[] { 90, 72 }, new[] { layout.Locations[4].Item1, layout.Locations[4].Item2 });
            Assert.Equal(190, layout.Width);
            Assert.Equal(152, layout.Height);

            Assert.Equal(2, layout.Neighbours[1].Right);
            Assert.Equal(3, layout.Neighbours[1].Bottom);
            Assert.Equal(5, layout.Neighbours[1].CropX);
            Assert.Equal(5, layout.Neighbours[1].CropY);
            Assert.Equal(4, layout.Neighbours[3].Right);
            Assert.Null(layout.Neighbours[4].Right);
            Assert.Null(layout.Neighbours[4].Bottom);

            var order = layout.CorrectionOrder;
            Assert.Equal(4, order.Count);
            Assert.True(order.IndexOf(4) < order.IndexOf(2) && order.IndexOf(4) < order.IndexOf(3));
            Assert.Equal(1, order.Last());
        }
    }
}
