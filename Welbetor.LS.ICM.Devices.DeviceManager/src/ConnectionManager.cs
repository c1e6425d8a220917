/*
 * Creates one remote serial connection, passes it to the injected device managers, and then
 * handles reconnecting or disconnecting the shared serial devices and reading firmware and system
 * state. The constructor stores the managers. InitSerialDevice picks a port name and calls
 * InitMeasurementSite, which builds the connection and keeps it in remoteDevice; every port and
 * timeout member reads that field. OtherDevices is built once from the handling manager if there
 * is one, and otherwise from DeviceManager. Reconnect and disconnect passes run one at a time,
 * guarded by a ManualResetEvent that is reset and set under a lock. Firmware and precondition
 * checks rely on GetSystemStatus, which swallows errors and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using ModelEquipProv = Welbetor.LS.ICM.Model.Models.EquipmentProvider;
using ModelFirmStatus = Welbetor.LS.ICM.Model.Models.EFirmStatus;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// Devices Managing Class
    /// </summary>
    public class ConnectionManager
    {
        /// <summary>
        /// Cache behind OtherDevices. It is filled on the first read and never rebuilt, so manager
        /// properties assigned after that read are not reflected.
        /// </summary>
        private IEnumerable<SerialDeviceStatus> _otherDevices;

        /// <summary>
        /// SS2Kシリーズが使用するDeviceManager (参照 only)
        /// </summary>
        public IHandlingDeviceManageable HandlingDeviceManager { get; set; }
        /// <summary>
        /// 内部交換用のDeviceManager (参照 only)
        /// </summary>
        public IDeviceManageable DeviceManager { get; set; }
        /// <summary>
        /// 複数フレームで使うデバイスのうち、ISerialDevice型のデバイス一覧
        /// </summary>
        protected internal IEnumerable<SerialDeviceStatus> OtherDevices
        {
            get
            {
                // The list is built lazily, so the managers must be assigned before the first
                // read.
                if (this._otherDevices == null)
                {
                    // The handling manager takes precedence. It gives four fixed entries, and an
                    // entry whose Device is null stays in the list until the passes filter it out.
                    if (this.HandlingDeviceManager != null)
                    {
                        //
                        // for SS2K: Gas Mixer, Laser Sensor, QR Reader, TipRack Camera
                        //           参照 only
                        //
                        this._otherDevices
                            = new[]
                            {
                                new SerialDeviceStatus(this.HandlingDeviceManager?.GasMixer),
                                new SerialDeviceStatus(this.HandlingDeviceManager?.LaserSensor),
                                new SerialDeviceStatus(this.HandlingDeviceManager?.QRReader),
                                new SerialDeviceStatus(this.HandlingDeviceManager?.TipRackCamera),
                            };
                    }
                    else
                    {
                        //
                        // for ICM/CQ
                        //           参照 only
                        //
                        var list = new List<SerialDeviceStatus>();
                        // DeviceManager is dereferenced here without a check, so a null manager
                        // throws on the first read.
                        foreach (ISerialDevice device in this.DeviceManager.GetOtherDevices())
                            list.Add(new SerialDeviceStatus(device));

                        this._otherDevices = list;
                    }
                }

                return this._otherDevices;
            }
        }
        /// <summary>
        /// デバイス管理クラスのデバイスを初期化する
        /// </summary>
        public void InitSerialDevice( bool useDummySerialDevice, string portName, int baudRate,ModelEquipProv provider )
        {
            // In dummy mode the caller's portName is replaced by an emulated port name. The
            // handling machine type is checked before the machine type, so it wins when both
            // match.
            if (useDummySerialDevice)
            {
                Provider.Current.WriteLog( new TraceLog { Information = "DummySerialDevicesの使用モードで起動されました。" } );

                if (EnumExtendMethod.IsSS2000(provider.HandlingMachineType))
                {
                    portName = TestSiteEmulatedSerialPort.SS2K_SpecialPortName;
                }
                else if (provider.MachineType == EMachineType.CV1000)
                    portName = TestSiteEmulatedSerialPort.SpecialPortName;
                else if (provider.MachineType == EMachineType.CQ)
                    portName = TestSiteEmulatedSerialPort.CQV_SpecialPortName;
                else
                    portName = TestSiteEmulatedSerialPort.ICM_SpecialPortName;
            }

            // Outside dummy mode the given port name is passed through unchanged.
            this.InitMeasurementSite(portName, baudRate, provider.MachineType, useDummySerialDevice);
        }
        public RemoteDeviceSerial InitMeasurementSite(string comPortName, int baudRate, EMachineType eMachineType, bool isDummyDevice)
        {
            IDeviceManageable devMgr = this.DeviceManager;

            // A single connection object is shared by every manager that receives it below.
            RemoteDeviceSerial remDev = new RemoteDeviceSerial(comPortName, baudRate);
            // When a handling manager is present, it builds its own objects on the connection and
            // Peer is left as is. Otherwise Peer is chosen from the machine type.
            if (this.HandlingDeviceManager != null)
            {
                // SS2000 Controller
                this.HandlingDeviceManager.CreateDeviceObjects(remDev);
            }
            else
            {
                //  ICM/CQ Controller
                if (eMachineType == EMachineType.CQ)
                {
                    remDev.SerialClient.Peer = "CQ";
                }
                else
                {
                    remDev.SerialClient.Peer = "CQ1";
                }
            }
            // DeviceManager is always called, even on the handling path, and must be non-null.
            devMgr.CreateDeviceObjects(remDev, isDummyDevice);
            devMgr.ConnectOtherDevice();

            // The connection is stored only after both manager calls return. If either call
            // throws, the previous connection and IsIntialized stay as they were.
            remoteDevice = remDev;

            return remDev;
        }

        private RemoteDeviceSerial remoteDevice;

        /// <summary>
        /// True once an InitMeasurementSite call has completed.
        /// </summary>
        public bool IsIntialized { get { return remoteDevice != null; } }

        /// <summary>
        /// Does nothing before initialization.
        /// </summary>
        public void PortClose()
        {
            if (remoteDevice != null)
                remoteDevice.Close();
        }

        /// <summary>
        /// Does nothing before initialization.
        /// </summary>
        public void PortOpen()
        {
            if (remoteDevice != null)
                remoteDevice.ReOpen();
        }

        /// <summary>
        /// IOの待ち時間を設定する
        /// </summary>
        /// <param name="timeout_ms"></param>
        public void SetTimeout(int timeout_ms)
        {
            // The same value is applied to the connection timeout and to both the read and write
            // timeouts of the serial client. Before initialization the value is dropped rather
            // than remembered.
            if (remoteDevice != null)
            {
                remoteDevice.Timeout = timeout_ms;
                remoteDevice.SerialClient.PropReadTimeout = timeout_ms;
                remoteDevice.SerialClient.PropWriteTimeout = timeout_ms;
            }
        }
        /// <summary>
        /// デバイス操作の逐次ログを出力するかどうか
        /// </summary>
        /// <value>true:する;false:しない</value>
        public bool IsTraceable 
        { 
            // Unlike the other members, neither accessor checks remoteDevice, so both throw before
            // initialization.
            get { return remoteDevice.SerialClient.propIsTraceable; }
            set { remoteDevice.SerialClient.propIsTraceable = value; }
        }
        /// <summary>
        /// False before initialization.
        /// </summary>
        public bool IsOpened { get { return remoteDevice?.IsOpened ?? false; } }


        /// <summary>
        /// エミュレートされたシリアルポートのアイコンソースを指定する
        /// </summary>
        public string IconSource
        {
            set { TestSiteEmulatedSerialPort.IconSource = value; }
        }
        /// <summary>
        /// Assigned only by CheckFirmStatus.
        /// </summary>
        public ModelFirmStatus FirmStatus { get; private set; }
        public ConnectionManager(IDeviceManageable mgr, IHandlingDeviceManageable hmgr, IExtendedDeviceManageable extMgr)
        {
            this.DeviceManager = mgr;
            this.HandlingDeviceManager = hmgr;
            this.ExtendedDeviceManager = extMgr;
        }
        /// <summary>
        /// システム状態を取得できる拡張デバイス管理クラス
        /// </summary>
        public IExtendedDeviceManageable ExtendedDeviceManager { get; set; }

        /// <summary>
        /// 他のデバイスの操作待機ハンドル
        /// </summary>
        /// <remarks>GasMixerやQRReaderなど、複数フレームから使うデバイスを保護するためのハンドル</remarks>
        protected internal readonly ManualResetEvent OtherDevicesProcessing = new ManualResetEvent(true);
        /// <summary>
        /// Makes the wait-then-reset step in TryBeginOtherDevicesPass atomic across callers.
        /// </summary>
        private readonly object _processingLock = new object();
        /// <summary>
        /// 他のデバイスの接続が切り替わったときに発生するイベント
        /// </summary>
        public event Action<ISerialDevice> OtherDeviceConnectionChanged = (device)=>{};
        /// <summary>
        /// Takes the handle for one reconnect or disconnect pass: waits up to wait_ms for it and
        /// resets it, under one lock so that two callers cannot both pass the wait.
        /// </summary>
        private bool TryBeginOtherDevicesPass(int wait_ms)
        {
            lock (this._processingLock)
            {
                // A wait_ms of 0 only tests the handle without blocking. Resetting it inside the
                // lock makes the next caller's WaitOne block until the pass calls Set.
                bool acquired = this.OtherDevicesProcessing.WaitOne(wait_ms);
                if (acquired)
                    this.OtherDevicesProcessing.Reset();
                return acquired;
            }
        }
        /// <summary>
        /// 他のデバイスに再接続を試みる
        /// </summary>
        /// <param name="wait_ms">実行ブロック待機時間（ミリ秒）</param>
        /// <returns>処理完了できたかどうか</returns>
        public bool ReconnectOtherDevices(int wait_ms = 0)
        {
            // Returns false without touching any device when another pass still holds the handle
            // after wait_ms.
            if (this.TryBeginOtherDevicesPass(wait_ms))
            {
                try
                {

                // Only non-null devices that are closed are retried. Each one gets its own task,
                // and WaitAll blocks until every attempt has finished.
                System.Threading.Tasks.Task.WaitAll(
                    (from x in this.OtherDevices where x.Device != null && !x.Device.IsOpen select x)
                        .Select(status => System.Threading.Tasks.Task.Run(() =>
                        {
                            ISerialDevice device = status.Device;
                            try
                            {
                                device.Connect(null);

                                // The event and the log entry fire on every successful reconnect,
                                // including for a device whose LastOpened was already true.
                                this.OtherDeviceConnectionChanged.Invoke(device);
                                Provider.Current.WriteLog( new OperationLog{Information = device.GetType().Name + ": reconnected."});
                                status.LastOpened = true;
                            }
                            catch
                            {
                                // A failed retry reports a change only when the device was open
                                // when last built or reconnected; a device that was already down stays
                                // silent on every later failed pass.
                                if (status.LastOpened)
                                {
                                    status.LastOpened = false;
                                    this.OtherDeviceConnectionChanged.Invoke(device);
                                    Provider.Current.WriteLog( new OperationLog{Information = device.GetType().Name + ": disconnected."});
                                }
                            }
                        }))
                        .ToArray());
                }
                finally
                {
                    // The handle is set again even if WaitAll throws.
                    this.OtherDevicesProcessing.Set();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 他のデバイスの接続を解除する
        /// </summary>
        /// <param name="wait_ms">実行ブロック待機時間（ミリ秒）</param>
        /// <returns>処理完了できたかどうか</returns>
        public bool DisconnectOtherDevices(int wait_ms = 0)
        {
            if (this.TryBeginOtherDevicesPass(wait_ms))
            {
                try
                {

                // Only devices that are currently open are disconnected, each in its own task.
                System.Threading.Tasks.Task.WaitAll(
                    (from x in this.OtherDevices where x.Device?.IsOpen ?? false select x)
                        .Select(status => System.Threading.Tasks.Task.Run(() =>
                        {
                            ISerialDevice device = status.Device;
                            try
                            {
                                if (device != null)
                                    device.Disconnect();
                            }
                            catch (Exception e)
                            {
                                // Failures are logged and not rethrown, so the pass still reports
                                // true.
                                Provider.Current.WriteLog( new HandledException { InnerException = e } );
                            }
                        }))
                        .ToArray());
                }
                finally
                {
                    this.OtherDevicesProcessing.Set();
                }
                return true;
            }
            return false;
        }
        public SystemState? CheckFirmStatus()
        {
            SystemState? state = null;
            // FirmStatus is reset first, so any failure below leaves it Undefined; all exceptions
            // are swallowed and only the system state is returned.
            FirmStatus = ModelFirmStatus.Undefined;
            try
            {
                state = GetSystemStatus();
                // SetINT(0) is sent first only when the state is known and is neither
                // Uninitialized nor Idle. An unknown (null) state skips it.
                if (state.HasValue && state.Value != SystemState.Uninitialized && state.Value != SystemState.Idle)
                {
                    DeviceManager.DeviceUtility.SetINT(0);
                }
                // Enum.ToObject accepts values the enum does not define, so FirmStatus can hold an
                // unnamed value.
                int rcv = DeviceManager.DeviceUtility.GetINT(1000);         //全Firm状態を取得
                FirmStatus = (ModelFirmStatus)Enum.ToObject(typeof(ModelFirmStatus), rcv);
                // FirmStatus is already set by this point, so an exception raised here leaves it
                // set, and the exception is swallowed.
                CheckFirmAlarm();
            }
            catch
            {

            }

            return state;
        }

        private void CheckFirmAlarm()
        {
            // Does nothing without a handling manager. The values read below are discarded.
            if (HandlingDeviceManager == null) return;
            // SS2000 では、firm は Alarm に集約されないので、個別にアラームで読んでおく。
            HandlingDeviceManager.Utility.GetAlarm();
            HandlingDeviceManager.Utility.GetLastErrorID(DeviceInterface.SS2K.ErrorCh.TipRackCamera);
        }
        public bool CheckPreCondition(out SystemState? state, int waitTimeAtFailed = 5000)
        {
            var start = DateTime.Now;
            state = GetSystemStatus();
            // True means the precondition holds: the state is unknown or Uninitialized. When it
            // fails, the call is padded to last about waitTimeAtFailed in total; for example, with
            // 5000 and a 1200 ms query it sleeps 3800 ms.
            bool ret = (!state.HasValue || state.Value == SystemState.Uninitialized);
            if (!ret && waitTimeAtFailed > 0)
            {
                int wt = waitTimeAtFailed - (int)((DateTime.Now - start).TotalMilliseconds);
                // The sleep runs only when 0 < wt < waitTimeAtFailed. If the query took 0 whole
                // milliseconds, wt equals waitTimeAtFailed and no sleep happens.
                if (wt > 0 && wt < waitTimeAtFailed)
                {
                    System.Threading.Thread.Sleep(wt);
                }
            }
            return ret;
        }

        public SystemState? GetSystemStatus(int wait = 0)
        {
            // A nonzero wait delays the query by that many milliseconds on the calling thread.
            if (wait != 0)
            {
                System.Threading.Thread.Sleep(wait);
            }
            SystemState? state = null;
            try
            {
                // The result is null when there is no extended manager or when the query throws,
                // and callers cannot tell these cases apart.
                state = this.ExtendedDeviceManager?.DeviceSystemUtility.GetSystemState();
            }
            catch
            {

            }
            return state;
        }


        /// <summary>
        /// Pairs a device with its last known open state, which lets a reconnect pass report a
        /// disconnect only once.
        /// </summary>
        protected internal class SerialDeviceStatus
        {
            public ISerialDevice Device { get; }

            public bool LastOpened { get; set; }

            public SerialDeviceStatus(ISerialDevice device)
            {
                this.Device = device;
                // The initial state comes from IsOpen when the list is built, and is false for a
                // null device.
                this.LastOpened = device?.IsOpen ?? false;
            }
        }
    }
}
