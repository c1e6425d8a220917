/*
 * Resizes and bins raw images behind IImage, working directly on their pixel memory for 8-bit,
 * 16-bit, 32-bit integer and 32-bit float pixels. The ScaleImage overloads work out a target size
 * (explicit, longest side, or a scale factor). When that size differs, they call ResizeImage for a
 * parallel nearest-neighbour copy, dispose the old image and return the new one through the ref
 * parameter. DownSampleImage averages square blocks of pixels in parallel, then fills the partial
 * right column, bottom row and corner cell left when a side is not a multiple of the factor.
 * Static per-type delegate tables supply pixel addressing, copying and zeroing.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Welbetor.LS.PFAnalysis.Image
{
    public class ImageScaler
    {
        #region public API

        /// <summary>
        /// resize image with size
        /// </summary>
        /// <param name="size"> width, height </param>
        public static void ScaleImage(ref IImage image, int[] size)
        {
            // Null, empty or zero-sized images are left as they are, so the caller's reference is
            // unchanged.
            if (image == null || image.DataSize == 0 || image.ImageData == IntPtr.Zero || image.Width == 0 || image.Height == 0)
                return;

            int resizeWidth;
            int resizeHeight;
                        
            // size[0] is the width and size[1] the height; the aspect ratio is not preserved, and
            // size must hold at least two elements.
            resizeWidth = size[0];
            resizeHeight = size[1];

            if (image.Width != resizeWidth || image.Height != resizeHeight)
            {
                // The old reference is kept so it can be disposed once the caller's variable
                // points at the new image; when the size already matches, the same object is left
                // untouched.
                IImage tmp = image;
                image = ResizeImage(image, resizeWidth, resizeHeight);
                tmp.Dispose();
            }
        }

        /// <summary>
        /// resize image with size
        /// </summary>
        /// <param name="size">size for either width or height, the place not equal to size would keep origin size.</param>
        public static void ScaleImage(ref IImage image, int size)
        {
            if (image == null || image.DataSize == 0 || image.ImageData == IntPtr.Zero || image.Width == 0 || image.Height == 0)
                return;

            int resizeWidth;
            int resizeHeight;
            // The longer side becomes size and the other keeps the aspect ratio, rounded to
            // nearest; a square image takes the else branch. Example: 400x300 with size 200 gives
            // width 200 and height (int)(200*300/400+0.5) = (int)150.5 = 150.
            if(image.Width > image.Height)
            {
                resizeWidth = size;
                resizeHeight = (int)((double)size * image.Height / image.Width + 0.5);
            }
            else
            {
                resizeWidth = (int)((double)size * image.Width / image.Height + 0.5);
                resizeHeight = size; 
            }
                       
            if(image.Width != resizeWidth || image.Height != resizeHeight)
            {
                IImage tmp = image;
                image = ResizeImage(image, resizeWidth, resizeHeight);
                tmp.Dispose();
            }
        }

        /// <summary>
        /// resize image with scale
        /// </summary>
        /// <param name="scale">scale for image width/height</param>
        public static void ScaleImage(ref IImage image, double scale)
        {
            if (image == null || image.DataSize == 0 || image.ImageData == IntPtr.Zero || image.Width == 0 || image.Height == 0)
                return;

            // calculate target image size
            var resizeWidth = (int)(image.Width * scale + 0.5); 
            // Both sides are rounded to nearest. Example: 101x50 at scale 0.5 gives
            // (int)(50.5+0.5) = 51 and (int)(25+0.5) = 25.
            var resizeHeight = (int)(image.Height * scale + 0.5);
            
            // resize
            if(image.Width != resizeWidth || image.Height != resizeHeight)
            {
                // The new image is made before the old one is disposed, because ResizeImage reads
                // the old pixels.
                var resizeImage = ResizeImage(image, resizeWidth, resizeHeight);
                image.Dispose();
                image = resizeImage;
            }
        }

        /// <summary>
        /// down sample image
        /// </summary>
        /// <param name="binningFactor">2, 4, 8, 16</param>
        public static void DownSampleImage(IImage image, int binningFactor, ref IImage outputImage)
        {
            if (image == null || image.DataSize == 0 || image.ImageData == IntPtr.Zero || image.Width == 0 || image.Height == 0)
                return;

            // These floor sizes only decide whether any binning happens; a factor of 1 gives equal
            // sizes, and the input object itself becomes the output.
            var resizeWidth = image.Width / binningFactor;
            var resizeHeight = image.Height / binningFactor;

            if (image.Width != resizeWidth || image.Height != resizeHeight)
            {
                var tmp = image;
                // DownSample sizes the output by rounding up, not by the floor values above; the
                // input image is disposed after binning, so the caller must not use it afterwards.
                outputImage = DownSample(image, binningFactor);
                tmp.Dispose();
            }
            else
            {
                outputImage = image;           
            }

                    
        }

        /// <summary>
        /// Each output pixel is the mean of a binningFactor x binningFactor source block, and
        /// partial blocks at the right and bottom edges get one extra output pixel each. Example:
        /// 10x10 with factor 4 gives a 3x3 output; cells (0..1, 0..1) come from full blocks, column
        /// 2 and row 2 from the leftovers.
        /// </summary>
        private static IImage DownSample(IImage image, int binningFactor)
        {
            var extraPixelInWidth = IsUnCompleteBin(image.Width, binningFactor);
            var extraPixelInHeight = IsUnCompleteBin(image.Height, binningFactor);

            int resizeWidth = extraPixelInWidth ? (image.Width / binningFactor) + 1 : image.Width / binningFactor;
            int resizeHeight = extraPixelInHeight ? (image.Height / binningFactor ) + 1 : image.Height / binningFactor;

            // The new image takes its pixel type from the source, so the per-type tables below
            // address both images the same way.
            var outputImage = image.CreateNewSizeImage(resizeWidth, resizeHeight);

            // The addressing delegate is applied to the destination buffer to find where each
            // output pixel is written.
            var setFunc = GetBinningPixelsDic[image.Type];

            var dstStride = outputImage.Stride;
            unsafe
            {
                var dstPointer = (byte*)outputImage.ImageData.ToPointer();
                if (extraPixelInHeight)
                {
                    // After these decrements, resizeWidth and resizeHeight count only full bins
                    // and double as the index of the partial column and row.
                    resizeHeight -= 1;
                }
                if (extraPixelInWidth)
                {
                    resizeWidth -= 1;
                }

                // Each range of output rows is written by one task, and no two tasks write the
                // same row.
                var partitioner = Partitioner.Create(0, resizeHeight);

                // Worked example of the rounding: a U8 block summing 164 over 16 pixels gives
                // 10.25, which is stored as 11.
                var biningSq = binningFactor * binningFactor;
                Parallel.ForEach(partitioner, (range, loopState) =>
                {
                    for (var y_dst = range.Item1; y_dst < range.Item2; y_dst++) // sequential access to image[i,j], so we need to swap i,j loops for performance
                    {
                        for (var x_dst = 0; x_dst < resizeWidth; x_dst++)
                        {
                            double tmpPixelSum = 0;
                            for (var j = 0; j < binningFactor; j++)
                                for (var i = 0; i < binningFactor; i++)
                                    tmpPixelSum += image[x_dst * binningFactor + i, y_dst * binningFactor + j];
                            // The mean is rounded up for the integer types and stored in the
                            // image's pixel type.
                            tmpPixelSum /= biningSq;

                            // The full-bin cells are filled first, in parallel; the leftover cells
                            // are filled afterwards on the calling thread.
                            WriteBinnedPixel(image.Type, setFunc(dstPointer, dstStride, x_dst, y_dst), tmpPixelSum);
                        }
                    }
                });

                // Receives the reduced counts, so the partial column and row are written just past
                // the full-bin area.
                DoBinningOnRemainingPixels(extraPixelInHeight, extraPixelInWidth, image, resizeWidth, resizeHeight, binningFactor, dstPointer, dstStride);
            }
            return outputImage;
        }

        /// <summary>
        /// The right column, the bottom row and the corner write disjoint cells, so their order
        /// does not change the result.
        /// </summary>
        private static unsafe void DoBinningOnRemainingPixels(bool extraPixelInHeight, bool extraPixelInWidth, IImage image, int resizeWidth, int resizeHeight, int binningFactor, byte* dstPointer, int dstStride)
        {
            if (extraPixelInWidth)
                ProcessInWidth(image, resizeWidth, resizeHeight, binningFactor, dstPointer, dstStride);
            if (extraPixelInHeight)
                ProcessInHeight(image, resizeWidth, resizeHeight, binningFactor, dstPointer, dstStride);
            if (extraPixelInHeight && extraPixelInWidth)
                ProcessExtraPixel(image, resizeWidth, resizeHeight, binningFactor, dstPointer, dstStride);
        }

        private static unsafe void ProcessExtraPixel(IImage image, int resizeWidth, int resizeHeight, int binningFactor, byte* dstPointer, int dstStride)
        {
            double tmpPixelSum = 0;
            // The corner cell averages the extraWidth x extraHeight block at the bottom right. In
            // the 10x10, factor 4 example that is source pixels x 8..9, y 8..9, stored at output
            // (2,2).
            var extraHeight = image.Height % binningFactor;
            var extraWidth = image.Width % binningFactor;
            var setFunc = GetBinningPixelsDic[image.Type];
            for (var i = 0; i < extraHeight; i++) // for extra height
            {
                for (var j = 0; j < extraWidth; j++) // for extra width
                {
                    tmpPixelSum += image[resizeWidth * binningFactor + j, resizeHeight * binningFactor + i];
                }
            }
            // Divides by the real count of leftover pixels rather than binningFactor squared.
            var biningSq = extraHeight * extraWidth;
            tmpPixelSum /= biningSq;
            WriteBinnedPixel(image.Type, setFunc(dstPointer, dstStride, resizeWidth, resizeHeight), tmpPixelSum);
        }

        /// <summary>
        /// Fills the bottom output row for each full-bin column. It averages the extraHeight
        /// leftover rows at the first source column of that bin (x = extraWidth*binningFactor) and
        /// divides by extraHeight.
        /// </summary>
        private static unsafe void ProcessInHeight(IImage image, int resizeWidth, int resizeHeight, int binningFactor, byte* dstPointer, int dstStride)
        {
            var setFunc = GetBinningPixelsDic[image.Type];
            var extraHeight = image.Height % binningFactor;
            for (var extraWidth = 0; extraWidth < resizeWidth; extraWidth++)
            {
                double tmpPixelSum = 0;
                for (var i = 0; i < extraHeight; i++)
                {
                    tmpPixelSum += image[extraWidth * binningFactor, resizeHeight * binningFactor + i];
                }
                tmpPixelSum /= extraHeight;
                WriteBinnedPixel(image.Type, setFunc(dstPointer, dstStride, extraWidth, resizeHeight), tmpPixelSum);
            }
        }

        /// <summary>
        /// Fills the right output column for each full-bin row. It averages the extraWidth leftover
        /// pixels in the first source row of that bin (y = extraHeight*binningFactor); here
        /// extraHeight is a row index, not a remainder.
        /// </summary>
        private static unsafe void ProcessInWidth(IImage image, int resizeWidth, int resizeHeight, int binningFactor, byte* dstPointer, int dstStride)
        {
            var setFunc = GetBinningPixelsDic[image.Type];
            var extraWidth = image.Width % binningFactor;
            for (var extraHeight = 0; extraHeight < resizeHeight; extraHeight++) // for extra width, height--, still can reach, but waste some time
            {
                double tmpPixelSum = 0;
                for (var i = 0; i < extraWidth; i++)
                {
                    tmpPixelSum += image[resizeWidth * binningFactor + i, extraHeight * binningFactor];
                }
                tmpPixelSum /= extraWidth;
                WriteBinnedPixel(image.Type, setFunc(dstPointer, dstStride, resizeWidth, extraHeight), tmpPixelSum);
            }
        }

        /// <summary>
        /// True when the dimension leaves a remainder; a binningFactor of 0 throws
        /// DivideByZeroException through the modulo.
        /// </summary>
        private static bool IsUnCompleteBin(int dimension, int binningFactor)
        {
            return (dimension % binningFactor) != 0;
        }

        /// <summary>
        /// Integer types store the mean rounded up with Math.Ceiling; float stores it unrounded.
        /// Any other ImageType writes nothing.
        /// </summary>
        private static unsafe void WriteBinnedPixel(ImageType type, byte* dst, double mean)
        {
            switch (type)
            {
                case ImageType.U8: *dst = (byte)(int)Math.Ceiling(mean); break;
                case ImageType.U16: *((ushort*)dst) = (ushort)(int)Math.Ceiling(mean); break;
                case ImageType.I32: *((int*)dst) = (int)Math.Ceiling(mean); break;
                case ImageType.F32: *((float*)dst) = (float)mean; break;
            }
        }

        #region private method

        /// <summary>
        /// Maps a pixel type to a function that returns the address of pixel (x, y) as base +
        /// stride*y + x*bytesPerPixel, with 1, 2, 4 and 4 bytes for U8, U16, I32 and F32. The
        /// stride, not width times pixel size, steps between rows so row padding is respected.
        /// </summary>
        private static unsafe Dictionary<ImageType, GetBinningPixelsDelegate> GetBinningPixelsDic = new Dictionary<ImageType, GetBinningPixelsDelegate>()
        {
            { ImageType.U8, (byte* srcPointer, int srcStride, int x_src, int y_src) =>
                {
                    return srcPointer + srcStride * y_src + x_src;
                }
            },
            { ImageType.U16, (byte* srcPointer, int srcStride, int x_src, int y_src) =>
                {
                    return srcPointer + srcStride * y_src + x_src * 2;
                }
            },
            { ImageType.I32, (byte* srcPointer, int srcStride, int x_src, int y_src) =>
                {
                    return srcPointer + srcStride * y_src + x_src * 4;
                }
            },
            { ImageType.F32, (byte* srcPointer, int srcStride, int x_src, int y_src) =>
                {
                    return srcPointer + srcStride * y_src + x_src * 4;
                }
            }

        };

        /// <summary>
        /// Each copy function reads source pixel (x_src, y_src), writes it at dstPointer and
        /// returns the pointer moved past one destination pixel, so callers can chain writes along
        /// a row.
        /// </summary>
        private static unsafe Dictionary<ImageType, SetValueDelegate> SetPoinerValueDic = new Dictionary<ImageType, SetValueDelegate>
        {
            {ImageType.U8,  (byte* srcPointer, int srcStride, int x_src, int y_src, byte* dstPointer) =>
                    {
                        *dstPointer = (srcPointer + srcStride * y_src)[x_src];
                        dstPointer += 1;
                        return dstPointer;
                    }
            },
            {ImageType.U16,  (byte* srcPointer, int srcStride, int x_src, int y_src, byte* dstPointer) =>
                    {
                         *((ushort*)dstPointer) = (ushort)((short*)(srcPointer + srcStride * y_src))[x_src];
                        dstPointer += 2;
                        return dstPointer;
                    }
            },
            {ImageType.I32,  (byte* srcPointer, int srcStride, int x_src, int y_src, byte* dstPointer) =>
                    {
                        *((int*)dstPointer) = ((int*)(srcPointer + srcStride * y_src))[x_src];
                        dstPointer += 4;
                        return dstPointer;
                    }
            },
            {ImageType.F32,  (byte* srcPointer, int srcStride, int x_src, int y_src, byte* dstPointer) =>
                    {
                        *((float*)dstPointer) = ((float*)((int*)(srcPointer + srcStride * y_src) + x_src))[0];
                        dstPointer += 4;
                        return dstPointer;
                    }
            }
        };

        /// <summary>
        /// Zeroes one destination pixel of the given type and returns the pointer moved past it;
        /// ResizeImage uses it when the mapped source pixel falls outside the image.
        /// </summary>
        private static unsafe Dictionary<ImageType, ResetValueDelegate> ResetPoinerValueDic = new Dictionary<ImageType, ResetValueDelegate>
        {
            {ImageType.U8,  (byte* dstPointer) =>
                    {
                        *dstPointer = 0;
                        dstPointer += 1;
                        return dstPointer;
                    }
            },
            {ImageType.U16,  (byte* dstPointer) =>
                    {
                         *((short*)dstPointer) = 0;
                        dstPointer += 2;
                        return dstPointer;
                    }
            },
            {ImageType.I32,  (byte* dstPointer) =>
                    {
                        *((int*)dstPointer) = 0;
                        dstPointer += 4;
                        return dstPointer;
                    }
            },
            {ImageType.F32,  (byte* dstPointer)  =>
                    {
                        *((float*)dstPointer) = (float)0;
                        dstPointer += 4;
                        return dstPointer;
                    }
            }
        };
        /// <summary>
        /// Both images are addressed as byte pointers and each delegate applies its own pixel
        /// width.
        /// </summary>
        private unsafe delegate byte* GetBinningPixelsDelegate(byte* srcPointer, int srcStride, int x_src, int y_src);

        private unsafe delegate byte* ResetValueDelegate(byte* dstPointer);

        private unsafe delegate byte* SetValueDelegate(byte* srcPointer, int srcStride, int x_src, int y_src, byte* dstPointer);
        #endregion

        
        /// <summary>
        /// resize image in size
        /// </summary>
        private static IImage ResizeImage(IImage image, int resizeWidth, int resizeHeight)
        {
            // Nearest-neighbour mapping: each output pixel copies the source pixel at the rounded
            // position x_dst*imageWidth/resizeWidth (and likewise for y).
            IImage outputImage = image.CreateNewSizeImage(resizeWidth, resizeHeight);
            int imageWidth = image.Width;
            int imageHeight = image.Height;

            var setFunc = SetPoinerValueDic[image.Type];
            var resetFunc = ResetPoinerValueDic[image.Type];

            // These hold the source-to-destination ratio. Example: 400 to 200 gives 2.0, so x_dst
            // 3 maps to (int)(6+0.5) = 6.
            double inv_width = 1.0 / (((double)resizeWidth) / imageWidth);
            double inv_height = 1.0 / (((double)resizeHeight) / imageHeight);

            unsafe
            {
                
                byte* srcPointer = (byte*)image.ImageData.ToPointer();
                int srcStride = image.Stride;
                int dstStride = outputImage.Stride;

                // Output rows are split into ranges for Parallel.ForEach, each task writing only
                // its own rows.
                var partitioner = Partitioner.Create(0, resizeHeight);
                Parallel.ForEach(partitioner, (range, loopState) =>
                {
                    // Each task starts at the first row of its own range, so row pointers don't
                    // depend on other tasks.
                    byte* dstPointer = (byte*)outputImage.ImageData.ToPointer() + range.Item1 * dstStride;

                    for (int y_dst = range.Item1; y_dst < range.Item2; y_dst++)
                    {
                        var dstImagePointer = dstPointer;
                        var y_src = (int)(inv_height * y_dst + 0.5);

                        for (int x_dst = 0; x_dst < resizeWidth; x_dst++)
                        {
                            var x_src = (int)(inv_width * x_dst + 0.5);
                            // Rounding can land one past the last source index when enlarging.
                            // Example: 100 to 300 gives a ratio of 1/3, and x_dst 299 maps to
                            // (int)(99.67+0.5) = 100, so that pixel is zeroed instead.
                            if ((-1 < x_src) && (x_src < imageWidth) && (-1 < y_src) && (y_src < imageHeight))
                            {
                                dstImagePointer = setFunc(srcPointer, srcStride, x_src, y_src, dstImagePointer);
                            }
                            else
                            {
                                dstImagePointer = resetFunc(dstImagePointer);
                            }
                        }

                        // Advancing the row start by the stride skips any padding after the last
                        // pixel written by the copy functions.
                        dstPointer += dstStride;
                    }
                });
   
            }

            return outputImage;
        }

        /// <summary>
        /// Matrix inverse
        /// </summary>
        private static double[,] InverseMatrix(double[,] matrix)
        {
            // Gauss-Jordan elimination: the input is reduced to the identity while the same row
            // operations turn e into the inverse. A non-square matrix throws ArgumentException.
            int dx = matrix.GetLength(1);
            int dy = matrix.GetLength(0);
            if (dx != dy)
            {
                throw new ArgumentException();
            }
            // The clone keeps the caller's matrix unchanged, since elimination overwrites tmp.
            double[,] tmp = (double[,])matrix.Clone();
            double[,] e = new double[dx, dy];
            for (int i = 0; i < dx; i++)
            {
                for (int j = 0; j < dy; j++)
                {
                    e[i, j] = (j == i) ? 1 : 0;
                }
            }
            for (int i = 0; i < dx; i++)
            {
                double mul = tmp[i, i];
                // No rows are swapped, so a zero on the working diagonal ends the call with
                // DivideByZeroException even when an inverse exists.
                if (mul == 0.0)
                {
                    throw new DivideByZeroException();
                }
                for (int j = 0; j < dy; j++)
                {
                    tmp[i, j] /= mul;
                    e[i, j] /= mul;
                }
                // Clears column i from every other row. Example: [[2,0],[0,4]] yields
                // [[0.5,0],[0,0.25]].
                for (int k = 0; k < dx; k++)
                {
                    if (i != k)
                    {
                        mul = tmp[k, i];
                        for (int j = 0; j < dy; j++)
                        {
                            tmp[k, j] -= tmp[i, j] * mul;
                            e[k, j] -= e[i, j] * mul;
                        }
                    }
                }
            }
            return e;
        }
        #endregion

    }
 }
