/*
 * Static XML helpers: loading one schema file into an XmlSchemaSet under a namespace, validating
 * an XDocument against such a set, and writing an object to a file with XmlSerializer.
 * SerializeXML gets its serializer, writer settings and namespace mapping from
 * GetXmlSerializeItem, which packs them into the private XMLSerializeItem struct.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace Correction
{
    /// <summary>
    /// XML情報ユーティリティクラス
    /// </summary>
    internal class XMLUtil
    {
        /// <summary>
        /// XMLスキーマ情報をロードする。
        /// </summary>
        /// <param name="path">xsdファイルのパス</param>
        /// <param name="ns_uri">名前空間のURI</param>
        /// <returns>ロードされたxsd</returns>
        public static XmlSchemaSet GetXmlSchemaSet(string path, string ns_uri)
        {
            // A missing file gives null rather than an exception, so the result has to be checked
            // for null before use.
            if (!File.Exists(path))
            {
                return null;
            }
            XmlSchemaSet schemaset = new XmlSchemaSet();
            XmlTextReader reader = new XmlTextReader(path);
            // DTD processing is prohibited, so a schema file containing a DTD fails to load with
            // an exception instead of being processed.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            schemaset.Add(ns_uri, reader);
            return schemaset;
        }
        /// <summary>
        /// スキーマチェックしてエラーがあれば例外を送出する。
        /// </summary>
        /// <param name="doc">XMLドキュメント</param>
        /// <param name="xmlSchemaSet">スキーマ</param>
        public static void Validate(XDocument doc, XmlSchemaSet xmlSchemaSet)
        {
            List<string> messages = new List<string>();
            // Only error-level messages are collected and warnings are ignored; because a handler
            // is supplied, validation does not stop at the first error, so all errors are
            // gathered.
            doc.Validate(xmlSchemaSet, delegate(object sender, ValidationEventArgs e)
            {
                if (e.Severity == XmlSeverityType.Error)
                {
                    messages.Add(e.Message);
                }
            });

            if (messages.Count > 0)
            {
                // Only the first error message is reported, as a plain Exception.
                Exception ex = new Exception(messages[0]);
                throw ex;
            }
        }

        /// <summary>
        /// 指定のパスにオブジェクトをシリアライズする。
        /// </summary>
        /// <param name="path">保存先パス</param>
        /// <param name="target">保存するオブジェクト</param>
        /// <param name="defaultprefix">デフォルトXMLネームスペース名</param>
        /// <param name="defaultNameSpace">デフォルトXMLネームスペース</param>
        public static void SerializeXML(string path, object target, string defaultprefix, string defaultNameSpace)
        {
            XMLSerializeItem item = GetXmlSerializeItem(target.GetType(), defaultprefix, defaultNameSpace);
            // FileMode.Create replaces any existing file at path.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                XmlWriter writer = XmlWriter.Create(fs, item.Settings);
                item.Serializer.Serialize(writer, target, item.Namespaces);
            }
        }

        /// <summary>
        /// XML保存に必要な情報の作成
        /// </summary>
        /// <param name="type">XMLファイルを保存する指定クラスタイプ</param>
        private static XMLSerializeItem GetXmlSerializeItem(Type type, string defaultprefix, string defaultNameSpace)
        {
            XmlSerializer serializer = new XmlSerializer(type);
            XmlWriterSettings settings = new XmlWriterSettings();
            // Output is UTF-8, indented and carries an XML declaration.
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = false;
            settings.Indent = true;
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // Sets the single prefix-to-namespace mapping written into the output.
            namespaces.Add(defaultprefix, defaultNameSpace);
            return new XMLSerializeItem() { Serializer = serializer, Settings = settings, Namespaces = namespaces };
        }

        #region XML構造体

        /// <summary>
        /// XMLメタ情報構造体
        /// </summary>
        private struct XMLSerializeItem
        {
            /// <summary>
            /// XMLシリアライザ
            /// </summary>
            public XmlSerializer Serializer { get; set; }
            /// <summary>
            /// XML設定情報
            /// </summary>
            public XmlWriterSettings Settings { get; set; }
            /// <summary>
            /// ネームスペース情報
            /// </summary>
            public XmlSerializerNamespaces Namespaces { get; set; }
        }

        #endregion
    }
}
