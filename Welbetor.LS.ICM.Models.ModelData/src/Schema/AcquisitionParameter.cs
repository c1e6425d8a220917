using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 画像取得の設定（SystemSettingの AcquisitionParameter 要素）
    /// </summary>
    [Serializable]
    public class AcquisitionParameter : ElementsConvertible
    {
        /// <summary>
        /// 画像補正の設定
        /// </summary>
        public ImageCorrectionSetting ImageCorrectionSetting { get; set; } = ImageCorrectionSetting.GenDefault();

        /// <summary>
        /// 最小取得時間の設定
        /// </summary>
        public MinImagingTimeParameter MinImagingTimeParameter { get; set; } = MinImagingTimeParameter.GenDefault();

        public static AcquisitionParameter GetInstance(XElement element)
        {
            // Starts from the GenDefault values of both settings before the element is read in the
            // schema namespace.
            var result = new AcquisitionParameter();
            result.SetElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public static AcquisitionParameter GenDefault()
        {
            // Same values as the property initializers.
            return new AcquisitionParameter();
        }
    }
}
