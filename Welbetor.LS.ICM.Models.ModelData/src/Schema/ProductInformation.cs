/*
 * Holds product identification strings (name, manufacturer, serial number, model type, model) and
 * a description. It converts to and from XML: the identifiers become attributes and the
 * description becomes the element's text content. The optional attributes are written only when
 * set, and read only when present. isFullSetMode on GetElement controls whether the description
 * text is written at all. Clone is a memberwise copy of string fields.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{

    /// <summary>
    /// 製品情報
    /// </summary>
    [Serializable()]
    public class ProductInformation : ICloneable
    {
        /// <summary>製品名称</summary>
        private string name = null;
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>製造者</summary>
        private string manufacturer = null;
        public string Manufacturer
        {
            get => manufacturer;
            set => manufacturer = value;
        }

        /// <summary>
        /// Null until it is set or read from the optional SerialNumber attribute.
        /// </summary>
        private string serialNumber = null;
		/// <summary>
		/// モデル固有のシリアル番号
		/// </summary>
		public string SerialNumber
        {
            get => serialNumber;
            set => serialNumber = value;
        }

        private string modelType;
		/// <summary>
		/// 型式の対象(ファイルに対する対象)
		/// </summary>
		public string ModelType
        {
            get => modelType;
            set => modelType = value;
        }

        private string model;
		/// <summary>
		/// 形式
		/// </summary>
		public string Model
        {
            get => model;
            set => model = value;
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string description = "";
        /// <summary>
        /// コンテナ製品の説明文表記
        /// </summary>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }


        /// <summary>
        /// インスタンスの文字列表記
        /// </summary>
        public override string ToString()
        {
            // A null part becomes empty in the concatenation, so Name "A" with a null Manufacturer
            // gives "A ".
            return Name + " " + Manufacturer;
        }

        /// <summary>
        /// XMLエレメントからModelData.Schema.ProductInformationインスタンスを生成する
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <returns></returns>
        public static ProductInformation GetInstance(XElement element)
        {
            var instance = new ProductInformation();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        /// <summary>
        /// ModelData.Schema.ProductInformationインスタンスからXMLエレメントを生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement(string elementName, bool isFullSetMode = true)
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + elementName);
            // SetAttributeValue with a null value writes no attribute, so a null Name or
            // Manufacturer is simply absent from the output.
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Manufacturer", Manufacturer);
            if (SerialNumber != null)
            {
                element.SetAttributeValue(ns + "SerialNumber", SerialNumber);
            }
            if (ModelType != null)
            {
                element.SetAttributeValue(ns + "ModelType", ModelType);
            }
            if (Model != null)
            {
                element.SetAttributeValue(ns + "Model", Model);
            }
			// With isFullSetMode false, the element gets no text content, and reading it back
			// gives an empty Description.
			if (isFullSetMode)
			{
				// Setting Value replaces the element's content with a single text node holding the
				// description, or an empty string when it is null.
				element.Value = (this.Description != null) ? this.Description : string.Empty;
			}
            return element;
        }
        /// <summary>
        /// XMLエレメントからメンバーに必要値のセットを行う
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Name and Manufacturer read as null when their attributes are absent.
            Name = (string)element.Attribute(ns + "Name");
            Manufacturer = (string)element.Attribute(ns + "Manufacturer");
            var nodeSerialNumber = element.Attribute(ns + "SerialNumber");
            // An absent optional attribute leaves the property as it was, which is null on a fresh
            // instance from GetInstance.
            if (nodeSerialNumber != null)
            {
                SerialNumber = (string)nodeSerialNumber;
            }
            var nodeModelType = element.Attribute(ns + "ModelType");
            if (nodeModelType != null)
            {
                ModelType = (string)nodeModelType;
            }
            var nodeModel = element.Attribute(ns + "Model");
            if (nodeModel != null)
            {
                Model = (string)nodeModel;
            }
            // Value concatenates all descendant text, so an element with no text gives "" rather
            // than null.
            this.Description  = element.Value; 
        }
        /// <summary>
        /// インスタンスのディープコピーを生成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every field is an immutable string, so the memberwise copy shares nothing that can
            // be changed.
            return (ProductInformation)MemberwiseClone();
        }
}
}
