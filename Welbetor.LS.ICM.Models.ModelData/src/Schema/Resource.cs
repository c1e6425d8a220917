/*
 * Holds one named resource entry, a Name paired with a FileName, and converts it to and from an
 * XML element. GetElement writes Name as a namespaced attribute and FileName as the element's
 * text, and GetInstance reads them back through SetValuesFromXElement in the same way. GenDefault
 * and GenDefaultCQ each build a fresh list of six entries, one for each EResourceFeature name used
 * here, and differ only in the values of two entries. Clone gives an independent copy whose fields
 * can be reassigned without touching the original.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Resources;
using System.Security.Policy;
using System.Security;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class Resource : ICloneable
    {
        /// <summary>
        /// Only GetElement uses this name. SetValuesFromXElement never checks the element's name,
        /// so GetInstance reads any element it is given.
        /// </summary>
        public const string Element_Name = "Resource";
        // リソースの標準はRTFとする。
        public const string resource_FileName_Default_Rtf = @"LicenseAgreement.rtf";
        public const string resource_FileName_Default_AlmDef = @"AlarmDefine.xml";
        public const string resource_FileName_Default_AlmDefCQ = @"AlarmDefine_forCQ.xml";
        public const string resource_FileName_Default_Icon = @"DefaultAppIcon.ico";
        /// <summary>
        /// This has the same text as resource_FileName_CQ1_Icon, which is the constant GenDefaultCQ
        /// actually uses for its Icon entry.
        /// </summary>
        public const string resource_FileName_Default_IconCQ = @"CQAppIcon.ico";
        public const string resource_FileName_Default_Pict = @"DefaultLogo_W260.png";
        /// <summary>
        /// CQ1
        /// </summary>
        public const string resource_FileName_CQ1_Icon = @"CQAppIcon.ico";
        /// <summary>
        /// CQ1
        /// </summary>
        public const string resource_FileName_CQ1_AbtPict = @"CQ1Logo_W260.png";
        /// <summary>
        /// CQ1
        /// </summary>
        public const string resource_FileName_CQ1_LiPict = @"CQ1Logo_Posi_W88.png";
        /// <summary>
        /// CQ
        /// </summary>
        public const string resource_FileName_CQ_AbtPict = @"CQLogo_W260.png";
        /// <summary>
        /// CQ
        /// </summary>
        public const string resource_FileName_CQ_LiPict = @"CQLogo_Posi_W88.png";
        /// <summary>
        /// ACQ
        /// </summary>
        private const string resource_FileName_ACQ_Icon = @"AcqAppIcon.ico";
        /// <summary>
        /// ACQ
        /// </summary>
        private const string resource_FileName_ACQ_AbtPict = @"AcqLogo_W260.png";
        /// <summary>
        /// This goes into the FileName slot of the MeasurementMode entry, so for that entry
        /// FileName holds a mode value rather than the name of a file.
        /// </summary>
        public const string resource_FileName_Default_MeasurementMode = @"CQ";

        /// <summary>
        /// LicenseAgreementの取得場所
        /// </summary>
        public static string DefaultLicenseAgreementResourcePath
        {
            get
            {
                // An embedded resource name, not a file path on disk.
                var filePath = "LicenseAgreement.LicenseAgreement.rtf";
                return filePath;
            }
        }

        /// <summary>
        /// Both fields start as null until they are set or loaded.
        /// </summary>
        string name;
        public string Name { get { return name; } set { name = value; } }
        string fileName;
        public string FileName { get { return fileName; } set { fileName = value; } }

        #region XMLシリアライズに関する記述
        /// <summary>
        /// XElementから生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Resource GetInstance(XElement element)
        {
            // Element must be non-null, because SetValuesFromXElement reads its attribute and
            // Value directly and throws NullReferenceException on null.
            Resource icm = new Resource();
            icm.SetValuesFromXElement(element, Util.ICMSchemaUtil.NS);
            return icm;
        }
        /// <summary>
        /// XElement出力
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            // The Name attribute is qualified with this namespace, and SetValuesFromXElement reads
            // it with the same one. An unqualified Name attribute in a file therefore reads back
            // as null.
            XNamespace ns = Util.ICMSchemaUtil.NS;
            XElement element =
                new XElement(ns + Element_Name);

            // SetAttributeValue with a null value leaves the attribute out. The string cast on
            // load then returns null, so a null Name survives a round trip.
            element.SetAttributeValue(ns + "Name", Name);
            // The file name is stored as element text rather than as an attribute; it is read back
            // from Value.
            element.Value = FileName ?? string.Empty;
            // Example round trip: FileName null is written as empty text and reads back as "", not
            // null, because Value is never null. FileName "AlarmDefine.xml" reads back unchanged.
            return element;
        }
        /// <summary>
        /// XElementから読み込み
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Attribute
            Name = (String)element.Attribute(ns + "Name");

            // Element
            FileName = element.Value;
        }
        #endregion
        /// <summary>
        /// The order of entries follows EResourceFeature names; callers look entries up by Name.
        /// </summary>
        public static List<Resource> GenDefault()
        {
            // Each Name comes from EResourceFeature.ToString(), so renaming an enum member changes
            // the stored Name. Saved entries written under the old name would then no longer match
            // lookups that use the new one.
            List<Resource> resources = new List<Resource>()
            {
                new Resource()
                {
                    // The About and License pictures both use the same default logo.
                    Name = EResourceFeature.RTF.ToString(),
                    FileName = DefaultLicenseAgreementResourcePath
                },
                new Resource()
                {
                    Name = EResourceFeature.AlmDef.ToString(),
                    FileName = resource_FileName_Default_AlmDef
                },
                new Resource()
                {
                    Name = EResourceFeature.MeasurementMode.ToString(),
                    FileName = resource_FileName_Default_MeasurementMode
                },
                new Resource()
                {
                    Name = EResourceFeature.Icon.ToString(),
                    FileName = resource_FileName_Default_Icon
                },
                new Resource()
                {
                    Name = EResourceFeature.AbtPict.ToString(),
                    FileName = resource_FileName_Default_Pict
                },
                new Resource()
                {
                    Name = EResourceFeature.LiPict.ToString(),
                    FileName = resource_FileName_Default_Pict
                },
            };
            return resources;
        }

        /// <summary>
        /// Differs from GenDefault only in the alarm definition file and the icon.
        /// </summary>
        public static List<Resource> GenDefaultCQ()
        {
            // Every call builds a new list with new Resource objects, so a caller can change the
            // returned entries without affecting later calls or the lists other callers already
            // hold.
            List<Resource> resources = new List<Resource>()
            {
                new Resource()
                {
                    Name = EResourceFeature.RTF.ToString(),
                    FileName = DefaultLicenseAgreementResourcePath
                },
                new Resource()
                {
                    Name = EResourceFeature.AlmDef.ToString(),
                    FileName = resource_FileName_Default_AlmDefCQ
                },
                new Resource()
                {
                    Name = EResourceFeature.MeasurementMode.ToString(),
                    FileName = resource_FileName_Default_MeasurementMode
                },
                new Resource()
                {
                    Name = EResourceFeature.Icon.ToString(),
                    FileName = resource_FileName_CQ1_Icon
                },
                new Resource()
                {
                    Name = EResourceFeature.AbtPict.ToString(),
                    FileName = resource_FileName_Default_Pict
                },
                new Resource()
                {
                    Name = EResourceFeature.LiPict.ToString(),
                    FileName = resource_FileName_Default_Pict
                },
            };
            return resources;
        }
        #region ICloneableメンバ
        /// <summary>
        /// The copy shares only string references. Assigning a new Name or FileName on either
        /// object leaves the other unchanged, because strings cannot be altered in place.
        /// </summary>
        public object Clone()
        {
            // A shallow copy is enough because both fields are strings.
            return (Resource)this.MemberwiseClone();
        }
        #endregion
    }
}
