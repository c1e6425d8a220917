using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The features a new protocol asks of its link: the count, area and channel-1 mean intensity
    /// of the linked object, compiled and stored as ImageAnalyzer.Initialize and a field's analysis
    /// do it. The feature methods are ImageProcessor's, which Mono cannot load (WPF's Point3D), so
    /// the field's three objects come from methods with the signatures the program binds.
    /// </summary>
    public class DefaultFeatureTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder, removed in
        /// Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "deffeat-" + Guid.NewGuid().ToString("N"));
        private FeatureDB db;

        public void Dispose()
        {
            // The database is disposed before its folder is deleted.
            db?.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void ANewProtocolStoresEachObjectsLinkedCountAreaAndMeanIntensity()
        {
            // GenDefaultImagingAnalysisProtocol's chain, without its gate setting (GateInfo holds a WPF colour).
            var made = new AnalysisProtocol { ChannelSetting = new ChannelSetting { ZTarget = ZTargetEnum.TwoD }, ImagingAnalysisProtocol = new ImagingAnalysisProtocol { StructVersion = "1.0" } };
            var detect = DefaultProtocolCreator.GetDefaultObjectDetectSetting(AnalysisProtocolNameManager.GetDetectObjectName(null, null), AnalysisProtocolNameManager.GetDetectObjectCaption(null), 1, ZTargetEnum.TwoD);
            made.ImagingAnalysisProtocol.ObjectDetectSettingList.Add(detect);
            var madeLink = DefaultProtocolCreator.GetDefaultObjectLinkSetting(AnalysisProtocolNameManager.GetLinkTreeName(null, null), AnalysisProtocolNameManager.GetLinkTreeCaption(null), detect);
            made.ImagingAnalysisProtocol.ObjectLinkSettingList.Add(madeLink);
            // The feature setting names the link and its root node, for channel 1.
            made.ImagingAnalysisProtocol.FeatureSettingList.Add(DefaultProtocolCreator.GetDefaultFeatureSetting(madeLink.Name, NodeType.Link, madeLink.RootLinkSetting.Name, 1));
            // ProtocolConverter.ConvertAnalysisProtocol's feature step (its detection step makes ImageProcessors).
            var imaging = made.ImagingAnalysisProtocol;
            // Converted as the program does before compiling the settings.
            foreach (var setting in imaging.FeatureSettingList)
                setting.FeatureInfoList = ProtocolConverter.ConvertListFeatureInfo(setting.FeatureInfoList, made);
            var link = imaging.ObjectLinkSettingList.Single();
            string obj = link.RootLinkSetting.Name;
            db = FeatureDBObjectTables.Create(folder, imaging);
            // The well must exist so GetWellID can resolve it below.
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "").Result);

            var calls = new List<string>();
            // Delegates are found by FeatureMethodName and must have the exact types the compiler
            // binds. Count and LinkedCount record their calls so the test can see which one ran.
            var methods = new Dictionary<int, Dictionary<string, Delegate>>
            {
                {
                    1, new Dictionary<string, Delegate>
                    {
                        { FeatureMethodName.Area.ToString(), new Func<IImageData, double[]>(imgLabel => new[] { 12.0, 30.0, 5.0 }) },
                        { FeatureMethodName.MeanIntensity.ToString(), new Func<IImageData, IImageData, double[]>((imgLabel, img) => new[] { 100.0, 50.5, 7.0 }) },
                        { FeatureMethodName.Count.ToString(), new Func<IImageData, int>(imgLabel => { calls.Add("Count"); return 3; }) },
                        { FeatureMethodName.LinkedCount.ToString(), new Func<LinkTrees, string, int[]>((t, node) => { calls.Add("LinkedCount " + node); return new[] { 1, 1, 1 }; }) },
                    }
                },
            };
            var compiler = new ImageAnalyzerProtocolCompiler();
            var actions = new List<IUpdateObjectDicAction>();
            // actions fill objectDic with feature values; inserts then write those values to the
            // database.
            var tables = compiler.InterpretFeatureSettingList(db, methods, imaging.ObjectLinkSettingList, imaging.FeatureSettingList, ref actions);
            var inserts = new List<IFeatureDBAction>();
            compiler.CreateDBInsertAction(tables, db, ref inserts);

            // One field with three objects, as the analyser's objectDic holds it when the features run.
            var param = new OneFieldAnalysisParameter(1, 1, 1, 1, 1, null, 0, 0, 1, DateTimeOffset.Now);
            // These values key each stored row. WellID is the one the well insert created.
            param.staticValueDic = new Dictionary<string, object> { { "WellID", db.GetWellID(1, 1, 1) }, { "AreaIndex", 1 }, { "FieldIndex", 1 }, { "ZIndex", null }, { "TimePoint", 1 } };
            // The null entries are inputs the methods above never read. Three ids give three
            // objects, matching the three values each method returns.
            var objectDic = new Dictionary<string, object>
            {
                { ImageAnalyzerProtocolCompiler.ONEANALYSISPARAM, param },
                { obj, null },
                { ImageAnalyzerProtocolCompiler.SRCCH + 1, null },
                { ImageAnalyzerProtocolCompiler.LINKTREES + link.Name, null },
                { ImageAnalyzerProtocolCompiler.UNIQUEID + link.Name, new long[] { 11, 12, 13 } },
                { ImageAnalyzerProtocolCompiler.OBJECTID + link.Name, new[] { 0, 1, 2 } },
                { ImageAnalyzerProtocolCompiler.TRACKINGID + link.Name, new long[] { -1, -1, -1 } },
            };
            // Actions must run first, because they add the feature arrays to objectDic that the
            // inserts read.
            foreach (var action in actions)
                action.Execution(ref objectDic);
            foreach (var insert in inserts)
                insert.Execution(objectDic);

            // The count is the linked object's, per link tree; the object count of the field is not asked.
            Assert.DoesNotContain("Count", calls);
            Assert.Contains("LinkedCount " + obj, calls);
            // Ordered by ID so the rows line up with the method arrays.
            var rows = db.SelectObjectInWell(link.Name, null, 1, 1, 1, 1, null).OrderBy(r => r.ID).ToList();
            var columns = tables.Single().Value.ToDictionary(c => c.FeatureType.Value, c => c.Name);
            // The link's table holds Count, Area and MeanIntensity, in that order.
            Assert.Equal(new[] { AnalysisFeatureType.Count, AnalysisFeatureType.Area, AnalysisFeatureType.MeanIntensity }, tables.Single().Value.Select(c => c.FeatureType.Value).ToArray());
            // Each object's count is 1 from LinkedCount, not the field's 3 from Count.
            Assert.Equal(new[] { 1.0, 1.0, 1.0 }, rows.Select(r => Convert.ToDouble(r.DataDic[columns[AnalysisFeatureType.Count]])));
            Assert.Equal(new[] { 12.0, 30.0, 5.0 }, rows.Select(r => Convert.ToDouble(r.DataDic[columns[AnalysisFeatureType.Area]])));
            Assert.Equal(new[] { 100.0, 50.5, 7.0 }, rows.Select(r => Convert.ToDouble(r.DataDic[columns[AnalysisFeatureType.MeanIntensity]])));
        }

        /// <summary>
        /// The feature assemble and report windows list a new protocol's link's tables through
        /// ProtocolProvider.GetObjectTables(link, detect list): the link's own table.
        /// </summary>
        [Fact]
        public void ANewProtocolsLinkListsItsObjectTable()
        {
            var detect = DefaultProtocolCreator.GetDefaultObjectDetectSetting(AnalysisProtocolNameManager.GetDetectObjectName(null, null), AnalysisProtocolNameManager.GetDetectObjectCaption(null), 1, ZTargetEnum.TwoD);
            var link = DefaultProtocolCreator.GetDefaultObjectLinkSetting(AnalysisProtocolNameManager.GetLinkTreeName(null, null), AnalysisProtocolNameManager.GetLinkTreeCaption(null), detect);

            // The link yields exactly one table, its own.
            var table = Assert.Single(ProtocolProvider.GetObjectTables(link, new ObjectDetectSettingList { detect }));

            Assert.Equal(link.Name, table.SourceName);
            Assert.Equal(link.Name + ObjectData.Suffix_Table_Name, table.Name);
        }
    }
}
