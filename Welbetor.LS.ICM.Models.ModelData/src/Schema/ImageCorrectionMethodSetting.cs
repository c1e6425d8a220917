using System;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 観察方法毎の画像補正設定（ImageCorrectionSetting の MethodSettings 要素）
    /// </summary>
    [Serializable]
    public class ImageCorrectionMethodSetting : ElementsConvertible
    {
        /// <summary>
        /// 観察方法
        /// </summary>
        public MethodType Method { get; set; }

        /// <summary>
        /// シェーディング補正を行うか
        /// </summary>
        public bool IsEnableShading { get; set; } = true;

        /// <summary>
        /// 歪曲収差（色収差）補正を行うか
        /// </summary>
        public bool IsEnableChromaticAberration { get; set; } = true;

        /// <summary>
        /// デフォルトパラメータ生成（補正はどちらも有効）
        /// </summary>
        public static ImageCorrectionMethodSetting GenDefault(MethodType method)
        {
            return new ImageCorrectionMethodSetting() { Method = method };
        }
    }
}
