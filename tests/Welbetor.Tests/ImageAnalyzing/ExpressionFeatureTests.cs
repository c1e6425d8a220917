using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    // Compiling an expression (ExpressionFeatureCompiler.DoCompile) hands the C# compiler every
    // assembly this part references, PresentationCore among them, which Mono does not have; the
    // tests reach the expression rewriting the compiler and the caption editor rest on.
    public class ExpressionFeatureTests
    {
        static FeatureInfo Feature(string target)
        {
            return new FeatureInfo { TargetObjectName = target, FeatureType = AnalysisFeatureType.Size, DataType = typeof(double).FullName };
        }

        [Fact]
        public void LongerVariableNamesAreReplacedBeforeTheirPrefixes()
        {
            // Value12 must not become Value1 followed by "2".
            var changes = new Dictionary<string, string> { { "Value1", "a[i]" }, { "Value12", "b[i]" } };

            string source = ExpressionFeatureCalculator.GetExpressionSourceCode(new ExpressionFeatureInfo { Expression = "Value12 - Value1" }, changes);

            Assert.Equal("b[i] - a[i]", source);
        }

        [Fact]
        public void CaptionsAreTurnedBackIntoNumberedValuesLongestCaptionFirst()
        {
            FeatureInfo area = Feature("Cell"), areaRatio = Feature("Nucleus");
            var captions = new List<Tuple<string, FeatureInfo>>
            {
                Tuple.Create("Area", area),
                Tuple.Create("AreaRatio", areaRatio),
            };

            var result = ExpressionFeatureCalculator.GetExpressionAndParameterFromCaption(new ExpressionFeatureInfo { ExpressionCaption = "AreaRatio / Area" }, captions);

            Assert.Equal("Value1 / Value2", result.Item1);
            Assert.Same(areaRatio, result.Item2[0]);
            Assert.Same(area, result.Item2[1]);
        }
    }
}
