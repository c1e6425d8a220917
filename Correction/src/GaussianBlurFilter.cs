/*
 * Applies a separable Gaussian blur to a grayscale image, either in place on a row-major float[]
 * or as a new double[,] copied through a float buffer. blurFloat runs one pass along rows and then
 * one along columns through blur1Direction, which splits the lines between threads that write
 * disjoint lines of the shared pixel array. For small sigma each line is copied to a cache and
 * convolved directly with a kernel from makeGaussianKernel; for sigma above 8.5 the line is shrunk
 * with a quadratic B-spline kernel, blurred at the reduced scale and enlarged again with a cubic
 * B-spline kernel. convolveLine replicates the edge values beyond each end of a line.
 */
using System;
using System.Linq;
using System.Threading;

namespace Correction
{
    /// <summary>
    /// ガウシアンフィルタ
    /// </summary>
    public class GaussianBlurFilter
    {
        /// <summary>
        /// gauss フィルタによるコンボリューション(暈し処理)を行う。
        /// フィルタの精度を0.0002 で固定する。
        /// </summary>
        /// <param name="image">元画像</param>
        /// <param name="sigma">ぼかし処理を適用する範囲</param>
        public static void Exec(ref float[] image, int width, int height, double sigma)
        {
            //特に指定がない場合
            //command line などから利用される場合のみ
            double DEFAULT_ACCURACY = 0.0002;
            // Accuracy 0.0002 sets where the kernel is cut off; makeGaussianKernel turns it into a
            // radius.
            Exec(ref image, width, height, sigma, DEFAULT_ACCURACY);
        }

        /// <summary>
        /// gauss フィルタによるコンボリューション(暈し処理)を行う。
        /// </summary>
        /// <param name="image">元画像</param>
        /// <param name="sigma">ぼかし処理を適用する範囲</param>
        /// <param name="accuracy">フィルタの精度。0.0 から 1.0 の値とし、 値が大きくなるほど精度が高くなる。</param>
        public static void Exec(ref float[] image, int width, int height, double sigma, double accuracy)
        {
            // The same sigma is used for both axes; a sigma of zero or less makes blurFloat skip
            // both passes and leaves image unchanged.
            int n_passes = ((sigma > 0.0) ? 2 : 1);
            blurFloat(ref image, width, height, sigma, sigma, accuracy, n_passes);
        }

        /// <summary>
        /// gauss フィルタによるコンボリューション(暈し処理)を行う。    
        /// </summary>
        /// <param name="dSource">（２次元配列）元画像</param>
        /// <param name="dSigma">ぼかし処理を適用する範囲</param>
        /// <returns>結果画像</returns>
        public static double[,] Exec(double[,] image, double sigma)
        {
            //特に指定がない場合
            //command line などから利用される場合のみ
            double DEFAULT_ACCURACY = 0.0002;
            return Exec(image, sigma, DEFAULT_ACCURACY);
        }

        /// <summary>
        /// gauss フィルタによるコンボリューション(暈し処理)を行う。    
        /// </summary>
        /// <param name="dSource">（２次元配列）元画像</param>
        /// <param name="dSigma">ぼかし処理を適用する範囲</param>
        /// <param name="dAccuracy">精度。0.0002 指定が標準とする。</param>
        /// <returns>結果画像</returns>
        public static double[,] Exec(double[,] image, double sigma, double accuracy)
        {
            // The input array is not modified; a new array of the same shape is returned.
            return blurGaussian(image, sigma, sigma, accuracy);
        }

        /// <summary>
        /// Bluer 用の float 型ガウシアンフィルタ
        /// </summary>
        /// <param name="source">元画像</param>
        /// <param name="sigmaX">処理範囲X</param>
        /// <param name="sigmaY">処理範囲Y</param>
        /// <param name="accuracy">処理の精度</param>
        /// <returns>コンボリューション後のfloat 型画像</returns>
        private static double[,] blurGaussian(double[,] image, double sigmaX, double sigmaY, double accuracy)
        {
            int n_passes = (sigmaX > 0.0 && sigmaY > 0.0 ? 2 : 1);

            // Dimension 0 is rows (height) and dimension 1 is columns (width), matching image[y,
            // x].
            int width = image.GetLength(1);
            int height = image.GetLength(0);

            //double[,] → float[] に
            float[] image_f = new float[width * height];
            // Flattens row-major: pixel (x, y) goes to y * width + x, the layout blurFloat and
            // blur1Direction expect.
            for (int y = 0, pos = 0; y < height; y++, pos += width)
            {
                for (int x = 0; x < width; x++)
                {
                    image_f[pos + x] = (float)image[y, x];
                }
            }

            blurFloat(ref image_f, width, height, sigmaX, sigmaY, accuracy, n_passes);

            //float[] → double[,] に
            double[,] result = new double[height, width];
            for (int y = 0, pos = 0; y < height; y++, pos += width)
            {
                for (int x = 0; x < width; x++)
                {
                    // Values pass through float, so the result carries float precision even though
                    // it is stored as double.
                    result[y, x] = image_f[pos + x];
                }
            }

            return result;
        }


        /// <summary>
        /// float 型のガウシアンフィルタの中心部分
        /// </summary>
        /// <param name="pixels">元画像</param>
        /// <param name="width">pixel の幅</param>
        /// <param name="height">pixe の高さl</param>
        /// <param name="sigmaX">X軸に関するシグマ</param>
        /// <param name="sigmaY">Y軸に関するシグマ</param>
        /// <param name="accuracy">結果に対する精度</param>
        /// <param name="nPasses">計算回数</param>
        private static void blurFloat(ref float[] pixels, int width, int height, double sigmaX, double sigmaY, double accuracy, int nPasses)
        {
            // Rows are blurred first, then columns, both writing back into pixels, so the column
            // pass reads the output of the row pass; a sigma of zero or less skips that axis.
            if (sigmaX > 0.0)
                blur1Direction(pixels, width, height, sigmaX, accuracy, true, (int)Math.Ceiling(5.0 * sigmaY), nPasses);
            if (sigmaY > 0.0)
                blur1Direction(pixels, width, height, sigmaY, accuracy, false, 0, nPasses);
        }


        /// <summary>
        /// float型のガウシアンフィルタを作用させる。
        /// </summary>
        /// <param name="pixels">元のpixel データ</param>
        /// <param name="width">pixel の幅</param>
        /// <param name="height">pixel の高さ</param>
        /// <param name="sigma">範囲</param>
        /// <param name="accuracy">精度</param>
        /// <param name="xDirection">x軸方向に対してのフィルタ処理か</param>
        /// <param name="extraLines">追加する lline の数</param>
        /// <param name="nPasses">計算回数</param>
        private static void blur1Direction(float[] pixels, int width, int height, double sigma, double accuracy, bool xDirection, int extraLines, int nPasses)
        {
            //処理範囲の指定
            int lineFrom, lineTo;
            int DOWNSCALE_PASSES = 2;
            double DOWNSCALE_MINSIGMA = 4.0;

            //処理方向に応じて行数、計算範囲、１つずつの処理ピクセル位置のインクリメント値が変わる
            int length = (xDirection ? width : height);
            int pointInc = (xDirection ? 1 : width);
            int lineInc = (xDirection ? width : 1);

            // With extraLines zero or positive, the clamps below always give lineFrom 0 and lineTo
            // equal to the number of lines, so every row (x pass) or column (y pass) is processed.
            int extendedLineFrom = 0 - extraLines;
            if (extendedLineFrom < 0)
            {
                lineFrom = 0;
            }
            else
            {
                lineFrom = extendedLineFrom;
            }

            int extendedLineTo = (xDirection ? height : width) + extraLines;
            if (extendedLineTo > (xDirection ? height : width))
            {
                lineTo = (xDirection ? height : width);
            }
            else
            {
                lineTo = extendedLineTo;
            }

            int writeFrom = (xDirection ? 0 : 0);
            // Each whole line is written, from position 0 up to length.
            int writeTo = (xDirection ? width : height);

            //別スレッドを使って処理
            int nThreads = GetThreads();
            // No more threads than lines; an image with no lines gives zero threads and the method
            // returns without work.
            nThreads = Math.Min(nThreads, lineTo - lineFrom);
            Thread[] threads = new Thread[nThreads];
            // Downscaling starts above sigma 8.5. For sigma 20, reduceBy = floor(20 / 4) = 5 and
            // scaledSigma = sqrt(400 / 25 − 1/3 − 1/4) ≈ 3.93; the two subtracted terms are the
            // variances of the cubic up-sampling and quadratic down-sampling B-spline kernels, so
            // the three steps together come to sigma.
            bool doDownscaling = sigma > 2.0 * DOWNSCALE_MINSIGMA + 0.5;
            // Capped at the line length so a short line is never reduced below one sample.
            int reduceBy = doDownscaling ? Math.Min((int)Math.Floor(sigma / DOWNSCALE_MINSIGMA), length) : 1;
            double scaledSigma = doDownscaling ? Math.Sqrt(sigma * sigma / (reduceBy * reduceBy) - 1.0 / 3.0 - 1.0 / 4.0) : sigma;
            // Reduced length plus three padding samples at each end: 1000 pixels with reduceBy 5
            // give 200 + 6 = 206; it is passed to makeGaussianKernel as the radius limit.
            int maxLength = doDownscaling ? (length + reduceBy - 1) / reduceBy + 2 * ((DOWNSCALE_PASSES) + 1) : length;
            //フィルタカーネルを求める
            float[,] gaussKernel = makeGaussianKernel(scaledSigma, accuracy, maxLength);
            int gaussKernelRadius = gaussKernel.GetLength(0) * reduceBy;
            // With writeFrom 0 and writeTo equal to length, these clamps make readFrom 0 and
            // readTo length, so each full line is read.
            int readFrom = writeFrom - gaussKernelRadius < 0 ? 0 : writeFrom - gaussKernelRadius;
            int readTo = writeTo + gaussKernelRadius > length ? length : writeTo + gaussKernelRadius;
            // Equals maxLength here; without downscaling it is just the line length, which is the
            // size of each per-thread cache.
            int newLength = doDownscaling ? (readTo - readFrom + reduceBy - 1) / reduceBy + 2 * ((DOWNSCALE_PASSES) + 1) : length;
            // Full-resolution position of reduced sample 0, three reduced steps before the line
            // start; with reduceBy 5 it is −15, so reduced sample 3 sits on pixel 0.
            int unscaled0 = readFrom - (DOWNSCALE_PASSES + 1) * reduceBy;
            float[] downscaleKernel = doDownscaling ? makeDownscaleKernel(reduceBy) : null;
            float[] upscaleKernel = doDownscaling ? makeUpscaleKernel(reduceBy) : null;

            for (int thread = 0; thread < nThreads; thread++)
            {
                // A for loop shares one variable across iterations, so the lambda needs its own
                // copy of the thread index.
                int thread2 = thread;
                // Each thread gets private buffers because the threads run at the same time; a
                // thread reuses them line after line.
                float[] cache1 = new float[newLength];
                float[] cache2 = doDownscaling ? new float[newLength] : null;
                // Thread k handles lines k, k + nThreads, k + 2·nThreads and so on; with
                // GetThreads returning 2, one thread takes the even lines and the other the odd
                // ones, and no two threads write the same pixel.
                threads[thread] = new Thread(() =>
                {
                    //pixel0 は、行数の増加に伴って nTreads ごと増加してゆく
                    for (int pixel0 = (lineFrom + thread2) * lineInc, line = lineFrom + thread2; line < lineTo; line += nThreads, pixel0 += nThreads * lineInc)
                    {
                        //畳み込み
                        if (doDownscaling)
                        {
                            // Shrink the line into cache1, blur the reduced line into cache2 (its
                            // first and last entries are not written), then enlarge it back into
                            // pixels.
                            downscaleLine(pixels, cache1, downscaleKernel, reduceBy, pixel0, unscaled0, length, pointInc, newLength);
                            convolveLine(cache1, cache2, gaussKernel, 0, newLength, 1, newLength - 1, 0, 1);
                            upscaleLine(cache2, pixels, upscaleKernel, reduceBy, pixel0, unscaled0, writeFrom, writeTo, pointInc);
                        }
                        else
                        {
                            // The line is copied first because convolveLine writes into pixels
                            // along this same line, and later outputs still need the original
                            // neighbours.
                            for (int point = pixel0 + readFrom * pointInc, value = readFrom; value < readTo; value++, point += pointInc)
                            {
                                cache1[value] = pixels[point];
                            }
                            convolveLine(cache1, pixels, gaussKernel, readFrom, readTo, writeFrom, writeTo, pixel0, pointInc);
                        }
                    }
                });
                threads[thread].Priority = Thread.CurrentThread.Priority; //give new thread same priority as current
                threads[thread].Start();
            } // for threads

            //スレッドの実行の完了をする
            try
            {
                //スレッドの実行を待機させる
                for (int i = 0; i < threads.Length; i++)
                {
                    if (threads[i] != null)
                    {
                        // Join blocks until every worker has finished, so the row pass is complete
                        // before the column pass starts and both are done before Exec returns.
                        threads[i].Join();
                    }
                }
            }
            catch
            {
                //スレッドを停止させる
                for (int i = 0; i < threads.Length; i++)
                {
                    if (threads[i] != null)
                    {
                        // On any exception while waiting, each worker is sent Interrupt and then
                        // joined again.
                        threads[i].Interrupt();
                    }
                }
                //スレッドの停止を待機させる
                try
                {
                    for (int i = 0; i < threads.Length; i++)
                    {
                        if (threads[i] != null)
                        {
                            threads[i].Join();
                        }
                    }
                }
                catch
                {
                    //スレッドの停止まで待機が完了しないまま例外が投げられたらやり直さずにそのまま放置する
                }
                // The exception is not rethrown; instead the calling thread's interrupt is set, so
                // its next blocking wait throws ThreadInterruptedException, and pixels may be left
                // partly blurred.
                Thread.CurrentThread.Interrupt();
            }

        }

        /// <summary>
        /// 行列形式の指定の大きさのkernelを作成する
        /// </summary>
        /// <param name="sigma">処理範囲</param>
        /// <param name="accuracy">処理の精度</param>
        /// <param name="maxRadius">ダウンサンプル用の最大ピクセル数</param>
        /// <returns>元データと、畳み込み後の２行からなるkernel行列</returns>
        private static float[,] makeGaussianKernel(double sigma, double accuracy, int maxRadius)
        {
            int SMALL_RADIUS = 50;
            // Radius where exp(−x²/2σ²) falls to accuracy, plus one. For sigma 2 and accuracy
            // 0.0002, sqrt(−2 ln 0.0002) ≈ 4.13, times 2 gives 8.25, ceiling 9, so radius 10.
            int radius = (int)Math.Ceiling(sigma * Math.Sqrt(-2.0 * Math.Log(accuracy))) + 1;

            //小さいサイズの場合は不連続を防ぐために大きいサイズにする
            if (maxRadius < SMALL_RADIUS)
            {
                // The cap on radius is therefore never below 50.
                maxRadius = SMALL_RADIUS;
            }

            if (radius > maxRadius)
            {
                radius = maxRadius;
            }
            // Row 0 holds one side of the symmetric weights, index 0 being the center; row 1
            // holds, for each index, the sum of all weights beyond it on that side.
            float[,] kernel = new float[2, radius];
            int i;

            for (i = 0; i < radius; i++)
            {
                kernel[0, i] = (float)Math.Exp(-0.5 * (double)i * i / sigma / sigma);
            }
            // When the kernel was not capped, its tail is replaced by a parabola (radius − j)²·sm²
            // that reaches zero at radius. sm is found by walking inward from the edge toward
            // radius / 2 while sqrt(weight) / (radius − i) keeps falling, and the parabola starts
            // two steps past where the walk stopped.
            if (radius < maxRadius && radius > 3)
            {
                double sm = double.MaxValue;
                i = radius;
                while (i > radius / 2)
                {
                    i--;
                    double sm2 = Math.Sqrt(kernel[0, i]) / (radius - i);
                    if (sm2 < sm)
                    {
                        sm = sm2;
                    }
                    else
                    {
                        break;
                    }
                }
                for (int j = i + 2; j < radius; j++)
                {
                    kernel[0, j] = (float)((radius - j) * (radius - j) * sm * sm);
                }
            }
            double scale;
            // An uncapped kernel is divided by its discrete total, the center plus twice each side
            // weight, so it sums to 1; a capped one is divided by the continuous total σ·sqrt(2π)
            // instead.
            if (radius < maxRadius)
            {
                scale = kernel[0, 0];
                for (i = 1; i < radius; i++)
                {
                    scale += 2f * kernel[0, i];
                }
            }
            else
            {
                scale = sigma * Math.Sqrt(2 * Math.PI);
            }

            //フィルタ計算用の差を保存しておく領域の作成
            double diff = 0.5 + 0.5 * kernel[0, 0] / scale;
            for (int direct = 0; direct < radius; direct++)
            {
                double temp = kernel[0, direct] / scale;
                kernel[0, direct] = (float)temp;
                diff -= temp;
                kernel[1, direct] = (float)diff;
            }
            return kernel;
        }

        /// <summary>
        /// kernel配列を作成する
        /// </summary>
        /// <param name="unitLength">進む数</param>
        /// <returns>フィルタ計算用のkernel</returns>
        private static float[] makeUpscaleKernel(int unitLength)
        {
            // Samples the cubic B-spline at steps of 1/unitLength over (−2, 2), centered at index
            // 2·unitLength, with kernel[0] holding its zero value at the far end. With unitLength
            // 5, kernel[10] = 2/3 and kernel[5] = kernel[15] = 1/6; upscaleLine reads four taps
            // unitLength apart.
            float[] kernel = new float[4 * unitLength];
            int center = 2 * unitLength;
            kernel[0] = 0.0f;
            for (int i = 0; i < unitLength; i++)
            {
                double x = (double)i / (double)unitLength;
                float value = (float)((2.0 / 3) - x * x * (1.0 - 0.5 * x));
                kernel[center + i] = value;
                kernel[center - i] = value;
            }

            for (int i = unitLength; i < 2 * unitLength; i++)
            {
                double x = (double)i / (double)unitLength;
                float value = (float)((2.0 - x) * (2.0 - x) * (2.0 - x) / 6.0);
                kernel[center + i] = value;
                kernel[center - i] = value;
            }
            return kernel;
        }

        /// <summary>
        /// kernel配列を作成する
        /// </summary>
        /// <param name="unitLength">進む数</param>
        /// <returns>フィルタ計算用のkernel</returns>
        private static float[] makeDownscaleKernel(int unitLength)
        {
            // Samples the quadratic B-spline (0.75 − x² near the center, 0.5·(x − 1.5)² further
            // out) over 3·unitLength entries, each divided by unitLength so the weights sum to
            // about 1. With unitLength 5 the center is index 7 and the outer loop reaches indices
            // 0 and 14.
            int center = unitLength * 3 / 2;
            float[] kernel = new float[3 * unitLength];

            for (int i = 0; i <= unitLength / 2; i++)
            {
                double x = (double)i / (double)unitLength;
                float value = (float)((0.75 - x * x) / unitLength);
                kernel[center - i] = value;
                kernel[center + i] = value;
            }

            for (int i = unitLength / 2 + 1; i < (unitLength * 3 + 1) / 2; i++)
            {
                double x = (double)i / (double)unitLength;
                float value = (float)((0.125 + 0.5 * (x - 1.0) * (x - 2.0)) / unitLength);
                kernel[center - i] = value;
                kernel[center + i] = value;
            }
            return kernel;
        }

        /// <summary>
        /// Upscale を行う
        /// </summary>
        /// <param name="cache">元データ</param>
        /// <param name="pixels">計算結果</param>
        /// <param name="kernel">計算用kernel</param>
        /// <param name="reduceBy">小さく</param>
        /// <param name="pixel0">点の基準</param>
        /// <param name="unscaled0">スケールされていない値</param>
        /// <param name="writeFrom">結果を書き込む開始位置</param>
        /// <param name="writeTo">結果を書き込む終了位置</param>
        /// <param name="pointInc">進ませる数</param>
        private static void upscaleLine(float[] cache, float[] pixels, float[] kernel, int reduceBy, int pixel0, int unscaled0, int writeFrom, int writeTo, int pointInc)
        {
            for (int pixel = pixel0 + pointInc * writeFrom, unscaled = writeFrom; unscaled < writeTo; unscaled++, pixel += pointInc)
            {
                // scaled is the reduced index at or just above the pixel, rounding up, and
                // kernelOffset is the pixel's phase between reduced samples. With reduceBy 5 and
                // unscaled0 −15, pixel 0 gives scaled 3 and offset 0, so cache[1] to cache[4] get
                // weights 0, 1/6, 2/3 and 1/6.
                int scaled = (unscaled - unscaled0 + reduceBy - 1) / reduceBy;
                int kernelOffset = reduceBy - 1 - ((unscaled - unscaled0 + reduceBy - 1) % reduceBy);
                pixels[pixel] = cache[scaled - 2] * kernel[kernelOffset]
                                    + cache[scaled - 1] * kernel[kernelOffset + reduceBy]
                                    + cache[scaled] * kernel[kernelOffset + 2 * reduceBy]
                                    + cache[scaled + 1] * kernel[kernelOffset + 3 * reduceBy];
            }
        }

        /// <summary>
        /// downscale を行う
        /// </summary>
        /// <param name="pixels">元データ</param>
        /// <param name="cache">計算結果</param>
        /// <param name="kernel">計算用kernel</param>
        /// <param name="reduceBy">小さく</param>
        /// <param name="pixel0">点の基準</param>
        /// <param name="unscaled0">スケールされていない値</param>
        /// <param name="length">長さ</param>
        /// <param name="pointInc">進ませる数</param>
        /// <param name="newLength">新しい長さ</param>
        private static void downscaleLine(float[] pixels, float[] cache, float[] kernel, int reduceBy, int pixel0, int unscaled0, int length, int pointInc, int newLength)
        {

            // Walks the line in blocks of reduceBy pixels, starting half a kernel before
            // unscaled0; reads outside the line are clamped to its first or last pixel. Each block
            // feeds three neighbouring reduced samples through the three thirds of the kernel.
            for (int pixel = pixel0 + pointInc * (unscaled0 - reduceBy * 3 / 2), pixelMax = pixel0 + pointInc * (length - 1), scaled = -1; scaled <= newLength; scaled++)
            {
                float value1 = 0.0f, value2 = 0.0f, value3 = 0.0f;
                for (int i = 0; i < reduceBy; i++)
                {
                    float value = pixels[(pixel < pixel0 ? pixel0 : (pixel > pixelMax ? pixelMax : pixel))];
                    value1 += value * kernel[i + 2 * reduceBy];
                    value2 += value * kernel[i + reduceBy];
                    value3 += value * kernel[i];
                    pixel += pointInc;
                }
                if (scaled > 0) cache[scaled - 1] += value1;
                if (scaled >= 0 && scaled < newLength) cache[scaled] += value2;
                // The newest sample is assigned rather than added and then receives its other two
                // contributions from the next two blocks, so the cache needs no clearing between
                // lines.
                if (scaled + 1 < newLength) cache[scaled + 1] = value3;
            }
        }


        /// <summary>
        /// 実際にコンボリューション処理を行う
        /// </summary>
        /// <param name="input">入力</param>
        /// <param name="pixels">結果</param>
        /// <param name="kernel">ガウシアンフィルタkernel</param>
        /// <param name="readFrom">読み込み開始場所</param>
        /// <param name="readTo">読み込み終了場所</param>
        /// <param name="writeFrom">書き込み開始場所</param>
        /// <param name="writeTo">書き込み終了場所</param>
        /// <param name="point0">点の基準値</param>
        /// <param name="pointInc">進ませる数</param>
        private static void convolveLine(float[] input, float[] pixels,
            float[,] kernel, int readFrom, int readTo, int writeFrom, int writeTo,
            int point0, int pointInc)
        {

            // input is always a whole line (cache1 or cache2), so its length defines the line, and
            // leftValue and rightValue stand in for samples beyond either end.
            int length = input.Length;
            float leftValue = input[0];
            float rightValue = input[length - 1];
            int kernelCenter = 0, kernelSides = 1;
            float kernelCenterValue = kernel[kernelCenter, 0];
            int kernelRadius = kernel.GetLength(1);
            int radius = kernelRadius < length ? kernelRadius : length;
            int point = point0 + writeFrom * pointInc;
            int i = writeFrom;
            // Left edge: neighbours that would fall before index 0 are replaced by leftValue with
            // their summed weight kernel[1, i]; the right side is checked as well for lines
            // shorter than the kernel.
            for (; i < radius; i++, point += pointInc)
            {
                float sum = input[i] * kernelCenterValue;
                sum += kernel[kernelSides, i] * leftValue;
                if (i + kernelRadius > length) sum += kernel[kernelSides, length - i - 1] * rightValue;
                for (int j = 1; j < kernelRadius; j++)
                {
                    float neighbourSum = 0f;
                    if (i - j >= 0) neighbourSum += input[i - j];
                    if (i + j < length) neighbourSum += input[i + j];
                    sum += kernel[kernelCenter, j] * neighbourSum;
                }
                pixels[point] = sum;
            }

            // Middle: the full kernel fits inside the line, so no bounds checks are needed.
            radius = length - kernelRadius < writeTo ? length - kernelRadius : writeTo;
            for (; i < radius; i++, point += pointInc)
            {
                float sum = input[i] * kernelCenterValue;
                for (int j = 1; j < kernelRadius; j++)
                    sum += kernel[kernelCenter, j] * (input[i - j] + input[i + j]);
                pixels[point] = sum;
            }

            // Right edge, mirroring the left: neighbours missing past the end take rightValue.
            for (; i < writeTo; i++, point += pointInc)
            {
                float sum = input[i] * kernelCenterValue;
                if (i < kernelRadius) sum += kernel[kernelSides, i] * leftValue;
                if (i + kernelRadius >= length) sum += kernel[kernelSides, length - i - 1] * rightValue;
                for (int j = 1; j < kernelRadius; j++)
                {
                    float neighbourSum = 0f;
                    if (i - j >= 0) neighbourSum += input[i - j];
                    if (i + j < length) neighbourSum += input[i + j];
                    sum += kernel[kernelCenter, j] * neighbourSum;
                }
                pixels[point] = sum;
            }


        }

        /// <summary>
        /// スレッド数を取得する
        /// </summary>
        /// <returns>使用するスレッド数</returns>
        public static int GetThreads()
        {
            // Fixed at two threads whatever the processor count.
            return 2; //２つ
        }
    }
}
