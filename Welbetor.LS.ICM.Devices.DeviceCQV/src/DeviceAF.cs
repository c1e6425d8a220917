/*
 * Wraps the AF unit's serial command set. Each device property or method builds a get or set
 * command on channel 1 with the MiscDeviceBase helpers and exchanges it through GetParameter or
 * SetParameter, so device values are never read from a cache. Only the laser-power setter keeps
 * local state: when IsCachedAFLDLaserPowerON is on, it remembers the last state sent and skips
 * repeated writes of that state. Changing that flag or calling ResetCached forgets the state. If
 * the constructor gets a positive wait, AF_ExecMode2 blocks the caller for that many milliseconds
 * after the measurement command is sent.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// AF Unit 装置クラス
    ///
    /// Ver0.9.7 2016/10/03 [Edit]初版作成
    /// </summary>
    public class DeviceAF : MiscDeviceBase, IAF
    {
        #region " Private Parameters "
        /// <summary> AF代わりの待機時間(ms) </summary>
        private int waitTime;
        /// <summary> AF代わりの待機動作 </summary>
        private Action waitAct;

        /// <summary> AF レーザ照射状態 </summary>
        private bool? isAFLDLaserPowerON = null;
        /// <summary> AF レーザ照射状態キャッシュフラグ </summary>
        private bool isCachedAFLDLaserPowerON;
        #endregion

        #region " Public Parameters "
        /// <summary>
        /// 装置ID
        /// </summary>
        protected override string DeviceID
        {
            // Identifier this unit hands to MiscDeviceBase; the other units in this namespace
            // return their own, such as "BF_" or "CSU_".
            get { return "AF_"; }
        }

        /// <summary> AF レーザ照射状態キャッシュフラグ </summary>
        public bool IsCachedAFLDLaserPowerON
        {
            get => isCachedAFLDLaserPowerON;
            set
            {
                this.isCachedAFLDLaserPowerON = value;
                // Any assignment, even of the current value, clears the remembered laser state. So
                // the first cached write after caching is turned on is sent to the device, and no
                // stale state survives turning caching off and back on.
                ResetCached();
            }
        }
        #endregion

        #region " Constructors and Destructors "
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="remoteDevice">RD-232</param>
        /// <param name="wait_ms">バイパスファイバ使用時のPLs間隔(ms)</param>
        public DeviceAF(RemoteDeviceSerial remoteDevice, int wait_ms = 0)
            : base(remoteDevice)
        {
            // waitTime is read by the closure below each time it runs.
            waitTime = wait_ms;
            // A zero or negative wait leaves waitAct null, so AF_ExecMode2 returns as soon as its
            // command is sent. With wait_ms = 50, every AF_ExecMode2 call sleeps 50 ms afterward.
            if (0 < waitTime)
            {
                waitAct = () =>
                {
                    System.Threading.Thread.Sleep(waitTime);
                };
            }
        }

        #endregion

        #region " IDevice Methods "
        /// <summary>Shutter Open制御の可否を取得します</summary>
        public bool CanShutterOpenControl { get { return true; } }

        /// <summary>Shutter Close制御の可否を取得します</summary>
        public bool CanShutterCloseControl { get { return true; } }
        #endregion

        #region " IAF Methods "

        /// <summary>
        /// AF レーザ照射状態
        /// </summary>
        public bool IsAFLDLaserPowerON
        {
            get
            {
                // The getter queries the device on each read and ignores the cached field, so it
                // reflects the actual state even when the setter skipped a write.
                var command = this.CombineGetCommandStr("LDPOWER", 1);
                var result = this.GetParameter(command);
                // Only a reply of 1 counts as on; 0 or any other number reads as off.
                return result == 1;
            }
            set
            {
                // With caching on, the command is sent only when the remembered state is unknown
                // or differs. Setting true twice sends LDPOWER 1 once, and a following false sends
                // LDPOWER 0.
                if (this.IsCachedAFLDLaserPowerON)
                {
                    if (!this.isAFLDLaserPowerON.HasValue || this.isAFLDLaserPowerON.Value != value)
                    {
                        // The state is cleared before sending so that, if SetParameter throws, it
                        // stays unknown and the next assignment is sent rather than skipped.
                        this.isAFLDLaserPowerON = null;
                        var command = this.CombineSetCommandStr("LDPOWER", 1, value ? 1 : 0);
                        this.SetParameter(command);
                        // The state is recorded only after the send has returned.
                        this.isAFLDLaserPowerON = value;
                    }
                }
                else
                {
                    // With caching off, every assignment is sent, even if the state does not
                    // change.
                    var command = this.CombineSetCommandStr("LDPOWER", 1, value ? 1 : 0);
                    this.SetParameter(command);
                }
            }
        }

        /// <summary>
        /// 拡張モードAF計測実行
        /// </summary>
        /// <param name="limit_pulse">計測完了までの上限シュートパルス数</param>
        public void AF_ExecMode2(int limit_pulse)
        {
            // limit_pulse goes to the device as the command value without a local range check.
            var command = this.CombineSetCommandStr("EXECMODE2", 1, limit_pulse);
            this.SetParameter(command);
            // Blocks the calling thread for waitTime ms when the constructor got a positive wait;
            // otherwise the call returns straight after the send.
            if (null != waitAct) waitAct();
        }

        /// <summary>
        /// AF計測結果取得
        /// </summary>
        /// <returns> Delay (単位:pulse) ; pulse_sep 7.7us </returns>
        public int GetAFResult_pulse()
        {
            var command = this.CombineGetCommandStr("GETRESULT", 1);
            // The reply is a count of pulses. With the 7.7 us spacing given above, a reply of 100
            // is about 770 us.
            return this.GetParameter(command);
        }

        /// <summary>
        /// AF計測結果取得
        /// </summary>
        /// <param name="peakNumber"> Peak index </param>
        /// <returns> Delay (単位:pulse) ; pulse_sep 7.7us </returns>
        public int GetAFResult_pulse(int peakNumber)
        {
            // The peak index is appended after channel 1 as an extra value; it is not
            // range-checked here.
            var command = this.CombineGetCommandStr("GETRESULT", 1, peakNumber);
            return this.GetParameter(command);
        }

        /// <summary>
        /// AF計測結果取得
        /// </summary>
        /// <returns> Delay (単位:pulse) ; pulse_sep 1.254us </returns>
        public int GetAFResultI()
        {
            var command = this.CombineGetCommandStr("GETRESULTI", 1);
            // The same kind of delay at the finer spacing given above: a reply of 100 is about
            // 125.4 us. Values from this method and from GetAFResult_pulse therefore use different
            // units and cannot be compared directly.
            return this.GetParameter(command);
        }

        /// <summary>
        /// AF計測結果取得
        /// </summary>
        /// <param name="peakNumber"> Peak index </param>
        /// <returns> Delay (単位:pulse) ; pulse_sep 1.254us </returns>
        public int GetAFResultI(int peakNumber)
        {
            var command = this.CombineGetCommandStr("GETRESULTI", 1, peakNumber);
            return this.GetParameter(command);
        }

        /// <summary>
        /// Peak height 比（各 Peak height を最大 Peak height の値で除する）を取得します。
        /// </summary>
        public List<int> GetPeak(int peakNumber)
        {
            var command = this.CombineGetCommandStr("GETPEAK", 1, peakNumber);
            // The reply is parsed as a list of integers instead of a single value; its length is
            // whatever the device returns.
            return this.GetParameterIntList(command);
        }

        /// <summary>
        /// AF計測感度
        /// </summary>
        public int AFGain
        {
            get
            {
                var command = this.CombineGetCommandStr("GAIN", 1);
                return this.GetParameter(command);
            }
            set
            {
                // This setter, like the setters of the parameter properties below, passes the
                // value through without a range check, so any limits are left to the device.
                var command = this.CombineSetCommandStr("GAIN", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測レシーバ測定用配列サイズ（MAWパルス数）
        /// </summary>
        public int RECLEN
        {
            get
            {
                var command = this.CombineGetCommandStr("RECLEN", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("RECLEN", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測レシーバ取得したパルスの重み付き閾値 75%up
        /// </summary>
        public int RECTHRESH
        {
            get
            {
                var command = this.CombineGetCommandStr("RECTHRESH", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("RECTHRESH", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測 平均化第１ステージ動作数
        /// </summary>
        public int AVRGNUM1
        {
            get
            {
                var command = this.CombineGetCommandStr("AVRGNUM1", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("AVRGNUM1", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測 平均化第２ステージ動作数
        /// </summary>
        public int AVRGNUM2
        {
            get
            {
                var command = this.CombineGetCommandStr("AVRGNUM2", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("AVRGNUM2", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測 ゲインレンジ
        /// </summary>
        public int CGRANGE
        {
            get
            {
                var command = this.CombineGetCommandStr("CGRANGE", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("CGRANGE", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測レシーバ測定用配列オフセット
        /// </summary>
        public int OBSOFFSET
        {
            get
            {
                var command = this.CombineGetCommandStr("OBSOFFSET", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("OBSOFFSET", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測検出動作時シュートパルスチェック間隔
        /// </summary>
        public int RECINTERVAL
        {
            get
            {
                var command = this.CombineGetCommandStr("RECINTERVAL", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("RECINTERVAL", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測のピーク数
        /// </summary>
        public int PEAKNUM
        {
            get
            {
                var command = this.CombineGetCommandStr("PEAKNUM", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("PEAKNUM", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測結果のガラス厚み（断面像取得前のオートフォーマット取得用）
        /// </summary>
        public int CGTHICK
        {
            get
            {
                var command = this.CombineGetCommandStr("CGTHICK", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("CGTHICK", 1, value);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// AF計測バッファ length
        /// </summary>
        public int GETBUFLEN
        {
            get
            {
                var command = this.CombineGetCommandStr("GETBUFLEN", 1);
                // Read-only: no set command exists for the buffer length or the buffer start.
                return this.GetParameter(command);
            }
        }

        /// <summary>
        /// AF計測バッファStart
        /// </summary>
        public int GETBUFSTART
        {
            get
            {
                var command = this.CombineGetCommandStr("GETBUFSTART", 1);
                return this.GetParameter(command);
            }
        }

        /// <summary>
        /// AF計測GETBUF
        /// </summary>
        public int GETBUF(int index)
        {
            // The buffer index goes to the device as given; it is not checked against GETBUFLEN
            // here.
            var command = this.CombineGetCommandStr("GETBUF", 1, index);
            return this.GetParameter(command);
        }

        /// <summary>
        /// revision
        /// </summary>
        public int REVISION
        {
            get
            {
                // The command name REV differs from the property name.
                var command = this.CombineGetCommandStr("REV", 1);
                return this.GetParameter(command);
            }
        }


        /// <summary>
        /// AF計測 シャッタ―状態
        /// </summary>
        public int SHUTTER
        {
            get
            {
                // Uses the SH command name, which DeviceBeamCombiner also uses for its shutter
                // channels.
                var command = this.CombineGetCommandStr("SH", 1);
                return this.GetParameter(command);
            }
            set
            {
                var command = this.CombineSetCommandStr("SH", 1, value);
                this.SetParameter(command);
            }
        }
        #endregion

        /// <summary>
        /// キャッシュをリセットする
        /// </summary>
        public void ResetCached()
        {
            // Only the laser-power state is cached, so this is the whole reset; the next cached
            // write to IsAFLDLaserPowerON is sent to the device.
            this.isAFLDLaserPowerON = null;
        }
    }
}
