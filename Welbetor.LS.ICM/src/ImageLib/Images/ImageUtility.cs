/*
 * Builds the folder and file names under which images are stored, and performs pixel-level
 * operations on YCVImage buffers. File names join zero-padded well, field, time point, Z and
 * channel numbers. Projection images share one folder, while other images go under the image
 * folder, split by field, well or time point. The rest of the class subsamples an image, tiles
 * same-sized images into one, reads the channel back out of a file name and rescales through a WPF
 * transform.
 */
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System;
using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// 画像ファイルに関する便利メソッド群のクラス.
    /// </summary>
    public static class ImageUtility
    {
        /// <summary>
        /// 画像フォルダ名
        /// </summary>
        public const string ImageFolderName = "Image";

        /// <summary>
        /// 投影後画像格納フォルダ名
        /// </summary>
        public const string ProjectionFolderName = "Projection";

        /// <summary>
        /// 画像ファイル名を生成します
        /// </summary>
        /// <returns>画像ファイル名</returns>
        private static string CreateCVFileName(int w, int f, int t, int z, int c, string projectionStr)
        {
            // Example: w=12, f=1, t=3, z=5, c=2 gives "W0012F0001T0003Z005C2.tif". With z=0 and
            // label "SUM" it gives "W0012F0001T0003ZSUMC2.tif". The channel is not padded, so c=12
            // writes "C12".
            string zstr = (z == 0 && projectionStr != null) ? projectionStr : z.ToString("000");
            return "W" + w.ToString("0000") +
                "F" + f.ToString("0000") +
                "T" + t.ToString("0000") +
                "Z" + zstr +
                "C" + c.ToString("0") + ".tif";
        }

        /// <summary>
        /// 画像ファイル名を生成します.
        /// </summary>
        /// <returns></returns>
        public static string CreateCVFileName(int w, int f, int t, int z, int c, bool isMip, bool isSum)
        {
            // Only isSum chooses the label, so a MIP image with z=0 is named with "Z000".
            string mipstr = (isSum == true)? "SUM" : null;
            return CreateCVFileName(w, f, t, z, c, mipstr);
        }

        /// <summary>
        /// 画像記述に対応するファイル名を取得する.
        /// </summary>
        /// <param name="description">画像記述</param>
        /// <returns>ファイル名</returns>
        public static string GetFileName(this ImageDescription description)
        {
            // Follows the same naming rule as the cursor-based overload, taking the numbers from
            // the description.
            string mip = (description.Sum == true) ? "SUM" : null;
            return CreateCVFileName(description.WellNumber, description.F, description.T, description.Z, description.C, mip);
        }

        /// <summary>
        ///  画像記述に対応するフォルダ名を生成します
        /// </summary>
        /// <param name="description">生成対象の画像記述情報</param>
        /// <returns>生成したフォルダ名</returns>
        public static string CreateCVFolderName(ImageDescription description, EFolderDividingMethod folderDividingMethod)
        {
            // The folder counts Mip or Sum as projection, while the file name carries a label only
            // for Sum.
            bool projection = description.Mip || description.Sum;
            return CreateCVFolderName(description.WellNumber, description.F, description.T, description.Z, description.C, projection, folderDividingMethod);
        }

        /// <summary>
        /// 画像フォルダ名を生成します.
        /// </summary>
        /// <param name="isProjection">投影画像かどうか</param>
        /// <returns></returns>
        public static string CreateCVFolderName(int w, int f, int t, int z, int c, bool isProjection, EFolderDividingMethod folderDividingMethod)
        {
            string foldername = "";

            // The projection folder is a single top-level "Projection", with no Image prefix and
            // no division.
            if (isProjection == true)
            {
                foldername = ProjectionFolderName;
            }
            else
            {
                switch (folderDividingMethod)
                {
                    case Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod.ByField:
                        // Example: ByField with f=7 gives "Image" joined with "Field0007" using
                        // the platform path separator.
                        foldername = "Field" + f.ToString("0000");
                        foldername = Path.Combine(ImageFolderName, foldername);
                        break;

                    case Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod.ByWell:
                        foldername = "Well" + w.ToString("0000");
                        foldername = Path.Combine(ImageFolderName, foldername);
                        break;


                    case Welbetor.LS.ICM.ImageLib.Images.EFolderDividingMethod.ByTimePoint:
                        foldername = "TimePoint" + t.ToString("0000");
                        foldername = Path.Combine(ImageFolderName, foldername);
                        break;

                    // Any other dividing method puts all images directly in "Image".
                    default:
                        foldername = ImageFolderName;
                        break;
                }


            }

            return foldername;
        }

        /// <summary>
        /// ファイルのフルパスからチャネル番号を切り出して返す
        /// </summary>
        /// <param name="path">ファイルのフルパス</param>
        /// <returns>チャンネル番号</returns>
        public static int GetChannelNumber(string path)
        {
            // Parses the text after the last uppercase 'C' with ".tif" removed, so
            // ".../W0012F0001T0003Z005C2.tif" gives 2. With no 'C', the whole path is parsed and
            // int.Parse throws FormatException.
            int index = path.LastIndexOf('C');
            path = path.Remove(0, index+1);
            path = path.Replace(".tif", "");
            return int.Parse(path);
        }


        /// <summary>
        /// 小さいサイズの画像を取り出す
        /// </summary>
        /// 
        public static YCVImage GetSmallSizeYCVImage(this YCVImage img, int sizeX, int sizeY)
        {
            // Nearest-neighbour sampling: output pixel (i, j) reads source column
            // floor(i·intervalX) and row floor(j·intervalY). For width 1000 to 300, i=299 reads
            // column 996. A larger target size repeats pixels.
            YCVImage tmp = new YCVImage(sizeX, sizeY);

            int baseWidth = img.Width;
            int baseHeight = img.Height;

            // Division is done in double, so 1000/300 gives a step of 3.33 rather than 3, and the
            // result covers the whole image.
            double intervalX = (double)baseWidth / sizeX;
            double intervalY = (double)baseHeight / sizeY;

            var pos = 0;

            //配列番号をXの間隔分飛ばしながら基本画像の配列番号になるような座標を取っていく
            for (int j = 0; j < sizeY; j++)
            {
                for (int i = 0; i < sizeX; i++)
                {
                    // Both buffers are row-major, so row j of the source starts at j·baseWidth.
                    tmp.data[pos] = img.data[(int)(i * intervalX) + (int)(j * intervalY) * baseWidth];
                    pos++;
                }

            }
            tmp.Description = img.Description;

            return tmp;
        }

        /// <summary>
        /// リストになっているYCVImageを結合して１つのYCVIMageにして返す.
        /// </summary>
        /// <param name="listYCVImage"></param>
        /// <param name="indexX">リストになっているimageをwindows上に敷き詰める際の配置情報</param>
        /// <param name="indexY">リストになっているimageをwindows上に敷き詰める際の配置情報</param>
        /// <returns></returns>
        public static YCVImage GetJointedYCVImage(this System.Collections.Generic.List<YCVImage> listYCVImage, System.Collections.Generic.List<int> indexX, System.Collections.Generic.List<int> indexY)
        {
            // Places every tile at the 1-based grid cell (indexX[i], indexY[i]). Tiles must all
            // match the first tile's size, and the index lists must align with the image list. The
            // output size is the largest index times the tile size. Cells with no tile stay 0.
            var m_pos = 0;

            //リスト中身全て同じサイズ
            int baseWidth = listYCVImage.First().Width;
            int baseHeight = listYCVImage.First().Height; 

            int indexWidthMin = indexX.Min();
            int indexHeightMin = indexY.Min();

            YCVImage Image4C = new YCVImage(indexX.Max() * baseWidth, indexY.Max() * baseHeight);
            for (int i = 0; i < listYCVImage.Count; i++)
            {
                for (int j = 0; j < baseHeight; j++)
                {
                    // Image4Cの横(X)方向の配列番号
                    m_pos = ((indexY[i] -1)* baseHeight + j) * Image4C.Width + (indexX[i] - 1) * baseWidth; 
                    for (int k = 0; k < baseWidth; k++)
                    {
                        Image4C.data[m_pos] = listYCVImage[i].data[k + j * baseWidth];
                        m_pos++;
                    }
                }
            }
            // The combined image takes its description from the first tile.
            Image4C.Description = listYCVImage.First().Description;
            return Image4C;
        }
        public static YCVImage Transform(YCVImage source, double rate)
        {
            // A rate of 1 returns the same instance, not a copy, so later changes to the result
            // also change the source.
            if (rate == 1.0)
            {
                return source;
            }

            YCVImage ret = source.Clone() as YCVImage;
            // Pixels are converted to float because the bitmap is built as Gray32Float.
            float[] temp = new float[source.Width * source.Height];

            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = source.data[i];
            }

            // The stride is four bytes per pixel rounded up to whole bytes, so width 100 gives
            // 400.
            int srcBufferStride = (source.Width * (32) + 7) / 8;

            BitmapSource inBitmap = BitmapSource.Create(source.Width, source.Height, YCVImage.Dpi, YCVImage.Dpi, System.Windows.Media.PixelFormats.Gray32Float, null, temp, srcBufferStride);

            System.Windows.Media.ScaleTransform transform = new System.Windows.Media.ScaleTransform(rate, rate);

            TransformedBitmap output = new TransformedBitmap(inBitmap, transform);

            // The size comes from the scaled bitmap. For example, 1000×800 at rate 0.5 gives
            // 500×400.
            ret.Width = output.PixelWidth;
            ret.Height = output.PixelHeight;
            Array.Clear(ret.data, 0, ret.data.Length);
            Array.Resize(ref ret.data, ret.Width * ret.Height);

            var buff = new float[ret.Width * ret.Height];

            output.CopyPixels(buff, Stride.ConvertTo(output), 0);

            for (int i = 0; i < ret.data.Length; i++)
            {
                double Value = buff[i];
                // Values are clamped to the ushort range. Convert.ToUInt16 then rounds to the
                // nearest integer with ties to even, so 12.5 becomes 12 and 13.5 becomes 14.
                if (Value< 0.0)
                {
                    Value = 0.0;
                }
                if (Value > 65535.0)
                {
                    Value = 65535.0;
                }
                ret.data[i] = Convert.ToUInt16(Value);
            }
            return ret;
        }
    }
}
