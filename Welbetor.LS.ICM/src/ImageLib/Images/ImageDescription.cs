/*
 * Holds the per-image records and the string decoding for them. ImageCursor is a flat set of
 * mostly nullable fields that Post fills from an ImageDescription and that the Get methods hand to
 * the index. ImageDescription is the XML-serialized metadata of one image; its WPF PixelFormat is
 * carried as text, and several run-time-only members are left out of the XML.
 * ImageDescriptionDecoder accepts a description string whose root is either ImageDescription or
 * OME. The OME form has its YCVImageDescription element unwrapped into the ImageDescription form,
 * and both forms are then deserialized by StringSerializer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// Nullable members let a cursor leave any field unset, while GUID is a plain Guid and always
    /// has a value.
    /// </summary>
    public class ImageCursor : ICloneable
    {
        public Guid GUID { get; set; }
        public string Type { get; set; }
        public DateTime? TimeStamp { get; set; }
        public int? TimePointIndex { get; set; }
        public int? ColumnIndex { get; set; }
        public int? RowIndex { get; set; }
        public int? WellNumber { get; set; }
        public int? WellIndex { get; set; }
        public int? AreaIndex { get; set; }
        public int? FieldIndex { get; set; }
        public int? Zindex { get; set; }
        public int? ZMax { get; set; }

        public bool IsPreviewMode { get; set; }
        public int? PreviewFieldIndex { get; set; }
        public int? PreviewWellIndex { get; set; }

        public int? ChannelIndex { get; set; }
        public int? ChannelNumber { get; set; }


        public decimal? XPos_um { get; set; }
        public decimal? YPos_um { get; set; }
        public decimal? ZPos_um { get; set; }

        public int? LensMagnification { get; set; }

        public int? ImageHeight_um { get; set; }
        public int? ImageWidth_um { get; set; }

        public bool? Mip { get; set; }
        public bool? Sum { get; set; }

        public decimal? XYResolution_um { get; set; }
        public decimal? ZResolution_um { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// A shallow copy is enough here, since every member is a value type, a nullable or an
        /// immutable string, so changing the copy never affects the original.
        /// </summary>
        public object Clone()
        {
            return (ImageCursor)this.MemberwiseClone();
        }
    }

    [Serializable]
    public class ImageDescription : ICloneable
    {

        public Guid UUID { get; set; }

        public string FileNameRelativePath { get; set; }
        /// <summary>
        /// Excluded from XML, so a deserialized description has no full path until the caller sets
        /// one; SaveTiffImage writes to this path.
        /// </summary>
        [XmlIgnore]
        public string FileNameFullPath { get; set; }

        public DateTime TimeStamp { get; set; }

        [XmlIgnore]
        public System.Windows.Media.PixelFormat PixelFormat { get; set; }
        /// <summary>
        /// Lookup from the text form back to a format; only Gray8 and Gray16 are recognized.
        /// </summary>
        [XmlIgnore]
        private static Dictionary<string, System.Windows.Media.PixelFormat> pixelFormatDic
            = new Dictionary<string, System.Windows.Media.PixelFormat>()
        {
            {System.Windows.Media.PixelFormats.Gray8.ToString(), System.Windows.Media.PixelFormats.Gray8},
            {System.Windows.Media.PixelFormats.Gray16.ToString(), System.Windows.Media.PixelFormats.Gray16}
        };
        /// <summary>
        /// The text form is what gets serialized. Reading it back maps the Gray8 and Gray16 names
        /// to those formats and any other text to Gray16.
        /// </summary>
        [XmlElement("PixelFormat")]
        public string PixelFormatAsText
        {
            get
            {
                return PixelFormat.ToString();
            }
            set
            {
                if (pixelFormatDic.ContainsKey(value))
                {
                    PixelFormat = pixelFormatDic[value];
                }
                else
                {
                    PixelFormat = System.Windows.Media.PixelFormats.Gray16;
                }
            }
        }


        public int MaxIntensity { get; set; }
        public int MinIntensity { get; set; }

        public int W { get; set; } //Well Index
        /// <summary>
        /// Post copies T, C, F and Z into TimePointIndex, ChannelIndex, FieldIndex and Zindex.
        /// </summary>
        public int T { get; set; }
        public int C { get; set; }
        public int F { get; set; }
        public int Z { get; set; }
        public int A { get; set; }
        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public int WellNumber { get; set; }
        public int ChannelNumber { get; set; }
        [XmlIgnore]
        public object Channel { get; set; }

        public string LightSource { get; set; }
        public decimal LaserPower { get; set; }
        /// <summary>
        /// Stored under the element name ExpotureTime; MakeExifMetadata casts this value to uint
        /// for the exposure tag.
        /// </summary>
        [XmlElement("ExpotureTime")]
        public int ExpotureTime_ms { get; set; }
        public string GainType { get; set; }
        public int Gain { get; set; }
        public string GainString { get; set; }

        /// <summary>
        /// Starts at 1, so a decoded description whose XML lacks this element keeps a binning of 1.
        /// </summary>
        int binningNumber = 1;
        public int BinningNumber { get { return binningNumber; } set { binningNumber = value; } }

        public decimal CenterPositionX { get; set; }
        public decimal CenterPositionY { get; set; }
        public decimal PositionZ { get; set; }

        public int SideRangeX { get; set; }
        public int SideRangeY { get; set; }
        public int Magnification { get; set; }
        public decimal CalibTableRow { get; set; }
        // per 200603, added paramters on SAVE

        public bool Mip { get; set; }
        public bool Sum { get; set; }

        public decimal XYResolution_um { get; set; }
        public decimal ZResolution_um { get; set; }
        #region for ref. exting proparties of 037
        public bool IsFlatFieldCorrectedImage { get; set; }
        public bool IsGeometricCorrectedImage { get; set; }
        #endregion

        public string ShadingAnalizerOutput { get; set; }
        


        public bool IsRoiEnabled { get; set; }
        public int RoiRectX { get; set; }
        public int RoiRectY { get; set; }
        public int RoiRectHeight { get; set; }
        public int RoiRectWidth { get; set; }

        // License CQ1Dummy Trial mode
        // A flag added for testing lincense drawing text of version mode on 100Hz camera 
        // also add decode section on ToolType YimmView
        /// <summary>
        /// Drawing version Widget if License condition matches.
        /// 
        /// License CQ1Dummy Trial mode
        /// A flag added for testing lincense drawing text of version mode on 100Hz camera 
        /// also add decode section on ToolType YimmView
        /// </summary>
        [XmlIgnore]
        public bool IsDrawingTextUsingDummyCameraEnabled { get; set; }

        /// <summary>
        /// Shallow copy: PixelFormat is copied by value, but Channel and OME stay shared with the
        /// original, so a change inside either object shows through both.
        /// </summary>
        public object Clone()
        {
            return (ImageDescription)this.MemberwiseClone();
        }

        /// <summary>
        /// The decoder sets this when the root element is neither ImageDescription nor OME, which
        /// tells that case apart from the null returned for null input.
        /// </summary>
        public bool IsEmpty { get; set; }
        //ADD 02/2019
        [XmlElement("OME", Namespace = "http://www.openmicroscopy.org/Schemas/OME/2012-06", Type = typeof(OME.OME))]
        public OME.OME OME { get; set; }
    }

    public class ImageDescriptionDecoder
    {
        /// <summary>
        /// Parses the string as XML first, so malformed text throws from XDocument.Load; the root
        /// element name then decides which path is taken.
        /// </summary>
        public static ImageDescription DecodeImageDescription(string descriptionStr)
        {
            ImageDescription imageDescription = null;
            if (descriptionStr == null)
            {
                return imageDescription;
            }
            using (StringReader sr = new System.IO.StringReader(descriptionStr)) {
                var xDoc = System.Xml.Linq.XDocument.Load(sr);
                if (xDoc.Root.Name.LocalName == "ImageDescription")
                {
                    //when older file
                    return DecodeLegacy(descriptionStr, imageDescription);
                }
                if (xDoc.Root.Name.LocalName == "OME")
                {
                    //description is held inside the OME custom attributes
                    var ns = xDoc.Root.Name.Namespace;
                    // Expects CustomAttributes and YCVImageDescription in the root's OME
                    // namespace; if either is missing, Element returns null and the chained call
                    // throws NullReferenceException.
                    var elementText = xDoc.Root.Element(ns + "CustomAttributes").Element(ns + "YCVImageDescription").ToString();
                    // The text between the first '>' and the last '<' is the element's content
                    // without its own tags. For <Y a="1"><B>2</B></Y>, start is 8 and end is 17,
                    // so the substring of length 8 from index 9 is <B>2</B>. The outer tag's
                    // namespace declaration is dropped with it before the content is rewrapped.
                    int start = elementText.IndexOf(">");
                    int end = elementText.LastIndexOf("<");
                    var inner = elementText.Substring(start + 1, end - start - 1);
                    return DecodeLegacy("<ImageDescription>" + inner + "</ImageDescription>", imageDescription);
                }
                return new ImageDescription()
                {
                    IsEmpty = true
                };
            }
        }
        /// <summary>
        /// The passed-in description is ignored and replaced by the deserialized one.
        /// </summary>
        private static ImageDescription DecodeLegacy(string descriptionStr, ImageDescription imageDescription)
        {
            imageDescription = Welbetor.LS.ICM.Util.StringSerializer<
               ImageDescription>.DecodeFromXML(descriptionStr);
            return imageDescription;
        }
        /// <summary>
        /// Deserializes directly without checking the root element, so it suits only strings
        /// already in the ImageDescription form.
        /// </summary>
        public static ImageDescription DecodeLegacy(string descriptionStr)
        {
            //for image.csv on init version
            return Welbetor.LS.ICM.Util.StringSerializer<
               ImageDescription>.DecodeFromXML(descriptionStr);
        }
    }
}
