/*
 * Pairs a resource kind name with a file name and converts the pair to and from one XML element.
 * The kind is stored as an attribute and the file name as the element's text. GenDefault supplies
 * the default list of these pairs, and Clone copies a single entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class Resource : ICloneable
    {
        #region 定数宣言
        public const String Element_Name = "Resource";
        private const String resource_FileName_Default_Rtf = "CQ1SoftwareLicenseAgreement150629.rtf";
        private const String resource_FileName_Default_AlmDef = "AlarmDefine.xml";
        private const String resource_FileName_Default_Icon = "DefaultAppIcon.ico";
        private const String resource_FileName_Default_Pict = "DefaultLogo_W260.png";
        private const String resource_FileName_CQ1_Icon = "CQ1AppIcon.ico";
        private const String resource_FileName_CQ1_AbtPict = "CQ1Logo_W260.png";
        private const String resource_FileName_CQ1_LiPict = "CQ1Logo_Posi_W88.png";
        private const String resource_FileName_ACQ_Icon = "AcqAppIcon.ico";
        private const String resource_FileName_ACQ_AbtPict = "AcqLogo_W260.png";
        private const String resource_FileName_Default_MeasurementMode = "CQ";
        #endregion

        #region メンバー変数宣言
        private String name;
        private String fileName;
        #endregion

        #region プロパティー
        /// <summary>
        /// Resourceの種類
        /// </summary> 
        public String Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// ファイル名
        /// </summary> 
        public String FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        #endregion

        #region 入出力関係
        public static Resource GetInstance(XElement element)
        {
            Resource result = new Resource();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Name", Name);
            // A null FileName is written as an element with no text, so reading it back gives an
            // empty FileName rather than null.
            element.Value = FileName ?? String.Empty;
            return element;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Name becomes null when the attribute is missing. FileName takes the element's whole
            // text content.
            Name = (String)element.Attribute(ns + "Name");
            FileName = element.Value;
        }
        #endregion

        #region デフォルト生成
        /// <summary>
        /// Each entry's Name is the EResourceFeature member name produced by ToString, so saved
        /// entries match only while those member names stay the same. The AbtPict and LiPict
        /// entries share one default picture file. A new list is built on every call, so callers
        /// may change it freely.
        /// </summary>
        public static List<Resource> GenDefault()
        {
            return new List<Resource>()
            {
                new Resource(){Name = EResourceFeature.RTF.ToString(), FileName =resource_FileName_Default_Rtf},
                new Resource(){Name = EResourceFeature.AlmDef.ToString(), FileName =resource_FileName_Default_AlmDef},
                new Resource(){Name = EResourceFeature.MeasurementMode.ToString(), FileName = resource_FileName_Default_MeasurementMode},
                new Resource(){Name = EResourceFeature.Icon.ToString(), FileName =resource_FileName_Default_Icon},
                new Resource(){Name = EResourceFeature.AbtPict.ToString(), FileName =resource_FileName_Default_Pict},
                new Resource(){Name = EResourceFeature.LiPict.ToString(), FileName =resource_FileName_Default_Pict},
            };
        }
        #endregion

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy. Both fields are immutable strings, so setting
            // a property on the clone never affects the original.
            return (Resource)MemberwiseClone();
        }
    }
}
