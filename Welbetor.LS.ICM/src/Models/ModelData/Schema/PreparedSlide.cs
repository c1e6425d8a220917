/*
 * Models a rectangular slide as a sample container: an observable rectangle, a cover-glass Z
 * offset, a slide-glass thickness, a top or bottom cell position, and a well grid with plate size,
 * pitches, margins and well geometry. Serialization follows Dish: the base writes first, then four
 * child elements (PreparedSlideParameter, PlateParameter, WellLocation, WellParameter), each read
 * back by name. SampleThickness_mm adds the slide glass only when cells are on top, and
 * IsAF2ndPeekDetectable is true only for top cells. OffsetFromObservOrigin_mm is the negated
 * cover-glass Z offset minus Dish's shared GeneralDishesBottomOffset_mm.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Models.ModelData.Schema.PlateLid;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ICMフォルダに保存される情報
    /// メモリや内部リストに保持する情報ではない
    /// </summary>
    public class PreparedSlide : SampleContainer, ICloneable, IWellHandling
    {
        #region ICM xml element

        /// <summary> XML内定義 </summary>
        public const String Element_Name = "PreparedSlide";

        /// <summary> XML内定義 </summary>
        public const String Parameter_Element_Name = "PreparedSlideParameter";

        /// <summary> XML内定義 </summary>
        public const string PlateParameter_Element_Name = "PlateParameter";

        /// <summary> XML内定義 </summary>
        public const string WellLocation_Element_Name = "WellLocation";

        /// <summary> XML内定義 </summary>
        public const string WellParameter_Element_Name = "WellParameter";

        /// <summary> INIファイル格納バージョンが変わったら修正 </summary>
        public const string Struct_Version = "1.0";

        /// <summary> カレントバージョン </summary>
        public const string Current_Version = "1.0";

        /// <summary> ファイル保存ファイル名Prefix定義 </summary>
        public const string File_Name_Prefix = "PS";

        #endregion ICM xml element


        /// <summary> 観察範囲長方形の始祖X （観察原点の左下頂点が始祖原点）[mm]</summary>
        private decimal observableAreaRectX_mm = default(decimal);
        /// <summary> 観察範囲長方形の始祖X[mm]</summary>
        public decimal ObservableAreaRectX_mm
        {
            // X and Y of the observable rectangle feed XOffset_mm and YOffset_mm together with
            // Width_mm, Depth_mm and the rectangle size. None of them is checked against the plate
            // size.
            set { observableAreaRectX_mm = value; }
            get { return observableAreaRectX_mm; }
        }

        /// <summary> 観察範囲長方形の始祖Y （観察原点の左下頂点が始祖原点）[mm]</summary>
        private decimal observableAreaRectY_mm = default(decimal);
        /// <summary> 観察範囲長方形の始祖Y[mm]</summary>
        public decimal ObservableAreaRectY_mm
        {
            set { observableAreaRectY_mm = value; }
            get { return observableAreaRectY_mm; }
        }

        /// <summary> 観察範囲長方形の横幅[mm]</summary>
        private decimal observableAreaRectWidth_mm = default(decimal);
        /// <summary> 観察範囲長方形の横幅[mm]</summary>
        public decimal ObservableAreaRectWidth_mm
        {
            set { observableAreaRectWidth_mm = value; }
            get { return observableAreaRectWidth_mm; }
        }

        /// <summary> 観察範囲長方形の高さ[mm]</summary>
        private decimal observableAreaRectHeight_mm = default(decimal);
        /// <summary> 観察範囲長方形の高さ[mm]</summary>
        public decimal ObservableAreaRectHeight_mm
        {
            // Example for XOffset_mm and YOffset_mm: width 26, rectangle width 20 and X 1 give
            // -((26-20)/2-1) = -2; depth 76, rectangle height 70 and Y 1 give (76-70)/2-1 = 2.
            // Only the X result is negated.
            set { observableAreaRectHeight_mm = value; }
            get { return observableAreaRectHeight_mm; }
        }

        /// <summary>　カバーグラスZオフセット値。ICMに登録する。負号つけて[mm]。未定義(＋)の場合のデフォルト値：0(mm) </summary>
        private decimal coverGlassZOffset_mm = default(decimal);
        /// <summary>　カバーグラスZオフセット値。ICMに登録する。負号つけて[mm]。未定義(＋)の場合のデフォルト値：0(mm) </summary>
        public decimal CoverGlassZOffset_mm
        {
            // Negated in OffsetFromObservOrigin_mm: a stored -0.2 with the shared dish offset at 0
            // gives 0.2. Loading reads it from the CoverGlassZOffset attribute, which is required.
            set { coverGlassZOffset_mm = value; }
            get { return coverGlassZOffset_mm; }
        }

        /// <summary>FellowのTop観察可能なスライドガラスの厚み [mm]。未定義の場合のデフォルト値：1.0mm </summary>
        public decimal SlideGlassThickness_mm { set; get; } = 1.0M;

        /// <summary> CellPosition (TopかBottom)、観察可能領域下限位置を決める・スライドグラスの厚みの定義に必要 </summary>
        public ECellPosition CellPosition { set; get; } = ECellPosition.Bottom;


        /// <summary> ウェル列数 </summary>
        private int columnCount=0;
        /// <summary> ウェル列数 </summary>
        public int ColumnCount
        {
            // ColumnCount and RowCount multiply into WellCount (1 × 4 = 4 for the four-well
            // preset). They are the only layout fields Equals compares.
            set { columnCount = value; }
            get { return columnCount; }
        }

        /// <summary> ウェル行数 </summary>
        private int rowCount=0;
        /// <summary> ウェル行数 </summary>
        public int RowCount
        {
            set { rowCount = value; }
            get { return rowCount; }
        }

        /// <summary> プレートの幅 [mm]</summary>
        private decimal width_mm = 76.0M;
        /// <summary> プレートの幅 [mm]</summary>
        public decimal Width_mm
        {
            // Field initializers give 76, 8 and 26 mm for width, height and depth. A loaded file
            // always overwrites them because the PlateParameter attributes are required, and both
            // presets set 26, 1 and 76 instead.
            set { width_mm = value; }
            get { return width_mm; }
        }

        /// <summary> プレートの高さ [mm]</summary>
        private decimal height_mm = 8.0M;
        /// <summary> プレートの高さ [mm]</summary>
        public decimal Height_mm
        {
            set { height_mm = value; }
            get { return height_mm; }
        }

        /// <summary> プレートの長さ </summary>
        private decimal depth_mm = 26.0M;
        /// <summary> プレートの長さ </summary>
        public decimal Depth_mm
        {
            set { depth_mm = value; }
            get { return depth_mm; }
        }

        /// <summary> ウェル列ピッチ </summary>
        private decimal columnPitch_mm = default(decimal);
        /// <summary> ウェル列ピッチ </summary>
        public decimal ColumnPitch_mm
        {
            set { columnPitch_mm = value; }
            get { return columnPitch_mm; }
        }

        /// <summary> ウェル行ピッチ </summary>
        private decimal rowPitch_mm = default(decimal);
        /// <summary> ウェル行ピッチ </summary>
        public decimal RowPitch_mm
        {
            set { rowPitch_mm = value; }
            get { return rowPitch_mm; }
        }

        /// <summary> 左備え </summary>
        private decimal leftMargin_mm = default(decimal);
        /// <summary> 左備え </summary>
        public decimal LeftMargin_mm
        {
            set { leftMargin_mm = value; }
            get { return leftMargin_mm; }
        }

        /// <summary> 左備え </summary>
        private decimal leftMarginOffset_mm = default(decimal);
        /// <summary> 左備え </summary>
        public decimal LeftMarginOffset_mm
        {
            set { leftMarginOffset_mm = value; }
            get { return leftMarginOffset_mm; }
        }

        /// <summary> 上備え </summary>
        private decimal topMargin_mm = default(decimal);
        /// <summary> 上備え </summary>
        public decimal TopMargin_mm
        {
            set { topMargin_mm = value; }
            get { return topMargin_mm; }
        }

        /// <summary>
        /// Written and read with the other WellLocation attributes; like LeftMarginOffset_mm it
        /// defaults to 0, and neither preset sets it.
        /// </summary>
        private decimal topMarginOffset_mm = default(decimal);
        /// <summary> 上備えオフセット </summary>
        public decimal TopMarginOffset_mm
        {
            set { topMarginOffset_mm = value; }
            get { return topMarginOffset_mm; }
        }

        /// <summary> ウェルの上部X方向幅 [mm] </summary>
        private decimal wellTopWidth_mm = default(decimal);
        /// <summary> ウェルの上部X方向幅 [mm] </summary>
        public decimal WellTopWidth_mm
        {
            set { wellTopWidth_mm = value; }
            get { return wellTopWidth_mm; }
        }

        /// <summary> ウェルの上部Y方向長[mm] </summary>
        private decimal wellTopHeight_mm = default(decimal);
        /// <summary> ウェルの上部Y方向長[mm] </summary>
        public decimal WellTopHeight_mm
        {
            set { wellTopHeight_mm = value; }
            get { return wellTopHeight_mm; }
        }

        /// <summary> ウェルの下部X方向幅[mm] </summary>
        private decimal wellBottomWidth_mm = default(decimal);
        /// <summary> ウェルの下部X方向幅[mm] </summary>
        public decimal WellBottomWidth_mm
        {
            set { wellBottomWidth_mm = value; }
            get { return wellBottomWidth_mm; }
        }

        /// <summary> ウェルの下部Y方向長[mm] </summary>
        private decimal wellBottomHeight_mm = default(decimal);
        /// <summary> ウェルの下部Y方向長[mm] </summary>
        public decimal WellBottomHeight_mm
        {
            set { wellBottomHeight_mm = value; }
            get { return wellBottomHeight_mm; }
        }

        /// <summary> ウェルの形状 </summary>
        private ShapeType wellShape = ShapeType.Rectangle;
        /// <summary> ウェルの形状 </summary>
        [XmlIgnore]
        public ShapeType WellShape
        {
            // [XmlIgnore] only affects XmlSerializer. The XElement path here still writes
            // WellShape as its enum name and parses it back with Enum.Parse.
            set { wellShape = value; }
            get { return wellShape; }
        }

        /// <summary> ウェル体積[μl] </summary>
        private decimal wellVolume_ul = default(decimal);
        /// <summary> ウェル体積[μl] </summary>
        public decimal WellVolume_ul
        {
            // Neither preset sets it, so it is 0 in both.
            set { wellVolume_ul = value; }
            get { return wellVolume_ul; }
        }

        /// <summary> ウェル数 (=RowCount * ColumnCount)</summary>
        [XmlIgnore]
        public int WellCount => this.RowCount * this.ColumnCount;


        #region Prop Override
        /// <summary>
        /// コンテナ種別名
        /// </summary>
        public override string ContainerTypeName => "Prepared Slide";

        /// <summary>
        /// コンテナタイプ
        /// </summary>
        public override ESampleContainerType ContainerType => ESampleContainerType.PreparedSlide;

        /// <summary>
        /// 試料厚
        /// </summary>
        [XmlIgnore]
        public override decimal SampleThickness_mm => this.CellPosition == ECellPosition.Bottom ? 
                                                                                    this.CoverGlassThickness_mm : 
                                                                                    this.CoverGlassThickness_mm + this.SlideGlassThickness_mm;

        /// <summary> プレートWidthにより求めたObservableAreaRectの中央位置のプレート始祖からのX座標 (Prop) [mm] </summary>
        [XmlIgnore]
        public decimal XOffset_mm => -((this.Width_mm - this.ObservableAreaRectWidth_mm) / 2 - this.ObservableAreaRectX_mm);

        /// <summary> プレートWidthにより求めたObservableAreaRectの中央位置のプレート始祖からのY座標 (Prop) [mm] </summary>
        [XmlIgnore]
        public decimal YOffset_mm => (this.Depth_mm - this.ObservableAreaRectHeight_mm) / 2 - this.ObservableAreaRectY_mm;

        /// <summary>
        ///         
        /// 観察原点底面へのOffset値(補正後)[mm]
        /// 観察原点底面＝CoverGlass＋Dish＋さらにSlideGlass(必要なら)
        /// </summary>
        [XmlIgnore]
        public override decimal OffsetFromObservOrigin_mm => -this.coverGlassZOffset_mm - Dish.GeneralDishesBottomOffset_mm;

        /// <summary>
        /// AF2ndPeekが可能かどうか
        /// Bottomタイプの場合、2nd_Peek下限にSlideGlassが規定されてしまい、Reflectionが出来なくなるため
        /// </summary>
        [XmlIgnore]
        public override bool IsAF2ndPeekDetectable => this.CellPosition == ECellPosition.Top;
        #endregion


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PreparedSlide()
        {
            // Gives every new instance the struct version of this class, including the empty one
            // that GetInstance fills from XML.
            this.StructVersion = Struct_Version;
        }

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            // Example: the one-well preset gives "Prepared Slide#1, Unspecified, GeneralSlide
            // Slide W:26.0, D:76.0"; a decimal keeps the scale it was given, hence "26.0".
            return this.ContainerTypeName + "#" + this.ID_Number + ", " + this.Manufacturer + ", " + this.ProductID
                + " Slide W:" + this.Width_mm + ", D:" + this.Depth_mm;
        }

        /// <summary>
        /// Rebuilds the file name from File_Name_Prefix, manufacturer and product ID, for example
        /// "PS_Unspecified_GeneralSlide".
        /// </summary>
        public override void UpdateFilename()
        {
            // With no FileInformation it does nothing and creates none.
            if (FileInformation != null)
            {
                FileInformation.Name = File_Name_Prefix + "_" + this.Manufacturer + "_" + this.ProductID;
            }
        }

        /// <summary>
        /// Only manufacturer and product ID separated by a space, without the type name, ID or
        /// dimensions that ToString adds.
        /// </summary>
        public override string ToInformation()
        {
            return Manufacturer + " " + ProductID;
        }

        /// <summary>
        /// SampleContainerがPreparedSlideか判定
        /// </summary>
        /// <param name="contener"></param>
        /// <returns></returns>
        public static bool IsPreparedSlide(SampleContainer contener)
        {
            // True for an instance of this class or a subclass, except one that is also a
            // CoverGlassChamber. A null argument gives false because the is test fails on null.
            return contener is PreparedSlide && !(contener is CoverGlassChamber);
        }

        #region ロード・セーブ
        /// <summary>
        /// PreparedSlide.cs用のXMLファイルからPreparedSlideを生成する
        /// </summary>
        /// <param name="path"></param>
        public static PreparedSlide Load(String path)
        {
            // Reads the file into an element, builds the slide from it and records the source path
            // in ReadPath.
            XElement element = ICMSchemaUtil.Load(path);
            PreparedSlide instance = GetInstance(element);
            if (instance != null) instance.ReadPath = path;

            return instance;
        }

        /// <summary>
        ///　XMLファイルへ保存するメソッド
        /// </summary>
        /// <param name="path">ファイルの絶対パス</param>
        public override void Save(String path)
        {
            // Writes the full form from GetElement, not the reduced hash form.
            ICMSchemaUtil.Save(path, this.GetElement());
        }

        /// <summary>
        /// XElementからインスタンスの作製を行う
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static PreparedSlide GetInstance(XElement element)
        {
            // A fresh instance keeps its field defaults, such as SlideGlassThickness_mm 1.0 and
            // CellPosition Bottom, wherever the file leaves out an optional attribute.
            PreparedSlide plate = new PreparedSlide();
            plate.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return plate;
        }

        /// <summary>
        /// XElementへクラスメンバを格納するメソッド
        /// </summary>
        /// <returns></returns>
        public override XElement GetElement()
        {
            // Passes true as the full-set flag; this is the element Save writes.
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + PreparedSlide.Element_Name);
            this.SetValuesToXElement(element, ns, true);
            return element;
        }

        /// <summary>
        /// 自身スクリプトファイル名取得用
        /// </summary>
        /// <returns></returns>
        public override XElement GetHashInformationElement()
        {
            // Same children as GetElement but with the flag false, which only the base uses. The
            // xmlns:icm declaration lets the element carry its own prefix mapping.
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + PreparedSlide.Element_Name);
            this.SetValuesToXElement(element, ns, false);
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);
            return element;
        }
        #endregion

        #region 格納
        /// <summary>
        /// クラスメンバを格納する。
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="ns">XML Namespace</param>
        protected override void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            // Children are added in a fixed order: base content, PreparedSlideParameter,
            // PlateParameter, WellLocation, WellParameter. Reading looks each child up by name, so
            // loading does not depend on this order.
            base.SetValuesToXElement(element, ns, isFullSetMode);

            XElement paramElement = new XElement(ns + PreparedSlide.Parameter_Element_Name);
            paramElement.SetAttributeValue(ns + "ObservableAreaRectX", this.ObservableAreaRectX_mm);
            paramElement.SetAttributeValue(ns + "ObservableAreaRectY", this.ObservableAreaRectY_mm);
            paramElement.SetAttributeValue(ns + "ObservableAreaRectWidth", this.ObservableAreaRectWidth_mm);
            // The attribute name ObservableAreaRectHeigh is spelled the same way when reading, and
            // files already written carry it, so changing one side alone breaks loading.
            paramElement.SetAttributeValue(ns + "ObservableAreaRectHeigh", this.ObservableAreaRectHeight_mm);
            paramElement.SetAttributeValue(ns + "CoverGlassZOffset", this.CoverGlassZOffset_mm);
            paramElement.SetAttributeValue(ns + "SlideGlassThickness", this.SlideGlassThickness_mm);
            // Stored as the enum member name so that Enum.Parse can turn it back; renaming an
            // ECellPosition member would make older files fail to load.
            paramElement.SetAttributeValue(ns + "CellPosition", this.CellPosition.ToString());
            element.Add(paramElement);

            element.Add(this.GetEelementPlateParameter());
            element.Add(this.GetEelementWellLocation());
            element.Add(this.GetEelementWellParamter());
        }


        /// <summary>
        /// クラスメンバにXMLファイルからの値を格納する
        /// </summary>
        /// <param name="element">値が格納されたXML Element</param>
        /// <param name="ns">XML Namespace</param>
        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            base.SetValuesFromXElement(element, ns);

            XElement paramElement = element.Element(ns + PreparedSlide.Parameter_Element_Name);
            this.ObservableAreaRectX_mm     = (decimal)paramElement.Attribute(ns + "ObservableAreaRectX");
            this.ObservableAreaRectY_mm     = (decimal)paramElement.Attribute(ns + "ObservableAreaRectY");
            this.ObservableAreaRectWidth_mm = (decimal)paramElement.Attribute(ns + "ObservableAreaRectWidth");
            this.ObservableAreaRectHeight_mm= (decimal)paramElement.Attribute(ns + "ObservableAreaRectHeigh");
            // These five attributes are required; the explicit decimal conversion throws when one
            // of them is missing.
            this.CoverGlassZOffset_mm       = (decimal)paramElement.Attribute(ns + "CoverGlassZOffset");

            // SlideGlassThickness and CellPosition are optional. When one is absent, the instance
            // keeps its current value, which is 1.0 mm or Bottom for a new instance from
            // GetInstance.
            XAttribute slideGlassThicknessAttribute = paramElement.Attribute(ns + "SlideGlassThickness");
            if (slideGlassThicknessAttribute != null)
            {
                this.SlideGlassThickness_mm = (decimal)slideGlassThicknessAttribute;
            }
            XAttribute cellPosition = paramElement.Attribute(ns + "CellPosition");
            if (cellPosition != null)
            {
                // Enum.Parse here is case-sensitive and throws on a name that is not an
                // ECellPosition member.
                this.CellPosition = (ECellPosition)Enum.Parse(typeof(ECellPosition), cellPosition.Value);
            }            

            // Each child is looked up by name and handed to its reader. If one is missing, the
            // reader receives null and throws on its first attribute access.
            this.SetValuesFromXElementPlateParameter(element.Element(ns + PreparedSlide.PlateParameter_Element_Name), ns);
            this.SetValuesFromXElementWellLocation(element.Element(ns + PreparedSlide.WellLocation_Element_Name), ns);
            this.SetValuesFromXElementWellParamter(element.Element(ns + PreparedSlide.WellParameter_Element_Name), ns);
        }

        #region GetElement
        /// <summary>
        /// プレートパラメータElementを返す
        /// </summary>
        /// <returns></returns>
        private XElement GetEelementPlateParameter()
        {
            // Attribute names here must stay in step with SetValuesFromXElementPlateParameter,
            // which reads all five as required.
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + PreparedSlide.PlateParameter_Element_Name);
            element.SetAttributeValue(ns + "ColumnCount", this.ColumnCount);
            element.SetAttributeValue(ns + "RowCount", this.RowCount);
            element.SetAttributeValue(ns + "Width", this.Width_mm);
            element.SetAttributeValue(ns + "Height", this.Height_mm);
            element.SetAttributeValue(ns + "Depth", this.Depth_mm);

            return element;
        }

        /// <summary>
        /// Pitches, margins and margin offsets that lay out the well grid;
        /// SetValuesFromXElementWellLocation reads all six back as required attributes.
        /// </summary>
        private XElement GetEelementWellLocation()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + PreparedSlide.WellLocation_Element_Name);
            element.SetAttributeValue(ns + "ColumnPitch", this.ColumnPitch_mm);
            element.SetAttributeValue(ns + "RowPitch", this.RowPitch_mm);
            element.SetAttributeValue(ns + "LeftMargin", this.LeftMargin_mm);
            element.SetAttributeValue(ns + "LeftMarginOffset", this.LeftMarginOffset_mm);
            element.SetAttributeValue(ns + "TopMargin", this.TopMargin_mm);
            element.SetAttributeValue(ns + "TopMarginOffset", this.TopMarginOffset_mm);

            return element;
        }

        /// <summary>
        /// Top and bottom well sizes, volume and shape; SetValuesFromXElementWellParamter reads
        /// each back under the same name.
        /// </summary>
        private XElement GetEelementWellParamter()
        {
            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + PreparedSlide.WellParameter_Element_Name);
            element.SetAttributeValue(ns + "WellTopWidth", this.WellTopWidth_mm);
            element.SetAttributeValue(ns + "WellTopHeight", this.WellTopHeight_mm);
            element.SetAttributeValue(ns + "WellBottomWidth", this.WellBottomWidth_mm);
            element.SetAttributeValue(ns + "WellBottomHeight", this.WellBottomHeight_mm);
            element.SetAttributeValue(ns + "WellVolume", this.WellVolume_ul);
            // The enum is stored as its member name, which SetValuesFromXElementWellParamter
            // parses back with Enum.Parse.
            element.SetAttributeValue(ns + "WellShape", this.WellShape);

            return element;
        }
        #endregion GetElement

        #region SetValuesFromXElement
        /// <summary>
        /// Counts go through the int conversion, so text such as "1.5" in ColumnCount throws
        /// instead of being truncated.
        /// </summary>
        private void SetValuesFromXElementPlateParameter(XElement element, XNamespace ns)
        {
            this.ColumnCount = (int)element.Attribute(ns + "ColumnCount");
            this.RowCount = (int)element.Attribute(ns + "RowCount");
            this.Width_mm = (decimal)element.Attribute(ns + "Width");
            this.Height_mm = (decimal)element.Attribute(ns + "Height");
            this.Depth_mm = (decimal)element.Attribute(ns + "Depth");
        }

        private void SetValuesFromXElementWellLocation(XElement element, XNamespace ns)
        {
            this.ColumnPitch_mm = (decimal)element.Attribute(ns + "ColumnPitch");
            this.RowPitch_mm = (decimal)element.Attribute(ns + "RowPitch");
            this.LeftMargin_mm = (decimal)element.Attribute(ns + "LeftMargin");
            this.LeftMarginOffset_mm = (decimal)element.Attribute(ns + "LeftMarginOffset");
            this.TopMargin_mm = (decimal)element.Attribute(ns + "TopMargin");
            this.TopMarginOffset_mm = (decimal)element.Attribute(ns + "TopMarginOffset");
        }

        private void SetValuesFromXElementWellParamter(XElement element, XNamespace ns)
        {
            this.WellTopWidth_mm = (decimal)element.Attribute(ns + "WellTopWidth");
            this.WellTopHeight_mm = (decimal)element.Attribute(ns + "WellTopHeight");
            this.WellBottomWidth_mm = (decimal)element.Attribute(ns + "WellBottomWidth");
            this.WellBottomHeight_mm = (decimal)element.Attribute(ns + "WellBottomHeight");
            this.WellVolume_ul = (decimal)element.Attribute(ns + "WellVolume");
            // Unlike the values above, WellShape is read through .Value, so a missing attribute
            // throws a NullReferenceException rather than the conversion's exception.
            this.WellShape = (ShapeType)Enum.Parse(typeof(ShapeType), element.Attribute(ns + "WellShape").Value);
        }
        #endregion SetValuesFromXElement
        #endregion 格納

        #region クローン
        /// <summary>
        /// クローンメソッド(自作)。
        /// </summary>
        public override object Clone()
        {
            // The fields of this class are decimals, ints and enums, so MemberwiseClone gives the
            // clone values independent of the original. The copy then goes to the base's
            // SetValuesFromCloneObject for the members the base holds.
            PreparedSlide returnPlate = (PreparedSlide)this.MemberwiseClone();
            base.SetValuesFromCloneObject(returnPlate);
            return returnPlate;
        }
        #endregion


        #region デフォルト値
        /// <summary>
        /// 汎用Slideのデフォルト値
        /// </summary>
        public static PreparedSlide GenDefault_GeneralSlide()
        {
            string manufacturer = "Unspecified";
            string productID = "GeneralSlide";

            // One-well slide. The observable rectangle is left at 0, so XOffset_mm is
            // -((26-0)/2-0) = -13 and YOffset_mm is (76-0)/2-0 = 38. With CellPosition Bottom,
            // SampleThickness_mm is the cover glass alone, 0.170; for Top it would be 0.170 + 1.2
            // = 1.370.
            return 
                new PreparedSlide()
                {
                    StructVersion = Struct_Version,
                    ID_Number     = "1",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "PS_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer  = manufacturer,
                    ProductID     = productID,
                    Width_mm                 =  26.0M,    
                    Height_mm                =   1M,
                    Depth_mm                 =  76.0M,
                    SlideGlassThickness_mm   =   1.2M,
                    CellPosition             = ECellPosition.Bottom,
                    CoverGlassMaterial       = MaterialType.Glass,
                    CoverGlassThickness_mm = 0.170M,
                    CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                    ColumnCount              =   1,
                    RowCount                 =   1,
                    LeftMargin_mm            =  13.5M,
                    TopMargin_mm             =  38.0M,
                    WellTopWidth_mm          =  11.0M,
                    WellTopHeight_mm         =  25.0M,
                    WellBottomWidth_mm       =  11.0M,
                    WellBottomHeight_mm      =  25.0M,
                    ColumnPitch_mm           =  11.0M,
                    RowPitch_mm              =  25.0M                    
                };
        }

        /// <summary>
        /// 汎用PreparedSlideのデフォルト値
        /// </summary>
        public static PreparedSlide GenDefault_General4WellSlide()
        {
            // The manufacturer string ends in a space, which carries into the file name
            // "PS_Unspecified _General4WellSlide" and into ToInformation.
            string manufacturer = "Unspecified ";
            string productID = "General4WellSlide";

            // Four 11 × 11 mm wells in one column at a 13 mm row pitch, starting 13 mm from the
            // top; WellCount is 1 × 4 = 4.
            return
                new PreparedSlide()
                {
                    StructVersion = Struct_Version,
                    ID_Number = "2",
                    IsOriginalData = true,
                    FileInformation = new FileInformation() { Name = "PS_" + manufacturer + "_" + productID, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                    Manufacturer = manufacturer,
                    ProductID = productID,
                    Width_mm = 26.0M,
                    Height_mm = 1M,
                    Depth_mm = 76.0M,
                    SlideGlassThickness_mm = 1.2M,
                    CellPosition = ECellPosition.Bottom,
                    CoverGlassMaterial = MaterialType.Glass,
                    CoverGlassThickness_mm = 0.170M,
                    CoverGlassRefractiveIndex = RefractiveIndexes.Glass,
                    ColumnCount = 1,
                    RowCount = 4,
                    LeftMargin_mm = 13.5M,
                    TopMargin_mm = 13.0M,
                    WellTopWidth_mm = 11.0M,
                    WellTopHeight_mm = 11.0M,
                    WellBottomWidth_mm = 11.0M,
                    WellBottomHeight_mm = 11.0M,
                    ColumnPitch_mm = 13.0M,
                    RowPitch_mm = 13.0M
                };
        }
        #endregion デフォルト値


        #region 比較
        /// <summary>
        /// 必要最小限の情報が等しいかどうか
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool Equals(SampleContainer other)
        {
            // If other is not a PreparedSlide, otherContainer is null. The && chain reaches it
            // only after base.Equals has returned true, and dereferencing it then throws.
            PreparedSlide otherContainer = other as PreparedSlide;

            // Equality rests only on the base comparison plus the row and column counts, so two
            // slides with different pitches, margins, plate size or well geometry still compare
            // equal.
            return base.Equals(other) &&
                this.RowCount == otherContainer.RowCount &&
                this.ColumnCount == otherContainer.ColumnCount;
        }
        #endregion 比較
    }
}
