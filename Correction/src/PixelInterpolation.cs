/*
 * Samples an image at a fractional coordinate by nearest neighbor or bilinear interpolation.
 * Images are held either as 2D arrays indexed [y, x] or as raw row-major buffers addressed by
 * width * y + x. Every method first maps x and y to whole pixel indices, checks them against the
 * image size and returns the caller's outRangeValue when no usable pixel is found. The bilinear
 * methods share one scheme: find the four surrounding pixels, replace any that fall outside the
 * image with an in-image neighbor, then take a weighted mean; the int and ushort variants round
 * that mean to the nearest whole number.
 */
namespace Correction
{
    /// <summary>
    /// 画素補間クラス
    /// </summary>
    public class PixelInterpolation
    {
        #region　staticメソッド

        #region 2次元配列用

        /// <summary>
        /// 指定座標の画素値を最近傍法で求める。
        /// </summary>
        /// <param name="image">補間対象の2次元配列</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="outRangeValue">座標が画像範囲外の場合の画素値</param>
        /// <returns>指定座標の画素値</returns>
        public static double NearestNeighbor(double[,] image, double x, double y, double outRangeValue)
        {
            // 近傍ピクセル番号
            int xCoordinate = (int)(x + 0.5);
            // Adding 0.5 and truncating rounds to the nearest index for x >= 0; for example, 2.4
            // gives 2 and 2.5 gives 3. Truncation goes toward zero, so any x above -1.5 maps to 0
            // or more; -1.2 becomes (int)(-0.7) = 0. The usable range is therefore -1.5 < x <
            // width - 0.5, and likewise for y.
            int yCoordinate = (int)(y + 0.5);
            // GetLength(1) is the width and GetLength(0) is the height because the array is
            // indexed [y, x].
            if (xCoordinate < 0 || yCoordinate < 0 ||
                    image.GetLength(1) <= xCoordinate ||
                    image.GetLength(0) <= yCoordinate)
            {
                return outRangeValue;
            }

            return image[yCoordinate, xCoordinate];
        }

        /// <summary>
        /// 指定座標の画素値を双線形補間で求める。
        /// </summary>
        /// <param name="image">補間対象の2次元配列</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="outRangeValue">座標が画像範囲外の場合の画素値</param>
        /// <returns>指定座標の画素値</returns>
        public static double Bilinear(double[,] image, double x, double y, double outRangeValue)
        {
            // 近傍ピクセル番号
            int xCoordinate1;
            // For x >= 0 the cast floors, so the pair is floor(x) and floor(x) + 1. For negative x
            // the cast truncates toward zero, which rounds up, so that value becomes the second
            // index instead: x = -0.3 gives xCoordinate2 = 0 and xCoordinate1 = -1. Either way,
            // xCoordinate1 <= x <= xCoordinate2, with a gap of 1.
            int xCoordinate2;
            if (0 <= x)
            {
                xCoordinate1 = (int)x;
                xCoordinate2 = xCoordinate1 + 1;
            }
            else
            {
                xCoordinate2 = (int)x;
                xCoordinate1 = xCoordinate2 - 1;
            }
            // y is split the same way. A coordinate is usable on an axis only when -1 < coordinate
            // < size, because outside that open range neither index of the pair lies in the image.
            int yCoordinate1;
            int yCoordinate2;
            if (0 <= y)
            {
                yCoordinate1 = (int)y;
                yCoordinate2 = yCoordinate1 + 1;
            }
            else
            {
                yCoordinate2 = (int)y;
                yCoordinate1 = yCoordinate2 - 1;
            }

            // 対象の画素が画像内にあるか調べる。
            int width = image.GetLength(1);
            int height = image.GetLength(0);
            // Slots are numbered row-major: 0 is (x1, y1), 1 is (x2, y1), 2 is (x1, y2) and 3 is
            // (x2, y2).
            bool[] existingPoints = new bool[4];
            existingPoints[0 * 2 + 0] =
                (0 <= xCoordinate1 && xCoordinate1 < width && 0 <= yCoordinate1 && yCoordinate1 < height);
            existingPoints[0 * 2 + 1] =
                (0 <= xCoordinate2 && xCoordinate2 < width && 0 <= yCoordinate1 && yCoordinate1 < height);
            existingPoints[1 * 2 + 0] =
                (0 <= xCoordinate1 && xCoordinate1 < width && 0 <= yCoordinate2 && yCoordinate2 < height);
            existingPoints[1 * 2 + 1] =
                (0 <= xCoordinate2 && xCoordinate2 < width && 0 <= yCoordinate2 && yCoordinate2 < height);

            // 座標が画像範囲外の場合の画素値を返す。
            bool useAll = existingPoints[0] && existingPoints[1] && existingPoints[2] && existingPoints[3];
            // outRangeValue is returned only when none of the four corners is inside; a point
            // partly off the edge is still interpolated.
            if (!useAll && !(existingPoints[0] || existingPoints[1] || existingPoints[2] || existingPoints[3]))
            {
                return outRangeValue;
            }

            // Each corner value falls back to another corner when its own is outside: first the
            // partner in the same row, then the same column in the other row, then the diagonal.
            // For example, at x = width - 0.5 slots 1 and 3 are outside, so slot 1 takes slot 0's
            // pixel and slot 3 takes slot 2's, and the result reduces to vertical interpolation
            // within the last column.
            double[] y1 = new double[4];
            if (existingPoints[0])
            {
                y1[0] = image[yCoordinate1, xCoordinate1];
            }
            else if (existingPoints[1])
            {
                y1[0] = image[yCoordinate1, xCoordinate2];
            }
            else if (existingPoints[2])
            {
                y1[0] = image[yCoordinate2, xCoordinate1];
            }
            else if (existingPoints[3])
            {
                y1[0] = image[yCoordinate2, xCoordinate2];
            }
            if (existingPoints[1])
            {
                y1[1] = image[yCoordinate1, xCoordinate2];
            }
            else if (existingPoints[0])
            {
                y1[1] = image[yCoordinate1, xCoordinate1];
            }
            else if (existingPoints[3])
            {
                y1[1] = image[yCoordinate2, xCoordinate2];
            }
            else if (existingPoints[2])
            {
                y1[1] = image[yCoordinate2, xCoordinate1];
            }
            if (existingPoints[2])
            {
                y1[2] = image[yCoordinate2, xCoordinate1];
            }
            else if (existingPoints[3])
            {
                y1[2] = image[yCoordinate2, xCoordinate2];
            }
            else if (existingPoints[0])
            {
                y1[2] = image[yCoordinate1, xCoordinate1];
            }
            else if (existingPoints[1])
            {
                y1[2] = image[yCoordinate1, xCoordinate2];
            }
            if (existingPoints[3])
            {
                y1[3] = image[yCoordinate2, xCoordinate2];
            }
            else if (existingPoints[2])
            {
                y1[3] = image[yCoordinate2, xCoordinate1];
            }
            else if (existingPoints[1])
            {
                y1[3] = image[yCoordinate1, xCoordinate2];
            }
            else if (existingPoints[0])
            {
                y1[3] = image[yCoordinate1, xCoordinate1];
            }

            // distanceX = xCoordinate2 - x lies in [0, 1] and is the weight of the left pixel
            // xCoordinate1; 1 - distanceX is the weight of the right pixel, and distanceY weights
            // row yCoordinate1 the same way. Example: x = 1.25 and y = 2.5 give distanceX = 0.75
            // and distanceY = 0.5, so the result is 0.5 × (0.75 × image[2, 1] + 0.25 × image[2,
            // 2]) + 0.5 × (0.75 × image[3, 1] + 0.25 × image[3, 2]). At an exact integer x,
            // distanceX is 1, so x = width - 1 uses only that column even though its pair column
            // is outside.
            double distanceX = xCoordinate2 - x;
            double distanceY = yCoordinate2 - y;
            double y2 = distanceX * y1[0] + (1.0 - distanceX) * y1[1];
            // y2 and y3 are the horizontal results for rows yCoordinate1 and yCoordinate2, and the
            // return line blends them vertically.
            double y3 = distanceX * y1[2] + (1.0 - distanceX) * y1[3];
            return y2 * distanceY + y3 * (1.0 - distanceY);
        }

        /// <summary>
        /// 指定座標の画素値を最近傍法で求める。
        /// </summary>
        /// <param name="image">補間対象の2次元配列</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="outRangeValue">座標が画像範囲外の場合の画素値</param>
        /// <returns>指定座標の画素値</returns>
        public static int NearestNeighbor(int[,] image, double x, double y, int outRangeValue)
        {
            // 近傍ピクセル番号
            int xCoordinate = (int)(x + 0.5);
            // Same rounding and range as the double[,] overload: indices 0 to width - 1 come from
            // -1.5 < x < width - 0.5.
            int yCoordinate = (int)(y + 0.5);
            if (xCoordinate < 0 || yCoordinate < 0 ||
                    image.GetLength(1) <= xCoordinate ||
                    image.GetLength(0) <= yCoordinate)
            {
                return outRangeValue;
            }

            return image[yCoordinate, xCoordinate];
        }

        /// <summary>
        /// 指定座標の画素値を双線形補間で求める。
        /// </summary>
        /// <param name="image">補間対象の2次元配列</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="outRangeValue">座標が画像範囲外の場合の画素値</param>
        /// <returns>指定座標の画素値</returns>
        public static int Bilinear(int[,] image, double x, double y, int outRangeValue)
        {
            // 近傍ピクセル番号
            int xCoordinate1;
            // The index pairs, corner flags and fallbacks below follow the double[,] overload step
            // by step; only the final rounding differs.
            int xCoordinate2;
            if (0 <= x)
            {
                xCoordinate1 = (int)x;
                xCoordinate2 = xCoordinate1 + 1;
            }
            else
            {
                xCoordinate2 = (int)x;
                xCoordinate1 = xCoordinate2 - 1;
            }
            int yCoordinate1;
            int yCoordinate2;
            if (0 <= y)
            {
                yCoordinate1 = (int)y;
                yCoordinate2 = yCoordinate1 + 1;
            }
            else
            {
                yCoordinate2 = (int)y;
                yCoordinate1 = yCoordinate2 - 1;
            }

            // 対象の画素が画像内にあるか調べる。
            int width = image.GetLength(1);
            int height = image.GetLength(0);
            bool[] existingPoints = new bool[4];
            existingPoints[0 * 2 + 0] =
                (0 <= xCoordinate1 && xCoordinate1 < width && 0 <= yCoordinate1 && yCoordinate1 < height);
            existingPoints[0 * 2 + 1] =
                (0 <= xCoordinate2 && xCoordinate2 < width && 0 <= yCoordinate1 && yCoordinate1 < height);
            existingPoints[1 * 2 + 0] =
                (0 <= xCoordinate1 && xCoordinate1 < width && 0 <= yCoordinate2 && yCoordinate2 < height);
            existingPoints[1 * 2 + 1] =
                (0 <= xCoordinate2 && xCoordinate2 < width && 0 <= yCoordinate2 && yCoordinate2 < height);

            // 座標が画像範囲外の場合の画素値を返す。
            bool useAll = existingPoints[0] && existingPoints[1] && existingPoints[2] && existingPoints[3];
            if (!useAll && !(existingPoints[0] || existingPoints[1] || existingPoints[2] || existingPoints[3]))
            {
                return outRangeValue;
            }

            // Corner values are read into doubles so the weighted mean is computed without integer
            // truncation before the final rounding.
            double[] y1 = new double[4];
            if (existingPoints[0])
            {
                y1[0] = image[yCoordinate1, xCoordinate1];
            }
            else if (existingPoints[1])
            {
                y1[0] = image[yCoordinate1, xCoordinate2];
            }
            else if (existingPoints[2])
            {
                y1[0] = image[yCoordinate2, xCoordinate1];
            }
            else if (existingPoints[3])
            {
                y1[0] = image[yCoordinate2, xCoordinate2];
            }
            if (existingPoints[1])
            {
                y1[1] = image[yCoordinate1, xCoordinate2];
            }
            else if (existingPoints[0])
            {
                y1[1] = image[yCoordinate1, xCoordinate1];
            }
            else if (existingPoints[3])
            {
                y1[1] = image[yCoordinate2, xCoordinate2];
            }
            else if (existingPoints[2])
            {
                y1[1] = image[yCoordinate2, xCoordinate1];
            }
            if (existingPoints[2])
            {
                y1[2] = image[yCoordinate2, xCoordinate1];
            }
            else if (existingPoints[3])
            {
                y1[2] = image[yCoordinate2, xCoordinate2];
            }
            else if (existingPoints[0])
            {
                y1[2] = image[yCoordinate1, xCoordinate1];
            }
            else if (existingPoints[1])
            {
                y1[2] = image[yCoordinate1, xCoordinate2];
            }
            if (existingPoints[3])
            {
                y1[3] = image[yCoordinate2, xCoordinate2];
            }
            else if (existingPoints[2])
            {
                y1[3] = image[yCoordinate2, xCoordinate1];
            }
            else if (existingPoints[1])
            {
                y1[3] = image[yCoordinate1, xCoordinate2];
            }
            else if (existingPoints[0])
            {
                y1[3] = image[yCoordinate1, xCoordinate1];
            }

            double distanceX = xCoordinate2 - x;
            double distanceY = yCoordinate2 - y;
            double y2 = distanceX * y1[0] + (1.0 - distanceX) * y1[1];
            double y3 = distanceX * y1[2] + (1.0 - distanceX) * y1[3];
            double value = y2 * distanceY + y3 * (1.0 - distanceY);

            // Rounds half away from zero: 2.5 becomes 3 and -2.5 becomes (int)(-3.0) = -3, whereas
            // a plain cast would give 2 and -2.
            int result = (0 <= value) ? (int)(value + 0.5) : (int)(value - 0.5);

            return result;
        }

        #endregion

        /// <summary>
        /// Pointer form of the int nearest-neighbor sampler. pointer addresses pixel (0, 0) of a
        /// row-major buffer with exactly width ints per row, and the caller must keep that buffer
        /// fixed and at least width * height long while this runs.
        /// </summary>
        public unsafe static int NearestNeighbor(int* pointer, int width, int height, double x, double y, int outRangeValue)
        {
            // 近傍ピクセル番号
            int xCoordinate = (int)(x + 0.5);
            int yCoordinate = (int)(y + 0.5);
            // width and height come from the caller, not from the buffer, so these bounds are the
            // only limit on the read; the passed values must match the buffer's real size.
            if (xCoordinate < 0 || yCoordinate < 0 || xCoordinate >= width || yCoordinate >= height)
            {
                return outRangeValue;
            }

            // Row y starts width elements after row y - 1; for width 640, pixel x 10, y 2 is
            // element 1290.
            int pixelPointer = width * yCoordinate + xCoordinate;
            return pointer[pixelPointer];
        }

        /// <summary>
        /// Bilinear sampling over the same int buffer layout as the pointer NearestNeighbor; its
        /// indices, corner fallbacks, weights and rounding match the int[,] overload.
        /// </summary>
        public unsafe static int Bilinear(int* pointer, int width, int height, double x, double y, int outRangeValue)
        {
            // 近傍ピクセル番号
            int xCoordinate1;
            int xCoordinate2;
            if (0 <= x)
            {
                xCoordinate1 = (int)x;
                xCoordinate2 = xCoordinate1 + 1;
            }
            else
            {
                xCoordinate2 = (int)x;
                xCoordinate1 = xCoordinate2 - 1;
            }
            int yCoordinate1;
            int yCoordinate2;
            if (0 <= y)
            {
                yCoordinate1 = (int)y;
                yCoordinate2 = yCoordinate1 + 1;
            }
            else
            {
                yCoordinate2 = (int)y;
                yCoordinate1 = yCoordinate2 - 1;
            }

            // 対象の画素が画像内にあるか調べる。
            bool[] existingPoints = new bool[]{
                (0 <= xCoordinate1 && xCoordinate1 < width && 0 <= yCoordinate1 && yCoordinate1 < height),
                (0 <= xCoordinate2 && xCoordinate2 < width && 0 <= yCoordinate1 && yCoordinate1 < height), 
                (0 <= xCoordinate1 && xCoordinate1 < width && 0 <= yCoordinate2 && yCoordinate2 < height),
                (0 <= xCoordinate2 && xCoordinate2 < width && 0 <= yCoordinate2 && yCoordinate2 < height)};

            // 座標が画像範囲外の場合の画素値を返す。
            bool useAll = existingPoints[0] && existingPoints[1] && existingPoints[2] && existingPoints[3];
            if (!useAll && !(existingPoints[0] || existingPoints[1] || existingPoints[2] || existingPoints[3]))
            {
                return outRangeValue;
            }

            // 画素ポインタを求める。
            double[] y1 = new double[4];
            // Each offset is computed only after its corner has passed the bounds check, so only
            // offsets from 0 to width * height - 1 are dereferenced.
            if (existingPoints[0])
            {
                int yCoordinate1Pointer_xCoordinate1Pointer = width * yCoordinate1 + xCoordinate1;
                y1[0] = pointer[yCoordinate1Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[1])
            {
                int yCoordinate1Pointer_xCoordinate2Pointer = width * yCoordinate1 + xCoordinate2;
                y1[0] = pointer[yCoordinate1Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[2])
            {
                int yCoordinate2Pointer_xCoordinate1Pointer = width * yCoordinate2 + xCoordinate1;
                y1[0] = pointer[yCoordinate2Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[3])
            {
                int yCoordinate2Pointer_xCoordinate2Pointer = width * yCoordinate2 + xCoordinate2;
                y1[0] = pointer[yCoordinate2Pointer_xCoordinate2Pointer];
            }
            if (existingPoints[1])
            {
                int yCoordinate1Pointer_xCoordinate2Pointer = width * yCoordinate1 + xCoordinate2;
                y1[1] = pointer[yCoordinate1Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[0])
            {
                int yCoordinate1Pointer_xCoordinate1Pointer = width * yCoordinate1 + xCoordinate1;
                y1[1] = pointer[yCoordinate1Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[3])
            {
                int yCoordinate2Pointer_xCoordinate2Pointer = width * yCoordinate2 + xCoordinate2;
                y1[1] = pointer[yCoordinate2Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[2])
            {
                int yCoordinate2Pointer_xCoordinate1Pointer = width * yCoordinate2 + xCoordinate1;
                y1[1] = pointer[yCoordinate2Pointer_xCoordinate1Pointer];
            }
            if (existingPoints[2])
            {
                int yCoordinate2Pointer_xCoordinate1Pointer = width * yCoordinate2 + xCoordinate1;
                y1[2] = pointer[yCoordinate2Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[3])
            {
                int yCoordinate2Pointer_xCoordinate2Pointer = width * yCoordinate2 + xCoordinate2;
                y1[2] = pointer[yCoordinate2Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[0])
            {
                int yCoordinate1Pointer_xCoordinate1Pointer = width * yCoordinate1 + xCoordinate1;
                y1[2] = pointer[yCoordinate1Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[1])
            {
                int yCoordinate1Pointer_xCoordinate2Pointer = width * yCoordinate1 + xCoordinate2;
                y1[2] = pointer[yCoordinate1Pointer_xCoordinate2Pointer];
            }
            // Slot 3 tries its row partner 2 before 1 and 0, mirroring slot 0's order, so a
            // missing corner borrows from its own row first.
            if (existingPoints[3])
            {
                int yCoordinate2Pointer_xCoordinate2Pointer = width * yCoordinate2 + xCoordinate2;
                y1[3] = pointer[yCoordinate2Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[2])
            {
                int yCoordinate2Pointer_xCoordinate1Pointer = width * yCoordinate2 + xCoordinate1;
                y1[3] = pointer[yCoordinate2Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[1])
            {
                int yCoordinate1Pointer_xCoordinate2Pointer = width * yCoordinate1 + xCoordinate2;
                y1[3] = pointer[yCoordinate1Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[0])
            {
                int yCoordinate1Pointer_xCoordinate1Pointer = width * yCoordinate1 + xCoordinate1;
                y1[3] = pointer[yCoordinate1Pointer_xCoordinate1Pointer];
            }

            // Weights are the same as in the double[,] overload. For example, on an exact row y,
            // with pixel values 100 at x1 and 101 at x2 and x = x1 + 0.5, the mean is 100.5, which
            // rounds to 101.
            double distanceX = xCoordinate2 - x;
            double distanceY = yCoordinate2 - y;
            double y2 = distanceX * y1[0] + (1.0 - distanceX) * y1[1];
            double y3 = distanceX * y1[2] + (1.0 - distanceX) * y1[3];
            double value = y2 * distanceY + y3 * (1.0 - distanceY);

            int result = (0 <= value) ? (int)(value + 0.5) : (int)(value - 0.5);

            return result;
        }

        /// <summary>
        /// ushort version of the pointer bilinear sampler, for buffers of 16-bit pixels laid out
        /// with width values per row; it differs from the int pointer version only in the element
        /// type and the return cast.
        /// </summary>
        public unsafe static ushort Bilinear(ushort* pointer, int width, int height, double x, double y, ushort outRangeValue)
        {
            // 近傍ピクセル番号
            int xCoordinate1;
            int xCoordinate2;
            if (0 <= x)
            {
                xCoordinate1 = (int)x;
                xCoordinate2 = xCoordinate1 + 1;
            }
            else
            {
                xCoordinate2 = (int)x;
                xCoordinate1 = xCoordinate2 - 1;
            }
            int yCoordinate1;
            int yCoordinate2;
            // For y = -0.5 this gives yCoordinate2 = 0 and yCoordinate1 = -1, so only the row 0
            // corners can be inside, and through the fallbacks below the result comes from row 0
            // alone.
            if (0 <= y)
            {
                yCoordinate1 = (int)y;
                yCoordinate2 = yCoordinate1 + 1;
            }
            else
            {
                yCoordinate2 = (int)y;
                yCoordinate1 = yCoordinate2 - 1;
            }

            // 対象の画素が画像内にあるか調べる。
            bool[] existingPoints = new bool[]{
                (0 <= xCoordinate1 && xCoordinate1 < width && 0 <= yCoordinate1 && yCoordinate1 < height),
                (0 <= xCoordinate2 && xCoordinate2 < width && 0 <= yCoordinate1 && yCoordinate1 < height), 
                (0 <= xCoordinate1 && xCoordinate1 < width && 0 <= yCoordinate2 && yCoordinate2 < height),
                (0 <= xCoordinate2 && xCoordinate2 < width && 0 <= yCoordinate2 && yCoordinate2 < height)};

            // 座標が画像範囲外の場合の画素値を返す。
            bool useAll = existingPoints[0] && existingPoints[1] && existingPoints[2] && existingPoints[3];
            // Same rule as the other overloads: outRangeValue comes back only when all four
            // corners are outside, so x = -0.5 still samples column 0.
            if (!useAll && !(existingPoints[0] || existingPoints[1] || existingPoints[2] || existingPoints[3]))
            {
                return outRangeValue;
            }

            // 画素ポインタを求める。
            double[] y1 = new double[4];
            if (existingPoints[0])
            {
                int yCoordinate1Pointer_xCoordinate1Pointer = width * yCoordinate1 + xCoordinate1;
                y1[0] = pointer[yCoordinate1Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[1])
            {
                int yCoordinate1Pointer_xCoordinate2Pointer = width * yCoordinate1 + xCoordinate2;
                y1[0] = pointer[yCoordinate1Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[2])
            {
                int yCoordinate2Pointer_xCoordinate1Pointer = width * yCoordinate2 + xCoordinate1;
                y1[0] = pointer[yCoordinate2Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[3])
            {
                int yCoordinate2Pointer_xCoordinate2Pointer = width * yCoordinate2 + xCoordinate2;
                y1[0] = pointer[yCoordinate2Pointer_xCoordinate2Pointer];
            }
            if (existingPoints[1])
            {
                int yCoordinate1Pointer_xCoordinate2Pointer = width * yCoordinate1 + xCoordinate2;
                y1[1] = pointer[yCoordinate1Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[0])
            {
                int yCoordinate1Pointer_xCoordinate1Pointer = width * yCoordinate1 + xCoordinate1;
                y1[1] = pointer[yCoordinate1Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[3])
            {
                int yCoordinate2Pointer_xCoordinate2Pointer = width * yCoordinate2 + xCoordinate2;
                y1[1] = pointer[yCoordinate2Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[2])
            {
                int yCoordinate2Pointer_xCoordinate1Pointer = width * yCoordinate2 + xCoordinate1;
                y1[1] = pointer[yCoordinate2Pointer_xCoordinate1Pointer];
            }
            if (existingPoints[2])
            {
                int yCoordinate2Pointer_xCoordinate1Pointer = width * yCoordinate2 + xCoordinate1;
                y1[2] = pointer[yCoordinate2Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[3])
            {
                int yCoordinate2Pointer_xCoordinate2Pointer = width * yCoordinate2 + xCoordinate2;
                y1[2] = pointer[yCoordinate2Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[0])
            {
                int yCoordinate1Pointer_xCoordinate1Pointer = width * yCoordinate1 + xCoordinate1;
                y1[2] = pointer[yCoordinate1Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[1])
            {
                int yCoordinate1Pointer_xCoordinate2Pointer = width * yCoordinate1 + xCoordinate2;
                y1[2] = pointer[yCoordinate1Pointer_xCoordinate2Pointer];
            }
            if (existingPoints[3])
            {
                int yCoordinate2Pointer_xCoordinate2Pointer = width * yCoordinate2 + xCoordinate2;
                y1[3] = pointer[yCoordinate2Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[2])
            {
                int yCoordinate2Pointer_xCoordinate1Pointer = width * yCoordinate2 + xCoordinate1;
                y1[3] = pointer[yCoordinate2Pointer_xCoordinate1Pointer];
            }
            else if (existingPoints[1])
            {
                int yCoordinate1Pointer_xCoordinate2Pointer = width * yCoordinate1 + xCoordinate2;
                y1[3] = pointer[yCoordinate1Pointer_xCoordinate2Pointer];
            }
            else if (existingPoints[0])
            {
                int yCoordinate1Pointer_xCoordinate1Pointer = width * yCoordinate1 + xCoordinate1;
                y1[3] = pointer[yCoordinate1Pointer_xCoordinate1Pointer];
            }

            // The weights all lie between 0 and 1 and sum to 1, so value stays between the
            // smallest and largest corner sample, and therefore within 0 to 65535. Adding 0.5 and
            // casting then rounds to the nearest ushort; for example, 1023.5 gives 1024.
            double distanceX = xCoordinate2 - x;
            double distanceY = yCoordinate2 - y;
            double y2 = distanceX * y1[0] + (1.0 - distanceX) * y1[1];
            double y3 = distanceX * y1[2] + (1.0 - distanceX) * y1[3];
            double value = y2 * distanceY + y3 * (1.0 - distanceY);

            ushort result = (0 <= value) ? (ushort)(value + 0.5) : (ushort)(value - 0.5);

            return result;
        }

        #endregion
    }
}
