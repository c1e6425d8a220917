/*
 * A dictionary of z-slice images keyed by 1-based Z, which builds a projection image and a summed
 * image as slices are added. When an add leaves Count at 1, that image seeds a cloned projection
 * cache and a SumImageProjector. Each later add folds the new slice in. The projection is a
 * minimum when the slice's channel method uses a lamp and a maximum otherwise. The sum subtracts
 * DarkImage, or DarkOffsetValue when there is no dark image. Both caches record the Z range they
 * have seen, and SumImage converts the sum to ushort only when it is read. Clear must be called
 * before the stack is reused, so the next first image reseeds the caches.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.ImageLib.ImageProcessingLib;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Windows;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 各チャンネルごとのImageデータ
    /// </summary>
    public class ImageStackProjection : Dictionary<int, YCVImage>
    {
        /// <summary>
        /// Only stored and reset to null by Clear in this class.
        /// </summary>
        private Nullable<int> maximumContrastPlainNumber;
        private int darkOffsetValue;
        private YCVImage darkImage;
        private YCVImage mipImageCach;

        private YCVImage sumImageCach;
        private SumImageProjector sumImageProjector;

        public Nullable<int> MaximumContrastPlainNumber
        {
            get { return maximumContrastPlainNumber; }
            set { maximumContrastPlainNumber = value; }
        }

        /// <summary>
        /// Sum画像取得時のDarkImageの減算時に使用するoffset値
        /// </summary>
        public int DarkOffsetValue
        {
            get { return darkOffsetValue; }
            set { darkOffsetValue = value; }
        }
        /// <summary>
        /// Sum画像取得時に使用するDarkImage
        /// </summary>
        public YCVImage DarkImage
        {
            get { return darkImage; }
            set { darkImage = value; }
        }

        /// <summary>
        /// 再利用する時はこれを呼ぶ
        /// </summary>
        public new void Clear()
        {
            // Clear hides Dictionary.Clear with new. A call through a Dictionary<int, YCVImage>
            // reference runs only the base method and keeps the caches. DarkImage and
            // DarkOffsetValue are not reset.
            mipImageCach = null;

            sumImageCach = null;
            sumImageProjector = null;
            maximumContrastPlainNumber = null;
            base.Clear();
        }

        public void Add(YCVImage img)
        {
            // Builds both projections.
            Add(img, true, true);
        }

        public void Add(YCVImage img, bool isCreateMIP, bool isCreateSUM)
        {
            // Z is 1-based: 0 or a negative value throws, with that Z appended to the message.
            if (img.Description.Z < 1)
            {
                throw new IndexOutOfRangeException(Resources.EXEC_ImageStack_AddYCVImage + img.Description.Z);
            }
            // The indexer replaces an existing entry with the same Z without changing Count. The
            // earlier slice's contribution stays in the caches.
            this[img.Description.Z] = img;
            // Count is read after the insert, so the first distinct Z takes the seeding branch.
            // Re-adding that same Z while Count is 1 reseeds instead of folding.
            if (Count > 1)
            {
                // The MIP and SUM flags must match the ones used on the first add. Otherwise the
                // cache or projector used below is null.
                if (isCreateMIP)
                {
                    if (YCVImageWrapper.GetChannel(img).Method.UsesLamp())
                    {
                        // Combines the cached projection with the new slice: a minimum for lamp
                        // channel methods, a maximum for the others.
                        Projection_ushort.GetMinimumIntensityProjectedImage2Para(mipImageCach.data, img.data);
                    }
                    else
                    {
                        Projection_ushort.GetMaxmumIntensityProjectedImage2Para(mipImageCach.data, img.data);
                    }
                    UpdateZRange(mipImageCach, img.Description.PositionZ);
                }
                if (isCreateSUM)
                {
                    if (darkImage != null)
                    {
                        // When a dark image is set it takes precedence, and the offset value is
                        // not used.
                        sumImageProjector.AddImage(img.data, darkImage.data);
                    }
                    else
                    {
                        sumImageProjector.AddImage(img.data, darkOffsetValue);
                    }
                    UpdateZRange(sumImageCach, img.Description.PositionZ);
                }
            }
            else
            {
                if (isCreateMIP)
                {
                    mipImageCach = ((YCVImage)img.Clone());
                    UpdateZRange(mipImageCach, img.Description.PositionZ);
                }
                if (isCreateSUM)
                {
                    sumImageProjector = new SumImageProjector(img.data);
                    // The clone gives SumImage a buffer of the slice's shape, which it fills from
                    // the projector on read.
                    sumImageCach = ((YCVImage)img.Clone());
                    UpdateZRange(sumImageCach, img.Description.PositionZ);
                }
            }
        }

        private void UpdateZRange(YCVImage image, decimal positionZ)
        {
            // Example: slice positions 10, 5 and 20 give ZTop 20 and ZBottom 5. The first call
            // sets both to the first position.
            if (!image.Description.ZTop.HasValue || (image.Description.ZTop.Value < positionZ))
            {
                image.Description.ZTop = positionZ;
            }
            if (!image.Description.ZBottom.HasValue || (image.Description.ZBottom.Value > positionZ))
            {
                image.Description.ZBottom = positionZ;
            }
        }

        public YCVImage MipImage
        {
            get { return mipImageCach; }
            private set { mipImageCach = value; }
        }

        public YCVImage SumImage
        {
            get
            {
                // Conversion happens only when the projector reports stale data. After Clear, or
                // with no SUM built, the cached value is returned as it is, which can be null.
                if ((sumImageProjector != null) && (sumImageProjector.IsCreatedLatestData == false))
                {
                    sumImageProjector.SetSumImageToUshort(ref sumImageCach.data);
                }
                return sumImageCach;
            }
            private set { sumImageCach = value; }
        }

        public YCVImage GetImageZ(int zIndex)
        {
            if (zIndex < 1)
            {
                // The message does not include the rejected index.
                throw new ArgumentOutOfRangeException(Resources.EXEC_ImageStack_GetImageZstack);
            }
            // A Z that was never added makes the Dictionary indexer throw KeyNotFoundException.
            return this[zIndex];
        }
    }
}
