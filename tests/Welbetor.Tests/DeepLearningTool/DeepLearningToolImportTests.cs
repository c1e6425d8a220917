using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Import Parameter of the paint and box windows (CommonWindowViewModel.ImportParameter, also
    /// called by the training monitor's OK) looks up the structure types of the window's method
    /// (PaintWindowViewModel sets DeepLearningTool, BoxWindowViewModel DeepLearningBox) and checks
    /// the .dlp file's header against them with DeepParameterBinary.ValidationParameter. The view
    /// models hold WPF types, and so does the header the check reads (HeaderInformation keeps the
    /// model's thumbnails as BitmapSource), so under Mono the test stops at the lookup.
    /// </summary>
    public class DeepLearningToolImportTests
    {
        [Fact]
        public void Import_FindsTheStructuresOfEachWindowsParameterFiles()
        {
            var paint = DeepParameter.MethodNameToStructureNameDeepParameterDic[AnalysisMethodName.DeepLearningTool];
            var box = DeepParameter.MethodNameToStructureNameDeepParameterDic[AnalysisMethodName.DeepLearningBox];

            Assert.True(paint.SetEquals(new[] { DeepLearningStructureType.Segmentation }));
            Assert.True(box.SetEquals(new[] { DeepLearningStructureType.BoundingBoxSingleImage, DeepLearningStructureType.BoundingBoxSequenceImage }));
        }
    }
}
