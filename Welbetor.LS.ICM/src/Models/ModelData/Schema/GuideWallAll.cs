/*
 * Holds the widths of a guide wall on all four sides plus an optional Z offset, and converts them
 * to and from a namespace-qualified XML element. GetInstance builds an empty object and fills it
 * from the element's attributes, and GetElement writes the same attributes back, so what one
 * writes the other reads. Clone returns a field copy that is fully independent because every field
 * is a decimal.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Attributes;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  [Serializable]
  public class GuideWallAll : IGuideWall, ICloneable
  {
    #region XML Element Name

    public const string Element_Name = "GuideWallAll";

    #endregion
    #region 属性

    /// <summary>Z座標オフセット値(nm)（※注1）</summary>
    public Decimal? Z { get; set; }

    /// <summary>左側のガイド幅(mm)</summary>
    public Decimal Left { get; set; }

    /// <summary>上側のガイド幅(mm)</summary>
    public Decimal Top { get; set; }

    /// <summary>右側のガイド幅(mm)</summary>
    public Decimal Right { get; set; }

    /// <summary>下側のガイド幅(mm)</summary>
    public Decimal Bottom { get; set; }

    #endregion

    #region メソッド
    public static GuideWallAll GetInstance(XElement element)
    {
      GuideWallAll instance = new GuideWallAll();
      instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);

      return instance;
    }

    public XElement GetElement()
    {
      XNamespace ns = ICMSchemaUtil.NS;
      XElement result = new XElement(ns + Element_Name);

      // Z is written only when it has a value, and reading leaves Z null when the attribute is
      // absent, so a missing offset survives a round trip.
      if (Z.HasValue)
      {
        result.SetAttributeValue(ns + "Z", Z);
      }
      result.SetAttributeValue(ns + "Left", Left);
      result.SetAttributeValue(ns + "Top", Top);
      result.SetAttributeValue(ns + "Right", Right);
      result.SetAttributeValue(ns + "Bottom", Bottom);

      return result;
    }

    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      XAttribute attr;

      attr = element.Attribute(ns + "Z");
      if (attr != null)
      {
        Z = (Decimal)attr;
      }

      // The four widths are required: a missing attribute makes the explicit decimal conversion
      // throw ArgumentNullException.
      Left = (Decimal)element.Attribute(ns + "Left");
      Top = (Decimal)element.Attribute(ns + "Top");
      Right = (Decimal)element.Attribute(ns + "Right");
      Bottom = (Decimal)element.Attribute(ns + "Bottom");
    }
    #endregion

    #region Override functinos
    public object Clone()
    {
      return MemberwiseClone();
    }
    #endregion
  }
}
