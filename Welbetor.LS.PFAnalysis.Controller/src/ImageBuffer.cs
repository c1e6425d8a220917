/*
 * Caches decoded Y images in memory, keyed by path, image type and optional ROI, so repeated reads
 * skip ImageReader. Entries are evicted least recently used first: keyList holds keys from oldest
 * to newest use, and the dictionary holds the cached originals. Cached images are handed out as
 * clones, so evicting and disposing an original leaves what callers hold alone. Sizes are tracked
 * in megabytes. On 64-bit processes a DispatcherTimer recomputes the limit from physical memory
 * every ten seconds, and a smaller limit evicts at once; on 32-bit processes the limit stays zero.
 * Reads, ticks and Reset share lockObject.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Welbetor.LS.PFAnalysis.Image;
using Microsoft.VisualBasic.Devices;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class ImageBuffer : IDisposable
    {
        /// <summary>
        /// Shared instance; isCurrent marks it so callers can tell it from buffers made with the
        /// public constructor.
        /// </summary>
        private static ImageBuffer current = new ImageBuffer(isCurrent: true);
        public static ImageBuffer Current { get => current; set => current = value; }

        /// <summary>
        /// Created and started only on 64-bit processes and null otherwise, which Dispose and the
        /// finalizer check.
        /// </summary>
        private DispatcherTimer timer;    
        private bool isCurrent;
        private ImageBuffer(bool isCurrent) : this()
        {
            this.isCurrent = isCurrent;
        }

        /// <summary>
        /// Holds the cached originals, which the buffer owns and disposes on eviction or Reset.
        /// </summary>
        private Dictionary<ImageKey, IImage> imageBuffer = new Dictionary<ImageKey, IImage>();
        /// <summary>
        /// Keys in order of use, oldest first; RemoveBuffer evicts from index 0, and a cache hit
        /// moves its key to the end.
        /// </summary>
        private List<ImageKey> keyList = new List<ImageKey>();

        /// <summary>
        /// Limit in megabytes; zero on 32-bit processes.
        /// </summary>
        private int bufferSize;

        /// <summary>
        /// Sum of the cached image sizes in megabytes, each being DataSize divided by 1024*1024.
        /// </summary>
        private double totalDataSize;

        private object lockObject = new object();

        #region クリエーター

        public ImageBuffer()
        {
            if (Environment.Is64BitProcess)
            {
                // Sets the first limit before the timer starts, so reads made before the first
                // tick already have one.
                this.UpdateBufferSize();

                timer = new DispatcherTimer(DispatcherPriority.Normal);
                timer.Interval = TimeSpan.FromSeconds(10);
                timer.Tick += timer_Tick;
                timer.Start();
            }
            else
            {
                // 32bit 版の場合は、常に0Mとする
                this.bufferSize = 0;
            }
        }

        ~ImageBuffer()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        public bool IsCurrent { get { return isCurrent; } }

        public int BufferSize
        {
            get { return bufferSize; }
            set
            {
                // Only a smaller limit evicts; a larger one just lets more images in on later
                // loads. With 700 MB cached and the limit shrinking from 800 to 500, oldest images
                // are dropped until at most 500 MB remain.
                if (bufferSize != value)
                {
                    var oldSize = bufferSize;
                    bufferSize = value;

                    if (oldSize > bufferSize)
                    {
                        this.RemoveBuffer(totalDataSize);
                    }
                }
            }
        }

        public double TotalDataSize { get => totalDataSize; internal set => totalDataSize = value; }

        #endregion

        #region イメージリード

        public IImage ReadYImage(string path, ImageType type, out Exception exception, bool isEnableROI = false, int roiX = 0, int roiY = 0, int roiWidth = 0, int roiHeight = 0)
        {
            lock (lockObject)
            {
                // Keys with ROI disabled match whatever ROI numbers are passed, so a non-ROI read
                // hits the same entry for any coordinates.
                var key = CreateKey(path, type, isEnableROI, roiX, roiY, roiWidth, roiHeight);

                if (imageBuffer.ContainsKey(key))
                {
                    exception = null;
                    return LoadImageFromBuffer(key);
                }
                else
                {
                    // A miss reads from disk and may cache the result; exception is whatever
                    // ImageReader reports.
                    return this.LoadImage(key, out exception);
                }
            }
        }

        private IImage LoadImageFromBuffer(ImageKey key)
        {
            // キーリストをいれかえる
            var image = imageBuffer[key];

            // Moving the key to the end marks it most recently used, so it is evicted last.
            keyList.Remove(key);
            keyList.Add(key);

            // A clone is returned so the caller may change or dispose it while the cached original
            // stays intact.
            return image.Clone() as IImage;

        }

        private IImage LoadImage(ImageKey key, out Exception exception)
        {
            var image = ImageReader.Current.ReadYImage(key.Path, key.Type, out exception, 
                key.EnabledROI, key.ROIX, key.ROIY, key.ROIWidth, key.ROIHeight);

            // Failed reads come back as null and are never cached.
            if (image == null)
            {
                return image;
            }

            // メモリ追加サイズ
            var addSize = image.DataSize / (double)(1024 * 1024);

            // An image larger than the whole limit is returned uncached and uncloned, so the
            // caller owns it. With the zero limit on 32-bit processes this holds for every image
            // of nonzero size.
            if (this.bufferSize < addSize)
            {
                return image;
            }

            // Example: with a 500 MB limit, 450 MB cached and a 100 MB image, the projected total
            // is 550, so oldest entries are dropped until it is 500 or less.
            var tempTotalSize = totalDataSize + addSize;

            // バッファ余力を超える場合は削除する
            this.RemoveBuffer(tempTotalSize);

            imageBuffer.Add(key, image);
            keyList.Add(key);
            totalDataSize += addSize;

            // The original stays in the buffer and the caller gets a clone.
            return image.Clone() as IImage;
        }

        private ImageKey CreateKey(string path, ImageType type,
            bool isEnableROI, int roiX, int roiY, int roiWidth, int roiHeight)
        {
            return new ImageKey()
            {
                Path = path,
                Type = type,
                EnabledROI = isEnableROI,
                ROIX = roiX, ROIY = roiY, ROIWidth = roiWidth, ROIHeight = roiHeight,
            };
        }

        #endregion

        #region バッファサイズの管理

        private void timer_Tick(object sender, EventArgs e)
        {
            lock(lockObject)
            {
                this.UpdateBufferSize();
            }
        }

        private void UpdateBufferSize()
        {
            ComputerInfo info = new ComputerInfo();
            
            // 物理メモリの２０％
            var usablePhysicalMemory = (info.TotalPhysicalMemory*0.2);

            // 現在、ユーザーが利用できる物理メモリ
            var tempAvailablePhysicalMemory = info.AvailablePhysicalMemory + totalDataSize*1024*1024;

            // Cached data is added back to the free memory because the buffer could release it.
            // Example: 16 GB total gives a cap of 20%, 3276.8 MB. If 2 GB is free and nothing is
            // cached, 2048 MB is below the cap and the limit becomes 409 MB; otherwise it would be
            // 3276 MB.
            if(usablePhysicalMemory > tempAvailablePhysicalMemory)
            {
                // 現在ユーザーが利用できるメモリの20%を制限にしておく
                BufferSize = (int) (tempAvailablePhysicalMemory/(double) (1024 * 1024) * 0.2);
            }
            else
            {
                // 物理メモリの２０％を制限する
                BufferSize = (int)(usablePhysicalMemory / (1024.0 * 1024.0));
            }
        }

        /// <summary>
        /// Evicts from the front of keyList, taking each size off both the running total and the
        /// projected total. It stops once the projected total fits the limit, or once the buffer is
        /// empty even if still over.
        /// </summary>
        private void RemoveBuffer(double tempTotalSize)
        {
            // バッファ余力を超える場合は削除する
            while (tempTotalSize > bufferSize && imageBuffer.Count > 0)
            {
                var key = keyList[0];
                var img = imageBuffer[key];

                var size = img.DataSize / (double)(1024 * 1024);

                img.Dispose();
                totalDataSize -= size;
                tempTotalSize -= size;

                keyList.Remove(key);
                imageBuffer.Remove(key);
            }
        }

        public void Reset()
        {
            lock (lockObject)
            {
                // Disposes every cached original and zeroes the size total; the limit and the
                // timer are kept.
                keyList.Clear();

                foreach (var item in imageBuffer)
                {
                    item.Value.Dispose();
                }
                imageBuffer.Clear();

                this.totalDataSize = 0;
            }
        }

        #endregion

        #region IDisposableの実装

        /// <summary>
        /// 中で初期化している場合にDisposeしたほうがいいので追加
        /// </summary>
        public void Dispose()
        {
            // Empties the cache under the lock, then stops the timer so no later tick recomputes
            // the limit.
            this.Reset();

            if (timer != null)
            {
                timer.Stop();
            }
            timer = null;

            GC.SuppressFinalize(this);
        }

        #endregion

        #region 内部クラス

        /// <summary>
        /// Equality compares path, type and ROI flag, and the ROI rectangle only when the flag is
        /// set.
        /// </summary>
        private class ImageKey : IEquatable<ImageKey>
        {
            private string path;
            private ImageType type;

            private bool enabledROI;
            private int roiX;
            private int roiY;
            private int roiWidth;
            private int roiHeight;

            public string Path { get => path; set => path = value; }
            public ImageType Type { get => type; set => type = value; }
            public bool EnabledROI { get => enabledROI; set => enabledROI = value; }
            public int ROIX { get => roiX; set => roiX = value; }
            public int ROIY { get => roiY; set => roiY = value; }
            public int ROIWidth { get => roiWidth; set => roiWidth = value; }
            public int ROIHeight { get => roiHeight; set => roiHeight = value; }

            public override int GetHashCode()
            {
                // Hashes only path and type, which Equals always compares, so equal keys share a
                // hash. Keys that differ only in ROI land in the same bucket and are told apart by
                // Equals.
                return path.GetHashCode() ^ type.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                return (obj is ImageKey) ? Equals((ImageKey)obj) : false;
            }

            public bool Equals(ImageKey other)
            {
                bool result = false;

                // ROIを使用しない場合は、ROIのサイズに関わらずファイルの内容が同一の場合はtrue
                // ROIを使用する場合は、ROIのサイズも含めて、すべての内容がおなじならtrue
                if (this.path == other.path && this.type == other.type && this.enabledROI == other.enabledROI)
                {
                    if (enabledROI)
                    {
                        result = roiX == other.roiX && roiY == other.roiY && roiWidth == other.roiWidth && roiHeight == other.roiHeight;
                    }
                    else
                    {
                        result = true;
                    }
                }

                return result;
            }

        }

        private class ImageKeyAndTime
        {
            private ImageKey key;
            public ImageKey Key { get => key; set => key = value; }

            public DateTime Time { get => time; set => time = value; }

            private DateTime time = DateTime.Now;
        }
        #endregion

    }
}
