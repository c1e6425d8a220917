/*
 * Builds a float image from a stack of 16-bit slices. For each tile it finds the slice pair whose
 * normalized difference is strongest, then takes that pair's difference at every pixel.
 * CreateAllInFocusImage wraps the caller's pointers and allocates the outputs.
 * CreateAllInFocusImageBase scales each slice to a common RMS, scores every pair (z, z+zRange) per
 * tile through GridCalculator, keeps the winning pair index per tile, and upsamples that index map
 * to full resolution. CreateImageNearestNeighbour then reads the rounded index at each pixel and
 * writes the difference; the returned IplImage belongs to the caller, who must release it.
 */
using OpenCvSharp;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Welbetor.LS.DPC
{
    unsafe internal static class AllInFocusCreator
    {
        #region CreateAllInFocusImage

        public static IplImage CreateAllInFocusImage(IntPtr[] srcArray, int width, int height, int strideIn, double normalizeEnergyOfPixel, int zRange, int gridSize)
        {
            // Each IntPtr is read as a row-major ushort buffer, and all slices share width, height
            // and strideIn.
            var imageList = new ushort*[srcArray.Count()];
            for (var i = 0; i < srcArray.Count(); i++)
            {
                imageList[i] = (ushort*)srcArray[i];
            }

            // Per-pixel chosen level (pair start plus zRange/2), packed with stride width*2. It is
            // filled but freed right after the base call, so only the float difference reaches the
            // caller.
            var outputLevelImage = Marshal.AllocHGlobal((int)width * height * 2);
            var outputLevelImagePointer = (ushort*)outputLevelImage.ToPointer();
            var strideOutLevel = width * 2;

            // Single-channel 32-bit float image; its WidthStep may exceed width*4, so the real
            // stride is passed on rather than assumed.
            var outputIplImage = new IplImage(new CvSize(width, height), BitDepth.F32, 1);
            var outputImageStride = outputIplImage.WidthStep;
            var outputImagePointer = (float*)outputIplImage.ImageData.ToPointer();

            CreateAllInFocusImageBase(imageList, outputImagePointer, outputLevelImagePointer, width, height, strideIn, outputImageStride, strideOutLevel, normalizeEnergyOfPixel, zRange, gridSize);
            Marshal.FreeHGlobal(outputLevelImage);

            return outputIplImage;
        }

        #endregion CreateAllInFocusImage

        #region CreateAllInFocusImageBase

        /// <summary>
        /// フォーカスコンビネーション生成
        /// </summary>
        /// <param name="imageList">ハイト画像配列</param>
        /// <param name="outputImage">出力画像（32bit Float）</param>
        /// <param name="outputLevelImage">出力ハイト画像</param>
        /// <param name="width">画像の横幅</param>
        /// <param name="height">画像の高さ</param>
        /// <param name="strideIn">ハイト画像のストライド</param>
        /// <param name="strideOut">出力画像のストライド</param>
        /// <param name="strideOutLevel">出力ハイト画像のストライド</param>
        /// <param name="baseNormEnergy">正規化対象パワー</param>
        /// <param name="zRange">Zレンジ数</param>
        /// <param name="gridSize">グリッドサイズ</param>
        public static unsafe void CreateAllInFocusImageBase(ushort*[] imageList, float* outputImage, ushort* outputLevelImage, int width, int height, int strideIn, int strideOut, int strideOutLevel, double baseNormEnergy, int zRange, int gridSize)
        {
            var levelImageCount = imageList.Length;
            var fImageCount = width * height;

            // Squared target RMS times pixel count, in the same units GetTotalEnergy sums. Each
            // factor sqrt(target/total) rescales a slice so its RMS equals baseNormEnergy: a slice
            // with RMS 200 and baseNormEnergy 100 gets factor 0.5, and an all-zero slice keeps
            // factor 1.
            var targetNormEnergy = Math.Pow(baseNormEnergy, 2) * (width * height);

            var cntX = GridCalculator.GetGridCount(width, gridSize);
            var cntY = GridCalculator.GetGridCount(height, gridSize);

            var normalizeFactors = new double[levelImageCount];

            for (int i = 0; i < levelImageCount; i++)
            {
                var totalEnergy = NormalizeCalculator.GetTotalEnergy(imageList[i], width, height, strideIn);

                // 規格化対象パワーが予想値に対して大きすぎる場合の処置
                var dNom = totalEnergy == 0 ? 1 : Math.Sqrt(targetNormEnergy / totalEnergy);
                normalizeFactors[i] = dNom;
            }

            // Pair (0, zRange) seeds the per-tile maximum and gridLevel starts at zero, so tiles
            // where no later pair scores strictly higher keep level 0.
            var grid = GridCalculator.SumDifGridABSNormlize(imageList[0], imageList[zRange], width, height, strideIn, gridSize, normalizeFactors[0], normalizeFactors[zRange]);
            var gridLevel = new double[cntY, cntX];

            // Covers pairs (z, z+zRange) up to z = levelImageCount-zRange-1, so the partner index
            // stays in range. With 7 slices and zRange 2 the pairs are (0,2) through (4,6).
            for (var zLevel = 1; zLevel < levelImageCount - zRange; zLevel++)
            {
                var nextLevel = zLevel + zRange;
                var gridTmp = GridCalculator.SumDifGridABSNormlize(imageList[zLevel], imageList[nextLevel], width, height, strideIn, gridSize, normalizeFactors[zLevel], normalizeFactors[nextLevel]);

                GridCalculator.CheckMaxLevel(ref grid, gridTmp, ref gridLevel, zLevel);
            }

            var levelImage = Marshal.AllocHGlobal(fImageCount * 4);
            var levelImagePointer = (float*)levelImage.ToPointer();
            for (var i = 0; i < fImageCount; i++)
            {
                levelImagePointer[i] = 0;
            }

            // Bicubic upsampling turns the tile level map into a fractional level per pixel. It is
            // written packed at width floats per row, matching the width*4 stride passed below.
            GridCalculator.Resize(gridLevel, width, height, ref levelImagePointer);

            CreateImageNearestNeighbour(imageList, outputImage, outputLevelImage, levelImagePointer, width, height, zRange, levelImageCount, normalizeFactors, strideIn, strideOut, strideOutLevel, width * 4);
            Marshal.FreeHGlobal(levelImage);
        }

        private static unsafe void CreateImageNearestNeighbour(ushort*[] imageList, float* outputImage, ushort* outputLevelImage, float* levelImagePointer, int width, int height, int zRange, int zCount, double[] factor, int strideIn, int strideOut, int strideOutLevel, int strideLevelFloat)
        {
            var zRange2 = zRange / 2;

            var dIn2stride = 0;

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    // Rounds the interpolated level to the nearest index, then clamps it to [0,
                    // zCount-zRange-1] because interpolation can overshoot. With 7 slices and
                    // zRange 2, a value of 4.7 rounds to 5 and is clamped to 4, which is pair
                    // (4,6).
                    var pixelZLevel = (int)(levelImagePointer[x] + 0.5);

                    if (pixelZLevel >= zCount - zRange - 1)
                    {
                        pixelZLevel = zCount - zRange - 1;
                    }
                    else if (pixelZLevel < 0)
                    {
                        pixelZLevel = 0;
                    }

                    var img1 = (byte*)imageList[pixelZLevel];
                    var img2 = (byte*)imageList[pixelZLevel + zRange];

                    var pixel1 = (ushort*)(img1 + x * 2 + dIn2stride);
                    var pixel2 = (ushort*)(img2 + x * 2 + dIn2stride);
                    // Difference of the two normalized slices, clamped to the float range before
                    // narrowing.
                    var dResult = ((*pixel1) * factor[pixelZLevel]) - ((*pixel2) * factor[pixelZLevel + zRange]);

                    if (dResult < float.MinValue)
                    {
                        outputImage[x] = float.MinValue;
                    }
                    else if (dResult > float.MaxValue)
                    {
                        outputImage[x] = float.MaxValue;
                    }
                    else
                    {
                        outputImage[x] = (float)dResult;
                    }

                    // Stores the middle of the pair: pair (4,6) with zRange 2 stores 5, while
                    // zRange 3 stores the start plus 1 because 3/2 is 1.
                    outputLevelImage[x] = (ushort)(pixelZLevel + zRange2);
                }

                // Input rows advance by byte offset and output and level rows by their own
                // strides, so each buffer may carry row padding.
                dIn2stride += strideIn;
                outputImage = (float*)((byte*)outputImage + strideOut);
                outputLevelImage = (ushort*)((byte*)outputLevelImage + strideOutLevel);
                levelImagePointer = (float*)((byte*)levelImagePointer + strideLevelFloat);
            }
        }

        #endregion CreateAllInFocusImageBase
    }
}
