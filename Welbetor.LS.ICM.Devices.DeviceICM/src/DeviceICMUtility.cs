using System;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Devices.DeviceInterface;
namespace Welbetor.LS.ICM.Devices.DeviceICM
{
    /// <summary>
    /// Driver for the system board. Command names are prefixed with "SYS_", and laser-related calls
    /// are forwarded to BeamUtility, so BeamUtility must be assigned before any laser call or
    /// GetInterlock.
    /// </summary>
    public class DeviceICMUtility : DeviceXXX, IUtility
    {
        #region フィールド
        // ステージインキュベーター用温度テーブルタイプ
        public const int STAGE_INCUBATOR_TEMP_TBL_TYPE = 0;
        /// <summary>
        /// This backs the temperature table type. It starts at STAGE_INCUBATOR_TEMP_TBL_TYPE (0)
        /// and changes only through the property setter, because SetStageIncubatorTempTableType has
        /// an empty body.
        /// </summary>
        private int stageIncubatorTemperatureTableType = STAGE_INCUBATOR_TEMP_TBL_TYPE;
        #endregion

        #region プロパティ

        /// <summary>
        /// BeamUtility部品
        /// </summary>
        public DeviceICMBeamCombiner BeamUtility { get; set; }

        /// <summary>
        /// UtilityBox部品
        /// </summary>
        public DeviceICMUtilityBox UtilityBox { get; set; }

        /// <summary>
        /// Laser type numbers. Only laserNone is read in this class, by IsLaserNone.
        /// </summary>
        private enum LaserTypeRevNum
        {
            laserNone = 0,
            L405rev0 = 1,
            L488rev0 = 2,
            L561rev0 = 3,
            L640rev0 = 4,
        }
        #endregion

        #region コンストラクタ
        public DeviceICMUtility(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {
            // Every parameter name sent by this instance gets this prefix. For example, "SN" goes
            // out as "SYS_SN".
            PrimaryChar = "SYS_";
        }
        #endregion

        #region メソッド(公共)
        /// <summary>
        /// Load Init
        /// </summary>
        public void LoadInit()
        {
            // This sends the command with channel 1 and no value argument.
            this.SetParameter("LOADINIT", 1);
        }
        /// <summary>
        /// Load Memory
        /// </summary>
        public void LoadMemory()
        {
            // The system board loads first, then the utility box. UtilityBox must be non-null, or
            // the call throws after the board command has already been sent.
            SetParameter("LOADMEM", 1);
            UtilityBox.LoadMemory();
        }

        /// <summary>
        /// Save メモリ
        /// </summary>
        public void SaveMemory()
        {
            // The system board is saved before the utility box. If UtilityBox is null, the board
            // save has already happened when the call throws.
            SetParameter("SAVEMEM", 1);
            UtilityBox.SaveMemory();
        }
        /// <summary>
        /// SN 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetSn(string param)
        {
            // The serial number is sent on channel 1. GetSerialNumber reads the same "SN"
            // parameter.
            SetParameter("SN", 1, param);
        }

        /// <summary>
        /// SN 取得
        /// </summary>
        /// <param name="param"></param>
        public string GetSn()
        {
            return GetParameterString("SN", 1);
        }

        /// <summary>
        /// Product ID 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetProductID(string param)
        {
            SetParameter("PRODUCTID", 1, param);
        }

        /// <summary>
        /// Product ID 取得
        /// </summary>
        /// <returns></returns>
        public string GetProductID()
        {
            return GetParameterString("PRODUCTID", 1);
        }

        /// <summary>
        /// Board Rev. 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetBoardRev(string param)
        {
            SetParameter("BDREV", 1, param);
        }

        /// <summary>
        /// Board Rev. 取得
        /// </summary>
        /// <returns></returns>
        public string GetBoardRev()
        {
            return GetParameterString("BDREV", 1);
        }

        /// <summary>
        /// Init Ms. 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetInitMS(int param)
        {
            SetParameter("INITMS", 1, param);
        }

        /// <summary>
        /// Init Ms. 取得
        /// </summary>
        /// <returns></returns>
        public int GetInitMS()
        {
            return GetParameter("INITMS", 1);
        }


        /// <summary>
        /// ポートタイプ 設定
        /// </summary>
        /// <param name="ch">ポート番号</param>
        /// <param name="param"></param>
        public void SetPortType(int ch, int param)
        {
            // ch selects the port. No range check is done here, so any int is forwarded to the
            // board.
            SetParameter("PORTTYPE", ch, param);
        }

        /// <summary>
        /// ポートタイプ 取得
        /// </summary>
        /// <param name="ch">ポート番号</param>
        /// <returns></returns>
        public int GetPortType(int ch)
        {
            return GetParameter("PORTTYPE", ch);
        }

        /// <summary>
        /// Dichroic mirrorタイプ 設定
        /// </summary>
        /// <param name="ch">light path位置</param>
        /// <param name="param"></param>
        public void SetDmName(int ch, string param)
        {
            // Dummy for Common
        }

        /// <summary>
        /// Dichroic mirrorタイプ 取得
        /// </summary>
        /// <param name="ch">light path位置</param>
        /// <returns></returns>
        public string GetDmName(int ch)
        {
            // Dummy for Common
            return "-";
        }

        /// <summary>
        /// バリアブルアテネータタイプ 設定
        /// </summary>
        /// <param name="ch">light path位置</param>
        /// <param name="param"></param>
        public void SetBaName(int ch, string param)
        {
            // The dichroic mirror name calls above are no-ops, but the attenuator name is sent to
            // the board.
            SetParameter("BANAME", ch, param);
        }

        /// <summary>
        /// バリアブルアテネータタイプ 取得
        /// </summary>
        /// <param name="ch">light path位置</param>
        /// <returns></returns>
        public string GetBaName(int ch)
        {
            return GetParameterString("BANAME", ch);
        }

        /// <summary>
        /// AFタイプ タイプ 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetAfType(int param)
        {
            SetParameter("AFTYPE", 1, param);
        }

        /// <summary>
        /// AFタイプ タイプ 取得
        /// </summary>
        /// <returns></returns>
        public int GetAfType()
        {
            return GetParameter("AFTYPE", 1);
        }

        /// <summary>
        /// BFIタイプ 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetBfiType(int param)
        {
            SetParameter("BFITYPE", 1, param);
        }

        /// <summary>
        /// BFIタイプ 取得
        /// </summary>
        /// <returns></returns>
        public int GetBfiType()
        {
            return GetParameter("BFITYPE", 1);
        }

        /// <summary>
        /// BFI閾値Hi 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetBfiThreshH(int param)
        {
            SetParameter("BFITHRESHH", 1, param);
        }

        /// <summary>
        /// BFI閾値Hi 取得
        /// </summary>
        /// <returns></returns>
        public int GetBfiThreshH()
        {
            return GetParameter("BFITHRESHH", 1);
        }

        /// <summary>
        /// BFI閾値Lo 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetBfiThreshL(int param)
        {
            SetParameter("BFITHRESHL", 1, param);
        }

        /// <summary>
        /// BFI閾値Lo 取得
        /// </summary>
        /// <returns></returns>
        public int GetBfiThreshL()
        {
            return GetParameter("BFITHRESHL", 1);
        }

        /// <summary>
        /// Camera種別 設定
        /// </summary>
        /// <param name="ch">CCDポート位置</param>
        /// <param name="param"></param>
        public void SetCameraType(int ch, int param)
        {
            SetParameter("CAMERATYPE", ch, param);
        }

        /// <summary>
        /// camera種別 取得
        /// </summary>
        /// <param name="ch">CCDポート位置</param>
        /// <returns></returns>
        public int GetCameraType(int ch)
        {
            return GetParameter("CAMERATYPE", ch);
        }

        /// <summary>
        /// camera SN 設定
        /// </summary>
        /// <param name="ch">CCDポート位置</param>
        /// <param name="param"></param>
        public void SetCameraSn(int ch, string param)
        {
            SetParameter("CAMERASN", ch, param);
        }

        /// <summary>
        /// camera SN 取得
        /// </summary>
        /// <param name="ch">CCDポート位置</param>
        /// <returns></returns>
        public string GetCameraSn(int ch)
        {
            return GetParameterString("CAMERASN", ch);
        }

        /// <summary>
        /// LASER種別 設定
        /// </summary>
        /// <param name="ch">laser位置</param>
        /// <param name="param"></param>
        public void SetLaserType(int ch, int param)
        {
            // Laser settings go to the beam combiner board, not to "SYS_" parameters.
            BeamUtility.SetLaserType(ch, param);
        }

        /// <summary>
        /// LASER種別 取得
        /// </summary>
        /// <param name="ch">laser位置</param>
        /// <returns></returns>
        public int GetLaserType(int ch)
        {
            return BeamUtility.GetLaserType(ch);
        }

        /// <summary>
        /// LASER SN 設定
        /// </summary>
        /// <param name="ch">laser位置</param>
        /// <param name="param"></param>
        public void SetLaserSn(int ch, string param)
        {
            BeamUtility.SetLaserSn(ch, param);
        }

        /// <summary>
        /// LASER SN 取得
        /// </summary>
        /// <param name="ch">laser位置</param>
        /// <returns></returns>
        public string GetLaserSn(int ch)
        {
            return BeamUtility.GetLaserSn(ch);
        }

        /// <summary>
        /// Laser閾値Hi 設定
        /// </summary>
        /// <param name="ch">laser位置</param>
        /// <param name="param"></param>
        public void SetLaserThreshH(int ch, int param)
        {
            BeamUtility.SetLaserThreshH(ch, param);
        }

        /// <summary>
        /// Laser閾値Hi 取得
        /// </summary>
        /// <param name="ch">laser位置</param>
        /// <returns></returns>
        public int GetLaserThreshH(int ch)
        {
            return BeamUtility.GetLaserThreshH(ch);
        }

        /// <summary>
        /// Laser閾値Lo 設定
        /// </summary>
        /// <param name="ch">laser位置</param>
        /// <param name="param"></param>
        public void SetLaserThreshL(int ch, int param)
        {
            BeamUtility.SetLaserThreshL(ch, param);
        }

        /// <summary>
        /// Laser閾値Lo 取得
        /// </summary>
        /// <param name="ch">laser位置</param>
        /// <returns></returns>
        public int GetLaserThreshL(int ch)
        {
            return BeamUtility.GetLaserThreshL(ch);
        }

        /// <summary>
        /// MOTOR 有無 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetMotorExist(int ch, int param)
        {
            SetParameter("MOTOREXIST", ch, param);
        }

        /// <summary>
        /// MOTOR 有無 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetMotorExist(int ch)
        {
            return GetParameter("MOTOREXIST", ch);
        }

        /// <summary>
        /// MOTOR 初期位置 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetMotorInitPos(int ch, int param)
        {
            SetParameter("MOTORINITPOS", ch, param);
        }

        /// <summary>
        /// MOTOR 初期位置 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetMotorInitPos(int ch)
        {
            return GetParameter("MOTORINITPOS", ch);
        }

        /// <summary>
        /// MOTOR 初期速度 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetMotorInitSpeed(int ch, int param)
        {
            SetParameter("MOTORINITSPEED", ch, param);
        }

        /// <summary>
        /// MOTOR 初期速度 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetMotorInitSpeed(int ch)
        {
            return GetParameter("MOTORINITSPEED", ch);
        }

        /// <summary>
        /// MOTOR 減速比 規定値 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="pos"></param>
        /// <param name="pulse"></param>
        public void SetMotorPosPulse(int ch, int pos, int pulse)
        {
            // Three arguments: channel, position index and pulse count. Reading it back takes the
            // same channel and position.
            SetParameter("MOTORPOSPULSE", ch, pos, pulse);
        }

        /// <summary>
        /// MOTOR 減速比 規定値 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public int GetMotorPosPulse(int ch, int pos)
        {
            return GetParameter("MOTORPOSPULSE", ch, pos);
        }

        /// <summary>
        /// 対物レンズ名 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensName(int ch, string param)
        {
            SetParameter("OBJNAME", ch, param);
        }

        /// <summary>
        /// 対物レンズ名 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public string GetObjLensName(int ch)
        {
            return GetParameterString("OBJNAME", ch);
        }

        /// <summary>
        /// 対物レンズ SN 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensSn(int ch, string param)
        {
            SetParameter("OBJSN", ch, param);
        }

        /// <summary>
        /// 対物レンズ SN 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public string GetObjLensSn(int ch)
        {
            return GetParameterString("OBJSN", ch);
        }

        /// <summary>
        /// 対物レンズ 倍率 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensMag(int ch, int param)
        {
            SetParameter("OBJMAG", ch, param);
        }

        /// <summary>
        /// 対物レンズ 倍率 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetObjLensMag(int ch)
        {
            return GetParameter("OBJMAG", ch);
        }

        /// <summary>
        /// 対物レンズ heaterタイプ 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensHeaterType(int ch, int param)
        {
            SetParameter("OBJHEATERTYPE", ch, param);
        }

        /// <summary>
        /// 対物レンズ heaterタイプ 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetObjLensHeaterType(int ch)
        {
            return GetParameter("OBJHEATERTYPE", ch);
        }

        /// <summary>
        /// 対物レンズ クリーニングタイプ 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensCringType(int ch, int param)
        {
            SetParameter("OBJCRINGTYPE", ch, param);
        }

        /// <summary>
        /// 対物レンズ クリーニングタイプ 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetObjLensCringType(int ch)
        {
            return GetParameter("OBJCRINGTYPE", ch);
        }

        /// <summary>
        /// 対物レンズ 偏芯量X 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensOffsetX(int ch, int param)
        {
            SetParameter("OBJOFFSETX", ch, param);
        }

        /// <summary>
        /// 対物レンズ 偏芯量X 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetObjLensOffsetX(int ch)
        {
            return GetParameter("OBJOFFSETX", ch);
        }

        /// <summary>
        /// 対物レンズ 偏芯量Y 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensOffsetY(int ch, int param)
        {
            SetParameter("OBJOFFSETY", ch, param);
        }

        /// <summary>
        /// 対物レンズ 偏芯量Y 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetObjLensOffsetY(int ch)
        {
            return GetParameter("OBJOFFSETY", ch);
        }

        /// <summary>
        /// 対物レンズ 焦点ズレ量 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensObsPlus(int ch, int param)
        {
            // The wire name is "OBJOBSPULSE", while the method name says "Plus". Go by the command
            // string.
            SetParameter("OBJOBSPULSE", ch, param);
        }

        /// <summary>
        /// 対物レンズ 焦点ズレ量 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public int GetObjLensObsPlus(int ch)
        {
            return GetParameter("OBJOBSPULSE", ch);
        }

        /// <summary>
        /// 対物レンズ PT100抵抗 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensPT100R(int ch, float param)
        {
            // Float-valued parameters go through the float overloads. The getters use
            // GetParameterFloat to match.
            SetParameter("OBJPT100R", ch, param);
        }

        /// <summary>
        /// 対物レンズ PT100抵抗 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public float GetObjLensPT100R(int ch)
        {
            return GetParameterFloat("OBJPT100R", ch);
        }

        /// <summary>
        /// 対物レンズ PID制御 P 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensPID_P(int ch, float param)
        {
            SetParameter("OBJPIDP", ch, param);
        }

        /// <summary>
        /// 対物レンズ PID制御 P 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public float GetObjLensPID_P(int ch)
        {
            return GetParameterFloat("OBJPIDP", ch);
        }

        /// <summary>
        /// 対物レンズ PID制御 I 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensPID_I(int ch, float param)
        {
            SetParameter("OBJPIDI", ch, param);
        }

        /// <summary>
        /// 対物レンズ PID制御 I 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public float GetObjLensPID_I(int ch)
        {
            return GetParameterFloat("OBJPIDI", ch);
        }

        /// <summary>
        /// 対物レンズ PID制御 D 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetObjLensPID_D(int ch, float param)
        {
            SetParameter("OBJPIDD", ch, param);
        }

        /// <summary>
        /// 対物レンズ PID制御 D 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public float GetObjLensPID_D(int ch)
        {
            return GetParameterFloat("OBJPIDD", ch);
        }

        /// <summary>
        /// Stageインキュベータ 種別 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetStageIncubatorType(int param)
        {
            // The stage incubator type and SN are single values on channel 1. The PT100 and PID
            // values below are per channel.
            SetParameter("SITYPE", 1, param);
        }

        /// <summary>
        /// Stageインキュベータ 種別 取得
        /// </summary>
        /// <returns></returns>
        public int GetStageIncubatorType()
        {
            return GetParameter("SITYPE", 1);
        }

        /// <summary>
        /// Stageインキュベータ SN 設定
        /// </summary>
        /// <param name="param"></param>
        public void SetStageIncubatorSn(string param)
        {
            SetParameter("SISN", 1, param);
        }

        /// <summary>
        /// Stageインキュベータ SN 取得
        /// </summary>
        /// <returns></returns>
        public string GetStageIncubatorSn()
        {
            return GetParameterString("SISN", 1);
        }

        /// <summary>
        /// Stageインキュベータ PT100抵抗 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetStageIncubatorPT100R(int ch, float param)
        {
            SetParameter("SIPT100R", ch, param);
        }

        /// <summary>
        /// Stageインキュベータ PT100抵抗 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public float GetStageIncubatorPT100R(int ch)
        {
            return GetParameterFloat("SIPT100R", ch);
        }

        /// <summary>
        /// Stageインキュベータ PID制御 P 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetStageIncubatorPID_P(int ch, float param)
        {
            SetParameter("SIPIDP", ch, param);
        }

        /// <summary>
        /// Stageインキュベータ PID制御 P 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public float GetStageIncubatorPID_P(int ch)
        {
            return GetParameterFloat("SIPIDP", ch);
        }

        /// <summary>
        /// Stageインキュベータ PID制御 I 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetStageIncubatorPID_I(int ch, float param)
        {
            SetParameter("SIPIDI", ch, param);
        }

        /// <summary>
        /// Stageインキュベータ PID制御 I 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public float GetStageIncubatorPID_I(int ch)
        {
            return GetParameterFloat("SIPIDI", ch);
        }

        /// <summary>
        /// Stageインキュベータ PID制御 D 設定
        /// </summary>
        /// <param name="ch"></param>
        /// <param name="param"></param>
        public void SetStageIncubatorPID_D(int ch, float param)
        {
            SetParameter("SIPIDD", ch, param);
        }

        /// <summary>
        /// Stageインキュベータ PID制御 D 取得
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public float GetStageIncubatorPID_D(int ch)
        {
            return GetParameterFloat("SIPIDD", ch);
        }

        /// <summary>
        /// Returns 0 (released) only when neither the system board nor the beam combiner reports 1.
        /// If either one reports 1, the result is 1. Any value other than 1 counts as not
        /// interlocked.
        /// </summary>
        public int GetInterlock()
        {
            int interlock_sys = GetParameter("INTERLOCK", 1);
            // Both boards are always queried, even when the system board already reports an
            // interlock.
            int interlock_beam = BeamUtility.GetInterLock();

            if ((interlock_sys != 1) && (interlock_beam != 1))
            {
                return 0;   // 0:Release
            }
            else
            {
                return 1;   // 1:Interlock
            }
        }

        public void SetEnableInit(int param)
        {
            SetParameter("ENABLEINIT", 1, param);
        }

        public int GetCompInit()
        {
            return GetParameter("COMPINIT", 1);
        }

        #endregion

        #region IUtility メンバー
        public string GetSystemVersion()
        {
            return GetParameterString("VER", 1);
        }

        public string GetFirmBuildTime()
        {
            return GetParameterString("BUILDTIME", 1);
        }

        public string GetSerialNumber()
        {
            return GetParameterString("SN", 1);
        }

        public DoorLock GetIsDoorLocked()
        {
            // The raw board value is cast straight to DoorLock without validation, so unexpected
            // numbers produce undefined enum values.
            return (DoorLock)GetParameter("DOORLOCK", 1);
        }

        public void SetIsDoorLocked(DoorLock doorLock)
        {
            // Any non-zero DoorLock value is collapsed to 1, so the board only ever receives 0 or
            // 1.
            int val = (int)doorLock != 0 ? 1 : 0;
            SetParameter("DOORLOCK", 1, val);
        }

        /// <summary>
        /// The offset and the stage incubator environment and fan accessors below are fixed stubs.
        /// Getters return 0 and setters discard the value.
        /// </summary>
        public float GetStageIncubatorOffset_degree()
        {
            return 0;
        }

        public void SetStageIncubatorOffset_degree(float ag1)
        {

        }

        /// <summary>
        /// This is held only in this object and never sent to the board. It resets to 0 for each
        /// new instance.
        /// </summary>
        public int StageIncubatorTemperatureTableType
        {
            get { return this.stageIncubatorTemperatureTableType; }
            set { this.stageIncubatorTemperatureTableType = value; }
        }

        /// <summary>
        /// ステージインキュベーター用温度テーブルタイプ取得
        /// </summary>
        /// <returns>タイプ</returns>
        public int GetStageIncubatorTempTableType()
        {
            // Reflects only what the property setter stored. The Set method below does not change
            // it.
            return StageIncubatorTemperatureTableType;
        }
        /// <summary>
        /// ステージインキュベーター用温度テーブルタイプ設定
        /// </summary>
        /// <param name="ag1">タイプ</param>
        public void SetStageIncubatorTempTableType(int ag1)
        {
        }

        public int GetStageIncubatorEnvironmentType()
        {
            return 0;
        }

        public void SetStageIncubatorEnvironmentType(int ag1)
        {

        }

        public int GetStageIncubatorFanON()
        {
            return 0;
        }

        public void SetStageIncubatorFanON(int ag1)
        {

        }

        /// <summary>
        /// CSUH:Legacyタイプのレーザーか判定
        /// </summary>
        /// <param name="laserTypeNo"></param>
        /// <returns></returns>
        public bool IsLegacyTypeLaser(int laserTypeNo)
        {
            // No laser type is treated as legacy on this hardware.
            return false;
        }

        /// <summary>
        /// CSUH:laserタイプがlaser none？
        /// </summary>
        /// <param name="laserTypeNo"></param>
        /// <returns></returns>
        public bool IsLaserNone(int laserTypeNo)
        {
            // Only 0 means no laser is fitted.
            return laserTypeNo == (int)LaserTypeRevNum.laserNone;
        }

        public void PushDoorBotton()
        {
            // A one-shot command on channel 1 with no value argument.
            this.SetParameter("DOOROPEN", 1);
        }

        public void SetSafeMode(int param)
        {
            this.SetParameter("SAFEMODE", 1, param);
        }

        #region EDB
        public void SetTCUnitExist(int param)
        {
            this.SetParameter("TCUNITEXIST", 1, param);
        }
        public int GetTCUnitExist()
        {
            return this.GetParameter("TCUNITEXIST", 1);
        }
        public void SetINT(int param)
        {
            this.SetParameter("INT", 1, param);
        }
        public int GetINT(int timeout)
        {
            // Same as the plain read but with a caller-supplied timeout. Its units follow
            // GetParameterWithTimeout.
            return this.GetParameterWithTimeout("INT", 1, timeout);
        }

        #endregion

        public int GetSafeMode()
        {
            return this.GetParameter("SAFEMODE", 1);
        }

        #endregion
    }
}
