namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    public partial class Resources {
        
        public static string COMMON_ERR_InvalidMinMax {
            get {
                return ResourceManager.GetString("COMMON_ERR_InvalidMinMax", resourceCulture);
            }
        }
        
        public static string COMMON_ERR_IsNotFound {
            get {
                return ResourceManager.GetString("COMMON_ERR_IsNotFound", resourceCulture);
            }
        }
        
        public static string COMMON_ERR_LoadError {
            get {
                return ResourceManager.GetString("COMMON_ERR_LoadError", resourceCulture);
            }
        }
        
        public static string COMMON_LIST_Date {
            get {
                return ResourceManager.GetString("COMMON_LIST_Date", resourceCulture);
            }
        }
        
        public static string COMMON_LIST_Name {
            get {
                return ResourceManager.GetString("COMMON_LIST_Name", resourceCulture);
            }
        }
        
        public static string COMMON_MSG_Error {
            get {
                return ResourceManager.GetString("COMMON_MSG_Error", resourceCulture);
            }
        }
        
        public static string COMMON_MSG_Information {
            get {
                return ResourceManager.GetString("COMMON_MSG_Information", resourceCulture);
            }
        }
        
        public static string COMMON_MSG_Warning {
            get {
                return ResourceManager.GetString("COMMON_MSG_Warning", resourceCulture);
            }
        }
        
        public static string COMMON_Unit_micrometer {
            get {
                return ResourceManager.GetString("COMMON_Unit_micrometer", resourceCulture);
            }
        }
        
        public static string COMMON_UNIT_min {
            get {
                return ResourceManager.GetString("COMMON_UNIT_min", resourceCulture);
            }
        }
        
        public static string COMMON_UNIT_sec {
            get {
                return ResourceManager.GetString("COMMON_UNIT_sec", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_2D_Z {
            get {
                return ResourceManager.GetString("COMMON_WORD_2D_Z", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Add {
            get {
                return ResourceManager.GetString("COMMON_WORD_Add", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Analysis {
            get {
                return ResourceManager.GetString("COMMON_WORD_Analysis", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Area {
            get {
                return ResourceManager.GetString("COMMON_WORD_Area", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Cancel {
            get {
                return ResourceManager.GetString("COMMON_WORD_Cancel", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_CellPathfinder {
            get {
                return ResourceManager.GetString("COMMON_WORD_CellPathfinder", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_CQAnalysis {
            get {
                return ResourceManager.GetString("COMMON_WORD_CQAnalysis", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Delete {
            get {
                return ResourceManager.GetString("COMMON_WORD_Delete", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Duration {
            get {
                return ResourceManager.GetString("COMMON_WORD_Duration", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Edit {
            get {
                return ResourceManager.GetString("COMMON_WORD_Edit", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_FPS {
            get {
                return ResourceManager.GetString("COMMON_WORD_FPS", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Initializing {
            get {
                return ResourceManager.GetString("COMMON_WORD_Initializing", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Interval {
            get {
                return ResourceManager.GetString("COMMON_WORD_Interval", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_None {
            get {
                return ResourceManager.GetString("COMMON_WORD_None", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_ObjectiveLens {
            get {
                return ResourceManager.GetString("COMMON_WORD_ObjectiveLens", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_objects {
            get {
                return ResourceManager.GetString("COMMON_WORD_objects", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_OK {
            get {
                return ResourceManager.GetString("COMMON_WORD_OK", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_OnTheFly {
            get {
                return ResourceManager.GetString("COMMON_WORD_OnTheFly", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_pass {
            get {
                return ResourceManager.GetString("COMMON_WORD_pass", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Remove {
            get {
                return ResourceManager.GetString("COMMON_WORD_Remove", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Set {
            get {
                return ResourceManager.GetString("COMMON_WORD_Set", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Single {
            get {
                return ResourceManager.GetString("COMMON_WORD_Single", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_TimePoint {
            get {
                return ResourceManager.GetString("COMMON_WORD_TimePoint", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_TotalPeriod {
            get {
                return ResourceManager.GetString("COMMON_WORD_TotalPeriod", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Variable {
            get {
                return ResourceManager.GetString("COMMON_WORD_Variable", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_Wells {
            get {
                return ResourceManager.GetString("COMMON_WORD_Wells", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_ZRange {
            get {
                return ResourceManager.GetString("COMMON_WORD_ZRange", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_ZSlice {
            get {
                return ResourceManager.GetString("COMMON_WORD_ZSlice", resourceCulture);
            }
        }
        
        public static string COMMON_WORD_ZStep {
            get {
                return ResourceManager.GetString("COMMON_WORD_ZStep", resourceCulture);
            }
        }
        
        public static string ComPort_BTN_Update {
            get {
                return ResourceManager.GetString("ComPort_BTN_Update", resourceCulture);
            }
        }
        
        public static string CONV_GBX_ExtentionOption {
            get {
                return ResourceManager.GetString("CONV_GBX_ExtentionOption", resourceCulture);
            }
        }
        
        public static string CONV_GBX_FileName {
            get {
                return ResourceManager.GetString("CONV_GBX_FileName", resourceCulture);
            }
        }
        
        public static string CONV_GBX_FileOption {
            get {
                return ResourceManager.GetString("CONV_GBX_FileOption", resourceCulture);
            }
        }
        
        public static string CONV_GBX_MergeOption {
            get {
                return ResourceManager.GetString("CONV_GBX_MergeOption", resourceCulture);
            }
        }
        
        public static string CONV_RBTN_AllImage {
            get {
                return ResourceManager.GetString("CONV_RBTN_AllImage", resourceCulture);
            }
        }
        
        public static string CONV_RBTN_CurrentImage {
            get {
                return ResourceManager.GetString("CONV_RBTN_CurrentImage", resourceCulture);
            }
        }
        
        public static string CONV_RBTN_EachColor {
            get {
                return ResourceManager.GetString("CONV_RBTN_EachColor", resourceCulture);
            }
        }
        
        public static string CONV_RBTN_EachGray {
            get {
                return ResourceManager.GetString("CONV_RBTN_EachGray", resourceCulture);
            }
        }
        
        public static string CONV_RBTN_jpg {
            get {
                return ResourceManager.GetString("CONV_RBTN_jpg", resourceCulture);
            }
        }
        
        public static string CONV_RBTN_MergeColor {
            get {
                return ResourceManager.GetString("CONV_RBTN_MergeColor", resourceCulture);
            }
        }
        
        public static string CONV_RBTN_png {
            get {
                return ResourceManager.GetString("CONV_RBTN_png", resourceCulture);
            }
        }
        
        public static string CONV_Title_Convert {
            get {
                return ResourceManager.GetString("CONV_Title_Convert", resourceCulture);
            }
        }
        
        public static string CorrectLocation_RegisteredPosition_ToolTip {
            get {
                return ResourceManager.GetString("CorrectLocation_RegisteredPosition_ToolTip", resourceCulture);
            }
        }
        
        public static string CorrectSampling_BTN_NoUpdates {
            get {
                return ResourceManager.GetString("CorrectSampling_BTN_NoUpdates", resourceCulture);
            }
        }
        
        public static string CorrectSampling_BTN_ResetPosition {
            get {
                return ResourceManager.GetString("CorrectSampling_BTN_ResetPosition", resourceCulture);
            }
        }
        
        public static string CorrectSampling_BTN_Update {
            get {
                return ResourceManager.GetString("CorrectSampling_BTN_Update", resourceCulture);
            }
        }
        
        public static string CorrectSampling_Caption_X {
            get {
                return ResourceManager.GetString("CorrectSampling_Caption_X", resourceCulture);
            }
        }
        
        public static string CorrectSampling_Caption_Y {
            get {
                return ResourceManager.GetString("CorrectSampling_Caption_Y", resourceCulture);
            }
        }
        
        public static string CorrectSampling_Caption_Z {
            get {
                return ResourceManager.GetString("CorrectSampling_Caption_Z", resourceCulture);
            }
        }
        
        public static string CorrectSampling_Caption_ZPosition {
            get {
                return ResourceManager.GetString("CorrectSampling_Caption_ZPosition", resourceCulture);
            }
        }
        
        public static string CorrectSampling_GBX_ContrastEnh {
            get {
                return ResourceManager.GetString("CorrectSampling_GBX_ContrastEnh", resourceCulture);
            }
        }
        
        public static string CorrectSampling_GBX_PositionOffset {
            get {
                return ResourceManager.GetString("CorrectSampling_GBX_PositionOffset", resourceCulture);
            }
        }
        
        public static string CorrectSampling_GBX_SamplingPosition {
            get {
                return ResourceManager.GetString("CorrectSampling_GBX_SamplingPosition", resourceCulture);
            }
        }
        
        public static string CorrectSampling_GBX_TipCenterOffset {
            get {
                return ResourceManager.GetString("CorrectSampling_GBX_TipCenterOffset", resourceCulture);
            }
        }
        
        public static string CorrectSampling_GBX_Zsettings {
            get {
                return ResourceManager.GetString("CorrectSampling_GBX_Zsettings", resourceCulture);
            }
        }
        
        public static string CorrectSampling_Title_CorrectSamplingPosition {
            get {
                return ResourceManager.GetString("CorrectSampling_Title_CorrectSamplingPosition", resourceCulture);
            }
        }
        
        public static string CorrectSampling_TXT_OutOfAlignment {
            get {
                return ResourceManager.GetString("CorrectSampling_TXT_OutOfAlignment", resourceCulture);
            }
        }
        
        public static string CorrectSampling_TXT_OutOfLimit {
            get {
                return ResourceManager.GetString("CorrectSampling_TXT_OutOfLimit", resourceCulture);
            }
        }
        
        public static string CTR_Histogram_Caption_ManualContrastRange {
            get {
                return ResourceManager.GetString("CTR_Histogram_Caption_ManualContrastRange", resourceCulture);
            }
        }
        
        public static string CTR_Histogram_Caption_max {
            get {
                return ResourceManager.GetString("CTR_Histogram_Caption_max", resourceCulture);
            }
        }
        
        public static string CTR_Histogram_Caption_min {
            get {
                return ResourceManager.GetString("CTR_Histogram_Caption_min", resourceCulture);
            }
        }
        
        public static string CTR_Histogram_ChangeColor_ToolTip {
            get {
                return ResourceManager.GetString("CTR_Histogram_ChangeColor_ToolTip", resourceCulture);
            }
        }
        
        public static string CTR_Histogram_CKBX_Auto {
            get {
                return ResourceManager.GetString("CTR_Histogram_CKBX_Auto", resourceCulture);
            }
        }
        
        public static string CTR_Histogram_ContrastSet_ToolTip {
            get {
                return ResourceManager.GetString("CTR_Histogram_ContrastSet_ToolTip", resourceCulture);
            }
        }
        
        public static string CTR_Histogram_ShowHide_ToolTip {
            get {
                return ResourceManager.GetString("CTR_Histogram_ShowHide_ToolTip", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_Caption_All {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_Caption_All", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_Caption_Center1 {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_Caption_Center1", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_Caption_CenterNSlices {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_Caption_CenterNSlices", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_Caption_Nslices {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_Caption_Nslices", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_Caption_Special {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_Caption_Special", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_LIST_Excitation {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_LIST_Excitation", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_LIST_Exposure {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_LIST_Exposure", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_LIST_Gain {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_LIST_Gain", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_LIST_percent {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_LIST_percent", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_LIST_Power {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_LIST_Power", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_LIST_Rec {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_LIST_Rec", resourceCulture);
            }
        }
        
        public static string CTR_SSChanelsTooltip_LIST_Z {
            get {
                return ResourceManager.GetString("CTR_SSChanelsTooltip_LIST_Z", resourceCulture);
            }
        }
        
        public static string CTRPNL_Analysis_BTN_ALLSelect {
            get {
                return ResourceManager.GetString("CTRPNL_Analysis_BTN_ALLSelect", resourceCulture);
            }
        }
        
        public static string CTRPNL_Analysis_BTN_ClearSelection {
            get {
                return ResourceManager.GetString("CTRPNL_Analysis_BTN_ClearSelection", resourceCulture);
            }
        }
        
        public static string CTRPNL_Analysis_BTN_PreAnalyze {
            get {
                return ResourceManager.GetString("CTRPNL_Analysis_BTN_PreAnalyze", resourceCulture);
            }
        }
        
        public static string CTRPNL_Analysis_Caption_Default {
            get {
                return ResourceManager.GetString("CTRPNL_Analysis_Caption_Default", resourceCulture);
            }
        }
        
        public static string CTRPNL_Analysis_Caption_MinMax {
            get {
                return ResourceManager.GetString("CTRPNL_Analysis_Caption_MinMax", resourceCulture);
            }
        }
        
        public static string CTRPNL_Analysis_ChangeMode_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_Analysis_ChangeMode_ToolTip", resourceCulture);
            }
        }
        
        public static string CTRPNL_Analysis_ClearALL_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_Analysis_ClearALL_ToolTip", resourceCulture);
            }
        }
        
        public static string CTRPNL_Analysis_SelectALL_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_Analysis_SelectALL_ToolTip", resourceCulture);
            }
        }
        
        public static string CTRPNL_Analysis_StopPreAnalysis_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_Analysis_StopPreAnalysis_ToolTip", resourceCulture);
            }
        }
        
        public static string CTRPNL_AnalysisOD_BTN_SinglePreview {
            get {
                return ResourceManager.GetString("CTRPNL_AnalysisOD_BTN_SinglePreview", resourceCulture);
            }
        }
        
        public static string CTRPNL_AnalysisOD_Caption_CH {
            get {
                return ResourceManager.GetString("CTRPNL_AnalysisOD_Caption_CH", resourceCulture);
            }
        }
        
        public static string CTRPNL_AnalysisOD_StopPreview_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_AnalysisOD_StopPreview_ToolTip", resourceCulture);
            }
        }
        
        public static string CTRPNL_AnalysisWellPlate_Range_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_AnalysisWellPlate_Range_ToolTip", resourceCulture);
            }
        }
        
        public static string CTRPNL_AnalysisWellPlate_Slices_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_AnalysisWellPlate_Slices_ToolTip", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_BTN_Select {
            get {
                return ResourceManager.GetString("CTRPNL_APP_BTN_Select", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_Caption_AnalysisProtocol {
            get {
                return ResourceManager.GetString("CTRPNL_APP_Caption_AnalysisProtocol", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_Caption_Append {
            get {
                return ResourceManager.GetString("CTRPNL_APP_Caption_Append", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_Caption_Method {
            get {
                return ResourceManager.GetString("CTRPNL_APP_Caption_Method", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_Caption_Mode {
            get {
                return ResourceManager.GetString("CTRPNL_APP_Caption_Mode", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_Caption_Name {
            get {
                return ResourceManager.GetString("CTRPNL_APP_Caption_Name", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_Caption_Parent {
            get {
                return ResourceManager.GetString("CTRPNL_APP_Caption_Parent", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_Caption_Relation {
            get {
                return ResourceManager.GetString("CTRPNL_APP_Caption_Relation", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_CKBX_ExecuteAnalysis {
            get {
                return ResourceManager.GetString("CTRPNL_APP_CKBX_ExecuteAnalysis", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_GBX_AnalysisFolderSuffix {
            get {
                return ResourceManager.GetString("CTRPNL_APP_GBX_AnalysisFolderSuffix", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_GBX_ApplicationSettings {
            get {
                return ResourceManager.GetString("CTRPNL_APP_GBX_ApplicationSettings", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_GBX_LinkSetting {
            get {
                return ResourceManager.GetString("CTRPNL_APP_GBX_LinkSetting", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_GBX_ObjectDetectSetting {
            get {
                return ResourceManager.GetString("CTRPNL_APP_GBX_ObjectDetectSetting", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_GBX_TLSetting {
            get {
                return ResourceManager.GetString("CTRPNL_APP_GBX_TLSetting", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_GBX_ZAnalysisSetting {
            get {
                return ResourceManager.GetString("CTRPNL_APP_GBX_ZAnalysisSetting", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_1 {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_1", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_1to {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_1to", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_All {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_All", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_Analysis {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_Analysis", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_CellPathfinder {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_CellPathfinder", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_Include {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_Include", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_Many {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_Many", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_Mip {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_Mip", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_Neighbor {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_Neighbor", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_OnTheFly {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_OnTheFly", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_Selected {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_Selected", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_Slice {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_Slice", resourceCulture);
            }
        }
        
        public static string CTRPNL_APP_RBTN_Sum {
            get {
                return ResourceManager.GetString("CTRPNL_APP_RBTN_Sum", resourceCulture);
            }
        }
        
        public static string CTRPNL_APPLS_Caption_LinkName {
            get {
                return ResourceManager.GetString("CTRPNL_APPLS_Caption_LinkName", resourceCulture);
            }
        }
        
        public static string CTRPNL_APPOD_LIST_Link {
            get {
                return ResourceManager.GetString("CTRPNL_APPOD_LIST_Link", resourceCulture);
            }
        }
        
        public static string CTRPNL_APPOD_LIST_Name {
            get {
                return ResourceManager.GetString("CTRPNL_APPOD_LIST_Name", resourceCulture);
            }
        }
        
        public static string CTRPNL_APPOD_LIST_RefCH {
            get {
                return ResourceManager.GetString("CTRPNL_APPOD_LIST_RefCH", resourceCulture);
            }
        }
        
        public static string CTRPNL_BTN_Analyze {
            get {
                return ResourceManager.GetString("CTRPNL_BTN_Analyze", resourceCulture);
            }
        }
        
        public static string CTRPNL_BTN_Rec {
            get {
                return ResourceManager.GetString("CTRPNL_BTN_Rec", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_BTN_Reset {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_BTN_Reset", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_BTN_SearchZ {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_BTN_SearchZ", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_Bottom {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_Bottom", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_BottomZ {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_BottomZ", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_CEBFMode {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_CEBFMode", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_Contrast {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_Contrast", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_DetailParameter {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_DetailParameter", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_ImageScale {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_ImageScale", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_ImageType {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_ImageType", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_Intensity {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_Intensity", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_Location {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_Location", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_Max {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_Max", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_Min {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_Min", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_Result {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_Result", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_ResultContrast {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_ResultContrast", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_Top {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_Top", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_TopBottom {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_TopBottom", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Caption_TopZ {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Caption_TopZ", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_CKBX_Auto {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_CKBX_Auto", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_GBX_ParameterSetting {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_GBX_ParameterSetting", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_RBTN_FlourType {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_RBTN_FlourType", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_RBTN_PhaseType {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_RBTN_PhaseType", resourceCulture);
            }
        }
        
        public static string CTRPNL_CEBF_Title_CEBF {
            get {
                return ResourceManager.GetString("CTRPNL_CEBF_Title_CEBF", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_BTN_Calibrate {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_BTN_Calibrate", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_BTN_FilterReplace {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_BTN_FilterReplace", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_BTN_Off {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_BTN_Off", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_BTN_ON {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_BTN_ON", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_BTN_PumpOut {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_BTN_PumpOut", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_BTN_Reset {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_BTN_Reset", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_BTN_WaterSupply {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_BTN_WaterSupply", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_CameraTemperature {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_CameraTemperature", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_CO2Control {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_CO2Control", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_Collection {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_Collection", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_Count {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_Count", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_Count_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_Count_ToolTip", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_Current {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_Current", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_HumidityControl {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_HumidityControl", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_Incubator {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_Incubator", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_Other {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_Other", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_Setting {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_Setting", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_Speed {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_Speed", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_Status {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_Status", resourceCulture);
            }
        }
        
        public static string CTRPNL_ENV_Caption_TemperatureControl {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_TemperatureControl", resourceCulture);
            }
        }
    }
}
