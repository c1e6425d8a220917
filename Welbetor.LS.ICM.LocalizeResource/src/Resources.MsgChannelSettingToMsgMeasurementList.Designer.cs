namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    public partial class Resources {
        
        public static string MSG_ChannelSetting_CheckLamp {
            get {
                return ResourceManager.GetString("MSG_ChannelSetting_CheckLamp", resourceCulture);
            }
        }
        
        public static string MSG_ChannelSetting_CheckLaser {
            get {
                return ResourceManager.GetString("MSG_ChannelSetting_CheckLaser", resourceCulture);
            }
        }
        
        public static string MSG_ChannelSetting_WarnImageMethod {
            get {
                return ResourceManager.GetString("MSG_ChannelSetting_WarnImageMethod", resourceCulture);
            }
        }
        
        public static string MSG_ChannelSetting_WarnImageMethodMSG {
            get {
                return ResourceManager.GetString("MSG_ChannelSetting_WarnImageMethodMSG", resourceCulture);
            }
        }
        
        public static string MSG_CommandDefine_AnalysisProtocolError {
            get {
                return ResourceManager.GetString("MSG_CommandDefine_AnalysisProtocolError", resourceCulture);
            }
        }
        
        public static string MSG_CommandDefine_APFSettingOrPAError {
            get {
                return ResourceManager.GetString("MSG_CommandDefine_APFSettingOrPAError", resourceCulture);
            }
        }
        
        public static string MSG_CommandDefine_FailedValidation {
            get {
                return ResourceManager.GetString("MSG_CommandDefine_FailedValidation", resourceCulture);
            }
        }
        
        public static string MSG_CommandDefine_FastTimelapseLimitError {
            get {
                return ResourceManager.GetString("MSG_CommandDefine_FastTimelapseLimitError", resourceCulture);
            }
        }
        
        public static string MSG_CommandDefine_SaveFolderError {
            get {
                return ResourceManager.GetString("MSG_CommandDefine_SaveFolderError", resourceCulture);
            }
        }
        
        public static string MSG_CommandDefine_ZAnalysisType_Warning {
            get {
                return ResourceManager.GetString("MSG_CommandDefine_ZAnalysisType_Warning", resourceCulture);
            }
        }
        
        public static string MSG_CommandDefine_ZAnalysisType_WarningMSG1 {
            get {
                return ResourceManager.GetString("MSG_CommandDefine_ZAnalysisType_WarningMSG1", resourceCulture);
            }
        }
        
        public static string MSG_CommandDefine_ZAnalysisType_WarningMSG2 {
            get {
                return ResourceManager.GetString("MSG_CommandDefine_ZAnalysisType_WarningMSG2", resourceCulture);
            }
        }
        
        public static string MSG_Commands_AnalysisProtocolError {
            get {
                return ResourceManager.GetString("MSG_Commands_AnalysisProtocolError", resourceCulture);
            }
        }
        
        public static string MSG_Commands_APFSettingOrPAError {
            get {
                return ResourceManager.GetString("MSG_Commands_APFSettingOrPAError", resourceCulture);
            }
        }
        
        public static string MSG_Commands_FaliedValidation {
            get {
                return ResourceManager.GetString("MSG_Commands_FaliedValidation", resourceCulture);
            }
        }
        
        public static string MSG_Commands_HardwareInfomation {
            get {
                return ResourceManager.GetString("MSG_Commands_HardwareInfomation", resourceCulture);
            }
        }
        
        public static string MSG_Commands_LaserEnhancement {
            get {
                return ResourceManager.GetString("MSG_Commands_LaserEnhancement", resourceCulture);
            }
        }
        
        public static string MSG_Commands_LensMaintenance {
            get {
                return ResourceManager.GetString("MSG_Commands_LensMaintenance", resourceCulture);
            }
        }
        
        public static string MSG_Commands_LensMaintenance_CloseCover {
            get {
                return ResourceManager.GetString("MSG_Commands_LensMaintenance_CloseCover", resourceCulture);
            }
        }
        
        public static string MSG_Commands_ReadCurrentOL {
            get {
                return ResourceManager.GetString("MSG_Commands_ReadCurrentOL", resourceCulture);
            }
        }
        
        public static string MSG_Commands_ReadCurrentOLMSG1 {
            get {
                return ResourceManager.GetString("MSG_Commands_ReadCurrentOLMSG1", resourceCulture);
            }
        }
        
        public static string MSG_Commands_ReadCurrentOLMSG2 {
            get {
                return ResourceManager.GetString("MSG_Commands_ReadCurrentOLMSG2", resourceCulture);
            }
        }
        
        public static string MSG_Commands_SaveFolderError {
            get {
                return ResourceManager.GetString("MSG_Commands_SaveFolderError", resourceCulture);
            }
        }
        
        public static string MSG_Commands2_AnalysisProtocolError {
            get {
                return ResourceManager.GetString("MSG_Commands2_AnalysisProtocolError", resourceCulture);
            }
        }
        
        public static string MSG_Commands2_FailedAnalysis {
            get {
                return ResourceManager.GetString("MSG_Commands2_FailedAnalysis", resourceCulture);
            }
        }
        
        public static string MSG_Commands2_FalidValidation {
            get {
                return ResourceManager.GetString("MSG_Commands2_FalidValidation", resourceCulture);
            }
        }
        
        public static string MSG_ComPortChecker {
            get {
                return ResourceManager.GetString("MSG_ComPortChecker", resourceCulture);
            }
        }
        
        public static string MSG_ComPortChecker_CheckSerialConnection {
            get {
                return ResourceManager.GetString("MSG_ComPortChecker_CheckSerialConnection", resourceCulture);
            }
        }
        
        public static string MSG_ComPortChecker_FailedToConnect {
            get {
                return ResourceManager.GetString("MSG_ComPortChecker_FailedToConnect", resourceCulture);
            }
        }
        
        public static string MSG_ConnectManager_InitializingError {
            get {
                return ResourceManager.GetString("MSG_ConnectManager_InitializingError", resourceCulture);
            }
        }
        
        public static string MSG_ConnectManager_InitializingErrorMSG {
            get {
                return ResourceManager.GetString("MSG_ConnectManager_InitializingErrorMSG", resourceCulture);
            }
        }
        
        public static string MSG_ConnectManager_InitializingSoftware {
            get {
                return ResourceManager.GetString("MSG_ConnectManager_InitializingSoftware", resourceCulture);
            }
        }
        
        public static string MSG_CVPP_cannnotAccessWithCPMSG1 {
            get {
                return ResourceManager.GetString("MSG_CVPP_cannnotAccessWithCPMSG1", resourceCulture);
            }
        }
        
        public static string MSG_CVPP_cannnotAccessWithCPMSG2 {
            get {
                return ResourceManager.GetString("MSG_CVPP_cannnotAccessWithCPMSG2", resourceCulture);
            }
        }
        
        public static string MSG_DarkFrameAcquisition {
            get {
                return ResourceManager.GetString("MSG_DarkFrameAcquisition", resourceCulture);
            }
        }
        
        public static string MSG_DebugWindow_CTRLONTest {
            get {
                return ResourceManager.GetString("MSG_DebugWindow_CTRLONTest", resourceCulture);
            }
        }
        
        public static string MSG_DebugWindow_CTRLONTestMSG {
            get {
                return ResourceManager.GetString("MSG_DebugWindow_CTRLONTestMSG", resourceCulture);
            }
        }
        
        public static string MSG_DebugWindow_CTRLONTestMSG_Finish {
            get {
                return ResourceManager.GetString("MSG_DebugWindow_CTRLONTestMSG_Finish", resourceCulture);
            }
        }
        
        public static string MSG_DebugWindow_Selected {
            get {
                return ResourceManager.GetString("MSG_DebugWindow_Selected", resourceCulture);
            }
        }
        
        public static string MSG_DeleteConfirmation {
            get {
                return ResourceManager.GetString("MSG_DeleteConfirmation", resourceCulture);
            }
        }
        
        public static string MSG_DeleteProtocolFile {
            get {
                return ResourceManager.GetString("MSG_DeleteProtocolFile", resourceCulture);
            }
        }
        
        public static string MSG_DeleteProtocolFileMSG {
            get {
                return ResourceManager.GetString("MSG_DeleteProtocolFileMSG", resourceCulture);
            }
        }
        
        public static string MSG_DeleteSubData_FolderMSG1a {
            get {
                return ResourceManager.GetString("MSG_DeleteSubData_FolderMSG1a", resourceCulture);
            }
        }
        
        public static string MSG_DeleteSubData_FolderMSG1b {
            get {
                return ResourceManager.GetString("MSG_DeleteSubData_FolderMSG1b", resourceCulture);
            }
        }
        
        public static string MSG_DeleteSubData_FolderMSG2 {
            get {
                return ResourceManager.GetString("MSG_DeleteSubData_FolderMSG2", resourceCulture);
            }
        }
        
        public static string MSG_DeleteSubTaskMSG2 {
            get {
                return ResourceManager.GetString("MSG_DeleteSubTaskMSG2", resourceCulture);
            }
        }
        
        public static string MSG_Dock_SaveLayoutError {
            get {
                return ResourceManager.GetString("MSG_Dock_SaveLayoutError", resourceCulture);
            }
        }
        
        public static string MSG_Dock_SaveLayoutErrorMSG {
            get {
                return ResourceManager.GetString("MSG_Dock_SaveLayoutErrorMSG", resourceCulture);
            }
        }
        
        public static string MSG_EditObjectDetectList_DeleteObj {
            get {
                return ResourceManager.GetString("MSG_EditObjectDetectList_DeleteObj", resourceCulture);
            }
        }
        
        public static string MSG_EditObjectLink_DeleteNode {
            get {
                return ResourceManager.GetString("MSG_EditObjectLink_DeleteNode", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatus_DoorMSG1 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatus_DoorMSG1", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatus_DoorMSG2 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatus_DoorMSG2", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatus_NotCompletedMSG1 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatus_NotCompletedMSG1", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatus_NotCompletedMSG2 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatus_NotCompletedMSG2", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatus_TempWarning {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatus_TempWarning", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatus_TempWarnMSG1 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatus_TempWarnMSG1", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatus_TempWarnMSG2 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatus_TempWarnMSG2", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatus_TempWarnMSG3 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatus_TempWarnMSG3", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_EnvError {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_EnvError", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_EnvErrorMSG1 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_EnvErrorMSG1", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_EnvErrorMSG2 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_EnvErrorMSG2", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_EnvErrorMSG3 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_EnvErrorMSG3", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_EnvWarn {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_EnvWarn", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_EnvWarnMSG1 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_EnvWarnMSG1", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_EnvWarnMSG2 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_EnvWarnMSG2", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_EnvWarnMSG3 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_EnvWarnMSG3", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_PumpOut {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_PumpOut", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_PumpOutMSG {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_PumpOutMSG", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusBase_PumpOutMSG_2 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusBase_PumpOutMSG_2", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusH_FilterReplace {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusH_FilterReplace", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusH_FilterReplaceMSG1 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusH_FilterReplaceMSG1", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusH_FilterReplaceMSG2 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusH_FilterReplaceMSG2", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusH_FilterReplaceMSG3 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusH_FilterReplaceMSG3", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusH_FilterReplaceMSG4 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusH_FilterReplaceMSG4", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusH_FilterReplaceMSG5 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusH_FilterReplaceMSG5", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusH_FilterReplaceMSG6 {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusH_FilterReplaceMSG6", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusL_Calibration {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusL_Calibration", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusL_CalibrationContinueMSG {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusL_CalibrationContinueMSG", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusL_CalibrationMSG {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusL_CalibrationMSG", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusL_Preparing {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusL_Preparing", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusL_Waiting {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusL_Waiting", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusO_PleaseWait {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusO_PleaseWait", resourceCulture);
            }
        }
        
        public static string MSG_EquipmentStatusS_SetXYSpeed {
            get {
                return ResourceManager.GetString("MSG_EquipmentStatusS_SetXYSpeed", resourceCulture);
            }
        }
        
        public static string MSG_ErrorReporter_SaveTheReport {
            get {
                return ResourceManager.GetString("MSG_ErrorReporter_SaveTheReport", resourceCulture);
            }
        }
        
        public static string MSG_EXP_ExperimentFolder {
            get {
                return ResourceManager.GetString("MSG_EXP_ExperimentFolder", resourceCulture);
            }
        }
        
        public static string MSG_ExtractionTooHistograml_AddWarning {
            get {
                return ResourceManager.GetString("MSG_ExtractionTooHistograml_AddWarning", resourceCulture);
            }
        }
        
        public static string MSG_ExtractionTooHistograml_AddWarningMSG1 {
            get {
                return ResourceManager.GetString("MSG_ExtractionTooHistograml_AddWarningMSG1", resourceCulture);
            }
        }
        
        public static string MSG_ExtractionTooHistograml_AddWarningMSG2 {
            get {
                return ResourceManager.GetString("MSG_ExtractionTooHistograml_AddWarningMSG2", resourceCulture);
            }
        }
        
        public static string MSG_ExtractionTooHistograml_noDataInformation {
            get {
                return ResourceManager.GetString("MSG_ExtractionTooHistograml_noDataInformation", resourceCulture);
            }
        }
        
        public static string MSG_ExtractionTooHistograml_noDataInformationMSG {
            get {
                return ResourceManager.GetString("MSG_ExtractionTooHistograml_noDataInformationMSG", resourceCulture);
            }
        }
        
        public static string MSG_ExtractionTooHistograml_RemoveTarget_Information {
            get {
                return ResourceManager.GetString("MSG_ExtractionTooHistograml_RemoveTarget_Information", resourceCulture);
            }
        }
        
        public static string MSG_ExtractionTooHistograml_RemoveTarget_InformationMSG {
            get {
                return ResourceManager.GetString("MSG_ExtractionTooHistograml_RemoveTarget_InformationMSG", resourceCulture);
            }
        }
        
        public static string MSG_FileNotFound {
            get {
                return ResourceManager.GetString("MSG_FileNotFound", resourceCulture);
            }
        }
        
        public static string MSG_GetAttachment_Warning {
            get {
                return ResourceManager.GetString("MSG_GetAttachment_Warning", resourceCulture);
            }
        }
        
        public static string MSG_GetAttachment_WarningMSG1 {
            get {
                return ResourceManager.GetString("MSG_GetAttachment_WarningMSG1", resourceCulture);
            }
        }
        
        public static string MSG_GetAttachment_WarningMSG2 {
            get {
                return ResourceManager.GetString("MSG_GetAttachment_WarningMSG2", resourceCulture);
            }
        }
        
        public static string MSG_GetAttachment_WarningMSG3 {
            get {
                return ResourceManager.GetString("MSG_GetAttachment_WarningMSG3", resourceCulture);
            }
        }
        
        public static string MSG_ImageAnalysis_Error {
            get {
                return ResourceManager.GetString("MSG_ImageAnalysis_Error", resourceCulture);
            }
        }
        
        public static string MSG_ImageAnalysis_Error_noImage {
            get {
                return ResourceManager.GetString("MSG_ImageAnalysis_Error_noImage", resourceCulture);
            }
        }
        
        public static string MSG_ImageDB_ImageFileLoader {
            get {
                return ResourceManager.GetString("MSG_ImageDB_ImageFileLoader", resourceCulture);
            }
        }
        
        public static string MSG_LiveView_CellSamplingPosition_Warning {
            get {
                return ResourceManager.GetString("MSG_LiveView_CellSamplingPosition_Warning", resourceCulture);
            }
        }
        
        public static string MSG_LiveView_CellSamplingPosition_WarningMSG1 {
            get {
                return ResourceManager.GetString("MSG_LiveView_CellSamplingPosition_WarningMSG1", resourceCulture);
            }
        }
        
        public static string MSG_LiveView_CellSamplingPosition_WarningMSG2 {
            get {
                return ResourceManager.GetString("MSG_LiveView_CellSamplingPosition_WarningMSG2", resourceCulture);
            }
        }
        
        public static string MSG_LiveView_CellSamplingPosition_WarningMSG3 {
            get {
                return ResourceManager.GetString("MSG_LiveView_CellSamplingPosition_WarningMSG3", resourceCulture);
            }
        }
        
        public static string MSG_LoadAnalysisSetting_Warning {
            get {
                return ResourceManager.GetString("MSG_LoadAnalysisSetting_Warning", resourceCulture);
            }
        }
        
        public static string MSG_LoadAnalysisSetting_WarningMSG1 {
            get {
                return ResourceManager.GetString("MSG_LoadAnalysisSetting_WarningMSG1", resourceCulture);
            }
        }
        
        public static string MSG_LoadAnalysisSetting_WarningMSG2 {
            get {
                return ResourceManager.GetString("MSG_LoadAnalysisSetting_WarningMSG2", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_ImportError {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_ImportError", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_ImportError_CamKeys {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_ImportError_CamKeys", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_ImportError_CamKeysMSG1 {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_ImportError_CamKeysMSG1", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_ImportError_CamKeysMSG2 {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_ImportError_CamKeysMSG2", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_ImportError_LensMSG {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_ImportError_LensMSG", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_ImportErrorMSG {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_ImportErrorMSG", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_Information_FieldMSG1 {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_Information_FieldMSG1", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_Information_FieldMSG2 {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_Information_FieldMSG2", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_Information_Stitch {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_Information_Stitch", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_Information_StitchMSG {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_Information_StitchMSG", resourceCulture);
            }
        }
        
        public static string MSG_LoadMeasurementSetting_NowLoading {
            get {
                return ResourceManager.GetString("MSG_LoadMeasurementSetting_NowLoading", resourceCulture);
            }
        }
        
        public static string MSG_LogViewer_TimeFormat {
            get {
                return ResourceManager.GetString("MSG_LogViewer_TimeFormat", resourceCulture);
            }
        }
        
        public static string MSG_MAIN_ParamChangedError {
            get {
                return ResourceManager.GetString("MSG_MAIN_ParamChangedError", resourceCulture);
            }
        }
        
        public static string MSG_MAIN_ParamChangedErrorMSG {
            get {
                return ResourceManager.GetString("MSG_MAIN_ParamChangedErrorMSG", resourceCulture);
            }
        }
        
        public static string MSG_MainCommands2_NowCleaning {
            get {
                return ResourceManager.GetString("MSG_MainCommands2_NowCleaning", resourceCulture);
            }
        }
        
        public static string MSG_MainViewModel2_PumpOut_MessageAtEnd {
            get {
                return ResourceManager.GetString("MSG_MainViewModel2_PumpOut_MessageAtEnd", resourceCulture);
            }
        }
        
        public static string MSG_MakeCSV_File {
            get {
                return ResourceManager.GetString("MSG_MakeCSV_File", resourceCulture);
            }
        }
        
        public static string MSG_MakeCSV_File_Cenceled {
            get {
                return ResourceManager.GetString("MSG_MakeCSV_File_Cenceled", resourceCulture);
            }
        }
        
        public static string MSG_MakeCSV_File_Complete {
            get {
                return ResourceManager.GetString("MSG_MakeCSV_File_Complete", resourceCulture);
            }
        }
        
        public static string MSG_MakeCSV_File_Error {
            get {
                return ResourceManager.GetString("MSG_MakeCSV_File_Error", resourceCulture);
            }
        }
        
        public static string MSG_MakeCSV_Folder {
            get {
                return ResourceManager.GetString("MSG_MakeCSV_Folder", resourceCulture);
            }
        }
        
        public static string MSG_MAP_MeasurementError {
            get {
                return ResourceManager.GetString("MSG_MAP_MeasurementError", resourceCulture);
            }
        }
        
        public static string MSG_MAP_MeasurementErrorMSG1 {
            get {
                return ResourceManager.GetString("MSG_MAP_MeasurementErrorMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MAP_MeasurementErrorMSG2 {
            get {
                return ResourceManager.GetString("MSG_MAP_MeasurementErrorMSG2", resourceCulture);
            }
        }
        
        public static string MSG_MAP_MeasurementErrorMSG3 {
            get {
                return ResourceManager.GetString("MSG_MAP_MeasurementErrorMSG3", resourceCulture);
            }
        }
        
        public static string MSG_MeasureCoverGlassThickness {
            get {
                return ResourceManager.GetString("MSG_MeasureCoverGlassThickness", resourceCulture);
            }
        }
        
        public static string MSG_MeasureCoverGlassThicknessMSG1 {
            get {
                return ResourceManager.GetString("MSG_MeasureCoverGlassThicknessMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MeasureCoverGlassThicknessMSG2 {
            get {
                return ResourceManager.GetString("MSG_MeasureCoverGlassThicknessMSG2", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementCustomExp {
            get {
                return ResourceManager.GetString("MSG_MeasurementCustomExp", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementCustomExp_ImageFileBroken {
            get {
                return ResourceManager.GetString("MSG_MeasurementCustomExp_ImageFileBroken", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementCustomExp_ImageFileBrokenMSG1 {
            get {
                return ResourceManager.GetString("MSG_MeasurementCustomExp_ImageFileBrokenMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementCustomExp_ImageFileBrokenMSG2 {
            get {
                return ResourceManager.GetString("MSG_MeasurementCustomExp_ImageFileBrokenMSG2", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementCustomExp_TrimmingParameter {
            get {
                return ResourceManager.GetString("MSG_MeasurementCustomExp_TrimmingParameter", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementExp_ImageFileBroken {
            get {
                return ResourceManager.GetString("MSG_MeasurementExp_ImageFileBroken", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementExp_ImageFileBrokenMSG1 {
            get {
                return ResourceManager.GetString("MSG_MeasurementExp_ImageFileBrokenMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementExp_ImageFileBrokenMSG2 {
            get {
                return ResourceManager.GetString("MSG_MeasurementExp_ImageFileBrokenMSG2", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_cannnotConvert {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_cannnotConvert", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_cannnotConvertMSG1 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_cannnotConvertMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_cannnotConvertMSG2 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_cannnotConvertMSG2", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_CheckMIPSUM {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_CheckMIPSUM", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_CheckShape {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_CheckShape", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_CheckStitchParam {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_CheckStitchParam", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_CheckTL_notCompleted {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_CheckTL_notCompleted", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_CheckTL_Protocol {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_CheckTL_Protocol", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_CheckTL_SelectMultiMeasurements {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_CheckTL_SelectMultiMeasurements", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_CheckTL_TimeAnother {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_CheckTL_TimeAnother", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_CheckVer {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_CheckVer", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_Convert {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_Convert", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ConvertMA1 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ConvertMA1", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ConvertMSG1 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ConvertMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ConvertMSG2 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ConvertMSG2", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ConverttoTile {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ConverttoTile", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ConverttoTileMSG1 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ConverttoTileMSG1", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_ConverttoTileMSG2 {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_ConverttoTileMSG2", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_EnoughFreeSpace {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_EnoughFreeSpace", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_Error {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_Error", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_Error_OpenAnalysis {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_Error_OpenAnalysis", resourceCulture);
            }
        }
        
        public static string MSG_MeasurementList_Error_OpenMeasurement {
            get {
                return ResourceManager.GetString("MSG_MeasurementList_Error_OpenMeasurement", resourceCulture);
            }
        }
    }
}
