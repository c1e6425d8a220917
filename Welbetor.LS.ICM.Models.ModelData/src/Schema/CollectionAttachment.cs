/*
 * Holds the settings of one collection attachment and converts them to and from a namespaced XML
 * element. The settings are offsets, modes, holder layout, usable container types, legacy hashes
 * and the detection height range. Load parses a file into a new instance through GetInstance and
 * SetValuesFromXElement, then assigns ReadPath, which recomputes XMLDataHash from a reduced
 * element built by the same writer. Save writes the full element. The static GenDefault_ methods
 * each start from GenDefault_Microplate and then adjust the result. Equality and GetHashCode rest
 * on ID, with ProductInformation.ModelType as a second check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class CollectionAttachment : ICloneable, IEquatable<CollectionAttachment>
    {
        /// <summary>
        /// Struct_Version is what the constructor and the templates put in StructVersion, while
        /// Current_Version is used only for FileInformation.Version in the templates.
        /// </summary>
        public const string Struct_Version = "1.0";
        public const string Current_Version = "2.0";
        public const string Element_Name = "CollectionAttachment";
        public const string HolderInfoList_Element_Name = "HolderInfoList";
        public const string UsableContainerTypeList_Element_Name = "UsableContainerTypeList";
        /// <summary>
        /// Both list item names are "Item", but the readers never check child names; they take
        /// every child element of the list element.
        /// </summary>
        public const string UsableContainerTypeListItem_Element_Name = "Item";
        public const string LegacyHashList_Element_Name = "LegacyHashList";
        public const string LegacyHashListItem_Element_Name = "Item";
        /// <summary>
        /// The templates build FileInformation.Name as this prefix, "_", the manufacturer, "_" and
        /// the model type, for example Base_&lt;manufacturer&gt;_SS2000Microplate.
        /// </summary>
        public const string File_Name_Prefix = "Base";

        private string structVersion;
        private string id;
        private decimal techingPlaneOffset;
        private decimal holderBottomThickness;
        private EIncubationMode incubationMode;
        private EWellCountMethod wellCountMethod;
        private FileInformation fileInformation;
        private ProductInformation productInformation;
        private List<HolderInfo> holderInfoList;
        private List<EHandlingSampleContainerType> usableContainerTypeList;
        private List<string> legacyHashList;

        #region EDS追加項目
        /// <summary>
        /// A loaded element without an IsValid attribute leaves isValid at its default of true,
        /// because SetValuesFromXElement only assigns it when the attribute exists.
        /// </summary>
        private CollectionAttachmentType attachmentType = CollectionAttachmentType.UnknownType;
        private bool isValid = true;
        #endregion

        /// <summary>
        /// The StructVersion set here is overwritten on load by the StructVersion attribute, and
        /// becomes null if that attribute is absent.
        /// </summary>
        public CollectionAttachment()
        {
            this.structVersion = Struct_Version;
        }

        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }

        public CollectionAttachmentType AttachmentType
        {
            get { return attachmentType; }
            set { attachmentType = value; }
        }

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public decimal TechingPlaneOffset
        {
            get { return techingPlaneOffset; }
            set { techingPlaneOffset = value; }
        }

        public decimal HolderBottomThickness
        {
            get { return holderBottomThickness; }
            set { holderBottomThickness = value; }
        }

        public EIncubationMode IncubationMode
        {
            get { return incubationMode; }
            set { incubationMode = value; }
        }

        public EWellCountMethod WellCountMethod
        {
            get { return wellCountMethod; }
            set { wellCountMethod = value; }
        }

        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }

        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }

        public ProductInformation ProductInformation
        {
            get { return productInformation; }
            set { productInformation = value; }
        }

        public List<HolderInfo> HolderInfoList
        {
            get { return holderInfoList; }
            set { holderInfoList = value; }
        }

        public List<EHandlingSampleContainerType> UsableContainerTypeList
        {
            get { return usableContainerTypeList; }
            set { usableContainerTypeList = value; }
        }

        public List<string> LegacyHashList
        {
            get { return legacyHashList; }
            set { legacyHashList = value; }
        }

        #region 追加項目
        /// <summary>
        /// DetectionRangeOfHeight is null by default. It is written only when it is non-null and
        /// read only when its element exists, so a missing element round-trips as null.
        /// </summary>
        public Primitive.MinMax<decimal> DetectionRangeOfHeight { set; get; }
        #endregion

        private string readPath;
        /// <summary>
        /// Setting ReadPath recomputes XMLDataHash from the current values, so Load assigns it only
        /// after every value has been read. Later property changes leave the hash stale until
        /// UpdateDataHash runs again.
        /// </summary>
        [XmlIgnore]
        public string ReadPath
        {
            set
            {
                readPath = value;
                this.UpdateDataHash();
            }
            get { return readPath; }
        }

        /// <summary>
        /// xmlDataHash stays 0 until UpdateDataHash first runs.
        /// </summary>
        private Int32 xmlDataHash;

        [XmlIgnore]
        public Int32 XMLDataHash
        {
            get { return xmlDataHash; }
        }

        /// <summary>
        /// The gasket array is not written or read by the XML methods here, so it does not affect
        /// XMLDataHash either.
        /// </summary>
        [XmlIgnore]
        public CoverGlassChamberGasket[] CoverGlassChamberGasket { get; set; }

        /// <summary>
        /// StringUtil.GetHashCode hashes the text of the reduced element. StructVersion, IsValid,
        /// FileInformation and LegacyHashList are left out of that element, so changing only those
        /// values leaves the hash unchanged.
        /// </summary>
        public void UpdateDataHash()
        {
            this.xmlDataHash = StringUtil.GetHashCode(GetHashInformationElement().ToString());
        }

        /// <summary>
        /// ProductInformation must be set, because its Name is read without a null check.
        /// </summary>
        public override string ToString()
        {
            return this.ProductInformation.Name;
        }

        /// <summary>
        /// If a required attribute or list element is missing, or an enum name is unknown, the
        /// exception from SetValuesFromXElement propagates out of Load.
        /// </summary>
        public static CollectionAttachment Load(string path)
        {
            CollectionAttachment struct_info = GetInstance(ICMSchemaUtil.Load(path));
            if (struct_info != null)
            {
                struct_info.ReadPath = path;
            }
            return struct_info;
        }
        /// <summary>
        /// Save writes the full element, including StructVersion, IsValid, FileInformation and,
        /// when non-null, LegacyHashList.
        /// </summary>
        public void Save(string path)
        {
            ICMSchemaUtil.Save(path, GetElement(), (string)null);
        }

        /// <summary>
        /// The element must use the ICMSchemaUtil.NS namespace for its attributes and children,
        /// because every lookup qualifies names with it.
        /// </summary>
        public static CollectionAttachment GetInstance(XElement element)
        {
            CollectionAttachment instance = new CollectionAttachment();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            this.SetValuesToXElement(element, ns, true);
            return element;
        }

        /// <summary>
        /// The reduced element is used only for hashing. It is built by the same writer as
        /// GetElement, with isFullSetMode false.
        /// </summary>
        public XElement GetHashInformationElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            this.SetValuesToXElement(element, ns, false);
            // default名前空間を書かないと、名前空間の違いがハッシュ値に反映されない。
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
            return element;
        }

        /// <summary>
        /// The hash is taken from the text this writer produces, so changing the order or the names
        /// of the attributes and children changes XMLDataHash for every file.
        /// </summary>
        private void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            //　ハッシュ値計算生成時にバージョン番号には影響させない
            if (isFullSetMode)
            {
                element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            }
            // Enum values are written as their names, which Enum.Parse in SetValuesFromXElement
            // reads back.
            element.SetAttributeValue(ns + nameof(AttachmentType), this.AttachmentType);
            element.SetAttributeValue(ns + nameof(ID), this.ID);
            element.SetAttributeValue(ns + nameof(HolderBottomThickness), this.HolderBottomThickness);
            element.SetAttributeValue(ns + nameof(TechingPlaneOffset), this.TechingPlaneOffset);
            element.SetAttributeValue(ns + nameof(IncubationMode), this.IncubationMode);
            element.SetAttributeValue(ns + nameof(WellCountMethod), this.WellCountMethod);

            //　ハッシュ値計算生成時にIsVallidには影響させない
            if (isFullSetMode)
            {
                element.SetAttributeValue(ns + nameof(IsValid), this.IsValid);
                // FileInformation must be non-null when saving, but it is not needed for the hash
                // element.
                element.Add(FileInformation.GetElement(nameof(FileInformation)));
            }

            // ProductInformation receives the mode flag, so it decides for itself what part of its
            // content enters the hash.
            element.Add(ProductInformation.GetElement(nameof(ProductInformation), isFullSetMode));
            // Both list writers loop over Count, so HolderInfoList and UsableContainerTypeList
            // must be non-null in either mode.
            element.Add(this.GetElementHolderInfoList());
            element.Add(this.GetElementUsableContainerTypeList());

            // 後方互換用のオプション項目
            if (isFullSetMode && this.LegacyHashList != null)
            {
                element.Add(this.GetElementLegacyHashList());
            }
            // 追加項目(DetectionRangeOfHeight)
            var detectionHeightElement = DetectionRangeOfHeight?.GetElement(nameof(DetectionRangeOfHeight));
            if (detectionHeightElement != null)
            {
                element.Add(detectionHeightElement);
            }
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The attribute is taken as-is, with no comparison against Struct_Version.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // A missing AttachmentType, IncubationMode or WellCountMethod attribute throws on
            // .Value, and an unknown name throws from Enum.Parse.
            this.AttachmentType = (CollectionAttachmentType)Enum.Parse(typeof(CollectionAttachmentType), element.Attribute(ns + nameof(AttachmentType)).Value);
            this.ID = (string)element.Attribute(ns + "ID");
            // The explicit decimal conversion throws ArgumentNullException when the attribute is
            // absent, so both offsets are required.
            this.TechingPlaneOffset = (decimal)element.Attribute(ns + nameof(TechingPlaneOffset));
            this.HolderBottomThickness = (decimal)element.Attribute(ns + nameof(HolderBottomThickness));
            this.IncubationMode = (EIncubationMode)Enum.Parse(typeof(EIncubationMode), element.Attribute(ns + nameof(IncubationMode)).Value);
            this.WellCountMethod = (EWellCountMethod)Enum.Parse(typeof(EWellCountMethod), element.Attribute(ns + nameof(WellCountMethod)).Value);

            XAttribute isFValidAttr = element.Attribute(ns + nameof(IsValid));
            if (isFValidAttr != null)
            {
                this.IsValid = (bool)isFValidAttr;
            }

            this.FileInformation = FileInformation.GetInstance(element.Element(ns + nameof(FileInformation)));
            this.ProductInformation = ProductInformation.GetInstance(element.Element(ns + nameof(ProductInformation)));
            // A missing HolderInfoList or UsableContainerTypeList element throws, because the list
            // readers call Elements() on it.
            this.HolderInfoList = GetInstanceHolderInfoList(element.Element(ns + HolderInfoList_Element_Name));
            this.UsableContainerTypeList = GetInstanceUsableContainerTypeList(element.Element(ns + UsableContainerTypeList_Element_Name));

            // 後方互換用のオプション項目
            var legacyHashListElem = element.Element(ns + LegacyHashList_Element_Name);
            // A missing element keeps LegacyHashList null, while an empty element gives an empty
            // list, matching how the writer treats null and empty.
            if (legacyHashListElem != null)
            {
                this.LegacyHashList = GetLegacyHashList(legacyHashListElem);
            }

            // 追加項目(DetectionRangeOfHeight)
            var dElem = element.Element(ns + nameof(DetectionRangeOfHeight));
            if (dElem != null)
            {
                DetectionRangeOfHeight = Primitive.MinMax<decimal>.GetInstance(dElem);
            }
        }

        private XElement GetElementHolderInfoList()
        {
            XElement listElem = new XElement(ICMSchemaUtil.NS + HolderInfoList_Element_Name);
            // Each holder writes its own element in list order, and the reader rebuilds the
            // holders in that same order.
            for (int i = 0; i < HolderInfoList.Count; i++)
            {
                listElem.Add(HolderInfoList[i].GetElement());
            }
            return listElem;
        }
        private static List<HolderInfo> GetInstanceHolderInfoList(XElement element)
        {
            List<HolderInfo> items = new List<HolderInfo>();
            // Every child element becomes a HolderInfo, whatever its name.
            foreach (XElement itemElem in element.Elements())
            {
                items.Add(HolderInfo.GetInstance(itemElem));
            }
            return items;
        }

        private XElement GetElementUsableContainerTypeList()
        {
            XElement listElem = new XElement(ICMSchemaUtil.NS + UsableContainerTypeList_Element_Name);
            for (int i = 0; i < UsableContainerTypeList.Count; i++)
            {
                // The enum value becomes the element text as its name, for example "Microplate".
                listElem.Add(new XElement(ICMSchemaUtil.NS + UsableContainerTypeListItem_Element_Name, UsableContainerTypeList[i]));
            }
            return listElem;
        }
        private static List<EHandlingSampleContainerType> GetInstanceUsableContainerTypeList(XElement element)
        {
            var items = new List<EHandlingSampleContainerType>();
            foreach (XElement itemElem in element.Elements())
            {
                // Enum.Parse also accepts numeric text and throws for any name the enum does not
                // define.
                var cType = (EHandlingSampleContainerType)Enum.Parse(typeof(EHandlingSampleContainerType), itemElem.Value);
                items.Add(cType);
            }
            return items;
        }

        private XElement GetElementLegacyHashList()
        {
            XElement listElem = new XElement(ICMSchemaUtil.NS + LegacyHashList_Element_Name);
            for (int i = 0; i < LegacyHashList.Count; i++)
            {
                // Hash strings are written in order as plain element text, and GetLegacyHashList
                // reads them back unchanged.
                listElem.Add(new XElement(ICMSchemaUtil.NS + LegacyHashListItem_Element_Name, LegacyHashList[i]));
            }
            return listElem;
        }
        private static List<string> GetLegacyHashList(XElement element)
        {
            var items = new List<string>();
            foreach (XElement itemElem in element.Elements())
            {
                items.Add(itemElem.Value);
            }
            return items;
        }

        // テンプレートを作成
        public static CollectionAttachment GenDefault_Microplate(CollectionAttachmentType attachmentType = CollectionAttachmentType.SS2000CollectionLoader, 
            EHandlingSampleContainerType containerType = EHandlingSampleContainerType.Microplate)
        {
            // The manufacturer and user strings appear in FileInformation and ProductInformation.
            // modelType is, for example, SS2000PCRBlock100 for that container type.
            var createUser = "Welbetor";
            var manufacturer = "Welbetor";
            var modelType = "SS2000" + containerType.ToString();

            // ID is the numeric value of attachmentType formatted with "d". Templates of the same
            // attachment type therefore share an ID and, for Equals, differ only by ModelType.
            // CreateTime takes the current time, but FileInformation is not part of XMLDataHash.
            return new CollectionAttachment()
            {
                StructVersion = Struct_Version,
                AttachmentType = attachmentType,
                ID = attachmentType.ToString("d"), // 全型式で一意とする
                FileInformation = new FileInformation()
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = createUser,
                },
                ProductInformation = new ProductInformation()
                {
                    Name = containerType.ToString(),
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = $"{containerType} with Enviroment"
                },
                TechingPlaneOffset = 0.3m,
                HolderBottomThickness = 0.3m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // The template has a single rectangular holder at row 1, column 1,
                            // with one container site.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Primitive.Coord()
                            {
                                X = 0.45m,
                                Y = 0.45m
                            },
                            LensAccessWindowSize = new Primitive.Coord()
                            {
                                X = 125.5m,
                                Y = 83.5m
                            },
                            Shape = ShapeEnum.Rectangle,
                            ClampDirection = DirectionType.None,
                            GuideWall = new GuideWallAll()
                            {
                                Left = 2m,
                                Top = 0.85m,
                                Right = 1.1m,
                                Bottom = 1.75m,
                            },
                            ContainerSites = new List<ContainerSite>()
                            {
                                new ContainerSite()
                                {
                                    // The container site origin is (0, 0), measured from the
                                    // right-bottom corner.
                                    Origine = new Primitive.Coord()
                                    {
                                        X = 0.0m,
                                        Y = 0.0m,
                                    },
                                    OrigineDirection = DirectionType.RightBottom,
                                },
                            }
                        }
                    },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<EHandlingSampleContainerType>() { containerType },
                DetectionRangeOfHeight = new Primitive.MinMax<decimal>
                {
                    Min = -8.8m,
                    Max = 5.5m
                }
            };
        }
        // PCRテンプレートを作成
        public static CollectionAttachment GenDefault_PCR()
        {
            // PCR is used only to build the names, ModelType and Description. The usable list is
            // then replaced by the two PCR block types, and the attachment type keeps its
            // SS2000CollectionLoader default.
            var t = GenDefault_Microplate(containerType: EHandlingSampleContainerType.PCR);
            t.UsableContainerTypeList = new List<EHandlingSampleContainerType>() {
                EHandlingSampleContainerType.PCRBlock100,
                EHandlingSampleContainerType.PCRBlock200
            };
            // DetectionRangeOfHeight is never null here, because GenDefault_Microplate always
            // creates it.
            t.DetectionRangeOfHeight.Min = 6.5m;
            t.DetectionRangeOfHeight.Max = 15.0m;
            return t;
        }
        // PCRBlock100テンプレートを作成
        public static CollectionAttachment GenDefault_PCRBlock100()
        {
            // The PCRBlock100 and PCRBlock200 templates share SS2000CollectionBlock and so the
            // same ID. Equals tells them apart by ModelType, SS2000PCRBlock100 versus
            // SS2000PCRBlock200.
            var t = GenDefault_Microplate(CollectionAttachmentType.SS2000CollectionBlock, containerType: EHandlingSampleContainerType.PCRBlock100);
            t.DetectionRangeOfHeight.Min = -2.7m;
            t.DetectionRangeOfHeight.Max = -0.2m;
            return t;
        }
        // PCRBlock200テンプレートを作成
        public static CollectionAttachment GenDefault_PCRBlock200()
        {
            var t = GenDefault_Microplate(CollectionAttachmentType.SS2000CollectionBlock, containerType: EHandlingSampleContainerType.PCRBlock200);
            t.DetectionRangeOfHeight.Min = 0.0m;
            t.DetectionRangeOfHeight.Max = 2.5m;
            return t;
        }

        // DirectMSをテンプレートを作成
        public static CollectionAttachment GenDefault_DirectMS()
        {
            // DirectMS uses the SS2000CollectionOption attachment type, so its ID differs from the
            // loader and block templates.
            var t = GenDefault_Microplate(CollectionAttachmentType.SS2000CollectionOption, containerType: EHandlingSampleContainerType.DirectMS);
            t.DetectionRangeOfHeight.Min = 12.3m;
            t.DetectionRangeOfHeight.Max = 14.8m;

            // １行目の位置を参照用に保存しておく
            HolderInfo h1 = (HolderInfo)t.HolderInfoList.First().Clone();
            h1.Shape = ShapeEnum.Circle;

            // ウェルホルダーの設定
            t.holderInfoList = new List<HolderInfo>();
            for (int i = 1; i <= 8; i++)
            {
                // Each row starts from its own clone of h1, so setting WellRow changes only that
                // copy.
                HolderInfo h = (HolderInfo)h1.Clone();
                // 参照用の値でコピーして行番号だけ直す
                h.WellRow = i;
                t.holderInfoList.Add(h);
            }
            return t;
        }

        public object Clone()
        {
            // MemberwiseClone leaves CoverGlassChamberGasket shared with this object, and copies
            // readPath and xmlDataHash as they are. FileInformation,
            // ProductInformation and both lists must be non-null here. A null LegacyHashList stays
            // null.
            CollectionAttachment t = (CollectionAttachment)this.MemberwiseClone();
            // A null range stays null in the copy, matching the optional handling in the XML
            // methods.
            t.DetectionRangeOfHeight = (Primitive.MinMax<decimal>)this.DetectionRangeOfHeight?.Clone();
            t.FileInformation = (FileInformation)this.FileInformation.Clone();
            t.ProductInformation = (ProductInformation)this.ProductInformation.Clone();
            // HolderInfoList
            t.HolderInfoList = new List<HolderInfo>();
            foreach (var info in this.HolderInfoList)
            {
                t.HolderInfoList.Add((HolderInfo)info.Clone());
            }
            // UsableContainerTypeList
            t.UsableContainerTypeList = new List<EHandlingSampleContainerType>();
            // The enum values are copied one by one into a new list, so changing either list later
            // leaves the other unchanged.
            foreach (var type in this.UsableContainerTypeList)
            {
                t.UsableContainerTypeList.Add(type);
            }
            // LegacyHashList
            if (this.LegacyHashList != null)
            {
                t.LegacyHashList = new List<string>();
                foreach (var hash in this.LegacyHashList)
                {
                    t.LegacyHashList.Add(hash);
                }
            }
            return t;
        }

        /// <summary>
        /// ID must be non-null, and objects with equal IDs always get the same hash code, which
        /// keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode() => ID.ToString().GetHashCode();

        public bool Equals(CollectionAttachment other)
        {
            // The hash comparison quickly rejects most different IDs, and the exact ID check
            // follows because different strings can share a hash.
            if (other == null || this.GetHashCode() != other.GetHashCode()) return false;
            // IDと型式で一意
            if (ID != other.ID) return false;
            // When both ModelType values are null, they compare equal, so two attachments with the
            // same ID and no model type count as equal.
            return this.ProductInformation?.ModelType == other?.ProductInformation?.ModelType;
        }
        /// <summary>
        /// A non-CollectionAttachment argument becomes null through the as cast and gives false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as CollectionAttachment);
    }
}
