/*
 * Holds an integer rectangle and reads or writes it as an XML element whose X, Y, Width and Height
 * attributes lie in ICMSchemaUtil.NS. GetInstance reads back exactly the attributes that
 * GetElement writes.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    [Serializable]
    public class RectangleInt : ICloneable
    {
        private int x;

        public int X
        {
            get { return x; }
            set { x = value; }
        }

        private int y;

        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        private int width;

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        private int height;

        public int Height
        {
            get { return height; }
            set { height = value; }
        }


        /// <summary>
        /// XElementからインスタンスを取得する
        /// </summary>
        /// <param name="element"></param>
        public static RectangleInt GetInstance(XElement element)
        {
            RectangleInt result = new RectangleInt();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// 名前をつけてXMLタグ取得
        /// </summary>
        /// <param name="name"></param>
        public XElement GetElement(string name)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var result = new XElement(ns + name);

            // The attributes are namespace-qualified, matching what SetValuesFromXElement looks
            // up.
            result.SetAttributeValue(ns + "X", X);
            result.SetAttributeValue(ns + "Y", Y);
            result.SetAttributeValue(ns + "Width", Width);
            result.SetAttributeValue(ns + "Height", Height);

            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All four attributes are required. A missing one makes the XAttribute-to-int
            // conversion throw ArgumentNullException, and non-integer text throws FormatException.
            X = (int)element.Attribute(ns + "X");
            Y = (int)element.Attribute(ns + "Y");
            Width = (int)element.Attribute(ns + "Width");
            Height = (int)element.Attribute(ns + "Height");
        }

        public object Clone()
        {
            // The four int fields make the member-wise copy fully independent of the source.
            return MemberwiseClone() as RectangleInt;
        }
    }
}
