/*
 * Drives an SS2000 handling machine through a single serial remote device. CreateDeviceObjects
 * must be called first: it sets the remote device's peer name and reply indexes, then builds the
 * unit wrappers. Most wrappers share that remote device, while the gas mixer, tip rack camera,
 * laser sensor, QR reader and checker board are built without it. The tip-handling and QR
 * operations then sequence these units. They move the Z axis to its safety position before moving
 * X, Y or the racks, and tip mounting and release check the tip-mount sensor before and after the
 * tip command.
 */
using System;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DevicesCommunication.PreDefined;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using IFW = Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// SS(スタック位置決め制御工)の操作が行える
    /// </summary>
    public class SS2kDeviceManager : IHandlingDeviceManageable, IHandlingDeviceFunctions
    {
        /// <summary>
        /// 相手側装置
        /// </summary>
        public RemoteDeviceSerial RemoteDevice { get; set; }

        /// <summary>
        /// SSで使用する各デバイスの内部オブジェクト
        /// </summary>
        public void CreateDeviceObjects(RemoteDeviceSerial remote)
        {
            // Every unit created below keeps this same instance. The peer name and indexes set
            // next therefore apply to all of them, and they are set before any unit exists.
            RemoteDevice = remote;
            RemoteDevice.SerialClient.Peer = "SS2K";
            // These are fixed values for this machine, stored on the shared remote device rather
            // than on the individual units.
            RemoteDevice.CommandNameIndex = 0;
            RemoteDevice.ResultSMAIndex = 2;
            RemoteDevice.ResultIndex = 2;

            // All units up to SystemUtility receive the same remote device. Calling
            // CreateDeviceObjects again replaces every unit object with a new one.
            DispenserX = new DeviceDispenserX(RemoteDevice);                    // ⑦　XZY-X軸(XCarriage)(XZY unit)
            DispenserY = new DeviceDispenserY(RemoteDevice);                    // ⑨　XZY-Y軸(YCarriage)(XZY unit)
            DispenserZ = new DeviceDispenserZ(RemoteDevice);                    // ⑩　XZY-Z軸(XYCarriage)(XZY unit)
            Syringe = new DeviceSyringe(RemoteDevice);                          // ⑬　シリンジ
            TipRackUnit = new DeviceTipRack(RemoteDevice);                      // ①　ラックユニット(EpTip,駆動側)
            SampleRackUnit = new DeviceSampleRack(RemoteDevice);                // ②　ターンテーブルユニット（被検体テーブル)
            SampleRackTopHeater = new DeviceSampleRackTopHeater(RemoteDevice);  // ◆　TSH開蓋
            TSHShuter = new DeviceTSHShutter(RemoteDevice);                     // ◆　TSHシャッター
            Solenoid = new DeviceSolenoid(RemoteDevice);                        // ◆　電磁弁
            SolenoidValve = new DeviceSolenoidValve(RemoteDevice);              // ⑧　電磁弁(Magnet valve)
            EPRegulator = new DeviceERegulator(RemoteDevice);                   // ②①　PCレギュレーター(P Tip)
            PeltierController = new DevicePeltierContoller(RemoteDevice);       // ◆　ペルチェ制御
            WaterSupplier = new DeviceWaterSupplier(RemoteDevice);              // ◆　水道水供給

            StageIncubator = new DeviceInubatorStage(RemoteDevice);                 // ③　ステージインキュベータemp

            ObjectiveLens = new DeviceObjLens(RemoteDevice);                    // ⑤　対物レンズ
            LensChanger = new DeviceLensChanger(RemoteDevice);                  // ⑥　レンズチェンジャー
            TopStageHeater = new DeviceTopStageHeater(RemoteDevice);            // ⑨　TopStageヒーター

            FilterWheel = new DeviceFilterWheel(RemoteDevice);                  // ①①　蛍光フィルターホイール
            CoverDoor = new DeviceCoverDoor(RemoteDevice);                      // ①②　カバードア
            CoolingFan = new DeviceCoolingFan(RemoteDevice);                    // ①③　冷却ファン,Cooling fan
            CSU = new DeviceCSUDisk(RemoteDevice);                              // ①④　CSUディスク
            TempController = new DeviceTempController(RemoteDevice);            // ①⑤　温調コントローラ
            LaserPowerMonitor = new DeviceLaserPowerMonitor(RemoteDevice);      // ①⑥　レーザー出力モニター
            BrightField = new DeviceBrightFieldSS2K(RemoteDevice);              // ①⑦　BrightField
            UtilityBox = new DeviceUtilityBox(RemoteDevice);                    // ①⑧　SS2Kで使用のボックス
            BeamCombiner = new DeviceBeamCombinerSS2K(RemoteDevice);            // ①⑨　BeamCombiner.
            AutoFocus = new DeviceAutoFocus(RemoteDevice);                      // ②⓪　オートフォーカス
            FlowController = new FlowController(RemoteDevice);                  // ②③　流量コントローラ
            Attchment = new DeviceAttchment(RemoteDevice);                      // ②④　アタッチメント
            Utility = new SystemUtility(RemoteDevice);                          // ②②　システムユーティリティ
            // These five units are created without the remote device.
            GasMixer = new DeviceGasMixer();                                    // ②⑤　GASミキサ
            TipRackCamera = new DeviceTipRackCamera();                          // ①③　TipRack Camera
            LaserSensor = new DeviceLaserSensor();                              // ①④　Laser sensor
            QRReader = new DeviceQRReader();                                    // ①⑤　QR Reader.
            CheckerBoard = new DeviceCheckerBoard();                            // ①⑥　比較チャート観察用検査機能
        }

        #region 装置操作

        /// <summary>
        /// チップを装着
        /// </summary>
        /// <param name="row">ラックポジションX</param>
        /// <param name="column">ラックポジションY</param>
        public void MountTip(DispenserYPosition row, TipRackPosition column)
        {
            // Z is moved to Safety before any X, Y or rack move, and again at the end once the tip
            // check passes.
            try
            {
                DispenserZ.SetPosition(DispenserZPosition.Safety);
                // Refuses to mount when the tip-mount sensor already reads ON. At that point only
                // Z has moved.
                if (Utility.GetDigitalSensorStatus(DigitalSensorID.TipMount) == OnOff.ON)
                {
                    throw new InvalidOperationException(Resources.EXEC_SS2kDM_MountTip_already);
                }
                // X goes to the rack position before Y moves, then to the dispenser position, and
                // only then is the tip rack turned. The row argument drives Y, and the column
                // argument selects the tip rack position.
                DispenserX.SetPosition(DispenserXPosition.RackPosition);
                DispenserY.SetPosition(row);
                DispenserX.SetPosition(DispenserXPosition.DispenserPosition);
                TipRackUnit.SetPosition(column);
                // After the mount command the sensor must read ON. If it reads OFF the method
                // throws, and the final Safety move of Z is skipped.
                Utility.MountTip();
                if (Utility.GetDigitalSensorStatus(DigitalSensorID.TipMount) == OnOff.OFF)
                {
                    throw new InvalidOperationException(Resources.EXEC_SS2kDM_MountTip_not);
                }
                DispenserZ.SetPosition(DispenserZPosition.Safety);
            }
            catch
            {
                // The catch only rethrows. Every exception, including the
                // InvalidOperationException from the sensor checks, reaches the caller unchanged.
                throw;
            }
        }

        #region Check SS2000 Command

        /// <summary>
        /// Rack上のチップを破棄
        /// </summary>
        /// <param name="row">ラックポジションX</param>
        /// <param name="column">ラックポジションY</param>
        public void ReleaseTipAtRack(DispenserYPosition row, TipRackPosition column)
        {
            try
            {
                DispenserZ.SetPosition(DispenserZPosition.Safety);
                // The opposite precondition to MountTip: a tip must be mounted, otherwise the
                // method throws before X or Y moves.
                if (Utility.GetDigitalSensorStatus(DigitalSensorID.TipMount) == OnOff.OFF)
                {
                    throw new InvalidOperationException(Resources.EXEC_SS2kDM_MountTip_not);
                }
                DispenserX.SetPosition(DispenserXPosition.RackPosition);
                DispenserY.SetPosition(row);
                DispenserX.SetPosition(DispenserXPosition.DispenserPosition);
                TipRackUnit.SetPosition(column);
                // Uses the same approach path as MountTip, then releases at the rack. The sensor
                // must read OFF afterwards, otherwise the method throws and skips the final Safety
                // move.
                Utility.ReleaseTip(TipReleasePosition.RackPosition);
                if (Utility.GetDigitalSensorStatus(DigitalSensorID.TipMount) == OnOff.ON)
                {
                    throw new InvalidOperationException(Resources.EXEC_SS2kDM_MountTip_still);
                }
                DispenserZ.SetPosition(DispenserZPosition.Safety);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// ゴミ箱へ破棄
        /// </summary>
        public void ReleaseTipAtTrashCan()
        {
            try
            {
                DispenserZ.SetPosition(DispenserZPosition.Safety);
                if (Utility.GetDigitalSensorStatus(DigitalSensorID.TipMount) == OnOff.OFF)
                {
                    throw new InvalidOperationException(Resources.EXEC_SS2kDM_MountTip_not);
                }
                // Only X moves before the release. Y and the tip rack stay where they are, and the
                // release targets the trash can.
                DispenserX.SetPosition(DispenserXPosition.RackPosition);
                Utility.ReleaseTip(TipReleasePosition.TrashCan);
                if (Utility.GetDigitalSensorStatus(DigitalSensorID.TipMount) == OnOff.ON)
                {
                    throw new InvalidOperationException(Resources.EXEC_SS2kDM_MountTip_still);
                }
                DispenserZ.SetPosition(DispenserZPosition.Safety);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// MSオプションのゴミ箱へ破棄
        /// </summary>
        /// <param name="row">ラックポジションX</param>
        public void ReleaseTipAtMsOption(DispenserYPosition row)
        {
            try
            {
                DispenserZ.SetPosition(DispenserZPosition.Safety);
                if (Utility.GetDigitalSensorStatus(DigitalSensorID.TipMount) == OnOff.OFF)
                {
                    throw new InvalidOperationException(Resources.EXEC_SS2kDM_MountTip_not);
                }
                // The sample rack top heater goes to Sampling and the sample rack to
                // DispensePosition_1 before the dispenser approaches. Unlike the rack release, the
                // tip rack is not positioned here.
                SampleRackTopHeater.SetPosition(SampleRackTHPosition.Sampling);
                SampleRackUnit.SetPosition(SampleRackPosition.DispensePosition_1);
                DispenserX.SetPosition(DispenserXPosition.RackPosition);
                DispenserY.SetPosition(row);
                DispenserX.SetPosition(DispenserXPosition.DispenserPosition);
                // The release targets the MS option. The same sensor check follows, and a tip
                // still detected throws before Z returns to Safety.
                Utility.ReleaseTip(TipReleasePosition.MSOption);
                if (Utility.GetDigitalSensorStatus(DigitalSensorID.TipMount) == OnOff.ON)
                {
                    throw new InvalidOperationException(Resources.EXEC_SS2kDM_MountTip_still);
                }
                DispenserZ.SetPosition(DispenserZPosition.Safety);
            }
            catch
            {
                throw;
            }
        }
        #endregion Check SS2000 Command

        /// <summary>
        /// チップラック上のQRコードをリーダに読み取る
        /// </summary>
        /// <returns>読み取り結果</returns>
        public string ReadQRCode()
        {
            // Z is moved to Safety once. The tip rack is then turned to Rack4, Rack2 and Rack6, in
            // that order. The first non-empty code read is returned, and the rack stays at that
            // position.
            DispenserZ.SetPosition(DispenserZPosition.Safety);
            foreach (TipRackPosition racklist in new[] { TipRackPosition.Rack4, TipRackPosition.Rack2, TipRackPosition.Rack6, })
            {
                TipRackUnit.SetPosition(racklist);
                string code = QRReader.ReadCode();
                if (!string.IsNullOrEmpty(code))
                {
                    return code;
                }
            }
            // If no position yields a code, the result is an empty string, not null, and the rack
            // is left at Rack6.
            return string.Empty;
        }
        #endregion 装置操作

        #region ControlUnit

        /// <summary>
        /// These unit properties stay null until CreateDeviceObjects runs, and only this class can
        /// assign them. The sensor properties further down have public setters, so callers can
        /// replace those units after creation.
        /// </summary>
        public IDispenserX DispenserX { get; private set; }
        public IDispenserY DispenserY { get; private set; }
        public IDispenserZ DispenserZ { get; private set; }
        public ISyringe Syringe { get; private set; }
        public ITipRack TipRackUnit { get; private set; }
        public ISampleRack SampleRackUnit { get; private set; }
        public ISampleRackTH SampleRackTopHeater { get; private set; }
        public ITSHShutter TSHShuter { get; private set; }
        public ISolenoid Solenoid { get; private set; }
        public ISolenoidValve SolenoidValve { get; private set; }
        public IEPRegulator EPRegulator { get; private set; }
        public IWaterSupplier WaterSupplier { get; private set; }
        public IPeltierControl PeltierController { get; private set; }
        #endregion ControlUnit

        #region SensorUnit
        /// <summary>
        /// チップラックカメラ
        /// </summary>
        public ITipRackCamera TipRackCamera { get; set; }
        /// <summary>
        /// レーザーセンサー
        /// </summary>
        public ILaserSensor LaserSensor { get; set; }
        /// <summary>
        /// QRリーダ
        /// </summary>
        public IQRReader QRReader { get; set; }
        #endregion SensorUnit

        #region エキスパートオプション（ボタン表示なし）

        /// <summary>
        /// ステージインキュベータ
        /// </summary>
        public IStageIncubatorSS2K StageIncubator { get; private set; }
        /// <summary>
        /// 対物レンズ
        /// </summary>
        public IObjLens ObjectiveLens { get; private set; }
        /// <summary>
        /// レンズチェンジャー
        /// </summary>
        public ILensChenger LensChanger { get; private set; }
        /// <summary>
        /// TopStage温度
        /// </summary>
        public ITopStageHeaterSS2K TopStageHeater { get; private set; }
        /// <summary>
        /// 蛍光用フィルターホィール
        /// </summary>
        public IFilterWheelSS2K FilterWheel { get; private set; }
        /// <summary>
        /// カバードア
        /// </summary>
        public ICoverDoorSS2K CoverDoor { get; private set; }
        /// <summary>
        /// クーリングファン
        /// </summary>
        public ITCCoolingFan CoolingFan { get; private set; }
        /// <summary>
        /// CSU
        /// </summary>
        public ICSUunit CSU { get; private set; }
        /// <summary>
        /// TC温調コントローラー
        /// </summary>
        public ITemperatureControl TempController { get; private set; }
        /// <summary>
        /// レーザーパワー
        /// </summary>
        public ILaserPowerMonitorSS2K LaserPowerMonitor { get; private set; }
        /// <summary>
        /// TCブライトフィールド
        /// </summary>
        public IBrightFieldSS2K BrightField { get; private set; }
        /// <summary>
        /// ユーティリティボックス
        /// </summary>
        public IUtilityBoxSS2K UtilityBox { get; private set; }
        /// <summary>
        /// ビーム光源切り替えユニット
        /// </summary>
        public IBeamCombiner BeamCombiner { get; private set; }
        /// <summary>
        /// オートフォーカスユニット
        /// </summary>
        public IAutoFocus AutoFocus { get; private set; }
        /// <summary>
        /// ガスミキサ
        /// </summary>
        public IGasMixer GasMixer { get; private set; }
        /// <summary>
        /// FCSのノブ操作用
        /// </summary>
        public IFlowController FlowController { get; private set; }
        /// <summary>
        /// アタッチメントのCO2,N2バルブ操作用
        /// </summary>
        public IAttachmentSS2K Attchment { get; private set; }
        /// <summary>
        /// システムユーティリティ
        /// </summary>
        public ISystemUtility Utility { get; private set; }

        /// <summary>
        /// 比較チャート観察用検査機能
        /// </summary>
        public ICheckerBoard CheckerBoard { get; private set; }
        #endregion エキスパートオプション（ボタン表示なし）
    }
}
