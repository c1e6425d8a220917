/*
 * Describes a two-axis point whose values are read from and written to the XML attributes X and Y,
 * and Coord fixes the value type to decimal. GetInstance builds an empty point and converts both
 * attributes through ICMSchemaUtil.FromStringUseParseMethod. GetElement writes them back under an
 * element name the caller chooses. Equality and hashing both go through the ToString text, so the
 * two always agree with each other.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    [Serializable]
    public class Coord : Coord<decimal>
    {
        /// <summary>
        /// Zero is a single shared instance with public setters, so a change made through it is
        /// seen by every user of Zero; Clone gives an independent copy.
        /// </summary>
        public static readonly Coord Zero = new Coord() { X = 0, Y = 0 };

        public Coord() : base() { }

        #region IDataAccess

        /// <summary>
        /// XElementで初期化する用のFactoryメソッド
        /// </summary>
        /// <param name="element">座標を示すElement</param>
        /// <returns>Coord</returns>
        public static Coord GetInstance(XElement element)
        {
            // Declared here so the factory returns Coord rather than Coord<decimal>, hiding the
            // generic base factory that has the same signature.
            Coord @this = new Coord();
            @this.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return @this;
        }

        #endregion IDataAccess
    }

    [Serializable]
    public class Coord<T> : ICloneable
    {
        /// <summary>
        /// X軸の値(nmで表される長さ)　
        /// </summary>
        private T x;

        /// <summary>
        /// Y軸の値(nmで表される長さ)　
        /// </summary>
        private T y;

        /// <summary>
        /// 引数無しのコンストラクタ
        /// </summary>
        public Coord()
        { }

        /// <summary>
        /// X軸の値(nmで表される長さ)　
        /// </summary>
        public T X
        {
            get { return this.x; }
            set { this.x = value; }
        }

        /// <summary>
        /// Y軸の値(nmで表される長さ)　
        /// </summary>
        public T Y
        {
            get { return this.y; }
            set { this.y = value; }
        }

        public override string ToString()
        {
            // For X = 1.5 and Y = 2 this gives "X1.5Y2"; Equals and GetHashCode depend on this
            // exact format.
            return "X" + this.X.ToString() + "Y" + this.Y.ToString();
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Any Coord<T> with the same T qualifies, which includes a Coord compared with a
            // Coord<decimal>.
            if (!(obj is Coord<T>))
            {
                return false;
            }
            Coord<T> objCoord = (Coord<T>)obj;
            // The comparison is on text, so decimals 1.0 and 1.00 produce "X1.0…" and "X1.00…" and
            // compare unequal even though their numeric values are the same.
            return this.ToString().Equals(objCoord.ToString());
        }

        #region ICloneable メンバー
        /// <summary>
        /// クローンの生成。
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // This is a shallow copy: X and Y are copied outright when T is a value type, but a
            // reference-typed T would be shared.
            return this.MemberwiseClone();
        }

        #endregion


        #region IDataAccess

        /// <summary>
        /// XElementで初期化する用のFactoryメソッド
        /// </summary>
        /// <param name="element">座標を示すElement</param>
        /// <returns>Coord</returns>
        public static Coord<T> GetInstance(XElement element)
        {
            Coord<T> @this = new Coord<T>();
            @this.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return @this;
        }

        /// <summary>
        /// XElementを取得する
        /// </summary>
        /// <param name="elementName"></param>
        /// <returns>XElement</returns>
        public XElement GetElement(string elementName)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retVal = new XElement(ns + elementName);
            // X and Y are always written, matching the two attributes that SetValuesFromXElement
            // requires.
            retVal.SetAttributeValue(ns + "X", this.X);
            retVal.SetAttributeValue(ns + "Y", this.Y);

            return retVal;
        }

        /// <summary>
        /// XElementから設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both X and Y are required, and reading .Value of a missing attribute throws before
            // any conversion takes place.
            string xstr = element.Attribute(ns + "X").Value;
            this.X = ICMSchemaUtil.FromStringUseParseMethod<T>(xstr);

            string ystr = element.Attribute(ns + "Y").Value;
            this.Y = ICMSchemaUtil.FromStringUseParseMethod<T>(ystr);
        }

        #endregion IDataAccess

    }
}
