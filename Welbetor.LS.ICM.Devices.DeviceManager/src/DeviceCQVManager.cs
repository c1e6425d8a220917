/*
 * Builds and holds the device objects for one instrument configuration. CreateDeviceObjects wires
 * nearly every device to the single RemoteDeviceSerial it is given and uses stub objects for the
 * stage incubator and temperature control. It adds a gas mixer only when Equipment reports one,
 * then may block in WaitCompInit until the controller reports initialisation complete. Equipment,
 * UseDeviceStub2 and StageIncubatorTemperatureTableType are read during that call, so they must be
 * set first. ConnectOtherDevice and GetOtherDevices rely on the gas mixer created there. The
 * chamber board gets its own connection through CreateDeviceChakerBoardObjects, and the model
 * objects are shared state filled by the Init methods.
 */
using System;
using Welbetor.LS.ICM.Devices.DeviceCQV;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Devices.DeviceInterface.CV1K;
using Welbetor.LS.ICM.Devices.DeviceInterface.ICM;
using Welbetor.LS.ICM.Util;


#pragma warning disable 0067 // イベントが使用されていません。
namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    public class DeviceCQVManager : IDeviceManageable, IExtendedDeviceManageable
    {
        /// <summary>
        /// 装置の構成情報
        /// </summary>
        private EquipmentConfiguration equipment = null;

        private int stageIncubatorTemperatureTableType;
        /// <summary>
        /// Read only when CreateDeviceObjects picks the stage-incubator stub; changing it
        /// afterwards does not replace the existing object.
        /// </summary>
        public bool UseDeviceStub2 = false;

        public DeviceXXX DeviceXXX { get; private set; }
        public RemoteDeviceSerial RemoteDevice { get; private set; }
        public RemoteDeviceSerial RemoteDeviceForChakerBoard { get; private set; } //チャンバーバーボードに接続するための、RemoteDevice

        public IFilterWheel DeviceFW { get; private set; }
        public IStage DeviceStage { get; private set; }
        public IZMotor DeviceZMotor { get; private set; }
        public ICSU DeviceCSU { get; private set; }
        public IBeam DeviceBeam { get; private set; }
        public IBrightField DeviceBF { get; private set; }
        public IMSRevolver DeviceMSRevolver { get; private set; }
        public ICoverDoor DeviceCoverDoor { get; private set; }
        public IAttachment DeviceAttachment { get; private set; }
        public IUtilityBox DeviceUtilityBox { get; private set; }
        public ISampleLoadable DeviceSampleLoader { get; private set; }
        public IStageIncubator DeviceStageIncubator { get; private set; }
        public ITemperature DeviceTemperatureControl { get; private set; }
        public ILaserPowerMonitor DeviceLaserPowerMonitor { get; private set; }
        public IUtility DeviceUtility { get; private set; }
        public IAF DeviceAF { get; private set; }
        public IChakerBoard DeviceChakerBoard { get; private set; } //チャンバーバーボード
        public ITemperature2 DeviceTemperatureControl2 { get; private set; }  //温度調整のためのインターフェース2
        public ITopStageHeater DeviceTopTopStageHeater { get; private set; }

        public ISampleLifter DeviceSampleLifter { get; private set; }
        public ICSUDiskRefuge DeviceDiskRefuge { get; private set; }

        // ターミナルⅡ対応。
        // 以下の装置は、同名のクラス DevicecV1000が実装しているが、プロパティ名衝突のため、別途追加。
        // トップステージとステージ本体は 装置構成が違うが、装置のインターフェースは同じ。
        public IStageX DeviceMtStageX { get; private set; } // ステージ(X軸)
        public IStageY DeviceMtStageY { get; private set; } // ステージ(Y軸)
        public IMicroscope DeviceMtMicroscope { get; private set; } // 落射・透過光用対物レンズユニット
        public ISampleDoor DeviceMtSampleDoor { get; private set; } // サンプルドア
        public ILensChanger DeviceMtLensChanger { get; private set; } // 対物レンズ切り替え機構
        public IFilterWheelFirst DeviceMtFilterWheelFirst { get; private set; } // フィルターホイール(第1）
        public IFilterWheelSecond DeviceMtFilterWheelSecond { get; private set; } // フィルターホイール（第2）

        public IWaterSupplySyringe DeviceMtWaterSupplySyringe { get; private set; } //水供給注入器

        public IDrainageSyringe DeviceMtDrainageSyringe { get; private set; } //水排出注入器


        public IRevolver DeviceMSRevolverExtended { get; private set; }
        public IFilterWheelExtended DeviceFWExtended { get; private set; }
        public IXYZMotors DeviceXYZMotors { get; private set; }
        public ITemperatureContorolBoard DeviceTemperatureControlBoard { get; private set; }
        public ITemperatureControlHeater DeviceTemperatureControlHeater { get; private set; }
        public ITemperatureContorolSensor DeviceTemperatureContorolSensor { get; private set; }

        public ICoolingFan DeviceCoolingFan { get; private set; }
        public ISolenoidValve DeviceSolenoidValve { get; private set; }
        public IWaterSupply DeviceWaterSupply { get; private set; }
        public ISystemUtilitys DeviceSystemUtility { get; private set; }

        public IWaterImmersionLens DeviceWaterImmersionLens { get; private set; }

        public IGasMixerExt DeviceGasMixer { get; private set; }

        /// <summary>
        /// Each model is created with the manager and can be replaced through its setter. Callbacks
        /// such as the sample-loader action read the property when they run, so they act on the
        /// replacement.
        /// </summary>
        private FilterWheelModel filterWheelModel = new FilterWheelModel();
        public FilterWheelModel FilterWheelModel { get => filterWheelModel; set => filterWheelModel = value; }
        private SelectedChannelModel selectedChannelModel = new SelectedChannelModel();
        public SelectedChannelModel SelectedChannelModel { get => selectedChannelModel; set => selectedChannelModel = value; }
        private StageModel stageModel = new StageModel();
        public StageModel StageModel { get => stageModel; set => stageModel = value; }
        private ZMotorModel zMotorModel = new ZMotorModel();
        public ZMotorModel ZMotorModel { get => zMotorModel; set => zMotorModel = value; }
        private PinholeDiskModel pinholeDiskModel = new PinholeDiskModel();
        public PinholeDiskModel PinholeDiskModel { get => pinholeDiskModel; set => pinholeDiskModel = value; }

        private BeamModel beamModel = new BeamModel();

        public BeamModel BeamModel { get => beamModel; set => beamModel = value; }

        private MSRevolverModel mSRevolverModel = new MSRevolverModel();

        public MSRevolverModel MSRevolverModel { get => mSRevolverModel; set => mSRevolverModel = value; }

        /// <summary>
        /// 装置の構成情報
        /// </summary>
        public EquipmentConfiguration Equipment
        {
            get => equipment;
            set => equipment = value;
        }

        public bool HasGasMixer
        {
            // A null Equipment yields false, so before the configuration is assigned no gas mixer
            // is created, connected or listed.
            get => Equipment?.OptionUnitsICM.IsGasMixer ?? false;
        }

        /// <summary>コマンドのタイムアウト(規定値)[ms]</summary>
        public int DefaultCommandTimeOutMs { get => defaultCommandTimeOutMs; }
        /// <summary>
        /// 120 * 1000 = 120000 ms, two minutes; the Z motor is the only device given this value
        /// here.
        /// </summary>
        private int defaultCommandTimeOutMs = 120 * 1000; //２分まで待つ可能性あり

        /// <summary>
        /// Create device objects.
        /// </summary>
        public void CreateDeviceObjects(RemoteDeviceSerial remote, bool isDefaultDummyDevice)
        {
            var setting = SystemSetting.CurrentSetting;
            var vcp = setting.VCParameter;
            this.RemoteDevice = remote;
            // Set on the caller's RemoteDeviceSerial before any device is built from it, so every
            // device below shares this setting.
            this.RemoteDevice.ResultIndex = 2;

            this.DeviceFWExtended = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceFWExtended(this.RemoteDevice);

            // A missing VCParameter gives a wait of 0 instead of failing; the Z and AF waits use
            // the same fallback.
            int xyMoveWait = vcp?.XYMoveWait ?? 0;
            this.DeviceStage = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceStage(this.RemoteDevice, xyMoveWait);

            int zMoveWait = vcp?.ZMoveWait ?? 0;
            this.DeviceZMotor = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceZMotor(this.RemoteDevice, DefaultCommandTimeOutMs, zMoveWait);

            this.DeviceCoverDoor = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceCoverDoor(RemoteDevice);
            this.DeviceCSU = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceCSU(this.RemoteDevice);
            this.DeviceBF = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceBrightField(this.RemoteDevice);
            // Two distinct DeviceLensChanger objects share the remote: one exposed as IMSRevolver
            // and one as IRevolver.
            this.DeviceMSRevolver = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceLensChanger(this.RemoteDevice);
            this.DeviceMSRevolverExtended = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceLensChanger(this.RemoteDevice);
            var beam = new DeviceCQV.DeviceBeamCombiner(this.RemoteDevice);
            this.DeviceBeam = beam;
            var utilityBox = new DeviceCQV.DeviceUtilityBox(this.RemoteDevice); ;
            this.DeviceUtilityBox = utilityBox;
            // One utility object serves both DeviceUtility and DeviceSystemUtility and receives
            // the beam combiner and utility box built just above. The temperature table type is
            // handed over at this moment, so it must be set before this method runs.
            var utility = new DeviceCQV.DeviceUtility(this.RemoteDevice)
            {
                BeamUtility = beam,
                UtilityBox = utilityBox,
                StageIncubatorTemperatureTableType = this.StageIncubatorTemperatureTableType
            };
            this.DeviceUtility = utility;
            this.DeviceSystemUtility = utility;

            int afMoveWait = vcp?.AFMoveWait ?? 0;
            this.DeviceAF = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceAF(this.RemoteDevice, afMoveWait);
            this.DeviceAttachment = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceAttachment(this.RemoteDevice);

            // The loader reuses the stage, Z motor and utility created above instead of building
            // its own. Its action marks the cached stage position invalid, and because the lambda
            // reads this.StageModel when it runs, a replaced StageModel is the one invalidated.
            var loader = new DeviceSampleLoader()
            {
                DeviceStage = this.DeviceStage,
                DeviceZMotor = this.DeviceZMotor,
                DeviceUtility = utility,
                ExecSampleLoaderAction = new Action(() =>
                {
                    this.StageModel.InvalidateStagePosition();
                })
            };
            this.DeviceSampleLoader = loader;

            // Uses the remote parameter, which is the same object as RemoteDevice.
            this.DeviceLaserPowerMonitor = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceCQVLaserPowerMonitor(remote);
            // Stage incubator and temperature control are stub objects, not devices on the remote;
            // the incubator stub type depends on UseDeviceStub2 at this moment.
            this.DeviceStageIncubator = UseDeviceStub2 ? new DeviceStub2() : new DeviceStub();
            this.DeviceTemperatureControl = new DeviceStub();
            this.DeviceSampleLifter = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceSampleLifter(this.RemoteDevice);
            this.DeviceDiskRefuge = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceCSUDiskRefuge(this.RemoteDevice);

            // ターミナルⅡ対応。
            // 以下の装置は、同名のクラス DevicecV1000が実装しているが、プロパティ名衝突のため、別途追加。
            // トップステージとステージ本体は 装置構成が違うが、装置のインターフェースは同じ。
            this.DeviceMtStageX = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceStageX(this.RemoteDevice);
            this.DeviceMtStageY = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceStageY(this.RemoteDevice);
            this.DeviceMtMicroscope = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceMicroscope(this.RemoteDevice);
            this.DeviceMtSampleDoor = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceSampleDoor(this.RemoteDevice);
            this.DeviceMtLensChanger = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceLensChangerMt(this.RemoteDevice);
            this.DeviceMtFilterWheelFirst = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceFilterWheelFirst(this.RemoteDevice);
            this.DeviceMtFilterWheelSecond = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceFilterWheelSecond(this.RemoteDevice);
            this.DeviceMtWaterSupplySyringe = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceWaterSupplySyringe(this.RemoteDevice);
            this.DeviceMtDrainageSyringe = new Welbetor.LS.ICM.Devices.DeviceCQV.DrainageSyringe(this.RemoteDevice);

            // The combined XYZ device gets the larger of the XY and Z waits; for example,
            // XYMoveWait 500 and ZMoveWait 800 give 800.
            var timeout = xyMoveWait > zMoveWait ? xyMoveWait : zMoveWait;
            this.DeviceXYZMotors = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceXYZMotors(this.RemoteDevice, timeout);

            this.DeviceTemperatureControlBoard = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceTemperatureControllerBoard(this.RemoteDevice);
            this.DeviceTemperatureControlHeater = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceTemperatureHeater(this.RemoteDevice);
            this.DeviceTemperatureContorolSensor = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceTemperatureSensor(this.RemoteDevice);
            this.DeviceCoolingFan = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceCoolingFan(this.RemoteDevice);
            this.DeviceSolenoidValve = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceSolenoidValve(this.RemoteDevice);
            this.DeviceWaterSupply = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceWaterSupply(this.RemoteDevice);
            this.DeviceWaterImmersionLens = new Welbetor.LS.ICM.Devices.DeviceCQV.DeviceWaterImmersionLens(this.RemoteDevice);

            // ガスミキサー
            if (this.HasGasMixer)
            {
                // The gas mixer is built from its own serial parameters instead of the shared
                // remote, and its dummy flag comes from GetIsDummyDevice given
                // isDefaultDummyDevice.
                var gasMixerPara = setting.GasMixerParameter;
                var isDummy = gasMixerPara.SerialCommunication.GetIsDummyDevice(isDefaultDummyDevice);
                this.DeviceGasMixer = new DeviceCQV.DeviceGasMixer(gasMixerPara, isDummy);
            }

            // Runs last because it drives DeviceUtility, which must already exist.
            WaitCompInit();
        }
        /// <summary>
        /// ガスミキサーのように 標準外と思われるデバイスは、ここで初期化する
        /// </summary>
        public void ConnectOtherDevice()
        {
            // Must follow CreateDeviceObjects, which creates DeviceGasMixer. A failed Connect is
            // logged and swallowed, so the caller is not told that the connection failed.
            if (this.HasGasMixer)
            {
                try
                {
                    this.DeviceGasMixer.Connect(null);
                }
                catch
                {
                    // MethodName joins the type and method names with no separator, giving
                    // DeviceCQVManagerConnectOtherDevice for this class.
                    Welbetor.LS.ICM.FrameWorkService.Provider.Current.WriteLog(new Welbetor.LS.ICM.FrameWorkService.TraceLog()
                    {
                        MethodName = this.GetType().Name + System.Reflection.MethodBase.GetCurrentMethod().Name,
                        Information = "Failed to create connection.",
                    });
                }
            }
        }
        /// <summary>
        /// ガスミキサーのように 標準外と思われるデバイスを取得する
        /// </summary>
        public System.Collections.Generic.IEnumerable<ISerialDevice> GetOtherDevices()
        {
            // An iterator: HasGasMixer is checked when the sequence is enumerated, not when this
            // method is called, and at most one device is yielded.
            if (this.HasGasMixer)
            {
                yield return this.DeviceGasMixer;
            }
        }

        //温度コントローラのテーブル
        public int StageIncubatorTemperatureTableType
        {
            get
            {
                return stageIncubatorTemperatureTableType;
            }
            // Reaches DeviceUtility only when CreateDeviceObjects copies it; later sets are just
            // stored here.
            set
            {
                stageIncubatorTemperatureTableType = value;
            }
        }
        //TS専用コンポジット初期化
        private void WaitCompInit()
        {
            // Loads EquipmentConfiguration.xml from the system setting folder afresh instead of
            // using the Equipment property, so the file decides whether to wait.
            var filepass1 = System.IO.Path.Combine(FolderUtil.GetSystemSettingFolder(true), "EquipmentConfiguration.xml");
            var tmpeq1 = EquipmentConfiguration.Load(filepass1);

            // Only the ParallelPlate handling machine waits: it enables initialisation, then polls
            // GetCompInit every 2 seconds until it returns 1.
            if (tmpeq1.HandlingMachineType == EHandlingMachineType.ParallelPlate)
            {
                this.DeviceUtility.SetEnableInit(1);
                var compinit = this.DeviceUtility.GetCompInit();

                while (compinit != 1)
                {
                    System.Threading.Thread.Sleep(2000); // 2秒待って再トライ
                    compinit = this.DeviceUtility.GetCompInit();

                    // On the test-site emulated port the loop stops after one 2-second retry even
                    // if GetCompInit never returned 1; on any other port it ends only when 1 is
                    // returned.
                    if (this.RemoteDevice.PortName == this.TestSitePortName)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Port name that WaitCompInit treats as the emulator; it defaults to the CQV special port
        /// name and can be overridden.
        /// </summary>
        private string testSitePortName = TestSiteEmulatedSerialPort.CQV_SpecialPortName;

        public string TestSitePortName { get => testSitePortName; set => testSitePortName = value; }



        /// <summary>
        /// チャンバーボードを初期化
        /// </summary>
        /// <param name="remote"></param>
        public void CreateDeviceChakerBoardObjects(RemoteDeviceSerial remote)
        {

            // The chamber board uses the remote passed here, kept separate from RemoteDevice, and
            // is built as an ICM device.
            this.RemoteDeviceForChakerBoard = remote;
            this.DeviceChakerBoard = new DeviceICM.DeviceICMChakerBoard(remote);


        }
        public void InitDeviceModelObjects(EquipmentConfiguration eqConf)
        {
            // Only the beam model is rebuilt from the configuration here; stage data goes through
            // InitDeviceModelStage.
            IinitBeammodel(eqConf.LightSourceList);
        }
        public string GetParameterFromDeviceXXX(int ch, string command)
        {
            // The arguments reach GetParameterString in the order command, then ch.
            return DeviceXXX.GetParameterString(command, ch);
        }
        //StageModel 中のAF 追加
        public void InitDeviceModelStage(EquipmentConfiguration eqConf, AutoFocusRetryParameter autoFocusRetry)
        {
            // Both values replace whatever the shared StageModel held before.
            this.StageModel.MotorsSpecification = eqConf.MotorsSpecification;
            this.StageModel.AutoFocusRetry = autoFocusRetry;
        }


        /// <summary>
        /// Replaces the dictionary, so entries from an earlier call are dropped. There is one entry
        /// per LightSourceIndex and duplicates collapse; for example, indices 0, 1, 1 yield keys 0
        /// and 1, and an empty list leaves an empty dictionary.
        /// </summary>
        private void IinitBeammodel(System.Collections.Generic.List<ILightSource> lightSources)
        {
            //ビームモデルは、光源の数で生成する

            this.BeamModel.Beams = new System.Collections.Generic.Dictionary<int, EachBeamModel>();
            foreach (var lightSource in lightSources)
            {
                var index = lightSource.LightSourceIndex;
                this.BeamModel.Beams[index] = new EachBeamModel();
            }
        }

    }
}
