/*
 * Describes the stored image data of a measurement and converts it to and from XML. The data
 * covers the folder split, counts, size, calibration flags, time points, dimensions, valid area
 * and compression settings. GetElement has a reduced form, selected by isTimelapseConvertCompare,
 * that writes only the folder method and the two calibration flags and forwards the same flag to
 * DimensionsInfo. SetValuesFromXElement treats some attributes as required, which throw when
 * absent, and others as optional, which fall back to null, false or a generated compression
 * default. Clone copies the value fields and gives the copy its own instances of the three nested
 * objects.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable]
	public class ImageDataInfo : ICloneable
	{
		public const string Element_Name = "ImageDataInfo";

		private EFolderDividingMethod folderDividingMethod;
		/// <summary>
		/// Null means the count is unknown. GetElement then omits the attribute, and loading
		/// restores null.
		/// </summary>
		private int? totalImageCount;
		private double? totalFileSize;
		private bool isFlatFieldCalibration;
		private bool isGeometricCalibration;
		private int lastTimePoint;
		private int totalTimePoint;

		private DimensionsInfo dimensionsInfo;
		private RectangleInt enableArea;
		private ImageCompressParameter imageCompressParameter;

		public EFolderDividingMethod FolderDividingMethod
		{
			get { return this.folderDividingMethod; }
			set { this.folderDividingMethod = value; }
		}

		/// <summary>
		/// 包含画像数
		/// </summary>
		public int? TotalImageCount
		{
			get { return this.totalImageCount; }
			set { this.totalImageCount = value; }
		}

		public double? TotalFileSize
		{
			get { return this.totalFileSize; }
			set { this.totalFileSize = value; }
		}

		public bool IsFlatFieldCalibration
		{
			get { return this.isFlatFieldCalibration; }
			set { this.isFlatFieldCalibration = value; }
		}

		public bool IsGeometricCalibration
		{
			get { return this.isGeometricCalibration; }
			set { this.isGeometricCalibration = value; }
		}

		public int LastTimePoint
		{
			get { return this.lastTimePoint; }
			set { this.lastTimePoint = value; }
		}

		public int TotalTimePoint
		{
			get { return this.totalTimePoint; }
			set { this.totalTimePoint = value; }
		}

		public DimensionsInfo DimensionsInfo
		{
			get { return this.dimensionsInfo; }
			set { this.dimensionsInfo = value; }
		}

		public RectangleInt EnableArea
		{
			get { return this.enableArea; }
			set { this.enableArea = value; }
		}

		public ImageCompressParameter ImageCompressParameter
		{
			get { return imageCompressParameter; }
			set { imageCompressParameter = value; }
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static ImageDataInfo GetInstance(XElement element)
		{
			var instance = new ImageDataInfo();
			instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
			return instance;
		}

		/// <summary>
		/// XElementを取得
		/// </summary>
		public XElement GetElement(bool isTimelapseConvertCompare = false)
		{
			var ns = ICMSchemaUtil.NS;
			var element = new XElement(ns + Element_Name);

			if (isTimelapseConvertCompare == false)
			{
				element.SetAttributeValue(ns + "FolderDividingMethod", this.FolderDividingMethod);
				if (this.TotalImageCount != null)
				{
					element.SetAttributeValue(ns + "TotalImageCount", this.TotalImageCount);
				}
				if (this.TotalFileSize != null)
				{
					element.SetAttributeValue(ns + "TotalFileSize", this.TotalFileSize);
				}
				element.SetAttributeValue(ns + "IsFlatFieldCalibration", this.IsFlatFieldCalibration);
				element.SetAttributeValue(ns + "IsGeometricCalibration", this.IsGeometricCalibration);
				element.SetAttributeValue(ns + "LastTimePoint", this.LastTimePoint);
				element.SetAttributeValue(ns + "TotalTimePoint", this.TotalTimePoint);
			}
			else
			{
				element.SetAttributeValue(ns + "FolderDividingMethod", this.FolderDividingMethod);
				element.SetAttributeValue(ns + "IsFlatFieldCalibration", this.IsFlatFieldCalibration);
				element.SetAttributeValue(ns + "IsGeometricCalibration", this.IsGeometricCalibration);
			}

			// Nested objects are written only when set, so a null DimensionsInfo or EnableArea
			// produces no child element.
			if (this.DimensionsInfo != null)
			{
				element.Add(this.DimensionsInfo.GetElement(isTimelapseConvertCompare));
			}

			if (this.EnableArea != null)
			{
				element.Add(this.EnableArea.GetElement("EnableArea"));
			}

			if (isTimelapseConvertCompare == false && this.ImageCompressParameter != null)
			{ element.Add(this.ImageCompressParameter.GetElement()); }

			return element;
		}

		/// <summary>
		/// XElementからメンバを設定
		/// </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			//必須項目
			this.FolderDividingMethod = (EFolderDividingMethod)Enum.Parse(typeof(EFolderDividingMethod), element.Attribute(ns + "FolderDividingMethod").Value);

			var totalImageCountElement = element.Attribute(ns + "TotalImageCount");
			if (totalImageCountElement != null)
			{
				this.TotalImageCount = (int)totalImageCountElement;
			}
			else
			{
				this.TotalImageCount = null;
			}

			var totalFileSizeElement = element.Attribute(ns + "TotalFileSize");
			if (totalFileSizeElement != null)
			{
				this.TotalFileSize = (double)totalFileSizeElement;
			}
			else
			{
				this.TotalFileSize = null;
			}

			//必須項目
			this.IsFlatFieldCalibration = (bool)element.Attribute(ns + "IsFlatFieldCalibration");

			var isGeometricCalibrationElement = element.Attribute(ns + "IsGeometricCalibration");
			// A missing IsGeometricCalibration attribute leaves the field unchanged, which for the
			// fresh instance made by GetInstance is false.
			if (isGeometricCalibrationElement != null)
			{ this.IsGeometricCalibration = (bool)isGeometricCalibrationElement; }

			//必須項目
			this.LastTimePoint = (int)element.Attribute(ns + "LastTimePoint");
			this.TotalTimePoint = (int)element.Attribute(ns + "TotalTimePoint");

			this.DimensionsInfo = DimensionsInfo.GetInstance(element.Element(ns + "DimensionsInfo"));

			var enableAreaElement = element.Element(ns + "EnableArea");
			// A missing EnableArea leaves the property null, so GetElement writes no EnableArea
			// back.
			if (enableAreaElement != null)
			{ this.EnableArea = RectangleInt.GetInstance(enableAreaElement); }

			var element_ImageCompressParameter = element.Element(ns + "ImageCompressParameter");
			if (element_ImageCompressParameter != null)
			{
				this.ImageCompressParameter = ImageCompressParameter.GetInstance(element_ImageCompressParameter);
				return;
			}

			// When the file has no ImageCompressParameter, a default is generated instead of
			// leaving null. A loaded instance therefore carries compression settings, and the next
			// full GetElement writes an element that the source file did not have.
			this.ImageCompressParameter = ImageCompressParameter.GenDefault(false);
		}

		/// <summary>
		/// ディープコピーを取得
		/// </summary>
		public object Clone()
		{
			// MemberwiseClone copies the enum, nullable, bool and int fields by value. The three
			// reference fields are then replaced with their own clones, so edits to the copy's
			// nested objects do not reach the original; a null reference stays null.
			var clone = this.MemberwiseClone() as ImageDataInfo;
			clone.DimensionsInfo = (this.DimensionsInfo == null) ? null : (this.DimensionsInfo.Clone() as DimensionsInfo);
			clone.EnableArea = (this.EnableArea == null) ? null : (this.EnableArea.Clone() as RectangleInt);
			clone.ImageCompressParameter = (this.ImageCompressParameter == null) ? null : (this.ImageCompressParameter.Clone() as ImageCompressParameter);
			return clone;
		}
	}
}
