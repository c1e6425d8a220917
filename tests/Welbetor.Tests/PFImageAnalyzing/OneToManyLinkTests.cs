using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// A tree whose root takes the second object one to many (Include, to-many), with the feature
    /// step's count and area sum of the children: the child gets an object table and a link table of
    /// its own, which a field's analysis fills (the image steps are ImageProcessor's, which Mono
    /// cannot load, so this runs the steps after them).
    /// </summary>
    public class OneToManyLinkTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "onetomany-" + Guid.NewGuid().ToString("N"));
        private FeatureDB db;

        public void Dispose()
        {
            db?.Dispose();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private ImagingAnalysisProtocol ChildrenCountedOnTheTree()
        {
            var protocol = ObjectAndLinkStepTests.NewProtocolWithTwoObjects();
            var imaging = protocol.ImagingAnalysisProtocol;
            var tree = imaging.ObjectLinkSettingList[0];
            var child = imaging.ObjectDetectSettingList[1];
            tree.SubLinkSettingList.Add(new SubLinkSetting { Name = ProtocolProvider.GetLinkName(protocol), LinkNode = child.Name, Caption = child.Caption, ParentNode = tree.RootLinkSetting.Name, Relationship = RelationshipType.OneToMany, ImagingMethod = new ImagingMethod { MethodName = AnalysisMethodName.IncludeToMany } });
            var features = new FeatureSetting { TargetNode = tree.Name, TargetNodeType = NodeType.Link };
            features.FeatureInfoList.Add(new FeatureInfo { TargetObjectName = child.Name, GroupFunction = GroupFunctionType.Count, DataType = typeof(int).FullName });
            features.FeatureInfoList.Add(new FeatureInfo { TargetObjectName = child.Name, FeatureType = AnalysisFeatureType.Area, DataType = typeof(double).FullName });
            features.FeatureInfoList.Add(new FeatureInfo { TargetObjectName = child.Name, FeatureType = AnalysisFeatureType.Area, GroupFunction = GroupFunctionType.Total, DataType = typeof(double).FullName });
            features.FeatureInfoList = ProtocolConverter.ConvertListFeatureInfo(features.FeatureInfoList, protocol);
            imaging.FeatureSettingList.Add(features);
            db = FeatureDBObjectTables.Create(folder, imaging);
            Assert.True(db.InsertWellInfo(1, 1, 1, "A01", 1, "").Result);
            return imaging;
        }

        /// <summary>
        /// No tracking setting names the child's table (the default one targets the tree), so the
        /// compiler gives it a tracking ID action of its own, which takes its object IDs.
        /// </summary>
        [Fact]
        public void TheChildsTableTakesItsObjectIDsAsTrackingIDs()
        {
            var imaging = ChildrenCountedOnTheTree();
            string child = imaging.ObjectDetectSettingList[1].Name;
            var tables = db.GetTableInfo().Where(t => t.OriginalType == EOriginalTableType.ObjectData).ToDictionary(t => t, t => new List<ColumnInfo>());
            var actions = new List<IUpdateObjectDicAction>();
            new ImageAnalyzerProtocolCompiler().InterpretObjectTrackingSettingList(new AnalysisProtocol { ImagingAnalysisProtocol = imaging }, null, tables, ref actions);
            var objectDic = tables.Keys.ToDictionary(t => ImageAnalyzerProtocolCompiler.UNIQUEID + t.SourceName, t => (object)new long[] { 21, 22 });

            foreach (var action in actions)
                action.Execution(ref objectDic);

            Assert.Contains(tables.Keys, t => t.SourceName == child);
            Assert.Equal(new long[] { 21, 22 }, objectDic[ImageAnalyzerProtocolCompiler.TRACKINGID + child]);
        }

        /// <summary>
        /// After a field's rows are stored, its children inside no parent (every link column -1) are
        /// removed with their link rows; the linked ones stay.
        /// </summary>
        [Fact]
        public void AFieldsChildrenOutsideEveryParentAreRemoved_TheLinkedOnesStay()
        {
            var imaging = ChildrenCountedOnTheTree();
            string child = imaging.ObjectDetectSettingList[1].Name, node = imaging.ObjectLinkSettingList[0].SubLinkSettingList[0].Name;
            int wellID = db.GetWellID(1, 1, 1);
            var statics = new Dictionary<string, object> { { "WellID", wellID }, { "TimePoint", 1 }, { "AreaIndex", 1 }, { "FieldIndex", 1 } };
            Assert.Null(db.InsertData(child + "ObjectData", statics, new Dictionary<string, Array> { { "ObjectNumber", new[] { 0, 1, 2, 3 } }, { "Area", new[] { 4.0, 9.0, 16.0, 25.0 } } }).Exception?.ToString());
            // FeatureDBWriteLinkDataAction's rows: the tree holding each child, -1 for none.
            Assert.Null(db.InsertData(child + "LinkData", null, new Dictionary<string, Array> { { "ID", new long[] { 1, 2, 3, 4 } }, { node, new long[] { 7, -1, 7, -1 } } }).Exception?.ToString());

            var result = db.RemoveNoLinkObjectOfFeatureDB(wellID, 1, 1);

            Assert.Null(result.Exception);
            Assert.Equal(new long[] { 1, 3 }, db.SelectObjectInWell(child, null, 1, 1, 1, 1, null).Select(o => o.ID).OrderBy(id => id));
        }
    }
}
