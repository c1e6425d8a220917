/*
 * Builds a sum projection: 16-bit input pixels are added into a zeroed 32-bit float image, then
 * written to a new 16-bit image after subtracting the per-image offset once for each summed image.
 * Entries with null Data are skipped, and a null or empty list gives null. The float accumulator
 * is disposed once the 16-bit result is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Model;
using System.Collections.Concurrent;

namespace Welbetor.LS.PFAnalysis.Controller
{
    internal class SumImageProjector
    {
        /// <summary>
        /// 投影する
        /// </summary>
        /// <param name="baseImageList">輝度補正済み画像のリスト</param>
        /// <param name="imageOffset">画像1枚あたりの輝度オフセット</param>
        /// <returns>作成された投影画像</returns>
        public static unsafe IImage Projection(List<ImageData> baseImageList,
            double imageOffset)
        {
            var imageList = baseImageList != null ?
                baseImageList.Where(item => item.Data != null).ToList() : new List<ImageData>();

            if (imageList.Count == 0)
            {
                return null;
            }

            var projectionImage = new YImage(Image.ImageType.F32,
                imageList[0].Data.Width, imageList[0].Data.Height);
            // Zeroing is needed because every image, the first included, is added into the
            // accumulator.
            projectionImage.SetZero();

            // Built once from the first image's height and reused for every image and for the
            // conversion pass.
            var scanLinePartitioner = Partitioner.Create(0, projectionImage.Height);
            for (int i = 0; i < imageList.Count; ++i)
            {
                var src = imageList[i].Data;

                Parallel.ForEach<Tuple<int, int>>(scanLinePartitioner,
                 (range, loopState) =>
                 {
                     for (int y = range.Item1; y < range.Item2; ++y)
                     {
                         var destPtr = (float*)((byte*)projectionImage.ImageData + y * projectionImage.Stride);
                         var srcPtr = (ushort*)((byte*)src.ImageData + y * src.Stride);
                         for (int x = 0; x < src.Width; ++x, ++destPtr, ++srcPtr)
                         {
                             *destPtr += *srcPtr;
                         }
                     }
                 });
            }

            var projectionImage_U16 = new YImage(Image.ImageType.U16,
                projectionImage.Width, projectionImage.Height);

            // Each summed image carries its own offset, so the total grows with the count: three
            // images with offset 100 remove 300.
            double pixelOffset = imageOffset * imageList.Count;
            Parallel.ForEach<Tuple<int, int>>(scanLinePartitioner,
             (range, loopState) =>
             {
                 for (int y = range.Item1; y < range.Item2; ++y)
                 {
                     var srcPtr = (float*)((byte*)projectionImage.ImageData + y * projectionImage.Stride);
                     var destPtr = (ushort*)((byte*)projectionImage_U16.ImageData + y * projectionImage_U16.Stride);
                     for (int x = 0; x < projectionImage.Width; ++x, ++destPtr, ++srcPtr)
                     {
                         // Clamps to 0..65535 and rounds half up. Pixels 100, 120 and 90 sum to
                         // 310, and minus 300 gives 10. Pixels 30000, 30000 and 20000 sum to
                         // 80000, and 79700 saturates at 65535. A value of 10.6 becomes 11.
                         double temp = *srcPtr - pixelOffset;
                         if (0 > temp)
                         {
                             *destPtr = 0;
                         }
                         else if (ushort.MaxValue < temp)
                         {
                             *destPtr = ushort.MaxValue;
                         }
                         else
                         {
                             *destPtr = (ushort)(temp + 0.5);
                         }
                     }
                 }
             });

            projectionImage.Dispose();
            return projectionImage_U16;
        }
    }
}
