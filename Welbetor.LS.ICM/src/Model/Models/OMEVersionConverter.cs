/*
 * Converts OME metadata XML text to the current schema before deserializing it into OME.OME.
 * DecodeOME reads the schema version from the text, looks up a conversion function in convFuncDic,
 * applies it and passes the result to StringSerializer. Older versions are rewritten by an XSLT
 * stylesheet loaded from an application resource. The compiled stylesheet and its resource URI are
 * held in static fields that every call shares.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Windows;
using System.Windows.Resources;
using System.Collections.Generic;
using System.IO;
using System.Text;
using OME;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    public class OMEVersionConverter
    {
        private static XslCompiledTransform xslt;
        static private string cashedVersion = "";

        /// <summary>
        /// Keys are the 11-character version strings that DecodeOME cuts out. A version with no
        /// entry makes the indexer throw KeyNotFoundException.
        /// </summary>
        static Dictionary<string, Func<string, string>> convFuncDic = new Dictionary<string, Func<string, string>>(){    
            { "OME/2011-06", XMLTransformOME2011to2012},
            { "OME/2012-06", Nop}
    };

        public static OME.OME DecodeOME(string omeXmlText)
        {
            int index = omeXmlText.LastIndexOf("Schemas/OME");
            // The version starts 8 characters past the last "Schemas/OME", right after "Schemas/".
            // For text containing "Schemas/OME/2011-06" this yields "OME/2011-06".
            string OMEVer = omeXmlText.Substring(index + 8, 11);
            omeXmlText = convFuncDic[OMEVer](omeXmlText);
            return StringSerializer<OME.OME>.DecodeFromXML(omeXmlText);
        }

        //XMLの変換が不要である場合はこのNopメソッドが使われます。
        private static string Nop(string xmlStr)
        {
            return xmlStr;
        }

        private static string XMLTransformOME2011to2012(string xmlStr)
        {
            return XMLTransform(xmlStr, "/CV1kModel;component/Models/OME/2011-06-to-2012-06.xsl");
        }

        //OMEのXMLを解析する前に、現在のOMEのタグ情報に置き換える。
        private static string XMLTransform(string xmlStr, string xsltResourceUri)
        {
            // The stylesheet is compiled again only when a different resource URI is requested;
            // repeated calls with the same URI reuse xslt.
            if (cashedVersion != xsltResourceUri)
            {
                cashedVersion = xsltResourceUri;

                Uri uri = new Uri(xsltResourceUri, UriKind.Relative);
                StreamResourceInfo info = Application.GetResourceStream(uri);
                XmlTextReader stylesheetReader = new XmlTextReader(info.Stream);
                xslt = new XslCompiledTransform(true);
                xslt.Load(stylesheetReader);
            }

            using (var sr = new StringReader(xmlStr))
            {
                var sourceReader = new XmlTextReader(sr);
                // With no resolver, external references in the source document are not fetched
                // during the transform.
                sourceReader.XmlResolver = null;
                var strBuilder = new StringBuilder();
                var resultWriter = new XmlTextWriter(new StringWriter(strBuilder));

                xslt.Transform(sourceReader, resultWriter);
                return strBuilder.ToString();
            }
        }
    }
}
