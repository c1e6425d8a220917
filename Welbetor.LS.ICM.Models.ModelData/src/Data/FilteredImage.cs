/*
 * Extends YCVImage with a filter or labeling result held in one of several forms (float pixels,
 * byte pixels, a bit array or label regions), with ImageType recording which form is current. The
 * FloatData, BinaryData and LabelData setters each switch ImageType as a side effect, so the last
 * one assigned decides the type while arrays set earlier stay referenced. FromYCVImage builds an
 * instance from a plain image and marks it Gray16.
 */
using System.Collections;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    public class FilteredImage :  YCVImage
    {
        #region "▼メンバ"
        /// <summary>
        /// Holds the enum's default value until a typed data setter or FromYCVImage assigns it.
        /// </summary>
        private EImageType imageType;
        /// <summary>
        /// フィルタリング結果がFloat型の場合の画像データ
        /// </summary>
        public float[] floatData;
        /// <summary>
        /// フィルタリング結果がBinary型の場合の画素値での画像データ
        /// </summary>
        public byte[] binaryData;
        /// <summary>
        /// フィルタリング結果がBinary型の場合の、BitArrayでの画像データ
        /// </summary>
        private BitArray binaryDataBA;
        /// <summary>
        /// Labeling結果がLabel型の場合の画像データ
        /// </summary>
        public YRegions labelData;
        #endregion

        #region "▼プロパティ"
        /// <summary>
        /// フィルタリング結果がどの型かを示す
        /// </summary>
        public EImageType ImageType
        {
            get { return this.imageType; }
            set { this.imageType = value; }
        }

        /// <summary>
        /// フィルタリング結果がFloat型の場合の画像データ
        /// 指定するとImageTypeもFloatになる
        /// </summary>
        public float[] FloatData
        {
            get { return this.floatData; }
            set
            {
                this.floatData = value;
                // Writing the public floatData field directly skips this step, so ImageType
                // changes only through the property; the same holds for binaryData and labelData.
                this.ImageType = EImageType.Float;
            }
        }

        /// <summary>
        /// フィルタリング結果がBinary型の場合の画像データ
        /// 指定するとImageTypeもBinaryになる
        /// </summary>
        public byte[] BinaryData
        {
            get { return this.binaryData; }
            set
            {
                this.binaryData = value;
                this.ImageType = EImageType.Binary;
            }
        }

        /// <summary>
        /// フィルタリング結果がBinary型の場合の、BitArrayでの画像データ
        /// </summary>
        public BitArray BinaryDataBA
        {
            // Unlike the other data setters, this one leaves ImageType unchanged.
            get { return this.binaryDataBA; }
            set { this.binaryDataBA = value; }
        }

        /// <summary>
        /// Labeling結果がLabel型の場合の画像データ
        /// 指定するとImageTypeもLabelになる
        /// </summary>
        public YRegions LabelData
        {
            get { return this.labelData; }
            set
            {
                this.labelData = value;
                this.ImageType = EImageType.Label;
            }
        }
        #endregion
        #region "▼メソッド"
        public static FilteredImage FromYCVImage(YCVImage ycvImage)
        {
            // Width, height, description and the data field come from the source; the float,
            // binary and label fields stay null.
            FilteredImage result = new FilteredImage()
            {
                Width = ycvImage.Width,
                Height = ycvImage.Height,
                Description = ycvImage.Description,
                ImageType = EImageType.Gray16,
                data = ycvImage.data
            };
            return result;
        }
        #endregion
    }
}
