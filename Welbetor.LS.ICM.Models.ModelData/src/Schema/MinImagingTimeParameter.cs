using System;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 最小取得時間（画像転送間隔の下限）の設定（AcquisitionParameter の MinImagingTimeParameter 要素）
    /// </summary>
    [Serializable]
    public class MinImagingTimeParameter : ElementsConvertible
    {
        /// <summary>
        /// 1チャンネルの最小取得時間[ms]。0以下なら待たない
        /// </summary>
        public int MinImagingTime { get; set; }

        /// <summary>
        /// 取得画像サイズ（ビニング）に比例して最小取得時間を短縮するか
        /// </summary>
        public bool IsEnableImageSize { get; set; }

        /// <summary>
        /// 2チャンネル目以降に最小取得時間に掛ける割合
        /// </summary>
        public decimal ImageCountRatio { get; set; } = 1.0m;

        /// <summary>
        /// デフォルトパラメータ生成（待ちなし）
        /// </summary>
        public static MinImagingTimeParameter GenDefault()
        {
            return new MinImagingTimeParameter();
        }
    }
}
