/*
 * Describes a multi-well chamber container by its outer size, well grid and well geometry, and
 * moves that data to and from LINQ to XML elements in the ICMSchemaUtil namespace. Load reads a
 * file through ICMSchemaUtil and hands the element to GetInstance. GetInstance builds a fresh
 * object; the base reader fills the shared fields, then this class reads its PlateParameter,
 * WellLocation and WellParameter children. GetElement and Save take the reverse path with the same
 * element and attribute names, and GetHashInformationElement reuses the writer with the full-set
 * flag off. Static factories return preset instances in two regions, and the second region's first
 * three presets repeat first-region figures with width and depth, counts, pitches and well sides
 * swapped.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ソフト内で使用する<see cref="CoverGlassChamber"/>クラスです。
    /// </summary>
    public class CoverGlassChamber : SampleContainer, ICloneable, IWellHandling
    {
        #region Public Fields

        /// <summary>
        /// XMLから"CoverGlassChamber"のElement名を取得するための文字列を定義します。
        /// </summary>
        public const string Element_Name = "CoverGlassChamber";
        /// <summary>
        /// XMLから"WellInfo"のElement名を取得するための文字列を定義します。
        /// </summary>
        public static readonly string WellInfo_Element_Name = "WellInfo";
        /// <summary>
        /// XMLから"PlateParameter"のElement名を取得するための文字列を定義します。
        /// </summary>
        public const string Parameter_Element_Name = "PlateParameter";
        /// <summary>
        /// XMLから"WellLocation"のElement名を取得するための文字列を定義します。
        /// </summary>
        public const string WellLocation_Element_Name = "WellLocation";
        /// <summary>
        /// XMLから"WellParameter"のElement名を取得するための文字列を定義します。
        /// </summary>
        public const string WellParameter_Element_Name = "WellParameter";

        /// <summary>
        /// 箱モデルの構造のバージョンを定義します。
        /// </summary>
        public const string Struct_Version = "1.0";
        /// <summary>
        /// 現在のソフトが出力するモデルデータのバージョンを定義します。
        /// </summary>
        public const string Current_Version = "1.0";

        /// <summary>
        /// あらかじめ定義された<see cref="CoverGlassChamber"/>が保存されているファイルに与える名称の接頭文字列を定義します。
        /// </summary>
        public const string File_Name_Prefix = "CC";
        #endregion

        #region public constructor

        /// <summary>
        /// このクラスの新しいインスタンスを初期化します。
        /// </summary>
        public CoverGlassChamber()
        {
            // Every instance starts with StructVersion set to Struct_Version, so an object built
            // in code or by GetInstance carries the structure version before any other value is
            // assigned.
            this.StructVersion = Struct_Version;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Column and row counts are not checked: zero or negative values are stored as given and
        /// go straight into WellCount and the PlateParameter attributes.
        /// </summary>
        private int columnCount = 0;
        /// <summary>
        /// ウェルの列の総数を取得または設定します。
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return this.columnCount;
            }
            set
            {
                this.columnCount = value;
            }
        }

        /// <summary>
        /// The row count is saved beside ColumnCount as an attribute of PlateParameter; within this
        /// class the two counts are only combined by multiplication in WellCount.
        /// </summary>
        private int rowCount = 0;
        /// <summary>
        /// ウェルの行数の総数を取得または設定します。
        /// </summary>
        public int RowCount
        {
            get
            {
                return this.rowCount;
            }
            set
            {
                this.rowCount = value;
            }
        }

        /// <summary>
        /// Width_mm, Height_mm and Depth_mm are written to PlateParameter as attributes named
        /// Width, Height and Depth, without the _mm suffix, so the XML names differ from the
        /// property names.
        /// </summary>
        private decimal width_mm = 0;
        /// <summary>
        /// 全体の横方向の長さ[mm]を取得または設定します。
        /// </summary>
        public decimal Width_mm
        {
            get
            {
                return this.width_mm;
            }
            set
            {
                this.width_mm = value;
            }
        }

        private decimal height_mm = 0;
        /// <summary>
        /// 全体の縦方向の長さ[mm]を取得または設定します。
        /// </summary>
        public decimal Height_mm
        {
            get
            {
                return this.height_mm;
            }
            set
            {
                this.height_mm = value;
            }
        }

        /// <summary>
        /// In the second preset region Width_mm and Depth_mm trade values with the first, e.g. 25.4
        /// and 57.0 become 57.0 and 25.4, while Height_mm keeps its value.
        /// </summary>
        private decimal depth_mm = 0;
        /// <summary>
        /// 全体の奥行の長さ[mm]を取得または設定します。
        /// </summary>
        public decimal Depth_mm
        {
            get
            {
                return this.depth_mm;
            }
            set
            {
                this.depth_mm = value;
            }
        }

        /// <summary>
        /// Pitches and margins are written to WellLocation, not PlateParameter; each reader looks
        /// only in its own child, so a file that puts them in the other element fails to load.
        /// </summary>
        private decimal columnPitch_mm = 0;
        /// <summary>
        /// ウェル列のピッチ[mm]を取得または設定します。
        /// </summary>
        public decimal ColumnPitch_mm
        {
            get
            {
                return this.columnPitch_mm;
            }
            set
            {
                this.columnPitch_mm = value;
            }
        }

        private decimal rowPitch_mm = 0;
        /// <summary>
        /// ウェル行のピッチ[mm]を取得または設定します。
        /// </summary>
        public decimal RowPitch_mm
        {
            get
            {
                return this.rowPitch_mm;
            }
            set
            {
                this.rowPitch_mm = value;
            }
        }

        /// <summary>
        /// LeftMargin_mm and LeftMarginOffset_mm are separate stored values; this class never adds
        /// them together and only stores and saves each one.
        /// </summary>
        private decimal leftMargin_mm = 0;
        /// <summary>
        /// プレート左端からウェルの横左端までの大よその長さ[mm]を取得または設定します。
        /// </summary>
        public decimal LeftMargin_mm
        {
            get
            {
                return this.leftMargin_mm;
            }
            set
            {
                this.leftMargin_mm = value;
            }
        }

        /// <summary>
        /// No preset sets either margin offset, so every factory instance keeps them at 0, while a
        /// loaded file can carry other values.
        /// </summary>
        private decimal leftMarginOffset_mm = 0;
        /// <summary>
        /// プレート左端からウェルの横左端までの補正用の大よその長さ[mm]を取得または設定します。
        /// </summary>
        public decimal LeftMarginOffset_mm
        {
            get
            {
                return this.leftMarginOffset_mm;
            }
            set
            {
                this.leftMarginOffset_mm = value;
            }
        }

        private decimal topMargin_mm = 0;
        /// <summary>
        /// プレート上端からウェルの横上端までの大よその長さ[mm]を取得または設定します。
        /// </summary>
        public decimal TopMargin_mm
        {
            get
            {
                return this.topMargin_mm;
            }
            set
            {
                this.topMargin_mm = value;
            }
        }

        private decimal topMarginOffset_mm = 0;
        /// <summary>
        /// プレート上端からウェルの横上端までの補正用の大よその長さ[mm]を取得または設定します。
        /// </summary>
        public decimal TopMarginOffset_mm
        {
            get
            {
                return this.topMarginOffset_mm;
            }
            set
            {
                this.topMarginOffset_mm = value;
            }
        }

        /// <summary>
        /// The four well-size values are written to the WellParameter element as WellTopWidth,
        /// WellTopHeight, WellBottomWidth and WellBottomHeight, without the _mm suffix.
        /// </summary>
        private decimal wellTopWidth_mm = 0;
        /// <summary>
        /// ウェル上部の横幅長さ[mm]を取得または設定します。
        /// </summary>
        public decimal WellTopWidth_mm
        {
            get
            {
                return this.wellTopWidth_mm;
            }
            set
            {
                this.wellTopWidth_mm = value;
            }
        }

        private decimal wellTopHeight_mm = 0;
        /// <summary>
        /// ウェル上部の縦の長さ[mm]を取得または設定します。
        /// </summary>
        public decimal WellTopHeight_mm
        {
            get
            {
                return this.wellTopHeight_mm;
            }
            set
            {
                this.wellTopHeight_mm = value;
            }
        }

        /// <summary>
        /// Bottom sizes are not required to be larger or smaller than top sizes; the presets use
        /// both cases, e.g. 7.35 top with 9.0 bottom, and 8.9 top with 8.4 bottom.
        /// </summary>
        private decimal wellBottomWidth_mm = 0;
        /// <summary>
        /// ウェル底部の横幅の長さ[mm]を取得または設定します。
        /// </summary>
        public decimal WellBottomWidth_mm
        {
            get
            {
                return this.wellBottomWidth_mm;
            }
            set
            {
                this.wellBottomWidth_mm = value;
            }
        }

        private decimal wellBottomHeight_mm = 0;
        /// <summary>
        /// ウェル底部の縦の長さ[mm]を取得または設定します。
        /// </summary>
        public decimal WellBottomHeight_mm
        {
            get
            {
                return this.wellBottomHeight_mm;
            }
            set
            {
                this.wellBottomHeight_mm = value;
            }
        }

        /// <summary>
        /// Volume is in microlitres, unlike the millimetre fields; no preset sets it, so factory
        /// instances save WellVolume as 0.
        /// </summary>
        private decimal wellVolume_ul = 0;
        /// <summary>
        /// ウェルの全容積[μl]を取得または設定します。
        /// </summary>
        public decimal WellVolume_ul
        {
            get
            {
                return this.wellVolume_ul;
            }
            set
            {
                this.wellVolume_ul = value;
            }
        }

        /// <summary>
        /// Starts as ShapeType.Rectangle, and no preset changes it. XmlIgnore affects only
        /// XmlSerializer, so the LINQ to XML writer below still stores the shape as the WellShape
        /// attribute, by enum name.
        /// </summary>
        private ShapeType wellShape = ShapeType.Rectangle;
        /// <summary>
        /// このウェルの形状を指定するパラメーターを取得または設定します。
        /// </summary>
        [XmlIgnore]
        public ShapeType WellShape
        {
            get
            {
                return this.wellShape;
            }
            set
            {
                this.wellShape = value;
            }
        }



        /// <inheritdoc/>
        public override string ContainerTypeName
        {
            get
            {
                // Fixed display label; ToString puts it first, before the ID number.
                return "Cover Glass Chamber";
            }
        }

        /// <inheritdoc/>
        public override ESampleContainerType ContainerType
        {
            get
            {
                // The container kind comes from the class, not from stored data, so any chamber
                // parsed by this class reports CoverGlassChamber.
                return ESampleContainerType.CoverGlassChamber;
            }
        }

        /// <inheritdoc/>
        [XmlIgnore]
        public override decimal SampleThickness_mm
        {
            get
            {
                // The sample thickness is the glass thickness held by the base. There is no setter
                // here, and XmlIgnore keeps XmlSerializer from writing the value a second time.
                // For example, a preset with 0.16 mm glass reports 0.16.
                return this.CoverGlassThickness_mm;
            }
        }

        /// <summary>
        /// ウェルの総数を取得します。
        /// </summary>
        [XmlIgnore]
        public int WellCount
        {
            get
            {
                // Computed on every read and never stored: 2 columns by 4 rows gives 8, and a 0 in
                // either count gives 0. The product uses the default unchecked context, so very
                // large counts wrap instead of throwing.
                return this.RowCount * this.ColumnCount;
            }
        }

        /// <inheritdoc/>
        public override decimal OffsetFromObservOrigin_mm
        {
            get
            {
                // Combines the shared constant Dish.GeneralDishesBottomOffset_mm with
                // SampleThickness_mm: with 0.15 mm glass the result is 0.15 minus that constant,
                // so a change in glass thickness moves this offset by the same amount.
                return -Dish.GeneralDishesBottomOffset_mm + this.SampleThickness_mm;
            }
        }

        /// <inheritdoc/>
        [XmlIgnore]
        public override bool IsAF2ndPeekDetectable
        {
            get
            {
                // Returns true for every chamber, whatever its geometry or glass values.
                return true;
            }
        }

        #endregion

        #region Public Methods

        /// <inheritdoc/>
        public override string ToString()
        {
            // Example: ID_Number "3", manufacturer M and product P give "Cover Glass Chamber#3, M,
            // P"; a null piece is concatenated as empty text.
            return this.ContainerTypeName + "#" + this.ID_Number + ", " + this.Manufacturer + ", " + this.ProductID;
        }

        public override void UpdateFilename()
        {
            // The name stays unchanged when no FileInformation is attached. The pattern is the one
            // the presets build, so after Manufacturer or ProductID changes this call brings the
            // file name back in step: M and P give "CC_M_P".
            if (FileInformation != null)
            {
                FileInformation.Name = File_Name_Prefix + "_" + this.Manufacturer + "_" + this.ProductID;
            }
        }

        public override string ToInformation()
        {
            // Gives only the manufacturer and the product, separated by one space, without the
            // type name or ID that ToString adds.
            return Manufacturer + " " + ProductID;
        }

        /// <summary>
        /// 指定したパスのXMLから<see cref="CoverGlassChamber"/>の値を取得して<see cref="CoverGlassChamber"/>インスタンスを作成して返します。
        /// </summary>
        /// <param name="path">XML化された<see cref="CoverGlassChamber"/>が保存されているファイルの絶対パス</param>
        /// <returns>作成された<see cref="CoverGlassChamber"/>インスタンス</returns>
        public static CoverGlassChamber Load(string path)
        {
            // The file is read through ICMSchemaUtil.Load and the returned element goes to
            // GetInstance; an exception from reading or parsing reaches the caller.
            CoverGlassChamber result = GetInstance(ICMSchemaUtil.Load(path));
            if (result != null)
            {
                // ReadPath records which file the data came from; objects from GetInstance or the
                // factories do not get it from this class.
                result.ReadPath = path;
            }
            return result;
        }

        /// <inheritdoc/>
        public override void Save(string path)
        {
            // Saves the full element from GetElement, so the file holds everything GetInstance
            // needs to rebuild the object.
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// 指定した<see cref="XElement"/>から<see cref="CoverGlassChamber"/>の値を取得して<see cref="CoverGlassChamber"/>インスタンスを作成して返します。
        /// </summary>
        /// <param name="element">XML化された<see cref="CoverGlassChamber"/></param>
        /// <returns>作成された<see cref="CoverGlassChamber"/>インスタンス</returns>
        public static CoverGlassChamber GetInstance(XElement element)
        {
            // A new object each time; the constructor sets StructVersion first, then the
            // SetValuesFromXElement override reads the base fields and this class's three
            // children.
            CoverGlassChamber result = new CoverGlassChamber();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        /// <summary>
        /// このクラスのデータを<see cref="SampleContainer"/>として<see cref="XElement"/>で返します。
        /// </summary>
        /// <returns>このプロパティのデータを表現する<see cref="XElement"/></returns>
        public override XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + CoverGlassChamber.Element_Name);
            // Passing true asks for the complete value set. The base decides which of its own
            // items depend on this flag, while this class writes its three children either way.
            this.SetValuesToXElement(result, ns, true);
            return result;
        }

        /// <inheritdoc/>
        public override XElement GetHashInformationElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + CoverGlassChamber.Element_Name);
            // The same writer with the flag off builds the hash variant. The explicit xmlns:icm
            // declaration fixes the prefix used for the namespace, which makes the text form of
            // the element predictable.
            this.SetValuesToXElement(result, ns, false);
            result.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
            return result;
        }

        #endregion

        #region Protected Methods

        /// <inheritdoc/>
        protected override void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            // The base writes its content first, so its children come before PlateParameter,
            // WellLocation and WellParameter in document order.
            base.SetValuesToXElement(element, ns, isFullSetMode);

            // Attributes are created with the namespace too (ns + name), so they are qualified
            // names, and a reader must ask for the same qualified names to find them.
            XElement parameter = new XElement(ns + CoverGlassChamber.Parameter_Element_Name);
            parameter.SetAttributeValue(ns + "ColumnCount", this.ColumnCount);
            parameter.SetAttributeValue(ns + "RowCount", this.RowCount);
            parameter.SetAttributeValue(ns + "Width", this.Width_mm);
            parameter.SetAttributeValue(ns + "Height", this.Height_mm);
            parameter.SetAttributeValue(ns + "Depth", this.Depth_mm);
            // LINQ to XML formats these int and decimal values independent of culture, so a comma
            // decimal separator in the current culture never reaches the file.
            element.Add(parameter);
            element.Add(this.GetEelementWellLocation());
            element.Add(this.GetEelementWellParamter());
        }

        /// <inheritdoc/>
        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Base values are read first from the same element. A missing PlateParameter child
            // leaves parameter null, and the next line throws NullReferenceException; a missing
            // attribute makes the explicit int or decimal conversion throw ArgumentNullException.
            base.SetValuesFromXElement(element, ns);

            XElement parameter = element.Element(ns + CoverGlassChamber.Parameter_Element_Name);
            this.ColumnCount = (int)parameter.Attribute(ns + "ColumnCount");
            this.RowCount = (int)parameter.Attribute(ns + "RowCount");
            this.Width_mm = (decimal)parameter.Attribute(ns + "Width");
            this.Height_mm = (decimal)parameter.Attribute(ns + "Height");
            this.Depth_mm = (decimal)parameter.Attribute(ns + "Depth");
            // Each child is found by name, so its position in the file does not matter, but each
            // one must be present.
            this.SetValuesFromXElementWellLocation(element.Element(ns + CoverGlassChamber.WellLocation_Element_Name), ns);
            this.SetValuesFromXElementWellParamter(element.Element(ns + CoverGlassChamber.WellParameter_Element_Name), ns);
        }

        /// <summary>
        /// WellLocationのデータを表現する<see cref="XElement"/>を作成して返します。
        /// </summary>
        /// <returns>WellLocationのデータを表現する<see cref="XElement"/></returns>
        private XElement GetEelementWellLocation()
        {
            // Takes ICMSchemaUtil.NS directly rather than a passed namespace; when called from
            // GetElement or GetHashInformationElement this is the same namespace the parent uses.
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + CoverGlassChamber.WellLocation_Element_Name);
            result.SetAttributeValue(ns + "ColumnPitch", this.ColumnPitch_mm);
            result.SetAttributeValue(ns + "RowPitch", this.RowPitch_mm);
            result.SetAttributeValue(ns + "LeftMargin", this.LeftMargin_mm);
            result.SetAttributeValue(ns + "LeftMarginOffset", this.LeftMarginOffset_mm);
            result.SetAttributeValue(ns + "TopMargin", this.TopMargin_mm);
            result.SetAttributeValue(ns + "TopMarginOffset", this.TopMarginOffset_mm);
            return result;
        }

        /// <summary>
        /// WellLocationの値を<see cref="XElement"/>からセットします。
        /// </summary>
        /// <param name="element">WellLocationのデータを表現する<see cref="XElement"/></param>
        private void SetValuesFromXElementWellLocation(XElement element, XNamespace ns)
        {
            // Every attribute is required: the decimal conversion throws on any missing one, and a
            // null element throws before the first value is read, after the plate parameters have
            // already been set.
            this.ColumnPitch_mm = (decimal)element.Attribute(ns + "ColumnPitch");
            this.RowPitch_mm = (decimal)element.Attribute(ns + "RowPitch");
            this.LeftMargin_mm = (decimal)element.Attribute(ns + "LeftMargin");
            this.LeftMarginOffset_mm = (decimal)element.Attribute(ns + "LeftMarginOffset");
            this.TopMargin_mm = (decimal)element.Attribute(ns + "TopMargin");
            this.TopMarginOffset_mm = (decimal)element.Attribute(ns + "TopMarginOffset");
        }

        /// <summary>
        /// WellParamterのデータを表現する<see cref="XElement"/>を作成して返します。
        /// </summary>
        /// <returns>WellParamterのデータを表現する<see cref="XElement"/></returns>
        private XElement GetEelementWellParamter()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement result = new XElement(ns + CoverGlassChamber.WellParameter_Element_Name);
            result.SetAttributeValue(ns + "WellTopWidth", this.WellTopWidth_mm);
            result.SetAttributeValue(ns + "WellTopHeight", this.WellTopHeight_mm);
            result.SetAttributeValue(ns + "WellBottomWidth", this.WellBottomWidth_mm);
            result.SetAttributeValue(ns + "WellBottomHeight", this.WellBottomHeight_mm);
            result.SetAttributeValue(ns + "WellVolume", this.WellVolume_ul);
            // The enum is stored through its ToString, i.e. its member name such as Rectangle,
            // which SetValuesFromXElementWellParamter parses back.
            result.SetAttributeValue(ns + "WellShape", this.WellShape);
            return result;
        }

        /// <summary>
        /// WellParamterの値を<see cref="XElement"/>からセットします。
        /// </summary>
        /// <param name="element">WellParamterのデータを表現する<see cref="XElement"/></param>
        private void SetValuesFromXElementWellParamter(XElement element, XNamespace ns)
        {
            this.WellTopWidth_mm = (decimal)element.Attribute(ns + "WellTopWidth");
            this.WellTopHeight_mm = (decimal)element.Attribute(ns + "WellTopHeight");
            this.WellBottomWidth_mm = (decimal)element.Attribute(ns + "WellBottomWidth");
            this.WellBottomHeight_mm = (decimal)element.Attribute(ns + "WellBottomHeight");
            this.WellVolume_ul = (decimal)element.Attribute(ns + "WellVolume");
            // Enum.Parse here is case-sensitive and also accepts numeric text; an unknown name
            // throws ArgumentException, and a missing attribute throws NullReferenceException on
            // .Value.
            this.WellShape = (ShapeType)Enum.Parse(typeof(ShapeType), element.Attribute(ns + "WellShape").Value);
        }

        #endregion

        #region ICloneable

        /// <inheritdoc/>
        public override object Clone()
        {
            // MemberwiseClone copies every field, so the int, decimal and enum fields of this
            // class are independent in the copy; the base SetValuesFromCloneObject then runs on
            // that copy.
            CoverGlassChamber obj = (CoverGlassChamber)this.MemberwiseClone();
            this.SetValuesFromCloneObject(obj);
            return obj;
        }
        #endregion

        #region default data

        /// <summary>
        /// Lab-Tek 155411の対物用メインデータを生成します。
        /// </summary>
        /// <returns>生成された<see cref="CoverGlassChamber"/></returns>
        public static CoverGlassChamber GenDefault_Lab_TekI_155411()
        {
            // Presets are filled by object initializer after the constructor runs, which sets
            // StructVersion again to the same value. Properties not listed, such as the margin
            // offsets and WellVolume_ul, stay 0, and WellShape stays Rectangle.
            string maker = "NUNC";
            // The same two strings build the file name, Manufacturer and ProductID, so the name
            // equals what UpdateFilename would produce for this object.
            string deviceID = "Lab-Tek 155411";
            // CreateTime is taken from DateTimeOffset.Now on each call, so two calls return
            // objects whose FileInformation differs. This geometry of 2 columns by 4 rows gives a
            // WellCount of 8.
            return new CoverGlassChamber
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation { Name = File_Name_Prefix + "_" + maker + "_" + deviceID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },

                Manufacturer = maker,
                ProductID = deviceID,
                CoverGlassMaterial = MaterialType.Glass,
                CoverGlassThickness_mm = 0.15m,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                Width_mm = 25.4m,
                Height_mm = 11.1m,
                Depth_mm = 57.0m,
                ColumnCount = 2,
                RowCount = 4,
                ColumnPitch_mm = 11.5m,
                RowPitch_mm = 11.5m,
                LeftMargin_mm = 6.8m,
                TopMargin_mm = 10.8m,
                WellTopWidth_mm = 7.35m,
                WellTopHeight_mm = 7.35m,
                WellBottomWidth_mm = 9.0m,
                WellBottomHeight_mm = 9.0m
            };
        }

        /// <summary>
        /// Lab-TekII155409の対物用メインデータを生成します。
        /// </summary>
        /// <returns>生成された<see cref="CoverGlassChamber"/></returns>
        public static CoverGlassChamber GenDefault_Lab_TekI_155409()
        {
            // ID numbers start again in each region: this preset and one in the second region both
            // use "2", so the ID alone does not identify a preset.
            string maker = "NUNC";
            string deviceID = "Lab-TekII 155409";
            // Pitches differ per axis here, 10.8 mm between columns and 12.8 mm between rows, and
            // the bottom well size is smaller than the top.
            return new CoverGlassChamber
            {
                StructVersion = Struct_Version,
                ID_Number = "2",
                IsOriginalData = true,
                FileInformation = new FileInformation { Name = File_Name_Prefix + "_" + maker + "_" + deviceID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },

                Manufacturer = maker,
                ProductID = deviceID,
                CoverGlassMaterial = MaterialType.Glass,
                CoverGlassThickness_mm = 0.16m,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                Width_mm = 24.6m,
                Height_mm = 11.6m,
                Depth_mm = 54.2m,
                ColumnCount = 2,
                RowCount = 4,
                ColumnPitch_mm = 10.8m,
                RowPitch_mm = 12.8m,
                LeftMargin_mm = 6.7m,
                TopMargin_mm = 8.4m,
                WellTopWidth_mm = 8.9m,
                WellTopHeight_mm = 11.0m,
                WellBottomWidth_mm = 8.4m,
                WellBottomHeight_mm = 10.5m
            };
        }


        /// <summary>
        /// 5232-008の対物用メインデータを生成します。
        /// </summary>
        /// <returns>生成された<see cref="CoverGlassChamber"/></returns>
        public static CoverGlassChamber GenDefault_5232_008()
        {
            // Each preset call returns a new object, so a caller can change it without affecting
            // later results.
            string maker = "IWAKI";
            string deviceID = "5232-008";
            // The 0.15 mm glass thickness becomes SampleThickness_mm and so feeds
            // OffsetFromObservOrigin_mm.
            return new CoverGlassChamber
            {
                StructVersion = Struct_Version,
                ID_Number = "3",
                IsOriginalData = true,
                FileInformation = new FileInformation { Name = File_Name_Prefix + "_" + maker + "_" + deviceID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },

                Manufacturer = maker,
                ProductID = deviceID,
                CoverGlassMaterial = MaterialType.Glass,
                CoverGlassThickness_mm = 0.15m,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                Width_mm = 26.0m,
                Height_mm = 11.15m,
                Depth_mm = 56.5m,
                ColumnCount = 2,
                RowCount = 4,
                ColumnPitch_mm = 12.0m,
                RowPitch_mm = 12.5m,
                LeftMargin_mm = 7.0m,
                TopMargin_mm = 8.8m,
                WellTopWidth_mm = 9.0m,
                WellTopHeight_mm = 9.0m,
                WellBottomWidth_mm = 10.0m,
                WellBottomHeight_mm = 10.0m
            };
        }

        /// <summary>
        /// SCC-018の対物用メインデータを生成します。
        /// </summary>
        /// <returns>生成された<see cref="CoverGlassChamber"/></returns>
        public static CoverGlassChamber GenDefault_SCC_018()
        {
            // The well top here is 9.45 by 9.7 mm and the bottom 8.9 by 9.35 mm, so well sizes
            // need not be square.
            string maker = "MATSUNAMI";
            string deviceID = "SCC-018";
            return new CoverGlassChamber
            {
                StructVersion = Struct_Version,
                ID_Number = "4",
                IsOriginalData = true,
                FileInformation = new FileInformation { Name = File_Name_Prefix + "_" + maker + "_" + deviceID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },

                Manufacturer = maker,
                ProductID = deviceID,
                CoverGlassMaterial = MaterialType.Glass,
                CoverGlassThickness_mm = 0.15m,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                Width_mm = 24.6m,
                Height_mm = 11.2m,
                Depth_mm = 57.9m,
                ColumnCount = 2,
                RowCount = 4,

                ColumnPitch_mm = 11.6m,
                RowPitch_mm = 12.65m,
                LeftMargin_mm = 6.3m,
                TopMargin_mm = 7.5m,
                WellTopWidth_mm = 9.45m,
                WellTopHeight_mm = 9.7m,
                WellBottomWidth_mm = 8.9m,
                WellBottomHeight_mm = 9.35m
            };
        }

        #endregion

        #region default data (CV1000)

        /// <summary>
        /// Lab-TekI 155411のCV1000用データを生成します。
        /// </summary>
        /// <returns>生成された<see cref="CoverGlassChamber"/></returns>
        public static CoverGlassChamber GenDefault_Lab_TekI_155411_CV1000()
        {
            // Presets in this region swap the axes of the first region: here Width_mm 57.0 and
            // Depth_mm 25.4 against 25.4 and 57.0, and 4 columns by 2 rows against 2 by 4, so
            // WellCount stays 8. The margins are not plain swaps: 11.25 and 6.95 against 6.8 and
            // 10.8.
            string maker = "NUNC";
            string deviceID = "Lab-TekI 155411";
            return new CoverGlassChamber
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation { Name = File_Name_Prefix + "_" + maker + "_" + deviceID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },

                Manufacturer = maker,
                ProductID = deviceID,
                CoverGlassMaterial = MaterialType.Glass,
                CoverGlassThickness_mm = 0.15m,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                Width_mm = 57.0m,
                Height_mm = 11.1m,
                Depth_mm = 25.4m,
                ColumnCount = 4,
                RowCount = 2,
                ColumnPitch_mm = 11.5m,
                RowPitch_mm = 11.5m,
                LeftMargin_mm = 11.25m,
                TopMargin_mm = 6.95m,
                WellTopWidth_mm = 7.35m,
                WellTopHeight_mm = 7.35m,
                WellBottomWidth_mm = 9.0m,
                WellBottomHeight_mm = 9.0m
            };
        }

        /// <summary>
        /// Lab-Tek155409のCV1000用データを生成します。
        /// </summary>
        /// <returns>生成された<see cref="CoverGlassChamber"/></returns>
        public static CoverGlassChamber GenDefault_Lab_TekI_155409_CV1000()
        {
            // Pitches and well sizes are the first-region values with the axes exchanged: column
            // pitch 12.8 and row pitch 10.8, and well top 11.0 by 8.9.
            string maker = "NUNC";
            string deviceID = "Lab-TekI 155409";
            return new CoverGlassChamber
            {
                StructVersion = Struct_Version,
                ID_Number = "2",
                IsOriginalData = true,
                FileInformation = new FileInformation { Name = File_Name_Prefix + "_" + maker + "_" + deviceID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },

                Manufacturer = deviceID,
                ProductID = " Lab-TekII 155409",
                CoverGlassMaterial = MaterialType.Glass,
                CoverGlassThickness_mm = 0.16m,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                Width_mm = 54.2m,
                Height_mm = 11.6m,
                Depth_mm = 24.6m,
                ColumnCount = 4,
                RowCount = 2,
                ColumnPitch_mm = 12.8m,
                RowPitch_mm = 10.8m,
                LeftMargin_mm = 7.9m,
                TopMargin_mm = 6.9m,
                WellTopWidth_mm = 11.0m,
                WellTopHeight_mm = 8.9m,
                WellBottomWidth_mm = 10.5m,
                WellBottomHeight_mm = 8.4m
            };
        }

        /// <summary>
        /// 5232-008のCV1000用データを生成します。
        /// </summary>
        /// <returns>生成された<see cref="CoverGlassChamber"/></returns>
        public static CoverGlassChamber GenDefault_5232_008_CV1000()
        {
            // Column pitch 12.5 and row pitch 12.0 mirror the first-region 12.0 and 12.5 once the
            // counts are swapped to 4 columns by 2 rows.
            string maker = "IWAKI";
            string deviceID = "5232-008";
            return new CoverGlassChamber
            {
                StructVersion = Struct_Version,
                ID_Number = "3",
                IsOriginalData = true,
                FileInformation = new FileInformation { Name = File_Name_Prefix + "_" + maker + "_" + deviceID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },

                Manufacturer = maker,
                ProductID = deviceID,
                CoverGlassMaterial = MaterialType.Glass,
                CoverGlassThickness_mm = 0.15m,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                Width_mm = 56.5m,
                Height_mm = 11.15m,
                Depth_mm = 26.0m,
                ColumnCount = 4,
                RowCount = 2,
                ColumnPitch_mm = 12.5m,
                RowPitch_mm = 12.0m,
                LeftMargin_mm = 9.5m,
                TopMargin_mm = 7.0m,
                WellTopWidth_mm = 9.0m,
                WellTopHeight_mm = 9.0m,
                WellBottomWidth_mm = 10.0m,
                WellBottomHeight_mm = 10.0m
            };
        }

        /// <summary>
        /// GeneralSlideChamberのCV1000用データを生成します。
        /// </summary>
        /// <returns>生成された<see cref="CoverGlassChamber"/></returns>
        public static CoverGlassChamber GenDefault_GeneralSlideChamber_CV1000()
        {
            // This preset has no first-region counterpart; its glass is 0.70 mm, so
            // SampleThickness_mm and OffsetFromObservOrigin_mm come out larger than in the other
            // presets.
            string maker = "Unspecified ";
            string deviceID = "GeneralSlideChamber";
            // The order inside the initializer does not matter here: the pitches come last, but
            // every setter only stores its value.
            return new CoverGlassChamber
            {
                StructVersion = Struct_Version,
                ID_Number = "4",
                IsOriginalData = true,
                FileInformation = new FileInformation { Name = File_Name_Prefix + "_" + maker + "_" + deviceID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },

                Manufacturer = maker,
                ProductID = deviceID,
                CoverGlassMaterial = MaterialType.Glass,
                CoverGlassThickness_mm = 0.70m,
                CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                Width_mm = 76.0m,
                Height_mm = 8m,
                Depth_mm = 26.0m,
                ColumnCount = 4,
                RowCount = 2,
                LeftMargin_mm = 18.0m,
                TopMargin_mm = 7.0m,
                WellTopWidth_mm = 11.0m,
                WellTopHeight_mm = 11.0m,
                WellBottomWidth_mm = 11.0m,
                WellBottomHeight_mm = 11.0m,
                ColumnPitch_mm = 12.5m,
                RowPitch_mm = 12.0m
            };
        }

        #endregion
    }
}
