/*
 * Describes a resized image size together with the size it was derived from, and gives the scale
 * factors between the two. Width and Height use the ROI dimensions when ROI is enabled and the
 * full pixel dimensions otherwise. The Base properties apply the same rule to BaseImageSize, so
 * they need it set. Clone copies this object and also copies the base size.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;

    using Welbetor.LS.PFData.MetaData;
    using Welbetor.LS.PFAnalysis.Image;

    public class ResizeImageSize : ImageSize, ICloneable
    {
        private ImageSize baseImageSize;
        public ImageSize BaseImageSize
        {
            get { return this.baseImageSize; }
            set { this.baseImageSize = value; }
        }

        public int Width
        {
            get
            {
                return this.EnabledROI ? this.ROIWidth.Value : this.PixelWidth;
            }
        }

        public int Height
        {
            get
            {
                return this.EnabledROI ? this.ROIHeight.Value : this.PixelHeight;
            }
        }

        public int BaseWidth
        {
            get
            {
                return this.baseImageSize.EnabledROI ? this.baseImageSize.ROIWidth.Value : this.baseImageSize.PixelWidth;
            }
        }

        public int BaseHeight
        {
            get
            {
                return this.baseImageSize.EnabledROI ? this.baseImageSize.ROIHeight.Value : this.baseImageSize.PixelHeight;
            }
        }

        /// <summary>
        /// Example: this side has ROI off and PixelWidth 512, and the base has ROI on and ROIWidth
        /// 1024. The result is 512 / 1024.0 = 0.5, and the cast keeps integer division from cutting
        /// it to 0.
        /// </summary>
        public double WidthRatio
        {
            get
            {
                return this.Width / (double)this.BaseWidth;
            }
        }
        public double HeightRatio
        {
            get
            {
                return this.Height / (double)this.BaseHeight;
            }
        }

        public override object Clone()
        {
            var ret = this.MemberwiseClone() as ResizeImageSize;
            // MemberwiseClone copies only the base reference, so the base is cloned here to keep
            // the copy from sharing it with the original.
            ret.BaseImageSize = baseImageSize.Clone() as ImageSize;
            return ret;
        }
    }
}
