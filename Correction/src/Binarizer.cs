/*
 * Turns double-valued images into bool masks by threshold, inverts masks, runs binary erosion,
 * dilation, opening and closing, and derives a threshold from a rounded histogram of the image.
 * Per-pixel work is written as lambdas over row or index ranges and handed to
 * ThreadUtil.ParallelFor. Morphology copies the mask into an unmanaged, false-padded byte buffer,
 * where Erosion_Base or Dilation_Base shrink or grow the region one frontier step at a time.
 * GetArrayFromPointerRegion then copies the original-size window back, and Morphology frees the
 * buffer. Threshold search builds the histogram in GetThreshold_Base, then picks Otsu's
 * between-class split, a mean-plus-five-sigma value from CalculateAverageAndSD, or a blend of
 * both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Correction
{
    /// <summary>
    /// 2値化を行います。
    /// </summary>
    public class Binarizer
    {
        public struct MinMaxValue<T>
        {
            public T Min;
            public T Max;
        }

        /// <summary>
        /// Neighborhood for erosion and dilation: n_4 checks the left, right, upper and lower
        /// pixel, and n_8 adds the four diagonals, as the offset arrays in Erosion_Base and
        /// Dilation_Base show.
        /// </summary>
        public enum MorphologyModeEnum
        {
            n_4,
            n_8
        }

        /// <summary>
        /// A pixel is true when its value lies in the closed range minThreshold..maxThreshold, both
        /// ends included; with 10 and 20, the values 10, 15 and 20 give true, and 9.99 and 20.01
        /// give false.
        /// </summary>
        public static bool[,] Binarize(double[,] image, double minThreshold, double maxThreshold)
        {
            int imageWidth = image.GetLength(1);
            int imageHeight = image.GetLength(0);
            bool[,] result = new bool[imageHeight, imageWidth];

            // Each call writes only rows start to end-1 of result, so calls given separate row
            // ranges never touch the same cells.
            Action<int, int> act = (int start, int end) =>
            {
                for (int y = start; y < end; y++)
                {
                    for (int x = 0; x < imageWidth; x++)
                    {
                        result[y, x] = (image[y, x] >= minThreshold && image[y, x] <= maxThreshold);
                    }
                }
            };
            ThreadUtil.ParallelFor(imageHeight, act);

            return result;
        }

        /// <summary>
        /// A pixel is true when its value is at least threshold, with no upper bound; with
        /// threshold 128 the value 128 is true and 127.9 is false.
        /// </summary>
        public static bool[,] Binarize(double[,] image, double threshold)
        {
            int imageWidth = image.GetLength(1);
            int imageHeight = image.GetLength(0);
            bool[,] result = new bool[imageHeight, imageWidth];
            Action<int, int> act = (int start, int end) =>
            {
                for (int y = start; y < end; y++)
                {
                    for (int x = 0; x < imageWidth; x++)
                    {
                        result[y, x] = (image[y, x] >= threshold);
                    }
                }
            };
            ThreadUtil.ParallelFor(imageHeight, act);

            return result;
        }

        /// <summary>
        /// Returns a new mask with every cell negated and leaves the input array unchanged.
        /// </summary>
        public static bool[,] Reverse(bool[,] binary)
        {
            int imageWidth = binary.GetLength(1);
            int imageHeight = binary.GetLength(0);
            bool[,] result = new bool[imageHeight, imageWidth];
            Action<int, int> act = (int start, int end) =>
            {
                for (int y = start; y < end; y++)
                {
                    for (int x = 0; x < imageWidth; x++)
                    {
                        result[y, x] = !(binary[y, x]);
                    }
                }
            };
            ThreadUtil.ParallelFor(imageHeight, act);

            return result;
        }

        /// <summary>
        /// Shrinks the true region of a row-major width×height mask by up to pixel steps and
        /// returns an unmanaged buffer that the caller must free with Marshal.FreeHGlobal. The out
        /// values give the buffer's row length, its row count and the offset of the image inside
        /// it.
        /// </summary>
        private unsafe static IntPtr Erosion_Base(bool* region, int width, int height, int pixel, MorphologyModeEnum mode, out int tempImageWidth, out int tempImageHeight, out int xyStartOffset)
        {
            // A one-pixel false border is enough, since erosion only clears pixels: neighbor reads
            // from image pixels stay inside the buffer, and pixels on the image edge see false
            // outside and erode from the edge.
            int tempWidth = width + 2;
            int tempHeight = height + 2;
            int tempXYOffset = 1;

            // AllocHGlobal returns uninitialized memory, hence the clearing loop; one byte per
            // cell matches the size of a C# bool.
            IntPtr tempImage = System.Runtime.InteropServices.Marshal.AllocHGlobal(tempWidth * tempHeight);
            bool* tempRegionPointer = (bool*)tempImage.ToPointer();
            for (int i = 0; i < tempWidth * tempHeight; i++)
            {
                tempRegionPointer[i] = false;
            }

            //次に調べるべきポインタのオフセット
            int[] checkNextPointerOffset = null;
            // Offsets are in padded-buffer units, so one row step is tempWidth, not width; width
            // 10 gives tempWidth 12, and the pixel above lies 12 cells back.
            if (mode == MorphologyModeEnum.n_4)
            {
                checkNextPointerOffset = new int[]{-1,1,
                                                    -tempWidth,
                                                    tempWidth};
            }
            else
            {
                checkNextPointerOffset = new int[]{-1,1,
                                                    -tempWidth-1,-tempWidth,-tempWidth+1,
                                                    tempWidth-1,tempWidth,tempWidth+1};
            }

            // Copies only the true pixels into the interior; all other cells keep false from the
            // clearing loop.
            Action<int, int> act = (int start, int end) =>
            {
                for (int y = start; y < end; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (region[y * width + x])
                        {
                            tempRegionPointer[(y + tempXYOffset) * tempWidth + x + tempXYOffset] = true;
                        }
                    }
                }
            };
            ThreadUtil.ParallelFor(height, act);


            List<int> writePointList;

            object lockObj = new object();
            writePointList = new List<int>();

            // Collects the first frontier: buffer indices of true pixels with at least one false
            // neighbor under the chosen mode. Each range fills its own list and merges it under
            // the lock, because List<int> does not support concurrent AddRange.
            Action<int, int> act2 = (int start, int end) =>
            {
                List<int> tempWritePointList = new List<int>();

                for (int y = start; y < end; y++)
                {
                    int startPointerOffset = (y + tempXYOffset) * tempWidth;
                    bool* pointerPtr = tempRegionPointer + startPointerOffset;
                    // x covers only the interior columns, 1 to tempWidth-2, which are the image's
                    // columns.
                    for (int x = tempXYOffset; x < tempWidth - tempXYOffset; x++)
                    {
                        if (*(pointerPtr + x))
                        {
                            //次に調べるべきポインタにならないか調べる
                            foreach (int offset in checkNextPointerOffset)
                            {
                                if (*(pointerPtr + x + offset) == false)
                                {
                                    tempWritePointList.Add(startPointerOffset + x);
                                    // One false neighbor is enough to make this a boundary pixel,
                                    // so the remaining offsets are skipped and the index is added
                                    // only once.
                                    break;
                                }
                            }
                        }
                    }
                }
                lock (lockObj)
                {
                    writePointList.AddRange(tempWritePointList);
                }
            };
            ThreadUtil.ParallelFor(height, act2);
            
            // Each pass clears the current frontier, then gathers its still-true neighbors as the
            // next frontier; with pixel 3, a solid block loses three layers. An empty frontier
            // ends the loop early, because nothing more can change.
            for (int n = 0; n < pixel; n++)
            {
                if (writePointList.Count == 0)
                {
                    break;
                }

                HashSet<int> nextWritePointList = new HashSet<int>();

                // Works over index ranges of writePointList; n and writePointList are captured
                // variables, so the lambda sees the values of the current pass.
                Action<int, int> act3 = (int start, int end) =>
                {
                    for (int i = start; i < end; i++)
                    {
                        tempRegionPointer[writePointList[i]] = false;
                    }
                    // On the last pass only the clearing matters, so gathering the next frontier
                    // is skipped.
                    if (n + 1 == pixel)
                    {
                        return;
                    }

                    // A HashSet drops duplicates where one pixel touches several frontier pixels,
                    // and the shared nextWritePointList is filled only under the lock.
                    HashSet<int> tempWritePointList = new HashSet<int>();

                    for (int i = start; i < end; i++)
                    {
                        foreach (int offset in checkNextPointerOffset)
                        {
                            if (*(tempRegionPointer + (writePointList[i] + offset)) == true)
                            {
                                tempWritePointList.Add(writePointList[i] + offset);
                            }
                        }
                    }

                    lock (lockObj)
                    {
                        foreach (int p in tempWritePointList)
                        {
                            nextWritePointList.Add(p);
                        }
                    }
                };
                ThreadUtil.ParallelFor(writePointList.Count, act3);

                // The next pass uses the new frontier in HashSet order; order does not matter,
                // since every entry is treated the same way.
                writePointList = nextWritePointList.ToList();
            }

            tempImageWidth = tempWidth;
            tempImageHeight = tempHeight;
            xyStartOffset = tempXYOffset;

            return tempImage;
        }

        /// <summary>
        /// Grows the true region by up to pixel steps and returns an unmanaged buffer with the same
        /// out values and ownership as Erosion_Base.
        /// </summary>
        private unsafe static IntPtr Dilation_Base(bool* region, int width, int height, int pixel, MorphologyModeEnum mode, out int tempImageWidth, out int tempImageHeight, out int xyStartOffset)
        {
            // A margin of pixel+1 on each side leaves room for growth past the image edge plus one
            // cell for neighbor reads; width 10 with pixel 2 gives tempWidth 16, with the image
            // starting at column 3.
            int tempWidth = width + pixel * 2 + 2;
            int tempHeight = height + pixel * 2 + 2;
            int tempXYOffset = pixel + 1;

            IntPtr tempImage = System.Runtime.InteropServices.Marshal.AllocHGlobal(tempWidth * tempHeight);
            bool* tempRegionPointer = (bool*)tempImage.ToPointer();
            for (int i = 0; i < tempWidth * tempHeight; i++)
            {
                tempRegionPointer[i] = false;
            }

            //次に調べるべきポインタのオフセット
            int[] checkNextPointerOffset = null;
            if (mode == MorphologyModeEnum.n_4)
            {
                checkNextPointerOffset = new int[]{-1,1,
                                                    -tempWidth,
                                                    tempWidth};
            }
            else
            {
                checkNextPointerOffset = new int[]{-1,1,
                                                    -tempWidth-1,-tempWidth,-tempWidth+1,
                                                    tempWidth-1,tempWidth,tempWidth+1};
            }


            Action<int, int> act = (int start, int end) =>
            {
                for (int y = start; y < end; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Copies every cell of the image, true or false, into the interior of the
                        // buffer.
                        tempRegionPointer[(y + tempXYOffset) * tempWidth + (x + tempXYOffset)] = region[y * width + x];
                    }
                }
            };
            ThreadUtil.ParallelFor(height, act);

            List<int> writePointList;

            object lockObj = new object();
            writePointList = new List<int>();

            // First frontier: false pixels touching at least one true neighbor. The scan starts
            // one column outside the image so pixels just past the edge can be grown into; with
            // width 10 and pixel 2, x runs from 2 to 13 while the image holds columns 3 to 12.
            Action<int, int> act2 = (int start, int end) =>
            {
                List<int> tempWritePointList = new List<int>();

                for (int y = start; y < end; y++)
                {
                    int startPointerOffset = (y + tempXYOffset - 1) * tempWidth;
                    bool* pointerPtr = tempRegionPointer + startPointerOffset;
                    for (int x = tempXYOffset - 1; x < tempWidth - (tempXYOffset - 1); x++)
                    {
                        if (*(pointerPtr + x) == false)
                        {
                            //次に調べるべきポインタにならないか調べる
                            foreach (int offset in checkNextPointerOffset)
                            {
                                if (*(pointerPtr + x + offset))
                                {
                                    tempWritePointList.Add(startPointerOffset + x);
                                    break;
                                }
                            }
                        }
                    }
                }
                lock (lockObj)
                {
                    writePointList.AddRange(tempWritePointList);
                }
            };
            // height + 2 rows are scanned because row y maps to buffer row y + tempXYOffset - 1,
            // which adds one row above the image and one below it.
            ThreadUtil.ParallelFor(height + 2, act2);


            // Each pass sets the frontier true, then gathers neighbors that are still false; on
            // pass n the frontier lies n+1 steps out, so neighbor reads stay within the pixel+1
            // margin.
            for (int n = 0; n < pixel; n++)
            {
                if (writePointList.Count == 0)
                {
                    break;
                }

                HashSet<int> nextWritePointList = new HashSet<int>();

                Action<int, int> act3 = (int start, int end) =>
                {
                    for (int i = start; i < end; i++)
                    {
                        tempRegionPointer[writePointList[i]] = true;
                    }
                    if (n + 1 == pixel)
                    {
                        return;
                    }

                    HashSet<int> tempWritePointList = new HashSet<int>();
                    for (int i = start; i < end; i++)
                    {
                        foreach (int offset in checkNextPointerOffset)
                        {
                            if (*(tempRegionPointer + (writePointList[i] + offset)) == false)
                            {
                                tempWritePointList.Add(writePointList[i] + offset);
                            }
                        }
                    }
                    lock (lockObj)
                    {
                        foreach (int p in tempWritePointList)
                        {
                            nextWritePointList.Add(p);
                        }
                    }
                };
                ThreadUtil.ParallelFor(writePointList.Count, act3);

                writePointList = nextWritePointList.ToList();
            }

            tempImageWidth = tempWidth;
            tempImageHeight = tempHeight;
            xyStartOffset = tempXYOffset;

            return tempImage;
        }

        /// <summary>
        /// Copies the width×height window that starts at (offset, offset) in the padded buffer into
        /// a new managed array; after dilation, pixels grown beyond the image bounds are dropped
        /// here.
        /// </summary>
        private unsafe static bool[,] GetArrayFromPointerRegion(IntPtr tempImage, int width, int height, int offset, int tempImageWidth, int tempImageHeight)
        {
            bool* tempRegionPointer = (bool*)tempImage.ToPointer();

            bool[,] resultRegion = new bool[height, width];

            Action<int, int> act = (int start, int end) =>
            {
                for (int y = start; y < end; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        resultRegion[y, x] = *(tempRegionPointer + (tempImageWidth * (y + offset) + (x + offset)));
                    }
                }
            };
            ThreadUtil.ParallelFor(height, act);

            return resultRegion;
        }

        /// <summary>
        /// Opening: erosion then dilation by pixel steps; removes specks smaller than pixel.
        /// </summary>
        public static bool[,] Opening(bool[,] region, int pixel, MorphologyModeEnum mode)
        {
            return Morphology(Morphology(region, pixel, mode, true), pixel, mode, false);
        }

        /// <summary>
        /// Closing: dilation then erosion by pixel steps; fills holes smaller than pixel.
        /// </summary>
        public static bool[,] Closing(bool[,] region, int pixel, MorphologyModeEnum mode)
        {
            return Morphology(Morphology(region, pixel, mode, false), pixel, mode, true);
        }

        /// <summary>
        /// region stays pinned only while the base routine copies it into the buffer, and the
        /// buffer is freed in finally even if the copy-back throws.
        /// </summary>
        private unsafe static bool[,] Morphology(bool[,] region, int pixel, MorphologyModeEnum mode, bool erosion)
        {
            int width = region.GetLength(1);
            int height = region.GetLength(0);
            int tempImageWidth, tempImageHeight, xyStartOffset;
            IntPtr tempImage;
            fixed (bool* regionPointer = region)
            {
                tempImage = erosion
                    ? Erosion_Base(regionPointer, width, height, pixel, mode, out tempImageWidth, out tempImageHeight, out xyStartOffset)
                    : Dilation_Base(regionPointer, width, height, pixel, mode, out tempImageWidth, out tempImageHeight, out xyStartOffset);
            }
            try
            {
                return GetArrayFromPointerRegion(tempImage, width, height, xyStartOffset, tempImageWidth, tempImageHeight);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(tempImage);
            }
        }

        /// <summary>
        /// Returns an integer threshold in image value units as a double; minimumLimit and
        /// maximumLimit bound which values shape the histogram.
        /// </summary>
        public static double GetThreshold(double[,] image, double maximumLimit, double minimumLimit, ThresholdMode mode)
        {
            return GetThreshold_Base(image, maximumLimit, minimumLimit, mode);

        }

        /// <summary>
        /// Same as the overload above with ThresholdMode.Sigma.
        /// </summary>
        public static double GetThreshold(double[,] image, double maximumLimit, double minimumLimit)
        {
            return GetThreshold_Base(image, maximumLimit, minimumLimit, ThresholdMode.Sigma);
        }

        /// <summary>
        /// Same as the first overload with ThresholdMode.Otsu.
        /// </summary>
        public static double GetThresholdOtsu(double[,] image, double maximumLimit, double minimumLimit)
        {
            return GetThreshold_Base(image, maximumLimit, minimumLimit, ThresholdMode.Otsu);
        }

        private static double GetThreshold_Base(double[,] image, double maximumLimit, double minimumLimit, ThresholdMode mode)
        {
            int WIDTH = image.GetLength(1);
            int HEIGHT = image.GetLength(0);

            // min becomes the smallest value at or above minimumLimit and max the largest value at
            // or below maximumLimit; values outside the limits do not move them.
            double max = double.MinValue;
            double min = double.MaxValue;

            for (int y = 0; y < HEIGHT; y++)
            {
                for (int x = 0; x < WIDTH; x++)
                {
                    if (minimumLimit <= image[y,x] && min > image[y,x])
                    {
                        min = image[y,x];
                    }
                    if (maximumLimit >= image[y,x] && max < image[y,x])
                    {
                        max = image[y,x];
                    }
                }
            }


            // Rounds min half away from zero and negates it, so bin 0 stands for round(min); min
            // 10.2 gives minOffset -10.
            int minOffset = min >= 0 ? -(int)(min + 0.5) : -(int)(min - 0.5); 

            // One bin per integer from round(min) to round(max); min 10.2 and max 200.7 give 201 -
            // 10 + 1 = 192 bins.
            int size = ((int)Math.Round(max, MidpointRounding.AwayFromZero) + minOffset + 1);

            int[] hist = new int[size];

            for (int y = 0; y < HEIGHT; y++)
            {
                for (int x = 0; x < WIDTH; x++)
                {
                    // Uses the same away-from-zero rounding as minOffset; 55.4 gives n = 55, which
                    // goes to bin 45 when minOffset is -10.
                    int n = image[y, x] >= 0 ? (int)(image[y, x] + 0.5) : (int)(image[y, x] - 0.5); 
                    // Values at or above maximumLimit, or past the last bin, go to the last bin,
                    // and values at or below minimumLimit, or below bin 0, go to bin 0, so each
                    // pixel is counted once.
                    if (n >= maximumLimit || n + minOffset > hist.Length - 1)
                    {
                        hist[hist.Length - 1]++;
                    }
                    else if (n <= minimumLimit || n + minOffset < 0)
                    {
                        hist[0]++;
                    }
                    else
                    {
                        hist[n + minOffset]++;
                    }
                }
            }

            int thre;
            // Otsu and Sigma choose their own method; any other mode takes the Ogma blend.
            if (mode == ThresholdMode.Otsu)
            {
                thre = GetOtsThreshold(hist, min );
            }
            else if (mode == ThresholdMode.Sigma)
            {
                thre = GetSigmaThreshold(hist, min, maximumLimit);
            }
            else
            {
                thre = GetOgmaThreshold(hist, min, maximumLimit);
            }
            return thre;
        }


        /// <summary>
        /// Otsu works on bin indices, so min is added back and the sum truncated; bin 45 with min
        /// 10.2 gives 55.2, returned as 55.
        /// </summary>
        private static int GetOtsThreshold(int[] hist, double minValue)
        {
            return (int)(Otsu(hist) + minValue);
        }


        /// <summary>
        /// The threshold is mean + 5 sd, truncated, plus 1, capped at maximumLimit; mean 50.3 and
        /// sd 4 give 70.3, then 70 + 1 = 71, and with maximumLimit 60 the result is 60.
        /// </summary>
        private static int GetSigmaThreshold(int[] hist, double minValue, double maximumLimit)
        {
            double sd;
            double ave = CalculateAverageAndSD(hist, out sd) + minValue;
            return ((int)maximumLimit <= (int)(ave + sd * 5) + 1) ? (int)maximumLimit : (int)(ave + sd * 5) + 1;
        }


        /// <summary>
        /// When the Sigma threshold lies above Otsu's, Otsu's is returned, otherwise the truncated
        /// midpoint; Otsu 80 and Sigma 71 give 151 / 2 = 75.5, returned as 75.
        /// </summary>
        private static int GetOgmaThreshold(int[] hist, double minValue, double maximumLimit)
        {
            int otsThre = GetOtsThreshold(hist, minValue);
            int sigThre = GetSigmaThreshold(hist, minValue, maximumLimit);
            return (sigThre > otsThre) ? otsThre : (int)((sigThre + otsThre) / 2d);
        }


        /// <summary>
        /// 外れ値を除外して平均と標準偏差を求める
        /// </summary>
        private static double CalculateAverageAndSD(int[] histo, out double sd)
        {
            // Stores index × count per bin as long so the weighted sums cannot overflow int.
            long[] mulHisto = new long[histo.Length];
            for (int i=0;i<histo.Length;i++)
            {
                mulHisto[i] = (long)histo[i] * (long)i;
            }

            double ave = 0;
            sd = 0;

            // min and max bound the bins in use, min inclusive and max exclusive; the first pass
            // covers the whole histogram.
            int min = 0;
            int max = histo.Length;

	        // 5回外れ値を除去して平均と標準偏差を求める
	        for( int k=0; k<5; k++ )
            {
                double sum1 = 0;
                double sum2 = 0;
                for (int i = min; i < max; i++)
                {
                    sum2 += histo[i];
                    sum1 += mulHisto[i];
                }
                // Mean in bin-index units over the current range; an empty range gives 0.
                ave = sum2 > 0 ? sum1 / sum2 : 0;


                sum1 = 0;
                sum2 = 0;
                // sd uses only the bins below the mean, the dark side, with an n-1 divisor; bins
                // with a zero count are skipped.
                for (int i = min; i < ave; i++)
                {
                    if (histo[i] > 0)
                    {
                        double a = i - ave; a *= a;
                        sum1 += a * histo[i];
                        sum2 += histo[i];
                    }
                }
                // With one pixel or none on that side, the deviation is taken as 0.
                if (sum2 > 1)
                {
                    double dispersion = sum1 / (sum2 - 1);
                    sd = Math.Sqrt(dispersion);
                }
                else
                {
                    sd = 0;
                }


                // 次回の閾値の計算に使う暗い側の境界の計算 画素値が負にならないように注意
                min = ((int)(ave - sd * 3) >= 0) ? (int)(ave - sd * 3) : 0;

                // 次回の閾値の計算に使う明るい側の境界の計算 画素値の上限 max を越えないように注意
                max = ((int)(ave + sd * 3) != min) ? (int)(ave + sd * 3) : (min + 1);
                // The next range is mean ± 3 sd, so mean 40 and sd 5 give bins 25 to 54. The loop
                // stops once that range would pass the histogram's end and keeps the last mean and
                // sd.
                if (max > histo.Length || min > histo.Length)
                {
                    break;
                }
            }
            // The mean is in bin units; callers add the histogram's minimum value.
            return ave;
        }

        /// <summary>
        /// 最適閾値をOOtsuの手法(最大クラス間分散)より求める
        /// </summary>
        private static int Otsu(int[] data)
        {
            // Returns the bin index Th that maximizes the between-class variance when bins 0..Th
            // form the dark class.
            int	T;				// しきい値  
	        int Max = data.Length;

            long SumVector;
	        long Sum;
	        long SumVector0;
	        int W0;
	        double VBmax;
	        double VB;
	        double a;

	        // SumVector is the sum of index × count and Sum is the pixel count, both over all
	        // bins.
	        SumVector = 0; Sum = 0;
	        for( T=0; T<Max; T++ )
            {
                SumVector += ((long)T * (long)data[T]);
                Sum += data[T];
            }

	        SumVector0 = 0;
	        W0 = data[0];

	        VBmax = 0;
	        T = 0; 
	        // Th runs from 1 to Max-2, so the last bin always stays in the bright class; with
	        // fewer than three bins the loop does not run and 0 is returned.
	        for( int Th=1; Th<Max -1; Th++ )
	        {
		        // 前回に比べて画素値が0以外の個数、平均、分子を更新させる
		        SumVector0 += ((long)Th * (long)data[Th]);
		        W0 += data[Th];		// 暗い側のクラスの大きさ w0 を計算する

		        // a is the product of the two class sizes; it is 0 when either class is empty, so
		        // such splits score 0 instead of dividing by zero.
		        a = (double)(W0) * (double)(Sum - W0);

                if (a != 0)
                {
                    // (W0/Sum)·SumVector − SumVector0 equals W0 times the gap between the overall
                    // mean and the dark-class mean; squared and divided by W0·(Sum−W0), this
                    // equals the between-class variance.
                    VB = ((double)W0 / (double)Sum) * SumVector - SumVector0;
                    VB = VB * VB / a;
                }
                else
                {
                    VB = 0;
                }

		        // 分離度を計算する
		        // 分離度が最大になる閾値を求める
		        if ( VB >= VBmax )
		        {
			        // >= lets the last of equal maxima win, so ties go to the higher threshold; if
			        // every split scores 0, Max-2 is returned.
			        VBmax = VB;		// クラス間分散の最大値
			        T = Th;			// クラス間分散が最大の時の閾値
		        }
	        }

	        // 二値化の閾値を返す
	        return T;
        }

    }
}
