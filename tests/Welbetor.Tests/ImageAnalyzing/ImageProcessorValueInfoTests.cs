using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    public class ImageProcessorValueInfoTests
    {
        [Fact]
        public void MaskSizesOfTheFiltersMustBeOddWholeNumbers()
        {
            // Only odd whole numbers pass. 4 fails because it is even, and 3.5 fails because it is
            // a fraction.
            var maskSize = (NumericValueInfo)ImageProcessorValueInfo.ValueInfo["MeanImage"]["maskSize"];

            Assert.True(maskSize.Constraint(3));
            Assert.True(maskSize.Constraint(101));
            Assert.False(maskSize.Constraint(4));
            Assert.False(maskSize.Constraint(3.5m));
        }
    }
}
