using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;
using IcmFeatureDB = Welbetor.LS.ICM.Analysis.DBManager.FeatureDB;

namespace Welbetor.Tests
{
    /// <summary>
    /// The instrument side's feature DB (Welbetor.LS.ICM.Analysis.DBManager): created from the
    /// analysis protocol, objects of several wells written and read back, per well statistics.
    /// </summary>
    public class IcmFeatureDBTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so parallel or repeated runs never share a DB
        /// file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "icmfdb-" + Guid.NewGuid().ToString("N"));
        private IcmFeatureDB db;

        public void Dispose()
        {
            // The DB is disposed before the folder is deleted, so its file is no longer held open
            // when the folder goes.
            db?.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>
        /// One detected object "Cell" with its Area on channel 1 as the only feature. The
        /// protocol's constructor builds its view settings, which hold WPF colours Mono cannot
        /// load, so the instance is made without it; the DB reads only the settings set here.
        /// </summary>
        private static AnalysisProtocol Protocol()
        {
            // The instance is made without running any constructor, so every member not set below
            // stays null or default.
            var protocol = (AnalysisProtocol)FormatterServices.GetUninitializedObject(typeof(AnalysisProtocol));
            protocol.ObjectDetectSettingList = new List<ObjectDetectSetting> { new ObjectDetectSetting { Name = "Cell", Caption = "Cell", ReferenceChannel = 1 } };
            protocol.FeatureSetting = new FeatureSetting { TargetNode = "Cell", TargetNodeType = NodeType.Single };
            protocol.FeatureSetting.FeatureList.Add(new FeatureInfo { FeatureType = "Area", Caption = "Area", DataType = typeof(double).FullName, DecimalPlace = 1, TargetChannel = 1 });
            return protocol;
        }

        private void InsertCells(int wellID, int timePoint, params double[] areas)
        {
            // "AreaCH1" is the protocol's Area feature on target channel 1. ObjectNumber and
            // TrackNumber run 1..n and must match the number of areas.
            var values = new Dictionary<string, Array>
            {
                { "ObjectNumber", Enumerable.Range(1, areas.Length).Select(i => (long)i).ToArray() },
                { "TrackNumber", Enumerable.Range(1, areas.Length).Select(i => (long)i).ToArray() },
                { "AreaCH1", areas },
            };
            // These values apply to every row of this insert.
            var statics = new Dictionary<string, object> { { "WellID", wellID }, { "TimePoint", timePoint }, { "AreaIndex", 1 }, { "FieldIndex", 1 } };
            var result = db.InsertData("CellObjectData", statics, values);
            Assert.True(result.Result, result.Exception?.ToString());
        }

        [Fact]
        public void ObjectsAreStoredPerWellAndWellStatisticsComeFromThem()
        {
            db = IcmFeatureDB.Create(Path.Combine(folder, "Feature.fdb"));
            var init = db.Initialize(Protocol());
            Assert.True(init.Result, init.Exception?.ToString());
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "", "").Result);
            Assert.True(db.InsertWellInfo(1, 2, 1, "A02", 1, "", "").Result);

            InsertCells(db.GetWellID(1, 1, 1), 1, 10.0, 20.0, 30.0);
            // Well 2's single cell (7.0) must not show up in well 1's objects or statistics.
            InsertCells(db.GetWellID(1, 2, 1), 1, 7.0);

            var cells = db.SelectObjectInWell("Cell", 1, 1, 1, 1, null, false);
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, cells.Select(c => Convert.ToDouble(c.DataDic["AreaCH1"])).OrderBy(v => v));

            var calc = db.CalcTimeSTAData(1, 1, 1, 1, DateTimeOffset.Now, 0);
            Assert.True(calc.Result, calc.Exception?.ToString());
            // Single: one statistics row is expected for this well after one calculation.
            var sta = db.SelectTimeSTAData(1, 1, 1).Single();
            Assert.Equal(20.0, Convert.ToDouble(sta.DataDic["Cell_AreaCH1_AVG"]));
            Assert.Equal(30.0, Convert.ToDouble(sta.DataDic["Cell_AreaCH1_MAX"]));
            Assert.Equal(3, Convert.ToInt32(sta.DataDic["Cell_AreaCH1_COUNT"]));
            // The SD here is the sample SD. For 10, 20 and 30 the deviations are -10, 0 and 10, so
            // sqrt(200 / 2) = 10. A population SD would be about 8.165 and would fail.
            Assert.Equal(10.0, Convert.ToDouble(sta.DataDic["Cell_AreaCH1_SD"]), 6);
        }
    }
}
