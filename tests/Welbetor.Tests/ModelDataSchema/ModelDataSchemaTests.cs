/*
 * Checks that model-data schema objects keep their values when written out and read back. Some go
 * through a file, written with Save and read with Load or ReadAndCreateDefaultFile. Others go
 * through an XML element made by GetElement and turned back by GetInstance. xUnit builds a new
 * instance of the class for every test, so each test gets its own temporary folder: the
 * constructor creates it under a fresh GUID name and Dispose deletes it. The element-based tests
 * touch no files, and the last test checks that a clone does not share a nested setting with its
 * source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    public class ModelDataSchemaTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each test instance gets a distinct
        /// folder and tests running side by side cannot overwrite each other's files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "mds-" + Guid.NewGuid().ToString("N"));

        public ModelDataSchemaTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete removes every file the test saved, even when the test failed
            // after writing them.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ImageCorrectionSetting_IsChosenPerMethod_AndKeptInTheSystemSetting()
        {
            var setting = SystemSetting.GenDefault();
            var correction = setting.AcquisitionParameter.ImageCorrectionSetting;
            correction.IsAddingDarkValue = true;
            correction.GetImageCorrectionMethodSetting(MethodType.BrightField).IsEnableShading = false;
            // Dropping the DIC entry before saving leaves the file with no setting for that
            // method, so the load has to supply one when DIC is asked for.
            correction.MethodSettings = correction.MethodSettings.Where(m => m.Method != MethodType.DIC).ToArray();
            var path = Path.Combine(dir, "SystemSetting.xml");

            setting.Save(path);
            var loaded = SystemSetting.Load(path).AcquisitionParameter.ImageCorrectionSetting;

            Assert.True(loaded.IsAddingDarkValue);
            Assert.False(loaded.GetImageCorrectionMethodSetting(MethodType.BrightField).IsEnableShading);
            // Confocal fluorescence was never changed, so this shows that only the bright field
            // flag was turned off and the other entries kept their default shading.
            Assert.True(loaded.GetImageCorrectionMethodSetting(MethodType.ConfocalFluorescence).IsEnableShading);
            // A method with no setting of its own is corrected.
            var dic = loaded.GetImageCorrectionMethodSetting(MethodType.DIC);
            // The setting handed back for the missing method still carries DIC as its method, not
            // some other entry's.
            Assert.Equal(MethodType.DIC, dic.Method);
            Assert.True(dic.IsEnableShading && dic.IsEnableChromaticAberration);
        }

        [Fact]
        public void TargetSearchProtocol_SavesAndLoadsItsJobs()
        {
            var protocol = TargetSearchProtocol.GenDefault();
            // The first job sets an absolute protocol path, an analyzed-area update with a grid
            // pattern and a plate name; the second job is left at its defaults to show what an
            // untouched job loads as.
            var job = new MeasurementJobSetting()
            {
                ProtocolPath = new PathData() { Target = ETargetFolder.Absolute, Value = Path.Combine(dir, "M.xml") },
            };
            job.UpdateProtocolOption.Mode = ProtocolUpdateMode.AnalyzedArea;
            job.UpdateProtocolOption.AnalyzedAreaParameter.AreaDeterminationMethod = AreaDeterminationMethod.GridPattern;
            job.SaveMeasurementDataParameter.PlateName = "Plate1";
            protocol.MeasurementJobSettingList.Add(job);
            protocol.MeasurementJobSettingList.Add(new MeasurementJobSetting());
            var path = Path.Combine(dir, "Run.tpr");

            protocol.Save(path);
            var loaded = TargetSearchProtocol.Load(path);

            // Both jobs come back, in the order they were added.
            Assert.Equal(2, loaded.MeasurementJobSettingList.Count);
            var first = loaded.MeasurementJobSettingList[0];
            // With an absolute target, GetPath gives back the stored value unchanged.
            Assert.Equal(Path.Combine(dir, "M.xml"), MeasurementJobSetting.GetPath(first.ProtocolPath));
            Assert.Equal(ProtocolUpdateMode.AnalyzedArea, first.UpdateProtocolOption.Mode);
            Assert.Equal(AreaDeterminationMethod.GridPattern, first.UpdateProtocolOption.AnalyzedAreaParameter.AreaDeterminationMethod);
            Assert.Equal("Plate1", first.SaveMeasurementDataParameter.PlateName);
            // A job without a protocol has no path, and its plate name is empty.
            Assert.Null(MeasurementJobSetting.GetPath(loaded.MeasurementJobSettingList[1].ProtocolPath));
            Assert.Equal("", loaded.MeasurementJobSettingList[1].SaveMeasurementDataParameter.PlateName);
            // MeasurementTarget was never set, and it stays null after the round trip.
            Assert.Null(loaded.MeasurementTarget);
        }

        [Fact]
        public void CameraCalibrationList_IsCreatedEmpty_AndUpdatedByPosition()
        {
            var path = Path.Combine(dir, CameraCalibrationList.File_Name);

            // The file does not exist yet, so the call gives an empty list and also writes the
            // file, as the next two asserts check.
            var list = ICMSchemaUtil.ReadAndCreateDefaultFile<CameraCalibrationList>(path, true);
            Assert.Empty(list);
            Assert.True(File.Exists(path));

            // Position 2 is added first, then position 1, then position 2 again. The third call
            // replaces the shift of the existing position-2 entry in place instead of appending a
            // third entry. So the list ends as position 2 with (5, 6), then position 1 with (3,
            // -4).
            list.UpdateImageShiftValue(2, 0, 0);
            list.UpdateImageShiftValue(1, 3, -4);
            list.UpdateImageShiftValue(2, 5, 6);
            list.Save(path);
            var loaded = ICMSchemaUtil.ReadAndCreateDefaultFile<CameraCalibrationList>(path, true);

            Assert.Equal(new[] { 2, 1 }, loaded.Select(c => c.Position));
            Assert.Equal(Tuple.Create(5, 6), Tuple.Create(loaded[0].ImageShiftX, loaded[0].ImageShiftY));
            Assert.Equal(Tuple.Create(3, -4), Tuple.Create(loaded[1].ImageShiftX, loaded[1].ImageShiftY));
        }

        [Fact]
        public void PostProcesses_AreReadBackByTheirElementName()
        {
            // A Move action makes HasMoveAction true, while a fresh instance reports false, as
            // checked below.
            var cvpp = new CVPPPostProcess()
            {
                ToAnalysis = true,
                FileMoveAction = CVPPFileMoveAction.Move,
                DestFolder = @"D:\dest",
                RemoveSource = true,
            };
            cvpp.SendProtocolList.Add("P1");
            var cellSearch = new CellSearchPostProcess()
            {
                LinkName = "Link1",
                ProtocolPath = new PathData() { Target = ETargetFolder.Absolute, Value = @"C:\p\a.ptl" },
            };
            cellSearch.MeasureParameter.IsAutoField = false;

            // Only the element tells GetInstance which subclass to build; a wrong subclass would
            // make these casts throw InvalidCastException.
            var cvppLoaded = (CVPPPostProcess)PostProcess.GetInstance(cvpp.GetElement());
            var cellSearchLoaded = (CellSearchPostProcess)PostProcess.GetInstance(cellSearch.GetElement());

            Assert.True(cvppLoaded.HasMoveAction);
            Assert.Equal(CVPPFileMoveAction.Move, cvppLoaded.FileMoveAction);
            Assert.Equal(@"D:\dest", cvppLoaded.DestFolder);
            Assert.True(cvppLoaded.RemoveSource);
            Assert.Equal(new[] { "P1" }, cvppLoaded.SendProtocolList);
            Assert.False(new CVPPPostProcess().HasMoveAction);
            Assert.Equal("Link1", cellSearchLoaded.LinkName);
            Assert.False(cellSearchLoaded.MeasureParameter.IsAutoField);
            Assert.Equal(@"C:\p\a.ptl", CellPathfinderSetting.GetPath(cellSearchLoaded.ProtocolPath));
            // A cell search is a Cell Pathfinder analysis of the protocol.
            var list = new PostProcessList() { cellSearchLoaded };
            // Assert.Single requires exactly one match, so the cell search is not counted twice.
            Assert.Single(list.GetPostProcess(typeof(CellPathfinderPostProcess)));
        }

        [Fact]
        public void LightSourceList_FindsALaserOfTheSameWaveLength()
        {
            var list = new LightSourceList() { Laser.GenDefault_405nm(), Laser.GenDefault_488nm() };

            // Asked with the same name, the lookup by wave length returns the very same 488 nm
            // laser object, while the lookup by exact name finds nothing. So the two lookups match
            // on different things.
            Assert.Same(list[1], list.GetSameWaveLengthLaserSource("488nm/150mW"));
            Assert.Null(list.GetLightSource("488nm/150mW"));
            // With no 561 nm laser in the list, the wave length lookup gives null, and a name that
            // is not a laser also gives null.
            Assert.Null(list.GetSameWaveLengthLaserSource("561nm/50mW"));
            Assert.Null(list.GetSameWaveLengthLaserSource("Lamp"));
        }

        [Fact]
        public void Area_MadeAfterLoadingOneWithAHigherId_TakesAnotherId()
        {
            // A file saved in an earlier session holds an ID among the next ones this session gives.
            var element = new Area().GetElement();
            // The ID is raised by 3 above the one the fresh area took. If the counter stayed at
            // that first ID n, the three new areas would take n+1 to n+3, and the last one would
            // clash with the loaded area.
            element.SetAttributeValue(ICMSchemaUtil.NS + "UniqueID", (int)element.Attribute(ICMSchemaUtil.NS + "UniqueID") + 3);
            var loaded = Area.GetInstance(element);

            Assert.DoesNotContain(loaded, new[] { new Area(), new Area(), new Area() });
        }

        [Fact]
        public void FeatureSetting_KeepsTheFormulaOfAnExpressionFeature()
        {
            var setting = new FeatureSetting { TargetNode = "Link1", TargetNodeType = NodeType.Link };
            // FeatureInfoList is given an empty list, so the formula string is the only content
            // that has to survive.
            setting.ExpressionFeatureList.Add(new ExpressionFeatureInfo { Caption = "Ratio", DataType = "Double", Expression = "Value1 / Value2", FeatureInfoList = new List<FeatureInfo>() });

            var loaded = FeatureSetting.GetInstance(setting.GetElement());

            // Single also checks that the load did not duplicate the expression feature.
            Assert.Equal("Value1 / Value2", loaded.ExpressionFeatureList.Single().Expression);
        }

        [Fact]
        public void HolderInfo_KeepsACornerGuideWall()
        {
            var holder = Attachment.GenDefault_MicroplateR1().HolderInfoList[0];
            holder.GuideWall = new GuideWallCorner { Width = 1.5m, Height = 2.5m };

            // IsType asserts the exact class and returns it typed, so the corner wall must come
            // back as itself, not as a base guide wall.
            var wall = Assert.IsType<GuideWallCorner>(HolderInfo.GetInstance(holder.GetElement()).GuideWall);

            Assert.Equal(1.5m, wall.Width);
            Assert.Equal(2.5m, wall.Height);
        }

        [Fact]
        public void ImagingProtocol_CloneHasItsOwnImageOutputSetting()
        {
            var protocol = new ImagingProtocol { ChannelList = new ChannelList() };

            var copy = (ImagingProtocol)protocol.Clone();
            // Only the copy is changed. The original still reporting true means the clone holds
            // its own ImageFileInfo object rather than a shared reference.
            copy.ImageFileInfo.ExistsMIP = false;

            Assert.True(protocol.ImageFileInfo.ExistsMIP);
        }
    }
}
