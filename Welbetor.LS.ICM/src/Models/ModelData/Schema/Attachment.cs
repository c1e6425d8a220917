/*
 * Holds the settings of one stage attachment and converts them to and from an XML element in the
 * ICMSchemaUtil.NS namespace: scalar values become namespace-qualified attributes, and the holder
 * list, usable container types and legacy hash strings become child lists. Load parses a file
 * through ICMSchemaUtil.Load and GetInstance, then sets ReadPath, whose setter recomputes
 * XMLDataHash from a reduced element that leaves out the structure version, validity flag, file
 * information and legacy hashes. Save writes the full element built by GetElement. The full
 * element and the hashed element both come from SetValuesToXElement, whose flag decides which
 * parts are included, and SetValuesFromXElement reads back the same qualified names. Static
 * factories build predefined sample attachments, Clone copies the nested objects and lists, and
 * equality and hash codes depend only on ID.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// アタッチメントデータクラス
	/// </summary>
	[Serializable]
    public class Attachment : ICloneable, IEquatable<Attachment>
    {
		#region 定数

		/// <summary>
		/// 構造バージョン。
		/// </summary>
		public const string Struct_Version = "1.0";

		/// <summary>
		/// 現在のバージョン。
		/// </summary>
		public const string Current_Version = "2.0";
	
		/// <summary>
		/// このクラスの要素名
		/// </summary>
		public const string Element_Name = "Attachment";

        /// <summary>
        /// HolderInfoListの要素名
        /// </summary>
        public const string HolderInfoList_Element_Name = "HolderInfoList";

        /// <summary>
        /// UsableContainerTypeListの要素名
        /// </summary>
        public const string UsableContainerTypeList_Element_Name = "UsableContainerTypeList";

        /// <summary>
        /// UsableContainerTypeListのアイテム要素名
        /// </summary>
        public const string UsableContainerTypeListItem_Element_Name = "Item";

        ///<summary>
        ///LegacyHashListの要素名
        ///</summary>
        public const string LegacyHashList_Element_Name = "LegacyHashList";

        ///<summary>
        ///LegacyHashListのアイテム要素名
        ///</summary>
        public const string LegacyHashListItem_Element_Name = "Item";

        /// <summary>
        /// ファイル名のプレフィックス
        /// </summary>
        public const string File_Name_Prefix = "Base";

		#endregion

		#region フィールド

		/// <summary>
		/// 構造バージョン
		/// </summary>
		private string structVersion;

        /// <summary>
        /// アタッチメントの種類
        /// </summary>
        private EAttachmentType attachmentType = EAttachmentType.ICMAttachment;

		/// <summary>
		/// アタッチメントＩＤ
		/// </summary>
		private string id;

		/// <summary>
		/// 保持ティーチング面からステージ間のオフセット量 [mm]
		/// </summary>
		private decimal techingPlaneOffset;

		/// <summary>
		/// 保持容器（プレパラートは除く）ウェルの底面からトップステージ用保持ティーチング面までの厚さ
		/// </summary>
		private decimal holderBottomThickness;

		/// <summary>
		/// インキュベーションモード
		/// </summary>
		private EIncubationMode incubationMode;

		/// <summary>
		/// ウェル数の判定方式
		/// </summary>
		private EWellCountMethod wellCountMethod;

		/// <summary>
		/// アタッチメントの有効性
		/// </summary> 
		private bool isValid  = true;

		/// <summary>
		/// ファイル情報
		/// </summary>
		private FileInformation fileInformation;

		/// <summary>
		/// 製品情報
		/// </summary>
		private ProductInformation productInformation;

		/// <summary>
		/// 保持位置情報リスト
		/// </summary>
		private List<HolderInfo> holderInfoList;

		/// <summary>
		/// 使用可能な容器の種類
		/// </summary>
		private List<HolderItemType> usableContainerTypeList;

        /// <summary>
        /// 改訂前のデータのハッシュ値リスト
        /// </summary>
        private List<string> legacyHashList;

        /// <summary>
		/// 最後に読み込まれたファイルのパス
		/// </summary>
		private string readPath;

		/// <summary>
		/// XMLデータハッシュ
		/// </summary>
		private int xmlDataHash;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Attachment()
		{
			// Only StructVersion is set here. Every other field keeps its initializer or type
			// default: AttachmentType starts as ICMAttachment, IsValid as true, and the three
			// lists, FileInformation and ProductInformation stay null until a factory, GetInstance
			// or a caller assigns them.
			this.structVersion = Struct_Version;
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 構造バージョン
		/// </summary>
		public string StructVersion
		{
			get{ return this.structVersion;}
			set{ this.structVersion = value;}
		}

        /// <summary>
        /// アタッチメントの種類の取得／設定
        /// </summary>
        public EAttachmentType AttachmentType
        {
            get { return this.attachmentType; }
            set { this.attachmentType = value; }
        }

        /// <summary>
        /// アタッチメントＩＤの取得／設定
        /// </summary>
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

		/// <summary>
		/// Techingplaneオフセットの取得／設定
		/// </summary>
        public decimal TechingPlaneOffset
        {
            // The field description gives this value in millimetres. The samples below use values
            // from 0 to 3.0, for example 2.0 for the plain microplate and 0.3 for both ICM
            // samples.
            get { return this.techingPlaneOffset; }
            set { this.techingPlaneOffset = value; }
        }

		/// <summary>
		/// 容器（プレパラートは除く）ウェルの底面からステージへの厚さの取得／設定
		/// </summary>
        public decimal HolderBottomThickness
        {
            // The samples use 0.5 for most attachments, 0.3 for the two ICM samples and -0.5 for
            // the stage center adjuster. The decimal is stored exactly as given and written in
            // invariant form.
            get { return this.holderBottomThickness; }
            set { this.holderBottomThickness = value; }
        }

		/// <summary>
		/// インキュベーションモードの取得／設定
		/// </summary>
		public EIncubationMode IncubationMode
		{
			get{ return incubationMode; }
			set{ incubationMode = value; }
		}

		/// <summary>
		/// ウェル数の判定方式の取得／設定
		/// </summary>
		public EWellCountMethod WellCountMethod
		{
			get{ return this.wellCountMethod; }
			set{ this.wellCountMethod = value; }
		}

		/// <summary>
		/// アタッチメントの有効性の取得／設定
		/// </summary>
        public bool IsValid
        {
            get{ return isValid;}
            set{ isValid = value;}
        }

		/// <summary>
		/// ファイル情報の取得／設定
		/// </summary>
		public FileInformation FileInformation
		{
			get{ return this.fileInformation;}
			set{ this.fileInformation = value;}
		}

		/// <summary>
		/// 製品情報の取得／設定
		/// </summary>
		public ProductInformation ProductInformation
		{
			get{ return this.productInformation;}
			set{ this.productInformation = value;}
		}

		/// <summary>
		/// 保持位置情報リストの取得／設定
		/// </summary>
		public List<HolderInfo> HolderInfoList
		{
			// The setter keeps the caller's list reference, so later changes to that list are seen
			// through this property. Clone is the member that produces an independent copy of the
			// holders.
			get{ return this.holderInfoList;}
			set{ this.holderInfoList = value;}
		}

		/// <summary>
		/// 使用可能な容器の種類の取得／設定
		/// </summary>
		public List<HolderItemType>UsableContainerTypeList
		{
			get{ return this.usableContainerTypeList;}
			set{ this.usableContainerTypeList = value;}
		}

        /// <summary>
        /// 改訂前のデータのハッシュ値リストの取得／設定
        /// </summary>
        public List<string> LegacyHashList
        {
            get { return this.legacyHashList; }
            set { this.legacyHashList = value; }
        }

		/// <summary>
		/// 最後に読み込まれたファイルのパス
		/// </summary>
		[XmlIgnore]
		public string ReadPath
		{
			get{ return readPath;}
			// Setting the path also recomputes XMLDataHash from the current values, so the hash is
			// a snapshot of that moment. Later changes to other properties leave it unchanged
			// until UpdateDataHash is called or ReadPath is set again.
			set{ readPath = value; UpdateDataHash();}
		}

		/// <summary>
		/// XMLデータのハッシュ値
		/// </summary>
		[XmlIgnore]
		public int XMLDataHash
		{
			// Nothing outside the class can set this. Only UpdateDataHash writes the backing
			// field, and on a new instance it stays 0 until that happens.
			get{ return xmlDataHash;}
		}

        /// <summary>
        /// カバーガラスチャンバーガスケット
        /// </summary>
        [XmlIgnore]
        public CoverGlassChamberGasket[] CoverGlassChamberGasket { get; set; }
		
		#endregion

		/// <summary>
		/// ハッシュ値を更新する
		/// </summary>
		public void UpdateDataHash()
		{
			// Serializes the reduced hash element to text and hashes it with
			// StringUtil.GetHashCode. Two attachments that differ only in StructVersion, IsValid,
			// FileInformation or LegacyHashList produce the same text. A change to ID, type,
			// offsets, modes, holders, container types or the product fields in their reduced form
			// changes the text passed to the hash.
			this.xmlDataHash = StringUtil.GetHashCode(this.GetHashInformationElement().ToString());
		}
		
		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>ToString</returns>
		public override string ToString()
		{
			// Returns the product display name, for example "3 Dish" for the GenDefault_3Dish
			// sample. ProductInformation has to be assigned before this is called.
			return this.ProductInformation.Name;
		}

		/// <summary>
		/// 指定されたパスから読込む
		/// </summary>
		/// <param name="path">パス</param>
		/// <returns>このクラスのインスタンス</returns>
		public static Attachment Load(string path)
		{
			// Parses the file into an element through ICMSchemaUtil.Load and maps it onto a new
			// instance with GetInstance. Exceptions from reading the file or from a missing
			// required attribute are not caught here and reach the caller.
			Attachment dat = Attachment.GetInstance(ICMSchemaUtil.Load(path));
			if(dat != null)
			{
				// ReadPath is assigned only after all values are read, so the hash computed by its
				// setter describes the loaded content and not an empty instance.
				dat.ReadPath = path;
			}
			return dat;
		}

		/// <summary>
		/// 指定されたパスに保存
		/// </summary>
		/// <param name="path">パス</param>
		public void Save(string path)
		{
			// Writes the full element, which includes StructVersion, IsValid, FileInformation and,
			// when present, LegacyHashList. Saving does not touch ReadPath or XMLDataHash, so an
			// instance saved to a new path still reports the path and hash from its last load.
			ICMSchemaUtil.Save(path, this.GetElement(), null);
		}

        /// <summary>
        /// XElementからインスタンスを取得する。
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>このクラスのインスタンス</returns>
        public static Attachment GetInstance(XElement element)
        {
            // Starts from a constructed instance, so any value the element does not supply keeps
            // its default. An absent IsValid attribute stays true and an absent LegacyHashList
            // element stays null.
            Attachment dat = new Attachment();
            // Reads with ICMSchemaUtil.NS, the namespace GetElement writes with, so names saved by
            // Save are found again on Load. An element whose attributes use another namespace
            // fails when the AttachmentType attribute is read.
            dat.SetValuesFromXElement(element, ICMSchemaUtil.NS);
			return dat;
        }

        /// <summary>
        /// このクラスの要素を取得する。
        /// </summary>
        /// <returns>このクラスの要素</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // The flag true builds the form used for files: the structure version, validity flag,
            // file information and any legacy hash list are added to the values shared with the
            // hash form.
            this.SetValuesToXElement(element, ns, true);
            return element;
        }

		/// <summary>
		/// ハッシュ計算用の要素を取得する。
		/// </summary>
		/// <returns>ハッシュ計算用の要素</returns>
		public XElement GetHashInformationElement()
		{
			XNamespace ns = ICMSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);
			// Passing false leaves out StructVersion, IsValid, FileInformation and LegacyHashList
			// and asks ProductInformation for its reduced form, so these parts never influence
			// XMLDataHash.
			this.SetValuesToXElement(element, ns, false);
			// Declares the icm prefix for the namespace on the root. When ToString serializes the
			// element, its namespaced names and attributes are written with that prefix, so the
			// text passed to the hash has one consistent form.
			element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
			return element;
		}

		/// <summary>
		/// 要素にプロパティ値を設定する
		/// </summary>
		/// <param name="element">要素</param>
		/// <param name="ns">名前空間</param>
		/// <param name="isFullSetMode">true=全属性を設定する,false=検査対象の属性を設定する</param>
		private void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
		{
			// The flag separates the saved form from the hashed form. Anything written only inside
			// an isFullSetMode branch is stored in files but ignored by UpdateDataHash.
			if(isFullSetMode)
			{
				element.SetAttributeValue(ns + "StructVersion", this.StructVersion);
			}
            // Each attribute is created in the namespace ns, so readers must look it up by the
            // same qualified name, as SetValuesFromXElement does. Enum values are written as their
            // member names, for example AttachmentType Dish3 becomes "Dish3", which Enum.Parse
            // accepts when reading.
            element.SetAttributeValue(ns + "AttachmentType", this.AttachmentType);
            // SetAttributeValue with a null value removes the attribute instead of writing an
            // empty one. An attachment whose ID is null is therefore saved with no ID attribute
            // and reads back with ID null.
            element.SetAttributeValue(ns + "ID", this.ID);
			// Decimals are written in invariant form, for example 0.5M becomes "0.5" and -0.5M
			// becomes "-0.5". This matches the decimal conversion used when reading, regardless of
			// the machine's culture.
			element.SetAttributeValue(ns + "HolderBottomThickness", this.HolderBottomThickness);
			element.SetAttributeValue(ns + "TechingPlaneOffset", this.TechingPlaneOffset);
            element.SetAttributeValue(ns + "IncubationMode", this.IncubationMode);
			element.SetAttributeValue(ns + "WellCountMethod", this.WellCountMethod);
			
			if(isFullSetMode)
			{
				// IsValid is written as "true" or "false". It is optional when reading, so files
				// without it load as valid.
				element.SetAttributeValue(ns + "IsValid", this.IsValid);
				// FileInformation is written only in full mode, and GetElement is called on it
				// directly, so it must be assigned before saving.
				element.Add(this.FileInformation.GetElement("FileInformation"));
			}

			// ProductInformation appears in both forms. The flag is passed on so
			// ProductInformation decides which of its own fields belong to the hashed form.
			element.Add(this.ProductInformation.GetElement("ProductInformation", isFullSetMode));
			// HolderInfoList and UsableContainerTypeList are used without a null check, so both
			// must be assigned before saving or hashing. An empty list produces an empty list
			// element, which reads back as an empty list.
			element.Add(this.GetElementHolderInfoList());
			element.Add(this.GetElementUsableContainerTypeList());

			// LegacyHashList is the only optional child. When it is null nothing is written, and
			// it is never part of the hashed form.
			if(isFullSetMode && this.LegacyHashList != null)
			{
                element.Add(this.GetElementLegacyHashList());
			}
		}

		/// <summary>
		/// 要素からプロパティ値を取得する
		/// </summary>
		/// <param name="element">要素</param>
		/// <param name="ns">名前空間</param>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
			// The string conversion yields null when the attribute is absent, so StructVersion can
			// come back null instead of raising an error.
			this.StructVersion = (string)element.Attribute(ns + "StructVersion");
            // AttachmentType, IncubationMode and WellCountMethod are required. A missing attribute
            // fails when Value is read, and text that is neither a member name nor a number makes
            // Enum.Parse throw and ends the whole load.
            this.AttachmentType = (EAttachmentType)Enum.Parse(typeof(EAttachmentType), element.Attribute(ns + "AttachmentType").Value);
            // Like StructVersion, ID becomes null when the attribute is missing instead of
            // throwing.
            this.ID = (string)element.Attribute(ns + "ID");
			// Both offsets are required: a missing attribute makes the decimal conversion throw.
			// The text is parsed in invariant form, so "1.5" is read but "1,5" is rejected.
			this.TechingPlaneOffset = (decimal)element.Attribute(ns + "TechingPlaneOffset");
			this.HolderBottomThickness = (decimal)element.Attribute(ns + "HolderBottomThickness");
            this.IncubationMode = (EIncubationMode)Enum.Parse(typeof(EIncubationMode), element.Attribute(ns + "IncubationMode").Value);
			this.WellCountMethod = (EWellCountMethod)Enum.Parse(typeof(EWellCountMethod), element.Attribute(ns + "WellCountMethod").Value);
			// IsValid is the only optional attribute. When it is absent, the value from the field
			// initializer, true, is kept.
			XAttribute sub = element.Attribute(ns + "IsValid");
			if(sub != null)
			{
				this.IsValid = (bool)sub;
			}
			// Child elements are looked up by name, so their order in the file does not matter.
			// When a child is missing, the nested GetInstance method receives null.
			this.FileInformation = Schema.FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            this.ProductInformation = Schema.ProductInformation.GetInstance(element.Element(ns + "ProductInformation"));
            // The holder and container-type list elements are required here, because the helper
            // methods enumerate the element they receive. An empty list element gives an empty
            // list.
            this.HolderInfoList = GetInstanceHolderInfoList(element.Element(ns + HolderInfoList_Element_Name));
            this.UsableContainerTypeList = GetInstanceUsableContainerTypeList(element.Element(ns + UsableContainerTypeList_Element_Name));

            // A missing LegacyHashList element leaves the property null instead of an empty list.
            // This keeps the null-versus-present distinction that SetValuesToXElement uses to
            // decide whether to write the element.
            XElement e = element.Element(ns + LegacyHashList_Element_Name);
            if(e != null)
            {
                this.LegacyHashList = GetLegacyHashList(e);
            }
        }

		/// <summary>
		/// 保持位置情報リストのXML要素を取得する
		/// </summary>
		/// <returns>保持位置情報リストのXML要素</returns>
		private XElement GetElementHolderInfoList()
		{
			// Produces one child per HolderInfo in list order. Each child's name and content come
			// from HolderInfo.GetElement.
			XElement element = new XElement(ICMSchemaUtil.NS + HolderInfoList_Element_Name);
			for(int i = 0; i<this.HolderInfoList.Count; i++)
			{
				element.Add(this.HolderInfoList[i].GetElement());
			}
			return element;
		}

		/// <summary>
		/// XElementからHolderInfoのコレクションを取得する。
		/// </summary>
		/// <param name="element">要素</param>
		/// <returns>HolderInfoのコレクション</returns>
		private static List<HolderInfo> GetInstanceHolderInfoList(XElement element)
		{
			List<HolderInfo> list = new List<HolderInfo>();
			// Every child element is treated as a HolderInfo whatever its name. Comments and text
			// nodes are not returned by Elements, but any other element placed inside the list is
			// passed to HolderInfo.GetInstance as well.
			foreach (XElement item in element.Elements())
			{
				list.Add(HolderInfo.GetInstance(item));
			}
			return list;
		}

		/// <summary>
		/// 使用可能な容器の種類のXML要素を取得する
		/// </summary>
		/// <returns>使用可能な容器の種類のXML要素</returns>
		private XElement GetElementUsableContainerTypeList()
		{
			XElement element = new XElement(ICMSchemaUtil.NS + UsableContainerTypeList_Element_Name);
			for(int i=0; i<this.UsableContainerTypeList.Count; i++)
			{
                // Writes each enum value as an Item element whose text is the member name, for
                // example Microplate. The literal name here has the same value as
                // UsableContainerTypeListItem_Element_Name.
                element.Add(new XElement(ICMSchemaUtil.NS + "Item", this.UsableContainerTypeList[i]));
			}
			return element;
		}

		/// <summary>
		/// XElementから使用可能な容器の種類のリストを取得する。
		/// </summary>
		/// <param name="element">要素</param>
		/// <returns>使用可能な容器の種類のリスト</returns>
		private static List<HolderItemType> GetInstanceUsableContainerTypeList(XElement element)
		{
			List<HolderItemType> list = new List<HolderItemType>();
			foreach (XElement item in element.Elements())
			{
                // Child names are not checked. Each child's text must be a HolderItemType member
                // name or number, otherwise Enum.Parse throws and the load fails. Duplicate
                // entries are kept as separate list items.
                HolderItemType hit = (HolderItemType)Enum.Parse(typeof(HolderItemType), item.Value);
                list.Add(hit);
			}
			return list;
		}

        /// <summary>
        /// 改訂前のデータのハッシュ値のリストのXML要素を取得する
        /// </summary>
        /// <returns>改訂前のデータのハッシュ値のリストのXML要素</returns>
        private XElement GetElementLegacyHashList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + LegacyHashList_Element_Name);
            for(int i = 0; i<this.LegacyHashList.Count; i++)
            {
                // Each stored string is written unchanged as the text of an Item child, in list
                // order, so saving and then loading restores the same sequence.
                element.Add(new XElement(ICMSchemaUtil.NS + "Item", this.LegacyHashList[i]));
            }
            return element;
        }

        /// <summary>
        /// XElementから改訂前のデータのハッシュ値リストを取得する。
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>改訂前のデータのハッシュ値リスト</returns>
        private static List<string> GetLegacyHashList(XElement element)
        {
            List<string> list = new List<string>();
            foreach (XElement item in element.Elements())
            {
                // The string conversion returns the element's text content, an empty string for an
                // empty Item, so entries round-trip unchanged.
                list.Add((string)item);
            }
            return list;
        }

        #region サンプルアタッチメント定義

        /// <summary>
        /// Dish1用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_1Dish()
        {
            // Each sample factory builds the file name as prefix, manufacturer and model type
            // joined by underscores. For this method that is "Base_Welbetor_Dish1_R1".
            string manufacturer = "Welbetor";
            string modelType = "Dish1_R1";

            // The initializer runs after the constructor, so StructVersion is simply assigned the
            // same "1.0" again. Every sample stores Current_Version, "2.0", in
            // FileInformation.Version, so the two version fields differ in all of them. ID 0
            // becomes the string "0" through ToString.
            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.Dish1,
                ID = 0.ToString(),
                FileInformation = new FileInformation 
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "1 Dish",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "1 Dish 1st revision",
                },
                TechingPlaneOffset = 1.0M,
                HolderBottomThickness = 0.5M,
                HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // A single circular holder centered at the origin in row 1, column 1, with
                        // a 30 by 30 lens access window. The dish samples all use this window
                        // size.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = 0.0M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 30M,
                            Y = 30M
                        },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None
                    }
                },
                IncubationMode = EIncubationMode.HighTemperature,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.Dish,
                }
            };

            // Each call returns a new object, so callers can change it without affecting later
            // samples. CreateTime takes the current time on every call, but FileInformation is not
            // part of the hashed form, so the timestamp never changes XMLDataHash.
            return attachment;
        }

        /// <summary>
        /// Dish3用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_3Dish()
        {
            string manufacturer = "Welbetor";
            string modelType = "Dish3_R1";
            // This sample's ID is "1" and its file name ends in Dish3_R1. The layout differs from
            // the single-dish sample only in the holder list.
            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.Dish3,
                ID = 1.ToString(),
                FileInformation = new FileInformation
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "3 Dish",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "3 Dishes"
                },
                TechingPlaneOffset = 1.0M,
                HolderBottomThickness = 0.5M,
                HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // Three circular holders in row 1, columns 1 to 3. The centers (-35.5,
                        // -14.5), (0, 16.5) and (35.5, -14.5) are mirror images about X = 0: the
                        // outer two are 71 apart in X, and the middle one sits 31 higher in Y than
                        // the others.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = -35.5M,
                            Y = -14.5M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 30M,
                            Y = 30M
                        },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None
                    },
                    new HolderInfo
                    {
                        WellColumn = 2,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = 16.5M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 30M,
                            Y = 30M
                        },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None
                    },
                    new HolderInfo
                    {
                        WellColumn = 3,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 35.5M,
                            Y = -14.5M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 30M,
                            Y = 30M
                        },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None
                    }
                },
                IncubationMode = EIncubationMode.HighTemperature,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.Dish,
                }
            };

            return attachment;
        }

        /// <summary>
        /// PreparedSlide1用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_PreparedSlideR1()
        {
            string manufacturer = "Welbetor";
            string modelType = "PreparedSlide1_R1";

            // ID "2", NoCO2Control mode and the PreparedSlide container type set this sample apart
            // from the dish samples. The description records that the slide is held from front and
            // back.
            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.PreparedSlide1,
                ID = 2.ToString(),
                FileInformation = new FileInformation
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "1 Prepared Slide",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Prepared Slide 1st revision. Fixed from the front and back."
                },
                TechingPlaneOffset = 1.0M,
                HolderBottomThickness = 0.5M,
                HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // The window is a 70 by 25 rectangle, long in X. This fits the Rectangle
                        // shape used here instead of the dishes' Circle.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = 0.0M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 70M,
                            Y = 25M
                        },
                        Shape = ShapeEnum.Rectangle,
                        ClampDirection = DirectionType.None
                    }
                },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.PreparedSlide,
                }
            };

            return attachment;
        }

        /// <summary>
        /// Microplate用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_MicroplateR1()
        {
            string manufacturer = "Welbetor";
            string modelType = "Microplate_R1";

            // ID "4" with a TechingPlaneOffset of 2.0, and the only usable container type is
            // Microplate.
            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.Microplate,
                ID = 4.ToString(),
                FileInformation = new FileInformation
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "Microplate",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Microplate without the incubation chamber."
                },
                TechingPlaneOffset = 2.0M,
                HolderBottomThickness = 0.5M,
                HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // One rectangular holder with a 125 by 84 window and a guide wall of 1.0
                        // on all four sides. Wells are counted with ContainerWellCount instead of
                        // the HolderCount used by the dish samples.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = 0.0M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 125M,
                            Y = 84M
                        },
                        Shape = ShapeEnum.Rectangle,
                        ClampDirection = DirectionType.None,
                        GuideWall = new GuideWallAll
                        {
                            Left = 1.0M,
                            Top = 1.0M,
                            Right = 1.0M,
                            Bottom = 1.0M,
                        },
                    }
                },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.Microplate,
                }
            };

            return attachment;
        }

        /// <summary>
        /// ChamberedMicroplate用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_ChamberedMicroplateR1()
        {
            string manufacturer = "Welbetor";
            string modelType = "ChamberedMicroplate_R1";

            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.ChamberedMicroplate,
                ID = 6.ToString(),
                FileInformation = new FileInformation
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "Microplate Incubator",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Microplate with the incubation chamber."
                },
                TechingPlaneOffset = 3.0M,
                HolderBottomThickness = 0.5M,
                HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // Same single rectangular layout as the plain microplate sample, but with
                        // a 125.5 by 83.5 window, guide walls of 1.5 left and right and 1.7 top
                        // and bottom, a TechingPlaneOffset of 3.0 and HighTemperature mode.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = 0.0M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 125.5M,
                            Y = 83.5M
                        },
                        Shape = ShapeEnum.Rectangle,
                        ClampDirection = DirectionType.None,
                        GuideWall = new GuideWallAll
                        {
                            Left = 1.5M,
                            Top = 1.7M,
                            Right = 1.5M,
                            Bottom = 1.7M,
                        },
                    }
                },
                IncubationMode = EIncubationMode.HighTemperature,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.Microplate,
                }
            };

            return attachment;
        }

        /// <summary>
        /// Dish1 R2用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_Dish1R2()
        {
            string manufacturer = "Welbetor";
            string modelType = "Dish1_R2";

            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.Dish1R2,
                ID = 7.ToString(),
                FileInformation = new FileInformation
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "1 Dish",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "1 Dish 2nd revision. Temperature control renewed.",
                },
                TechingPlaneOffset = 1.0M,
                HolderBottomThickness = 0.5M,
                HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // Holder data, offsets and modes match GenDefault_1Dish. The two samples
                        // differ in AttachmentType, ID ("7" versus "0"), model type and
                        // description, and because equality rests on ID they are not Equal.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = 0.0M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 30M,
                            Y = 30M
                        },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None
                    }
                },
                IncubationMode = EIncubationMode.HighTemperature,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.Dish,
                }
            };

            return attachment;
        }

        /// <summary>
        /// Low Temperature 1 Dish R1用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_LowTempDish1R1()
        {
            string manufacturer = "Welbetor";
            string modelType = "LowTempDish1_R1";

            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.LowTempDish1,
                ID = 9.ToString(),
                FileInformation = new FileInformation
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "Low Temperature 1 Dish",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Low temperature 1 Dish.",
                },
                TechingPlaneOffset = 0.0M,
                HolderBottomThickness = 0.5M,
                HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // The single dish holder is shifted to Y = -7.5, with a TechingPlaneOffset
                        // of 0.0. This is the only sample that uses LowTemperature mode.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = -7.5M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 30M,
                            Y = 30M
                        },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None
                    }
                },
                IncubationMode = EIncubationMode.LowTemperature,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.Dish,
                }
            };

            return attachment;
        }

        /// <summary>
        /// PreparedSlide1 R3用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_PreparedSlide1R3()
        {
            string manufacturer = "Welbetor";
            string modelType = "PreparedSlide1_R3";

            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.PreparedSlide1R3,
                ID = 11.ToString(),
                FileInformation = new FileInformation
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "1 Prepared Slide",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Prepared Slide 3rd revision. Fixed from the front and back."
                },
                TechingPlaneOffset = 1.0M,
                HolderBottomThickness = 0.5M,
                HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // Unlike the first slide sample, the window is a 71 by 57 circle, only the
                        // left guide wall is non-zero at 2.5, and wells are counted with
                        // ContainerWellCount.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = 0.0M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 71M,
                            Y = 57M
                        },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None,
                        GuideWall = new GuideWallAll
                        {
                            Left = 2.5M,
                            Top = 0M,
                            Right = 0M,
                            Bottom = 0M
                        }
                    }
                },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.ContainerWellCount,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.PreparedSlide,
                }
            };

            return attachment;
        }

        /// <summary>
        /// StageCenterAdjuster用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_StageCenterAdjusterR1()
        {
            string manufacturer = "Welbetor";
            string modelType = "StageCenterAdjuster_R1";

            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.StageCenterAdjuster,
                ID = 100.ToString(),
                FileInformation = new FileInformation
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "Stage Center Adjuster",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Stage center and Lenses Z origin adjuster."
                },
                TechingPlaneOffset = 0M,
                HolderBottomThickness = -0.5M,
                HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // The holder matches the single-dish layout. HolderBottomThickness of -0.5
                        // is the only negative thickness among these samples, and EWellCountMethod
                        // Single is used only here.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = 0.0M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 30M,
                            Y = 30M
                        },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None
                    }
                },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.Single,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.Dish,
                }
            };

            return attachment;
        }

        /// <summary>
        /// ShadingMeasurement用アタッチメントのサンプルを生成する。
        /// </summary>
        /// <returns>Attachmentのインスタンス</returns>
        public static Attachment GenDefault_ShadingMeasurementR1()
        {
            string manufacturer = "Welbetor";
            string modelType = "ShadingMeasurement_R1";

            var attachment = new Attachment
            {
                StructVersion = Struct_Version,
                AttachmentType = EAttachmentType.ShadingMeasurement,
                ID = 101.ToString(),
                FileInformation = new FileInformation
                {
                    Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
                    Version = Current_Version,
                    CreateTime = DateTimeOffset.Now,
                    CreateUser = "Welbetor"
                },
                ProductInformation = new ProductInformation
                {
                    Name = "Shading Measurement",
                    Manufacturer = manufacturer,
                    ModelType = modelType,
                    Description = "Shading measurement jig."
                },
                TechingPlaneOffset = 3.0M,
                HolderBottomThickness = 0.5M,
                HolderInfoList = new List<HolderInfo> 
                { 
                    new HolderInfo
                    { 
                        // A circular shape with an unequal 76 by 30 window. It accepts prepared
                        // slides and uses ID "101", next to the adjuster's "100".
                        WellColumn = 1, 
                        WellRow = 1, 
                        Center = new Coord
                        {
                            X = 0.0M,
                            Y = 0.0M 
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 76M,
                            Y = 30M
                        },
                        Shape = ShapeEnum.Circle,
                        ClampDirection = DirectionType.None
                    }
                },
                IncubationMode = EIncubationMode.NoCO2Control,
                WellCountMethod = EWellCountMethod.HolderCount,
                UsableContainerTypeList = new List<HolderItemType>()
                {
                    HolderItemType.PreparedSlide,
                }
            };

            return attachment;
        }

		/// <summary>
		/// ICMAttachment用アタッチメントのサンプルを生成する。（Material Attachment with progressing）
		/// </summary>
		/// <returns>Attachmentのインスタンス</returns>
		public static Attachment GenDefault_ICMAttachment()
		{
			string manufacturer = "Welbetor";
			string modelType = "ICMMicroplate";

			// The ID is the literal "1", the same text GenDefault_3Dish produces with
			// 1.ToString(). GetHashCode and Equals therefore report these two samples as equal
			// although their contents differ.
			var attachment = new Attachment
			{
				StructVersion = Struct_Version,
				AttachmentType = EAttachmentType.ICMAttachment,
				ID = "1",
				FileInformation = new FileInformation
				{
					Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
					Version = Current_Version,
					CreateTime = DateTimeOffset.Now,
					CreateUser = "Welbetor"
				},
				ProductInformation = new ProductInformation
				{
					Name = "Microplate",
					Manufacturer = manufacturer,
					ModelType = modelType,
					Description = "Microplate without Enviroment."
				},
				TechingPlaneOffset = 0.3M,
				HolderBottomThickness = 0.3M,
				HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // Besides guide walls of 2 on the left and 1.1 on the right, this holder
                        // carries an obstacle list and a container site list, which the non-ICM
                        // samples leave unset.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.00M,
                            Y = 0.00M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 125.5M,
                            Y = 90.1M
                        },
                        Shape = ShapeEnum.Rectangle,
                        ClampDirection = DirectionType.None,
                        GuideWall = new GuideWallAll
                        {
                            Left = 2,
                            Top = 0M,
                            Right = 1.1M,
                            Bottom = 0M,
                        },
                        ObstacleList =  new List<Obstacle>
                        {
                          new Obstacle
                          {
                              // The single obstacle has Z 2.00, 2.0 on top and bottom, and zero on
                              // left and right.
                              Z =  2.00M,
                              Left = 0M,
                              Top = 2.0M,
                              Right = 0M,
                              Bottom = 2.0M,          
                          } 
                        },
                        ContainerSites = new List<ContainerSite>
                        {
                            new ContainerSite
                        {
                            // The container site origin is at (0, 0) with direction RightBottom,
                            // the same site the environment sample below uses.
                            Origine = new Coord
                            {
                                X = 0.0M,
                                Y = 0.0M
                            },
                            OrigineDirection = DirectionType.RightBottom,
                        },
                        },
                        
                    }
                },
				IncubationMode = EIncubationMode.NoCO2Control,
				WellCountMethod = EWellCountMethod.ContainerWellCount,
				UsableContainerTypeList = new List<HolderItemType>()
				{
					HolderItemType.Microplate,
				},
				LegacyHashList = new List<string>
				{
					"1666198380"
				},
			};

			// This is the only sample with a LegacyHashList, so it is the only one whose saved
			// file contains that element. The list still stays out of XMLDataHash.
			return attachment;
		}

		/// <summary>
		/// ICMAttachmentEnviroment用アタッチメントのサンプルを生成する。（Material Attachment with progressing and enviroment）
		/// </summary>
		/// <returns>Attachmentのインスタンス</returns>
		public static Attachment GenDefault_ICMAttachmentEnviroment()
		{
			string manufacturer = "Welbetor";
			string modelType = "ICMMicroplateEnviroment";

			// ID is the literal "0", the same text GenDefault_1Dish produces, so Equals treats
			// those two samples as equal.
			var attachment = new Attachment
			{
				StructVersion = Struct_Version,
				AttachmentType = EAttachmentType.ICMAttachmentEnviroment,
				ID = "0",
				FileInformation = new FileInformation
				{
					Name = File_Name_Prefix + "_" + manufacturer + "_" + modelType,
					Version = Current_Version,
					CreateTime = DateTimeOffset.Now,
					CreateUser = "Welbetor"
				},
				ProductInformation = new ProductInformation
				{
					Name = "Microplate",
					Manufacturer = manufacturer,
					ModelType = modelType,
					Description = "Microplate with Enviroment"
				},
				TechingPlaneOffset = 0.3M,
				HolderBottomThickness = 0.3M,
				HolderInfoList = new List<HolderInfo>
                {
                    new HolderInfo
                    {
                        // The center is shifted to (0.45, 0.45), and the guide walls are 2 left,
                        // 0.85 top, 1.1 right and 1.75 bottom. No obstacle list is set, and
                        // LegacyHashList stays null, so Save writes no legacy element for this
                        // sample.
                        WellColumn = 1,
                        WellRow = 1,
                        Center = new Coord
                        {
                            X = 0.45M,
                            Y = 0.45M
                        },
                        LensAccessWindowSize = new Coord
                        {
                            X = 125.5M,
                            Y = 83.5M
                        },
						Shape = ShapeEnum.Rectangle,
						ClampDirection = DirectionType.None,
						GuideWall = new GuideWallAll
						{
							Left = 2,
							Top = 0.85M,
							Right = 1.1M,
							Bottom = 1.75M
						},
						ContainerSites = new List<ContainerSite>
						{
							new ContainerSite
							{
								Origine = new Coord
								{
									X = 0.0M,
									Y = 0.0M
								},
								OrigineDirection = DirectionType.RightBottom,
							},
						},
					}
                },
                IncubationMode = EIncubationMode.NoCO2Control,
				WellCountMethod = EWellCountMethod.ContainerWellCount,
				UsableContainerTypeList = new List<HolderItemType>()
				{
					HolderItemType.Microplate,
				}
			};

			return attachment;
		}

		#endregion

		#region ICloneable メンバ

		/// <summary>
		/// このインスタンスの複製を作成します。
		/// </summary>
		/// <returns>このインスタンスの複製</returns>
		public object Clone()
		{
			// MemberwiseClone copies every field, including ID, the decimals, enums, ReadPath and
			// xmlDataHash, so the clone reports the same path and hash until one of them is
			// updated. The nested objects and lists are then replaced below so the copy does not
			// share them with the original.
			Attachment clone =(Attachment) this.MemberwiseClone();
			// FileInformation and ProductInformation must be assigned here, since each is copied
			// through its own Clone.
			clone.FileInformation = (FileInformation)this.FileInformation.Clone();
			clone.ProductInformation = (ProductInformation)this.ProductInformation.Clone();
			clone.HolderInfoList = new List<HolderInfo>();
			// Each holder is cloned individually, so editing a holder in the copy leaves the
			// original's holder unchanged. The source list must not be null.
			foreach (HolderInfo item in HolderInfoList)
			{
				clone.HolderInfoList.Add((HolderInfo)item.Clone());
			}
			clone.UsableContainerTypeList = new List<HolderItemType>();
			// HolderItemType entries are enum values, so adding them to a new list is enough to
			// make the copy's list independent.
			foreach (HolderItemType item in this.UsableContainerTypeList)
			{
				clone.UsableContainerTypeList.Add(item);
			}

			// A null LegacyHashList stays null in the clone, because MemberwiseClone copied the
			// null, so the copy saves the same way. Strings cannot be modified, so copying their
			// references into a new list is enough.
			if(this.LegacyHashList != null)
			{
				clone.LegacyHashList = new List<string>();
				foreach(string item in this.LegacyHashList)
				{
					clone.LegacyHashList.Add(item);
				}
			}

			return clone;
		}

		#endregion

		#region IEquatable メンバ

		/// <summary>
		/// GetHashCode
		/// </summary>
		/// <returns>GetHashCode</returns>
		public override int GetHashCode()
		{
			// Only ID feeds the hash: two attachments with ID "4" and different holders return the
			// same code. ID must be assigned, because ToString is called on it.
			return this.ID.ToString().GetHashCode();
		}

		/// <summary>
		/// Equals
		/// </summary>
		/// <param name="other">other</param>
		/// <returns>Equals</returns>
		public bool Equals(Attachment other)
		{
            // Equality needs a non-null other, matching hash codes and equal ID strings compared
            // ordinally. Both hash codes come from ID, so the ID comparison decides the result,
            // and every other property is ignored.
            return other != null && this.GetHashCode() == other.GetHashCode() && this.ID == other.ID;
		}

		#endregion
	}
}
