using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.LS.ICM.ActionList.AnalysisComponent;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    // The ICM ImageAnalyzer (031) and 026's AnalysisField, which needs one, build an ImageProcessor
    // (038), whose Point3D field Mono (no PresentationCore) cannot load; their jobs are not run here.
    // Outline (053) holds WPF geometry fields that Mono cannot load, and YRegion's outline list
    // needs that type, so only a file without regions round-trips here: the saved header and link
    // trees the viewer reads back.
    public class IcmRegionFileTests
    {
        [Fact]
        public void RegionFileTheAnalyzerSavesLoadsBackWithItsHeaderAndLinkTrees()
        {
            var links = new LinkTrees();
            links.LinkNameToDetectNameDic.Add("Link1", "Nuc");
            var regions = new YRegions { ObjectName = "Nuc", ObjectDataName = "Cell", TableName = null, Width = 640, Height = 480,
                NumImages = 2, Type = RegionType.Outline, Ch = 2, ZTarget = ZTargetType.MIP, LinkTrees = links };

            string path = Path.Combine(Path.GetTempPath(), "icm-rgn-" + Guid.NewGuid().ToString("N") + ".rgn");
            try
            {
                regions.Save(path);
                var read = YRegions.Load(path);

                Assert.Equal(new object[] { "Nuc", "Cell", null, 640, 480, 2, RegionType.Outline, 2, ZTargetType.MIP },
                    new object[] { read.ObjectName, read.ObjectDataName, read.TableName, read.Width, read.Height, read.NumImages, read.Type, read.Ch, read.ZTarget });
                Assert.Equal("Nuc", read.LinkTrees.LinkNameToDetectNameDic["Link1"]);
                Assert.Empty(read);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class AnalysisCompositeTests
    {
        class Step : AnalysisComponent
        {
            public string Name;
            public List<string> Log;
            public EAnalysisResult Result = EAnalysisResult.OK;
            public override ExecAnalysisResult Exec(int index)
            {
                Log.Add(Name + index);
                return new ExecAnalysisResult { Result = Result };
            }
        }

        [Fact]
        public void SequenceRunsEveryActionForEachIndexInOrderAndStopsWhenCancelled()
        {
            var log = new List<string>();
            var sequence = new AnalysisComposite { IndexCount = 2 };
            sequence.Add(new Step { Name = "a", Log = log }).Add(new Step { Name = "b", Log = log });

            Assert.Equal(EAnalysisResult.OK, sequence.Exec().Result);
            Assert.Equal(new[] { "a0", "b0", "a1", "b1" }, log);

            log.Clear();
            Assert.True(sequence.ExecNext());
            Assert.False(sequence.ExecNext());
            Assert.False(sequence.ExecNext());
            Assert.Equal(new[] { "a0", "b0", "a1", "b1" }, log);

            log.Clear();
            sequence.IsCancelledPending = () => log.Count == 3;
            Assert.Equal(EAnalysisResult.OK, sequence.Exec().Result);
            Assert.Equal(new[] { "a0", "b0", "a1" }, log);
        }

        /// <summary>
        /// An action that fails is reported although the actions after it succeed, or the
        /// sequence is cancelled after it.
        /// </summary>
        [Fact]
        public void SequenceReportsAnEarlierErrorAfterLaterActionsSucceed()
        {
            var log = new List<string>();
            var sequence = new AnalysisComposite();
            sequence.Add(new Step { Name = "a", Log = log, Result = EAnalysisResult.Eroor }).Add(new Step { Name = "b", Log = log });

            Assert.Equal(EAnalysisResult.Eroor, sequence.Exec().Result);
            Assert.Equal(new[] { "a0", "b0" }, log);

            log.Clear();
            sequence.IsCancelledPending = () => log.Count == 1;
            Assert.Equal(EAnalysisResult.Eroor, sequence.Exec().Result);
            Assert.Equal(new[] { "a0" }, log);
        }
    }
}
