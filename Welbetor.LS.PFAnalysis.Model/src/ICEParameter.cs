/*
 * Defines two small settings types that each map one attribute to and from an XML element:
 * ICEParameter carries a SaveMask flag, and OutputExcludeInfo carries an ExcludeFileName. Both
 * follow the GetInstance/SetValuesFromXElement pattern and clone with a shallow copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable()]
    public class ICEParameter : ICloneable
    {
        //元素名
        public const string Element_Name = "ICEParameter";

        //ファイルメンバ
        private bool saveMask;

        //プロパティ
        public bool SaveMask
        {
            get { return saveMask; }
            set { saveMask = value; }
        }

        //-----------------------------------------------------
        #region XML変換
        public static ICEParameter GetInstance(XElement element)
        {
            ICEParameter instance = new ICEParameter();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // The flag is written as "true" or "false".
            element.SetAttributeValue(ns + "SaveMask", this.SaveMask);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // SaveMask is required: the explicit bool cast throws when the attribute is missing,
            // and throws FormatException for text other than true, false, 1 or 0.
            this.SaveMask = (bool)element.Attribute(ns + "SaveMask");
        }

        #endregion
        //-----------------------------------------------------
        #region ICloneable メンバ

        public object Clone()
        {
            // A shallow copy is a full copy here because the only field is a bool.
            return this.MemberwiseClone() as ICEParameter;
        }

        #endregion
    }

    public class OutputExcludeInfo
    {
        //元素名
        public const string Element_Name = "OutputExcludeInfo";

        //ファイルメンバ
        private string excludeFileName;

        //プロパティ
        public string ExcludeFileName
        {
            get { return excludeFileName; }
            set { excludeFileName = value; }
        }

        //-----------------------------------------------------
        #region XML変換
        public static OutputExcludeInfo GetInstance(XElement element)
        {
            OutputExcludeInfo instance = new OutputExcludeInfo();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // A null file name writes no attribute, and reading then casts the missing attribute
            // back to null.
            element.SetAttributeValue(ns + "ExcludeFileName", this.ExcludeFileName);
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.ExcludeFileName = (string)element.Attribute(ns + "ExcludeFileName");
        }

        #endregion
        //-----------------------------------------------------
        #region 複製

        public object Clone()
        {
            // The only field is an immutable string, so changing ExcludeFileName on the copy
            // leaves the original unchanged.
            return this.MemberwiseClone() as OutputExcludeInfo;
        }

        #endregion
    }
}
