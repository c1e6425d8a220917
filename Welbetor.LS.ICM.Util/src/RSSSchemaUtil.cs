using System.Xml.Linq;

namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// 自己診断結果ファイル (RSSSchema) の名前空間と読み書き
  /// Written for the build (no part holds it): only the members that ModelData calls, in the form of ICMSchemaUtil.
  /// </summary>
  public class RSSSchemaUtil
  {
    public const string Default_Namespace = "http://schemas.example/imaging/RSSSchema/1.0";
    public const string Default_Namespace_Prefix = "rss";

    public static readonly XNamespace NS = Default_Namespace;

    public static XElement Load(string path)
    {
      return ICMSchemaUtil.Load(path);
    }

    public static void Save(string fileName, XElement element, string xsltName = null)
    {
      element.SetAttributeValue(XNamespace.Xmlns + Default_Namespace_Prefix, NS.NamespaceName);
      ICMSchemaUtil.Save(fileName, element, xsltName);
    }
  }
}
