/*
 * Checks the numeric rules for image filter parameters. The MeanImage filter's maskSize must
 * accept only odd whole numbers, and a NumericValueInfo must write its limits as attributes of its
 * element.
 */
using Welbetor.LS.PF.ModelCommon;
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
            var maskSize = (NumericValueInfo)ImageProcessorValueInfo.ValueInfo["MeanImage"]["maskSize"];

            Assert.True(maskSize.Constraint(3));
            Assert.True(maskSize.Constraint(101));
            Assert.False(maskSize.Constraint(4));
            // 3.5 fails even though it is not even, so the rule tests for a whole number as well
            // as for oddness.
            Assert.False(maskSize.Constraint(3.5m));
        }

        [Fact]
        public void LimitsAreWrittenWithTheItem()
        {
            var element = new NumericValueInfo { Minimum = 0.1m, Maximum = 300m }.GetElement("maskSize");

            // 0.1m and 300m come out as "0.1" and "300", written as given.
            Assert.Equal("0.1", (string)element.Attribute(PFSchemaUtil.NS + "Minimum"));
            Assert.Equal("300", (string)element.Attribute(PFSchemaUtil.NS + "Maximum"));
        }
    }
}
