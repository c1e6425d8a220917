namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        public static string VIEW_ThumbnailChart_RBTN_Same {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_RBTN_Same", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_RBTN_Scatter {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_RBTN_Scatter", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_SelectObject {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_SelectObject", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Title_ThumbnailChart {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Title_ThumbnailChart", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_BTN_ClearAll {
            get {
                return ResourceManager.GetString("VIEW_TOOL_BTN_ClearAll", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_BTN_ScaleBar {
            get {
                return ResourceManager.GetString("VIEW_TOOL_BTN_ScaleBar", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_BTN_TextBox {
            get {
                return ResourceManager.GetString("VIEW_TOOL_BTN_TextBox", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_BTN_TimeStamp {
            get {
                return ResourceManager.GetString("VIEW_TOOL_BTN_TimeStamp", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_CursorX {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_CursorX", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_CursorY {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_CursorY", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_Exposure {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_Exposure", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_FieldX {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_FieldX", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_FieldY {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_FieldY", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_FieldZ {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_FieldZ", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_Gain {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_Gain", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_ImageSize {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_ImageSize", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_Opacity {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_Opacity", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_Power {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_Power", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Caption_Time {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Caption_Time", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_CKBX_Grey {
            get {
                return ResourceManager.GetString("VIEW_TOOL_CKBX_Grey", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_CKBX_ShowCaption {
            get {
                return ResourceManager.GetString("VIEW_TOOL_CKBX_ShowCaption", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_GBX_AutoPlay {
            get {
                return ResourceManager.GetString("VIEW_TOOL_GBX_AutoPlay", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_GBX_ContrastEnhancement {
            get {
                return ResourceManager.GetString("VIEW_TOOL_GBX_ContrastEnhancement", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_GBX_ImageInformation {
            get {
                return ResourceManager.GetString("VIEW_TOOL_GBX_ImageInformation", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_GBX_OverlayTools {
            get {
                return ResourceManager.GetString("VIEW_TOOL_GBX_OverlayTools", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_GBX_Region {
            get {
                return ResourceManager.GetString("VIEW_TOOL_GBX_Region", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_GBX_StageCenterAdjust {
            get {
                return ResourceManager.GetString("VIEW_TOOL_GBX_StageCenterAdjust", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_GBX_ViewOption {
            get {
                return ResourceManager.GetString("VIEW_TOOL_GBX_ViewOption", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_GoEndStep_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_TOOL_GoEndStep_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_GoFirstStep_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_TOOL_GoFirstStep_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_LIST_Brightness {
            get {
                return ResourceManager.GetString("VIEW_TOOL_LIST_Brightness", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_LIST_Exctitation {
            get {
                return ResourceManager.GetString("VIEW_TOOL_LIST_Exctitation", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_percent {
            get {
                return ResourceManager.GetString("VIEW_TOOL_percent", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_RBTN_A {
            get {
                return ResourceManager.GetString("VIEW_TOOL_RBTN_A", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_RBTN_ConfocalOthers {
            get {
                return ResourceManager.GetString("VIEW_TOOL_RBTN_ConfocalOthers", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_RBTN_EachChannel {
            get {
                return ResourceManager.GetString("VIEW_TOOL_RBTN_EachChannel", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_RBTN_F {
            get {
                return ResourceManager.GetString("VIEW_TOOL_RBTN_F", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_RBTN_T {
            get {
                return ResourceManager.GetString("VIEW_TOOL_RBTN_T", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_RBTN_W {
            get {
                return ResourceManager.GetString("VIEW_TOOL_RBTN_W", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_RBTN_Z {
            get {
                return ResourceManager.GetString("VIEW_TOOL_RBTN_Z", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Repeat_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Repeat_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_SpeedUp_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_TOOL_SpeedUp_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_StartPlay_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_TOOL_StartPlay_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_StopPlay_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_TOOL_StopPlay_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_TOOL_Unit_ms {
            get {
                return ResourceManager.GetString("VIEW_TOOL_Unit_ms", resourceCulture);
            }
        }
        
        public static string VIEW_WellTable_Caption_WellFeatures {
            get {
                return ResourceManager.GetString("VIEW_WellTable_Caption_WellFeatures", resourceCulture);
            }
        }
        
        public static string VIEW_WellTable_ChangeMode_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_WellTable_ChangeMode_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_WellTable_CKBX_ThumbnailChart1 {
            get {
                return ResourceManager.GetString("VIEW_WellTable_CKBX_ThumbnailChart1", resourceCulture);
            }
        }
        
        public static string VIEW_WellTable_CKBX_ThumbnailChart2 {
            get {
                return ResourceManager.GetString("VIEW_WellTable_CKBX_ThumbnailChart2", resourceCulture);
            }
        }
        
        public static string VIEW_WellTable_CKBX_ThumbnailChart3 {
            get {
                return ResourceManager.GetString("VIEW_WellTable_CKBX_ThumbnailChart3", resourceCulture);
            }
        }
        
        public static string VIEWER_MakeMovie_ToolTip {
            get {
                return ResourceManager.GetString("VIEWER_MakeMovie_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEWER_SaveImageFile_ToolTip {
            get {
                return ResourceManager.GetString("VIEWER_SaveImageFile_ToolTip", resourceCulture);
            }
        }
        
        public static string WaterImmersionLensCleanUp_Label {
            get {
                return ResourceManager.GetString("WaterImmersionLensCleanUp_Label", resourceCulture);
            }
        }
        
        public static string WaterImmersionLensCleanUp_Title {
            get {
                return ResourceManager.GetString("WaterImmersionLensCleanUp_Title", resourceCulture);
            }
        }
        
        public static string WaterImmersionLensWaterSupply_Label {
            get {
                return ResourceManager.GetString("WaterImmersionLensWaterSupply_Label", resourceCulture);
            }
        }
        
        public static string WaterImmersionLensWaterSupply_Title {
            get {
                return ResourceManager.GetString("WaterImmersionLensWaterSupply_Title", resourceCulture);
            }
        }
        
        public static string WaterLevelAlarm_BTN_Close {
            get {
                return ResourceManager.GetString("WaterLevelAlarm_BTN_Close", resourceCulture);
            }
        }
        
        public static string WaterLevelAlarm_Caption_AlarmForm {
            get {
                return ResourceManager.GetString("WaterLevelAlarm_Caption_AlarmForm", resourceCulture);
            }
        }
        
        public static string WaterLevelAlarm_Caption_Current {
            get {
                return ResourceManager.GetString("WaterLevelAlarm_Caption_Current", resourceCulture);
            }
        }
        
        public static string WaterLevelAlarm_Caption_Thresh {
            get {
                return ResourceManager.GetString("WaterLevelAlarm_Caption_Thresh", resourceCulture);
            }
        }
        
        public static string WaterLevelAlarm_Full_ToolTip {
            get {
                return ResourceManager.GetString("WaterLevelAlarm_Full_ToolTip", resourceCulture);
            }
        }
        
        public static string WaterLevelAlarm_Shotage_ToolTip {
            get {
                return ResourceManager.GetString("WaterLevelAlarm_Shotage_ToolTip", resourceCulture);
            }
        }
        
        public static string WaterLevelAlarm_Threshold_ToolTip {
            get {
                return ResourceManager.GetString("WaterLevelAlarm_Threshold_ToolTip", resourceCulture);
            }
        }
        
        public static string WaterLevelAlarm_Time_ToolTip {
            get {
                return ResourceManager.GetString("WaterLevelAlarm_Time_ToolTip", resourceCulture);
            }
        }
        
        public static string WaterLevelAlarm_Title {
            get {
                return ResourceManager.GetString("WaterLevelAlarm_Title", resourceCulture);
            }
        }
        
        public static string WcfRobotService_WriteLog_Command {
            get {
                return ResourceManager.GetString("WcfRobotService_WriteLog_Command", resourceCulture);
            }
        }
        
        public static string WcfRobotService_WriteLog_LockID {
            get {
                return ResourceManager.GetString("WcfRobotService_WriteLog_LockID", resourceCulture);
            }
        }
        
        public static string WcfRobotService_WriteLog_Message {
            get {
                return ResourceManager.GetString("WcfRobotService_WriteLog_Message", resourceCulture);
            }
        }
        
        public static string WcfRobotService_WriteLog_RequestID {
            get {
                return ResourceManager.GetString("WcfRobotService_WriteLog_RequestID", resourceCulture);
            }
        }
        
        public static string WcfRobotService_WriteLog_ReturnCode {
            get {
                return ResourceManager.GetString("WcfRobotService_WriteLog_ReturnCode", resourceCulture);
            }
        }
        
        public static string WipePlateBottom_Label {
            get {
                return ResourceManager.GetString("WipePlateBottom_Label", resourceCulture);
            }
        }
        
        public static string WipePlateBottom_Title {
            get {
                return ResourceManager.GetString("WipePlateBottom_Title", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_BTN_Read {
            get {
                return ResourceManager.GetString("XYstageLenzZ_BTN_Read", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_BTN_SetXY {
            get {
                return ResourceManager.GetString("XYstageLenzZ_BTN_SetXY", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_BTN_SetZ {
            get {
                return ResourceManager.GetString("XYstageLenzZ_BTN_SetZ", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_Caption_CurrentZ {
            get {
                return ResourceManager.GetString("XYstageLenzZ_Caption_CurrentZ", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_Caption_LensXYZ {
            get {
                return ResourceManager.GetString("XYstageLenzZ_Caption_LensXYZ", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_Caption_StageCenterOrigin {
            get {
                return ResourceManager.GetString("XYstageLenzZ_Caption_StageCenterOrigin", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_Caption_X {
            get {
                return ResourceManager.GetString("XYstageLenzZ_Caption_X", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_Caption_Xoffset {
            get {
                return ResourceManager.GetString("XYstageLenzZ_Caption_Xoffset", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_Caption_Y {
            get {
                return ResourceManager.GetString("XYstageLenzZ_Caption_Y", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_Caption_Yoffset {
            get {
                return ResourceManager.GetString("XYstageLenzZ_Caption_Yoffset", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_Caption_Z {
            get {
                return ResourceManager.GetString("XYstageLenzZ_Caption_Z", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_LIST_Lens {
            get {
                return ResourceManager.GetString("XYstageLenzZ_LIST_Lens", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_LIST_XOffset {
            get {
                return ResourceManager.GetString("XYstageLenzZ_LIST_XOffset", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_LIST_YOffset {
            get {
                return ResourceManager.GetString("XYstageLenzZ_LIST_YOffset", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_LIST_ZOrigin {
            get {
                return ResourceManager.GetString("XYstageLenzZ_LIST_ZOrigin", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_ReadValue_ToolTip {
            get {
                return ResourceManager.GetString("XYstageLenzZ_ReadValue_ToolTip", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_SetCenter_ToolTip {
            get {
                return ResourceManager.GetString("XYstageLenzZ_SetCenter_ToolTip", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_SetXY_ToolTip {
            get {
                return ResourceManager.GetString("XYstageLenzZ_SetXY_ToolTip", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_SetZ_ToolTip {
            get {
                return ResourceManager.GetString("XYstageLenzZ_SetZ_ToolTip", resourceCulture);
            }
        }
        
        public static string XYstageLenzZ_Title_XYZ {
            get {
                return ResourceManager.GetString("XYstageLenzZ_Title_XYZ", resourceCulture);
            }
        }
    }
}
