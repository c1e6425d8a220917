namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    public partial class Resources {
        
        /// <summary>
        /// Repeat {0} times
        /// </summary>
        public static string MAFWS_CKBX_S1 {
            get {
                return ResourceManager.GetString("MAFWS_CKBX_S1", resourceCulture);
            }
        }
        
        /// <summary>
        /// After the final measurement is completed, reset the autofocus wave shape to the initial value.
        /// </summary>
        public static string MAFWS_CKBX_S2 {
            get {
                return ResourceManager.GetString("MAFWS_CKBX_S2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete all auto focus wave shape files in the work folder
        /// </summary>
        public static string MAFWS_DeleteAllFile_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_DeleteAllFile_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Signal
        /// </summary>
        public static string MAFWS_GBX_Signal {
            get {
                return ResourceManager.GetString("MAFWS_GBX_Signal", resourceCulture);
            }
        }
        
        /// <summary>
        /// Z Motor
        /// </summary>
        public static string MAFWS_GBX_ZMoter {
            get {
                return ResourceManager.GetString("MAFWS_GBX_ZMoter", resourceCulture);
            }
        }
        
        /// <summary>
        /// AF wave shape
        /// </summary>
        public static string MAFWS_GraTitle_AFWave {
            get {
                return ResourceManager.GetString("MAFWS_GraTitle_AFWave", resourceCulture);
            }
        }
        
        /// <summary>
        /// Z motor
        /// </summary>
        public static string MAFWS_GrpAxis_Zmotor {
            get {
                return ResourceManager.GetString("MAFWS_GrpAxis_Zmotor", resourceCulture);
            }
        }
        
        /// <summary>
        /// Legend index. The value is displayed on the yellow background
        /// </summary>
        public static string MAFWS_Index_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_Index_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// WaveShape legend
        /// </summary>
        public static string MAFWS_LegendArea_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_LegendArea_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Squares in Legend are only visible when wave legend exists
        /// </summary>
        public static string MAFWS_LegendItem_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_LegendItem_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open the work folder.
        /// </summary>
        public static string MAFWS_OpenAWWorkFolder_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_OpenAWWorkFolder_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Graph area
        /// </summary>
        public static string MAFWS_PlottingArea_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_PlottingArea_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// ADU
        /// </summary>
        public static string MAFWS_RBTN_ADU {
            get {
                return ResourceManager.GetString("MAFWS_RBTN_ADU", resourceCulture);
            }
        }
        
        /// <summary>
        /// Pulse
        /// </summary>
        public static string MAFWS_RBTN_Pulse {
            get {
                return ResourceManager.GetString("MAFWS_RBTN_Pulse", resourceCulture);
            }
        }
        
        /// <summary>
        /// Voltage
        /// </summary>
        public static string MAFWS_RBTN_Volt {
            get {
                return ResourceManager.GetString("MAFWS_RBTN_Volt", resourceCulture);
            }
        }
        
        /// <summary>
        /// Vertical lines on the graph are only visible when the values are within the vertical range
        /// </summary>
        public static string MAFWS_StripLines_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_StripLines_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only line tick marks at horizontal axis major interdval are visible when the range is within the index range
        /// </summary>
        public static string MAFWS_TickMarks_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_TickMarks_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Measure AF wave shape
        /// </summary>
        public static string MAFWS_Title_MeasureAFWaveShape {
            get {
                return ResourceManager.GetString("MAFWS_Title_MeasureAFWaveShape", resourceCulture);
            }
        }
        
        /// <summary>
        /// WaveShape title
        /// </summary>
        public static string MAFWS_Title_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_Title_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// X-axis max and min values and interval. When X-axis is not visible, use mouse wheel to scroll wave shapes
        /// </summary>
        public static string MAFWS_X_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_X_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Y-axis max and min values and interval
        /// </summary>
        public static string MAFWS_Y_ToolTip {
            get {
                return ResourceManager.GetString("MAFWS_Y_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Offline
        /// </summary>
        public static string MAIN_CQ_OFFLINE {
            get {
                return ResourceManager.GetString("MAIN_CQ_OFFLINE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Online
        /// </summary>
        public static string MAIN_CQ_ONLINE {
            get {
                return ResourceManager.GetString("MAIN_CQ_ONLINE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Stitch Parameter
        /// </summary>
        public static string MakeTile_Caption_StitchParameter {
            get {
                return ResourceManager.GetString("MakeTile_Caption_StitchParameter", resourceCulture);
            }
        }
        
        /// <summary>
        /// Target Channel number
        /// </summary>
        public static string MakeTile_Caption_TargetChannelNumber {
            get {
                return ResourceManager.GetString("MakeTile_Caption_TargetChannelNumber", resourceCulture);
            }
        }
        
        /// <summary>
        /// Stitch
        /// </summary>
        public static string MakeTile_CKBX_Stitch {
            get {
                return ResourceManager.GetString("MakeTile_CKBX_Stitch", resourceCulture);
            }
        }
        
        /// <summary>
        /// File name of saved image
        /// </summary>
        public static string MakeTile_GBX_FileName {
            get {
                return ResourceManager.GetString("MakeTile_GBX_FileName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Output Option
        /// </summary>
        public static string MakeTile_GBX_OutputOption {
            get {
                return ResourceManager.GetString("MakeTile_GBX_OutputOption", resourceCulture);
            }
        }
        
        /// <summary>
        /// Position of target image
        /// </summary>
        public static string MakeTile_GBX_TargetImagePosition {
            get {
                return ResourceManager.GetString("MakeTile_GBX_TargetImagePosition", resourceCulture);
            }
        }
        
        /// <summary>
        /// All
        /// </summary>
        public static string MakeTile_RBTN_ALL {
            get {
                return ResourceManager.GetString("MakeTile_RBTN_ALL", resourceCulture);
            }
        }
        
        /// <summary>
        /// MIP
        /// </summary>
        public static string MakeTile_RBTN_MIP {
            get {
                return ResourceManager.GetString("MakeTile_RBTN_MIP", resourceCulture);
            }
        }
        
        /// <summary>
        /// MIP and SUM
        /// </summary>
        public static string MakeTile_RBTN_MIPandSUM {
            get {
                return ResourceManager.GetString("MakeTile_RBTN_MIPandSUM", resourceCulture);
            }
        }
        
        /// <summary>
        /// SUM
        /// </summary>
        public static string MakeTile_RBTN_SUM {
            get {
                return ResourceManager.GetString("MakeTile_RBTN_SUM", resourceCulture);
            }
        }
        
        /// <summary>
        /// Make tile image
        /// </summary>
        public static string MakeTile_Title_MakeTileImage {
            get {
                return ResourceManager.GetString("MakeTile_Title_MakeTileImage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cannot measurement data because captured image does not exist.Please select other measurement data.
        /// </summary>
        public static string MeasurementList_isOpenDataMSG1 {
            get {
                return ResourceManager.GetString("MeasurementList_isOpenDataMSG1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cannot measurement data because time lapse data does not exist.Please select other measurement data.
        /// </summary>
        public static string MeasurementList_isOpenDataMSG2 {
            get {
                return ResourceManager.GetString("MeasurementList_isOpenDataMSG2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cannot measurement data because Feature data does not exist.Please select other measurement data.
        /// </summary>
        public static string MeasurementList_isOpenDataMSG3 {
            get {
                return ResourceManager.GetString("MeasurementList_isOpenDataMSG3", resourceCulture);
            }
        }
        
        /// <summary>
        /// Debug
        /// </summary>
        public static string MENU_Debug {
            get {
                return ResourceManager.GetString("MENU_Debug", resourceCulture);
            }
        }
        
        /// <summary>
        /// Close
        /// </summary>
        public static string MENU_Debug_Close {
            get {
                return ResourceManager.GetString("MENU_Debug_Close", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open...
        /// </summary>
        public static string MENU_Debug_Open {
            get {
                return ResourceManager.GetString("MENU_Debug_Open", resourceCulture);
            }
        }
        
        /// <summary>
        /// Serial Port...
        /// </summary>
        public static string MENU_Debug_SerialPort {
            get {
                return ResourceManager.GetString("MENU_Debug_SerialPort", resourceCulture);
            }
        }
        
        /// <summary>
        /// Window
        /// </summary>
        public static string MENU_Debug_Window {
            get {
                return ResourceManager.GetString("MENU_Debug_Window", resourceCulture);
            }
        }
        
        /// <summary>
        /// File
        /// </summary>
        public static string MENU_FILE {
            get {
                return ResourceManager.GetString("MENU_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Exit
        /// </summary>
        public static string MENU_FILE_Exit {
            get {
                return ResourceManager.GetString("MENU_FILE_Exit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Load Measurement Protocol...
        /// </summary>
        public static string MENU_FILE_LoadMeasurementProtocol {
            get {
                return ResourceManager.GetString("MENU_FILE_LoadMeasurementProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open Target Search Protocol...
        /// </summary>
        public static string MENU_FILE_LoadTargetSearchProtocol {
            get {
                return ResourceManager.GetString("MENU_FILE_LoadTargetSearchProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open Measurement...
        /// </summary>
        public static string MENU_FILE_OpenMeasurement {
            get {
                return ResourceManager.GetString("MENU_FILE_OpenMeasurement", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save Measurement Protocol As...
        /// </summary>
        public static string MENU_FILE_SaveAsMeasurementProtocol {
            get {
                return ResourceManager.GetString("MENU_FILE_SaveAsMeasurementProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        /// Target Search Protocol As...
        /// </summary>
        public static string MENU_FILE_SaveAsTargetSearchProtocol {
            get {
                return ResourceManager.GetString("MENU_FILE_SaveAsTargetSearchProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save Contrast and Region View Setting...
        /// </summary>
        public static string MENU_FILE_SaveContrastAndRegionViewSetting {
            get {
                return ResourceManager.GetString("MENU_FILE_SaveContrastAndRegionViewSetting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save Measurement Protocol As Default
        /// </summary>
        public static string MENU_FILE_SaveMeasurementProtocolAsDefault {
            get {
                return ResourceManager.GetString("MENU_FILE_SaveMeasurementProtocolAsDefault", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save the current measurement protocol as default measurement protocol
        /// </summary>
        public static string MENU_FILE_SaveMeasurementProtocolAsDefault_ToolTip {
            get {
                return ResourceManager.GetString("MENU_FILE_SaveMeasurementProtocolAsDefault_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Help
        /// </summary>
        public static string MENU_HELP {
            get {
                return ResourceManager.GetString("MENU_HELP", resourceCulture);
            }
        }
        
        /// <summary>
        /// About CQ...
        /// </summary>
        public static string MENU_HELP_AboutCQV {
            get {
                return ResourceManager.GetString("MENU_HELP_AboutCQV", resourceCulture);
            }
        }
        
        /// <summary>
        /// Make System Analysis Report...
        /// </summary>
        public static string MENU_HELP_MakeSystemAnalysisReport {
            get {
                return ResourceManager.GetString("MENU_HELP_MakeSystemAnalysisReport", resourceCulture);
            }
        }
        
        /// <summary>
        /// Creating file for technical support
        /// </summary>
        public static string MENU_HELP_MakeSystemAnalysisReport_ToolTip {
            get {
                return ResourceManager.GetString("MENU_HELP_MakeSystemAnalysisReport_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Manual...
        /// </summary>
        public static string MENU_HELP_Manual {
            get {
                return ResourceManager.GetString("MENU_HELP_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Show License Agreement
        /// </summary>
        public static string MENU_HELP_ShowLicenseAgreement {
            get {
                return ResourceManager.GetString("MENU_HELP_ShowLicenseAgreement", resourceCulture);
            }
        }
        
        /// <summary>
        /// Maintenance
        /// </summary>
        public static string MENU_Maintenance {
            get {
                return ResourceManager.GetString("MENU_Maintenance", resourceCulture);
            }
        }
        
        /// <summary>
        /// Attachment Mode
        /// </summary>
        public static string MENU_Maintenance_AttachmentMode {
            get {
                return ResourceManager.GetString("MENU_Maintenance_AttachmentMode", resourceCulture);
            }
        }
        
        /// <summary>
        /// Batch Calibration...
        /// </summary>
        public static string MENU_Maintenance_BatchCalibration {
            get {
                return ResourceManager.GetString("MENU_Maintenance_BatchCalibration", resourceCulture);
            }
        }
        
        /// <summary>
        /// Batch Calibration with all magnification ratings.
        /// </summary>
        public static string MENU_Maintenance_BatchCalibration_ToolTip {
            get {
                return ResourceManager.GetString("MENU_Maintenance_BatchCalibration_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Center of slide...
        /// </summary>
        public static string MENU_Maintenance_CenterSlide {
            get {
                return ResourceManager.GetString("MENU_Maintenance_CenterSlide", resourceCulture);
            }
        }
        
        /// <summary>
        /// Chromatic Aberration...
        /// </summary>
        public static string MENU_Maintenance_ChromaticAcceration {
            get {
                return ResourceManager.GetString("MENU_Maintenance_ChromaticAcceration", resourceCulture);
            }
        }
        
        /// <summary>
        /// Execute chromatic aberration calibration.
        /// </summary>
        public static string MENU_Maintenance_ChromaticAcceration_ToolTip {
            get {
                return ResourceManager.GetString("MENU_Maintenance_ChromaticAcceration_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Connect...
        /// </summary>
        public static string MENU_Maintenance_Connect {
            get {
                return ResourceManager.GetString("MENU_Maintenance_Connect", resourceCulture);
            }
        }
        
        /// <summary>
        /// Dark Frame Acquisition...
        /// </summary>
        public static string MENU_Maintenance_DarkframeAcquisition {
            get {
                return ResourceManager.GetString("MENU_Maintenance_DarkframeAcquisition", resourceCulture);
            }
        }
        
        /// <summary>
        /// Acquire dark reference image of camera.
        /// </summary>
        public static string MENU_Maintenance_DarkframeAcquisition_ToolTip {
            get {
                return ResourceManager.GetString("MENU_Maintenance_DarkframeAcquisition_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Disconnect...
        /// </summary>
        public static string MENU_Maintenance_Disconnect {
            get {
                return ResourceManager.GetString("MENU_Maintenance_Disconnect", resourceCulture);
            }
        }
        
        /// <summary>
        /// Edit Parameters...
        /// </summary>
        public static string MENU_Maintenance_EditPrameter {
            get {
                return ResourceManager.GetString("MENU_Maintenance_EditPrameter", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open parameter file directory.
        /// </summary>
        public static string MENU_Maintenance_EditPrameter_ToolTip {
            get {
                return ResourceManager.GetString("MENU_Maintenance_EditPrameter_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Flat Field Calibration...
        /// </summary>
        public static string MENU_Maintenance_FlatFieleCalibration {
            get {
                return ResourceManager.GetString("MENU_Maintenance_FlatFieleCalibration", resourceCulture);
            }
        }
        
        /// <summary>
        /// Execute flat field calibration.
        /// </summary>
        public static string MENU_Maintenance_FlatFieleCalibration_ToolTip {
            get {
                return ResourceManager.GetString("MENU_Maintenance_FlatFieleCalibration_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Image Correction...
        /// </summary>
        public static string MENU_Maintenance_ImageCorrection {
            get {
                return ResourceManager.GetString("MENU_Maintenance_ImageCorrection", resourceCulture);
            }
        }
        
        /// <summary>
        /// Laser Exchange...
        /// </summary>
        public static string MENU_Maintenance_LaserExchange {
            get {
                return ResourceManager.GetString("MENU_Maintenance_LaserExchange", resourceCulture);
            }
        }
        
        /// <summary>
        /// Left dish...
        /// </summary>
        public static string MENU_Maintenance_LeftDish {
            get {
                return ResourceManager.GetString("MENU_Maintenance_LeftDish", resourceCulture);
            }
        }
        
        /// <summary>
        /// Log Viewer...
        /// </summary>
        public static string MENU_Maintenance_LogViewer {
            get {
                return ResourceManager.GetString("MENU_Maintenance_LogViewer", resourceCulture);
            }
        }
        
        /// <summary>
        /// Measure AF wave shape...
        /// </summary>
        public static string MENU_Maintenance_MeasureAFWaveShape {
            get {
                return ResourceManager.GetString("MENU_Maintenance_MeasureAFWaveShape", resourceCulture);
            }
        }
        
        /// <summary>
        /// Change to measurement site position.
        /// </summary>
        public static string MENU_Maintenance_MeasurementSite {
            get {
                return ResourceManager.GetString("MENU_Maintenance_MeasurementSite", resourceCulture);
            }
        }
        
        /// <summary>
        /// Right slide...
        /// </summary>
        public static string MENU_Maintenance_RightSlide {
            get {
                return ResourceManager.GetString("MENU_Maintenance_RightSlide", resourceCulture);
            }
        }
        
        /// <summary>
        /// Serial Communacation Tool...
        /// </summary>
        public static string MENU_Maintenance_SerialComTool {
            get {
                return ResourceManager.GetString("MENU_Maintenance_SerialComTool", resourceCulture);
            }
        }
        
        /// <summary>
        /// Serial Communication Tool(GM) ...
        /// </summary>
        public static string MENU_Maintenance_SerialComToolGM {
            get {
                return ResourceManager.GetString("MENU_Maintenance_SerialComToolGM", resourceCulture);
            }
        }
        
        /// <summary>
        /// Set Targets of current Area...
        /// </summary>
        public static string MENU_Maintenance_SetTargetsOfCurrentArea {
            get {
                return ResourceManager.GetString("MENU_Maintenance_SetTargetsOfCurrentArea", resourceCulture);
            }
        }
        
        /// <summary>
        /// Focus Calibration Data Viewer...
        /// </summary>
        public static string MENU_Maintenance_SFViewer {
            get {
                return ResourceManager.GetString("MENU_Maintenance_SFViewer", resourceCulture);
            }
        }
        
        /// <summary>
        /// Tip Detect Execute...
        /// </summary>
        public static string MENU_Maintenance_TipDetectExecute {
            get {
                return ResourceManager.GetString("MENU_Maintenance_TipDetectExecute", resourceCulture);
            }
        }
        
        /// <summary>
        /// Tip Detect Result...
        /// </summary>
        public static string MENU_Maintenance_TipDetectResult {
            get {
                return ResourceManager.GetString("MENU_Maintenance_TipDetectResult", resourceCulture);
            }
        }
        
        /// <summary>
        /// XY stage center lens Z origin adjustment...
        /// </summary>
        public static string MENU_Maintenance_XYStageCenterLensZOriginAdjustment {
            get {
                return ResourceManager.GetString("MENU_Maintenance_XYStageCenterLensZOriginAdjustment", resourceCulture);
            }
        }
        
        /// <summary>
        /// Execute XY stage center lens Z origin adjustment.
        /// </summary>
        public static string MENU_Maintenance_XYStageCenterLensZOriginAdjustment_ToolTip {
            get {
                return ResourceManager.GetString("MENU_Maintenance_XYStageCenterLensZOriginAdjustment_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// Options
        /// </summary>
        public static string MENU_OPTION {
            get {
                return ResourceManager.GetString("MENU_OPTION", resourceCulture);
            }
        }
        
        /// <summary>
        /// Activation Setting...
        /// </summary>
        public static string MENU_OPTION_ActivationSetting {
            get {
                return ResourceManager.GetString("MENU_OPTION_ActivationSetting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Channel Setting...
        /// </summary>
        public static string MENU_OPTION_ChannelSetting {
            get {
                return ResourceManager.GetString("MENU_OPTION_ChannelSetting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Run As External Control
        /// </summary>
        public static string MENU_OPTION_RunAsExternalControl {
            get {
                return ResourceManager.GetString("MENU_OPTION_RunAsExternalControl", resourceCulture);
            }
        }
        
        /// <summary>
        /// Search First
        /// </summary>
        public static string MENU_OPTION_SearchFirst {
            get {
                return ResourceManager.GetString("MENU_OPTION_SearchFirst", resourceCulture);
            }
        }
        
        /// <summary>
        /// Self-Diagnosis...
        /// </summary>
        public static string MENU_OPTION_SelfDiagnosis {
            get {
                return ResourceManager.GetString("MENU_OPTION_SelfDiagnosis", resourceCulture);
            }
        }
        
        /// <summary>
        /// Simultaneous Setting...
        /// </summary>
        public static string MENU_OPTION_SimultaneousSetting {
            get {
                return ResourceManager.GetString("MENU_OPTION_SimultaneousSetting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Trimming Parameter...
        /// </summary>
        public static string MENU_OPTION_TrimmingParameter {
            get {
                return ResourceManager.GetString("MENU_OPTION_TrimmingParameter", resourceCulture);
            }
        }
        
        /// <summary>
        /// User Setting...
        /// </summary>
        public static string MENU_OPTION_UserSetting {
            get {
                return ResourceManager.GetString("MENU_OPTION_UserSetting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Compress output TIFF
        /// </summary>
        public static string MENU_OPTION_UserSetting_CompressOutputTiff {
            get {
                return ResourceManager.GetString("MENU_OPTION_UserSetting_CompressOutputTiff", resourceCulture);
            }
        }
        
        /// <summary>
        /// Folder structure
        /// </summary>
        public static string MENU_OPTION_UserSetting_FolderStructure {
            get {
                return ResourceManager.GetString("MENU_OPTION_UserSetting_FolderStructure", resourceCulture);
            }
        }
        
        /// <summary>
        /// Output format (CellVoyager format)
        /// </summary>
        public static string MENU_OPTION_UserSetting_OutputCVFormat {
            get {
                return ResourceManager.GetString("MENU_OPTION_UserSetting_OutputCVFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// Select Language
        /// </summary>
        public static string MENU_OPTION_UserSetting_SelectLanguage {
            get {
                return ResourceManager.GetString("MENU_OPTION_UserSetting_SelectLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Selecting the language Restart the Cell Voyager application for effective
        /// </summary>
        public static string MENU_OPTION_UserSetting_SelectLanguage_ToolTip {
            get {
                return ResourceManager.GetString("MENU_OPTION_UserSetting_SelectLanguage_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        /// User setting
        /// </summary>
        public static string MENU_OPTION_UserSetting_TITLE {
            get {
                return ResourceManager.GetString("MENU_OPTION_UserSetting_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Color
        /// </summary>
        public static string MENU_Tool_Color {
            get {
                return ResourceManager.GetString("MENU_Tool_Color", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete
        /// </summary>
        public static string MENU_Tool_Delete {
            get {
                return ResourceManager.GetString("MENU_Tool_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        /// Font
        /// </summary>
        public static string MENU_Tool_Font {
            get {
                return ResourceManager.GetString("MENU_Tool_Font", resourceCulture);
            }
        }
        
        /// <summary>
        /// Hide Milli-second
        /// </summary>
        public static string MENU_Tool_HideMillisecond {
            get {
                return ResourceManager.GetString("MENU_Tool_HideMillisecond", resourceCulture);
            }
        }
        
        /// <summary>
        /// Show Milli-second
        /// </summary>
        public static string MENU_Tool_ShowMillisecond {
            get {
                return ResourceManager.GetString("MENU_Tool_ShowMillisecond", resourceCulture);
            }
        }
        
        /// <summary>
        /// View
        /// </summary>
        public static string MENU_VIEW {
            get {
                return ResourceManager.GetString("MENU_VIEW", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cell Sampler Information
        /// </summary>
        public static string MENU_VIEW_Cell_SamplerInformation {
            get {
                return ResourceManager.GetString("MENU_VIEW_Cell_SamplerInformation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cell Sampler
        /// </summary>
        public static string MENU_VIEW_CellSampler {
            get {
                return ResourceManager.GetString("MENU_VIEW_CellSampler", resourceCulture);
            }
        }
        
        /// <summary>
        /// Feature Table
        /// </summary>
        public static string MENU_VIEW_FeatureTable {
            get {
                return ResourceManager.GetString("MENU_VIEW_FeatureTable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Threshold Chart
        /// </summary>
        public static string MENU_VIEW_GateChart {
            get {
                return ResourceManager.GetString("MENU_VIEW_GateChart", resourceCulture);
            }
        }
        
        /// <summary>
        /// Threshold Table
        /// </summary>
        public static string MENU_VIEW_GateTable {
            get {
                return ResourceManager.GetString("MENU_VIEW_GateTable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Image
        /// </summary>
        public static string MENU_VIEW_ImageViewer {
            get {
                return ResourceManager.GetString("MENU_VIEW_ImageViewer", resourceCulture);
            }
        }
        
        /// <summary>
        /// Information
        /// </summary>
        public static string MENU_VIEW_Information {
            get {
                return ResourceManager.GetString("MENU_VIEW_Information", resourceCulture);
            }
        }
        
        /// <summary>
        /// Map
        /// </summary>
        public static string MENU_VIEW_Map {
            get {
                return ResourceManager.GetString("MENU_VIEW_Map", resourceCulture);
            }
        }
        
        /// <summary>
        /// Thumbnail 1
        /// </summary>
        public static string MENU_VIEW_ThumbnailChart1 {
            get {
                return ResourceManager.GetString("MENU_VIEW_ThumbnailChart1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Thumbnail 2
        /// </summary>
        public static string MENU_VIEW_ThumbnailChart2 {
            get {
                return ResourceManager.GetString("MENU_VIEW_ThumbnailChart2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Thumbnail 3
        /// </summary>
        public static string MENU_VIEW_ThumbnailChart3 {
            get {
                return ResourceManager.GetString("MENU_VIEW_ThumbnailChart3", resourceCulture);
            }
        }
        
        /// <summary>
        /// Well Table
        /// </summary>
        public static string MENU_VIEW_WellTable {
            get {
                return ResourceManager.GetString("MENU_VIEW_WellTable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Setting Z-axis range to bottom
        /// </summary>
        public static string MENU_Viewer_SetZRangeBottom {
            get {
                return ResourceManager.GetString("MENU_Viewer_SetZRangeBottom", resourceCulture);
            }
        }
        
        /// <summary>
        /// Setting Z-axis range to center
        /// </summary>
        public static string MENU_Viewer_SetZRangeCenter {
            get {
                return ResourceManager.GetString("MENU_Viewer_SetZRangeCenter", resourceCulture);
            }
        }
        
        /// <summary>
        /// Setting Z-axis range to top
        /// </summary>
        public static string MENU_Viewer_SetZRangeTop {
            get {
                return ResourceManager.GetString("MENU_Viewer_SetZRangeTop", resourceCulture);
            }
        }
        
        /// <summary>
        /// Activation Expired
        /// </summary>
        public static string MSG_Activation_IsExpired {
            get {
                return ResourceManager.GetString("MSG_Activation_IsExpired", resourceCulture);
            }
        }
        
        /// <summary>
        /// This application will no longer work. Please contact to your local representative for license.
        /// </summary>
        public static string MSG_Activation_IsExpiredMSG {
            get {
                return ResourceManager.GetString("MSG_Activation_IsExpiredMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Activation Locked
        /// </summary>
        public static string MSG_Activation_Locked {
            get {
                return ResourceManager.GetString("MSG_Activation_Locked", resourceCulture);
            }
        }
        
        /// <summary>
        /// The license is locked. Please contact to your local representative for license.
        /// </summary>
        public static string MSG_Activation_LockedMSG {
            get {
                return ResourceManager.GetString("MSG_Activation_LockedMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Removal Protection Error
        /// </summary>
        public static string MSG_Activation_RemoveError {
            get {
                return ResourceManager.GetString("MSG_Activation_RemoveError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Failed to recognize the data extraction software. Make sure to attach it and re-try removal.
        /// </summary>
        public static string MSG_Activation_RemoveErrorMSG {
            get {
                return ResourceManager.GetString("MSG_Activation_RemoveErrorMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reminding Before Expiration
        /// </summary>
        public static string MSG_Activation_WillBeExpired {
            get {
                return ResourceManager.GetString("MSG_Activation_WillBeExpired", resourceCulture);
            }
        }
        
        /// <summary>
        /// The license will be expired shortly. Please contact to your local representative for license renewal.
        /// </summary>
        public static string MSG_Activation_WillBeExpiredMSG {
            get {
                return ResourceManager.GetString("MSG_Activation_WillBeExpiredMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Analyses Access Error
        /// </summary>
        public static string MSG_Analyses_AccessError {
            get {
                return ResourceManager.GetString("MSG_Analyses_AccessError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cannot excute analysis because some of captured image does not exist.
        /// Please check the Files location of captured image's detail information.
        /// </summary>
        public static string MSG_Analyses_ReadError {
            get {
                return ResourceManager.GetString("MSG_Analyses_ReadError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cannot output because measurement target well does not exist
        /// </summary>
        public static string MSG_AnalysisDataExport_CheckTargetWellMSG {
            get {
                return ResourceManager.GetString("MSG_AnalysisDataExport_CheckTargetWellMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Select at least one time point to be analyzed
        /// </summary>
        public static string MSG_AnalysisDataExport_CheckTimePointMSG {
            get {
                return ResourceManager.GetString("MSG_AnalysisDataExport_CheckTimePointMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete Item
        /// </summary>
        public static string MSG_AnalysisProtocolLoader_Delete {
            get {
                return ResourceManager.GetString("MSG_AnalysisProtocolLoader_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        /// Do you want to delete selected Analysis Protocol(s)? (File Name: {0})
        /// </summary>
        public static string MSG_AnalysisProtocolLoader_DeleteProtocol {
            get {
                return ResourceManager.GetString("MSG_AnalysisProtocolLoader_DeleteProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        /// Do you want to delete selected Analysis Protocol(s)? (File Name: {0}..., +{1}items)
        /// </summary>
        public static string MSG_AnalysisProtocolLoader_DeleteProtocols {
            get {
                return ResourceManager.GetString("MSG_AnalysisProtocolLoader_DeleteProtocols", resourceCulture);
            }
        }
        
        /// <summary>
        /// Analysis Protocol Error
        /// </summary>
        public static string MSG_AnalysisProtocolLoader_Error {
            get {
                return ResourceManager.GetString("MSG_AnalysisProtocolLoader_Error", resourceCulture);
            }
        }
        
        /// <summary>
        /// Analysis Protocol(s) has been corrupted. Analysis Protocol(s) will be back default file.
        /// </summary>
        public static string MSG_AnalysisProtocolLoader_ErrorMSG {
            get {
                return ResourceManager.GetString("MSG_AnalysisProtocolLoader_ErrorMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Analysis Protocol already exists. Do you want to replace it?
        /// </summary>
        public static string MSG_AnalysisProtocolView_AlreadyExists {
            get {
                return ResourceManager.GetString("MSG_AnalysisProtocolView_AlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// You are editing Analysis Protocol.
        /// </summary>
        public static string MSG_AnalysisProtocolView_EditingAnalysisProtocol {
            get {
                return ResourceManager.GetString("MSG_AnalysisProtocolView_EditingAnalysisProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        /// Please perform the chromatic aberration calibration first.
        /// </summary>
        public static string MSG_BatchCalibrationCommand {
            get {
                return ResourceManager.GetString("MSG_BatchCalibrationCommand", resourceCulture);
            }
        }
        
        /// <summary>
        /// Load Affine Information
        /// </summary>
        public static string MSG_CalibrationCommand_AffineParam {
            get {
                return ResourceManager.GetString("MSG_CalibrationCommand_AffineParam", resourceCulture);
            }
        }
        
        /// <summary>
        /// Affine information can not be used.
        /// </summary>
        public static string MSG_CalibrationCommand_AffineParam_cantUseMSG {
            get {
                return ResourceManager.GetString("MSG_CalibrationCommand_AffineParam_cantUseMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Please adjust the Camera-Z position
        /// </summary>
        public static string MSG_CalibrationCommand_AffineParam_ChMSG1 {
            get {
                return ResourceManager.GetString("MSG_CalibrationCommand_AffineParam_ChMSG1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Do you want to acquire an affine parameter?
        /// </summary>
        public static string MSG_CalibrationCommand_AffineParam_ChMSG2 {
            get {
                return ResourceManager.GetString("MSG_CalibrationCommand_AffineParam_ChMSG2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Please acquire the dark frame first.
        /// </summary>
        public static string MSG_CalibrationCommand_AffineParam_DarkMSG1 {
            get {
                return ResourceManager.GetString("MSG_CalibrationCommand_AffineParam_DarkMSG1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Do you want to continue?
        /// </summary>
        public static string MSG_CalibrationCommand_AffineParam_DarkMSG2 {
            get {
                return ResourceManager.GetString("MSG_CalibrationCommand_AffineParam_DarkMSG2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Is a dark frame need to be acquired?
        /// </summary>
        public static string MSG_CalibrationCommand_DarkFrameMSG1 {
            get {
                return ResourceManager.GetString("MSG_CalibrationCommand_DarkFrameMSG1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Do you want to acquire a dark frame?
        /// </summary>
        public static string MSG_CalibrationCommand_DarkFrameMSG2 {
            get {
                return ResourceManager.GetString("MSG_CalibrationCommand_DarkFrameMSG2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Please perform the chromatic aberration calibration first.
        /// </summary>
        public static string MSG_CalibrationCommand_FlatField {
            get {
                return ResourceManager.GetString("MSG_CalibrationCommand_FlatField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Camera Connection
        /// </summary>
        public static string MSG_CameraAssign_Connect {
            get {
                return ResourceManager.GetString("MSG_CameraAssign_Connect", resourceCulture);
            }
        }
        
        /// <summary>
        /// Would you like to attempt to connect to a camera?
        /// </summary>
        public static string MSG_CameraAssign_ConnectMSG {
            get {
                return ResourceManager.GetString("MSG_CameraAssign_ConnectMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Camera Not Found
        /// </summary>
        public static string MSG_CameraAssign_noCamCH {
            get {
                return ResourceManager.GetString("MSG_CameraAssign_noCamCH", resourceCulture);
            }
        }
        
        /// <summary>
        /// Camera is not connected.
        /// </summary>
        public static string MSG_CameraAssign_noCamChMSG {
            get {
                return ResourceManager.GetString("MSG_CameraAssign_noCamChMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Select Camera
        /// </summary>
        public static string MSG_CameraAssign_noCamMSG {
            get {
                return ResourceManager.GetString("MSG_CameraAssign_noCamMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// No camera assigned
        /// </summary>
        public static string MSG_CameraAssign_NotExist {
            get {
                return ResourceManager.GetString("MSG_CameraAssign_NotExist", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cell Samples Access Error
        /// </summary>
        public static string MSG_CellSamples_AccessError {
            get {
                return ResourceManager.GetString("MSG_CellSamples_AccessError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cannot excute cell sampler because some of captured image does not exist.
        /// Please check the Files location of captured image's detail information.
        /// </summary>
        public static string MSG_CellSamples_ReadError {
            get {
                return ResourceManager.GetString("MSG_CellSamples_ReadError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Now searching.
        /// </summary>
        public static string MSG_CellSearch {
            get {
                return ResourceManager.GetString("MSG_CellSearch", resourceCulture);
            }
        }
        
        /// <summary>
        /// The cell search was canceled due to the sampling check.
        /// </summary>
        public static string MSG_CellSearch_CanceldByChCheck {
            get {
                return ResourceManager.GetString("MSG_CellSearch_CanceldByChCheck", resourceCulture);
            }
        }
        
        /// <summary>
        /// The cell search has been canceled because the magnification of the objective lens has been changed.
        /// Changed objective lens: {0}
        /// </summary>
        public static string MSG_CellSearch_CanceldByObjectiveLens {
            get {
                return ResourceManager.GetString("MSG_CellSearch_CanceldByObjectiveLens", resourceCulture);
            }
        }
        
        /// <summary>
        /// The cell search has been canceled.
        /// </summary>
        public static string MSG_CellSearch_Canceled {
            get {
                return ResourceManager.GetString("MSG_CellSearch_Canceled", resourceCulture);
            }
        }
        
        /// <summary>
        /// Channel settings have been changed.
        /// Search(s) have been canceled due to changes in channel settings.
        /// </summary>
        public static string MSG_CellSearch_ChChanged {
            get {
                return ResourceManager.GetString("MSG_CellSearch_ChChanged", resourceCulture);
            }
        }
        
        /// <summary>
        /// The cell search has been finished.
        /// </summary>
        public static string MSG_CellSearch_Completed {
            get {
                return ResourceManager.GetString("MSG_CellSearch_Completed", resourceCulture);
            }
        }
        
        /// <summary>
        /// @MagNo@x
        /// </summary>
        public static string MSG_CellSearch_ObjectiveLens {
            get {
                return ResourceManager.GetString("MSG_CellSearch_ObjectiveLens", resourceCulture);
            }
        }
        
        /// <summary>
        /// Preparing for the cell search.
        /// </summary>
        public static string MSG_CellSearch_PreparingForCellSearch {
            get {
                return ResourceManager.GetString("MSG_CellSearch_PreparingForCellSearch", resourceCulture);
            }
        }
        
        /// <summary>
        /// Channel reception
        /// </summary>
        public static string MSG_ChannelAcqusition_ChannelRec {
            get {
                return ResourceManager.GetString("MSG_ChannelAcqusition_ChannelRec", resourceCulture);
            }
        }
        
        /// <summary>
        /// There is no more channel.
        /// </summary>
        public static string MSG_ChannelAcqusition_ChannelRecMSG {
            get {
                return ResourceManager.GetString("MSG_ChannelAcqusition_ChannelRecMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Information
        /// </summary>
        public static string MSG_ChannelAcqusition_Information {
            get {
                return ResourceManager.GetString("MSG_ChannelAcqusition_Information", resourceCulture);
            }
        }
        
        /// <summary>
        /// Please start a time lapse measurement while the channel settings is available.
        /// </summary>
        public static string MSG_ChannelAcqusition_InformationMSG {
            get {
                return ResourceManager.GetString("MSG_ChannelAcqusition_InformationMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Please adjust the Camera-Z position
        /// </summary>
        public static string MSG_ChannelAcqusition_Zslice {
            get {
                return ResourceManager.GetString("MSG_ChannelAcqusition_Zslice", resourceCulture);
            }
        }
        
        /// <summary>
        /// Do you want to record the Z position?
        /// </summary>
        public static string MSG_ChannelAcqusition_ZsliceMSG {
            get {
                return ResourceManager.GetString("MSG_ChannelAcqusition_ZsliceMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Set the range of Z-stacking
        /// </summary>
        public static string MSG_ChannelAcqusition_Zstacking {
            get {
                return ResourceManager.GetString("MSG_ChannelAcqusition_Zstacking", resourceCulture);
            }
        }
        
        /// <summary>
        /// Color all channel on the channel list.
        /// Do you want to set Z-stacking range to the one as set on above channel?
        /// </summary>
        public static string MSG_ChannelAcqusition_ZstackingMSG {
            get {
                return ResourceManager.GetString("MSG_ChannelAcqusition_ZstackingMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete Preset File
        /// </summary>
        public static string MSG_ChannelPreset_DeletePresetFile {
            get {
                return ResourceManager.GetString("MSG_ChannelPreset_DeletePresetFile", resourceCulture);
            }
        }
        
        /// <summary>
        /// Do you want to delete the {0}?
        /// </summary>
        public static string MSG_ChannelPreset_DeletePresetFileMSG {
            get {
                return ResourceManager.GetString("MSG_ChannelPreset_DeletePresetFileMSG", resourceCulture);
            }
        }
        
        /// <summary>
        /// File name already exists. Allow file overwrite?
        /// </summary>
        public static string MSG_ChannelSetting_AlreadyExists {
            get {
                return ResourceManager.GetString("MSG_ChannelSetting_AlreadyExists", resourceCulture);
            }
        }
    }
}
