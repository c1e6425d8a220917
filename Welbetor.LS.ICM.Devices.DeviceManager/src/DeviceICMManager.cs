/*
 * Builds and owns the device objects for one instrument, all sharing one RemoteDeviceSerial, and
 * keeps the models that hold current device state. CreateDeviceObjects is the main entry. It
 * stores the link, sets the reply result index, constructs each device, wires the utility, beam
 * combiner, utility box and sample loader together, copies ReturnParam1 into DeviceXXX instances,
 * and may then block until the compressor reports ready. ReturnParam1, UseDeviceStub2,
 * StageIncubatorTemperatureTableType and TestSitePortName are read during that call, so they must
 * be set before it. Models are filled separately through InitDeviceModelObjects and
 * InitDeviceModelStage, and the ChakerBoard device gets its own link.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;
using Welbetor.LS.ICM.Model.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// Device properties have private setters and stay null until CreateDeviceObjects assigns them.
    /// DeviceChakerBoard is assigned only by CreateDeviceChakerBoardObjects.
    /// </summary>
    public class DeviceICMManager : IDeviceManageable
    {
        /// <summary>
        /// The model objects are created together with the manager, so their getters return
        /// non-null unless a caller assigns null. BeamModel.Beams itself stays null until
        /// InitDeviceModelObjects runs.
        /// </summary>
        private FilterWheelModel filterWheelModel = new FilterWheelModel();
        private SelectedChannelModel selectedChannelModel = new SelectedChannelModel();
        private StageModel stageModel = new StageModel();
        private ZMotorModel zMotorModel = new ZMotorModel();
        private PinholeDiskModel pinholeDiskModel = new PinholeDiskModel();
        private BeamModel beamModel = new BeamModel();
        private MSRevolverModel mSRevolverModel = new MSRevolverModel();
        /// <summary>
        /// 120000 ms is 120 s. It is exposed read-only through DefaultCommandTimeOutMs.
        /// </summary>
        private int defaultCommandTimeOutMs = 120000;
        /// <summary>
        /// Compared with RemoteDevice.PortName in WaitCompInit to cut the compressor wait short on
        /// the emulated test-site port.
        /// </summary>
        private string testSitePortName = TestSiteEmulatedSerialPort.ICM_SpecialPortName;

        /// <summary>
        /// ステージインキュベータにスタブ2を使用するか
        /// </summary>
        public bool UseDeviceStub2;

        /// <summary>
        /// DeviceXXXへ設定する戻り値パラメータ
        /// </summary>
        public int ReturnParam1 { get; set; } = 2;

        /// <summary>
        /// Defaults to 0. CreateDeviceObjects copies the value into the utility device when it
        /// builds it, so a change made afterwards does not reach that device through this property.
        /// </summary>
        private int stageIncubatorTemperatureTableType = 0;
        public int StageIncubatorTemperatureTableType
        {
            get => this.stageIncubatorTemperatureTableType;
            set => this.stageIncubatorTemperatureTableType = value;
        }
        /// <summary>
        /// DeviceXXXの戻り値パラメータを設定する
        /// </summary>
        private void ChangeReturnValueIndexOfDevice()
        {
            // The array holds every device slot, and some slots may be null. The is test below is
            // false for null and for other types, so only entries whose runtime type is DeviceXXX,
            // or derives from it, are touched.
            foreach (var device in new object[]
                                    {DeviceXXX, DeviceFW
                                    ,DeviceStage, DeviceZMotor  ,DeviceCSU  ,DeviceBF ,DeviceMSRevolver ,DeviceBeam
                                    ,this.DeviceUtilityBox ,DeviceUtility, DeviceAF, DeviceAttachment ,DeviceSampleLoader
                                    ,DeviceTemperatureControl2
                                    ,this.DeviceLaserPowerMonitor,DeviceTopTopStageHeater

                                    }){
                // Copies the manager's ReturnParam1 as it stands when CreateDeviceObjects runs. A
                // later change to the manager's value is not pushed again.
                if (device is DeviceXXX)
                    (device as DeviceXXX).ReturnParam1 = this.ReturnParam1;
                
            }
        }

        /// <summary>
        /// 搬送機の種別によっては、コンプレッサの準備完了を待つ
        /// </summary>
        private void WaitCompInit()
        {
            // Reads EquipmentConfiguration.xml from the system setting folder on every call
            // instead of reusing an already loaded configuration.
            Welbetor.LS.ICM.Models.ModelData.Schema.EquipmentConfiguration eqconf = Welbetor.LS.ICM.Models.ModelData.Schema.EquipmentConfiguration.Load(System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml"));
            // Only one handling-machine type waits for the compressor. For every other type the
            // method returns without touching DeviceUtility.
            if (eqconf.HandlingMachineType == Welbetor.LS.ICM.Models.ModelData.Schema.EHandlingMachineType.DRAVIRIA_COBAS8800)
            {
                // Calls SetEnableInit(1) before the first GetCompInit read, so every readiness
                // read follows it.
                this.DeviceUtility.SetEnableInit(1);

                // The loop ends only when GetCompInit returns 1, or after one round on the
                // test-site port. A first read of 1 skips the loop entirely.
                int compinit = this.DeviceUtility.GetCompInit();
                // テストサイト用ポートの場合はWait loopから抜ける
                while (compinit != 1)
                {
                    // Each round sleeps the calling thread 2 s, which blocks CreateDeviceObjects.
                    // For example, reads of 0, 0, 0 and then 1 cost three sleeps, about 6 s.
                    System.Threading.Thread.Sleep(2000);
                    compinit = this.DeviceUtility.GetCompInit();
                    // The port check comes after the sleep and the re-read, so on the test-site
                    // port the wait lasts at most one round of about 2 s. RemoteDevice is already
                    // set here because CreateDeviceObjects stores it first.
                    if (this.RemoteDevice.PortName == TestSitePortName)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Defaults to TestSiteEmulatedSerialPort.ICM_SpecialPortName. Set it before
        /// CreateDeviceObjects, because WaitCompInit reads it during that call.
        /// </summary>
        public string TestSitePortName { get => testSitePortName; set => testSitePortName = value; }
        /// <summary>
        /// 通信に利用した、SerialCommon
        /// </summary>
        public RemoteDeviceSerial RemoteDevice { get; private set; }

        /// <summary>
        /// 通信に利用した、SerialCommon（ChakerBoard）
        /// </summary>
        public RemoteDeviceSerial RemoteDeviceForChakerBoard { get; private set; }

        /// <summary>
        /// DeviceXXX
        /// </summary>
        public DeviceXXX DeviceXXX { get; private set; }
        /// <summary>
        /// Deviceのクラス：FilterWheel
        /// </summary>
        public IFilterWheel DeviceFW { get; private set; }
        /// <summary>
        /// Deviceのクラス：Stage
        /// </summary>
        public IStage DeviceStage { get; private set; }

        /// <summary>
        /// Deviceのクラス：ZMotor
        /// </summary>
        public IZMotor DeviceZMotor { get; private set; }

        /// <summary>
        /// Deviceのクラス：CSU
        /// </summary>
        public ICSU DeviceCSU { get; private set; }

        /// <summary>
        /// Deviceのクラス：BeamCombiner
        /// </summary>
        public IBeam DeviceBeam { get; private set; }

        /// <summary>
        /// Deviceのクラス：BrightField
        /// </summary>
        public IBrightField DeviceBF { get; private set; }

        /// <summary>
        /// Deviceのクラス：MSRevolver
        /// </summary>
        public IMSRevolver DeviceMSRevolver { get; private set; }

        /// <summary>
        /// Deviceのクラス：CoverDoor
        /// </summary>
        public ICoverDoor DeviceCoverDoor { get; private set; }
        /// <summary>
        /// Deviceのクラス：Attachment
        /// </summary>
        public IAttachment DeviceAttachment { get; private set; }
        /// <summary>
        /// DeviceUtilityBox
        /// </summary>
        public IUtilityBox DeviceUtilityBox { get; private set; }
        /// <summary>
        /// DeviceSampleLoade
        /// </summary>
        public ISampleLoadable DeviceSampleLoader { get; private set; }
        /// <summary>
        /// ステージ
        /// </summary>
        public IStageIncubator DeviceStageIncubator { get; private set; }

        /// <summary>
        /// 温調
        /// </summary>
        public ITemperature DeviceTemperatureControl { get; private set; }
        /// <summary>
        /// 温調
        /// </summary>
        public ITemperature2 DeviceTemperatureControl2 { get; private set; }
        /// <summary>
        /// Assigned in CreateDeviceObjects and included in the ChangeReturnValueIndexOfDevice pass.
        /// </summary>
        public ITopStageHeater DeviceTopTopStageHeater { get; private set; }
        /// <summary>
        /// Deviceのクラス：LaserPowerMonitor
        /// </summary>
        public ILaserPowerMonitor DeviceLaserPowerMonitor { get; private set; }

        /// <summary>
        /// ユーティリティ
        /// </summary>
        public IUtility DeviceUtility { get; private set; }

        /// <summary>
        /// Deviceのクラス：AF
        /// </summary>
        public IAF DeviceAF { get; private set; }

        /// <summary>
        /// Deviceのクラス：Chaker Board
        /// </summary>
        public IChakerBoard DeviceChakerBoard { get; private set; }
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

            // Replacing the model object moves neither state nor event subscriptions. Anyone still
            // holding the old instance keeps the old instance.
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

            // Assigning a new BeamModel drops the Beams dictionary built by IinitBeammodel unless
            // the new model brings its own.
            set
            {
                this.beamModel = value;
            }
        }

        /// <summary>
        /// BeamCombiner 初期化
        /// </summary>
        /// <param name="lightSources">List<ILightSource></param>
        private void IinitBeammodel(List<ILightSource> lightSources)
        {
            // Each call replaces Beams with a new dictionary, so EachBeamModel objects from an
            // earlier call, and their subscribers, are no longer in the model.
            this.BeamModel.Beams = new Dictionary<int, EachBeamModel>();

            // An empty list gives an empty dictionary, and a null list throws
            // NullReferenceException when it is enumerated.
            foreach (var source in lightSources)
            {
                int index = source.LightSourceIndex;

                // The indexer is used rather than Add, so a repeated LightSourceIndex keeps only
                // the last entry: indices 1, 2, 2 give keys 1 and 2. Each new EachBeamModel starts
                // with Power and UnderEmission null and LaserType 0.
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
        /// コマンドのデフォルトタイムアウト(map:120s)
        /// </summary>
        public int DefaultCommandTimeOutMs => defaultCommandTimeOutMs;
        
        /// <summary>
        /// Device生成
        /// </summary>
        public void CreateDeviceObjects(RemoteDeviceSerial remote,bool a)
        {
            // When VCParameter is null, the stage, Z motor and AF devices below get a wait of 0.
            Welbetor.LS.ICM.Models.ModelData.Schema.VibrationCountermeasure vc = Welbetor.LS.ICM.Models.ModelData.Schema.SystemSetting.CurrentSetting.VCParameter;
            // Stored first because WaitCompInit, at the end, reads RemoteDevice.PortName. With the
            // default ReturnParam1 of 2, the result index set just below is 1.
            RemoteDevice = remote;
            // A reply's OK/ERROR stands just before its first value, and the reply is matched by the
            // fields before it: "ST_SPEED,OK,1" on the ICM (value at 2), "ST_SPEED,1,OK,1" with the
            // SS2000 (value at 3).
            remote.ResultIndex = this.ReturnParam1 - 1;
            // Created before ChangeReturnValueIndexOfDevice runs, so that pass reaches this
            // instance.
            DeviceXXX = new DeviceXXX(remote);
            DeviceFW = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMFW(remote);
            // XYMoveWait, ZMoveWait and AFMoveWait are read once here and passed by value to the
            // constructors.
            DeviceStage = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMStage(remote,(vc!=null) ? vc.XYMoveWait:0);
            DeviceZMotor = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMZMotor(remote,(vc != null) ? vc.ZMoveWait : 0);
            DeviceCSU = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMCSU(remote);
            
            DeviceBF = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMBrightField(remote);
            DeviceMSRevolver = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMLensChanger(remote);
            // Kept in a concrete-typed local so that the same instance serves both as DeviceBeam
            // and as the utility device's BeamUtility.
            var deviceICMBeamCombiner = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMBeamCombiner(remote);
            DeviceBeam = deviceICMBeamCombiner;
            // The same pattern applies here: one utility-box instance is both DeviceUtilityBox and
            // the utility device's UtilityBox.
            var deviceICMUtilityBox = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMUtilityBox(remote);
            this.DeviceUtilityBox = deviceICMUtilityBox;
            // The object initializer runs right after the constructor.
            // StageIncubatorTemperatureTableType is read at this moment, so it must already hold
            // the intended table type.
            var deviceICMUtility = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMUtility(remote)
            {
                BeamUtility = deviceICMBeamCombiner,
                UtilityBox = deviceICMUtilityBox,
                StageIncubatorTemperatureTableType = StageIncubatorTemperatureTableType
            };
            DeviceUtility = deviceICMUtility;
            DeviceAF = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMAF(remote,(vc != null) ? vc.AFMoveWait : 0);
            DeviceAttachment = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMAttachment(remote);
            // The sample loader gets the same stage, Z motor and utility instances the manager
            // exposes, not copies, so commands through either path reach the same objects.
            DeviceSampleLoader = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMSampleLoader
            {
                DeviceStage = DeviceStage,
                DeviceZMotor = DeviceZMotor,
                DeviceUtility = deviceICMUtility
            };
            // UseDeviceStub2 must be set before this call for DeviceStub2 to be chosen. The stage
            // incubator and the first temperature control are stub objects and are not built on
            // remote.
            DeviceStageIncubator = UseDeviceStub2 ? new DeviceStub2() : new DeviceStub();
            DeviceTemperatureControl = new DeviceStub();
            // Unlike the first temperature interface, the second one is a device built on the
            // shared link.
            DeviceTemperatureControl2 = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMTemperatureControl(remote);
            DeviceLaserPowerMonitor = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMLaserPowerMonitor(remote);

            DeviceTopTopStageHeater = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMTopStageHeater(remote);

            // Must run after all devices are assigned, because it walks the device properties.
            ChangeReturnValueIndexOfDevice();
            // Runs last and may block; see WaitCompInit. Every device object is already in place
            // when the polling starts.
            WaitCompInit();
        }

        /// <summary>
        /// 他デバイスの接続（処理なし）
        /// </summary>
        public void ConnectOtherDevice()
        {

            // Returns at once. This manager has no extra devices, which matches the empty sequence
            // from GetOtherDevices.
            return ;
        }

        public IEnumerable<ISerialDevice> GetOtherDevices()
        {
            // Returns a new empty array on each call, so enumerating it yields nothing.
            return new ISerialDevice[] { };
        }

        public void CreateDeviceChakerBoardObjects(RemoteDeviceSerial remote)
        {
            // Uses its own link, kept apart from RemoteDevice, and can be called independently of
            // CreateDeviceObjects.
            RemoteDeviceForChakerBoard = remote;
            DeviceChakerBoard = new Welbetor.LS.ICM.Devices.DeviceICM.DeviceICMChakerBoard(remote);
        }

        /// <summary>
        /// Model作成
        /// </summary>
        /// <param name="eqConf">EquipmentConfiguration</param>
        public void InitDeviceModelObjects(EquipmentConfiguration eqConf)
        {
            // Only the beam model is built here. Reading BeamModel.Beams before this call returns
            // null.
            IinitBeammodel(eqConf.LightSourceList);
        }

        /// <summary>
        /// Stageモデル初期化
        /// </summary>
        /// <param name="eqConf">EquipmentConfiguration</param>
        public void InitDeviceModelStage(EquipmentConfiguration eqConf, AutoFocusRetryParameter autoFocusRetry)
        {
            // Both values are stored as given, with no null check, and a null eqConf throws here.
            this.StageModel.MotorsSpecification = eqConf.MotorsSpecification;
            this.StageModel.AutoFocusRetry = autoFocusRetry;
        }

        /// <summary>
        /// Forwards to GetParameterString with command first and ch second. DeviceXXX is null until
        /// CreateDeviceObjects, so calling this earlier throws NullReferenceException.
        /// </summary>
        public string GetParameterFromDeviceXXX(int ch, string command)
        {
            return DeviceXXX.GetParameterString(command, ch);
        }
    }
}
