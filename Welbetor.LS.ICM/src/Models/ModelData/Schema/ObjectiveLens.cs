/*
 * Holds one objective lens description and moves it to and from an XML element under
 * ICMSchemaUtil.NS. GetInstance builds an empty lens and fills it through SetValuesFromXElement.
 * GetElement writes the same attributes and child elements back; the shape list is always written,
 * while the revolver position and correction collar list are written only when set. Static
 * factories return fixed presets whose ID stays at its "NA" default and whose collar list stays
 * null. Clone gives the copy its own product information, shape list and collar list, and equality
 * and hashing both go through CreateKeyString, which is built only from ID and product name, so
 * optical values never decide equality.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
  /// <summary>対物レンズの情報を表すクラスです。</summary>
  [Serializable]
  public class ObjectiveLens : ICloneable, IEquatable<ObjectiveLens>
  {
    /// <summary>
    /// Equals the text id_ starts with and the text CreateKeyString treats as meaning the lens has
    /// no ID of its own.
    /// </summary>
    public const string UnkonownID = "NA";
    /// <summary>貯蔵位置に表示される内容に対応した識別子</summary>
    private int? revolverPosition_ = new int?();
    /// <summary>対物レンズを一意に識別するID</summary>
    private string id_ = "NA";
    /// <summary>倍率</summary>
    private Decimal magnification_;
    /// <summary>液浸タイプ</summary>
    private ImmersionType immersion_;
    /// <summary>開口数</summary>
    private Decimal na_;
    /// <summary>ワーキングディスタンス</summary>
    private Decimal workingDistance;
    /// <summary>ロングレンズかどうか</summary>
    private bool isLongLens_;
    /// <summary>Fluorタイプ</summary>
    private PurposeType purpose_;
    /// <summary>焦点距離</summary>
    private Decimal focalLength_;
    /// <summary>対物レンズ搭載時のレンズ高さ</summary>
    private Decimal lensHeight_;
    /// <summary>FN値[mm]</summary>
    private Decimal fieldNumber_;
    /// <summary>推奨カバーガラス厚[mm]</summary>
    private Decimal targetCoverGlassThickness_;
    /// <summary>製品情報を表すクラス</summary>
    private ProductInformation productInformation_;
    /// <summary>対物レンズの形状情報リスト</summary>
    private List<ObjectiveLensShapeInfo> objectiveLensShapeInfoList_ = new List<ObjectiveLensShapeInfo>();
    /// <summary>補正環の位置情報リスト</summary>
    private CorrectionCollarPositionList correctionCollarPositionList_;
    /// <summary>
    /// Same name GetElement gives the element it creates for a lens.
    /// </summary>
    public const string Element_Name = "ObjectiveLens";
    /// <summary>
    /// Same name GetElementObjectiveLensShapeInfoList gives its element and SetValuesFromXElement
    /// looks up when reading the shape list.
    /// </summary>
    public const string ObjectiveLensShapeInfoList_Element_Name = "ObjectiveLensShapeInfoList";

    /// <summary>貯蔵位置に表示される内容に対応した識別子</summary>
    public int? RevolverPosition
    {
      get
      {
        // Null means no position. GetElement then leaves the RevolverPosition attribute off, and
        // SetValuesFromXElement turns a missing attribute back into null, so null survives a round
        // trip.
        return this.revolverPosition_;
      }
      set
      {
        this.revolverPosition_ = value;
      }
    }

    /// <summary>対物レンズを一意に識別するID</summary>
    public string ID
    {
      get
      {
        // Starts as "NA" through the field initializer, but SetValuesFromXElement assigns null
        // when the ID attribute is missing. CreateKeyString gives the same key for null and "NA",
        // because concatenating null adds nothing.
        return this.id_;
      }
      set
      {
        this.id_ = value;
      }
    }

    /// <summary>倍率</summary>
    public Decimal Magnification
    {
      get
      {
        return this.magnification_;
      }
      set
      {
        this.magnification_ = value;
      }
    }

    /// <summary>液浸タイプ</summary>
    public ImmersionType Immersion
    {
      get
      {
        return this.immersion_;
      }
      set
      {
        this.immersion_ = value;
      }
    }

    /// <summary>開口数</summary>
    public Decimal NA
    {
      get
      {
        return this.na_;
      }
      set
      {
        this.na_ = value;
      }
    }

    /// <summary>ワーキングディスタンス</summary>
    public Decimal WorkingDistance
    {
      get
      {
        // The factories assign the workingDistance field directly instead of going through this
        // setter; today both paths store the same value.
        return this.workingDistance;
      }
      set
      {
        this.workingDistance = value;
      }
    }

    /// <summary>ロングレンズかどうか</summary>
    public bool IsLongLens
    {
      get
      {
        return this.isLongLens_;
      }
      set
      {
        this.isLongLens_ = value;
      }
    }

    /// <summary>Fluorタイプ</summary>
    public PurposeType Purpose
    {
      get
      {
        return this.purpose_;
      }
      set
      {
        this.purpose_ = value;
      }
    }

    /// <summary>焦点距離</summary>
    public Decimal FocalLength
    {
      get
      {
        return this.focalLength_;
      }
      set
      {
        this.focalLength_ = value;
      }
    }

    /// <summary>対物レンズ搭載時のレンズ高さ</summary>
    public Decimal LensHeight
    {
      get
      {
        return this.lensHeight_;
      }
      set
      {
        this.lensHeight_ = value;
      }
    }

    /// <summary>FN値[mm]</summary>
    public Decimal FN
    {
      get
      {
        return this.fieldNumber_;
      }
      set
      {
        this.fieldNumber_ = value;
      }
    }

    /// <summary>推奨カバーガラス厚[mm]</summary>
    public Decimal TargetCoverGlassThickness
    {
      get
      {
        return this.targetCoverGlassThickness_;
      }
      set
      {
        this.targetCoverGlassThickness_ = value;
      }
    }

    /// <summary>製品情報を表すクラス</summary>
    public ProductInformation ProductInformation
    {
      get
      {
        // Starts null. GetElement, Clone and CreateKeyString (and so Equals and GetHashCode)
        // dereference it, so a lens made with the bare constructor needs this set before any of
        // those run.
        return this.productInformation_;
      }
      set
      {
        this.productInformation_ = value;
      }
    }

    /// <summary>対物レンズの形状情報リスト</summary>
    public List<ObjectiveLensShapeInfo> ObjectiveLensShapeInfoList
    {
      get
      {
        // Returns the live list, not a copy, so callers that add or remove entries change what
        // GetElement writes and what Clone copies; both of those iterate it and expect it to be
        // non-null.
        return this.objectiveLensShapeInfoList_;
      }
      set
      {
        this.objectiveLensShapeInfoList_ = value;
      }
    }

    /// <summary>補正環の位置情報リスト</summary>
    public CorrectionCollarPositionList CorrectionCollarPositionList
    {
      get
      {
        // Null and empty both count as no collar for IsCorrectionCollarMounted, but GetElement
        // writes the child whenever the list is non-null, so an empty list still produces an
        // element.
        return this.correctionCollarPositionList_;
      }
      set
      {
        this.correctionCollarPositionList_ = value;
      }
    }

    /// <summary>補正環があるかどうかのフラグ</summary>
    public bool IsCorrectionCollarMounted
    {
      get
      {
        // Example: a null list or one with Count 0 gives false, and a list with one position gives
        // true. The null check must come first; the && short-circuit keeps Count from being read
        // on null.
        return this.correctionCollarPositionList_ != null && this.correctionCollarPositionList_.Count > 0;
      }
    }

    /// <summary>対物レンズ観察原点位置：絶対位置(TopDeck基準)单位：mm</summary>
    [XmlIgnore]
    public Decimal ObserveOrignAbs_mm { get; set; }

    /// <summary>対物レンズAF観察原点位置：絶対位置(TopDeck基準)单位：mm</summary>
    [XmlIgnore]
    public Decimal AFObserveOrignAbs_mm { get; set; }

    /// <summary>画像シフト方向オフセットX：um</summary>
    [XmlIgnore]
    public Decimal OffsetX_um { get; set; }

    /// <summary>画像シフト方向オフセットY：um</summary>
    [XmlIgnore]
    public Decimal OffsetY_um { get; set; }

    /// <summary>
    /// XMLの要素を<see cref="T:Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens" />のインスタンスに変換します。
    /// </summary>
    /// <param name="element">変換対象のXMLの要素を表す<see cref="T:System.Xml.Linq.XElement" />クラスのオブジェクト</param>
    /// <returns>変換結果である<see cref="T:Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens" />クラスのインスタンス</returns>
    public static ObjectiveLens GetInstance(XElement element)
    {
      // Starts from the field defaults and lets SetValuesFromXElement overwrite them. The
      // XmlIgnore position and offset properties are never read from XML, so they stay 0 in the
      // returned lens.
      ObjectiveLens objectiveLens = new ObjectiveLens();
      objectiveLens.SetValuesFromXElement(element, ICMSchemaUtil.NS);
      return objectiveLens;
    }

    /// <summary>
    /// <see cref="T:Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens" />のインスタンスをXMLの要素に変換します。
    /// </summary>
    /// <returns>変換結果であるXMLの要素を表す<see cref="T:System.Xml.Linq.XElement" />クラスのオブジェクト</returns>
    public XElement GetElement()
    {
      // The XmlIgnore position and offset values are not written here, so a lens passed through
      // GetElement and then GetInstance comes back with them at 0.
      XNamespace ns = ICMSchemaUtil.NS;
      // Every attribute and child name is qualified with ICMSchemaUtil.NS, matching the lookups in
      // SetValuesFromXElement; names in another namespace would not be found on read.
      XElement XobjectiveLensElement = new XElement(ns + "ObjectiveLens");
      // Value is read only when HasValue is true. With no value the attribute is left off, which
      // the reader maps back to null.
      if (this.RevolverPosition.HasValue)
        XobjectiveLensElement.SetAttributeValue(ns + "RevolverPosition", (object) this.RevolverPosition.Value);
      // SetAttributeValue with a null value removes the attribute instead of writing one, so a
      // null ID is stored as a missing ID attribute and read back as null.
      XobjectiveLensElement.SetAttributeValue(ns + "ID", (object) this.ID);
      // Decimal values are converted to XML's culture-invariant text, the same form the (Decimal)
      // casts in SetValuesFromXElement parse, so a value such as 0.16 keeps its dot in any locale.
      XobjectiveLensElement.SetAttributeValue(ns + "Magnification", (object) this.Magnification);
      // Enum values are written as their member names, which is what Enum.Parse expects on read;
      // renaming an ImmersionType or PurposeType member stops older stored lenses from parsing.
      XobjectiveLensElement.SetAttributeValue(ns + "Immersion", (object) this.Immersion);
      XobjectiveLensElement.SetAttributeValue(ns + "NA", (object) this.NA);
      XobjectiveLensElement.SetAttributeValue(ns + "WorkingDistance", (object) this.WorkingDistance);
      // Written as lowercase true or false, the form the (bool) cast accepts on read.
      XobjectiveLensElement.SetAttributeValue(ns + "IsLongLens", (object) this.IsLongLens);
      XobjectiveLensElement.SetAttributeValue(ns + "Purpose", (object) this.Purpose);
      XobjectiveLensElement.SetAttributeValue(ns + "FocalLength", (object) this.FocalLength);
      XobjectiveLensElement.SetAttributeValue(ns + "LensHeight", (object) this.LensHeight);
      XobjectiveLensElement.SetAttributeValue(ns + "FN", (object) this.FN);
      XobjectiveLensElement.SetAttributeValue(ns + "TargetCoverGlassThickness", (object) this.TargetCoverGlassThickness);
      // Throws if ProductInformation is null. The child is named ProductInformation, the name
      // SetValuesFromXElement looks up.
      XobjectiveLensElement.Add((object) this.ProductInformation.GetElement("ProductInformation", true));
      // Always added, even for an empty list, because SetValuesFromXElement reads this child
      // without a null check.
      XobjectiveLensElement.Add((object) this.GetElementObjectiveLensShapeInfoList());
      // Optional child. It is absent when the list is null, and the reader turns that absence back
      // into null.
      if (this.CorrectionCollarPositionList != null)
        XobjectiveLensElement.Add((object) this.CorrectionCollarPositionList.GetElement());
      return XobjectiveLensElement;
    }

    /// <summary>
    /// 指定した要素から<see cref="T:Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens" />クラスのプロパティを設定します
    /// </summary>
    /// <param name="element">設定元のXML要素</param>
    /// <param name="ns">ネームスペース</param>
    private void SetValuesFromXElement(XElement element, XNamespace ns)
    {
      XAttribute xattribute = element.Attribute(ns + "RevolverPosition");
      // A missing attribute becomes null. A present attribute that is not an integer makes the int
      // cast throw FormatException.
      this.RevolverPosition = xattribute == null ? new int?() : new int?((int) xattribute);
      // Casting a missing attribute to string yields null, not "NA", so ID can be null after
      // reading.
      this.ID = (string) element.Attribute(ns + "ID");
      // The non-nullable Decimal and bool casts here and below throw ArgumentNullException when
      // their attribute is missing, so each of these attributes is required on read.
      this.Magnification = (Decimal) element.Attribute(ns + "Magnification");
      // A missing Immersion attribute throws on .Value. Enum.Parse is case-sensitive here, also
      // accepts a numeric string, and throws ArgumentException for an unknown name; Purpose below
      // follows the same rules.
      this.Immersion = (ImmersionType) Enum.Parse(typeof (ImmersionType), element.Attribute(ns + "Immersion").Value);
      this.NA = (Decimal) element.Attribute(ns + "NA");
      this.WorkingDistance = (Decimal) element.Attribute(ns + "WorkingDistance");
      this.IsLongLens = (bool) element.Attribute(ns + "IsLongLens");
      this.Purpose = (PurposeType) Enum.Parse(typeof (PurposeType), element.Attribute(ns + "Purpose").Value);
      this.FocalLength = (Decimal) element.Attribute(ns + "FocalLength");
      this.LensHeight = (Decimal) element.Attribute(ns + "LensHeight");
      this.FN = (Decimal) element.Attribute(ns + "FN");
      this.TargetCoverGlassThickness = (Decimal) element.Attribute(ns + "TargetCoverGlassThickness");
      // The ProductInformation child is looked up by name and passed on as found, which may be
      // null.
      this.ProductInformation = Welbetor.LS.ICM.Models.ModelData.Schema.ProductInformation.GetInstance(element.Element(ns + "ProductInformation"));
      // Required: GetInstanceObjectiveLensShapeInfoList calls Elements() on this element, which
      // throws NullReferenceException when the child is missing.
      this.ObjectiveLensShapeInfoList = ObjectiveLens.GetInstanceObjectiveLensShapeInfoList(element.Element(ns + "ObjectiveLensShapeInfoList"));
      // Unlike the shape list, the collar list child is optional and is left null when absent.
      XElement xelement = element.Element(ns + "CorrectionCollarPositionList");
      this.CorrectionCollarPositionList = xelement == null ? (CorrectionCollarPositionList) null : Welbetor.LS.ICM.Models.ModelData.Schema.CorrectionCollarPositionList.GetInstance(xelement);
    }

    /// <summary>
    /// <see cref="P:Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens.ObjectiveLensShapeInfoList" />をXMLの要素に変換します。
    /// </summary>
    /// <returns>変換結果であるXMLの要素を表す<see cref="T:System.Xml.Linq.XElement" />クラスのオブジェクト</returns>
    private XElement GetElementObjectiveLensShapeInfoList()
    {
      // Entries are written in list order. An empty list yields an empty element, which the reader
      // parses back into an empty list.
      XElement XobjectiveLensShapeInfoList = new XElement(ICMSchemaUtil.NS + "ObjectiveLensShapeInfoList");
      for (int index = 0; index < this.ObjectiveLensShapeInfoList.Count; ++index)
        XobjectiveLensShapeInfoList.Add((object) this.ObjectiveLensShapeInfoList[index].GetElement());
      return XobjectiveLensShapeInfoList;
    }

    /// <summary>
    /// 指定したXMLの要素を<see cref="T:System.Collections.Generic.List`1" />のインスタンスに変換します。
    /// </summary>
    /// <param name="element">変換対象のXMLの要素(エレメント)を表す<see cref="T:System.Xml.Linq.XElement" />クラスのオブジェクト</param>
    /// <returns>変換結果である<see cref="T:System.Collections.Generic.List`1" />クラスのインスタンス</returns>
    private static List<ObjectiveLensShapeInfo> GetInstanceObjectiveLensShapeInfoList(XElement element)
    {
      List<ObjectiveLensShapeInfo> shapeInfoList = new List<ObjectiveLensShapeInfo>();
      // Every child element is parsed as a shape entry regardless of its name, in document order,
      // so the list keeps the order GetElementObjectiveLensShapeInfoList wrote.
      foreach (XElement element1 in element.Elements())
        shapeInfoList.Add(ObjectiveLensShapeInfo.GetInstance(element1));
      return shapeInfoList;
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO4X対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLSAPO4X対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO4X()
    {
      // Presets use object initializers on a fresh lens. ID stays "NA", RevolverPosition and
      // CorrectionCollarPositionList stay null, and the XmlIgnore values stay 0, so
      // CreateKeyString keys each preset by product name alone.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO4X"
        },
        Magnification = 4.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.16M,
        workingDistance = 13.0M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 31.89M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Entries run from the lowest Height upward while Diameter shrinks, and here the last
            // Height, 31.89, equals LensHeight. Nothing in this class enforces either relation.
            Height = 27.0M,
            Diameter = 28M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 31.89M,
            Diameter = 15M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO10X2対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLSAPO10X2対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO10X2()
    {
      // Each call builds a new instance with its own lists, so callers may change the result
      // without affecting later calls.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO10X2"
        },
        Magnification = 10.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.4M,
        workingDistance = 3.1M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 41.79M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Three entries with Height rising 34.9, 39.3, 41.79 while Diameter falls; the last
            // Height matches LensHeight.
            Height = 34.9M,
            Diameter = 28M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 39.3M,
            Diameter = 17.7M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41.79M,
            Diameter = 11.5M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO20X対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLSAPO20X対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO20X()
    {
      // Differs from the 10X preset in Magnification, NA, WorkingDistance, LensHeight and the
      // shape list. FocalLength 45.06, FN 26.5 and cover glass thickness 0.17 are shared.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO20X"
        },
        Magnification = 20.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.75M,
        workingDistance = 0.6M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 44.29M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Four entries; the final Height, 44.29, equals LensHeight.
            Height = 37.4M,
            Diameter = 28M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41M,
            Diameter = 18.3M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41.4M,
            Diameter = 17.1M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 44.29M,
            Diameter = 6M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO40X2対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLSAPO40X2対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO40X2()
    {
      // NA 0.95 is the highest among the Dry presets here, and the working distance of 0.18 is the
      // smallest among them.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO40X2"
        },
        Magnification = 40.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.95M,
        workingDistance = 0.18M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 44.71M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Five entries; Height climbs from 26.1 to 44.71, which equals LensHeight.
            Height = 26.1M,
            Diameter = 31M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 35.8M,
            Diameter = 30M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41.5M,
            Diameter = 22M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.7M,
            Diameter = 17.8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 44.71M,
            Diameter = 7.2M
          }
        }
      };
    }

    /// <summary>インスタンス化して返す</summary>
    /// <returns>LUCPLFLN20X対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_LUCPLFLN20X()
    {
      // IsLongLens is true, and TargetCoverGlassThickness is 1.25 instead of the 0.17 most presets
      // use. FocalLength 45.34 and FN 22 also differ from the 45.06 and 26.5 of the first four
      // presets.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "LUCPLFLN20X"
        },
        Magnification = 20.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.45M,
        workingDistance = 6.6M,
        IsLongLens = true,
        Purpose = PurposeType.Fluor,
        LensHeight = 36.9M,
        FocalLength = 45.34M,
        FN = 22M,
        TargetCoverGlassThickness = 1.25M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Two entries share Height 33.5 with Diameters 21.8 then 17, so Height never decreases
            // here but can repeat. The last Height equals LensHeight 36.9.
            Height = 23.4M,
            Diameter = 29M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 24.4M,
            Diameter = 27M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 33.1M,
            Diameter = 27M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 33.5M,
            Diameter = 21.8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 33.5M,
            Diameter = 17M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 36.9M,
            Diameter = 11.5M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUCPLFLN20X対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UCPLFLN20X対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UCPLFLN20X()
    {
      // IsLongLens is false, although the preset shares FocalLength 45.34, FN 22 and cover glass
      // thickness 1.25 with the previous one.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UCPLFLN20X"
        },
        Magnification = 20.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.7M,
        workingDistance = 1.02M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 43.2M,
        FocalLength = 45.34M,
        FN = 22M,
        TargetCoverGlassThickness = 1.25M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Four entries, ending at Height 43.2, which equals LensHeight.
            Height = 23M,
            Diameter = 31.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 24.7M,
            Diameter = 29M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41.1M,
            Diameter = 24.4M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 43.2M,
            Diameter = 6.9M
          }
        }
      };
    }

    /// <summary>インスタンス化して返す</summary>
    /// <returns>LUCPLFLN40X対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_LUCPLFLN40X()
    {
      // Another long-lens preset using the 45.34 focal length, FN 22 and 1.25 cover glass
      // thickness values.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "LUCPLFLN40X"
        },
        Magnification = 40.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.6M,
        workingDistance = 2.7M,
        IsLongLens = true,
        Purpose = PurposeType.Fluor,
        LensHeight = 40.94M,
        FocalLength = 45.34M,
        FN = 22M,
        TargetCoverGlassThickness = 1.25M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Height 39.1 appears twice, with Diameters 19.2 and 12.3. The last Height, 40.1, is
            // below LensHeight 40.94, so code reading these lists must not assume the last entry
            // equals LensHeight.
            Height = 23.3M,
            Diameter = 29M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 24.3M,
            Diameter = 26M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 35.3M,
            Diameter = 26M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 39.1M,
            Diameter = 19.2M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 39.1M,
            Diameter = 12.3M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 40.1M,
            Diameter = 9.5M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLFLN10X2PH対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLFLN10X2PH対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLFLN10X2PH()
    {
      // Purpose is PurposeType.PH rather than Fluor; the remaining values follow the 45.06 focal
      // length, FN 26.5 and 0.17 cover glass thickness values.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLFLN10X2PH"
        },
        Magnification = 10.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.3M,
        workingDistance = 10.0M,
        IsLongLens = false,
        Purpose = PurposeType.PH,
        LensHeight = 34.89M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Two entries; the second, at Height 34.89, matches LensHeight.
            Height = 24.8M,
            Diameter = 24M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 34.89M,
            Diameter = 13.6M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLFLN20X2PH対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLFLN20X2PH対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLFLN20X2PH()
    {
      // Second PH preset, with NA 0.5 and a working distance of 2.0.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLFLN20X2PH"
        },
        Magnification = 20.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.5M,
        workingDistance = 2.0M,
        IsLongLens = false,
        Purpose = PurposeType.PH,
        LensHeight = 42.79M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Heights 35.2, 40.05, 41.10, 42.79 rise while Diameters fall. The trailing zero in
            // 41.10 is kept in the decimal's scale, so it shows when the value is written as text,
            // yet the value compares equal to 41.1.
            Height = 35.2M,
            Diameter = 26.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 40.05M,
            Diameter = 15.8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41.10M,
            Diameter = 14.4M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.79M,
            Diameter = 9.4M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO20XO対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLSAPO20XO対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO20XO()
    {
      // First Oil immersion preset. Immersion reaches XML as the member name Oil.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO20XO"
        },
        Magnification = 20.0M,
        Immersion = ImmersionType.Oil,
        NA = 0.85M,
        workingDistance = 0.17M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 44.72M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Four entries ending at 44.72, equal to LensHeight.
            Height = 36.9M,
            Diameter = 30M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41.8M,
            Diameter = 22M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.6M,
            Diameter = 18.8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 44.72M,
            Diameter = 6.7M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLFLN40XO対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLFLN40XO対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLFLN40XO()
    {
      // NA 1.30 and WorkingDistance 0.20 keep their trailing zeros as decimal scale: they are
      // written that way in XML but compare equal to 1.3 and 0.2.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLFLN40XO"
        },
        Magnification = 40.0M,
        Immersion = ImmersionType.Oil,
        NA = 1.30M,
        workingDistance = 0.20M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 44.69M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Three entries ending at 44.69, equal to LensHeight.
            Height = 39.0M,
            Diameter = 30M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 43M,
            Diameter = 19.3M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 44.69M,
            Diameter = 9.4M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO60XO対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLSAPO60XO対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO60XO()
    {
      // Oil preset with NA 1.35 and working distance 0.50, sharing the 45.06, 26.5 and 0.17
      // values.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO60XO"
        },
        Magnification = 60.0M,
        Immersion = ImmersionType.Oil,
        NA = 1.35M,
        workingDistance = 0.50M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 44.74M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // The first three pairs match those of the 100X preset, and the two lists differ after
            // that. Each factory builds separate entry objects, so editing one preset's list does
            // not touch the other's.
            Height = 36.9M,
            Diameter = 30M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41.6M,
            Diameter = 22M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.6M,
            Diameter = 18.8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.8M,
            Diameter = 17.2M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 44.74M,
            Diameter = 9.2M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO100XO対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLSAPO100XO対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO100XO()
    {
      // Highest magnification and NA of all presets here, 100 and 1.4.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO100XO"
        },
        Magnification = 100.0M,
        Immersion = ImmersionType.Oil,
        NA = 1.4M,
        workingDistance = 0.13M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 44.76M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Five entries ending at 44.76, equal to LensHeight.
            Height = 36.9M,
            Diameter = 30M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41.6M,
            Diameter = 22M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.6M,
            Diameter = 18.8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 43.2M,
            Diameter = 17.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 44.76M,
            Diameter = 6.6M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO60XW対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLSAPO60XW対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO60XW()
    {
      // The only Water immersion preset; the other values follow the 45.06, 26.5 and 0.17 values.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO60XW"
        },
        Magnification = 60.0M,
        Immersion = ImmersionType.Water,
        NA = 1.2M,
        workingDistance = 0.28M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 44.61M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Five entries ending at 44.61, equal to LensHeight.
            Height = 36.3M,
            Diameter = 31.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 39.7M,
            Diameter = 24.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42M,
            Diameter = 17.1M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.5M,
            Diameter = 15.8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 44.61M,
            Diameter = 8.5M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO30XS対物レンズの情報でインスタンス化して返す。</summary>
    /// <returns>UPLSAPO30XS対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO30XS()
    {
      // Silicone immersion, with its own FocalLength of 44.89 and FN 22.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO30XS"
        },
        Magnification = 30.0M,
        Immersion = ImmersionType.Silicone,
        NA = 1.05M,
        workingDistance = 0.80M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 44.09M,
        FocalLength = 44.89M,
        FN = 22M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Nine entries, the longest list here. Height 40.9 appears twice (Diameter 30.5 then
            // 25.1), and Diameters 30.5, 25.1 and 8 each repeat, so code reading these lists must
            // allow equal neighbours. The last Height, 43.79, is below LensHeight 44.09.
            Height = 21.9M,
            Diameter = 31.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 26.4M,
            Diameter = 30.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 40.9M,
            Diameter = 30.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 40.9M,
            Diameter = 25.1M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 41.6M,
            Diameter = 25.1M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.6M,
            Diameter = 23.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 43.1M,
            Diameter = 18.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 43.6M,
            Diameter = 8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 43.79M,
            Diameter = 8M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でUPLSAPO60XS_F  対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>UPLSAPO60XS_F対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_UPLSAPO60XS()
    {
      // Second Silicone preset; its FocalLength of 44.79 differs from the 44.89 of the previous
      // one.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "UPLSAPO60XS"
        },
        Magnification = 60.0M,
        Immersion = ImmersionType.Silicone,
        NA = 1.3M,
        workingDistance = 0.30M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 44.59M,
        FocalLength = 44.79M,
        FN = 22M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Four entries ending at 44.59, equal to LensHeight.
            Height = 36.1M,
            Diameter = 31.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.1M,
            Diameter = 22.8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 42.9M,
            Diameter = 18.5M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 44.59M,
            Diameter = 5.4M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でPLAPON2X対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>PLAPON2X対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_PLAPON2X()
    {
      // Lowest magnification and NA of the presets here, 2 and 0.08.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "PLAPON2X"
        },
        Magnification = 2.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.08M,
        workingDistance = 6.2M,
        IsLongLens = false,
        Purpose = PurposeType.Fluor,
        LensHeight = 38.69M,
        FocalLength = 45.06M,
        FN = 26.5M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // Two entries. 33.80 keeps its trailing zero in the decimal's scale, and the last
            // Height equals LensHeight 38.69.
            Height = 33.80M,
            Diameter = 28M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 38.69M,
            Diameter = 18.7M
          }
        }
      };
    }

    /// <summary>デフォルト値クラスのデフォルト値でLUCPLFLN20XPH対物レンズの情報でインスタンス化して返す</summary>
    /// <returns>LUCPLFLN20XPH対物レンズの情報でインスタンス化されたObjectiveLensクラス</returns>
    public static ObjectiveLens GenDefault_LUCPLFLN20XPH()
    {
      // Same values as the long-lens 20X Fluor preset except Purpose PH, FocalLength 45.37, cover
      // glass thickness 0.17 and its own product name. The different name gives it a different
      // CreateKeyString key, so the two never compare equal.
      return new ObjectiveLens()
      {
        ProductInformation = new ProductInformation()
        {
          Manufacturer = "Olympus",
          Name = "LUCPLFLN20XPH"
        },
        Magnification = 20.0M,
        Immersion = ImmersionType.Dry,
        NA = 0.45M,
        workingDistance = 6.6M,
        IsLongLens = true,
        Purpose = PurposeType.PH,
        LensHeight = 36.9M,
        FocalLength = 45.37M,
        FN = 22M,
        TargetCoverGlassThickness = 0.17M,
        ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
        {
          new ObjectiveLensShapeInfo()
          {
            // This shape list repeats the long-lens 20X Fluor preset's list entry for entry,
            // though as separate objects.
            Height = 23.4M,
            Diameter = 29M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 24.4M,
            Diameter = 27M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 33.1M,
            Diameter = 27M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 33.5M,
            Diameter = 21.8M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 33.5M,
            Diameter = 17M
          },
          new ObjectiveLensShapeInfo()
          {
            Height = 36.9M,
            Diameter = 11.5M
          }
        }
      };
    }

    /// <summary>
    /// <see cref="T:Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens" />のクローンオブジェクトを作成します。
    /// </summary>
    /// <returns><see cref="T:Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens" />が持っているプロパティの情報を持ったクローンオブジェクト</returns>
    public object Clone()
    {
      // MemberwiseClone copies every field, including the decimals, ID, RevolverPosition and the
      // XmlIgnore values. The three reference-type members still point at this lens's objects
      // until they are replaced below.
      ObjectiveLens objectiveLens = (ObjectiveLens) this.MemberwiseClone();
      // Throws if ProductInformation is null; the copy is given its own product information object
      // rather than sharing this one.
      objectiveLens.ProductInformation = (ProductInformation) this.ProductInformation.Clone();
      // A new list is required: the memberwise copy still holds this lens's list, and adding
      // clones to it would change the original too.
      objectiveLens.ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>();
      // Each entry is cloned in order, so edits to an entry of the copy leave the original's
      // entries alone.
      foreach (ObjectiveLensShapeInfo shapeInfo in this.ObjectiveLensShapeInfoList)
        ((IList<ObjectiveLensShapeInfo>) objectiveLens.ObjectiveLensShapeInfoList).Add((ObjectiveLensShapeInfo) shapeInfo.Clone());
      // When the list is null, the memberwise copy already holds null, so nothing more is needed.
      if (this.CorrectionCollarPositionList != null)
        objectiveLens.CorrectionCollarPositionList = (CorrectionCollarPositionList) this.CorrectionCollarPositionList.Clone();
      return (object) objectiveLens;
    }

    /// <summary>等値性を判断するキーのStringオブジェクトを生成します。</summary>
    /// <returns>対物レンズ情報を含む文字列</returns>
    public string CreateKeyString()
    {
      // Example: ID "NA" with Name "Lens1" gives "Lens1", and ID "7" gives "7Lens1". A null ID
      // also takes the concatenation branch, but null concatenates as empty, so it too yields
      // "Lens1".
      if (!(this.ID != "NA"))
        return this.ProductInformation.Name;
      return this.ID + this.ProductInformation.Name;
    }

    /// <summary>ハッシュ値を生成します。</summary>
    /// <returns>ハッシュ値</returns>
    public override int GetHashCode()
    {
      // The hash comes only from ID and product name. Changing either while the lens is a HashSet
      // member or a Dictionary key leaves it filed under its old hash; optical values never affect
      // the hash.
      return this.CreateKeyString().GetHashCode();
    }

    /// <summary>
    /// 現在の<see cref="T:Welbetor.LS.ICM.Models.ModelData.Schema.ObjectiveLens" />オブジェクトが指定した<see cref="T:System.Object" />オブジェクトと等しいかど
    /// うかを判断します。
    /// </summary>
    /// <param name="obj">現在のオブジェクトと比較する<see cref="T:System.Object" />オブジェクト。 </param>
    /// <returns>オブジェクトが同一の場合はtrue,異なる場合はfalse</returns>
    public override bool Equals(object obj)
    {
      // Any object that is not an ObjectiveLens, null included, gives false.
      if (obj is ObjectiveLens)
        return this.Equals(obj as ObjectiveLens);
      return false;
    }

    /// <summary>等値性を判断します。</summary>
    /// <param name="other">等値性を判断するオブジェクト</param>
    /// <returns>オブジェクトが同一の場合はtrue,異なる場合はfalse</returns>
    public bool Equals(ObjectiveLens other)
    {
      // other must not be null, because its GetHashCode is called directly. Equal hashes still
      // fall through to the exact key comparison, since different keys can share a hash; unequal
      // hashes return false at once.
      if (this.GetHashCode() == other.GetHashCode())
        return this.CreateKeyString() == other.CreateKeyString();
      return false;
    }
  }
}
