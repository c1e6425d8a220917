namespace Welbetor.LS.ICM.LocalizeResource.Properties {
    public partial class Resources {
        
        public static string EditObject_BTN_Remove {
            get {
                return ResourceManager.GetString("EditObject_BTN_Remove", resourceCulture);
            }
        }
        
        public static string EditObject_LIST_Link {
            get {
                return ResourceManager.GetString("EditObject_LIST_Link", resourceCulture);
            }
        }
        
        public static string EditObject_LIST_Name {
            get {
                return ResourceManager.GetString("EditObject_LIST_Name", resourceCulture);
            }
        }
        
        public static string EditObject_LIST_RefCh {
            get {
                return ResourceManager.GetString("EditObject_LIST_RefCh", resourceCulture);
            }
        }
        
        public static string EditObject_Title_EditObjectDetect {
            get {
                return ResourceManager.GetString("EditObject_Title_EditObjectDetect", resourceCulture);
            }
        }
        
        public static string EditObjectDetectList_Protocol_Length {
            get {
                return ResourceManager.GetString("EditObjectDetectList_Protocol_Length", resourceCulture);
            }
        }
        
        public static string EditObjectLink_EXEC_LikesSeveralTimes {
            get {
                return ResourceManager.GetString("EditObjectLink_EXEC_LikesSeveralTimes", resourceCulture);
            }
        }
        
        public static string EditObjectLink_EXEC_LinkedMany {
            get {
                return ResourceManager.GetString("EditObjectLink_EXEC_LinkedMany", resourceCulture);
            }
        }
        
        public static string EditSER_AddList_ToolTip {
            get {
                return ResourceManager.GetString("EditSER_AddList_ToolTip", resourceCulture);
            }
        }
        
        public static string EditSER_ApplySelectDetail_ToolTip {
            get {
                return ResourceManager.GetString("EditSER_ApplySelectDetail_ToolTip", resourceCulture);
            }
        }
        
        public static string EditSER_Caption_First {
            get {
                return ResourceManager.GetString("EditSER_Caption_First", resourceCulture);
            }
        }
        
        public static string EditSER_Caption_Last {
            get {
                return ResourceManager.GetString("EditSER_Caption_Last", resourceCulture);
            }
        }
        
        public static string EditSER_Caption_Selected {
            get {
                return ResourceManager.GetString("EditSER_Caption_Selected", resourceCulture);
            }
        }
        
        public static string EditSER_Caption_Skip {
            get {
                return ResourceManager.GetString("EditSER_Caption_Skip", resourceCulture);
            }
        }
        
        public static string EditSER_Caption_Total {
            get {
                return ResourceManager.GetString("EditSER_Caption_Total", resourceCulture);
            }
        }
        
        public static string EditSER_Caption_unSelected {
            get {
                return ResourceManager.GetString("EditSER_Caption_unSelected", resourceCulture);
            }
        }
        
        public static string EditSER_CKBX_Sampling {
            get {
                return ResourceManager.GetString("EditSER_CKBX_Sampling", resourceCulture);
            }
        }
        
        public static string EditSER_FitFullRange_ToolTip {
            get {
                return ResourceManager.GetString("EditSER_FitFullRange_ToolTip", resourceCulture);
            }
        }
        
        public static string EditSER_RemoveList_ToolTip {
            get {
                return ResourceManager.GetString("EditSER_RemoveList_ToolTip", resourceCulture);
            }
        }
        
        public static string EditSER_Title_EditSER {
            get {
                return ResourceManager.GetString("EditSER_Title_EditSER", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_BTN_ExchangeStart {
            get {
                return ResourceManager.GetString("ENVSettingCQV_BTN_ExchangeStart", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_BTN_PumpOut {
            get {
                return ResourceManager.GetString("ENVSettingCQV_BTN_PumpOut", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_BTN_Set {
            get {
                return ResourceManager.GetString("ENVSettingCQV_BTN_Set", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_4000 {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_4000", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_AutoWaterSupply {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_AutoWaterSupply", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_CameraTemperature {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_CameraTemperature", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_Cleanup {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_Cleanup", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_CO2Control {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_CO2Control", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_Current {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_Current", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_Gasflow {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_Gasflow", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_HumidityControl {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_HumidityControl", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_Incubator {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_Incubator", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_Other {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_Other", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_PrimaryCamera {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_PrimaryCamera", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_Ready {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_Ready", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_rpm {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_rpm", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_SecondaryCamera {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_SecondaryCamera", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_Setting {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_Setting", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_Speed {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_Speed", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_Status {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_Status", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_Caption_WaterSupply {
            get {
                return ResourceManager.GetString("ENVSettingCQV_Caption_WaterSupply", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_ChangesExperimentFolder_ToolTip {
            get {
                return ResourceManager.GetString("ENVSettingCQV_ChangesExperimentFolder_ToolTip", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_CKBX_PriorityOnSpeed {
            get {
                return ResourceManager.GetString("ENVSettingCQV_CKBX_PriorityOnSpeed", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_CKBX_ShowinStatusPanel {
            get {
                return ResourceManager.GetString("ENVSettingCQV_CKBX_ShowinStatusPanel", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_CKBX_WaterSupply {
            get {
                return ResourceManager.GetString("ENVSettingCQV_CKBX_WaterSupply", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_GBX_CSUDisk {
            get {
                return ResourceManager.GetString("ENVSettingCQV_GBX_CSUDisk", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_GBX_ObjectiveLensAccessDoor {
            get {
                return ResourceManager.GetString("ENVSettingCQV_GBX_ObjectiveLensAccessDoor", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_GBX_WaterImmersionLens {
            get {
                return ResourceManager.GetString("ENVSettingCQV_GBX_WaterImmersionLens", resourceCulture);
            }
        }
        
        public static string ENVSettingCQV_GBX_XYStage {
            get {
                return ResourceManager.GetString("ENVSettingCQV_GBX_XYStage", resourceCulture);
            }
        }
        
        public static string EquipmentStatus_Caption_Chamber {
            get {
                return ResourceManager.GetString("EquipmentStatus_Caption_Chamber", resourceCulture);
            }
        }
        
        public static string EquipmentStatus_Caption_Emergency {
            get {
                return ResourceManager.GetString("EquipmentStatus_Caption_Emergency", resourceCulture);
            }
        }
        
        public static string EquipmentStatus_Caption_Idle {
            get {
                return ResourceManager.GetString("EquipmentStatus_Caption_Idle", resourceCulture);
            }
        }
        
        public static string EquipmentStatus_Caption_Initializing {
            get {
                return ResourceManager.GetString("EquipmentStatus_Caption_Initializing", resourceCulture);
            }
        }
        
        public static string EquipmentStatus_Caption_OFFLINE {
            get {
                return ResourceManager.GetString("EquipmentStatus_Caption_OFFLINE", resourceCulture);
            }
        }
        
        public static string EquipmentStatus_Caption_ONLINE {
            get {
                return ResourceManager.GetString("EquipmentStatus_Caption_ONLINE", resourceCulture);
            }
        }
        
        public static string EquipmentStatus_Caption_Uninitialized {
            get {
                return ResourceManager.GetString("EquipmentStatus_Caption_Uninitialized", resourceCulture);
            }
        }
        
        public static string EquipmentStatus_Caption_Warning {
            get {
                return ResourceManager.GetString("EquipmentStatus_Caption_Warning", resourceCulture);
            }
        }
        
        public static string EquipmentStatusL_Action_Canceled {
            get {
                return ResourceManager.GetString("EquipmentStatusL_Action_Canceled", resourceCulture);
            }
        }
        
        public static string EquipmentStatusL_Action_Completed {
            get {
                return ResourceManager.GetString("EquipmentStatusL_Action_Completed", resourceCulture);
            }
        }
        
        public static string EquipmentStatusL_Action_Error {
            get {
                return ResourceManager.GetString("EquipmentStatusL_Action_Error", resourceCulture);
            }
        }
        
        public static string EquipmentStatusL_Action_ErrorMSG1 {
            get {
                return ResourceManager.GetString("EquipmentStatusL_Action_ErrorMSG1", resourceCulture);
            }
        }
        
        public static string EquipmentStatusL_Action_ErrorMSG2 {
            get {
                return ResourceManager.GetString("EquipmentStatusL_Action_ErrorMSG2", resourceCulture);
            }
        }
        
        public static string EquipmentStatusL_Action_ErrorMSG3 {
            get {
                return ResourceManager.GetString("EquipmentStatusL_Action_ErrorMSG3", resourceCulture);
            }
        }
        
        public static string ERR_InspectionCommands_Command {
            get {
                return ResourceManager.GetString("ERR_InspectionCommands_Command", resourceCulture);
            }
        }
        
        public static string ERR_InspectionCommands_ErrorMSG {
            get {
                return ResourceManager.GetString("ERR_InspectionCommands_ErrorMSG", resourceCulture);
            }
        }
        
        public static string ERR_InspectionCommands_File {
            get {
                return ResourceManager.GetString("ERR_InspectionCommands_File", resourceCulture);
            }
        }
        
        public static string ERR_SS2kD2_NoError {
            get {
                return ResourceManager.GetString("ERR_SS2kD2_NoError", resourceCulture);
            }
        }
        
        public static string ERR_SS2kD3_NoError {
            get {
                return ResourceManager.GetString("ERR_SS2kD3_NoError", resourceCulture);
            }
        }
        
        public static string ErrorMessage_BTN_Abort {
            get {
                return ResourceManager.GetString("ErrorMessage_BTN_Abort", resourceCulture);
            }
        }
        
        public static string ErrorMessage_BTN_Continue {
            get {
                return ResourceManager.GetString("ErrorMessage_BTN_Continue", resourceCulture);
            }
        }
        
        public static string ErrorMessage_Expander_Detail {
            get {
                return ResourceManager.GetString("ErrorMessage_Expander_Detail", resourceCulture);
            }
        }
        
        public static string ErrorMessage_Title_Error {
            get {
                return ResourceManager.GetString("ErrorMessage_Title_Error", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_Clear_Program {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_Clear_Program", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_Clear_Title {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_Clear_Title", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_messageStr {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_messageStr", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_messageStr_Details {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_messageStr_Details", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_messageStr_IO {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_messageStr_IO", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_messageStrMSG1 {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_messageStrMSG1", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_messageStrMSG2 {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_messageStrMSG2", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_messageStrMSG3 {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_messageStrMSG3", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_messageStrMSG4 {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_messageStrMSG4", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_ShowAndSave_Program {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_ShowAndSave_Program", resourceCulture);
            }
        }
        
        public static string ErrorReporterForTool_ShowAndSave_Title {
            get {
                return ResourceManager.GetString("ErrorReporterForTool_ShowAndSave_Title", resourceCulture);
            }
        }
        
        public static string ExchangeObjectiveLens_Title {
            get {
                return ResourceManager.GetString("ExchangeObjectiveLens_Title", resourceCulture);
            }
        }
        
        public static string EXEC_ActionComposite_Abort {
            get {
                return ResourceManager.GetString("EXEC_ActionComposite_Abort", resourceCulture);
            }
        }
        
        public static string EXEC_ActionItemCH_Exec {
            get {
                return ResourceManager.GetString("EXEC_ActionItemCH_Exec", resourceCulture);
            }
        }
        
        public static string EXEC_ActionItemCH_LaserAlarm {
            get {
                return ResourceManager.GetString("EXEC_ActionItemCH_LaserAlarm", resourceCulture);
            }
        }
        
        public static string EXEC_ActionItemCH_LaserNotFound {
            get {
                return ResourceManager.GetString("EXEC_ActionItemCH_LaserNotFound", resourceCulture);
            }
        }
        
        public static string EXEC_ActionItemCH_LaserUnstable {
            get {
                return ResourceManager.GetString("EXEC_ActionItemCH_LaserUnstable", resourceCulture);
            }
        }
        
        public static string EXEC_ActionItemFW_Exec {
            get {
                return ResourceManager.GetString("EXEC_ActionItemFW_Exec", resourceCulture);
            }
        }
        
        public static string EXEC_ActionItemZRel_Exec {
            get {
                return ResourceManager.GetString("EXEC_ActionItemZRel_Exec", resourceCulture);
            }
        }
        
        public static string EXEC_ActivationUtil_AssemblyValue {
            get {
                return ResourceManager.GetString("EXEC_ActivationUtil_AssemblyValue", resourceCulture);
            }
        }
        
        public static string EXEC_ActivationUtil_DateTimeIsOld {
            get {
                return ResourceManager.GetString("EXEC_ActivationUtil_DateTimeIsOld", resourceCulture);
            }
        }
        
        public static string EXEC_ActivationUtil_MrHBase64Index {
            get {
                return ResourceManager.GetString("EXEC_ActivationUtil_MrHBase64Index", resourceCulture);
            }
        }
        
        public static string EXEC_ActivationUtil_MrHBase64list {
            get {
                return ResourceManager.GetString("EXEC_ActivationUtil_MrHBase64list", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_AcapGrabStart {
            get {
                return ResourceManager.GetString("EXEC_APX3312_AcapGrabStart", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_AcapReflectParam {
            get {
                return ResourceManager.GetString("EXEC_APX3312_AcapReflectParam", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_AcapSetInfo {
            get {
                return ResourceManager.GetString("EXEC_APX3312_AcapSetInfo", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_cantFindFile {
            get {
                return ResourceManager.GetString("EXEC_APX3312_cantFindFile", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_ChannelValue {
            get {
                return ResourceManager.GetString("EXEC_APX3312_ChannelValue", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_CheckDeviceStatus {
            get {
                return ResourceManager.GetString("EXEC_APX3312_CheckDeviceStatus", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_GrabStop {
            get {
                return ResourceManager.GetString("EXEC_APX3312_GrabStop", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_iniFile {
            get {
                return ResourceManager.GetString("EXEC_APX3312_iniFile", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_InitializeGrabber {
            get {
                return ResourceManager.GetString("EXEC_APX3312_InitializeGrabber", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_null {
            get {
                return ResourceManager.GetString("EXEC_APX3312_null", resourceCulture);
            }
        }
        
        public static string EXEC_APX3312_SetShutterTrigger {
            get {
                return ResourceManager.GetString("EXEC_APX3312_SetShutterTrigger", resourceCulture);
            }
        }
        
        public static string EXEC_Attachment_GetColRowCownt {
            get {
                return ResourceManager.GetString("EXEC_Attachment_GetColRowCownt", resourceCulture);
            }
        }
        
        public static string EXEC_Attachment_GetWellCount2 {
            get {
                return ResourceManager.GetString("EXEC_Attachment_GetWellCount2", resourceCulture);
            }
        }
        
        public static string EXEC_BGRA32_GenLUT {
            get {
                return ResourceManager.GetString("EXEC_BGRA32_GenLUT", resourceCulture);
            }
        }
        
        public static string EXEC_BlockingTaskWorker_Fails {
            get {
                return ResourceManager.GetString("EXEC_BlockingTaskWorker_Fails", resourceCulture);
            }
        }
        
        public static string EXEC_Boollnvereter_Boolean {
            get {
                return ResourceManager.GetString("EXEC_Boollnvereter_Boolean", resourceCulture);
            }
        }
        
        public static string EXEC_CalibrationStart_CurrentObjectiveLens {
            get {
                return ResourceManager.GetString("EXEC_CalibrationStart_CurrentObjectiveLens", resourceCulture);
            }
        }
        
        public static string EXEC_CalibrationStart_MagnificationOfLens {
            get {
                return ResourceManager.GetString("EXEC_CalibrationStart_MagnificationOfLens", resourceCulture);
            }
        }
        
        public static string EXEC_CameraFactory_NameError {
            get {
                return ResourceManager.GetString("EXEC_CameraFactory_NameError", resourceCulture);
            }
        }
        
        public static string EXEC_CameraFunc_Binning {
            get {
                return ResourceManager.GetString("EXEC_CameraFunc_Binning", resourceCulture);
            }
        }
        
        public static string EXEC_CameraFunc_Gain {
            get {
                return ResourceManager.GetString("EXEC_CameraFunc_Gain", resourceCulture);
            }
        }
        
        public static string EXEC_CameraLink_OtherError {
            get {
                return ResourceManager.GetString("EXEC_CameraLink_OtherError", resourceCulture);
            }
        }
        
        public static string EXEC_CameraLink_PORT_OPEN_Error {
            get {
                return ResourceManager.GetString("EXEC_CameraLink_PORT_OPEN_Error", resourceCulture);
            }
        }
        
        public static string EXEC_CameraLink_PORT_OPEN_SETTING_Error {
            get {
                return ResourceManager.GetString("EXEC_CameraLink_PORT_OPEN_SETTING_Error", resourceCulture);
            }
        }
        
        public static string EXEC_CameraLink_PortNameNotFound {
            get {
                return ResourceManager.GetString("EXEC_CameraLink_PortNameNotFound", resourceCulture);
            }
        }
        
        public static string EXEC_CameraProvider_CemeraAlreadyExists {
            get {
                return ResourceManager.GetString("EXEC_CameraProvider_CemeraAlreadyExists", resourceCulture);
            }
        }
        
        public static string EXEC_CameraProvider_null {
            get {
                return ResourceManager.GetString("EXEC_CameraProvider_null", resourceCulture);
            }
        }
        
        public static string EXEC_CameraProvider_param {
            get {
                return ResourceManager.GetString("EXEC_CameraProvider_param", resourceCulture);
            }
        }
        
        public static string EXEC_CategoryXAxisConverter_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_CategoryXAxisConverter_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_ChanberShapeInformation_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_ChanberShapeInformation_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_ChannelPreset_FailedToDeleteFile {
            get {
                return ResourceManager.GetString("EXEC_ChannelPreset_FailedToDeleteFile", resourceCulture);
            }
        }
        
        public static string EXEC_CommandMisc_ECameraStatusError {
            get {
                return ResourceManager.GetString("EXEC_CommandMisc_ECameraStatusError", resourceCulture);
            }
        }
        
        public static string EXEC_CommandMisc_SendErrorCommand {
            get {
                return ResourceManager.GetString("EXEC_CommandMisc_SendErrorCommand", resourceCulture);
            }
        }
        
        public static string EXEC_CVMessageListDialog_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_CVMessageListDialog_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_DarkFrameAcquisition_TimeOut {
            get {
                return ResourceManager.GetString("EXEC_DarkFrameAcquisition_TimeOut", resourceCulture);
            }
        }
        
        public static string EXEC_DCam_DCAMGrabStart {
            get {
                return ResourceManager.GetString("EXEC_DCam_DCAMGrabStart", resourceCulture);
            }
        }
        
        public static string EXEC_DCam_DCAMGrabStop {
            get {
                return ResourceManager.GetString("EXEC_DCam_DCAMGrabStop", resourceCulture);
            }
        }
        
        public static string EXEC_DCam_Open {
            get {
                return ResourceManager.GetString("EXEC_DCam_Open", resourceCulture);
            }
        }
        
        public static string EXEC_DCAMWrapper_GrabStop {
            get {
                return ResourceManager.GetString("EXEC_DCAMWrapper_GrabStop", resourceCulture);
            }
        }
        
        public static string EXEC_DecimalPlacesToSmallChange_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_DecimalPlacesToSmallChange_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_DeviceCSU_InvalidValue {
            get {
                return ResourceManager.GetString("EXEC_DeviceCSU_InvalidValue", resourceCulture);
            }
        }
        
        public static string EXEC_DeviceFactory_CreateGrabberDevice {
            get {
                return ResourceManager.GetString("EXEC_DeviceFactory_CreateGrabberDevice", resourceCulture);
            }
        }
        
        public static string EXEC_DPCparam_InvalidParam_x {
            get {
                return ResourceManager.GetString("EXEC_DPCparam_InvalidParam_x", resourceCulture);
            }
        }
        
        public static string EXEC_DPCparam_InvalidParam_y {
            get {
                return ResourceManager.GetString("EXEC_DPCparam_InvalidParam_y", resourceCulture);
            }
        }
        
        public static string EXEC_DPCparam_NoImage {
            get {
                return ResourceManager.GetString("EXEC_DPCparam_NoImage", resourceCulture);
            }
        }
        
        public static string EXEC_Dummy_InterfaceName {
            get {
                return ResourceManager.GetString("EXEC_Dummy_InterfaceName", resourceCulture);
            }
        }
        
        public static string EXEC_EnumBoolean_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_EnumBoolean_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_EnumToString_InvalidConversion {
            get {
                return ResourceManager.GetString("EXEC_EnumToString_InvalidConversion", resourceCulture);
            }
        }
        
        public static string EXEC_Environment_CurrentTemp_Alarm {
            get {
                return ResourceManager.GetString("EXEC_Environment_CurrentTemp_Alarm", resourceCulture);
            }
        }
        
        public static string EXEC_Environment_CurrentTemp_Status {
            get {
                return ResourceManager.GetString("EXEC_Environment_CurrentTemp_Status", resourceCulture);
            }
        }
        
        public static string EXEC_Environment_CurrentTemp_Type {
            get {
                return ResourceManager.GetString("EXEC_Environment_CurrentTemp_Type", resourceCulture);
            }
        }
        
        public static string EXEC_Environment_CurrentTemperature_ShutDown {
            get {
                return ResourceManager.GetString("EXEC_Environment_CurrentTemperature_ShutDown", resourceCulture);
            }
        }
        
        public static string EXEC_EquipmentProvider_AFparameter {
            get {
                return ResourceManager.GetString("EXEC_EquipmentProvider_AFparameter", resourceCulture);
            }
        }
        
        public static string EXEC_EquipmentProvider_VersionUpdateFailure {
            get {
                return ResourceManager.GetString("EXEC_EquipmentProvider_VersionUpdateFailure", resourceCulture);
            }
        }
        
        public static string EXEC_Experiment_IsNotValidDirectory {
            get {
                return ResourceManager.GetString("EXEC_Experiment_IsNotValidDirectory", resourceCulture);
            }
        }
        
        public static string EXEC_Experiment_SelectFolder_FolderNameTooLong {
            get {
                return ResourceManager.GetString("EXEC_Experiment_SelectFolder_FolderNameTooLong", resourceCulture);
            }
        }
        
        public static string EXEC_FileNameToBitmapSource_ConvertBack {
            get {
                return ResourceManager.GetString("EXEC_FileNameToBitmapSource_ConvertBack", resourceCulture);
            }
        }
        
        public static string EXEC_FilteredImage_BinaryImage {
            get {
                return ResourceManager.GetString("EXEC_FilteredImage_BinaryImage", resourceCulture);
            }
        }
        
        public static string EXEC_FilteredImage_FilteredImage {
            get {
                return ResourceManager.GetString("EXEC_FilteredImage_FilteredImage", resourceCulture);
            }
        }
        
        public static string EXEC_FlatFieldCorrection_GetFlatFieldImage {
            get {
                return ResourceManager.GetString("EXEC_FlatFieldCorrection_GetFlatFieldImage", resourceCulture);
            }
        }
        
        public static string EXEC_FlatFieldCorrection_LoadError {
            get {
                return ResourceManager.GetString("EXEC_FlatFieldCorrection_LoadError", resourceCulture);
            }
        }
        
        public static string EXEC_FlatFieldCorrection_NotExist_YCV {
            get {
                return ResourceManager.GetString("EXEC_FlatFieldCorrection_NotExist_YCV", resourceCulture);
            }
        }
        
        public static string EXEC_FlatFieldCorrection_YCVLoader_assign {
            get {
                return ResourceManager.GetString("EXEC_FlatFieldCorrection_YCVLoader_assign", resourceCulture);
            }
        }
        
        public static string EXEC_FlatFieldCorrection_YCVLoader_size {
            get {
                return ResourceManager.GetString("EXEC_FlatFieldCorrection_YCVLoader_size", resourceCulture);
            }
        }
        
        public static string EXEC_FrameGrabbed_cantFind {
            get {
                return ResourceManager.GetString("EXEC_FrameGrabbed_cantFind", resourceCulture);
            }
        }
        
        public static string EXEC_FrameGrabber_AndorGrabStart {
            get {
                return ResourceManager.GetString("EXEC_FrameGrabber_AndorGrabStart", resourceCulture);
            }
        }
        
        public static string EXEC_FrameGrabber_AndorGrabStop {
            get {
                return ResourceManager.GetString("EXEC_FrameGrabber_AndorGrabStop", resourceCulture);
            }
        }
        
        public static string EXEC_FrameGrabber_Open {
            get {
                return ResourceManager.GetString("EXEC_FrameGrabber_Open", resourceCulture);
            }
        }
        
        public static string EXEC_FWProvider_RemoveAlarm {
            get {
                return ResourceManager.GetString("EXEC_FWProvider_RemoveAlarm", resourceCulture);
            }
        }
        
        public static string EXEC_HSV_notValidRGB {
            get {
                return ResourceManager.GetString("EXEC_HSV_notValidRGB", resourceCulture);
            }
        }
        
        public static string EXEC_ICMSchemaUtil_LoadError {
            get {
                return ResourceManager.GetString("EXEC_ICMSchemaUtil_LoadError", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_Buffer {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_Buffer", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_CameraStatus {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_CameraStatus", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_CameraStatus_AQ {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_CameraStatus_AQ", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_FRAMESKIP {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_FRAMESKIP", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_GainType {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_GainType", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_TimeOut_AQ_CaptureIdleEvent {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_TimeOut_AQ_CaptureIdleEvent", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_TimeOut_CaptureIdleEvent {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_TimeOut_CaptureIdleEvent", resourceCulture);
            }
        }
        
        public static string EXEC_ImageAcquisition_TimeOut_doneEvent {
            get {
                return ResourceManager.GetString("EXEC_ImageAcquisition_TimeOut_doneEvent", resourceCulture);
            }
        }
        
        public static string ImageAcquisition_AcquisitionError {
            get {
                return ResourceManager.GetString("ImageAcquisition_AcquisitionError", resourceCulture);
            }
        }
        
        public static string ImageAcquisition_LiveAcquisitionError {
            get {
                return ResourceManager.GetString("ImageAcquisition_LiveAcquisitionError", resourceCulture);
            }
        }
        
        public static string ImageAcquisition_ReleaseAction_NoAction {
            get {
                return ResourceManager.GetString("ImageAcquisition_ReleaseAction_NoAction", resourceCulture);
            }
        }
        
        public static string ImageAcquisition_ReleaseMemory_ForceLOHCompactionGC {
            get {
                return ResourceManager.GetString("ImageAcquisition_ReleaseMemory_ForceLOHCompactionGC", resourceCulture);
            }
        }
        
        public static string ImageAcquisition_ReleaseMemory_ForceNormalGC {
            get {
                return ResourceManager.GetString("ImageAcquisition_ReleaseMemory_ForceNormalGC", resourceCulture);
            }
        }
    }
}
