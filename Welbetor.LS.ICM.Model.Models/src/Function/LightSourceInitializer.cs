/*
 * Brings every light source in LightSourceList to an off state. Each laser entry has its type read
 * through DeviceUtility and then gets its shutter, intensity and power commands through
 * DeviceBeam. Each lamp entry gets its power and intensity zeroed through DeviceBF. The driver
 * properties a given list needs must be assigned before InitializeAllLightSource is called.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models.Function
{
    /// <summary>
    /// 光源の初期化（透過光，明視野，落射蛍光の3つを初期化させる）
    /// </summary>
    public class LightSourceInitializer
    {
        #region Property

        /// <summary>
        /// 透過光を含んだ装置機器のドライバ
        /// </summary>
        public IUtility DeviceUtility { get; set; }

        /// <summary>
        /// ビーム選択スリットのドライバ
        /// </summary>
        public IBeam DeviceBeam { get; set; }

        /// <summary>
        /// ランプ輝点補正を考慮した明視野のドライバ
        /// </summary>
        public IBrightField DeviceBF { get; set; }

        /// <summary>
        /// 光源の制限リスト
        /// </summary>
        private LightSourceList lightSourceList;

        /// <summary>
        /// 光源の制限リスト
        /// </summary>
        public LightSourceList LightSourceList
        {
            // Plain backing field with no change notification, so bindings do not see later
            // assignments.
            get { return lightSourceList; }
            set { lightSourceList = value; }
        }

        /// <summary>
        /// レーザーパワー増強が可能なレーザーか
        /// </summary>
        public bool HasLaserEnhancement { get; set; }

        /// <summary>
        /// 初期化オプションが有効か
        /// </summary>
        public bool IsStart { get; set; }
        #endregion

        /// <summary>
        /// 全光源の初期化：シャッタを閉じ強度0にする。IsStartならレーザー電源をON(2)、そうでなければOFF
        /// （レガシーレーザーは露光ごとに電源を切り替えるのでOFFのまま）。未搭載のレーザーは飛ばす。
        /// </summary>
        public void InitializeAllLightSource()
        {
            // A null list returns at once, which also skips the laser enhancement reset at the
            // end.
            if (this.LightSourceList == null)
            {
                return;
            }

            foreach (ILightSource lightSource in this.LightSourceList)
            {
                // Entries that are neither Laser nor Lamp are left untouched.
                if (lightSource is Laser)
                {
                    // 落射蛍光（レーザー）
                    int index = lightSource.LightSourceIndex;
                    int laserType = this.DeviceUtility.GetLaserType(index);
                    if (this.DeviceUtility.IsLaserNone(laserType))
                    {
                        // The skip comes before any DeviceBeam call, so empty laser slots receive
                        // no commands at all.
                        continue;
                    }
                    this.DeviceBeam.SetSH(index, 0);
                    this.DeviceBeam.SetIntensity(index, 0);
                    // For example, IsStart with a legacy laser falls to the else branch, and that
                    // laser's power stays unchanged when CanSetPowerOFF is false.
                    if (this.IsStart && !this.DeviceUtility.IsLegacyTypeLaser(laserType))
                    {
                        this.DeviceBeam.SetPower(index, 2);
                    }
                    else if (this.DeviceBeam.CanSetPowerOFF())
                    {
                        this.DeviceBeam.SetPower(index, 0);
                    }
                }
                else if (lightSource is Lamp)
                {
                    // 明視野（透過光ランプ）
                    this.DeviceBF.SetPower(0);
                    // These calls take no index, so several Lamp entries just repeat the same
                    // commands.
                    this.DeviceBF.SetIntensity(0);
                }
            }

            // Runs once after the loop, whether or not any laser was skipped.
            if (this.HasLaserEnhancement)
            {
                this.DeviceBeam.SetLaserEnhancement(0);
            }
        }
    }
}
