/*
 * Describes the stored image data of an imaging run (folder dividing method, image count, total
 * file size, calibration flags, time points, axis ranges and a valid XY area) and converts it to
 * and from an ImageDataInfo XML element. GetElement has two modes: the full form, and a reduced
 * form for timelapse conversion comparison that keeps only the settings and passes the same mode
 * on to DimensionsInfo. SetValuesFromXElement treats some values as required and others as
 * optional, using null or false when optional ones are absent. Clone deep-copies the two
 * reference-typed children.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 画像データ情報
    /// </summary>
    [Serializable]
    public class ImageDataInfo : ICloneable
    {
        /// <summary>
        /// エレメント名
        /// </summary>
        public const string Element_Name = "ImageDataInfo";

        /// <summary>
        /// フォルダ分割方法
        /// </summary>
        private EFolderDividingMethod folderDividingMethod;
        /// <summary>
        /// 撮影した画像数
        /// </summary>
        private int? totalImageCount;
        /// <summary>
        /// 自動現像時、生成したファイルの総容量[byte]
        /// </summary>
        private double? totalFileSize;
        /// <summary>
        /// Flat-Fieldの補正を行ったか
        /// </summary>
        private bool isFlatFieldCalibration;
        /// <summary>
        /// ジオメトリック補正を行ったか
        /// </summary>
        private bool isGeometricCalibration;
        /// <summary>
        /// 画像取込最終時点位置　※TL測定のみ
        /// </summary>
        private int lastTimePoint;
        /// <summary>
        /// 総時点数　※TL測定のみ
        /// </summary>
        private int totalTimePoint;
        /// <summary>
        /// 画像サイズ情報
        /// </summary>
        private DimensionsInfo dimensionsInfo;
        /// <summary>
        /// X,Y座標の有効エリア
        /// </summary>
        private RectangleInt enableArea;
        
        /// <summary>
        /// フォルダ分割方法
        /// </summary>
        public EFolderDividingMethod FolderDividingMethod { get { return this.folderDividingMethod; } set { this.folderDividingMethod = value; } }
        /// <summary>
        /// 撮影した画像数
        /// </summary>
        public int? TotalImageCount { get { return this.totalImageCount; } set { this.totalImageCount = value; } }
        /// <summary>
        /// 自動現像時、生成したファイルの総容量[byte]
        /// </summary>
        public double? TotalFileSize { get { return this.totalFileSize; } set { this.totalFileSize = value; } }
        /// <summary>
        /// Flat-Fieldの補正を行ったか
        /// </summary>
        public bool IsFlatFieldCalibration { get { return this.isFlatFieldCalibration; } set { this.isFlatFieldCalibration = value; } }
        /// <summary>
        /// ジオメトリック補正を行ったか
        /// </summary>
        public bool IsGeometricCalibration { get { return this.isGeometricCalibration; } set { this.isGeometricCalibration = value; } }
        /// <summary>
        /// 画像取込最終時点位置　※TL測定のみ
        /// </summary>
        public int LastTimePoint { get { return this.lastTimePoint; } set { this.lastTimePoint = value; } }
        /// <summary>
        /// 総時点数　※TL測定のみ
        /// </summary>
        public int TotalTimePoint { get { return this.totalTimePoint; } set { this.totalTimePoint = value; } }
        /// <summary>
        /// 画像サイズ情報
        /// </summary>
        public DimensionsInfo DimensionsInfo { get { return this.dimensionsInfo; } set { this.dimensionsInfo = value; } }
        /// <summary>
        /// X,Y座標の有効エリア
        /// </summary>
        public RectangleInt EnableArea { get { return this.enableArea; } set { this.enableArea = value; } }

        /// <summary>
        /// ImageDataInfo要素クラスを生成
        /// </summary>
        /// <param name="element">LINQ to XMLの要素</param>
        /// <returns>ImageDataInfo要素クラス</returns>
        public static ImageDataInfo GetInstance(XElement element)
        {
            // The new instance starts with default values (false flags, zero time points, null
            // children), and these remain only for the optional items the element does not
            // contain.
            ImageDataInfo imageDataInfo = new ImageDataInfo();
            imageDataInfo.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return imageDataInfo;
        }

        /// <summary>
        /// ImageDataInfo要素クラスをXElementにする
        /// </summary>
        /// <param name="isTimelapseConvertCompare">Timelapse変換比較インスタンスか</param>
        /// <returns>ImageDataInfo要素クラスのXElement</returns>
        public XElement GetElement(bool isTimelapseConvertCompare = false)
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + ImageDataInfo.Element_Name);
            // The full form writes every scalar attribute. The comparison form writes only
            // FolderDividingMethod and the two calibration flags, so two runs that differ only in
            // TotalImageCount, TotalFileSize, LastTimePoint or TotalTimePoint give equal elements.
            if (!isTimelapseConvertCompare)
            {
                element.SetAttributeValue(ns + nameof(this.FolderDividingMethod), this.FolderDividingMethod);
                // A null count or size is left out entirely rather than written as an empty
                // attribute; the reader turns a missing attribute back into null.
                if (this.TotalImageCount.HasValue)
                {
                    element.SetAttributeValue(ns + nameof(this.TotalImageCount), this.TotalImageCount);
                }
                if (this.TotalFileSize.HasValue)
                {
                    element.SetAttributeValue(ns + nameof(this.TotalFileSize), this.TotalFileSize);
                }
                element.SetAttributeValue(ns + nameof(this.IsFlatFieldCalibration), this.IsFlatFieldCalibration);
                element.SetAttributeValue(ns + nameof(this.IsGeometricCalibration), this.IsGeometricCalibration);
                element.SetAttributeValue(ns + nameof(this.LastTimePoint), this.LastTimePoint);
                element.SetAttributeValue(ns + nameof(this.TotalTimePoint), this.TotalTimePoint);
                // DimensionsInfo is written only when set; without it the element has no
                // DimensionsInfo child.
                if (this.DimensionsInfo != null)
                {
                    element.Add(this.DimensionsInfo.GetElement());
                }
            }
            else
            {
                // The comparison form passes true on to DimensionsInfo.GetElement, so the T range
                // is also left out of the nested element.
                element.SetAttributeValue(ns + nameof(this.FolderDividingMethod), this.FolderDividingMethod);
                element.SetAttributeValue(ns + nameof(this.IsFlatFieldCalibration), this.IsFlatFieldCalibration);
                element.SetAttributeValue(ns + nameof(this.IsGeometricCalibration), this.IsGeometricCalibration);
                if (this.DimensionsInfo != null)
                {
                    element.Add(this.DimensionsInfo.GetElement(isTimelapseConvertCompare));
                }
            }
            // EnableArea is written in both modes whenever it is set, so it always takes part in
            // comparisons.
            if (this.EnableArea != null)
            {
                element.Add(this.EnableArea.GetElement(nameof(this.EnableArea)));
            }
            return element;
        }

        /// <summary>
        /// ImageDataInfo要素クラスのXElementから値を取得し、各プロパティに値をセットする
        /// </summary>
        /// <param name="element">ImageDataInfo要素クラスのXElement</param>
        /// <param name="ns">ICMスキーマの名前空間</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // FolderDividingMethod is required: a missing attribute fails on .Value, and a name
            // that matches no enum member makes Enum.Parse throw.
            this.FolderDividingMethod = (EFolderDividingMethod)Enum.Parse(typeof(EFolderDividingMethod), element.Attribute(ns + nameof(this.FolderDividingMethod)).Value);
            {
                // TotalImageCount is optional; it becomes null when the attribute is missing and
                // is parsed as an int when it is present.
                XAttribute totalImageCount = element.Attribute(ns + nameof(this.TotalImageCount));
                if (totalImageCount != null)
                {
                    this.TotalImageCount = (int)totalImageCount;
                }
                else
                {
                    this.TotalImageCount = null;
                }
            }
            {
                // TotalFileSize follows the same rule, parsed as a double or set to null.
                XAttribute totalFileSize = element.Attribute(ns + nameof(this.TotalFileSize));
                if (totalFileSize != null)
                {
                    this.TotalFileSize = (double)totalFileSize;
                }
                else
                {
                    this.TotalFileSize = null;
                }
            }
            // IsFlatFieldCalibration is required and the cast throws when it is missing, whereas
            // IsGeometricCalibration below is optional and stays false when absent.
            this.IsFlatFieldCalibration = (bool)element.Attribute(ns + nameof(this.IsFlatFieldCalibration));
            {
                XAttribute isGeometricCalibration = element.Attribute(ns + nameof(this.IsGeometricCalibration));
                if (isGeometricCalibration != null)
                {
                    this.IsGeometricCalibration = (bool)isGeometricCalibration;
                }
            }
            // Both time-point attributes are required; the explicit int cast throws when either
            // one is missing.
            this.LastTimePoint = (int)element.Attribute(ns + nameof(this.LastTimePoint));
            this.TotalTimePoint = (int)element.Attribute(ns + nameof(this.TotalTimePoint));
            // The child is passed straight to DimensionsInfo.GetInstance, which reads elements
            // from it, so an element being read must contain a DimensionsInfo child.
            this.DimensionsInfo = DimensionsInfo.GetInstance(element.Element(ns + nameof(this.DimensionsInfo)));
            {
                // When there is no EnableArea child, the property keeps its initial null.
                XElement enableArea = element.Element(ns + nameof(this.EnableArea));
                if (enableArea != null)
                {
                    this.EnableArea = RectangleInt.GetInstance(enableArea);
                }
            }
        }

        /// <summary>
        /// ディープコピーを行い、生成したオブジェクトを返す
        /// </summary>
        /// <returns>ディープコピー後のオブジェクト</returns>
        public Object Clone()
        {
            // Value-typed fields, including the two nullables, are copied by MemberwiseClone;
            // DimensionsInfo and EnableArea are cloned separately so the copy shares no mutable
            // child, and null stays null.
            ImageDataInfo clone = (ImageDataInfo)this.MemberwiseClone();
            clone.DimensionsInfo = this.DimensionsInfo == null ? null : this.DimensionsInfo.Clone() as DimensionsInfo;
            clone.EnableArea = this.EnableArea == null ? null : this.EnableArea.Clone() as RectangleInt;
            return clone;
        }
    }
}
