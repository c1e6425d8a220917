/*
 * A generic X/Y pair whose equality and hash code both come from its text form, so two coordinates
 * match exactly when they print the same. It converts to and from an XML element that has X and Y
 * attributes in the ICMSchemaUtil namespace.
 */
using System;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    [Serializable]
    public class Coord<T> : ICloneable
    {
        private T x;
        private T y;
        public Coord()
        {
        }

        public T X
        {
            get { return this.x; }
            set { this.x = value; }
        }

        public T Y
        {
            get { return this.y; }
            set { this.y = value; }
        }

        /// <summary>
        /// Gives "X1Y2" for X=1 and Y=2, and Equals and GetHashCode depend on this exact text.
        /// </summary>
        public override string ToString()
        {
            return "X" + X.ToString() + "Y" + Y.ToString();
        }
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
        /// <summary>
        /// Compares text, so for decimal an X of 1.0 and an X of 1 differ, because decimal keeps
        /// the trailing zero in its text.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Coord<T>))
                return false;
            Coord<T> o = (Coord<T>)obj;
            return this.ToString().Equals(o.ToString());
        }

        #region ICloneable メンバ

        /// <summary>
        /// Shallow copy: with a reference-type T, both copies point to the same X and Y objects.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

        public static Coord<T> GetInstance(System.Xml.Linq.XElement element)
        {
            Coord<T> instance = new Coord<T>();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        public System.Xml.Linq.XElement GetElement(string elementName)
        {
            var ns = ICMSchemaUtil.NS;
            var element = new System.Xml.Linq.XElement(ns + elementName);

            element.SetAttributeValue(ns + "X", this.X);
            element.SetAttributeValue(ns + "Y", this.Y);

            return element;
        }

        /// <summary>
        /// Both attributes must be present, because a missing one makes its Value read throw.
        /// </summary>
        protected void SetValuesFromXElement(System.Xml.Linq.XElement element, System.Xml.Linq.XNamespace ns)
        {
            string xValue = element.Attribute(ns + "X").Value;
            this.X = ICMSchemaUtil.FromStringUseParseMethod<T>(xValue);
            string yValue = element.Attribute(ns + "Y").Value;
            this.Y = ICMSchemaUtil.FromStringUseParseMethod<T>(yValue);
        }
    }
}
