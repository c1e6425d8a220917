/*
 * Holds the acquisition and processing settings of one image as a mutable record that XML
 * serialization reads and writes. Members marked XmlIgnore live only in memory, so after a decode
 * they hold their defaults. PixelFormat is stored as text through PixelFormatAsText.
 * UpdateROIFromROIView copies the view-only ROI values into the serialized RoiRect values, so it
 * has to run before serializing for a view change to be kept.
 */
namespace Welbetor.LS.ICM.ImageLib.Images;

using OME;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Media;
using Welbetor.LS.ICM.Util;

/// <summary>
/// Description to be included in Tiff
/// </summary>
[Serializable]
public class ImageDescription : ICloneable
{
    public ImageDescription()
    {
    }

    public virtual Guid UUID { get; set; }

    public virtual string FileNameRelativePath { get; set; }

    [XmlIgnore]
    public virtual string FileNameFullPath { get; set; }

    public virtual DateTime TimeStamp { get; set; }

    [XmlIgnore]
    public virtual PixelFormat PixelFormat { get; set; }

    /// <summary>
    /// Serialized in place of PixelFormat. The setter matches the text against pixelFormatDic; any
    /// text not found there, including that of any format other than Gray8 or Gray16, becomes
    /// Gray16, so a round trip keeps only those two formats.
    /// </summary>
    [XmlElement("PixelFormat")]
	public string PixelFormatAsText
	{
		get { return PixelFormat.ToString(); }
		set
		{
            if (pixelFormatDic.ContainsKey(value))
            {
                PixelFormat = pixelFormatDic[value];
            }
            else
            {
                PixelFormat = PixelFormats.Gray16;
            }
        }
	}

    public virtual int MaxIntensity { get; set; }

    public virtual int MinIntensity { get; set; }

    public virtual int W { get; set; }

    public virtual int T { get; set; }

    public virtual int C { get; set; }

    public virtual int F { get; set; }

    public virtual int Z { get; set; }

    public virtual int A { get; set; }

    public virtual int ColumnIndex { get; set; }

    public virtual int RowIndex { get; set; }

    public virtual int WellNumber { get; set; }

    public virtual int ChannelNumber { get; set; }

    [XmlIgnore]
    public virtual object Channel { get; set; }

    public virtual string LightSource { get; set; }

    public virtual decimal LaserPower { get; set; }

    /// <summary>
    /// The XML element name is fixed here, so renaming the property does not change the stored
    /// element name.
    /// </summary>
    [XmlElement("ExpotureTime")]
    public virtual int ExpotureTime_ms { get; set; }

    public virtual string GainType { get; set; }

    public virtual int Gain { get; set; }

    public virtual string GainString { get; set; }

	/// <summary>
	/// Starts at 1, so a new instance, or XML without this element, keeps a binning of 1 rather
	/// than 0.
	/// </summary>
	private int binningNumber = 1;
	public virtual int BinningNumber 
	{ 
		get
		{
			return binningNumber;
		}
		set
		{
			binningNumber = value;
		}
	}

    public virtual decimal CenterPositionX { get; set; }

    public virtual decimal CenterPositionY { get; set; }

    public virtual decimal PositionZ { get; set; }

    public virtual int SideRangeX { get; set; }

    public virtual int SideRangeY { get; set; }

    public virtual decimal? ZTop { get; set; }

    public virtual decimal? ZBottom { get; set; }

    public virtual int Magnification { get; set; }

    public virtual decimal CalibTableRow { get; set; }

    public virtual bool Mip { get; set; }

    public virtual bool Sum { get; set; }

    public virtual decimal XYResolution_um { get; set; }

    public virtual decimal ZResolution_um { get; set; }

    public virtual bool IsFlatFieldCorrectedImage { get; set; }

    public virtual bool IsGeometricCorrectedImage { get; set; }

	public virtual string ShadingAnalizerOutput { get; set; }
	public virtual bool IsRoiEnabled { get; set; }

    public virtual int RoiRectX { get; set; }

    public virtual int RoiRectY { get; set; }

    public virtual int RoiRectHeight { get; set; }

    public virtual int RoiRectWidth { get; set; }

    [XmlIgnore]
    public virtual bool IsDrawingTextUsingDummyCameraEnabled { get; set; }

    /// <summary>
    /// MemberwiseClone gives a shallow copy: value members are copied, while reference members such
    /// as OME and Channel are shared between original and clone.
    /// </summary>
    public virtual object Clone()
    {
        return this.MemberwiseClone();
    }

    /// <summary>
    /// The decoder sets this to true when the XML root is neither ImageDescription nor OME.
    /// </summary>
    public virtual bool IsEmpty { get; set; }

    /// <summary>
    /// The nested OME object is written under the namespace given here, not the default one.
    /// </summary>
    [XmlElement("OME", typeof(OME), Namespace = "http://www.openmicroscopy.org/Schemas/OME/2012-06")]
    public virtual OME OME { get; set; }
	
	/// <summary>
	/// This and the RoiView members below are runtime-only values and are lost on serialization.
	/// </summary>
	[XmlIgnore]
	public virtual int ImageShiftX { get; set; }

	[XmlIgnore]
	public virtual int ImageShiftY { get; set; }

	[XmlIgnore]
	public virtual bool IsRoiViewEnabled { get; set; }

	[XmlIgnore]
	public virtual int RoiViewX { get; set; }

	[XmlIgnore]
	public virtual int RoiViewY { get; set; }

	[XmlIgnore]
	public virtual int RoiViewWidth { get; set; }

	[XmlIgnore]
	public virtual int RoiViewHeight { get; set; }


	/// <summary>
	/// Keys are the ToString text of each format, and PixelFormatAsText's setter matches them
	/// exactly.
	/// </summary>
	[XmlIgnore]
	private static Dictionary<string, PixelFormat> pixelFormatDic = new Dictionary<string, PixelFormat>()
	{
		{ PixelFormats.Gray8.ToString(), PixelFormats.Gray8 },
		{ PixelFormats.Gray16.ToString(), PixelFormats.Gray16 },
	};

	/// <summary>
	/// The only bridge from the unserialized RoiView values to the serialized RoiRect values;
	/// without this call a changed view ROI is not saved.
	/// </summary>
	public void UpdateROIFromROIView()
	{
		IsRoiEnabled = IsRoiViewEnabled;
		RoiRectX = RoiViewX;
		RoiRectY = RoiViewY;
		RoiRectWidth = RoiViewWidth;
		RoiRectHeight = RoiViewHeight;
	}
}
