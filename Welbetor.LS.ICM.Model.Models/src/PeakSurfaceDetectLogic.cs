/*
 * Holds the settings that select a surface detection strategy; AFSurfaceDetectionProcess reads the
 * target surface and the peak detection mode. Clone makes a shallow copy through MemberwiseClone,
 * and ToString lists all five settings.
 */
using System;

using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// ピーク捕捉ロジック
    /// </summary>
    public class PeakSurfaceDetectLogic : ICloneable
    {
        public ESampleKindAs Sample { get; set; }
        public ImmersionType LensImmersion { get; set; }
        public ESurface Surface { get; set; }

        /// <summary>
        /// 上面下面の両方を探す場合は２にするフラグ
        /// </summary>
        public int PeakN { get; set; }

        public EPeakDetectionMode PeakDetectionMode { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("Surface:{0}, PeakN:{1}, PeakDetectionMode:{2}, LensImmersion:{3}, Sample:{4}", Surface, PeakN, PeakDetectionMode, LensImmersion, Sample);
        }
    }
}
