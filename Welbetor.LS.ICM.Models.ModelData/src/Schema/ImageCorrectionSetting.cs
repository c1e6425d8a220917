using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 画像補正の設定（AcquisitionParameter の ImageCorrectionSetting 要素）
    /// </summary>
    [Serializable]
    public class ImageCorrectionSetting : ElementsConvertible
    {
        /// <summary>
        /// ダーク値を差し引かず、補正後の画像に加算するか
        /// </summary>
        public bool IsAddingDarkValue { get; set; }

        /// <summary>
        /// 観察方法毎の補正設定
        /// </summary>
        public ImageCorrectionMethodSetting[] MethodSettings { get; set; } =
            Enum.GetValues(typeof(MethodType)).Cast<MethodType>().Select(ImageCorrectionMethodSetting.GenDefault).ToArray();

        /// <summary>
        /// 観察方法の補正設定を取得する。設定にない方法はデフォルト（補正有効）。
        /// </summary>
        public ImageCorrectionMethodSetting GetImageCorrectionMethodSetting(MethodType method)
        {
            // A null array or an unlisted method gives a fresh default, and among duplicate
            // entries the first wins. Reading a shorter MethodSettings list replaces the whole
            // array, so this covers the dropped methods.
            return MethodSettings?.FirstOrDefault(setting => setting.Method == method) ?? ImageCorrectionMethodSetting.GenDefault(method);
        }

        public static ImageCorrectionSetting GetInstance(XElement element)
        {
            var result = new ImageCorrectionSetting();
            result.SetElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// デフォルトパラメータ生成（ダーク値は差し引き、全観察方法で補正有効）
        /// </summary>
        public static ImageCorrectionSetting GenDefault()
        {
            // The initializer fills one entry per MethodType value.
            return new ImageCorrectionSetting();
        }
    }
}
