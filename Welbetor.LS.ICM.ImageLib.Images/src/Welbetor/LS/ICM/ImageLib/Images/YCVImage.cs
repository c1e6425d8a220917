/*
 * Represents a 16-bit grayscale image as a row-major ushort buffer of Width × Height pixels plus
 * an ImageDescription. Constructors allocate a zeroed buffer or copy pixels out of native memory.
 * RotateFlip round-trips the pixels through a GDI+ bitmap and writes them back in place, and Clone
 * copies both buffer and description. Mean and StandardDeviation are computed on first read and
 * cached; the cache is rebuilt after a buffer is set through Data, or once Width or Height differs
 * from the size it was taken at.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Media;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.Images {
    /// <summary>
    /// 明確に、CV1000/CV1200で提供するイメージであることを言及する汎用画像クラスです。
    /// 固定で16bit白黒を採用し、低レイヤでゼロ圧縮しないことと、そのように見せるための簡易な手段を実装する。
    /// </summary>
    public class YCVImage : ICloneable {
        /// <summary>
        /// What changed in an image file whose time stamp is set back.
        /// </summary>
        public enum TimeStampChangeType {
            ChangeImageData,
        }

        /// <summary>
        /// Pixel (x, y) sits at index y × Width + x.
        /// </summary>
        public ushort[] data;
        public static readonly int Dpi = 96;
        /// <summary>
        /// Copies size bytes from src to dst; every caller passes a byte count, not a pixel count.
        /// </summary>
        [DllImport("kernel32.dll")]
        unsafe private static extern void CopyMemory(void* dst, void* src, int size);

        public virtual ushort[] Data {
            get { return data; }
            // Setting a buffer here marks both cached statistics stale; assigning the data field
            // directly does not.
            set { data = value; mean = -1.0; rms = -1.0; }
        }

        public virtual int Width { get; set; }

        public virtual int Height { get; set; }

        public virtual ImageDescription Description { get; set; }

        /// <summary>
        /// キャリブレーション補正に利用する平均
        /// </summary>
        private double mean = -1.0;

        /// <summary>
        /// 明確にmeanをリセットする要件めんどくさすぎたので副作用は許容してもらう
        /// dark画像幅300程度程度を超えたら不安がございます。
        /// </summary>
        private int loadDarkWidth = int.MinValue;
        /// <summary>
        /// Both start at int.MinValue so no real size matches. Mean records the size it was
        /// computed at, and a later size change makes both getters recompute.
        /// </summary>
        private int loadDarkHeight = int.MinValue;

        /// <summary>
        /// ピクセル値の標準偏差
        /// </summary>
        private double rms = -1.0;

        public YCVImage() { }

        public YCVImage(int width, int height) {
            Width = width;
            Height = height;
            data = new ushort[width * height];
            Description = new ImageDescription();
        }

        /// <summary>
        /// Keeps the given description object itself, so a caller that must leave its source
        /// untouched passes a clone, as Stitch does.
        /// </summary>
        public YCVImage(int width, int height, ImageDescription description) {
            Width = width;
            Height = height;
            data = new ushort[width * height];
            Description = description;
        }

        public YCVImage AttachedImageForMapDatabase { get; set; }
        /// <summary>
        /// Copies exactly Width × Height × 2 bytes, so source rows must be packed with no padding;
        /// 100 × 50 pixels read 10000 bytes.
        /// </summary>
        public YCVImage(IntPtr pSrcImage, int pixelWidth, int pixelHeight) {
            Description = new ImageDescription();
            Description.PixelFormat = PixelFormats.Gray16;
            Width = pixelWidth;
            Height = pixelHeight;
            data = new ushort[Width * Height];
            unsafe {
                fixed (void* pDest = data) {
                    CopyMemory(pDest, pSrcImage.ToPointer(), Buffer.ByteLength(data));
                }
            }
        }

        /// <summary>
        /// Reads Width pixels from a row, then moves stride bytes on from that row's start,
        /// skipping any padding. Width 3 with stride 8 reads 6 bytes and skips 2.
        /// </summary>
        public YCVImage(IntPtr pSrcImage, int stride, int pixelWidth, int pixelHeight) {
            Description = new ImageDescription();
            Description.PixelFormat = System.Windows.Media.PixelFormats.Gray16;
            Width = pixelWidth;
            Height = pixelHeight;
            data = new ushort[Width * Height];
            unsafe {
                byte* buf = (byte*)pSrcImage.ToPointer();
                var i = 0;
                for (var y = 0; y < Height; y++) {
                    ushort* valBuf = (ushort*)buf;
                    for (var x = 0; x < Width; x++) {
                        data[i] = *valBuf;
                        valBuf++;
                        i++;
                    }
                    buf += stride;
                }
            }
        }

        /// <summary>
        /// 画像引き出しによるImageDescriptionの更新を提供する; 16bite GrayScaleに固定する
        /// </summary>
        /// <param name="rfType"></param>
        public void RotateFlip(System.Drawing.RotateFlipType rfType) {
            if (rfType == System.Drawing.RotateFlipType.RotateNoneFlipNone) {
                return;
            }
            // The Bitmap wraps a pinned copy of the buffer whose rows are padded to 4 bytes. It has
            // to be disposed inside the fixed block so GDI+ never sees a moved array.
            var rowBytes = Width * Description.PixelFormat.BitsPerPixel / 8;
            // GDI+ needs a stride that is a multiple of 4, so rows are widened and copied in one
            // by one: width 3 gives 6 bytes, padded to 8.
            var stride = (rowBytes + 3) & ~3;
            var padded = new byte[stride * Height];
            for (var y = 0; y < Height; y++) {
                Buffer.BlockCopy(data, y * rowBytes, padded, y * stride, rowBytes);
            }
            unsafe {
                fixed (void* handleData = data)
                fixed (byte* paddedData = padded) {
                    using (var img = new System.Drawing.Bitmap(Width, Height, stride,
                                                               System.Drawing.Imaging.PixelFormat.Format16bppGrayScale,
                                                               new IntPtr(paddedData))) {
                        img.RotateFlip(rfType);
                        // Rows of the rotated bitmap may carry padding, so each is read at
                        // lockData.Stride but written back packed at newRowBytes.
                        var lockData = img.LockBits(new System.Drawing.Rectangle(0, 0, img.Width, img.Height),
                                                    System.Drawing.Imaging.ImageLockMode.ReadOnly,
                                                    System.Drawing.Imaging.PixelFormat.Format16bppGrayScale);
                        var newRowBytes = img.Width * Description.PixelFormat.BitsPerPixel / 8;
                        for (var y = 0; y < img.Height; y++) {
                            CopyMemory((byte*)handleData + y * newRowBytes,
                                       (byte*)lockData.Scan0.ToPointer() + y * lockData.Stride, newRowBytes);
                        }
                        img.UnlockBits(lockData);
                        // A 90 or 270 degree turn swaps the sizes. Width × Height, and so the
                        // buffer length, is unchanged, which is why the write-back fits the old
                        // array.
                        Width = img.Width;
                        Height = img.Height;
                    }
                }
            }
        }

        #region Property
        /// <summary>
        /// 平均値
        /// </summary>
        public virtual double Mean {
            get {
                // Each partition's sum goes into a ConcurrentBag; the total is divided by the
                // pixel count and rounded half away from zero, so pixels {1, 2} give 1.5, stored
                // as 2. An empty buffer gives NaN.
                if (mean < 0 || loadDarkWidth != Width || loadDarkHeight != Height) {
                    var partitions = PartitionerUtil.CreateImagePartitioner(data.Length);
                    var sums = new ConcurrentBag<double>();
                    Parallel.ForEach(partitions, new Action<Tuple<int, int>>((range)=> {
                        var localsum = 0.0;
                        for (var i = range.Item1; i < range.Item2; i++) {
                            localsum += data[i];
                        }
                        sums.Add(localsum);
                    }));
                    mean = sums.Sum() / data.Length;
                    mean = Math.Round(mean, 0, MidpointRounding.AwayFromZero);// ピクセルに演算子であるので整数丸め込みする
                    // A new mean means the buffer or size changed, so the cached deviation is
                    // dropped as well.
                    rms = -1.0;
                    loadDarkHeight = Height;
                    loadDarkWidth = Width;
                }
                return mean;
            }
        }

        /// <summary>
        /// 画像データの標準偏差
        /// </summary>
        public virtual double StandardDeviation {
            get {
                if (rms < 0.0 || loadDarkWidth != Width || loadDarkHeight != Height) {
                    var sum = 0.0;
                    var sumOfSquares = 0.0;
                    // Mean is read for its cache alone: it brings the cached mean and the size
                    // both caches were taken at up to date. Its rounded value is not used here.
                    _ = Mean;
                    foreach (var item in data) {
                        var val = (double)item;
                        sum += val;
                        sumOfSquares += val * val;
                    }

                    // Population deviation, dividing by the pixel count: pixels {0, 2} give 4/2 −
                    // 1² = 1, so 1.
                    var average = sum / data.Length;
                    // Uses E[x²] − mean² with the exact, unrounded mean; float error below zero on
                    // flat images is taken as zero.
                    rms = Math.Sqrt(Math.Max(0.0, sumOfSquares / data.Length - average * average));
                }
                return rms;
            }
        }
        #endregion
        #region ICloneable
        /// <summary>
        /// MemberCloneでは画像バッファーのコピーに保証がないので独自拡張
        /// </summary>
        public virtual object Clone() {
            // Sizes the clone's buffer from Width and Height but copies 2 × data.Length bytes,
            // which is every byte of the source buffer. Cached statistics and
            // AttachedImageForMapDatabase are not carried over.
            var clonedImage = new YCVImage(Width, Height);
            clonedImage.Description = (ImageDescription)Description.Clone();
            var memoryCopySize = 2 * data.Length;
            Buffer.BlockCopy(data, 0, clonedImage.data, 0, memoryCopySize);
            return clonedImage;
        }
        #endregion
    }
}
