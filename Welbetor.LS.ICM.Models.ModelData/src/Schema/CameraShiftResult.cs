/*
 * Holds the X and Y shift amounts of the observation image and of the recording image as integers,
 * and converts them to and from an XML element with four attributes. The caller of GetElement
 * chooses the element name, while GetInstance reads the attributes from whatever element it is
 * given. Clone makes a full copy, though the class is not declared ICloneable.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  /// <summary> CameraShiftResult スキーマです。 </summary>
  [Serializable]
  public class CameraShiftResult
  {
    /// <summary> ＸＭＬ要素名です。 </summary>
    public const string Element_Name = "CameraShiftResult";
    /// <summary> 観察用画像と撮影用画像のずれ量を格納するための変数群です。</summary>
    private int originalImageShiftX;
    /// <summary>
    /// Each of the four fields keeps one axis for one image; no range is enforced, so values may be
    /// negative or 0.
    /// </summary>
    private int originalImageShiftY;
    private int recordingImageShiftX;
    private int recordingImageShiftY;

    /// <summary>
    /// 観察用画像と撮影用画像のずれ量をアクセスするプロパティ群です。
    /// </summary>
    public int OriginalImageShiftX { get => this.originalImageShiftX; set => this.originalImageShiftX = value; }
    public int OriginalImageShiftY { get => this.originalImageShiftY; set => this.originalImageShiftY = value; }
    public int RecordingImageShiftX { get => this.recordingImageShiftX; set => this.recordingImageShiftX = value; }
    public int RecordingImageShiftY { get => this.recordingImageShiftY; set => this.recordingImageShiftY = value; }

    /// <summary> スキーマクラスをＸＭＬ要素から初期化するメソッドです。 </summary>
    public static CameraShiftResult GetInstance(XElement element)
    {
      // The element passed in must not be null, and its name is not checked.
      CameraShiftResult cameraShiftResult = new CameraShiftResult();
      cameraShiftResult.SetValuesFromXElement(element, RSSSchemaUtil.NS);
      return cameraShiftResult;
    }
    /// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
    public XElement GetElement(string element_name)
    {
      // CameraShiftDiagnosis passes "CameraShiftResult", the same text as Element_Name, and reads
      // the child back under that name.
      XNamespace ns = RSSSchemaUtil.NS;
      XElement element = new XElement(ns + element_name);

      // All four values are always written, 0 included.
      element.SetAttributeValue(ns + "OriginalImageShiftX", this.OriginalImageShiftX);
      element.SetAttributeValue(ns + "OriginalImageShiftY", this.OriginalImageShiftY);
      element.SetAttributeValue(ns + "RecordingImageShiftX", this.RecordingImageShiftX);
      element.SetAttributeValue(ns + "RecordingImageShiftY", this.RecordingImageShiftY);

      return element;
    }

    /// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      // Each attribute is required: a missing one makes the int cast throw, and non-integer text
      // throws a FormatException.
      this.OriginalImageShiftX = (int)element.Attribute(ns + "OriginalImageShiftX");
      this.OriginalImageShiftY = (int)element.Attribute(ns + "OriginalImageShiftY");
      this.RecordingImageShiftX = (int)element.Attribute(ns + "RecordingImageShiftX");
      this.RecordingImageShiftY = (int)element.Attribute(ns + "RecordingImageShiftY");
    }


    /// <summary>
    /// 複製物を取得する。
    /// </summary>
    /// <returns>複製物</returns>
    public object Clone()
    {
      // With only int fields, the shallow copy is fully independent of the original.
      return this.MemberwiseClone() as CameraShiftResult;
    }
  }
}
