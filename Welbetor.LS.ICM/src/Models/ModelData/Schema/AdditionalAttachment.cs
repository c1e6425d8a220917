/*
 * Describes an additional attachment: its holders, usable container types, two height offsets and
 * well-count method. It converts that data to and from XML elements in ICMSchemaUtil.NS. Load
 * parses a file through GetInstance, optionally migrates a 4Slide file of version 1.0, then sets
 * ReadPath, whose setter recomputes XMLDataHash from the reduced element built by
 * GetHashInformationElement. Save writes the full element from GetElement. Seven static
 * GenDefault_ factories build the built-in attachments, and Clone copies the nested objects and
 * lists into new instances. Equals and GetHashCode rest on ID alone.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 補助治具の情報
    /// </summary>
    [System.Serializable]
    public class AdditionalAttachment : ICloneable, IEquatable<AdditionalAttachment>
    {
        /// <summary>
        /// ファイルの構造バージョン
        /// </summary>
        public const string Struct_Version = "1.0";

        /// <summary>
        /// 現在のファイルバージョン
        /// 外部用(V2.0互換)
        /// </summary>
        public const string Current_Version = "2.0";

        /// <summary>
        /// V1.0のファイルバージョン
        /// 外部用(V2.0以降のロード用)
        /// </summary>
        public const string Current_Version1_0 = "1.0";

        /// <summary>
        /// Element名
        /// </summary>
        public const string Element_Name = "AdditionalAttachment";

        /// <summary>
        /// HolderInfoListのElement名
        /// </summary>
        public const string HolderInfoList_Element_Name = "HolderInfoList";

        /// <summary>
        /// UsableContainerTypeListのElement名
        /// </summary>
        public const string UsableContainerTypeList_Element_Name = "UsableContainerTypeList";

        /// <summary>
        /// UsableContainerTypeListのElementItem名
        /// </summary>
        public const string UsableContainerTypeListItem_Element_Name = "Item";
        /// <summary>
        /// LegacyHash
        /// </summary>
        public const string LegacyHashList_Element_Name = "LegacyHashList";
        /// <summary>
        /// Items under LegacyHashList use the same element name as items under
        /// UsableContainerTypeList, so only their parent element tells them apart.
        /// </summary>
        public const string LegacyHashListItem_Element_Name = "Item";

        /// <summary>
        /// ファイル名の接頭辞
        /// </summary>
        public const string File_Name_Prefix = "Add";

        /// <summary>
        /// Only structVersion (and isValid through its initializer) gets a value here; ID, the
        /// information objects and the three lists stay null until an initializer, a factory or
        /// SetValuesFromXElement fills them.
        /// </summary>
        public AdditionalAttachment()
        {
            structVersion           = Struct_Version;
        }

        /// <summary>
        /// Written to XML only in full mode, so it never affects XMLDataHash; GetInstance
        /// overwrites the constructor's "1.0" with whatever the file holds.
        /// </summary>
        private string                      structVersion;               
        /// <summary>
        /// The sole key for Equals and GetHashCode, and the value UpdateVersionLoadFile compares
        /// against the 4Slide default's ID.
        /// </summary>
        private string                      id;
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
        }
        public string ID
        {
            get { return id; }
            set { id = value; }
        }   
        /// <summary>
        /// The default factories use 0.3 or 0.5 here; it is written and read as a required decimal
        /// attribute.
        /// </summary>
        private decimal                     holderBottomThickness;       
        public decimal HolderBottomThickness
        {
            get { return holderBottomThickness; }
            set { holderBottomThickness = value; }
        }
        /// <summary>
        /// The defaults use 0.0 for 3Dish, 4Slide, CoverGlassChamber and Dish60mm, and 0.3 for the
        /// center, left and right jigs.
        /// </summary>
        private decimal                     techingPlaneOffset;          
        public decimal TechingPlaneOffset
        {
            get { return techingPlaneOffset; }
            set { techingPlaneOffset = value; }
        }                      
        /// <summary>
        /// Stored by enum name and read back with Enum.Parse, so renaming an EWellCountMethod
        /// member makes existing files unreadable.
        /// </summary>
        private EWellCountMethod            wellCountMethod;             
        public EWellCountMethod WellCountMethod
        {
            get { return wellCountMethod; }
            set { wellCountMethod = value; }
        }
        /// <summary>
        /// Starts as true and keeps that value when a file has no IsValid attribute; it is left out
        /// of the hash element.
        /// </summary>
        private bool                        isValid = true;              
        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }
        /// <summary>
        /// Clone, Save and UpdateVersionLoadFile dereference this without a null check. It is
        /// excluded from the hash element, so its version and create time never change XMLDataHash.
        /// </summary>
        private FileInformation             fileInformation;             
        public FileInformation FileInformation
        {
            get { return fileInformation; }
            set { fileInformation = value; }
        }
        /// <summary>
        /// Must be set for ToString, Clone and both XML modes; the hash element includes it in its
        /// reduced form.
        /// </summary>
        private ProductInformation          productInformation;          
        public ProductInformation ProductInformation
        {
            get { return productInformation; }
            set { productInformation = value; }
        }
        /// <summary>
        /// Serialized in list order, one child per holder; a file must contain the HolderInfoList
        /// element to load.
        /// </summary>
        private List<HolderInfo>            holderInfoList;              
        public List<HolderInfo> HolderInfoList
        {
            get { return holderInfoList; }
            set { holderInfoList = value; }
        }
        /// <summary>
        /// Holds enum values written as Item children. UpdateVersionLoadFile can remove
        /// CoverGlassChamber from it during migration.
        /// </summary>
        private List<HolderItemType>        usableContainerTypeList;     
        public List<HolderItemType> UsableContainerTypeList
        {
            get { return usableContainerTypeList; }
            set { usableContainerTypeList = value; }
        }
        /// <summary>
        /// レガシーファイルのハッシュコードリスト
        /// </summary>
        private List<string> legacyHashList;
        /// <summary>
        /// Optional: stays null when a file has no LegacyHashList element, and Save and Clone then
        /// skip it; it is never part of the hash element.
        /// </summary>
        public List<string> LegacyHashList
        {
            get { return legacyHashList; }
            set { legacyHashList = value; }
        }    

        /// <summary>
        /// Not serialized. Assigning ReadPath is what refreshes XMLDataHash, so the hash reflects
        /// the data at the moment the path is set.
        /// </summary>
        private string readPath;                                
        [XmlIgnore]
        public string ReadPath 
        { 
            get{ return readPath; }
            set { readPath = value; UpdateDataHash(); }
        }
        /// <summary>
        /// Only UpdateDataHash writes this. Edits made after that call leave it stale until
        /// UpdateDataHash or the ReadPath setter runs again.
        /// </summary>
        private int xmlDataHash;
        [XmlIgnore]
        public int XMLDataHash
        {
            get { return this.xmlDataHash; }

        }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // ProductInformation must be set. The center and left jig defaults both display as
            // "1Dish" because only Name is used.
            return this.ProductInformation.Name;
        }
        /// <summary>
        /// Hashes the text of GetHashInformationElement with StringUtil.GetHashCode. That element
        /// omits StructVersion, IsValid, FileInformation and LegacyHashList, so two attachments
        /// that differ only in those members get the same value.
        /// </summary>
        public void UpdateDataHash()
        {
            this.xmlDataHash = StringUtil.GetHashCode(GetHashInformationElement().ToString());
        }

        /// <summary>
        /// ファイルのロード
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static AdditionalAttachment Load(string path)
        {
            // This overload always runs the version updater.
            return Load(path, true);
        }

        public static AdditionalAttachment Load(string path, bool runUpdator)
        {
            // GetInstance parses the root element returned by ICMSchemaUtil.Load. A missing
            // required attribute or list element makes parsing throw before any migration runs.
            AdditionalAttachment addAttach = GetInstance(ICMSchemaUtil.Load(path));

            if (runUpdator)
            {
                // Runs before ReadPath is assigned, so XMLDataHash covers the migrated content
                // rather than the file as read.
                UpdateVersionLoadFile(addAttach);
            }

            if (addAttach != null)
            {
                // Besides recording the path, this setter computes XMLDataHash.
                addAttach.ReadPath = path;
            }
            return addAttach;
        }

        /// <summary>
        /// ファイルの保存
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public void Save(string path)
        {
            // Writes the full element, including StructVersion, IsValid, FileInformation and, when
            // present, LegacyHashList.
            ICMSchemaUtil.Save(path, GetElement(), null);
        }

        /// <summary>
        /// ファイルロード時の同じIDのものを現行のVersionに更新する
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static void UpdateVersionLoadFile(AdditionalAttachment item)
        {

            // A fresh default serves only as a reference for its ID and LegacyHashList; its
            // creation time is discarded.
            AdditionalAttachment standard = GenDefault_4Slide();

            // Example: ID "100001" with FileInformation.Version "1.0" matches. Any other ID, or
            // version "2.0", is left untouched, so calling this again on a migrated object changes
            // nothing.
            if (item.ID == standard.ID && item.FileInformation.Version == Current_Version1_0)
            {
                // List.Remove deletes only the first CoverGlassChamber entry and does nothing when
                // none is present.
                item.UsableContainerTypeList.Remove(HolderItemType.CoverGlassChamber);
                // Takes the default's list object itself rather than a copy; since standard is
                // local to this method, the item ends up its only holder.
                item.LegacyHashList = standard.LegacyHashList;
                // Raising the version stops the condition above from matching again and makes the
                // next Save write "2.0".
                item.FileInformation.Version = Current_Version;
            }

            return;
        }


        /// <summary>
        /// 補助治具の新規作成のベース
        /// </summary>
        public static readonly AdditionalAttachment UnknownAddtionalAttachment = new AdditionalAttachment()
        {
            ProductInformation = new ProductInformation()
            {
                Name = "Unknown",
            },
            ID = "Unknown",
            HolderInfoList = new List<HolderInfo>(),
            UsableContainerTypeList = new List<HolderItemType>(),
        };

        /// <summary>
        /// 3Dish
        /// </summary>
        public static readonly string ID_3Dish = "100000";
        /// <summary>
        /// The left, center and right jig IDs are the six digits of ID_Jig with a position word in
        /// front. The factories below assign these IDs, and Equals compares only this value.
        /// </summary>
        public static readonly string ID_4Slide = "100001";
        public static readonly string ID_CoverGlassChamber = "100010";
        public static readonly string ID_Dish60mm = "100011";
        public static readonly string ID_Jig = "111111";
        public static readonly string ID_Left_Dish_Jig = "Left111111";
        public static readonly string ID_Center_Slide_Jig = "Center111111";
        public static readonly string ID_Right_Slide_Jig = "Right111111";
        /// <summary>
        /// 3Dish
        /// </summary>
        /// <returns></returns>
        public static AdditionalAttachment GenDefault_3Dish()
        {
            // The file name comes out as "Add_Welbetor_3Dishes". It begins with File_Name_Prefix
            // followed by an underscore.
            string manufacturer = "Welbetor";
            string modelType = "3Dishes";
            
            // CreateTime is read from the clock on each call, so two defaults differ in
            // FileInformation but not in ID, Equals or XMLDataHash. The three circular holders
            // share row 1 with X centers -39.3, 0.4 and 40.1, a step of 39.7. The middle holder
            // sits at Y -18.25, while the outer two sit at 3.05.
            AdditionalAttachment additional = new AdditionalAttachment()
            {   
                ID                  = ID_3Dish,
                StructVersion       = Struct_Version,
                FileInformation     = new FileInformation()
                {
                    Name            = "Add"+ "_" + manufacturer+"_"+modelType, 
                    Version         = Current_Version, 
                    CreateTime      = DateTimeOffset.Now,                    
                    CreateUser      = manufacturer,
                },
                ProductInformation  = new ProductInformation(){ Name = "3Dishes", Manufacturer = manufacturer, ModelType = modelType, Description ="3Dishes" },
                IsValid             = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset  = 0.0m,
                HolderInfoList      = new List<HolderInfo>() { new HolderInfo() { WellColumn = 1, WellRow = 1, Center = new Coord { X = -39.3m, Y = 3.05m }, LensAccessWindowSize = new Coord { X = 30m, Y = 30m }, Shape = ShapeEnum.Circle, ClampDirection = DirectionType.None },
                                                                    new HolderInfo() { WellColumn = 2, WellRow = 1, Center = new Coord { X = 0.4m, Y = -18.25m }, LensAccessWindowSize = new Coord { X = 30m, Y = 30m }, Shape = ShapeEnum.Circle, ClampDirection = DirectionType.None },
                                                                    new HolderInfo() { WellColumn = 3, WellRow = 1, Center = new Coord { X = 40.1m, Y = 3.05m }, LensAccessWindowSize = new Coord { X = 30m, Y = 30m }, Shape = ShapeEnum.Circle, ClampDirection = DirectionType.None } },
                WellCountMethod     = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.Dish }
            };

            // Each call returns a new instance, so callers can modify it without affecting later
            // defaults.
            return additional;
        }

        /// <summary>
        /// 4Slide
        /// </summary>
        /// <returns></returns>
        public static AdditionalAttachment GenDefault_4Slide()
        {
            string manufacturer = "Welbetor";
            string modelType = "4Slides";

            // A single rectangular holder centered at the origin carries four container sites, and
            // the count method is ContainerWellCount. This is the only default with a
            // LegacyHashList, which UpdateVersionLoadFile copies into migrated 1.0 files.
            AdditionalAttachment additional = new AdditionalAttachment()
            {
                ID = ID_4Slide,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add" + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = manufacturer,
                },
                ProductInformation = new ProductInformation() { Name = "4Slides", Manufacturer = manufacturer, ModelType = modelType, Description = "4Slides" },
                IsValid = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset = 0.0m,
                HolderInfoList = new List<HolderInfo>() 
                { 
                    new HolderInfo() 
                    { 
                        // One holder with a 122.8 by 72 window; the individual positions come from
                        // ContainerSites instead of further HolderInfo entries.
                        WellColumn = 1, 
                        WellRow = 1, 
                        Center = new Coord { X = 0, Y = 0 },
                        LensAccessWindowSize = new Coord { X = 122.8m, Y = 72m }, 
                        Shape = ShapeEnum.Rectangle, 
                        ClampDirection = DirectionType.None,
                        ContainerSites = new List<ContainerSite>() 
                        {
                            new ContainerSite()
                            {
                                // The site origins step by 28.4 in X (-29.2, -0.8, 27.6, 56), all
                                // at Y 38.3 with a RightTop origin direction.
                                Origine = new Coord{ X = -29.2m, Y = 38.3m },
                                OrigineDirection = DirectionType.RightTop,
                            },
                            new ContainerSite()
                            {
                                Origine = new Coord{ X = -0.8m, Y = 38.3m },
                                OrigineDirection = DirectionType.RightTop,
                            },
                            new ContainerSite()
                            {
                                Origine = new Coord{ X = 27.6m, Y = 38.3m },
                                OrigineDirection = DirectionType.RightTop,
                            },
                            new ContainerSite()
                            {
                                Origine = new Coord{ X = 56m, Y = 38.3m },
                                OrigineDirection = DirectionType.RightTop,
                            },
                        }
                    }                                                       
                },
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.PreparedSlide, HolderItemType.SlideChamber},
                LegacyHashList = new List<string>() { "1781277715" }
            };

            return additional;
        }

        /// <summary>
        /// Cover Glass Chamber
        /// </summary>
        /// <returns></returns>
        public static AdditionalAttachment GenDefault_CoverGlassChamber()
        {
            string manufacturer = "Welbetor";
            string modelType = "CoverGlassChamber";

            // The only default whose holder has a clamp direction other than None. It shares the
            // 0.5 holder bottom thickness with Dish60mm.
            AdditionalAttachment additional = new AdditionalAttachment()
            {
                ID = ID_CoverGlassChamber,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add" + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = manufacturer,
                },
                ProductInformation = new ProductInformation() { Name = "CoverGlassChamber", Manufacturer = manufacturer, ModelType = modelType, Description = "CoverGlassChamber" },
                IsValid = true,
                HolderBottomThickness = 0.5m,
                TechingPlaneOffset = 0.0m,
                HolderInfoList = new List<HolderInfo>() 
                { 
                    new HolderInfo() 
                    { 
                        // A single rectangular holder with a 39.4 by 49.4 window, offset 0.25 in
                        // Y, holding one container site.
                        WellColumn = 1, 
                        WellRow = 1, 
                        Center = new Coord { X = 0.0m, Y = 0.25m },
                        LensAccessWindowSize = new Coord { X = 39.4m, Y = 49.4m }, 
                        Shape = ShapeEnum.Rectangle, 
                        ClampDirection = DirectionType.RightTop,
                        ContainerSites = new List<ContainerSite>() 
                        {
                            new ContainerSite()
                            {
                                Origine = new Coord{ X = 13.3m, Y = 27m },
                                OrigineDirection = DirectionType.RightTop,
                            },
                        }
                    }                                                       
                },
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.CoverGlassChamber }
            };

            return additional;
        }

        /// <summary>
        /// Dish60mm
        /// </summary>
        /// <returns></returns>
        public static AdditionalAttachment GenDefault_Dish60mm()
        {
            string manufacturer = "Welbetor";
            string modelType = "Dish60mm";

            // A single circular holder with a 50 by 50 window, counted by HolderCount and
            // accepting only the Dish60mm container type.
            AdditionalAttachment additional = new AdditionalAttachment()
            {
                ID = ID_Dish60mm,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add" + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = manufacturer,
                },
                ProductInformation = new ProductInformation() { Name = "Dish60mm", Manufacturer = manufacturer, ModelType = modelType, Description = "Dish60mm" },
                IsValid = true,
                HolderBottomThickness = 0.5m,
                TechingPlaneOffset = 0.0m,
                HolderInfoList = new List<HolderInfo>() 
                { 
                    new HolderInfo() 
                    { 
                        WellColumn = 1, 
                        WellRow = 1, 
                        Center = new Coord { X = 0.4m, Y = 0.3m },
                        LensAccessWindowSize = new Coord { X = 50m, Y = 50m }, 
                        Shape = ShapeEnum.Circle, 
                        ClampDirection = DirectionType.None,                       
                    }                                                       
                },
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.Dish60mm }
            };

            return additional;
        }

        /// <summary>
        /// Center_Slide_Jig
        /// </summary>
        /// <returns></returns>
        public static AdditionalAttachment GenDefault_Center_Slide_Jig()
        {
            string manufacturer = "Welbetor";
            string modelType = "Center_Slide_Jig";

            // ProductInformation.Name is "1Dish" while ModelType and Description carry
            // "Center_Slide_Jig". ToString therefore shows "1Dish", and the file name is built
            // from modelType.
            AdditionalAttachment additional = new AdditionalAttachment()
            {
                ID = ID_Center_Slide_Jig,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add" + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = manufacturer,
                },
                ProductInformation = new ProductInformation() { Name = "1Dish", Manufacturer = manufacturer, ModelType = modelType, Description = "Center_Slide_Jig" },
                IsValid = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset = 0.3m,
                HolderInfoList = new List<HolderInfo>() 
                { 
                    new HolderInfo() 
                    { 
                        // A 20 by 20 circular window at the origin, accepting Dish containers.
                        WellColumn = 1, 
                        WellRow = 1, 
                        Center = new Coord { X = 0, Y = 0 },
                        LensAccessWindowSize = new Coord { X = 20m, Y = 20m }, 
                        Shape = ShapeEnum.Circle, 
                        ClampDirection = DirectionType.None,                       
                    }                                                       
                },
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.Dish }
            };

            return additional;
        }

        /// <summary>
        /// Left_Dish_Jig
        /// </summary>
        /// <returns></returns>
        public static AdditionalAttachment GenDefault_Left_Dish_Jig()
        {
            string manufacturer = "Welbetor";
            string modelType = "Left_1Dish_Jig";

            // modelType is "Left_1Dish_Jig", so the file name ends in that text rather than in the
            // Left_Dish_Jig of the method and ID constant.
            AdditionalAttachment additional = new AdditionalAttachment()
            {
                ID = ID_Left_Dish_Jig,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add" + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = manufacturer,
                },
                ProductInformation = new ProductInformation() { Name = "1Dish", Manufacturer = manufacturer, ModelType = modelType, Description = "Left_1Dish_Jig" },
                IsValid = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset = 0.3m,
                HolderInfoList = new List<HolderInfo>() 
                { 
                    new HolderInfo() 
                    { 
                        // A 30 by 30 circular window shifted to X -37; the right jig sits on the
                        // other side at X 38.5.
                        WellColumn = 1, 
                        WellRow = 1, 
                        Center = new Coord { X = -37, Y = 0 },
                        LensAccessWindowSize = new Coord { X = 30m, Y = 30m }, 
                        Shape = ShapeEnum.Circle, 
                        ClampDirection = DirectionType.None,                       
                    }                                                       
                },
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.Dish }
            };

            return additional;
        }

        /// <summary>
        /// Right_Slide_Jig
        /// </summary>
        /// <returns></returns>
        public static AdditionalAttachment GenDefault_Right_Slide_Jig()
        {
            string manufacturer = "Welbetor";
            string modelType = "Right_Slide_Jig";

            // The only rectangular default without container sites. It is counted by HolderCount
            // and accepts only PreparedSlide.
            AdditionalAttachment additional = new AdditionalAttachment()
            {
                ID = ID_Right_Slide_Jig,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add" + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = manufacturer,
                },
                ProductInformation = new ProductInformation() { Name = "1Slide", Manufacturer = manufacturer, ModelType = modelType, Description = "Right_Slide_Jig" },
                IsValid = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset = 0.3m,
                HolderInfoList = new List<HolderInfo>() 
                { 
                    new HolderInfo() 
                    { 
                        // A 26 by 72 window centered at X 38.5.
                        WellColumn = 1, 
                        WellRow = 1, 
                        Center = new Coord { X = 38.5m, Y = 0 },
                        LensAccessWindowSize = new Coord { X = 26m, Y = 72m }, 
                        Shape = ShapeEnum.Rectangle, 
                        ClampDirection = DirectionType.None,                       
                    }                                                       
                },
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.PreparedSlide }
            };

            return additional;
        }

        /// <summary>
        /// クローンの生成
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies ID, StructVersion, the decimals, IsValid, ReadPath and
            // XMLDataHash. The reference members are replaced below so the clone gets its own
            // information objects and lists.
            AdditionalAttachment cloned = (AdditionalAttachment)this.MemberwiseClone();
            // FileInformation and ProductInformation must be non-null here; their own Clone
            // methods decide how deep those copies go.
            cloned.FileInformation = (FileInformation)this.FileInformation.Clone();
            cloned.ProductInformation = (ProductInformation)this.ProductInformation.Clone();

            // Each holder is cloned into a new list, so the clone's holders can be edited or
            // replaced without touching the original's list.
            cloned.HolderInfoList = new List<HolderInfo>();
            foreach (HolderInfo holderInfo in this.HolderInfoList)
            {
                cloned.HolderInfoList.Add((HolderInfo)holderInfo.Clone());
            }

            // HolderItemType is an enum, so copying the values into a new list is enough to make
            // the two lists independent.
            cloned.UsableContainerTypeList = new List<HolderItemType>();
            foreach (HolderItemType useItem in this.UsableContainerTypeList)
            {
                cloned.UsableContainerTypeList.Add(useItem);
            }

            // A null list stays null on the clone through MemberwiseClone. Strings are immutable,
            // so copying the references into a new list suffices.
            if (this.LegacyHashList != null)
            {
                cloned.LegacyHashList = new List<string>();
                foreach (string item in this.LegacyHashList)
                {
                    cloned.LegacyHashList.Add(item);
                }
            }

            return cloned;
        }

        #region Hash,Equals
        /// <summary>
        /// ハッシュ文字列の作成
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Depends only on ID, so ID must be non-null here. Changing the ID of an object
            // already stored in a hash-based collection leaves it filed under the old hash.
            return ID.ToString().GetHashCode();
        }
        #endregion Hash,Equals


        #region IEquatable メンバ
        public bool Equals(AdditionalAttachment other)
        {
            // Equal IDs always give equal hashes, so the result is the same as comparing IDs
            // alone; holders, versions and every other member are ignored.
            return other != null && GetHashCode() == other.GetHashCode() && this.ID == other.ID;
        }
        #endregion
        #region XML　Element変換

        /// <summary>
        /// XLinq XElementから情報を設定し返却
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static AdditionalAttachment GetInstance(XElement element)
        {
            // Starts from constructor defaults, so IsValid stays true and LegacyHashList stays
            // null when the element lacks them.
            AdditionalAttachment additional = new AdditionalAttachment();
            additional.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return additional;
        }
        /// <summary>
        /// XLinq XElementの取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Full mode writes StructVersion, IsValid, FileInformation and, when set,
            // LegacyHashList in addition to the hashed members.
            SetValuesToXElement(element, ns, true);
            return element;
        }

        /// <summary>
        /// データのハッシュコード算出用のXElementを取得
        /// </summary>
        /// <returns></returns>
        public XElement GetHashInformationElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // Reduced mode writes only ID, the two offsets, WellCountMethod, the reduced
            // ProductInformation and the holder and container lists.
            SetValuesToXElement(element, ns, false);
            // Declares the icm prefix, so ToString writes namespaced names with that prefix.
            // Changing this line changes every XMLDataHash value and any stored value compared
            // with one.
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
            return element;
        }

        /// <summary>
        /// 内部情報からXLinq XElementの取得
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            // StructVersion is written only in full mode.
            if (isFullSetMode)
            {
                element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            }
            element.SetAttributeValue(ns + "ID", this.ID);
            element.SetAttributeValue(ns + "TechingPlaneOffset", this.TechingPlaneOffset);       // (シャフトからホルダ上部までの高さ)
            element.SetAttributeValue(ns + "HolderBottomThickness", this.HolderBottomThickness); // (ホルダ上部からウェルまでの高さ)
            // The enum is written by name, which SetValuesFromXElement reads back with Enum.Parse.
            element.SetAttributeValue(ns + "WellCountMethod", this.WellCountMethod);
            if (isFullSetMode)
            {
                element.SetAttributeValue(ns + "IsValid", this.IsValid);
                element.Add(this.FileInformation.GetElement("FileInformation"));
            }
            // ProductInformation receives the same mode flag, so it also writes a reduced form
            // when hashing.
            element.Add(this.ProductInformation.GetElement("ProductInformation", isFullSetMode));

            // Both lists are always written, even when empty. SetValuesFromXElement needs this
            // because it reads them without a null check.
            element.Add(this.GetElementHolderInfoList());
            element.Add(this.GetElementUsableContainerTypeList());
            // LegacyHashList is omitted when null and in reduced mode; an empty list still writes
            // an empty element.
            if (isFullSetMode && this.LegacyHashList != null)
            {
                element.Add(GetElementLegacyHashList());
            }
        }

        /// <summary>
        /// XLinq XElementから情報を設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The string cast gives null when the attribute is missing, replacing the
            // constructor's "1.0".
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.ID = (string)element.Attribute(ns + "ID");
            // The decimal casts throw ArgumentNullException when an attribute is absent, so both
            // offsets are required.
            this.TechingPlaneOffset = (decimal)element.Attribute(ns + "TechingPlaneOffset");                        // (シャフトからホルダ上部までの高さ)
            this.HolderBottomThickness = (decimal)element.Attribute(ns + "HolderBottomThickness");                  // (ホルダ上部からウェルまでの高さ)
            // A missing WellCountMethod attribute fails on .Value, and an unknown name makes
            // Enum.Parse throw.
            this.WellCountMethod = (EWellCountMethod)Enum.Parse(typeof(EWellCountMethod), element.Attribute(ns + "WellCountMethod").Value);
            // IsValid is optional; without it the field keeps its initial true.
            XAttribute attributeIsValid = element.Attribute(ns + "IsValid");
            if (attributeIsValid != null)
            {
                this.IsValid = (bool)attributeIsValid;
            }
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            this.ProductInformation = ProductInformation.GetInstance(element.Element(ns + "ProductInformation"));

            // Both list elements must exist, since the helpers call Elements() on them directly.
            this.HolderInfoList = GetInstanceHolderInfoList(element.Element(ns + AdditionalAttachment.HolderInfoList_Element_Name));
            this.UsableContainerTypeList = GetInstanceUsableContainerTypeList(element.Element(ns + AdditionalAttachment.UsableContainerTypeList_Element_Name));

            // Stays null when the element is absent, which is distinct from the empty list
            // produced by an element with no items.
            XElement legacyHashListElement = element.Element(ns + LegacyHashList_Element_Name);
            if (legacyHashListElement != null)
            {
                this.LegacyHashList = GetLegacyHashList(legacyHashListElement);
            }
        }

        /// <summary>
        /// XLinq XElementの取得
        /// HolderInfoListオプジェクトの情報より
        /// </summary>
        /// <returns></returns>
        private XElement GetElementHolderInfoList()
        {
            // HolderInfoList must be non-null. Each HolderInfo writes its own element, in list
            // order.
            XElement element = new XElement(ICMSchemaUtil.NS + HolderInfoList_Element_Name);
            for (int index = 0; index < HolderInfoList.Count; index++)
            {
                element.Add(HolderInfoList[index].GetElement());
            }
            return element;
        }

        /// <summary>
        /// XLinq XElementから情報を設定し返却
        /// HolderInfoListオプジェクトの情報を設定するためのno
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static List<HolderInfo> GetInstanceHolderInfoList(XElement element)
        {
            List<HolderInfo> holderInfoList = new List<HolderInfo>();

            // Every child element is read as a HolderInfo regardless of its name, and order is
            // preserved.
            foreach (XElement item in element.Elements())
            {
                holderInfoList.Add(HolderInfo.GetInstance(item));
            }

            return holderInfoList;
        }

        /// <summary>
        /// XLinq XElementの取得
        /// UsableContainerTypeListオプジェクトの情報より
        /// </summary>
        /// <returns></returns>
        private XElement GetElementUsableContainerTypeList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + UsableContainerTypeList_Element_Name);
            for (int index = 0; index < UsableContainerTypeList.Count; index++)
            {
                // Each enum value becomes element text by its name, for example an Item whose text
                // is Dish.
                element.Add(new XElement(ICMSchemaUtil.NS + UsableContainerTypeListItem_Element_Name, UsableContainerTypeList[index]));
            }
            return element;
        }

        /// <summary>
        /// XLinq XElementから情報を設定し返却
        /// UsableContainerTypeListオプジェクトの情報を設定するためのno
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static List<HolderItemType> GetInstanceUsableContainerTypeList(XElement element)
        {
            List<HolderItemType> holderInfoList = new List<HolderItemType>();

            foreach (XElement item in element.Elements())
            {
                // Enum.Parse is case-sensitive here and throws on an unknown or empty name, so one
                // bad item fails the whole load.
                HolderItemType type = (HolderItemType)Enum.Parse(typeof(HolderItemType), item.Value);
                holderInfoList.Add(type);
            }

            return holderInfoList;
        }

        /// <summary>
        /// XLinq XElementの取得
        /// LegacyHashListオプジェクトの情報より
        /// </summary>
        /// <returns></returns>
        private XElement GetElementLegacyHashList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + LegacyHashList_Element_Name);
            for (int index = 0; index < LegacyHashList.Count; index++)
            {
                // Each hash string is stored as item text exactly as held.
                element.Add(new XElement(ICMSchemaUtil.NS + LegacyHashListItem_Element_Name, LegacyHashList[index]));
            }
            return element;
        }

        /// <summary>
        /// XLinq XElementから情報を設定し返却
        /// LegacyHashListオプジェクトの情報を設定するためのno
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static List<string> GetLegacyHashList(XElement element)
        {
            List<string> holderInfoList = new List<string>();

            foreach (XElement item in element.Elements())
            {
                // Value concatenates all text inside the item, and child element names are not
                // checked.
                holderInfoList.Add(item.Value);
            }

            return holderInfoList;
        }
        #endregion XML　Element変換
    }
}
