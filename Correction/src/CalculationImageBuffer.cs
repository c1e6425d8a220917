/*
 * Holds a height-by-width grid of doubles, indexed [row, column], and updates it in place: element
 * by element with another grid of the same shape, by a single scalar, or by dark and shading
 * correction. Each grid method first checks for null and for a shape match, and returns false
 * without touching the buffer if either check fails. The fill, Maximum and correction loops hand
 * their row work to ThreadUtil.ParallelFor. The other methods run a plain loop on the calling
 * thread.
 */
using System;

namespace Correction
{
    public class CalculationImageBuffer : ImageData
    {
        public CalculationImageBuffer()
        {
        }

        // defValueで初期化されたバッファを作成する
        public CalculationImageBuffer(int width, int height, double defValue)
            : base(new double[height, width])
        {
            // Each call fills the rows from start up to but not including end, so ParallelFor over
            // Height rows covers the whole buffer.
            Action<int, int> action = (start, end) =>
            {
                for (int y = start; y < end; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        Pixels[y, x] = defValue;
                    }
                }
            };
            ThreadUtil.ParallelFor(Height, action);
        }

        // 結果が自身より大きい場合更新する
        public bool Maximum(double[,] target)
        {
            if (target == null) return false;
            // The first dimension of target is rows (Height) and the second is columns (Width), as
            // in the buffer, so a transposed grid is rejected with false.
            if (Height != target.GetLength(0) || Width != target.GetLength(1)) return false;
            Action<int, int> action = (start, end) =>
            {
                for (int H = start; H < end; H++)
                {
                    for (int W = 0; W < Width; W++)
                    {
                        // Only a strictly larger value replaces the pixel, so the buffer ends up
                        // holding the running maximum over every grid passed in.
                        if (target[H, W] > Pixels[H, W])
                            Pixels[H, W] = target[H, W];
                    }
                }
            };
            // The lambda writes only the rows of its own range, and no row is read by any other
            // range.
            ThreadUtil.ParallelFor(Height, action);
            return true;
        }

        // 結果が自身より小さい場合更新する
        public bool Minimum(double[,] target)
        {
            if (target == null) return false;
            if (Height != target.GetLength(0) || Width != target.GetLength(1)) return false;
            // Unlike Maximum, this runs serially over all rows.
            for (int H = 0; H < Height; H++)
            {
                for (int W = 0; W < Width; W++)
                {
                    if (target[H, W] < Pixels[H, W])
                        Pixels[H, W] = target[H, W];
                }
            }
            return true;
        }

        // 自身に足し合せる
        public bool Sum(double[,] target)
        {
            if (target == null) return false;
            if (Height != target.GetLength(0) || Width != target.GetLength(1)) return false;
            for (int H = 0; H < Height; H++)
            {
                for (int W = 0; W < Width; W++)
                {
                    // After the shape check, every pixel gets its matching target value added.
                    Pixels[H, W] += target[H, W];
                }
            }
            return true;
        }

        // 自身から引く
        public bool Sub(double[,] target)
        {
            if (target == null) return false;
            if (Height != target.GetLength(0) || Width != target.GetLength(1)) return false;
            for (int H = 0; H < Height; H++)
            {
                for (int W = 0; W < Width; W++)
                {
                    Pixels[H, W] -= target[H, W];
                }
            }
            return true;
        }

        // 自身とかける
        public bool Mult(double[,] target)
        {
            if (target == null) return false;
            if (Height != target.GetLength(0) || Width != target.GetLength(1)) return false;
            for (int H = 0; H < Height; H++)
            {
                for (int W = 0; W < Width; W++)
                {
                    Pixels[H, W] *= target[H, W];
                }
            }
            return true;
        }

        // 自身を割る
        public bool Div(double[,] target)
        {
            if (target == null) return false;
            if (Height != target.GetLength(0) || Width != target.GetLength(1)) return false;
            for (int H = 0; H < Height; H++)
            {
                for (int W = 0; W < Width; W++)
                {
                    // Each pixel is divided by the element at the same position in target.
                    Pixels[H, W] /= target[H, W];
                }
            }
            return true;
        }

        // 右辺値を足す
        public bool AddAllPixels(double value)
        {
            // No shape check applies because the one value goes to every pixel, so this always
            // returns true.
            for (int H = 0; H < Height; H++)
            {
                for (int W = 0; W < Width; W++)
                {
                    Pixels[H, W] += value;
                }
            }
            return true;
        }

        // 右辺値を引く
        public bool DiffAllPixels(double value)
        {
            for (int H = 0; H < Height; H++)
            {
                for (int W = 0; W < Width; W++)
                {
                    Pixels[H, W] -= value;
                }
            }
            return true;
        }

        // 右辺値を掛ける
        public bool MultAllPixels(double value)
        {
            for (int H = 0; H < Height; H++)
            {
                for (int W = 0; W < Width; W++)
                {
                    Pixels[H, W] *= value;
                }
            }
            return true;
        }

        // 右辺値で割る
        public bool DivideAllPixels(double value)
        {
            // A zero divisor returns false and leaves every pixel as it was. Any other value,
            // negative included, divides each pixel.
            if (value == 0)
                return false;
            for (int H = 0; H < Height; H++)
            {
                for (int W = 0; W < Width; W++)
                {
                    Pixels[H, W] /= value;
                }
            }
            return true;
        }

        // 暗時補正、シェーディング補正を行う
        public bool CorrectDarkAndShading(double[,] dark, double[,] shading, int shadingDivValue)
        {
            if (dark == null || shading == null) return false;
            // All three grids must share the same rows and columns. Otherwise nothing is corrected
            // and the method returns false.
            if (Height != dark.GetLength(0) || Width != dark.GetLength(1) || Height != shading.GetLength(0) || Width != shading.GetLength(1)) return false;
            Action<int, int> action = (start, end) =>
            {
                for (int H = start; H < end; H++)
                {
                    for (int W = 0; W < Width; W++)
                    {
                        // The dark level is subtracted before the shading division, so the offset
                        // is removed before the gain is applied.
                        double value = Pixels[H, W] - dark[H, W];
                        // The shading value is scaled by shadingDivValue to give a per-pixel gain.
                        // A zero divisor gives a gain of 0.
                        double shd = shadingDivValue == 0 ? 0 : shading[H, W] / shadingDivValue;
                        // A zero gain sets the pixel to 0 instead of dividing. For example, pixel
                        // 120, dark 20, shading 200 and divisor 100 give a gain of 2 and a result
                        // of 50.
                        Pixels[H, W] = shd == 0 ? 0 : value / shd;
                    }
                }
            };
            ThreadUtil.ParallelFor(Height, action);
            return true;
        }
    }
}
