namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    /// <summary>
    ///   強く型指定されたリソース クラスです。ローカライズされた文字列等を検索します。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    public partial class Resources {
        
        public static string MSG_MeasurementList_Error_Selected {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_Error_Selected", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ExportCustom {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ExportCustom", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ExportCustomM {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ExportCustomM", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ExportMeasurement {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ExportMeasurement", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ExportMeasurementMSG {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ExportMeasurementMSG", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ExportTo {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ExportTo", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ExportToMSG {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ExportToMSG", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_FillZstack {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_FillZstack", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_FillZstackAll {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_FillZstackAll", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_FillZstackAllMSG1 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_FillZstackAllMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_FillZstackAllMSG2a {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_FillZstackAllMSG2a", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_FillZstackAllMSG2b {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_FillZstackAllMSG2b", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_FreeSpace {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_FreeSpace", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_FreeSpaceMSG1 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_FreeSpaceMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_FreeSpaceMSG2 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_FreeSpaceMSG2", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_OutputImageInfo_Error {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_OutputImageInfo_Error", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ViewingMSG {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ViewingMSG", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementViewModel_ChangingLens {
            get {
                return ResourceManager.GetString("MSG_MeasurementViewModel_ChangingLens", resourceCulture);
            }
        }
        
        public static string MSG_MENU_TipDetectMSG1 {
            get {
                return ResourceManager.GetString("MSG_MENU_TipDetectMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MENU_TipDetectMSG2 {
            get {
                return ResourceManager.GetString("MSG_MENU_TipDetectMSG2", resourceCulture);
            }
        }
        
        public static string MSG_MENU_TipDetectMSG3 {
            get {
                return ResourceManager.GetString("MSG_MENU_TipDetectMSG3", resourceCulture);
            }
        }
        
        public static string MSG_MENU_TipDetectMSG4 {
            get {
                return ResourceManager.GetString("MSG_MENU_TipDetectMSG4", resourceCulture);
            }
        }
        
        public static string MSG_MMT_ExperimentFolder {
            get {
                return ResourceManager.GetString("MSG_MMT_ExperimentFolder", resourceCulture);
            }
        }
        
        public static string MSG_ProtocolLoad_AlreadyExists {
            get {
                return ResourceManager.GetString("MSG_ProtocolLoad_AlreadyExists", resourceCulture);
            }
        }
        
        public static string MSG_ReportMaker_Error {
            get {
                return ResourceManager.GetString("MSG_ReportMaker_Error", resourceCulture);
            }
        }
        
        public static string MSG_ReportMaker_ErrorMSG {
            get {
                return ResourceManager.GetString("MSG_ReportMaker_ErrorMSG", resourceCulture);
            }
        }
        
        public static string MSG_ROBOT_Error {
            get {
                return ResourceManager.GetString("MSG_ROBOT_Error", resourceCulture);
            }
        }
        
        public static string MSG_SampleContainerInfo_CurrentModeError {
            get {
                return ResourceManager.GetString("MSG_SampleContainerInfo_CurrentModeError", resourceCulture);
            }
        }
        
        public static string MSG_SampleContainerInfo_CurrentModeErrorMSG1 {
            get {
                return ResourceManager.GetString("MSG_SampleContainerInfo_CurrentModeErrorMSG1", resourceCulture);
            }
        }
        
        public static string MSG_SampleContainerInfo_CurrentModeErrorMSG2 {
            get {
                return ResourceManager.GetString("MSG_SampleContainerInfo_CurrentModeErrorMSG2", resourceCulture);
            }
        }
        
        public static string MSG_SampleContainerInfo_CurrentModeErrorMSG3 {
            get {
                return ResourceManager.GetString("MSG_SampleContainerInfo_CurrentModeErrorMSG3", resourceCulture);
            }
        }
        
        public static string MSG_SampleContainerInfo_SaveAs {
            get {
                return ResourceManager.GetString("MSG_SampleContainerInfo_SaveAs", resourceCulture);
            }
        }
        
        public static string MSG_SampleContainerInfo_SaveAsMSG {
            get {
                return ResourceManager.GetString("MSG_SampleContainerInfo_SaveAsMSG", resourceCulture);
            }
        }
        
        public static string MSG_SaveAnalysis_Error1 {
            get {
                return ResourceManager.GetString("MSG_SaveAnalysis_Error1", resourceCulture);
            }
        }
        
        public static string MSG_SaveAnalysis_Error1MSG {
            get {
                return ResourceManager.GetString("MSG_SaveAnalysis_Error1MSG", resourceCulture);
            }
        }
        
        public static string MSG_SaveContrast_Error2 {
            get {
                return ResourceManager.GetString("MSG_SaveContrast_Error2", resourceCulture);
            }
        }
        
        public static string MSG_SaveContrast_Error2MSG {
            get {
                return ResourceManager.GetString("MSG_SaveContrast_Error2MSG", resourceCulture);
            }
        }
        
        public static string MSG_SelectAnalysisProtocol {
            get {
                return ResourceManager.GetString("MSG_SelectAnalysisProtocol", resourceCulture);
            }
        }
        
        public static string MSG_SelectAnalysisProtocolMSG {
            get {
                return ResourceManager.GetString("MSG_SelectAnalysisProtocolMSG", resourceCulture);
            }
        }
        
        public static string MSG_SelectDestinationFolder {
            get {
                return ResourceManager.GetString("MSG_SelectDestinationFolder", resourceCulture);
            }
        }
        
        public static string MSG_SelectLogFile {
            get {
                return ResourceManager.GetString("MSG_SelectLogFile", resourceCulture);
            }
        }
        
        public static string MSG_SelectLogFileMSG {
            get {
                return ResourceManager.GetString("MSG_SelectLogFileMSG", resourceCulture);
            }
        }
        
        public static string MSG_SelectMeasurementFolder {
            get {
                return ResourceManager.GetString("MSG_SelectMeasurementFolder", resourceCulture);
            }
        }
        
        public static string MSG_SendToImageJ_DirectoryMSG {
            get {
                return ResourceManager.GetString("MSG_SendToImageJ_DirectoryMSG", resourceCulture);
            }
        }
        
        public static string MSG_SS2KDevices2_FailedtoSnapImage {
            get {
                return ResourceManager.GetString("MSG_SS2KDevices2_FailedtoSnapImage", resourceCulture);
            }
        }
        
        public static string MSG_StageCenterAdjust_ObjectiveLens {
            get {
                return ResourceManager.GetString("MSG_StageCenterAdjust_ObjectiveLens", resourceCulture);
            }
        }
        
        public static string MSG_StageCenterAdjust_ObjectiveLensMSG {
            get {
                return ResourceManager.GetString("MSG_StageCenterAdjust_ObjectiveLensMSG", resourceCulture);
            }
        }
        
        public static string MSG_SwitchMAINT_Infomation {
            get {
                return ResourceManager.GetString("MSG_SwitchMAINT_Infomation", resourceCulture);
            }
        }
        
        public static string MSG_SwitchMAINT_InfomationMSG {
            get {
                return ResourceManager.GetString("MSG_SwitchMAINT_InfomationMSG", resourceCulture);
            }
        }
        
        public static string MSG_TextBox_Error {
            get {
                return ResourceManager.GetString("MSG_TextBox_Error", resourceCulture);
            }
        }
        
        public static string MSG_TextBox_ErrorMSG {
            get {
                return ResourceManager.GetString("MSG_TextBox_ErrorMSG", resourceCulture);
            }
        }
        
        public static string MSG_TimelapseCondition_FPS_Information {
            get {
                return ResourceManager.GetString("MSG_TimelapseCondition_FPS_Information", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_Error1 {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_Error1", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_Error2 {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_Error2", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_Exception {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_Exception", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_MakeMovie {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_MakeMovie", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_MakeMovieError {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_MakeMovieError", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_MakeMovieErrorMSG {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_MakeMovieErrorMSG", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_MakeMovieMSG_Canceled {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_MakeMovieMSG_Canceled", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_MakeMovieMSG_Created {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_MakeMovieMSG_Created", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_PlayStopError {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_PlayStopError", resourceCulture);
            }
        }
        
        public static string MSG_ViewerMode3_PlayStopErrorMSG {
            get {
                return ResourceManager.GetString("MSG_ViewerMode3_PlayStopErrorMSG", resourceCulture);
            }
        }
        
        public static string MSG_WantToDelete {
            get {
                return ResourceManager.GetString("MSG_WantToDelete", resourceCulture);
            }
        }
        
        public static string MSG_WaterImmersionLens {
            get {
                return ResourceManager.GetString("MSG_WaterImmersionLens", resourceCulture);
            }
        }
        
        public static string MSG_WaterImmersionLens_Title {
            get {
                return ResourceManager.GetString("MSG_WaterImmersionLens_Title", resourceCulture);
            }
        }
        
        public static string MSG_WellTable_Error {
            get {
                return ResourceManager.GetString("MSG_WellTable_Error", resourceCulture);
            }
        }
        
        public static string MSG_WellTable_ErrorMSG {
            get {
                return ResourceManager.GetString("MSG_WellTable_ErrorMSG", resourceCulture);
            }
        }
        
        public static string NumericParam_Caption_Default {
            get {
                return ResourceManager.GetString("NumericParam_Caption_Default", resourceCulture);
            }
        }
        
        public static string NumericParam_Caption_MinMax {
            get {
                return ResourceManager.GetString("NumericParam_Caption_MinMax", resourceCulture);
            }
        }
        
        public static string ObjectLinkSettingNode_Description_Method {
            get {
                return ResourceManager.GetString("ObjectLinkSettingNode_Description_Method", resourceCulture);
            }
        }
        
        public static string ObjectLinkSettingNode_Description_Name {
            get {
                return ResourceManager.GetString("ObjectLinkSettingNode_Description_Name", resourceCulture);
            }
        }
        
        public static string ObjectLinkSettingNode_Description_Relation {
            get {
                return ResourceManager.GetString("ObjectLinkSettingNode_Description_Relation", resourceCulture);
            }
        }
        
        public static string ObjectLinkSettingNode_Description_Target {
            get {
                return ResourceManager.GetString("ObjectLinkSettingNode_Description_Target", resourceCulture);
            }
        }
        
        public static string OPMPNL_ATXT_Rec {
            get {
                return ResourceManager.GetString("OPMPNL_ATXT_Rec", resourceCulture);
            }
        }
        
        public static string OPMPNL_BTN_Analyze {
            get {
                return ResourceManager.GetString("OPMPNL_BTN_Analyze", resourceCulture);
            }
        }
        
        public static string OPMPNL_Pause_ToolTip {
            get {
                return ResourceManager.GetString("OPMPNL_Pause_ToolTip", resourceCulture);
            }
        }
        
        public static string OPMPNL_RBTN_BOX {
            get {
                return ResourceManager.GetString("OPMPNL_RBTN_BOX", resourceCulture);
            }
        }
        
        public static string OPMPNL_RBTN_SS {
            get {
                return ResourceManager.GetString("OPMPNL_RBTN_SS", resourceCulture);
            }
        }
        
        public static string OPMPNL_Stop_ToolTip {
            get {
                return ResourceManager.GetString("OPMPNL_Stop_ToolTip", resourceCulture);
            }
        }
        
        public static string PreAfPointsSetting_GBX_Wells {
            get {
                return ResourceManager.GetString("PreAfPointsSetting_GBX_Wells", resourceCulture);
            }
        }
        
        public static string PreAfPointsSetting_RBTN_Auto {
            get {
                return ResourceManager.GetString("PreAfPointsSetting_RBTN_Auto", resourceCulture);
            }
        }
        
        public static string PreAfPointsSetting_RBTN_Auto_ToolTip {
            get {
                return ResourceManager.GetString("PreAfPointsSetting_RBTN_Auto_ToolTip", resourceCulture);
            }
        }
        
        public static string PreAfPointsSetting_RBTN_Manual {
            get {
                return ResourceManager.GetString("PreAfPointsSetting_RBTN_Manual", resourceCulture);
            }
        }
        
        public static string PreAfPointsSetting_RBTN_Manual_ToolTip {
            get {
                return ResourceManager.GetString("PreAfPointsSetting_RBTN_Manual_ToolTip", resourceCulture);
            }
        }
        
        public static string PreAfPointsSetting_Title {
            get {
                return ResourceManager.GetString("PreAfPointsSetting_Title", resourceCulture);
            }
        }
        
        public static string PROPV_Caption_Path {
            get {
                return ResourceManager.GetString("PROPV_Caption_Path", resourceCulture);
            }
        }
        
        public static string PROPV_TAB_Analysis {
            get {
                return ResourceManager.GetString("PROPV_TAB_Analysis", resourceCulture);
            }
        }
        
        public static string PROPV_TAB_Comment {
            get {
                return ResourceManager.GetString("PROPV_TAB_Comment", resourceCulture);
            }
        }
        
        public static string PROPV_TAB_Imaging {
            get {
                return ResourceManager.GetString("PROPV_TAB_Imaging", resourceCulture);
            }
        }
        
        public static string PROPV_TAB_Log {
            get {
                return ResourceManager.GetString("PROPV_TAB_Log", resourceCulture);
            }
        }
        
        public static string PROPV_TAB_Protocol {
            get {
                return ResourceManager.GetString("PROPV_TAB_Protocol", resourceCulture);
            }
        }
        
        public static string PROPV_TAB_Report {
            get {
                return ResourceManager.GetString("PROPV_TAB_Report", resourceCulture);
            }
        }
        
        public static string PROTOCOLVIEW_TIMELAPSEINFO_FAST_FastTimeMode {
            get {
                return ResourceManager.GetString("PROTOCOLVIEW_TIMELAPSEINFO_FAST_FastTimeMode", resourceCulture);
            }
        }
        
        public static string PWD_Title_InputPassword {
            get {
                return ResourceManager.GetString("PWD_Title_InputPassword", resourceCulture);
            }
        }
        
        public static string PWD_TXT_InputPassword {
            get {
                return ResourceManager.GetString("PWD_TXT_InputPassword", resourceCulture);
            }
        }
        
        public static string RD_Caption_Air {
            get {
                return ResourceManager.GetString("RD_Caption_Air", resourceCulture);
            }
        }
        
        public static string RD_Caption_Air_mR {
            get {
                return ResourceManager.GetString("RD_Caption_Air_mR", resourceCulture);
            }
        }
        
        public static string RD_Caption_Glass {
            get {
                return ResourceManager.GetString("RD_Caption_Glass", resourceCulture);
            }
        }
        
        public static string RD_Caption_Glass_mR {
            get {
                return ResourceManager.GetString("RD_Caption_Glass_mR", resourceCulture);
            }
        }
        
        public static string RD_Caption_Oil {
            get {
                return ResourceManager.GetString("RD_Caption_Oil", resourceCulture);
            }
        }
        
        public static string RD_Caption_Oil_mR {
            get {
                return ResourceManager.GetString("RD_Caption_Oil_mR", resourceCulture);
            }
        }
        
        public static string RD_Caption_Water {
            get {
                return ResourceManager.GetString("RD_Caption_Water", resourceCulture);
            }
        }
        
        public static string RD_Caption_Water_mR {
            get {
                return ResourceManager.GetString("RD_Caption_Water_mR", resourceCulture);
            }
        }
        
        public static string ReminderDialog_BTN_Abort {
            get {
                return ResourceManager.GetString("ReminderDialog_BTN_Abort", resourceCulture);
            }
        }
        
        public static string ReminderDialog_BTN_Continue {
            get {
                return ResourceManager.GetString("ReminderDialog_BTN_Continue", resourceCulture);
            }
        }
        
        public static string Robot_MSG_RobotCommand {
            get {
                return ResourceManager.GetString("Robot_MSG_RobotCommand", resourceCulture);
            }
        }
        
        public static string Robot_MSG_Warning {
            get {
                return ResourceManager.GetString("Robot_MSG_Warning", resourceCulture);
            }
        }
        
        public static string Robot_StandardOutput {
            get {
                return ResourceManager.GetString("Robot_StandardOutput", resourceCulture);
            }
        }
        
        public static string SampleTab_CloseIncubatorLoader_ToolTip {
            get {
                return ResourceManager.GetString("SampleTab_CloseIncubatorLoader_ToolTip", resourceCulture);
            }
        }
        
        public static string SampleTab_CloseSampleLoader_ToolTip {
            get {
                return ResourceManager.GetString("SampleTab_CloseSampleLoader_ToolTip", resourceCulture);
            }
        }
        
        public static string SampleTab_GBX_Cointainer {
            get {
                return ResourceManager.GetString("SampleTab_GBX_Cointainer", resourceCulture);
            }
        }
        
        public static string SampleTab_GBX_VesselType {
            get {
                return ResourceManager.GetString("SampleTab_GBX_VesselType", resourceCulture);
            }
        }
        
        public static string SampleTab_OpenIncubatorLoader_ToolTip {
            get {
                return ResourceManager.GetString("SampleTab_OpenIncubatorLoader_ToolTip", resourceCulture);
            }
        }
        
        public static string SampleTab_OpenSampleLoader_ToolTip {
            get {
                return ResourceManager.GetString("SampleTab_OpenSampleLoader_ToolTip", resourceCulture);
            }
        }
        
        public static string ServiceHostManager_ExceptionUtil_Ex {
            get {
                return ResourceManager.GetString("ServiceHostManager_ExceptionUtil_Ex", resourceCulture);
            }
        }
        
        public static string ServiceHostManager_ExceptionUtil_IO {
            get {
                return ResourceManager.GetString("ServiceHostManager_ExceptionUtil_IO", resourceCulture);
            }
        }
        
        public static string SFT_Caption_Gate {
            get {
                return ResourceManager.GetString("SFT_Caption_Gate", resourceCulture);
            }
        }
        
        public static string SFT_Caption_LinkTree {
            get {
                return ResourceManager.GetString("SFT_Caption_LinkTree", resourceCulture);
            }
        }
        
        public static string SFT_Caption_PreviewLinkTree {
            get {
                return ResourceManager.GetString("SFT_Caption_PreviewLinkTree", resourceCulture);
            }
        }
        
        public static string SFT_Title_SFT {
            get {
                return ResourceManager.GetString("SFT_Title_SFT", resourceCulture);
            }
        }
        
        public static string SFV_BTN_RefreshData {
            get {
                return ResourceManager.GetString("SFV_BTN_RefreshData", resourceCulture);
            }
        }
        
        public static string SFV_Caption_ChartType {
            get {
                return ResourceManager.GetString("SFV_Caption_ChartType", resourceCulture);
            }
        }
        
        public static string SFV_Caption_LineWidth {
            get {
                return ResourceManager.GetString("SFV_Caption_LineWidth", resourceCulture);
            }
        }
        
        public static string SFV_Caption_MarkSize {
            get {
                return ResourceManager.GetString("SFV_Caption_MarkSize", resourceCulture);
            }
        }
        
        public static string SFV_Caption_MarkStyle {
            get {
                return ResourceManager.GetString("SFV_Caption_MarkStyle", resourceCulture);
            }
        }
        
        public static string SFV_ChangeDirectory_ToolTip {
            get {
                return ResourceManager.GetString("SFV_ChangeDirectory_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_CKBX_Answer {
            get {
                return ResourceManager.GetString("SFV_CKBX_Answer", resourceCulture);
            }
        }
        
        public static string SFV_CKBX_AutoGetData {
            get {
                return ResourceManager.GetString("SFV_CKBX_AutoGetData", resourceCulture);
            }
        }
        
        public static string SFV_CKBX_AutoSave {
            get {
                return ResourceManager.GetString("SFV_CKBX_AutoSave", resourceCulture);
            }
        }
        
        public static string SFV_CKBX_Data {
            get {
                return ResourceManager.GetString("SFV_CKBX_Data", resourceCulture);
            }
        }
        
        public static string SFV_CKBX_Fit {
            get {
                return ResourceManager.GetString("SFV_CKBX_Fit", resourceCulture);
            }
        }
        
        public static string SFV_CKBX_InitialValue {
            get {
                return ResourceManager.GetString("SFV_CKBX_InitialValue", resourceCulture);
            }
        }
        
        public static string SFV_DeleteAllFile_ToolTip {
            get {
                return ResourceManager.GetString("SFV_DeleteAllFile_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_GrpTitle_AFAnalysis {
            get {
                return ResourceManager.GetString("SFV_GrpTitle_AFAnalysis", resourceCulture);
            }
        }
        
        public static string SFV_Index_ToolTip {
            get {
                return ResourceManager.GetString("SFV_Index_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_LegendArea_ToolTip {
            get {
                return ResourceManager.GetString("SFV_LegendArea_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_LegendItem_ToolTip {
            get {
                return ResourceManager.GetString("SFV_LegendItem_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_OpenAWFolder_ToolTip {
            get {
                return ResourceManager.GetString("SFV_OpenAWFolder_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_PlotArea_ToolTip {
            get {
                return ResourceManager.GetString("SFV_PlotArea_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_StripLines_ToolTip {
            get {
                return ResourceManager.GetString("SFV_StripLines_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_TickMarks_ToolTip {
            get {
                return ResourceManager.GetString("SFV_TickMarks_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_Title_SFViewer {
            get {
                return ResourceManager.GetString("SFV_Title_SFViewer", resourceCulture);
            }
        }
        
        public static string SFV_Title_ToolTip {
            get {
                return ResourceManager.GetString("SFV_Title_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_X_ToolTip {
            get {
                return ResourceManager.GetString("SFV_X_ToolTip", resourceCulture);
            }
        }
        
        public static string SFV_Y_ToolTip {
            get {
                return ResourceManager.GetString("SFV_Y_ToolTip", resourceCulture);
            }
        }
        
        public static string SilaDeviceManager_AddLog_Data {
            get {
                return ResourceManager.GetString("SilaDeviceManager_AddLog_Data", resourceCulture);
            }
        }
        
        public static string SilaDeviceManager_AddLog_Message {
            get {
                return ResourceManager.GetString("SilaDeviceManager_AddLog_Message", resourceCulture);
            }
        }
        
        public static string SimultaneousSettingWindow_AcquisitionOrder {
            get {
                return ResourceManager.GetString("SimultaneousSettingWindow_AcquisitionOrder", resourceCulture);
            }
        }
        
        public static string SimultaneousSettingWindow_BrightField {
            get {
                return ResourceManager.GetString("SimultaneousSettingWindow_BrightField", resourceCulture);
            }
        }
        
        public static string SimultaneousSettingWindow_BrightField_ConfocalPath {
            get {
                return ResourceManager.GetString("SimultaneousSettingWindow_BrightField_ConfocalPath", resourceCulture);
            }
        }
        
        public static string SimultaneousSettingWindow_CEBrightField {
            get {
                return ResourceManager.GetString("SimultaneousSettingWindow_CEBrightField", resourceCulture);
            }
        }
        
        public static string SimultaneousSettingWindow_CEBrightField_ConfocalPath {
            get {
                return ResourceManager.GetString("SimultaneousSettingWindow_CEBrightField_ConfocalPath", resourceCulture);
            }
        }
        
        public static string SimultaneousSettingWindow_ConfocalFluorescence {
            get {
                return ResourceManager.GetString("SimultaneousSettingWindow_ConfocalFluorescence", resourceCulture);
            }
        }
        
        public static string SimultaneousSettingWindow_EpiFluorescence {
            get {
                return ResourceManager.GetString("SimultaneousSettingWindow_EpiFluorescence", resourceCulture);
            }
        }
        
        public static string SimultaneousSettingWindow_Mode {
            get {
                return ResourceManager.GetString("SimultaneousSettingWindow_Mode", resourceCulture);
            }
        }
        
        public static string SimultaneousSettingWindow_Title {
            get {
                return ResourceManager.GetString("SimultaneousSettingWindow_Title", resourceCulture);
            }
        }
        
        public static string SpeedSetting_Items_FastDefault {
            get {
                return ResourceManager.GetString("SpeedSetting_Items_FastDefault", resourceCulture);
            }
        }
        
        public static string SpeedSetting_Items_Slow {
            get {
                return ResourceManager.GetString("SpeedSetting_Items_Slow", resourceCulture);
            }
        }
        
        public static string SSPW_BTN_Clear {
            get {
                return ResourceManager.GetString("SSPW_BTN_Clear", resourceCulture);
            }
        }
        
        public static string SSPW_Caption_Special {
            get {
                return ResourceManager.GetString("SSPW_Caption_Special", resourceCulture);
            }
        }
        
        public static string SSPW_Title_SpecialSettingPerWells {
            get {
                return ResourceManager.GetString("SSPW_Title_SpecialSettingPerWells", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_DPIErr {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_DPIErr", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_DPIErrMSG1 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_DPIErrMSG1", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_DPIErrMSG2 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_DPIErrMSG2", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_DPIErrMSG3 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_DPIErrMSG3", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_EquipmentErr {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_EquipmentErr", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_EquipmentErrMSG1 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_EquipmentErrMSG1", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_EquipmentErrMSG2 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_EquipmentErrMSG2", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_EquipmentErrMSG3 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_EquipmentErrMSG3", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_InitializeAdminTool_ClearMSG1 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_InitializeAdminTool_ClearMSG1", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_InitializeAdminTool_ClearMSG2 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_InitializeAdminTool_ClearMSG2", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_InitializeAdminTool_UpdateMSG1 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_InitializeAdminTool_UpdateMSG1", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_InitializeAdminTool_UpdateMSG2 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_InitializeAdminTool_UpdateMSG2", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_InitializeAdminToolMSG1 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_InitializeAdminToolMSG1", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_InitializeAdminToolMSG11 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_InitializeAdminToolMSG11", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_InitializeAdminToolMSG2 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_InitializeAdminToolMSG2", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_InitializeAdminToolMSG21 {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_InitializeAdminToolMSG21", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_MaintenanceInformation {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_MaintenanceInformation", resourceCulture);
            }
        }
        
        public static string StartUp_Loader_MSG_MaintenanceInformationMSG {
            get {
                return ResourceManager.GetString("StartUp_Loader_MSG_MaintenanceInformationMSG", resourceCulture);
            }
        }
    }
}
