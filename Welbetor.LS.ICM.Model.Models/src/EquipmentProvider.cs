/*
 * Builds and holds the instrument description used across the application. LoadEquipmentFiles
 * reads or creates the equipment configuration and, for an old file version, backs it up and
 * upgrades it. It then loads attachments, containers, lens calibration, autofocus, laser and
 * camera calibration, and for CQV machines environment calibration, storing each in a property.
 * Assigning Config refreshes the cached machine types and option units. Assigning AFParamList
 * publishes the list and the lens lookup method to the static AFConditionProvider, so the last
 * instance to load is the one autofocus code consults. Query methods then answer autofocus, stage
 * direction and Z limit questions from this state, while static helpers build default
 * configurations and camera lists.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using Welbetor.LS.ICM.FrameWorkService;
    using Welbetor.LS.ICM.ImageLib.CaptureDevice;
    using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
    using Welbetor.LS.ICM.LocalizeResource.Properties;
    using Welbetor.LS.ICM.Models.ModelData.Primitive;
    using Welbetor.LS.ICM.Models.ModelData.Schema;
    using Welbetor.LS.ICM.Util;

    /// <summary>
    /// 機器のプロパティを持つクラス
    /// </summary>
    public class EquipmentProvider
    {
        #region field

        /// <summary>
        /// Set only through the Config property, whose setter keeps machineType,
        /// handlingMachineType and optionUnits in step with it.
        /// </summary>
        private EquipmentConfiguration config;
        private AutoFocusParameterList afParamList;

        /// <summary>
        /// scopeの設定ファイル等を<typeparamref name="ObjectiveLens.Name"/>をキーにディクショナリにしたフィールド
        /// </summary>
        private Dictionary<string, AutoFocusParameter> afParameterOfLensDic = new Dictionary<string, AutoFocusParameter>();

        private LaserCalibrationList laserCalibrationList;
        /// <summary>
        /// Cached from the configuration by the Config setter; assigning a null configuration
        /// leaves the previous machine type and handling type in place rather than resetting them.
        /// </summary>
        private EMachineType machineType;
        private EHandlingMachineType handlingMachineType;
        private OptionUnitsWrapper optionUnits;
        #endregion

        #region private property

        // Z軸可動範囲管理パラメータ
        private ZPositions ZPositions { get; set; }
        #endregion

        /// <summary>
        /// Gets EquipmentConfigurationから<typeparamref name="ObjectiveLens.Name"/>をキーにディクショナリで管理するフィールド。
        /// 様々な値をScopeから取得するのに使用する
        /// </summary>
        public Dictionary<string, AutoFocusParameter> AfParameterOfLensDic
        {
            get
            {
                // Returns the live dictionary, not a copy, so callers see it cleared and refilled
                // each time LoadEquipmentFiles runs, and any change they make affects
                // GetAutoFocusParameterOfLens.
                return this.afParameterOfLensDic;
            }
        }

        /// <summary>
        /// 機器構成情報。設定時に機種情報とオプションユニット情報を更新する
        /// </summary>
        public EquipmentConfiguration Config
        {
            get
            {
                return this.config;
            }
            set
            {
                this.config = value;
                if (this.config != null)
                {
                    this.machineType = this.config.MachineType;
                    this.handlingMachineType = this.config.HandlingMachineType;
                }
                // Option units are rebuilt on every assignment, including a null one, from the
                // cached machine types; with a null config those are whatever the previous config
                // left.
                this.OptionUnits = new OptionUnitsWrapper(this.config, this.machineType, this.handlingMachineType);
            }
        }

        /// <summary>
        /// アタッチメント情報
        /// </summary>
        [XmlIgnore]
        public AttachmentsInformation AttachmentsInformation { get; set; }

        /// <summary>
        /// コンテナ情報
        /// </summary>
        [XmlIgnore]
        public ContainersInformation ContainersInformation { get; set; }

        /// <summary>
        /// 対物レンズの個体差補正
        /// </summary>
        public ObjectiveLensCalibrationList ObjectiveLensCalibrationList { get; set; }

        /// <summary>
        /// カメラ像位置補正
        /// </summary>
        public CameraCalibrationList CameraCalibrationList { get; set; }

        /// <summary>
        /// 雰囲気パラメータ
        /// </summary>
        public EnvironmentCalibration EnvironmentCalibration { get; set; }

        /// <summary>
        /// オートフォーカスパラメータ。設定時にAFConditionProviderへも反映する
        /// </summary>
        public AutoFocusParameterList AFParamList
        {
            get
            {
                return this.afParamList;
            }
            set
            {
                this.afParamList = value;
                // AFConditionProvider is static, so these two assignments make this instance's
                // list and lookup method global; another provider assigning AFParamList later
                // replaces both.
                AFConditionProvider.AFParamList = this.AFParamList;
                // The delegate is bound to this instance, so its lookups read afParameterOfLensDic
                // as it stands when called, not as it was when assigned.
                AFConditionProvider.GetAutoFocusParameterOfLensFunc = this.GetAutoFocusParameterOfLens;
            }
        }

        /// <summary>
        /// レーザ補正パラメータ
        /// </summary>
        public LaserCalibrationList LaserCalibrationList
        {
            get
            {
                return this.laserCalibrationList;
            }
            set
            {
                this.laserCalibrationList = value;
            }
        }

        /// <summary>
        /// 機種
        /// </summary>
        public EMachineType MachineType
        {
            get
            {
                return this.machineType;
            }
        }

        /// <summary>
        /// ハンドリング機種
        /// </summary>
        public EHandlingMachineType HandlingMachineType
        {
            get
            {
                return this.handlingMachineType;
            }
        }

        /// <summary>
        /// ハンドリング機器を持つ場合はtrue
        /// </summary>
        public bool HasHandling
        {
            get
            {
                // HasHandling, IsSS2000 and the stage offset helpers all derive from the handling
                // type cached by the Config setter, so they reflect the last assigned
                // configuration.
                return this.HandlingMachineType != EHandlingMachineType.Nothing;
            }
        }

        public bool IsCQ1
        {
            get
            {
                // True only for an ICM machine type with no handling unit; an ICM machine with
                // handling gives false.
                return this.MachineType.IsICM() && !this.HasHandling;
            }
        }

        public bool IsSS2000
        {
            get
            {
                return this.HandlingMachineType.IsSS2000();
            }
        }

        public bool IsCQV
        {
            get
            {
                return this.MachineType.IsCQV();
            }
        }

        /// <summary>
        /// オプションユニット情報
        /// </summary>
        public OptionUnitsWrapper OptionUnits
        {
            get
            {
                return this.optionUnits;
            }
            set
            {
                this.optionUnits = value;
            }
        }

        /// <summary>
        /// 各フォルダなどから取得した情報から、保持しているMicroscopeから取得する機器情報を作る関数
        /// </summary>
        /// <param name="equipmentConfigPath">機器構成情報とオプション情報のパス</param>
        /// <param name="systemAttachmentFolder">アタッチメントの情報が入ったフォルダのパス</param>
        /// <param name="systemContainerFolder">shareformatフォルダのパス</param>
        /// <param name="userContainerFolder">userformatフォルダのパス</param>
        /// <param name="lensCalibrationFilePath"> レンズの個体差補正のパス</param>
        /// <param name="afParameterFilePath">オートフォーカスの設定ファイルのパス</param>
        /// <param name="laserCalibrationFilePath">レーザー補正パラメータのパス</param>
        /// <param name="useDummyCamera">ダミーカメラを使用する場合はtrue</param>
        /// <param name="zPositions">Z軸可動範囲管理パラメータ</param>
        public void LoadEquipmentFiles(
            string equipmentConfigPath,
            string systemAttachmentFolder,
            string systemContainerFolder,
            string userContainerFolder,
            string lensCalibrationFilePath,
            string afParameterFilePath,
            string laserCalibrationFilePath,
            bool useDummyCamera = false,
            ZPositions zPositions = null,
            bool doCreateDefaultFile = false,
            string systemCollectionAttachmentFolder = null,
            string systemCollectionContainerFolder = null)
        {
            // Existence is checked before the read so the later branch can tell a freshly created
            // configuration from one loaded from disk.
            bool needCreate = (File.Exists(equipmentConfigPath) == false);
            var config = ICMSchemaUtil.ReadAndCreateDefaultFile<EquipmentConfiguration>(equipmentConfigPath, false);
            if (needCreate == true)
            {
                // A missing file gets the default single ICM camera port and is saved at once,
                // skipping the version check because current code wrote it.
                SetDefaultICMEquipmentConfig(ref config);
                config.Save(equipmentConfigPath);
            }
            else
            {
                // 設定ファイルのバージョンチェック
                if (config.FileInformation.Version != "1.0")
                {
                    // Any version other than exactly "1.0", older or newer, takes the upgrade
                    // path; the test is a plain string comparison.
                    Provider.Current.WriteLog(new OperationLog { Information = $"EquipmentConfiguration.xml version mismatch. \tFile={config.FileInformation.Version}\tCurrent=1.0" });

                    // バックアップファイル生成。バンクアップファイル名: EquipmentConfiguration_V1.xml.bak
                    var bakPath = Path.Combine(Path.GetDirectoryName(equipmentConfigPath), $"{typeof(EquipmentConfiguration).Name}_{config.FileInformation.Version}.xml.bak");
                    // Copying before Update keeps the on-disk original; for version "0.9" the
                    // backup is EquipmentConfiguration_0.9.xml.bak beside the file, and an
                    // existing backup of that name is overwritten.
                    File.Copy(equipmentConfigPath, bakPath, true);
                    Provider.Current.WriteLog(new OperationLog { Information = $"Backup file [{bakPath}] has made." });

                    // バージョンアップ処理
                    try
                    {
                        new EquipmentConfigurationUpdater().Update(config);
                    }
                    catch (Exception e)
                    {
                        // The original exception becomes the inner exception and nothing is saved,
                        // so the file on disk stays at the old version and the backup remains.
                        throw new Exception(Resources.EXEC_EquipmentProvider_VersionUpdateFailure, e);
                    }

                    // 保存
                    config.Save(equipmentConfigPath);
                    // Reached only after Update succeeded and the upgraded configuration was
                    // written back over the original path.
                    Provider.Current.WriteLog(new OperationLog { Information = $"EquipmentConfiguration.xml version updated." });
                }
            }

            // The camera name is read before any dummy substitution, so the laser calibration
            // default chosen later matches the configured real camera.
            var cameraName = GetCurrentCameraName(config.CameraPortInfos);
            if (useDummyCamera == true)
            {
                foreach (var camInfo in config.CameraPortInfos)
                {
                    // Each port's stage position is kept and written back after the parameter is
                    // replaced, so dummy mode changes the camera but not where it sits.
                    var pos = camInfo.CameraParameter.CameraPosition.Position;
                    camInfo.CameraParameter = CameraParameterFactory.CreateDummyCameraParameter();
                    // The key is rebuilt because the old one names the real camera; for port 2 it
                    // becomes "Port2," followed by the dummy camera's name.
                    camInfo.CameraParameterKey = $"Port{camInfo.Number},{camInfo.CameraParameter.Camera.Name}";
                    camInfo.CameraParameter.CameraPosition.Position = pos;
                }
            }

            // Set Config
            this.Config = config;

            // Attachmentを初期化
            var ats = AttachmentsInformation.GenDefault(systemAttachmentFolder, this.Config.MachineType, this.Config.HandlingMachineType);
            // Config was assigned just above, so MachineType and HandlingMachineType here come
            // from the loaded, possibly upgraded, file. Base attachments load first, then the
            // additional ones from the same folder.
            ats.LoadAttachments(systemAttachmentFolder);
            ats.LoadAdditionalAttachments(systemAttachmentFolder);
            // Only the SS2000 handling type loads collection attachments; a null folder argument
            // falls back to the system collection folder from FolderUtil.
            if (this.Config.HandlingMachineType == EHandlingMachineType.SS2000)
            {
                // SS2000の専用アタッチメントをロードする
                if (systemCollectionAttachmentFolder == null)
                {
                    systemCollectionAttachmentFolder = FolderUtil.GetSystemConfigurationCollectionAttachment();
                }
                ats.LoadCollectionAttachments(systemCollectionAttachmentFolder);
            }
            // The filter uses the machine type cached by the Config setter.
            ats.FilterMode = this.MachineType;
            this.AttachmentsInformation = ats;

            // Containerを初期化（Containerはスケジューラーでも取得する知見が必要なのでこのクラスとContainerInformationを分けている。）
            var cons = ContainersInformation.GenDefault(doCreateDefaultFile, systemContainerFolder, this.Config.HandlingMachineType);
            // System containers load before user ones, each tagged with its ETargetFolder so the
            // two sources stay distinguishable.
            cons.LoadContaineres(systemContainerFolder, ETargetFolder.System);
            cons.LoadContaineres(userContainerFolder, ETargetFolder.User);
            if (this.Config.HandlingMachineType == EHandlingMachineType.SS2000)
            {
                // SS2000の専用コンテナをロードする
                if (systemCollectionContainerFolder == null)
                {
                    systemCollectionContainerFolder = FolderUtil.GetSystemConfigurationCollectionContainer();
                }
                // As with attachments, collection containers are added only for the SS2000
                // handling type, with the folder defaulted when none is passed.
                cons.LoadCollectionContainers(systemCollectionContainerFolder, ETargetFolder.System);
            }
            this.ContainersInformation = cons;

            // ObjectiveLensの補正情報を初期化
            this.ObjectiveLensCalibrationList = ICMSchemaUtil.ReadAndCreateDefaultFile<ObjectiveLensCalibrationList>(lensCalibrationFilePath, true);

            // AF情報を初期化
            this.AFParamList = ICMSchemaUtil.ReadAndCreateDefaultFile<AutoFocusParameterList>(afParameterFilePath, true);
            // Pairs every configured objective lens with every AF parameter entry and keeps the
            // pairs whose product names match. A lens with no matching entry gets no key, so a
            // later GetAutoFocusParameterOfLens call for it throws.
            var afparam = from a in Config.ObjectiveLenses.SelectMany(lens => { return this.AFParamList; }, (lens, pram) => new { lens, pram })
                          where a.lens.ProductInformation.Name == a.pram.ProductName
                          select new { a.lens, a.pram };
            // Cleared rather than replaced, so the dictionary returned by AfParameterOfLensDic and
            // read through the delegate given to AFConditionProvider stays the same object across
            // reloads.
            afParameterOfLensDic.Clear();
            foreach (var obj in afparam)
            {
                // Dictionary.Add throws ArgumentException on a duplicate key. This happens if two
                // lenses share a product name, or if two AF entries match the same lens.
                afParameterOfLensDic.Add(obj.lens.ProductInformation.Name, obj.pram);
            }

            // レーザ補正パラメータ
            this.LaserCalibrationList = LoadLaserCalibrationList(laserCalibrationFilePath, this.MachineType, cameraName, true);
            // Must follow both the Config assignment and the laser list load: it writes each
            // matching laser's power calibration into the configuration's light sources.
            SetLaserCalibrationParameter(config, this.LaserCalibrationList);

            // カメラ補正パラメータ
            this.CameraCalibrationList = LoadCameraCalibrationParameter(FlatFieldCorrection.CameraCalibrationParameterPath, config.CameraPortInfos.Count);

            // 雰囲気パラメータ
            if (IsCQV == true)
            {
                // Environment calibration is created only for CQV machines; for other machines the
                // property keeps whatever it held, null on a first load.
                this.EnvironmentCalibration = EnvironmentCalibration.GenDefault(this.handlingMachineType);
                // An existing file overrides the defaults; otherwise the defaults are written so
                // that the next start finds a file.
                if (File.Exists(this.EnvironmentCalibration.GetFilePath()))
                {
                    this.EnvironmentCalibration.Load();    // ファイルから読込
                }
                else
                {
                    this.EnvironmentCalibration.Save();    // デフォルトデータ保存
                }
            }

            // Z軸可動範囲管理パラメータ
            this.ZPositions = zPositions;
        }

        /// <summary>
        /// 計測データフォルダから機器構成情報を読み込むメソッド
        /// </summary>
        /// <param name="measurementFolderPath">計測データフォルダのパス</param>
        /// <returns>機器構成情報</returns>
        public static EquipmentConfiguration LoadEquipmentConfigurationFromMeasurementData(string measurementFolderPath)
        {
            // Reads the file named EquipmentConfiguration.xml inside the measurement folder,
            // without the version check or upgrade that LoadEquipmentFiles applies.
            var loadedEquipmentConfig = EquipmentConfiguration.Load(Path.Combine(measurementFolderPath, "EquipmentConfiguration.xml"));
            foreach (var prt in loadedEquipmentConfig.CameraPortInfos)
            {
                var cameraParameter = prt.CameraParameter;
                // Points each camera's data folder at the measurement folder, and the camera link
                // data folder too when a grabber and camera link exist, so camera data is read
                // from the saved measurement.
                cameraParameter.Camera.DataForlder = measurementFolderPath;
                if (cameraParameter.Grabber != null)
                {
                    if (cameraParameter.Grabber.CameraLink != null)
                    {
                        cameraParameter.Grabber.CameraLink.DataForlder = measurementFolderPath;
                    }
                }
            }

            return loadedEquipmentConfig;
        }

        #region public method

        /// <summary>
        /// ファイルから読み込んだAutoFocus情報を用いて、peak数を考慮してパラメータを取得するメソッド
        /// </summary>
        /// <param name="lens">lensオブジェクト</param>
        /// <param name="peakNum">ピーク数</param>
        /// <returns>peak数を考慮したオートフォーカスパラメータオブジェクト</returns>
        public AutoFocusPeakParameter GetAutoFocusParameterOfLens(ObjectiveLens lens, int peakNum, bool isLongRange, bool isBottomDetect, SampleContainer sampleContainer)
        {
            // Keys are lens product names filled by LoadEquipmentFiles; a lens with no matching AF
            // entry fails here with a localized KeyNotFoundException.
            if (this.afParameterOfLensDic.ContainsKey(lens.ProductInformation.Name) == false)
            {
                throw new KeyNotFoundException(Resources.EXEC_EquipmentProvider_AFparameter);
            }
            var param = this.afParameterOfLensDic[lens.ProductInformation.Name];
            AutoFocusPeakParameter ret = null;

            // One peak or bottom detection gives the any-short set. Two peaks at short range give
            // liquid-short. Two peaks at long range give air-long for a PreparedSlide and
            // liquid-long otherwise; for example peakNum 2, isLongRange true and a Microplate
            // select Peak2LiqLongParameter.
            if (peakNum == 1 || isBottomDetect)
            {
                // anyモードか、容器底面検出モード
                ret = param.Peak1AnyShortParameter;
            }
            else if (peakNum == 2 && !isLongRange)
            {
                // Water and Slide_FirstPeakもしくはWater and Slide_SecondPeak
                ret = param.Peak2LiqShortParameter;
            }
            else if (peakNum == 2 && isLongRange)
            {
                // airスライドならFirstPeakパラメータを使う
                if (sampleContainer is PreparedSlide)
                {
                    ret = param.Peak2AirLongParameter;
                }
                else
                {
                    ret = param.Peak2LiqLongParameter;
                }
            }

            // Any other peak count, such as 0 or 3, leaves ret null, as does a selected set that
            // is null in the file; both fall back to the liquid-short set.
            if (ret == null)
            {
                //Water and Slide_FirstPeak
                return param.Peak2LiqShortParameter.Clone() as AutoFocusPeakParameter;
            }
            else
            {
                // The result of Clone, cast with as, is returned instead of the instance held in
                // the dictionary.
                return ret.Clone() as AutoFocusPeakParameter;
            }
        }

        /// <summary>
        /// Container及び<paramref name="lens"/>に対応したAF可能判定
        /// </summary>
        /// <returns>true:可、false:否</returns>
        public bool CheckAFAvailable(SampleContainer container, ObjectiveLens lens)
        {
            // AF対応判定
            bool isDisabledBasedOnLens = AFParamList.AFDisableLensNameList?.ToList().Any(name => name == lens.ProductInformation.Name) ?? false;
            // A lens named in AFDisableLensNameList disables AF whatever the container; a null
            // list disables nothing.
            if (isDisabledBasedOnLens)
            {
                return false;
            }
            // Water immersion lenses need the container's second peak to be detectable; for any
            // other immersion type the container does not matter.
            bool isDisabledBasedOnContainer = !container.IsAF2ndPeekDetectable && lens.Immersion == ImmersionType.Water;
            return !isDisabledBasedOnContainer;
        }

        /// <summary>
        /// レーザ補正値のロード
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="machineType">機種</param>
        /// <param name="cameraName">カメラ名</param>
        /// <param name="isCreate">作成可否、ファイルがなければ作成する場合はtrue</param>
        /// <returns>レーザ補正値</returns>
        public static LaserCalibrationList LoadLaserCalibrationList(string path, EMachineType machineType, CameraProviderItems.CameraName cameraName, bool isCreate)
        {
            LaserCalibrationList lcal = null;
            // An existing file is loaded as is; the machine type and camera name matter only when
            // defaults must be generated.
            if (File.Exists(path) == true)
            {
                lcal = LaserCalibrationList.Load(path);
            }
            else
            {
                var calibrationRatio = LaserCalibrationList.GetLaserCalibrationRatio(cameraName);
                // CQ series machines get the ICM defaults and others the CV1000 defaults, both
                // built from the calibration ratio for the given camera name.
                lcal = machineType.IsCQSeries() ? LaserCalibrationList.GenDefault_ICM(calibrationRatio) : LaserCalibrationList.GenDefault_CV1000(calibrationRatio);
                // Defaults are written only when isCreate is true; LoadEquipmentFiles passes true,
                // so the first run creates the file.
                if (isCreate == true && lcal != null)
                {
                    lcal.Save(path);
                }
            }
            return lcal;
        }

        /// <summary>
        /// 機器定義のレーザにキャリブレーションデータを読込ませる
        /// </summary>
        /// <param name="config">機器定義情報</param>
        /// <param name="parameter">パラメータファイル</param>
        /// <remarks>解析に不要であればパラメータ設定は行わない</remarks>
        public static void SetLaserCalibrationParameter(EquipmentConfiguration config, LaserCalibrationList parameter)
        {
            // Either argument null makes this a no-op, leaving the lasers' existing calibration
            // settings untouched.
            if (config == null || parameter == null)
            {
                return;
            }
            foreach (var item in config.LightSourceList)
            {
                // Only Laser light sources whose Name is a key in the list are updated; other
                // lasers keep their current PowerCalibrationSetting.
                if (item is Laser && parameter.ContainsKey(item.Name))
                {
                    (item as Laser).PowerCalibrationSetting = parameter[item.Name];
                }
            }
        }
        #endregion

        #region static method for NewOperation menu

        /// <summary>EquipmentConfigurationの初期値（CQV用カメラ）を生成する。</summary>
        public static EquipmentConfiguration GenDefaultEquipmentConfigurationCQV()
        {
            // Each default builder takes the base configuration for its machine family, then
            // replaces the camera ports with a single port for that family's camera.
            var config = EquipmentConfiguration.GenDefaultCQV();
            SetDefaultCQVEquipmentConfig(ref config);
            return config;
        }

        /// <summary>EquipmentConfigurationの初期値（SS2000用カメラ）を生成する。</summary>
        public static EquipmentConfiguration GenDefaultEquipmentConfigurationSS2000()
        {
            var config = EquipmentConfiguration.GenDefaultSS2000();
            SetDefaultSS2000EquipmentConfig(ref config);
            return config;
        }

        /// <summary>
        /// The default equipment: the ICM one, which LoadEquipmentFiles also makes when no
        /// configuration file exists.
        /// </summary>
        public static EquipmentConfiguration GenDefaultEquipmentConfiguration()
        {
            // Gives the same configuration as GenDefaultEquipmentConfigurationICM; both go through
            // SetDefaultICMEquipmentConfig.
            return GenDefaultEquipmentConfigurationICM();
        }

        /// <summary>EquipmentConfigurationの初期値（ICM用カメラ）を生成する。</summary>
        public static EquipmentConfiguration GenDefaultEquipmentConfigurationICM()
        {
            var config = EquipmentConfiguration.GenDefaultICM();
            SetDefaultICMEquipmentConfig(ref config);
            return config;
        }

        /// <summary>EquipmentConfigurationの初期値（CV-1000用カメラ）を生成する。</summary>
        public static EquipmentConfiguration GenDefaultEquipmentConfigurationCV1000()
        {
            var config = EquipmentConfiguration.GenDefaultCV1000();
            SetDefaultCV1000EquipmentConfig(ref config);
            return config;
        }

        private static void SetDefaultCQVEquipmentConfig(ref EquipmentConfiguration config)
        {
            // The ref parameter is never reassigned; only CameraPortInfos on the passed object is
            // replaced, discarding the ports from the base default.
            config.CameraPortInfos = new List<CameraPortInformation> { GetCameraORCA_Flash_40_CQV() };
        }

        private static void SetDefaultSS2000EquipmentConfig(ref EquipmentConfiguration config)
        {
            config.CameraPortInfos = new List<CameraPortInformation> { GetCameraORCA_Flash_40_SS2000() };
        }

        private static void SetDefaultICMEquipmentConfig(ref EquipmentConfiguration config)
        {
            config.CameraPortInfos = new List<CameraPortInformation> { GetCameraZyla_55() };
        }

        private static void SetDefaultCV1000EquipmentConfig(ref EquipmentConfiguration config)
        {
            config.CameraPortInfos = new List<CameraPortInformation> { GetCameraC9100_13() };
        }

        /// <summary>The cameras of the default (ICM) equipment.</summary>
        public static List<CameraPortInformation> GetCameraList()
        {
            // Delegates to the ICM list, which offers two camera choices.
            return GetCameraListICM();
        }

        /// <summary>
        /// 設定画面に表示される、カメラリストを取得する。
        /// 機種によって、CQシリーズかCV-1000シリーズかで変わるので。
        /// </summary>
        /// <returns>カメラのリスト</returns>
        public static List<CameraPortInformation> GetCameraListICM()
        {
            // New port objects are built on each call, both numbered port 1, so the list offers
            // alternatives for one port rather than two ports.
            return new List<CameraPortInformation> { GetCameraZyla_55(), GetCameraORCA_Flash_40() };
        }

        /// <summary>
        /// 設定画面に表示される、カメラリストを取得する。
        /// 機種によって、CQシリーズかCV-1000シリーズかで変わるので。
        /// </summary>
        public static List<CameraPortInformation> GetCameraListCQV()
        {
            // CQV shares the SS2000 camera list, a single camera whose image rotation is 0.
            return GetCameraListSS2000();
        }

        /// <summary>
        /// 設定画面に表示される、カメラリストを取得する。
        /// 機種によって、CQシリーズかCV-1000シリーズかで変わるので。
        /// </summary>
        public static List<CameraPortInformation> GetCameraListSS2000()
        {
            return new List<CameraPortInformation> { GetCameraORCA_Flash_40_SS2000() };
        }

        /// <summary>
        /// 設定画面に表示される、カメラリストを取得する。
        /// 機種によって、CQシリーズかCV-1000シリーズかで変わるので。
        /// </summary>
        /// <returns>カメラのリスト</returns>
        public static List<CameraPortInformation> GetCameraListCV1000()
        {
            return new List<CameraPortInformation> { GetCameraC9100_13() };
        }

        /// <summary>
        /// CameraNameを取得する
        /// </summary>
        public static CameraProviderItems.CameraName GetCurrentCameraName(List<CameraPortInformation> CameraPortInfos)
        {
            // A null or empty port list falls back to the default camera name; otherwise only the
            // first port's camera counts.
            var port = CameraPortInfos?.FirstOrDefault();
            if (port == null)
            {
                return CameraProviderItems.CameraName.Zyla_5_5;   //default値で返す
            }
            else
            {
                return port.CameraParameter.Camera.Name;
            }
        }
        // ゼータデジタル用
        private static CameraPortInformation GetCameraZyla_55()
        {
            var rot = new ImageRotation
            {
                Rotation = 0,
                HorizontalFrip = true,
                VerticalFrip = true
            };
            // Port 1 with low gain, rotation 0 and both flips set; the camera directory is
            // resolved under the system configuration folder.
            var cam = new CameraPortInformation
            {
                Number = 1,
                CameraParameter = CameraParameterFactory.CreateCameraLinkParameter(
                    CameraProviderItems.CameraName.Zyla_5_5,
                    CameraParameter.ECameraGainType.Low,
                    FolderUtil.GetSystemConfiguration(),
                    CameraParameterFactory.GetCameraDirectoryOfRelativePath(CameraProviderItems.CameraName.Zyla_5_5),
                    CameraProviderItems.GrabberName.MicroEnable_V,
                    CameraProviderItems.DeviceInterfaceType.CameraLinkMicroEnable,
                    CameraProviderItems.DeviceInterfaceName.Symphony,
                    0,
                    1,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    new ImageRotation
                    {
                        Rotation = 0,
                        HorizontalFrip = true,
                        VerticalFrip = true
                    })
            };

            // The key packs port, imaging device, resolution 2560 x 2160, camera name and a
            // placeholder serial into one comma-separated string.
            cam.CameraParameterKey = $"Port1,{EImagingDevice.AC_AF} 2560 x 2160,{CameraProviderItems.CameraName.Zyla_5_5},S.No.xxx,";
            return cam;
        }

        // 浜松用
        public static CameraPortInformation GetCameraORCA_Flash_40()
        {
            // Built with a 90 degree rotation and horizontal flip only; the SS2000 and CQV
            // variants start from this port and then change the rotation.
            var cam = new CameraPortInformation
            {
                Number = 1,
                CameraParameter = CameraParameterFactory.CreateCameraLinkParameter(
                    CameraProviderItems.CameraName.ORCA_Flash_4_0,
                    CameraParameter.ECameraGainType.Low,
                    FolderUtil.GetSystemConfiguration(),
                    CameraParameterFactory.GetCameraDirectoryOfRelativePath(CameraProviderItems.CameraName.ORCA_Flash_4_0),
                    CameraProviderItems.GrabberName.CsViewer,
                    CameraProviderItems.DeviceInterfaceType.CameraLink,
                    CameraProviderItems.DeviceInterfaceName.FGFramework,
                    0,
                    1,
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    new ImageRotation
                    {
                        Rotation = 90,
                        HorizontalFrip = true,
                        VerticalFrip = false
                    })
            };

            // Same key layout as the ICM default port, with resolution 2048 x 2048.
            cam.CameraParameterKey = $"Port1,{EImagingDevice.AC_AF} 2048 x 2048,{CameraProviderItems.CameraName.ORCA_Flash_4_0},S.No.xxx,";
            return cam;
        }

        // CQV 浜松用
        private static CameraPortInformation GetCameraORCA_Flash_40_CQV()
        {
            // CQV uses exactly the SS2000 camera port.
            return GetCameraORCA_Flash_40_SS2000();
        }

        // SS2000 浜松用
        private static CameraPortInformation GetCameraORCA_Flash_40_SS2000()
        {
            var cam = GetCameraORCA_Flash_40();
            // Only the rotation changes, from 90 to 0; the flip settings and the key of the base
            // port are kept.
            cam.CameraParameter.ImageRotation.Rotation = 0;
            return cam;
        }

        private static CameraPortInformation GetCameraC9100_13()
        {
            // Unlike the other ports this one uses standard gain, no device interface type, a
            // serial port name and a frame grabber data file, with the rotation given as a 270
            // degree turn.
            var cam = new CameraPortInformation
            {
                Number = 1,
                CameraParameter = CameraParameterFactory.CreateCameraLinkParameter(
                    CameraProviderItems.CameraName.C9100_13,
                    CameraParameter.ECameraGainType.Standard,
                    FolderUtil.GetSystemConfiguration(),
                    CameraParameterFactory.GetCameraDirectoryOfRelativePath(CameraProviderItems.CameraName.C9100_13),
                    CameraProviderItems.GrabberName.EasyGrabberNone,
                    CameraProviderItems.DeviceInterfaceType.None,
                    CameraProviderItems.DeviceInterfaceName.EasyCameraSoft,
                    0,
                    1,
                    "COM5",
                    FolderUtil.GetSystemConfiguration(),
                    CameraParameterFactory.GetFrameGrabberDirectoryOfRelativePath(CameraProviderItems.GrabberName.EasyGrabberNone, "C9100_13.dat"),
                    ImageRotation.CreateImageRotation(RotateFlipType.Rotate270FlipNone))
            };
            cam.CameraParameterKey = $"Port1,{EImagingDevice.AC_AF} 2560 x 2160,{CameraProviderItems.CameraName.Zyla_5_5},S.No.xxx,";
            return cam;
        }
        #endregion

        /// <summary>
        /// AdjustmentParameterをロードする
        /// ファイルがない場合はロードされない
        /// CSシリーズとCV-1000で振る舞いは違う
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="machineType">機種</param>
        /// <param name="cameraName">カメラ名</param>
        /// <param name="isCreate">作成可否。ファイルがなければ作成する場合はtrue</param>
        /// <returns>調整パラメータ</returns>
        public static AdjustmentParameter LoadAdjustmentParameter(string path, EMachineType machineType, CameraProviderItems.CameraName cameraName, bool isCreate)
        {
            // Same load-or-default flow as LoadLaserCalibrationList, but the defaults are built
            // from the camera name alone.
            AdjustmentParameter prm = null;
            if (File.Exists(path) == true)
            {
                prm = AdjustmentParameter.Load(path);
            }
            else
            {
                var laserCalibrationRatio = LaserCalibrationList.GetLaserCalibrationRatio(cameraName);
                // CQ series machines get ICM adjustment defaults and others CV1000 defaults; the
                // file is written only when isCreate is true and a default was produced.
                prm = machineType.IsCQSeries() ? AdjustmentParameter.GenDefault_ICM(cameraName) : AdjustmentParameter.GenDefault_CV1000(cameraName);
                if (isCreate == true && prm != null)
                {
                    prm.Save(path);
                }
            }
            return prm;
        }

        public bool GetReverseOfStageXOffset()
        {
            // The instance forms use the current Config, which must already be assigned.
            return GetReverseOfStageXOffset(Config);
        }

        public bool GetReverseOfStageYOffset()
        {
            return GetReverseOfStageYOffset(Config);
        }

        public static bool GetReverseOfStageXOffset(EquipmentConfiguration config)
        {
            // The X stage offset is reversed only for CQV machine types.
            return config.MachineType.IsCQV();
        }

        public static bool GetReverseOfStageYOffset(EquipmentConfiguration config)
        {
            // Y is reversed for CQV machines and also for SS2000 handling, so a non-CQV machine
            // with SS2000 handling reverses Y but not X.
            return config.MachineType.IsCQV() || config.HandlingMachineType.IsSS2000();
        }

        /// <summary>
        /// カメラ像位置補正の読込み。
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="cameraCount">カメラ数</param>
        /// <returns>カメラ像位置補正。</returns>
        private static CameraCalibrationList LoadCameraCalibrationParameter(string path, int cameraCount)
        {
            // カメラ情報を取得
            var calibrationList = ICMSchemaUtil.ReadAndCreateDefaultFile<CameraCalibrationList>(path, true);

            // カメラは順次作る前提なので、どこかで買い替えることはないはず。
            // それでもカメラ追加・削除は起こりえるのでここでカメラ台数合わせ。。
            if (calibrationList.Count != cameraCount)
            {
                // Runs only when the entry count differs from the camera count. Positions 1 to
                // cameraCount are checked, so a list holding only position 1 with two cameras
                // gains position 2 with a zero shift.
                for (var index = 0; index < cameraCount; index++)
                {
                    // Port numbers start at 1, so index 0 maps to position 1.
                    var pos = index + 1;  // ポジションとポート番号は同じ
                    if (calibrationList.Exists(item => item.Position == pos) == false)    // ポジションの番号が補正器の配列内になければ
                    {
                        // 新規追加
                        //       - 初期値(0,0)を追加
                        calibrationList.UpdateImageShiftValue(pos, 0, 0);
                    }
                }

                // 変更があったので上書き保存
                calibrationList.Save(path);
            }

            // Entries beyond cameraCount are left in place. A list whose count already matches is
            // returned unchanged, even if its positions are not 1 to cameraCount.
            return calibrationList;
        }

        /// <summary>
        /// Converts the Z limit from millimetres to motor pulses, returning 0 when no configuration
        /// has been assigned.
        /// </summary>
        public int GetZMotorLimit_pulse(AttachmentProvider attachmentProvider = null, SampleContainer container = null)
        {
            if (this.Config == null)
            {
                return 0;
            }

            var limit = GetZMotorLimit(attachmentProvider, container);
            Provider.Current.WriteLog(new TraceLog { Information = $"Z Motor Limit:{limit} [mm]" }); // EICCQ-153に対する対応。履歴に記録する。操作履歴ではないため省略。
            // Millimetres times 1000, divided by ZMotorResolution: a 12 mm limit at resolution 0.5
            // gives 24000 pulses. The int cast drops any fraction.
            return (int)((limit * 1000) / this.Config.MotorsSpecification.ZMotorResolution);
        }

        /// <summary>
        /// AFした時、AFの奥行きの分を考慮したZ移動可能範囲の上限値
        /// </summary>
        /// <param name="container">container</param>
        /// <returns>AF後、上端の移動可能位置[mm]</returns>
        public Position GetZMotorTopLimitOnAF(AttachmentProvider attachmentProvider, SampleContainer container)
        {
            // Position.Zero is returned both with no configuration and when LoadEquipmentFiles
            // received no ZPositions.
            if (this.Config == null || this.ZPositions == null)
            {
                return Position.Zero;
            }

            var limit = GetZMotorLimit(attachmentProvider, container);
            // BaseAfPrecisionTolerance is treated as micrometres. It is doubled and divided by
            // 1000 to get millimetres. For example, a 12 mm limit with a tolerance of 50 gives 12
            // − 100/1000 = 11.9 mm. Position.Zero is returned above if ZPositions was never set.
            decimal topLimit = limit - ((this.ZPositions.BaseAfPrecisionTolerance * 2) / 1000);
            return new Position(topLimit);
        }

        /// <summary>
        /// Shared by the pulse and top-limit methods so both apply the same low-bottom-plate rule.
        /// </summary>
        private decimal GetZMotorLimit(AttachmentProvider attachmentProvider, SampleContainer container)
        {
            // 通常使用するリミット値
            decimal limit = Config.MotorsSpecification.ZMotorLimit;

            // 底面付近マイクロプレートの場合は特別使用するリミット値
            if (attachmentProvider != null && container is Microplate microplate && ZPositions != null && ZPositions.ZPositionLowBottomPlateLimitParameter.IsEnabled)
            {
                // 底面位置[mm]
                decimal bottomSurfaceHeight_mm = microplate.BottomOffset_mm + microplate.CoverGlassThickness_mm + attachmentProvider.SampleHoldingSurfaceFromBottom_mm;

                // 値取得
                ZPositionLowBottomPlateLimitParameter zlimitParam = ZPositions.ZPositionLowBottomPlateLimitParameter;

                // 底面位置がしきい値より低い場合は、特別使用するリミット値を返却
                if (bottomSurfaceHeight_mm < zlimitParam.LowBottomPlateThreshold)
                {
                    // Applies only with an attachment provider, a Microplate, ZPositions set, the
                    // parameter enabled and a bottom height strictly below the threshold. For
                    // example 1.0 + 0.17 + 2.0 gives 3.17 mm, and with a threshold of 4 this limit
                    // replaces the normal one; a height equal to the threshold keeps the normal
                    // limit.
                    limit = zlimitParam.LowBottomPlateZLimit;
                }
            }

            // Every other case returns ZMotorLimit from the motors specification.
            return limit;
        }

        /// <summary>
        /// Z上限位置を返す
        /// Z位置管理パラメータからの取得からパラメータによる値の切替に変更したためIsAf引数を廃止。
        /// </summary>
        public Position GetZBottomLimit()
        {
            // Unless IsAutoFocusUnit is false, the bottom limit is the margin from ZPositions,
            // which must then already be set; without the unit it is a fixed 0.5 mm.
            return new Position()
            {
                Milli = Config.OptionUnitsICM.IsAutoFocusUnit != false ? ZPositions.ZeroPositionUnderMarginFromObsOrg : 0.5m
            };
        }
    }
}
