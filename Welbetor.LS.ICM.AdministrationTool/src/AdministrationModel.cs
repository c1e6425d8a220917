/*
 * Holds the editing state of the administration tool: equipment settings for each machine and
 * handler, the selected machine and handler types, and the deploy settings. The constructor fills
 * two dictionaries with default settings, one keyed by machine type and one by handler type.
 * CurrentEquipmentInfo picks an entry from one of them using the current handler and machine type.
 * Initialize reads the equipment, calibration and system setting files and writes their values
 * into the selected entry, so the current types must be set before that entry is touched. Dispose
 * releases the camera manager that Initialize loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.Function;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.Robot;
using Welbetor.LS.ICM.Util;
using static Welbetor.LS.ICM.Util.CQ1AdminToolLauncher;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// AdminToolのModel
    /// </summary>
    public class AdministrationModel : IDisposable
    {
        #region フィールド
        EMachineType currentMachineType;
        EHandlingMachineType currentHandlingMachineType;
        DeploySetting currentDeploySetting;
        DeploySetting defaultDeploySetting;

        /// <summary>
        /// Keyed by machine type; CurrentEquipmentInfo consults it only when the current handler
        /// type is Nothing.
        /// </summary>
        Dictionary<EMachineType, TargetEquipmentInfo> editItemDic = new Dictionary<EMachineType, TargetEquipmentInfo>();
        /// <summary>
        /// Keyed by handler type; the constructor stores only an SS2000 entry here.
        /// </summary>
        Dictionary<EHandlingMachineType, TargetEquipmentInfo> editHandlerItemDic = new Dictionary<EHandlingMachineType, TargetEquipmentInfo>();
        /// <summary>
        /// Starts at Enable until a caller sets Setting8dot3Value.
        /// </summary>
        Setting8dot3Option setting8dot3Value = Setting8dot3Option.Enable;
        #endregion
        public AdministrationModel()
        {
            // Default ICM settings with handler type RobotOnly. The value members are generated
            // once here. The Get/Gen members hold method groups, so fresh defaults can be rebuilt
            // later. Both ICM cameras get an adjustment parameter and a laser calibration list
            // built with that camera's own ratio.
            TargetEquipmentInfo ICMInfo = new TargetEquipmentInfo
            {
                MachineType = EMachineType.ICM,
                HandlingMachineType = EHandlingMachineType.RobotOnly,
                Config = EquipmentProvider.GenDefaultEquipmentConfigurationICM(),
                MachineData = MachineDataDefine.ICM,
                SerialCommunication = SerialCommunication.GenDefaultICM(),
                GasMixerParameter = GasMixerParameter.GenDefaultICM(),
                ExternalControlSetting = ExternalControlSetting.GenDefaultICM(),
                CVMetadataSystemParameter = CV8kMetadataSystemParameter.GenDefault(),
                LaserCalibrationDic = new Dictionary<CameraName, LaserCalibrationList>()
                {
                    {CameraName.ICMCapture, LaserCalibrationList.GenDefault_ICM(LaserCalibrationList.GetLaserCalibrationRatio(CameraName.ICMCapture))},
                    {CameraName.ICMCaptureTACmos, LaserCalibrationList.GenDefault_ICM(LaserCalibrationList.GetLaserCalibrationRatio(CameraName.ICMCaptureTACmos))},
                },
                UsableCameraList = EquipmentProvider.GetCameraListICM(),
                AdjustmentParameterDic = new Dictionary<CameraName, AdjustmentParameter>()
                {
                    { CameraName.ICMCapture, AdjustmentParameter.GenDefault_ICM(CameraName.ICMCapture)},
                    { CameraName.ICMCaptureTACmos, AdjustmentParameter.GenDefault_ICM(CameraName.ICMCaptureTACmos)},
                },
                GetDefaultConfig = EquipmentProvider.GenDefaultEquipmentConfigurationICM,
                GetDeafultLightSourceList = LightSourceList.GetAllLightSourceICM,
                GetDeafultEmissionFiltersList = EmissionFilterList.GetAllFilterICM,
                GetDeafultObjectiveLensList = EquipmentConfiguration.GetAllObjectiveLensesICM,
                GetDefaultSerialCommunication = SerialCommunication.GenDefaultICM,
                GetDefaultGasMixerParameter = GasMixerParameter.GenDefaultICM,
                GenDefaultLaserCalibrationList = LaserCalibrationList.GenDefault_ICM,
                GenAdjustmentParameter = AdjustmentParameter.GenDefault_ICM,
                GetDefaultExternalControlSetting = ExternalControlSetting.GenDefaultICM
            };
            EditItemDic.Add(EMachineType.ICM, ICMInfo);

            // The CQ entry is a TargetEquipmentInfoCQV built by its own parameterless constructor
            // and stored in the same machine-type dictionary.
            TargetEquipmentInfoCQV cqvInfo = new TargetEquipmentInfoCQV();
            EditItemDic.Add(EMachineType.CQ, cqvInfo);

            // This entry still reports MachineType ICM but is stored by handler type, so it is
            // reached only when CurrentHandlingMachineType is SS2000.
            TargetEquipmentInfo info = new TargetEquipmentInfo
            {
                MachineType = EMachineType.ICM,
                HandlingMachineType = EHandlingMachineType.SS2000,
                IsEditComPort = false,
                Config = EquipmentProvider.GenDefaultEquipmentConfigurationSS2000(),
                MachineData = MachineDataDefine.ICM,
                SerialCommunication = SerialCommunication.GenDefaultSS2000(),
                GasMixerParameter = GasMixerParameter.GenDefaultICM(),
                ExternalControlSetting = ExternalControlSetting.GenDefaultSS2000(),
                CVMetadataSystemParameter = CV8kMetadataSystemParameter.GenDefault(),
                LaserCalibrationDic = new Dictionary<CameraName, LaserCalibrationList>()
                {
                    {CameraName.ICMCaptureTACmos, LaserCalibrationList.GenDefault_ICM(LaserCalibrationList.GetLaserCalibrationRatio(CameraName.ICMCaptureTACmos))},
                },
                UsableCameraList = EquipmentProvider.GetCameraListSS2000(),
                AdjustmentParameterDic = new Dictionary<CameraName, AdjustmentParameter>()
                {
                    { CameraName.ICMCaptureTACmos, AdjustmentParameter.GenDefault_ICM(CameraName.ICMCaptureTACmos)},
                },
                GetDefaultConfig = EquipmentProvider.GenDefaultEquipmentConfigurationSS2000,
                GetDeafultLightSourceList = LightSourceList.GetAllLightSourceICM,
                GetDeafultEmissionFiltersList = EmissionFilterList.GetAllFilterICM,
                GetDeafultObjectiveLensList = EquipmentConfiguration.GetAllObjectiveLensesSS2000,
                GetDefaultSerialCommunication = SerialCommunication.GenDefaultSS2000,
                GenDefaultLaserCalibrationList = LaserCalibrationList.GenDefault_ICM,
                GenAdjustmentParameter = AdjustmentParameter.GenDefault_ICM,
                GetDefaultExternalControlSetting = ExternalControlSetting.GenDefaultSS2000
            };
            // Unlike the ICM entry, the SS2000 entry has IsEditComPort false and only one camera,
            // ICMCaptureTACmos, in both per-camera dictionaries.
            EditHandlerItemDic.Add(EHandlingMachineType.SS2000, info);

            // High-resolution entry built from CV1000 defaults, with one camera whose laser
            // calibration uses a fixed ratio of 1.0. HandlingMachineType, GasMixerParameter,
            // ExternalControlSetting, CVMetadataSystemParameter and their default delegates are
            // left unset.
            TargetEquipmentInfo ICMHighResolutionInfo = new TargetEquipmentInfo
            {
                MachineType = EMachineType.ICM_HighResolution,
                Config = EquipmentProvider.GenDefaultEquipmentConfigurationCV1000(),
                MachineData = MachineDataDefine.CV1000,
                SerialCommunication = SerialCommunication.GenDefaultCV1000(),
                LaserCalibrationDic = new Dictionary<CameraName, LaserCalibrationList>()
                {
                    {CameraName.CV8000_Capture1, LaserCalibrationList.GenDefault_CV1000((decimal)1.0) },
                },
                UsableCameraList = EquipmentProvider.GetCameraListCV1000(),
                AdjustmentParameterDic = new Dictionary<CameraName, AdjustmentParameter>()
                {
                    { CameraName.CV8000_Capture1, AdjustmentParameter.GenDefault_ICM(CameraName.CV8000_Capture1)},
                },
                GetDeafultLightSourceList = LightSourceList.GetAllLightSourceCV1000,
                GetDefaultConfig = EquipmentProvider.GenDefaultEquipmentConfigurationCV1000,
                GetDeafultEmissionFiltersList = EmissionFilterList.GetAllFilterICM,
                GetDeafultObjectiveLensList = EquipmentConfiguration.GetAllObjectiveLensesCV1000,
                GetDefaultSerialCommunication = SerialCommunication.GenDefaultCV1000,
                GenDefaultLaserCalibrationList = LaserCalibrationList.GenDefault_CV1000,
                GenAdjustmentParameter = AdjustmentParameter.GenDefault_CV1000

            };
            EditItemDic.Add(EMachineType.ICM_HighResolution, ICMHighResolutionInfo);
        }

        #region プロパティ
        /// <summary>
        /// ワークフォルダ
        /// </summary>
        public static string WorkFolder
        {
            get { return FolderUtil.GetAdministrationTool(); }
        }

        /// <summary>
        /// 編集項目ごとの設定値群
        /// </summary>
        public Dictionary<EMachineType, TargetEquipmentInfo> EditItemDic
        {
            get { return editItemDic; }
            // Replacing the dictionary also discards every entry the constructor built.
            set { editItemDic = value; }
        }

        public Dictionary<EHandlingMachineType, TargetEquipmentInfo> EditHandlerItemDic
        {
            get { return editHandlerItemDic; }
            set { editHandlerItemDic = value; }
        }

        /// <summary>
        /// データを取っておく機種
        /// </summary>
        public EMachineType CurrentMachineType
        {
            get { return currentMachineType; }
            set { currentMachineType = value; }
        }
        /// <summary>
        /// データを取っておくハンドラー
        /// </summary>
        public EHandlingMachineType CurrentHandlingMachineType
        {
            get { return currentHandlingMachineType; }
            set { currentHandlingMachineType = value; }
        }

        /// <summary>
        /// ユーザーが編集した設定群
        /// </summary>
        public TargetEquipmentInfo CurrentEquipmentInfo
        {
            get
            {
                // The handler type takes precedence. Any value other than Nothing is looked up in
                // EditHandlerItemDic, so it must have an entry there or the indexer throws
                // KeyNotFoundException. Example: ICM with SS2000 returns the SS2000 entry, while
                // ICM with Nothing returns the ICM entry.
                if (currentHandlingMachineType != EHandlingMachineType.Nothing)
                    return EditHandlerItemDic[currentHandlingMachineType];
                else
                    return EditItemDic[currentMachineType];
            }
        }

        /// <summary>
        /// 現在の装置ショートネームと機能制限の設定
        /// </summary>
        public DeploySetting CurrentDeploySetting
        {
            get { return currentDeploySetting; }
            set { currentDeploySetting = value; }
        }

        /// <summary>
        /// 読み込んだ装置ショートネームと機能制限のデフォルト設定
        /// </summary>
        public DeploySetting DefaultDeploySetting
        {
            get
            {
                // Loaded lazily and cached after the first successful load. When DeploySetting.xml
                // is absent the property returns null and checks for the file again on the next
                // read.
                if (defaultDeploySetting == null)
                {
                    string path = Path.Combine(FolderUtil.GetAppStartupFolder(), "DeploySetting.xml");
                    if (File.Exists(path))
                    {
                        defaultDeploySetting = DeploySetting.Load(path);
                    }
                }

                return defaultDeploySetting;
            }
        }

        /// <summary>
        /// 装置定義ファイルのパス
        /// </summary>
        public string EquipmentConfigPath
        {
            get { return Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"); }
        }

        /// <summary>
        /// 無人化オプションか
        /// </summary>
        public bool IsSilentMode
        {
            get;
            set;
        }

        /// <summary>
        /// 8.3形式の設定オプション
        /// </summary>
        public Setting8dot3Option Setting8dot3Value
        {
            get { return setting8dot3Value; }
            set { setting8dot3Value = value; }
        }

        /// <summary>
        /// 現在編集中の装置のプロダクト名
        /// </summary>
        public string ViewProductName
        {
            get
            {
                // Falls back to CQ1 when the machine is not ICM_HighResolution and no deploy
                // setting is set. Example: ICM_HighResolution yields the enum name, so
                // SoftwareName reads "ICM_HighResolution Administration Tool"; ICM with a deploy
                // setting yields its Product value.
                string productName = "CQ1";

                if (CurrentMachineType == EMachineType.ICM_HighResolution)
                {
                    productName = EMachineType.ICM_HighResolution.ToString();
                }
                else if (CurrentDeploySetting != null)
                {
                    productName = CurrentDeploySetting.Product;
                }

                return productName;
            }
        }

        /// <summary>
        /// ソフトウェア名（プロダクト名含む）
        /// </summary>
        public string SoftwareName
        {
            get
            {
                return ViewProductName + " Administration Tool";
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 初期化。<see cref="AdministrationModel.CurrentMachineType"/>は装置定義ファイルの機種に設定する
        /// </summary>
        public void Initialize()
        {
            //単眼/複眼で変わりうるカメラのパス情報を一時的にCamerassetting.xmlから取得する
            CameraAssignManager.Current.LoadCameraParameterList(true);

            // The tool writes the default sample containers that are missing: the instrument
            // program starts it for that when it finds fewer than the defaults.
            EquipmentProvider provider = new EquipmentProvider();
            // Reads the equipment definition at EquipmentConfigPath together with the attachment,
            // container, lens calibration, autofocus and laser calibration files from their
            // folders.
            provider.LoadEquipmentFiles(
                this.EquipmentConfigPath,
                FolderUtil.GetSystemConfigurationAttachment(),
                FolderUtil.GetSystemConfigurationContainer(true),
                FolderUtil.GetUserConfigurationContainer(),
                Path.Combine(FolderUtil.GetCalibrationFolder(), "ObjectiveLensCalibrationList.xml"),
                Path.Combine(FolderUtil.GetSystemCondition(), "AutoFocusParameterList.xml"),
                Path.Combine(FolderUtil.GetSystemCondition(), "LaserCalibrationList.xml"),
                doCreateDefaultFile: true);

            // Both current types must be set from the file before CurrentEquipmentInfo is read,
            // because that property selects its entry from them. The loaded values then go into
            // the entry that matches the file's machine and handler.
            CurrentMachineType = provider.MachineType;
            CurrentHandlingMachineType = provider.HandlingMachineType;
            CurrentEquipmentInfo.Config = provider.Config;

            // The camera in use is derived from the loaded port information and recorded as the
            // startup camera. It is also the key under which the loaded laser calibration is
            // stored; the indexer adds the key if the constructor did not create it.
            var camera = EquipmentProvider.GetCurrentCameraName(provider.Config.CameraPortInfos);
            CurrentEquipmentInfo.CameraNameAtStartup = camera;

            CurrentEquipmentInfo.LaserCalibrationDic[camera] = provider.LaserCalibrationList;
            string adjustmentParameterPath = Path.Combine(FolderUtil.GetSystemCondition(), "AdjustmentParameter.xml");
            // Without AdjustmentParameter.xml, the constructor's default adjustment for that
            // camera stays, if one exists.
            if (File.Exists(adjustmentParameterPath))
            {
                CurrentEquipmentInfo.AdjustmentParameterDic[camera] = EquipmentProvider.LoadAdjustmentParameter(adjustmentParameterPath, CurrentMachineType, camera, false);
            }

            // A file without an operating environment takes the one from the entry's
            // DefaultConfig.
            if (CurrentEquipmentInfo.Config.OperatingEnvironment == null)
            {
                CurrentEquipmentInfo.Config.OperatingEnvironment = CurrentEquipmentInfo.DefaultConfig.OperatingEnvironment;
            }
            // Takes a Clone of the cached default rather than the cached object itself; stays null
            // when DeploySetting.xml does not exist.
            currentDeploySetting = DefaultDeploySetting?.Clone() as DeploySetting;

            // SystemSetting.xmlからRC/GMを取得。デフォルト設定の装置短縮名と機能制限をSystemSetting.xmlのDeploySettingから書き換え
            string systemSettingPath = SystemSetting.FilePath;
            if (File.Exists(systemSettingPath))
            {
                SystemSetting systemSetting = SystemSetting.Load(systemSettingPath);

                // Serial settings are replaced unconditionally when SystemSetting.xml exists.
                // External control, metadata and gas mixer values replace the defaults only when
                // the file provides them.
                CurrentEquipmentInfo.SerialCommunication = systemSetting.SerialCommunication;

                if (systemSetting.ExternalControlSetting != null)
                {
                    CurrentEquipmentInfo.ExternalControlSetting = systemSetting.ExternalControlSetting;
                }

                // Only AnalysisEnabled is taken from the system file's deploy setting; the other
                // deploy values stay as read from DeploySetting.xml.
                if (systemSetting.DeploySetting != null && DeploySettingUtil.CheckDiffDeploy(currentDeploySetting, systemSetting.DeploySetting))
                {
                    // ユーザーがDeploySetting.xmlの値を変えてる際、SystemSetting.xmlに解析機能の "有効"/"無効" をセット出来る
                    currentDeploySetting.AnalysisEnabled = systemSetting.DeploySetting.AnalysisEnabled;
                }

                if (systemSetting.CVMetadataSystemParameter != null)
                {
                    CurrentEquipmentInfo.CVMetadataSystemParameter = systemSetting.CVMetadataSystemParameter;
                }
                if (systemSetting.GasMixerParameter != null)
                {
                    CurrentEquipmentInfo.GasMixerParameter = systemSetting.GasMixerParameter;
                }
            }
        }

        /// <summary>
        /// 指定した機種に装置定義ファイルがない場合生成して。その機種へ初期化する。装置定義ファイルがある場合も指定した機種に初期化する。
        /// </summary>
        /// <param name="machine">対象の機種</param>
        /// <param name="handlingMachine">対象のハンドラー</param>
        public void Initialize(EMachineType machine, EHandlingMachineType handlingMachine = EHandlingMachineType.Nothing)
        {
            string filePath = this.EquipmentConfigPath;       // 装置定義ファイルのパス

            // Without an equipment file, the requested types are set first so CurrentEquipmentInfo
            // picks that entry. Its freshly generated default configuration is then saved as the
            // file Initialize loads. Example: a missing file with CQ and Nothing saves the CQ
            // entry's default configuration.
            if (!File.Exists(this.EquipmentConfigPath))
            {
                // 対象の機種に定義ファイルを作成する
                CurrentMachineType = machine;
                CurrentHandlingMachineType = handlingMachine;
                this.CurrentEquipmentInfo.GetDefaultConfig().Save(filePath);
            }

            // Initialize overwrites both current types with those read from the file.
            this.Initialize();

            // 指定した機種に切り替える
            CurrentMachineType = machine;
            // Reset afterwards. If an existing file names another type, CurrentEquipmentInfo now
            // points at the requested entry, which holds constructor defaults rather than the
            // values loaded into the file's entry.
            CurrentHandlingMachineType = handlingMachine;
        }
        #endregion

        /// Dispose
        public void Dispose()
        {
            // Does nothing when no camera manager exists; otherwise it closes every camera before
            // aborting the device interface.
            if (CameraAssignManager.Current != null)
            {
                CameraAssignManager.Current.CloseAllCamera();
                CameraAssignManager.Current.AbortDeviceInterface(true);
            }
        }
    }
}
