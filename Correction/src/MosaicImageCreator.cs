/*
 * Replaces an image with a block average. The image is cut into maskX by maskY tiles starting at
 * the top-left corner, and each tile's mean is written to every pixel of that tile in a new array.
 * Both overloads work the same way, except that the second counts only pixels whose mask entry is
 * true toward the mean, while still filling the whole tile. Neither method changes its input, and
 * tiles at the right and bottom edges shrink to fit the image.
 */
namespace Correction
{
    /// <summary>
    /// 適正中間領域モザイク画像生成クラス
    /// </summary>
    public class MosaicImageCreator
    {
        /// <summary>
        /// モザイク画像生成
        /// </summary>
        /// <param name="image">モザイク画像を生成する元データ</param>
        /// <param name="maskX">モザイクサイズ</param>
        /// <param name="maskY">モザイクサイズ</param>
        /// <returns>生成モザイク画像</returns>
        public double[,] CreateMosaicImage(double[,] image, int maskX, int maskY)
        {
            // Arrays are indexed [row, column], so dimension 1 is the width and dimension 0 the
            // height; an image with a zero-length dimension yields an empty result.
            int width = image.GetLength(1);
            int height = image.GetLength(0);

            // モザイク画像
            double[,] mosaicImage = new double[height, width];

            // モザイク画像の中の点を指定 
            for (int j = 0; j < height; j += maskY)
            {
                // Tiles begin every maskX columns: with width 10 and maskX 4 they start at 0, 4
                // and 8, and the last tile covers only columns 8 and 9. maskX and maskY must be at
                // least 1, because a step of 0 never advances the loop.
                for (int i = 0; i < width; i += maskX)
                {
                    // マスク内の光り方の総和
                    double sum = 0;
                    // Counts only pixels inside the image, so an edge tile's mean is divided by
                    // its real pixel count rather than by maskX * maskY.
                    int count = 0;

                    // マスク内の平均
                    for (int p = 0; p < maskY; p++)
                    {
                        int yp = j + p;

                        // Skips rows past the bottom edge when a tile overhangs the image.
                        if (yp < 0 || yp >= height)
                        {
                            continue;
                        }
                        
                        for (int q = 0; q < maskX; q++)
                        {
                            int xq = i + q;

                            if (xq < 0 || xq >= width)
                            {
                                continue;
                            }

                            // For a 2-by-2 tile with values 1, 2, 3 and 4, sum ends at 10 and
                            // count at 4, giving an average of 2.5.
                            sum += image[yp, xq];
                            count++;
                        }
                    }

                    // マスク内の平均
                    double average = count == 0 ? 0 : sum / count;

                    // マスク内をaverageで埋める
                    for (int p = 0; p < maskY; p++)
                    {
                        // The write pass repeats the clipping of the sum pass, so it touches
                        // exactly the pixels that were averaged.
                        int yp = j + p;

                        if (yp < 0 || yp >= height)
                        {
                            continue;
                        }

                        for (int q = 0; q < maskX; q++)
                        {
                            int xq = i + q;

                            if (xq < 0 || xq >= width)
                            {
                                continue;
                            }

                            mosaicImage[yp, xq] = average;
                        }
                    }
                }
            }

            // A fresh array; because the tiles together cover every pixel, no entry is left at its
            // initial 0 unless the average itself is 0.
            return mosaicImage;
        }

        /// <summary>
        /// モザイク画像生成（マスクした画素を除いて）
        /// </summary>
        /// <param name="image">モザイク画像を生成する元データ</param>
        /// <param name="mask">マスク領域</param>
        /// <param name="maskX">モザイクサイズ</param>
        /// <param name="maskY">モザイクサイズ</param>
        /// <returns>生成モザイク画像</returns>
        public double[,] CreateMosaicImage(double[,] image, bool[,] mask, int maskX, int maskY)
        {
            // The mask is read with the same [y, x] pairs, so it must be at least as large as the
            // image, or array access throws IndexOutOfRangeException.
            int width = image.GetLength(1);
            int height = image.GetLength(0);

            // モザイク画像
            double[,] mosaicImage = new double[height, width];

            // モザイク画像の中の点を指定 
            for (int j = 0; j < height; j += maskY)
            {
                for (int i = 0; i < width; i += maskX)
                {
                    // マスク内の光り方の総和
                    double sum = 0;
                    int count = 0;

                    // マスク内の平均
                    for (int p = 0; p < maskY; p++)
                    {
                        int yp = j + p;

                        if (yp < 0 || yp >= height)
                        {
                            continue;
                        }

                        for (int q = 0; q < maskX; q++)
                        {
                            int xq = i + q;

                            if (xq < 0 || xq >= width)
                            {
                                continue;
                            }

                            // マスクした画素を除く
                            if (!mask[yp, xq])
                            {
                                // A false mask entry drops the pixel from the mean only: with
                                // values 1, 2, 3 and 100 and the 100 masked out, the average is 2.
                                continue;
                            }

                            sum += image[yp, xq];
                            count++;
                        }
                    }

                    // マスク内の平均
                    double average = count == 0 ? 0 : sum / count;

                    // マスク内をaverageで埋める
                    for (int p = 0; p < maskY; p++)
                    {
                        int yp = j + p;

                        if (yp < 0 || yp >= height)
                        {
                            continue;
                        }

                        for (int q = 0; q < maskX; q++)
                        {
                            int xq = i + q;

                            if (xq < 0 || xq >= width)
                            {
                                continue;
                            }

                            // Every in-bounds pixel gets the average, masked-out ones included,
                            // and a tile whose mask is entirely false is filled with 0 because
                            // count stayed 0.
                            mosaicImage[yp, xq] = average;
                        }
                    }
                }
            }

            return mosaicImage;
        }
    }
}
