using System.Linq;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The algorithm window's groups (GroupingRule). MakeMethodGroupToEditing puts each method in the
    /// groups holding its type, CommitEditingToSource joins the groups, and Add offers the table methods
    /// of the group's types. (Under Mono no ImagingMethodViewModel can be made: the method catalogue's
    /// ImageAnalyzingMethods needs PresentationCore, so this checks the rule they read.)
    /// </summary>
    public class AlgorithmGroupTests
    {
        [Fact]
        public void ANewProtocolsAlgorithmFallsInOneGroupInItsOrder_AddOffersTheTablesMethods()
        {
            var setting = DefaultProtocolCreator.GetDefaultObjectDetectSetting("Object", "Object", 1, ZTargetEnum.TwoD);
            var advance = ImageAnalyzingInformation.ConvertAdvanceMethod(setting.Name, 1, ClassifierType.Value, setting.ImagingAlgorithm, null);

            foreach (var rules in new[] { GroupingRule.Default, GroupingRule.BasicDefault })
            {
                var rule = Assert.Single(rules);
                Assert.Equal(GroupingRule.Infinity, rule.MaxOccurs);
                // Basic (Threshold as a value classifier) and advanced (Threshold, Labeling) keep every step.
                Assert.All(setting.ImagingAlgorithm.Concat(advance), m => Assert.Contains(m.MethodType, rule.AnalysisMethodTypes));
                // Every table method but the converter's supplement steps (release, conversions) and the
                // link methods (the link step's) can be added, and each has the value info of every
                // parameter, from which the Add list (DatabindingViewModel) builds the parameter's view model.
                var table = ImageProcessorValueInfo.ImagingMethodInfoDic;
                var offered = table.Where(e => rule.AnalysisMethodTypes.Contains(e.Value.MethodType)).Select(e => e.Key).ToList();
                Assert.Equal(table.Where(e => e.Value.MethodType != AnalysisMethodType.Func_PFA_INHERITANCE_SUPPLEMENT && e.Value.MethodType != AnalysisMethodType.Func_PFA_INHERITANCE_PARENTNODE).Select(e => e.Key), offered);
                Assert.All(offered, name => Assert.DoesNotContain(null, ImageProcessorValueInfo.ValueInfo.TryGetValue(name, out var infos) ? infos.Values : Enumerable.Empty<object>()));
            }
        }

        /// <summary>
        /// A copied step's output (ImagingMethodViewModel.Clone) is named by its own settings, not by those of
        /// the one it was copied from. (The Index and method setters raise through MvvmLight, which asks WPF, so
        /// the copy takes another source channel here.)
        /// </summary>
        [Fact]
        public void ACopiedOutput_IsNamedByItsOwnSettings()
        {
            var output = new WorkingDataViewModel { WorkType = EWorkType.ChannelSource, SourceChannelNo = 1 };
            var copy = (WorkingDataViewModel)output.Clone();
            copy.SourceChannelNo = 2;

            Assert.Equal(WorkingDataViewModel.GetChannelSourceName(1), output.Name);
            Assert.Equal(WorkingDataViewModel.GetChannelSourceName(2), copy.Name);
            Assert.Equal("Ch. 2 Source", copy.Caption);
        }
    }
}
