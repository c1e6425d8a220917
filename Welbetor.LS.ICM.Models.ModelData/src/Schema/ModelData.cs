/*
 * Describes sample containers that read and write themselves as XML in the ICM schema namespace,
 * with Dish as a concrete container that also has built-in default records. SampleContainer.Load
 * reads a file with ICMSchemaUtil, then GetInstance picks the concrete type from the root element
 * name and fills it through the virtual SetValuesFromXElement. Each subclass calls the base reader
 * first and then reads its own parameter element. Writing follows the same order through
 * SetValuesToXElement, which runs in full mode for saving and in a reduced mode whose string feeds
 * the content hash; setting ReadPath recomputes that hash. AF-corrected values live only in
 * memory, fall back to the configured values while they are zero, and ClearAFCorrectedItems resets
 * them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;


//WARNING: 手動変更禁止
//WARNING: 手動変更禁止
//WARNING: 手動変更禁止


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 試料容器情報の基本クラス
    /// CurrentVersionDicにシリアライズ対象を登録する必要がある
    /// </summary>
    [Serializable,
        XmlInclude(typeof(Dish)),
        XmlInclude(typeof(Dish60mm)),
        XmlInclude(typeof(PreparedSlide)),
        XmlInclude(typeof(Microplate)),
        XmlInclude(typeof(CoverGlassChamber))
        ]
    public abstract class SampleContainer : ICloneable, IEquatable<SampleContainer>
    {
        //試料容器情報のスキーマのバージョン管理
        //新規作成時は、1.0。後に、適宜増加。
        public static readonly string AURORA = "AURORA";

        /// <summary>
        /// Each constant holds a manufacturer name as stored text; the text can differ from the
        /// field name, as Bio_Rad holds Bio-Rad with a hyphen, so comparisons against Manufacturer
        /// must use the value, not the identifier.
        /// </summary>
        public static readonly string BD = "BD";

        //{add} 02.01.02.02  No.16
        public static readonly string Bio_Rad = "Bio-Rad";

        public static readonly string BIOplastics = "BIOplastics";

        public static readonly string BMBio = "BMBio";

        public static readonly string Corning = "Corning";

        public static readonly string Eppendorf = "Eppendorf";

        public static readonly string Greiner = "Greiner";

        public static readonly string ibidi = "ibidi";

        public static readonly string IWAKI = "IWAKI";

        public static readonly string PerkinElmer = "PerkinElmer";

        public static readonly string SSIbio = "SSIbio";

        public static readonly string TakaraBio = "TakaraBio";

        public static readonly string ThermoFisher = "ThermoFisher";

        public static readonly string WATSON = "WATSON";

        /// <summary>
        /// thisの型と自身のFormatVersionが紐づいたディクショナリである
        /// Keyの派生クラスをシリアライズする場合は、基底クラスにXmlIncludeを追加=>ここに追加する一連の動作が必要
        /// </summary>
        public static Dictionary<Type, string> CurrentVersionDic = new Dictionary<Type, string>() {
            { typeof(Dish), "1.0" },
            { typeof(Dish60mm), "1.0" },
            { typeof(PreparedSlide), "1.0" },
            { typeof(Microplate), "4.0" },
            { typeof(CoverGlassChamber), "2.0" },

};

        //要素の型名
        [XmlIgnore]
        public abstract string ContainerTypeName { get; }

        /// <summary>
        /// Dish returns ESampleContainerType.Dish; the value is computed per type and is never read
        /// from or written to XML.
        /// </summary>
        [XmlIgnore]
        public abstract ESampleContainerType ContainerType { get; }

        /// <summary>
        /// Dish returns the configured CoverGlassThickness_mm here, not the AF-corrected thickness.
        /// </summary>
        [XmlIgnore]
        public abstract decimal SampleThickness_mm { get; }

        //観察原点からのオフセット
        [XmlIgnore]
        public abstract decimal OffsetFromObservOrigin_mm { get; }

        /// <summary>
        /// Dish always returns true.
        /// </summary>
        [XmlIgnore]
        public abstract bool IsAF2ndPeekDetectable { get; }

        // 追加のプロパティ

        //Bodyがない場合は、StructVersion属性を持つrootタグ唯一つだけの内容である。
        //新規作成時は、0.0。bodyがない場合は、0.0
        private string structVersion;
        /// <summary>
        /// Starts true; the reader overwrites it only when an IsValid attribute is present, and it
        /// is written only in full mode, so it never changes the content hash.
        /// </summary>
        private bool isValid = true;
        /// <summary>
        /// Must be non-null before a full-mode write, because SetValuesToXElement calls GetElement
        /// on it; factories and loading set it.
        /// </summary>
        private FileInformation fileInformation;
        /// <summary>
        /// Backs ID_Number, written as the ID attribute and used alone by GetHashCode.
        /// </summary>
        private string id;
        /// <summary>
        /// Written as the IsOriginalData attribute in both modes, so flipping it changes the
        /// content hash.
        /// </summary>
        private bool isOriginalData;
        private string productID;
        private string manufacturer;
        private decimal coverGlassThickness_mm;
        /// <summary>
        /// Optional: written as MinThickness only when it has a value, and read only when the
        /// attribute exists, so a missing attribute leaves whatever value the instance already held
        /// (null for a fresh one).
        /// </summary>
        private decimal? coverGlassThicknessMin_mm;
        private MaterialType coverGlassMaterial;
        private decimal coverGlassRefractiveIndex;
        private decimal bottomOffset_mm;
        
        /// <summary>
        /// Default used when a file has no MediumRefractiveIndex element; it is written in full
        /// mode only, so it is not part of the hash.
        /// </summary>
        private decimal mediumRefractiveIndex = 1.3M;


        /// <summary>
        /// Three states: true, false and null, which LaserAFDetectType maps to Bottom, Default and
        /// Nothing; a fresh instance starts at false, so its type is Default.
        /// </summary>
        private bool? isBottomDetect = false;

        //ファイルのメタ情報を更新する
        public abstract void UpdateFilename();
        /// <summary>
        /// Dish returns the manufacturer and product ID joined by a space.
        /// </summary>
        public abstract string ToInformation();
        public abstract void Save(string path);

        /// <summary>
        /// Dish builds both from the same root name, GetElement in full mode for saving and
        /// GetHashInformationElement in reduced mode for UpdateDataHash.
        /// </summary>
        public abstract XElement GetElement();
        public abstract XElement GetHashInformationElement();

        /// <summary>
        /// Dish implements this as MemberwiseClone followed by SetValuesFromCloneObject, so the
        /// clone gets its own LegacyHashList.
        /// </summary>
        public abstract object Clone();

        /// <summary>
        /// A new Dish gets its struct version from the constructor; loading then replaces it with
        /// the file's attribute, or with null if the attribute is absent.
        /// </summary>
        public string StructVersion
        {
            get { return structVersion; }
            set { structVersion = value; }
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

        /// <summary>
        /// Stored under the attribute name ID, not ID_Number.
        /// </summary>
        public string ID_Number
        {
            get { return id; }
            set { id = value; }
        }

        public bool IsOriginalData
        {
            get { return isOriginalData; }
            set { isOriginalData = value; }
        }
        public string ProductID
        {
            get { return productID; }
            set { productID = value; }
        }

        public string Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }

        /// <summary>
        /// Written as Thickness in BottomParameter and required on read;
        /// AFCorrectedCoverGlassThickness_mm returns it while no corrected value is set.
        /// </summary>
        public decimal CoverGlassThickness_mm
        {
            get { return coverGlassThickness_mm; }
            set { coverGlassThickness_mm = value; }
        }

        
        public decimal? CoverGlassThicknessMin_mm
        {
            get { return coverGlassThicknessMin_mm; }
            set { coverGlassThicknessMin_mm = value; }
        }

        public MaterialType CoverGlassMaterial
        {
            get { return coverGlassMaterial; }
            set { coverGlassMaterial = value; }
        }

        /// <summary>
        /// Written as RefractiveIndex in BottomParameter; the reader's decimal cast makes the
        /// attribute required.
        /// </summary>
        public decimal CoverGlassRefractiveIndex
        {
            get { return coverGlassRefractiveIndex; }
            set { coverGlassRefractiveIndex = value; }
        }

        /// <summary>
        /// Written as Offset in BottomParameter and required on read; it is the fallback for
        /// AFCorrectedBottomOffset_mm, which Dish uses in OffsetFromObservOrigin_mm.
        /// </summary>
        public decimal BottomOffset_mm
        {
            get { return bottomOffset_mm; }
            set { bottomOffset_mm = value; }
        }
        
        /// <summary>
        /// Only the full XML carries this value; a file that lacks it leaves the default 1.3 in
        /// place.
        /// </summary>
        public decimal MediumRefractiveIndex
        {
            get { return mediumRefractiveIndex; }
            set { mediumRefractiveIndex = value; }
        }

        /// <summary>
        /// Serialized only through the AutoFocus element, where null is written as
        /// IsExecAFAtSelected=false together with IsBottomDetect=false.
        /// </summary>
        public bool? IsBottomDetect
        {
            get { return isBottomDetect; }
            set { isBottomDetect = value; }
        }


        //Fileをdeserializeした時のFile Fullname
        private string readPath;
        /// <summary>
        /// Load sets this after a successful read; Equals needs it non-empty and identical on both
        /// sides, and Save does not change it.
        /// </summary>
        [XmlIgnore]
        public string ReadPath
        {
            get { return readPath; }
            set
            {
                readPath = value;
                // Every assignment recomputes the content hash, including assignments of the same
                // path.
                UpdateDataHash();
            }
        }

        //XML全体から計算されるHash値．使用形式としては，内容のチェックで，変更前後でHash値の比較を行い，内容に変化があるかどうかをチェックする
        protected int xmlDataHash;
        /// <summary>
        /// Reads the field that only UpdateDataHash assigns; before the first ReadPath assignment
        /// it holds the default int value 0.
        /// </summary>
        [XmlIgnore]
        public int XMLDataHash { get { return this.xmlDataHash; } }

        /// <summary>
        /// Defaults to Both and is not part of either XML form.
        /// </summary>
        [XmlIgnore]
        public ETargetFolder TargetFolder { get; set; } = ETargetFolder.Both;


        // Laser 専用の追加プロパティ
        protected decimal afCrrectedCoverGlassThickness_mm = 0;
        protected decimal afCrrectedBottomOffset_mm = 0;
        /// <summary>
        /// Not written to XML; a positive value here is what IsBottomOffsetMeasured reports as a
        /// measured offset.
        /// </summary>
        private decimal afObservOrigin_mm = 0; // 使われてなかったプロパティを、レーザフォーカス観察原点オフセットに使用。


        // AF補正済みの、カバーガラス厚み[mm]
        [XmlIgnore]
        public virtual decimal AFCorrectedCoverGlassThickness_mm
        {
            // Zero means the value has not been corrected, so the configured cover-glass thickness
            // is returned; a corrected value of exactly 0 cannot be stored.
            get { return (afCrrectedCoverGlassThickness_mm != 0) ? afCrrectedCoverGlassThickness_mm : CoverGlassThickness_mm; }
            // The raw value is stored as given, so assigning 0 returns the getter to the
            // configured thickness.
            set { afCrrectedCoverGlassThickness_mm = value; }
        }

        // AF補正済みの、底面のオフセット[mm]
        [XmlIgnore]
        public virtual decimal AFCorrectedBottomOffset_mm
        {
            // Zero means the value has not been corrected and falls back to BottomOffset_mm, for
            // example 0.6 for the MatTek dishes.
            get { return (afCrrectedBottomOffset_mm != 0) ? afCrrectedBottomOffset_mm : BottomOffset_mm; }
            // As with the thickness, assigning 0 restores the fallback to BottomOffset_mm.
            set { afCrrectedBottomOffset_mm = value; }
        }

        // BottomOffsetを自動で取得できているか
        [XmlIgnore]
        public Boolean IsBottomOffsetMeasured { get { return (AFObservOrigin_mm > 0); } }

        // カバーガラス底を上から2回目に検出したレーザ高さ
        // 測定容器ID帳票の過去のデータ参照のために、元データ保持目的で残っている
        [XmlIgnore]
        public decimal AFObservOrigin_mm
        {
            // Zero or a negative value makes IsBottomOffsetMeasured false; for example 0.55 gives
            // true and 0 gives false.
            get { return afObservOrigin_mm; }
            set { afObservOrigin_mm = value; }
        }

        // xml書き換え前のLegacyHash値のリスト(型名を含めて置換するとその値は変わるので記録しておく。それも候補としてXmlDataHashを判定する)
        private List<string> legacyHashList = null;
        /// <summary>
        /// Null by default and replaced only when a file has a LegacyHashList element; a non-null
        /// list is written in full mode and copied element by element on Clone.
        /// </summary>
        public List<string> LegacyHashList
        {
            get { return legacyHashList; }
            set { legacyHashList = value; }
        }

        /// <summary>
        /// In this class the getter always returns false and the setter discards the value; Dish
        /// does not override it, so a Dish always reports false.
        /// </summary>
        public virtual bool DoStageCenterCorrection
        {
            get { return false; }
            set { }
        }

        [XmlIgnore]
        public LaserAFDetectType LaserAFDetectType
        {
            get
            {
                // null maps to Nothing, true maps to Bottom, and false maps to Default; the setter
                // maps back the same way, and any other value becomes false.
                return
                    IsBottomDetect.HasValue
                    ? (IsBottomDetect.Value ? LaserAFDetectType.Bottom : LaserAFDetectType.Default)
                    : LaserAFDetectType.Nothing;
            }
            set
            {
                if (value == LaserAFDetectType.Bottom)
                    IsBottomDetect = true;
                else
                if (value == LaserAFDetectType.Nothing)
                    IsBottomDetect = null;
                else
                    IsBottomDetect = false;
            }
        }

        // 取得した補正項目をクリア
        public void ClearAFCorrectedItems()
        {
            // Setting both corrected values to 0 makes the getters fall back to the configured
            // values again.
            AFCorrectedBottomOffset_mm = 0;
            AFCorrectedCoverGlassThickness_mm = 0;
            // Resetting this to 0 also makes IsBottomOffsetMeasured false again.
            AFObservOrigin_mm = 0;
        }

        public override string ToString()
        {
            // Produces the type name, '#', the ID, then manufacturer and product ID separated by
            // ', '; for ID 1, manufacturer M and product P that is Dish#1, M, P, and null parts
            // become empty text.
            return (this.ContainerTypeName + "#" + this.ID_Number + ", " + this.Manufacturer + ", " + this.ProductID);
        }

        public override int GetHashCode()
        {
            // The hash uses ID_Number alone and throws if it is null, yet Equals also compares
            // ProductID and ReadPath; equal objects still share a hash because they have the same
            // ID.
            return this.ID_Number.GetHashCode();
        }

        /// <summary>
        /// ProductID of this instance must be non-null because Equals is invoked on it; a null
        /// ProductID on the other side only yields false.
        /// </summary>
        public virtual bool Equals(SampleContainer other)
        {
            // Two containers are equal only when both were loaded from the same non-empty path;
            // objects made in memory without a ReadPath are never equal, not even to themselves.
            return ((other != null)
                && this.ProductID.Equals(other.ProductID)
                && this.ID_Number == other.ID_Number
                && (this.ReadPath != null) && (this.ReadPath != "") && (this.ReadPath == other.ReadPath)
                   );
        }        


        public static SampleContainer Load(string path)
        {
            // Loads with the version updater enabled.
            return Load(path, true);
        }

        public static SampleContainer Load(string path, bool runUpdator)
        {
            // Only failures inside GetInstance become a null result; an exception thrown by
            // ICMSchemaUtil.Load itself leaves this method.
            var elm = ICMSchemaUtil.Load(path);

            SampleContainer result = GetInstance(elm);

            // 過去のバージョンのコンテナの更新
            if (runUpdator && result != null)
            {
                // The updater runs only on an instance that GetInstance could read.
                UpdateVersionLoadFile(result);
            }

            //結果が返ってきてから，Read Pathを記録
            if (result != null)
            {
                // Setting ReadPath also recomputes XMLDataHash, so the hash is taken only after
                // the version update has changed the values.
                result.ReadPath = path;
            }

            return result;
        }

        /// <summary>
        /// オーバーライドして、過去のRevision系統のデータを変換する処理を実装する。（LocalFileUtil.Load）
        /// </summary>
        protected virtual void UpdateVersionLoadFile()
        {
        }

        /// <summary>
        /// Calls the virtual instance method so the concrete type's override runs; Dish has none,
        /// so for a Dish the update does nothing.
        /// </summary>
        private static void UpdateVersionLoadFile(SampleContainer item)
        {
            item.UpdateVersionLoadFile();
        }

        /// <summary>
        /// For a root element named Dish the type name becomes the schema namespace plus '.Dish';
        /// Type.GetType with a name that is not assembly-qualified searches only the calling
        /// assembly and the core library, so concrete types must live beside this class.
        /// </summary>
        public static SampleContainer GetInstance(XElement element)
        {
            SampleContainer instance = null;
            try
            {
                // The XML root element's local name selects the concrete type in this namespace;
                // an unknown name makes Type.GetType return null and CreateInstance throw, and
                // that is caught below.
                instance = (SampleContainer)Activator.CreateInstance(Type.GetType(typeof(SampleContainer).Namespace + "." + element.Name.LocalName));
                // The call is virtual, so Dish reads the base values first and then its
                // DishParameter element.
                instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            }
            catch (Exception e)
            {
                // Any failure while creating the instance or reading its values is logged and
                // turns into a null result, so callers must check for null.
                Trace.WriteLine("SampleContainer load error:" + e.Message);

                instance = null;
            }

            return instance;
        }

        //Hash値の計算に関する内容は，ここに記述すること
        public virtual void UpdateDataHash()
        {
            // The hash covers only the reduced element from GetHashInformationElement, so
            // StructVersion, IsValid, FileInformation, MediumRefractiveIndex and LegacyHashList
            // never change it.
            this.xmlDataHash = StringUtil.GetHashCode(this.GetHashInformationElement().ToString());
        }

        /// <summary>
        /// Output order is fixed: attributes, then Product, BottomParameter and AutoFocus, then the
        /// full-mode extras, and subclasses append after that; since the hash comes from the
        /// element string, reordering these lines changes every hash.
        /// </summary>
        protected virtual void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            // With isFullSetMode false, the element is built only for the content hash; file and
            // version metadata are left out so that resaving a file does not change the hash.
            if (isFullSetMode)
                element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

            // ID and IsOriginalData are written in both modes, so they take part in the hash.
            element.SetAttributeValue(ns + "ID", this.ID_Number);
            element.SetAttributeValue(ns + "IsOriginalData", this.IsOriginalData);

            if (isFullSetMode)
            {
                element.SetAttributeValue(ns + "IsValid", this.IsValid);
                // FileInformation is serialized under the element name FileInformation, matching
                // the name the reader looks up.
                element.Add(this.FileInformation.GetElement("FileInformation"));
            }

            // These three child elements are added in both modes, so product, bottom and AF
            // settings all affect the hash.
            element.Add(this.GetEelementProduct());
            element.Add(this.GetEelementBottomParameter());
            element.Add(this.GetEelementAutoFocusParameterForSampleContainer());

            // V.2.0.2 MediumRefractiveIndex 追加
            // XmlDataHash算出用の場合は、加工された文字列になるため、間違った値になる。
            // この追加で ContentHash値が変わるので、LegacyHashListに追加する。
            if (isFullSetMode)
                element.Add(new XElement(ns + "MediumRefractiveIndex", MediumRefractiveIndex));

            // The list is written only when it is non-null; an empty list still writes an empty
            // element.
            if (isFullSetMode && LegacyHashList != null)
            {
                element.Add(GetElementLegacyHashList());
            }
        }



        protected virtual void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // An explicit string cast of a missing attribute yields null, so absent StructVersion
            // or ID leave those properties null instead of throwing.
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            ID_Number = (string)element.Attribute(ns + "ID");
            // IsOriginalData is required; an explicit bool cast of a missing attribute throws.
            IsOriginalData = (bool)element.Attribute(ns + "IsOriginalData");

            XAttribute isValid = element.Attribute(ns + "IsValid");
            // Files without IsValid keep the default value true.
            if (isValid != null)
                IsValid = (bool)isValid;

            // The FileInformation element is passed on even when absent; what happens then depends
            // on FileInformation.GetInstance.
            FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));

            // Product and BottomParameter are required, because their element is passed on without
            // a null check.
            SetValuesFromXElementProduct(element.Element(ns + Product_Element_Name), ns);

            SetValuesFromXElementBottom(element.Element(ns + BottomParameter_Element_Name), ns);

            // May receive null when the AutoFocus element is missing; the callee handles that
            // case.
            SetValuesFromXElementAutoFocusParamterForSampleContainer(element.Element(ns + AutoFocusParameterForSampleContainer_Element_Name), ns);

            var x = element.Element(ns + "MediumRefractiveIndex");
            // A file without MediumRefractiveIndex keeps the default value.
            if (x != null)
                MediumRefractiveIndex = (decimal)x;

            // The existing list is replaced only when the element is present; otherwise the
            // current list, null for a fresh instance, is kept.
            XElement legacyHashElm = element.Element(ns + LegacyHashList_Element_Name);
            if (legacyHashElm != null)
            {
                LegacyHashList = GetLegacyHashList(legacyHashElm);
            }
        }

        // Product
        public const string Product_Element_Name = "Product";
        /// <summary>
        /// XElement.SetAttributeValue with a null value writes no attribute, so a null ProductID or
        /// Manufacturer is omitted and reads back as null.
        /// </summary>
        private XElement GetEelementProduct()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Product_Element_Name);
            element.SetAttributeValue(ns + "ProductID", this.ProductID);
            element.SetAttributeValue(ns + "Manufacturer", this.Manufacturer);
            return element;
        }
        private void SetValuesFromXElementProduct(XElement element, XNamespace ns)
        {
            // Missing attributes become null through the string casts, without an error.
            ProductID = (string)element.Attribute(ns + "ProductID");
            Manufacturer = (string)element.Attribute(ns + "Manufacturer");
        }

        // Bottom
        public const string BottomParameter_Element_Name = "BottomParameter";
        /// <summary>
        /// Material is written through the enum's text form, which is the member name that
        /// Enum.Parse in the reader expects.
        /// </summary>
        private XElement GetEelementBottomParameter()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + BottomParameter_Element_Name);
            element.SetAttributeValue(ns + "Offset", this.BottomOffset_mm);
            element.SetAttributeValue(ns + "Thickness", this.CoverGlassThickness_mm);
            if (CoverGlassThicknessMin_mm != null)
                element.SetAttributeValue(ns + "MinThickness", this.CoverGlassThicknessMin_mm);
            element.SetAttributeValue(ns + "Material", this.CoverGlassMaterial);
            element.SetAttributeValue(ns + "RefractiveIndex", this.CoverGlassRefractiveIndex);
            return element;
        }
        private void SetValuesFromXElementBottom(XElement element, XNamespace ns)
        {
            // Decimal casts of a missing attribute throw, so Offset, Thickness and RefractiveIndex
            // are required, while MinThickness is optional.
            BottomOffset_mm = (decimal)element.Attribute(ns + "Offset");
            CoverGlassThickness_mm = (decimal)element.Attribute(ns + "Thickness");
            var value = element.Attribute(ns + "MinThickness");
            if (value != null)
                CoverGlassThicknessMin_mm = (decimal)value;
            // Enum.Parse is case-sensitive and throws on a name that is not a MaterialType member.
            CoverGlassMaterial = (MaterialType)Enum.Parse(typeof(MaterialType), element.Attribute(ns + "Material").Value);
            CoverGlassRefractiveIndex = (decimal)element.Attribute(ns + "RefractiveIndex");
        }

        // AutoFocus
        public const string AutoFocusParameterForSampleContainer_Element_Name = "AutoFocusParameterForSampleContainer";

        /// <summary>
        /// Always adds the AutoFocus element in both modes, so the bottom-detect state is part of
        /// the hash.
        /// </summary>
        private XElement GetEelementAutoFocusParameterForSampleContainer()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + AutoFocusParameterForSampleContainer_Element_Name);

            // A false IsBottomDetect writes only IsBottomDetect=false, while null writes
            // IsExecAFAtSelected=false as well, so the reader below can tell the two states apart.
            if (IsBottomDetect != null)
            {
                element.SetAttributeValue(ns + "IsBottomDetect", IsBottomDetect);
            }
            else
            {
                element.SetAttributeValue(ns + "IsExecAFAtSelected", false);
                element.SetAttributeValue(ns + "IsBottomDetect", false);
            }

            return element;
        }

        private void SetValuesFromXElementAutoFocusParamterForSampleContainer(XElement element, XNamespace ns)
        {
            // If the AutoFocus element is missing, IsBottomDetect keeps its current value, which
            // is false for a new instance.
            if (element != null)
            {
                // The nullable cast gives null when the attribute is absent, which the check below
                // treats the same as true.
                bool? isExecAFAtSelected = (bool?)element.Attribute(ns + "IsExecAFAtSelected");

                // 過去のBottomDetectで、isExecAF==falseは、BottomDetectを実行しないことだったが、V.1.2.2.3からはAFの実行になった。
                if (!isExecAFAtSelected.HasValue || isExecAFAtSelected.Value == true)
                {
                    // IsBottomDetect is required whenever IsExecAFAtSelected is absent or true.
                    IsBottomDetect = (bool)element.Attribute(ns + "IsBottomDetect");
                }
                else
                {
                    // For example, IsExecAFAtSelected=false with IsBottomDetect=false in the file
                    // yields null here, which is exactly what the writer produces for a null
                    // IsBottomDetect.
                    IsBottomDetect = null;
                }
            }
        }



        /// <summary>
        /// Call it on the original with the fresh clone as the argument: it reads this list and
        /// assigns a new one to the clone, and a null list leaves the clone's shared null in place.
        /// </summary>
        protected void SetValuesFromCloneObject(SampleContainer clone)
        {
            // MemberwiseClone shares the list, so it is copied here to keep changes in the clone
            // from reaching the original; the FileInformation reference stays shared.
            if (LegacyHashList != null)
            {
                clone.LegacyHashList = new List<string>();

                foreach (string hash in LegacyHashList)
                    clone.LegacyHashList.Add(hash);
            }
        }

        /// <summary>
        /// The writer uses both names, but the reader ignores child element names and takes every
        /// child as an item.
        /// </summary>
        public const string LegacyHashList_Element_Name = "LegacyHashList";  // Don't change.
        public const string LegacyHashListItem_Element_Name = "Item";

        /// <summary>
        /// Items are written in list order; a null entry becomes an empty element and reads back as
        /// an empty string.
        /// </summary>
        private XElement GetElementLegacyHashList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + LegacyHashList_Element_Name);

            // Relies on the caller having checked LegacyHashList for null, as SetValuesToXElement
            // does.
            for (int i = 0; i < LegacyHashList.Count; i++)
            {
                element.Add(new XElement(ICMSchemaUtil.NS + LegacyHashListItem_Element_Name, LegacyHashList[i]));
            }

            return element;
        }

        /// <summary>
        /// Returns an empty list for an element with no children, never null.
        /// </summary>
        private static List<string> GetLegacyHashList(XElement element)
        {
            List<string> resultList = new List<string>();

            // Every child element counts as an item whatever its name, and items are kept in
            // document order.
            foreach(XElement elm in element.Elements())
            {
                resultList.Add(elm.Value);
            }

            return resultList;
        }
    }


    //diskjig評価時に使用する容器を追加
    public class Dish : SampleContainer
    {
        /// <summary>
        /// Matches the Dish entry in CurrentVersionDic and is used for FileInformation.Version in
        /// the default factories.
        /// </summary>
        public const string Current_Version = "1.0";
        public const string Struct_Version = Current_Version;

        // 要素の型名
        public  const string Element_Name = "Dish";
        /// <summary>
        /// Name of the child element that holds the dish-only attributes, written after all base
        /// content.
        /// </summary>
        public  const string Parameter_Element_Name = "DishParameter";
        public  const string File_Name_Prefix = "Dish";

        /// <summary>
        /// Both diameters are written in both modes and are required on read through decimal casts.
        /// </summary>
        private decimal outerDiameter_mm;
        private decimal observableCircleDiameter_mm;

        // リングタイプに関する情報を持つようにした
        // （システム準備の試料容器登録時に選択して保存する）
        private string ringType;

        /// <summary>
        /// Gives a dish built in memory a struct version; a loaded dish then takes the value from
        /// its file instead.
        /// </summary>
        public Dish()
        {
            StructVersion = Struct_Version;
        }

        public decimal OuterDiameter_mm
        {
            get { return outerDiameter_mm; }
            set { outerDiameter_mm = value; }
        }

        public decimal ObservableCircleDiameter_mm
        {
            get { return observableCircleDiameter_mm; }
            set { observableCircleDiameter_mm = value; }
        }

        public string RingType
        {
            get { return ringType; }
            set { ringType = value; }
        }

        [XmlIgnore]
        public override string ContainerTypeName { get { return Element_Name; } }

        [XmlIgnore]
        public override ESampleContainerType ContainerType { get { return ESampleContainerType.Dish; } }

        //観察原点からのオフセット
        [XmlIgnore]
        public override decimal OffsetFromObservOrigin_mm 
        { 
            get {
                // With GeneralDishesBottomOffset_mm at 0 this is the corrected bottom offset
                // itself, for example 0.6 - 0.0 = 0.6 for P35G-0-14-C when it has not been
                // corrected.
                return AFCorrectedBottomOffset_mm - GeneralDishesBottomOffset_mm;
            }
        }

        /// <summary>
        /// Returns the configured thickness, not AFCorrectedCoverGlassThickness_mm, so AF
        /// correction does not change this value.
        /// </summary>
        [XmlIgnore]
        public override decimal SampleThickness_mm { get { return CoverGlassThickness_mm; } }
        [XmlIgnore]
        public override bool IsAF2ndPeekDetectable { get { return true; } }






        /// <summary>
        /// Call this after changing Manufacturer or ProductID, because those setters do not rename
        /// the file; it does nothing while FileInformation is null.
        /// </summary>
        public override void UpdateFilename()
        {
            if (FileInformation != null)
            {
                // The name uses the same Prefix_Manufacturer_ProductID pattern as the defaults
                // below, for example Dish_IWAKI_3911-035.
                FileInformation.Name = File_Name_Prefix + "_" + this.Manufacturer + "_" + this.ProductID;
            }
        }

        /// <summary>
        /// For manufacturer M and product P this returns 'M P'.
        /// </summary>
        public override string ToInformation()
        {
            return ( Manufacturer + " " + ProductID );
        }

        public override string ToString()
        {
            // Adds the observable diameter to the base format; decimal keeps its scale, so 14.0M
            // prints as 14.0 with the current culture's separator.
            return (this.ContainerTypeName + "#" + this.ID_Number + ", " + this.Manufacturer + ", " + this.ProductID + " φ" + this.ObservableCircleDiameter_mm.ToString());
        }
         
        /// <summary>
        /// Returns null only if GetInstance does, and as written GetInstance always returns an
        /// instance or throws.
        /// </summary>
        public  static Dish Load(string path)
        {
            var element = ICMSchemaUtil.Load(path);
            // Unlike SampleContainer.Load, this neither checks the root name nor runs the version
            // updater, and read errors are not caught and propagate to the caller.
            Dish result = GetInstance(element);
            if (result != null)
            {
                result.ReadPath = path;
            }

            return result;
        }

        /// <summary>
        /// Writes the full element; it does not set ReadPath, so XMLDataHash is not recomputed on
        /// save.
        /// </summary>
        public override void Save(string path)
        {
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// Creates a new Dish and fills it through the virtual reader; called as Dish.GetInstance
        /// it hides the base static method of the same name.
        /// </summary>
        public static Dish GetInstance(XElement element)
        {
            Dish instance = new Dish();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// The root name Dish is what SampleContainer.GetInstance later uses to choose this type.
        /// </summary>
        public override XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + Element_Name);
            SetValuesToXElement(result, ns, true);

            return result;
        }
        public override XElement GetHashInformationElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + Element_Name);
            // The root name is part of the hashed string, so the same values under a different
            // root name hash differently.
            SetValuesToXElement(result, ns, false);

            //Hash値のInputとして，明示的に使用するNamespaceを指定
            result.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);

            return result;
        }

        /// <summary>
        /// The base content is written first, so DishParameter always follows the base elements,
        /// and it is added in both modes, so diameters and RingType affect the hash.
        /// </summary>
        protected override void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            base.SetValuesToXElement(element, ns, isFullSetMode);

            XElement parameterElement = new XElement(ns + Parameter_Element_Name);
            parameterElement.SetAttributeValue(ns + "OuterDiameter", this.OuterDiameter_mm);
            parameterElement.SetAttributeValue(ns + "ObservableCircleDiameter", this.ObservableCircleDiameter_mm);

            // FA向けローンチ時には、この要素がなかったため。製品版公開前にRingType追加
            if (RingType != null)
            {
                // A null RingType writes no attribute, and the reader then resets RingType to
                // null, so null survives a round trip.
                parameterElement.SetAttributeValue(ns + "RingType", this.RingType);
            }

            element.Add(parameterElement);
        }

        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The base reader runs first and fails on the same required base attributes before
            // DishParameter is examined.
            base.SetValuesFromXElement(element, ns);
            
            // DishParameter is required: if it is missing, the following Attribute call is made on
            // null and throws.
            XElement parameterElement = element.Element(ns + Parameter_Element_Name);
            this.OuterDiameter_mm = (decimal)parameterElement.Attribute(ns + "OuterDiameter");
            this.ObservableCircleDiameter_mm = (decimal)parameterElement.Attribute(ns + "ObservableCircleDiameter");

            // FA向けローンチ時には、この要素がなかったため。製品版公開前にRingType追加
            XAttribute ringTypeAttr = parameterElement.Attribute(ns + "RingType");
            if (ringTypeAttr != null)
            {
                RingType = (string)ringTypeAttr;
            }
            else
            {
                // A missing attribute resets RingType to null, so an instance that is reused does
                // not keep the previous value.
                RingType = null;
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field, including ReadPath and the AF-corrected values, so a
        /// clone is equal to its source under Equals whenever the source has a ReadPath.
        /// </summary>
        public override object Clone()
        {
            Dish clone = (Dish)this.MemberwiseClone();

            SetValuesFromCloneObject(clone);

            return clone;
        }



        // Default Setting.

        public static decimal GeneralDishesBottomOffset_mm = 0.0M;

        /// <summary>
        /// Each factory builds an original record with a fixed ID; the ID is also part of equality
        /// and of the hash code.
        /// </summary>
        public static Dish GenDefault_P35G_0_14_C()
        {
            string man = "MatTek";
            string pid = "P35G-0-14-C";
            string id = "1";

            // The constructor already sets StructVersion to the current version, so the assignment
            // below writes the same 1.0 again.
            Dish dish = new Dish();

            dish.StructVersion = "1.0";

            dish.ID_Number = id;
            dish.IsOriginalData = true;

            dish.FileInformation = new FileInformation();
            dish.FileInformation.Name = Dish.File_Name_Prefix + "_" + man + "_" + pid;
            dish.FileInformation.Version = Dish.Current_Version;
            // The creation time is the moment of the call, so two calls give different
            // FileInformation; because FileInformation is left out of reduced mode, their content
            // hashes still match.
            dish.FileInformation.CreateTime = DateTimeOffset.Now;
            dish.FileInformation.CreateUser = "Welbetor";

            dish.Manufacturer = man;
            dish.ProductID = pid;
            dish.OuterDiameter_mm = 35.0M;
            dish.ObservableCircleDiameter_mm = 14.0M;
            dish.BottomOffset_mm = 0.6M;
            dish.CoverGlassMaterial = MaterialType.Glass;
            dish.CoverGlassRefractiveIndex = RefractiveIndexes.Glass;
            dish.CoverGlassThickness_mm = 0.13M;

            // The ring type is stored as an attribute on DishParameter and read back as written.
            dish.RingType = "M3838PF";

            return dish;
        }

        /// <summary>
        /// Uses ID 0, distinct from every other factory in this class.
        /// </summary>
        public static Dish GenDefault_P35G_0_10_C()
        {
            string man = "MatTek";
            string pid = "P35G-0-10-C";
            string id = "0";

            Dish dish = new Dish();

            dish.StructVersion = "1.0";

            dish.ID_Number = id;
            dish.IsOriginalData = true;

            dish.FileInformation = new FileInformation();
            dish.FileInformation.Name = Dish.File_Name_Prefix + "_" + man + "_" + pid;
            dish.FileInformation.Version = Dish.Current_Version;
            dish.FileInformation.CreateTime = DateTimeOffset.Now;
            dish.FileInformation.CreateUser = "Welbetor";

            dish.Manufacturer = man;
            dish.ProductID = pid;
            dish.OuterDiameter_mm = 35.0M;
            dish.ObservableCircleDiameter_mm = 10.0M;
            dish.BottomOffset_mm = 0.6M;
            dish.CoverGlassMaterial = MaterialType.Glass;
            dish.CoverGlassRefractiveIndex = RefractiveIndexes.Glass;
            dish.CoverGlassThickness_mm = 0.13M;

            dish.RingType = "M3838PF";

            return dish;
        }

        /// <summary>
        /// A bottom offset of 0.45 gives OffsetFromObservOrigin_mm 0.45 - 0.0 = 0.45 until an
        /// AF-corrected offset is set.
        /// </summary>
        public static Dish GenDefault_3911_035()
        {
            string man = "IWAKI";
            string pid = "3911-035";
            string id = "2";

            Dish dish = new Dish();

            dish.StructVersion = "1.0";

            dish.ID_Number = id;
            dish.IsOriginalData = true;

            dish.FileInformation = new FileInformation();
            dish.FileInformation.Name = Dish.File_Name_Prefix + "_" + man + "_" + pid;
            dish.FileInformation.Version = Dish.Current_Version;
            dish.FileInformation.CreateTime = DateTimeOffset.Now;
            dish.FileInformation.CreateUser = "Welbetor";

            dish.Manufacturer = man;
            dish.ProductID = pid;
            dish.OuterDiameter_mm = 35.0M;
            dish.ObservableCircleDiameter_mm = 12.0M;
            dish.BottomOffset_mm = 0.45M;
            dish.CoverGlassMaterial = MaterialType.Glass;
            dish.CoverGlassRefractiveIndex = RefractiveIndexes.Glass;
            dish.CoverGlassThickness_mm = 0.15M;

            dish.RingType = "M3838NW";

            return dish;
        }

        /// <summary>
        /// Same diameters and offset as the ID 1 default, but with a thinner cover glass of 0.12.
        /// </summary>
        public static Dish GenDefault_D110300()
        {
            string man = "Matsunami";
            string pid = "D110300";
            string id = "4";

            Dish dish = new Dish();

            dish.StructVersion = "1.0";

            dish.ID_Number = id;
            dish.IsOriginalData = true;

            dish.FileInformation = new FileInformation();
            dish.FileInformation.Name = Dish.File_Name_Prefix + "_" + man + "_" + pid;
            dish.FileInformation.Version = Dish.Current_Version;
            dish.FileInformation.CreateTime = DateTimeOffset.Now;
            dish.FileInformation.CreateUser = "Welbetor";

            dish.Manufacturer = man;
            dish.ProductID = pid;
            dish.OuterDiameter_mm = 35.0M;
            dish.ObservableCircleDiameter_mm = 14.0M;
            dish.BottomOffset_mm = 0.6M;
            dish.CoverGlassMaterial = MaterialType.Glass;
            dish.CoverGlassRefractiveIndex = RefractiveIndexes.Glass;
            dish.CoverGlassThickness_mm = 0.12M;

            dish.RingType = "M3838PF";

            return dish;
        }

        /// <summary>
        /// Largest bottom offset reduction among these defaults: 0.4, with a 20 mm observable
        /// circle.
        /// </summary>
        public static Dish GenDefault_627860()
        {
            string man = "Greiner";
            string pid = "627860";
            string id = "5";

            Dish dish = new Dish();

            dish.StructVersion = "1.0";

            dish.ID_Number = id;
            dish.IsOriginalData = true;

            dish.FileInformation = new FileInformation();
            dish.FileInformation.Name = Dish.File_Name_Prefix + "_" + man + "_" + pid;
            dish.FileInformation.Version = Dish.Current_Version;
            dish.FileInformation.CreateTime = DateTimeOffset.Now;
            dish.FileInformation.CreateUser = "Welbetor";

            dish.Manufacturer = man;
            dish.ProductID = pid;
            dish.OuterDiameter_mm = 35.0M;
            dish.ObservableCircleDiameter_mm = 20.0M;
            dish.BottomOffset_mm = 0.4M;
            dish.CoverGlassMaterial = MaterialType.Glass;
            dish.CoverGlassRefractiveIndex = RefractiveIndexes.Glass;
            dish.CoverGlassThickness_mm = 0.13M;

            dish.RingType = "M3840TN";

            return dish;
        }

        /// <summary>
        /// Sets a 0.70 bottom offset and a 0.17 cover glass, the thickest among the non-jig
        /// defaults.
        /// </summary>
        public static Dish GenDefault_81158()
        {
            string man = "ibidi";
            string pid = "81158";
            // This factory uses ID 1, the same as P35G-0-14-C, so the two dishes have equal hash
            // codes.
            string id = "1";

            Dish dish = new Dish();

            dish.StructVersion = "1.0";

            dish.ID_Number = id;
            dish.IsOriginalData = true;

            dish.FileInformation = new FileInformation();
            dish.FileInformation.Name = Dish.File_Name_Prefix + "_" + man + "_" + pid;
            dish.FileInformation.Version = Dish.Current_Version;
            dish.FileInformation.CreateTime = DateTimeOffset.Now;
            dish.FileInformation.CreateUser = "Welbetor";

            dish.Manufacturer = man;
            dish.ProductID = pid;
            dish.OuterDiameter_mm = 35.0M;
            dish.ObservableCircleDiameter_mm = 21.0M;
            dish.BottomOffset_mm = 0.70M;
            dish.CoverGlassMaterial = MaterialType.Glass;
            dish.CoverGlassRefractiveIndex = RefractiveIndexes.Glass;

            dish.CoverGlassThickness_mm = 0.17M;
            dish.RingType = "M3850GK";

            return dish;
        }

        /// <summary>
        /// Uses ID 7, with a 0.48 bottom offset and a 0.15 cover glass.
        /// </summary>
        public static Dish GenDefault_351008()
        {
            string man = "BD";
            string pid = "351008";
            string id = "7";

            Dish dish = new Dish();

            dish.StructVersion = "1.0";

            dish.ID_Number = id;
            dish.IsOriginalData = true;

            dish.FileInformation = new FileInformation();
            dish.FileInformation.Name = Dish.File_Name_Prefix + "_" + man + "_" + pid;
            dish.FileInformation.Version = Dish.Current_Version;
            dish.FileInformation.CreateTime = DateTimeOffset.Now;
            dish.FileInformation.CreateUser = "Welbetor";

            dish.Manufacturer = man;
            dish.ProductID = pid;
            dish.OuterDiameter_mm = 35.0M;
            dish.ObservableCircleDiameter_mm = 20.0M;
            dish.BottomOffset_mm = 0.48M;
            dish.CoverGlassMaterial = MaterialType.Glass;
            dish.CoverGlassRefractiveIndex = RefractiveIndexes.Glass;
            dish.CoverGlassThickness_mm = 0.15M;

            dish.RingType = "M3850FG";

            return dish;
        }

        // JigはCV1000装置向けに種類を追加 
        // 2018.9.28 commit: v.0.0.0.23 のとき
        public static Dish GenDefault_JIG()
        {
            string man = "Welbetor";
            // The file name becomes the prefix, the manufacturer and JIG joined by underscores.
            string pid = JigProductID;
            string id = "100";

            Dish dish = new Dish();

            dish.StructVersion = "1.0";

            dish.ID_Number = id;
            dish.IsOriginalData = true;

            dish.FileInformation = new FileInformation();
            dish.FileInformation.Name = Dish.File_Name_Prefix + "_" + man + "_" + pid;
            dish.FileInformation.Version = Dish.Current_Version;
            dish.FileInformation.CreateTime = DateTimeOffset.Now;
            dish.FileInformation.CreateUser = "Welbetor";

            dish.Manufacturer = man;
            dish.ProductID = pid;
            dish.OuterDiameter_mm = 26.0M;
            dish.ObservableCircleDiameter_mm = 15.0M;
            // With a zero bottom offset, AFCorrectedBottomOffset_mm and OffsetFromObservOrigin_mm
            // both stay 0 until a corrected value is set.
            dish.BottomOffset_mm = 0.0M;
            dish.CoverGlassMaterial = MaterialType.Glass;
            dish.CoverGlassRefractiveIndex = RefractiveIndexes.Glass;
            dish.CoverGlassThickness_mm = 0.17M;
            // IsBottomDetect is null, which makes the detection type Nothing and writes
            // IsExecAFAtSelected=false.
            dish.IsBottomDetect = null;

            return dish;
        }

        /// <summary>
        /// Differs from GenDefault_JIG in size and offset; it sets no RingType, so the attribute is
        /// omitted, and IsBottomDetect stays false, giving the Default detection type.
        /// </summary>
        public static Dish GenDefault_JIG_CV1000()
        {
            string man = "Welbetor";
            string pid = JigProductID;
            // Both jig variants share ID 100, ProductID and file name, so saving one overwrites
            // the other.
            string id = "100"; // IDは被ると上書きされるので、100番台で固定とする

            Dish dish = new Dish();

            dish.StructVersion = "1.0";

            dish.ID_Number = id;
            dish.IsOriginalData = true;

            dish.FileInformation = new FileInformation();
            dish.FileInformation.Name = Dish.File_Name_Prefix + "_" + man + "_" + pid;
            dish.FileInformation.Version = Dish.Current_Version;
            dish.FileInformation.CreateTime = DateTimeOffset.Now;
            dish.FileInformation.CreateUser = "Welbetor";

            dish.Manufacturer = man;
            dish.ProductID = pid;
            dish.OuterDiameter_mm = 30.0M;
            dish.ObservableCircleDiameter_mm = 20.0M;
            // A 0.5 offset gives OffsetFromObservOrigin_mm 0.5 while uncorrected, unlike the 0 of
            // the other jig record.
            dish.BottomOffset_mm = 0.5M;
            dish.CoverGlassMaterial = MaterialType.Glass;
            dish.CoverGlassRefractiveIndex = RefractiveIndexes.Glass;
            dish.CoverGlassThickness_mm = 0.17M;

            return dish;
        }


        /// <summary>
        /// Declared after the jig factories, but those read it only when they run, by which time
        /// the static initializer has set it.
        /// </summary>
        public static readonly string JigProductID = "JIG";
    }
}
