/*
 * Models an additional attachment: its ID, holder geometry, usable container types, file and
 * product metadata, and an optional holder-height detection range, all kept as XML. Load reads a
 * file into an element, GetInstance parses it, the version updater migrates older built-in
 * attachments, and setting ReadPath then recomputes XMLDataHash. Save writes the full element,
 * while the hash is taken from a reduced element that leaves out StructVersion, IsValid,
 * FileInformation and LegacyHashList. The static GenDefault methods build the built-in
 * attachments, and JigID_Dic turns a generic jig ID and a mode into a positional jig ID. Equality
 * and hashing go by ID alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 追加付属品
    /// </summary>
    [Serializable]
    public class AdditionalAttachment : ICloneable, IEquatable<AdditionalAttachment>
    {
        #region 定数
        /// <summary>
        /// 構造バージョン
        /// </summary>
        public const string Struct_Version = "1.0";
        /// <summary>
        /// 現在のバージョン
        /// バージョン変更時に過去互換用のアップデータメソッド側を変更するだけで対応できるかの確認が必要
        /// </summary>
        public const string Current_Version = "3.0";
        /// <summary>
        /// Earlier file version strings. GenDefault_CoverGlassChamberV2 stamps the 2.0 value, and
        /// GenDefault_CoverGlassChamber then raises it to Current_Version.
        /// </summary>
        public const string Current_Version2_0 = "2.0";
        public const string Current_Version1_0 = "1.0";
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "AdditionalAttachment";
        /// <summary>
        /// HolderInfo一覧の要素名
        /// </summary>
        public const string HolderInfoList_Element_Name = "HolderInfoList";
        /// <summary>
        /// 使用可能なホルダ一覧の要素名
        /// </summary>
        public const string UsableContainerTypeList_Element_Name = "UsableContainerTypeList";
        /// <summary>
        /// 使用可能なホルダ一覧アイテムの要素名
        /// </summary>
        public const string UsableContainerTypeListItem_Element_Name = "Item";
        /// <summary>
        /// 旧式ハッシュ値一覧の要素名
        /// </summary>
        public const string LegacyHashList_Element_Name = "LegacyHashList";
        /// <summary>
        /// 旧式ハッシュ値アイテムの要素名
        /// </summary>
        public const string LegacyHashListItem_Element_Name = "Item";
        /// <summary>
        /// 追加付属品ファイル名のファイル名Prefix
        /// </summary>
        public const string File_Name_Prefix = "Add";
        #endregion
        #region ID定数
        /// <summary>
        /// The Is*ID helpers compare these IDs as plain strings. The two 3Dish IDs are private, so
        /// outside code recognises them through Is3DishID. Each positional jig ID is its generic
        /// jig ID with a Left, Center or Right prefix, e.g. ID_Jig with Left becomes
        /// ID_Left_Dish_Jig.
        /// </summary>
        private static readonly string ID_3Dish = "100000";
        public static readonly string ID_4Slide = "100001";
        public static readonly string ID_CoverGlassChamber = "100010";
        public static readonly string ID_Dish60mm = "100011";
        private static readonly string ID_3DishR2 = "100100";
        public static readonly string ID_Cleaning = "100101";
        public static readonly string ID_Calibration_Jig = "111101";
        public static readonly string ID_Power_Meter_Jig = "111110";
        public static readonly string ID_Jig = "111111";
        public static readonly string ID_Left_Dish_Jig = "Left111111";
        public static readonly string ID_Center_Slide_Jig = "Center111111";
        public static readonly string ID_Right_Slide_Jig = "Right111111";
        public static readonly string ID_Jig_CQV = "111100";
        public static readonly string ID_Left_Dish_Jig_CQV = "Left111100";
        public static readonly string ID_Center_Slide_Jig_CQV = "Center111100";
        public static readonly string ID_Right_Slide_Jig_CQV = "Right111100";

        /// <summary>
        /// Maps a generic jig ID and a JigModeType to the positional ID. Tuple keys compare by
        /// value, so a freshly built Tuple finds its entry, e.g. (ID_Jig_CQV, Center_Slide) gives
        /// ID_Center_Slide_Jig_CQV. There are six entries, covering ID_Jig and ID_Jig_CQV with
        /// three modes each. Looking up any other pair through the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<Tuple<string, JigModeType>, string> JigID_Dic =
          new Dictionary<Tuple<string, JigModeType>, string>()
          {
             {new Tuple<string, JigModeType>(ID_Jig,JigModeType.Left_Dish),ID_Left_Dish_Jig}
             ,{new Tuple<string, JigModeType>(ID_Jig,JigModeType.Center_Slide),ID_Center_Slide_Jig}
             ,{new Tuple<string, JigModeType>(ID_Jig,JigModeType.Right_Slide),ID_Right_Slide_Jig}
             ,{new Tuple<string, JigModeType>(ID_Jig_CQV,JigModeType.Left_Dish),ID_Left_Dish_Jig_CQV}
             ,{new Tuple<string, JigModeType>(ID_Jig_CQV,JigModeType.Center_Slide),ID_Center_Slide_Jig_CQV}
             ,{new Tuple<string, JigModeType>(ID_Jig_CQV,JigModeType.Right_Slide),ID_Right_Slide_Jig_CQV}
          };

        /// <summary>
        /// 未知の追加付属品
        /// </summary>
        public static readonly AdditionalAttachment UnknownAddtionalAttachment =
            new AdditionalAttachment()
            {
                ProductInformation = new ProductInformation() { Name="Unknown"}
                ,ID = "Unknown"
                ,HolderInfoList = new List<HolderInfo>()
                ,UsableContainerTypeList = new List<HolderItemType>()
            };
        #endregion
        #region メンバ変数
        /// <summary>
        /// 構造バージョン
        /// </summary>
        private string structVersion;
        /// <summary>
        /// ID
        /// </summary>
        private string id;
        /// <summary>
        /// ホルダ底面の厚さ
        /// </summary>
        private decimal holderBottomThickness;
        /// <summary>
        /// 追加付属品上面オフセット
        /// </summary>
        private decimal techingPlaneOffset;
        /// <summary>
        /// Well数計算方法
        /// </summary>
        private EWellCountMethod wellCountMethod;
        /// <summary>
        /// ファイル情報
        /// </summary>
        private FileInformation fileInformation;
        /// <summary>
        /// 製品情報
        /// </summary>
        private ProductInformation productInformation;
        /// <summary>
        /// Holder情報一覧
        /// </summary>
        private List<HolderInfo> holderInfoList;
        /// <summary>
        /// 使用可能なホルダタイプリスト
        /// </summary>
        private List<HolderItemType> usableContainerTypeList;
        /// <summary>
        /// ホルダ高さ検出範囲
        /// </summary>
        public MinMax<decimal> DetectionRangeOfHeight { get; set; }
        /// <summary>
        /// 旧式ハッシュ値一覧<br/>
        /// ※ハッシュ値の計算の仕方が変わった時のために、過去のハッシュ値を持っておき、<br/>
        /// 　デシリアライズ後の検証値を旧式ハッシュ値であるかを確認できるようにしています。
        /// </summary>
        private List<string> legacyHashList;
        /// <summary>
        /// XMLファイルパス。
        /// </summary>
        private string readPath;
        /// <summary>
        /// XMLデータのハッシュ値です。
        /// </summary>
        private int xmlDataHash;
        /// <summary>
        /// 有効状態
        /// </summary>
        private bool isValid = true;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// Sets only the structure version. The lists, FileInformation and ProductInformation stay
        /// null, and IsValid starts true from its field initializer. GetInstance relies on this
        /// constructor and then overwrites StructVersion with the attribute read from XML, which
        /// becomes null if that attribute is missing.
        /// </summary>
        public AdditionalAttachment()
        {
            this.structVersion = Struct_Version;
        }
        /// <summary>
        /// Fills product and file metadata from id and modelType, and leaves the holder and
        /// container lists null. Callers must set those lists before GetElement, UpdateDataHash or
        /// Clone, all of which iterate them. Example: GenDefault_Cleaning passes "Cleaning", so
        /// Name, ModelType and Description all become "Cleaning", and the file name becomes "Add_"
        /// + manufacturer + "_Cleaning".
        /// </summary>
        public AdditionalAttachment(string id, string modelType, string description = null, string manufacturer = "Welbetor", string user = "Welbetor")
           : this()
        {
            this.ID = id;
            this.IsValid = true;
            this.ProductInformation = new ProductInformation
            {
                Name = modelType,
                Manufacturer = manufacturer,
                ModelType = modelType,
                Description = description ?? modelType,
            };
            // CreateTime takes the current clock time, so two instances built at different moments
            // differ here. XMLDataHash does not change with it, because FileInformation is written
            // only in full mode.
            this.FileInformation = new FileInformation()
            {
                Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                Version = Current_Version,
                CreateTime = DateTimeOffset.Now,
                CreateUser = user,
            };

        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 構造バージョン
        /// </summary>
        /// <value>構造バージョン</value>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }
        /// <summary>
        /// ID
        /// </summary>
        /// <value>ID</value>
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        /// <summary>
        /// ホルダ底面の厚さ
        /// </summary>
        /// <value>ホルダ底面の厚さ</value>
        public decimal HolderBottomThickness
        {
            get { return this.holderBottomThickness; }
            set { this.holderBottomThickness = value; }
        }
        /// <summary>
        /// 追加付属品上面オフセット
        /// </summary>
        /// <value>追加付属品上面オフセット</value>
        public decimal TechingPlaneOffset
        {
            get { return this.techingPlaneOffset; }
            set { this.techingPlaneOffset = value; }
        }
        /// <summary>
        /// Well数計算方法
        /// </summary>
        /// <value>Well数計算方法</value>
        public EWellCountMethod WellCountMethod
        {
            get { return this.wellCountMethod; }
            set { this.wellCountMethod = value; }
        }
        /// <summary>
        /// 有効状態
        /// </summary>
        public bool IsValid
        {
            // IsValid is written to XML only by Save and GetElement. A file that lacks the
            // attribute keeps the initializer value true.
            get
            {
                return this.isValid;
            }
            set { this.isValid = value; }
        }
        /// <summary>
        /// ファイル情報
        /// </summary>
        /// <value>ファイル情報</value>
        public FileInformation FileInformation
        {
            get { return this.fileInformation; }
            set { this.fileInformation = value; }
        }
        /// <summary>
        /// 製品情報
        /// </summary>
        /// <value>製品情報</value>
        public ProductInformation ProductInformation
        {
            get { return this.productInformation; }
            set { this.productInformation = value; }
        }
        /// <summary>
        /// Holder情報一覧
        /// </summary>
        /// <value>Holder情報一覧</value>
        public List<HolderInfo> HolderInfoList
        {
            // This list must be non-null whenever the object is serialized, hashed or cloned,
            // because those paths loop over it without a null check.
            get { return this.holderInfoList; }
            set { this.holderInfoList = value; }
        }
        /// <summary>
        /// 使用可能なホルダタイプリスト
        /// </summary>
        public List<HolderItemType> UsableContainerTypeList
        {
            get { return this.usableContainerTypeList; }
            set { this.usableContainerTypeList = value; }
        }

        /// <summary>
        /// 旧式ハッシュ値一覧<br/>
        /// ※ハッシュ値の計算の仕方が変わった時のために、過去のハッシュ値を持っておき、<br/>
        /// 　デシリアライズ後の検証を時に旧式ハッシュ値であるかを確認できるようにしています。
        /// </summary>
        public List<String> LegacyHashList
        {
            // May be null. A null list writes no LegacyHashList element, and reloading such a file
            // leaves it null again, whereas an empty list round-trips as an empty element.
            get { return this.legacyHashList; }
            set { this.legacyHashList = value; }
        }

        /// <summary>
        /// Not serialized. Assigning a path is the step that refreshes XMLDataHash for loaded data.
        /// </summary>
        [XmlIgnore]
        public string ReadPath
        {
            get { return this.readPath; }
            // The path itself is not part of the hashed element; the setter only uses this moment
            // to recompute the hash from the object's current fields.
            set { this.readPath = value; this.UpdateDataHash(); }
        }

        /// <summary>
        /// XMLデータのハッシュ値です。
        /// </summary>
        [XmlIgnore]
        public int XMLDataHash
        {
            // Read-only: only UpdateDataHash changes it. It stays 0 on instances that were built
            // in code and never loaded or updated.
            get { return this.xmlDataHash; }
        }
        #endregion

        #region 外部メソッド
        /// <summary>
        /// Accepts both the original and the R2 three-dish IDs.
        /// </summary>
        public static bool Is3DishID(string id)
        {
            return id == ID_3Dish || id == ID_3DishR2;
        }
        /// <summary>
        /// Matches only the two generic jig IDs. The positional IDs found in JigID_Dic need the
        /// Left, Center and Right checks below.
        /// </summary>
        public static bool IsJigID(string id)
        {
            return ID_Jig == id || ID_Jig_CQV == id;
        }
        /// <summary>
        /// Each positional check accepts the standard ID and its CQV counterpart.
        /// </summary>
        public static bool IsLeftDishJigID(string id)
        {
            return ID_Left_Dish_Jig == id || ID_Left_Dish_Jig_CQV == id;
        }
        public static bool IsCenterSlideJigID(string id)
        {
            return ID_Center_Slide_Jig == id || ID_Center_Slide_Jig_CQV == id;
        }
        public static bool IsRightSlideJigID(string id)
        {
            return ID_Right_Slide_Jig == id || ID_Right_Slide_Jig_CQV == id;
        }
        /// <summary>
        /// Display text is the product name, e.g. "Unknown" for UnknownAddtionalAttachment and
        /// "1Dish" for the dish jigs.
        /// </summary>
        public override string ToString()
        {
            return ProductInformation.Name;
        }
        /// <summary>
        /// XMLデータのハッシュ値を最新にします。要素に変更があった時には実行してください。
        /// </summary>
        public void UpdateDataHash()
        {
            // The hash input is the string form of the reduced element, so changing any field that
            // GetHashInformationElement writes changes the input. Edits made after the last call
            // leave XMLDataHash describing the old data until this runs again.
            this.xmlDataHash = StringUtil.GetHashCode(this.GetHashInformationElement().ToString());
        }
        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static AdditionalAttachment Load(string path)
        {
            // Always runs the version updater.
            return Load(path, true);
        }
        /// <summary>
        /// 読み込む、読み込み時にバージョンをアップデートしない場合はrunUpdator=falseで呼び出す(非推奨)
        /// </summary>
        /// <param name="path"></param>
        /// <param name="runUpdator"></param>
        /// <returns></returns>
        public static AdditionalAttachment Load(string path, bool runUpdator)
        {
            // Parsing follows the sequence read element, build instance, optionally migrate,
            // record path. Migration must come before ReadPath is set so that the hash is computed
            // over the migrated data and not the raw file.
            XElement xelement = ICMSchemaUtil.Load(path);
            AdditionalAttachment item = AdditionalAttachment.GetInstance(xelement);
            if (runUpdator)
            {
                // Changes data only for the 4Slide and CoverGlassChamber IDs; any other attachment
                // passes through unchanged.
                UpdateVersionLoadFile(item);
            }
            if (item != null)
            {
                item.ReadPath = path; // XMLファイルパスを保持しておきます。(ReadPathへのセットでXMLデータのハッシュ値を更新)
            }
            return item;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            // Writes the full element, including StructVersion, IsValid, FileInformation and
            // LegacyHashList. The null third argument is passed straight to ICMSchemaUtil.Save.
            // Saving changes neither ReadPath nor XMLDataHash.
            ICMSchemaUtil.Save(path, this.GetElement(), null);
        }
        /// <summary>
        /// Migrates older built-in files in memory by comparing ID and version strings, then stamps
        /// Current_Version so that the next save writes the new version. The file on disk changes
        /// only if the caller saves afterwards.
        /// </summary>
        private static void UpdateVersionLoadFile(AdditionalAttachment item)
        {
            #region 過去バージョン互換性を担保する為の処理
            // Only an exact "1.0" qualifies, so a 4Slide file marked "2.0" is left untouched. The
            // current default is built only to borrow its LegacyHashList.
            if (item.ID == ID_4Slide && item.FileInformation.Version == "1.0")
            {
                //Version1.0には、無いバージョン1.1時の更新内容を反映
                AdditionalAttachment current = GenDefault_4Slide();
                // List.Remove deletes the first matching entry and does nothing if the type is
                // absent, so the step is harmless on files that never listed it.
                item.UsableContainerTypeList.Remove(HolderItemType.CoverGlassChamber);
                item.LegacyHashList = current.LegacyHashList;
                item.FileInformation.Version = AdditionalAttachment.Current_Version;
            }
            else if (item.ID == ID_CoverGlassChamber && item.FileInformation.Version != Current_Version)
            {
                //Version1.0と2.0には、無い3.0時の更新内容を反映
                AdditionalAttachment current = GenDefault_CoverGlassChamber();
                // Replaces the whole holder list, including centers, clamp direction and container
                // sites, and not just the window size. Any other version than "3.0" is migrated
                // this way, so both "1.0" and "2.0" files end up with the current geometry.
                item.HolderInfoList = current.HolderInfoList;
                item.LegacyHashList = current.LegacyHashList;
                item.FileInformation.Version = AdditionalAttachment.Current_Version;
            }
            #endregion
        }
        /// <summary>
        /// Always returns a new instance. Attribute and child names are looked up in
        /// ICMSchemaUtil.NS, so unqualified names in the file are not found.
        /// </summary>
        public static AdditionalAttachment GetInstance(XElement element)
        {
            AdditionalAttachment item = new AdditionalAttachment();
            item.SetValuesFromXElement(element,ICMSchemaUtil.NS);
            return item;
        }
        /// <summary>
        /// Full form used by Save. Children come in this order: FileInformation,
        /// ProductInformation, HolderInfoList, UsableContainerTypeList, LegacyHashList, then
        /// DetectionRangeOfHeight.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            this.SetValuesToXElement(element, ns, true);
            return element;
        }
        /// <summary>
        /// Reduced form used only as hash input. It leaves out bookkeeping such as version,
        /// validity, file metadata and legacy hashes, so that only the attachment's content drives
        /// XMLDataHash.
        /// </summary>
        public XElement GetHashInformationElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            this.SetValuesToXElement(element, ns, false);
            // Declaring the icm prefix makes the namespaced attributes appear with a fixed "icm"
            // prefix in ToString output instead of a prefix generated by LINQ to XML, so the
            // hashed text comes out the same for the same data.
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
            return element;
        }
        /// <summary>
        /// isFullSetMode chooses between the saved form and the hash form. Partial mode also passes
        /// false to ProductInformation.GetElement. Because the hash comes from this output,
        /// changing the order or names of the attributes or children changes XMLDataHash for the
        /// same data.
        /// </summary>
        private void SetValuesToXElement(XElement element, XNamespace ns,bool isFullSetMode)
        {
            if (isFullSetMode)
            {
                element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
            }
            element.SetAttributeValue(ns + "ID", this.ID);
            // SetAttributeValue formats decimals with invariant XML rules, e.g. 0.3m becomes "0.3"
            // whatever the current culture, which the decimal cast reads back.
            element.SetAttributeValue(ns + "TechingPlaneOffset", this.TechingPlaneOffset);
            element.SetAttributeValue(ns + "HolderBottomThickness", this.HolderBottomThickness);
            // The enum is written by its name, e.g. "HolderCount", which is what Enum.Parse
            // expects on the way back in.
            element.SetAttributeValue(ns + "WellCountMethod", this.WellCountMethod);
            if (isFullSetMode)
            {
                // Written as "true" or "false", the form that the bool cast on XAttribute accepts
                // when reading.
                element.SetAttributeValue(ns + "IsValid", this.IsValid);
                element.Add(this.FileInformation.GetElement("FileInformation"));
            }
            element.Add(this.ProductInformation.GetElement("ProductInformation", isFullSetMode));
            element.Add(this.GetElementHolderInfoList());
            element.Add(this.GetElementUsableContainerTypeList());
            // Written only in full mode and only when the list exists, which keeps legacy hashes
            // out of the hash input.
            if (isFullSetMode && this.LegacyHashList != null)
            {
                element.Add(this.GetElementLegacyHashList());
            }
            // Optional in both modes, so an attachment with a detection range, such as the
            // Cleaning default, includes it in the hashed text as well.
            var elementDetectionRangeOfHeight = this.DetectionRangeOfHeight?.GetElement(nameof(DetectionRangeOfHeight));
            if (elementDetectionRangeOfHeight != null)
            {
                element.Add(elementDetectionRangeOfHeight);
            }
        }
        /// <summary>
        /// The StructVersion and ID string casts yield null when the attribute is missing.
        /// TechingPlaneOffset, HolderBottomThickness and WellCountMethod are required: a missing
        /// decimal attribute makes the cast throw ArgumentNullException. The HolderInfoList and
        /// UsableContainerTypeList elements must also be present, because their readers enumerate
        /// the element directly.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            this.ID = (string)element.Attribute(ns + "ID");
            this.TechingPlaneOffset = (decimal)element.Attribute(ns + "TechingPlaneOffset");
            this.HolderBottomThickness = (decimal)element.Attribute(ns + "HolderBottomThickness");
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
            // EWellCountMethod does not define.
            this.WellCountMethod = (EWellCountMethod)(Enum.Parse(typeof(EWellCountMethod), element.Attribute(ns + "WellCountMethod").Value));
            var is_valid = element.Attribute(ns + "IsValid");
            if (is_valid != null)
            {
               // The bool conversion accepts "true", "false", "1" and "0", following XML rules.
               this.IsValid = (bool)is_valid;
            }
            this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            this.ProductInformation = ProductInformation.GetInstance(element.Element(ns + "ProductInformation"));
            this.HolderInfoList = AdditionalAttachment.GetInstanceHolderInfoList(element.Element(ns + HolderInfoList_Element_Name));
            this.UsableContainerTypeList = AdditionalAttachment.GetInstanceUsableContainerTypeList(element.Element(ns + UsableContainerTypeList_Element_Name));
            // When the element is absent, LegacyHashList keeps the null set by the constructor.
            var legacyHashListElement = element.Element(ns + LegacyHashList_Element_Name);
            if (legacyHashListElement != null)
            {
                this.LegacyHashList = AdditionalAttachment.GetLegacyHashList(legacyHashListElement);
            }
            // When the element is absent, DetectionRangeOfHeight stays null, and
            // SetValuesToXElement will then write nothing for it.
            var detectionRangeOfHeightElement = element.Element(ns + nameof(DetectionRangeOfHeight));
            if (detectionRangeOfHeightElement != null)
            {
                this.DetectionRangeOfHeight = MinMax<decimal>.GetInstance(detectionRangeOfHeightElement);
            }
        }
        /// <summary>
        /// Each holder serializes itself, in list order; an empty list yields an empty
        /// HolderInfoList element.
        /// </summary>
        private XElement GetElementHolderInfoList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + HolderInfoList_Element_Name);
            for (int i = 0; i < this.HolderInfoList.Count; i++)
            {
                element.Add(this.HolderInfoList[i].GetElement());
            }
            return element;
        }
        /// <summary>
        /// Reads every child whatever its name and keeps document order, so holder order survives a
        /// save and reload.
        /// </summary>
        private static List<HolderInfo> GetInstanceHolderInfoList(XElement element)
        {
            List<HolderInfo> list = new List<HolderInfo>();
            foreach (XElement item in element.Elements())
            {
                list.Add(HolderInfo.GetInstance(item));
            }
            return list;
        }
        /// <summary>
        /// Each type becomes an Item element whose text is the enum name, e.g. "Dish". Duplicates
        /// are written as they stand.
        /// </summary>
        private XElement GetElementUsableContainerTypeList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + UsableContainerTypeList_Element_Name);
            for (int i = 0; i < this.UsableContainerTypeList.Count; i++)
            {
                element.Add(new XElement(ICMSchemaUtil.NS + UsableContainerTypeListItem_Element_Name, this.UsableContainerTypeList[i]));
            }
            return element;
        }
        /// <summary>
        /// Accepts any child element name. Each text must be an exact HolderItemType name, or
        /// Enum.Parse throws.
        /// </summary>
        private static List<HolderItemType> GetInstanceUsableContainerTypeList(XElement element)
        {
            List<HolderItemType> list = new List<HolderItemType>();
            foreach (XElement item in element.Elements())
            {
                HolderItemType type = (HolderItemType)Enum.Parse(typeof(HolderItemType), item.Value);
                list.Add(type);
            }
            return list;
        }
        /// <summary>
        /// Hash strings are stored verbatim as Item elements, without being parsed or checked.
        /// </summary>
        private XElement GetElementLegacyHashList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + LegacyHashList_Element_Name);
            for (int i = 0; i < this.LegacyHashList.Count; i++)
            {
                element.Add(new XElement(ICMSchemaUtil.NS + LegacyHashListItem_Element_Name, LegacyHashList[i]));
            }
            return element;
        }
        /// <summary>
        /// Reads every child's text in order, whatever the element name; duplicates are kept.
        /// </summary>
        private static List<String> GetLegacyHashList(XElement element)
        {
            List<String> list = new List<String>();

            foreach (XElement item in element.Elements())
            {
                list.Add(item.Value);
            }
            return list;
        }
        #endregion






        /// <summary>
        /// Starts from the three-dish default and changes only the ID and the file name.
        /// ProductInformation still reads "3Dishes". Because ID is part of the hashed element, its
        /// XMLDataHash differs from the original even though the geometry is identical.
        /// </summary>
        public static AdditionalAttachment GenDefault_3Dish2()
        {
            var target = GenDefault_3Dish();
            var manufacturer = "Welbetor";
            var modelType = "3DishesR2";
            target.ID = ID_3DishR2;
            target.FileInformation.Name = "Add_" + manufacturer + "_" + modelType;
 
            return target;
        }

        /// <summary>
        /// Three circular holders in one row, counted by HolderCount, accepting only dishes, with
        /// no legacy hashes.
        /// </summary>
        public static AdditionalAttachment GenDefault_3Dish()
        {

            var manufacturer = "Welbetor";
            var modelType = "3Dishes";
            return new AdditionalAttachment()
            {
                ID = ID_3Dish,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "3Dishes",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "3Dishes"
                },
                IsValid = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset = 0.0m,
                HolderInfoList = new List<HolderInfo>()
                  {
                     new HolderInfo()
                     {
                        // Column numbers rise with X: column 1 sits at -39.3, column 2 at 0.4 and
                        // column 3 at 40.1, and the middle holder is the one set at Y -18.25
                        // rather than 3.05.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord() { X = -39.3m, Y = 3.05m },
                        LensAccessWindowSize = new Coord() { X = 30, Y = 30 },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None,
                     },
                      new HolderInfo()
                      {
                        WellColumn = 2,
                        WellRow = 1,
                        Center = new Coord() { X = 0.4m, Y = -18.25m },
                        LensAccessWindowSize = new Coord() { X = 30, Y = 30 },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None,
                      },
                       new HolderInfo()
                       {
                        WellColumn = 3,
                        WellRow = 1,
                        Center = new Coord() { X = 40.1m, Y = 3.05m },
                        LensAccessWindowSize = new Coord() { X = 30, Y = 30 },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None,
                       },
                  },
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                  {
                     HolderItemType.Dish,
                  },
            };
        }
        /// <summary>
        /// One large rectangular holder with four container sites, counted by ContainerWellCount.
        /// The UpdateVersionLoadFile migration copies its single legacy hash into "1.0" files.
        /// </summary>
        public static AdditionalAttachment GenDefault_4Slide()
        {

            var manufacturer = "Welbetor";
            var modelType = "4Slides";
            return new AdditionalAttachment()
            {
                ID = ID_4Slide,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "4Slides",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "4Slides"
                },
                IsValid = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset = 0.0m,
                HolderInfoList = new List<HolderInfo>()
                  {
                     new HolderInfo()
                       {
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord() { X = 0m, Y = 0m},
                        LensAccessWindowSize = new Coord() { X = 122.8m, Y = 72m },
                        Shape = ShapeEnum.Rectangle,
                        ClampDirection = DirectionType.None,
                        ContainerSites = new List<ContainerSite>()
                        {
                           new ContainerSite()
                           {
                              // The four sites share Y 38.3 and are spaced 28.4 apart in X: -29.2,
                              // -0.8, 27.6 and 56, e.g. -0.8 minus -29.2 gives 28.4.
                              Origine = new Coord() { X = -29.2m, Y = 38.3m },
                              OrigineDirection = DirectionType.RightTop,
                           },
                           new ContainerSite()
                           {
                              Origine = new Coord() { X = -0.8m, Y = 38.3m },
                              OrigineDirection = DirectionType.RightTop,
                           },
                           new ContainerSite()
                           {
                              Origine = new Coord() { X = 27.6m, Y = 38.3m },
                              OrigineDirection = DirectionType.RightTop,
                           },
                           new ContainerSite()
                           {
                              Origine = new Coord() { X = 56m, Y = 38.3m },
                              OrigineDirection = DirectionType.RightTop,
                           },
                        }
                       },
                  },
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                  {
                     HolderItemType.PreparedSlide,
                     HolderItemType.SlideChamber,
                  },
                LegacyHashList = new List<String>()
                  {
                     "1781277715",
                  }
            };
        }


        /// <summary>
        /// The current definition is the V2 definition with Version raised to "3.0", a changed
        /// window on the first holder and one legacy hash. UpdateVersionLoadFile copies both the
        /// holder list and the legacy hash list from this result.
        /// </summary>
        public static AdditionalAttachment GenDefault_CoverGlassChamber()
        {
            var adtAtt = GenDefault_CoverGlassChamberV2();
            adtAtt.FileInformation.Version = Current_Version;
            // Only the window changes, from 39.4 by 49.4 to 39.5 by 43.4. Center, clamp direction
            // and container site stay as in V2.
            adtAtt.HolderInfoList[0].LensAccessWindowSize = new Coord() {X = 39.5m, Y = 43.4m };
            adtAtt.LegacyHashList = new List<String>()
              {
                 "1648968734",
              };
            return adtAtt;
        }
        /// <summary>
        /// Kept as the 2.0 definition so the current one can be derived from it. It has one clamped
        /// rectangular holder with a single container site, accepts only CoverGlassChamber
        /// containers and has no legacy hashes.
        /// </summary>
        public static AdditionalAttachment GenDefault_CoverGlassChamberV2()
        {

            var manufacturer = "Welbetor";
            var modelType = "CoverGlassChamber";
            return new AdditionalAttachment()
            {
                ID = ID_CoverGlassChamber,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add_" + manufacturer + "_" + modelType,
                    Version = Current_Version2_0,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "CoverGlassChamber",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "CoverGlassChamber"
                },
                IsValid = true,
                HolderBottomThickness = 0.5m,
                TechingPlaneOffset = 0.0m,
                HolderInfoList = new List<HolderInfo>()
                  {
                     new HolderInfo()
                       {
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord() { X = 0.0m, Y = 0.25m},
                        LensAccessWindowSize = new Coord() { X = 39.4m, Y = 49.4m },
                        Shape = ShapeEnum.Rectangle,
                        ClampDirection = DirectionType.RightTop,
                        ContainerSites = new List<ContainerSite>()
                        {
                           new ContainerSite()
                           {
                              Origine = new Coord() { X = 13.3m, Y = 27m },
                              OrigineDirection = DirectionType.RightTop,
                           },
                        }
                       },

                  },
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                  {
                     HolderItemType.CoverGlassChamber,
                  },
            };
        }

        /// <summary>
        /// A single circular holder with a 50 by 50 window, counted by HolderCount and accepting
        /// only the Dish60mm type.
        /// </summary>
        public static AdditionalAttachment GenDefault_Dish60mm()
        {

            var manufacturer = "Welbetor";
            var modelType = "Dish60mm";
            return new AdditionalAttachment()
            {
                ID = ID_Dish60mm,
                StructVersion = Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "Dish60mm",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Dish60mm"
                },
                IsValid = true,
                HolderBottomThickness = 0.5m,
                TechingPlaneOffset = 0.0m,
                HolderInfoList = new List<HolderInfo>()
                  {
                     new HolderInfo()
                       {
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord() { X = 0.4m, Y = 0.3m},
                        LensAccessWindowSize = new Coord() { X = 50m, Y = 50m },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None,
                       },
                  },
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                  {
                     HolderItemType.Dish60mm,
                  },
            };
        }



        /// <summary>
        /// Built through the parameterized constructor, so its file and product metadata come from
        /// there, and HolderBottomThickness and TechingPlaneOffset stay 0. Among the defaults here
        /// it is the only one with a DetectionRangeOfHeight, from 2.7 to 15.0, so only its XML and
        /// hash carry that element.
        /// </summary>
        public static AdditionalAttachment GenDefault_Cleaning()
        {
            var manufacturer = "Welbetor";
            var modelType = "Cleaning";
            // Description is left to default, so the constructor sets it to modelType.
            return new AdditionalAttachment(ID_Cleaning, modelType, manufacturer: manufacturer)
            {
                HolderInfoList = new List<HolderInfo>()
                    {
                     new HolderInfo()
                       {
                        WellColumn = 1,
                        WellRow = 1,
                        Center = Coord.Zero,
                        LensAccessWindowSize = Coord.Zero,
                        Shape = ShapeEnum.Rectangle,
                        ClampDirection = DirectionType.None,
                       },

                    },
                WellCountMethod = EWellCountMethod.Single,
                UsableContainerTypeList = new List<HolderItemType>()
                    {
                     HolderItemType.Microplate,
                    },
                DetectionRangeOfHeight = new MinMax<decimal>()
                {
                    Min = 2.7m,
                    Max = 15.0m,
                }
            };
        }

        /// <summary>
        /// modelType feeds only the file name and ModelType. ID, Description and the display name
        /// stay fixed, which lets the CQV variant reuse this method and then replace the ID.
        /// TechingPlaneOffset is 0.3 here and in the other jigs, against 0.0 in the non-jig
        /// defaults.
        /// </summary>
        public static AdditionalAttachment GenDefault_Center_Slide_Jig(string modelType = "Center_Slide_Jig")
        {

            var manufacturer = "Welbetor";
            return new AdditionalAttachment()
            {
                ID = AdditionalAttachment.ID_Center_Slide_Jig,
                StructVersion = AdditionalAttachment.Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add_" + manufacturer + "_" + modelType,
                    Version = AdditionalAttachment.Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "1Dish", //表示名
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Center_Slide_Jig"
                },
                IsValid = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset = 0.3m,
                HolderInfoList = new List<HolderInfo>()
                {
                    new HolderInfo()
                    {
                      WellColumn = 1,
                      WellRow = 1,
                      Center = new Coord() { X = 0m, Y = 0m},
                      LensAccessWindowSize = new Coord() { X = 20, Y = 20 },
                      Shape= ShapeEnum.Circle,
                      ClampDirection = DirectionType.None,
                    },
                },
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.Dish },
            };
        }
        /// <summary>
        /// A circular 30 by 30 window centred at X -37.0, accepting dishes. The CQV variant moves
        /// its Y.
        /// </summary>
        public static AdditionalAttachment GenDefault_Left_Dish_Jig(string modelType = "Left_1Dish_Jig")
        {

            var manufacturer = "Welbetor";
            return new AdditionalAttachment()
            {
                ID = AdditionalAttachment.ID_Left_Dish_Jig,
                StructVersion = AdditionalAttachment.Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add_" + manufacturer + "_" + modelType,
                    Version = AdditionalAttachment.Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "1Dish", //表示名
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Left_1Dish_Jig"
                },
                IsValid = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset = 0.3m,
                HolderInfoList = new List<HolderInfo>()
                {
                    new HolderInfo()
                    {
                      WellColumn = 1,
                      WellRow = 1,
                      Center = new Coord() { X = -37.0m, Y = 0m },
                      LensAccessWindowSize = new Coord() { X = 30, Y = 30 },
                      Shape= ShapeEnum.Circle,
                      ClampDirection = DirectionType.None,
                    },
                },
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.Dish },
            };
        }
        /// <summary>
        /// A rectangular 26 by 72 window centred at X 38.5, accepting only prepared slides.
        /// </summary>
        public static AdditionalAttachment GenDefault_Right_Slide_Jig(string modelType = "Right_Slide_Jig")
        {

            var manufacturer = "Welbetor";
            return new AdditionalAttachment()
            {
                ID = AdditionalAttachment.ID_Right_Slide_Jig,
                StructVersion = AdditionalAttachment.Struct_Version,
                FileInformation = new FileInformation()
                {
                    Name = "Add_" + manufacturer + "_" + modelType,
                    Version = AdditionalAttachment.Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor",
                },
                ProductInformation = new ProductInformation()
                {
                    Name = "1Slide", //表示名
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Right_Slide_Jig"
                },
                IsValid = true,
                HolderBottomThickness = 0.3m,
                TechingPlaneOffset = 0.3m,
                HolderInfoList = new List<HolderInfo>()
                {
                    new HolderInfo()
                     {
                      WellColumn = 1,
                      WellRow = 1,
                      Center = new Coord() { X = 38.5m, Y = 0m },
                      LensAccessWindowSize = new Coord() { X = 26m, Y = 72m },
                      Shape= ShapeEnum.Rectangle,
                      ClampDirection = DirectionType.None,
                     },
                  },
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>() { HolderItemType.PreparedSlide },
            };
        }

        /// <summary>
        /// Example: the file name ends in "_Center_Slide_Jig_CQ" and the ID becomes
        /// ID_Center_Slide_Jig_CQV, while Description stays "Center_Slide_Jig" and the geometry is
        /// unchanged.
        /// </summary>
        public static AdditionalAttachment GenDefault_Center_Slide_Jig_CQV()
        {
            var target = GenDefault_Center_Slide_Jig("Center_Slide_Jig_CQ");
            target.ID = ID_Center_Slide_Jig_CQV;
            return target;
        }
        /// <summary>
        /// Besides the ID and model type, this variant shifts the holder center from Y 0 to Y
        /// -12.25.
        /// </summary>
        public static AdditionalAttachment GenDefault_Left_Dish_Jig_CQV()
        {
            var target = GenDefault_Left_Dish_Jig("Left_1Dish_Jig_CQ");
            target.ID = ID_Left_Dish_Jig_CQV;
            // Each call to the base factory builds a new object graph, so editing Center here
            // changes no other instance.
            target.HolderInfoList[0].Center.Y = -12.25m;
            return target;
        }

        public static AdditionalAttachment GenDefault_Right_Slide_Jig_CQV()
        {
            var target = GenDefault_Right_Slide_Jig("Right_Slide_Jig_CQ");
            target.ID = ID_Right_Slide_Jig_CQV;
            return target;
        }

        #region インターフェースメソッド
        /// <summary>
        /// 複製
        /// </summary>
        /// <returns>複製</returns>
        public object Clone()
        {
            // The memberwise copy already carries ID, the numbers, IsValid, ReadPath and
            // XMLDataHash, so the clone reports the source's hash until UpdateDataHash runs on it.
            // The reference members are then replaced one by one below.
            AdditionalAttachment item = (AdditionalAttachment)this.MemberwiseClone();
            item.FileInformation = (FileInformation)this.FileInformation.Clone();
            item.ProductInformation = (ProductInformation)this.ProductInformation.Clone();
            item.HolderInfoList = new List<HolderInfo>();
            // Holders are cloned one by one so that edits to the copy's geometry do not reach the
            // source. FileInformation, ProductInformation and this list must be non-null here.
            foreach (var holderInfo in this.HolderInfoList)
            {
                item.HolderInfoList.Add((HolderInfo)holderInfo.Clone());
            }
            item.UsableContainerTypeList = new List<HolderItemType>();
            // Enum values are copied by value, so a new list with the same entries fully separates
            // the copies.
            foreach (var usableContainerType in this.UsableContainerTypeList)
            {
                item.UsableContainerTypeList.Add(usableContainerType);
            }
            // A null list stays null through the memberwise copy. Strings cannot be changed, so
            // adding the same references is enough.
            if (this.LegacyHashList != null)
            {
                item.LegacyHashList = new List<String>();
                foreach (var legacyHash in this.LegacyHashList)
                {
                    item.LegacyHashList.Add(legacyHash);
                }
            }
            return item;
        }


        /// <summary>
        /// Depends only on ID, so instances with the same ID hash alike whatever their content,
        /// which matches Equals below. ID must be set.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID.ToString().GetHashCode();
        }

        public bool Equals(AdditionalAttachment other)
        {
            // Returns false for null. Comparing hashes first is a quick rejection; the ID string
            // comparison decides the result. Example: two loaded 4Slide files with different
            // holder lists still compare equal because both carry ID_4Slide.
            return other != null && this.GetHashCode() == other.GetHashCode() && this.ID == other.ID;
        }
        #endregion


    }
}
