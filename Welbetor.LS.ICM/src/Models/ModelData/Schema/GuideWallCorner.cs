/*
 * Holds the horizontal and vertical guide widths of a corner-type guide wall and converts them to
 * and from a namespace-qualified XML element with Width and Height attributes. GetInstance reads
 * what GetElement writes, and Clone gives an independent copy since both fields are decimals.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  [Serializable]
  public class GuideWallCorner : IGuideWall, ICloneable
  {
    #region XML Element Name

    public const string Element_Name = "GuideWallCorner";

    #endregion
    #region 属性

    /// <summary>左右のガイド幅(mm)</summary>
    public Decimal Width { get; set; }

    /// <summary>上下のガイド幅(mm)</summary>
    public Decimal Height { get; set; }
    #endregion

    #region メソッド
    public static GuideWallCorner GetInstance(XElement element)
    {
      GuideWallCorner instance = new GuideWallCorner();
      instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);

      return instance;
    }

    public XElement GetElement()
    {
      XNamespace ns = ICMSchemaUtil.NS;
      XElement result = new XElement(ns + Element_Name);

      result.SetAttributeValue(ns + "Width", Width);
      result.SetAttributeValue(ns + "Height", Height);

      return result;
    }

    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      // Both attributes are required; a missing one makes the explicit decimal conversion throw
      // ArgumentNullException.
      Width = (Decimal)element.Attribute(ns + "Width");
      Height = (Decimal)element.Attribute(ns + "Height");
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
