using System;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// Beam Combiner Unit 装置クラス
    /// </summary>
    public class DeviceBeamCombiner : MiscDeviceBase, IBeam
    {
        /// <summary>
        /// 装置ID
        /// </summary>
        protected override string DeviceID
        {
            // Prefix that identifies the beam combiner in every command.
            get { return "BC_"; }
        }

        #region " Constructors and Destructors "
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="remoteDevice">RD-232</param>
        public DeviceBeamCombiner(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {

        }
        #endregion

        /// <summary>
        /// LDシャッターの状態を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>LDシャッターの状態</returns>
        public int GetSH(int ch)
        {
            // Reads the shutter of the given channel.
            var command = this.CombineGetCommandStr("SH", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// LDシャッターの状態を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">LDシャッターの状態</param>
        public void SetSH(int ch, int param)
        {
            return;
        }
        
        public float GetSHDelay(int ch)
        {
            throw new NotSupportedException();
        }

        public void SetSHDelay(int ch, float param)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// LDカレント出力状態を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>0:OFF、1:ON</returns>
        public int GetPower(int ch)
        {
            // ch is ignored, so every channel reports the single POWER state of channel 1.
            return this.GetMainPower();
        }

        /// <summary>
        /// LDカレント出力状態を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">出力設定</param>
        public void SetPower(int ch, int param)
        {
            // Because CanSetPowerOFF always returns false, a request of 0 never reaches the
            // device. Only non-zero values are sent, and they always go to channel 1.
            if(param == 0 && !this.CanSetPowerOFF())
            {
                return;
            }
            this.SetMainPower(param);
        }

        /// <summary>
        /// LD Voltage を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>Intensity.の値</returns>
        public float GetIntensity(int ch)
        {
            var command = this.CombineGetCommandStr("INTENSITY", ch);
            return this.GetParameterFloat(command);
        }

        /// <summary>
        /// LD Voltage を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">Intensity.の値</param>
        public void SetIntensity(int ch, float param)
        {
            string command;
            // Any positive value turns the channel on; zero or a negative value turns it off.
            if (param > 0)
            {
                // Intensity is set before the shutter opens, so light first leaves at the new
                // level.
                command = this.CombineSetCommandStr("INTENSITY", ch, param);
                this.SetParameter(command);
                command = this.CombineSetCommandStr("SH", ch, 1);
                // If the channel is not already emitting, the start time is taken just before the
                // open command is sent. If SetParameter throws, the channel still counts as emitting.
                if (Provider.Current.LaserStartTimeDic[ch] == DateTime.MinValue)
                {
                    Provider.Current.LaserStartTimeDic[ch] = DateTime.Now;
                }
                this.SetParameter(command);
            }
            else
            {
                // When turning off, the shutter closes before the intensity changes.
                command = this.CombineSetCommandStr("SH", ch, 0);
                // DateTime.MinValue marks a channel that is not emitting. The check stops a second
                // off call from adding time twice. The dictionaries are indexed by ch, so a
                // channel missing from them throws.
                if (Provider.Current.LaserStartTimeDic[ch] != DateTime.MinValue)
                {
                    // Adds the elapsed time in whole milliseconds. For example, a start at
                    // 10:00:00.000 and an off at 10:00:02.500 adds 2500.
                    Provider.Current.LaserTotalEmissionTimeDic[ch] += (long)(DateTime.Now - Provider.Current.LaserStartTimeDic[ch]).TotalMilliseconds;
                    // Resets the marker so the next off call adds nothing until the channel is
                    // turned on again.
                    Provider.Current.LaserStartTimeDic[ch] = DateTime.MinValue;
                }
                this.SetParameter(command);
                // A zero or negative param is still sent as the new intensity after the shutter
                // has closed.
                command = this.CombineSetCommandStr("INTENSITY", ch, param);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// BC送光量 モニタ電流値[0.01μA]を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>モニタ電流値</returns>
        public int GetMonitor(int ch)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// BC送光量25mW品/250mW品種別を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>0=25mW品 1=250mW品</returns>
        public int GetISValid(int ch)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// LD波長取得
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>LD波長</returns>
        public int GetWlength(int ch)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 光量検出器原点状態を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        public int GetPos(int ch)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 光量検出器の摘出位置を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">パラメータ</param>
        public void SetPos(int ch, float param)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 光量検出器位置決め状態を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        public int GetMove(int ch)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 光量検出器駆動位置を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">パラメータ</param>
        public void SetMove(int ch, int param)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 光量検出器駆動位置(相対値)を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">パラメータ</param>
        public void SetMovePlus(int ch, int param)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 光量検出器種別を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        public int GetSensor(int ch)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 光量検出器補正係数を取得します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>補正係数</returns>
        public int GetCoff(int ch)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 光量検出器補正係数を設定します
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">補正係数</param>
        public void SetCoff(int ch, int param)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// インターロック状態を取得します
        /// </summary>
        /// <returns>0:電源OFF、1:解除、2:動作中</returns>
        public int GetInterLock()
        {
            // The interlock is read on channel 1 only.
            var command = this.CombineGetCommandStr("INTERLOCK", 1);
            return this.GetParameter(command);
        }

        /// <summary>
        /// レーザー種別 設定を行います
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">レーザー種別 設定値</param>
        public void SetLaserType(int ch, int param)
        {
            var command = this.CombineSetCommandStr("LASERTYPE", ch, param);
            this.SetParameter(command);
        }

        /// <summary>
        /// レーザー種別 読込を行います
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>レーザー種別 読込値</returns>
        public int GetLaserType(int ch)
        {
            var command = this.CombineGetCommandStr("LASERTYPE", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// レーザーシリアルナンバーの設定を行います
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">レーザーシリアルナンバー 設定値</param>
        public void SetLaserSn(int ch, string param)
        {
            // The serial number is sent as text, so the string overload of CombineSetCommandStr is
            // used.
            var command = this.CombineSetCommandStr("LASERSN", ch, param);
            this.SetParameter(command);
        }

        /// <summary>
        /// レーザーシリアルナンバーの読込を行います
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>レーザーシリアルナンバー 読込値</returns>
        public string GetLaserSn(int ch)
        {
            var command = this.CombineGetCommandStr("LASERSN", ch);
            return this.GetParameterString(command);
        }

        /// <summary>
        /// LDスレショルドHの設定を行います
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">LDスレショルドH 設定値</param>
        public void SetLaserThreshH(int ch, int param)
        {
            var command = this.CombineSetCommandStr("LASERTHRESHH", ch, param);
            this.SetParameter(command);
        }

        /// <summary>
        /// LDスレショルドH読込を行います
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>LDスレショルドH 読込値</returns>
        public int GetLaserThreshH(int ch)
        {
            var command = this.CombineGetCommandStr("LASERTHRESHH", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// LDスレショルドLの設定を行います
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="param">LDスレショルドL 設定値</param>
        public void SetLaserThreshL(int ch, int param)
        {
            var command = this.CombineSetCommandStr("LASERTHRESHL", ch, param);
            this.SetParameter(command);
        }

        /// <summary>
        /// LDスレショルドLの読込を行います
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <returns>LDスレショルドL 読込値</returns>
        public int GetLaserThreshL(int ch)
        {
            var command = this.CombineGetCommandStr("LASERTHRESHL", ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// LDカレント出力状態を取得します
        /// </summary>
        /// <returns>0:OFF、1:ON</returns>
        private int GetMainPower()
        {
            var command = this.CombineGetCommandStr("POWER", 1);
            return this.GetParameter(command);
        }

        /// <summary>
        /// LDカレント出力状態を設定します
        /// </summary>
        /// <param name="param">出力設定</param>
        private void SetMainPower(int param)
        {
            var command = this.CombineSetCommandStr("POWER", 1, param);
            this.SetParameter(command);
        }

        /// <summary>
        /// RemoteIOの LD_PW_ON信号をlowにするのをやめたため、常にfalseを返す
        /// </summary>
        public bool CanSetPowerOFF()
        {
            // SetPower relies on this value to drop every power-off request.
            return false;
        }

        /// <summary>
        /// アラーム状態と、安定状態を取得します。
        /// </summary>
        /// <param name="ch">チャネル番号</param>
        /// <param name="isAlarm">アラーム状態。true: ALARM:1。false: それ以外。</param>
        /// <param name="isStable">安定状態。true: STABLE:1。false: それ以外。</param>
        public void Check(int ch, ref bool isAlarm, ref bool isStable)
        {
            // The reply must have at least two entries, in the order alarm then stable. A shorter
            // reply throws.
            var command = this.CombineGetCommandStr("CHECK", ch);
            var response = this.GetParameterStringList(command);
            // Exact string match, so any other text, including extra spacing, reads as false.
            isAlarm = response[0] == "ALARM:1" ? true : false;
            isStable = response[1] == "STABLE:1" ? true : false;
        }

        /// <summary>
        /// 出射レーザ光強度の向上を指示します。
        /// </summary>
        /// <param name="param">1:通常値の16%増</param>
        public void SetLaserEnhancement(int param)
        {
            // Always targets channel 1. Per the summary, 1 means a 16% increase over the normal
            // value.
            var command = this.CombineSetCommandStr("ENHANCELASER", 1, param);
            this.SetParameter(command);
        }
    }
}
