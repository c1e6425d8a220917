/*
 * Tests the analysis feature database on real database files in a per-test temporary folder.
 * Tables are created through the non-public steps of FeatureDataBase, called by reflection; the
 * tests then insert wells, objects, tracks and info and read them back through FeatureDB. Every
 * database a test creates or opens goes through Keep, so Dispose can close them all before the
 * folder is removed. TrackingProtocol supplies the single tracked object Cell with one Area
 * feature on channel 1, which the tests then address as CellObjectData and AreaCH1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The analysis program's feature DB (DBManager). Its Initialize, gate re-initialisation and
    /// time statistics walk the protocol's gate lists, whose GateInfo holds a WPF colour that Mono
    /// cannot load, so those run only under .NET; these tests cover what runs beneath them.
    /// </summary>
    public class FeatureDBTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own GUID-named
        /// folder and the tests' Feature.fdb files never collide.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fdb-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// These are the database handles a test created or opened. Dispose closes them before
        /// deleting the folder, so no handle still holds a file inside it.
        /// </summary>
        private readonly List<FeatureDB> opened = new List<FeatureDB>();

        public FeatureDBTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            foreach (var db in opened)
                db.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Registers db for disposal and returns it, so a test can wrap Create or Open in a single
        /// expression.
        /// </summary>
        private FeatureDB Keep(FeatureDB db)
        {
            opened.Add(db);
            return db;
        }

        /// <summary>
        /// Tracked object "Cell" (detected on channel 1) with one feature, Area.
        /// </summary>
        private static AnalysisProtocol TrackingProtocol()
        {
            // Detects objects named Cell on channel 1 and gives them one Area feature stored as
            // double with one decimal place. They are tracked by region, which the track and
            // statistics tests rely on.
            var imaging = new ImagingAnalysisProtocol();
            imaging.ObjectDetectSettingList.Add(new ObjectDetectSetting { Name = "Cell", Caption = "Cell", ReferenceChannel = 1 });
            var featureSetting = new FeatureSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single };
            featureSetting.FeatureInfoList.Add(new FeatureInfo { FeatureType = AnalysisFeatureType.Area, Caption = "Area", DataType = typeof(double).FullName, DecimalPlace = 1, TargetChannel = 1 });
            imaging.FeatureSettingList.Add(featureSetting);
            imaging.ObjectTrackingSettingList.Add(new ObjectTrackingSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single, TTarget = TimeAnalysisType.ObjectRegionTracking });
            return new AnalysisProtocol { ImagingAnalysisProtocol = imaging };
        }

        /// <summary>
        /// Runs the steps of FeatureDataBase.Initialize in its order, leaving out the gate and
        /// time statistics tables (their code names GateInfo, see the class comment).
        /// </summary>
        private static void InitializeWithoutGates(FeatureDB db, AnalysisProtocol protocol, List<GroupFunctionType> functions)
        {
            FeatureDataBase fdb = db.FeatureDataBase;
            // Looks up a non-public instance method of FeatureDataBase by name and invokes it on
            // fdb. A missing or overloaded name makes the lookup fail, and an exception thrown
            // inside a step arrives wrapped in TargetInvocationException.
            void Step(string name, params object[] args) => typeof(FeatureDataBase).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fdb, args);
            var imaging = protocol.ImagingAnalysisProtocol;
            // Works out the object tables and their feature columns from the feature, link and
            // detect settings; each table-creating step below takes this result.
            var tables = new VariableTableStructManager().GetTablesAndFeatures(imaging.FeatureSettingList, imaging.ObjectLinkSettingList, imaging.ObjectDetectSettingList);

            // All steps run in one transaction. If any step throws, Commit is never reached and
            // the test fails on that exception.
            fdb.BeginTransaction();
            Step("CreateDefaultTables");
            Step("AddDefaultTableInfo");
            Step("AddDefaultColumnInfo");
            Step("AddDefaultStatisticsInfo", functions);
            Step("CreateAndAddObjectDataTables", tables);
            Step("CreateAndAddTrackingTables", protocol, tables);
            // The explicit delegate casts each pick one method group. The same step runs twice:
            // first with the STAData builders, read per well by SelectSTAData, then with
            // GroupSTAData, read per group by SelectGroupSTAData.
            Step("CreateAndAddCommonSTATable", protocol, tables, functions,
                (Func<string, List<ColumnInfo>, Welbetor.LS.Utility.SQLite.TableStructure>)STAData.GetTableStructure,
                (Func<string, string, TableInfo>)STAData.GetTableInfo,
                (Func<int, List<ColumnInfo>, List<ColumnInfo>>)STAData.GetColumnsInfo);
            Step("CreateAndAddCommonSTATable", protocol, tables, functions,
                (Func<string, List<ColumnInfo>, Welbetor.LS.Utility.SQLite.TableStructure>)GroupSTAData.GetTableStructure,
                (Func<string, string, TableInfo>)GroupSTAData.GetTableInfo,
                (Func<int, List<ColumnInfo>, List<ColumnInfo>>)GroupSTAData.GetColumnsInfo);
            fdb.Commit();
        }

        private static ObjectTrackingData Track(int wellID, double totalDistance)
        {
            // Every track spans time points 1 to 3 in area 1, field 1. Only the well and
            // TotalDistance vary, and TotalDistance is the value the statistics test aggregates.
            return new ObjectTrackingData { WellID = wellID, AreaIndex = 1, FieldIndex = 1, TreePath = "", Description = "", Generation = 1, FirstTimePoint = 1, LastTimePoint = 3, TotalDistance = totalDistance };
        }

        [Fact]
        public void ObjectFeaturesAreSelectedPerWellAndThroughTheirGate()
        {
            var db = Keep(FeatureDB.Create(Path.Combine(folder, "Feature.fdb")));
            InitializeWithoutGates(db, TrackingProtocol(), new List<GroupFunctionType> { GroupFunctionType.Average });
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "").Result);
            Assert.True(db.InsertWellInfo(1, 2, 1, "A02", 1, "").Result);
            // Wells are looked up by the same three numbers they were inserted with; A01 and A02
            // differ only in the second.
            int a01 = db.GetWellID(1, 1, 1), a02 = db.GetWellID(1, 2, 1);

            // One field of one time point per call, as the analyzer writes them.
            void InsertCells(int wellID, params double[] areas)
            {
                // ObjectNumber numbers the cells 1, 2, 3 within the field, and AreaCH1 holds their
                // areas in the same order, one entry per cell in each array.
                var values = new Dictionary<string, Array>
                {
                    { "ObjectNumber", Enumerable.Range(1, areas.Length).ToArray() },
                    { "AreaCH1", areas },
                };
                var statics = new Dictionary<string, object> { { "WellID", wellID }, { "TimePoint", 1 }, { "AreaIndex", 1 }, { "FieldIndex", 1 } };
                Assert.True(db.InsertData("CellObjectData", statics, values).Result);
            }
            InsertCells(a01, 10.0, 20.0, 30.0);
            InsertCells(a02, 99.0);

            // With no gate name, the A01 query returns its three cells and leaves out A02's 99.
            // The values are sorted before comparing because the row order is not asserted.
            var cells = db.SelectObjectInWell("Cell", null, 1, 1, 1, 1, null);
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, cells.Select(c => Convert.ToDouble(c.DataDic["AreaCH1"])).OrderBy(v => v));

            // Gate "Big" holds the IDs of the objects it judged inside, in the table Initialize
            // creates for each gate.
            Assert.True(db.FeatureDataBase.CreateTable(ObjectGateData.GetTableStructure("Cell", "Big")));
            // Picks the cells with area above 15, that is 20 and 30, by their database row ID
            // (c.ID), not by ObjectNumber.
            var inside = cells.Where(c => Convert.ToDouble(c.DataDic["AreaCH1"]) > 15).Select(c => c.ID).ToArray();
            // The table name must match the one GetTableStructure("Cell", "Big") created; the row
            // is written for A01 at time point 1.
            Assert.True(db.InsertData("CellBigObjectGateData", new Dictionary<string, object> { { "WellID", a01 }, { "TimePoint", 1 } }, new Dictionary<string, Array> { { "ObjectID", inside } }).Result);

            // With gate Big, only cells whose IDs are in that gate table come back: 20 and 30.
            var gated = db.SelectObjectInWell("Cell", "Big", 1, 1, 1, 1, null);
            Assert.Equal(new[] { 20.0, 30.0 }, gated.Select(c => Convert.ToDouble(c.DataDic["AreaCH1"])).OrderBy(v => v));
        }

        [Fact]
        public void WellStatisticsAggregateTheTracksOfThatWellOnly()
        {
            var db = Keep(FeatureDB.Create(Path.Combine(folder, "Feature.fdb")));
            InitializeWithoutGates(db, TrackingProtocol(), new List<GroupFunctionType> { GroupFunctionType.Average, GroupFunctionType.Max, GroupFunctionType.StandardDeviation, GroupFunctionType.Count });
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "").Result);
            Assert.True(db.InsertWellInfo(1, 2, 1, "A02", 1, "").Result);
            int a01 = db.GetWellID(1, 1, 1), a02 = db.GetWellID(1, 2, 1);
            // A01 gets tracks of distance 2, 4 and 9, and A02 gets one of 100. The count of 3
            // shows that the A02 track stays out of A01.
            Assert.True(db.InsertObjectTrackingData("Cell", new[] { Track(a01, 2.0), Track(a01, 4.0), Track(a01, 9.0), Track(a02, 100.0) }).Result);
            Assert.Equal(3, db.SelectTrackingObjectInWell("Cell", 1, 1, 1).Count);

            // Statistics are computed for A01 only; if this fails, the assertion message shows the
            // stored exception.
            var calc = db.CalcSTAData("Cell", 1, 1, 1);
            Assert.True(calc.Result, calc.Exception?.ToString());

            var sta = db.SelectSTAData("Cell", 1, 1, 1).Value;
            Assert.Equal(a01, sta.WellID);
            Assert.Equal(3, Convert.ToInt32(sta.DataDic["Cell_Count"]));
            // The mean is (2 + 4 + 9) / 3 = 5 and the maximum is 9.
            Assert.Equal(5.0, Convert.ToDouble(sta.DataDic["Cell_TotalDistance_AVG"]), 6);
            Assert.Equal(9.0, Convert.ToDouble(sta.DataDic["Cell_TotalDistance_MAX"]), 6);
            // The deviations from 5 are -3, -1 and 4, which square to 9, 1 and 16, and 26 / (3 -
            // 1) = 13. So the expected value is the sample deviation √13, not √(26/3).
            Assert.Equal(Math.Sqrt(13.0), Convert.ToDouble(sta.DataDic["Cell_TotalDistance_SD"]), 6);
            // A measured well whose statistics are not worked out yet has none.
            Assert.Null(db.SelectSTAData("Cell", 1, 2, 1));
            // A well that was not measured gets no statistics.
            Assert.Equal("Non measurement well.", db.CalcSTAData("Cell", 1, 9, 9).Exception.Message);
        }

        [Fact]
        public void AWellSeriesWithNoStatisticsYetHasNoGroupStatistics()
        {
            var db = Keep(FeatureDB.Create(Path.Combine(folder, "Feature.fdb")));
            InitializeWithoutGates(db, TrackingProtocol(), new List<GroupFunctionType> { GroupFunctionType.Average });
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "").Result);
            // SetReagent puts A01 in well group 1, series 1, but CalcSTAData never ran, so there
            // are no well statistics to aggregate.
            Assert.True(db.SetReagent(new[] { new ReagentInfo { WellID = db.GetWellID(1, 1, 1), WellGroupID = 1, WellSeries = 1 } }).Result);

            Assert.Null(db.SelectGroupSTAData("Cell", 1, 1));
        }

        [Fact]
        public void AnalysisInfoWrittenAtStartIsReadBackWhenTheResultIsOpened()
        {
            string path = Path.Combine(folder, "Feature.fdb");
            var db = Keep(FeatureDB.Create(path));
            InitializeWithoutGates(db, TrackingProtocol(), new List<GroupFunctionType> { GroupFunctionType.Average });
            // DateTimeOffset equality compares the UTC instant, so the reads below pass even if
            // the stored value carries a different offset.
            var begin = new DateTimeOffset(2026, 12, 13, 9, 30, 15, TimeSpan.FromHours(9));
            var info = new DBInfo
            {
                DBVersion = "3",
                AnalysisUser = "operator",
                ProtocolName = "Cells",
                BeginAnalysisTime = begin,
                EndAnalysisTime = begin,
                EnabledTimeIndexes = new List<int> { 1, 2, 5 },
                EnabledWellIndexes = new List<int> { 3 },
                EnabledFieldIndexes = new List<int> { 1, 2 },
                EnabledZIndexes = new List<int>(),
                ZTargetEnum = ZTargetEnum.Slice,
            };
            Assert.True(db.SetFeatureDBInfo(info).Result);

            // At the end of the analysis only the end time is changed and written again.
            var end = db.GetFeatureDBInfo();
            end.EndAnalysisTime = begin.AddMinutes(42);
            // The second write overwrites the stored info. The reads below expect the end 42
            // minutes after begin and the first write's values in every other field.
            Assert.True(db.SetFeatureDBInfo(end).Result);

            // This separate handle on the same path reads the stored info from the file; both
            // handles are disposed at the end.
            var read = Keep(FeatureDB.Open(path)).GetFeatureDBInfo();
            Assert.Equal("3", read.DBVersion);
            Assert.Equal("operator", read.AnalysisUser);
            Assert.Equal("Cells", read.ProtocolName);
            Assert.Equal(begin, read.BeginAnalysisTime);
            Assert.Equal(begin.AddMinutes(42), read.EndAnalysisTime);
            Assert.Equal(new[] { 1, 2, 5 }, read.EnabledTimeIndexes);
            Assert.Equal(new[] { 3 }, read.EnabledWellIndexes);
            Assert.Equal(new[] { 1, 2 }, read.EnabledFieldIndexes);
            // An empty list is expected back empty, not null.
            Assert.Empty(read.EnabledZIndexes);
            Assert.Equal(ZTargetEnum.Slice, read.ZTargetEnum);
        }

        [Fact]
        public void WellStatisticColumnsFollowTheirGroupFunction()
        {
            var table = new TableInfo { ID = 11, Name = "CellObjectData", SourceName = "Cell", Caption = "Cell" };
            var columns = new List<ColumnInfo>
            {
                new ColumnInfo { ID = 1, TableID = 11, Name = "ID", Caption = "ID", Type = typeof(long), IsPrimary = true },
                new ColumnInfo { ID = 2, TableID = 11, Name = "AreaCH1", Caption = "Area", Type = typeof(float), IsFeature = true, DecimalPlaces = 1 },
            };
            var functions = new List<GroupFunctionType> { GroupFunctionType.Average, GroupFunctionType.StandardDeviation, GroupFunctionType.Count, GroupFunctionType.Max };

            // Builds the statistics columns for one object table that has an ID primary key and
            // one float feature, then keys them by column name.
            var sta = VariableTableStructManager.GetSTATimeFeatureColumns(new Dictionary<TableInfo, List<ColumnInfo>> { { table, columns } }, functions)
                .ToDictionary(c => c.Name);

            // The single count column comes first, then one column for each group function on the
            // feature, in the order the functions were listed: Average, StandardDeviation, Count,
            // Max.
            Assert.Equal(new[] { "Cell_Count", "Cell_AreaCH1_AVG", "Cell_AreaCH1_SD", "Cell_AreaCH1_COUNT", "Cell_AreaCH1_MAX" }, sta.Keys);
            // The object count of a well counts the primary key of the object table.
            Assert.Equal(1, sta["Cell_Count"].STATargetColumnID);
            Assert.Equal(typeof(int), sta["Cell_Count"].Type);
            // AVG and SD become double with 3 and 2 decimal places, COUNT is an int with none, and
            // MAX keeps the feature's own float type and 1 decimal place.
            Assert.Equal((typeof(double), 3), (sta["Cell_AreaCH1_AVG"].Type, sta["Cell_AreaCH1_AVG"].DecimalPlaces));
            Assert.Equal((typeof(double), 2), (sta["Cell_AreaCH1_SD"].Type, sta["Cell_AreaCH1_SD"].DecimalPlaces));
            Assert.Equal((typeof(int), 0), (sta["Cell_AreaCH1_COUNT"].Type, sta["Cell_AreaCH1_COUNT"].DecimalPlaces));
            Assert.Equal((typeof(float), 1), (sta["Cell_AreaCH1_MAX"].Type, sta["Cell_AreaCH1_MAX"].DecimalPlaces));
            // Skip(1) passes over Cell_Count; every feature statistic targets column ID 2,
            // AreaCH1.
            Assert.All(sta.Values.Skip(1), c => Assert.Equal(2, c.STATargetColumnID));
        }

        [Fact]
        public void CreateAndOpenRefuseFilesInTheWrongState()
        {
            string existing = Path.Combine(folder, "existing.fdb");
            File.WriteAllText(existing, "x");
            // Assert.Throws matches the exact type, so each of these failures must be a plain
            // Exception with exactly this message.
            Assert.Equal("File already exists.", Assert.Throws<Exception>(() => FeatureDB.Create(existing)).Message);

            Assert.Equal("File not found.", Assert.Throws<Exception>(() => FeatureDB.Open(Path.Combine(folder, "missing.fdb"))).Message);

            // An empty file exists on disk but holds no database.
            string empty = Path.Combine(folder, "empty.fdb");
            File.WriteAllBytes(empty, new byte[0]);
            // Unlike missing.fdb, this file exists, so the expected failure is the open error, not
            // File not found.
            Assert.Equal("Open database error.", Assert.Throws<Exception>(() => FeatureDB.Open(empty)).Message);
        }
    }
}
