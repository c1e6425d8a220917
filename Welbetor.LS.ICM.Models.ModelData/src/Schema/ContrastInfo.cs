/*
 * Holds a minimum and maximum integer pair and converts it to and from an XML element with Min and
 * Max attributes. GetElement takes the element name from the caller, so the same class can appear
 * under different names, and GetInstance reads from any element it is given. Clone returns a
 * shallow copy.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  /// <summary> ContrastInfo スキーマです。 </summary>
  [Serializable]
  public class ContrastInfo : ICloneable
  {
    /// <summary> 最小値 </summary>
    private int min;

    /// <summary> 最大値 </summary>
    private int max;

    /// <summary> コンストラクタ。 </summary>
    public ContrastInfo()
    {
    }

    /// <summary> 最小値をアクセスするプロパティです。 </summary>
    public int Min
    {
      get
      {
        return this.min;
      }

      set
      {
        this.min = value;
      }
    }

    /// <summary> 最大値をアクセスするプロパティです。 </summary>
    public int Max
    {
      get
      {
        return this.max;
      }

      set
      {
        this.max = value;
      }
    }

    /// <summary> スキーマクラスをＸＭＬ要素から初期化するメソッドです。 </summary>
    public static ContrastInfo GetInstance(XElement element)
    {
      // The element must not be null, and its name is not checked.
      ContrastInfo contrastInfo = new ContrastInfo();
      contrastInfo.SetValuesFromXElement(element, RSSSchemaUtil.NS);
      return contrastInfo;
    }
    /// <summary> ＸＭＬ要素を取得するメソッドです。 </summary>
    public XElement GetElement(string element_name)
    {
      // The caller supplies the element name, because the class has no Element_Name of its own.
      XNamespace ns = RSSSchemaUtil.NS;
      XElement element = new XElement(ns + element_name);

      // Both values are always written as given; the code does not require Min to be at most Max.
      element.SetAttributeValue(ns + "Min", this.Min);
      element.SetAttributeValue(ns + "Max", this.Max);

      return element;
    }
    /// <summary> ＸＭＬ要素から値をセットするメソッドです。 </summary>
    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      // Both attributes are required, and a missing one makes the int cast throw.
      this.Min = (int)element.Attribute(ns + "Min");
      this.Max = (int)element.Attribute(ns + "Max");
    }

    /// <summary>
    /// 複製物を取得する。
    /// </summary>
    /// <returns>複製物</returns>
    public object Clone()
    {
      // With two int fields, the shallow copy is fully independent of the original.
      return this.MemberwiseClone() as ContrastInfo;
    }
  }
}
