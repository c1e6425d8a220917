/*
 * Builds and holds the device objects for a second device family, all sharing one
 * RemoteDeviceSerial, along with the state models that callers observe. CreateDeviceObjects stores
 * the link, constructs each device and hands the stage and Z motor to the sample loader. Unlike
 * DeviceICMManager, it sets no result index and never waits. Device properties here have public
 * setters, so callers may swap a device after creation. InitDeviceModelObjects fills the beam and
 * correction-collar models from the configuration, and the two GetObject overloads serve the stage
 * incubator and the temperature device to ITargetObjectProvider consumers.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;

    /// <summary>
    /// Managerクラス
    /// </summary>
    public class DeviceManager :
        ITargetObjectProvider<IStageIncubator>,
        ITargetObjectProvider<ITemperature>,
        IDeviceManageable
    {
        #region フィールド 

        /// <summary>
        /// The models are created together with the manager. BeamModel.Beams and
        /// CorrectionCollarModel.CorrectionCollars stay null until InitDeviceModelObjects runs.
        /// </summary>
        private FilterWheelModel filterWheelModel = new FilterWheelModel();
        private SelectedChannelModel selectedChannelModel = new SelectedChannelModel();
        private StageModel stageModel = new StageModel();
        private ZMotorModel zMotorModel = new ZMotorModel();
        private PinholeDiskModel pinholeDiskModel = new PinholeDiskModel();
        private BeamModel beamModel = new BeamModel();
        private MSRevolverModel mSRevolverModel = new MSRevolverModel();
        private CorrectionCollarModel correctionCollarModel = new CorrectionCollarModel();
        /// <summary>
        /// Backing fields for the settable device properties. They stay null until
        /// CreateDeviceObjects or a caller assigns them.
        /// </summary>
        private IFilterWheel deviceFW;
        private IStage deviceStage;
        private IZMotor deviceZMotor;
        private ICSU deviceCSU;
        private IBeam deviceBeam;
        private IBrightField deviceBF;
        private IMSRevolver deviceMSRevolver;
        private IMSCorrectionCollar deviceMSCorrectionCollar;
        private IStageIncubator deviceStageIncubator;
        private ITemperature deviceTemperatureControl;
        private IUtility deviceUtility;
        private IAF deviceAF;
        /// <summary>
        /// 120000 ms is 120 s.
        /// </summary>
        private int defaultCommandTimeOutMs = 120000;
        #endregion

        #region プロパティ

        /// <summary>
        /// A caller may replace a device through these setters, and the GetXxx methods and
        /// GetObject overloads then return the replacement. The sample loader is the exception: it
        /// keeps the stage and Z motor it was given.
        /// </summary>
        public IFilterWheel DeviceFW { get => this.deviceFW; set => this.deviceFW = value; }
        public IStage DeviceStage { get => this.deviceStage; set => this.deviceStage = value; }
        public IZMotor DeviceZMotor { get => this.deviceZMotor; set => this.deviceZMotor = value; }
        public ICSU DeviceCSU { get => this.deviceCSU; set => this.deviceCSU = value; }
        public IBeam DeviceBeam { get => this.deviceBeam; set => this.deviceBeam = value; }
        public IBrightField DeviceBF { get => this.deviceBF; set => this.deviceBF = value; }
        public IMSRevolver DeviceMSRevolver { get => this.deviceMSRevolver; set => this.deviceMSRevolver = value; }
        public IMSCorrectionCollar DeviceMSCorrectionCollar { get => this.deviceMSCorrectionCollar; set => this.deviceMSCorrectionCollar = value; }
        public IStageIncubator DeviceStageIncubator
        {
            get => this.deviceStageIncubator;
            set => this.deviceStageIncubator = value;
        }
        public ITemperature DeviceTemperatureControl { get => this.deviceTemperatureControl; set => this.deviceTemperatureControl = value; }
        public IUtility DeviceUtility { get => this.deviceUtility; set => this.deviceUtility = value; }
        public IAF DeviceAF { get => this.deviceAF; set => this.deviceAF = value; }
        /// <summary>
        /// Private setter, so only CreateDeviceObjects assigns it.
        /// </summary>
        public ISampleLoadable DeviceSampleLoader { get; private set; }
        // This generation has none of the following units; they stay null.
        public IUtilityBox DeviceUtilityBox { get; private set; }
        public ITemperature2 DeviceTemperatureControl2 { get; private set; }
        public ITopStageHeater DeviceTopTopStageHeater { get; private set; }
        public ILaserPowerMonitor DeviceLaserPowerMonitor { get; private set; }
        public IAttachment DeviceAttachment { get; private set; }
        #endregion

        #region メソッド
        /// <summary>
        /// The GetXxx methods return the current property value, which is null before
        /// CreateDeviceObjects.
        /// </summary>
        public IFilterWheel GetFw()
        {
            return this.DeviceFW;
        }
        public IStage GetStage()
        {
            return this.DeviceStage;
        }
        public IZMotor GetZMotor()
        {
            return this.DeviceZMotor;
        }
        public ICSU GetCSU()
        {
            return this.DeviceCSU;
        }
        public IBeam GetBeam()
        {
            return this.DeviceBeam;
        }
        /// <summary>
        /// BF取得
        /// </summary>
        /// <returns>IBrightField</returns>
        public IBrightField GetBf()
        {
            return this.DeviceBF;
        }

        /// <summary>
        /// MSリボルバ取得
        /// </summary>
        /// <returns>IMSRevolver</returns>
        public IMSRevolver GetMSRevolver()
        {
            return this.DeviceMSRevolver;
        }

        /// <summary>
        /// ユーティリティ取得
        /// </summary>
        /// <returns>IUtility</returns>
        public IUtility GetUtility()
        {
            return this.DeviceUtility;
        }

        /// <summary>
        /// AF取得
        /// </summary>
        /// <returns>IAF</returns>
        public IAF GetAF()
        {
            return this.DeviceAF;
        }

        /// <summary>
        /// スタンドリボルバ取得
        /// </summary>
        /// <returns>IMSCorrectionCollar</returns>
        public IMSCorrectionCollar GetMSCorrectionCollar()
        {
            return this.DeviceMSCorrectionCollar;
        }
        /// <summary>
        /// Public setter, unlike the one in DeviceICMManager. Assigned in CreateDeviceObjects.
        /// </summary>
        public DeviceXXX DeviceXXX { get; set; }
        /// <summary>
        /// Forwards to GetParameterString with command first and ch second. Throws
        /// NullReferenceException while DeviceXXX is null.
        /// </summary>
        public string GetParameterFromDeviceXXX(int ch ,string command)
        {
            return DeviceXXX.GetParameterString(command, ch);
        }
        /// <summary>
        /// 省電力情報読み取るために参照しだけDevice
        /// </summary>
        public ICoverDoor DeviceCoverDoor { get; private set; }

        public IChakerBoard DeviceChakerBoard { get; private set; }

        /// <summary>
        /// 通信に利用した、SerialCommon
        /// </summary>
        public RemoteDeviceSerial RemoteDevice { get; set; }

        /// <summary>
        /// Model作成
        /// </summary>
        /// <param name="eqConf">EquipmentConfiguration</param>
        public void InitDeviceModelObjects(EquipmentConfiguration eqConf)
        {
            // Builds the beam model first, then the correction collars. LightSourceList and
            // ObjectiveLenses must both be non-null, or the loops throw.
            IinitBeammodel(eqConf.LightSourceList);
            IinitCorrectionCollarModel(eqConf.ObjectiveLenses);
        }

        /// <summary>
        /// FilterWheelモデルの取得、設定
        /// </summary>
        /// <remarks>
        /// Model作成は、メソッド'InitDeviceModel'経由で行わなければならない。
        /// </remarks>
        public FilterWheelModel FilterWheelModel
        {
            get
            {
                return this.filterWheelModel;
            }

            // Replacing the model object moves neither state nor event subscriptions. Holders of
            // the old instance keep the old instance.
            set
            {
                this.filterWheelModel = value;
            }
        }

        /// <summary>
        /// SelectedChannelモデルの取得、設定
        /// </summary>
        /// <remarks>
        /// Model作成は、メソッド'InitDeviceModel'経由で行わなければならない。
        /// </remarks>
        public SelectedChannelModel SelectedChannelModel
        {
            get
            {
                return this.selectedChannelModel;
            }

            set
            {
                this.selectedChannelModel = value;
            }
        }

        /// <summary>
        /// Stageモデルの取得、設定
        /// </summary>
        /// <remarks>
        /// Model作成は、メソッド'InitDeviceModel'経由で行わなければならない。
        /// </remarks>
        public StageModel StageModel
        {
            get
            {
                return this.stageModel;
            }

            set
            {
                this.stageModel = value;
            }
        }

        /// <summary>
        /// Stageモデル初期化
        /// </summary>
        /// <param name="eqConf">EquipmentConfiguration</param>
        public void InitDeviceModelStage(EquipmentConfiguration eqConf, AutoFocusRetryParameter autoFocusRetry)
        {
            // Stores both values as given, with no null check, and a null eqConf throws here.
            this.StageModel.MotorsSpecification = eqConf.MotorsSpecification;
            this.StageModel.AutoFocusRetry = autoFocusRetry;
        }

        /// <summary>
        /// ZMotorモデルの取得、設定
        /// </summary>
        /// <remarks>
        /// Model作成は、メソッド'InitDeviceModel'経由で行わなければならない。
        /// </remarks>
        public ZMotorModel ZMotorModel
        {
            get
            {
                return this.zMotorModel;
            }

            set
            {
                this.zMotorModel = value;
            }
        }

        /// <summary>
        /// PinholeDiskモデルの取得、設定
        /// </summary>
        /// <remarks>
        /// Model作成は、メソッド'InitDeviceModel'経由で行わなければならない。
        /// </remarks>
        public PinholeDiskModel PinholeDiskModel
        {
            get
            {
                return this.pinholeDiskModel;
            }

            set
            {
                this.pinholeDiskModel = value;
            }
        }

        /// <summary>
        /// Beamモデルの取得、設定
        /// </summary>
        public BeamModel BeamModel
        {
            get
            {
                return this.beamModel;
            }

            set
            {
                this.beamModel = value;
            }
        }

        /// <summary>
        /// BeamCombiner 初期化
        /// </summary>
        /// <param name="lightSources">List<ILightSource></param>
        public void IinitBeammodel(List<ILightSource> lightSources)
        {
            // Each call replaces Beams with a new dictionary, so earlier EachBeamModel objects and
            // their subscribers drop out of the model.
            this.BeamModel.Beams = new Dictionary<int, EachBeamModel>();

            foreach (var source in lightSources)
            {
                int index = source.LightSourceIndex;

                // Indexer assignment means a repeated LightSourceIndex leaves only the last,
                // freshly created entry and raises no exception.
                this.BeamModel.Beams[index] = new EachBeamModel();
            }
        }

        /// <summary>
        /// MSRevolverモデルの取得、設定
        /// </summary>
        public MSRevolverModel MSRevolverModel
        {
            get
            {
                return this.mSRevolverModel;
            }

            set
            {
                this.mSRevolverModel = value;
            }
        }

        /// <summary>
        /// CorrectionCollarモデルの取得、設定
        /// </summary>
        public CorrectionCollarModel CorrectionCollarModel
        {
            get
            {
                return this.correctionCollarModel;
            }

            set
            {
                this.correctionCollarModel = value;
            }
        }

        /// <summary>
        /// CorrectionCollar 初期化
        /// </summary>
        /// <param name="objectiveLenses">List<ObjectiveLens></param>
        public void IinitCorrectionCollarModel(List<ObjectiveLens> objectiveLenses)
        {
            // Replaced on each call, as Beams is. An empty lens list leaves an empty dictionary.
            this.CorrectionCollarModel.CorrectionCollars = new Dictionary<int, EachCorrectionCollarModel>();

            foreach (var lens in objectiveLenses)
            {
                // Both conditions are needed. A lens without a mounted collar gets no entry, and a
                // mounted one with a null position list is skipped rather than dereferenced.
                if (lens.IsCorrectionCollarMounted && lens.CorrectionCollarPositionList != null)
                {
                    int index = lens.CorrectionCollarPositionList.MotorChannelNumber;

                    // Keyed by motor channel, so lenses on the same channel share one key: lenses
                    // on channels 3, 5 and 3 give keys 3 and 5.
                    this.CorrectionCollarModel.CorrectionCollars[index] = new EachCorrectionCollarModel();
                }
            }
        }

        /// <summary>
        /// Both arguments are ignored. The first argument only selects this overload by its static
        /// type, so passing (IStageIncubator)null returns the stored stage incubator.
        /// </summary>
        public IStageIncubator GetObject(IStageIncubator type, object indicator)
        {
            return deviceStageIncubator;
        }

        /// <summary>
        /// Same pattern for ITemperature: it returns the stored temperature device, which is null
        /// before CreateDeviceObjects.
        /// </summary>
        public ITemperature GetObject(ITemperature type, object indicator)
        {
            return deviceTemperatureControl;
        }

        /// <summary>
        /// コマンドのデフォルトタイムアウト(map:120s)
        /// </summary>
        public int DefaultCommandTimeOutMs => defaultCommandTimeOutMs;

        /// <summary>
        /// Unlike DeviceICMManager.CreateDeviceObjects, this sets no ResultIndex on the link,
        /// builds no stubs and does not wait for the compressor.
        /// </summary>
        public void CreateDeviceObjects(RemoteDeviceSerial remote, bool a)
        {
            RemoteDevice = remote;
            DeviceXXX = new DeviceXXX(remote);
            DeviceFW = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceFW(remote);
            DeviceStage = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceStage(remote);
            DeviceZMotor = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceZMotor(remote);
            DeviceCSU = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceCSU(remote);
            DeviceBeam = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceBeamCombiner(remote);
            DeviceBF = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceBrightField(remote);
            DeviceMSRevolver = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceMSRevolver(remote);
            // The correction-collar device is created here alongside the revolver.
            DeviceMSCorrectionCollar = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceMSCorrectionCollar(remote);
            DeviceStageIncubator = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceStageIncubator(remote);
            DeviceTemperatureControl = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceTemperatureControl(remote);
            DeviceUtility = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceUtility(remote);
            DeviceAF = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceAF(remote);
            // The loader gets references to the stage and Z motor just created, but no utility
            // device. Replacing DeviceStage or DeviceZMotor later through their setters does not
            // update the loader.
            DeviceSampleLoader = new Welbetor.LS.ICM.Devices.DeviceCV1k.DeviceSampleLoader
            {
                DeviceStage = DeviceStage,
                DeviceZMotor = DeviceZMotor
            };
        }
        
        /// <summary>
        /// Returns at once because there are no other devices, matching GetOtherDevices.
        /// </summary>
        public void ConnectOtherDevice()
        {
            return;
        }

        public IEnumerable<ISerialDevice> GetOtherDevices()
        {
            // Returns a new empty array on each call.
            return new ISerialDevice[] { };
        }
        #endregion

    }
}
