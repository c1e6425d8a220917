/*
 * Compares brightness at the four corners of an image with brightness at a centre block, for
 * images given either as a double[,] indexed [y, x] or as a row-major UInt16[] buffer. Each
 * CalcShading variant averages five equal blocks, sized by a margin fraction of the image, and
 * returns the mean corner average divided by the centre average; GetShadingRect returns the same
 * five blocks as rectangles. The CalcShadingCenter methods locate a bright spot from single pixels
 * or from coarse blocks, and AddColorBarBitmap renders a bitmap with a colour gauge below it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.EngineeringTool.Control;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public class ShadingRepoter
    {
        /// <summary>
        /// Returns the mean of the four corner-block averages over the centre-block average and
        /// fills blockIntensity as centre, top-left, top-right, bottom-left, bottom-right; a block
        /// reaching outside the array throws inside the try, giving -1 and an empty array.
        /// </summary>
        public double CalcShading(double[,] imageData, int width, int height, double margin, out double[] blockIntensity)
        {
            double[,] data = imageData;
            int imageWidth = width;
            int imageHeight = height;
            try
            {
                double[] result = new double[4];
                double[] topResult = new double[1];

                // Blocks are ceil(width × margin) by ceil(height × margin) pixels, corner blocks
                // sit half a block in from each edge. For 640 × 480 and margin 0.1, blocks are 64
                // × 48, corners start at x 32 or 544 and y 24 or 408, and the centre block starts
                // at (288, 216).
                int leftShift = (int)Math.Ceiling(imageWidth * margin);
                int topShift = (int)Math.Ceiling(imageHeight * margin);

                int leftTopX = leftShift / 2;
                int leftTopY = topShift / 2;

                int rightTopX = imageWidth - leftTopX - leftShift;
                int rightBottomY = imageHeight - leftTopY - topShift;

                // Rounding (width - 1) / 2 away from zero picks the middle pixel, or the right one
                // of the two middle pixels for an even width: 319.5 becomes 320.
                int centerX = (int)(Math.Round((imageWidth - 1) / 2.0, MidpointRounding.AwayFromZero) - leftTopX);
                int centerY = (int)(Math.Round((imageHeight - 1) / 2.0, MidpointRounding.AwayFromZero) - leftTopY);

                // One pass sums all five blocks, since they share the same size and in-block
                // offsets.
                for (int shiftY = 0; shiftY < topShift; shiftY++)
                {
                    for (int shiftX = 0; shiftX < leftShift; shiftX++)
                    {
                        result[0] += data[leftTopY + shiftY, leftTopX + shiftX];
                        result[1] += data[leftTopY + shiftY, rightTopX + shiftX];
                        result[2] += data[rightBottomY + shiftY, leftTopX + shiftX];
                        result[3] += data[rightBottomY + shiftY, rightTopX + shiftX];
                        topResult[0] += data[centerY + shiftY, centerX + shiftX];
                    }
                }

                // With margin 0 the blocks are empty, blockCount is 0, and every average and the
                // result come out NaN rather than throwing.
                int blockCount = topShift * leftShift;
                blockIntensity = new double[] { topResult[0] / blockCount, result[0] / blockCount, result[1] / blockCount, result[2] / blockCount, result[3] / blockCount };
                // Example: corner averages 800, 820, 780 and 800 with a centre of 1000 give 800 /
                // 1000 = 0.8.
                return ((result[0] / blockCount + result[1] / blockCount + result[2] / blockCount + result[3] / blockCount) / 4) / (topResult[0] / blockCount);

            }
            catch
            {
                blockIntensity = new double[0];
                return -1;
            }
        }

        /// <summary>
        /// Same geometry and result as the double[,] overload, reading pixel (x, y) at y × width +
        /// x.
        /// </summary>
        public double CalcShading(UInt16[] imageData, int width, int height, double margin, out double[] blockIntensity)
        {
            int imageWidth = width;
            int imageHeight = height;
            try
            {
                double[] result = new double[4];
                double[] topResult = new double[1];

                int leftShift = (int)Math.Ceiling(imageWidth * margin);
                int topShift = (int)Math.Ceiling(imageHeight * margin);

                int leftTopX = leftShift / 2;
                int leftTopY = topShift / 2;

                int rightTopX = imageWidth - leftTopX - leftShift;
                int rightBottomY = imageHeight - leftTopY - topShift;

                int centerX = (int)(Math.Round((imageWidth - 1) / 2.0, MidpointRounding.AwayFromZero) - leftTopX);
                int centerY = (int)(Math.Round((imageHeight - 1) / 2.0, MidpointRounding.AwayFromZero) - leftTopY);

                for (int shiftY = 0; shiftY < topShift; shiftY++)
                {
                    for (int shiftX = 0; shiftX < leftShift; shiftX++)
                    {
                        result[0] += imageData[(leftTopY + shiftY) * width + leftTopX + shiftX];
                        result[1] += imageData[(leftTopY + shiftY) * width + rightTopX + shiftX];
                        result[2] += imageData[(rightBottomY + shiftY) * width + leftTopX + shiftX];
                        result[3] += imageData[(rightBottomY + shiftY) * width + rightTopX + shiftX];
                        topResult[0] += imageData[(centerY + shiftY) * width + centerX + shiftX];
                    }
                }

                int blockCount = topShift * leftShift;
                blockIntensity = new double[] { topResult[0] / blockCount, result[0] / blockCount, result[1] / blockCount, result[2] / blockCount, result[3] / blockCount };
                return ((result[0] / blockCount + result[1] / blockCount + result[2] / blockCount + result[3] / blockCount) / 4) / (topResult[0] / blockCount);

            }
            catch
            {
                blockIntensity = new double[0];
                return -1;
            }
        }

        /// <summary>
        /// Takes the smallest positive corner average (indices 1 to 4) and divides it by the centre
        /// average at index 0; zero corners are skipped. For {1000, 800, 820, 0, 790} the result is
        /// 790 / 1000 = 0.79. If no corner is positive, min stays double.MaxValue.
        /// </summary>
        private double CalcShading_Min(double[] blockIntensity)
        {
            if (blockIntensity.Length < 0) return -1;

            double min = double.MaxValue;
            for (int shiftBlock = 1; shiftBlock < blockIntensity.Length; shiftBlock++)
            {
                if (min > blockIntensity[shiftBlock] && blockIntensity[shiftBlock] > 0)
                    min = blockIntensity[shiftBlock];
            }

            return (min / blockIntensity[0]);
        }


        /// <summary>
        /// Like CalcShading, but the centre block is centred on (centerX, centerY) and may hang
        /// over the image edge; its pixels outside the image are skipped and its average divides by
        /// the pixels actually counted. Also returns minShading from CalcShading_Min; a failure
        /// gives -1 for both results and an empty array.
        /// </summary>
        public double CalcShading_SelectCenter(double[,] imageData, int width, int height, double margin,
                                               double centerX, double centerY, out double[] blockIntensity, out double minShading)
        {
            double[,] data = imageData;
            int imageWidth = width;
            int imageHeight = height;
            try
            {
                double[] result = new double[4];
                int centerPosCount = 0;
                double[] topResult = new double[1];


                int leftShift = (int)Math.Ceiling(imageWidth * margin);
                int topShift = (int)Math.Ceiling(imageHeight * margin);

                int leftTopX = leftShift / 2;
                int leftTopY = topShift / 2;

                int rightTopX = imageWidth - leftTopX - leftShift;
                int rightBottomY = imageHeight - leftTopY - topShift;

                // With margin 0.1 on a 640-pixel width, centerX 10 gives imageCenterX -22, so only
                // columns 0 to 41 of the block are counted.
                int imageCenterX = (int)Math.Round(centerX, MidpointRounding.AwayFromZero) - leftTopX;
                int imageCenterY = (int)Math.Round(centerY, MidpointRounding.AwayFromZero) - leftTopY;

                for (int shiftY = 0; shiftY < topShift; shiftY++)
                {
                    for (int shiftX = 0; shiftX < leftShift; shiftX++)
                    {
                        //四隅
                        result[0] += data[leftTopY + shiftY, leftTopX + shiftX];
                        result[1] += data[leftTopY + shiftY, rightTopX + shiftX];
                        result[2] += data[rightBottomY + shiftY, leftTopX + shiftX];
                        result[3] += data[rightBottomY + shiftY, rightTopX + shiftX];

                        //中心
                        if ((imageCenterX + shiftX < 0) || (imageCenterX + shiftX >= width)) continue;
                        if ((imageCenterY + shiftY < 0) || (imageCenterY + shiftY >= height)) continue;

                        topResult[0] += data[imageCenterY + shiftY, imageCenterX + shiftX];
                        centerPosCount++;
                    }
                }

                int blockCount = topShift * leftShift;
                // If the whole centre block is outside the image its average is 0, and dividing by
                // it gives infinity or NaN rather than an exception.
                blockIntensity = new double[] { (centerPosCount > 0) ? topResult[0] / centerPosCount : 0, result[0] / blockCount,
                                                result[1] / blockCount, result[2] / blockCount, result[3] / blockCount };

                double avg = (blockIntensity[1] + blockIntensity[2] + blockIntensity[3] + blockIntensity[4]) / 4;
                minShading = CalcShading_Min(blockIntensity);

                return (avg / blockIntensity[0]);
            }
            catch
            {
                blockIntensity = new double[0];
                minShading = -1;
                return -1;
            }
        }


        /// <summary>
        /// UInt16 form of the method above, addressing pixels as y × width + x.
        /// </summary>
        public double CalcShading_SelectCenter(UInt16[] imageData, int width, int height, double margin,
                                               double centerX, double centerY, out double[] blockIntensity, out double minShading)
        {
            int imageWidth = width;
            int imageHeight = height;
            try
            {
                double[] result = new double[4];
                int centerPosCount = 0;
                double[] topResult = new double[1];

                int leftShift = (int)Math.Ceiling(imageWidth * margin);
                int topShift = (int)Math.Ceiling(imageHeight * margin);

                int leftTopX = leftShift / 2;
                int leftTopY = topShift / 2;

                int rightTopX = imageWidth - leftTopX - leftShift;
                int rightBottomY = imageHeight - leftTopY - topShift;

                int imageCenterX = (int)Math.Round(centerX, MidpointRounding.AwayFromZero) - leftTopX;
                int imageCenterY = (int)Math.Round(centerY, MidpointRounding.AwayFromZero) - leftTopY;

                for (int shiftY = 0; shiftY < topShift; shiftY++)
                {
                    for (int shiftX = 0; shiftX < leftShift; shiftX++)
                    {
                        //四隅
                        result[0] += imageData[(leftTopY + shiftY) * width + leftTopX + shiftX];
                        result[1] += imageData[(leftTopY + shiftY) * width + rightTopX + shiftX];
                        result[2] += imageData[(rightBottomY + shiftY) * width + leftTopX + shiftX];
                        result[3] += imageData[(rightBottomY + shiftY) * width + rightTopX + shiftX];

                        //中心
                        if ((imageCenterX + shiftX < 0) || (imageCenterX + shiftX >= width)) continue;
                        if ((imageCenterY + shiftY < 0) || (imageCenterY + shiftY >= height)) continue;

                        topResult[0] += imageData[(imageCenterY + shiftY) * width + imageCenterX + shiftX];
                        centerPosCount++;
                    }
                }

                int blockCount = topShift * leftShift;
                blockIntensity = new double[] { (centerPosCount > 0) ? topResult[0] / centerPosCount : 0, result[0] / blockCount,
                                                result[1] / blockCount, result[2] / blockCount, result[3] / blockCount };

                double avg = (blockIntensity[1] + blockIntensity[2] + blockIntensity[3] + blockIntensity[4]) / 4;
                minShading = CalcShading_Min(blockIntensity);

                return (avg / blockIntensity[0]);
            }
            catch
            {
                blockIntensity = new double[0];
                minShading = -1;
                return -1;
            }
        }

        /// <summary>
        /// Finds the brightest value, with double pixels rounded by adding 0.5 and truncating, and
        /// returns the mean x and y of every pixel holding it. A new maximum clears the running
        /// sums, so only ties with the final maximum count: maxima of 900 at (10, 5) and (12, 7)
        /// give (11, 6). An empty image gives (0, 0) and an exception gives (-1, -1).
        /// </summary>
        public void CalcShadingCenter(double[,] imageData, int width, int height,
                                                out double x, out double y)
        {
            double[,] data = imageData;
            int imageWidth = width;
            int imageHeight = height;

            int CX = 0;
            int CY = 0;

            int centerCount = 0;
            try
            {
                int MaxHieght = int.MinValue;

                for (int shiftY = 0; shiftY < imageHeight; shiftY++)
                {
                    for (int shiftX = 0; shiftX < imageWidth; shiftX++)
                    {
                        int newHeight = (int)(data[shiftY, shiftX] + 0.5);
                        if (MaxHieght < newHeight)
                        {
                            MaxHieght = newHeight;
                            CX = 0;
                            CY = 0;
                            centerCount = 0;
                        }

                        // Also true right after a reset, so the pixel that set the new maximum is
                        // counted.
                        if (MaxHieght == newHeight)
                        {
                            CX = CX + shiftX;
                            CY = CY + shiftY;
                            centerCount++;
                        }
                    }
                }

                x = (centerCount > 0) ? (double)CX / centerCount : 0;
                y = (centerCount > 0) ? (double)CY / centerCount : 0;
            }
            catch
            {
                x = -1;
                y = -1;
            }
        }

        /// <summary>
        /// UInt16 form of the method above; pixel values are compared as they are, without
        /// rounding.
        /// </summary>
        public void CalcShadingCenter(UInt16[] imageData, int width, int height,
                                                out double x, out double y)
        {
            int imageWidth = width;
            int imageHeight = height;

            int CX = 0;
            int CY = 0;

            int centerCount = 0;
            try
            {
                int MaxHieght = int.MinValue;

                for (int shiftY = 0; shiftY < imageHeight; shiftY++)
                {
                    for (int shiftX = 0; shiftX < imageWidth; shiftX++)
                    {
                        int newHeight = imageData[shiftY * width + shiftX];
                        if (MaxHieght < newHeight)
                        {
                            MaxHieght = newHeight;
                            CX = 0;
                            CY = 0;
                            centerCount = 0;
                        }

                        if (MaxHieght == newHeight)
                        {
                            CX = CX + shiftX;
                            CY = CY + shiftY;
                            centerCount++;
                        }
                    }
                }

                x = (centerCount > 0) ? (double)CX / centerCount : 0;
                y = (centerCount > 0) ? (double)CY / centerCount : 0;
            }
            catch
            {
                x = -1;
                y = -1;
            }
        }


        /// <summary>
        /// Splits the image into blocks 2.5 % of its width and height (truncated), centred by
        /// splitting the leftover pixels into margins, sums each block, and averages the indices of
        /// blocks whose sum is at least thresholdRatio of the largest, without weighting. The mean
        /// index is then turned back into a pixel position. Width and height must be at least 40 so
        /// block sizes are not 0, and nothing is caught here, so errors reach the caller.
        /// </summary>
        public void CalcShadingCenter_FromLaser(UInt16[] imageData, int width, int height,
                                                double thresholdRatio,
                                                out double x, out double y)
        {
            int imageWidth = width;
            int imageHeight = height;

            int blockX = (int)(imageWidth * 0.025);
            int blockY = (int)(imageHeight * 0.025);

            // For width 650: blockX is (int)16.25 = 16, giving 40 blocks, 10 leftover pixels and
            // leftMargin 5.
            int blockCountX = imageWidth / blockX;
            int blockCountY = imageHeight / blockY;

            int leftMargin = (imageWidth - blockX * blockCountX) / 2;
            int topMargin = (imageHeight - blockY * blockCountY) / 2;


            int[,] blockSums = new int[blockCountY, blockCountX];
            for (int shiftY = 0; shiftY < blockCountY; shiftY++)
            {
                for (int shiftX = 0; shiftX < blockCountX; shiftX++)
                {
                    int startX = leftMargin + shiftX * blockX;
                    int startY = topMargin + shiftY * blockY;
                    // The block sum is an int, so the pixel values of one block must total no more
                    // than int.MaxValue.
                    int sum = 0;
                    for (int innerY = 0; innerY < blockY; innerY++)
                    {
                        for (int innerX = 0; innerX < blockX; innerX++)
                        {
                            int imageIndex = (startX + innerX) + (startY + innerY) * imageWidth;
                            sum += imageData[imageIndex];
                        }
                    }
                    blockSums[shiftY, shiftX] = sum;
                }
            }

            int maxSum = int.MinValue;
            for (int shiftY = 0; shiftY < blockCountY; shiftY++)
            {
                for (int shiftX = 0; shiftX < blockCountX; shiftX++)
                {
                    if (maxSum < blockSums[shiftY, shiftX])
                    {
                        maxSum = blockSums[shiftY, shiftX];
                    }
                }
            }

            int inThresholdX = 0;
            int inThresholdY = 0;
            int inThresholdCount = 0;

            for (int shiftY = 0; shiftY < blockCountY; shiftY++)
            {
                for (int shiftX = 0; shiftX < blockCountX; shiftX++)
                {
                    // If every block sums to zero, each ratio is 0 / 0 = NaN, no block passes, and
                    // x and y come out NaN.
                    if (((double)blockSums[shiftY, shiftX] / maxSum) >= thresholdRatio)
                    {
                        inThresholdX += shiftX;
                        inThresholdY += shiftY;
                        inThresholdCount++;
                    }
                }
            }

            double centerX = (double)inThresholdX / inThresholdCount;
            double centerY = (double)inThresholdY / inThresholdCount;

            // Adds half a block less half a pixel to reach a block's middle: block index 20 with
            // blockX 16 and leftMargin 5 gives 20 × 16 + 7.5 + 5 = 332.5.
            double halfBlockX = (blockX - 1) / 2.0;
            double halfBlockY = (blockY - 1) / 2.0;
            x = centerX * blockX + halfBlockX + leftMargin;
            y = centerY * blockY + halfBlockY + topMargin;
        }


        // Using Threshold Value 
        public void CalcShadingCenter_FromLaser(UInt16[] imageData, int width, int height,
                                                out double thresholdRatio,
                                                out double x, out double y)
        {
            int imageWidth = width;
            int imageHeight = height;

            // Same blocks, margins, block sums and size preconditions as the overload above; here
            // the threshold is derived from the image and returned.
            int blockX = (int)(imageWidth * 0.025);
            int blockY = (int)(imageHeight * 0.025);

            int blockCountX = imageWidth / blockX;
            int blockCountY = imageHeight / blockY;

            int leftMargin = (imageWidth - blockX * blockCountX) / 2;
            int topMargin = (imageHeight - blockY * blockCountY) / 2;

            int[,] blockSums = new int[blockCountY, blockCountX];

            for (int shiftY = 0; shiftY < blockCountY; shiftY++)
            {
                for (int shiftX = 0; shiftX < blockCountX; shiftX++)
                {
                    int startX = leftMargin + shiftX * blockX;
                    int startY = topMargin + shiftY * blockY;

                    int sum = 0;
                    for (int innerY = 0; innerY < blockY; innerY++)
                    {
                        for (int innerX = 0; innerX < blockX; innerX++)
                        {
                            int imageIndex = (startX + innerX) + (startY + innerY) * imageWidth;
                            sum += imageData[imageIndex];
                        }
                    }

                    blockSums[shiftY, shiftX] = sum;
                }
            }

            int maxSum = int.MinValue;
            for (int shiftY = 0; shiftY < blockCountY; shiftY++)
            {
                for (int shiftX = 0; shiftX < blockCountX; shiftX++)
                {
                    if (maxSum < blockSums[shiftY, shiftX])
                    {
                        maxSum = blockSums[shiftY, shiftX];
                    }
                }
            }

            // The threshold is the largest block sum on the outer ring of blocks (first and last
            // column, first and last row) divided by the overall largest, so when maxSum is
            // positive the brightest block always passes and only blocks at least as bright as the
            // brightest edge block take part.
            int max = int.MinValue;
            int maxLine = blockCountX - 1;
            for (int shiftY = 0; shiftY < blockCountY; shiftY++)
            {
                if (max < blockSums[shiftY, 0]) max = blockSums[shiftY, 0];
                if (max < blockSums[shiftY, maxLine]) max = blockSums[shiftY, maxLine];
            }

            maxLine = blockCountY - 1;
            for (int shiftX = 1; shiftX < blockCountX - 1; shiftX++)
            {
                if (max < blockSums[0, shiftX]) max = blockSums[0, shiftX];
                if (max < blockSums[maxLine, shiftX]) max = blockSums[maxLine, shiftX];
            }

            thresholdRatio = (double)max / maxSum;

            double inThresholdX = 0;
            double inThresholdY = 0;
            double inThresholdCount = 0;

            for (int shiftY = 0; shiftY < blockCountY; shiftY++)
            {
                for (int shiftX = 0; shiftX < blockCountX; shiftX++)
                {
                    double ratio = (double)blockSums[shiftY, shiftX] / maxSum;
                    if (ratio >= thresholdRatio)
                    {
                        // Each passing block is weighted by its ratio. The +1 on each index and
                        // the -1 afterwards cancel, leaving the weighted mean index: indices 19 at
                        // ratio 1.0 and 21 at 0.5 give (20 + 11) / 1.5 - 1 ≈ 19.67.
                        inThresholdX += (shiftX + 1) * ratio;
                        inThresholdY += (shiftY + 1) * ratio;
                        inThresholdCount += ratio;
                    }
                }
            }

            double centerX = (inThresholdX / inThresholdCount) - 1;
            double centerY = (inThresholdY / inThresholdCount) - 1;

            double halfBlockX = (blockX - 1) / 2.0;
            double halfBlockY = (blockY - 1) / 2.0;
            x = centerX * blockX + halfBlockX + leftMargin;
            y = centerY * blockY + halfBlockY + topMargin;
        }


        /// <summary>
        /// Returns the five blocks CalcShading measures, in its blockIntensity order (centre,
        /// top-left, top-right, bottom-left, bottom-right), as x, y, width, height rectangles in
        /// pixels.
        /// </summary>
        public List<Rect> GetShadingRect(int width, int height, double margin)
        {
            int imageWidth = width;
            int imageHeight = height;

            int leftShift = (int)Math.Ceiling(imageWidth * margin);
            int topShift = (int)Math.Ceiling(imageHeight * margin);

            int leftTopX = leftShift / 2;
            int leftTopY = topShift / 2;

            int rightTopX = imageWidth - leftTopX - leftShift;
            int rightBottomY = imageHeight - leftTopY - topShift;

            int centerX = (int)(Math.Round((imageWidth - 1) / 2.0, MidpointRounding.AwayFromZero) - leftTopX);
            int centerY = (int)(Math.Round((imageHeight - 1) / 2.0, MidpointRounding.AwayFromZero) - leftTopY);

            List<Rect> rects = new List<Rect>();
            rects.Add(new Rect(centerX, centerY, leftShift, topShift));
            rects.Add(new Rect(leftTopX, leftTopY, leftShift, topShift));
            rects.Add(new Rect(rightTopX, leftTopY, leftShift, topShift));
            rects.Add(new Rect(leftTopX, rightBottomY, leftShift, topShift));
            rects.Add(new Rect(rightTopX, rightBottomY, leftShift, topShift));

            return rects;
        }

        // specific center
        public List<Rect> GetShadingRect(int width, int height, double x, double y, double margin)
        {
            // Like the overload above, but the centre rectangle is placed around (x, y) the way
            // CalcShading_SelectCenter places its centre block.
            int imageWidth = width;
            int imageHeight = height;

            int leftShift = (int)Math.Ceiling(imageWidth * margin);
            int topShift = (int)Math.Ceiling(imageHeight * margin);

            int leftTopX = leftShift / 2;
            int leftTopY = topShift / 2;

            int rightTopX = imageWidth - leftTopX - leftShift;
            int rightBottomY = imageHeight - leftTopY - topShift;

            int centerX = (int)Math.Round(x, MidpointRounding.AwayFromZero) - leftTopX;
            int centerY = (int)Math.Round(y, MidpointRounding.AwayFromZero) - leftTopY;

            var wid = (centerX + leftShift > width) ? (centerX + leftShift) - width : leftShift;
            var heigh = (centerY + topShift > height) ? (centerY + topShift) - height : topShift;
            List<Rect> rects = new List<Rect>();
            rects.Add(new Rect((centerX > 0) ? centerX : 0, (centerY > 0) ? centerY : 0, wid, heigh));
            rects.Add(new Rect(leftTopX, leftTopY, leftShift, topShift));
            rects.Add(new Rect(rightTopX, leftTopY, leftShift, topShift));
            rects.Add(new Rect(leftTopX, rightBottomY, leftShift, topShift));
            rects.Add(new Rect(rightTopX, rightBottomY, leftShift, topShift));

            return rects;
        }


        // colorbar付きのbitmapを作成して返す
        public RenderTargetBitmap AddColorBarBitmap(BitmapSource bitmap, int minContrast, int maxContrast,int blockLength)
        {
            // Stacks the bitmap, a black border line of thickness 2 and a 48-high
            // ColorGaugeControl set up with the contrast range and block length, forces layout on
            // the detached panel and renders it into a 96-dpi Pbgra32 bitmap. bitmap.Width and
            // Height are device-independent units truncated to int. As with any WPF element
            // creation, this must run on an STA thread.
            int source_xpixel = (int)bitmap.Width;
            int source_ypixel = (int)bitmap.Height;

            StackPanel tagetStackpanel = new StackPanel();

            // TopImage
            Image img = new Image
            {
                Source = bitmap,
                Width = source_xpixel,
                Height = source_ypixel,
            };
            tagetStackpanel.Children.Add(img);

            // BorderLine
            Border line = new Border
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(2)
            };
            tagetStackpanel.Children.Add(line);

            // A zero-width source still gives the gauge a width of 1.
            int useWidth = (source_xpixel < 1) ? 1 : source_xpixel;
            int useHeight = 48;
            ColorGaugeControl colImage = new ColorGaugeControl();
            colImage.Initialize(minContrast, maxContrast,blockLength);
            colImage.ImageXSize = useWidth;
            colImage.ImageYSize = useHeight;
            colImage.Width = colImage.ImageXSize;
            colImage.Height = colImage.ImageYSize;
            tagetStackpanel.Children.Add(colImage);

            int targetImageHeight = source_ypixel + useHeight + 2;
            // The panel is never placed in a window, so Arrange and UpdateLayout are what give it
            // the ActualWidth and ActualHeight used for the render size.
            tagetStackpanel.Arrange(new Rect(0, 0, source_xpixel, targetImageHeight));

            tagetStackpanel.UpdateLayout();

            // Only rendering is inside the try: a failure there returns null, while errors while
            // building the panel reach the caller.
            try
            {
                RenderTargetBitmap rtb = new RenderTargetBitmap(
                    (int)tagetStackpanel.ActualWidth,
                    (int)tagetStackpanel.ActualHeight,
                    96d, 96d, PixelFormats.Pbgra32);

                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    VisualBrush vb = new VisualBrush(tagetStackpanel);
                    dc.DrawRectangle(vb, null,
                        new Rect(new System.Windows.Point(), new System.Windows.Size(
                        (int)tagetStackpanel.ActualWidth,
                        (int)tagetStackpanel.ActualHeight)));
                }

                rtb.Render(dv);

                colImage.Dispose();

                return rtb;
            }
            catch
            {
                return null;
            }
        }


    }
}
