/*
 * Describes one Z stack as a range in micrometres, a slice count and the absolute height of its
 * bottom, and derives top, centre and step height from these. GetInstance and GetElement carry the
 * three stored values to and from an XML element. GenDefault gives a 20 µm single-slice stack at
 * zero height.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 個別のZ計測の設定を示すクラスです。
    /// </summary>
    [Serializable]
    public class ZSetting : ICloneable
    {
        #region フィールド

        decimal range;
        int slices;
        decimal bottomAbs_um;

        #endregion

        #region プロパティー

        /// <summary>
        /// Z計測範囲を取得または設定します。単位[μm]
        /// </summary>
        public decimal Range
        {
            get { return range; }
            set { range = value; }
        }

        /// <summary>
        /// スライス数
        /// </summary>
        public int Slices
        {
            get { return slices; }
            set { slices = value; }
        }

        /// <summary>
        /// 測定最底部のステージ表面からの絶対高
        /// </summary>
        public decimal BottomAbs_um
        {
            get { return bottomAbs_um; }
            set { bottomAbs_um = value; }
        }

        /// <summary>
        /// Range値と同値です。予約されているプロパティー
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public decimal TopRel_um
        {
            // Relative positions are measured from the stack bottom, so the top equals the range
            // and the bottom is zero.
            get { return this.Range; }
        }

        /// <summary>
        /// Rangeの半分
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public decimal CenterRel_um
        {
            get { return this.Range / 2; }
        }

        /// <summary>
        /// 常に0
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public decimal BottomRel_um
        {
            get { return decimal.Zero; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public decimal TopAbs_um
        {
            // Example: Range 20 and BottomAbs_um 100 give TopAbs_um 120, CenterAbs_um 110 and
            // CenterRel_um 10.
            get { return this.Range + this.BottomAbs_um; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public decimal CenterAbs_um
        {
            get { return this.Range / 2 + this.BottomAbs_um; }
        }

        /// <summary>
        /// Sliceステップの高さ
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public decimal StepHeight_um
        {
            // Derived on every read from the current Range and Slices by StepHeightCalculator, so
            // it is not stored or written to XML.
            get { return 
                    StepHeightCalculator.CalcStepHeight_um(this.Range, this.Slices);
            }
        }

        public override string ToString()
        {
            // Range is formatted with at most two decimals, so Slices 3 and Range 12.5 give "3,
            // 12.5[μm], " followed by the full type name.
            return this.Slices.ToString() + ", "
                + this.Range.ToString("0.##") + "[μm], " + base.ToString();
        }
        #endregion


        /// <summary>
        /// XML上での要素名を示します。
        /// </summary>
        public const string Element_Name = "ZSetting";


        #region インスタンスロジック

        public static ZSetting GetInstance(XElement element)
        {
            ZSetting result = new ZSetting();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement()
        {
            //例：
            //<ZSetting Range="20" Slices="1" BottomAbs_um="0" />

            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "Range", this.Range);
            element.SetAttributeValue(ns + "Slices", this.Slices);
            element.SetAttributeValue(ns + "BottomAbs_um", this.BottomAbs_um);

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All three attributes are required; the non-nullable casts throw when any is missing.
            Range = (decimal)element.Attribute(ns + "Range");
            Slices = (int)element.Attribute(ns + "Slices");
            BottomAbs_um = (decimal)element.Attribute(ns + "BottomAbs_um");
        }

        #endregion

        public static ZSetting GenDefault()
        {
            return new ZSetting()
            {
                Range = 20,
                Slices = 1,
                BottomAbs_um = decimal.Zero
            };
        }

        #region ICloneable メンバー

        public object Clone()
        {
            // Every field is a value type, so a memberwise copy is independent of the original.
            return this.MemberwiseClone();
        }

        #endregion ICloneable メンバー
    }
}
