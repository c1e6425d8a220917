namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    public partial class Resources {
        
        public static string EXEC_ImageAcquisition_Transfer_MaxLiveQueCount_IF {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_Transfer_MaxLiveQueCount_IF", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_Transfer_QueCount {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_Transfer_QueCount", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_Transfer_WaitTime {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_Transfer_WaitTime", resourceCulture);
            }
        }
        
        public static string EXEC_ImageJ_LunchProcess_Count {
            get {
                return ResourceManager.GetString("EXEC_ImageJ_LunchProcess_Count", resourceCulture);
            }
        }
        
        public static string EXEC_ImageMethodInfo_MethodNotFound {
            get {
                return ResourceManager.GetString("EXEC_ImageMethodInfo_MethodNotFound", resourceCulture);
            }
        }
        
        public static string EXEC_ImageProtocol_GetChannelsZ {
            get {
                return ResourceManager.GetString("EXEC_ImageProtocol_GetChannelsZ", resourceCulture);
            }
        }
        
        public static string EXEC_ImageStack_AddYCVImage {
            get {
                return ResourceManager.GetString("EXEC_ImageStack_AddYCVImage", resourceCulture);
            }
        }
        
        public static string EXEC_ImageStack_GetImageZstack {
            get {
                return ResourceManager.GetString("EXEC_ImageStack_GetImageZstack", resourceCulture);
            }
        }
        
        public static string EXEC_ImageTiffExportSetting_FaildToCopyMSG1 {
            get {
                return ResourceManager.GetString("EXEC_ImageTiffExportSetting_FaildToCopyMSG1", resourceCulture);
            }
        }
        
        public static string EXEC_ImageTiffExportSetting_FaildToCopyMSG2 {
            get {
                return ResourceManager.GetString("EXEC_ImageTiffExportSetting_FaildToCopyMSG2", resourceCulture);
            }
        }
        
        public static string EXEC_ImfDeliverer_alignmentQueue {
            get {
                return ResourceManager.GetString("EXEC_ImfDeliverer_alignmentQueue", resourceCulture);
            }
        }
        
        public static string EXEC_InfraToolTip_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_InfraToolTip_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_InvalidConversion_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_InvalidConversion_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_IPM5512_cantFinndFile {
            get {
                return ResourceManager.GetString("EXEC_IPM5512_cantFinndFile", resourceCulture);
            }
        }
        
        public static string EXEC_IPM5512_cantSetChannelValue {
            get {
                return ResourceManager.GetString("EXEC_IPM5512_cantSetChannelValue", resourceCulture);
            }
        }
        
        public static string EXEC_IPM5512_GrabStop {
            get {
                return ResourceManager.GetString("EXEC_IPM5512_GrabStop", resourceCulture);
            }
        }
        
        public static string EXEC_IPM5512_iniFile {
            get {
                return ResourceManager.GetString("EXEC_IPM5512_iniFile", resourceCulture);
            }
        }
        
        public static string EXEC_IPM5512_IPMGrabStart {
            get {
                return ResourceManager.GetString("EXEC_IPM5512_IPMGrabStart", resourceCulture);
            }
        }
        
        public static string EXEC_IPM5512_null {
            get {
                return ResourceManager.GetString("EXEC_IPM5512_null", resourceCulture);
            }
        }
        
        public static string EXEC_IPM5512_SCL_Open {
            get {
                return ResourceManager.GetString("EXEC_IPM5512_SCL_Open", resourceCulture);
            }
        }
        
        public static string EXEC_LaserPowerCalibrator_LaserAlarm {
            get {
                return ResourceManager.GetString("EXEC_LaserPowerCalibrator_LaserAlarm", resourceCulture);
            }
        }
        
        public static string EXEC_LaserPowerCalibrator_LaserUnstable {
            get {
                return ResourceManager.GetString("EXEC_LaserPowerCalibrator_LaserUnstable", resourceCulture);
            }
        }
        
        public static string EXEC_LaserPowerCalibrator_MaxPower {
            get {
                return ResourceManager.GetString("EXEC_LaserPowerCalibrator_MaxPower", resourceCulture);
            }
        }
        
        public static string EXEC_LensMaintenanceWindow_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_LensMaintenanceWindow_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_MainView_IntstancedOnce {
            get {
                return ResourceManager.GetString("EXEC_MainView_IntstancedOnce", resourceCulture);
            }
        }
        
        public static string EXEC_MakeRGBComposit_ImageSameSize {
            get {
                return ResourceManager.GetString("EXEC_MakeRGBComposit_ImageSameSize", resourceCulture);
            }
        }
        
        public static string EXEC_MatrixDecomposition_inMatrixAreEqual {
            get {
                return ResourceManager.GetString("EXEC_MatrixDecomposition_inMatrixAreEqual", resourceCulture);
            }
        }
        
        public static string EXEC_MatrixDecomposition_inMatrixProduct {
            get {
                return ResourceManager.GetString("EXEC_MatrixDecomposition_inMatrixProduct", resourceCulture);
            }
        }
        
        public static string EXEC_MatrixDecomposition_inMatrixVectorProduct {
            get {
                return ResourceManager.GetString("EXEC_MatrixDecomposition_inMatrixVectorProduct", resourceCulture);
            }
        }
        
        public static string EXEC_MatrixDecomposition_Inverse {
            get {
                return ResourceManager.GetString("EXEC_MatrixDecomposition_Inverse", resourceCulture);
            }
        }
        
        public static string EXEC_MatrixDecomposition_MatrixDeterminant {
            get {
                return ResourceManager.GetString("EXEC_MatrixDecomposition_MatrixDeterminant", resourceCulture);
            }
        }
        
        public static string EXEC_MatrixDecomposition_nonsquareMattrix {
            get {
                return ResourceManager.GetString("EXEC_MatrixDecomposition_nonsquareMattrix", resourceCulture);
            }
        }
        
        public static string EXEC_MessageListView_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_MessageListView_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_MesurementFlagToIconUri_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_MesurementFlagToIconUri_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_MovieWriterMF_notSupported {
            get {
                return ResourceManager.GetString("EXEC_MovieWriterMF_notSupported", resourceCulture);
            }
        }
        
        public static string EXEC_Numeric_TimesPositive {
            get {
                return ResourceManager.GetString("EXEC_Numeric_TimesPositive", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_ArgumentNotExists {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_ArgumentNotExists", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_Error_Command {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_Error_Command", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_Error_CommandAsync {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_Error_CommandAsync", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_FailedToReceiveText {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_FailedToReceiveText", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_FailedToSend {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_FailedToSend", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_LaserSensorCommand {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_LaserSensorCommand", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_LaserSensorCommand_diffCM {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_LaserSensorCommand_diffCM", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_LaserSensorCommand_diffID {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_LaserSensorCommand_diffID", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_NotExis_asyncCloak {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_NotExis_asyncCloak", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_NotExist {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_NotExist", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_PortNotInitialized {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_PortNotInitialized", resourceCulture);
            }
        }
        
        public static string EXEC_RemoteDevice_RemoteCommand {
            get {
                return ResourceManager.GetString("EXEC_RemoteDevice_RemoteCommand", resourceCulture);
            }
        }
        
        public static string EXEC_RobotCommand_FailedToExecuteInTargetSearchMode {
            get {
                return ResourceManager.GetString("EXEC_RobotCommand_FailedToExecuteInTargetSearchMode", resourceCulture);
            }
        }
        
        public static string EXEC_RobotCommand_notRecord {
            get {
                return ResourceManager.GetString("EXEC_RobotCommand_notRecord", resourceCulture);
            }
        }
        
        public static string EXEC_RobotCommand_notRecord_Specify {
            get {
                return ResourceManager.GetString("EXEC_RobotCommand_notRecord_Specify", resourceCulture);
            }
        }
        
        public static string EXEC_SampleContainer_NotInplemented {
            get {
                return ResourceManager.GetString("EXEC_SampleContainer_NotInplemented", resourceCulture);
            }
        }
        
        public static string EXEC_SerialCommunication_PortCloseError {
            get {
                return ResourceManager.GetString("EXEC_SerialCommunication_PortCloseError", resourceCulture);
            }
        }
        
        public static string EXEC_SerialCommunication_PortOpenError {
            get {
                return ResourceManager.GetString("EXEC_SerialCommunication_PortOpenError", resourceCulture);
            }
        }
        
        public static string EXEC_SerialCommunication_PortOpenSettingError {
            get {
                return ResourceManager.GetString("EXEC_SerialCommunication_PortOpenSettingError", resourceCulture);
            }
        }
        
        public static string EXEC_SerialCommunication_ReadError {
            get {
                return ResourceManager.GetString("EXEC_SerialCommunication_ReadError", resourceCulture);
            }
        }
        
        public static string EXEC_SerialCommunication_ReceiveError {
            get {
                return ResourceManager.GetString("EXEC_SerialCommunication_ReceiveError", resourceCulture);
            }
        }
        
        public static string EXEC_SerialCommunication_SendError {
            get {
                return ResourceManager.GetString("EXEC_SerialCommunication_SendError", resourceCulture);
            }
        }
        
        public static string EXEC_SerialCommunication_WriteError {
            get {
                return ResourceManager.GetString("EXEC_SerialCommunication_WriteError", resourceCulture);
            }
        }
        
        public static string EXEC_SerializableAttributeSet {
            get {
                return ResourceManager.GetString("EXEC_SerializableAttributeSet", resourceCulture);
            }
        }
        
        public static string EXEC_SerialPort_CameraNameNotFound {
            get {
                return ResourceManager.GetString("EXEC_SerialPort_CameraNameNotFound", resourceCulture);
            }
        }
        
        public static string EXEC_SerialPort_OtherError {
            get {
                return ResourceManager.GetString("EXEC_SerialPort_OtherError", resourceCulture);
            }
        }
        
        public static string EXEC_SerialPort_PORT_OPEN_Error {
            get {
                return ResourceManager.GetString("EXEC_SerialPort_PORT_OPEN_Error", resourceCulture);
            }
        }
        
        public static string EXEC_SerialPort_PORT_OPEN_SETTING_Error {
            get {
                return ResourceManager.GetString("EXEC_SerialPort_PORT_OPEN_SETTING_Error", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_AnswerFromPMS {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_AnswerFromPMS", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_DoContinueError {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_DoContinueError", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_EventSender {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_EventSender", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_InvalidPause {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_InvalidPause", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_InvalidPauseSub {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_InvalidPauseSub", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_RecovErrorableError {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_RecovErrorableError", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_ReturnCode {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_ReturnCode", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_SubStateManager {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_SubStateManager", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_TimeoutEXEC_exception {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_TimeoutEXEC_exception", resourceCulture);
            }
        }
        
        public static string EXEC_SliaDevice_TryRemoveError {
            get {
                return ResourceManager.GetString("EXEC_SliaDevice_TryRemoveError", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD2_FormatError {
            get {
                return ResourceManager.GetString("EXEC_SS2kD2_FormatError", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD2_InvalidCommand {
            get {
                return ResourceManager.GetString("EXEC_SS2kD2_InvalidCommand", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD2_LaserSensorNotConnected {
            get {
                return ResourceManager.GetString("EXEC_SS2kD2_LaserSensorNotConnected", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD2_OperationError {
            get {
                return ResourceManager.GetString("EXEC_SS2kD2_OperationError", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD2_ResultError {
            get {
                return ResourceManager.GetString("EXEC_SS2kD2_ResultError", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD2_SensorDisconnected {
            get {
                return ResourceManager.GetString("EXEC_SS2kD2_SensorDisconnected", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD2_SensorFaulty {
            get {
                return ResourceManager.GetString("EXEC_SS2kD2_SensorFaulty", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD2_SwitchReversed {
            get {
                return ResourceManager.GetString("EXEC_SS2kD2_SwitchReversed", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD3_Ch {
            get {
                return ResourceManager.GetString("EXEC_SS2kD3_Ch", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kD3_FirstArgument {
            get {
                return ResourceManager.GetString("EXEC_SS2kD3_FirstArgument", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kDM_MountTip_already {
            get {
                return ResourceManager.GetString("EXEC_SS2kDM_MountTip_already", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kDM_MountTip_not {
            get {
                return ResourceManager.GetString("EXEC_SS2kDM_MountTip_not", resourceCulture);
            }
        }
        
        public static string EXEC_SS2kDM_MountTip_still {
            get {
                return ResourceManager.GetString("EXEC_SS2kDM_MountTip_still", resourceCulture);
            }
        }
        
        public static string EXEC_State_RequesedID {
            get {
                return ResourceManager.GetString("EXEC_State_RequesedID", resourceCulture);
            }
        }
        
        public static string EXEC_StateManager_Transition {
            get {
                return ResourceManager.GetString("EXEC_StateManager_Transition", resourceCulture);
            }
        }
        
        public static string EXEC_StateManager_TransitionWithKey {
            get {
                return ResourceManager.GetString("EXEC_StateManager_TransitionWithKey", resourceCulture);
            }
        }
        
        public static string EXEC_StringLower_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_StringLower_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_ThumnailChartVisiblity_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_ThumnailChartVisiblity_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_TileCordinator_N {
            get {
                return ResourceManager.GetString("EXEC_TileCordinator_N", resourceCulture);
            }
        }
        
        public static string EXEC_TileCordinator_N_Size {
            get {
                return ResourceManager.GetString("EXEC_TileCordinator_N_Size", resourceCulture);
            }
        }
        
        public static string EXEC_TileCordinator_OriginalChildHeight {
            get {
                return ResourceManager.GetString("EXEC_TileCordinator_OriginalChildHeight", resourceCulture);
            }
        }
        
        public static string EXEC_TileCordinator_OriginalChildHeight_Size {
            get {
                return ResourceManager.GetString("EXEC_TileCordinator_OriginalChildHeight_Size", resourceCulture);
            }
        }
        
        public static string EXEC_TileCordinator_OriginalChildWidth {
            get {
                return ResourceManager.GetString("EXEC_TileCordinator_OriginalChildWidth", resourceCulture);
            }
        }
        
        public static string EXEC_TileCordinator_OriginalChildWidth_Size {
            get {
                return ResourceManager.GetString("EXEC_TileCordinator_OriginalChildWidth_Size", resourceCulture);
            }
        }
        
        public static string EXEC_TimeSpanToMilliSec_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_TimeSpanToMilliSec_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_URI_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_URI_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_ViewerConverter_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_ViewerConverter_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_WaterFlow_CancellationToken {
            get {
                return ResourceManager.GetString("EXEC_WaterFlow_CancellationToken", resourceCulture);
            }
        }
        
        public static string EXEC_WaterFlow_NowInProgress {
            get {
                return ResourceManager.GetString("EXEC_WaterFlow_NowInProgress", resourceCulture);
            }
        }
        
        public static string EXEC_WellSelecter_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_WellSelecter_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_WellToText_Area_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_WellToText_Area_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_WellToText_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_WellToText_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_YCVImageLoader_notValidCV1000Image {
            get {
                return ResourceManager.GetString("EXEC_YCVImageLoader_notValidCV1000Image", resourceCulture);
            }
        }
        
        public static string Experiment_FolderSuffix_Characters {
            get {
                return ResourceManager.GetString("Experiment_FolderSuffix_Characters", resourceCulture);
            }
        }
        
        public static string Experiment_FolderSuffix_Space {
            get {
                return ResourceManager.GetString("Experiment_FolderSuffix_Space", resourceCulture);
            }
        }
        
        public static string Experiment_PlateID_Characters {
            get {
                return ResourceManager.GetString("Experiment_PlateID_Characters", resourceCulture);
            }
        }
        
        public static string Experiment_PlateID_Space {
            get {
                return ResourceManager.GetString("Experiment_PlateID_Space", resourceCulture);
            }
        }
        
        public static string EXPORT_BTN_Help {
            get {
                return ResourceManager.GetString("EXPORT_BTN_Help", resourceCulture);
            }
        }
        
        public static string EXPORT_Caption_OverlapParameter {
            get {
                return ResourceManager.GetString("EXPORT_Caption_OverlapParameter", resourceCulture);
            }
        }
        
        public static string EXPORT_CKBX_MIP {
            get {
                return ResourceManager.GetString("EXPORT_CKBX_MIP", resourceCulture);
            }
        }
        
        public static string EXPORT_CKBX_Slices {
            get {
                return ResourceManager.GetString("EXPORT_CKBX_Slices", resourceCulture);
            }
        }
        
        public static string EXPORT_CKBX_Stitch {
            get {
                return ResourceManager.GetString("EXPORT_CKBX_Stitch", resourceCulture);
            }
        }
        
        public static string EXPORT_CKBX_Sum {
            get {
                return ResourceManager.GetString("EXPORT_CKBX_Sum", resourceCulture);
            }
        }
        
        public static string EXPORT_CKBX_Tile {
            get {
                return ResourceManager.GetString("EXPORT_CKBX_Tile", resourceCulture);
            }
        }
        
        public static string EXPORT_CKBX_TLConver {
            get {
                return ResourceManager.GetString("EXPORT_CKBX_TLConver", resourceCulture);
            }
        }
        
        public static string EXPORT_GBX_OutputOption {
            get {
                return ResourceManager.GetString("EXPORT_GBX_OutputOption", resourceCulture);
            }
        }
        
        public static string EXPORT_GBX_TargetChannelNumber {
            get {
                return ResourceManager.GetString("EXPORT_GBX_TargetChannelNumber", resourceCulture);
            }
        }
        
        public static string EXPORT_GBX_TargetImagePos {
            get {
                return ResourceManager.GetString("EXPORT_GBX_TargetImagePos", resourceCulture);
            }
        }
        
        public static string EXPORT_GBX_TileCorrectionOption {
            get {
                return ResourceManager.GetString("EXPORT_GBX_TileCorrectionOption", resourceCulture);
            }
        }
        
        public static string EXPORT_RBTN_MIP {
            get {
                return ResourceManager.GetString("EXPORT_RBTN_MIP", resourceCulture);
            }
        }
        
        public static string EXPORT_RBTN_Sum {
            get {
                return ResourceManager.GetString("EXPORT_RBTN_Sum", resourceCulture);
            }
        }
        
        public static string EXPORT_Title_Setting {
            get {
                return ResourceManager.GetString("EXPORT_Title_Setting", resourceCulture);
            }
        }
        
        public static string Fallbackvalue_LabelText_Collection {
            get {
                return ResourceManager.GetString("Fallbackvalue_LabelText_Collection", resourceCulture);
            }
        }
        
        public static string Fallbackvalue_LabelText_Incubator {
            get {
                return ResourceManager.GetString("Fallbackvalue_LabelText_Incubator", resourceCulture);
            }
        }
        
        public static string Fallbackvalue_LoaderName_Incubator {
            get {
                return ResourceManager.GetString("Fallbackvalue_LoaderName_Incubator", resourceCulture);
            }
        }
        
        public static string Fallbackvalue_LoaderName_Sample {
            get {
                return ResourceManager.GetString("Fallbackvalue_LoaderName_Sample", resourceCulture);
            }
        }
        
        public static string Fallbackvalue_Protocol_Protocol {
            get {
                return ResourceManager.GetString("Fallbackvalue_Protocol_Protocol", resourceCulture);
            }
        }
        
        public static string Fallbackvalue_Protocol_Result {
            get {
                return ResourceManager.GetString("Fallbackvalue_Protocol_Result", resourceCulture);
            }
        }
        
        public static string FeatureList_Caption_MaskSize {
            get {
                return ResourceManager.GetString("FeatureList_Caption_MaskSize", resourceCulture);
            }
        }
        
        public static string FeatureList_LIST_Feature {
            get {
                return ResourceManager.GetString("FeatureList_LIST_Feature", resourceCulture);
            }
        }
        
        public static string FeatureList_LIST_Parameter {
            get {
                return ResourceManager.GetString("FeatureList_LIST_Parameter", resourceCulture);
            }
        }
        
        public static string FeatureList_LIST_Reference {
            get {
                return ResourceManager.GetString("FeatureList_LIST_Reference", resourceCulture);
            }
        }
        
        public static string FeatureList_LIST_Target {
            get {
                return ResourceManager.GetString("FeatureList_LIST_Target", resourceCulture);
            }
        }
        
        public static string FlatFieldCorrection_CalcFlatFieldMSG1 {
            get {
                return ResourceManager.GetString("FlatFieldCorrection_CalcFlatFieldMSG1", resourceCulture);
            }
        }
        
        public static string FlatFieldCorrection_CalcFlatFieldMSG2 {
            get {
                return ResourceManager.GetString("FlatFieldCorrection_CalcFlatFieldMSG2", resourceCulture);
            }
        }
        
        public static string FlatFieldCorrection_CalcFlatFieldMSG3 {
            get {
                return ResourceManager.GetString("FlatFieldCorrection_CalcFlatFieldMSG3", resourceCulture);
            }
        }
        
        public static string FlatFieldCorrection_Number {
            get {
                return ResourceManager.GetString("FlatFieldCorrection_Number", resourceCulture);
            }
        }
        
        public static string FolderPlate_BTN_Cancel {
            get {
                return ResourceManager.GetString("FolderPlate_BTN_Cancel", resourceCulture);
            }
        }
        
        public static string FolderPlate_Caption_Description {
            get {
                return ResourceManager.GetString("FolderPlate_Caption_Description", resourceCulture);
            }
        }
        
        public static string FolderPlate_Caption_PlateID {
            get {
                return ResourceManager.GetString("FolderPlate_Caption_PlateID", resourceCulture);
            }
        }
        
        public static string FolderPlate_Caption_SaveFolderName {
            get {
                return ResourceManager.GetString("FolderPlate_Caption_SaveFolderName", resourceCulture);
            }
        }
        
        public static string FolderPlate_Caption_SaveSetting {
            get {
                return ResourceManager.GetString("FolderPlate_Caption_SaveSetting", resourceCulture);
            }
        }
        
        public static string GateNode_Description_Graph {
            get {
                return ResourceManager.GetString("GateNode_Description_Graph", resourceCulture);
            }
        }
        
        public static string GateNode_Description_Name {
            get {
                return ResourceManager.GetString("GateNode_Description_Name", resourceCulture);
            }
        }
        
        public static string GateNode_Description_Type {
            get {
                return ResourceManager.GetString("GateNode_Description_Type", resourceCulture);
            }
        }
        
        public static string GateNode_Description_X {
            get {
                return ResourceManager.GetString("GateNode_Description_X", resourceCulture);
            }
        }
        
        public static string GateNode_Description_Y {
            get {
                return ResourceManager.GetString("GateNode_Description_Y", resourceCulture);
            }
        }
        
        public static string GateRootNode_Description_Name {
            get {
                return ResourceManager.GetString("GateRootNode_Description_Name", resourceCulture);
            }
        }
        
        public static string Global_APP_END {
            get {
                return ResourceManager.GetString("Global_APP_END", resourceCulture);
            }
        }
        
        public static string Global_APP_START {
            get {
                return ResourceManager.GetString("Global_APP_START", resourceCulture);
            }
        }
        
        public static string Global_DIALOG_RESULT_ABORT_SELECTED {
            get {
                return ResourceManager.GetString("Global_DIALOG_RESULT_ABORT_SELECTED", resourceCulture);
            }
        }
        
        public static string Global_DIALOG_RESULT_CONTINUE_SELECTED {
            get {
                return ResourceManager.GetString("Global_DIALOG_RESULT_CONTINUE_SELECTED", resourceCulture);
            }
        }
        
        public static string Global_DisableFolderDividingByTimePointUsingFastTimelapse {
            get {
                return ResourceManager.GetString("Global_DisableFolderDividingByTimePointUsingFastTimelapse", resourceCulture);
            }
        }
        
        public static string Global_Door_Open {
            get {
                return ResourceManager.GetString("Global_Door_Open", resourceCulture);
            }
        }
        
        public static string Global_EXIT_SYSTEM {
            get {
                return ResourceManager.GetString("Global_EXIT_SYSTEM", resourceCulture);
            }
        }
        
        public static string Global_FileNotFound {
            get {
                return ResourceManager.GetString("Global_FileNotFound", resourceCulture);
            }
        }
        
        public static string Global_Laser_Safety_Interlock_Msg {
            get {
                return ResourceManager.GetString("Global_Laser_Safety_Interlock_Msg", resourceCulture);
            }
        }
        
        public static string Global_Laser_Safety_Interlock_Title {
            get {
                return ResourceManager.GetString("Global_Laser_Safety_Interlock_Title", resourceCulture);
            }
        }
        
        public static string Global_Laser_Safety_InterlockMSG {
            get {
                return ResourceManager.GetString("Global_Laser_Safety_InterlockMSG", resourceCulture);
            }
        }
        
        public static string Global_LENS_MAINTENANCE_MSG1 {
            get {
                return ResourceManager.GetString("Global_LENS_MAINTENANCE_MSG1", resourceCulture);
            }
        }
        
        public static string Global_LENS_MAINTENANCE_MSG2 {
            get {
                return ResourceManager.GetString("Global_LENS_MAINTENANCE_MSG2", resourceCulture);
            }
        }
        
        public static string Global_LENS_OIL_SUPPLY_MSG1 {
            get {
                return ResourceManager.GetString("Global_LENS_OIL_SUPPLY_MSG1", resourceCulture);
            }
        }
        
        public static string Global_LENS_OIL_SUPPLY_MSG2 {
            get {
                return ResourceManager.GetString("Global_LENS_OIL_SUPPLY_MSG2", resourceCulture);
            }
        }
        
        public static string Global_LENS_OIL_WIPE_MSG1 {
            get {
                return ResourceManager.GetString("Global_LENS_OIL_WIPE_MSG1", resourceCulture);
            }
        }
        
        public static string Global_LENS_OIL_WIPE_MSG2 {
            get {
                return ResourceManager.GetString("Global_LENS_OIL_WIPE_MSG2", resourceCulture);
            }
        }
        
        public static string Global_MaintenanceModeMsg1 {
            get {
                return ResourceManager.GetString("Global_MaintenanceModeMsg1", resourceCulture);
            }
        }
        
        public static string Global_MaintenanceModeMsg2 {
            get {
                return ResourceManager.GetString("Global_MaintenanceModeMsg2", resourceCulture);
            }
        }
        
        public static string Global_NotEnoughDiskFreeToComplete {
            get {
                return ResourceManager.GetString("Global_NotEnoughDiskFreeToComplete", resourceCulture);
            }
        }
        
        public static string Global_NotEnoughDiskFreeToContinue {
            get {
                return ResourceManager.GetString("Global_NotEnoughDiskFreeToContinue", resourceCulture);
            }
        }
        
        public static string Global_NotEnoughDiskFreeToRec {
            get {
                return ResourceManager.GetString("Global_NotEnoughDiskFreeToRec", resourceCulture);
            }
        }
        
        public static string Global_NotEnoughDiskFreeToTimeLap {
            get {
                return ResourceManager.GetString("Global_NotEnoughDiskFreeToTimeLap", resourceCulture);
            }
        }
        
        public static string Global_SystemLog_OpenErrorMSG {
            get {
                return ResourceManager.GetString("Global_SystemLog_OpenErrorMSG", resourceCulture);
            }
        }
    }
}
