using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The image-analysis program's cell charts (scatter, histogram) take their points per well, time point
    /// and gate from the feature DB through FeatureDBChartManager; here over a feature DB the test writes.
    /// </summary>
    public class ChartFeatureDataTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "chartdata-" + Guid.NewGuid().ToString("N"));
        private FeatureDB db;

        public void Dispose()
        {
            db?.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// Object "Cell" with one feature, Area (AreaCH1): the object tables of FeatureDataBase.Initialize
        /// (its gate tables name GateInfo's WPF colour, which Mono cannot load; CreateGateTable makes them as it does).
        /// </summary>
        private FeatureDB CreateCellDB()
        {
            var imaging = new ImagingAnalysisProtocol();
            imaging.ObjectDetectSettingList.Add(new ObjectDetectSetting { Name = "Cell", Caption = "Cell", ReferenceChannel = 1 });
            var featureSetting = new FeatureSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single };
            featureSetting.FeatureInfoList.Add(new FeatureInfo { FeatureType = AnalysisFeatureType.Area, Caption = "Area", DataType = typeof(double).FullName, DecimalPlace = 1, TargetChannel = 1 });
            imaging.FeatureSettingList.Add(featureSetting);

            return FeatureDBObjectTables.Create(folder, imaging);
        }

        /// <summary>
        /// The gate's table as FeatureDataBase.Initialize makes it: the table, its TableInfo and its ColumnInfo.
        /// </summary>
        private void CreateGateTable(string objectName, string gateName)
        {
            FeatureDataBase fdb = db.FeatureDataBase;
            Assert.True(fdb.CreateTable(ObjectGateData.GetTableStructure(objectName, gateName)));
            long id = -1;
            Assert.True(fdb.Insert("TableInfo", ObjectGateData.GetTableInfo(objectName, objectName, gateName, gateName).GetColumnValue(), ref id));
            typeof(FeatureDataBase).GetMethod("AddColumnInfo", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fdb, new object[] { ObjectGateData.GetColumnsInfo((int)id) });
        }

        private void InsertCells(int wellID, int timePoint, params double[] areas)
        {
            var values = new Dictionary<string, Array>
            {
                { "ObjectNumber", Enumerable.Range(1, areas.Length).ToArray() },
                { "AreaCH1", areas },
            };
            var statics = new Dictionary<string, object> { { "WellID", wellID }, { "TimePoint", timePoint }, { "AreaIndex", 1 }, { "FieldIndex", 1 } };
            Assert.True(db.InsertData("CellObjectData", statics, values).Result);
        }

        private static double[] Areas(IEnumerable<IFeatureData> datas)
        {
            return datas.Select(d => Convert.ToDouble(d.DataDic["AreaCH1"])).OrderBy(v => v).ToArray();
        }

        /// <summary>
        /// The charts' data manager over the test's DB. Initialize also reads the stats charts' gate-score columns
        /// (StatsChartViewModel, a WPF view model Mono cannot load); with no statistics tables it only sets the database.
        /// </summary>
        private FeatureDBChartManager Manager()
        {
            var manager = new FeatureDBChartManager();
            typeof(FeatureDBChartManager).GetProperty("fDB", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, db);
            return manager;
        }

        [Fact]
        public void ChartPointsArePerWellTimePointAndGateAndFollowTheObjectSelection()
        {
            db = CreateCellDB();
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "").Result);
            Assert.True(db.InsertWellInfo(1, 2, 1, "A02", 1, "").Result);
            int a01 = db.GetWellID(1, 1, 1), a02 = db.GetWellID(1, 2, 1);
            InsertCells(a01, 1, 10.0, 20.0, 30.0);
            InsertCells(a01, 2, 40.0);
            InsertCells(a02, 1, 99.0);

            var manager = Manager();

            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, Areas(manager.GetObjectDataInWell("Cell", a01, null, 1)));
            Assert.Equal(new[] { 40.0 }, Areas(manager.GetObjectDataInWell("Cell", a01, null, 2)));
            Assert.Equal(new[] { 99.0 }, Areas(manager.GetObjectDataInWell("Cell", a02, null, 1)));
            // A well without objects at a time point gives no points (and is not an error).
            Assert.Empty(manager.GetObjectDataInWell("Cell", a02, null, 2));

            // Gate "Big" holds the IDs of the objects judged inside it: the gated chart shows only those.
            var cells = manager.GetObjectDataInWell("Cell", a01, null, 1);
            CreateGateTable("Cell", "Big");
            var inside = cells.Where(c => Convert.ToDouble(c.DataDic["AreaCH1"]) > 15).Select(c => (long)c.DataDic[ObjectData.GetIDColumnName()]).ToArray();
            Assert.True(db.InsertData("CellBigObjectGateData", new Dictionary<string, object> { { "WellID", a01 }, { "TimePoint", 1 } }, new Dictionary<string, Array> { { "ObjectID", inside } }).Result);
            Assert.Equal(new[] { 20.0, 30.0 }, Areas(manager.GetObjectDataInWell("Cell", a01, "Big", 1)));

            // Objects selected elsewhere (a jump from the image view): only they are drawn, until unset.
            manager.SetSelectdObjectID("Cell", new HashSet<long> { inside[0] });
            Assert.Single(manager.GetObjectDataInWell("Cell", a01, null, 1));
            manager.UnsetSelectdObjectID();
            Assert.Equal(3, manager.GetObjectDataInWell("Cell", a01, null, 1).Count);
        }

        [Fact]
        public void AMeasurementWithoutTimeStatisticsGivesNoStatisticsPoints()
        {
            db = CreateCellDB();
            Assert.Null(Manager().GetTimeStaData("Cell", 1, null, 1));
        }
    
        /// <summary>
        /// A gate set on a histogram while the gates are edited: the analyzer window (AssembleGateViewModel) turns the
        /// preview on, runs the gate processor over the chart's points and puts the result back, and the gated
        /// charts then show those points (not the stored gate's) until the gate is cleared.
        /// </summary>
        [Fact]
        public void APreviewedGateIsWhatTheGatedChartsShow()
        {
            db = CreateCellDB();
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "").Result);
            int a01 = db.GetWellID(1, 1, 1);
            InsertCells(a01, 1, 10.0, 20.0, 30.0, 40.0);
            var manager = Manager();

            manager.ClearGateData("Cell", true);
            var points = manager.GetObjectDataInWell("Cell", a01, null, 1);
            var gate = new LinearParameter();
            gate.XRange.Min = 15m;
            gate.XRange.Max = 30m;
            manager.InsertGateData("Cell", "Big", new GatePreviewProvider().GetGatedChartData(points, gate, "AreaCH1"));

            // The range is open at its start and closed at its end.
            Assert.Equal(new[] { 20.0, 30.0 }, Areas(manager.GetObjectDataInWell("Cell", a01, "Big", 1)));
            // In preview a gate not yet previewed has no points: the stored gate tables are not read.
            Assert.Empty(manager.GetObjectDataInWell("Cell", a01, "Small", 1));

            // Editing the gate again clears its points before the next preview.
            manager.ClearGateData("Cell", "Big");
            Assert.Empty(manager.GetObjectDataInWell("Cell", a01, "Big", 1));
            Assert.Equal(4, manager.GetObjectDataInWell("Cell", a01, null, 1).Count);
        }
    }
}
