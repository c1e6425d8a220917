namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    public partial class Resources {
        
        public static string StartUp_Loader_MSG_MaintenanceMode {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_MaintenanceMode", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_ModeFunction_Initialize {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_ModeFunction_Initialize", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_ModeFunction_IsFailed {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_ModeFunction_IsFailed", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_ModeFunction_IsFailed_Detail {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_ModeFunction_IsFailed_Detail", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_ModeFunction_IsFailed_Timeout {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_ModeFunction_IsFailed_Timeout", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_ModeFunction_Update {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_ModeFunction_Update", resourceCulture);
            }
        }
        
        public static string StartUp_Win_MSG_FileDoesNotExists {
            get {
                return ResourceManager.GetString("StartUp_Win_MSG_FileDoesNotExists", resourceCulture);
            }
        }
        
        public static string StartUp_Win_MSG_MultiProcessRunning {
            get {
                return ResourceManager.GetString("StartUp_Win_MSG_MultiProcessRunning", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_Chamber {
            get {
                return ResourceManager.GetString("STSPNL_Caption_Chamber", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_CO2 {
            get {
                return ResourceManager.GetString("STSPNL_Caption_CO2", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_CO2_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_Caption_CO2_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_Dummy {
            get {
                return ResourceManager.GetString("STSPNL_Caption_Dummy", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_Enable {
            get {
                return ResourceManager.GetString("STSPNL_Caption_Enable", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_GAS {
            get {
                return ResourceManager.GetString("STSPNL_Caption_GAS", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_Humidity {
            get {
                return ResourceManager.GetString("STSPNL_Caption_Humidity", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_Laser {
            get {
                return ResourceManager.GetString("STSPNL_Caption_Laser", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_Ready {
            get {
                return ResourceManager.GetString("STSPNL_Caption_Ready", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_WATER {
            get {
                return ResourceManager.GetString("STSPNL_Caption_WATER", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_WATERIMM {
            get {
                return ResourceManager.GetString("STSPNL_Caption_WATERIMM", resourceCulture);
            }
        }
        
        public static string STSPNL_Caption_WaterImmersion {
            get {
                return ResourceManager.GetString("STSPNL_Caption_WaterImmersion", resourceCulture);
            }
        }
        
        public static string STSPNL_COMMON_OFF {
            get {
                return ResourceManager.GetString("STSPNL_COMMON_OFF", resourceCulture);
            }
        }
        
        public static string STSPNL_CurrentHumidity_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_CurrentHumidity_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_CurrentTemperature_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_CurrentTemperature_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_DiskDriveFree_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_DiskDriveFree_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_GBFree {
            get {
                return ResourceManager.GetString("STSPNL_GBFree", resourceCulture);
            }
        }
        
        public static string STSPNL_HumidityUnControlled_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_HumidityUnControlled_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_MeasurementSiteConnection_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_MeasurementSiteConnection_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_NotControlCO2_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_NotControlCO2_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_NotControlTemperature_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_NotControlTemperature_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_SetCO2_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_SetCO2_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_SetTempereture_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_SetTempereture_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_StateOfHumidity_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_StateOfHumidity_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_StateOfWater_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_StateOfWater_ToolTip", resourceCulture);
            }
        }
        
        public static string STSPNL_WaterImmersion_ToolTip {
            get {
                return ResourceManager.GetString("STSPNL_WaterImmersion_ToolTip", resourceCulture);
            }
        }
        
        public static string SystemSetting_List_Folder_ByField {
            get {
                return ResourceManager.GetString("SystemSetting_List_Folder_ByField", resourceCulture);
            }
        }
        
        public static string SystemSetting_List_Folder_ByField_ToolTip {
            get {
                return ResourceManager.GetString("SystemSetting_List_Folder_ByField_ToolTip", resourceCulture);
            }
        }
        
        public static string SystemSetting_List_Folder_ByTimePoint {
            get {
                return ResourceManager.GetString("SystemSetting_List_Folder_ByTimePoint", resourceCulture);
            }
        }
        
        public static string SystemSetting_List_Folder_ByTimePoint_Tooltip {
            get {
                return ResourceManager.GetString("SystemSetting_List_Folder_ByTimePoint_Tooltip", resourceCulture);
            }
        }
        
        public static string SystemSetting_List_Folder_ByWell {
            get {
                return ResourceManager.GetString("SystemSetting_List_Folder_ByWell", resourceCulture);
            }
        }
        
        public static string SystemSetting_List_Folder_ByWell_Tooltip {
            get {
                return ResourceManager.GetString("SystemSetting_List_Folder_ByWell_Tooltip", resourceCulture);
            }
        }
        
        public static string SystemSetting_List_Folder_None {
            get {
                return ResourceManager.GetString("SystemSetting_List_Folder_None", resourceCulture);
            }
        }
        
        public static string SystemSetting_List_Folder_None_Tooltip {
            get {
                return ResourceManager.GetString("SystemSetting_List_Folder_None_Tooltip", resourceCulture);
            }
        }
        
        public static string TAB_Analysis_BTN_Preview {
            get {
                return ResourceManager.GetString("TAB_Analysis_BTN_Preview", resourceCulture);
            }
        }
        
        public static string TAB_Analysis_EditObjectDetectionAlgorithm_ToolTip {
            get {
                return ResourceManager.GetString("TAB_Analysis_EditObjectDetectionAlgorithm_ToolTip", resourceCulture);
            }
        }
        
        public static string TAB_Analysis_StopPreview_ToolTip {
            get {
                return ResourceManager.GetString("TAB_Analysis_StopPreview_ToolTip", resourceCulture);
            }
        }
        
        public static string TAB_HDD_Protocol_BTN_Export {
            get {
                return ResourceManager.GetString("TAB_HDD_Protocol_BTN_Export", resourceCulture);
            }
        }
        
        public static string TAB_HDD_Protocol_BTN_Open {
            get {
                return ResourceManager.GetString("TAB_HDD_Protocol_BTN_Open", resourceCulture);
            }
        }
        
        public static string TAB_HDD_Protocol_BTN_ReadViewer {
            get {
                return ResourceManager.GetString("TAB_HDD_Protocol_BTN_ReadViewer", resourceCulture);
            }
        }
        
        public static string TAB_Imaging_BTN_Search {
            get {
                return ResourceManager.GetString("TAB_Imaging_BTN_Search", resourceCulture);
            }
        }
        
        public static string TAB_Sample_BTN_Cancel {
            get {
                return ResourceManager.GetString("TAB_Sample_BTN_Cancel", resourceCulture);
            }
        }
        
        public static string TAB_Sample_BTN_Save {
            get {
                return ResourceManager.GetString("TAB_Sample_BTN_Save", resourceCulture);
            }
        }
        
        public static string TAB_Sample_BTN_Set {
            get {
                return ResourceManager.GetString("TAB_Sample_BTN_Set", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_COMMON_WORD_1stPass {
            get {
                return ResourceManager.GetString("TARGETSEARCH_COMMON_WORD_1stPass", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_COMMON_WORD_2ndPass {
            get {
                return ResourceManager.GetString("TARGETSEARCH_COMMON_WORD_2ndPass", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_COMMON_WORD_PreIncubation {
            get {
                return ResourceManager.GetString("TARGETSEARCH_COMMON_WORD_PreIncubation", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_COMMON_WORD_SearchMode {
            get {
                return ResourceManager.GetString("TARGETSEARCH_COMMON_WORD_SearchMode", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_COMMON_WORD_TargetSearch {
            get {
                return ResourceManager.GetString("TARGETSEARCH_COMMON_WORD_TargetSearch", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_ERROR_NoField {
            get {
                return ResourceManager.GetString("TARGETSEARCH_ERROR_NoField", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_ERROR_NotStartMeasurement {
            get {
                return ResourceManager.GetString("TARGETSEARCH_ERROR_NotStartMeasurement", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_AddIntersectingFields {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_AddIntersectingFields", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_AnalyzedObject {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_AnalyzedObject", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_CenterOfField {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_CenterOfField", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_FieldType {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_FieldType", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_Grid_AllFields {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_Grid_AllFields", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_Grid_AllowIntersectingWellEdge {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_Grid_AllowIntersectingWellEdge", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_Grid_ExcludeFields {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_Grid_ExcludeFields", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_Grid_LimitNumberOfAreas {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_Grid_LimitNumberOfAreas", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_Grid_LimitNumberOfObject {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_Grid_LimitNumberOfObject", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_Grid_PrefixExcludeFieldsNumber {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_Grid_PrefixExcludeFieldsNumber", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_Grid_ToolTip_LimitNumberOfAreas {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_Grid_ToolTip_LimitNumberOfAreas", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_GridPattern {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_GridPattern", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_ImagingFieldOptions {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_ImagingFieldOptions", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_LimitAreaCount {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_LimitAreaCount", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_PreIncubationTime {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_PreIncubationTime", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_Sort_LeftToRight {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_Sort_LeftToRight", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_SortObject {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_SortObject", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_TopToBottom {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_TopToBottom", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_PROTOCOL_ZBottomOffset {
            get {
                return ResourceManager.GetString("TARGETSEARCH_PROTOCOL_ZBottomOffset", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_AvailableAnalysisProtocolNotSet {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_AvailableAnalysisProtocolNotSet", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_InvalidPlateID {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_InvalidPlateID", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_LensNotFound {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_LensNotFound", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_MeasurementProtocolNotFound {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_MeasurementProtocolNotFound", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_NoRecordingJob {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_NoRecordingJob", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_Prohibited3DRangeAnalysis {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_Prohibited3DRangeAnalysis", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_ProhibitedFastTimepoint {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_ProhibitedFastTimepoint", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_ProhibitedImageAF {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_ProhibitedImageAF", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_ProhibitedMultiTimepoint {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_ProhibitedMultiTimepoint", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_RequiredFeatureNotSet {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_RequiredFeatureNotSet", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_TooManyCellPathfinderAnalysis {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_TooManyCellPathfinderAnalysis", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_WaterToDryLens {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_WaterToDryLens", resourceCulture);
            }
        }
        
        public static string TARGETSEARCH_VALIDATION_ZRangeMustBeGreaterThanZero {
            get {
                return ResourceManager.GetString("TARGETSEARCH_VALIDATION_ZRangeMustBeGreaterThanZero", resourceCulture);
            }
        }
        
        public static string Thumbnail_Title_Thumbnail {
            get {
                return ResourceManager.GetString("Thumbnail_Title_Thumbnail", resourceCulture);
            }
        }
        
        public static string TimelapseCondition_ChangeFPS_disable {
            get {
                return ResourceManager.GetString("TimelapseCondition_ChangeFPS_disable", resourceCulture);
            }
        }
        
        public static string TimelapseCondition_ChangeFPS_TurnsOFF {
            get {
                return ResourceManager.GetString("TimelapseCondition_ChangeFPS_TurnsOFF", resourceCulture);
            }
        }
        
        public static string TimelapseCondition_ChangeFPS_TurnsON {
            get {
                return ResourceManager.GetString("TimelapseCondition_ChangeFPS_TurnsON", resourceCulture);
            }
        }
        
        public static string TimelapseCondition_maxDeviceFPSMSG1 {
            get {
                return ResourceManager.GetString("TimelapseCondition_maxDeviceFPSMSG1", resourceCulture);
            }
        }
        
        public static string TimelapseCondition_maxDeviceFPSMSG2 {
            get {
                return ResourceManager.GetString("TimelapseCondition_maxDeviceFPSMSG2", resourceCulture);
            }
        }
        
        public static string TimelapseCondition_maxDeviceFPSMSG3 {
            get {
                return ResourceManager.GetString("TimelapseCondition_maxDeviceFPSMSG3", resourceCulture);
            }
        }
        
        public static string TLPNL_TAB_Filter {
            get {
                return ResourceManager.GetString("TLPNL_TAB_Filter", resourceCulture);
            }
        }
        
        public static string TLPNL_TAB_Gate {
            get {
                return ResourceManager.GetString("TLPNL_TAB_Gate", resourceCulture);
            }
        }
        
        public static string TLPNL_TAB_Report {
            get {
                return ResourceManager.GetString("TLPNL_TAB_Report", resourceCulture);
            }
        }
        
        public static string TLPNL_TAB_Tool {
            get {
                return ResourceManager.GetString("TLPNL_TAB_Tool", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_BTN_ClearAll {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_BTN_ClearAll", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_BTN_Load {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_BTN_Load", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_BTN_Movie {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_BTN_Movie", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_BTN_ScaleBar {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_BTN_ScaleBar", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_BTN_Sendto {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_BTN_Sendto", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_BTN_Snapshot {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_BTN_Snapshot", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_BTN_TextBox {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_BTN_TextBox", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_BTN_Tiff {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_BTN_Tiff", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_BTN_TimeStamp {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_BTN_TimeStamp", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_CursorX {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_CursorX", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_CursorY {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_CursorY", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_Exposure {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_Exposure", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_FieldX {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_FieldX", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_FieldY {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_FieldY", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_FieldZ {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_FieldZ", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_Gain {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_Gain", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_ImageSize {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_ImageSize", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_Opacity {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_Opacity", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_Power {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_Power", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_Time {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_Time", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Caption_Well {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Caption_Well", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_ChangeMode_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_ChangeMode_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_CKBX_Gray {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_CKBX_Gray", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_CKBX_ShowCaption {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_CKBX_ShowCaption", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Expander_ImageExportSetting {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Expander_ImageExportSetting", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_ExportAsTiff_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_ExportAsTiff_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GBX_AutoPlay {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GBX_AutoPlay", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GBX_ContrastEnhancement {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GBX_ContrastEnhancement", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GBX_ImageExport {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GBX_ImageExport", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GBX_ImageInfomation {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GBX_ImageInfomation", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GBX_OverlayTools {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GBX_OverlayTools", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GBX_SampleContainerType {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GBX_SampleContainerType", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GBX_StageCenterAdjust {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GBX_StageCenterAdjust", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GBX_ViewOption {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GBX_ViewOption", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GoEndStep_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GoEndStep_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_GoFirstStep_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_GoFirstStep_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_LIST_Brightness {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_LIST_Brightness", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_LIST_Exctitation {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_LIST_Exctitation", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_MakeMovie_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_MakeMovie_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_MARK_Slash {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_MARK_Slash", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_OpenFolder_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_OpenFolder_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_percent {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_percent", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_RBTN_A {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_RBTN_A", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_RBTN_ComfocalOthers {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_RBTN_ComfocalOthers", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_RBTN_ComforcalAndBright {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_RBTN_ComforcalAndBright", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_RBTN_EachChannel {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_RBTN_EachChannel", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_RBTN_F {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_RBTN_F", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_RBTN_T {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_RBTN_T", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_RBTN_W {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_RBTN_W", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_RBTN_Z {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_RBTN_Z", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Repeat_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Repeat_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_SaveImageFile_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_SaveImageFile_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_SpeedUp_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_SpeedUp_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_StartAutoPlay_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_StartAutoPlay_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_StopAutoPlay_ToolTip {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_StopAutoPlay_ToolTip", resourceCulture);
            }
        }
        
        public static string TLPNL_TOOL_Unit_ms {
            get {
                return ResourceManager.GetString("TLPNL_TOOL_Unit_ms", resourceCulture);
            }
        }
        
        public static string TrackingParameter_LIST_ParameterName {
            get {
                return ResourceManager.GetString("TrackingParameter_LIST_ParameterName", resourceCulture);
            }
        }
        
        public static string TrackingParameter_LIST_Value {
            get {
                return ResourceManager.GetString("TrackingParameter_LIST_Value", resourceCulture);
            }
        }
        
        public static string TrimmingParameter_Caption_X {
            get {
                return ResourceManager.GetString("TrimmingParameter_Caption_X", resourceCulture);
            }
        }
        
        public static string TrimmingParameter_Caption_Y {
            get {
                return ResourceManager.GetString("TrimmingParameter_Caption_Y", resourceCulture);
            }
        }
        
        public static string TrimmingParameter_CKBX_SaveTrImageImage {
            get {
                return ResourceManager.GetString("TrimmingParameter_CKBX_SaveTrImageImage", resourceCulture);
            }
        }
    }
}
