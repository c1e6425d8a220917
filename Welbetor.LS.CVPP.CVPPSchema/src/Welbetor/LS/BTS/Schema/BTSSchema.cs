/*
 * Supplies the BTS XML schema set, loaded once from BTSSchema.xsd in the entry executable's
 * directory, and computes how many megabytes a measurement data directory occupies.
 */
using Welbetor.LS.CVPP.CVPPUtil;
using System.IO;

namespace Welbetor.LS.BTS.Schema
{
    public class BTSSchemaBase
    {
        public static readonly string File_Name = "BTSSchema.xsd";

        internal static readonly string Default_Namespace = "http://www.welbetor.co.jp/BTS/BTSSchema/1.0";
        internal static readonly string Default_Namespace_Prefix = "bts";

        public static System.Xml.Schema.XmlSchemaSet XmlSchemaSet
        {
            get
            {
                // The file is loaded only on the first read. Assigning a set replaces it, and
                // assigning null makes the next read load the file again.
                if (xmlSchemaSet == null)
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
                    xmlSchemaSet = Welbetor.LS.CVPP.CVPPUtil.XMLUtil.GetXmlSchemaSet(System.IO.Path.Combine(fileInfo.DirectoryName, File_Name), Default_Namespace);
                }
                return xmlSchemaSet;
            }
            set
            {
                xmlSchemaSet = value;
            }
        }
        private static System.Xml.Schema.XmlSchemaSet xmlSchemaSet = null;
    }

    public class BTSDataUtil
    {
        public static double GetMeasurementDataSizeMB(string dir)
        {
            // This check sits outside the try block, so a missing directory reaches the caller
            // instead of the fallback.
            if (Directory.Exists(dir) == false)
            {
                throw new DirectoryNotFoundException("Path not found:" + dir);
            }

            string measurementDataPath = Path.Combine(dir, MeasurementData.default_file_name);
            double sizeMB = 0;
            try
            {
                if (File.Exists(measurementDataPath))
                {
                    // Only records of type IMG listed in the measurement file are counted.
                    sizeMB = XMLUtil.Load<MeasurementData>(measurementDataPath)
                                    .GetMeasurementDataSize(dir, MeasurementData.RecordType.IMG.ToString());
                }
                else
                {
                    // Thrown only to send a missing MeasurementData file into the same fallback as
                    // a load or size failure.
                    throw new FileNotFoundException(measurementDataPath);
                }
            }
            catch
            {
                // 例外時はデータ構造を参照せずにファイルサイズを取得2
                sizeMB = DiskChecker.GetFolderMB(dir);
            }
            return sizeMB;
        }
    }
}
