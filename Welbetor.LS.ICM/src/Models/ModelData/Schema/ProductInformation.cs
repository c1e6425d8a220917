/*
 * Holds a product's name, maker, serial number, model type, model and description, and maps them
 * to and from one XML element in the ICM namespace. Optional attributes are written only when set
 * and read only when present. The description travels as element text.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class ProductInformation : ICloneable
    {
        string name;
        ///<summary>名前</summary>
        public string Name { set { name = value; } get { return name; } }

        string manufacturer;
        ///<summary>メーカー</summary>
        public string Manufacturer { set { manufacturer = value; } get { return manufacturer; } }

        string serialNumber;
        ///<summary>シリアル番号</summary>
        public string SerialNumber { set { serialNumber = value; } get { return serialNumber; } }

        string modelType;
        ///<summary>型番</summary>
        public string ModelType { set { modelType = value; } get { return modelType; } }

        string model;
        ///<summary>モデル</summary>
        public string Model { set { model = value; } get { return model; } }

        /// <summary>
        /// Starts empty; the reader replaces it with the element text.
        /// </summary>
        string description = "";
        ///<summary>解説</summary>
        public string Description { set { description = value; } get { return description; } }

        /// <summary>
        /// For Name "Stage" and Manufacturer "M" this returns "Stage M"; a null part becomes an
        /// empty string.
        /// </summary>
        public override string ToString()
        {
            return Name + " " + Manufacturer;
        }

        public static ProductInformation GetInstance(XElement element)
        {
            var result = new ProductInformation();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// With isFullSetMode false the description text is left out, so reading such an element
        /// back sets Description to "".
        /// </summary>
        public XElement GetElement(string elementName, bool isFullSetMode = true)
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + elementName);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Manufacturer", Manufacturer);

            if(SerialNumber != null)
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
            if (isFullSetMode)
            {
                element.Value = Description ?? "";
            }
            return element;
        }

        /// <summary>
        /// A missing Name or Manufacturer becomes null. Missing optional attributes leave the
        /// existing values, which are null on a fresh instance from GetInstance.
        /// </summary>
        void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Name = (string)element.Attribute(ns + "Name");
            this.Manufacturer = (string)element.Attribute(ns + "Manufacturer");

            var serialNumberAttribute = element.Attribute(ns + "SerialNumber");
            if(serialNumberAttribute != null)
            {
                this.SerialNumber = (string)serialNumberAttribute;
            }
            var modelTypeAttribute = element.Attribute(ns + "ModelType");
            if (modelTypeAttribute != null)
            {
                this.ModelType = (string)modelTypeAttribute;
            }
            var modelAttribute = element.Attribute(ns + "Model");
            if (modelAttribute != null)
            {
                this.Model = (string)modelAttribute;
            }
            this.Description = element.Value;
        }

        public object Clone()
        {
            // Shallow copy. Every field is an immutable string, so the copy is independent of the
            // original.
            return (ProductInformation)this.MemberwiseClone();
        }

    }
}
