/*
 * Stores the startup language settings: whether a language is chosen at startup, a culture string,
 * and a display name for that culture. They are round-tripped as attributes of a Language XML
 * element in the ICMSchemaUtil.NS namespace. GenDefault yields English ("en-US") with startup
 * selection turned off.
 */
using Welbetor.LS.ICM.Util;
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class Language
    {
        public const string Element_Name = "Language";

        /// <summary>
        /// This field is nullable so that an element without the UseLanguageSelect attribute loads
        /// as null instead of failing.
        /// </summary>
        private bool? useLanguageSelect;
        private string cultureInfo;         //CultureInfoに言語の設定情報を格納
        private string cultureName;         //CultureNameに自分で登録した言語名を格納

        /// <summary>
        /// 起動時の言語を選択するかどうか
        /// </summary>
        public bool? UseLanguageSelect
        {
            get
            {
                return useLanguageSelect;
            }
            set
            {
                useLanguageSelect = value;
            }
        }

        public string CultureInfo
        {
            get
            {
                return cultureInfo;
            }
            set
            {
                cultureInfo = value;
            }
        }

        public string CultureName
        {
            get
            {
                return cultureName;
            }
            set
            {
                cultureName = value;
            }
        }

        #region I/Oメソッド
        public static Language GetInstance(XElement element)
        {
            Language param = new Language();
            param.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return param;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement result = new XElement(ns + Element_Name);
            // SetAttributeValue with a null value removes or skips the attribute, so null fields
            // are simply absent from the XML and are read back as null.
            result.SetAttributeValue(ns + "UseLanguageSelect", this.useLanguageSelect);
            result.SetAttributeValue(ns + "CultureInfo", this.cultureInfo);
            result.SetAttributeValue(ns + "CultureName", this.cultureName);
            return result;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The nullable and string casts return null for a missing attribute, so every
            // attribute here is optional, unlike the required bool attributes of ExitParameter or
            // CV8kMetadataParameter.
            this.UseLanguageSelect = (bool?)element.Attribute(ns + "UseLanguageSelect");
            this.CultureInfo = (string)element.Attribute(ns + "CultureInfo");
            this.CultureName = (string)element.Attribute(ns + "CultureName");
        }

        #endregion

        public static Language GenDefault()
        {
            Language result = new Language()
            {
                UseLanguageSelect = false,
                CultureInfo = "en-US",
                CultureName = "English"
                
            };


            return result;
        }
    }
}
