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
    }
}
