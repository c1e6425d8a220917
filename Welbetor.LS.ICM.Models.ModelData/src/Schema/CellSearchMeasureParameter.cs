/*
 * Holds the field settings for cell search: whether fields are recalculated automatically, and an
 * optional limit on their columns and rows. GetInstance reads the four values from attributes of
 * an element in ICMSchemaUtil.NS, and GetElement writes them back as the same attributes.
 */
using System;
using Welbetor.LS.ICM.Util;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema {

    /// <summary>
    /// セルサーチ用の計測条件
    /// </summary>
    [Serializable]
    public class CellSearchMeasureParameter : ICloneable {
        public const string Element_Name = "CellSearchMeasureParameter";

        /// <summary>
        /// フィールドの再算出
        /// </summary>
        private bool isAutoField = true;
        public bool IsAutoField {
            get { return isAutoField; }
            set { isAutoField = value; }
        }


        /// <summary>
        /// フィールドの上限設定有効無効
        /// </summary>
        private bool usingLimitOfField=false;
        public bool UsingLimitOfField {
            get { return usingLimitOfField; }
            set { usingLimitOfField = value; }
        }

        /// <summary>
        /// フィールドの上限数（カラム）
        /// </summary>
        private int columnLimit = 10;
        /// <summary>
        /// ColumnLimit and RowLimit keep their values even while UsingLimitOfField is false.
        /// </summary>
        public int ColumnLimit {
            get { return columnLimit; }
            set { columnLimit = value; }
        }


        /// <summary>
        /// フィールドの上限数（行）
        /// </summary>
        private int rowLimit = 10;
        public int RowLimit {
            get { return rowLimit; }
            set { rowLimit = value; }
        }

        public static CellSearchMeasureParameter GetInstance(XElement element) {
            var inst = new CellSearchMeasureParameter();
            inst.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return inst;

        }

        public XElement GetElement() {
            var ns = ICMSchemaUtil.NS;
            var e = new XElement(ns + Element_Name);


            e.SetAttributeValue(ns + "IsAutoField", this.IsAutoField);
            e.SetAttributeValue(ns + "UsingLimitOfField", this.UsingLimitOfField);
            e.SetAttributeValue(ns + "ColumnLimit", this.ColumnLimit);
            e.SetAttributeValue(ns + "RowLimit", this.RowLimit);

            return e;
        }

        /// <summary>
        /// All four attributes are required, because the explicit bool and int casts throw when one
        /// is missing.
        /// </summary>
        protected void SetValuesFromXElement(XElement element, XNamespace ns) {
            this.IsAutoField = (bool)element.Attribute(ns + "IsAutoField");
            this.UsingLimitOfField = (bool)element.Attribute(ns + "UsingLimitOfField");
            this.ColumnLimit = (int)element.Attribute(ns + "ColumnLimit");
            this.RowLimit = (int)element.Attribute(ns + "RowLimit");
        }

        /// <summary>
        /// These values match the field initializers, so the result equals a newly constructed
        /// instance.
        /// </summary>
        public static CellSearchMeasureParameter GenDefault() {
            return new CellSearchMeasureParameter() {
                IsAutoField = true,
                UsingLimitOfField = false,
                ColumnLimit = 10,
                RowLimit = 10
            };
        }

        /// <summary>
        /// A member-wise copy is complete because every field is a bool or int.
        /// </summary>
        public object Clone() {
            return this.MemberwiseClone() as CellSearchMeasureParameter;
        }
    }
}
