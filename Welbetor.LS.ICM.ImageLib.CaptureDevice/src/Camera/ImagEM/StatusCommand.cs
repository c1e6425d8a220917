/*
 * Sends query commands over the serial port through a CommandMisc shared with the ImagEM camera
 * and returns the raw reply text, or a value derived from it. Most queries use the plain
 * SendCommand form, while camera mode, measured temperature and gain warning pass an explicit
 * retry count and an extra flag. GetFirmVersion turns the version reply into a decimal, and
 * GetEMGainWaningStatus relies on that value having been stored in CommandMisc.FirmVer, which
 * ImagEM.Open does right after initialization.
 */
using System;
using VBDLL = Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.ImagEM
{
    /// <summary>
    /// 各種ステータス取得コマンドを発行します。
    /// </summary>
    internal class StatusCommand
    {   
        #region メンバ (private)

        /// <summary>
        /// ステータス取得に使用するコマンド群のラッパー
        /// </summary>
        private CommandMisc commandMisc;

        #endregion

        #region コンストラクタ (public)

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="misc">コマンド発行ユーティリティ</param>
        public StatusCommand(CommandMisc misc)
        {
            commandMisc = misc;
        }

        #endregion

        #region メソッド (internal)

        /// <summary>
        /// 各種ステータスを文字列で取得します。
        /// </summary>
        /// <param name="port"></param>
        /// <param name="derimitorStr"></param>
        internal string GetStatus(VBDLL.SerialCommunication port, string derimitorStr)
        {
            // Runs ten queries one after another, each a separate serial round trip, and joins
            // them as label and reply pairs; the delimiter follows every entry, the last one
            // included. The camera mode query here uses a retry count of 1.
            return "CameraMode:" + GetCameraMode(port, 1) + derimitorStr
                + "ExternalControlMode:" + GetExternalControlMode(port) + derimitorStr
                + "ScanMode:" + GetScanMode(port) + derimitorStr
                + "ScanSpeed:" + GetScanSpeed(port) + derimitorStr
                + "ExposureTime:" + GetExposureTime(port) + derimitorStr
                + "EM-gain:" + GetEmGain(port) + derimitorStr
                + "ContrastEnhancementGain:" + GetContrastEnhancementGain(port) + derimitorStr
                + "Binning:" + GetBinningValue(port) + derimitorStr
                + "ActualSettingTemp:" + GetActualSettingTemp(port) + derimitorStr
                + "ActualCoolingTemp:" + GetActualCoolingTemp(port) + derimitorStr;
        }

        /// <summary>
        /// ファームウェアバージョン(数値)を取得します。
        /// </summary>
        internal decimal GetFirmVersion(VBDLL.SerialCommunication port)
        {
            var commandVer = GetFirmwareVersion(port);
            // Everything except digits and dots is removed before parsing, so a reply such as "X
            // 1.50" becomes "1.50" and parses as 1.50.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^.0-9]");
            if (!decimal.TryParse(regex.Replace(commandVer, ""), out var parsedFirmVer))
            {
                // When the cleaned text does not parse, for example when it is empty or holds two
                // dots, the version falls back to 2.0, which still lets GetEMGainWaningStatus send
                // its query.
                parsedFirmVer = 2.0m;
            }
            return parsedFirmVer;
        }

        /// <summary>
        /// カメラの動作モードを取得します。
        /// </summary>
        internal string GetCameraMode(VBDLL.SerialCommunication port, uint retryValue)
        {
            // The caller chooses the retry count: Status passes 3 and GetStatus passes 1.
            return commandMisc.SendCommand(port, "?AMD", retryValue, true);
        }

        /// <summary>
        /// 外部トリガーコントロールモードを取得します。
        /// </summary>
        internal string GetExternalControlMode(VBDLL.SerialCommunication port)
        {
            return commandMisc.SendCommand(port, "?EMD");
        }

        /// <summary>
        /// 有効走査方法を取得します。
        /// </summary>
        internal string GetScanMode(VBDLL.SerialCommunication port)
        {
            return commandMisc.SendCommand(port, "?SMD");
        }

        /// <summary>
        /// 有効走査速度を取得します。
        /// </summary>
        internal string GetScanSpeed(VBDLL.SerialCommunication port)
        {
            return commandMisc.SendCommand(port, "?SSP");
        }

        /// <summary>
        /// 露光時間を取得します。
        /// </summary>
        internal string GetExposureTime(VBDLL.SerialCommunication port)
        {
            return commandMisc.SendCommand(port, "?AET");
        }

        /// <summary>
        /// EM-GAIN値を取得します。
        /// </summary>
        internal string GetEmGain(VBDLL.SerialCommunication port)
        {
            return commandMisc.SendCommand(port, "?EMG");
        }

        /// <summary>
        /// コントラスト強化ゲイン値を取得します。
        /// </summary>
        internal string GetContrastEnhancementGain(VBDLL.SerialCommunication port)
        {
            return commandMisc.SendCommand(port, "?CEG");
        }

        /// <summary>
        /// ビニング値を取得します。
        /// </summary>
        internal string GetBinningValue(VBDLL.SerialCommunication port)
        {
            return commandMisc.SendCommand(port, "?SPX");
        }

        /// <summary>
        /// 設定温度を取得します。
        /// </summary>
        internal string GetActualSettingTemp(VBDLL.SerialCommunication port)
        {
            return commandMisc.SendCommand(port, "?TST");
        }

        /// <summary>
        /// 実測温度を取得します。
        /// </summary>
        internal string GetActualCoolingTemp(VBDLL.SerialCommunication port)
        {
            // The measured temperature query uses five retries, more than the three Status uses
            // for its own queries.
            return commandMisc.SendCommand(port, "?TMP", 5, true);
        }

        /// <summary>
        /// ファームウェアバージョンを取得します。
        /// </summary>
        internal string GetFirmwareVersion(VBDLL.SerialCommunication port)
        {
            return commandMisc.SendCommand(port, "?VER");
        }

        /// <summary>
        /// ゲイン警告状態を取得します。
        /// ファーム2.0未満だと、FFでレスポンスなしのため、N返却とする。
        /// </summary>
        internal string GetEMGainWaningStatus(VBDLL.SerialCommunication port, uint retryValue)
        {
            // The fixed reply has the same form Status compares against, so it reads there as no
            // warning; from firmware 2.0 on, the camera's reply is returned as is.
            var EMGainWarn = "EMW N";
            if (commandMisc.FirmVer >= 2.0m)
            {
                EMGainWarn = commandMisc.SendCommand(port, "?EMW", retryValue, true);
            }
            return EMGainWarn;
        }

        /// <summary>
        /// 冷却方式を取得します。
        /// </summary>
        internal ImagEM.CoolingMethod GetCoolingType(VBDLL.SerialCommunication port)
        {
            var method = ImagEM.CoolingMethod.ForcedAir;
            // Only an exact reply of "CAI C W" means water cooling; any other reply gives
            // ForcedAir.
            if (commandMisc.SendCommand(port, "?CAI C") == "CAI C W")
            {
                method = ImagEM.CoolingMethod.Water;
            }
            return method;
        }

        #endregion
    }
}
