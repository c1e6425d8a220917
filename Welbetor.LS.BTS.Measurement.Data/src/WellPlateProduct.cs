using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Schema;
using System.IO;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
	/// A wellplate length/time product specification object.
	/// </summary>
	/// <remarks>
	/// 04/18/2016: To Support CV7-8K, Well Shape, Bottom Material, Precise
	/// </remarks>
	public class WellPlateProduct : IXmlDataSerializable, ICloneable
	{
		#region Version
		/// <summary>
		/// Current version.
		/// Now supported the values up to two decimal places.
		/// </summary>		
		static readonly decimal CURRENT_VERSION = 1.0M;

		/// <summary>
		/// Element name of this data.
		/// </summary>
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "WellPlateProduct";
		#endregion

		public const string FILE_EXTENSION = ".wpp";

		private const string PATH_KEY = "WellPlateProduct";

		private static Dictionary<int, WellPlateProduct> wppTable = new Dictionary<int, WellPlateProduct>();

		private static Dictionary<string, WellPlateProduct> wppFileTable = new Dictionary<string, WellPlateProduct>();

		// Enumerate well shape
		public const string WELLSHAPE_ROUND = "Round";

		public const string WELLSHAPE_RECTANGLE = "Rectangle";

		// Enumerate bottom material
		public const string MATERIAL_GLASS = "Glass";

		public const string MATERIAL_PLASTIC = "Plastic";

		public const string WELLPLATE = "Wellplate";

		public const string SLIDEGLASSHOLDER = "SlideGlassHolder";

		// Enumerate Usage
		public const string USAGE_ASSAYSOURCE = "Assay_Source";

		public const string USAGE_ASSAY_ONLY = "Assay";

		public const string USAGE_SOURCE_ONLY = "Source";

		private string _Name;
		private int _ProductID;
		private string _Manufacturer;
		private double _Width;
		private double _Depth;
		private double _Height;
		private int _Columns;
		private int _Rows;
		private double _ColumnPitch;
		private double _RowPitch;
		private double _LeftMargin;
		private double _TopMargin;
		private double _BottomHeight;
		private double _BottomThickness;
		private double _WellTopWidth;
		private double _WellTopHeight;
		private double _WellBottomWidth;
		private double _WellBottomHeight;
		// CV1000-JZ
		private double _WellVolume;
		private string _WellShape;
		private string _BottomMaterial;
		private int? _Precise; //17/06/2016 To Support CV7-8K (Precise Attribute) 

		private string _WellBottomSideShape;
		private string _WellBottomTopShape;
		private double _WellBottomZDepth;
		private double _WellBottomTopWidth;
		private double _WellBottomTopHeight;

		private int? _SubColumnSpan;
		private int? _SubRowSpan;
		private string _Type;

		private string _Usage;
		private bool? _Locked;

		/// <summary>
		/// Starts empty, not null, so adding areas during deserialization needs no check. The
		/// setter can still put null here, and the null checks on other paths allow for that.
		/// </summary>
		private List<LimitedArea> _LimitedAcquisitionAreaList = new List<LimitedArea>();

		private decimal _Version = CURRENT_VERSION;

		// Cached display string.
		private string toString;

		/// <summary>
		/// <c>WellPlateProduct</c> costructor.
		/// </summary>
		public WellPlateProduct()
		{

		}

		public List<LimitedArea> LimitedAcquisitionAreaList
		{
			get
			{
				return _LimitedAcquisitionAreaList;
			}
			set
			{
				_LimitedAcquisitionAreaList = value;
			}
		}

		/// <summary>
		/// Gets or sets the version of data.
		/// </summary>
		public decimal Version
		{
			get { return _Version; }
			set { _Version = value; }
		}

		/// <summary>
		/// Get or set the name of a wellplate product.
		/// </summary>
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		/// <summary>
		/// The id of current wellplate product object.
		/// </summary>
		public int ProductID
		{
			get
			{
				return _ProductID;
			}
			set
			{
				_ProductID = value;
			}
		}

		/// <summary>
		/// Gets or sets the properties of manufacturer the wellplate product object.
		/// </summary>
		public string Manufacturer
		{
			get { return _Manufacturer; }
			set { _Manufacturer = value; }
		}

		/// <summary>
		/// Gets or sets the wellplate length/time's width.
		/// </summary>
		public double Width
		{
			get { return _Width; }
			set { _Width = value; }
		}

		/// <summary>
		/// Gets or sets the depth property of wellplate length/time.
		/// </summary>
		public double Depth
		{
			get { return _Depth; }
			set { _Depth = value; }
		}

		/// <summary>
		/// Gets or sets the height property of wellplate length/time.
		/// </summary>
		public double Height
		{
			get { return _Height; }
			set { _Height = value; }
		}

		/// <summary>
		/// Gets or sets the number of wellplate length/time wells's column.
		/// </summary>
		public int Columns
		{
			get { return _Columns; }
			set { _Columns = value; }
		}

		/// <summary>
		/// Gets or sets the number of wellplate length/time wells's rows.
		/// </summary>
		public int Rows
		{
			get { return _Rows; }
			set { _Rows = value; }
		}

		/// <summary>
		/// Gets or sets the column pitches of well.
		/// </summary>
		public double ColumnPitch
		{
			get { return _ColumnPitch; }
			set { _ColumnPitch = value; }
		}

		/// <summary>
		/// Gets or sets the Row pitches of well.
		/// </summary>
		public double RowPitch
		{
			get { return _RowPitch; }
			set { _RowPitch = value; }
		}

		/// <summary>
		/// Gets or sets the Margin of left side.
		/// </summary>
		public double LeftMargin
		{
			get { return _LeftMargin; }
			set { _LeftMargin = value; }
		}

		/// <summary>
		/// Gets or sets value of the margin value at top.
		/// </summary>
		public double TopMargin
		{
			get { return _TopMargin; }
			set { _TopMargin = value; }
		}

		/// <summary>
		/// Height of the wellplate length/time.
		/// </summary>
		public double BottomHeight
		{
			get { return _BottomHeight; }
			set { _BottomHeight = value; }
		}

		/// <summary>
		/// wellplate length/time's bottom thickness.
		/// </summary>
		public double BottomThickness
		{
			get { return _BottomThickness; }
			set { _BottomThickness = value; }
		}

		/// <summary>
		/// The width of the top area of well.
		/// </summary>
		public double WellTopWidth
		{
			get { return _WellTopWidth; }
			set { _WellTopWidth = value; }
		}

		/// <summary>
		/// The height of the top area of well.
		/// </summary>
		public double WellTopHeight
		{
			get { return _WellTopHeight; }
			set { _WellTopHeight = value; }
		}

		/// <summary>
		/// The width of the bottom area of well.
		/// </summary>
		public double WellBottomWidth
		{
			get { return _WellBottomWidth; }
			set { _WellBottomWidth = value; }
		}

		/// <summary>
		/// The height of the botomm area of well.
		/// </summary>
		public double WellBottomHeight
		{
			get { return _WellBottomHeight; }
			set { _WellBottomHeight = value; }
		}
		// CV1000-JZ
		/// <summary>
		/// Volume of well.
		/// </summary>
		public double WellVolume
		{
			get { return _WellVolume; }
			set { _WellVolume = value; }
		}

		/// <summary>
		/// Enum, such as Rectangle, Round.
		/// </summary>
		public string WellShape
		{
			get { return _WellShape; }
			set { _WellShape = value; }
		}

		/// <summary>
		/// Enum, such as Glass, Plastic, Plastic
		/// </summary>
		public string BottomMaterial
		{
			get { return _BottomMaterial; }
			set { _BottomMaterial = value; }
		}

		/// <summary>
		/// To support CV7-8K (16-Apr-2016)
		/// </summary>
		public int? Precise
		{
			get { return _Precise; }
			set { _Precise = value; }
		}

		public string WellBottomSideShape
		{
			get { return _WellBottomSideShape; }
			set { _WellBottomSideShape = value; }
		}

		public string WellBottomTopShape
		{
			get { return _WellBottomTopShape; }
			set { _WellBottomTopShape = value; }
		}

		public double WellBottomZDepth
		{
			get { return _WellBottomZDepth; }
			set { _WellBottomZDepth = value; }
		}

		public double WellBottomTopWidth
		{
			get { return _WellBottomTopWidth; }
			set { _WellBottomTopWidth = value; }
		}

		public double WellBottomTopHeight
		{
			get { return _WellBottomTopHeight; }
			set { _WellBottomTopHeight = value; }
		}

		
		/// <summary>
		/// Column span of the sub grids.
		/// </summary>
		public int? SubColumnSpan
		{
			get { return _SubColumnSpan; }
			set { _SubColumnSpan = value; }
		}

		/// <summary>
		/// Row span of the sub grids.
		/// </summary>
		public int? SubRowSpan
		{
			get { return _SubRowSpan; }
			set { _SubRowSpan = value; }
		}

		/// <summary>
		/// Device display type.
		/// </summary>
		/// <remarks>
		/// Values:
		///		Wellplate
		///		SlideGlassHolder
		/// </remarks>
		public string Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		/// <summary>
		/// Users can restricts the usage of the product.
		/// </summary>
		public string Usage
		{
			get { return _Usage; }
			set { _Usage = value; }
		}

		
		public bool? Locked
		{
			get { return _Locked; }
			set { _Locked = value; }
		}

		public XElement SerializeToXml()
		{
			XNamespace ns = XmlUtil.NS;
			XElement element = new XElement(ELEMENT_NAME,
				new XAttribute(ns + "Version", _Version),
				new XAttribute(ns + "Name", _Name),
				new XAttribute(ns + "ProductID", _ProductID),
				new XAttribute(ns + "Manufacturer", _Manufacturer),
				new XAttribute(ns + "Width", _Width),
				new XAttribute(ns + "Depth", _Depth),
				new XAttribute(ns + "Height", _Height),
				new XAttribute(ns + "Columns", _Columns),
				new XAttribute(ns + "Rows", _Rows),
				new XAttribute(ns + "ColumnPitch", _ColumnPitch),
				new XAttribute(ns + "RowPitch", _RowPitch),
				new XAttribute(ns + "LeftMargin", _LeftMargin),
				new XAttribute(ns + "TopMargin", _TopMargin),
				new XAttribute(ns + "BottomHeight", _BottomHeight),
				new XAttribute(ns + "BottomThickness", _BottomThickness),
				new XAttribute(ns + "WellTopWidth", _WellTopWidth),
				new XAttribute(ns + "WellTopHeight", _WellTopHeight),
				new XAttribute(ns + "WellBottomWidth", _WellBottomWidth),
				new XAttribute(ns + "WellBottomHeight", _WellBottomHeight),
				// CV1000-JZ
				new XAttribute(ns + "WellVolume", _WellVolume),
				new XAttribute(ns + "WellShape", _WellShape),
				new XAttribute(ns + "BottomMaterial", _BottomMaterial)
			);

			// Each optional attribute is written only when set, so a round trip through a file
			// keeps null as null.
			if (_Precise != null)
				element.Add(new XAttribute(ns + "Precise", _Precise));

			// The five bottom-profile attributes are written as a group, keyed on the side shape
			// alone. A null top shape alongside a set side shape is left out.
			if (_WellBottomSideShape != null)
			{
				element.Add(new XAttribute(ns + "WellBottomSideShape", _WellBottomSideShape));
				if (_WellBottomTopShape != null)
					element.Add(new XAttribute(ns + "WellBottomTopShape", _WellBottomTopShape));
				element.Add(new XAttribute(ns + "WellBottomZDepth", _WellBottomZDepth));
				element.Add(new XAttribute(ns + "WellBottomTopWidth", _WellBottomTopWidth));
				element.Add(new XAttribute(ns + "WellBottomTopHeight", _WellBottomTopHeight));
			}

			// The spans are written only as a pair. If only one is set, neither is written and
			// both read back as null.
			if (_SubColumnSpan != null && _SubRowSpan != null)
			{
				element.Add(new XAttribute(ns + "SubColumnSpan", _SubColumnSpan));
				element.Add(new XAttribute(ns + "SubRowSpan", _SubRowSpan));
			}

			if (_Type != null)
				element.Add(new XAttribute(ns + "Type", _Type));

			if (_Usage != null)
				element.Add(new XAttribute(ns + "Usage", _Usage));

			if (_Locked != null)
				element.Add(new XAttribute(ns + "Locked", _Locked));

            // Each area goes out as a child element after the attributes, and DeserializeFromXml
            // reads them back by the same element name.
            if (LimitedAcquisitionAreaList != null)
            {
                foreach (LimitedArea la in LimitedAcquisitionAreaList)
                {
                    element.Add(la.SerializeToXml());
                }
            }

			return element;
		}

		public void DeserializeFromXml(XElement element)
		{
			// These attributes are read with no default, so each field depends on what the helper
			// writes to the out argument when the attribute is missing.
			XmlUtil.GetAttributeValue(element, ".", "Version", out _Version);
			XmlUtil.GetAttributeValue(element, ".", "Name", out _Name);
			XmlUtil.GetAttributeValue(element, ".", "ProductID", out _ProductID);
			XmlUtil.GetAttributeValue(element, ".", "Manufacturer", out _Manufacturer);
			XmlUtil.GetAttributeValue(element, ".", "Width", out _Width);
			XmlUtil.GetAttributeValue(element, ".", "Depth", out _Depth);
			XmlUtil.GetAttributeValue(element, ".", "Height", out _Height);
			XmlUtil.GetAttributeValue(element, ".", "Columns", out _Columns);
			XmlUtil.GetAttributeValue(element, ".", "Rows", out _Rows);
			XmlUtil.GetAttributeValue(element, ".", "ColumnPitch", out _ColumnPitch);
			XmlUtil.GetAttributeValue(element, ".", "RowPitch", out _RowPitch);
			XmlUtil.GetAttributeValue(element, ".", "LeftMargin", out _LeftMargin);
			XmlUtil.GetAttributeValue(element, ".", "TopMargin", out _TopMargin);
			XmlUtil.GetAttributeValue(element, ".", "BottomHeight", out _BottomHeight);
			XmlUtil.GetAttributeValue(element, ".", "BottomThickness", out _BottomThickness);
			XmlUtil.GetAttributeValue(element, ".", "WellTopWidth", out _WellTopWidth);
			XmlUtil.GetAttributeValue(element, ".", "WellTopHeight", out _WellTopHeight);
			XmlUtil.GetAttributeValue(element, ".", "WellBottomWidth", out _WellBottomWidth);
			XmlUtil.GetAttributeValue(element, ".", "WellBottomHeight", out _WellBottomHeight);
			// CV1000-JZ
			XmlUtil.GetAttributeValue(element, ".", "WellVolume", out _WellVolume);
			XmlUtil.GetAttributeValue(element, ".", "WellShape", out _WellShape);
			XmlUtil.GetAttributeValue(element, ".", "BottomMaterial", out _BottomMaterial);

			int ival;
			string sval;
			double dval;
			
			// 17/06/2016 For CV7-8K (Supported Precise)
			if (!XmlUtil.GetAttributeValue(element, ".", "Precise", out ival))
				_Precise = null;
			else
				_Precise = ival;

			// Files without the bottom-profile attributes load as a flat, round-topped bottom with
			// zero depth and size.
			_WellBottomSideShape = XmlUtil.GetAttributeValue(element, ".", "WellBottomSideShape", out sval) ? sval : "Flat";
			_WellBottomTopShape = XmlUtil.GetAttributeValue(element, ".", "WellBottomTopShape", out sval) ? sval : WELLSHAPE_ROUND;
			_WellBottomZDepth = XmlUtil.GetAttributeValue(element, ".", "WellBottomZDepth", out dval) ? dval : 0;
			_WellBottomTopWidth = XmlUtil.GetAttributeValue(element, ".", "WellBottomTopWidth", out dval) ? dval : 0;
			_WellBottomTopHeight = XmlUtil.GetAttributeValue(element, ".", "WellBottomTopHeight", out dval) ? dval : 0;

			// A "Flat" side shape, whether read or defaulted, forces the top shape back to Round
			// and the three bottom sizes to zero, so stored values for those are dropped on load.
			if(_WellBottomSideShape == "Flat")
			{
				_WellBottomTopShape = WellPlateProduct.WELLSHAPE_ROUND;
				_WellBottomZDepth = 0;
				_WellBottomTopWidth = 0;
				_WellBottomTopHeight = 0;
			}

			// The two sub spans are read one at a time, so a file can yield one span set and the
			// other null. Only when both are set are they written back.
			if (!XmlUtil.GetAttributeValue(element, ".", "SubColumnSpan", out ival))
				_SubColumnSpan = null;
			else
				_SubColumnSpan = ival;

			if (!XmlUtil.GetAttributeValue(element, ".", "SubRowSpan", out ival))
				_SubRowSpan = null;
			else
				_SubRowSpan = ival;
			_Type = XmlUtil.GetAttributeValue(element, ".", "Type", out sval) ? sval : null;
			_Usage = XmlUtil.GetAttributeValue(element, ".", "Usage", out sval) ? sval : null;
			bool bval;
			if (!XmlUtil.GetAttributeValue(element, ".", "Locked", out bval))
				_Locked = null;
			else
				_Locked = bval;


            // Areas are appended to the current list, not swapped in, so calling this on an
            // instance that already holds areas keeps the old ones as well.
            foreach (XElement e in element.Elements(LimitedArea.ELEMENT_NAME))
            {
                LimitedArea item = new LimitedArea();
                item.DeserializeFromXml(e);
                _LimitedAcquisitionAreaList.Add(item);
            }
        }

		/// <summary>
		/// Deep copies the current wellplate product object.
		/// </summary>
		/// <returns>
		/// The wellplate product object.
		/// </returns>
		public WellPlateProduct DeepCopy()
		{
			// MemberwiseClone shares the area list and its items. Replacing the list with copies
			// of each item keeps edits on the copy from reaching this instance.
			WellPlateProduct data = (WellPlateProduct)Clone();
            
            List<LimitedArea> cloneList = new List<LimitedArea>();

            foreach(LimitedArea la in this.LimitedAcquisitionAreaList)
            {
                cloneList.Add( la.DeepCopy() );
            }

            data.LimitedAcquisitionAreaList = cloneList;

			return data;
		}

		#region ICloneable ÉÅÉìÉo

		/// <summary>
		/// Returns a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A copy of the current instance.
		/// </returns>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		#endregion

		#region Save/Load methods

		/// <summary>
		/// Saves a wellplate product specification file.
		/// </summary>
		/// <param name="filePath">
		/// An output file path.
		/// </param>
		/// <param name="validation">
		/// If true, validate o document
		/// </param>
		public void SaveFile(string filePath, bool validation)
		{
			XElement root = SerializeToXml();
			XDocument doc = new XDocument(root);
			// Validation of the document.
			if (validation)
				Validate(doc);
			XmlUtil.SaveDocument(doc, filePath);
			UpdateCache(filePath);
		}

		/// <summary>
		/// Saves a wellplate product specification file.
		/// </summary>
		/// <param name="filePath">
		/// An output file path.
		/// </param>
		/// <param name="newLineOnAttribute">
		/// If true, each attributes are placed on their own new lines.
		/// </param>
		/// <param name="validation">
		/// If true, validate o document
		/// </param>
		public void SaveFile(string filePath, bool newLineOnAttribute, bool validation)
		{
			XElement root = SerializeToXml();
			XDocument doc = new XDocument(root);
			// Validation of the document.
			if (validation)
				Validate(doc);
			XmlUtil.SaveDocument(doc, newLineOnAttribute, filePath);
			UpdateCache(filePath);
		}

		/// <summary>
		/// Loads a wellplate product specification file.
		/// </summary>
		/// <param name="filePath">
		/// An input file path.
		/// </param>
		/// <param name="validation">
		/// If true, validate o document
		/// </param>
		/// <returns>
		/// A copy of the wellplate product specification object.
		/// </returns>
		public static WellPlateProduct LoadFile(string filePath, bool validation)
		{
			// The cache is keyed by the path string exactly as given, so two spellings of one file
			// are loaded and cached separately. A cache hit skips validation even when validation
			// is requested.
			if (wppFileTable.ContainsKey(filePath))
				return wppFileTable[filePath].DeepCopy();

			XDocument doc = XmlUtil.LoadDocument(filePath);
			if (validation)
				Validate(doc);

			WellPlateProduct product = new WellPlateProduct();
			product.DeserializeFromXml(doc.Element(ELEMENT_NAME));

			// The cached instance is never handed out. Callers always get a deep copy, so their
			// edits cannot change later loads. Add throws if the same path is added twice.
			wppFileTable.Add(filePath, product);

			return product.DeepCopy();
		}

		/// <summary>
		/// After a save, this gives an instance with no side shape the same flat defaults that a
		/// load would give, so it matches what reading the file back yields.
		/// </summary>
		private void UpdateCache(string filePath)
		{
			string dirPath = Path.GetDirectoryName(new FileInfo(filePath).FullName);
			wppFileTable.Remove(filePath);

			// CV1000-JZ
			if (_WellBottomSideShape == null)
			{
				_WellBottomSideShape = "Flat";
				_WellBottomTopShape = WellPlateProduct.WELLSHAPE_ROUND;
				_WellBottomZDepth = 0;
				_WellBottomTopWidth = 0;
				_WellBottomTopHeight = 0;
			}
		}

		/// <summary>
		/// Validates the XML document with a schema.
		/// </summary>
		/// <param name="doc">
		/// An XML document.
		/// </param>
		private static void Validate(XDocument doc)
		{
			var messages = new List<string>();
			// Only Error severity is gathered. Warnings pass, and the exception reports the first
			// error while carrying them all.
			doc.Validate(XmlUtil.BTSSchema, (sender, e) =>
			{
				if (e.Severity == XmlSeverityType.Error)
					messages.Add(e.Message);
			});
			if (messages.Count > 0)
				throw new InvalidWellPlateProductException(messages[0]) { Messages = messages };
		}
		#endregion

        #region AF Parameter

        public delegate bool ExistsInAFParameterDelegate(int productID);

        private static ExistsInAFParameterDelegate _ExistsInAFParameter = null;

        public static ExistsInAFParameterDelegate ExistsInAFParameter
        {
            get
            {
                return _ExistsInAFParameter;
            }
            set
            {
                _ExistsInAFParameter = value;
            }
        }

        #endregion

		#region Usage

		/// <summary>
		/// Gets a value indicating whether the product can be used for assay.
		/// </summary>
		public bool CanUseForAssay
		{
			get
			{
				// Assay use also needs the delegate to approve the product ID. It must be assigned
				// before this is read, or the call throws.
				if (!ExistsInAFParameter(this.ProductID))
					return false;

				// A null Usage means no restriction, so the product is allowed both as assay and
				// as source.
				return (this.Usage == null || this.Usage == WellPlateProduct.USAGE_ASSAY_ONLY || this.Usage == WellPlateProduct.USAGE_ASSAYSOURCE);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the product can be used as a source.
		/// </summary>
		public bool CanUseForSource
		{
			get
			{
				return (this.Usage == null || this.Usage == WellPlateProduct.USAGE_SOURCE_ONLY || this.Usage == WellPlateProduct.USAGE_ASSAYSOURCE);
			}
		}

		#endregion

		#region Cache

		/// <summary>
		/// Gets the actual restricted grid size. 
		/// </summary>
		public int ActualSubRowSpan
		{
			get
			{
				// With no sub span set, the whole plate counts as one group. For example, 8 rows
				// with no SubRowSpan gives a span of 8, so every row is in group 1.
				return SubRowSpan ?? Rows; 
			}
		}

		/// <summary>
		/// Gets the actual restricted grid size. 
		/// </summary>
		public int ActualSubColumnSpan
		{
			get
			{ 
				return SubColumnSpan ?? Columns;
			}
		}

		private bool HasLimitedAcquisitionAreaList
		{
			get
			{
				return (LimitedAcquisitionAreaList != null && LimitedAcquisitionAreaList.Count > 0);
			}
		}

        #endregion

        #region Methods

        public LimitedArea GetLimitedArea(string condition)
        {
            if (HasLimitedAcquisitionAreaList)
            {
                // When several areas share a condition, the first one in list order wins. The
                // match is on exact, case-sensitive string equality.
                return LimitedAcquisitionAreaList.Find(x => x.Condition == condition);
            }
            return null;
        }
        
        public bool HasLimitedArea(string condition)
        {
            return GetLimitedArea(condition) != null;
        }

        /// <summary>
        /// A matching area replaces the plate's bottom size for that condition. Otherwise the
        /// plate's own value is used.
        /// </summary>
        public double GetWellBottomWidth(string condition)
        {
            double dval = WellBottomWidth;
            LimitedArea la = GetLimitedArea(condition);
            if (la != null)
                dval = la.WellBottomWidth;

            return dval;
        }

        public double GetWellBottomHeight(string condition)
        {
            double dval = WellBottomHeight;
            LimitedArea la = GetLimitedArea(condition);
            if (la != null)
                dval = la.WellBottomHeight;
            return dval;
        }
        
		/// <summary>
		/// Gets the row number of the sub grid that includes the given row number.
		/// </summary>
		/// <param name="row">A row number</param>
		/// <returns>A group number</returns>
		public int GetRowGroupNumber(int row)
		{
			return GetRowGroupNumber(row, ActualSubRowSpan);
		}

		/// <summary>
		/// Gets the column number of the sub grid that includes the given column number.
		/// </summary>
		/// <param name="column">A column number</param>
		/// <returns>A group number</returns>
		public int GetColumnGroupNumber(int column)
		{
			return GetColumnGroupNumber(column, ActualSubColumnSpan);
		}

        /// <summary>
        /// Without a matching area the offset is zero.
        /// </summary>
        public double GetHorizontalOffset(string condition)
        {
            double dval = 0.0;
            LimitedArea la = GetLimitedArea(condition);
            if (la != null)
                dval = la.HorizontalOffset;

            return dval;
        }

        public double GetVerticalOffset(string condition)
        {
            double dval = 0.0;
            LimitedArea la = GetLimitedArea(condition);
            if (la != null)
                dval = la.VerticalOffset;

            return dval;
        }

        #endregion

        public override string ToString()
		{
			// string include culture info dependent code.

			if (toString == null)
				toString = string.Format("{0}, {1}, {2} wells, {3}",
					this.Manufacturer, this.Name, this.Rows * this.Columns, this.BottomMaterial);

			return toString;
		}

		/// <summary>
		/// Gets the row number of the sub grid that includes the given row number.
		/// </summary>
		/// <param name="row">A row number</param>
		/// <param name="subRowSpan">Span of the sub grids</param>
		/// <returns>A group number</returns>
		public static int GetRowGroupNumber(int row, int subRowSpan)
		{
			// Rows are counted from 1, and both the row and the span must be positive.
			if (row <= 0)
				throw new ArgumentOutOfRangeException("row");
			if (subRowSpan <= 0)
				throw new ArgumentOutOfRangeException("subRowSpan");

			if (row <= subRowSpan)
				return 1;

			// Groups are also counted from 1, so the row is divided by the span and rounded up.
			// For example, row 9 with a span of 4 gives 9/4 = 2.25, which rounds up to group 3.
			// Rows 1 to 4 fall in group 1.
			return (int)Math.Ceiling((double)row / (double)subRowSpan);
		}

		/// <summary>
		/// Gets the column number of the sub grid that includes the given column number.
		/// </summary>
		/// <param name="column">A column number</param>
		/// <param name="subColumnSpan">Span of the sub grids</param>
		/// <returns>A group number</returns>
		public static int GetColumnGroupNumber(int column, int subColumnSpan)
		{
			if (column <= 0)
				throw new ArgumentOutOfRangeException("column");
			if (subColumnSpan <= 0)
				throw new ArgumentOutOfRangeException("subColumnSpan");

			if (column <= subColumnSpan)
				return 1;

			// This uses the same rule as for rows. For example, column 12 with a span of 6 gives
			// 12/6 = 2, so it falls in group 2, while column 13 falls in group 3.
			return (int)Math.Ceiling((double)column / (double)subColumnSpan);
		}
	}
}
