/*
 * Stitches a row-major grid of TIFF tiles into one montage in two passes. CalcMontageImage walks
 * the grid from the bottom-right tile back to the top-left. For each tile it correlates the border
 * strips shared with its already-placed right and lower neighbours, clamps the resulting shift to
 * ±para, and pastes the tile into a working buffer so later tiles can be matched against it. The
 * collected shifts, put back into file order, are then passed to MakeMontageImage, which copies
 * each tile's shifted window into a fresh grid-sized image and saves it. Both passes read tile
 * pixels at an offset of 2*para plus the shift, from images loaded with para.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.ImageLib.Images;

namespace Welbetor.LS.ICM.Model.Models
{
    public class TileMaker
    {
        /// <summary>
        /// Every shift estimate goes through this single instance, via CalcSelfCorrelation.
        /// </summary>
        private SelfCorrelationCalculator selfCorrelationCalculator = new SelfCorrelationCalculator();

        /// <summary>
        /// Appends one clamped shift per tile to momentX and momentY, ending in file order (file_nm
        /// = i + j * col). The sources list must hold at least col*row paths.
        /// </summary>
        public void CalcMontageImage(List<string> sources, string dest, int col, int row, int f, int dark, int para, List<int> momentX, List<int> momentY)
        {
            // If any file is missing, the method stops before loading anything and adds no shifts.
            if (sources.TrueForAll(file => File.Exists(file)) == false)
            {
                momentX = null;
                momentY = null;
                return;
            }

            // 座標移動量算出
            var _ycvImage = YCVImageLoader.LoadFromTiffFileOrg(sources[0]);
            // The first file, loaded without para, defines the cell size of the grid, and every
            // tile is treated as having this size.
            int baseWidth = _ycvImage.Width;
            int baseHeight = _ycvImage.Height;
            int width = _ycvImage.Width;
            int height = _ycvImage.Height;

            // Working buffer that tiles are pasted into, so that later tiles can correlate against
            // their neighbours. It is not saved.
            YCVImage montageImage = new YCVImage(_ycvImage.Width * col, _ycvImage.Height * row);

            List<YCVImage> ycvImageList = new List<YCVImage>();
            sources.ForEach(file =>
            {
                ycvImageList.Add(YCVImageLoader.LoadFromTiffFileOrg(file, para));
            });


            // バッファを先に算出
            for (int j = row - 1; j >= 0; j--)
            {
                // The reverse order is required because CalcMovement reads strips from the right
                // and lower neighbours, which must already be pasted. For col=2 and row=2 the
                // files are visited in the order 3, 2, 1, 0.
                for (int i = col - 1; i >= 0; i--)
                {
                    int curMovX = 0;
                    int curMovY = 0;
                    int file_nm = i + j * col;
                    YCVImage ycvImage = ycvImageList[file_nm];
                    CalcMovement(montageImage, ycvImage, i, j, col, row, para, dark, baseWidth, baseHeight, ref curMovX, ref curMovY);
                    // Clamping keeps WriteTile and MakeMontageImage reads inside the ±para margin.
                    // For example, with para=8 a shift of -13 becomes -8.
                    if (System.Math.Abs(curMovX) > para)
                    {
                        curMovX = (curMovX > 0) ? para : -para;
                    }
                    if (System.Math.Abs(curMovY) > para)
                    {
                        curMovY = (curMovY > 0) ? para : -para;
                    }
                    momentX.Add(curMovX);
                    momentY.Add(curMovY);
                    WriteTile(montageImage, ycvImage, i, j, col, row, baseWidth, baseHeight, para, curMovX, curMovY);
                }
            }
            // Undoes the reverse visit order so that entry k belongs to file k; for example,
            // appended entries 3,2,1,0 become 0,1,2,3.
            momentX.Reverse();
            momentY.Reverse();

        }

        /// <summary>
        /// Uses shifts already computed by CalcMontageImage, indexed by file number. Each tile
        /// fills exactly its own width×height cell with no overlap, so the result does not depend
        /// on write order.
        /// </summary>
        public YCVImage MakeMontageImage(List<string> sources, string dest, string destRelative, int col, int row, int f, int t_new, int para, List<int> momentX, List<int> momentY, TiffCompressOption compressOption)
        {
            var _ycvImageOrg = YCVImageLoader.LoadFromTiffFileOrg(sources[0]);
            int width = _ycvImageOrg.Width;
            int height = _ycvImageOrg.Height;

            // 移動量確定後、全体表示用スティッチング画像のイメージデータを配置
            int width_new = _ycvImageOrg.Width * col;
            int height_new = _ycvImageOrg.Height * row;

            YCVImage montageImage = new YCVImage(_ycvImageOrg.Width * col, _ycvImageOrg.Height * row);
            // The first tile's description is carried over, and the fields below are then
            // overwritten for the montage.
            montageImage.Description = _ycvImageOrg.Description;

            #region モンタージュ画像の記述情報を設定します
            montageImage.Description.T = t_new;
            montageImage.Description.F = f;
            montageImage.Description.A = f;
            montageImage.Description.FileNameFullPath = dest;
            montageImage.Description.FileNameRelativePath = destRelative;
            montageImage.Description.RoiRectX = 0;
            montageImage.Description.RoiRectY = 0;
            // The region of interest spans the whole montage.
            montageImage.Description.RoiRectWidth = width_new;
            montageImage.Description.RoiRectHeight = height_new;
            #endregion

            List<YCVImage> ycvImageList = new List<YCVImage>();
            sources.ForEach(file =>
            {
                ycvImageList.Add(YCVImageLoader.LoadFromTiffFileOrg(file, para));
            });

            // The row stride of the images loaded with para is used for source indexing, and it is
            // kept separate from the base width of the first file.
            int paddedWidth = ycvImageList[0].Width;
            int paddedHeight = ycvImageList[0].Height;

            // タイル画像のスティッチング処理
            for (int j = 0; j < row; j++)
            {
                for (int i = 0; i < col; i++)
                {
                    int file_nm = i + j * col;
                    YCVImage curImage = ycvImageList[file_nm];
                    int curMovX = momentX[file_nm];
                    int curMovY = momentY[file_nm];

                    for (int cy = 0; cy < height; cy++)
                    {
                        for (int cx = 0; cx < width; cx++)
                        {
                            // The destination is cell (i, j) of the montage. The source starts
                            // 2*para plus the shift into the loaded tile; for example, para=4 and
                            // curMovX=-3 start at column 5.
                            montageImage.data[cx + i * width + (cy + j * height) * width_new] = curImage.data[cx + (para + para) + curMovX + paddedWidth * (cy + (para + para) + curMovY)];
                        }
                    }
                }
            }

            // The image is written to Description.FileNameFullPath (dest) before the time stamp is
            // updated.
            ImageDatabase.SaveTiffImage(montageImage, compressOption);
            ImageDatabase.UpdateTimeStamp(montageImage.Description.FileNameFullPath, montageImage.Description.TimeStamp, changeType:YCVImage.TimeStampChangeType.ChangeImageData);

            return montageImage;
        }

        /// <summary>
        /// Writes an uncompressed 16-bit grayscale TIFF named with the current HHmmss time into a
        /// Test folder on the desktop. Two dumps in the same second overwrite each other, and
        /// FileStream throws if the folder does not exist.
        /// </summary>
        private void SaveTiffDebug(YCVImage ycvImage)
        {
            // The stride is width*16/8 bytes, so a 512-pixel-wide image gives 1024.
            var frame = BitmapSource.Create(ycvImage.Width, ycvImage.Height, 96, 96, PixelFormats.Gray16, null, ycvImage.data,
                ycvImage.Width * PixelFormats.Gray16.BitsPerPixel / 8);

            string filepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            string filedir = @"Test";
            DateTime now = DateTime.Now;
            using (FileStream stream = new FileStream(Path.Combine(filepath, filedir, now.ToString("HHmmss")), FileMode.Create))
            {
                TiffBitmapEncoder encoder = new TiffBitmapEncoder()
                {
                    Compression = TiffCompressOption.None,
                    Frames = { BitmapFrame.Create(frame) }

                };
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Chooses which overlaps to correlate by grid position. The bottom-right tile is the
        /// anchor with zero shift, the bottom row uses only its right neighbour, and the right
        /// column uses only its lower one. Every other tile averages the two estimates. No strip
        /// passes the montage edge, because right strips need mi &lt; col-1 and down strips need mj
        /// &lt; row-1.
        /// </summary>
        private void CalcMovement(YCVImage montageImage, YCVImage ycvImage, int mi, int mj, int col, int row, int para, int dark, int baseWidth, int baseHeight, ref int movX, ref int movY)
        {
            // 自身との比較
            if ((mj == row - 1) && (mi == col - 1))
            {
                movX = 0;
                movY = 0;
                return;
            }

            // 一番下のタイルだけ
            if ((mj == row - 1) && (mi != col - 1))
            {
                // 右にはみ出たデータの取得(ハローでいう)
                YCVImage preImageT = GetRightMargeDataFromTile(montageImage, mi, mj, row, col, para, baseWidth, baseHeight);
                YCVImage curImageT = GetRgihtMargeDataFromItself(ycvImage, para, baseWidth, baseHeight);

                // 移動量計算
                CalcSelfCorrelation(preImageT, curImageT, dark, ref movX, ref movY);
                return;
            }
            // 行端のタイルだけ
            if ((mj != row - 1) && (mi == col - 1))
            {
                // 下にはみ出たデータの取得(ハローでいう)
                YCVImage preImageT = GetDownMargeDataFromTile(montageImage, mi, mj, row, col, para, baseWidth, baseHeight);
                YCVImage curImageT = GetDownMargeDataFromItself(ycvImage, para, baseWidth, baseHeight);

                // 移動量計算
                CalcSelfCorrelation(preImageT, curImageT, dark, ref movX, ref movY);
                return;
            }
            else
            {
                int cMovX = 0;
                int cMovY = 0;
                int dMovX = 0;
                int dMovY = 0;

                // 下にはみ出たデータの取得(ハローでいう)
                YCVImage cPreImageT = GetDownMargeDataFromTile(montageImage, mi, mj, row, col, para, baseWidth, baseHeight);
                YCVImage cCurImageT = GetDownMargeDataFromItself(ycvImage, para, baseWidth, baseHeight);

                // 移動量計算
                CalcSelfCorrelation(cPreImageT, cCurImageT, dark, ref dMovX, ref dMovY);

                // 右にはみ出たデータの取得(ハローでいう)
                YCVImage dPreImageT = GetRightMargeDataFromTile(montageImage, mi, mj, row, col, para, baseWidth, baseHeight);
                YCVImage dCurImageT = GetRgihtMargeDataFromItself(ycvImage, para, baseWidth, baseHeight);

                // 移動量計算
                CalcSelfCorrelation(dPreImageT, dCurImageT, dark, ref cMovX, ref cMovY);

                // 移動量総和(tmp)
                movX = (dMovX + cMovX) / 2;
                movY = (dMovY + cMovY) / 2;
            }
        }

        // 下方向の隣接タイルの下領域切り出し
        public YCVImage GetDownMargeDataFromTile(YCVImage tileImage, int mi, int mj, int col, int row, int para, int baseWidth, int baseHeight)
        {
            int tileWidth = tileImage.Width;
            int tileHeight = tileImage.Height;
            // The strip is baseWidth wide and 2*para tall, straddling the top edge of the lower
            // neighbour's cell. Its upper para rows were written there by that neighbour's
            // overlapping paste. For example, baseHeight=100, para=4 and mj=0 read montage rows 96
            // to 103.
            YCVImage margeImage = new YCVImage(baseWidth, para * 2);
            for (int ncy = 0; ncy < para * 2; ncy++)
            {
                for (int ncx = 0; ncx < baseWidth; ncx++)
                {
                    margeImage.data[ncx + ncy * baseWidth] = tileImage.data[ncx + mi * baseWidth + ((ncy - para) + (mj + 1) * baseHeight) * tileWidth];
                }
            }
            return margeImage;
        }

        // 現在の自画像の下側を切り出し
        public YCVImage GetDownMargeDataFromItself(YCVImage curImage, int para, int baseWidth, int baseHeight)
        {
            int curWidth = curImage.Width;
            int curHeight = curImage.Height;
            YCVImage margeImage = new YCVImage(baseWidth, para * 2);
            for (int ncy = 0; ncy < para * 2; ncy++)
            {
                for (int ncx = 0; ncx < baseWidth; ncx++)
                {
                    // Tile row r sits at row r+2*para of the loaded image, so this band covers
                    // tile rows baseHeight-para to baseHeight+para-1 and matches the montage
                    // strip. With baseHeight=100 and para=4, loaded rows 104 to 111 are read.
                    margeImage.data[ncx + ncy * baseWidth] = curImage.data[ncx + (2 * para) + ((ncy + para) + baseHeight) * curWidth];
                }
            }
            return margeImage;
        }

        // 右方向の隣接タイルの右領域切り出し
        public YCVImage GetRightMargeDataFromTile(YCVImage tileImage, int mi, int mj, int col, int row, int para, int baseWidth, int baseHeight)
        {
            int tileWidth = tileImage.Width;
            int tileHeight = tileImage.Height;
            // The strip is 2*para wide and baseHeight tall, spanning montage columns
            // (mi+1)*baseWidth-para to (mi+1)*baseWidth+para-1 within row band mj.
            YCVImage margeImage = new YCVImage(para * 2, baseHeight);
            for (int ncy = 0; ncy < baseHeight; ncy++)
            {
                for (int ncx = 0; ncx < (2 * para); ncx++)
                {
                    margeImage.data[ncx + ncy * (2 * para)] = tileImage.data[(ncx - para) + (mi + 1) * baseWidth + (ncy + mj * baseHeight) * tileWidth];
                }
            }
            return margeImage;
        }

        // 現在の自画像の右側を切り出し
        public YCVImage GetRgihtMargeDataFromItself(YCVImage curImage, int para, int baseWidth, int baseHeight)
        {
            int curWidth = curImage.Width;
            int curHeight = curImage.Height;
            YCVImage margeImage = new YCVImage(para * 2, baseHeight);
            for (int ncy = 0; ncy < baseHeight; ncy++)
            {
                for (int ncx = 0; ncx < (2 * para); ncx++)
                {
                    // Reads tile columns baseWidth-para to baseWidth+para-1 of this tile, offset
                    // by 2*para rows, so the band lines up with the neighbour's right strip.
                    margeImage.data[ncx + ncy * (2 * para)] = curImage.data[(ncx + para) + baseWidth + (ncy + (2 * para)) * curWidth];
                }
            }
            return margeImage;
        }

        // preとcurの自己相関関数を取得
        public void CalcSelfCorrelation(YCVImage preImageT, YCVImage curImageT, int dark, ref int movX, ref int movY)
        {
            // ここでダークを差し引く
            for (int ncy = 0; ncy < preImageT.Height; ncy++)
            {
                for (int ncx = 0; ncx < preImageT.Width; ncx++)
                {
                    // Dark is subtracted in place and clamped at 0; ushort values are promoted to
                    // int, so the test can go negative. For example, 100 with dark 120 becomes 0,
                    // and 500 becomes 380. Both strips come from a matching pair, so preImageT's
                    // dimensions index both.
                    preImageT.data[ncx + ncy * preImageT.Width] = (preImageT.data[ncx + ncy * preImageT.Width] - dark) < 0 ? (ushort)0 : (ushort)(preImageT.data[ncx + ncy * preImageT.Width] - dark);
                    curImageT.data[ncx + ncy * preImageT.Width] = (curImageT.data[ncx + ncy * curImageT.Width] - dark) < 0 ? (ushort)0 : (ushort)(curImageT.data[ncx + ncy * curImageT.Width] - dark);
                }
            }

            System.Windows.Media.Media3D.Point3D point;
            // Argument order is curImageT first, then preImageT.
            point = selfCorrelationCalculator.Exec(curImageT, preImageT);

            // The casts truncate toward zero, and Z is ignored.
            movX = (int)point.X;
            movY = (int)point.Y;
        }


        // モンタージュ画像にタイル画像を展開する
        private void WriteTile(YCVImage tileImage, YCVImage curImage, int mi, int mj, int col, int row, int baseWidth, int baseHeight, int para, int movX, int movY)
        {
            int curWidth = curImage.Width;
            int curHeight = curImage.Height;
            int tileWidth = tileImage.Width;
            int tileHeight = tileImage.Height;
            int pfi = 0;
            int pfj = 0;

            // pfi and pfj extend the paste para pixels left and up into the neighbour's cell,
            // overwriting what that neighbour wrote there. They stay 0 on the first column and
            // row, so the index never wraps into the previous row or falls before the start of the
            // buffer.
            if ((mi != 0) || (mj != 0))
            {
                if ((mi == 0) && (mj != 0)) // 左端のタイルを展開するとき
                {
                    pfj = -para;
                }
                else if ((mi != 0) && (mj == 0)) // 最上行のタイルを展開するとき
                {
                    pfi = -para;
                }
                else // 通常値
                {
                    pfi = -para;
                    pfj = -para;
                }
            }

            for (int ncy = pfj; ncy < baseHeight; ncy++)
            {
                for (int ncx = pfi; ncx < baseWidth; ncx++)
                {
                    // With ncx from at least -para and movX within ±para, the source column runs
                    // from 0 to baseWidth+3*para-1 of the loaded tile, and rows follow the same
                    // bounds.
                    tileImage.data[ncx + mi * baseWidth + (ncy + mj * baseHeight) * tileWidth] = curImage.data[ncx + (2 * para) + movX + (ncy + 2 * para + movY) * curWidth];
                }
            }
        }
    }
}
