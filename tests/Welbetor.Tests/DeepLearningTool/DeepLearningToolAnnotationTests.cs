using System;
using System.IO;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Annotation files of the deep-learning tool as its converter reads them back
    /// (ManualAnnotationConverterViewModel.LoadXML). The converter's instance members set properties
    /// through PFControlLibrary's ViewModelBase, which reads Application.Current (WPF), so only its
    /// static reader runs under Mono.
    /// </summary>
    public class DeepLearningToolAnnotationTests
    {
        [Fact]
        public void SavedAnnotation_IsReadBack_AndAnUnreadableFileIsNamed()
        {
            var folder = Path.Combine(Path.GetTempPath(), "dltool-" + Guid.NewGuid().ToString("N"));
            try
            {
                var path = Path.Combine(folder, "annotation", "a.xml");
                var annotation = new Annotation { PixelWidth = 64, PixelHeight = 32 };
                annotation.TrainObjectInfoList.Add(new TrainObjectInfo { ID = 1, MinX = 0, MaxX = 10, MinY = 0, MaxY = 30 });
                annotation.Save(path, true);
                // The average object size is the mean of width and height.
                Assert.Equal(20, (int)annotation.AverageObjectPixelSize);

                var root = ManualAnnotationConverterViewModel.LoadXML(path);
                Assert.Equal(Annotation.Element_Name, root.Name.LocalName);
                Assert.Equal("64", root.Attribute(PFSchemaUtil.NS + "PixelWidth").Value);

                File.WriteAllText(path, "<Annotation PixelWidth=");
                var error = Assert.Throws<FileLoadException>(() => ManualAnnotationConverterViewModel.LoadXML(path));
                Assert.Contains(path, error.Message);
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
