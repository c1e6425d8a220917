/*
 * Maps one attachment definition to and from a namespaced ICM XML element. Load reads a file
 * through ICMSchemaUtil, and GetInstance fills a new object through SetValuesFromXElement. Save
 * and GetElement go the other way through SetValuesToXElement in full mode. The same writer in
 * reduced mode builds the element behind XMLDataHash, which leaves out StructVersion, IsValid,
 * FileInformation and LegacyHashList, so the hash follows product and holder data rather than file
 * metadata. The hash is stored state written only by UpdateDataHash, which the ReadPath setter
 * calls. Static GenDefault_ factories build the built-in attachments, and Clone, Equals and
 * GetHashCode give copy and ID-based identity semantics.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Attachment class.
    /// </summary>
    [Serializable()]
    public class Attachment : ICloneable, IEquatable<Attachment>
    { 
        #region Constants used to generate ICM XML.

        /// <summary>
        /// Struct version.
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// Current adopted version of ICM file.
        /// </summary>
        public const string Current_Version = "2.0";

        /// <summary>
        /// Element name.
        /// </summary>
        public const string Element_Name = "Attachment";

        /// <summary>
        /// HolderInfoList Element name.
        /// </summary>
        public const string HolderInfoList_Element_Name = "HolderInfoList";

        /// <summary>
        /// UsableContainerTypeList Element name.
        /// </summary>
        public const string UsableContainerTypeList_Element_Name = "UsableContainerTypeList";

        /// <summary>
        /// Item Element name.
        /// </summary>
        public const string UsableContainerTypeListItem_Element_Name = "Item";

        /// <summary>
        /// LegacyHashList Element name.
        /// </summary>
        public const string LegacyHashList_Element_Name = "LegacyHashList";

        /// <summary>
        /// Item Element name.
        /// </summary>
        public const string LegacyHashListItem_Element_Name = "Item";

        /// <summary>
        /// File name prefix.
        /// </summary>
        public const string File_Name_Prefix = "Base";

        #endregion

        #region Sub elements variables declaration

        /// <summary>
        /// StructVersion.
        /// </summary>
        private string structVersion;

        /// <summary>
        /// ID.
        /// </summary>
        private string id;

        /// <summary>
        /// TechingPlaneOffset.
        /// </summary>
        private decimal techingPlaneOffset;

        /// <summary>
        /// HolderBottomThickness.
        /// </summary>
        private decimal holderBottomThickness;

        /// <summary>
        /// IncubationMode.
        /// </summary>
        private EIncubationMode incubationMode;

        /// <summary>
        /// WellCountMethod.
        /// </summary>
        private EWellCountMethod wellCountMethod;

        /// <summary>
        /// FileInformation.
        /// </summary>
        private FileInformation fileInformation;

        /// <summary>
        /// ProductInformation.
        /// </summary>
        private ProductInformation productInformation;

        /// <summary>
        /// HolderInfoList.
        /// </summary>
        private List<HolderInfo> holderInfoList;
        
        /// <summary>
        /// UsableContainerTypeList.
        /// </summary>
        private List<HolderItemType> usableContainerTypeList;

        /// <summary>
        /// LegacyHashList.
        /// </summary>
        private List<string> legacyHashList;

        #endregion

        #region Extended variables declaration

        /// <summary>
        /// AttachmentType.
        /// </summary>
        private EAttachmentType attachmentType = EAttachmentType.ICMAttachment;

        /// <summary>
        /// Read path.
        /// </summary>
        private string readPath;

        /// <summary>
        /// MetaInformation Data hash for naming in NativeImaging.
        /// </summary>
        private int xmlDataHash;

        /// <summary>
        /// IsValid.
        /// </summary>
        private bool isValid = true;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Attachment"/> class.
        /// </summary>
        public Attachment()
        {
            // Only StructVersion gets a value here; FileInformation, ProductInformation,
            // HolderInfoList and UsableContainerTypeList stay null, and SetValuesToXElement and
            // Clone dereference them, so they must be assigned before the object is written,
            // hashed or cloned, as GetInstance and every GenDefault_ factory do. AttachmentType
            // starts as ICMAttachment and IsValid as true from their field initializers.
            this.structVersion = Struct_Version;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets structVersion.
        /// </summary>
        public string StructVersion
        {
            get { return this.structVersion; }
            // StructVersion is written only in full mode, so it appears in saved files but never
            // in the hash input; a missing attribute reads back as null.
            set { this.structVersion = value; }
        }

        /// <summary>
        /// Gets or sets AttachmentType.
        /// </summary>
        public EAttachmentType AttachmentType
        {
            get { return this.attachmentType; }
            // AttachmentType is part of the hash input, but this setter does not refresh
            // XMLDataHash; the stored hash follows a change only after UpdateDataHash is called,
            // directly or by setting ReadPath.
            set { this.attachmentType = value; }
        }

        /// <summary>
        /// Gets or sets ID.
        /// </summary>
        public string ID
        {
            get { return this.id; }
            // ID is the only input to GetHashCode and Equals, so two attachments with the same ID
            // string compare equal whatever else differs. Null is written as no ID attribute and
            // read back as null, but GetHashCode needs a non-null value.
            set { this.id = value; }
        }

        /// <summary>
        /// Gets or sets TechingPlaneOffset.
        /// </summary>
        public decimal TechingPlaneOffset
        {
            get { return this.techingPlaneOffset; }
            // Both decimal attributes are required on reading, because the decimal cast of a
            // missing attribute throws instead of giving zero.
            set { this.techingPlaneOffset = value; }
        }

        /// <summary>
        /// Gets or sets HolderBottomThickness.
        /// </summary>
        public decimal HolderBottomThickness
        {
            get { return this.holderBottomThickness; }
            set { this.holderBottomThickness = value; }
        }

        /// <summary>
        /// Gets or sets IncubationMode.
        /// </summary>
        public EIncubationMode IncubationMode
        {
            get { return this.incubationMode; }
            // The two enum properties, like AttachmentType, are written by member name and parsed
            // back with Enum.Parse, so renaming a member breaks reading files that use the old
            // name.
            set { this.incubationMode = value; }
        }

        /// <summary>
        /// Gets or sets WellCountMethod.
        /// </summary>
        public EWellCountMethod WellCountMethod
        {
            get { return this.wellCountMethod; }
            set { this.wellCountMethod = value; }
        }

        /// <summary>
        /// Gets or sets IsValid.
        /// </summary>
        public bool IsValid
        {
            get { return this.isValid; }
            // IsValid is written only in full mode and read only when the attribute is present, so
            // a file without it leaves the initial value true.
            set { this.isValid = value; }
        }

        /// <summary>
        /// Gets or sets FileInformation.
        /// </summary>
        public FileInformation FileInformation
        {
            // The file metadata is written only in full mode and never feeds XMLDataHash. Because
            // the factories stamp CreateTime with the current time, two calls to one factory
            // differ here but give the same hash input.
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }

        /// <summary>
        /// Gets or sets ProductInformation.
        /// </summary>
        public ProductInformation ProductInformation
        {
            // ToString returns this object's Name. GetHashInformationElement asks it for its
            // element with its own full-mode flag set to false, so its hashed form can differ from
            // its saved form.
            get { return this.productInformation; }
            set { this.productInformation = value; }
        }

        /// <summary>
        /// Gets or sets CoverGlassChamberGasket.
        /// </summary>
        [XmlIgnore]
        public CoverGlassChamberGasket[] CoverGlassChamberGasket { get; set; }

        /// <summary>
        /// HolderInfoList.
        /// </summary>
        public List<HolderInfo> HolderInfoList
        {
            get
            {
                // The stored list itself is returned, so callers that add or remove holders change
                // this attachment directly; XMLDataHash reflects such a change only after
                // UpdateDataHash runs.
                return this.holderInfoList;
            }
            set
            {
                this.holderInfoList = value;
            }
        }

        /// <summary>
        /// UsableContainerTypeList.
        /// </summary>
        public List<HolderItemType> UsableContainerTypeList
        {
            get
            {
                // Each entry is saved as an Item element holding the enum member name and parsed
                // back in document order, so the list order survives a save and load.
                return this.usableContainerTypeList;
            }
            set
            {
                this.usableContainerTypeList = value;
            }
        }

        /// <summary>
        /// Gets or sets LegacyHashList.
        /// </summary>
        public List<string> LegacyHashList { get => this.legacyHashList; set => this.legacyHashList = value; }

        /// <summary>
        /// Gets or sets ReadPath.
        /// </summary>
        [XmlIgnore]
        public string ReadPath
        {
            get
            {
                return this.readPath;
            }

            set
            {
                // The path is stored first and the hash is computed next; the path itself is
                // neither written by SetValuesToXElement nor part of the hash input.
                this.readPath = value;
                // Load depends on this call: assigning ReadPath after parsing is what gives every
                // loaded attachment a hash of the content as it was read.
                this.UpdateDataHash();
            }
        }

        /// <summary>
        /// Gets MetaInformation Data hash for naming in NativeImaging.
        /// </summary>
        [XmlIgnore]
        public int XMLDataHash
        {
            get
            {
                // Stays 0 on a new instance, including every GenDefault_ result, until
                // UpdateDataHash runs; Clone copies whatever value is stored at that moment.
                return this.xmlDataHash;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Update Data Hash.
        /// </summary>
        public void UpdateDataHash()
        {
            // The hash is taken over the text of the reduced element, so attachments that differ
            // only in StructVersion, IsValid, FileInformation or LegacyHashList give the same
            // input string. StringUtil.GetHashCode turns that string into the int.
            this.xmlDataHash = StringUtil.GetHashCode(this.GetHashInformationElement().ToString());
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public override string ToString()
        {
            // Returns the product display name, for example "3 Dish" for GenDefault_3Dish.
            // GenDefault_1Dish and GenDefault_Dish1R2 both give "1 Dish", so this text cannot tell
            // them apart. ProductInformation must be set before the call.
            return this.ProductInformation.Name;
        }

        #endregion

        #region XML Accessor methods
        /// <summary>
        /// Load from xml file.
        /// </summary>
        /// <param name="path">Path to the load.</param>
        /// <returns>Object of the source.</returns>
        public static Attachment Load(string path)
        {
            // ICMSchemaUtil.Load supplies the root element and GetInstance maps it field by field.
            // Any exception from an incomplete element, such as a missing required attribute,
            // propagates out of Load because nothing here catches it.
            Attachment single = Attachment.GetInstance(ICMSchemaUtil.Load(path));

            if (single != null)
            {
                // Assigning ReadPath here rather than setting the field computes XMLDataHash for
                // the freshly read content.
                single.ReadPath = path;
            }

            return single;
        }

        /// <summary>
        /// Writes to XML file.
        /// </summary>
        /// <param name="path">Save path.</param>
        public void Save(string path)
        {
            // Writes the full-mode element, so StructVersion, IsValid, FileInformation and a
            // non-null LegacyHashList are in the file, unlike the element used for hashing.
            ICMSchemaUtil.Save(path, this.GetElement(), null);
        }

        /// <summary>
        /// Read from XML file.
        /// </summary>
        /// <param name="element">Object of the method.</param>
        /// <returns>Object of the source.</returns>
        public static Attachment GetInstance(XElement element)
        {
            Attachment single = new Attachment();
            // A fresh instance is filled using the shared ICM namespace. Attributes and child
            // elements must be qualified with ICMSchemaUtil.NS, or the lookups in
            // SetValuesFromXElement find nothing.
            single.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return single;
        }


        /// <summary>
        /// Get own element.
        /// </summary>
        /// <returns>Object of element.</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            // The root is named Attachment in the ICM namespace, the same name GetInstance expects
            // to receive back.
            XElement element = new XElement(ns + Attachment.Element_Name);
            // Full mode produces the complete element that Save writes and that GetInstance can
            // read back without losing data.
            this.SetValuesToXElement(element, ns, true);

            return element;
        }

        /// <summary>
        /// Get HashInformation element.
        /// </summary>
        /// <returns>Object of element.</returns>
        public XElement GetHashInformationElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Attachment.Element_Name);
            // Reduced mode leaves out StructVersion, IsValid, FileInformation and LegacyHashList,
            // and asks ProductInformation for its reduced form.
            this.SetValuesToXElement(element, ns, false);
            // Declares the icm prefix for the namespace on this standalone element, which shapes
            // how the namespaced attributes appear in the ToString text. UpdateDataHash hashes
            // that exact text, so changing this declaration changes the hash input for every
            // attachment.
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);

            return element;
        }
        #endregion

        #region Other methods

        /// <summary>
        /// Set valueds to XElement.
        /// </summary>
        /// <param name="element">Object of element.</param>
        /// <param name="ns">Namespace.</param>
        /// <param name="isFullSetMode">True if full set mode.</param>
        private void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            // Attribute.
            // Write attribute(using isFullSetMode) only for those applicable cases.
            if (isFullSetMode)
            {
                // StructVersion describes the file format rather than the attachment, so it is
                // written only in full mode and stays out of the hash input.
                element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            }

            // The enum is written by member name, which is the form Enum.Parse in
            // SetValuesFromXElement reads back.
            element.SetAttributeValue(ns + "AttachmentType", this.AttachmentType);
            // SetAttributeValue with a null value adds no attribute, so an attachment without an
            // ID gives an element with no ID attribute, and the reader's string cast turns that
            // back into null.
            element.SetAttributeValue(ns + "ID", this.ID);
            // Decimals are written in XML number format, so for example 0.5m becomes 0.5, and the
            // decimal cast on reading parses the same format. Both are independent of the machine
            // culture.
            element.SetAttributeValue(ns + "HolderBottomThickness", this.HolderBottomThickness);
            element.SetAttributeValue(ns + "TechingPlaneOffset", this.TechingPlaneOffset);
            element.SetAttributeValue(ns + "IncubationMode", this.IncubationMode);
            element.SetAttributeValue(ns + "WellCountMethod", this.WellCountMethod);

            if (isFullSetMode)
            {
                // IsValid is written as true or false in full mode only; on reading the attribute
                // is optional.
                element.SetAttributeValue(ns + "IsValid", this.IsValid);
            }

            // Elements.
            // Write element by calling each method only for those applicable cases.
            if (isFullSetMode)
            {
                // FileInformation is used without a null check, so it must be set before
                // GetElement or Save; it is never part of the hash element.
                element.Add(this.FileInformation.GetElement("FileInformation"));
            }

            // ProductInformation receives the mode flag, so its own content can differ between the
            // saved element and the hash element.
            element.Add(this.ProductInformation.GetElement("ProductInformation", isFullSetMode));

            // The holder list wrapper is always emitted, even when empty, because
            // GetInstanceHolderInfoList needs the element to exist when reading.
            element.Add(this.GetElementHolderInfoList());

            // The container type wrapper is likewise always emitted, because its reader calls
            // Elements() on the lookup result.
            element.Add(this.GetElementUsableContainerTypeList());
            if (isFullSetMode)
            {
                // A null list writes no LegacyHashList element, while an empty list writes an
                // empty one. The reader keeps the two apart: the property stays null in the first
                // case and becomes an empty list in the second.
                if (LegacyHashList != null)
                {
                    element.Add(this.GetElementLegacyHashList());
                }
            }
        }

        /// <summary>
        /// Set values from XElement.
        /// </summary>
        /// <param name="element">Object of element.</param>
        /// <param name="ns">Namespace.</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Attribute.
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // Enum.Parse takes the raw attribute text, so AttachmentType, IncubationMode and
            // WellCountMethod must be present and name a member of their enum, or hold its numeric
            // value. A missing attribute fails on .Value, and an unknown name makes Enum.Parse
            // throw.
            this.AttachmentType = (EAttachmentType)Enum.Parse(typeof(EAttachmentType), element.Attribute(ns + "AttachmentType").Value);
            // The explicit string cast returns null for a missing attribute, so ID, like
            // StructVersion above it, is optional when reading.
            this.ID = (string)element.Attribute(ns + "ID");
            // The decimal casts need the attribute to exist and hold a valid XML decimal;
            // otherwise they throw and the whole read fails.
            this.TechingPlaneOffset = (decimal)element.Attribute(ns + "TechingPlaneOffset");
            this.HolderBottomThickness = (decimal)element.Attribute(ns + "HolderBottomThickness");
            this.IncubationMode = (EIncubationMode)Enum.Parse(typeof(EIncubationMode), element.Attribute(ns + "IncubationMode").Value);
            this.WellCountMethod = (EWellCountMethod)Enum.Parse(typeof(EWellCountMethod), element.Attribute(ns + "WellCountMethod").Value);

            // IsValid is fetched separately because it is optional: elements written in reduced
            // mode, or files without it, keep the initial value true.
            XAttribute isValid = element.Attribute(ns + "IsValid");
            if (isValid != null)
            {
                // The bool cast follows XML boolean rules, so true, false, 1 and 0 are all
                // accepted.
                this.IsValid = (bool)isValid;
            }

            // Elements.
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            // FileInformation, on the line above, and ProductInformation are built by their own
            // GetInstance methods from same-namespace child elements; what those methods do with a
            // missing child is decided there.
            this.ProductInformation = ProductInformation.GetInstance(element.Element(ns + "ProductInformation"));
            // The HolderInfoList and UsableContainerTypeList elements are required, because their
            // readers enumerate the lookup result without a null check.
            this.HolderInfoList = GetInstanceHolderInfoList(element.Element(ns + Attachment.HolderInfoList_Element_Name));
            this.UsableContainerTypeList = GetInstanceUsableContainerTypeList(element.Element(ns + Attachment.UsableContainerTypeList_Element_Name));
            XElement element_legacyHashList = element.Element(ns + Attachment.LegacyHashList_Element_Name);
            // LegacyHashList is optional: when the element is missing the property keeps its
            // value, which for the fresh object from GetInstance is null.
            if (element_legacyHashList != null)
            {
                this.LegacyHashList = GetLegacyHashList(element_legacyHashList);
            }
        }

        /// <summary>
        /// Get element of HolderInfoList.
        /// </summary>
        /// <returns>HolderInfoList Element.</returns>
        private XElement GetElementHolderInfoList()
        {
            // Builds the wrapper in the ICM namespace and appends the element that each holder
            // produces for itself.
            XElement element = new XElement(ICMSchemaUtil.NS + Attachment.HolderInfoList_Element_Name);

            // HolderInfoList must be non-null. Holders are appended in list order, and an empty
            // list yields an empty wrapper.
            for (int i = 0; i < this.HolderInfoList.Count; i++)
            {
                element.Add(this.HolderInfoList[i].GetElement());
            }

            return element;
        }

        /// <summary>
        /// Create List of HolderInfoList.
        /// </summary>
        /// <param name="element">HolderInfoList Element.</param>
        /// <returns>List of HolderInfoList.</returns>
        private static List<HolderInfo> GetInstanceHolderInfoList(XElement element)
        {
            List<HolderInfo> list = new List<HolderInfo>();

            // Every child is treated as one HolderInfo whatever its name, in document order, so
            // the list comes back in the order it was saved; an empty wrapper gives an empty list.
            foreach (XElement subElement in element.Elements())
            {
                list.Add(HolderInfo.GetInstance(subElement));
            }

            return list;
        }

        /// <summary>
        /// Get Element of UsableContainerTypeList.
        /// </summary>
        /// <returns>Element of UsableContainerTypeList.</returns>
        private XElement GetElementUsableContainerTypeList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + Attachment.UsableContainerTypeList_Element_Name);

            for (int i = 0; i < this.UsableContainerTypeList.Count; i++)
            {
                // Each entry becomes an Item element whose text is the enum member name. For
                // GenDefault_MicroplateR1 the result is a UsableContainerTypeList element holding
                // one Item with the text Microplate.
                element.Add(new XElement(ICMSchemaUtil.NS + Attachment.UsableContainerTypeListItem_Element_Name, this.UsableContainerTypeList[i]));
            }

            return element;
        }

        /// <summary>
        /// Get instance of UsableContainerTypeList.
        /// </summary>
        /// <param name="element">Element of UsableContainerTypeList.</param>
        /// <returns>List of HolderItemType.</returns>
        private static List<HolderItemType> GetInstanceUsableContainerTypeList(XElement element)
        {
            List<HolderItemType> list = new List<HolderItemType>();

            foreach (XElement subElement in element.Elements())
            {
                // Child names are not checked, so every child's text is parsed as a
                // HolderItemType. Text that names no member makes Enum.Parse throw, which aborts
                // the whole read.
                HolderItemType item = (HolderItemType)Enum.Parse(typeof(HolderItemType), subElement.Value);
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Get Element of LegacyHashList.
        /// </summary>
        /// <returns>Element of LegacyHashList.</returns>
        private XElement GetElementLegacyHashList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + Attachment.LegacyHashList_Element_Name);
            // Entries are written word for word as Item text in list order; this runs only for a
            // non-null list, so an empty list yields an empty element.
            for (int i = 0; i < this.LegacyHashList.Count; i++)
            {
                element.Add(new XElement(ICMSchemaUtil.NS + Attachment.LegacyHashListItem_Element_Name, this.LegacyHashList[i]));
            }

            return element;
        }

        /// <summary>
        /// Create List of LegacyHashList.
        /// </summary>
        /// <param name="element">Element of LegacyHashList.</param>
        /// <returns>List of LegacyHashList.</returns>
        private static List<string> GetLegacyHashList(XElement element)
        {
            List<string> list = new List<string>();

            foreach (XElement subElement in element.Elements())
            {
                // Values are read back as raw element text, so each stored string returns
                // unchanged and the list order matches the saved order.
                list.Add(subElement.Value);
            }

            return list;
        }
        #endregion

        #region Default of ICM Attachment

        /// <summary>
        /// Default of 1Dish.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_1Dish()
        {
            // Each GenDefault_ factory follows one pattern. A manufacturer string and a model-type
            // string feed ProductInformation and the file name, which is built as Base_ +
            // manufacturer + _ + model type and here ends in _Dish1_R1.
            string defManufacturer = "Welbetor";
            string defModelType = "Dish1_R1";

            // IDs are strings made from integer literals, 0 here. Since equality uses only ID,
            // this default equals GenDefault_ICMAttachmentEnviroment and
            // GenDefault_CQAttachmentEnviroment, which also use "0". FileInformation.Version takes
            // Current_Version, 2.0, while StructVersion takes the separate Struct_Version, 1.0.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.Dish1,
                ID = 0.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "1 Dish",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "1 Dish 1st revision"
                },
                TechingPlaneOffset = 1.0m,
                HolderBottomThickness = 0.5m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // A single circular holder at row 1, column 1 is centred on the origin
                            // with a 30 by 30 lens access window, and wells are counted with
                            // HolderCount.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.0m,
                                Y = 0.0m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 30m,
                                Y = 30m
                            },
                            Shape = ShapeEnum.Circle,
                            ClampDirection = DirectionType.None
                        }
                    },
                IncubationMode = EIncubationMode.HighTemperature,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Dish
                    }
            };

            return single;
        }

        /// <summary>
        /// Default of 3Dishes.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_3Dish()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "Dish3_R1";

            // The ID here is "1", the same as GenDefault_ICMAttachment, so the two compare equal
            // and share a hash code.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.Dish3,
                ID = 1.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "3 Dish",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "3 Dishes"
                },
                TechingPlaneOffset = 1.0m,
                HolderBottomThickness = 0.5m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // Three circular holders share row 1 in columns 1 to 3. The outer two,
                            // at X = -35.5 and X = 35.5, mirror each other about X = 0 with the
                            // same Y of -14.5, and the middle one sits at X = 0, Y = 16.5.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = -35.5m,
                                Y = -14.5m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 30m,
                                Y = 30m
                            },
                            Shape = ShapeEnum.Circle,
                            ClampDirection = DirectionType.None,
                        },
                        new HolderInfo()
                        {
                            WellColumn = 2,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.0m,
                                Y = 16.5m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 30m,
                                Y = 30m
                            },
                            Shape = ShapeEnum.Circle,
                            ClampDirection = DirectionType.None
                        },
                        new HolderInfo()
                        {
                            WellColumn = 3,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 35.5m,
                                Y = -14.5m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 30m,
                                Y = 30m
                            },
                            Shape = ShapeEnum.Circle,
                            ClampDirection = DirectionType.None
                        }
                    },
                IncubationMode = EIncubationMode.HighTemperature,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Dish
                    }
            };

            return single;
        }

        /// <summary>
        /// Default of PerparedSlide.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_PreparedSlideR1()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "PreparedSlide1_R1";

            // ID 2, with NoCO2Control incubation and PreparedSlide as the only usable container
            // type.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.PreparedSlide1,
                ID = 2.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "1 Prepared Slide",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Prepared Slide 1st revision. Fixed from the front and back."
                },
                TechingPlaneOffset = 1.0m,
                HolderBottomThickness = 0.5m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // A single rectangular holder is centred on the origin with a 70 by 25
                            // lens access window and no guide wall.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.0m,
                                Y = 0.0m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 70m,
                                Y = 25m
                            },
                            Shape = ShapeEnum.Rectangle,
                            ClampDirection = DirectionType.None
                        }
                    },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.PreparedSlide
                    }
            };

            return single;
        }

        /// <summary>
        /// Default of Microplate.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_MicroplateR1()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "Microplate_R1";

            // ID 4, the first factory here to use ContainerWellCount, with TechingPlaneOffset 2.0
            // where the dish defaults use 1.0.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.Microplate,
                ID = 4.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "Microplate",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Microplate without the incubation chamber."
                },
                TechingPlaneOffset = 2.0m,
                HolderBottomThickness = 0.5m,
                HolderInfoList = new List<HolderInfo>()
                {
                    new HolderInfo()
                    {
                        // A rectangular holder with a 125 by 84 window and a GuideWall of 1.0 on
                        // all four sides.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord()
                        {
                            X = 0.0m,
                            Y = 0.0m
                        },
                        LensAccessWindowSize = new Coord()
                        {
                            X = 125m,
                            Y = 84m
                        },
                        Shape = ShapeEnum.Rectangle,
                        ClampDirection = DirectionType.None,
                        GuideWall = new GuideWallAll()
                        {
                            Left = 1.0m,
                            Top = 1.0m,
                            Right = 1.0m,
                            Bottom = 1.0m
                        }
                    }
                },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Microplate
                    }
            };

            return single;
        }

        /// <summary>
        /// Default of ChamberedMicroplateR1.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_ChamberedMicroplateR1()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "ChamberedMicroplate_R1";

            // ID 6, a microplate variant with HighTemperature incubation and TechingPlaneOffset
            // 3.0.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.ChamberedMicroplate,
                ID = 6.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "Microplate Incubator",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Microplate with the incubation chamber."
                },
                TechingPlaneOffset = 3.0m,
                HolderBottomThickness = 0.5m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // The window is 125.5 by 83.5, and the GuideWall uses 1.5 left and
                            // right and 1.7 top and bottom.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.0m,
                                Y = 0.0m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 125.5m,
                                Y = 83.5m
                            },
                            Shape = ShapeEnum.Rectangle,
                            ClampDirection = DirectionType.None,
                            GuideWall = new GuideWallAll()
                            {
                                Left = 1.5m,
                                Top = 1.7m,
                                Right = 1.5m,
                                Bottom = 1.7m
                            }
                        }
                    },
                IncubationMode = EIncubationMode.HighTemperature,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Microplate
                    }
            };

            return single;
        }

        /// <summary>
        /// Default of 1DishR2.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_Dish1R2()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "Dish1_R2";

            // ID 7. Apart from the IDs, AttachmentType, model type and description, the content
            // matches GenDefault_1Dish, including the product name "1 Dish".
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.Dish1R2,
                ID = 7.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "1 Dish",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "1 Dish 2nd revision. Temperature control renewed."
                },
                TechingPlaneOffset = 1.0m,
                HolderBottomThickness = 0.5m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // The holder geometry is identical to GenDefault_1Dish: one circle at
                            // the origin with a 30 by 30 window.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.0m,
                                Y = 0.0m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 30m,
                                Y = 30m
                            },
                            Shape = ShapeEnum.Circle,
                            ClampDirection = DirectionType.None
                        }
                    },
                IncubationMode = EIncubationMode.HighTemperature,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Dish
                    }
            };

            return single;
        }

        /// <summary>
        /// Default of LowTempDish1R1.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_LowTempDish1R1()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "LowTempDish1_R1";

            // ID 9, the only factory with LowTemperature incubation; TechingPlaneOffset is 0.0.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.LowTempDish1,
                ID = 9.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "Low Temperature 1 Dish",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Low temperature 1 Dish."
                },
                TechingPlaneOffset = 0.0m,
                HolderBottomThickness = 0.5m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // The single circular holder is shifted to Y = -7.5 while X stays 0.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.0m,
                                Y = -7.5m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 30m,
                                Y = 30m
                            },
                            Shape = ShapeEnum.Circle,
                            ClampDirection = DirectionType.None
                        }
                    },
                IncubationMode = EIncubationMode.LowTemperature,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Dish
                    }
            };

            return single;
        }

        /// <summary>
        /// Default of PreparedSlide1R3.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_PreparedSlide1R3()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "PreparedSlide1_R3";

            // ID 11. Unlike GenDefault_PreparedSlideR1 it counts wells with ContainerWellCount.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.PreparedSlide1R3,
                ID = 11.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "1 Prepared Slide",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Prepared Slide 3rd revision. Fixed from the front and back."
                },
                TechingPlaneOffset = 1.0m,
                HolderBottomThickness = 0.5m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // The shape is Circle with a 71 by 57 window, and the GuideWall has a
                            // value only on the left side, 2.5.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.0m,
                                Y = 0.0m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 71m,
                                Y = 57m
                            },
                            Shape = ShapeEnum.Circle,
                            ClampDirection = DirectionType.None,
                            GuideWall = new GuideWallAll()
                            {
                                Left = 2.5m,
                                Top = 0m,
                                Right = 0m,
                                Bottom = 0m
                            }
                        }
                    },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.PreparedSlide
                    }
            };

            return single;
        }
        #endregion

        #region Default of AttachmentProducts

        /// <summary>
        /// StageCenterAdjusterR1.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_StageCenterAdjusterR1()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "StageCenterAdjuster_R1";

            // ID 100. It is the only factory using WellCountMethod.Single and the only one with a
            // negative HolderBottomThickness, -0.5.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.StageCenterAdjuster,
                ID = 100.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "Stage Center Adjuster",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Stage center and Lenses Z origin adjuster."
                },
                TechingPlaneOffset = 0m,
                HolderBottomThickness = -0.5m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // One circular holder at the origin with a 30 by 30 window, the same
                            // geometry as the dish defaults.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.0m,
                                Y = 0.0m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 30m,
                                Y = 30m
                            },
                            Shape = ShapeEnum.Circle,
                            ClampDirection = DirectionType.None
                        }
                    },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.Single,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Dish
                    }
            };

            return single;
        }

        /// <summary>
        /// ShadingMeasurementR1.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_ShadingMeasurementR1()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "ShadingMeasurement_R1";

            // ID 101. It uses a circular holder but lists PreparedSlide as its container type,
            // with TechingPlaneOffset 3.0.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.ShadingMeasurement,
                ID = 101.ToString(),
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "Shading Measurement",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Shading measurement jig."
                },
                TechingPlaneOffset = 3.0m,
                HolderBottomThickness = 0.5m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // The circular holder at the origin has a 76 by 30 lens access window.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.0m,
                                Y = 0.0m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 76m,
                                Y = 30m
                            },
                            Shape = ShapeEnum.Circle,
                            ClampDirection = DirectionType.None
                        }
                    },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.PreparedSlide
                    }
            };

            return single;
        }
        #endregion

        #region ICM Attachment

        /// <summary>
        /// Default of ICM Attachment.
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_ICMAttachment()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "ICMMicroplate";

            // ID is the string literal "1". This factory, GenDefault_ICMAttachmentEnviroment and
            // GenDefault_CQAttachmentEnviroment are the only ones that set LegacyHashList, so only
            // their saved XML carries a LegacyHashList element.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.ICMAttachment,
                ID = "1",
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "Microplate",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Microplate without Enviroment."
                },
                TechingPlaneOffset = 0.3m,
                HolderBottomThickness = 0.3m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // A rectangular holder with a 125.5 by 90.1 window, and a GuideWall of
                            // 2 on the left and 1.1 on the right.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.00m,
                                Y = 0.00m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 125.5m,
                                Y = 90.1m
                            },
                            Shape = ShapeEnum.Rectangle,
                            ClampDirection = DirectionType.None,
                            GuideWall = new GuideWallAll()
                            {
                                Left = 2m,
                                Top = 0m,
                                Right = 1.1m,
                                Bottom = 0m
                            },
                            ObstacleList = new List<Obstacle>()
                            {
                                new Obstacle()
                                {
                                    // One Obstacle with Z 2.00 and 2.0 at the top and bottom
                                    // edges.
                                    Z = 2.00m,
                                    Left = 0m,
                                    Top = 2.0m,
                                    Right = 0m,
                                    Bottom = 2.0m
                                }
                            },
                            ContainerSites = new List<ContainerSite>()
                            {
                                new ContainerSite()
                                {
                                    // One ContainerSite whose origin is (0, 0) with
                                    // OrigineDirection RightBottom.
                                    Origine = new Coord()
                                    {
                                        X = 0.0m,
                                        Y = 0.0m
                                    },
                                    OrigineDirection = DirectionType.RightBottom
                                }
                            }
                        }
                    },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Microplate
                    },
                LegacyHashList = new List<string>()
                {
                    "1666198380"
                }
            };

            return single;
        }

        /// <summary>
        /// Default of ICM Attachment [Enviroment].
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_ICMAttachmentEnviroment()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "ICMMicroplateEnviroment";

            // ID "0", shared with GenDefault_1Dish and GenDefault_CQAttachmentEnviroment, so all
            // three compare equal.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.ICMAttachmentEnviroment,
                ID = "0",
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "Microplate",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Microplate with Enviroment"
                },
                TechingPlaneOffset = 0.3m,
                HolderBottomThickness = 0.3m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // Compared with GenDefault_ICMAttachment, the window height is 83.5,
                            // the GuideWall has top 0.85 and bottom 1.75, and no ObstacleList is
                            // set.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0m,
                                Y = 0m
                            },
                            LensAccessWindowSize = new Coord()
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
                                Bottom = 1.75m
                            },
                            ContainerSites = new List<ContainerSite>()
                            {
                                new ContainerSite()
                                {
                                    // Same single ContainerSite at (0, 0) with RightBottom
                                    // direction as the non-environment variant.
                                    Origine = new Coord()
                                    {
                                        X = 0.0m,
                                        Y = 0.0m
                                    },
                                    OrigineDirection = DirectionType.RightBottom
                                }
                            }
                        }
                    },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Microplate
                    },
                LegacyHashList = new List<string>()
                {
                    "1735472205"
                }
            };

            return single;
        }

        /// <summary>
        /// Default of CQ Attachment [Enviroment].
        /// </summary>
        /// <returns>Object of the source.</returns>
        public static Attachment GenDefault_CQAttachmentEnviroment()
        {
            string defManufacturer = "Welbetor";
            string defModelType = "CQMicroplateEnviroment";

            // ID "0". It is the only factory with IncubationMode.Control.
            Attachment single = new Attachment()
            {
                StructVersion = Attachment.Struct_Version,
                AttachmentType = EAttachmentType.CQAttachmentEnviroment,
                ID = "0",
                FileInformation = new FileInformation()
                {
                    Name = Attachment.File_Name_Prefix + "_" + defManufacturer + "_" + defModelType,
                    Version = Attachment.Current_Version,
                    CreateTime = System.DateTimeOffset.Now,
                    CreateUser = defManufacturer
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "Microplate",
                    Manufacturer = defManufacturer,
                    ModelType = defModelType,
                    Description = "Microplate"
                },
                TechingPlaneOffset = 0.3m,
                HolderBottomThickness = 0.3m,
                HolderInfoList = new List<HolderInfo>()
                    {
                        new HolderInfo()
                        {
                            // The only factory whose ClampDirection is not None (RightTop). Its
                            // centre is offset to (0.389, -0.244) and the GuideWall has a value
                            // only on the right, 2.
                            WellColumn = 1,
                            WellRow = 1,
                            Center = new Coord()
                            {
                                X = 0.389m,
                                Y = -0.244m
                            },
                            LensAccessWindowSize = new Coord()
                            {
                                X = 123.8m,
                                Y = 86.6m
                            },
                            Shape = ShapeEnum.Rectangle,
                            ClampDirection = DirectionType.RightTop,
                            GuideWall = new GuideWallAll()
                            {
                                Left = 0m,
                                Top = 0m,
                                Right = 2m,
                                Bottom = 0m
                            },
                            ContainerSites = new List<ContainerSite>()
                            {
                                new ContainerSite()
                                {
                                    // One ContainerSite at (0, 0) with RightBottom direction, as
                                    // in the ICM variants.
                                    Origine = new Coord()
                                    {
                                        X = 0.0m,
                                        Y = 0.0m
                                    },
                                    OrigineDirection = DirectionType.RightBottom
                                }
                            },
                            ObstacleList = new List<Obstacle>()
                            {
                                new StageObstacle()
                                {
                                    // The obstacle entry is a StageObstacle instance held in the
                                    // List of Obstacle, with Z 4.9 and edges 1.8, 3.8, 9.3 and
                                    // 3.8.
                                    Z = 4.9m,
                                    Left = 1.8m,
                                    Top = 3.8m,
                                    Right = 9.3m,
                                    Bottom = 3.8m
                                }
                            }
                        }
                    },
                IncubationMode = EIncubationMode.Control,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                        HolderItemType.Microplate
                    },
                LegacyHashList = new List<string>()
                {
                    "1964277631"
                }
            };

            return single;
        }
        #endregion

        #region Implementing Interfaces and decedents methods

        /// <summary>
        /// The clone methods.
        /// </summary>
        /// <returns>return object of an attachment data.</returns>
        public object Clone()
        {
            // MemberwiseClone copies every field first, so value fields, ID, ReadPath, the stored
            // XMLDataHash and the CoverGlassChamberGasket array reference carry over. The lines
            // that follow replace the members that need their own instances.
            Attachment single = (Attachment)this.MemberwiseClone();
            // FileInformation and ProductInformation are copied through their own Clone methods,
            // so both must be non-null here.
            single.FileInformation = (FileInformation)this.FileInformation.Clone();
            single.ProductInformation = (ProductInformation)this.ProductInformation.Clone();
            // A new list is filled with HolderInfo.Clone results, so adding or removing holders on
            // the copy leaves the source list alone.
            single.HolderInfoList = new List<HolderInfo>();

            foreach (HolderInfo hInfo in this.HolderInfoList)
            {
                single.HolderInfoList.Add((HolderInfo)hInfo.Clone());
            }

            // HolderItemType entries are enum values, so filling a new list with them fully
            // separates the two lists.
            single.UsableContainerTypeList = new List<HolderItemType>();
            foreach (HolderItemType hInfo in this.UsableContainerTypeList)
            {
                single.UsableContainerTypeList.Add(hInfo);
            }

            // When the source list is null, the copy keeps the null from MemberwiseClone, which
            // preserves the null-versus-empty distinction that SetValuesToXElement uses.
            if (this.LegacyHashList != null)
            {
                single.LegacyHashList = new List<string>();
                foreach (string hInfo in this.LegacyHashList)
                {
                    // Strings cannot be modified, so only the list needs to be new; the entries
                    // themselves are shared.
                    single.LegacyHashList.Add(hInfo);
                }
            }

            return single;
        }

        /// <summary>
        /// Returns the hash code for an attachment data.
        /// </summary>
        /// <returns>Returns the hash code for an attachment data.</returns>
        public override int GetHashCode()
        {
            // The hash comes from ID alone, and ToString on a string returns the same string,
            // which keeps it consistent with Equals, since Equals also compares only ID. ID must
            // be non-null.
            return this.ID.ToString().GetHashCode();
        }

        /// <summary>
        /// Evaluates an equality comparison of IEquatable.
        /// </summary>
        /// <param name="other">own.</param>
        /// <returns>an equality comparison of IEquatable.</returns>
        public bool Equals(Attachment other)
        {
            // The hash comparison rejects most mismatches cheaply before the string comparison.
            // Two attachments with the same ID are equal whatever their other content, for example
            // GenDefault_1Dish and GenDefault_CQAttachmentEnviroment, which both use "0".
            return other != null && this.GetHashCode() == other.GetHashCode() && this.ID == other.ID;
        }

        /// <summary>
        /// Evaluates an equality comparison of own.
        /// </summary>
        /// <param name="obj">own.</param>
        /// <returns>an equality comparison of own.</returns>
        public override bool Equals(object obj)
        {
            // Any argument that is not an Attachment becomes null through the as cast and so
            // compares unequal.
            return this.Equals(obj as Attachment);
        }
        #endregion
    }
}
