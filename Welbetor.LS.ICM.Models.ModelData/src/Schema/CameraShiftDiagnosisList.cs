/*
 * Holds a list of camera shift diagnosis records plus a display message and converts it to and
 * from XML, with one child element per record and the message as an attribute. Clone round-trips
 * through XML, so every record in the copy, including its nested shift result, is a new object.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  /// <summary> CameraShiftDiagnosisList スキーマです。 </summary>
  [Serializable]
  public class CameraShiftDiagnosisList : List<CameraShiftDiagnosis>, ICloneable, ISelfDiagnosisItem
  {
    /// <summary> ＸＭＬ要素名です。 </summary>
    public const string Element_Name = "CameraShiftDiagnosisList";
    /// <summary> 表示情報です。。 </summary>
    private string message = "";

    /// <summary> コンストラクタ。 </summary>
    public CameraShiftDiagnosisList()
    {
    }

    /// <summary> 表示情報をアクセスするプロパティです。 </summary>
    public string Message
    {
      get
      {
        return this.message;
      }

      set
      {
        this.message = value;
      }
    }

    /// <summary> スキーマクラスをＸＭＬ要素から初期化するメソッドです。 </summary>
    public static CameraShiftDiagnosisList GetInstance(XElement element)
    {
      CameraShiftDiagnosisList autoFocusShiftDiagnosisList = new CameraShiftDiagnosisList();
      autoFocusShiftDiagnosisList.SetValuesFromXElement(element, RSSSchemaUtil.NS);
      return autoFocusShiftDiagnosisList;
    }

    /// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
    public XElement GetElement()
    {
      XNamespace ns = RSSSchemaUtil.NS;
      XElement element = new XElement(ns + Element_Name);

      // Each record writes its own nested CameraShiftResult, and records are written in list
      // order.
      for (int i = 0; i < this.Count; i++)
      {
        element.Add(this[i].GetElement());
      }

      // A null Message removes the attribute, and reading it back gives null.
      element.SetAttributeValue(ns + "Message", this.Message);

      return element;
    }

    /// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      // Only CameraShiftDiagnosis children in the schema namespace are read, in document order,
      // and other children are ignored.
      foreach (XElement item in element.Elements(ns + CameraShiftDiagnosis.Element_Name))
      {
        this.Add(CameraShiftDiagnosis.GetInstance(item));
      }
      // A missing Message attribute overwrites the "" default with null.
      this.Message = (string)element.Attribute(ns + "Message");
    }

    /// <summary>
    /// 複製物を取得する。
    /// </summary>
    /// <returns>複製物</returns>
    public object Clone()
    {
      // The copy is parsed from freshly written XML, so no record or shift result object is shared
      // with the original.
      return GetInstance(this.GetElement());
    }
  }
}
