using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// CSV output of analysis results (CSVOutputController): the objects chosen in a chart or cell
    /// list, and the files written after an analysis.
    /// </summary>
    public class CSVOutputControllerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "csv-" + Guid.NewGuid().ToString("N"));
        private FeatureDB db;

        public void Dispose()
        {
            // The database is created in folder, so it is closed before the folder is deleted.
            db?.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Object "Cell" with the features Area and Perimeter.
        /// </summary>
        private static ImagingAnalysisProtocol CellProtocol()
        {
            var imaging = new ImagingAnalysisProtocol();
            imaging.ObjectDetectSettingList.Add(new ObjectDetectSetting { Name = "Cell", Caption = "Cell", ReferenceChannel = 1 });
            var featureSetting = new FeatureSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single };
            // Area on channel 1 is stored in column AreaCH1 and written under the caption "Area".
            featureSetting.FeatureInfoList.Add(new FeatureInfo { FeatureType = AnalysisFeatureType.Area, Caption = "Area", DataType = typeof(double).FullName, DecimalPlace = 1, TargetChannel = 1 });
            featureSetting.FeatureInfoList.Add(new FeatureInfo { FeatureType = AnalysisFeatureType.Perimeter, Caption = "Perimeter", DataType = typeof(double).FullName, DecimalPlace = 1, TargetChannel = 1 });
            imaging.FeatureSettingList.Add(featureSetting);
            return imaging;
        }

        private void InsertThreeCells()
        {
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "").Result);
            int a01 = db.GetWellID(1, 1, 1);
            // All three objects belong to well A01, time point 1, area 1, field 1.
            var statics = new Dictionary<string, object> { { "WellID", a01 }, { "TimePoint", 1 }, { "AreaIndex", 1 }, { "FieldIndex", 1 } };
            var values = new Dictionary<string, Array>
            {
                { "ObjectNumber", new[] { 1, 2, 3 } },
                { "TrackID", new long[] { 1, 1, 2 } },
                { "AreaCH1", new[] { 10.5, 20.0, 30.0 } },
                { "PerimeterCH1", new[] { 1.0, 2.0, 3.0 } },
            };
            Assert.True(db.InsertData("CellObjectData", statics, values).Result);
        }

        [Fact]
        public void ChosenObjectsAreWrittenWithTheirWellAndFeatures()
        {
            db = FeatureDBObjectTables.Create(folder, CellProtocol());
            InsertThreeCells();
            var cells = db.SelectObjectInWell("Cell", null, 1, 1, 1, 1, null);
            // Every cell but the one of area 20 is chosen, leaving two rows.
            var chosen = cells.Where(c => Convert.ToDouble(c.DataDic["AreaCH1"]) != 20.0).Select(c => c.ID).ToList();
            var info = db.GetTableInfo().Single(t => t.Name == "CellObjectData");

            var controller = new CSVOutputController { FeatureDB = db, MeasurementFolderCSV = "Plate1", SampleContainerNameCSV = "" };
            controller.SaveObjectData(folder, "Chart_Object", "20261213T094500", chosen, info);

            // The file name is prefix, table caption and the given time stamp joined by
            // underscores.
            var lines = File.ReadAllLines(Path.Combine(folder, "Chart_Object_" + info.Caption + "_20261213T094500.csv"));
            var header = lines[0].Split(',').ToList();
            Assert.Equal(new[] { "MeasurementName", "SampleContainer", "Well" }, header.Take(3));
            int area = header.IndexOf("Area");
            // Feature columns follow the three fixed columns MeasurementName, SampleContainer and
            // Well.
            Assert.True(area > 2, lines[0]);
            var rows = lines.Skip(1).Select(l => l.Split(',')).ToList();
            Assert.Equal(2, rows.Count);
            Assert.All(rows, r => Assert.Equal(new[] { "Plate1", "", "A01" }, r.Take(3)));
            // 30.0 is written as "30", not padded to one decimal place. Row order is not fixed,
            // hence the sort.
            Assert.Equal(new[] { "10.5", "30" }, rows.Select(r => r[area]).OrderBy(v => v));
        }

        /// <summary>
        /// After an analysis the objects' CSV holds only the features the protocol's output setting
        /// marks for output.
        /// </summary>
        [Fact]
        public void AnalysisOutputKeepsOnlyTheFeaturesChosenForOutput()
        {
            var imaging = CellProtocol();
            db = FeatureDBObjectTables.Create(folder, imaging);
            InsertThreeCells();
            var output = new OutputFeatureSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single };
            output.OutputFeatureInfoList.Add(new OutputFeatureInfo { TargetObjectName = "Cell", Name = "Area", TargetChannel = 1, IsOutput = true });
            // IsOutput false drops Perimeter from the CSV. ObjectNumber is written even though it
            // is no feature of the setting.
            output.OutputFeatureInfoList.Add(new OutputFeatureInfo { TargetObjectName = "Cell", Name = "Perimeter", TargetChannel = 1, IsOutput = false });
            var settingList = new OutputFeatureSettingList { TimePoint = TimePointType.Total, IsAnalysisFolder = true, IsOutputCSV = true, OutputStatisticsSetting = new OutputStatisticsSetting() };
            settingList.Add(output);
            var protocol = new AnalysisProtocol
            {
                ImagingAnalysisProtocol = imaging,
                AnalysisRangeSetting = new AnalysisRangeSetting(),
                PostProcessList = new PostProcessList { new PostProcess { ProcessType = PostProcessType.OutputFeature, IsValid = true, OutputFeatureSettingList = settingList } },
            };
            string reports = Path.Combine(folder, "Reports");

            new CSVOutputController { FeatureDB = db, MeasurementFolder = "Plate1", MeasurementFolderCSV = "Plate1", SampleContainerNameCSV = "" }
                .OutputAnalysisData(protocol, WellRangeType.All, reports, "A001");

            var header = File.ReadAllLines(Path.Combine(reports, "Cell.csv"))[0].Split(',');
            Assert.Contains("Area", header);
            Assert.DoesNotContain("Perimeter", header);
            Assert.Contains("ObjectNumber", header);
        }

        /// <summary>
        /// The report window offers the files GetCSVFileList names (no Dose file without experiment information);
        /// the analysis output writes that set, StatsAll and TrackingStatsAll included, StatsAll holding the rows
        /// of every well-time statistics table, each naming its table.
        /// </summary>
        [Fact]
        public void AnalysisOutputWritesTheFilesTheReportOffers()
        {
            var imaging = CellProtocol();
            imaging.ObjectDetectSettingList.Add(new ObjectDetectSetting { Name = "Nucleus", Caption = "Nucleus", ReferenceChannel = 1 });
            imaging.FeatureSettingList.Add(new FeatureSetting { TargetNode = "Nucleus", TargetNodeType = NodeType.Single });
            imaging.FeatureSettingList[1].FeatureInfoList.Add(new FeatureInfo { FeatureType = AnalysisFeatureType.Area, Caption = "Area", DataType = typeof(double).FullName, DecimalPlace = 1, TargetChannel = 1 });
            imaging.ObjectTrackingSettingList.Add(new ObjectTrackingSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single, TTarget = TimeAnalysisType.ObjectRegionTracking });
            var settingList = new OutputFeatureSettingList { TimePoint = TimePointType.Total, IsAnalysisFolder = true, IsOutputCSV = true, OutputStatisticsSetting = new OutputStatisticsSetting() };
            // The group function here must match the one the statistics tables are created for.
            settingList.OutputStatisticsSetting.OutputStatisticsInfoList.Add(new OutputStatisticsInfo { GroupFunction = GroupFunctionType.Average });
            var protocol = new AnalysisProtocol
            {
                ImagingAnalysisProtocol = imaging,
                AnalysisRangeSetting = new AnalysisRangeSetting(),
                PostProcessList = new PostProcessList { new PostProcess { ProcessType = PostProcessType.OutputFeature, IsValid = true, OutputFeatureSettingList = settingList } },
            };
            // Statistics tables are created for Average only, the group function the output
            // setting asks for.
            db = FeatureDBObjectTables.Create(folder, imaging, true, new List<GroupFunctionType> { GroupFunctionType.Average });
            InsertThreeCells();
            // Nucleus gets two objects of its own, so there are two statistics tables: Cell_Stats
            // and Nucleus_Stats.
            Assert.True(db.InsertData("NucleusObjectData", new Dictionary<string, object> { { "WellID", db.GetWellID(1, 1, 1) }, { "TimePoint", 1 }, { "AreaIndex", 1 }, { "FieldIndex", 1 } }, new Dictionary<string, Array> { { "ObjectNumber", new[] { 1, 2 } }, { "AreaCH1", new[] { 2.0, 4.0 } } }).Result);
            // The well's statistics, as its last field's step computes them.
            List<IFeatureDBAction> sta = new List<IFeatureDBAction>(), tracking = new List<IFeatureDBAction>();
            // Only the statistics actions are run; the tracking list is left unused.
            new ImageAnalyzerProtocolCompiler().CreateDBCalcSTAAction(db, ref sta, ref tracking);
            var param = new OneFieldAnalysisParameter(1, 1, 1, 1, 1, null, 0, 0, 1, DateTimeOffset.Now) { measurementID = 1 };
            // Each action reads the field's parameter from the dictionary under ONEANALYSISPARAM.
            sta.ForEach(action => action.Execution(new Dictionary<string, object> { { ImageAnalyzerProtocolCompiler.ONEANALYSISPARAM, param } }));
            string reports = Path.Combine(folder, "Reports");

            new CSVOutputController { FeatureDB = db, MeasurementFolder = "Plate1", MeasurementFolderCSV = "Plate1", SampleContainerNameCSV = "" }
                .OutputAnalysisData(protocol, WellRangeType.All, reports, "A001");

            var offered = CSVOutputController.GetCSVFileList("Plate1", 1, 1, protocol, false);
            Assert.Contains("StatsAll", offered);
            Assert.Contains("TrackingStatsAll", offered);
            // The written files match the offered names exactly, with none extra and none missing.
            Assert.Equal(offered.OrderBy(name => name), Directory.GetFiles(reports).Select(Path.GetFileNameWithoutExtension).OrderBy(name => name));
            string[][] Rows(string name) => File.ReadAllLines(Path.Combine(reports, name + ".csv")).Skip(1).Select(line => line.Split(',')).ToArray();
            // Column 3 of StatsAll, after the three fixed columns, names the source table. Cell
            // rows come before Nucleus rows.
            Assert.Equal(new[] { "Cell_Stats", "Nucleus_Stats" }, Rows("StatsAll").Select(row => row[3]));
            // With that column removed, a StatsAll row starts with the matching Cell_Stats row.
            Assert.Equal(Rows("Cell_Stats")[0], Rows("StatsAll")[0].Where((value, i) => i != 3).Take(Rows("Cell_Stats")[0].Length));
        }

        /// <summary>
        /// The cell panel's tracking CSV (AnalysisDataProvider.OutputCSVforTrackingInfo on the
        /// measurement opened with its result) writes the chosen track and the objects it roots in.
        /// </summary>
        [Fact]
        public void ChosenTracksAreWrittenWithTheirObjects()
        {
            var imaging = CellProtocol();
            imaging.ObjectTrackingSettingList.Add(new ObjectTrackingSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single, TTarget = TimeAnalysisType.ObjectRegionTracking });
            db = FeatureDBObjectTables.Create(folder, imaging, true);
            InsertThreeCells();
            int a01 = db.GetWellID(1, 1, 1);
            // Tracks 1 and 2 each root themselves. Track 1 holds objects 1 and 2 through their
            // TrackID.
            Assert.True(db.InsertObjectTrackingData("Cell", new long[] { 1, 2 }.Select(id => new ObjectTrackingData { ID = id, RootID = id, ParentID = id, WellID = a01, AreaIndex = 1, FieldIndex = 1, TreePath = id.ToString(), Description = "", Generation = 1, FirstTimePoint = 1, LastTimePoint = 1 })).Result);

            // What OpenMeasurement and OpenAnalysis leave (Mono reads no metadata: its channels hold WPF colours).
            var measurement = new MeasurementDataProvider();
            measurement.Folders.SetMeasurement(folder);
            // The metadata is built without running its constructor. Only the convertor name is
            // set, through private fields looked up by name, so renaming those fields breaks this
            // test.
            var metaData = (MeasurementMetaData)FormatterServices.GetUninitializedObject(typeof(MeasurementMetaData));
            void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
            Set(metaData, "dbInfo", new MetaDBInfo { ConvertorName = "CV7-8kMetaDataConvertor" });
            Set(measurement, "source", metaData);
            Set(measurement, "openFolder", folder);
            Set(measurement.AnalysisData, "featureDB", db);

            // Only track 1 is chosen.
            measurement.AnalysisData.OutputCSVforTrackingInfo(new List<long> { 1 }, db.GetTableInfo().Single(t => t.Name == "CellObjectData"), "CellInfo");

            // The file names carry a suffix, so they are matched by pattern; Single requires
            // exactly one file each.
            string[] Rows(string pattern) => File.ReadAllLines(Directory.GetFiles(measurement.Folders.Reports, pattern).Single()).Skip(1).ToArray();
            Assert.Single(Rows("CellInfo_Tracking_*.csv"));
            // Track 1 roots two objects, so the object file has two rows.
            Assert.Equal(2, Rows("CellInfo_TrackingObject_*.csv").Length);
        }
    }
}
