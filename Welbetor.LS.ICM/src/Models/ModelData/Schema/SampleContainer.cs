/*
 * Base for sample container types stored in XML files. Loading turns the file into an element and
 * picks the concrete class from the element's local name. The virtual reader then fills the
 * instance, the version upgrade hook optionally runs, and ReadPath is set, which hashes the
 * reduced hash-mode element. The shared writer emits full elements for saving and reduced ones for
 * hashing. Autofocus-corrected values are kept apart from the nominal ones, with zero meaning
 * none, and are not serialized.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// サンプル容器情報
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Dish))]
    [XmlInclude(typeof(Dish60mm))]
    [XmlInclude(typeof(PreparedSlide))]
    [XmlInclude(typeof(Microplate))]
    [XmlInclude(typeof(CoverGlassChamber))]
    public abstract class SampleContainer : ICloneable, IEquatable<SampleContainer>
    {
        /// <summary>
        /// バージョン情報
        /// </summary>
        public static Dictionary<Type, string> CurrentVersionDic = new Dictionary<Type, string>
        {
            { typeof(Dish),"1.0"},
            { typeof(Dish60mm),Dish60mm.Current_Version},
            { typeof(PreparedSlide),"1.0"},
            { typeof(Microplate),"2.0"},
            { typeof(CoverGlassChamber),"1.0"},
        };

        /// <summary>
        /// These names are shared by the writer and reader methods below, so changing one changes
        /// the saved format, and files written with the old name no longer match.
        /// </summary>
        public const string Product_Element_Name = "Product";
        public const string BottomParameter_Element_Name = "BottomParameter";
        public const string AutoFocusParameterForSampleContainer_Element_Name = "AutoFocusParameterForSampleContainer";
        public const string LegacyHashList_Element_Name = "LegacyHashList";
        public const string LegacyHashListItem_Element_Name = "Item";

        string structVersion;
        ///<summary>構造体バージョン</summary>
        public string StructVersion { set { structVersion = value; } get { return structVersion; } }

        /// <summary>
        /// Stays true when a file has no IsValid attribute.
        /// </summary>
        bool isValid = true;
        ///<summary>有効フラグ</summary>
        public bool IsValid { set { isValid = value; } get { return isValid; } }

        FileInformation fileInformation;
        ///<summary>ファイル情報</summary>
        public FileInformation FileInformation { set { fileInformation = value; } get { return fileInformation; } }

        string id;
        ///<summary>ID</summary>
        public string ID_Number { set { id = value; } get { return id; } }

        bool isOriginalData;
        ///<summary>オリジナルデータフラグ</summary>
        public bool IsOriginalData { set { isOriginalData = value; } get { return isOriginalData; } }

        string productID;
        ///<summary>製品ID</summary>
        public string ProductID { set { productID = value; } get { return productID; } }

        string manufacturer;
        ///<summary>メーカー名</summary>
        public string Manufacturer { set { manufacturer = value; } get { return manufacturer; } }

        decimal coverGlassThickness_mm;
        ///<summary>カバーガラス厚み [mm]</summary>
        public decimal CoverGlassThickness_mm { set { coverGlassThickness_mm = value; } get { return coverGlassThickness_mm; } }

        /// <summary>
        /// Null writes no MinThickness attribute; reading keeps the current value when the
        /// attribute is missing.
        /// </summary>
        decimal? coverGlassThicknessMin_mm;
        ///<summary>カバーガラス最小厚み [mm]</summary>
        public decimal? CoverGlassThicknessMin_mm { set { coverGlassThicknessMin_mm = value; } get { return coverGlassThicknessMin_mm; } }

        MaterialType coverGlassMaterial;
        ///<summary>カバーガラス素材</summary>
        public MaterialType CoverGlassMaterial { set { coverGlassMaterial = value; } get { return coverGlassMaterial; } }

        decimal coverGlassRefractiveIndex;
        ///<summary>カバーガラス屈折率</summary>
        public decimal CoverGlassRefractiveIndex { set { coverGlassRefractiveIndex = value; } get { return coverGlassRefractiveIndex; } }


        decimal bottomOffset_mm;
        ///<summary>カバーガラス底面～試料までの距離 [mm]</summary>
        public decimal BottomOffset_mm { set { bottomOffset_mm = value; } get { return bottomOffset_mm; } }

        /// <summary>
        /// This default is kept when a file has no MediumRefractiveIndex element.
        /// </summary>
        decimal mediumRefractiveIndex = 1.3M;
        ///<summary>培地屈折率</summary>
        public decimal MediumRefractiveIndex { set { mediumRefractiveIndex = value; } get { return mediumRefractiveIndex; } }

        bool isBottomDetect;
        ///<summary>カバーガラスの底面位置を検出するかのフラグ</summary>
        public bool IsBottomDetect { set { isBottomDetect = value; } get { return isBottomDetect; } }


        #region Property

        ///<summary>オブジェクトの容器タイプ名</summary>
        [XmlIgnore]
        public abstract string ContainerTypeName { get; }

        [XmlIgnore]
        public abstract ESampleContainerType ContainerType { get; }

        string readPath;
        ///<summary>読込元のパス</summary>
        [XmlIgnore]
        public string ReadPath
        {
            set
            {
                // Setting the path also recomputes xmlDataHash from GetHashInformationElement, so
                // the content must be filled in before the path is set. Load sets it last for this
                // reason.
                readPath = value;
                UpdateDataHash();
            }
            get
            {
                return readPath;
            }
        }

        /// <summary>
        /// Returns the last value computed by UpdateDataHash. It does not follow later edits until
        /// UpdateDataHash runs again.
        /// </summary>
        [XmlIgnore]
        public int XMLDataHash
        {
            get
            {
                return xmlDataHash;
            }
        }

        /// <summary>サンプルの厚み [mm]</summary>
        [XmlIgnore]
        public abstract decimal SampleThickness_mm { get; }

        /// <summary>観察原点から見たサンプルの上端までのオフセット</summary>
        [XmlIgnore]
        public abstract decimal OffsetFromObservOrigin_mm { get; }

        /// <summary>ターゲットのフォルダー</summary>
        ETargetFolder targetFolder = ETargetFolder.Absolute;
        [XmlIgnore]
        public ETargetFolder TargetFolder { set { targetFolder = value; } get { return targetFolder; } }

        /// <summary>ボトムオフセットが計測済みか</summary>
        [XmlIgnore]
        public bool IsBottomOffsetMeasured
        {
            // Zero, which is both the default and what ClearAFCorrectedItems sets, counts as not
            // measured, as does any negative value.
            get { return AFObservOrigin_mm > 0; }
        }
        #endregion 

        [XmlIgnore]
        public virtual decimal AFCrrectedCoverGlassThickness_mm
        {
            get
            {
                // Zero means no correction: for example, with no correction and a nominal 0.90 mm
                // this returns 0.90. A corrected value of exactly zero cannot be told apart from
                // no correction.
                return (afCrrectedCoverGlassThickness_mm != 0) ? afCrrectedCoverGlassThickness_mm : CoverGlassThickness_mm;
            }
            set
            {
                afCrrectedCoverGlassThickness_mm = value;
            }
        }

        [XmlIgnore]
        public virtual decimal AFCrrectedBottomOffset_mm
        {
            get
            {
                // Uses the same zero fallback as the thickness: with no correction and a nominal
                // 0.7 mm offset it returns 0.7.
                return (afCrrectedBottomOffset_mm != 0) ? afCrrectedBottomOffset_mm : BottomOffset_mm;
            }
            set
            {
                afCrrectedBottomOffset_mm = value;
            }
        }

        [XmlIgnore]
        public abstract bool IsAF2ndPeekDetectable { get; }

        /// <summary>
        /// Not written to XML; it lives only in memory and is reset by ClearAFCorrectedItems.
        /// </summary>
        [XmlIgnore]
        public decimal AFObservOrigin_mm { get; set; }

        /// <summary>プレート底~観察基準高さ オフセット</summary>
        [XmlIgnore]
        public decimal ObservOriginOffsetFromPlateBottom_mm
        {
            get
            {
                // For example, offset 0.7 and origin 0.2 give 0.5. With no measured origin (zero)
                // the result equals BottomOffset_mm.
                return BottomOffset_mm - AFObservOrigin_mm;
            }
        }

        /// <summary>ハッシュ値リスト(バージョンアップ前)</summary>
        public List<string> LegacyHashList { set; get; }

        /// <summary>
        /// Written only by UpdateDataHash.
        /// </summary>
        protected int xmlDataHash;

        /// <summary>
        /// Backing values for the corrected properties. Zero stands for no correction, and neither
        /// value is serialized.
        /// </summary>
        protected decimal afCrrectedCoverGlassThickness_mm;
        protected decimal afCrrectedBottomOffset_mm;

        /// <summary>
        /// Concrete subclasses need a public parameterless constructor, since GetInstance creates
        /// them with Activator.CreateInstance.
        /// </summary>
        protected SampleContainer()
        {

        }
        public abstract void Save(string path);

        public abstract XElement GetElement();

        public abstract XElement GetHashInformationElement();
        

        public abstract object Clone();

        /// <summary>AF補正値をクリアする</summary>
        public void ClearAFCorrectedItems()
        {
            // After this, the corrected getters fall back to the nominal values and
            // IsBottomOffsetMeasured is false.
            AFCrrectedBottomOffset_mm = 0;
            AFCrrectedCoverGlassThickness_mm = 0;
            AFObservOrigin_mm = 0;
        }

        #region object.Propertyのオーバーライド
        /// <summary>
        /// Uses only the ID, so every pair that Equals accepts shares a hash code. Containers with
        /// the same ID from different files collide here but stay unequal.
        /// </summary>
        public override int GetHashCode()
        {
            return ID_Number.GetHashCode();
        }

        /// <summary>
        /// Two containers are equal only when both come from the same non-empty ReadPath and have
        /// the same ProductID and ID. A container with no ReadPath never equals any container,
        /// including itself.
        /// </summary>
        public virtual bool Equals(SampleContainer other)
        {
            return other != null && ReadPath != null && ReadPath != "" && ReadPath == other.ReadPath
                && this.ProductID.Equals(other.ProductID) && this.ID_Number == other.ID_Number
                && ReadPath != null && ReadPath != "" && ReadPath == other.ReadPath;
        }

        #endregion

        /// <summary>
        /// Runs the version upgrade by default.
        /// </summary>
        public static SampleContainer Load(string path)
        {
            return Load(path, true);
        }

        /// <summary>
        /// The upgrade runs before ReadPath is set, so the hash computed by the ReadPath setter
        /// reflects the upgraded values. A null result from GetInstance is returned as it is.
        /// </summary>
        public static SampleContainer Load(string path,bool runUpdator)
        {
            var ns = ICMSchemaUtil.NS;
            var result = GetInstance(ICMSchemaUtil.Load(path));
            if (runUpdator && result != null)
            {
                UpdateVersionLoadFile(result);
            }
            if (result != null)
            {
                result.ReadPath = path;
            }
            return result;
        }

        /// <summary>
        /// 読み込んだファイルのバージョンを現行バージョンにアップデートする
        /// </summary>
        protected virtual void UpdateVersionLoadFile()
        {
        }

        /// <summary>
        /// Static bridge that lets the static Load call the protected instance hook.
        /// </summary>
        private static void UpdateVersionLoadFile(SampleContainer item)
        {
            item.UpdateVersionLoadFile();
        }

        /// <summary>
        /// The class is found by joining this namespace with the element's local name: an element
        /// named Dish60mm yields Welbetor.LS.ICM.Models.ModelData.Schema.Dish60mm. An unknown name
        /// makes Type.GetType return null, so Activator throws. That error, and any reader failure
        /// such as a missing required attribute, is written to Trace and turns into a null result.
        /// </summary>
        public static SampleContainer GetInstance(XElement element)
        {
            SampleContainer result = null;
            try
            {
                result = (SampleContainer)Activator.CreateInstance(
                    Type.GetType(typeof(SampleContainer).Namespace + "." + element.Name.LocalName));
                    // The reader is virtual, so the subclass reader runs for the created type.
                    result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            }
            catch (Exception e)
            {
                Trace.WriteLine("SampleContainer load error:" + e.Message);
                result = null;
            }
            return result;
        }

        /// <summary>データのハッシュ値を更新する</summary>
        public virtual void UpdateDataHash()
        {
            
            // Hashes the string form of the reduced element, so in the base writer only ID,
            // IsOriginalData and the product, bottom and autofocus parameters affect the result.
            xmlDataHash = StringUtil.GetHashCode(GetHashInformationElement().ToString());
        }

        /// <summary>
        /// Full mode adds StructVersion, IsValid, FileInformation, MediumRefractiveIndex and, when
        /// present, LegacyHashList, and needs FileInformation to be set. Hash mode writes only ID,
        /// IsOriginalData and the product, bottom and autofocus children. Children come in a fixed
        /// order: FileInformation, Product, BottomParameter, autofocus, MediumRefractiveIndex,
        /// LegacyHashList.
        /// </summary>
        protected virtual void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            if (isFullSetMode)
            {
                element.SetAttributeValue(ns + "StructVersion", StructVersion);
            }
            element.SetAttributeValue(ns + "ID", this.ID_Number);
            element.SetAttributeValue(ns + "IsOriginalData", this.IsOriginalData);
            if (isFullSetMode)
            {
                element.SetAttributeValue(ns + "IsValid", this.IsValid);

                element.Add(this.FileInformation.GetElement("FileInformation"));
            }
            element.Add(GetEelementProduct());
            element.Add(GetEelementBottomParameter());
            element.Add(GetEelementAutoFocusParameterForSampleContainer());
            if (isFullSetMode)
            {
                element.Add(new XElement(ns + "MediumRefractiveIndex", MediumRefractiveIndex));
            }
            if(isFullSetMode && LegacyHashList != null)
            {
                element.Add(GetElementLegacyHashList());
            }
        }
        protected virtual void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Required: ID, IsOriginalData, FileInformation, Product and BottomParameter; a
            // missing one throws. IsValid, MinThickness, autofocus, MediumRefractiveIndex and
            // legacy hashes are optional.
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            ID_Number = (string)element.Attribute(ns + "ID"); ;
            // The bool cast accepts the XML boolean forms true, false, 1 and 0.
            IsOriginalData = (bool)element.Attribute(ns + "IsOriginalData");
            var isValidAttribute = element.Attribute(ns + "IsValid");
            if (isValidAttribute != null)
            {
                IsValid = (bool)isValidAttribute;
            }
            // A new FileInformation object built from the child replaces any existing one.
            FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
            SetValuesFromXElementProduct(element.Element(ns + Product_Element_Name), ns);
            SetValuesFromXElementBottom(element.Element(ns + BottomParameter_Element_Name), ns);
            SetValuesFromXElementAutoFocusParamterForSampleContainer(element.Element(ns + AutoFocusParameterForSampleContainer_Element_Name), ns);
            // The nullable cast gives null for a missing element, so the current value, 1.3 on a
            // fresh instance, is kept.
            this.MediumRefractiveIndex = (decimal?)element.Element(ns + "MediumRefractiveIndex") ?? this.MediumRefractiveIndex;
            // This variable holds the LegacyHashList element; when it is absent, LegacyHashList
            // keeps its current value.
            var element_MediumRefractiveIndex = element.Element(ns + LegacyHashList_Element_Name);
            if (element_MediumRefractiveIndex != null)
            {
                LegacyHashList = GetLegacyHashList(element_MediumRefractiveIndex);
            }
        }
        private XElement GetEelementProduct()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Product_Element_Name);
            element.SetAttributeValue(ns + "ProductID", this.ProductID);
            element.SetAttributeValue(ns + "Manufacturer", this.Manufacturer);
            return element;
        }

        private void SetValuesFromXElementProduct(XElement element, XNamespace ns)
        {
            this.ProductID = (string)element.Attribute(ns + "ProductID");
            this.Manufacturer = (string)element.Attribute(ns + "Manufacturer");
        }


        /// <summary>
        /// Material is written as the enum member name, which the reader parses back with
        /// Enum.Parse.
        /// </summary>
        private XElement GetEelementBottomParameter()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + BottomParameter_Element_Name);
            element.SetAttributeValue(ns + "Offset", BottomOffset_mm);
            element.SetAttributeValue(ns + "Thickness", CoverGlassThickness_mm);
            if (CoverGlassThicknessMin_mm != null)
            {
                element.SetAttributeValue(ns + "MinThickness", CoverGlassThicknessMin_mm);
            }
            element.SetAttributeValue(ns + "Material", CoverGlassMaterial);
            element.SetAttributeValue(ns + "RefractiveIndex", CoverGlassRefractiveIndex);
            return element;
        }

        private XElement GetEelementAutoFocusParameterForSampleContainer()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + AutoFocusParameterForSampleContainer_Element_Name);
            element.SetAttributeValue(ns + "IsBottomDetect", IsBottomDetect);
            return element;
        }

        private void SetValuesFromXElementBottom(XElement element, XNamespace ns)
        {
            // Offset and Thickness use explicit decimal casts, so a missing attribute throws,
            // while MinThickness is optional.
            BottomOffset_mm = (decimal)element.Attribute(ns + "Offset");
            CoverGlassThickness_mm = (decimal)element.Attribute(ns + "Thickness");
            var coverGlassThicknessMin_mmAttr = element.Attribute(ns + "MinThickness");
            if (coverGlassThicknessMin_mmAttr != null)
            {
                CoverGlassThicknessMin_mm = (decimal)coverGlassThicknessMin_mmAttr;
            }
            // A name that is not a MaterialType member makes Enum.Parse throw, which GetInstance
            // turns into a null result.
            CoverGlassMaterial = (MaterialType)Enum.Parse(typeof(MaterialType), element.Attribute(ns + "Material").Value);
            CoverGlassRefractiveIndex = (decimal)element.Attribute(ns + "RefractiveIndex");
        }

        private void SetValuesFromXElementAutoFocusParamterForSampleContainer(XElement element, XNamespace ns)
        {
            // Files without this child leave IsBottomDetect unchanged, which is false on a fresh
            // instance.
            if (element != null)
            {
                IsBottomDetect = (bool)element.Attribute(ns + "IsBottomDetect");
            }
        }

        /// <summary>
        /// Gives the clone its own list holding the same strings, so adding to or removing from
        /// either list does not affect the other. A null list stays null in the clone through the
        /// memberwise copy.
        /// </summary>
        protected void SetValuesFromCloneObject(SampleContainer clone)
        {
            if (LegacyHashList != null)
            {
                clone.LegacyHashList = new List<string>();
                foreach (var legacyHash in LegacyHashList)
                {
                    clone.LegacyHashList.Add(legacyHash);
                }
            }
        }


        private XElement GetElementLegacyHashList()
        {
            XElement element = new XElement(ICMSchemaUtil.NS + LegacyHashList_Element_Name);
            // Each hash becomes an Item child, in list order.
            for (var i = 0; i < LegacyHashList.Count; i++)
            {
                element.Add(new XElement(ICMSchemaUtil.NS + LegacyHashListItem_Element_Name, LegacyHashList[i]));
            }
            return element;
        }

        private static List<string> GetLegacyHashList(XElement element)
        {
            var result = new List<string>();
            // Takes the text of every child whatever its name, keeping document order.
            foreach (var item in element.Elements())
            {
                result.Add(item.Value);
            }

            return result;
        }

    }
}
