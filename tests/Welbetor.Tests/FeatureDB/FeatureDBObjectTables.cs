using System.IO;
using System.Reflection;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.Tests
{
    /// <summary>
    /// A feature DB with the object tables of a protocol, and on request its tracking tables, made by
    /// the steps of FeatureDataBase.Initialize (without the gate tables, whose GateInfo holds a WPF
    /// colour that Mono cannot load).
    /// </summary>
    internal static class FeatureDBObjectTables
    {
        public static FeatureDB Create(string folder, ImagingAnalysisProtocol imaging, bool withTracking = false)
        {
            var tables = new VariableTableStructManager().GetTablesAndFeatures(imaging.FeatureSettingList, imaging.ObjectLinkSettingList, imaging.ObjectDetectSettingList);

            Directory.CreateDirectory(folder);
            var created = FeatureDB.Create(Path.Combine(folder, "Feature.fdb"));
            FeatureDataBase fdb = created.FeatureDataBase;
            void Step(string name, params object[] args) => typeof(FeatureDataBase).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fdb, args);
            fdb.BeginTransaction();
            Step("CreateDefaultTables");
            Step("AddDefaultTableInfo");
            Step("AddDefaultColumnInfo");
            Step("CreateAndAddObjectDataTables", tables);
            if (withTracking)
                Step("CreateAndAddTrackingTables", new AnalysisProtocol { ImagingAnalysisProtocol = imaging }, tables);
            fdb.Commit();
            return created;
        }
    }
}
