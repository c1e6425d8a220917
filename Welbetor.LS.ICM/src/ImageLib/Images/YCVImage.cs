using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// YCVImageクラス
    /// </summary>
    public class YCVImage : ICloneable
    {
        /// <summary>
        /// ディスプレイ解像度
        /// </summary>
        public static readonly int Dpi = 96;

        public ushort[] data;
        private double mean = -1;

        private int loadDarkWidth = int.MinValue;
        private int loadDarkHeight = int.MinValue;

        [DllImport("kernel32.dll", EntryPoint = "CopyMemory", SetLastError = false)]
        private static extern unsafe void CopyMemory(void* dst, void* src, int size);
        private double rms = -1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public YCVImage()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="width">イメージ幅</param>
        /// <param name="height">イメージ高さ</param>
        public YCVImage(int width, int height)
        {
            Width = width;
            Height = height;
            data = new ushort[width * height];

            Description = new ImageDescription();
        }

        public YCVImage AttachedImageForMapDatabase { get; set; }
        

        /// <summary>
        /// YCVImage ピクセル値取得
        /// </summary>
        public virtual ushort[] Data
        {
            get { return data; }
            set { data = value; mean = -1; rms = -1; }
        }

        /// <summary>
        /// YCVImage 幅取得
        /// </summary>
        public virtual int Width { get; set; }

        /// <summary>
        /// YCVImage 高さ取得
        /// </summary>
        public virtual int Height { get; set; }

        /// <summary>
        /// イメージの記述情報
        /// </summary>
        public virtual ImageDescription Description { get; set; }

        /// <summary>
        /// 平均値を取得または設定 
        /// –1の場合は算出前,境界条件が入っている場合設定された値を返す
        /// </summary>
        public virtual double Mean
        {
            get
            {
                // The cached mean is recomputed when Width or Height change or new pixel data is
                // assigned.
                if (mean < 0 || loadDarkWidth != this.Width || loadDarkHeight != this.Height)
                {
                    var sums = new ConcurrentBag<double>();
                    // Each partition adds its own partial sum, so the total does not depend on
                    // thread order.
                    Parallel.ForEach(PartitionerUtil.CreateImagePartitioner(data.Length), range =>
                    {
                        double sum = 0.0;
                        for (int i = range.Item1; i < range.Item2; i++)
                        {
                            sum += data[i];
                        }

                        sums.Add(sum);
                    });

                    mean = sums.Sum() / data.Length;
                    // The mean is rounded to a whole number.
                    mean = Math.Round(mean, 0, MidpointRounding.AwayFromZero);
                    rms = -1;
                    loadDarkHeight = this.Height;
                    loadDarkWidth = this.Width;
                }

                return mean;
            }
        }

        /// <summary>
        /// 標準偏差を取得する
        /// –1の場合は算出前
        /// </summary>

        public virtual double StandardDeviation
        {

            get
            {
                // The value is cached and recomputed when data or size changes.
                if (rms == (-1) || loadDarkWidth != this.Width || loadDarkHeight != this.Height)
                {
                    double sum = 0.0;
                    double s = 0.0;
                    // Mean is read for its cache alone: it brings the cached mean and the size
                    // both caches were taken at up to date. Its rounded value is not used here.
                    _ = this.Mean;
                    for (int i = 0; i < data.Length; i++)
                    {
                        double x = data[i];
                        s += x;
                        sum += x * x;
                    }

                    double m = s / data.Length;
                    // This is the population form, sqrt(E[x²] - m²), with m the exact mean.
                    this.rms = Math.Sqrt(Math.Max(0.0, sum / data.Length - m * m));
                }

                return rms;
            }

        }

        /// <summary>
        /// オブジェクトを複製する.
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            YCVImage ret = new YCVImage(Width, Height);
            ret.Description = (ImageDescription)this.Description.Clone();
            // The byte count is two per ushort pixel, for example 4 pixels copy 8 bytes.
            int count = 2 * data.Length;
            Buffer.BlockCopy(data, 0, ret.data, 0, count);

            return ret;
        }
    }
}
