/*
 * Holds the shared XML namespace, its prefix and the schema file name. On first read it builds an
 * XmlSchemaSet from that schema file in the entry assembly's folder and caches it in a static
 * field. The setter can substitute the set, and assigning null makes the next read load it again.
 */
using System.Xml.Schema;
using System.IO;
using System.Reflection;
using Welbetor.LS.CVPP.CVPPUtil;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    public class CVPPSchemaBase
    {
        public static readonly string File_Name = "CVPPSchema.xsd";
        public static readonly string Default_Namespace = "http://www.cvpp.example/CVPP/CVPPSchema/1.0";
        public static readonly string Default_Namespace_Prefix = "cvpp";

        private static XmlSchemaSet xmlSchemaSet;
        public static XmlSchemaSet XmlSchemaSet
        {
            get
            {
                if (xmlSchemaSet == null)
                {
                    FileInfo fileInfo = new FileInfo(Assembly.GetEntryAssembly().Location);
                    xmlSchemaSet = XMLUtil.GetXmlSchemaSet(System.IO.Path.Combine(fileInfo.DirectoryName, File_Name), CVPPSchemaBase.Default_Namespace);
                }
                return xmlSchemaSet;
            }
            set
            {
                xmlSchemaSet = value;
            }
        }
    }
}
