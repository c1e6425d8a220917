/*
 * Tile-level helpers for AllInFocusCreator: counting tiles, summing absolute normalized
 * differences per tile, keeping the best pair per tile, and upsampling the tile map to pixels. The
 * same grid of ceil(width/grid) by ceil(height/grid) tiles is used throughout.
 * SumDifGridABSNormlize fills it for one slice pair, CheckMaxLevel folds each new grid into a
 * running maximum and level map, and Resize interpolates the final level map with a cubic kernel.
 */
using System;
using System.Threading.Tasks;

namespace Welbetor.LS.DPC
{
    /// <summary>
    /// DPC明視野合成コンテキストに関わるロジック実装
    /// </summary>
    public static class GridCalculator
    {
        /// <summary>
        /// グリッドの数を取得する
        /// </summary>
        /// <param name="length">全長</param>
        /// <param name="gridSize">グリッドサイズ</param>
        /// <returns>グリッド数</returns>
        internal static int GetGridCount(int length, int gridSize)
        {
            // Ceiling division: 105 pixels with grid 10 gives 11 tiles, and 100 pixels gives 10.
            if (length % gridSize != 0)
            {
                return (length / gridSize) + 1;
            }
            return length / gridSize;
        }

        /// <summary>
        /// Each tile sums |src*srcFactor - sub*subFactor| over its pixels. Full tiles cover the
        /// first (count-1)*grid columns and rows; the last tile in each direction is instead the
        /// final grid pixels ending at the image edge, so it may overlap its neighbour. For width
        /// 105 and grid 10, tiles 0..9 cover columns 0..99 and tile 10 covers 95..104, so every
        /// tile sums exactly grid² pixels and scores stay comparable.
        /// </summary>
        internal static unsafe double[,] SumDifGridABSNormlize(ushort* src, ushort* sub, int width, int height, int strideIn, int grid, double srcFactor, double subFactor)
        {
            //縦横のグリッドの数を計算
            var xGridNum = GetGridCount(width, grid);
            var yGridNum = GetGridCount(height, grid);

            var retGrid = new double[yGridNum, xGridNum];
            //走査
            for (var iTmpY = 0; iTmpY < yGridNum - 1; iTmpY++)
            {
                // For each pixel row of a tile row, the pointers walk straight across all full
                // tiles, since those tiles lie contiguously in the row.
                for (var iTmpSubY = 0; iTmpSubY < grid; iTmpSubY++)
                {
                    var srcPtr = (ushort*)((byte*)src + strideIn * (((iTmpY + 0) * grid) + iTmpSubY));
                    var subPtr = (ushort*)((byte*)sub + strideIn * (((iTmpY + 0) * grid) + iTmpSubY));

                    for (var iTmpX = 0; iTmpX < xGridNum - 1; iTmpX++)
                    {
                        for (var iTmpSubX = 0; iTmpSubX < grid; iTmpSubX++)
                        {
                            var dTmpIn = (*srcPtr) * srcFactor - (*subPtr) * subFactor;

                            if (dTmpIn > 0)
                            {
                                retGrid[iTmpY, iTmpX] += dTmpIn;
                            }
                            else
                            {
                                retGrid[iTmpY, iTmpX] += -dTmpIn;
                            }

                            srcPtr++;
                            subPtr++;
                        }
                    }
                }
            }

            {
                //余った列を最後のグリッドにぶっこむ処理
                var ixWidthBase = width - grid;
                // Starting row of the last tile row. It stays non-negative as long as
                // grid <= height.
                var ixHeightBase = height - grid;
                // Three passes follow: the last tile column for the full tile rows, the last tile
                // row for the full tile columns, and then the corner tile.
                var retGridx = xGridNum - 1;

                for (var iy = 0; iy < yGridNum - 1; iy++)
                {
                    for (int ixIndex = 0; ixIndex < grid; ixIndex++)
                    {
                        // The column offset width-grid, doubled for 2-byte pixels, makes this tile
                        // end on the last image column.
                        var srcPtr = (ushort*)((byte*)src + strideIn * (iy * grid + ixIndex) + ixWidthBase * 2);
                        var subPtr = (ushort*)((byte*)sub + strideIn * (iy * grid + ixIndex) + ixWidthBase * 2);
                        for (int ix = 0; ix < grid; ix++)
                        {
                            var dTmpIn = (*srcPtr) * srcFactor - (*subPtr) * subFactor;

                            if (dTmpIn > 0)
                            {
                                retGrid[iy, retGridx] += dTmpIn;
                            }
                            else
                            {
                                retGrid[iy, retGridx] += -dTmpIn;
                            }

                            srcPtr++;
                            subPtr++;
                        }
                    }
                }

                var retGridy = yGridNum - 1;
                for (int ixIndex = 0; ixIndex < grid; ixIndex++)
                {
                    // Rows start at height-grid, so the bottom tile row ends on the last image
                    // row.
                    var srcPtr = (ushort*)((byte*)src + strideIn * (ixHeightBase + ixIndex));
                    var subPtr = (ushort*)((byte*)sub + strideIn * (ixHeightBase + ixIndex));
                    for (var iy = 0; iy < xGridNum - 1; iy++)
                    {
                        for (int ix = 0; ix < grid; ix++)
                        {
                            var dTmpIn = (*srcPtr) * srcFactor - (*subPtr) * subFactor;

                            if (dTmpIn > 0)
                            {
                                retGrid[retGridy, iy] += dTmpIn;
                            }
                            else
                            {
                                retGrid[retGridy, iy] += -dTmpIn;
                            }

                            srcPtr++;
                            subPtr++;
                        }
                    }
                }

                // The corner tile combines both offsets and covers the last grid rows and columns.
                for (int ixIndex = 0; ixIndex < grid; ixIndex++)
                {
                    var srcPtr = (ushort*)((byte*)src + strideIn * (ixHeightBase + ixIndex) + ixWidthBase * 2);
                    var subPtr = (ushort*)((byte*)sub + strideIn * (ixHeightBase + ixIndex) + ixWidthBase * 2);
                    for (int ix = 0; ix < grid; ix++)
                    {
                        var dTmpIn = (*srcPtr) * srcFactor - (*subPtr) * subFactor;

                        if (dTmpIn > 0)
                        {
                            retGrid[retGridy, retGridx] += dTmpIn;
                        }
                        else
                        {
                            retGrid[retGridy, retGridx] += -dTmpIn;
                        }

                        srcPtr++;
                        subPtr++;
                    }
                }
            }

            return retGrid;
        }

        /// <summary>
        /// レベルマップの作成
        /// </summary>
        internal static void CheckMaxLevel(ref double[,] max, double[,] grid, ref double[,] maxLevel, double level)
        {
            // A strictly greater score wins, so on a tie the earlier level is kept. Both max and
            // maxLevel are updated in place.
            var maxXCount = max.GetLength(1);
            var yCount = max.GetLength(0);
            for (var iy = 0; iy < yCount; iy++)
            {
                for (var ix = 0; ix < maxXCount; ix++)
                {
                    if (max[iy, ix] < grid[iy, ix])
                    {
                        max[iy, ix] = grid[iy, ix];
                        maxLevel[iy, ix] = level;
                    }
                }
            }
        }

        /// <summary>
        /// レベルマップのリサイズ
        /// </summary>
        internal static unsafe void Resize(double[,] zLevelGrid, int resizeWidth, int resizeHeight, ref float* reSizeImage)
        {
            var width = zLevelGrid.GetLength(1);
            var height = zLevelGrid.GetLength(0);
            // Maps output pixels to tile coordinates with no half-pixel offset: with 11 tiles over
            // 105 pixels, pixel 50 samples tile position 50*11/105 ≈ 5.24.
            var widthScale = width / (double)resizeWidth;
            var heightScale = height / (double)resizeHeight;
            Func<double, double> weightFunc = (double d) =>
            {
                // Cubic convolution kernel with a = -1: 1 - 2d² + d³ on [0,1], 4 - 8d + 5d² - d³
                // on (1,2], and 0 beyond. It gives 1 at d = 0 and 0 at d = 1 and d = 2, so
                // whole-number positions return the tile value exactly.
                return d <= 1 ? (1 * d * d * d - 2 * d * d + 1) : d <= 2 ? (-1 * d * d * d - -5 * d * d + -8 * d - -4) : 0;
            };
            // Result of the horizontal pass: one row per tile row, each resizeWidth columns wide.
            var xBuf = new double[height * resizeWidth];
             
            // Rows are independent, so each parallel iteration writes only its own row of xBuf.
            Parallel.For(0, height, (iy) =>
            {
                for (int ix = 0; ix < resizeWidth; ix++)
                {
                    var srcxd = widthScale * ix;
                    var xi = (int)srcxd;

                    double bufx = 0.0;
                    // Four taps around the sample. Taps past either edge reuse index xi, the
                    // sample's own base index, instead of reading out of bounds.
                    for (int ixfor = xi - 1; ixfor <= xi + 2; ixfor++)
                    {
                        var w = weightFunc.Invoke(Math.Abs(srcxd - ixfor));
                        if (w != 0)
                        {
                            var ixCurrent = ixfor < 0 || ixfor >= width ? xi : ixfor;
                            bufx += (zLevelGrid[iy, ixCurrent] * w);
                        }
                    }
                    xBuf[iy * resizeWidth + ix] = bufx;
                }
            });

            var outputImagePointer = reSizeImage;
            // Vertical pass over xBuf. It starts only after the first Parallel.For returns, so
            // every row it reads is complete. Output is packed at resizeWidth floats per row.
            Parallel.For(0, resizeHeight, (iy) =>
            {
                for (int ix = 0; ix < resizeWidth; ix++)
                {
                    var srcyd = heightScale * iy;
                    var yi = (int)srcyd;
                    var bufx = 0.0;
                    for (int iyfor = yi - 1; iyfor <= yi + 2; iyfor++)
                    {
                        var w = weightFunc.Invoke(Math.Abs(srcyd - iyfor));
                        if (w != 0)
                        {
                            var iyCurrent = iyfor < 0 || iyfor >= height ? yi : iyfor;
                            bufx += (xBuf[iyCurrent * resizeWidth + ix] * w);
                        }
                    }
                    var outputIndex = resizeWidth * iy + ix;
                    outputImagePointer[outputIndex] = (float)bufx;
                }
            });
        }
    }
}
