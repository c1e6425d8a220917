namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    public partial class Resources {
        public static string CTRPNL_ENV_Caption_TrashStatus {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_Caption_TrashStatus", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_CKBX_WaterSupply {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_CKBX_WaterSupply", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_GBX_3 {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_GBX_3", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_GBX_Concentration {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_GBX_Concentration", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_GBX_Fast {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_GBX_Fast", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_GBX_Gasflow {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_GBX_Gasflow", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_GBX_LaserPowerCalibration {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_GBX_LaserPowerCalibration", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_GBX_MaintanenceDoor {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_GBX_MaintanenceDoor", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_GBX_Speed {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_GBX_Speed", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_GBX_TopStageHeater {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_GBX_TopStageHeater", resourceCulture);
            }
        }
        public static string CTRPNL_ENV_GBX_XYStage {
            get {
                return ResourceManager.GetString("CTRPNL_ENV_GBX_XYStage", resourceCulture);
            }
        }
        public static string CTRPNL_Image_BTN_M {
            get {
                return ResourceManager.GetString("CTRPNL_Image_BTN_M", resourceCulture);
            }
        }
        public static string CTRPNL_Image_BTN_M_aintenance {
            get {
                return ResourceManager.GetString("CTRPNL_Image_BTN_M_aintenance", resourceCulture);
            }
        }
        public static string CTRPNL_Image_BTN_OpenEditor {
            get {
                return ResourceManager.GetString("CTRPNL_Image_BTN_OpenEditor", resourceCulture);
            }
        }
        public static string CTRPNL_Image_Caption_Contrast {
            get {
                return ResourceManager.GetString("CTRPNL_Image_Caption_Contrast", resourceCulture);
            }
        }
        public static string CTRPNL_Image_Caption_ImageType {
            get {
                return ResourceManager.GetString("CTRPNL_Image_Caption_ImageType", resourceCulture);
            }
        }
        public static string CTRPNL_Image_GBX_CEBFP {
            get {
                return ResourceManager.GetString("CTRPNL_Image_GBX_CEBFP", resourceCulture);
            }
        }
        public static string CTRPNL_Image_GBX_LaserAFSetting {
            get {
                return ResourceManager.GetString("CTRPNL_Image_GBX_LaserAFSetting", resourceCulture);
            }
        }
        public static string CTRPNL_Image_GBX_ObjectiveLens {
            get {
                return ResourceManager.GetString("CTRPNL_Image_GBX_ObjectiveLens", resourceCulture);
            }
        }
        public static string CTRPNL_Image_GBX_Priority {
            get {
                return ResourceManager.GetString("CTRPNL_Image_GBX_Priority", resourceCulture);
            }
        }
        public static string CTRPNL_Image_GBX_Wells {
            get {
                return ResourceManager.GetString("CTRPNL_Image_GBX_Wells", resourceCulture);
            }
        }
        public static string CTRPNL_Image_RBTN_Channel {
            get {
                return ResourceManager.GetString("CTRPNL_Image_RBTN_Channel", resourceCulture);
            }
        }
        public static string CTRPNL_Image_RBTN_Zstack {
            get {
                return ResourceManager.GetString("CTRPNL_Image_RBTN_Zstack", resourceCulture);
            }
        }
        public static string CTRPNL_Image_SequencePriority_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_Image_SequencePriority_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_Image_TurnsToMaintenancePosition_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_Image_TurnsToMaintenancePosition_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_AXTX_PreAFPoints {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_AXTX_PreAFPoints", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_AXTX_PreAFPoints_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_AXTX_PreAFPoints_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_Caption_Mode {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_Caption_Mode", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_CKBX_ImageAF {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_CKBX_ImageAF", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_CKBX_ImageAF_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_CKBX_ImageAF_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_CKBX_LaserAF {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_CKBX_LaserAF", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_CKBX_RunEveryTimepoint {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_CKBX_RunEveryTimepoint", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_CKBX_RunEveryTimepoint_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_CKBX_RunEveryTimepoint_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_CKBX_RunEveryTimepointOfSF_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_CKBX_RunEveryTimepointOfSF_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_Expander_Option {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_Expander_Option", resourceCulture);
            }
        }
        public static string CTRPNL_ImageAF_GBX_AFSetting {
            get {
                return ResourceManager.GetString("CTRPNL_ImageAF_GBX_AFSetting", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_Caption_ImageCorrection {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_Caption_ImageCorrection", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_Caption_LightSource {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_Caption_LightSource", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_Caption_PinholeDisk {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_Caption_PinholeDisk", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_Center1Slice_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_Center1Slice_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_ChannelPreset_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_ChannelPreset_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_ChannelSetting_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_ChannelSetting_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_Expander_CurrentChannel {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_Expander_CurrentChannel", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_Expander_Detail {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_Expander_Detail", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_GBX_Channels {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_GBX_Channels", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_LIST_Acquisition {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_LIST_Acquisition", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_LIST_AcquisitionMode {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_LIST_AcquisitionMode", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_LIST_Emission {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_LIST_Emission", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_LIST_LightSource {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_LIST_LightSource", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_LIST_Method {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_LIST_Method", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_SimultaneousSetting_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_SimultaneousSetting_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCH_Stack_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCH_Stack_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_BTN_Edit {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_BTN_Edit", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_BTN_Search {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_BTN_Search", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_BTN_Search_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_BTN_Search_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_Caption_Field {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_Caption_Field", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_Caption_Gate {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_Caption_Gate", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_Caption_LinkTree {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_Caption_LinkTree", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_Caption_X {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_Caption_X", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_Caption_Y {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_Caption_Y", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_CKBX_Limit {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_CKBX_Limit", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_Expander_Option {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_Expander_Option", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_GBX_CellSearch {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_GBX_CellSearch", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_RBTN_Auto {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_RBTN_Auto", resourceCulture);
            }
        }
        public static string CTRPNL_ImageCS_RBTN_Manual {
            get {
                return ResourceManager.GetString("CTRPNL_ImageCS_RBTN_Manual", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_CalcNum_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_CalcNum_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_Caption_Total {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_Caption_Total", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_Caption_TotalPeriod {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_Caption_TotalPeriod", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_Caption_TotalPeriod_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_Caption_TotalPeriod_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_CKBX_FPS {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_CKBX_FPS", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_DataSizeOverFalse_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_DataSizeOverFalse_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_DataSizeOverTrue_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_DataSizeOverTrue_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_fps {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_fps", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip_fps {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip_fps", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip_ms {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip_ms", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip1 {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip1", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip2 {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip2", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip3 {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip3", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip4 {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip4", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip5 {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip5", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip6 {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip6", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip7 {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_Com_ToolTip7", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_ToolTip1 {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_ToolTip1", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_FPS_ToolTip2 {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_FPS_ToolTip2", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_GBX_ExtensionOption {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_GBX_ExtensionOption", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_TotalImageCount_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_TotalImageCount_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_TotalSizeImage_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_TotalSizeImage_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_Unit_s {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_Unit_s", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_Unit_Times {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_Unit_Times", resourceCulture);
            }
        }
        public static string CTRPNL_ImageFastTimelapse_Update_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageFastTimelapse_Update_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_BTN_AddField {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_BTN_AddField", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_BTN_AddField_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_BTN_AddField_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_Caption_Color {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_Caption_Color", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_Caption_SlideRatio {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_Caption_SlideRatio", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_Caption_Stop {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_Caption_Stop", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_Caption_X {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_Caption_X", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_Caption_Y {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_Caption_Y", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_Caption_ZMode {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_Caption_ZMode", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_GBX_FastTLCondition {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_GBX_FastTLCondition", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_SnapImage_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_SnapImage_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageField_StopFieldOverViewPreview_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageField_StopFieldOverViewPreview_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_Append_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_Append_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_Caption_Duration {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_Caption_Duration", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_Caption_Interval {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_Caption_Interval", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_Caption_TimePoint {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_Caption_TimePoint", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_Caption_Total {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_Caption_Total", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_Expander_VariableTimelapse {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_Expander_VariableTimelapse", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_GBX_TLCondition {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_GBX_TLCondition", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_ImageCount_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_ImageCount_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_ImageCountSize_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_ImageCountSize_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_ImageSize_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_ImageSize_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_LIST_Interval {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_LIST_Interval", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_LIST_TimePoint {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_LIST_TimePoint", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_LIST_TimetoChange {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_LIST_TimetoChange", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_NotFreeSpace_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_NotFreeSpace_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_RemovesSection_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_RemovesSection_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_sec {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_sec", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseCondition_UpdateIndex_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseCondition_UpdateIndex_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseSetting_GBX_TLSetting {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseSetting_GBX_TLSetting", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseSetting_RBTN_Fast {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseSetting_RBTN_Fast", resourceCulture);
            }
        }
        public static string CTRPNL_ImageTimelapseSetting_RBTN_Normal {
            get {
                return ResourceManager.GetString("CTRPNL_ImageTimelapseSetting_RBTN_Normal", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_ATXT_PreRec {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_ATXT_PreRec", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_BTN_ALLSelect {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_BTN_ALLSelect", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_BTN_Clear {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_BTN_Clear", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_ChangeMode_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_ChangeMode_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_CKBX_SameArea {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_CKBX_SameArea", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_ClearALL_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_ClearALL_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_SelectALL_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_SelectALL_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_StartPreREC_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_StartPreREC_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_StopPreREC_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_StopPreREC_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageWell_UsesSameArea_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageWell_UsesSameArea_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_ALL_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_ALL_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_AllSlices_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_AllSlices_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_ATXT_Bottom {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_ATXT_Bottom", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_ATXT_Center {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_ATXT_Center", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_ATXT_Top {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_ATXT_Top", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Bottom_ToolTip {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Bottom_ToolTip", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_BTN_Default {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_BTN_Default", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_Binning {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_Binning", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_Channel {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_Channel", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_CorrectionCollar {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_CorrectionCollar", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_Exeposure {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_Exeposure", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_Gain {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_Gain", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_GainPct {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_GainPct", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_ImageAF {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_ImageAF", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_infinity {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_infinity", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_LaserAFLocaton {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_LaserAFLocaton", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_LWD {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_LWD", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_ms {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_ms", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_Power {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_Power", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_Range {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_Range", resourceCulture);
            }
        }
        public static string CTRPNL_ImageZstack_Caption_Rangemicm {
            get {
                return ResourceManager.GetString("CTRPNL_ImageZstack_Caption_Rangemicm", resourceCulture);
            }
        }
    }
}
