/*
 * Builds a per-pixel maximum of a list of 16-bit images. A clone of the first image with data is
 * raised, pixel by pixel, to each later image's value, with rows split across parallel tasks. The
 * result is then passed with the offset to ImageProjector.DiffBaseIntensityOffset and returned. A
 * null list, or one without image data, returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Welbetor.LS.PFAnalysis.Controller
{
    class MaxImageProjector
    {
        public static IImage Projection(List<ImageData> baseImageList, double imageOffset)
        {
            List<ImageData> targetImageList = baseImageList != null ? baseImageList.Where(item => item.Data != null).ToList() : new List<ImageData>();

            if (targetImageList.Count == 0)
            {
                return null;
            }

            // Cloned so the first input image is left unchanged; with a single image, no loop runs
            // and the clone goes straight to the offset step.
            IImage projectionImage = ((ICloneable)targetImageList[0].Data).Clone() as IImage;
            var rangePartition = Partitioner.Create(0, projectionImage.Height);

            for (int i = 1; i < targetImageList.Count; i++)
            {
                IImage image = targetImageList[i].Data;

                Parallel.ForEach(rangePartition, (range, loopState) =>
                {
                    for (int y = range.Item1; y < range.Item2; y++)
                    {
                        unsafe
                        {
                            ushort* pImageTmp = (ushort*)((byte*)image.ImageData.ToPointer() + y * image.Stride);
                            ushort* pBase = (ushort*)((byte*)projectionImage.ImageData.ToPointer() + y * projectionImage.Stride);

                            for (int x = 0; x < image.Width; x++)
                            {
                                // Example: values 5, 9 and 7 at one pixel across three images
                                // leave 9.
                                if (*(pBase) < *(pImageTmp))
                                {
                                    *(pBase) = *(pImageTmp);
                                }
                                pImageTmp++;
                                pBase++;
                            }
                        }
                    }
                });
            }

            ImageProjector.DiffBaseIntensityOffset(projectionImage, imageOffset);

            return projectionImage;
        }
    }
}
