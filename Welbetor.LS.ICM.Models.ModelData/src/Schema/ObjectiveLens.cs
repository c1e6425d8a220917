/*
 * Holds the data for one objective lens and converts it to and from an XElement in the
 * ICMSchemaUtil.NS namespace. GetInstance feeds SetValuesFromXElement, and GetElement writes the
 * same attributes back. BitValue and ID are coupled: assigning BitValue rewrites ID as a six-digit
 * binary string, and an ID assigned while BitValue is 0 becomes "NA". That ID plus the product
 * name forms the key used by GetHashCode and Equals, so lenses compare by bit code and name rather
 * than by optics or revolver position. Static factories build preset lenses, GetZProperStepDic
 * hands out copies of a preset step table, and Clone deep-copies the nested objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using System.Xml;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 対物レンズのデータ
    /// </summary>
    [Serializable]
    public class ObjectiveLens: ICloneable, IEquatable<ObjectiveLens>
    {
        /// <summary> ObjectiveLens の要素名 </summary>
        public const string Element_Name = "ObjectiveLens";

        /// <summary> ObjectiveLensShapeInfoList の要素名 </summary>
        public const string ObjectiveLensShapeInfoList_Element_Name = "ObjectiveLensShapeInfoList";

        /// <summary> 未知情報</summary>
        public const string UnkonownID = "NA";

        /// <summary>
        /// The objective IDs an OME image refers to (044 OMEImageDescriptionMaker): the instrument
        /// lists the measurement's objectives from 0, so the objective under the sample is 0.
        /// </summary>
        public static class ObjectiveDirection
        {
            public const int ObjectiveBottom = 0;
        }

        /// <summary>
        /// Null means no position is known. GetElement then omits the RevolverPosition attribute,
        /// and reading an element without it restores null. Equality and the key string ignore this
        /// value.
        /// </summary>
        private int? revolverPosition;

        /// <summary> レボルバー位置を取得/設定します </summary>
        public int? RevolverPosition
        {
            get { return revolverPosition; }
            set { revolverPosition = value; }
        }

        /// <summary> IDを取得/設定します </summary>
        public string ID
        {
            get { return id; }
            set
            {
                // The field is written first and then replaced when BitValue is 0, so while
                // BitValue is 0 any assignment, null included, ends as "NA". With BitValue 5,
                // setting ID to "abc" keeps "abc" until BitValue is next assigned.
                id = value;
                if (BitValue == 0)
                {
                    id = UnkonownID; // BitValueが 0 の場合は、"NA"文字列で初期化する
                }
            }
        }
        /// <summary>
        /// Starts as "NA" to match the initial BitValue of 0, so a fresh instance's key string is
        /// the product name alone.
        /// </summary>
        private string id = "NA";

        /// <summary> 倍率を取得/設定します </summary>
        public decimal Magnification
        {
            get { return magnification; }
            set { magnification = value; }
        }
        private decimal magnification;

        /// <summary> 浸液条件を取得/設定します </summary>
        public ImmersionType Immersion
        {
            get{ return immersion; }
            set { immersion = value; }
        }
        private ImmersionType immersion;

        /// <summary> 開口数を取得/設定します </summary>
        public decimal NA
        {
            get{ return na; }
            set { na = value; }
        }
        private decimal na;

        /// <summary> 作動長を取得/設定します </summary>
        public decimal WorkingDistance
        {
            get{ return workingDistance; }
            set { workingDistance = value; }
        }
        private decimal workingDistance;

        /// <summary> 長尺レンズか/短尺レンズかを取得/設定します </summary>
        public bool IsLongLens
        {
            get{ return isLongLens; }
            set { isLongLens = value; }
        }
        private bool isLongLens;

        /// <summary> 用途を取得/設定します </summary>
        public PurposeType Purpose
        {
            get{ return purpose; }
            set { purpose = value; }
        }
        private PurposeType purpose;

        /// <summary> 焦点距離を取得/設定します </summary>
        public decimal FocalLength
        {
            get { return focalLength; }
            set { focalLength = value; }
        }
        private decimal focalLength;

        /// <summary> レンズ高さを取得/設定します </summary>
        public decimal LensHeight
        {
            get{ return lensHeight; }
            set { lensHeight = value; }
        }
        private decimal lensHeight;

        /// <summary> 視野数を取得/設定します </summary>
        public decimal FN
        {
            get{ return fieldNumber; }
            set { fieldNumber = value; }
        }
        private decimal fieldNumber;

        /// <summary> 適正カバーガラス厚さを取得/設定します </summary>
        public decimal TargetCoverGlassThickness
        {
            get{ return targetCoverGlassThickness; }
            set { targetCoverGlassThickness = value; }
        }
        private decimal targetCoverGlassThickness;

        /// <summary> 製品情報を取得/設定します </summary>
        public ProductInformation ProductInformation
        {
            get{ return productInformation; }
            set { productInformation = value; }
        }
        /// <summary>
        /// Starts null; ToString, CreateKeyString, GetElement and Clone all read Name or call
        /// methods on it, so it must be assigned before any of them runs.
        /// </summary>
        private ProductInformation productInformation;

        /// <summary> レボルバーへの装着(干渉)情報リストを取得/設定します</summary>
        public List<ObjectiveLensShapeInfo> ObjectiveLensShapeInfoList
        {
            get { return objectiveLensShapeInfoList; }
            set { objectiveLensShapeInfoList = value; }
        }
        /// <summary>
        /// Starts as an empty list so a fresh instance can be written by
        /// GetElementObjectiveLensShapeInfoList and queried by
        /// GetEnvironmentPreserveStructureShapeInfo; both iterate it and would throw on null.
        /// </summary>
        private List<ObjectiveLensShapeInfo> objectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>();

        /// <summary> 補正環位置リストを取得/設定します </summary>
        public CorrectionCollarPositionList CorrectionCollarPositionList
        {
            get { return correctionCollarPositionList; }
            set { correctionCollarPositionList = value; }
        }
        /// <summary>
        /// Starts null; IsCorrectionCollarMounted treats null and empty alike as no collar, and
        /// GetElement and Clone skip it when null.
        /// </summary>
        private CorrectionCollarPositionList correctionCollarPositionList;

        /// <summary> Bit情報を取得/設定します。</summary>
        public int BitValue
        {
            get { return bitValue; }
            set
            {
                /// パルスモータ使用の対物レンズ用
                bitValue = value;
                // bitValue is stored before ID is assigned, so the ID setter sees the new value.
                // For example, 5 gives "101", padded to "000101", and 0 gives "000000", which the
                // ID setter then replaces with "NA". PadLeft only lengthens, so 64 gives the seven
                // digits "1000000", and a negative value gives its 32-digit two's-complement
                // string.
                ID = Convert.ToString(bitValue, 2).PadLeft(6, '0');
            }
        }
        private int bitValue = 0;

        /// <summary> BITの有効フラグを取得/設定します。</summary>
        public bool IsExistBitValue
        {
            get { return isExistBitValue; }
            set
            { isExistBitValue = value; }
        }
        /// <summary>
        /// Starts true. GetElement does not write it and SetValuesFromXElement does not read it, so
        /// an XML round trip leaves it at true; Clone carries it over through MemberwiseClone.
        /// </summary>
        private bool isExistBitValue = true;

        /// <summary> 補正環（手動)仕様の水浸レンズであるか否かを取得する </summary>
        public bool IsCorrectWIL
        {
            get
            {
                // Any index value counts, including 0; only null gives false.
                return WaterImmersionLensIndex.HasValue == true;
            }
        }

        /// <summary> 水浸レンズのIndexを取得/設定します。</summary>
        public int? WaterImmersionLensIndex
        {
            get { return waterImmersionLensIndex; }
            set { waterImmersionLensIndex = value; }
        }
        /// <summary>
        /// Like IsExistBitValue, this index is not part of the XML, so an instance built by
        /// GetInstance starts with null.
        /// </summary>
        private int? waterImmersionLensIndex;

        /// <summary> Z駆動部パルス退避値を取得/設定します。</summary>
        /// <remarks>正の数のときはCWに +退避値、負の時はCCWに -退避値 が必要</remarks>
        public int ZPulseEvacuation
        {
            get { return zPulseEvacuation ; }
            set { zPulseEvacuation = value; }
        }
        /// <summary>
        /// Defaults to 0. GetElement omits 0, and the reader maps a missing attribute back to 0.
        /// </summary>
        private int zPulseEvacuation;

        /// <summary> 補正環リストの有無(補正環が装着されているか否か)</summary>
        public bool IsCorrectionCollarMounted
        {
            // False for both a null list and an empty one. An element read without a
            // CorrectionCollarPositionList child therefore reports no collar.
            get { return correctionCollarPositionList == null || correctionCollarPositionList.Count == 0 ? false : true; }
        }

        /// <summary> AFに使うOptimalレンズであるか否かを取得する。</summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsOptimalForAF
        {
            // Exact decimal comparison. 10 and 10.0m both match because decimal equality ignores
            // trailing zeros, while 10.5 does not. Among the presets, the three with Magnification
            // 10 qualify.
            get { return Magnification == 10; }
        }

        /// <summary> 観察原点のAFスタート点からの距離を取得/設定する</summary>
        [System.Xml.Serialization.XmlIgnore]
        public decimal ObserveOrignAbs_mm { get; set; }

        /// <summary> 対象の対物レンズのAF観察原点、AFスタート点からの距離を取得/設定する</summary>
        [System.Xml.Serialization.XmlIgnore]
        public decimal AFObserveOrignAbs_mm { get; set; }


        /// <summary> 対象の対物レンズのAF観察原点とOptimalレンズ対物レンズのAF観察原点とのX方向距離(中心位置補正距離）</summary>
        [System.Xml.Serialization.XmlIgnore]
        public decimal OffsetX_um { get; set; }


        /// <summary> 対象の対物レンズのAF観察原点とOptimalレンズ対物レンズのAF観察原点とのY方向距離(中心位置補正距離）</summary>
        [System.Xml.Serialization.XmlIgnore]
        public decimal OffsetY_um { get; set; }

        /// <summary> Zストッパー使用時のZプロパースステップ</summary>
        private static List<ZProperStep> Default_Z_Proper_Step_List
            = new List<ZProperStep>()
            {
                new ZProperStep("PLAPON2X", 0, null)
                ,new ZProperStep("UPLSAPO4X", 0, null)
                ,new ZProperStep("UPLSAPO10X2", 15,null)
                ,new ZProperStep("UPLSAPO20X", 5, null)
                ,new ZProperStep("UPLSAPO40X2", 2, null)
                ,new ZProperStep("LUCPLFLN20X", 9, null)
                ,new ZProperStep("LUCPLFLN40X", 4, null)
                ,new ZProperStep("UCPLFLN20X", 5, null)
                ,new ZProperStep("UPLXAPO4X", 0, null)
                ,new ZProperStep("UPLXAPO10X", 15, null)
                ,new ZProperStep("UPLXAPO20X", 5, null)
                ,new ZProperStep("UPLXAPO40X", 2, null)
                ,new ZProperStep("PAL-20-W-YOK", 5, null)
                ,new ZProperStep("PAL-40-W-YOK", 2, null)
                ,new ZProperStep("UPLFLN60X", 1, null)
                ,new ZProperStep("UPLSAP60XW", 1, null)
            };
        /// <summary> Zプロパースステップのデフォルトディクショナリを返す </summary>
        public static ZProperStepDic GetZProperStepDic()
        {
            // Builds a new dictionary on every call and puts a clone of each preset into it. A
            // caller can therefore change steps without touching the static list that every caller
            // shares.
            ZProperStepDic dic = new ZProperStepDic();
            foreach (ZProperStep zp_default in Default_Z_Proper_Step_List)
            {
                ZProperStep zp = zp_default.Clone() as ZProperStep;
                // Keyed by each step's Name; the names in the preset list are all distinct.
                dic.Add(zp.Name, zp);
            }
            return dic;
        }

        /// <summary> ObjectiveLensが装着する環境保持構造のShapeInfoを返す</summary>
        /// <remarks>複数ある場合は、一番下の保持構造 </remarks>
        /// <returns></returns>
        public ObjectiveLensShapeInfo GetEnvironmentPreserveStructureShapeInfo()
        {
            // Keeps only shapes flagged as environment-preserving structures and returns the one
            // with the smallest Diameter. With flagged diameters 58 and 62.2, the 58 entry wins.
            // OrderBy is stable, so on equal diameters the earlier list entry is returned. No
            // flagged entry yields null.
            return (from shape in ObjectiveLensShapeInfoList where shape.IsEnvironmentPreserveStructure select shape)
                                                        .OrderBy(shape => shape.Diameter).FirstOrDefault<ObjectiveLensShapeInfo>();
            
        }

        /// <summary> ObjectiveLensが装着する環境保持構造と当該レンズ底面との距離を返す。</summary>
        /// <returns></returns>
        public decimal? GetRangeLensAndEnvironmentPreserveStructure()
        {
            // The null from the lookup propagates when no shape is flagged, so callers must handle
            // a missing value.
            ObjectiveLensShapeInfo shapeItem = GetEnvironmentPreserveStructureShapeInfo();
            if (shapeItem == null) return null;

            // Computed as the structure's Height minus LensHeight. A structure at 38.40 with
            // LensHeight 41.78 gives -3.38, so the result is negative whenever LensHeight exceeds
            // that Height.
            return shapeItem.Height - this.LensHeight;
        }

        #region レンズの情報を返す関数

        /// <summary> レンズの詳細情報をデータベースの値より作成して返す </summary>
        public string GetLensInfoString()
        {
            string lensDetailPowerStr = string.Empty;
            // PH lenses drop both the long-lens marker and the immersion name, so a long 20x PH
            // lens still yields "20xPH".
            if (Purpose == PurposeType.PH)
            {
                // PH の場合：（ 例：20xPH ）
               lensDetailPowerStr = Magnification.ToString("#") + "xPH";
            }
            else
            {
                string lensDetailStr = IsLongLens ? "x(L)" : "x";
                // The "#" custom format prints magnification as a whole number with no leading
                // zero, so 0 produces an empty number part. Immersion.ToString() gives the enum
                // member name, so a long dry 20x lens yields "20x(L)Dry" and a 60x oil lens yields
                // "60xOil".
                lensDetailPowerStr = Magnification.ToString("#") + lensDetailStr + Immersion.ToString(); 
            }
            return lensDetailPowerStr;
        }
        #endregion

        /// <summary>  文字列として使用する </summary>
        public override string ToString()
        {
            // ProductInformation must be set here. BitValue is shown in decimal, not as the binary
            // ID, so BitValue 5 appears as "Bit5".
            return string.Format("{0}, Bit{1}", ProductInformation.Name, BitValue);
        }


        #region XElement と XML へのシリアライズメソッド
        /// <summary>  XElement から新しいインスタンスを作成する </summary>
        public static ObjectiveLens GetInstance(XElement element)
        {
            // Starts from a default instance, so values the reader never touches keep their
            // initial values: IsExistBitValue, WaterImmersionLensIndex and the XmlIgnore AF
            // distances and offsets.
            ObjectiveLens instance = new ObjectiveLens();

            // Every attribute and child is looked up in ICMSchemaUtil.NS, the same namespace
            // GetElement uses, including for attributes. Unqualified attributes in a file would
            // not be found.
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return instance;
        }

        /// <summary> XElement へデータ変換する </summary>
        /// <remarks> 変数名と XML の要素名を一致させる </remarks>
        /// <returns> XElement </returns>
        public XElement GetElement()
        {
            System.Xml.Linq.XNamespace ns = ICMSchemaUtil.NS;

            // Attributes below are namespace-qualified with ns as well. This keeps them symmetric
            // with the lookups in SetValuesFromXElement.
            XElement element = new XElement(ns + Element_Name);

            if (this.RevolverPosition != null)
            {
                // Written only when a position is set, which lets the reader restore null from an
                // absent attribute.
                element.SetAttributeValue(ns + "RevolverPosition", this.RevolverPosition);
            }

            // On reading, BitValue is applied after ID and rewrites it. The ID that comes back is
            // therefore derived from BitValue, not taken from this attribute.
            element.SetAttributeValue(ns + "ID", this.ID);
            // XAttribute formats decimals and booleans with XML invariant rules, such as "0.95"
            // and "true". The explicit casts in SetValuesFromXElement parse them back regardless
            // of the current culture.
            element.SetAttributeValue(ns + "Magnification", this.Magnification);
            // Enums are written by member name, which is the form the Enum.Parse calls on reading
            // expect.
            element.SetAttributeValue(ns + "Immersion", this.Immersion);
            element.SetAttributeValue(ns + "NA", this.NA);
            element.SetAttributeValue(ns + "WorkingDistance", this.WorkingDistance);
            element.SetAttributeValue(ns + "IsLongLens", this.IsLongLens);
            element.SetAttributeValue(ns + "Purpose", this.Purpose);
            element.SetAttributeValue(ns + "FocalLength", this.FocalLength);
            element.SetAttributeValue(ns + "LensHeight", this.LensHeight);
            element.SetAttributeValue(ns + "FN", this.FN);
            element.SetAttributeValue(ns + "TargetCoverGlassThickness", this.TargetCoverGlassThickness);

            // Bit情報
            if (this.BitValue != 0)
            {
                // Omitted when 0. The reader treats a missing BitValue as 0, which turns ID back
                // into "NA".
                element.SetAttributeValue(ns + "BitValue", this.BitValue);
            }

            // 製品情報
            element.Add(this.ProductInformation.GetElement("ProductInformation", true));
            // 装着情報リスト
            element.Add(GetElementObjectiveLensShapeInfoList());
            // 補正環位置リスト
            if (this.CorrectionCollarPositionList != null)
            {
                // Written only when present. A missing child reads back as null, which
                // IsCorrectionCollarMounted reports as no collar.
                element.Add(this.CorrectionCollarPositionList.GetElement());
            }

            //  Z 駆動部退避値
            if(this.ZPulseEvacuation != 0)
            {
                // Omitted when 0 and read back as 0 when absent. It is added after the child
                // elements, but attributes still belong to this element's start tag, so the
                // position in the code does not change the output.
                element.SetAttributeValue(ns + "ZPulseEvacuation", this.ZPulseEvacuation);
            }

            // The element carries neither IsExistBitValue, WaterImmersionLensIndex nor the
            // XmlIgnore AF values, so those are lost in a round trip.
            return element;
        }

        /// <summary> XElement からデータを取り出す </summary>
        /// <remarks> 変数名と XML の要素名を一致させる </remarks>
        private void  SetValuesFromXElement(XElement element, XNamespace ns)
        {

            //--------------RevolverPosition--------------
            XAttribute attr = element.Attribute(ns + "RevolverPosition");
            if (attr != null)
            {
                // The int cast throws FormatException when the text is not an integer.
                this.RevolverPosition = (int)attr;
            }
            else
            {
                // Mirrors GetElement, which omits the attribute for a null position.
                this.RevolverPosition = null;
            }

            // The string cast gives null for a missing attribute. BitValue is still its initial 0
            // at this point, so the ID setter turns whatever is read here into "NA"; the final ID
            // comes from the BitValue step below.
            this.ID = (string)element.Attribute(ns + "ID");
            // Explicit XAttribute casts to decimal and bool throw ArgumentNullException when the
            // attribute is missing, so Magnification through TargetCoverGlassThickness are all
            // required. Malformed text throws FormatException.
            this.Magnification = (decimal)element.Attribute(ns + "Magnification");
            // Enum.Parse needs the member name as GetElement writes it, and it is case-sensitive
            // by default. A missing Immersion attribute fails at .Value with
            // NullReferenceException.
            this.Immersion = (ImmersionType)Enum.Parse(typeof(ImmersionType), element.Attribute(ns + "Immersion").Value);
            this.NA = (decimal)element.Attribute(ns + "NA");
            this.WorkingDistance = (decimal)element.Attribute(ns + "WorkingDistance");
            this.IsLongLens = (bool)element.Attribute(ns + "IsLongLens");
            // Same rules as Immersion: Purpose is required and must name a PurposeType member.
            this.Purpose = (PurposeType)Enum.Parse(typeof(PurposeType), element.Attribute(ns + "Purpose").Value);
            this.FocalLength = (decimal)element.Attribute(ns + "FocalLength");
            this.LensHeight = (decimal)element.Attribute(ns + "LensHeight");
            this.FN = (decimal)element.Attribute(ns + "FN");
            this.TargetCoverGlassThickness = (decimal)element.Attribute(ns + "TargetCoverGlassThickness");

            // Bit情報の有無
            attr = element.Attribute(ns + "BitValue");
            if (attr != null)
            {
                // Assigning BitValue regenerates ID. An attribute value of 17 gives "010001".
                this.BitValue = (int)attr;
            }
            else
            {
                // Setting 0 explicitly still runs the setter, which leaves ID as "NA".
                this.BitValue = 0;
            }

            // 製品情報
            this.ProductInformation = ProductInformation.GetInstance(element.Element(ns + "ProductInformation"));
            // 装着情報リスト
            this.ObjectiveLensShapeInfoList = GetInstanceObjectiveLensShapeInfoList(element.Element(ns + ObjectiveLensShapeInfoList_Element_Name));
            // 補正環位置リスト
            XElement correctionCollarPositionListElement = element.Element(ns + "CorrectionCollarPositionList");
            // A missing child maps to null, which both Clone and GetElement then skip.
            this.CorrectionCollarPositionList = (correctionCollarPositionListElement == null) ? null
                : CorrectionCollarPositionList.GetInstance(correctionCollarPositionListElement);

            // Z 駆動部退避値の有無
            attr = element.Attribute(ns + "ZPulseEvacuation");
            if (attr != null)
            {
                // Same optional pattern as BitValue: present means the parsed int, absent means 0.
                ZPulseEvacuation = (int)attr;
            }
            else
            {
                ZPulseEvacuation = 0;
            }
         }

        /// <summary> ObjectiveLensShapeInfoList の XElement を作成する </summary>
        private XElement GetElementObjectiveLensShapeInfoList()
        {
            // The list element is always written, even when empty, because
            // GetInstanceObjectiveLensShapeInfoList requires it when reading.
            XElement element = new XElement(ICMSchemaUtil.NS + ObjectiveLensShapeInfoList_Element_Name);

            for (int i = 0; i < ObjectiveLensShapeInfoList.Count; i++)
            {
                // Entries are written in list order, and the reader rebuilds them in document
                // order, so the order survives a round trip.
                element.Add(ObjectiveLensShapeInfoList[i].GetElement());
            }

            return element;
        }

        /// <summary> ObjectiveLensShapeInfoList の XElement から配列を作成する </summary>
        private static List<ObjectiveLensShapeInfo> GetInstanceObjectiveLensShapeInfoList(XElement element)
        {
            List<ObjectiveLensShapeInfo> shapeInfoList = new List<ObjectiveLensShapeInfo>();
            // Elements() is called on the list element, so a missing list element throws
            // NullReferenceException. Every child is parsed whatever its element name, and an
            // empty list element gives an empty list.
            IEnumerable<XElement> elements = element.Elements();
            foreach (XElement shapeInfoElement in elements)
            {
                shapeInfoList.Add(ObjectiveLensShapeInfo.GetInstance(shapeInfoElement));
            }

            return shapeInfoList;
        }
        #endregion

        #region オブジェクティブレンズのインスタンスの作成

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ 4x を作る </summary>
        public static ObjectiveLens GenDefault_UPLSAPO4X()
        {
            // Returns a new instance on every call, so callers may change it freely. No ID is
            // assigned; BitValue 0 makes ID "NA", so CreateKeyString yields just the product name.
            // GetLensInfoString gives "4xDry". Default_Z_Proper_Step_List pairs this product name
            // with 0, and the last shape entry's height equals LensHeight, 31.89.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO4X" },
                Magnification = 4,
                Immersion = ImmersionType.Dry,
                NA = 0.16m,
                workingDistance = 13.0m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 31.89m,                // フタまで
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 27.0m, Diameter=28m},
                            new ObjectiveLensShapeInfo() {Height = 31.89m, Diameter=15m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAPO10X2 を作る </summary>
        public static ObjectiveLens GenDefault_UPLSAPO10X2()
        {
            // Magnification 10 makes IsOptimalForAF true. BitValue 0 leaves ID "NA" and the key as
            // the product name alone. Its three shape entries rise in height from 34.9 to 41.79
            // while the diameters shrink from 28 to 11.5, ending at LensHeight. The step list
            // pairs this name with 15.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO10X2" },
                Magnification = 10,
                Immersion = ImmersionType.Dry,
                NA = 0.4m,
                workingDistance = 3.1m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 41.79m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 34.9m, Diameter=28m},
                            new ObjectiveLensShapeInfo() {Height = 39.3m, Diameter=17.7m},
                            new ObjectiveLensShapeInfo() {Height = 41.79m,  Diameter=11.5m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAPO20X を作る </summary>
        public static ObjectiveLens GenDefault_UPLSAPO20X()
        {
            // GetLensInfoString gives "20xDry", and BitValue 0 keeps ID "NA". Four shape entries
            // step up from 37.4 to 44.29 in height and down from 28 to 6 in diameter, the last
            // matching LensHeight. The step list pairs this name with 5.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO20X" },
                Magnification = 20,
                Immersion = ImmersionType.Dry,
                NA = 0.75m,
                workingDistance = 0.6m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.29m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 37.4m, Diameter=28m},
                            new ObjectiveLensShapeInfo() {Height = 41m, Diameter=18.3m},
                            new ObjectiveLensShapeInfo() {Height = 41.4m,  Diameter=17.1m},
                            new ObjectiveLensShapeInfo() {Height = 44.29m,  Diameter=6m},
                            }
            };
        }
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAPO40X2 を作る </summary>
        public static ObjectiveLens GenDefault_UPLSAPO40X2()
        {
            // Shares magnification, NA, working distance and LensHeight 44.71 with the X-series
            // 40x preset below. It has BitValue 0, though, so its key is the product name alone,
            // while that preset's key starts with "000101". The step list pairs this name with 2.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO40X2" },
                Magnification = 40,
                Immersion = ImmersionType.Dry,
                NA = 0.95m,
                workingDistance = 0.18m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.71m,                // フタまで
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                             new ObjectiveLensShapeInfo() {Height = 26.1m, Diameter=31m},
                             new ObjectiveLensShapeInfo() {Height = 35.8m, Diameter=30m},
                             new ObjectiveLensShapeInfo() {Height = 41.5m,  Diameter=22m},
                             new ObjectiveLensShapeInfo() {Height = 42.7m,  Diameter=17.8m},
                             new ObjectiveLensShapeInfo() {Height = 44.71m,  Diameter=7.2m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ LUCPLFLN20X を作る</summary>
        public static ObjectiveLens GenDefault_LUCPLFLN20X()
        {
            // IsLongLens is true, so GetLensInfoString gives "20x(L)Dry". BitValue 7 makes ID
            // "000111", so the key is "000111" followed by the product name.
            // TargetCoverGlassThickness is 1.25, while most presets use 0.17. The last shape
            // entry, 40.90, lies above LensHeight 36.9. The step list value is 9.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "LUCPLFLN20X"},
                Magnification = 20,
                Immersion = ImmersionType.Dry,
                NA = 0.45m,
                workingDistance = 6.6m,
                IsLongLens = true,
                Purpose = PurposeType.Fluor,
                LensHeight = 36.9m,                // フタまで
                FocalLength = 45.34m,
                FN = 22,
                TargetCoverGlassThickness = 1.25m,
                BitValue = 7, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            // 上から２番目の方が小さいためあえて分けました。
                            new ObjectiveLensShapeInfo() {Height = 35.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 38.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 38.50m,  Diameter=20.30m},
                            new ObjectiveLensShapeInfo() {Height = 39.00m,  Diameter=19.20m},
                            new ObjectiveLensShapeInfo() {Height = 39.10m,  Diameter=12.83m},
                            new ObjectiveLensShapeInfo() {Height = 40.90m, Diameter=9.50m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UCPLFLN20X を作る </summary>
        public static ObjectiveLens GenDefault_UCPLFLN20X()
        {
            // Not a long lens, so GetLensInfoString gives "20xDry", even though magnification and
            // FocalLength 45.34 match the long 20x preset above. BitValue 0 keeps ID "NA". The
            // step list value is 5.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UCPLFLN20X" },
                Magnification = 20,
                Immersion = ImmersionType.Dry,
                NA = 0.7m,
                workingDistance = 1.02m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 43.2m,           // フタまで
                FocalLength = 45.34m,
                FN = 22,
                TargetCoverGlassThickness = 1.25m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 23m, Diameter=31.5m},
                            new ObjectiveLensShapeInfo() {Height = 24.7m, Diameter=29m},
                            new ObjectiveLensShapeInfo() {Height = 41.1m,  Diameter=24.4m},
                            new ObjectiveLensShapeInfo() {Height = 43.2m,  Diameter=6.9m},
                            }
            };
        }
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ LUCPLFLN40X を作る</summary>
        public static ObjectiveLens GenDefault_LUCPLFLN40X()
        {
            // IsLongLens true gives "40x(L)Dry". BitValue 8 is "1000" in binary, padded to the ID
            // "001000". Two shape entries share height 39.10, with diameters 19.20 and 12.30. The
            // last entry, 40.10, sits below LensHeight 40.94. The step list value is 4.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "LUCPLFLN40X" },
                Magnification = 40,
                Immersion = ImmersionType.Dry,
                NA = 0.6m,
                workingDistance = 2.7m,
                IsLongLens = true,
                Purpose = PurposeType.Fluor,
                LensHeight = 40.94m,                // フタまで
                FocalLength = 45.34m,
                FN = 22,
                TargetCoverGlassThickness = 1.25m,
                BitValue = 8, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 35.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 38.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 38.50m, Diameter=20.40m},
                            new ObjectiveLensShapeInfo() {Height = 39.10m,  Diameter=19.20m},
                            new ObjectiveLensShapeInfo() {Height = 39.10m,  Diameter=12.30m},
                            new ObjectiveLensShapeInfo() {Height = 40.10m, Diameter=9.50m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLFLN10X2PH を作る </summary>
        public static ObjectiveLens GenDefault_UPLFLN10X2PH()
        {
            // Purpose PH makes GetLensInfoString return "10xPH" without the immersion name.
            // Magnification 10 also makes IsOptimalForAF true. Default_Z_Proper_Step_List has no
            // entry with this product name, so a dictionary from GetZProperStepDic has no key for
            // it.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLFLN10X2PH"},
                Magnification = 10,
                Immersion = ImmersionType.Dry,
                NA = 0.3m,
                workingDistance = 10.0m,
                IsLongLens = false,
                Purpose = PurposeType.PH,
                LensHeight = 34.89m,                // フタまで
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 24.8m, Diameter=24m},
                            new ObjectiveLensShapeInfo() {Height = 34.89m, Diameter=13.6m},
                            }
            };
        }
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLFLN20X2PH を作る </summary>
        public static ObjectiveLens GenDefault_UPLFLN20X2PH()
        {
            // The PH purpose gives "20xPH", and BitValue 0 keeps ID "NA". Like the 10x phase
            // preset, its name has no step-list entry. Four shape entries run from 35.2 up to
            // LensHeight 42.79.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLFLN20X2PH" },
                Magnification = 20,
                Immersion = ImmersionType.Dry,
                NA = 0.5m,
                workingDistance = 2.0m,
                IsLongLens = false,
                Purpose = PurposeType.PH,
                LensHeight = 42.79m,               // フタまで
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 35.2m, Diameter=26.5m},
                            new ObjectiveLensShapeInfo() {Height = 40.05m, Diameter=15.8m},
                            new ObjectiveLensShapeInfo() {Height = 41.10m,  Diameter=14.4m},
                            new ObjectiveLensShapeInfo() {Height = 42.79m,  Diameter=9.4m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAPO20XO を作る </summary>
        public static ObjectiveLens GenDefault_UPLSAPO20XO()
        {
            // Oil immersion gives the info string "20xOil". The key is the product name alone
            // because BitValue is 0. No step-list entry carries this name. The last of its four
            // shape entries equals LensHeight 44.72.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO20XO" },
                Magnification = 20,
                Immersion = ImmersionType.Oil,
                NA = 0.85m,
                workingDistance = 0.17m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.72m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 36.9m, Diameter=30m},
                            new ObjectiveLensShapeInfo() {Height = 41.8m, Diameter=22m},
                            new ObjectiveLensShapeInfo() {Height = 42.6m,  Diameter=18.8m},
                            new ObjectiveLensShapeInfo() {Height = 44.72m,  Diameter=6.7m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLFLN40XO を作る </summary>
        public static ObjectiveLens GenDefault_UPLFLN40XO()
        {
            // Oil immersion with NA 1.30 gives "40xOil", and BitValue 0 keeps ID "NA". Three shape
            // entries narrow from 30 to 9.4 and end at LensHeight 44.69. There is no step-list
            // entry for this name.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLFLN40XO" },
                Magnification = 40,
                Immersion = ImmersionType.Oil,
                NA = 1.30m,
                workingDistance = 0.20m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.69m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 39.0m, Diameter=30m},
                            new ObjectiveLensShapeInfo() {Height = 43m, Diameter=19.3m},
                            new ObjectiveLensShapeInfo() {Height = 44.69m,  Diameter=9.4m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAPO60XO を作る </summary>
        public static ObjectiveLens GenDefault_UPLSAPO60XO()
        {
            // Gives "60xOil". Five shape entries narrow from 30 to 9.2 and end at LensHeight
            // 44.74. BitValue 0 keeps the key as the product name, and no step-list entry carries
            // this name.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO60XO" },
                Magnification = 60,
                Immersion = ImmersionType.Oil,
                NA = 1.35m,
                workingDistance = 0.50m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.74m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 36.9m, Diameter=30m},
                            new ObjectiveLensShapeInfo() {Height = 41.6m, Diameter=22m},
                            new ObjectiveLensShapeInfo() {Height = 42.6m,  Diameter=18.8m},
                            new ObjectiveLensShapeInfo() {Height = 42.8m,  Diameter=17.2m},
                            new ObjectiveLensShapeInfo() {Height = 44.74m,  Diameter=9.2m},
                            }
            };
        }

       
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAPO100XO を作る </summary>
        public static ObjectiveLens GenDefault_UPLSAPO100XO()
        {
            // Magnification 100 prints as "100" under the "#" format, so the info string is
            // "100xOil". The first three shape entries equal those of the 60x oil preset; the
            // fourth and fifth differ. BitValue 0, and there is no step-list entry.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO100XO" },
                Magnification = 100,
                Immersion = ImmersionType.Oil,
                NA = 1.4m,
                workingDistance = 0.13m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.76m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 36.9m, Diameter=30m},
                            new ObjectiveLensShapeInfo() {Height = 41.6m, Diameter=22m},
                            new ObjectiveLensShapeInfo() {Height = 42.6m,  Diameter=18.8m},
                            new ObjectiveLensShapeInfo() {Height = 43.2m,  Diameter=17.5m},
                            new ObjectiveLensShapeInfo() {Height = 44.76m,  Diameter=6.6m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAPO60XW を作る </summary>
        public static ObjectiveLens GenDefault_UPLSAPO60XW()
        {
            // Water immersion gives "60xWater". Its optical values match the later water 60x
            // preset with BitValue 19. This one has BitValue 0 and no ZPulseEvacuation, so
            // GetElement writes neither attribute for it. The two product names differ, and only
            // the other one appears in the step list.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO60XW" },
                Magnification = 60,
                Immersion = ImmersionType.Water,
                NA = 1.2m,
                workingDistance = 0.28m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.61m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 36.3m, Diameter=31.5m},
                            new ObjectiveLensShapeInfo() {Height = 39.7m, Diameter=24.5m},
                            new ObjectiveLensShapeInfo() {Height = 42m,  Diameter=17.1m},
                            new ObjectiveLensShapeInfo() {Height = 42.5m,  Diameter=15.8m},
                            new ObjectiveLensShapeInfo() {Height = 44.61m,  Diameter=8.5m},
                            }
            };
        }

       
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAPO30XS を作る</summary>
        public static ObjectiveLens GenDefault_UPLSAPO30XS()
        {
            // Silicone immersion gives "30xSilicone". Nine shape entries include the repeated
            // height 40.9 and the repeated diameters 30.5, 25.1 and 8. The last entry, 43.79, is
            // below LensHeight 44.09. BitValue 0, and there is no step-list entry.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO30XS" },
                Magnification = 30,
                Immersion = ImmersionType.Silicone,
                NA = 1.05m,
                workingDistance = 0.80m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.09m,                // フタまで 
                FocalLength = 44.89m,
                FN = 22,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 21.9m, Diameter=31.5m},
                            new ObjectiveLensShapeInfo() {Height = 26.4m, Diameter=30.5m},
                            new ObjectiveLensShapeInfo() {Height = 40.9m,  Diameter=30.5m},
                            new ObjectiveLensShapeInfo() {Height = 40.9m,  Diameter=25.1m},
                            new ObjectiveLensShapeInfo() {Height = 41.6m,  Diameter=25.1m},
                            new ObjectiveLensShapeInfo() {Height = 42.6m,  Diameter=23.5m},
                            new ObjectiveLensShapeInfo() {Height = 43.1m,  Diameter=18.5m},
                            new ObjectiveLensShapeInfo() {Height = 43.6m,  Diameter=8m},
                            new ObjectiveLensShapeInfo() {Height = 43.79m,  Diameter=8m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAPO60XS を作る</summary>
        public static ObjectiveLens GenDefault_UPLSAPO60XS()
        {
            // Gives "60xSilicone". FN 22 and FocalLength 44.79 differ from the 26.5 and 45.06 used
            // by the oil presets. BitValue 0 keeps ID "NA", and no step-list entry carries this
            // name.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAPO60XS" },
                Magnification = 60,
                Immersion = ImmersionType.Silicone,
                NA = 1.3m,
                workingDistance = 0.30m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.59m,                // フタまで 
                FocalLength = 44.79m,
                FN = 22,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 36.1m, Diameter=31.5m},
                            new ObjectiveLensShapeInfo() {Height = 42.1m, Diameter=22.8m},
                            new ObjectiveLensShapeInfo() {Height = 42.9m,  Diameter=18.5m},
                            new ObjectiveLensShapeInfo() {Height = 44.59m,  Diameter=5.4m},
                            }
            };
        }


        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ PLAPON2X を作る</summary>
        public static ObjectiveLens GenDefault_PLAPON2X()
        {
            // BitValue 1 makes ID "000001", so the key starts with those digits. The info string
            // is "2xDry". Three shape entries end at 38.52, just below LensHeight 38.69. The step
            // list pairs this name with 0.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "PLAPON2X" },
                Magnification = 2,
                Immersion = ImmersionType.Dry,
                NA = 0.08m,
                workingDistance = 6.2m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 38.69m,                // レンズ先端からフタまで mm単位
                FocalLength = 45.06m,             // APSPOのデータを適当に設定。
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 1, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            // 上から２番目の方が小さいためあえて分けました。
                            new ObjectiveLensShapeInfo() {Height = 35.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 38.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 38.52m,  Diameter=19.00m},
                            }
            };
        }
      
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ LUCPLFLN20XPH を作る</summary>
        public static ObjectiveLens GenDefault_LUCPLFLN20XPH()
        {
            // Long and phase at once: the PH branch of GetLensInfoString ignores IsLongLens, so it
            // returns "20xPH" with no "(L)". BitValue 0 keeps ID "NA", and there is no step-list
            // entry. Two shape entries share height 33.5, narrowing from 21.8 to 17.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "LUCPLFLN20XPH" },
                Magnification = 20,
                Immersion = ImmersionType.Dry,
                NA = 0.45m,
                workingDistance = 6.6m,
                IsLongLens = true,
                Purpose = PurposeType.PH,
                LensHeight = 36.9m,                // フタまで : 決めうち
                FocalLength = 45.37m,
                FN = 22,
                TargetCoverGlassThickness =  0.17m,
                BitValue = 0, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 23.4m, Diameter=29m}, 
                            new ObjectiveLensShapeInfo() {Height = 24.4m, Diameter=27m}, 
                            new ObjectiveLensShapeInfo() {Height = 33.1m, Diameter=27m}, 
                            new ObjectiveLensShapeInfo() {Height = 33.5m, Diameter=21.8m},
                            new ObjectiveLensShapeInfo() {Height = 33.5m , Diameter = 17m},
                            new ObjectiveLensShapeInfo() {Height = 36.9m , Diameter = 11.5m}
                            }
            };  
        }

        #region オブジェクティブレンズのインスタンスの作成(X付き）
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ人UPLXAPO4X を作る </summary>
        public static ObjectiveLens GenDefault_UPLXAPO4X()
        {
            // BitValue 2 gives ID "000010". Its two shape entries, 35.40 and 38.40, both lie above
            // LensHeight 31.89. The same pair opens several other presets in this region. The info
            // string is "4xDry", and the step list value is 0.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLXAPO4X" },
                Magnification = 4,
                Immersion = ImmersionType.Dry,
                NA = 0.16m,
                workingDistance = 13.0m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 31.89m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 2, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 35.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 38.40m, Diameter=58.00m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLXAPO10X を作る </summary>
        public static ObjectiveLens GenDefault_UPLXAPO10X()
        {
            // BitValue 3 gives ID "000011", so its key begins with those digits. Magnification 10
            // makes IsOptimalForAF true. The shape entries end at LensHeight 41.78. The step list
            // value is 15.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLXAPO10X" },
                Magnification = 10,
                Immersion = ImmersionType.Dry,
                NA = 0.4m,
                workingDistance = 3.1m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 41.78m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 3, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 35.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 38.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 38.50m, Diameter=16.20m},
                            new ObjectiveLensShapeInfo() {Height = 39.01m,Diameter=16.20m},
                            new ObjectiveLensShapeInfo() {Height = 41.78m, Diameter=9.60m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLXAPO20X を作る </summary>
        public static ObjectiveLens GenDefault_UPLXAPO20X()
        {
            // BitValue 4 is "100" in binary, padded to "000100". The info string is "20xDry" and
            // NA is 0.80. Six shape entries end at LensHeight 44.28. The step list value is 5.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLXAPO20X" },
                Magnification = 20,
                Immersion = ImmersionType.Dry,
                NA = 0.80m,
                workingDistance = 0.6m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.28m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 4, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 35.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 38.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 38.50m, Diameter=28.00m},
                            new ObjectiveLensShapeInfo() {Height = 41.40m,Diameter=18.60m},
                            new ObjectiveLensShapeInfo() {Height = 41.76m , Diameter=17.40m},
                            new ObjectiveLensShapeInfo() {Height = 44.28m, Diameter=10.20m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLXAPO40X を作る </summary>
        public static ObjectiveLens GenDefault_UPLXAPO40X()
        {
            // BitValue 5 gives ID "000101". The info string is "40xDry", and the step list value
            // is 2. Six shape entries narrow from 62.20 to 7.50 and end at LensHeight 44.71.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLXAPO40X" },
                Magnification = 40,
                Immersion = ImmersionType.Dry,
                NA = 0.95m,
                workingDistance = 0.18m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.71m,                // フタまで
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 5, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 35.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 38.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 38.50m, Diameter=30.00m},
                            new ObjectiveLensShapeInfo() {Height = 42.60m, Diameter=20.30m},
                            new ObjectiveLensShapeInfo() {Height = 42.82m, Diameter=15.60m},
                            new ObjectiveLensShapeInfo() {Height = 44.71m, Diameter=7.50m},
                            }
            };
        }

       
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLFLN60X を作る</summary>
        public static ObjectiveLens GenDefault_UPLFLN60X()
        {
            // BitValue 6 gives ID "000110". A dry 60x lens, so the info string is "60xDry", and
            // the step list value is 1. The Bit values 1 through 8 each appear on exactly one
            // preset, so those presets' IDs all differ.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLFLN60X" },
                Magnification = 60,
                Immersion = ImmersionType.Dry,
                NA = 0.90m,
                workingDistance = 0.20m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.69m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 6, // 不明
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 35.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 38.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 38.50m, Diameter=26.20m},
                            new ObjectiveLensShapeInfo() {Height = 42.20m, Diameter=17.00m},
                            new ObjectiveLensShapeInfo() {Height = 42.70m , Diameter=15.60m},
                            new ObjectiveLensShapeInfo() {Height = 44.69m, Diameter=8.50m},
                            }
            };
        }
       
        #endregion オブジェクティブレンズのインスタンスの作成(X付き）

        #region オブジェクティブレンズのインスタンスの作成(Z退避値付き）
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ PAL20WYOK を作る </summary>
        public static ObjectiveLens GenDefault_PAL20WYOK()
        {
            // BitValue 17 is "10001" in binary, padded to "010001". ZPulseEvacuation 60000 is
            // nonzero, so GetElement writes it as an attribute. The first two shape heights sit 30
            // above the common opening pair of other presets (65.40 against 35.40, 68.40 against
            // 38.40), with the same diameters. The info string is "20xWater", and the step list
            // value is 5.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Welbetor", Name = "PAL-20-W-YOK" },
                Magnification = 20,
                Immersion = ImmersionType.Water,
                NA = 1m,
                workingDistance = 2m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 72.83m,                // フタまで
                FocalLength = 75m,
                FN = 22m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 17, 
                ZPulseEvacuation = 60000, // 20x z_proper= 0.005mm
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 65.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 68.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 68.50m, Diameter=22.80m},
                            new ObjectiveLensShapeInfo() {Height = 72.83m, Diameter=13.80m},
                            }
            };
        }
        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ PAL40WYOK を作る </summary>
        public static ObjectiveLens GenDefault_PAL40WYOK()
        {
            // BitValue 18 gives "010010". ZPulseEvacuation 60000 is written by GetElement. The
            // info string is "40xWater" and FN is 24. The step list value is 2.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Welbetor", Name = "PAL-40-W-YOK" },
                Magnification = 40,
                Immersion = ImmersionType.Water,
                NA = 1m,
                workingDistance = 0.3m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 74.53m,                // フタまで 
                FocalLength = 75m,
                FN = 24,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 18,
                ZPulseEvacuation = 60000, // 40x z_proper= 0.002mm
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>() {
                            new ObjectiveLensShapeInfo() {Height = 65.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 68.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 68.50m, Diameter=31.00m},
                            new ObjectiveLensShapeInfo() {Height = 74.53m , Diameter = 8.50m},
                            }
            };
        }

        /// <summary> オブジェクティブレンズのインスタンスのデフォルトの 対物レンズ UPLSAP60XW を作る </summary>
        public static ObjectiveLens GenDefault_UPLSAP60XW()
        {
            // BitValue 19 gives "010011". With ZPulseEvacuation 60000, GetElement writes both
            // optional attributes. Seven shape entries end at LensHeight 44.61. Its product name
            // matches the last step-list entry, whose value is 1.
            return new ObjectiveLens()
            {
                ProductInformation = new ProductInformation() { Manufacturer = "Olympus", Name = "UPLSAP60XW" },
                Magnification = 60,
                Immersion = ImmersionType.Water,
                NA = 1.2m,
                workingDistance = 0.28m,
                IsLongLens = false,
                Purpose = PurposeType.Fluor,
                LensHeight = 44.61m,                // フタまで 
                FocalLength = 45.06m,
                FN = 26.5m,
                TargetCoverGlassThickness = 0.17m,
                BitValue = 19, // 不明
                ZPulseEvacuation = 60000,
                ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>()
                                        {
                            new ObjectiveLensShapeInfo() {Height = 35.40m, Diameter=62.20m},
                            new ObjectiveLensShapeInfo() {Height = 38.40m, Diameter=58.00m},
                            new ObjectiveLensShapeInfo() {Height = 38.50m, Diameter=31.00m},
                            new ObjectiveLensShapeInfo() {Height = 39.91m,  Diameter=24.50m},
                            new ObjectiveLensShapeInfo() {Height = 42.21m,  Diameter=17.10m},
                            new ObjectiveLensShapeInfo() {Height = 42.71m, Diameter=15.80m},
                            new ObjectiveLensShapeInfo() {Height = 44.61m, Diameter=8.50m},
                             }
            };
        }
        #endregion  オブジェクティブレンズのインスタンスの作成(Z退避値付き）
        #endregion オブジェクティブレンズのインスタンスの作成

        #region 複製、等価比較、重複チェック

        /// <summary> 製品情報・装着情報・補正環位置リストを複製したコピーを作成する </summary>
        public object Clone()
		{
			// MemberwiseClone copies the fields directly without going through the setters. The
			// id, bitValue, revolver position and XmlIgnore values therefore carry over unchanged,
			// and ID is not recomputed.
			ObjectiveLens result =(ObjectiveLens)this.MemberwiseClone();
            // ProductInformation must be non-null here. The copy gets its own instance, so
            // renaming the clone's product does not change the original's key.
            result.ProductInformation = (ProductInformation)this.ProductInformation.Clone();
			// Replaces the list reference that MemberwiseClone shared with the original, then
			// clones each entry into it in the same order.
			result.ObjectiveLensShapeInfoList = new List<ObjectiveLensShapeInfo>();
            foreach (ObjectiveLensShapeInfo item in ObjectiveLensShapeInfoList)
            {
                result.ObjectiveLensShapeInfoList.Add((ObjectiveLensShapeInfo)item.Clone());
            }
            // When the collar list is null, the clone already holds null from the memberwise copy.
            if (this.CorrectionCollarPositionList != null)
            {
                result.CorrectionCollarPositionList = (CorrectionCollarPositionList)this.CorrectionCollarPositionList.Clone();
            }

            return result;
		}

       
        /// <summary> オブジェクティブレンズの一意となるキー情報を文字列で返します。</summary>
        /// <remarks> ID が NA ( BitValue が 0）の場合は,製品名のみ</remarks>
        public string CreateKeyString()
        {
            // Compares against the literal "NA", so any lens with BitValue 0 gets the product name
            // alone as its key. With BitValue 5 the key is "000101" followed by the name.
            if (this.ID == UnkonownID)
            {
                return this.ProductInformation.Name;
            }
            else
            {
                return this.ID + this.ProductInformation.Name;
            }
        }

        /// <summary> 重複チェックのためのメソッド </summary>
        public override int GetHashCode()
        {
            // The hash follows the key string, which depends on ID and ProductInformation.Name.
            // Keep both unchanged while the instance is stored in a hashed collection, or lookups
            // will use a different hash.
            return CreateKeyString().GetHashCode();
        }

        /// <summary> 同等性の判定を行う </summary>
        public override bool Equals(object obj)
        {
            // The is check filters out null and other types before the typed overload runs.
            return obj is ObjectiveLens && Equals(obj as ObjectiveLens);
        }

        /// <summary> 同等性の判定を行う </summary>
        public bool Equals(ObjectiveLens other)
        {
            // レボルバー位置情報は含めない
            return this.GetHashCode() == other.GetHashCode()
                && this.CreateKeyString() == other.CreateKeyString()
                ;
        }

        #endregion 複製、等価比較、重複チェック

    }
}
