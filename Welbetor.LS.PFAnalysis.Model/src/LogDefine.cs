/*
 * These are log message identifiers and log severity kinds. LogDefineEnum gives each message an
 * explicit numeric code, so the code for a name never changes, whatever order the members are
 * declared in. LogKindEnum is a separate severity scale, and nothing in this code ties a message
 * to a kind. The #region blocks only group members for reading and have no effect on any value.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// Every member has a different value. Keep it that way, because two names sharing one value
    /// would make converting that number back to a name ambiguous. Values do not follow the regions
    /// strictly: CHECK_ANALYSIS (103003) is declared under Caution and SUPPRESSES_TRACELOG (103004)
    /// under DebugInfo.
    /// </summary>
    public enum LogDefineEnum
    {
        //////////////////////////////
        // Information
        //////////////////////////////
        #region Information

        // STR-101 : Application Status.
        START_APPLICATION = 100001,
        EXIT_APPLICATION = 100002,

        // STR-102 : Measurement data management.
        MEASUREMENT_EXPORT_START = 100003,
        MEASUREMENT_EXPORTING = 100004,
        MEASUREMENT_EXPORT_EXIT = 100005,

        MEASUREMENT_DELETE_START = 100006,
        MEASUREMENT_DELETING = 100007,
        MEASUREMENT_DELETE_EXIT = 100008,

        // STR-103 : Basic user operation.
        OPEN_ANALYSIS = 100009,
        PRE_ANALYSIS = 100010,
        START_ANALYSIS = 100011,
        EXIT_ANALYSIS = 100012,

        SAVE_MEASUREMENT_DESCRIPTION = 100013,
        OPEN_MEASUREMENT = 100014,

        TILE_CALCULATE_START = 100015,
        TILE_CALCULATING = 100016,
        TILE_CALCULATE_EXIT = 100017,

        // STR-104 : Metadata conversion.
        START_CONVERT_MEASUREMENT = 100018,
        EXIT_CONVERT_MEASUREMENT = 100019,
        CONVERT_DATA_START = 100020,
        DATA_CONVERTING = 100021,
        /// <summary>
        /// This member ends the gapless run from 100001 to 100022. The next information codes,
        /// 100023 and 100024, are declared near the end of the enum.
        /// </summary>
        CONVERT_DATA_EXIT = 100022,
        
        // STR-201 : Security.
        LOGIN_SOFTWARE = 103001,
        LOGOUT_SOFTWARE = 103002,

        /// <summary>
        /// The 1030xx range is split across regions. Here are 103001, 103002, 103005 and 103006,
        /// while 103003 and 103004 appear in the Caution and DebugInfo regions below.
        /// </summary>
        SET_DEFAULT_SYSTEM_SETTING = 103005,
        SET_DEFAULT_USER_SETTING = 103006,
        #endregion

        //////////////////////////////
        // Caution
        //////////////////////////////
        #region Caution
        CONVERT_METADATA_CANCELED = 200001,
        // STR-203 : Automatic analysis tool
        CHECK_ANALYSIS = 103003,
        #endregion

        //////////////////////////////
        // Caution with exception
        //////////////////////////////
        #region Caution with exception
        IMAGE_NOT_EXIST = 203001,
        /// <summary>
        /// The caution-with-exception codes are 203001 to 203003 with no gap.
        /// </summary>
        DISK_FREESPACE_UNKNOWN = 203002,
        USE_OLD_EXTENSIONMETADATA = 203003,
        #endregion

        //////////////////////////////
        // Debug Information
        //////////////////////////////
        #region DebugInfo
        SUPPRESSES_TRACELOG = 103004,
        #endregion

        //////////////////////////////
        // Software Exception.
        //////////////////////////////
        #region SoftwareException
        CONVERT_METADATA_ERROR = 300001,
        OPEN_MEASUREMENT_ERROR = 300002,
        CLOSE_MEASUREMENT_ERROR = 300003,
        OPEN_ANALYSIS_DATA_ERROR = 300004,
        CLOSE_ANALYSIS_DATA_ERROR = 300005,
        MEASUREMENTMETADATA_ACCESS_EXCEPTION = 300006,
        MEASUREMENTMETADATA_LOAD_OR_ACCESS_ERROR = 300007,
        MEASUREMENT_DESCRIPTION_SAVE_ERROR = 300008,
        PROTOCOL_LOAD_ERROR = 300009,
        PROTOCOL_SAVE_ERROR = 300010,
        FAILED_DELETE_PROTOCOL = 300011,

        SYSLOG_UNAUTHORIZED_ACCESS_EXCEPTION = 300012,
        SYSLOG_FILE_NOT_FOUND_EXCEPTION = 300013,
        SYSLOG_EXCEPTION = 300014,

        // STR-205 : Analysis tools
        MLFILTER_REGISTRATE_SAMPLE_ERROR = 300015,
        MLFILTER_REBUILD_ERROR = 300016,

        // STR-303 : Image processing (Error handling)
        ANALYSIS_ABORTED = 300017,

        CSV_OUTPUT_ERROR = 300018,

        /// <summary>
        /// The software-exception codes run from 300001 through 300019 with no gaps, and 300020 is
        /// not used anywhere in this enum.
        /// </summary>
        EXPERIMENTINFO_DRAG_AND_DROP_ERROR = 300019,

        #endregion

        //////////////////////////////
        // Non-Handled Exception
        //////////////////////////////
        #region NonHandledException
        UNHANDLED_EXCEPTION = 303001,

        /// <summary>
        /// Non-handled codes run from 303001 to 303026 in order; 303027 is OtherDLLException below, 303028 the next free one.
        /// </summary>
        FAILED_GET_DISK_FREESPACE = 303002,
        IMAGE_LOAD_ERROR = 303003,

        SYSTEM_SETTING_LOAD_ERROR = 303004,
        SYSTEM_SETTING_SAVE_ERROR = 303005,
        USER_SETTING_LOAD_ERROR = 303006,
        USER_SETTING_SAVE_ERROR = 303007,

        VIEW_SETTING_LOAD_ERROR = 303008,
        VIEW_SETTING_SAVE_ERROR = 303009,

        REGIONDB_LOAD_ERROR = 303010,
        DESCRIPTION_LOAD_ERROR = 303011,
        EXPERIMENTINFO_LOAD_ERROR = 303012,

        ANALYSIS_RESULT_SAVE_ERROR = 303013,
        ANALYSIS_RESULT_LOAD_ERROR = 303014,
        ANALYSIS_JOB_INITIALIZE_ERROR = 303015,

        SYSLOG_MINIDUMP_ERROR = 303016,

        ANALYSIS_ERROR = 303017,     // STR-303 : Image processing

        OPEN_EXTENSIONMETADATA_ERROR = 303018,
        OPEN_ANALYSIS_USED_EXTENSIONMETADATA_ERROR = 303019,        // STR-307 : Analysis Memory Use Management

        CALCULATE_TILE_FEATURE_ERROR = 303020,

        IMAGE_SIZE_ERROR = 303021,
        LICENSE_OPTION_ERROR = 303022,

        VIEW_UPDATE_ERROR = 303023,

        ANALYSIS_SERVER_ERROR = 303024, // STR-401 : Analysis processing (deep learning)
        ANALYSIS_DEEP_IMAGE_RESPONSE_ERROR = 303025,    // STR-403 : Image adequacy simplified diagnosis
        ANALYSIS_DEEP_IMAGE_THRESHOLD_ERROR = 303026,    // STR-404 : Image adequacy simplified diagnosis
        #endregion

        //////////////////////////////
        // Names the providers use
        //////////////////////////////
        #region Provider names
        // Where a provider's name meant an entry above, the provider names that entry; these two
        // have codes of their own.
        ID_OExMetaData = 100023,

        OtherDLLException = 303027,
        #endregion

        //////////////////////////////
        // Undefined
        //////////////////////////////
        UNDEFINED = 999999,
        /// <summary>
        /// Although it is declared after UNDEFINED, its value 100024 follows ID_OExMetaData
        /// (100023) in the information range, since declaration order never affects an explicit
        /// value.
        /// </summary>
        CreateImage_Failure = 100024,
    }
    /// <summary>
    /// Values 7 to 10 have no name, so Message is 11. Casting an int from that gap gives an unnamed
    /// value, and its ToString returns just the number.
    /// </summary>
    public enum LogKindEnum
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        SoftwareException = 3,
        NonHandledException = 4,
        DebugInfo = 5,        // Verbose
        Caution = 6,
        Message = 11,
    }
}
