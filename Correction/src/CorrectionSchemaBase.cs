/*
 * Supplies the XML schema set for the Correction namespace. It is loaded on first use from
 * CorrectionSchema.xsd beside the entry assembly and cached in one static field that all callers
 * share.
 */
#pragma warning disable 1591

namespace Correction {
    using System.Reflection;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    
    
    public class CorrectionSchemaBase {
        #region 変数
        public static readonly string File_Name = "CorrectionSchema.xsd";
        public static readonly string Default_Namespace = "http://www.welbetor.co.jp/LSC/CorrectionSchema/1.0";
        public static readonly string Default_Namespace_Prefix = "lsc";
        private static XmlSchemaSet xmlSchemaSet;
        #endregion

        #region プロパティ
        public static System.Xml.Schema.XmlSchemaSet XmlSchemaSet {
            get {
                if (xmlSchemaSet == null) {
                    // Loading happens only while the field is null. Assigning null through the
                    // setter makes the next read reload the file, and any set assigned here is
                    // returned as is.
                    FileInfo fileInfo = new FileInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
                    string schemaFilePath = System.IO.Path.Combine(fileInfo.DirectoryName, CorrectionSchemaBase.File_Name);
                    xmlSchemaSet = XMLUtil.GetXmlSchemaSet(schemaFilePath, CorrectionSchemaBase.Default_Namespace);
                }
                return xmlSchemaSet;
            }
            set {
                xmlSchemaSet = value;
            }
        }
        #endregion
    }
}
#pragma warning restore 1591
