/*
 * Identifies one field excluded from analysis by its column, row and field number, and converts it
 * to and from an IgnoreField XML element. Equality, hashing and ordering all use the same three
 * values, so items that are equal also compare as 0 in CompareTo.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 解析対象外フィールド
    /// </summary>
    [Serializable]
    public class IgnoreField : ICloneable, IEquatable<IgnoreField>, IComparable<IgnoreField>
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "IgnoreField";

        /// <summary>
        /// Column
        /// </summary>
        private int column;
        
        /// <summary>
        /// Row
        /// </summary>
        private int row;
        
        /// <summary>
        /// フィールド番号
        /// </summary>
        private int number;


        /// <summary>
        /// Columnフィールド情報を取得・設定します。
        /// </summary>
        public int Column
        {
            get { return this.column; }
            set { this.column = value; }
        }

        /// <summary>
        /// Rowフィールド情報を取得・設定します。
        /// </summary>
        public int Row
        {
            get { return this.row; }
            set { this.row = value; }
        }

        /// <summary>
        /// フィールド番号フィールド情報を取得・設定します。
        /// </summary>
        public int Number
        {
            get { return this.number; }
            set { this.number = value; }
        }

        #region XML

        /// <summary>
        /// XMLElementから本クラスのインスタンスを取得する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <returns>本クラスのインスタンス</returns>
        public static IgnoreField GetInstance(XElement element)
        {
            var instance = new IgnoreField();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <returns>取得したXElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Column", this.Column);
            element.SetAttributeValue(ns + "Row", this.Row);
            element.SetAttributeValue(ns + "Number", this.Number);
            return element;
        }


        /// <summary>
        /// XElementから値を設定する
        /// </summary>
        /// <param name="element">変換元のXElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All three attributes are required; each explicit conversion throws when its
            // attribute is missing.
            this.Column = (int)element.Attribute(ns + "Column");
            this.Row = (int)element.Attribute(ns + "Row");
            this.Number = (int)element.Attribute(ns + "Number");
        }
        #endregion
        #region ICloneable メンバー

        /// <summary>
        /// All fields are ints, so the member-wise copy is independent of this instance.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone() as IgnoreField;
        }

        #endregion
        #region IEquatable<IgnoreField> メンバー
        /// <summary>
        /// Column is shifted by 22 bits and row by 12 before the XOR, and int.GetHashCode returns
        /// the value itself. Example: column 1, row 2, number 3 give 4194304 ^ 8192 ^ 3 = 4202499.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.column << 22).GetHashCode()
                ^ (this.row << 12).GetHashCode()
                ^ (this.number).GetHashCode();
        }
        public override bool Equals(object obj)
        {
            return (obj is IgnoreField) && this.Equals((IgnoreField)obj);
        }
        /// <summary>
        /// Equal only when column, row and number all match, which keeps equal items on the same
        /// hash code.
        /// </summary>
        public bool Equals(IgnoreField other)
        {
            return (this.column == other.column)
                && (this.row == other.row)
                && (this.Number == other.Number);
        }

        /// <summary>
        /// Orders by row, then column, then number. Example: row 1, column 5 sorts before row 2,
        /// column 1, and two items at row 1, column 5 are ordered by number.
        /// </summary>
        public int CompareTo(IgnoreField other)
        {
            if (this.row == other.row && this.column == other.column)
            {
                return this.number.CompareTo(other.number);
            }
            else if (this.row == other.row)
            {
                return this.column.CompareTo(other.column);
            }
            else
            {
                return this.row.CompareTo(other.row);
            }
        }
        #endregion
    }
}
