/*
 * These tests check that the instrument program's thumbnail-chart data manager returns the objects
 * of one well at one time point, and when it reads the feature DB again. CreateDB builds the DB
 * and its two wells, and InsertCells writes object rows into them, so CreateDB must run first.
 * Areas reduces each result to sorted areas for comparison. The second test shows the manager's
 * cache: it is kept while the time point stays the same, and it is dropped when the time point
 * changes or when Clear is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Views.InfragisticsView.Chart;
using Xunit;
using IcmFeatureDB = Welbetor.LS.ICM.Analysis.DBManager.FeatureDB;

namespace Welbetor.Tests
{
    /// <summary>
    /// The instrument program's thumbnail charts take their points per well and time point from the
    /// feature DB through FeatureDBInWellDataManaeger; here over a feature DB the test writes.
    /// </summary>
    public class ThumbnailChartDataTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so runs never share a Feature.fdb; Dispose
        /// deletes the folder and everything in it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "thumbchart-" + Guid.NewGuid().ToString("N"));
        private IcmFeatureDB db;

        public void Dispose()
        {
            // db stays null if a test fails before IcmFeatureDB.Create assigns it.
            db?.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// A feature DB with one object "Cell" (feature Area on channel 1) and the wells A01 (column 1,
        /// row 1) and B01 (column 1, row 2) of measurement 1. The protocol is made without its
        /// constructor, whose view settings hold WPF colours Mono cannot load.
        /// </summary>
        private void CreateDB()
        {
            // The uninitialized object has all fields at their defaults, so Initialize sees only
            // the object list and feature setting assigned below.
            var protocol = (AnalysisProtocol)FormatterServices.GetUninitializedObject(typeof(AnalysisProtocol));
            protocol.ObjectDetectSettingList = new List<ObjectDetectSetting> { new ObjectDetectSetting { Name = "Cell", Caption = "Cell", ReferenceChannel = 1 } };
            protocol.FeatureSetting = new FeatureSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single };
            // The tests write and read this feature under the column AreaCH1.
            protocol.FeatureSetting.FeatureList.Add(new FeatureInfo { FeatureType = "Area", Caption = "Area", DataType = typeof(double).FullName, DecimalPlace = 1, TargetChannel = 1 });

            db = IcmFeatureDB.Create(Path.Combine(folder, "Feature.fdb"));
            var init = db.Initialize(protocol);
            // The exception text becomes the assert message, so a failed Initialize shows its
            // cause.
            Assert.True(init.Result, init.Exception?.ToString());
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "", "").Result);
            Assert.True(db.InsertWellInfo(1, 1, 2, "B01", 1, "", "").Result);
        }

        private void InsertCells(int column, int row, int timePoint, params double[] areas)
        {
            var values = new Dictionary<string, Array>
            {
                { "ObjectNumber", Enumerable.Range(1, areas.Length).Select(i => (long)i).ToArray() },
                { "TrackNumber", Enumerable.Range(1, areas.Length).Select(i => (long)i).ToArray() },
                { "AreaCH1", areas },
            };
            // The well ID is looked up by measurement 1, column and row, so the well must already
            // exist from CreateDB.
            var statics = new Dictionary<string, object> { { "WellID", db.GetWellID(1, column, row) }, { "TimePoint", timePoint }, { "AreaIndex", 1 }, { "FieldIndex", 1 } };
            var result = db.InsertData("CellObjectData", statics, values);
            Assert.True(result.Result, result.Exception?.ToString());
        }

        private static double[] Areas(List<ObjectData> objects)
        {
            // Sorting makes the comparisons independent of the order the DB returns rows in.
            return objects.Select(o => Convert.ToDouble(o.DataDic["AreaCH1"])).OrderBy(v => v).ToArray();
        }

        [Fact]
        public void ChartDataOfAWellAreTheObjectsOfThatWellAtTheTimePoint()
        {
            CreateDB();
            InsertCells(1, 1, 1, 10.0, 20.0);
            InsertCells(1, 2, 1, 7.0);
            InsertCells(1, 1, 2, 99.0);
            var table = new TableInfo { SourceName = "Cell" };
            var manager = new FeatureDBInWellDataManaeger();

            // The arguments after the table are row, column and time point: B01 is row 2, and
            // A01's 99.0 at time point 2 is left out.
            Assert.Equal(new[] { 10.0, 20.0 }, Areas(manager.GetObjectDataInWell(db, table, 1, 1, 1)));
            Assert.Equal(new[] { 7.0 }, Areas(manager.GetObjectDataInWell(db, table, 2, 1, 1)));
        }

        [Fact]
        public void WellDataAreKeptWithinATimePointAndReadAgainForAnother()
        {
            CreateDB();
            InsertCells(1, 1, 1, 10.0);
            var table = new TableInfo { SourceName = "Cell" };
            var manager = new FeatureDBInWellDataManaeger();
            var first = manager.GetObjectDataInWell(db, table, 1, 1, 1);

            // Objects written later at the same time point are not seen until the time point changes.
            InsertCells(1, 1, 1, 30.0);
            // Same checks that the cached list instance itself comes back, without a new read.
            Assert.Same(first, manager.GetObjectDataInWell(db, table, 1, 1, 1));

            // A request for time point 2 drops the cache, so the next request for time point 1
            // reads again and now sees 30.0.
            Assert.Empty(manager.GetObjectDataInWell(db, table, 1, 1, 2));
            Assert.Equal(new[] { 10.0, 30.0 }, Areas(manager.GetObjectDataInWell(db, table, 1, 1, 1)));

            // Clear empties the cache while the time point stays the same, so the next read picks
            // up 50.0.
            manager.Clear();
            InsertCells(1, 1, 1, 50.0);
            Assert.Equal(new[] { 10.0, 30.0, 50.0 }, Areas(manager.GetObjectDataInWell(db, table, 1, 1, 1)));
        }
    }
}
