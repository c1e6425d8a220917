/*
 * Holds the display attributes of a setting item (name, caption, unit and description text) and
 * maps them to and from an ItemAttr XML element in the ICMSchemaUtil.NS namespace. GetInstance
 * builds an instance from an element through SetValuesFromXElement, and GetElement writes one
 * back. The setting item classes nest this element inside their own when they save and load, and
 * clone it whenever they are cloned.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 設定項目の属性
    /// </summary>
    [Serializable]
    public class ItemAttr : ICloneable
    {
        /// <summary>
        /// 要素名：ItemAttr
        /// </summary>
        public const string Element_Name = "ItemAttr";

        /// <summary>
        /// Name, caption and unit stay null until they are set or read from XML, and GetElement
        /// leaves a null one out of the element.
        /// </summary>
        private string name;
        private string caption;
        private string unit;
        /// <summary>
        /// Starts as an empty string rather than null, so GetElement's null check passes on a fresh
        /// instance and the element text is assigned.
        /// </summary>
        private string description = "";

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>
        /// The caption.
        /// </value>
        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>
        /// The unit.
        /// </value>
        public string Unit
        {
            get { return this.unit; }
            set { this.unit = value; }
        }        
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // A shallow copy is a full copy here, because all four fields are strings and strings
            // are immutable.
            return (ItemAttr)this.MemberwiseClone();
        }

        /// <summary>
        /// XMLElementを指定して設定項目属性のインスタンスを作成
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <returns>XMLElementを指定して設定項目属性</returns>
        public static ItemAttr GetInstance(XElement element)
        {
            ItemAttr instance = new ItemAttr();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 設定項目属性用XMLElementを取得
        /// </summary>
        /// <returns>設定項目属性用XMLElement</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Only non-null values become attributes. Each one goes into the same namespace that
            // SetValuesFromXElement reads from, so a written element reads back with the same
            // values.
            if (this.Name != null)
            {
                
                element.SetAttributeValue(ns + "Name", this.Name);
            }
            if (this.Caption != null)
            {
                element.SetAttributeValue(ns + "Caption", this.Caption);
            }
            if (this.Unit != null)
            {
                element.SetAttributeValue(ns + "Unit", this.Unit);
            }
            if (this.Description != null)
            {
                // The description is stored as the element's text content rather than as an
                // attribute.
                element.Value = this.Description;
            }
            return element;
        }

        /// <summary>
        /// XMLElement、名前空間から設定項目属性に値を設定
        /// </summary>
        /// <param name="element">XML要素</param>
        /// <param name="ns">名前空間</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            XAttribute nameAttribute = element.Attribute(ns + "Name");
            this.Name = nameAttribute != null ? (string)nameAttribute : null;

            XAttribute captionAttribute = element.Attribute(ns + "Caption");
            this.Caption = captionAttribute != null ? (string)captionAttribute : null;

            XAttribute unitAttribute = element.Attribute(ns + "Unit");
            this.Unit = unitAttribute != null ? (string)unitAttribute : null;

            // XElement.Value concatenates all text inside the element and is an empty string when
            // there is none. After reading, Description is therefore never null, even if it was
            // null when the element was written.
            Description = element.Value;
        }
    }
}
