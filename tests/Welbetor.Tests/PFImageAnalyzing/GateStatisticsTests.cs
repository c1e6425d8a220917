/*
 * Builds two feature databases with the same cells, a Big gate and per-well time statistics
 * tables, then runs the compiler's statistics actions for each well: first on one database with
 * elapsed time 60, then as a re-run on the other that also receives the first, passing 0. Both
 * must end with equal counts, averages and elapsed times, which shows the re-run takes each well's
 * time from the earlier database. Measured sets up tables and rows, RunForEachWell drives the
 * actions, and Dispose closes every opened database before deleting the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The statistics a well's last field writes (ImageAnalyzerProtocolCompiler.CreateDBCalcSTAAction): on a first
    /// analysis, and on a re-run (fast mode), which takes each well's time from the earlier feature DB.
    /// </summary>
    public class GateStatisticsTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance keeps repeated or parallel runs from sharing database
        /// files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "gatesta-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each database made by Measured is kept here so Dispose can close it before deleting the
        /// folder that holds its files.
        /// </summary>
        private readonly List<FeatureDB> opened = new List<FeatureDB>();

        public void Dispose()
        {
            opened.ForEach(db => db.Dispose());
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Object "Cell" (Area) with gate "Big", and the cells of two wells: the object, gate and per-well-per-time
        /// statistics tables as FeatureDataBase.Initialize makes them (its gate steps walk GateInfo, whose WPF colour
        /// Mono cannot load, so their bodies are followed here), with the gate's objects as the gate step writes them.
        /// </summary>
        private FeatureDB Measured(string name)
        {
            // One object, Cell, on channel 1 with an Area feature on channel 1; its column is
            // AreaCH1, the name the rows below fill and the statistics column Cell_AreaCH1_AVG
            // derives from.
            var imaging = new ImagingAnalysisProtocol();
            imaging.ObjectDetectSettingList.Add(new ObjectDetectSetting { Name = "Cell", Caption = "Cell", ReferenceChannel = 1 });
            var featureSetting = new FeatureSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single };
            featureSetting.FeatureInfoList.Add(new FeatureInfo { FeatureType = AnalysisFeatureType.Area, Caption = "Area", DataType = typeof(double).FullName, DecimalPlace = 1, TargetChannel = 1 });
            imaging.FeatureSettingList.Add(featureSetting);
            var db = FeatureDBObjectTables.Create(Path.Combine(folder, name), imaging);
            opened.Add(db);

            FeatureDataBase fdb = db.FeatureDataBase;
            // Calls a non-public FeatureDataBase method by name, so the test runs the same
            // column-info steps Initialize would.
            object Step(string method, params object[] args) => typeof(FeatureDataBase).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fdb, args);
            // Receives the TableInfo row key from each Insert, which AddColumnInfo then needs to
            // attach that table's columns.
            long id = -1;
            Assert.True(fdb.CreateTable(ObjectGateData.GetTableStructure("Cell", "Big")));
            Assert.True(fdb.Insert("TableInfo", ObjectGateData.GetTableInfo("Cell", "Cell", "Big", "Big").GetColumnValue(), ref id));
            Step("AddColumnInfo", ObjectGateData.GetColumnsInfo((int)id));
            // null makes the statistics table for all cells and "Big" the one for gated cells,
            // each with an Average column per feature.
            foreach (var gate in new[] { null, "Big" })
            {
                var columns = (List<ColumnInfo>)Step("GetSTATimeFeatureColumns", new List<GroupFunctionType> { GroupFunctionType.Average }, "Cell");
                Assert.True(fdb.CreateTable(TimeSTAData.GetTableStructure("Cell", gate, columns)));
                Assert.True(fdb.Insert("TableInfo", TimeSTAData.GetTableInfo("Cell", "Cell", gate, gate).GetColumnValue(), ref id));
                Step("AddColumnInfo", TimeSTAData.GetColumnsInfo((int)id, columns));
            }

            // Well 1's areas 10, 20, 30, 40 give count 4 and average 25; its big ones 20, 30, 40
            // give 3 and 30. Well 2's 5 and 25 give 2 and 15; only 25 is big, giving 1 and 25.
            // These are the asserted numbers.
            foreach (var well in new[] { new { Column = 1, Areas = new[] { 10.0, 20.0, 30.0, 40.0 } }, new { Column = 2, Areas = new[] { 5.0, 25.0 } } })
            {
                Assert.True(db.InsertWellInfo(1, well.Column, 1, "A0" + well.Column, well.Column, "").Result);
                int wellID = db.GetWellID(1, well.Column, 1);
                var statics = new Dictionary<string, object> { { "WellID", wellID }, { "TimePoint", 1 }, { "AreaIndex", 1 }, { "FieldIndex", 1 } };
                Assert.True(db.InsertData("CellObjectData", statics, new Dictionary<string, Array> { { "ObjectNumber", Enumerable.Range(1, well.Areas.Length).ToArray() }, { "AreaCH1", well.Areas } }).Result);
                // The gate rule, area above 15, is applied to the stored rows so the gate table
                // holds the IDs those rows received.
                var big = db.SelectObjectInWell("Cell", null, 1, well.Column, 1, 1, null).Where(c => Convert.ToDouble(c.DataDic["AreaCH1"]) > 15).Select(c => c.ID).ToArray();
                Assert.True(db.InsertData("CellBigObjectGateData", new Dictionary<string, object> { { "WellID", wellID }, { "TimePoint", 1 } }, new Dictionary<string, Array> { { "ObjectID", big } }).Result);
            }
            return db;
        }

        private static void RunForEachWell(List<IFeatureDBAction> actions, int elapsed)
        {
            foreach (int column in new[] { 1, 2 })
            {
                // The actions find the well only through this parameter, stored in objectDic under
                // ONEANALYSISPARAM.
                var param = new OneFieldAnalysisParameter(1, column, column, 1, 1, null, 0, 0, 1, DateTimeOffset.Now) { measurementID = 1, elapsedTimeWithWellID = elapsed };
                var objectDic = new Dictionary<string, object> { { ImageAnalyzerProtocolCompiler.ONEANALYSISPARAM, param } };
                actions.ForEach(action => action.Execution(objectDic));
            }
        }

        [Fact]
        public void EachGatesWellStatisticsFillOnAFirstAnalysisAndOnAReRun()
        {
            var compiler = new ImageAnalyzerProtocolCompiler();
            FeatureDB first = Measured("first"), rerun = Measured("rerun");
            List<IFeatureDBAction> sta = new List<IFeatureDBAction>(), tracking = new List<IFeatureDBAction>();
            // The first-analysis overload takes only the database; tracking actions are collected
            // in their own list.
            compiler.CreateDBCalcSTAAction(first, ref sta, ref tracking);
            // Nothing is tracked, so there are no tracking statistics to compute.
            Assert.Empty(tracking);
            RunForEachWell(sta, 60);
            sta.Clear();
            // The re-run overload also receives the first database and is run with elapsed 0, so
            // any 60 found in rerun must come from first.
            compiler.CreateDBCalcSTAAction(rerun, first, ref sta, ref tracking);
            RunForEachWell(sta, 0);

            foreach (var db in new[] { first, rerun })
            {
                // Ordered by WellID so well 1's statistics come before well 2's, matching the
                // order of the expected arrays.
                var all = db.SelectTimeSTAData("Cell", null, 1).OrderBy(s => s.WellID).ToList();
                var big = db.SelectTimeSTAData("Cell", "Big", 1).OrderBy(s => s.WellID).ToList();
                Assert.Equal(new[] { 4, 2 }, all.Select(s => Convert.ToInt32(s.DataDic["Cell_Count"])));
                Assert.Equal(new[] { 25.0, 15.0 }, all.Select(s => Convert.ToDouble(s.DataDic["Cell_AreaCH1_AVG"])));
                Assert.Equal(new[] { 3, 1 }, big.Select(s => Convert.ToInt32(s.DataDic["Cell_Count"])));
                Assert.Equal(new[] { 30.0, 25.0 }, big.Select(s => Convert.ToDouble(s.DataDic["Cell_AreaCH1_AVG"])));
                // The re-run keeps each well's elapsed time from the earlier result.
                Assert.All(all.Concat(big), s => Assert.Equal(60, s.ElapsdTime));
                // The elapsed times a time chart's axis spans, in milliseconds.
                Assert.Equal("60 60", string.Join(" ", db.GetDataTimeOffsetRangeFromTimeSTADataTable("Cell")));
            }
        }
    }
}
