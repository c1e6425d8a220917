/*
 * Builds a per-pixel mean of a list of 16-bit images. Each image's pixels are summed into a 32-bit
 * float image, with rows split across parallel tasks. The sums are then divided by the image
 * count, shifted down by an offset and rounded back into a new 16-bit image. Entries without data
 * are left out of both the sum and the count.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Welbetor.LS.PFAnalysis.Controller
{
    class AverageImageProjector
    {
        public static IImage Projection(List<ImageData> baseImageList, double imageOffset)
        {
            // A null list, or one whose entries all lack data, gives no images, and the method
            // returns null.
            List<ImageData> targetImageList = baseImageList != null ? baseImageList.Where(item => item.Data != null).ToList() : new List<ImageData>();
            if (targetImageList.Count == 0)
            {
                return null;
            }

            // Sized from the first image; the loops below walk this height and each image's own
            // width, so all images are expected to share that size and to hold 16-bit pixels.
            YImage projectionImage = new YImage(ImageType.F32, targetImageList[0].Data.Width, targetImageList[0].Data.Height);
            projectionImage.SetZero();
            var rangePartition = Partitioner.Create(0, projectionImage.Height);

            // Images are added one after another, and within one image each task owns a separate
            // range of rows, so no two tasks write the same accumulator row at once.
            for (int i = 0; i < targetImageList.Count; i++)
            {
                IImage image = targetImageList[i].Data;
                Parallel.ForEach(rangePartition, (range, loopState) =>
                {
                    for (int y = range.Item1; y < range.Item2; y++)
                    {
                        unsafe
                        {
                            ushort* pImageTmp = (ushort*)((byte*)image.ImageData.ToPointer() + y * image.Stride);
                            float* pBase = (float*)((byte*)projectionImage.ImageData.ToPointer() + y * projectionImage.Stride);

                            for (int x = 0; x < image.Width; x++)
                            {
                                *(pBase) += *(pImageTmp);
                                pImageTmp++;
                                pBase++;
                            }
                        }
                    }
                });
            }

            YImage projectionImage_U16 = new YImage(ImageType.U16, projectionImage.Width, projectionImage.Height);
            int divideValue = targetImageList.Count;
            Parallel.ForEach(rangePartition, (range, loopState) =>
            {
                for (int y = range.Item1; y < range.Item2; y++)
                {
                    unsafe
                    {
                        float* pFloat = (float*)((byte*)projectionImage.ImageData.ToPointer() + y * projectionImage.Stride);
                        ushort* pU16 = (ushort*)((byte*)projectionImage_U16.ImageData.ToPointer() + y * projectionImage_U16.Stride);

                        for (int x = 0; x < projectionImage.Width; x++)
                        {
                            // Example: three images with values 100, 101 and 103 sum to 304; 304 /
                            // 3 = 101.33, and with an offset of 1 that gives 100.33, so adding 0.5
                            // and truncating stores 100. Results below 0 store 0, and results
                            // above 65535 store 65535.
                            double val = (*pFloat) / divideValue - imageOffset;
                            
                            if ( val < ushort.MinValue )
                            {
                                *(pU16) = (ushort)ushort.MinValue;
                            }
                            else if( val > ushort.MaxValue)
                            {
                                *(pU16) = (ushort)ushort.MaxValue;
                            }
                            else
                            {
                                *(pU16) = (ushort)(val + 0.5);
                            }
                            pFloat++;
                            pU16++;
                        }
                    }
                }
            });

            // Only the float accumulator is freed; the returned 16-bit image belongs to the
            // caller.
            projectionImage.Dispose();

            return projectionImage_U16;
        }
    }
}
