/*
 * Builds a minimum-intensity projection: each output pixel is the smallest value at that position
 * across the input images, minus the channel offset. Entries with null Data are skipped, and a
 * null or empty list gives null.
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
    internal class MinImageProjector
    {
        /// <summary>
        /// 投影する
        /// </summary>
        /// <param name="baseImageList">輝度補正済み画像のリスト</param>
        /// <param name="imageOffset">輝度オフセット</param>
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

            // The first image seeds the result, so the loop below starts at index 1; later images
            // are read with the same row and width layout as 16-bit pixels.
            var projectionImage = imageList[0].Data.Clone() as IImage;

            var scanLinePartitioner = Partitioner.Create(0, projectionImage.Height);

            // Images are folded in one after another, with the rows of each split across threads.
            // For example, pixels 120, 95 and 130 give 95, and an offset of 90 leaves 5.
            for (int i = 1; i < imageList.Count; ++i)
            {
                var src = imageList[i].Data;

                Parallel.ForEach<Tuple<int, int>>(scanLinePartitioner,
                     (range, loopState) =>
                     {
                         for (int y = range.Item1; y < range.Item2; ++y)
                         {
                             var srcPtr = (ushort*)((byte*)src.ImageData + y * src.Stride);
                             var destPtr = (ushort*)((byte*)projectionImage.ImageData + y * projectionImage.Stride);
                             for (int x = 0; x < src.Width; ++x, ++destPtr, ++srcPtr)
                             {
                                 *destPtr = *destPtr < *srcPtr ? *destPtr : *srcPtr;
                             }
                         }
                     });
            }

            ImageProjector.DiffBaseIntensityOffset(projectionImage, imageOffset);
            return projectionImage;
        }
    }
}
