/*
 * Reads the UUID and Creator attributes of the OME root element stored in the image description of
 * a TIFF's first frame. From them it derives a measurement ID, a software name and a software
 * version. Load is the entry point: it reads the attributes while the file is open, then runs
 * SplitUUID and SplitCreator after closing it. Each split overwrites a default (a random GUID,
 * "CQ1 Software", "-") only when it finds a matching piece.
 */
namespace Welbetor.LS.PFData.MetaData.CQ1 {

  using System;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Windows.Media.Imaging;
  using System.Xml.Linq;

  using Welbetor.LS.PF.Utility;

  /// <summary>
  /// 画像ファイルのOMEヘッダー情報を取得するクラス
  /// </summary>
  internal class CQ1OMEHeader {

    /// <summary>
    /// UUID
    /// </summary>
    private string uuid = null;
    /// <summary>
    /// 作成者
    /// </summary>
    private string creator = null;

    public string UUID {
      get { return this.uuid; }
      set { this.uuid = value; }
    }

    public string Creator {
      get { return this.creator; }
      set { this.creator = value; }
    }

    /// <summary>
    /// 測定ID
    /// </summary>
    private string measurementID = Guid.NewGuid().ToString();
    /// <summary>
    /// Getter : 測定ID
    /// </summary>
    public string MeasurementID {
      get { return this.measurementID; }
      set { this.measurementID = value; }
    }

    /// <summary>
    /// 測定機器名
    /// </summary>
    private string measurementSoftwareName = "CQ1 Software";
    /// <summary>
    /// Getter : 測定機器名
    /// </summary>
    public string MeasurementSoftwareName {
      get { return this.measurementSoftwareName; }
      set { this.measurementSoftwareName = value; }
    }

    /// <summary>
    /// 測定機器バージョン
    /// </summary>
    private string measurementSoftwareVersion = "-";
    /// <summary>
    /// Getter : 測定機器バージョン
    /// </summary>
    public string MeasurementSoftwareVersion {
      get { return this.measurementSoftwareVersion; }
      set { this.measurementSoftwareVersion = value; }
    }

    /// <summary>
    /// 画像ファイルのOMEヘッダーからUUIDとCreatorを読み込む
    /// </summary>
    /// <param name="path">画像ファイルの絶対パス</param>
    public static CQ1OMEHeader Load(string path) {
      CQ1OMEHeader header = new CQ1OMEHeader();
      using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
        TiffBitmapDecoder dec = new TiffBitmapDecoder(fs, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
        BitmapSource bs = dec.Frames[0];
        BitmapMetadata md = bs.Metadata as BitmapMetadata;
        // The description text is the OME-XML document. The string cast assumes the query returns
        // text.
        string wholeText = (string)md.GetQuery(Exif.ImageDescription.ToString());
        StringBuilder builder = new StringBuilder();
        // OMEの開始タグまでをコピーし、終了タグを付加する
        using (StringReader reader = new StringReader(wholeText)) {
          // Lines are copied up to and including the first line that starts with "<OME", so the
          // OME start tag and all its attributes must sit on that single line. Adding "</OME>"
          // turns that opening tag into a complete element that XElement can parse on its own.
          while (reader.Peek() > -1) {
            string line = reader.ReadLine();
            builder.AppendLine(line);
            if (line.Trim().StartsWith("<OME")) {
              builder.AppendLine("</OME>");
              break;
            }
          }
        }
        XElement omeData = XElement.Parse(builder.ToString());

        // Both attributes are required: if either is missing, .Value throws NullReferenceException
        // and Load fails.
        header.UUID = omeData.Attribute("UUID").Value;
        header.Creator = omeData.Attribute("Creator").Value;
      }
      header.SplitUUID();
      header.SplitCreator();

      return header;
    }

    /// <summary>
    /// UUIDから測定IDを抽出
    /// </summary>
    private void SplitUUID() {
      // Splits on ':' and tries the parts from last to first, keeping the first one that parses as
      // a GUID. For "urn:uuid:<guid>", the last part wins. guid.ToString() writes lowercase
      // hyphenated form, so braces or uppercase letters in the source are normalized.
      if (this.UUID == null) {
        return;
      }
      foreach (var datum in this.UUID.Split(':').Reverse()) {
        Guid guid;
        if (Guid.TryParse(datum, out guid) == true) {
          this.MeasurementID = guid.ToString();
          return;
        }
      }
    }

    /// <summary>
    /// Creatorから測定機器名、測定ソフトウェアバージョンを抽出
    /// </summary>
    private void SplitCreator() {
      // Scans the comma-separated parts from last to first and each part's space-separated tokens
      // from left to right. The first token that counts as a version becomes the version, and the
      // tokens before it become the name. For example, "Tool Suite 2.1" gives the name "Tool
      // Suite" and the version "2.1". "Tool, 2.1" finds the version in the last part, then takes
      // the name "Tool" from the earlier part.
      if (this.Creator == null) {
        return;
      }
      bool isExistCreatorVersion = false;
      bool isExistSoftwareName = false;
      foreach (var datum in this.Creator.Split(',').Reverse()) {
        StringBuilder name = new StringBuilder();
        foreach (var unit in datum.Split(' ')) {
          var trimedUnit = unit.Trim();
          if (trimedUnit.Length == 0) {
            continue;
          }
          // IsMatch is unanchored and both digit runs may be empty, so any token containing a '.'
          // counts as a version, such as "v2.0" or "Inc.".
          if (!isExistCreatorVersion && System.Text.RegularExpressions.Regex.IsMatch(trimedUnit, @"[0-9]*\.[0-9]*.*")) {
            this.MeasurementSoftwareVersion = trimedUnit;
            isExistCreatorVersion = true;
            if (isExistSoftwareName) {
              break;
            }
            // Once a name has started in this part, the version ends it, so tokens after the
            // version are not added to the name.
            if (name.Length != 0) {
              break;
            }
          } else if (!isExistSoftwareName) {
            name.Append(trimedUnit + " ");
          }
        }
        if (!isExistSoftwareName && name.Length > 0) {
          // Cuts off the single trailing space left by the last appended token.
          this.MeasurementSoftwareName = name.ToString(0, name.Length - 1);
          isExistSoftwareName = true;
        }
        if (isExistCreatorVersion && isExistSoftwareName) {
          break;
        }
      }
    }
  }
}
