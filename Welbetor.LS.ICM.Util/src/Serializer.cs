using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Util
{
  /// <summary>
  /// 設定オブジェクトを XML ファイルに保存・読み込みします。ファイルは DefaultPath の下の「型名.xml」です。
  /// Written for the build (no part holds it): only the members that the device emulator parts call.
  /// </summary>
  public class Serializer<T> where T : class
  {
    private readonly T instance;

    public Serializer(T instance)
    {
      this.instance = instance;
    }

    /// <summary>
    /// 保存・読み込み先のフォルダ (型ごとに共有)
    /// </summary>
    public static string DefaultPath { get; set; }

    /// <summary>
    /// 保存する XML の先頭にスタイルシート (型名.xslt) の定義を入れるか (021 PFSystemProfileMaker は入れない)
    /// </summary>
    public bool IsStylesheetDefineInserted { get; set; } = true;

    /// <summary>
    /// DefaultPath の下の既定ファイル
    /// </summary>
    public static string DefaultFileName
    {
      get { return Path.Combine(DefaultPath ?? "", typeof(T).Name + ".xml"); }
    }

    /// <summary>
    /// 保存した XML が参照するスタイルシート (型名.xslt と 型名.css) を、あれば srcDir から dstDir へ上書きコピーする
    /// </summary>
    public static void CopyXsltCss(string srcDir, string dstDir)
    {
      foreach (var ext in new[] { ".xslt", ".css" })
      {
        var src = Path.Combine(srcDir ?? "", typeof(T).Name + ext);
        var dst = Path.Combine(dstDir ?? "", typeof(T).Name + ext);
        if (File.Exists(src) && !string.Equals(Path.GetFullPath(src), Path.GetFullPath(dst), StringComparison.OrdinalIgnoreCase))
        {
          File.Copy(src, dst, true);
        }
      }
    }

    /// <summary>
    /// 既定ファイルから読み込む。読めないときは null
    /// </summary>
    public static T Load()
    {
      return Load(DefaultFileName);
    }

    /// <summary>
    /// ファイルから読み込む。ファイルが無いとき、読めないときは null
    /// </summary>
    public static T Load(string fileName)
    {
      if (!File.Exists(fileName))
      {
        return null;
      }
      try
      {
        using (var stream = File.OpenRead(fileName))
        {
          return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
      }
      catch (InvalidOperationException)
      {
        return null;
      }
    }

    /// <summary>
    /// 指定ファイルへ保存する
    /// </summary>
    public void Save(string fileName)
    {
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
      using (var stream = File.Create(fileName))
      {
        Write(stream);
      }
    }

    /// <summary>
    /// 既定ファイルへ保存する
    /// </summary>
    public void Save()
    {
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DefaultFileName)));
      using (var stream = File.Create(DefaultFileName))
      {
        Write(stream);
      }
    }

    private void Write(Stream stream)
    {
      if (!IsStylesheetDefineInserted)
      {
        new XmlSerializer(typeof(T)).Serialize(stream, instance);
        return;
      }
      var writer = new XmlTextWriter(stream, Encoding.UTF8) { Formatting = Formatting.Indented };
      writer.WriteStartDocument();
      writer.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + typeof(T).Name + ".xslt\"");
      new XmlSerializer(typeof(T)).Serialize(writer, instance);
      writer.Flush();
    }
  }
}
