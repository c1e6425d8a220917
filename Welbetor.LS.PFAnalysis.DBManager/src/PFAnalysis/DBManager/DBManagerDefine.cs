/*
 * Declares two public enums: one separates tables in configuration files from tables in data
 * files, and the other lists each original table kind.
 */
namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// Table类型枚举类型
    /// </summary>
    public enum ETableType
    {
        /// <summary>
        /// 配置文件中的表类型
        /// </summary>
        InfoTable,
        /// <summary>
        /// 数据文件中的表类型
        /// </summary>
        DataTable
    }
    
    /// <summary>
    /// 原始表类型
    /// </summary>
    public enum EOriginalTableType
    {
        /// <summary>
        /// Members take implicit ordinals from 0 upward, so DBInfo is 0 and ProcessingGroupInfo is
        /// 19; inserting or reordering members changes every later value.
        /// </summary>
        DBInfo,
        TableInfo,
        ColumnInfo,
        ColumnParameterInfo,
        LinkInfo,
        CantainerInfo,
        WellInfo,
        StatisticsInfo,
        ReagentInfo,
        GateInfo,
        ObjectData,
        ObectLinkData,
        ObjectGateData,
        ObjectGateScoreData,
        WellTimeDataStatistics,
        WellGroupTimeDataStatistics,
        ObjectTrackingData,
        WellDataStatistics,
        WellGroupDataStatistics,
        ProcessingGroupInfo,
    }
}
