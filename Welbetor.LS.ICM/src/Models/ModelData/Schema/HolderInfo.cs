/*
 * Describes a sample holder (well position, shape, clamp direction, center, lens window, an
 * optional guide wall, container sites and obstacles) and converts it to and from a
 * namespace-qualified XML element. GetInstance creates an empty holder and fills it through
 * SetValuesFromXElement, which hands each child element to the matching type's own GetInstance.
 * GetElement mirrors this by collecting each child's GetElement output under one root. The guide
 * wall is held through IGuideWall and may be a GuideWallAll or a GuideWallCorner. Clone copies the
 * center, window, guide wall and obstacles, but not the container sites.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Attributes;
using Welbetor.LS.ICM.Models.ModelData.Primitive;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  [Serializable]
  public class HolderInfo : ICloneable
  {
    #region XML Element Name

    public const string Element_Name = "HolderInfo";

    public const string ContainerSites_Element_Name = "ContainerSites";
    public const string ObstacleList_Element_Name = "ObstacleList";
    #endregion

    #region フィールド


    /// <summary> 左側から 0 ～ (Width-1) の列 </summary>
    private int wellColumn;

    /// <summary> 下側から 0 ～ (Height-1) </summary>
    private int wellRow;

    /// <summary>形状</summary>
    private ShapeEnum shape;

    /// <summary>クランプ方向</summary>
    private DirectionType clampDirection;

    /// <summary>ホルダ中心座標</summary>
    private Coord center;

    /// <summary>レンズ用窓サイズ</summary>
    private Coord lensAccessWindowSize;

    /// <summary>ガイド壁</summary>
    private IGuideWall guideWall;

    /// <summary>試料容器搭載サイト壁一覧</summary>
    private List<ContainerSite> containerSites = new List<ContainerSite>();

    /// <summary>障害物一覧</summary>
    private List<Obstacle> obstacleList = new List<Obstacle>();
    #endregion
    #region 属性

    /// <summary> 左側から 0 ～ (Width-1) の列 </summary>
    public int WellColumn
    {
      get
      {
        return this.wellColumn;
      }
      set
      {
        this.wellColumn = value;
      }
    }

    /// <summary> 下側から 0 ～ (Height-1) の行 </summary>
    public int WellRow
    {
      get
      {
        return this.wellRow;
      }
      set
      {
        this.wellRow = value;
      }
    }

    /// <summary>形状</summary>
    public ShapeEnum Shape
    {
      get
      {
        return this.shape;
      }
      set
      {
        this.shape = value;
      }
    }

    /// <summary>クランプ方向</summary>
    public DirectionType ClampDirection
    {
      get
      {
        return this.clampDirection;
      }
      set
      {
        this.clampDirection = value;
      }
    }

    /// <summary>ホルダ中心座標</summary>
    public Coord Center
    {
      get
      {
        return center;
      }
      set
      {
        this.center = value;
      }
    }

    /// <summary>レンズ用窓サイズ</summary>
    public Coord LensAccessWindowSize
    {
      get
      {
        return this.lensAccessWindowSize;
      }
      set
      {
        this.lensAccessWindowSize = value;
      }
    }

    /// <summary>ガイド壁</summary>
    [XmlIgnore]
    public IGuideWall GuideWall
    {
      get
      {
        return this.guideWall;
      }
      set
      {
        this.guideWall = value;
      }
    }

    /// <summary>試料容器搭載サイト壁一覧</summary>
    public List<ContainerSite> ContainerSites
    {
      get
      {
        return this.containerSites;
      }
      set
      {
        this.containerSites = value;
      }
    }

    /// <summary>障害物一覧</summary>
    public List<Obstacle> ObstacleList
    {
      get
      {
        return this.obstacleList;
      }
      set
      {
        this.obstacleList = value;
      }
    }

    /// <summary>全周ガイド壁</summary>
    public GuideWallAll GuideWallAll
    {
      // Returns null both when no wall is set and when the wall is a GuideWallCorner.
      get
      {
        return this.guideWall as GuideWallAll;
      }
    }

    /// <summary>
    /// Kept only in memory: GetElement does not write it and SetValuesFromXElement does not read
    /// it.
    /// </summary>
    [XmlIgnore]
    public SampleContainer MountedSampleContainer
    {
      get;
      set;
    }

    #endregion
    #region メソッド
    public static HolderInfo GetInstance(XElement element)
    {
      HolderInfo instance = new HolderInfo();
      instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);

      return instance;
    }

    public XElement GetElement()
    {
      XNamespace ns = ICMSchemaUtil.NS;
      XElement result = new XElement(ns + Element_Name);

      // Enum values are written as their names, which is the form the Enum.Parse calls expect on
      // read.
      result.SetAttributeValue(ns + "WellColumn", this.WellColumn);
      result.SetAttributeValue(ns + "WellRow", this.WellRow);
      result.SetAttributeValue(ns + "Shape", this.Shape);
      result.SetAttributeValue(ns + "ClampDirection", this.ClampDirection);

      // Center and LensAccessWindowSize must be set before calling. They are written as child
      // elements named Center and LensAccessWindowSize, the names SetValuesFromXElement looks up.
      result.Add(this.Center.GetElement("Center"));
      result.Add(this.LensAccessWindowSize.GetElement("LensAccessWindowSize"));
      if (this.GuideWall != null)
      {
        result.Add(this.GuideWall.GetElement());
      }

      // The ContainerSites element is always written, even when empty, because reading requires
      // it. The obstacle list is written only when non-empty, and reading keeps the default empty
      // list when that element is absent.
      result.Add(this.GetElementContainerSites());
      if (this.ObstacleList.Count > 0)
      {
        result.Add(this.GetElementObstacleList());
      }

      return result;
    }

    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      // Well position, shape and clamp direction are required. A missing WellColumn or WellRow
      // makes the int conversion throw, a missing Shape or ClampDirection makes the Value access
      // throw, and an unknown name makes Enum.Parse throw ArgumentException.
      this.WellColumn = (int)element.Attribute(ns + "WellColumn");
      this.WellRow = (int)element.Attribute(ns + "WellRow");
      this.Shape = (ShapeEnum)Enum.Parse(typeof(ShapeEnum), element.Attribute(ns + "Shape").Value);
      this.ClampDirection = (DirectionType)Enum.Parse(typeof(DirectionType), element.Attribute(ns + "ClampDirection").Value);

      this.Center = Coord.GetInstance(element.Element(ns + "Center"));
      this.LensAccessWindowSize = Coord.GetInstance(element.Element(ns + "LensAccessWindowSize"));

      // A GuideWallAll or GuideWallCorner element is read back; with neither, GuideWall stays null.
      var xeGW = element.Element(ns + "GuideWallAll");
      // The literal name equals GuideWallAll.Element_Name, so a wall written by
      // GuideWallAll.GetElement is found here.
      if (xeGW != null)
      {
        this.GuideWall = GuideWallAll.GetInstance(xeGW);
      }
      // Checked after the all-sides wall, so if both elements appear the corner wall replaces it.
      var xeGWC = element.Element(ns + GuideWallCorner.Element_Name);
      if (xeGWC != null)
      {
        this.GuideWall = GuideWallCorner.GetInstance(xeGWC);
      }

      // ContainerSites is required: each of its child elements, whatever its name, becomes one
      // ContainerSite in document order, and a missing element fails when its children are
      // enumerated.
      this.ContainerSites = GetInstanceContainerSites(element.Element(ns + HolderInfo.ContainerSites_Element_Name));

      var xeOL = element.Element(ns + HolderInfo.ObstacleList_Element_Name);
      if (xeOL != null)
      {
        this.ObstacleList = GetInstanceObstacleList(xeOL);
      }
    }

    private XElement GetElementContainerSites()
    {
      XNamespace ns = ICMSchemaUtil.NS;
      XElement result = new XElement(ns + HolderInfo.ContainerSites_Element_Name);

      for (var i = 0; i < this.ContainerSites.Count; i++)
      {
        result.Add(this.ContainerSites[i].GetElement());
      }

      return result;
    }

    private static List<ContainerSite> GetInstanceContainerSites(XElement element)
    {
      var result = new List<ContainerSite>();

      foreach (var childElement in element.Elements())
      {
        result.Add(ContainerSite.GetInstance(childElement));
      }

      return result;
    }

    private XElement GetElementObstacleList()
    {
      XNamespace ns = ICMSchemaUtil.NS;
      XElement result = new XElement(ns + HolderInfo.ObstacleList_Element_Name);

      foreach (var item in this.ObstacleList)
      {
        result.Add(item.GetElement());
      }

      return result;
    }

    private static List<Obstacle> GetInstanceObstacleList(XElement element)
    {
      var result = new List<Obstacle>();

      // Every child element becomes an Obstacle in document order, regardless of its name.
      foreach (var childElement in element.Elements())
      {
        result.Add(Obstacle.GetInstance(childElement));
      }

      return result;
    }
    #endregion

    #region Override functinos

    public object Clone()
    {
      // MemberwiseClone leaves the ContainerSites list and MountedSampleContainer shared with the
      // original; the lines below replace the other reference fields with copies.
      HolderInfo clone = (HolderInfo)this.MemberwiseClone();
      clone.Center = (Coord)this.Center.Clone();
      clone.LensAccessWindowSize = (Coord)this.LensAccessWindowSize.Clone();

      if (this.GuideWall != null)
      {
        clone.GuideWall = (IGuideWall)this.GuideWall.Clone();
      }

      // A null obstacle list stays null in the clone. Otherwise each Obstacle is cloned into a new
      // list, so adding or removing obstacles on the clone does not affect the original.
      if (this.ObstacleList != null)
      {
        clone.ObstacleList = new List<Obstacle>();
        foreach (var item in this.ObstacleList)
        {
          clone.ObstacleList.Add((Obstacle)item.Clone());
        }
      }

      return clone;
    }
    #endregion
  }
}
