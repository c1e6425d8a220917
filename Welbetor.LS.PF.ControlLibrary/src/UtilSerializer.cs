/*
 * Serializes objects to indented XML text whose declaration names UTF-8, and reads such text back.
 * The StringWriter subclass only reports UTF-8 as its encoding, which the XML writer copies into
 * the declaration.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// UTF-8に対応したXMLシリアライザー
    /// </summary>
    /// <typeparam name="T">対象クラス</typeparam>
    internal class UtilSerializer<T>
    {
        /// <summary>
        /// XMLにシリアライズして文字列で返す
        /// </summary>
        /// <param name="instance">対象インスタンス</param>
        /// <returns>シリアライズした文字列</returns>
        public static string Serialize(T instance)
        {
            StringBuilder s = new StringBuilder();
            using (StringWriterUTF8 outFS = new StringWriterUTF8(s))
            {
                using (XmlTextWriter xtw = new XmlTextWriter(outFS))
                {
                    xtw.Formatting = Formatting.Indented;
                    // Writes the XML declaration, taking its encoding attribute from the writer's
                    // Encoding property.
                    xtw.WriteStartDocument();
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(xtw, instance); // シリアライズ 
                }
            }
            // The string is read after both writers are disposed, which flushes any buffered
            // output into the builder.
            return s.ToString();
        }

        /// <summary>
        /// XMLの文字列からデシリアライズする
        /// </summary>
        /// <param name="str">XML文字列</param>
        /// <returns>デシリアライズ結果</returns>
        public static T DeSerialize(string str)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            T result;
            using (var sr = new System.IO.StringReader(str))
            {
                // XmlSerializer throws InvalidOperationException when the text is not valid XML
                // for T.
                result = (T)serializer.Deserialize(sr);
            }

            return result;
        }
    }

    /// <summary>
    /// 文字列エンコードがUTF-8となっているStringWriter
    /// </summary>
    internal class StringWriterUTF8 : System.IO.StringWriter
    {
        /// <summary>
        /// エンコード(UTF-8)
        /// </summary>
        public override Encoding Encoding
        {
            // StringWriter otherwise reports UTF-16, and that would then appear in the
            // declaration.
            get { return Encoding.UTF8; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="sb">文字列ビルダー</param>
        public StringWriterUTF8(StringBuilder sb) : base(sb)
        {
        }
    }
}
