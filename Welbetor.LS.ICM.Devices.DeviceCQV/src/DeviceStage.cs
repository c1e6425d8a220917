/*
 * Drives stage axes through the "ST_" command set: position presets, MOVE and MOVE+ moves, speed,
 * sensors, COFF and teaching positions. Each move command is followed by an optional blocking
 * sleep chosen in the constructor. In cache mode, SetSpeed skips writes that repeat the last speed
 * sent to the X and Y axes. Toggling IsCachedStageSpeed clears that memory. DeviceSampleLoader
 * reads channel 0 through GetPos to decide whether the loader is open.
 */
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Welbetor.LS.ICM.Devices.DevicesCommunication;
    using Welbetor.LS.ICM.Devices.DeviceInterface;
    using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

    public class DeviceStage : MiscDeviceBase, IStage
    {
        protected override string DeviceID { get { return "ST_"; } }

        #region constructor

        /// <summary>
        /// GetSensor splits each reply item on this character and keeps the part after the first
        /// colon.
        /// </summary>
        protected static readonly char[] COLON = { ':' }; // .Split() 用のコロン区切り文字
        /// <summary>
        /// Overwritten in the constructor. Because the field is readonly, it can only change there
        /// or in this initializer.
        /// </summary>
        private readonly int waitTime = 50;
        /// <summary>
        /// Setting the property, even to the value it already has, clears both cached speeds
        /// through ResetCached.
        /// </summary>
        public bool IsCachedStageSpeed {
            get {
                return isCachedStageSpeed;
            }
            set {
                isCachedStageSpeed = value;
                ResetCached();
            }
        }
        private bool isCachedStageSpeed = false;

        /// <summary>最後に保存したステージスピード設定値</summary>
        private Dictionary<IStage_DeviceCH, int?> StageSpeedDic = new Dictionary<IStage_DeviceCH, int?>() {
            { IStage_DeviceCH.X, null },
            { IStage_DeviceCH.Y, null },
        };

        /// <summary>
        /// A wait_ms of 0 or less leaves waitAct null, so moves return as soon as the command is
        /// sent. With the default of 50, every SetMove or SetMovePlus blocks the calling thread for
        /// 50 ms after sending.
        /// </summary>
        public DeviceStage(RemoteDeviceSerial remoteDevice, int wait_ms = 50) : base(remoteDevice)
        {
            this.waitTime = wait_ms;
            if (0 < waitTime)
            {
                this.waitAct = () =>
                {
                    System.Threading.Thread.Sleep(waitTime);
                };
            }
        }

        #endregion

        #region IStage メンバ

        public IStage_Pos GetPos(int ch)
        {
            var cmd = this.CombineGetCommandStr("POS", ch);
            return (IStage_Pos)this.GetParameter(cmd);
        }

        public void SetPos(int ch, IStage_Pos param)
        {
            var cmd = this.CombineSetCommandStr("POS", ch, (int)param);
            this.SetParameter(cmd);
        }

        public List<int> GetMove(int ch)
        {
            var cmd = this.CombineGetCommandStr("MOVE", ch);
            return this.GetParameterIntList(cmd);
        }

        /// <summary>
        /// Assigned only in the constructor, and stays null when no wait is configured.
        /// </summary>
        System.Action waitAct = null;

        public void SetMove(int ch, int param)
        {
            var cmd = this.CombineSetCommandStr("MOVE", ch, param);
            this.SetParameter(cmd);
            // The sleep runs after the send, so it never delays the command itself. If
            // SetParameter throws, the sleep is skipped.
            this.waitAct?.Invoke();
        }

        public void SetMovePlus(int ch, int param)
        {
            var cmd = this.CombineSetCommandStr("MOVE+", ch, param);
            this.SetParameter(cmd);
            this.waitAct?.Invoke();
        }

        public void SetMove(int ch, int param1, int param2)
        {
            var cmd = this.CombineSetCommandStr("MOVE", ch, param1, param2);
            this.SetParameter(cmd);
            this.waitAct?.Invoke();
        }

        public void SetMovePlus(int ch, int param1, int param2)
        {
            var cmd = this.CombineSetCommandStr("MOVE+", ch, param1, param2);
            this.SetParameter(cmd);
            this.waitAct?.Invoke();
        }

        public int GetSpeed(int ch)
        {
            var cmd = this.CombineGetCommandStr("SPEED", ch);
            return this.GetParameter(cmd);
        }

        /// <summary>
        /// In cache mode, channel 0 covers both X and Y, and the command is sent if either axis is
        /// unknown or differs from param. For example, with X cached at 100 and Y null,
        /// SetSpeed(0,100) still sends. Afterwards both hold 100, and a repeat call sends nothing.
        /// A non-zero ch whose enum value is neither X nor Y makes the dictionary lookup throw.
        /// </summary>
        public void SetSpeed(int ch, int param)
        {
            if (IsCachedStageSpeed)
            {
                // キャッシュモードでは、キャッシュ内容を更新する
                List<IStage_DeviceCH> updateddeviceCHs = new List<IStage_DeviceCH>();

                if (ch == 0)
                {
                    // X,Y軸を指定した場合、2軸分のキャッシュを同時に更新する
                    updateddeviceCHs.Add(IStage_DeviceCH.X);
                    updateddeviceCHs.Add(IStage_DeviceCH.Y);
                }
                else
                {
                    updateddeviceCHs.Add((IStage_DeviceCH)ch);
                }

                if (updateddeviceCHs.Any(key => StageSpeedDic[key] == null || StageSpeedDic[key].Value != param))
                {
                    // 更新用DicのEntryの中身がNullもしくは保存されている値が送信しようとする設定値とは異なる場合のみ通信を実行する
                    foreach (IStage_DeviceCH key in updateddeviceCHs)
                    {
                        // Entries are cleared before sending, so a SetParameter exception leaves
                        // them unknown rather than stale, and the next call retries.
                        StageSpeedDic[key] = null;
                    }
                    this.SetParameter(GetSetSpeedCommandStr(ch, param));
                    foreach (IStage_DeviceCH key in updateddeviceCHs)
                    {
                        StageSpeedDic[key] = param;
                    }
                }
            }
            else
            {
                this.SetParameter(GetSetSpeedCommandStr(ch, param));
            }
        }

        /// <summary>
        /// Channel 0 repeats the speed, so ch 0 with speed 300 gives the parameters 0, 300, 300.
        /// Any other channel sends a single value.
        /// </summary>
        private string GetSetSpeedCommandStr(int ch, int param)
        {
            return ch == 0
                ? this.CombineSetCommandStr("SPEED", ch, param, param)
                : this.CombineSetCommandStr("SPEED", ch, param);
        }

        /// <summary>
        /// arg1 0 reads the first reply item and arg1 1 reads the second. The item is split on ':'
        /// and its second field is parsed. Any other arg1 returns -1, although the query has still
        /// been sent. An item with no colon, or with a non-numeric field, makes the indexing or
        /// int.Parse throw.
        /// </summary>
        public int GetSensor(int ch, int arg1)
        {
            var cmd = this.CombineGetCommandStr("SENSOR", ch);
            var resParams = this.GetParameterStringList(cmd);
            string[] hitParams;
            switch (arg1)
            {
                case 0:
                    hitParams = resParams[0].Split(COLON);
                    break;
                case 1:
                    hitParams = resParams[1].Split(COLON);
                    break;
                default:
                    hitParams = new string[2] { "", "-1" };
                    break;
            }
           
            return int.Parse(hitParams[1]);
        }

        public int GetCoff(int ch)
        {
            var cmd = this.CombineGetCommandStr("COFF", ch);
            return this.GetParameter(cmd);
        }

        public void SetCoff(int ch, int param)
        {
            var cmd = this.CombineSetCommandStr("COFF", ch, param);
            this.SetParameter(cmd);
        }

        public List<int> GetTeachingPos(int ch, int param)
        {
            var cmd = this.CombineGetCommandStr("TEACHPOS", ch, param);
            return this.GetParameterIntList(cmd);
        }

        public void SetTeachingPos(int ch, int param)
        {
            var cmd = this.CombineSetCommandStr("TEACHPOS", ch, param);
            this.SetParameter(cmd);
        }
        #endregion
        #region IStage メンバ


        /// <summary>
        /// Both arguments are ignored. The result is the first value of teaching position 12 read
        /// from channel 1, then from channel 2, using one query each.
        /// </summary>
        public List<int> GetMaintenancePos_pulse(int stageCenterX_pulse, int stageCenterY_pulse)
        {
            return new List<int>() {
                this.GetTeachingPos(1, 12)[0],
                this.GetTeachingPos(2, 12)[0],
            };
        }
        /// <summary>
        /// After this, the next cached SetSpeed on either axis always sends.
        /// </summary>
        public void ResetCached()
        {
            StageSpeedDic[IStage_DeviceCH.X] = null;
            StageSpeedDic[IStage_DeviceCH.Y] = null;
        }
        #endregion
    }
}
