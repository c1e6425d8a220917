/*
 * Loads, saves and converts XML in the ICM namespace. Load returns a file's root element. Save
 * stamps the icm prefix declaration on an element and writes it through XMLUtil with an optional
 * stylesheet instruction. XmlSchemaSet lazily loads ICMSchema.xsd from the entry assembly's
 * folder. The reflection helpers build typed values by calling Parse, GetInstance, Load,
 * GenDefault or Save members found on the target type, and ReadAndCreateDefaultFile falls back to
 * generated defaults when a file is missing or unreadable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Schema;
using Welbetor.LS.ICM.LocalizeResource.Properties;


namespace Welbetor.LS.ICM.Util
{
  public class ICMSchemaUtil
  {
    public const string File_Name = "ICMSchema.xsd";
    public const string Default_Namespace = "http://schemas.example/imaging/ICMSchema/1.0";
    public const string Default_Namespace_Prefix = "icm";

    public static readonly XNamespace NS = Default_Namespace;
    public const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffzzz";
    public const string TimeSpanFormat = "PnYnMnDTnHnMnS";

    private static XmlSchemaSet xmlSchemaSet;
    /// <summary>
    /// Loaded on the first read from ICMSchema.xsd beside the entry assembly and then cached. The
    /// setter replaces the cache, and setting null makes the next read load the file again; there
    /// is no locking.
    /// </summary>
    public static XmlSchemaSet XmlSchemaSet
    {
      get
      {
        if (xmlSchemaSet == null)
        {
          FileInfo fi = new FileInfo(Assembly.GetEntryAssembly().Location);
          xmlSchemaSet = XMLUtil.GetXmlSchemaSet(Path.Combine(fi.DirectoryName, File_Name), NS.NamespaceName);
        }

        return xmlSchemaSet;
      }
      set
      {
        xmlSchemaSet = value;
      }
    }
    
    /// <summary>
    /// A missing file throws FileNotFoundException. Any read or parse failure is rethrown as
    /// FileLoadException carrying the localized message, the path in brackets and the original
    /// error.
    /// </summary>
    public static XElement Load(string path)
    {
      if (!File.Exists(path))
      {
        throw new FileNotFoundException(path);
      }

      XElement root;
      try
      {
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
          using (var streamReader = new StreamReader(stream))
          {
            root = XDocument.Load(streamReader).Root;
            streamReader.Close();
          }
          stream.Close();
        }
      }
      catch (Exception e)
      {
        throw new FileLoadException(Resources.EXEC_ICMSchemaUtil_LoadError + "[" + path + "]", e);
      }

      return root;
    }

    public static void Save(string fileName, XElement element, string xsltName = null)
    {

      // Declaring xmlns:icm on the root lets elements in NS serialize with the icm prefix instead
      // of repeating the namespace; the caller's element is modified.
      element.SetAttributeValue(XNamespace.Xmlns + Default_Namespace_Prefix, NS.NamespaceName);

      // When xsltName is set, a stylesheet instruction points to xsltName plus .xslt; e.g. Report
      // gives href="Report.xslt".
      var doc = string.IsNullOrEmpty(xsltName) ?
        new XDocument(
          new XDeclaration("1.0", "utf-8", null),
          element) :
        new XDocument(
          new XDeclaration("1.0", "utf-8", null),
          new XProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + xsltName + ".xslt\""),
          element);

      // A bare file name has no directory part, so folder creation is skipped and the path
      // resolves against the current folder.
      var dir = Path.GetDirectoryName(fileName);
      if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
      {
        Directory.CreateDirectory(dir);
      }

      XMLUtil.SerializeXML(fileName, doc);
    }

    /// <summary>
    /// string is returned as is because it has no Parse method. Any other T needs a public static
    /// Parse(string); for int this calls int.Parse. Errors thrown inside Parse arrive wrapped in
    /// TargetInvocationException.
    /// </summary>
    public static T FromStringUseParseMethod<T>(string str)
    {
      if (typeof(string) == typeof(T))
      {
        return (T)(object)str;
      }

      return (T)typeof(T).InvokeMember("Parse", BindingFlags.InvokeMethod, null, null, new object[] { str });
    }

    /// <summary>
    /// T must expose a public static GetInstance that takes an XElement.
    /// </summary>
    public static T FromXElementUseGetInstanceMethod<T>(XElement obj)
    {
      return (T)typeof(T).InvokeMember("GetInstance", BindingFlags.InvokeMethod, null, null, new object[] { obj });
    }

    /// <summary>
    /// T must provide static Load(string), static GenDefault() and an instance Save(string). An
    /// existing file is loaded; otherwise a default is generated and, when createFile is set, saved
    /// to path. Any failure in these steps is traced and a fresh default is returned unsaved; an
    /// exception from that last GenDefault call is not caught.
    /// </summary>
    public static T ReadAndCreateDefaultFile<T>(string path, bool createFile) where T : class
    {
      T t = default;

      var type = typeof(T);

      try
      {
        if (File.Exists(path))
        {
          t = (T)type.InvokeMember("Load", BindingFlags.InvokeMethod, null, null, new object[] { path });
        }
        else
        {
          // デフォルトファイルを生成する
          t = (T)type.InvokeMember("GenDefault", BindingFlags.InvokeMethod, null, null, new object[] { });
          if (createFile)
          {
            type.InvokeMember("Save", BindingFlags.InvokeMethod, null, t, new object[] { path });
          }
        }
      }
      catch (Exception e)
      {
        Trace.WriteLine("ReadAndCreateDefaultFile error:" + e.Message);
        t = (T)type.InvokeMember("GenDefault", BindingFlags.InvokeMethod, null, null, new object[] { });
      }

      return (T)t;
    }
  }
}
