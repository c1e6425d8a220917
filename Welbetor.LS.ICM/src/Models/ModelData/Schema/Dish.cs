/*
 * Models a dish as a sample container: its outer and observable-circle diameters plus an optional
 * ring-type string, on top of the SampleContainer base members. Load and GetInstance build a Dish
 * from XML through SetValuesFromXElement, and Save and GetElement write one through
 * SetValuesToXElement. Both overrides run the base first, then handle the DishParameter child. The
 * offset from the observation origin is the base's AF-corrected bottom offset minus the static
 * GeneralDishesBottomOffset_mm, which every Dish shares and PreparedSlide also reads: 0.6 minus
 * 0.0 gives 0.6, and setting the shared value to 0.5 makes it 0.1 for all dishes.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ディッシュを規定するクラス
    /// </summary>
    public class Dish : SampleContainer
    {
        #region プロパティ
        /// <summary> INIファイル格納バージョンが変わったら修正 </summary>
        public const string Struct_Version = "1.0";

        /// <summary> カレントバージョン </summary>
        public const string Current_Version = "1.0";

        /// <summary> XML内定義 </summary>
        public const String Element_Name = "Dish";

        /// <summary> XML内定義 </summary>
        public const String Parameter_Element_Name = "DishParameter";

        /// <summary> ファイル保存ファイル名Prefix定義 </summary>
        public const String File_Name_Prefix = "Dish";

        /// <summary> ディシュ共通の底面オフセット値(矯正後オフセットを実現するための目安の値) </summary>
        public static decimal GeneralDishesBottomOffset_mm = 0.0M;
        
        /// <summary> 外径直径 </summary>
        private decimal outerDiameter_mm = default(decimal);
        /// <summary>外径直径 </summary>
        public decimal OuterDiameter_mm
        {
            // Plain backing-field accessor with no range check, so any value, zero or negative
            // included, is stored and written to XML as given.
            get { return outerDiameter_mm; }
            set { outerDiameter_mm = value; }
        }

        /// <summary> 観察可能円の直径 </summary>
        private decimal observableCircleDiameter_mm = default(decimal);
        /// <summary>観察可能円の直径</summary>
        public decimal ObservableCircleDiameter_mm
        {
            // Written as the ObservableCircleDiameter attribute and shown after φ in ToString; the
            // presets below range from 10 to 21 mm.
            get { return observableCircleDiameter_mm; }
            set { observableCircleDiameter_mm = value; }
        }

        /// <summary>
        /// JIGの製品ID
        /// </summary>
        public static readonly string JigProductID = "JIG";
        
        #endregion

        #region Prop For XmlSerialize
        /// <summary> Glassのリングタイプ </summary>
        private string ringType = null;
        /// <summary>Glassのリングタイプ </summary>
        public string RingType
        {
            // Null means no ring type. SetValuesToXElement then leaves out the RingType attribute,
            // and SetValuesFromXElement sets null again when the attribute is absent, so null
            // survives a save and load.
            set { ringType = value; }
            get { return ringType; }
        }        
        #endregion

        #region Prop Override
        /// <summary>
        /// コンテナ種別名
        /// </summary>
        [XmlIgnore]
        public override string ContainerTypeName => "Dish";
        
        /// <summary>
        /// コンテナタイプ
        /// </summary>
        [XmlIgnore]
        public override ESampleContainerType ContainerType => ESampleContainerType.Dish;

        /// <summary>
        /// 観察原点底面へのOffset値(補正後)[mm]
        /// </summary>
        [XmlIgnore]
        public override decimal OffsetFromObservOrigin_mm => this.AFCrrectedBottomOffset_mm - GeneralDishesBottomOffset_mm;

        /// <summary>
        /// 試料厚
        /// </summary>
        [XmlIgnore]
        public override decimal SampleThickness_mm => this.CoverGlassThickness_mm;
        /// <summary>
        /// AF2ndPeekが可能かどうか
        /// </summary>
        [XmlIgnore]
        public override bool IsAF2ndPeekDetectable => true;

        #endregion

        #region メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Dish()
        {
            // Gives every new instance the struct version of this class, including the empty one
            // that GetInstance then fills from XML.
            this.StructVersion = Struct_Version;
        }


        /// <summary>
        /// 文字列出力メソッド
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Example: ID_Number 1 with ObservableCircleDiameter_mm 14 gives "Dish#1,
            // <manufacturer>, <product ID> φ14"; no unit follows the diameter.
            return this.ContainerTypeName + "#" + this.ID_Number + ", " + this.Manufacturer + ", " + this.ProductID
                + " φ" + this.ObservableCircleDiameter_mm;
        }

        /// <summary>
        /// XMLファイルより読み込むメソッド
        /// </summary>
        /// <param name="path">ファイルの絶対パス</param>
        public static Dish Load(String path)
        {
            // Reads the file into an element, builds the Dish from it and records the source path
            // in ReadPath.
            XElement element = ICMSchemaUtil.Load(path);
            Dish instance = GetInstance(element);
            if (instance != null) instance.ReadPath = path;

            return instance;
        }

        /// <summary>
        ///　XMLファイルへ保存するメソッド
        /// </summary>
        /// <param name="path">ファイルの絶対パス</param>
        public override void Save(String path)
        {
            // Writes the full form from GetElement, not the reduced form that
            // GetHashInformationElement builds.
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// XElementからインスタンスの作製を行う
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Dish GetInstance(XElement element)
        {
            // Starts from a fresh Dish, so anything the XML does not set keeps its constructor and
            // field defaults. A missing DishParameter element or a missing diameter attribute
            // makes SetValuesFromXElement throw.
            Dish dish = new Dish();
            dish.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return dish;
        }

        /// <summary>
        /// XElementへクラスメンバを格納するメソッド
        /// </summary>
        /// <returns></returns>
        public override XElement GetElement()
        {
            // Passes true as the full-set flag; this is the element Save writes.
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Dish.Element_Name);
            this.SetValuesToXElement(element, ns, true);
            return element;
        }

        /// <summary>
        /// 自身スクリプトファイル名取得用
        /// </summary>
        /// <returns></returns>
        public override XElement GetHashInformationElement()
        {
            // Builds the same root as GetElement but passes false, which only the base uses, so
            // the DishParameter child is written in both modes. It then declares xmlns:icm on the
            // root so the element carries its own prefix mapping.
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Dish.Element_Name);
            this.SetValuesToXElement(element, ns, false);
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
            return element;
        }

        /// <summary>
        /// クラスメンバを格納する。
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="ns">XML Namespace</param>
        protected override void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            // Base members go in first so the DishParameter child follows them inside the element.
            base.SetValuesToXElement(element, ns, isFullSetMode);

            XElement paramElement = new XElement(ns + Dish.Parameter_Element_Name);
            // These attribute names must match the ones SetValuesFromXElement reads; renaming one
            // side alone makes existing files unreadable.
            paramElement.SetAttributeValue(ns + "OuterDiameter", this.OuterDiameter_mm);
            paramElement.SetAttributeValue(ns + "ObservableCircleDiameter", this.ObservableCircleDiameter_mm);

            if(this.RingType != null)            
                paramElement.SetAttributeValue(ns + "RingType", this.RingType);

            element.Add(paramElement);
        }


        /// <summary>
        /// クラスメンバにXMLファイルからの値を格納する
        /// </summary>
        /// <param name="element">値が格納されたXML Element</param>
        /// <param name="ns">XML Namespace</param>
        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Reading mirrors writing: base members first, then the DishParameter child.
            base.SetValuesFromXElement(element, ns);

            XElement paramElement = element.Element(ns + Dish.Parameter_Element_Name);
            // Both diameters are required. The explicit decimal conversion throws for a missing
            // attribute, and a missing DishParameter element fails one step earlier when
            // paramElement is used.
            this.OuterDiameter_mm = (decimal)paramElement.Attribute(ns + "OuterDiameter");
            this.ObservableCircleDiameter_mm = (decimal)paramElement.Attribute(ns + "ObservableCircleDiameter");

            // RingType is optional. The else branch resets it to null instead of keeping an
            // earlier value, so reading into a used instance leaves no ring type from before.
            XAttribute atRingType = paramElement.Attribute(ns + "RingType");
            if (atRingType != null)
                this.RingType = (string)atRingType;
            else
                this.RingType = null;
        }
        /// <summary>
        /// クローンメソッド(自作)。
        /// </summary>
        public override object Clone()
        {
            // MemberwiseClone copies every field: the diameters by value and RingType by
            // reference. A string cannot be changed in place, so the clone and the original do not
            // affect each other through it. The copy then goes to the base's
            // SetValuesFromCloneObject for the members the base holds.
            Dish returnDish = (Dish)this.MemberwiseClone();
            base.SetValuesFromCloneObject(returnDish);

            return returnDish;
        }
        #endregion

        #region generate default value methods
        /// <summary>
        /// P35G_0_14_Cのデフォルト値
        /// </summary>
        public static Dish GenDefault_P35G_0_14_C()
        {
            // Each preset builds a complete Dish in one object initializer. Its file name is
            // "Dish_" + manufacturer + "_" + product ID, and its creation time is the moment of
            // the call, so two calls give the same data with different CreateTime values.
            string manufacturer = "MatTek";
            string productID    = "P35G-0-14-C";

            return 
                new Dish()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "1",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "Dish_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    OuterDiameter_mm              = 35M,
                    ObservableCircleDiameter_mm   = 14M,
                    BottomOffset_mm               = 0.6M,
                    CoverGlassMaterial            = MaterialType.Glass,
                    CoverGlassRefractiveIndex     = RefractiveIndexes.Glass,
                    CoverGlassThickness_mm        = 0.13M,
                    RingType                      = "M3838PF"
                };
        }

        /// <summary>
        /// P35G_0_10_Cのデフォルト値
        /// </summary>
        public static Dish GenDefault_P35G_0_10_C()
        {
            // Same as the 14 mm preset above except ID_Number 0 and a 10 mm observable circle.
            string manufacturer = "MatTek";
            string productID    = "P35G-0-10-C";

            return 
                new Dish()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "0",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "Dish_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    OuterDiameter_mm              = 35M,
                    ObservableCircleDiameter_mm   = 10M,
                    BottomOffset_mm               = 0.6M,
                    CoverGlassMaterial            = MaterialType.Glass,
                    CoverGlassRefractiveIndex     = RefractiveIndexes.Glass,
                    CoverGlassThickness_mm        =  0.13M,
                    RingType                      = "M3838PF"
                };
        }

        /// <summary>
        /// 3911_035のデフォルト値
        /// </summary>
        public static Dish GenDefault_3911_035()
        {
            // Differs from the presets above with a 12 mm observable circle, a 0.45 mm bottom
            // offset and 0.15 mm cover glass.
            string manufacturer = "IWAKI";
            string productID    = "3911-035";

            return 
                new Dish()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "2",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "Dish_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    OuterDiameter_mm              = 35M,
                    ObservableCircleDiameter_mm   = 12M,
                    BottomOffset_mm               = 0.45M,
                    CoverGlassMaterial            = MaterialType.Glass,
                    CoverGlassRefractiveIndex     = RefractiveIndexes.Glass,
                    CoverGlassThickness_mm        =  0.15M,
                    RingType                      = "M3838NW"
                };
        }
        
        /// <summary>
        /// D110300のデフォルト値
        /// </summary>
        public static Dish GenDefault_D110300()
        {
            // Same sizes as the 14 mm preset, with a 0.12 mm cover glass.
            string manufacturer = "Matsunami";
            string productID    = "D110300";

            return 
                new Dish()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "4",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "Dish_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    OuterDiameter_mm              = 35M,
                    ObservableCircleDiameter_mm   = 14M,
                    BottomOffset_mm               = 0.6M,
                    CoverGlassMaterial            = MaterialType.Glass,
                    CoverGlassRefractiveIndex     = RefractiveIndexes.Glass,
                    CoverGlassThickness_mm        =  0.12M,
                    RingType                      = "M3838PF"
                };
        }

        /// <summary>
        /// 627860のデフォルト値
        /// </summary>
        public static Dish GenDefault_627860()
        {
            // 20 mm observable circle with a 0.4 mm bottom offset.
            string manufacturer = "Greiner";
            string productID    = "627860";

            return 
                new Dish()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "5",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "Dish_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    OuterDiameter_mm              = 35M,
                    ObservableCircleDiameter_mm   = 20M,
                    BottomOffset_mm               = 0.4M,
                    CoverGlassMaterial            = MaterialType.Glass,
                    CoverGlassRefractiveIndex     = RefractiveIndexes.Glass,
                    CoverGlassThickness_mm        = 0.13M,
                    RingType                      = "M3840TN"
                };
        }

        /// <summary>
        /// 81158のデフォルト値
        /// </summary>
        public static Dish GenDefault_81158()
        {
            // Largest observable circle of these presets, 21 mm, with the thickest cover glass,
            // 0.17 mm, and a 0.70 mm bottom offset.
            string manufacturer = "ibidi";
            string productID    = "81158";

            return 
                new Dish()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "1",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "Dish_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    OuterDiameter_mm              = 35M,
                    ObservableCircleDiameter_mm   = 21M,
                    BottomOffset_mm               = 0.70M,
                    CoverGlassMaterial            = MaterialType.Glass,
                    CoverGlassRefractiveIndex     = RefractiveIndexes.Glass,
                    CoverGlassThickness_mm        =  0.17M,
                    RingType                      = "M3850GK"
                };
        }

        /// <summary>
        /// 351008のデフォルト値
        /// </summary>
        public static Dish GenDefault_351008()
        {
            string manufacturer = "BD";
            string productID    = "351008";

            return 
                new Dish()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "7",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "Dish_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    OuterDiameter_mm              = 35M,
                    ObservableCircleDiameter_mm   = 20M,
                    BottomOffset_mm               = 0.48M,
                    CoverGlassMaterial            = MaterialType.Glass,
                    CoverGlassRefractiveIndex     = RefractiveIndexes.Glass,
                    CoverGlassThickness_mm        =  0.15M,
                    RingType                      = "M3850FG"
                };
        }

        /// <summary>
        /// JIG_20171117のデフォルト値
        /// </summary>
        public static Dish GenDefault_JIG()
        {
            // The jig presets set no RingType, so it stays null and saving writes no RingType
            // attribute.
            string manufacturer = "Welbetor";
            string productID    = JigProductID;

            return 
                new Dish()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "100",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "Dish_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    OuterDiameter_mm              = 26M,
                    ObservableCircleDiameter_mm   = 15M,
                    BottomOffset_mm               = 0.0M,
                    CoverGlassMaterial            = MaterialType.Glass,
                    CoverGlassRefractiveIndex     = RefractiveIndexes.Glass,
                    CoverGlassThickness_mm        =  0.17M
                };
        }
        /// <summary>CV1000を考慮したJIGのデフォルト値 </summary>
        public static Dish GenDefault_JIG_CV1000()
        {
            // Shares ID_Number 100, manufacturer and JigProductID with GenDefault_JIG, so both
            // produce the same file name. They differ only in outer and observable diameters (30
            // and 20 mm here, 26 and 15 there) and bottom offset (0.5 here, 0.0 there).
            string manufacturer = "Welbetor";
            string productID = JigProductID;

            return 
                new Dish()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "100",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "Dish_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    OuterDiameter_mm              =  30M,
                    ObservableCircleDiameter_mm   =  20M,
                    BottomOffset_mm               =  0.5M,
                    CoverGlassMaterial            = MaterialType.Glass,
                    CoverGlassRefractiveIndex     = RefractiveIndexes.Glass,
                    CoverGlassThickness_mm        =  0.17M
                };
        }
        #endregion
    }
}
