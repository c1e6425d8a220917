/*
 * Lets an engineering screen drive one of fourteen motors at a time. The user picks a motor key
 * from MotorList, and every device call goes through reflection on the device object stored for
 * that key in motorDevices. GetMethodInfo finds a method by name and parameter types, and
 * AddArgument builds the matching argument array; for the two stage-incubator keys both put a
 * StageCh channel first, because those keys share one device object. UI commands call private
 * helpers that invoke the device and then refresh CurrentPulse and SensorStatus, showing any
 * failure in a message box instead of throwing. GetAllParameters sets IsConnected, which together
 * with SelectedCoff decides IsEnable, while Open and Close reopen or close the remote devices of
 * the two injected managers.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    /// <summary>
    ///  Signalysisで使用するモータの制御 ViewModel
    /// </summary>
    public class SS2kMotorViewModel : ViewModelBase, IComPortChangable
    {
        /// <summary>
        /// Keys both MotorList and motorDevices, so every value needs an entry in motorDevices or
        /// UpdateLimit and each device helper throw KeyNotFoundException; SelectedMotor starts at
        /// DispenserX because it is the first value.
        /// </summary>
        public enum SS2kMotorType
        {
            DispenserX,
            DispenserY,
            DispenserZ,
            Syringe,
            TipRack,
            SampleRack,
            SampleRackTopHeater,
            TSHShutter,
            StageIncubatorX,
            StageIncubatorY,
            ObjectiveLens,
            LensChanger,
            FilterWheel,
            TopStageHeater
        };

        /// <summary>
        /// Set only by ChangeToAbsoluteMoveEvent and ChangeToRelativeMoveEvent; neither choice
        /// sends anything to a device.
        /// </summary>
        public enum MotorMove
        {
            /// <summary>
            /// モータを絶対位置で動かす
            /// </summary>
            Absolute,
            /// <summary>
            /// モータを相対位置で動かす
            /// </summary>
            Relative
        }

        /// <summary>
        /// Signalysisで使用するモータ情報
        /// </summary>
        internal class SS2kMotorDevice
        {
            /// <summary>
            /// ModelDataで定義されているモータデバイス
            /// </summary>
            public object Device { set; get; }
            /// <summary>
            /// モータ動作可能なパルス上限
            /// </summary>
            /// <remarks>XR628_8 Object Lens 以外はModelLibではなく、Signalysisで設定したパルス上限</remarks>
            public int LimitPulse { set; get; }
        }

        /// <summary>
        /// Filled once in the constructor and never replaced; Device is typed object, which is why
        /// every call to it goes through GetMethodInfo and MethodInfo.Invoke. StageIncubatorX and
        /// StageIncubatorY hold the same device object and differ only by the channel AddArgument
        /// supplies and by their limits.
        /// </summary>
        readonly Dictionary<SS2kMotorType, SS2kMotorDevice> motorDevices;

        /// <summary>
        /// モータ制御可能状態(接続判定)
        /// </summary>
        private bool isConnected = false;
        /// <summary>
        /// Set true only after GetAllParameters reads every value without an exception, and set
        /// false when any of those reads throws.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                RaisePropertyChanged("IsConnected");
                // IsEnable has no field of its own and is computed from this value, so bindings on
                // it must be told here as well.
                RaisePropertyChanged("IsEnable");
            }
        }

        /// <summary>
        /// モータが制御可能な状態
        /// </summary>
        public bool IsEnable
        {
            // True only when the last parameter read succeeded and the coil state is CurrentOn;
            // for example, connected with CurrentOff gives false.
            get { return IsConnected && SelectedCoff == MotorCoff.CurrentOn; }
        }

        /// <summary>
        /// SS2kで使用するモータの名前とボード情報
        /// </summary>
        private Dictionary<SS2kMotorType, string> motorList;
        /// <summary>
        /// The string values are display labels with tabs for alignment; nothing in this class
        /// reads the board or axis text to address a device, only the keys are used.
        /// </summary>
        public Dictionary<SS2kMotorType, string> MotorList
        {
            get { return motorList; }
            set
            {
                motorList = value;
                RaisePropertyChanged("MotorList");
            }
        }

        /// <summary>
        /// 選択中のモータ
        /// </summary>
        private SS2kMotorType selectedMotor;
        /// <summary>
        /// Setting this alone refreshes nothing; ChangeSelectedMotor has to run afterwards so that
        /// parameters, PositionList and the limits match the new motor.
        /// </summary>
        public SS2kMotorType SelectedMotor
        {
            get { return selectedMotor; }
            set
            {
                selectedMotor = value;
                RaisePropertyChanged("SelectedMotor");
            }
        }

        /// <summary>
        /// 選択中のモータが持つポジション番号と名前のリスト
        /// </summary>
        private Dictionary<int, string> positionList;
        /// <summary>
        /// Keys are the integer values of the position enum returned by the device's GetPosition
        /// method, values are their names; filled by InitPositionList.
        /// </summary>
        public Dictionary<int, string> PositionList
        {
            get { return positionList; }
            set
            {
                positionList = value;
                RaisePropertyChanged("PositionList");
            }
        }

        /// <summary>
        /// モータの動かし方 絶対位置 / 相対位置
        /// </summary>
        private MotorMove moveType;
        public MotorMove MoveType
        {
            get { return moveType; }
            set
            {
                moveType = value;
                RaisePropertyChanged("MoveType");
            }
        }

        /// <summary>
        /// モータを絶対位置で動かす場合に指定するパルス
        /// </summary>
        private int absolutePulse;
        /// <summary>
        /// The setter does not clamp; the value is only cut to LimitPulse when UpdateLimit runs,
        /// and no lower bound is applied.
        /// </summary>
        public int AbsolutePulse
        {
            get { return absolutePulse; }
            set
            {
                absolutePulse = value;
                RaisePropertyChanged("AbsolutePulse");
            }
        }

        /// <summary>
        /// モータを相対位置で動かす場合に指定するパルス
        /// </summary>
        private int relativePulse;
        /// <summary>
        /// Sent as a positive or negated offset by MoveRelatively; like AbsolutePulse it is only
        /// capped by UpdateLimit, not here.
        /// </summary>
        public int RelativePulse
        {
            get { return relativePulse; }
            set
            {
                relativePulse = value;
                RaisePropertyChanged("RelativePulse");
            }
        }

        /// <summary>
        /// モータの現在位置パルス
        /// </summary>
        private int currentPulse;
        /// <summary>
        /// Set to -1 by GetCurrentPulse when the device reports that the position cannot be read,
        /// so -1 means "not available" rather than a real position.
        /// </summary>
        public int CurrentPulse
        {
            get { return currentPulse; }
            set
            {
                currentPulse = value;
                RaisePropertyChanged("CurrentPulse");
            }
        }

        /// <summary>
        /// 選択中のモータが移動可能な絶対位置パルスの上限
        /// </summary>
        private int limitPulse;
        /// <summary>
        /// Copied from motorDevices by UpdateLimit each time the selected motor changes.
        /// </summary>
        public int LimitPulse
        {
            get { return limitPulse; }
            set
            {
                limitPulse = value;
                RaisePropertyChanged("LimitPulse");
            }
        }
        /// <summary>
        /// 選択中のモータが移動可能な相対位置パルスの上限
        /// </summary>
        private int limitRelativePulse;
        /// <summary>
        /// Fixed per motor in UpdateLimit rather than stored in motorDevices.
        /// </summary>
        public int LimitRelativePulse
        {
            get { return limitRelativePulse; }
            set
            {
                limitRelativePulse = value;
                RaisePropertyChanged("LimitRelativePulse");
            }
        }

        /// <summary>
        /// 選択中のモータの速度
        /// </summary>
        private MotorSpeed selectedSpeed = MotorSpeed.SPEED_5;
        /// <summary>
        /// Holds SPEED_5 until GetSpeed reads the device's real speed; ChangeSpeed sends whatever
        /// value is held here.
        /// </summary>
        public MotorSpeed SelectedSpeed
        {
            get { return selectedSpeed; }
            set
            {
                selectedSpeed = value;
                RaisePropertyChanged("SelectedSpeed");
            }
        }

        /// <summary>
        /// 選択中のモータのコイル状態
        /// </summary>
        private MotorCoff selectedCoff = MotorCoff.CurrentOff;
        /// <summary>
        /// Starts as CurrentOff, so IsEnable stays false after construction until GetCoff reads the
        /// device or the user changes it.
        /// </summary>
        public MotorCoff SelectedCoff
        {
            get { return selectedCoff; }
            set
            {
                selectedCoff = value;
                RaisePropertyChanged("SelectedCoff");
                // IsEnable depends on this value, so its change is raised together with
                // SelectedCoff.
                RaisePropertyChanged("IsEnable");
            }
        }

        /// <summary>
        /// モータ付属のセンサー状態
        /// </summary>
        private string sensorStatus = "";
        /// <summary>
        /// Comma-separated text built by GetSensor from the device's sensor list.
        /// </summary>
        public string SensorStatus
        {
            get { return sensorStatus; }
            set
            {
                sensorStatus = value;
                RaisePropertyChanged("SensorStatus");
            }
        }

        /// <summary>
        /// 選択中のモータドライバのファームウェアバージョン
        /// </summary>
        private string version = "";
        /// <summary>
        /// Filled by GetVersion, whose success is the first step GetAllParameters uses as its
        /// connection check.
        /// </summary>
        public string Version
        {
            get { return version; }
            set
            {
                version = value;
                RaisePropertyChanged("Version");
            }
        }


        private RelayCommand changeSelectedMotor;
        /// <summary>
        /// モータを変更した時に呼ばれるイベント
        /// </summary>
        public RelayCommand ChangeSelectedMotor
        {
            get
            {
                // Created on first access and cached; the same pattern is used by every command
                // below.
                return changeSelectedMotor
                    ?? (changeSelectedMotor = new RelayCommand(
                    () =>
                    {
                        // モータを切り替えた時の初期化処理
                        GetAllParameters();     // 情報の更新
                        // GetAllParameters catches its own exceptions, so the position list and
                        // limits are still updated when reading the device fails.
                        InitPositionList();     // ポジションリストの更新
                        // Runs last so the pulse inputs are clamped against the newly selected
                        // motor's limits.
                        UpdateLimit();          // パルス上限の更新
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand changeSelectedSpeed;
        /// <summary>
        /// モータの速度を変更した時に呼ばれるイベント
        /// </summary>
        public RelayCommand ChangeSelectedSpeed
        {
            get
            {
                return changeSelectedSpeed
                    ?? (changeSelectedSpeed = new RelayCommand(
                    () =>
                    {
                        // Sends the value already held in SelectedSpeed, so the binding must have
                        // written the new speed before this command executes.
                        ChangeSpeed();
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand changeSelectedCoff;
        /// <summary>
        /// モータのコイル状態を変更した時に呼ばれるイベント
        /// </summary>
        public RelayCommand ChangeSelectedCoff
        {
            get
            {
                return changeSelectedCoff
                    ?? (changeSelectedCoff = new RelayCommand(
                    () =>
                    {
                        // Sends the value already held in SelectedCoff to the device.
                        ChangeCoff();
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand changeToAbsoluteMoveEvent;
        public RelayCommand ChangeToAbsoluteMoveEvent
        {
            get
            {
                return changeToAbsoluteMoveEvent
                    ?? (changeToAbsoluteMoveEvent = new RelayCommand(
                    () =>
                    {
                        // Only changes which input the view uses; the motor does not move.
                        MoveType = MotorMove.Absolute;
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand changeToRelativeMoveEvent;
        public RelayCommand ChangeToRelativeMoveEvent
        {
            get
            {
                return changeToRelativeMoveEvent
                    ?? (changeToRelativeMoveEvent = new RelayCommand(
                    () =>
                    {
                        MoveType = MotorMove.Relative;
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand searchOriginCommand;
        /// <summary>
        /// SearchOriginボタンを押した時に呼ばれるイベント
        /// Position0に移動する
        /// </summary>
        public RelayCommand SearchOriginCommand
        {
            get
            {
                return searchOriginCommand
                    ?? (searchOriginCommand = new RelayCommand(
                    () =>
                    {
                        // Moves to position 0, which InitPositionList hides from PositionList, so
                        // this command is the only way here to reach it.
                        SearchOrigin();
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand moveCommand;
        /// <summary>
        /// Moveボタンを押したときに呼ばれるイベント
        /// 指定したパルスにモータを移動する
        /// </summary>
        public RelayCommand MoveCommand
        {
            get
            {
                return moveCommand
                    ?? (moveCommand = new RelayCommand(
                    () =>
                    {
                        // Sends AbsolutePulse unchanged; it is capped by LimitPulse only if
                        // UpdateLimit has run since it was entered.
                        MoveAbsolutely();
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand relativeMoveMinusCommand;
        /// <summary>
        /// RelativeMovePlus/Minusボタンを押したときに呼ばれるイベント
        /// 相対位置で指定したパルスにモータを移動する
        /// </summary>
        public RelayCommand RelativeMoveMinusCommand
        {
            get
            {
                return relativeMoveMinusCommand
                    ?? (relativeMoveMinusCommand = new RelayCommand(
                    () =>
                    {
                        // False makes MoveRelatively negate RelativePulse before sending it.
                        MoveRelatively(false);
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand relativeMovePlusCommand;
        /// <summary>
        /// RelativeMovePlus/Minusボタンを押したときに呼ばれるイベント
        /// 相対位置で指定したパルスにモータを移動する
        /// </summary>
        public RelayCommand RelativeMovePlusCommand
        {
            get
            {
                return relativeMovePlusCommand
                    ?? (relativeMovePlusCommand = new RelayCommand(
                    () =>
                    {
                        // True sends RelativePulse as it stands.
                        MoveRelatively(true);
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand<int> setPositionCommand;
        /// <summary>
        /// GotoChangeを押したときに呼ばれるイベント
        /// 指定したポジション番号の位置にモータを移動させる
        /// </summary>
        public RelayCommand<int> SetPositionCommand
        {
            get
            {
                return setPositionCommand
                    ?? (setPositionCommand = new RelayCommand<int>(
                    position =>
                    {
                        // The position number comes from the command parameter, normally a key
                        // from PositionList.
                        SetPosition(position);
                    },
                    position =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand<int> setTeachPositionCommand;
        /// <summary>
        /// GotoSetを押したときに呼ばれるイベント
        /// 現在位置をティーチングデータとして保存する
        /// </summary>
        public RelayCommand<int> SetTeachPositionCommand
        {
            get
            {
                return setTeachPositionCommand
                    ?? (setTeachPositionCommand = new RelayCommand<int>(
                    position =>
                    {
                        // Stores the current position as teach data for that number only when the
                        // user confirms with OK; Cancel sends nothing to the device.
                        if (MessageBox.Show("Do you want to register the current position as #" + position + " ?", "Caution",
                            MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            SetTeachPosition(position);
                        }
                    },
                    position =>
                    {
                        return true;
                    }));
            }
        }

        private RelayCommand checkConnectionCommand;
        /// <summary>
        /// CheckConnecitonを押したときに呼ばれるイベント
        /// 接続チェックと、モータの情報を取得を行う
        /// </summary>
        public RelayCommand CheckConnectionCommand
        {
            get
            {
                return checkConnectionCommand
                    ?? (checkConnectionCommand = new RelayCommand(
                    () =>
                    {
                        // Reads parameters directly without the open/close check that the public
                        // CheckConnection method performs first.
                        GetAllParameters();
                    },
                    () =>
                    {
                        return true;
                    }));
            }
        }

        /// <summary>
        /// Both managers must be non-null because the device table below reads properties of the
        /// handling manager.
        /// </summary>
        public SS2kMotorViewModel(IDeviceManageable deviceManager, IHandlingDeviceManageable handlingDeviceManager)
        {
            DeviceManager = deviceManager;
            HandlingDeviceManager = handlingDeviceManager;

            // Display text only; the board and axis numbers in these strings are not parsed
            // anywhere in this class.
            MotorList = new Dictionary<SS2kMotorType, string>()
            {
                { SS2kMotorType.DispenserX,             "Dispenser X\t\t\t : Board ID - 9 / Axis - 1"},
                { SS2kMotorType.DispenserY,             "Dispenser Y\t\t\t : Board ID - 8 / Axis - 2"},
                { SS2kMotorType.DispenserZ,             "Dispenser Z\t\t\t : Board ID - 8 / Axis - 1"},
                { SS2kMotorType.Syringe,                "Syringe\t\t\t\t : Board ID - 9 / Axis - 2"},
                { SS2kMotorType.TipRack,                "Tip Loader\t\t\t : Board ID - 2 / Axis - 1"},
                { SS2kMotorType.SampleRack,             "Collection Loader\t\t : Board ID - 6 / Axis - 1"},
                { SS2kMotorType.SampleRackTopHeater,    "Collection Loader Top Heater\t : Board ID - 7 / Axis - 1"},
                { SS2kMotorType.TSHShutter,             "Top Stage Heater Shutter\t : Board ID - 5 / Axis - 2"},
                { SS2kMotorType.StageIncubatorX,        "Stage Incubator X\t\t : Board ID - 4 / Axis - 1"},
                { SS2kMotorType.StageIncubatorY,        "Stage Incubator Y\t\t : Board ID - 3 / Axis - 1"},
                { SS2kMotorType.ObjectiveLens,          "Objective Lens\t\t\t : Board ID - 1 / Axis - 1"},
                { SS2kMotorType.LensChanger,            "Lens Changer\t\t\t : Board ID - 1 / Axis - 2"},
                { SS2kMotorType.FilterWheel,            "Filter Wheel\t\t\t : Board ID - 2 / Axis - 2"},
                { SS2kMotorType.TopStageHeater,         "Top Stage Heater\t\t : Board ID - 5 / Axis - 1"},
            };

            // Each entry pairs a handling-manager device with its fixed absolute pulse limit; this
            // has to follow the assignment of HandlingDeviceManager because it reads its
            // properties.
            motorDevices = new Dictionary<SS2kMotorType, SS2kMotorDevice>()
            {
                { SS2kMotorType.DispenserX,             new SS2kMotorDevice(){ LimitPulse = 10000,      Device = HandlingDeviceManager.DispenserX} },
                { SS2kMotorType.DispenserY,             new SS2kMotorDevice(){ LimitPulse = 855500,     Device = HandlingDeviceManager.DispenserY} },
                { SS2kMotorType.DispenserZ,             new SS2kMotorDevice(){ LimitPulse = 550000,     Device = HandlingDeviceManager.DispenserZ} },
                { SS2kMotorType.Syringe,                new SS2kMotorDevice(){ LimitPulse = 151200,     Device = HandlingDeviceManager.Syringe} },
                { SS2kMotorType.TipRack,                new SS2kMotorDevice(){ LimitPulse = 26520,      Device = HandlingDeviceManager.TipRackUnit} },
                { SS2kMotorType.SampleRack,             new SS2kMotorDevice(){ LimitPulse = 30480,      Device = HandlingDeviceManager.SampleRackUnit} },
                { SS2kMotorType.SampleRackTopHeater,    new SS2kMotorDevice(){ LimitPulse = 15060,      Device = HandlingDeviceManager.SampleRackTopHeater} },
                { SS2kMotorType.TSHShutter,             new SS2kMotorDevice(){ LimitPulse = 570,        Device = HandlingDeviceManager.TSHShuter} },
                { SS2kMotorType.StageIncubatorX,        new SS2kMotorDevice(){ LimitPulse = 1910500,    Device = HandlingDeviceManager.StageIncubator} },
                { SS2kMotorType.StageIncubatorY,        new SS2kMotorDevice(){ LimitPulse = 857000,     Device = HandlingDeviceManager.StageIncubator} },
                { SS2kMotorType.ObjectiveLens,          new SS2kMotorDevice(){ LimitPulse = 237000,     Device = HandlingDeviceManager.ObjectiveLens} },
                { SS2kMotorType.LensChanger,            new SS2kMotorDevice(){ LimitPulse = 15000,      Device = HandlingDeviceManager.LensChanger} },
                { SS2kMotorType.FilterWheel,            new SS2kMotorDevice(){ LimitPulse = 10000,      Device = HandlingDeviceManager.FilterWheel} },
                { SS2kMotorType.TopStageHeater,         new SS2kMotorDevice(){ LimitPulse = 19712,      Device = HandlingDeviceManager.TopStageHeater} },
            };

            // 初期化
            InitPositionList();
            // Prepares the list and limits for the default motor, DispenserX, without talking to
            // the motor beyond the GetPosition method lookup, so IsConnected stays false until
            // GetAllParameters succeeds.
            UpdateLimit();
        }

        public IDeviceManageable DeviceManager { private set; get; }
        public IHandlingDeviceManageable HandlingDeviceManager { get; private set; }

        /// <summary>
        /// モータのポジションリストを更新
        /// </summary>
        private void InitPositionList()
        {
            try
            {
                // Only the method's return type is used, which must be an enum. If no matching
                // method exists, GetMethod returns null and method.ReturnType throws
                // NullReferenceException, which the catch below shows.
                MethodInfo method = GetMethodInfo("GetPosition", Type.EmptyTypes);
                var dic = new Dictionary<int, string>();
                // Each enum value is unboxed to int, so an enum with another underlying type
                // throws InvalidCastException, and two names sharing one value make Add throw
                // ArgumentException.
                foreach (var value in Enum.GetValues(method.ReturnType))
                {
                    dic.Add((int)value, value.ToString());
                }

                // 受け渡し位置と、移動位置は表示しない
                dic.Remove(0);
                // Dictionary.Remove returns false for a missing key, so removing 0 above cannot
                // throw. Example: an enum with values -1, 0, 1 and 2 leaves only 1 and 2 in the
                // list.
                if (dic.ContainsKey(-1))
                {
                    dic.Remove(-1);
                }

                // Assigned only when the whole loop succeeds, so on an exception the previous
                // motor's list stays visible.
                PositionList = dic;
            }
            catch (Exception e)
            {
                // MethodInfo.Invoke wraps exceptions thrown by the device in
                // TargetInvocationException, so the inner message is preferred when there is one;
                // every handler in this class uses the same pattern.
                MessageBox.Show((e.InnerException != null)? e.InnerException.Message : e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// モータのパルス上限を更新
        /// </summary>
        private void UpdateLimit()
        {
            // Example: with AbsolutePulse at 20000, switching to TipRack (limit 26520) keeps it,
            // while switching to TSHShutter (limit 570) cuts it to 570.
            LimitPulse = motorDevices[SelectedMotor].LimitPulse;
            if (AbsolutePulse > LimitPulse)
            {
                AbsolutePulse = LimitPulse;
            }
            // Both stage-incubator axes share a fixed relative limit of 90000 whatever their
            // absolute limits are.
            if (SelectedMotor == SS2kMotorType.StageIncubatorX || SelectedMotor == SS2kMotorType.StageIncubatorY)
            {
                LimitRelativePulse = 90000;
            }
            else if (SelectedMotor == SS2kMotorType.DispenserX)
            {
                // For DispenserX the relative limit equals its absolute limit, 10000.
                LimitRelativePulse = motorDevices[SS2kMotorType.DispenserX].LimitPulse;
            }
            else
            {
                // Every other motor gets a relative limit of 10000.
                LimitRelativePulse = 10000;
            }
            // Example: RelativePulse 90000 left over from StageIncubatorX becomes 10000 after
            // switching to Syringe.
            if (RelativePulse > LimitRelativePulse)
            {
                RelativePulse = LimitRelativePulse;
            }
        }
        
        /// <summary>
        /// 原点検索(Position0に移動する)
        /// </summary>
        private void SearchOrigin()
        {
            // Goes through SetPosition, so the current pulse and sensors are refreshed afterwards
            // and errors are shown the same way.
            SetPosition(0);
        }

        /// <summary>
        /// 現在のモータパルスを取得
        /// </summary>
        private void GetCurrentPulse()
        {
            try
            {
                // Found by name with no extra parameters, or with a single StageCh parameter for
                // the stage-incubator keys.
                MethodInfo method = GetMethodInfo("GetMove", Type.EmptyTypes);
                if (SelectedMotor == SS2kMotorType.StageIncubatorX || SelectedMotor == SS2kMotorType.StageIncubatorY)
                {
                    // The stage device returns a list, and only its first element is shown as the
                    // current pulse.
                    object[] arg = AddArgument();
                    CurrentPulse = ((List<int>)method.Invoke(motorDevices[SelectedMotor].Device, arg))[0];
                }
                else
                {
                    // Passing null is accepted by Invoke for a method without parameters, matching
                    // the lookup with Type.EmptyTypes.
                    CurrentPulse = (int)method.Invoke(motorDevices[SelectedMotor].Device, null);
                }
            }
            catch (RemoteDeviceBaseCommandException rex)
            {
                // This handler comes before the general one so this exception type is tested
                // first. Only an ErrorMessage equal to that exact string turns CurrentPulse into
                // the -1 marker.
                if (rex.Result.ErrorMessage == "30008")
                {
                    // モータをTopStageHeaterのエレベーター機構配下に取り付けた場合のみエラーが返ってきて、現在のモータパルスが取得できない。
                    // 移動指令に問題はないので、表示を「N/A」に変更する
                    CurrentPulse = -1;
                }
            }
            catch (Exception e)
            {
                // Because this method handles its own errors, GetAllParameters can still mark the
                // motor connected when only the pulse read failed.
                MessageBox.Show((e.InnerException != null) ? e.InnerException.Message : e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 絶対位置で移動
        /// </summary>
        private void MoveAbsolutely()
        {
            try
            {
                // Looks up SetMove(int), or SetMove(StageCh, int) for the stage-incubator keys.
                MethodInfo method = GetMethodInfo("SetMove", typeof(int));
                object[] arg = AddArgument(AbsolutePulse);
                method.Invoke(motorDevices[SelectedMotor].Device, arg);
                // The pulse and sensors are read again after the move; an exception from GetSensor
                // is caught by the handler below.
                GetCurrentPulse();
                GetSensor();
            }
            catch (Exception e)
            {
                MessageBox.Show((e.InnerException != null) ? e.InnerException.Message : e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 相対位置で移動
        /// </summary>
        /// <param name="isPositive">プラス(真) / マイナス(偽)</param>
        private void MoveRelatively(bool isPositive)
        {
            try
            {
                // Example: RelativePulse 500 gives +500 for the plus button and -500 for the minus
                // button.
                int pulse = (isPositive) ? RelativePulse : (-RelativePulse);
                // Takes a signed offset from the current position rather than a target.
                MethodInfo method = GetMethodInfo("SetMovePlus", typeof(int));
                object[] arg = AddArgument(pulse);
                method.Invoke(motorDevices[SelectedMotor].Device, arg);
                GetCurrentPulse();
                GetSensor();
            }
            catch (Exception e)
            {
                MessageBox.Show((e.InnerException != null) ? e.InnerException.Message : e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 指定したポジションに移動
        /// </summary>
        /// <param name="positionNumber">指定ポジション</param>
        private void SetPosition(int positionNumber)
        {
            try
            {
                // Takes a position number, which the device turns into its stored pulse for that
                // position.
                MethodInfo method = GetMethodInfo("SetPosition", typeof(int));
                object[] arg = AddArgument(positionNumber);
                method.Invoke(motorDevices[SelectedMotor].Device, arg);
                // Refreshes the display after the move, as MoveAbsolutely does.
                GetCurrentPulse();
                GetSensor();
            }
            catch (Exception e)
            {
                MessageBox.Show((e.InnerException != null) ? e.InnerException.Message : e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// 現在のパルスを指定したポジションのパルス値として保存
        /// </summary>
        /// <param name="positionNumber">指定ポジション</param>
        private void SetTeachPosition(int positionNumber)
        {
            try
            {
                // Stores the motor's present position under the given number; the motor does not
                // move, so CurrentPulse is not refreshed.
                MethodInfo method = GetMethodInfo("SetTeachPos", typeof(int));
                object[] arg = AddArgument(positionNumber);
                method.Invoke(motorDevices[SelectedMotor].Device, arg);
            }
            catch (Exception e)
            {
                MessageBox.Show((e.InnerException != null) ? e.InnerException.Message : e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 選択中のモータの速度変更
        /// </summary>
        private void ChangeSpeed()
        {
            try
            {
                // Looks up SetSpeed(MotorSpeed), with a StageCh parameter first for the
                // stage-incubator keys.
                MethodInfo method = GetMethodInfo("SetSpeed", typeof(MotorSpeed));
                object[] arg = AddArgument(SelectedSpeed);
                method.Invoke(motorDevices[SelectedMotor].Device, arg);
            }
            catch (Exception e)
            {
                MessageBox.Show((e.InnerException != null) ? e.InnerException.Message : e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// 選択中のモータの速度を取得
        /// </summary>
        private void GetSpeed()
        {
            // Has no handler of its own; an exception reaches GetAllParameters, which then sets
            // IsConnected to false. GetCoff, GetSensor and GetVersion behave the same way.
            MethodInfo method = GetMethodInfo("GetSpeed", Type.EmptyTypes);
            object[] arg = AddArgument();
            if (SelectedMotor == SS2kMotorType.StageIncubatorX || SelectedMotor == SS2kMotorType.StageIncubatorY)
            {
                // The stage device returns one speed per channel in a list, and only the first
                // element is taken.
                SelectedSpeed = ((List<MotorSpeed>)method.Invoke(motorDevices[SelectedMotor].Device, arg))[0];
            }
            else
            {
                SelectedSpeed = (MotorSpeed)method.Invoke(motorDevices[SelectedMotor].Device, arg);
            }
        }
        
        /// <summary>
        /// 選択中のモータのコイル状態の変更
        /// </summary>
        private void ChangeCoff()
        {
            try
            {
                // Looks up SetCoff(MotorCoff), with a StageCh parameter first for the
                // stage-incubator keys.
                MethodInfo method = GetMethodInfo("SetCoff", typeof(MotorCoff));
                object[] arg = AddArgument(SelectedCoff);
                method.Invoke(motorDevices[SelectedMotor].Device, arg);
            }
            catch (Exception e)
            {
                MessageBox.Show((e.InnerException != null) ? e.InnerException.Message : e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// 選択中のモータのコイル状態を取得
        /// </summary>
        private void GetCoff()
        {
            MethodInfo method = GetMethodInfo("GetCoff", Type.EmptyTypes);
            object[] arg = AddArgument();
            // Assigning through the property also raises IsEnable, so the view's enabled state
            // follows the coil state read from the device.
            SelectedCoff = (MotorCoff)method.Invoke(motorDevices[SelectedMotor].Device, arg);
        }

        /// <summary>
        /// 選択中のモータ付属のセンサー状態を取得
        /// </summary>
        private void GetSensor()
        {
            MethodInfo method = GetMethodInfo("GetSensor", Type.EmptyTypes);
            object[] arg = AddArgument();
            // The cast fails with InvalidCastException if the device returns anything other than a
            // List<string>.
            List<string> buff = (List<string>)method.Invoke(motorDevices[SelectedMotor].Device, arg);
            // An empty list gives an empty string.
            SensorStatus = String.Join(", ", buff);
        }

        /// <summary>
        /// 選択中のモータドライバのファームウェア情報を取得
        /// </summary>
        private void GetVersion()
        {
            // Used by GetAllParameters as the first read, so a failure here stops the remaining
            // reads.
            MethodInfo method = GetMethodInfo("GetVersion", Type.EmptyTypes);
            object[] arg = AddArgument();
            Version = (string)method.Invoke(motorDevices[SelectedMotor].Device, arg);
        }

        /// <summary>
        /// モータから各パラメータを取得
        /// </summary>
        private void GetAllParameters()
        {
            try
            {
                // If GetVersion throws, the following reads are skipped and the catch below marks
                // the motor disconnected.
                GetVersion();       // ファームウェア情報を確認することで接続判定としている
                GetCurrentPulse();  // 現在のモータパルスを取得
                GetSpeed();         // モータの速度を取得
                GetCoff();          // モータのコイル状態を取得
                GetSensor();        // モータ付属のセンサー状態を取得

                // Reached only when GetVersion, GetSpeed, GetCoff and GetSensor all returned
                // without throwing; GetCurrentPulse handles its own errors and never stops this.
                IsConnected = true;
            }
            catch (Exception e)
            {
                IsConnected = false;
                MessageBox.Show((e.InnerException != null) ? e.InnerException.Message : e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// 今使用しているライブラリのメソッドを取得する
        /// </summary>
        /// <param name="methodName">メソッド名</param>
        /// <param name="types">引数の型</param>
        /// <returns></returns>
        private MethodInfo GetMethodInfo(string methodName, params Type[] types)
        {
            // Example: GetMethodInfo("SetMove", typeof(int)) looks up SetMove(int) for most motors
            // and SetMove(StageCh, int) for either stage-incubator key.
            if (SelectedMotor == SS2kMotorType.StageIncubatorX || SelectedMotor == SS2kMotorType.StageIncubatorY)
            {
                types = new Type[] { typeof(StageCh) }.Concat(types).ToArray();
            }
            // GetMethod returns null when no public method matches, and the caller's Invoke or
            // ReturnType then throws NullReferenceException inside its handler.
            return motorDevices[SelectedMotor].Device.GetType().GetMethod(methodName, types);
        }

        /// <summary>
        /// メソッドの引数に必要な情報の回収。必要な場合は既存の引数の前にステージチャネルを加える
        /// </summary>
        /// <param name="objects">元々必要な引数</param>
        /// <returns></returns>
        private object[] AddArgument(params object[] objects)
        {
            // Must add the same leading argument that GetMethodInfo added to the parameter types.
            // Example: AddArgument(500) gives { CH1, 500 } for StageIncubatorX, { CH2, 500 } for
            // StageIncubatorY and { 500 } otherwise.
            if (SelectedMotor == SS2kMotorType.StageIncubatorX)
            {
                return new object[] { StageCh.CH1 }.Concat(objects).ToArray();
            }
            else if (SelectedMotor == SS2kMotorType.StageIncubatorY)
            {
                return new object[] { StageCh.CH2 }.Concat(objects).ToArray();
            }
            else
            {
                // With no arguments this is an empty array, which Invoke accepts for a method
                // without parameters.
                return objects;
            }
        }

        /// <summary>
        /// ライブラリのオープン/クローズを行い、通信状態の確認をする
        /// </summary>
        /// <returns></returns>
        public bool CheckConnection()
        {
            // The open/close check is done by SS2kFirmViewModel; a false result leaves IsConnected
            // at its previous value.
            bool isConnected = SS2kFirmViewModel.CheckConnection(DeviceManager, HandlingDeviceManager);
            if (isConnected)
            {
                // Parameters are read only after the check passes, and GetAllParameters reports
                // its own errors.
                GetAllParameters();
            }
            // Returns the check's result even if GetAllParameters then fails and sets IsConnected
            // to false.
            return isConnected;
        }

        /// <summary>
        /// Closes only devices that are open, so calling this twice does nothing the second time.
        /// </summary>
        public void Close()
        {
            if (DeviceManager.RemoteDevice.IsOpened)
                DeviceManager.RemoteDevice.Close();
            if (HandlingDeviceManager.RemoteDevice.IsOpened)
                HandlingDeviceManager.RemoteDevice.Close();
        }

        /// <summary>
        /// Reopens only devices that are not open, so devices already open are left untouched.
        /// </summary>
        public void Open()
        {
            if (!DeviceManager.RemoteDevice.IsOpened)
                DeviceManager.RemoteDevice.ReOpen();
            if (!HandlingDeviceManager.RemoteDevice.IsOpened)
                HandlingDeviceManager.RemoteDevice.ReOpen();
        }
    }
}
