/*
 * Describes a Z acquisition range by its length, slice count and absolute bottom position in
 * micrometres, and derives the other positions from those three values. Relative positions are
 * measured from the bottom, so the relative bottom is always 0; absolute positions add
 * BottomAbs_um. Only Range, Slices and BottomAbs_um are written to XML. The derived properties are
 * XmlIgnore and are recomputed on every read, so they always follow the stored values.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable()]
    public class ZSetting : ICloneable
    {
        #region X書き込みのためのメンバ
        public  const string Element_Name = "ZSetting";
        #endregion

        /// <summary>
        /// 取得Z範囲
        /// </summary>
        private decimal range;

        /// <summary>
        /// 取得スライス数
        /// </summary>
        private int slices;

        /// <summary>
        /// 取得開始絶対位置[μm]
        /// </summary>
        private decimal bottomAbs_um;

        #region プロパティ
        /// <summary>
        /// 取得Z範囲
        /// </summary>
        public decimal Range
        {
            set { this.range = value; }
            get { return this.range; }
        }

        /// <summary>
        /// 取得スライス数
        /// </summary>
        public int Slices
        {
            set { this.slices = value; }
            get { return this.slices; }
        }

        /// <summary>
        /// 取得開始絶対位置[μm]
        /// </summary>
        public decimal BottomAbs_um
        {
            set { this.bottomAbs_um = value; }
            get { return this.bottomAbs_um; }
        }

        /// <summary>
        /// 取得終了相対位置
        /// </summary>
        [XmlIgnore]
        public decimal TopRel_um
        {
            // The relative top equals Range because the relative bottom is fixed at 0; the
            // relative centre is half of it.
            get
            {
                return this.Range;
            }
        }

        /// <summary>
        /// 取得中心相対位置
        /// </summary>
        [XmlIgnore]
        public decimal CenterRel_um
        {
            get
            {
                return this.Range / 2;
            }
        }

        /// <summary>
        /// 取得開始相対位置
        /// </summary>
        [XmlIgnore]
        public decimal BottomRel_um
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 取得終了絶対位置
        /// </summary>
        [XmlIgnore]
        public decimal TopAbs_um
        {
            // Example: Range 20 and BottomAbs_um 100 give TopAbs_um 120 and CenterAbs_um 110.
            get
            {
                return this.Range + this.BottomAbs_um;
            }
        }

        /// <summary>
        /// 取得中心絶対位置
        /// </summary>
        [XmlIgnore]
        public decimal CenterAbs_um
        {
            get
            {
                return (this.Range / 2) + this.BottomAbs_um;
            }
        }

        /// <summary>
        /// ステップ間隔[μm]
        /// </summary>
        [XmlIgnore]
        public decimal StepHeight_um
        {
            // Passes the raw range and slice count to StepHeightCalculator on each read, so the
            // step follows any change to either value.
            get { return StepHeightCalculator.CalcStepHeight_um(range, slices); }
        }
        #endregion

        #region publicメソッド
        /// <summary>
        /// Range is shown with at most two decimals, so Slices 1 and Range 20 give "1, 20[μm], "
        /// followed by object.ToString(), which is the full type name.
        /// </summary>
        public override string ToString()
        {
            return this.Slices.ToString() + ", " + this.Range.ToString("0.##") + "[μm], " + base.ToString();
        }

        public static ZSetting GetInstance(XElement element)
        {
            ZSetting ret = new ZSetting();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Range", this.Range);
            element.SetAttributeValue(ns + "Slices", this.Slices);
            element.SetAttributeValue(ns + "BottomAbs_um", this.BottomAbs_um);
            return element;
        }

        /// <summary>
        /// All three attributes are required; their explicit casts throw if one is missing.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Range = (decimal)element.Attribute(ns + "Range");
            this.Slices = (int)element.Attribute(ns + "Slices");
            this.BottomAbs_um = (decimal)element.Attribute(ns + "BottomAbs_um");
        }

        /// <summary>
        /// A 20 μm range taken as a single slice starting at absolute position 0.
        /// </summary>
        public static ZSetting GenDefault()
        {
            return new ZSetting()
            {
                Range = 20,
                Slices = 1,
                BottomAbs_um = 0,
            };
        }

        /// <summary>
        /// A shallow copy is enough because every field is a value type.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
        #region Memberメソッド
        #endregion
    }
}
