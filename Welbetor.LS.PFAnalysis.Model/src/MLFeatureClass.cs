/*
 * Represents one class for a machine-learning feature classifier: a label, name, caption and
 * validity flag stored as XML attributes, plus a list of strings written as BitmapInfo child
 * elements. GetInstance fills a new object from XML, and GetElement writes it back. In light data
 * mode the BitmapInfo children are left out, so reading that XML gives an empty list. Clone copies
 * the list, and because Equals is not overridden, two instances compare equal only when they are
 * the same object.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;


namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 機械学習用クラスクラスを管理するクラス。
    /// </summary>
    [Serializable]
    public class MLFeatureClass : ICloneable
    {
        /// <summary> エレメント名</summary>
        public const string Element_Name = "MLFeatureClass";
        /// <summary> クラスに使用するBitmapInfoのエレメント名</summary>
        public const string Image_Element_Name = "BitmapInfo";

        #region attribute field
        /// <summary>クラスラベル</summary>
        private int label;
        /// <summary>クラス名称</summary>
        private string name;
        /// <summary>クラス説明</summary>
        private string caption;
        /// <summary>有効</summary>
        private bool isValid;
        /// <summary> クラスに使用するBitmapInfoのリスト </summary>
        private List<string> bitmapInfoList = new List<string>();
        #endregion

        #region attribute property
        /// <summary>クラスラベル</summary>
        public int Label
        {
            get { return label; }
            set { label = value; }
        }
        /// <summary>クラス名称</summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>クラス説明</summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>有効</summary>
        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }  
        /// <summary> クラスに使用するBitmapInfoのリスト </summary>
        public List<string> BitmapInfoList { get => bitmapInfoList; set => bitmapInfoList = value; }
        #endregion

        /// <summary>
        /// xml要素からオブジェクトを取得する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <returns>オブジェクト</returns>
        public static MLFeatureClass GetInstance(XElement element)
        {
            MLFeatureClass deepImageClass = new MLFeatureClass();
            deepImageClass.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return deepImageClass;
        }

        /// <summary>
        /// xml要素を取得する。
        /// </summary>
        /// <returns>xml要素</returns>
        public XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement xele = new XElement(ns + Element_Name);
            // Attributes are in the schema namespace. A null Name or Caption is not written and
            // reads back as null.
            xele.SetAttributeValue(ns + "Label", Label);
            xele.SetAttributeValue(ns + "Name", Name);
            xele.SetAttributeValue(ns + "Caption", Caption);
            xele.SetAttributeValue(ns + "IsValid", IsValid);

            // 使用する BitmapInfo
            if (!lightDataMode)
            {
                // Each string becomes one BitmapInfo element, in list order.
                foreach (var bitmapInfo in BitmapInfoList)
                {
                    XElement bitmapInfoElement = new XElement(PFSchemaUtil.NS + Image_Element_Name);
                    // Setting Value stores the string as the element's text content, escaped as
                    // XML requires.
                    bitmapInfoElement.Value = bitmapInfo;
                    xele.Add(bitmapInfoElement);
                }
            }

            return xele;
        }

        /// <summary>
        /// xml要素からオブジェクトの属性を設定する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <param name="ns">名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Label and IsValid are required, because the int and bool casts throw when the
            // attribute is missing.
            Label = (int)element.Attribute(ns + "Label");
            Name = (string)element.Attribute(ns + "Name");
            Caption = (string)element.Attribute(ns + "Caption");
            IsValid = (bool)element.Attribute(ns + "IsValid");

            // 使用する BitmapInfo
            foreach (var bitmapInfo in element.Elements(ns + Image_Element_Name))
            {
                // Entries are appended to the existing list, which is empty for an object created
                // by GetInstance. Only BitmapInfo elements in the schema namespace are read.
                BitmapInfoList.Add(bitmapInfo.Value);
            }
        }

        /// <summary>
        /// オブジェクトを複製する。
        /// </summary>
        /// <returns>複製したオブジェクト</returns>
        public object Clone()
        {
            // The list is replaced with a new one holding the same strings, so adding or removing
            // entries on the clone leaves the source unchanged.
            var clone = this.MemberwiseClone() as MLFeatureClass;
            clone.BitmapInfoList = new List<string>();
            foreach (var bitmapInfo in BitmapInfoList)
            {
                clone.BitmapInfoList.Add(bitmapInfo);
            }
            return clone;
        }
    }
}
