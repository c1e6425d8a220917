namespace Welbetor.LS.ICM.Analysis.DBManager
{
    /// <summary>
    /// 테이블을 구분하기 위한 enum
    /// </summary>
    public enum EOriginalTableType
    {
        /// <summary>
        /// Values are ordinal positions starting at 0, so inserting or reordering members shifts
        /// the number of every member after it.
        /// </summary>
        DBInfo,         // DBInfo 테이블
        TableInfo,      // TableInfo 테이블
        ColumnInfo,     // ColumnInfo 테이블
        LinkInfo,       // LinkInfo 테이블
        /// <summary>
        /// Member names are used as spelled, including CantainerInfo and ObectLinkData, so matching
        /// them by string must keep that spelling.
        /// </summary>
        CantainerInfo,  // CantainerInfo 테이블
        WellInfo,       // WellInfo 테이블
        ReagentInfo,    // ReagentInfo 테이블
        ObjectData,     // ObjectData 테이블
        ObectLinkData,  // ObjectLinkData 테이블
        WellTimeDataStatistics,// WellTimeDataStatistics 테이블
        ObjectTrackingData,    // ObjectTrackingData 테이블
        WellDataStatistics,   // WellDataStatistics 테이블
        ColumnParameterInfo,  // ColumnParameterInfo 테이블
        StatisticsInfo,        // StatisticsInfo 테이블
        GateInfo,               // GateInfo 테이블
        ObjectGateData,         // ObjectGateData 테이블
        ObjectGateScoreData,     // ObjectGateScoreData 테이블
        WellGroupTimeDataStatistics, // WellGroupTimeDataStatistics 테이블
        WellGroupDataStatistics,   // WellGroupDataStatistics 테이블
    }

    /// <summary>
    /// Data Flag에 대한 속성이 정의된 enum Variable
    /// </summary>
    public enum EDataFlags
    {
        /// <summary>
        /// Fixed is 0 and is therefore the default value of an unset EDataFlags.
        /// </summary>
        Fixed, // Data가 Fixed 되었을 때의 값.
        Recalc, // Data가 Recalc 되었을 때의 값.
        Manual, // Data가 수기 입력 되었을 때의 값.
    }

    /// <summary>
    /// 테이블 타입
    /// </summary>
    public enum ETableType
    {
        /// <summary>
        /// InfoTable is 0 and is the default of an unset ETableType.
        /// </summary>
        InfoTable, // 정보성
        DataTable, // 데이터성
    }
}
