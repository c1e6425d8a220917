/*
 * Holds the peak-cut and abnormal-value correction settings, converts them to and from one XML
 * element, and decides for a given objective magnification whether the peak-cut filter applies.
 * GetInstance starts from GenDefault, then SetValuesFromXElement overwrites every property from
 * attributes in the ICMSchemaUtil namespace. GetElement writes the same six attributes back, so
 * the attribute names in the two methods must stay identical for a save and reload to round-trip.
 */
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 異常値フィルター設定
    /// </summary>
    public class AbnormalValueFilterParameter
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "AbnormalValueFilterParameter";

        /// <summary>
        /// ピークカットフィルタの有効/無効
        /// </summary>
        public bool IsPeakCutFilterEnabled
        {
            get { return isPeakCutFilterEnabled; }
            set { isPeakCutFilterEnabled = value; }
        }

        /// <summary>
        /// IgnoreThreshold has no backing field, so it starts at 0 for a constructor-made instance;
        /// it is saved and loaded like the other properties.
        /// </summary>
        public int IgnoreThreshold { get; set; }

        /// <summary>
        /// 異常値を判断するのに必要な標準偏差のレベル（単位：σ）
        /// </summary>
        public decimal SigmaLevel
        {
            get { return sigmaLevel; }
            set { sigmaLevel = value; }
        }

        /// <summary>
        /// ピークカットフィルタの有効/無効を判定する基準となる対物レンズの倍率。
        /// 指定した倍率未満の場合のみ、ピークカットフィルタが有効となる。
        /// </summary>
        public decimal MinDisableLensMagnification
        {
            get { return minDisableLensMagnification; }
            set { minDisableLensMagnification = value; }
        }

        /// <summary>
        /// 異常値補正マスク設定の画像ファイル名
        /// </summary>
        public string MaskFileName
        {
            get { return maskFileName; }
            set { maskFileName = value; }
        }

        /// <summary>
        /// 異常値補正マップの画像ファイル名
        /// </summary>
        public string CorrectionFileName
        {
            get { return correctionFileName; }
            set { correctionFileName = value; }
        }

        /// <summary>
        /// ピークカットフィルタが有効か判定します
        /// </summary>
        /// <param name="mag">対物レンズの倍率</param>
        public bool IsCurrentLensPeakCutFilterEnabled(decimal mag)
        {
            // Both conditions must hold: the switch must be on and the magnification must be
            // strictly below MinDisableLensMagnification. With the default threshold of 10, a 4x
            // lens gives true and a 10x lens gives false. With the switch off, the result is false
            // for any lens.
            bool ret = false;

            if (this.IsPeakCutFilterEnabled == true)
            {
                if (mag < this.MinDisableLensMagnification)
                {
                    ret = true;
                }
            }

            return ret;
        }

        #region インスタンス取得・保存用

        /// <summary>
        /// The GenDefault values are only a starting point. SetValuesFromXElement assigns every
        /// property unconditionally, so none of those defaults survives a successful read.
        /// </summary>
        public static AbnormalValueFilterParameter GetInstance(XElement element)
        {
            var ret = GenDefault();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return ret;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // SetAttributeValue removes an attribute whose value is null, so a null MaskFileName
            // or CorrectionFileName is not written and reads back as null.
            element.SetAttributeValue(ns + "IsPeakCutFilterEnabled", this.IsPeakCutFilterEnabled);
            element.SetAttributeValue(ns + "IgnoreThreshold", this.IgnoreThreshold);
            element.SetAttributeValue(ns + "SigmaLevel", this.SigmaLevel);
            element.SetAttributeValue(ns + "MinDisableLensMagnification", this.MinDisableLensMagnification);
            element.SetAttributeValue(ns + "MaskFileName", this.MaskFileName);
            element.SetAttributeValue(ns + "CorrectionFileName", this.CorrectionFileName);

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The bool, int and decimal conversions throw when the attribute is missing, so those
            // four attributes are required. The string conversions return null instead, which
            // replaces the default file names.
            this.IsPeakCutFilterEnabled = (bool)element.Attribute(ns + "IsPeakCutFilterEnabled");
            this.IgnoreThreshold = (int)element.Attribute(ns + "IgnoreThreshold");
            this.SigmaLevel = (decimal)element.Attribute(ns + "SigmaLevel");
            this.MinDisableLensMagnification = (decimal)element.Attribute(ns + "MinDisableLensMagnification");
            this.MaskFileName = (string)element.Attribute(ns + "MaskFileName");
            this.CorrectionFileName = (string)element.Attribute(ns + "CorrectionFileName");
        }

        /// <summary>
        /// 標準データ生成
        /// </summary>
        public static AbnormalValueFilterParameter GenDefault()
        {
            return new AbnormalValueFilterParameter()
            {
                IsPeakCutFilterEnabled = true,
                IgnoreThreshold = 0,
                SigmaLevel = 3,
                MinDisableLensMagnification = 10,
                MaskFileName = "Stage3_1_Binalized DSMS.tif",
                CorrectionFileName = "Stage3_6_Y Spline Gaussian DSMS.tif"
            };
        }

        /// <summary>
        /// For constructor-made instances these initializers give the same values as GenDefault,
        /// except the file names, which start empty rather than with the default image names.
        /// </summary>
        private bool isPeakCutFilterEnabled = true;
        private decimal sigmaLevel = 3;
        private decimal minDisableLensMagnification = 10;
        private string maskFileName = string.Empty;
        private string correctionFileName = string.Empty;

        #endregion
    }
}
