/*
 * Holds product details (name, manufacturer, serial number, model type, model and description) and
 * converts them to and from an XML element named by the caller. Name and Manufacturer are always
 * written as attributes. SerialNumber, ModelType and Model are written only when non-null and read
 * only when present, so older files without them still load. The description is the element's text
 * and can be left out by calling GetElement with isFullSetMode false. Clone returns an independent
 * copy, since every field is a string.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.PF.ModelCommon
{
    /// <summary>
    /// プロダクトの情報に関するクラス
    /// </summary>
    [Serializable]
    public class ProductInformation : ICloneable
    {
        /// <summary>
        /// プロダクト名
        /// </summary>
        private string name;
        /// <summary>
        /// メーカ
        /// </summary>
        private string manufacturer;
        /// <summary>
        /// 製造番号
        /// </summary>
        private string serialNumber;
        /// <summary>
        /// モデルタイプ
        /// </summary>
        private string modelType;
        /// <summary>
        /// 製品型番
        /// </summary>
        private string model;
        /// <summary>
        /// プロダクトの説明
        /// </summary>
        private string description = "";


        /// <summary>
        /// プロダクト名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }   


        /// <summary>
        /// メーカ
        /// </summary>
        public string Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }


        /// <summary>
        /// 製造番号
        /// </summary>
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }


        /// <summary>
        /// モデルタイプ
        /// </summary>
        public string ModelType
        {
            get { return modelType; }
            set { modelType = value; }
        }


        /// <summary>
        /// 製品型番
        /// </summary>
        public string Model
        {
            get { return model; }
            set { model = value; }
        }


        /// <summary>
        /// プロダクトの説明
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// This gives the name and manufacturer separated by one space. A null part becomes empty,
        /// so a product with no manufacturer ends in a trailing space.
        /// </summary>
        public override string ToString()
        {
            return Name + " " + Manufacturer;
        }

        /// <summary>
        /// XElementからのインスタンス生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ProductInformation GetInstance(XElement element)
        {
            var instance = new ProductInformation();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// With isFullSetMode false, the element has attributes only. Reading it back sets
        /// Description to "" rather than to the original text.
        /// </summary>
        public XElement GetElement(string elementName, bool isFullSetMode = true)
        {
            XNamespace ns = PFSchemaUtil.NS;

            var element = new XElement(ns + elementName);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Manufacturer", Manufacturer);
            // Optional attributes are skipped when null. On reading, a missing attribute leaves
            // the property at its prior value, which is null for a fresh instance.
            if (SerialNumber != null) { element.SetAttributeValue(ns + "SerialNumber", SerialNumber); }
            if (ModelType != null) { element.SetAttributeValue(ns + "ModelType", ModelType); }
            if (Model != null) { element.SetAttributeValue(ns + "Model", Model); }
            if (isFullSetMode == true)
            {
                element.Value = Description == null ? "" : Description;
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Name and Manufacturer are read with string casts, which give null for a missing
            // attribute instead of throwing.
            Name = (string)element.Attribute(ns + "Name");
            Manufacturer = (string)element.Attribute(ns + "Manufacturer");

            var serialNumber = element.Attribute(ns + "SerialNumber");
            if (serialNumber != null) { SerialNumber = (string)serialNumber; }

            //古いバージョンのPFAAで作成された実験データは、ModelTypeなし
            var modelType = element.Attribute(ns + "ModelType");
            if (modelType != null) { ModelType = (string)modelType; }

            var model = element.Attribute(ns + "Model");
            if (model != null) { Model = (string)model; }

            // The element's text becomes the description. An element with no text yields "", not
            // null.
            Description = element.Value;
        }




        public object Clone()
        {
            // A shallow copy is enough here because all fields are immutable strings.
            return (ProductInformation)this.MemberwiseClone();
        }
    }
}
