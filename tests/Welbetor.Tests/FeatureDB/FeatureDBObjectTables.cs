using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.Utility.SQLite;

namespace Welbetor.Tests
{
    /// <summary>
    /// A feature DB with the object tables of a protocol, and on request its tracking and statistics tables, made by
    /// the steps of FeatureDataBase.Initialize (without the gate tables, whose GateInfo holds a WPF
    /// colour that Mono cannot load).
    /// </summary>
    internal static class FeatureDBObjectTables
    {
        public static FeatureDB Create(string folder, ImagingAnalysisProtocol imaging, bool withTracking = false, List<GroupFunctionType> statistics = null)
        {
            // The table list comes from the protocol alone and is reused by every step below.
            var tables = new VariableTableStructManager().GetTablesAndFeatures(imaging.FeatureSettingList, imaging.ObjectLinkSettingList, imaging.ObjectDetectSettingList);

            Directory.CreateDirectory(folder);
            var created = FeatureDB.Create(Path.Combine(folder, "Feature.fdb"));
            FeatureDataBase fdb = created.FeatureDataBase;
            // Calls a private FeatureDataBase method by name. A misspelt name gives a null method
            // and a NullReferenceException. An exception inside a step arrives wrapped in
            // TargetInvocationException.
            void Step(string name, params object[] args) => typeof(FeatureDataBase).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fdb, args);
            // All steps share one transaction; an exception before Commit leaves nothing
            // committed.
            fdb.BeginTransaction();
            // The default tables come first, because the next two steps add rows to them.
            Step("CreateDefaultTables");
            Step("AddDefaultTableInfo");
            Step("AddDefaultColumnInfo");
            Step("CreateAndAddObjectDataTables", tables);
            if (withTracking)
                Step("CreateAndAddTrackingTables", new AnalysisProtocol { ImagingAnalysisProtocol = imaging }, tables);
            if (statistics != null)
            {
                var protocol = new AnalysisProtocol { ImagingAnalysisProtocol = imaging };
                var noGateScores = new List<VariableTableStructManager.GateScoreVariableTable>();
                // The statistics info goes in before the statistics tables that use it.
                Step("AddDefaultStatisticsInfo", statistics);
                // The casts pick each static method as the delegate type the step takes. The four
                // calls make time, group-time, plain and group statistics tables. The empty
                // gate-score list adds no gate-score columns.
                Step("CreateAndAddCommonTimeSTATable", protocol, tables, noGateScores, statistics, (Func<string, string, List<ColumnInfo>, TableStructure>)TimeSTAData.GetTableStructure, (Func<string, string, string, string, TableInfo>)TimeSTAData.GetTableInfo, (Func<int, List<ColumnInfo>, List<ColumnInfo>>)TimeSTAData.GetColumnsInfo);
                Step("CreateAndAddCommonTimeSTATable", protocol, tables, noGateScores, statistics, (Func<string, string, List<ColumnInfo>, TableStructure>)GroupTimeSTAData.GetTableStructure, (Func<string, string, string, string, TableInfo>)GroupTimeSTAData.GetTableInfo, (Func<int, List<ColumnInfo>, List<ColumnInfo>>)GroupTimeSTAData.GetColumnsInfo);
                Step("CreateAndAddCommonSTATable", protocol, tables, statistics, (Func<string, List<ColumnInfo>, TableStructure>)STAData.GetTableStructure, (Func<string, string, TableInfo>)STAData.GetTableInfo, (Func<int, List<ColumnInfo>, List<ColumnInfo>>)STAData.GetColumnsInfo);
                Step("CreateAndAddCommonSTATable", protocol, tables, statistics, (Func<string, List<ColumnInfo>, TableStructure>)GroupSTAData.GetTableStructure, (Func<string, string, TableInfo>)GroupSTAData.GetTableInfo, (Func<int, List<ColumnInfo>, List<ColumnInfo>>)GroupSTAData.GetColumnsInfo);
            }
            fdb.Commit();
            return created;
        }
    }
}
