/*
 * Describes a multi-well plate as a sample container: grid counts, outer size, well pitch, margins
 * and well geometry, on top of the cover-glass and focus values of the base class. GetElement and
 * GetInstance move a plate to and from XML by pairing the base writer and reader with three child
 * elements (PlateParameter, WellLocation, WellParameter), and Save and Load wrap them with file
 * access through ICMSchemaUtil. A second, reduced element is built for hashing. Static factories
 * build a built-in catalogue, and the R103 and R104 list builders number it and record older
 * hashes, which UpdateVersionLoadFile uses to upgrade a matching version 1.0 file on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Marked serializable; the computed members below carry XmlIgnore so XmlSerializer skips them,
    /// while the XElement code in this class writes every plate field explicitly.
    /// </summary>
    [Serializable]
    // A handling container (HandlingSampleContainer, which names Microplate among its kinds), so the
    // collection of handled containers (044 ContainersInformation) can hold plates.
    public class Microplate : HandlingSampleContainer, ICloneable, IWellHandling
    {
        /// <summary>
        /// Root element name written by GetElement and GetHashInformationElement and also returned
        /// as ContainerTypeName, so changing it changes both the stored XML and the displayed type
        /// name.
        /// </summary>
        public const string Element_Name = "Microplate";
        /// <summary>
        /// Child element with column and row counts and outer size; SetValuesFromXElement looks it
        /// up by this exact name, so files written under another name could no longer be read.
        /// </summary>
        public const string Parameter_Element_Name = "PlateParameter";
        /// <summary>
        /// Child element with pitches and margins, read back by SetValuesFromXElementWellLocation.
        /// </summary>
        public const string WellLocation_Element_Name = "WellLocation";
        /// <summary>
        /// Child element with well size, volume and shape, read back by
        /// SetValuesFromXElementWellParamter.
        /// </summary>
        public const string WellParameter_Element_Name = "WellParameter";

        /// <summary>
        /// Structure version assigned in the constructor and again in every factory below.
        /// </summary>
        public const string Struct_Version = "1.0";
        /// <summary>
        /// File version stamped into FileInformation by every factory, and the version
        /// UpdateVersionLoadFile moves a recognised old default up to.
        /// </summary>
        public const string Current_Version = "2.0";
        /// <summary>
        /// Older file version: R103 entries are stamped with it, and UpdateVersionLoadFile upgrades
        /// a loaded plate only while its own file version still equals it.
        /// </summary>
        public const string Current_Version1_0 = "1.0";
        /// <summary>
        /// Filename prefix: with manufacturer "A" and product "B", UpdateFilename and the factories
        /// both produce "MP_A_B".
        /// </summary>
        public const string File_Name_Prefix = "MP";

        /// <summary>
        /// Backing fields for the plate geometry; the property accessors do no checking, so zero or
        /// negative counts and sizes are stored exactly as given and flow straight into WellCount
        /// and the XML.
        /// </summary>
        private int columnCount;
        private int rowCount;
        private decimal width_mm;
        private decimal height_mm;
        private decimal depth_mm;
        private decimal columnPitch_mm;
        private decimal rowPitch_mm;
        private decimal leftMargin_mm;
        private decimal leftMarginOffset_mm;
        private decimal topMargin_mm;
        private decimal topMarginOffset_mm;
        private decimal wellTopWidth_mm;
        private decimal wellTopHeight_mm;
        private decimal wellBottomWidth_mm;
        private decimal wellBottomHeight_mm;
        private decimal wellVolume_ul;
        private ShapeType wellShape;

        /// <summary>
        /// Every instance, whether built here by GetInstance or through a factory initializer,
        /// starts with the struct version "1.0".
        /// </summary>
        public Microplate()
        {
            StructVersion = Struct_Version;
        }

        /// <summary>
        /// Count of columns.
        /// </summary>
        public int ColumnCount { get => columnCount; set => columnCount = value; }
        /// <summary>
        /// Count of rows.
        /// </summary>
        public int RowCount { get => rowCount; set => rowCount = value; }
        /// <summary>
        /// The width (X direction) of microplate.
        /// </summary>
        public decimal Width_mm { get => width_mm; set => width_mm = value; }
        /// <summary>
        /// The height (Z direction) of microplate
        /// </summary>
        public decimal Height_mm { get => height_mm; set => height_mm = value; }
        /// <summary>
        /// The depth (Y direction) of microplate.
        /// </summary>
        public decimal Depth_mm { get => depth_mm; set => depth_mm = value; }
        /// <summary>
        /// The pitch of X axis direction.
        /// </summary>
        public decimal ColumnPitch_mm { get => columnPitch_mm; set => columnPitch_mm = value; }
        /// <summary>
        /// The pitch of Y axis direction.
        /// </summary>
        public decimal RowPitch_mm { get => rowPitch_mm; set => rowPitch_mm = value; }
        /// <summary>
        /// The margin between X = 0 line and most left chanber end.
        /// Chamber location = LeftMargin_mm + Well top diameter /2 + Column position * Column pitch
        /// </summary>
        public decimal LeftMargin_mm { get => leftMargin_mm; set => leftMargin_mm = value; }
        /// <summary>
        /// One level above the margin
        /// </summary>
        public decimal LeftMarginOffset_mm { get => leftMarginOffset_mm; set => leftMarginOffset_mm = value; }
        /// <summary>
        /// The margin between Y = 0 line and most front chanber end.  
        /// Chamber location = TopMargin_mm + Well top diameter + Row position * ColumnPitch_mm
        /// </summary>
        public decimal TopMargin_mm { get => topMargin_mm; set => topMargin_mm = value; }
        /// <summary>
        /// One level above the margin
        /// </summary>
        public decimal TopMarginOffset_mm { get => topMarginOffset_mm; set => topMarginOffset_mm = value; }
        /// <summary>
        /// Diameters of Top of wells
        /// </summary>
        public decimal WellTopWidth_mm { get => wellTopWidth_mm; set => wellTopWidth_mm = value; }
        /// <summary>
        /// Diameters of Top of wells
        /// </summary>
        public decimal WellTopHeight_mm { get => wellTopHeight_mm; set => wellTopHeight_mm = value; }
        /// <summary>
        /// Diameters of Bottom of wells
        /// </summary>
        public decimal WellBottomWidth_mm { get => wellBottomWidth_mm; set => wellBottomWidth_mm = value; }
        /// <summary>
        /// Diameters of Bottom of wells
        /// </summary>
        public decimal WellBottomHeight_mm { get => wellBottomHeight_mm; set => wellBottomHeight_mm = value; }
        /// <summary>
        /// Well volume(uL)  
        /// </summary>
        public decimal WellVolume_ul { get => wellVolume_ul; set => wellVolume_ul = value; }

        /// <summary>
        /// Rectangle, Round
        /// </summary>
        public ShapeType WellShape { get => wellShape; set => wellShape = value; }

        /// <summary>
        /// Fixed to the XML root name, so each plate reports the same type name whatever its
        /// manufacturer or product.
        /// </summary>
        public override string ContainerTypeName
        {
            get { return Element_Name; }
        }

        /// <summary>
        /// Fixed container kind; callers that switch on ESampleContainerType treat every instance
        /// of this class as a plate.
        /// </summary>
        public override ESampleContainerType ContainerType
        {
            get { return ESampleContainerType.Microplate; }
        }

        /// <summary>
        /// Fixed handling kind, letting plates sit in collections of handling containers next to
        /// other kinds.
        /// </summary>
        public override EHandlingSampleContainerType HandlingContainerType
        {
            get { return EHandlingSampleContainerType.Microplate; }
        }

        /// <summary>
        /// Not stored: a plate's sample thickness is its cover-glass thickness, so a plate with
        /// 0.175 mm cover glass reports 0.175 here.
        /// </summary>
        [XmlIgnore]
        public override decimal SampleThickness_mm
        {
            get { return CoverGlassThickness_mm; }
        }

        /// <summary>
        /// Derived, never stored: a 2 by 3 plate gives 6, an 8 by 12 plate 96. Zero in either count
        /// gives zero wells.
        /// </summary>
        [XmlIgnore]
        public int WellCount
        {
            get
            {
                return RowCount * ColumnCount;
            }
        }


        /// <summary>
        /// Only the setter differs from the base. The getter still reads through the base class.
        /// </summary>
        [XmlIgnore]
        public override decimal AFCorrectedBottomOffset_mm
        {
            get => base.AFCorrectedBottomOffset_mm;
            set
            {
                // A value of zero is kept as zero; any other value is stored with the cover-glass
                // thickness taken off. With thickness 0.175 mm, setting 1.5 stores 1.325, and
                // setting -0.2 stores -0.375.
                afCrrectedBottomOffset_mm = value == 0m ? 0m : value - CoverGlassThickness_mm;
            }
        }

        /// <summary>
        /// Combines the corrected bottom offset, the general dish bottom offset and the sample
        /// thickness (here the cover-glass thickness), so changing either thickness or the dish
        /// constant shifts the result by the same amount.
        /// </summary>
        public override decimal OffsetFromObservOrigin_mm
        {
            get { return AFCorrectedBottomOffset_mm - Dish.GeneralDishesBottomOffset_mm + SampleThickness_mm; ; }
        }

        /// <summary>
        /// Every plate reports true, whatever its cover material or thickness.
        /// </summary>
        [XmlIgnore]
        public override bool IsAF2ndPeekDetectable
        {
            get { return true; }
        }

        /// <summary>
        /// With ID "3", manufacturer "A", product "B" and an 8 by 12 grid this gives "Microplate#3,
        /// A, B, 96well".
        /// </summary>
        public override string ToString()
        {
            return $"{ContainerTypeName}#{ID_Number}, {Manufacturer}, {ProductID}, {WellCount}well";
        }

        /// <summary>
        /// Keeps the stored filename in step with manufacturer and product after either changes; it
        /// uses the same pattern as the factories.
        /// </summary>
        public override void UpdateFilename()
        {
            // Without file information there is nothing to rename, so the call does nothing.
            if (FileInformation != null)
            {
                FileInformation.Name = File_Name_Prefix + "_" + this.Manufacturer + "_" + this.ProductID;
            }
        }

        /// <summary>
        /// Short label of manufacturer and product joined by one space, without type, ID or well
        /// count.
        /// </summary>
        public override string ToInformation()
        {
            return Manufacturer + " " + ProductID;
        }

        /// <summary>
        /// Reads the whole plate from a file: ICMSchemaUtil loads the XML, GetInstance fills a new
        /// object from it, and the source path is then remembered in ReadPath.
        /// </summary>
        public static Microplate Load(String path)
        {
            // Any error thrown while loading the XML or parsing it leaves this method by that
            // exception, before ReadPath is set.
            Microplate mp = GetInstance(ICMSchemaUtil.Load(path));
            if (mp != null)
                mp.ReadPath = path;
            return mp;
        }

        /// <summary>
        /// Writes the full element, the same one GetElement builds, so what Load reads back is what
        /// this writes.
        /// </summary>
        public override void Save(String path)
        {
            // Uses the full set mode, unlike the hash element, and passes null for the last
            // argument.
            ICMSchemaUtil.Save(path, GetElement(), null);
        }

        /// <summary>
        /// Recognises a loaded plate as one of the old built-in defaults. It rebuilds the current
        /// catalogue, recomputes this plate's hash, and looks for the one catalogue entry whose
        /// legacy hashes contain it. On a match the file version becomes 2.0 and the entry's ID and
        /// legacy list are copied over; with no match the plate is left as it was.
        /// </summary>
        protected override void UpdateVersionLoadFile()
        {
            //データベースの古いデータを読み込みます
            var defaultList = GenDefaultListR104();

            //【最重要】現在のオブジェクトのHASHを更新
            UpdateDataHash();

            //比較
            var matchItem = defaultList.Where(m =>
            {
                // Entries without a legacy list, that is catalogue positions with no R103
                // predecessor, can never match. If two entries did match, SingleOrDefault would
                // throw InvalidOperationException.
                if (m.LegacyHashList != null)
                {
                    // The version test reads this plate's own FileInformation, not the entry's.
                    // Once upgraded to 2.0 the plate matches nothing, so running this a second
                    // time changes nothing.
                    if (m.LegacyHashList.Contains(XMLDataHash.ToString()))
                        return FileInformation.Version == Current_Version1_0;
                    else return false;
                }
                // No legacy list means no match.
                return false;
            }).SingleOrDefault();

            //結果フォーマット
            if (matchItem != null)
            {
                // Marks the file as current so the match is not looked for again on a later load.
                FileInformation.Version = Current_Version;
                // Takes the catalogue's new numbering, for example "4" for the plate that was "2"
                // in the R103 list.
                ID_Number = matchItem.ID_Number;
                // Copies the legacy hashes so the upgraded plate still carries the old hash that
                // identified it.
                LegacyHashList = matchItem.LegacyHashList;
            }
        }
        /// <summary>
        /// Construct a List of the system default microplate.
        /// </summary>
        /// <returns></returns>
        private static List<Microplate> GenDefaultListR103()
        {
            // The older six-plate catalogue, kept only to compute the hashes those plates had
            // under file version 1.0. Its order matters: GenDefaultListR104 reads it by index 0 to
            // 5.
            var result = new List<Microplate>()
            {
                GenDefault_BD353224(),
                GenDefault_SensoPlate_662160(),
                GenDefault_SensoPlate_662896(),
                GenDefault_SensoPlate_655896(),
                GenDefault_SensoPlate_655090(),
                GenDefault_6007430(),
            };
            // IDs run 1 to 6 in list order and overwrite the factories' ID_Number values; here
            // they equal the IDs those factories already set.
            int idCount = 1;
            foreach (var item in result)
            {
                item.ID_Number = idCount.ToString();
                // Overwrites the factories' "2.0" so each entry matches what a file saved under
                // the old version looked like.
                item.FileInformation.Version = Current_Version1_0;
                // The hash is computed last, after the ID and version changes, so it reflects the
                // final state of each entry.
                item.UpdateDataHash();
                idCount++;
            }
            // New objects on every call, so callers can change them without touching other lists.
            return result;
        }
        /// <summary>
        /// The system default microplates the instrument model (044) creates: the current
        /// catalogue (GenDefaultListR104), with its IDs and legacy hashes.
        /// </summary>
        public static List<Microplate> GenDefaultListR106()
        {
            // Builds fresh objects on each call, the same as GenDefaultListR104.
            return GenDefaultListR104();
        }

        /// <summary>
        /// Construct a List of the system default microplate.
        /// </summary>
        /// <returns></returns>
        public static List<Microplate> GenDefaultListR104()
        {
            // Seventeen plates; the position in this list (counting from 1) becomes each plate's
            // ID, so inserting or reordering entries renumbers the plates after that point and
            // breaks the index keys below.
            var result = new List<Microplate>()
            {
                GenDefault_BD353224(),
                GenDefault_IWAKI_EZ_View_3x2(),
                GenDefault_Corning_3513_4x3(),
                GenDefault_SensoPlate_662160(),
                GenDefault_SensoPlate_662896(),
                GenDefault_Eppendorf_0030741_021_6x4(),
                GenDefault_ibidi_82406_6x4(),
                GenDefault_Cornnig_3548_8x6(),
                GenDefault_SensoPlate_655896(),
                GenDefault_SensoPlate_655090(),
                GenDefault_Eppendorf_0030740_030_12x8(),
                GenDefault_Greiner_Screenstar_789836_12x8(),
                GenDefault_6007430(),
                GenDefault_Corning_4581_24x16(),
                GenDefault_Corning_4681_24x16(),
                GenDefault_Greiner_783856_48x32(),
                GenDefault_Greiner_789866_48x32(),
            };

            //タプレートR103の情報を取得
            var oldList = GenDefaultListR103();

            //新しいタプレートと古いタプレートのID番号が異なるので
            //新タプレートのLegacyHashListに古いタプレートのHASHを登録
            var idMapping = new Dictionary<int, List<Microplate>>();
            // Keys are positions in the new list, values are the R103 entries whose hashes carry
            // over. Key 4 takes oldList[1], so the plate that was ID "2" under R103 is recognised
            // as ID "4" here. Lists are used so one new entry could take several old hashes.
            idMapping.Add(1, new List<Microplate> { oldList[0] }); //GenDefault_BD353224();
            idMapping.Add(4, new List<Microplate> { oldList[1] }); //GenDefault_SensoPlate_662160();
            idMapping.Add(5, new List<Microplate> { oldList[2] }); //GenDefault_SensoPlate_662896();
            idMapping.Add(9, new List<Microplate> { oldList[3] }); //GenDefault_SensoPlate_655896();
            idMapping.Add(10, new List<Microplate> { oldList[4] }); //GenDefault_SensoPlate_655090();
            idMapping.Add(13, new List<Microplate> { oldList[5] }); //GenDefault_6007430();

            //LegecyHashListの登録
            int counter = 1;
            // A single pass assigns IDs, attaches legacy hashes and recomputes hashes, in that
            // order.
            foreach (var item in result)
            {
                // IDs 1 to 17 replace whatever each factory set.
                item.ID_Number = counter.ToString();
                // Only the six mapped positions (1, 4, 5, 9, 10, 13) get a legacy list; the others
                // keep their default.
                if (idMapping.ContainsKey(counter))
                {
                    //新タプレートの(idMappingで紐づいた)古い物のHASH取得
                    item.LegacyHashList = idMapping[counter].Select(v => v.XMLDataHash.ToString()).ToList();
                }
                // Computed after the ID and legacy list are set, so the new hash reflects both.
                item.UpdateDataHash();
                counter++;
            }

            // Every entry here carries file version 2.0 from its factory.
            return result;
        }

        /// <summary>
        /// Starts from a fresh object and fills it from the element. Attribute and child lookups
        /// use ICMSchemaUtil.NS, so an element written in another namespace reads as missing.
        /// </summary>
        public static Microplate GetInstance(XElement element)
        {
            Microplate obj = new Microplate();
            // Reads base values first, then the plate's own child elements.
            obj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return obj;
        }

        /// <summary>
        /// Full element used for saving. Its children come in a fixed order: base content, then
        /// PlateParameter, WellLocation and WellParameter.
        /// </summary>
        public override XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // Full set mode: everything the base writes for storage is included.
            SetValuesToXElement(element, ns, true);

            return element;
        }

        /// <summary>
        /// Reduced element for hashing: it holds the same plate geometry as GetElement but only
        /// what the base writes in reduced mode.
        /// </summary>
        public override XElement GetHashInformationElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            //Setters
            SetValuesToXElement(element, ns, false);

            //NamespaceをHASH値計算では、グローバルに
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ns.NamespaceName);

            // Declaring the icm prefix on this root gives the hashed text a fixed namespace
            // declaration.
            return element;
        }

        /// <summary>
        /// Helper method to set values to XElement
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected override void SetValuesToXElement(XElement element, XNamespace ns, bool isFullSetMode)
        {
            // The base writes first, so its content comes before the plate elements; the reader
            // finds elements by name, so this order matters for the text and the hash, not for
            // loading.
            base.SetValuesToXElement(element, ns, isFullSetMode);

            // Counts and outer size are written as namespaced attributes; decimals are written in
            // XML's culture-invariant form, which the casts on load parse back.
            XElement plateParam = new XElement(ns + Parameter_Element_Name);
            plateParam.SetAttributeValue(ns + "ColumnCount", ColumnCount);
            plateParam.SetAttributeValue(ns + "RowCount", RowCount);
            plateParam.SetAttributeValue(ns + "Width", Width_mm);
            plateParam.SetAttributeValue(ns + "Height", Height_mm);
            plateParam.SetAttributeValue(ns + "Depth", Depth_mm);
            element.Add(plateParam);

            // Written in both modes, so changing any pitch, margin or well value changes the hash.
            element.Add(GetEelementWellLocation());
            element.Add(GetEelementWellParamter());
        }

        protected override void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Mirrors SetValuesToXElement: base values first, then the three child elements.
            base.SetValuesFromXElement(element, ns);

            // If PlateParameter is missing this is null and the next line throws.
            XElement plateParam = element.Element(ns + Parameter_Element_Name);
            // Explicit casts of an XAttribute to int or decimal throw when the attribute is
            // absent, so an incomplete file fails to load rather than taking zeros.
            ColumnCount = (int)plateParam.Attribute(ns + "ColumnCount");
            RowCount = (int)plateParam.Attribute(ns + "RowCount");
            Width_mm = (decimal)plateParam.Attribute(ns + "Width");
            Height_mm = (decimal)plateParam.Attribute(ns + "Height");
            Depth_mm = (decimal)plateParam.Attribute(ns + "Depth");

            // Both child elements are required; a missing one reaches the helper as null and fails
            // on its first attribute read.
            SetValuesFromXElementWellLocation(element.Element(ns + WellLocation_Element_Name), ns);
            SetValuesFromXElementWellParamter(element.Element(ns + WellParameter_Element_Name), ns);
        }

        /// <summary>
        /// Builds the WellLocation child from the four margin values and the two pitches.
        /// </summary>
        private XElement GetEelementWellLocation()
        {
            // Takes the namespace from ICMSchemaUtil directly, so it always equals the ns passed
            // to SetValuesToXElement.
            var ns = ICMSchemaUtil.NS;
            XElement welllocParam = new XElement(ns + WellLocation_Element_Name);
            welllocParam.SetAttributeValue(ns + "ColumnPitch", ColumnPitch_mm);
            welllocParam.SetAttributeValue(ns + "RowPitch", RowPitch_mm);
            welllocParam.SetAttributeValue(ns + "LeftMargin", LeftMargin_mm);
            welllocParam.SetAttributeValue(ns + "LeftMarginOffset", LeftMarginOffset_mm);
            welllocParam.SetAttributeValue(ns + "TopMargin", TopMargin_mm);
            welllocParam.SetAttributeValue(ns + "TopMarginOffset", TopMarginOffset_mm);
            return welllocParam;
        }

        /// <summary>
        /// Reads the six location attributes; each is required and must be a valid decimal.
        /// </summary>
        private void SetValuesFromXElementWellLocation(XElement element, XNamespace ns)
        {
            ColumnPitch_mm = (decimal)element.Attribute(ns + "ColumnPitch");
            RowPitch_mm = (decimal)element.Attribute(ns + "RowPitch");
            LeftMargin_mm = (decimal)element.Attribute(ns + "LeftMargin");
            LeftMarginOffset_mm = (decimal)element.Attribute(ns + "LeftMarginOffset");
            TopMargin_mm = (decimal)element.Attribute(ns + "TopMargin");
            TopMarginOffset_mm = (decimal)element.Attribute(ns + "TopMarginOffset");
        }

        /// <summary>
        /// Builds the WellParameter child; the shape is written as its enum name.
        /// </summary>
        private XElement GetEelementWellParamter()
        {
            var ns = ICMSchemaUtil.NS;
            XElement wellParam = new XElement(ns + WellParameter_Element_Name);
            wellParam.SetAttributeValue(ns + "WellTopWidth", WellTopWidth_mm);
            wellParam.SetAttributeValue(ns + "WellTopHeight", WellTopHeight_mm);
            wellParam.SetAttributeValue(ns + "WellBottomWidth", WellBottomWidth_mm);
            wellParam.SetAttributeValue(ns + "WellBottomHeight", WellBottomHeight_mm);
            wellParam.SetAttributeValue(ns + "WellVolume", WellVolume_ul);
            // An enum value is written as its name, for example Round or Rectangle.
            wellParam.SetAttributeValue(ns + "WellShape", WellShape);
            return wellParam;
        }

        /// <summary>
        /// Reads the well sizes and volume, then the shape name.
        /// </summary>
        private void SetValuesFromXElementWellParamter(XElement element, XNamespace ns)
        {
            WellTopWidth_mm = (decimal)element.Attribute(ns + "WellTopWidth");
            WellTopHeight_mm = (decimal)element.Attribute(ns + "WellTopHeight");
            WellBottomWidth_mm = (decimal)element.Attribute(ns + "WellBottomWidth");
            WellBottomHeight_mm = (decimal)element.Attribute(ns + "WellBottomHeight");
            WellVolume_ul = (decimal)element.Attribute(ns + "WellVolume");
            // Enum.Parse is case-sensitive here: "Round" parses, "round" throws ArgumentException,
            // and a missing attribute throws before parsing.
            WellShape = (ShapeType)Enum.Parse(typeof(ShapeType), element.Attribute(ns + "WellShape").Value);
        }

        /// <summary>
        /// Shallow copy first; every plate-specific field is an int, decimal or enum, so those
        /// values are already independent of the source.
        /// </summary>
        public override object Clone()
        {
            // MemberwiseClone copies reference fields by reference; the base call then works on
            // the copy.
            var result = (Microplate)this.MemberwiseClone();

            //copy values from this object
            base.SetValuesFromCloneObject(result);

            // Returned as object to satisfy ICloneable; callers cast back to Microplate.
            return result;
        }

        /// <summary>
        /// IWAKI EZViewLB MP6 5816-006
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_EZViewLB_MP6_5816_006()
        {
            // Factory for a 2 by 3 plate (6 wells) with glass bottom 0.175 mm; column centres span
            // 2 × 38.6 = 77.2 mm and rows 38.6 mm.
            string maker = "IWAKI";
            string pid = "EZViewLB MP6 5816-006";
            // Each call builds a new object with a fresh creation time and file version 2.0, and
            // the filename follows the File_Name_Prefix pattern.
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.175m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.425m,
                RowCount = 2, ColumnCount = 3, WellShape = ShapeType.Round,
                Width_mm = 127.6m, Depth_mm = 85.3m, Height_mm = 13.8m,
                ColumnPitch_mm = 38.6m, RowPitch_mm = 38.6m,
                LeftMargin_mm = 25.2m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 23.35m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 34.25m, WellTopHeight_mm = 34.25m,
                WellBottomWidth_mm = 33.25m, WellBottomHeight_mm = 33.25m,
                WellVolume_ul = 10500
            };
        }

        public static Microplate GenDefault_BD353224()
        {
            // First entry of both catalogues: a 2 by 3 plate with a 1.520 mm plastic bottom, so
            // SampleThickness_mm is 1.52.
            string maker = "BD";
            string pid = "353224";
            // Column centres span 2 × 39.24 = 78.48 mm; ToString on this plate ends with "6well".
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 1.520m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 1.00m,
                RowCount = 2, ColumnCount = 3, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.47m, Height_mm = 20.19m,
                ColumnPitch_mm = 39.24m, RowPitch_mm = 39.24m,
                LeftMargin_mm = 24.57m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 23.11m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 35.71m, WellTopHeight_mm = 35.71m,
                WellBottomWidth_mm = 35.00m, WellBottomHeight_mm = 35.00m,
                WellVolume_ul = 10500
            };
        }

        /// <summary>
        /// iWAKI #4860-024 .2
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_IWAKI_EZ_View_3x2()
        {
            // Second R104 entry: 6 wells, 0.17 mm glass, column centres spanning 2 × 38.2 = 76.4
            // mm, taller at 16.0 mm than the first entry's 20.19 mm is not.
            string maker = "IWAKI";
            string pid = "EZ-View";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.17m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.4m,
                RowCount = 2, ColumnCount = 3, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.47m, Height_mm = 16.0m,
                ColumnPitch_mm = 38.2m, RowPitch_mm = 38.2m,
                LeftMargin_mm = 25.2m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 24.2m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 34.6m, WellTopHeight_mm = 34.6m,
                WellBottomWidth_mm = 34.6m, WellBottomHeight_mm = 34.6m,
                WellVolume_ul = 10500
            };
        }

        /// <summary>
        /// Corning #3513
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_Corning_3513_4x3()
        {
            // Third R104 entry: 3 by 4 = 12 wells at 26.05 mm pitch; column centres span 3 × 26.05
            // = 78.15 mm and row centres 2 × 26.05 = 52.10 mm.
            string maker = "Corning";
            string pid = "3513";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 1.30m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 1.2m,
                RowCount = 3, ColumnCount = 4, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 20.2m,
                ColumnPitch_mm = 26.05m, RowPitch_mm = 26.05m,
                LeftMargin_mm = 24.900m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 16.800m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 22.10m, WellTopHeight_mm = 22.10m,
                WellBottomWidth_mm = 22.10m, WellBottomHeight_mm = 22.10m,
                WellVolume_ul = 130
            };
        }

        public static Microplate GenDefault_EZViewLB_MP24_5826_024()
        {
            // 4 by 6 = 24 wells with factory ID "2"; column centres span 5 × 19.26 = 96.30 mm and
            // rows 3 × 19.26 = 57.78 mm.
            string maker = "IWAKI";
            string pid = "EZViewLB MP24 5826-024";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "2",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.175m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.425m,
                RowCount = 4, ColumnCount = 6, WellShape = ShapeType.Round,
                Width_mm = 127.6m, Depth_mm = 85.3m, Height_mm = 13.8m,
                ColumnPitch_mm = 19.26m, RowPitch_mm = 19.26m,
                LeftMargin_mm = 15.65m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 13.76m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 15.2m, WellTopHeight_mm = 15.2m,
                WellBottomWidth_mm = 14.2m, WellBottomHeight_mm = 14.2m,
                WellVolume_ul = 2500
            };
        }

        /// <summary>
        /// #662160
        /// 24bottom of well, without bottom of microplate.      
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_SensoPlate_662160()
        {
            // R103 index 1 and R104 position 4: 24 wells with a 1.2 mm plastic bottom. With that
            // thickness, setting AFCorrectedBottomOffset_mm to 2.0 stores 0.8.
            string maker = "Greiner";
            string pid = "Tissue Culture  #662160";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "2",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 1.2m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 1.3m,
                RowCount = 4, ColumnCount = 6, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 19m,
                ColumnPitch_mm = 19.5m, RowPitch_mm = 19.5m,
                LeftMargin_mm = 15.13m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 13.49m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 16.28m, WellTopHeight_mm = 16.28m,
                WellBottomWidth_mm = 15.70m, WellBottomHeight_mm = 15.70m,
                WellVolume_ul = 3300
            };
        }

        /// <summary>
        /// SensoPlate 24well
        /// #662896 Coverslip bottom
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_SensoPlate_662896()
        {
            // R103 index 2 and R104 position 5: same grid and pitch as the previous entry but a
            // 0.175 mm glass bottom and 15.56 mm well bottoms.
            string maker = "Greiner";
            string pid = "SensoPlate #662896";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "3",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.175m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 1.125m,
                RowCount = 4, ColumnCount = 6, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 19,
                ColumnPitch_mm = 19.5m, RowPitch_mm = 19.5m,
                LeftMargin_mm = 15.13m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 13.49m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 16.28m, WellTopHeight_mm = 16.28m,
                WellBottomWidth_mm = 15.56m, WellBottomHeight_mm = 15.56m,
                WellVolume_ul = 3300
            };
        }

        /// <summary>
        /// Eppendorf #0030741.021 PP Plate
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_Eppendorf_0030741_021_6x4()
        {
            // R104 position 6: 24 wells at 18.0 mm pitch, so column centres span 90.0 mm and rows
            // 54.0 mm.
            string maker = "Eppendorf";
            string pid = "0030741.021";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.17m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.3m,
                RowCount = 4, ColumnCount = 6, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 15.09m,
                ColumnPitch_mm = 18.0m, RowPitch_mm = 18.0m,
                LeftMargin_mm = 18.9m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 15.7m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 13.2m, WellTopHeight_mm = 13.2m,
                WellBottomWidth_mm = 13.2m, WellBottomHeight_mm = 13.2m,
                WellVolume_ul = 3300
            };
        }

        /// <summary>
        /// ibidi #82406 6x4
        /// well shape:round, resin, 0.2m
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_ibidi_82406_6x4()
        {
            // R104 position 7: 24 wells at 18.9 mm pitch, giving spans of 94.5 mm across columns
            // and 56.7 mm across rows.
            string maker = "ibidi";
            string pid = "82406";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.18m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.5m,
                RowCount = 4, ColumnCount = 6, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 19.0m,
                ColumnPitch_mm = 18.9m, RowPitch_mm = 18.9m,
                LeftMargin_mm = 16.5m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 14.4m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 16.6m, WellTopHeight_mm = 16.6m,
                WellBottomWidth_mm = 16.6m, WellBottomHeight_mm = 16.6m,
                WellVolume_ul = 3300
            };
        }

        /// <summary>
        /// Cornnig #3548 8x6
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_Cornnig_3548_8x6()
        {
            // R104 position 8: 6 by 8 = 48 wells at 13.10 mm pitch; column centres span 7 × 13.10
            // = 91.70 mm and rows 5 × 13.10 = 65.50 mm.
            string maker = "Cornnig";
            string pid = "3548";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 1.30m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 1.4m,
                RowCount = 6, ColumnCount = 8, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 13.10m, RowPitch_mm = 13.10m,
                LeftMargin_mm = 18.200m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 10.100m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 11.10m, WellTopHeight_mm = 11.10m,
                WellBottomWidth_mm = 11.10m, WellBottomHeight_mm = 11.10m,
                WellVolume_ul = 130
            };
        }

        /// <summary>
        /// SensoPlate PS Well Coverslip bottom
        /// #655896
        /// Optical flat bottom,  WTA
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_SensoPlate_655896()
        {
            // R103 index 3 and R104 position 9: 8 by 12 = 96 wells at 9 mm pitch, spans 99 mm and
            // 63 mm, with a 0.175 mm glass bottom.
            string maker = "Greiner";
            string pid = "SensoPlate #655896";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "4",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.175m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 3.5m,
                RowCount = 8, ColumnCount = 12, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 9m, RowPitch_mm = 9m,
                LeftMargin_mm = 14.38m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 11.24m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 6.69m, WellTopHeight_mm = 6.69m,
                WellBottomWidth_mm = 6.58m, WellBottomHeight_mm = 6.58m,
                WellVolume_ul = 392
            };
        }

        /// <summary>
        /// #655090
        /// PS(Optical flat bottom)
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_SensoPlate_655090()
        {
            // R103 index 4 and R104 position 10: geometry identical to the previous entry; only
            // the cover material, thickness 0.190 mm, product and ID differ, so the two still hash
            // differently.
            string maker = "Greiner";
            string pid = "SensoPlate #655090";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "5",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.190m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 3.5m,
                RowCount = 8, ColumnCount = 12, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 9m, RowPitch_mm = 9m,
                LeftMargin_mm = 14.38m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 11.24m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 6.69m, WellTopHeight_mm = 6.69m,
                WellBottomWidth_mm = 6.58m, WellBottomHeight_mm = 6.58m,
                WellVolume_ul = 392
            };
        }

        /// <summary>
        /// Eppendorf #0030740.030 PP Plate
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_Eppendorf_0030740_030_12x8()
        {
            // R104 position 11: same 96-well geometry with 0.17 mm glass and a 0.3 mm bottom
            // offset.
            string maker = "Eppendorf";
            string pid = "0030740.030";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.17m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.3m,
                RowCount = 8, ColumnCount = 12, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 9m, RowPitch_mm = 9m,
                LeftMargin_mm = 14.38m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 11.24m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 6.69m, WellTopHeight_mm = 6.69m,
                WellBottomWidth_mm = 6.58m, WellBottomHeight_mm = 6.58m,
                WellVolume_ul = 392
            };
        }

        /// <summary>
        /// Greiner Screenstar #789836 8x12
        /// Well,COC G-bottom(190m)  => bottomGlassThicknessSA
        /// Height of the tip of microplate, if a bottom is a thin coverglass, the thickness of outside of coverglass?
        /// In the case of Screenstar plate, G-bottom is available(19.0mm), WO G-bottom is not available (12.4m=Microtiter style?)
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_Greiner_Screenstar_789836_12x8()
        {
            // R104 position 12: same 96-well geometry with a 0.190 mm plastic bottom and a 0.5 mm
            // bottom offset.
            string maker = "Greiner";
            string pid = "Screenstar#789836";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.190m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.5m,
                RowCount = 8, ColumnCount = 12, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 9m, RowPitch_mm = 9m,
                LeftMargin_mm = 14.38m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 11.24m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 6.69m, WellTopHeight_mm = 6.69m,
                WellBottomWidth_mm = 6.58m, WellBottomHeight_mm = 6.58m,
                WellVolume_ul = 392
            };
        }

        /// <summary>
        /// #6007430 384 well
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_6007430()
        {
            // R103 index 5 and R104 position 13: 16 by 24 = 384 rectangular wells at 4.5 mm pitch;
            // column centres span 23 × 4.5 = 103.5 mm and rows 15 × 4.5 = 67.5 mm.
            string maker = "PerkinElmer";
            string pid = "#6007430";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "6",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.19m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.49m,
                RowCount = 16, ColumnCount = 24, WellShape = ShapeType.Rectangle,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 4.5m, RowPitch_mm = 4.5m,
                LeftMargin_mm = 12.13m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 8.99m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 3.7m, WellTopHeight_mm = 3.7m,
                WellBottomWidth_mm = 3.27m, WellBottomHeight_mm = 3.27m,

                WellVolume_ul = 130
            };
        }

        public static Microplate GenDefault_EZViewLB_MP384_5883_384()
        {
            // 384 rectangular wells with factory ID "7", a 127.6 by 85.3 mm footprint and 0.175 mm
            // glass.
            string maker = "IWAKI";
            string pid = "EZViewLB MP384 5883-384";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "7",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.175m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.475m,
                RowCount = 16, ColumnCount = 24, WellShape = ShapeType.Rectangle,
                Width_mm = 127.6m, Depth_mm = 85.3m, Height_mm = 11.6m,
                ColumnPitch_mm = 4.5m, RowPitch_mm = 4.5m,
                LeftMargin_mm = 12.05m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 8.9m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 3.2m, WellTopHeight_mm = 3.2m,
                WellBottomWidth_mm = 2.2m, WellBottomHeight_mm = 2.2m,
                WellVolume_ul = 120
            };
        }

        /// <summary>
        /// Corning Costar 384-well Microplates
        /// #4581
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_Corning_4581_24x16()
        {
            // R104 position 14: 384 round wells with a 0.20 mm glass bottom and a 2.4 mm bottom
            // offset.
            string maker = "Corning";
            string pid = "4581";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.20m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 2.4m,
                RowCount = 16, ColumnCount = 24, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 4.5m, RowPitch_mm = 4.5m,
                LeftMargin_mm = 12.13m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 8.99m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 3.27m, WellTopHeight_mm = 3.27m,
                WellBottomWidth_mm = 3.27m, WellBottomHeight_mm = 3.27m,
                WellVolume_ul = 130
            };
        }

        /// <summary>
        /// Corning Costar 384-well Microplates
        /// #4681
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_Corning_4681_24x16()
        {
            // R104 position 15: same geometry as the previous entry but with a 0.13 mm plastic
            // bottom.
            string maker = "Corning";
            string pid = "4681";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.13m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 2.4m,
                RowCount = 16, ColumnCount = 24, WellShape = ShapeType.Round,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 4.5m, RowPitch_mm = 4.5m,
                LeftMargin_mm = 12.13m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 8.99m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 3.27m, WellTopHeight_mm = 3.27m,
                WellBottomWidth_mm = 3.27m, WellBottomHeight_mm = 3.27m,
                WellVolume_ul = 130
            };
        }

        /// <summary>
        /// Greiner #783856 48x32
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_Greiner_783856_48x32()
        {
            // R104 position 16: 32 by 48 = 1536 rectangular wells at 2.25 mm pitch; column centres
            // span 47 × 2.25 = 105.75 mm and rows 31 × 2.25 = 69.75 mm.
            string maker = "Greiner";
            string pid = "783856";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.18m, CoverGlassMaterial = MaterialType.Plastic,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.3m,
                RowCount = 32, ColumnCount = 48, WellShape = ShapeType.Rectangle,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 2.25m, RowPitch_mm = 2.25m,
                LeftMargin_mm = 11.00m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 7.90m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 1.50m, WellTopHeight_mm = 1.50m,
                WellBottomWidth_mm = 1.50m, WellBottomHeight_mm = 1.50m,
                WellVolume_ul = 130
            };
        }

        /// <summary>
        /// Greiner #789866
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_Greiner_789866_48x32()
        {
            // Last R104 entry, ID "17" there: same 1536-well grid with 0.19 mm glass and a 0.5 mm
            // bottom offset.
            string maker = "Greiner";
            string pid = "789866";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "1",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.19m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.5m,
                RowCount = 32, ColumnCount = 48, WellShape = ShapeType.Rectangle,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 2.25m, RowPitch_mm = 2.25m,
                LeftMargin_mm = 11.00m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 7.90m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 1.50m, WellTopHeight_mm = 1.50m,
                WellBottomWidth_mm = 1.50m, WellBottomHeight_mm = 1.50m,
                WellVolume_ul = 130
            };
        }

        /// <summary>
        /// SensoPlate #781896
        /// 16 x 24, 384 wells
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_SensoPlate_781896()
        {
            // 384 rectangular wells with factory ID "8", 0.175 mm glass, a 2.9 mm bottom offset
            // and 138 µL wells.
            string maker = "Greiner";
            string pid = "SensoPlate #781896";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "8",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.175m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 2.9m,
                RowCount = 16, ColumnCount = 24, WellShape = ShapeType.Rectangle,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 14.4m,
                ColumnPitch_mm = 4.5m, RowPitch_mm = 4.5m,
                LeftMargin_mm = 12.13m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 8.99m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 3.7m, WellTopHeight_mm = 3.7m,
                WellBottomWidth_mm = 3.3m, WellBottomHeight_mm = 3.3m,

                WellVolume_ul = 138
            };
        }

        /// <summary>
        /// AURORA 00019299B.200.EB.ULB
        /// 16 x 24
        /// ELIT #00019299 383-F 384-Well Microplate , black, µclear® high-content screening imaging , sterile/polystyrene cell culture microplates ,Ultra-High performance acquisition
        /// </summary>
        /// <returns></returns>
        public static Microplate GenDefault_00019299B_200_EB_ULB()
        {
            // 384 rectangular wells with factory ID "9", a lower 13.06 mm height, 0.2 mm glass and
            // 141 µL wells.
            string maker = "AURORA";
            string pid = "00019299B.200.EB.ULB";
            return new Microplate()
            {
                StructVersion = Struct_Version,
                ID_Number = "9",
                IsOriginalData = true,
                FileInformation = new FileInformation() { Name = File_Name_Prefix + "_" + maker + "_" + pid, Version = Current_Version, CreateTime = DateTimeOffset.Now, CreateUser = "Welbetor" },
                ProductID = pid,
                Manufacturer = maker,
                CoverGlassThickness_mm = 0.2m, CoverGlassMaterial = MaterialType.Glass,
                CoverGlassRefractiveIndex = 1.515m,
                MediumRefractiveIndex = 1.3m,
                BottomOffset_mm = 0.51m,
                RowCount = 16, ColumnCount = 24, WellShape = ShapeType.Rectangle,
                Width_mm = 127.76m, Depth_mm = 85.48m, Height_mm = 13.06m,
                ColumnPitch_mm = 4.5m, RowPitch_mm = 4.5m,
                LeftMargin_mm = 12.13m, LeftMarginOffset_mm = 0,
                TopMargin_mm = 8.99m, TopMarginOffset_mm = 0m,
                WellTopWidth_mm = 3.6m, WellTopHeight_mm = 3.6m,
                WellBottomWidth_mm = 3.17m, WellBottomHeight_mm = 3.17m,
                WellVolume_ul = 141
            };
        }

        /// <summary>
        /// A value that equals the base class(SampleContainer.Equals) and different buisiness logic(Row count and columns) Value of the object.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool Equals(SampleContainer other)
        {
            // Adds the grid to the base comparison: two plates that are otherwise equal but differ
            // in row or column count compare unequal.
            var mp = other as Microplate;
            // The base comparison runs first, and the grid counts are read only if it returns
            // true.
            return base.Equals(other) &&
                this.RowCount == mp.RowCount &&
                this.ColumnCount == mp.ColumnCount;
        }

        /// <summary>
        /// A static readonly field, not a const, so assemblies that reference it read the value at
        /// run time instead of copying it when they are compiled.
        /// </summary>
        public static readonly string WellInfo_Element_Name = "WellInfo";
    }
}
