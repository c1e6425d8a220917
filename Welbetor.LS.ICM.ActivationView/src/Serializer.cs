using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// XML文字列(UTF-8)へのシリアライザー
    /// </summary>
    internal class Serializer<T>
    {
        /// <summary>
        /// XMLにシリアライズして文字列で返す
        /// </summary>
        public static string Serialize(T instance)
        {
            var sb = new StringBuilder();
            // A plain StringWriter reports UTF-16, so the XML declaration would say utf-16; the
            // override makes it say utf-8.
            using (var sw = new StringWriterUTF8(sb))
            using (var xtw = new XmlTextWriter(sw) { Formatting = Formatting.Indented })
            {
                // The declaration's encoding attribute is taken from the writer's Encoding.
                xtw.WriteStartDocument();
                new XmlSerializer(typeof(T)).Serialize(xtw, instance);
            }
            // Read only after both writers are disposed, so everything has been flushed into sb.
            return sb.ToString();
        }

        /// <summary>
        /// XML文字列からデシリアライズする
        /// </summary>
        public static T DeSerialize(string str)
        {
            using (var sr = new StringReader(str))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(sr);
            }
        }

        /// <summary>
        /// エンコードがUTF-8となるStringWriter
        /// </summary>
        private class StringWriterUTF8 : StringWriter
        {
            public StringWriterUTF8(StringBuilder sb) : base(sb) { }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
