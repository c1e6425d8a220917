/*
 * Holds a two-dimensional array of double pixel values indexed [row, column], together with its
 * width, height and the path it was loaded from. Pixels come from a TIFF file through TiffIO,
 * either in the path constructor or in Read. Write sends them back to a TIFF file, and Clip copies
 * a sub-rectangle out. Width and height are refreshed only by the Pixels setter. Any code that
 * fills the pixels field directly must then assign through Pixels to keep them in step.
 */
using System.IO;

namespace Correction
{
    /// <summary>
    /// 画像データを格納するクラス
    /// </summary>
    public class ImageData
    {
        /// <summary>
        /// Cached from dimension 1 (columns) by the Pixels setter; stays 0 until a non-null array
        /// is assigned.
        /// </summary>
        int width;
        /// <summary>
        /// Cached from dimension 0 (rows) by the Pixels setter.
        /// </summary>
        int height;

        public ImageData()
        {
        }

        /// <summary>
        /// TIFFファイル名を指定して読み込む
        /// </summary>
        public ImageData(string filePath)
        {
            // 指定したファイルが無ければ処理しない
            if (System.IO.File.Exists(filePath))
            {
                // When the file is missing nothing is set, so Pixels and FilePath stay null and
                // Width and Height stay 0.
                TiffIO tiff = new TiffIO();
                Pixels = tiff.ReadTiff(filePath);
                FilePath = filePath;
            }
        }

        public ImageData(double[,] pixels)
        {
            Pixels = pixels;
        }

        /// <summary>
        /// OpenまたはSaveされた時のファイルパス
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 画像の幅(Readプロパティ)
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
        }

        /// <summary>
        /// 画像の高さ(Readプロパティ)
        /// </summary>
        public int Height
        {
            get
            {
                return height;
            }
        }

        /// <summary>
        /// ピクセル情報(Read/Writeプロパティ)
        /// </summary>
        public double[,] Pixels {
            get
            {
                return pixels;
            }
            set
            {
                pixels = value;

                // widthとheightを自動設定
                if (value != null)
                {
                    // Dimension 0 is rows and dimension 1 columns, so a [480, 640] array gives
                    // Width 640 and Height 480; assigning null keeps the previous width and
                    // height.
                    width = value.GetLength(1);
                    height = value.GetLength(0);
                }
            }
        }
        double[,] pixels;


        /// <summary>
        /// TIFFファイルを読み込む(自画像TIFFの場合はbyte配列で扱う)
        /// </summary>
        public void Read(string filePath)
        {
            // 指定したファイルが無ければデータを初期化する
            if (File.Exists(filePath))
            {
                TiffIO tiff = new TiffIO();
                // The ref overload writes straight into the field and bypasses the setter; when it
                // returns false, the array from the other overload is used instead.
                if (!tiff.ReadTiff(filePath, ref pixels))
                {
                    Pixels = tiff.ReadTiff(filePath);
                }
                else
                {
                    // Assigning through the property recomputes width and height for the array
                    // just read into the field.
                    Pixels = pixels;
                }
                FilePath = filePath;
            }
            else
            {
                // A missing file resets every field, so the object reads as empty afterwards.
                FilePath = null;
                width = 0;
                height = 0;
                pixels = null;
            }
        }

        /// <summary>
        /// TIFFファイルに出力する
        /// </summary>
        /// <param name="filePath"></param>
        public void Write(string filePath)
        {
            if (filePath != null && pixels != null)
            {
                TiffIO tiff = new TiffIO();
                tiff.WriteTiff(filePath, Pixels);
            }
        }

        /// <summary>
        /// ピクセルデータの指定された領域を抜き出す
        /// </summary>
        public double[,] Clip(int startX, int startY, int width, int height)
        {
            // The parameters and this local shadow the fields, hence this.pixels for the source.
            // Clip(2, 1, 3, 2) copies rows 1–2 and columns 2–4 into a [2, 3] array; a region past
            // the source edge throws IndexOutOfRangeException.
            double[,] pixels = new double[height, width];
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    pixels[i, j] = this.pixels[i + startY, j + startX];
                }
            }

            return pixels;
        }
    }
}
