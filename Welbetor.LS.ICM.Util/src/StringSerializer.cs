using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// XML 文字列とオブジェクトを相互に変換します。
  /// Written for the build (no part holds it): only the members that the Images and Models parts call.
  /// </summary>
  public static class StringSerializer<T>
  {
    /// <summary>
    /// オブジェクトを XML 文字列にする
    /// </summary>
    public static string EncodeToXML(T instance)
    {
      var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
      using (var ms = new MemoryStream())
      {
        using (var writer = XmlWriter.Create(ms, settings))
        {
          new XmlSerializer(typeof(T)).Serialize(writer, instance);
        }
        return Encoding.UTF8.GetString(ms.ToArray());
      }
    }

    /// <summary>
    /// XML 文字列からオブジェクトを作る
    /// </summary>
    public static T DecodeFromXML(string xml)
    {
      using (var reader = new StringReader(xml))
      {
        return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
      }
    }
  }
}
