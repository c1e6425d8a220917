/*
 * Drives the filter wheel. The position, speed, sensor and motor-coefficient commands each take
 * the channel enum cast to its number. When IsCachedFilterWheelPosition is on, position writes go
 * through a local cache that remembers the last position sent for CH1 and CH2 and skips writes
 * that would not change it. The BFW channel stands for both, so its writes update both entries.
 * Changing the flag or calling ResetCached empties the cache so that the next write is sent; reads
 * never consult the cache.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
    /// <summary>
    /// フィルタホイール 装置クラス
    /// </summary>
    public class DeviceFWExtended : MiscDeviceBase, IFilterWheelExtended
    {
        #region " Private Parameters "
        /// <summary> フィルタホイール位置決め状態 </summary>
        bool isCachedFilterWheelPosition;

        /// <summary> 各チャネルのフィルタホイール位置決め状態 </summary>
        private Dictionary<IFilterWheelCH, int?> FilterWheelPositionDic = new Dictionary<IFilterWheelCH, int?>
        {
            { IFilterWheelCH.CH1, null },
            { IFilterWheelCH.CH2, null }
        };
        #endregion

        #region " Public Parameters "
        /// <summary>
        /// 装置ID
        /// </summary>
        protected override string DeviceID
        {
            get { return "FW_"; }
        }

        /// <summary> フィルタホイール位置決め状態キャッシュフラグ </summary>
        public bool IsCachedFilterWheelPosition
        {
            get => isCachedFilterWheelPosition;
            set
            {
                this.isCachedFilterWheelPosition = value;
                // Any assignment clears both entries, so positions remembered before caching was
                // turned off cannot cause a skipped write after it is turned back on.
                ResetCached();
            }
        }
        #endregion

        #region " Constructors and Destructors "
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="remoteDevice">RD-232</param>
        public DeviceFWExtended(RemoteDeviceSerial remoteDevice)
            : base(remoteDevice)
        {

        }
        #endregion

        #region " IFilterWheel Methods "
        /// <summary>
        /// Filter wheel位置決め状態を取得します
        /// </summary>
        /// <param name="ch">チャネル番号。0=BFW_CH1 1=BFW_CH2 2=IFW_CH1 3=IFW_CH2</param>
        /// <returns>フィルター番号。1～8、255=空き、127=不明</returns>
        public int GetPos(IFilterWheelCH ch)
        {
            // Reads the device each time; the cached positions are neither consulted nor updated
            // here.
            var command = this.CombineGetCommandStr("POS", (int)ch);
            return this.GetParameter(command);
        }

        /// <summary>
        /// Filter wheel位置決め状態を設定します
        /// </summary>
        /// <param name="ch">チャネル番号。0=BFW_CH1 1=BFW_CH2 2=IFW_CH1 3=IFW_CH2</param>
        /// <param name="param">フィルター番号。1～8</param>
        public void SetPos(IFilterWheelCH ch, int param)
        {
            if (this.IsCachedFilterWheelPosition)
            {
                // BFWのみ同じ位置にしなければならない
                List<IFilterWheelCH> targetKeyList = new List<IFilterWheelCH>();
                // BFW covers both cached channels, so the skip test and the update apply to CH1
                // and CH2 together. If CH1 holds 3 and CH2 holds 5, SetPos(BFW, 3) is still sent
                // because CH2 differs.
                if (ch == IFilterWheelCH.BFW)
                {
                    targetKeyList.Add(IFilterWheelCH.CH1);
                    targetKeyList.Add(IFilterWheelCH.CH2);
                }
                else
                {
                    // Any other channel is looked up directly in the dictionary, which only has
                    // keys for CH1 and CH2.
                    targetKeyList.Add(ch);
                }

                // The write is sent when any target entry is unknown or holds a different
                // position; it is skipped only when all entries already equal param.
                if (targetKeyList.Any(key=>!this.FilterWheelPositionDic[key].HasValue
                                   || this.FilterWheelPositionDic[key].Value != param))
                {
                    foreach (var key in targetKeyList)
                    {
                        // The entries are cleared before sending so that, if SetParameter throws,
                        // the positions stay unknown and the next call is sent.
                        this.FilterWheelPositionDic[key] = null;
                    }
                    var command = this.CombineSetCommandStr("POS", (int)ch, param);
                    this.SetParameter(command);
                    foreach (var key in targetKeyList)
                    {
                        // Only after the send has returned do all target entries take the new
                        // position.
                        this.FilterWheelPositionDic[key] = param;
                    }
                }
            }
            else
            {
                // With caching off, every write is sent and the dictionary is left untouched.
                var command = this.CombineSetCommandStr("POS", (int)ch, param);
                this.SetParameter(command);
            }
        }

        /// <summary>
        /// フィルタホイール駆動速度を取得します
        /// </summary>
        /// <param name="ch">チャネル番号。0=BFW_CH1 1=BFW_CH2 2=IFW_CH1 3=IFW_CH2</param>
        /// <returns>高速=0、通常=1、低速=2</returns>
        public MotorSpeed GetSpeed(IFilterWheelCH ch)
        {
            var command = this.CombineGetCommandStr("SPEED", (int)ch);
            // The reply is cast straight to MotorSpeed without checking that it names a defined
            // member.
            return (MotorSpeed)this.GetParameter(command);
        }

        /// <summary>
        /// フィルタホイール駆動速度を設定します
        /// </summary>
        /// <param name="ch">チャネル番号。0=BFW_CH1 1=BFW_CH2 2=IFW_CH1 3=IFW_CH2</param>
        /// <param name="speed">高速=0、通常=1、低速=2</param>
        public void SetSpeed(IFilterWheelCH ch, MotorSpeed speed)
        {
            var command = this.CombineSetCommandStr("SPEED", (int)ch, (int)speed);
            this.SetParameter(command);
        }

        /// <summary>
        /// Filter wheel検出器状態を取得します
        /// </summary>
        /// <param name="ch">チャネル番号。0=BFW_CH1 1=BFW_CH2 2=IFW_CH1 3=IFW_CH2</param>
        /// <returns>DOG: [1:反応 0:無反応] HOME: [1:反応 0:無反応] Arm: [1:上がる 0:下がる]</returns>
        public List<string> GetSensor(IFilterWheelCH ch)
        {
            var command = this.CombineGetCommandStr("SENSOR", (int)ch);
            // The sensor strings are returned as the device sends them; parsing is left to the
            // caller.
            return this.GetParameterStringList(command);
        }

        /// <summary>
        /// フィルタホイールモータ補正係数を取得します
        /// </summary>
        /// <param name="ch">チャネル番号。0=BFW_CH1 1=BFW_CH2 2=IFW_CH1 3=IFW_CH2</param>
        /// <returns>無効=0、有効=1</returns>
        public MotorCoff GetCoff(IFilterWheelCH ch)
        {
            var command = this.CombineGetCommandStr("COFF", (int)ch);
            return (MotorCoff)this.GetParameter(command);
        }

        /// <summary>
        /// フィルタホイールモータ補正係数を設定します
        /// </summary>
        /// <param name="ch">チャネル番号。0=BFW_CH1 1=BFW_CH2 2=IFW_CH1 3=IFW_CH2</param>
        /// <param name="param">無効=0、有効=1</param>
        public void SetCoff(IFilterWheelCH ch, MotorCoff param)
        {
            var command = this.CombineSetCommandStr("COFF", (int)ch, (int)param);
            this.SetParameter(command);
        }

        /// <summary>
        /// キャッシュをリセットする
        /// </summary>
        public void ResetCached()
        {
            // Both entries are set to null rather than removed, so later lookups by CH1 and CH2
            // still find a key.
            this.FilterWheelPositionDic[IFilterWheelCH.CH1] = null;
            this.FilterWheelPositionDic[IFilterWheelCH.CH2] = null;
        }
        #endregion
    }
}
