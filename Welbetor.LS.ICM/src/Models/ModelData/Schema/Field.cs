using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Common.Utils.Converter;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Field.
    /// </summary>
    [Serializable]
    public class Field : ICloneable
    {
        /// <summary>
        /// XElement Name (Can not be change)
        /// </summary>
        public const string Element_Name = "Field";

        /// <summary>
        /// X
        /// </summary>
        private decimal x;
        public decimal X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Y
        /// </summary>
        private decimal y;
        public decimal Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Z Bottom Offset(no save).
        /// </summary>
        private ZPosition bottomOffset = ZPosition.Zero;
        /// <summary>
        /// BottomOffset is not written by GetElement and is reset to Zero on reading;
        /// Area.ZBottomOffset pushes its value into each field.
        /// </summary>
        [XmlIgnore]
        public ZPosition BottomOffset
        {
            get { return bottomOffset; }
            set { bottomOffset = value; }
        }

        /// <summary>
        /// Override ToString
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return "X=" + this.X.ToString() + ", Y=" + this.Y.ToString() + base.ToString();
        }

        /// <summary>
        /// Get instance from XElement.
        /// </summary>
        /// <param name="element">XElement to use</param>
        public static Field GetInstance(XElement element)
        {
            Field aContext = new Field();
            aContext.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return aContext;
        }

        /// <summary>
        /// Create XElement
        /// </summary>
        /// <returns>XElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "X", this.X);
            element.SetAttributeValue(ns + "Y", this.Y);
            return element;
        }

        /// <summary>
        /// Set elements from XElement.
        /// </summary>
        /// <param name="element">XElement to use</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Both coordinates are required; the decimal cast throws on a missing attribute.
            this.X = (decimal)element.Attribute(ns + "X");
            this.Y = (decimal)element.Attribute(ns + "Y");
        }

        /// <summary>
        /// Clone object
        /// </summary>
        /// <returns>cloned object</returns>
        public object Clone()
        {
            Field copyObj = this.MemberwiseClone() as Field;
            // The offset is cloned so that the copy's Z offset is never shared with the original.
            copyObj.BottomOffset = (ZPosition)this.BottomOffset.Clone();
            return copyObj;
        }
    }
}
