/*
 * Drives an autofocus controller over a RemoteDeviceSerial that the caller hands in. Public
 * properties map onto pairs of private getters and setters that share one command keyword. Each
 * pair builds its text with CombineGetCommandStr or CombineSetCommandStr and passes it to
 * GetParameter, GetParameterString or SetParameter from the base class. Nothing is cached in this
 * class, so every property read or write issues its own command. The run commands EXEC and
 * EXECMODE2 are separate from the result and buffer queries, which use GETRESULT, GETRESULTI,
 * GETBUF, GETBUFLEN and GETBUFSTART.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface.SS2K;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.FrameWorkService;
using Util;
using Welbetor.LS.ICM.Devices.DeviceInterface;

namespace Welbetor.LS.ICM.Devices.DeviceManager
{
    /// <summary>
    /// オートフォーカスモードを実行するクラス
    /// </summary>
    public class DeviceAutoFocus : MiscDeviceBase, IAutoFocus
    {
        protected override string DeviceID
        {
            get
            {
                // Fixed text for this class. The other device classes in this document return AT_,
                // GM_ and SYS_.
                return "AF_";
            }
        }
        /// <summary>
        /// 生成
        /// </summary>
        public DeviceAutoFocus(RemoteDeviceSerial remote) : base(remote)
        {
        }
        #region IFocusController

        /// <summary>
        /// シャッターを開制御可能か
        /// </summary>
        public bool CanShutterOpenControl
        {
            // Constant true: shutter opening is reported as controllable without any device query.
            get { return true; }
        }

        /// <summary>
        /// シャッターを閉制御可能か
        /// </summary>
        public bool CanShutterCloseControl
        {
            // Also a constant true, read without contacting the device.
            get { return true; }
        }

        /// <summary>
        /// AFレーザー光源電源を ON / OFF する
        /// </summary>
        public bool IsAFLDLaserPowerON
        {
            // Reads LDPOWER and treats only OnOff.ON as powered. The integer reply is cast to
            // OnOff, so a number outside the enum still casts without error and then reads as
            // false.
            get { return GetLDPower() == OnOff.ON; }

            // true sends OnOff.ON and false sends OnOff.OFF, each as its int value in an LDPOWER
            // set command.
            set { SetLDPower(value ? OnOff.ON : OnOff.OFF); }
        }

        #endregion

        #region IAutoFocus Members

        /// <summary>
        /// Each IAutoFocus property below is a pass-through: its getter and setter call the private
        /// pair that shares one keyword. A read after a write therefore returns the device's reply
        /// rather than a stored copy.
        /// </summary>
        public int LDVolume
        {
            get { return GetLDVolume(); }
            set { SetLDVolume(value); }
        }

        public int AFGain
        {
            // Maps to the GAIN keyword through GetAFGain and SetAFGain.
            get { return GetAFGain(); }
            set { SetAFGain(value); }
        }

        public int RecLength
        {
            get { return GetRecLength(); }
            set { SetRecLength(value); }
        }

        /// <summary>
        /// Maps to the RECTHRESH keyword through GetRecThreshold and SetRecThreshold.
        /// </summary>
        public int RecThresh
        {
            get { return GetRecThreshold(); }
            set { SetRecThreshold(value); }
        }

        public int RecInterval
        {
            get { return GetRecInterval(); }
            set { SetRecInterval(value); }
        }

        /// <summary>
        /// AvgNum1 and AvgNum2 go to the AVRGNUM1 and AVRGNUM2 keywords, which differ only by their
        /// digit.
        /// </summary>
        public int AvgNum1
        {
            get { return GetAvgCoef1(); }
            set { SetAvgCoef1(value); }
        }

        public int AvgNum2
        {
            get { return GetAvgCoef2(); }
            set { SetAvgCoef2(value); }
        }

        /// <summary>
        /// Maps to CGRANGE. The thickness property below maps to CGTHICK.
        /// </summary>
        public int CoverGlassRange
        {
            get { return GetCoverGlassRange(); }
            set { SetCoverGlassRange(value); }
        }

        public int CoverGlassThickness
        {
            get { return GetCoverGlassTickness(); }
            set { SetCoverGlassTickness(value); }
        }
        /// <summary>
        /// Maps to the OBSOFFSET keyword through GetOffset and SetOffset.
        /// </summary>
        public int ObsOffset
        {
            get { return GetOffset(); }
            set { SetOffset(value); }
        }

        /// <summary>
        /// Maps to PEAKNUM. The peak count set here is separate from the AutoFocusPeak argument
        /// used by the result overloads.
        /// </summary>
        public int PeakNumber
        {
            get { return GetPeakNumber(); }
            set { SetPeakNumber(value); }
        }

        /// <summary>
        /// Read-only: this class has only the GETBUFLEN and GETBUFSTART queries for these two
        /// values, with no matching set command.
        /// </summary>
        public int BufferLength { get { return GetBufferLength(); } }

        public int BufferStartPulse { get { return GetBufStartZPulse(); } }

        #endregion
        // AF
        /// <summary>
        /// バージョンを取得する
        /// </summary>
        public string Version { get { return GetVersion(); } }

        /// <summary>
        /// シャッターを開閉する
        /// </summary>
        public bool Shutter
        {
            // Open only when the reply equals OpenClose.OPEN; any other value reads as closed.
            get { return GetAFShutter() == OpenClose.OPEN; }

            // Maps true to OPEN and false to CLOSE, and sends the chosen value as an SH set
            // command.
            set { SetAFShutter(value ? OpenClose.OPEN : OpenClose.CLOSE); }
        }

        //// AFを実行する
        public void ExecAF(int upperLimitPulse)
        {
            // upperLimitPulse is sent as the value argument after ch. Nothing is returned, so
            // results are read with separate calls to GetAFResultPulse or GetAFResultADU.
            string commandStr = CombineSetCommandStr("EXEC", ch, upperLimitPulse);
            SetParameter(commandStr);
        }

        // AF モード2を実行する
        public void ExecAFMode2(int upperLimitPulse)
        {
            // Same shape as ExecAF; only the keyword differs (EXECMODE2).
            string commandStr = CombineSetCommandStr("EXECMODE2", ch, upperLimitPulse);
            SetParameter(commandStr);
        }

        //// AF実行結果(コントラストパルス)を取得する
        public int GetAFResultPulse()
        {
            // Without a peak argument, the GETRESULT query carries only ch. The overload below
            // appends the peak as one more int argument.
            string commandStr = CombineGetCommandStr("GETRESULT", ch);
            return GetParameter(commandStr);
        }

        public int GetAFResultPulse(AutoFocusPeak peakNumber)
        {
            // AutoFocusPeak is cast to its int and appended after ch. For example, a peak member
            // whose value is 2 makes the query carry ch and then 2.
            string commandStr = CombineGetCommandStr("GETRESULT", ch, (int)peakNumber);
            return GetParameter(commandStr);
        }


        //// AF実行結果(ADU値)を取得する
        public int GetAFResultADU()
        {
            // Same pair of overloads as GetAFResultPulse, but under the GETRESULTI keyword.
            string commandStr = CombineGetCommandStr("GETRESULTI", ch);
            return GetParameter(commandStr);
        }

        public int GetAFResultADU(AutoFocusPeak peakNumber)
        {
            string commandStr = CombineGetCommandStr("GETRESULTI", ch, (int)peakNumber);
            return GetParameter(commandStr);
        }

        //// AFデータのバッファ内容を取得する
        public int GetBufferValue(int index)
        {
            // index goes into the GETBUF command as given. BufferLength reports a count that a
            // caller can use to bound it.
            string commandStr = CombineGetCommandStr("GETBUF", ch, index);
            return GetParameter(commandStr);
        }

        /// <summary>
        /// AFシャッター開閉する
        /// </summary>
        private void SetAFShutter(OpenClose openClose)
        {
            // OpenClose is sent as its int value under the SH keyword.
            string commandStr = CombineSetCommandStr("SH", ch, (int)openClose);
            SetParameter(commandStr);
        }
        /// <summary>
        /// AFシャッター開閉状態を取得する
        /// </summary>
        private OpenClose GetAFShutter()
        {
            string commandStr = CombineGetCommandStr("SH", ch);
            // The integer reply is cast to OpenClose, so the Shutter property treats any value
            // other than OPEN as closed.
            return (OpenClose)GetParameter(commandStr);
        }
        private int GetBufferLength()
        {
            string commandStr = CombineGetCommandStr("GETBUFLEN", ch);
            return GetParameter(commandStr);
        }

        private int GetBufStartZPulse()
        {
            string commandStr = CombineGetCommandStr("GETBUFSTART", ch);
            return GetParameter(commandStr);
        }

        // AF LD
        /// <summary>
        /// AFレーザー ON OFF
        /// </summary>
        private void SetLDPower(OnOff onOff)
        {
            // The cast of OnOff to int supplies the value argument of LDPOWER.
            string commandStr = CombineSetCommandStr("LDPOWER", ch, (int)onOff);
            SetParameter(commandStr);
        }

        /// <summary>
        /// AFレーザー ON OFF
        /// </summary>
        private OnOff GetLDPower()
        {
            string commandStr = CombineGetCommandStr("LDPOWER", ch);
            return (OnOff)GetParameter(commandStr);
        }

        /// <summary>
        /// AFレーザー出力調整
        /// </summary>
        private void SetLDVolume(int volume)
        {
            // volume is sent under LDVOL as given. GetLDVolume reads back the device's current
            // value under the same keyword.
            string commandStr = CombineSetCommandStr("LDVOL", ch, volume);
            SetParameter(commandStr);
        }
        /// <summary>
        /// AFレーザー出力値取得
        /// </summary>
        private int GetLDVolume()
        {
            string commandStr = CombineGetCommandStr("LDVOL", ch);
            return GetParameter(commandStr);
        }

        // AF 調整値
        /// <summary>
        /// 当日調整ゲイン値を設定する
        /// </summary>
        private void SetAFGain(int gain)
        {
            string commandStr = CombineSetCommandStr("GAIN", ch, gain);
            SetParameter(commandStr);
        }
        /// <summary>
        /// 　当日調整ゲイン値を取得する
        /// </summary>
        private int GetAFGain()
        {
            string commandStr = CombineGetCommandStr("GAIN", ch);
            return GetParameter(commandStr);
        }

        /// <summary>
        /// 受光サーボ：AF方式AF型での演算を行う区間を設定する
        /// </summary>
        private void SetRecLength(int lengthPulse)
        {
            string commandStr = CombineSetCommandStr("RECLEN", ch, lengthPulse);
            SetParameter(commandStr);
        }

        /// <summary>
        /// 受光サーボ：AF方式AF型での演算を行う区間を取得する
        /// </summary>
        private int GetRecLength()
        {
            string commandStr = CombineGetCommandStr("RECLEN", ch);
            return GetParameter(commandStr);
        }

        /// <summary>
        /// 受光サーボ：AF方式AF型で受光量計測を行う閾値として適正に機能するRECTHRESH設定値の範囲は1～1000である。
        /// 設定値が1を下回る値である場合は、1として設定し、 設定値が1000を上回る値である場合は、1000として設定するものとする。
        /// </summary>
        /// <param name="recThresh">設定値の範囲は1～1000である。範囲以外の値である場合は丸め処理を行う</param>
        private void SetRecThreshold(int recThresh)
        {
            string commandStr = CombineSetCommandStr("RECTHRESH", ch, recThresh);
            SetParameter(commandStr);
        }

        /// <summary>
        /// 【AF-Z】受光サーボ取り込み基準(AF方式AF型) : 範囲 1-1000
        /// </summary>
        /// 戻り値：1-1000
        private int GetRecThreshold()
        {
            string commandStr = CombineGetCommandStr("RECTHRESH", ch);
            return GetParameter(commandStr);
        }

        #region 3DAF - 3D AutoFocus
        /// <summary>
        /// 【3D-AF】1回のZ軸AF-Zモードで実施できるピークの数[個]
        /// </summary>
        /// 設定範囲：1～10
        private void SetPeakNumber(int peakNumber)
        {
            // peakNumber is sent under PEAKNUM as given.
            string commandStr = CombineSetCommandStr("PEAKNUM", ch, peakNumber);
            SetParameter(commandStr);
        }

        /// <summary>
        ///【3D-AF】1回のZ軸AF-Zモードで実施できるピークの数[個]
        /// </summary>
        private int GetPeakNumber()
        {
            string commandStr = CombineGetCommandStr("PEAKNUM", ch);
            return GetParameter(commandStr);
        }

        /// <summary>
        ///【3D-AF】フォーカス点検出時に連続するデータを 用いた移動平均法処理の回数
        /// </summary>
        private void SetAvgCoef1(int coef1)
        {
            string commandStr = CombineSetCommandStr("AVRGNUM1", ch, coef1);
            SetParameter(commandStr);
        }

        /// <summary>
        ///【3D-AF】フォーカス点検出時に連続するデータを 用いた移動平均法処理の回数
        /// </summary>
        private int GetAvgCoef1()
        {
            string commandStr = CombineGetCommandStr("AVRGNUM1", ch);
            return GetParameter(commandStr);
        }

        /// <summary>
        /// 【3D-AF】フォーカス位置取得後のAF-Z動作時の移動平均法処理の回数
        /// </summary>
        private void SetAvgCoef2(int coef2)
        {
            string commandStr = CombineSetCommandStr("AVRGNUM2", ch, coef2);
            SetParameter(commandStr);
        }

        /// <summary>
        /// 【3D-AF】フォーカス位置取得後のAF-Z動作時の移動平均法処理の回数
        /// </summary>
        private int GetAvgCoef2()
        {
            string commandStr = CombineGetCommandStr("AVRGNUM2", ch);
            return GetParameter(commandStr);
        }

        /// <summary>
        /// 【3D-AF】カバーガラス厚さ[μm]
        /// </summary>
        private void SetCoverGlassTickness(int tickness)
        {
            string commandStr = CombineSetCommandStr("CGTHICK", ch, tickness);
            SetParameter(commandStr);
        }

        /// <summary>
        /// 【3D-AF】カバーガラス厚さ[μm]
        /// </summary>
        private int GetCoverGlassTickness()
        {
            string commandStr = CombineGetCommandStr("CGTHICK", ch);
            return GetParameter(commandStr);
        }

        /// <summary>
        /// 【3D-AF】カバーガラス許容値[%]
        /// デバイスマネジャにて設定可能とする。初期設定値は50%、設定可能範囲は0～100まで、1%刻み
        /// </summary>
        private void SetCoverGlassRange(int range)
        {
            string commandStr = CombineSetCommandStr("CGRANGE", ch, range);
            SetParameter(commandStr);
        }
        /// <summary>
        /// 【3D-AF】カバーガラス許容値[%]を返す
        /// デバイスマネジャにて設定可能とする。初期設定値は50%、設定可能範囲は0～100まで、1%刻み
        /// </summary>
        private int GetCoverGlassRange()
        {
            string commandStr = CombineGetCommandStr("CGRANGE", ch);
            return GetParameter(commandStr);
        }

        /// <summary>
        /// 【3D-AF】クロスコリメータのオフセット値
        /// </summary>
        private void SetOffset(int offset)
        {
            string commandStr = CombineSetCommandStr("OBSOFFSET", ch, offset);
            SetParameter(commandStr);
        }

        /// <summary>
        /// 【3D-AF】クロスコリメータのオフセット値
        /// </summary>
        private int GetOffset()
        {
            string commandStr = CombineGetCommandStr("OBSOFFSET", ch);
            return GetParameter(commandStr);
        }

        /// <summary>
        /// 【3D-AF】オートキャリブレーション間隔[ステップ]
        /// </summary>
        private void SetRecInterval(int interval)
        {
            string commandStr = CombineSetCommandStr("RECINTERVAL", ch, interval);
            SetParameter(commandStr);
        }

        /// <summary>
        /// 【3D-AF】オートキャリブレーション間隔[ステップ]
        /// </summary>
        private int GetRecInterval()
        {
            string commandStr = CombineGetCommandStr("RECINTERVAL", ch);
            return GetParameter(commandStr);
        }
        #endregion


        /// <summary>
        /// AF制御器バージョンを取得する
        /// </summary>
        private string GetVersion()
        {
            // VER is one of the two queries in this class read as text (GETRESULT and the other
            // numeric settings go through GetParameter), so the reply is returned through
            // GetParameterString.
            string commandStr = CombineGetCommandStr("VER", ch);

            return GetParameterString(commandStr);
        }

    }
}
