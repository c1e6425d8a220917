using System;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The camera tool's shading check: the mean of the four corner blocks against the centre block.
    /// </summary>
    public class ShadingCheckTests
    {
        [Fact]
        public void CornersAgainstTheCentreAndABlockOutsideTheImageGivesMinusOne()
        {
            const int size = 100;
            var image = new UInt16[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    image[y * size + x] = (UInt16)(x >= 40 && x < 60 && y >= 40 && y < 60 ? 1000 : 800);
                }
            }
            var reporter = new ShadingRepoter();

            Assert.Equal(0.8, reporter.CalcShading(image, size, size, 0.1, out var blocks), 6);
            Assert.Equal(new double[] { 1000, 800, 800, 800, 800 }, blocks);

            // Blocks of 90 % of the image reach past its edge.
            Assert.Equal(-1, reporter.CalcShading(image, size, size, 0.9, out blocks));
            Assert.Empty(blocks);
        }
    }
}
