/*
 * Represents an X/Y coordinate, generic over the component type, with a decimal-based Coord
 * subclass. GetElement writes the components as X and Y attributes in the PFSchemaUtil.NS
 * namespace, and GetInstance reads the same attribute names back through the protected
 * SetValuesFromXElement. Equality and hashing both work on the text from ToString, so they always
 * agree with each other.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PFCommon.EnumDefine;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 座標を表すクラスです。
    /// </summary>
    [Serializable]
    public class Coord : Coord<decimal>
    {
        #region public field
        /// <summary>
        /// コンストラクター
        /// </summary>
		public Coord() : base()
		{
		}

        /// <summary>
        /// 指定したXElementから、Coordを取得します。
        /// </summary>
        /// <param name="element">取得元のXElement</param>
        /// <returns>指定したXElementから取得したCoord</returns>
        public static new Coord GetInstance(XElement element)
        {
            // Hides the generic GetInstance so callers get a Coord rather than a Coord<decimal>.
            // It reuses the protected reader on a new instance.
            Coord coord = new Coord();
            coord.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return coord;
        }

        /// <summary>
        /// 座標(0,0)のインスタンス
        /// </summary>
        public readonly static Coord Zero = new Coord() { X = 0, Y = 0 };
        #endregion
    }

    /// <summary>
    /// 座標を表すクラスです。
    /// </summary>
    [Serializable]
    public class Coord<T> : ICloneable
    {
        // バッキングフィールド
        T x;
        T y;

        #region public field
        /// <summary>
        /// コンストラクター
        /// </summary>
		public Coord()
		{
		}
        #endregion

        /// <summary>
        /// X座標
        /// </summary>
        public T X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Y座標
        /// </summary>
        public T Y
        {
            get { return y; }
            set { y = value; }
        }

        #region Override member
        /// <summary>
        /// 文字列に変換して返します。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The text form has no separators. For example, X 1.5 and Y 2 give "X1.5Y2".
            return "X" + X.ToString() + "Y" + Y.ToString();
        }

        /// <summary>
        /// ハッシュ コードを返します。
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the same string that Equals compares, so coordinates that are
            // equal always hash alike.
            return ToString().GetHashCode();
        }

        /// <summary>
        /// 指定したオブジェクトが、現在のオブジェクトと等しいかどうかを判断します
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A null or another type gives false. A Coord passes this test because it derives from
            // Coord<decimal>.
            if (!(obj is Coord<T>))
            {
                return false;
            }
            Coord<T> c = (Coord<T>)obj;
            // Compares the formatted strings rather than the values, so two coordinates are equal
            // only when both components format identically.
            return this.ToString().Equals(c.ToString());
        }
        #endregion Override member

        #region ICloneable member
        /// <summary>
        /// 自分自身のコピーを作成して返します。
        /// </summary>
        /// <returns>自分自身のコピー</returns>
        public object Clone()
        {
            // For value-type components the copy is fully independent; for reference types the
            // component objects are shared.
            return this.MemberwiseClone();
        }
        #endregion ICloneable member

        /// <summary>
        /// 指定したXElementから、Coordを取得します。
        /// </summary>
        /// <param name="element">取得元のXElement</param>
        /// <returns>指定したXElementから取得したCoord</returns>
        public static Coord<T> GetInstance(XElement element)
        {
            Coord<T> coord = new Coord<T>();
            coord.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return coord;
        }

        /// <summary>
        /// 指定した要素名で、このインスタンスのXElementを取得します。
        /// </summary>
        /// <param name="elementName">要素名</param>
        /// <returns>このインスタンスのXElement</returns>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + elementName);
            // The attributes use the same namespace as the element, which is where
            // SetValuesFromXElement looks for them.
            element.SetAttributeValue(ns + "X", this.X);
            element.SetAttributeValue(ns + "Y", this.Y);
            return element;
        }

        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both attributes must be present. Attribute returns null for a missing one, and
            // reading Value then throws NullReferenceException.
            string x = element.Attribute(ns + "X").Value;
            this.X = PFSchemaUtil.FromStringUseParseMethod<T>(x);
            string y = element.Attribute(ns + "Y").Value;
            this.Y = PFSchemaUtil.FromStringUseParseMethod<T>(y);
        }
    }
}
