namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    public partial class Resources {
        
        public static string TrimmingParameter_CKBX_TrimmedImage {
            get {
                return ResourceManager.GetString("TrimmingParameter_CKBX_TrimmedImage", resourceCulture);
            }
        }
        
        public static string TrimmingParameter_Title_TrimmingParameter_ {
            get {
                return ResourceManager.GetString("TrimmingParameter_Title_TrimmingParameter_", resourceCulture);
            }
        }
        
        public static string UserSetting_Caption_atStartOfRec {
            get {
                return ResourceManager.GetString("UserSetting_Caption_atStartOfRec", resourceCulture);
            }
        }
        
        public static string UserSetting_Caption_CO2Control {
            get {
                return ResourceManager.GetString("UserSetting_Caption_CO2Control", resourceCulture);
            }
        }
        
        public static string UserSetting_Caption_ExitSetting {
            get {
                return ResourceManager.GetString("UserSetting_Caption_ExitSetting", resourceCulture);
            }
        }
        
        public static string UserSetting_Caption_HumidityControl {
            get {
                return ResourceManager.GetString("UserSetting_Caption_HumidityControl", resourceCulture);
            }
        }
        
        public static string UserSetting_Caption_SaveLocation {
            get {
                return ResourceManager.GetString("UserSetting_Caption_SaveLocation", resourceCulture);
            }
        }
        
        public static string UserSetting_Caption_TemperatureControl {
            get {
                return ResourceManager.GetString("UserSetting_Caption_TemperatureControl", resourceCulture);
            }
        }
        
        public static string UserSetting_Title_UserSetting {
            get {
                return ResourceManager.GetString("UserSetting_Title_UserSetting", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_BTN_Blue {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_BTN_Blue", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_BTN_Cyan {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_BTN_Cyan", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_BTN_Gray {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_BTN_Gray", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_BTN_Green {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_BTN_Green", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_BTN_Magenta {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_BTN_Magenta", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_BTN_Red {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_BTN_Red", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_BTN_Yellow {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_BTN_Yellow", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_Caption_lambda {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_Caption_lambda", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_Caption_This {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_Caption_This", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_nm {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_nm", resourceCulture);
            }
        }
        
        public static string VIEW_CONTEN_WaveLength_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_CONTEN_WaveLength_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_FT_LIST_Feature {
            get {
                return ResourceManager.GetString("VIEW_FT_LIST_Feature", resourceCulture);
            }
        }
        
        public static string VIEW_FT_LIST_Value {
            get {
                return ResourceManager.GetString("VIEW_FT_LIST_Value", resourceCulture);
            }
        }
        
        public static string VIEW_GateTable_MENU_Font {
            get {
                return ResourceManager.GetString("VIEW_GateTable_MENU_Font", resourceCulture);
            }
        }
        
        public static string VIEW_GateTable_MENU_Formatting {
            get {
                return ResourceManager.GetString("VIEW_GateTable_MENU_Formatting", resourceCulture);
            }
        }
        
        public static string VIEW_Image_BTN_Skip {
            get {
                return ResourceManager.GetString("VIEW_Image_BTN_Skip", resourceCulture);
            }
        }
        
        public static string VIEW_Image_BTN_Update {
            get {
                return ResourceManager.GetString("VIEW_Image_BTN_Update", resourceCulture);
            }
        }
        
        public static string VIEW_Image_Context_Color {
            get {
                return ResourceManager.GetString("VIEW_Image_Context_Color", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_BTN_CellSamplingPosition {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_BTN_CellSamplingPosition", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_BTN_ClearAll {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_BTN_ClearAll", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_BTN_ScaleBar {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_BTN_ScaleBar", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_BTN_TextBox {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_BTN_TextBox", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_BTN_TimeStamp {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_BTN_TimeStamp", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Caption_Area {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Caption_Area", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Caption_Field {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Caption_Field", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Caption_ImageSize {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Caption_ImageSize", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Caption_Opacity {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Caption_Opacity", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Caption_OverlayTools {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Caption_OverlayTools", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Caption_TileNumber {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Caption_TileNumber", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Caption_Time {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Caption_Time", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Caption_Z {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Caption_Z", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Caption_ZOption {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Caption_ZOption", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_CKBX_Gray {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_CKBX_Gray", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_CKBX_ShowCaption {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_CKBX_ShowCaption", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Expander_Detail {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Expander_Detail", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_GBX_AutoPlay {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_GBX_AutoPlay", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_GBX_ContrastEnhancement {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_GBX_ContrastEnhancement", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_GBX_ImageInfomation {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_GBX_ImageInfomation", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_GBX_Region {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_GBX_Region", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_GBX_StageCenterAdjust {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_GBX_StageCenterAdjust", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_GBX_ViewOption {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_GBX_ViewOption", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_GoEndStep_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_GoEndStep_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_GoFirstStep_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_GoFirstStep_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_A {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_A", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_EachChannel {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_EachChannel", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_F {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_F", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_LaserLamp {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_LaserLamp", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_MIP {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_MIP", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_Slice {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_Slice", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_Sum {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_Sum", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_T {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_T", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_W {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_W", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_RBTN_Z {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_RBTN_Z", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_Repeat_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_Repeat_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_SpeedUp_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_SpeedUp_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_StartAutoPlay_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_StartAutoPlay_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_StopAutoPlay_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_StopAutoPlay_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_TAB_3D {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_TAB_3D", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_TAB_Area {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_TAB_Area", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_TAB_Channel {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_TAB_Channel", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_TAB_ImageView {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_TAB_ImageView", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_TAB_Mictoplate {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_TAB_Mictoplate", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_TAB_Thumbnail {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_TAB_Thumbnail", resourceCulture);
            }
        }
        
        public static string VIEW_ImageViewer_TAB_ZStack {
            get {
                return ResourceManager.GetString("VIEW_ImageViewer_TAB_ZStack", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_BTN_1 {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_BTN_1", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_Caption_Lens {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_Caption_Lens", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_Caption_Ratio {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_Caption_Ratio", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_Caption_RealScale {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_Caption_RealScale", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_Caption_x {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_Caption_x", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_Caption_xb {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_Caption_xb", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_OK_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_OK_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_RestoreToDefault_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_RestoreToDefault_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_SetRealScale_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_SetRealScale_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_MAGCAL_Title_MagnificationCalibration {
            get {
                return ResourceManager.GetString("VIEW_MAGCAL_Title_MagnificationCalibration", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_BTN_4 {
            get {
                return ResourceManager.GetString("VIEW_MAP_BTN_4", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_BTN_9 {
            get {
                return ResourceManager.GetString("VIEW_MAP_BTN_9", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_BTN_Clear {
            get {
                return ResourceManager.GetString("VIEW_MAP_BTN_Clear", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_BTN_ClearMap {
            get {
                return ResourceManager.GetString("VIEW_MAP_BTN_ClearMap", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_BTN_RemoveAll {
            get {
                return ResourceManager.GetString("VIEW_MAP_BTN_RemoveAll", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_BTN_RemoveIt {
            get {
                return ResourceManager.GetString("VIEW_MAP_BTN_RemoveIt", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_Capiton_Area {
            get {
                return ResourceManager.GetString("VIEW_MAP_Capiton_Area", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_Caption_Field {
            get {
                return ResourceManager.GetString("VIEW_MAP_Caption_Field", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_Caption_Multi {
            get {
                return ResourceManager.GetString("VIEW_MAP_Caption_Multi", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_Caption_SaveMap {
            get {
                return ResourceManager.GetString("VIEW_MAP_Caption_SaveMap", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_Caption_Well {
            get {
                return ResourceManager.GetString("VIEW_MAP_Caption_Well", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_ChangeToMapMode_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_MAP_ChangeToMapMode_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_ChangeToRecMode_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_MAP_ChangeToRecMode_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_ChangeToTestImagingMode_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_MAP_ChangeToTestImagingMode_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_Context_Normal {
            get {
                return ResourceManager.GetString("VIEW_MAP_Context_Normal", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_Context_Window {
            get {
                return ResourceManager.GetString("VIEW_MAP_Context_Window", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_DefineField_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_MAP_DefineField_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_Expander_Area {
            get {
                return ResourceManager.GetString("VIEW_MAP_Expander_Area", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_RemoveAll_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_MAP_RemoveAll_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_MAP_RemoveCurrentField_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_MAP_RemoveCurrentField_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_Progress_Caption_ElapsedTime {
            get {
                return ResourceManager.GetString("VIEW_Progress_Caption_ElapsedTime", resourceCulture);
            }
        }
        
        public static string VIEW_Progress_Caption_MSG {
            get {
                return ResourceManager.GetString("VIEW_Progress_Caption_MSG", resourceCulture);
            }
        }
        
        public static string VIEW_Progress_Caption_Progress {
            get {
                return ResourceManager.GetString("VIEW_Progress_Caption_Progress", resourceCulture);
            }
        }
        
        public static string VIEW_Progress_Caption_RemainingTime {
            get {
                return ResourceManager.GetString("VIEW_Progress_Caption_RemainingTime", resourceCulture);
            }
        }
        
        public static string VIEW_Progress_Caption_RetainImage {
            get {
                return ResourceManager.GetString("VIEW_Progress_Caption_RetainImage", resourceCulture);
            }
        }
        
        public static string VIEW_Progress_Caption_Status {
            get {
                return ResourceManager.GetString("VIEW_Progress_Caption_Status", resourceCulture);
            }
        }
        
        public static string VIEW_RegionAdjustControl_Caption_Opacity {
            get {
                return ResourceManager.GetString("VIEW_RegionAdjustControl_Caption_Opacity", resourceCulture);
            }
        }
        
        public static string VIEW_RegionAdjustControl_Caption_Stroke {
            get {
                return ResourceManager.GetString("VIEW_RegionAdjustControl_Caption_Stroke", resourceCulture);
            }
        }
        
        public static string VIEW_RegionAdjustControl_CKBX_Fill {
            get {
                return ResourceManager.GetString("VIEW_RegionAdjustControl_CKBX_Fill", resourceCulture);
            }
        }
        
        public static string VIEW_RegionAdjustControl_CKBX_ShowObjectID {
            get {
                return ResourceManager.GetString("VIEW_RegionAdjustControl_CKBX_ShowObjectID", resourceCulture);
            }
        }
        
        public static string VIEW_RegionAdjustControl_Expander_Detail {
            get {
                return ResourceManager.GetString("VIEW_RegionAdjustControl_Expander_Detail", resourceCulture);
            }
        }
        
        public static string VIEW_RegionAdjustControl_RBTN_Multi {
            get {
                return ResourceManager.GetString("VIEW_RegionAdjustControl_RBTN_Multi", resourceCulture);
            }
        }
        
        public static string VIEW_RegionAdjustControl_RBTN_Single {
            get {
                return ResourceManager.GetString("VIEW_RegionAdjustControl_RBTN_Single", resourceCulture);
            }
        }
        
        public static string VIEW_RegionAdjustControl_ShowHide_ToolTip {
            get {
                return ResourceManager.GetString("VIEW_RegionAdjustControl_ShowHide_ToolTip", resourceCulture);
            }
        }
        
        public static string VIEW_ScaleBar_Context_10micm {
            get {
                return ResourceManager.GetString("VIEW_ScaleBar_Context_10micm", resourceCulture);
            }
        }
        
        public static string VIEW_ScaleBar_Context_1micm {
            get {
                return ResourceManager.GetString("VIEW_ScaleBar_Context_1micm", resourceCulture);
            }
        }
        
        public static string VIEW_ScaleBar_Context_5micm {
            get {
                return ResourceManager.GetString("VIEW_ScaleBar_Context_5micm", resourceCulture);
            }
        }
        
        public static string VIEW_ScaleBar_Context_Calibtarion {
            get {
                return ResourceManager.GetString("VIEW_ScaleBar_Context_Calibtarion", resourceCulture);
            }
        }
        
        public static string VIEW_ScaleBar_Context_Color {
            get {
                return ResourceManager.GetString("VIEW_ScaleBar_Context_Color", resourceCulture);
            }
        }
        
        public static string VIEW_ScaleBar_Context_Pitch {
            get {
                return ResourceManager.GetString("VIEW_ScaleBar_Context_Pitch", resourceCulture);
            }
        }
        
        public static string VIEW_ScaleBar_Context_ShowCaption {
            get {
                return ResourceManager.GetString("VIEW_ScaleBar_Context_ShowCaption", resourceCulture);
            }
        }
        
        public static string VIEW_ScaleBar_Context_ShowEdge {
            get {
                return ResourceManager.GetString("VIEW_ScaleBar_Context_ShowEdge", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_BTN_Detail {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_BTN_Detail", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_BTN_Edit {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_BTN_Edit", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_BTN_Extract {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_BTN_Extract", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_Chart {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_Chart", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_Color {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_Color", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_Condition {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_Condition", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_Gate {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_Gate", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_GateParent {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_GateParent", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_HeatMaxColor {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_HeatMaxColor", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_HeatMinColor {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_HeatMinColor", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_IntervalX {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_IntervalX", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_IntervalY {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_IntervalY", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_MaxX {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_MaxX", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_MaxY {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_MaxY", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_MinX {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_MinX", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_MinY {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_MinY", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_ObjectName {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_ObjectName", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_Parameter {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_Parameter", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_PointSize {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_PointSize", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_Position {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_Position", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_ResolutionSize {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_ResolutionSize", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_Show {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_Show", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_T {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_T", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_Target {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_Target", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_TileNumber {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_TileNumber", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_W {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_W", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_X {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_X", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_XAxis {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_XAxis", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_Y {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_Y", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_YAxis {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_YAxis", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Caption_ZOffset {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Caption_ZOffset", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_CKBX_IntervalX {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_CKBX_IntervalX", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_CKBX_IntervalY {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_CKBX_IntervalY", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_CKBX_LogScaleX {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_CKBX_LogScaleX", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_CKBX_LogScaleY {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_CKBX_LogScaleY", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_Expander_Setting {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_Expander_Setting", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_GBX_ExtractionTool {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_GBX_ExtractionTool", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_LIST_Count {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_LIST_Count", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_LIST_F {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_LIST_F", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_LIST_Well {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_LIST_Well", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_RBTN_Each {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_RBTN_Each", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_RBTN_Histogram {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_RBTN_Histogram", resourceCulture);
            }
        }
        
        public static string VIEW_ThumbnailChart_RBTN_pie {
            get {
                return ResourceManager.GetString("VIEW_ThumbnailChart_RBTN_pie", resourceCulture);
            }
        }
    }
}
