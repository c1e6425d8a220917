/*
 * Provides static helpers that move XML between files, strings and objects. GetXmlSchemaSet builds
 * the schema set that Validate then checks an XDocument against. The SerializeXML overloads write
 * UTF-8, indented output with an XML declaration, either from an XDocument or XElement directly or
 * through an XmlSerializer that GetXmlSerializeItem configures, while the Load overloads read back
 * a typed object or a root element. ReadAndCreateDefaultFile hands off to Load, GenDefault and
 * Save members that the target type must expose, and falls back to GenDefault on any failure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Xml.Schema;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.Util
{
    public class XMLUtil
    {
        /// <summary>
        /// Returns the member name from a lambda such as () =&gt; settings.Timeout, giving
        /// "Timeout"; a body that is not a field or property access, such as a method call, makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public static string GetName<T>(Expression<Func<T>> e)
        {
            var member = (MemberExpression)e.Body;
            return member.Member.Name;
        }

        public static XmlSchemaSet GetXmlSchemaSet(string path, string ns_uri)
        {
            // A missing file yields null rather than an exception, so callers must check before
            // passing the set to Validate.
            if (File.Exists(path) == false)
            {
                return null;
            }
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                XmlSchemaSet xmlSchemaSet = new XmlSchemaSet();
                // Add reads the schema from the stream right away, so the stream can be disposed
                // when the using block ends.
                xmlSchemaSet.Add(ns_uri, new XmlTextReader(fileStream));

                return xmlSchemaSet;
            }
        }

        public static void Validate(XDocument doc, XmlSchemaSet xmlSchemaSet)
        {
            List<string> messages = new List<string>();
            // Supplying a handler stops Validate from throwing at the first problem, so every
            // error is gathered while warnings are dropped.
            doc.Validate(
                xmlSchemaSet,
                (sender, e) =>
                {
                    if (e.Severity == XmlSeverityType.Error)
                    {
                        messages.Add(e.Message);
                    }
                });

            // Only the first gathered error message is reported, as a plain Exception.
            if (messages.Count > 0)
            {
                throw new Exception(messages[0]);
            }
        }

        /// <summary>
        /// XML serialize
        /// </summary>
        public static void SerializeXML(string path, XDocument target)
        {
            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = false;
            settings.Indent = true;

            // FileMode.Create replaces an existing file by truncating it.
            using (var fs = new FileStream(path, FileMode.Create))
            using (var writer = XmlWriter.Create(fs, settings))
            {
                target.Save(writer);
            }
        }

        /// <summary>
        /// XML serialize
        /// </summary>
        public static void SerializeXML(string path, XElement target)
        {
            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = false;
            settings.Indent = true;

            using (var fs = new FileStream(path, FileMode.Create))
            using (var writer = XmlWriter.Create(fs, settings))
            {
                target.Save(writer);
            }
        }

        /// <summary>
        /// XMLでシリアライズする
        /// </summary>
        /// <param name="path">書き出し先</param>
        /// <param name="target">保存したいオブジェクト</param>
        public static void SerializeXML(string path, object target, string defaultprefix, string defaultNameSpace)
        {
            // A new serializer and settings are built on every call from the runtime type of
            // target, so a derived type serializes as itself; a null target throws
            // NullReferenceException here.
            XMLSerializeItem item = GetXmlSerializeItem(target.GetType(), defaultprefix, defaultNameSpace);
            using (var fs = new FileStream(path, FileMode.Create))
            using (var writer = XmlWriter.Create(fs, item.Settings))
            {
                item.Serializer.Serialize(writer, target, item.Namespaces);
            }
        }

        /// <summary>
        /// Bundles the three objects GetXmlSerializeItem prepares so the file-writing overload can
        /// take them in one value.
        /// </summary>
        struct XMLSerializeItem
        {
            public XmlSerializer Serializer { get; set; }
            public XmlWriterSettings Settings { get; set; }
            public XmlSerializerNamespaces Namespaces { get; set; }
        }

        /// <summary>
        /// XMLでシリアライズする
        /// </summary>
        /// <param name="target">保存したいXElement</param>
        /// <returns>文字列化されたXML</returns>
        public static string SerializeXML(XElement target)
        {
            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = false;
            settings.Indent = true;
            string ret = null;

            using (var sw = new MemoryStream())
            {
                // The writer is disposed before reading back so its buffered output is flushed; it
                // leaves the MemoryStream open because XmlWriterSettings.CloseOutput defaults to
                // false.
                using (var writer = XmlWriter.Create(sw, settings))
                {
                    target.Save(writer);
                }
                sw.Seek(0, SeekOrigin.Begin);
                // Encoding.UTF8 writes a byte-order mark; StreamReader detects it, so the returned
                // string starts with the declaration rather than the mark.
                using (var sr = new StreamReader(sw))
                {
                    ret = sr.ReadToEnd();
                }
            }
            return ret;
        }

        private static XMLSerializeItem GetXmlSerializeItem(Type type, string defaultprefix, string defaultNameSpace)
        {
            var serializer = new XmlSerializer(type);
            var settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = false;
            settings.Indent = true;
            var namespaces = new XmlSerializerNamespaces();
            // Registers the single prefix-to-namespace mapping that the serializer writes on the
            // output.
            namespaces.Add(defaultprefix, defaultNameSpace);

            return new XMLSerializeItem
            {
                Serializer = serializer,
                Settings = settings,
                Namespaces = namespaces
            };
        }

        /// <summary>
        /// 指定したパス上の.xmlファイルをデシリアライズして返します。
        /// </summary>
        public static T Load<T>(string path)
        {
            // Types without the Serializable attribute are rejected with a localized
            // ArgumentException before the file is touched; a missing file then surfaces as
            // FileNotFoundException from FileStream.
            if ((typeof(T).Attributes & TypeAttributes.Serializable) == 0)
            {
                throw new ArgumentException(string.Format(Resources.EXEC_SerializableAttributeSet, typeof(T).Name));
            }
            var serializer = new XmlSerializer(typeof(T));
            using (var fsin = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var reader = new StreamReader(fsin))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public static XElement Load(string path)
        {
            // Checking up front makes the exception message carry the path.
            if (File.Exists(path) == false)
            {
                throw new FileNotFoundException(path);
            }
            XElement ret;
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (StreamReader reader = new StreamReader(fileStream))
            {
                // Only the root element is returned; the declaration and any nodes outside the
                // root are discarded.
                ret = XDocument.Load(reader).Root;
                reader.Close();
            }
            return ret;
        }

        public static XElement StringToXElement(string xmlStr)
        {
            // Throws XmlException for malformed text.
            return XElement.Parse(xmlStr);
        }

        /// <summary>
        /// 指定したファイルが存在する場合Loadを、存在しない場合GenDefaultを呼び出して返します
        /// </summary>
        /// <param name="createFile">ファールが無いとき、ファイルを作成する</param>
        public static T ReadAndCreateDefaultFile<T>(string path, bool createFile)
            where T : class
        {
            T ret = default(T);
            Type t = typeof(T);
            try
            {
                // T must expose Load(string) and GenDefault() callable without an instance, and
                // Save(string) on an instance; they are looked up by name at run time, so a
                // missing or renamed member fails only when reached.
                if (File.Exists(path))
                {
                    ret = (T)t.InvokeMember("Load", BindingFlags.InvokeMethod, null, null, new object[] { path });
                }
                else
                {
                    ret = (T)t.InvokeMember("GenDefault", BindingFlags.InvokeMethod, null, null, new object[] { });
                    if (createFile)
                    {
                        // A failing Save jumps to the catch, so GenDefault runs a second time and
                        // the value built here is discarded.
                        t.InvokeMember("Save", BindingFlags.InvokeMethod, null, ret, new object[] { path });
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("ReadAndCreateDefaultFile error:{0}", e.Message));

                // Any failure, including a corrupt file or a missing member, falls back to
                // defaults; if GenDefault itself throws here, that exception escapes to the
                // caller.
                ret = (T)t.InvokeMember("GenDefault", BindingFlags.InvokeMethod, null, null, new object[] { });
            }
            return ret;
        }
    }
}
