/*
 * Describes one imaging channel: its pixel size in each direction, optional stitch image and
 * region dimensions, and the camera and filter wheel it uses. It converts the channel to and from
 * one XML element. Six properties are required and written unconditionally. The six nullable ones
 * are written only when set and read only when present, and stay null otherwise. GetInstance
 * builds a fresh instance and fills it through SetValuesFromXElement, and Clone gives an
 * independent copy.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// チャンネル情報
    /// </summary>
    [Serializable()]
    public class ChannelInfo : ICloneable
    {
        /// <summary>
        /// 要素名
        /// </summary>
        public const string Element_Name = "ChannelInfo";

        /// <summary>
        /// チャンネル番号
        /// </summary>
        public int Ch
        {
            get { return this.ch; }
            set { this.ch = value; }
        }

        /// <summary>
        /// 水平方向のピクセルの実寸法 [0μm 勾配(μm/px)]
        /// </summary>
        public decimal HorizontalPixelSize
        {
            get { return this.horizontalPixelSize; }
            set { this.horizontalPixelSize = value; }
        }

        /// <summary>
        /// 垂直方向のピクセルの実寸法 [0μm 勾配(μm/px)]
        /// </summary>
        public decimal VerticalPixelSize
        {
            get { return this.verticalPixelSize; }
            set { this.verticalPixelSize = value; }
        }

        /// <summary>
        /// ステッチする画像領域の横ピクセル数
        /// </summary>
        public int? PixelWidth
        {
            get { return this.pixelWidth; }
            set { this.pixelWidth = value; }
        }

        /// <summary>
        /// ステッチする画像領域の縦ピクセル数
        /// </summary>
        public int? PixelHeight
        {
            get { return this.pixelHeight; }
            set { this.pixelHeight = value; }
        }

        /// <summary>
        /// Stitch時の 左上の左位置(px)
        /// </summary>
        public int? StitchROITopLeftX
        {
            // The four stitch values are separate nullable fields. Nothing in this class requires
            // them to be set together or to lie inside PixelWidth and PixelHeight.
            get { return this.stitchROITopLeftX; }
            set { this.stitchROITopLeftX = value; }
        }

        /// <summary>
        /// Stitch時の 左上の上位置(px)
        /// </summary>
        public int? StitchROITopLeftY
        {
            get { return this.stitchROITopLeftY; }
            set { this.stitchROITopLeftY = value; }
        }

        /// <summary>
        /// Stitch時の ROI 横(px)
        /// </summary>
        public int? StitchROIWidth
        {
            get { return this.stitchROIWidth; }
            set { this.stitchROIWidth = value; }
        }

        /// <summary>
        /// Stitch時の ROI 縦(px)
        /// </summary>
        public int? StitchROIHeight
        {
            get { return this.stitchROIHeight; }
            set { this.stitchROIHeight = value; }
        }

        /// <summary>
        /// カメラ識別番号
        /// </summary>
        public int CameraNumber
        {
            get { return this.cameraNumber; }
            set { this.cameraNumber = value; }
        }

        /// <summary>
        /// フィルタホイールの識別番号です。
        /// </summary>
        public int FilterWheelIndex
        {
            get { return this.filterWheelIndex; }
            set { this.filterWheelIndex = value; }
        }

        /// <summary>
        /// フィルタホイールで使用位置を判定します。
        /// </summary>
        public int FilterWheelPosition
        {
            get { return this.filterWheelPosition; }
            set { this.filterWheelPosition = value; }
        }

        #region インスタンス取得・保存用

        /// <summary>
        /// XElementからインスタンスを取得します
        /// </summary>
        public static ChannelInfo GetInstance(XElement element)
        {
            // Because this starts from a constructor-made instance, any optional attribute that is
            // absent leaves its property null, and every required attribute must be present.
            var ret = new ChannelInfo();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return ret;
        }

        /// <summary>
        /// インスタンスからXElementを取得します
        /// </summary>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            // The attributes are written in the order of these calls, with the camera and
            // filter-wheel values between the pixel dimensions and the stitch region.
            // SetValuesFromXElement looks attributes up by name, so the order does not affect
            // reading.
            element.SetAttributeValue(ns + "Ch", this.Ch);
            element.SetAttributeValue(ns + "HorizontalPixelSize", this.HorizontalPixelSize);
            element.SetAttributeValue(ns + "VerticalPixelSize", this.VerticalPixelSize);
            if (this.pixelWidth != null)
            {
                element.SetAttributeValue(ns + "PixelWidth", this.PixelWidth);
            }
            if (this.pixelHeight != null)
            {
                element.SetAttributeValue(ns + "PixelHeight", this.PixelHeight);
            }
            element.SetAttributeValue(ns + "CameraNumber", this.CameraNumber);
            element.SetAttributeValue(ns + "FilterWheelIndex", this.FilterWheelIndex);
            element.SetAttributeValue(ns + "FilterWheelPosition", this.FilterWheelPosition);
            if (this.StitchROITopLeftX != null)
            {
                element.SetAttributeValue(ns + "StitchROITopLeftX", this.StitchROITopLeftX);
            }
            if (this.StitchROITopLeftY != null)
            {
                element.SetAttributeValue(ns + "StitchROITopLeftY", this.StitchROITopLeftY);
            }
            if (this.StitchROIWidth != null)
            {
                element.SetAttributeValue(ns + "StitchROIWidth", this.StitchROIWidth);
            }
            if (this.StitchROIHeight != null)
            {
                element.SetAttributeValue(ns + "StitchROIHeight", this.StitchROIHeight);
            }
            return element;
        }

        /// <summary>
        /// XElementから各プロパティの値を設定します
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing Ch or pixel-size attribute throws on conversion, as does a missing camera
            // or filter-wheel attribute further down.
            this.Ch = (int)element.Attribute(ns + "Ch");
            this.HorizontalPixelSize = (decimal)element.Attribute(ns + "HorizontalPixelSize");
            this.VerticalPixelSize = (decimal)element.Attribute(ns + "VerticalPixelSize");
            var pixelWidth = element.Attribute(ns + "PixelWidth");
            // Only a present attribute is converted, so an element without PixelWidth leaves the
            // property null instead of failing the int conversion.
            if (pixelWidth != null)
            {
                this.PixelWidth = (int)pixelWidth;
            }

            var pixelHeight = element.Attribute(ns + "PixelHeight");
            if (pixelHeight != null)
            {
                this.PixelHeight = (int)pixelHeight;
            }

            this.CameraNumber = (int)element.Attribute(ns + "CameraNumber");
            this.FilterWheelIndex = (int)element.Attribute(ns + "FilterWheelIndex");
            this.FilterWheelPosition = (int)element.Attribute(ns + "FilterWheelPosition");
            // The four stitch attributes are checked one by one, so an element may carry any
            // subset of them. An attribute that is present but holds non-integer text throws a
            // format error.
            var stitchROITopLeftX = element.Attribute(ns + "StitchROITopLeftX");
            if (stitchROITopLeftX != null)
            {
                this.StitchROITopLeftX = (int)stitchROITopLeftX;
            }
            var StitchROITopLeftY = element.Attribute(ns + "StitchROITopLeftY");
            if (StitchROITopLeftY != null)
            {
                this.StitchROITopLeftY = (int)StitchROITopLeftY;
            }
            var stitchROIWidth = element.Attribute(ns + "StitchROIWidth");
            if (stitchROIWidth != null)
            {
                this.StitchROIWidth = (int)stitchROIWidth;
            }
            var stitchROIHeight = element.Attribute(ns + "StitchROIHeight");
            if (stitchROIHeight != null)
            {
                this.StitchROIHeight = (int)stitchROIHeight;
            }
        }
        #endregion

        /// <summary>
        /// 現在のインスタンスのコピーである新しいオブジェクトを生成します。
        /// </summary>
        public object Clone()
        {
            // Every field is a value type, including the nullable ints, so this field-by-field
            // copy is fully independent of the original.
            return this.MemberwiseClone();
        }

        #region フィールド
        /// <summary>
        /// チャンネル番号
        /// </summary>
        private int ch;
        /// <summary>
        /// 水平方向のピクセルの実寸法 [0μm 勾配(μm/px)]
        /// </summary>
        private decimal horizontalPixelSize;
        /// <summary>
        /// 垂直方向のピクセルの実寸法 [0μm 勾配(μm/px)]
        /// </summary>
        private decimal verticalPixelSize;
        /// <summary>
        /// ステッチする画像領域の横ピクセル数
        /// </summary>
        private int? pixelWidth;
        /// <summary>
        /// ステッチする画像領域の縦ピクセル数
        /// </summary>
        private int? pixelHeight;
        /// <summary>
        /// Stitch時の 左上の左位置(px)
        /// </summary>
        private int? stitchROITopLeftX;
        /// <summary>
        /// Stitch時の 左上の上位置(px)
        /// </summary>
        private int? stitchROITopLeftY;
        /// <summary>
        /// Stitch時の ROI 横(px)
        /// </summary>
        private int? stitchROIWidth;
        /// <summary>
        /// Stitch時の ROI 縦(px)
        /// </summary>
        private int? stitchROIHeight;
        /// <summary>
        /// カメラ識別番号
        /// </summary>
        private int cameraNumber;
        /// <summary>
        /// フィルタホイールの識別番号です。
        /// </summary>
        private int filterWheelIndex;
        /// <summary>
        /// フィルタホイールで使用位置を判定します。
        /// </summary>
        private int filterWheelPosition;
        #endregion
    }
}
