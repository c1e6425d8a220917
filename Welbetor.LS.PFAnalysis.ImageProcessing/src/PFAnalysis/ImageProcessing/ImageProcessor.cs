/*
 * Converts between 16-bit image stacks, an OpenCV-backed multi-slice image container and WPF
 * bitmaps, and also saves, loads, clones and combines those containers slice by slice. The 16-bit
 * conversion and the arithmetic methods do their work through ParallelFor. ParallelFor splits an
 * index range into contiguous blocks on thread-pool work items, capped by NumThread, and checks
 * the shared IsStoping flag before each index. A stop request therefore surfaces as an
 * AbortedException once every worker has finished. Several public methods come in pairs: a
 * returning wrapper calls an out-parameter or destination-taking overload, which validates the
 * arguments and does the work. The arithmetic wrappers allocate their output with CreateIImageData
 * and release it again when the operation is aborted.
 */
namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.Imaging;
    using Welbetor.LS.PFAnalysis.Image;
    using System.Security.AccessControl;
    using OpenCvSharp;
    using OpenCvSharp.Blob;
    using Welbetor.LS.PFAnalysis.Region;
    using OpenCvSharp.Extensions;

    /// <summary>
    /// 画像処理の実装クラス。
    /// </summary>

    public partial class ImageProcessor
    {
        /// <summary>
        /// IImageData型のデータ作成時とBitmap型へのデータ変換時に使用する画像のスケールを保持する。
        /// </summary>
        private Point3D pixelRate;

        /// <summary>
        /// 画像処理の終了要求が発生しているか否かを保持する。
        /// true = 終了要求発生中、false = それ以外。
        /// </summary>
        private bool isStoping = false;

        /// <summary>
        /// IImageData型のデータ作成時とBitmap型へのデータ変換時に、
        /// ピクセル レートを取得、設定する。
        /// </summary>

		public Point3D PixelRate
		{
			get
            {
                return pixelRate;
            }
			set
            {
                pixelRate = value;
            }
        }

        /// <summary>
        /// 画像処理の終了要求が発生しているか否かを取得、設定する。
        /// 画像処理獲中に常に参照される要素の為、設定後は終了要求をキャンセルしないとすべての処理がキャンセルされるので注意！！
        /// </summary>

		public bool IsStoping
        {
			get
            {
                // Each ParallelFor call below reads this flag through a lambda before each index.
                // A request set mid-run skips the indices not yet started, but an index already
                // inside its action finishes first.
                return isStoping;
            }
			set
            {
                isStoping = value;
            }
        }

        /// <summary>
        /// IImageData型のデータ作成時とBitmap型へのデータ変換時に、
        /// ThreadPool内の最大Thread数を取得、設定する。
        /// 設定値は1以上であること。
        /// </summary>

        public int NumThread
        {
			get
            {
                // Passed to ParallelFor as the upper bound on workers. The actual worker count is
                // the smaller of this value and the number of jobs, so with 4 here and 3 slices
                // only 3 workers start.
                return numThread;
            }
			set
            {
                // Stored without a check. At 0, ParallelFor starts no workers and runs no index.
                numThread = value;
            }
        }

        /// <summary>
        /// ThreadPool内の最大Thread数を保持する。
        /// 既定値は1であり、設定値は1以上。
        /// </summary>

        private int numThread = 1;

        private readonly int Original_Mode_Threshold_For_Binarize_Morphology = 20;
        private readonly int FFT_Mode_Threshold_For_Binarize_Morphology = 81;

        /// <summary>
        /// コンストラクタ。
        /// 既定値である、3次元（X,Y,Z = 1,1,1）のスケールクラスを使用して、
        /// ImageProcessorクラスのインスタンスを初期化します。
        /// </summary>

        public ImageProcessor()
            : this(new Point3D(1, 1, 1))
        {

        }

        /// <summary>
        /// コンストラクタ。
        /// 指定したスケールクラスを使用して、ImageProcessorクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="rate">
        /// 3次元のスケールクラス。
        /// 値は0以下であってはならない。
        /// </param>

        public ImageProcessor(Point3D rate)
        {
            // The thread count keeps the field default of 1, so ParallelFor work runs on a single
            // pool work item.
            this.pixelRate = rate;
        }

        /// <summary>
        /// コンストラクタ。
        /// 既定値である、3次元（X,Y,Z = 1,1,1）のスケールクラスと
        /// 指定したThread数を使用して、ImageProcessorクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="thread">
        /// ThreadPool内の最大Thread数。
        /// 値は1以上であること。
        /// </param>

        public ImageProcessor(int thread)
            : this(new Point3D(1, 1, 1), thread)
        {

        }

        /// <summary>
        /// コンストラクタ。
        /// 指定したスケールクラスと指定したThread数を使用して、
        /// ImageProcessorクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="rate">
        /// 3次元のスケールクラス。
        /// 値は0以下であってはならない。
        /// </param>
        /// <param name="thread">
        /// ThreadPool内の最大Thread数。
        /// 値は1以上であること。
        /// </param>

        public ImageProcessor(Point3D rate, int thread)
        {
            this.pixelRate = rate;
            // The rate is only stored here; the thread value becomes the worker cap passed to
            // every ParallelFor call below.
            this.numThread = thread;
        }

        /// <summary>
        /// Runs action for each index in [fromInclusive, toExclusive) on up to maxNumThread
        /// thread-pool work items and blocks until all of them finish. Indices are split into
        /// contiguous blocks, one per worker, so each index is visited once and in ascending order
        /// within its block. Exceptions from any index, including the AbortedException raised when
        /// isStopping returns true, are collected without ending the loop. After every worker has
        /// signalled, the earliest queued exception is rethrown and the rest are dropped. An empty
        /// range starts no worker and returns at once.
        /// </summary>
        internal static void ParallelFor(int fromInclusive, int toExclusive, int maxNumThread, Func<bool> isStopping, Action<int> action)
        {
            int numJob = toExclusive - fromInclusive;
            // Capping at the job count keeps any worker from getting an empty block: with 3 jobs
            // and a cap of 4 only 3 workers start, while 10 jobs and a cap of 4 give 4 workers.
            int numThread = numJob < maxNumThread ? numJob : maxNumThread;
            // Shared by all workers; ConcurrentQueue lets them enqueue failures without a lock.
            ConcurrentQueue<Exception> exceptions = new ConcurrentQueue<Exception>();
            // One event per worker, set when its block ends; the calling thread waits on all of
            // them.
            ManualResetEvent[] doneEvents = new ManualResetEvent[numThread];

            Action<object> body = (object threadContext) =>
                {
                    int threadIndex = (int)threadContext;
                    // Integer division spreads the remainder across workers. With 10 jobs and 3
                    // workers, worker 0 gets 0..3, worker 1 gets 3..6 and worker 2 gets 6..10.
                    // Consecutive blocks meet exactly, because each end uses the same formula as
                    // the next worker's start.
                    int startIndex = fromInclusive + (((numJob) * (threadIndex + 0)) / (numThread));
                    int endExclusive = fromInclusive + (((numJob) * (threadIndex + 1)) / (numThread));
                    // Lowered while the block runs and set to Normal afterwards, because pool
                    // threads are reused by later work items.
                    Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                    for (int i = startIndex; i < endExclusive; i++)
                    {
                        try
                        {
                            // Checked before each index, so after a stop request each remaining
                            // index in the block queues its own AbortedException instead of
                            // running.
                            if (isStopping())
                            {
                                throw new AbortedException(MethodBase.GetCurrentMethod().Name);
                            }
                            action(i);
                        }
                        catch (Exception ex)
                        {
                            // Catching here keeps the loop moving to the next index, so this
                            // worker still reaches its done event and the waiting caller is
                            // released.
                            exceptions.Enqueue(ex);
                        }
                    }
                    Thread.CurrentThread.Priority = ThreadPriority.Normal;
                    // Must stay the worker's last step, because the caller closes and disposes
                    // this event as soon as WaitOne returns.
                    doneEvents[threadIndex].Set();
                };

            for (int i = 0; i < numThread; i++)
            {
                // Each event is created before its work item is queued, since the worker sets
                // doneEvents[threadIndex] when it finishes.
                doneEvents[i] = new ManualResetEvent(false);
                // The boxed worker index is passed as the thread context; body unboxes it to pick
                // its block.
                ThreadPool.QueueUserWorkItem(new WaitCallback(body), i);
            }

            for (int i = 0; i < numThread; i++)
            {
                // Waits in index order; a worker that finishes early leaves its event set until
                // the loop reaches it.
                doneEvents[i].WaitOne();
                doneEvents[i].Close();
                doneEvents[i].Dispose();
            }

            Exception lastEx;
            // Only one exception reaches the caller. After a stop request the queue can hold one
            // AbortedException for every skipped index.
            if (exceptions.TryDequeue(out lastEx))
            {
                throw lastEx;
            }
        }

        /// <summary>
        /// ImageStack型の3次元タイフ画像データを３次元画像処理ライブラリ
        /// Welbetor.LS.PFAnalysis.ImageProcessing.IImageData型に変換する。
        /// </summary>
        /// <param name="imageStack">
        /// Welbetor.LS.PFAnalysis.Image.ImageStack型のインスタンス。
        /// nullであってはならない。要素数が0であってはならない。
        /// </param>
        /// <returns>
        /// ImageStackから変換されたWelbetor.LS.PFAnalysis.ImageProcessing.IImageData型のインスタンス。
        /// （ImageStack.Item[i] = IImageData.Image[i]）
        /// 解像度精度は単精度浮動小数点型に変換される。
        /// </returns>

		public IImageData ConvertImageStackToIImageData(ImageStack imageStack)
        {
            IImageData imageData;
            // Delegates to the out overload, which validates the stack, builds an F32 container
            // and disposes the source images.
            ConvertImageStackToIImageData(imageStack, out imageData);
            return imageData;
        }

        /// <summary>
        /// ImageStack型の3次元タイフ画像データを３次元画像処理ライブラリ
        /// Welbetor.LS.PFAnalysis.ImageProcessing.IImageData型に変換する。
        /// </summary>
        /// <param name="imageStack">
        /// Welbetor.LS.PFAnalysis.Image.ImageStack型のインスタンス。
        /// nullであってはならない。要素数が0であってはならない。
        /// </param>
        /// <param name="imageData">
        /// ImageStackから変換されたWelbetor.LS.PFAnalysis.ImageProcessing.IImageData型のインスタンス。
        /// （ImageStack.Item[i] = IImageData.Image[i]）
        /// 解像度精度は単精度浮動小数点型に変換される。
        /// </param>
        public unsafe void ConvertImageStackToIImageData(ImageStack imageStack, out IImageData imageData)
        {
            // 引数チェック
            if (imageStack == null || imageStack.Count == 0)
            {
                throw new ArgumentException("Invalid Parameter", "imageStack");
            }

            // Index.0 -> Index.n
            List<int> indexs = imageStack.Keys.OrderBy(index => index).ToList();

            // ImageStackの先頭のIImageのWidthとHeightを取得する。
            IImage firstImage = imageStack[indexs[0]];
            // The image with the smallest key sets the size of every output slice. With keys 2, 5
            // and 9, output slices 0, 1 and 2 come from keys 2, 5 and 9 in that order, and all
            // slices are expected to share this size.
            int imgWidth = firstImage.Width;
            int imgHeight = firstImage.Height;

            // IImageData（戻り値）のインスタンスを作成。
            OcvImageData imgData = CreateIImageData(ImageType.F32, imgWidth, imgHeight, imageStack.Count) as OcvImageData;

            // IImageData内のIplImageすべてを解析する。
            List<IplImage> dstOImg = imgData.OImage;

            // IImageData内のIplImagesの解析Index。
            // Index.0 -> Index.n
            for (int z = 0; z < dstOImg.Count; z++)
            {
                // 入力の情報を取得
                IImage srcImg = imageStack[indexs[z]];
                // Source rows start at multiples of the image's stride, which may exceed twice the
                // width in bytes, so row addresses come from the stride rather than the width.
                int srcImgStride = srcImg.Stride;
                byte* srcImgDataPtr = (byte*)((IntPtr)srcImg.ImageData).ToPointer();

                // IImageData内のIplImage.ImageDataを解析できる
                // 要素数 = IImageData.Height * IImageData.WidthStepの領域
                IplImage dstImg = dstOImg[z];
                // WidthStep may likewise include padding beyond four bytes per pixel, so each
                // float row starts at y times WidthStep.
                int dstImgWidthStep = dstImg.WidthStep;
                byte* dstImgDataPtr = dstImg.ImageDataPtr;

                // Rows are the parallel unit here: each y is written by one worker and rows never
                // overlap, so the unsafe pointer writes need no locking. Each source pixel is read
                // as a 16-bit unsigned value. After a slice's rows are copied, its source image is
                // disposed, so the caller's stack images are not usable afterwards.
                ParallelFor(0, imgHeight, numThread, () => { return isStoping; },
                    (int y) =>
                    {
                        // スキャンポインタの初期化　Note:画像左下からスキャン。
                        ushort* srcValPtr = (ushort*)(srcImgDataPtr + y * srcImgStride);
                        // A 16-bit value converts to float exactly, so 65535 becomes 65535.0f with
                        // no rounding.
                        float* dstValPtr = (float*)(dstImgDataPtr + y * dstImgWidthStep); // 単精度浮動小数点形のIImageDataに変換。


                        // 画像の幅分繰り返し処理
                        for (int x = 0; x < imgWidth; x++)
                        {
                            // ImageStack値をIImageDataに代入。
                            *dstValPtr = *srcValPtr;

                            // 次の画素へポインタを移動
                            srcValPtr++;
                            dstValPtr++;
                        }
                    });
                ((IDisposable)srcImg).Dispose();
            }

            // 変換の終了
            imageData = imgData;
        }

        /// <summary>
        /// Copies slices into a new ImageStack keyed by z positions taken from zRange as (first,
        /// last, step), or from zIndex alone when it has a value. Slices are read in order from
        /// slice 0 onward, not by their z value. With range (10, 14, 2), keys 10, 12 and 14 get
        /// clones of slices 0, 1 and 2. Each slice is cloned, so the stack holds its own images
        /// apart from imageData. The range must not name more positions than imageData holds.
        /// </summary>
        public void ConvertIImageDataToImageStack(IImageData imageData, Welbetor.LS.PFAnalysis.Image.ImageType imageType, Tuple<int, int, int> zRange, int? zIndex, out ImageStack imageStack)
        {
            if (imageData == null)
            {
                throw new ArgumentException("Invalid Parameter", "imageData");
            }

            OcvImageData imgData = imageData as OcvImageData;

            int width = imgData.Width;
            int height = imgData.Height;
            int num = imgData.NumImages;

            int index = 0;
            imageStack = new ImageStack();

            // A given zIndex collapses the range so the loop starts and ends at that position.
            var range = zIndex.HasValue ? new Tuple<int, int, int>(zIndex.Value, zIndex.Value, zIndex.Value) : zRange;
            for (int z = range.Item1; z <= range.Item2; z += range.Item3)
            {
                // The slice index and the key z advance together; index counts loop passes, not z
                // values.
                IImage img = new OpenCVImage(imgData.OImage[index].Clone(), imageType);
                imageStack[z] = img;
                index += 1;
            }
        }

        /// <summary>
        /// Builds a YRegions result through ImageDataIO.ConvertYRegions from an F32 container. The
        /// starting z is zIndex when it is given and otherwise the start of zRange. zRange always
        /// supplies the step, so it must be non-null even when zIndex has a value.
        /// </summary>
        public YRegions ConvertIImageDataToYRegions(IImageData imageData, string name, string caption, string zTarget, Tuple<int, int, int> zRange, int? zIndex)
        {
            if (imageData == null || imageData.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "imageData");
            }

            var zTaget = zIndex.HasValue ? zIndex.Value : zRange.Item1;

            YRegions recipe = ImageDataIO.ConvertYRegions(
                imageData, name, caption, zTarget, zTaget, zRange.Item3, -1);

            return recipe;
        }
        /// <summary>
        /// IImageData型(３次元画像データ)インスタンスを作成して返す。
        /// </summary>
        /// <param name="type">
        /// 作成するIImageDataの画像精度。8bit符号なし整数型又は単精度浮動小数点形。
        /// </param>
        /// <param name="width">作成するIImageDataの画像幅。値は1以上であること。</param>
        /// <param name="height">作成するIImageDataの画像高さ。値は1以上であること。</param>
        /// <param name="num">作成するIImageDataの画像枚数。値は1以上であること。</param>
        /// <returns>
        /// Welbetor.LS.PFAnalysis.ImageProcessing.IImageData型のインスタンス。
        /// MemberVariable.Image.Count = 引数numの値となる。
        /// </returns>

        public IImageData CreateIImageData(ImageType type, int width, int height, int num)
        {
            IImageData img;
            // Thin wrapper over the out overload, which performs all argument checks.
            CreateIImageData(type, width, height, num, out img);
            return img;
        }

        /// <summary>
        /// IImageData型 (３次元画像データ)インスタンスを作成して返す。
        /// </summary>
        /// <param name="type">
        /// 作成するIImageDataの画像精度。8bit符号なし整数型又は単精度浮動小数点形。
        /// </param>
        /// <param name="width">作成するIImageDataの画像幅。値は1以上であること。</param>
        /// <param name="height">作成するIImageDataの画像高さ。値は1以上であること。</param>
        /// <param name="num">作成するIImageDataの画像枚数。値は1以上であること。</param>
        /// <param name="img">
        /// 指定して画像精度、画像幅、画像高さ、画像枚数のIImageDataインスタンス。
        /// MemberVariable.Image.Count = 引数numの値となる。
        /// </param>

        public void CreateIImageData(ImageType type, int width, int height, int num, out IImageData img)
        {
            // 引数チェック
            if ((ImageType.F32 != type) && (ImageType.U8 != type) && (ImageType.U16 != type))
            {
                // Only these three precisions are accepted. The cast to BitDepth below relies on
                // their enum values matching OpenCV's depth codes; LoadImage applies the same
                // mapping in reverse.
                throw new ArgumentException("Invalid Parameter", "type");
            }
            if (width < 1)
            {
                throw new ArgumentException("Invalid Parameter", "width");
            }
            if (height < 1)
            {
                throw new ArgumentException("Invalid Parameter", "height");
            }
            if (num < 1)
            {
                throw new ArgumentException("Invalid Parameter", "num");
            }

            // 作成するIImageDataの入れ物の生成
            OcvImageData imgData = new OcvImageData();
            imgData.Type = type;
            imgData.Width = width;
            imgData.Height = height;
            imgData.NumImages = num;

            for (int i = 0; i < num; i++)
            {
                try
                {
                    // Each slice is a separate single-channel image of width by height at the
                    // chosen depth, so OImage.Count ends up equal to num.
                    IplImage iplImg = Cv.CreateImage(Cv.Size(width, height), (BitDepth)type, 1);
                    imgData.OImage.Add(iplImg);
                }
                catch (OpenCVException e)
                {
                    // OpenCV allocation failures are rethrown as a plain Exception carrying
                    // OpenCV's message, so callers cannot catch OpenCVException from this method.
                    throw new Exception("Out Of Memory: " + e.ErrMsg);
                }
            }

            // 代入
            img = imgData;
        }

        /// <summary>
        /// IImageData型の3次元画像データを3次元PFRegion型のデータ（Bitmap形式の2次元画像３次元データ）に変換する。
        /// </summary>
        /// <param name="img">
        /// 変換する画像。画像精度は単精度浮動小数点型でなければならない。
        /// </param>
        /// <returns>ImageData内のZstackLinkから作成したラベル情報を元に作成したBitmap。</returns>
        public List<BitmapSource> CreateRegionBitmapData(IImageData img)
        {
            List<BitmapSource> bitData;
            // Delegates to the out overload, which requires an F32 container with a non-empty
            // ZstackLink.
            CreateRegionBitmapData(img, out bitData);
            return bitData;
        }

        /// <summary>
        /// IImageData型の3次元画像データを3次元PFRegion型のデータ（Bitmap形式の2次元画像３次元データ）に変換する。
        /// </summary>
        /// <param name="img">
        /// 変換する画像。
        /// 画像精度は単精度浮動小数点型以外であってはならない。
        /// ImageData内のZstackLinkの要素数が0です。
        /// 先に解析関数を利用してZstackLinkの要素数が1以上でなければならない。
        /// </param>
        /// <param name="bitData">
        /// ImageData内のZstackLinkから作成したラベル情報を元に作成したBitmap。
        /// </param>
        public unsafe void CreateRegionBitmapData(IImageData img, out List<BitmapSource> bitData)
        {
            if (img == null || img.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }

            OcvImageData imgData = img as OcvImageData;

            if (imgData.ZstackLink.Count == 0)
            {
                throw new ArgumentException("Invalid Parameter (ZstackLink.Count == 0)", "img");
            }

            // 連結解析結果の全ラベルを異なる色で表示
            bitData = new List<BitmapSource>();
            // One Bgra32 bitmap per slice at 96 dpi, so bitmap pixels map one to one onto slice
            // pixels. Pixels that no label claims keep the bitmap's initial contents.
            WriteableBitmap[] temp = new WriteableBitmap[imgData.OImage.Count];
            for (int i = 0; i < imgData.OImage.Count; i++)
            {
                temp[i] = new WriteableBitmap(
                    imgData.OImage[i].Width,
                    imgData.OImage[i].Height,
                    96,
                    96,
                    PixelFormats.Bgra32, null);
            }

            // Each entry s of ZstackLink groups 2D labels from different slices that belong
            // together, and all of them get one color. The color is chosen by s modulo the size of
            // colorList, so colors repeat once s reaches that size.
            for (int s = 0; s < imgData.ZstackLink.Count; s++)
            {
                foreach (var labelInfo in imgData.ZstackLink.Values[s])
                {
                    // Z selects both the slice to search and the bitmap to paint; Label2D is the
                    // value searched for in that slice.
                    int imgIndex = labelInfo.Z;
                    uint label = labelInfo.Label2D;

                    // 表示
                    temp[imgIndex].Lock();
                    temp[imgIndex].AddDirtyRect(new Int32Rect(0, 0, temp[imgIndex].PixelWidth, temp[imgIndex].PixelHeight));
                    byte* dstImgPtr = (byte*)temp[imgIndex].BackBuffer.ToPointer();
                    byte* srcImgPtr = imgData.OImage[imgIndex].ImageDataPtr;

                    // The blob's bounding box from Feature2D limits the scan. It is inclusive at
                    // both ends, so a blob from x 3 to 3 still covers one column.
                    uint blobMinX = imgData.Feature2D.BlobsMinX[labelInfo];
                    uint blobMaxX = imgData.Feature2D.BlobsMaxX[labelInfo];
                    uint blobMinY = imgData.Feature2D.BlobsMinY[labelInfo];
                    uint blobMaxY = imgData.Feature2D.BlobsMaxY[labelInfo];

                    for (uint y = blobMinY; y <= blobMaxY; y++)
                    {
                        for (uint x = blobMinX; x <= blobMaxX; x++)
                        {
                            // Slice cells are read as 32-bit unsigned integers rather than floats,
                            // so a match expects the label number stored as its integer bit
                            // pattern. The byte offset is WidthStep times y plus 4 times x.
                            if (*((uint*)(srcImgPtr + imgData.OImage[imgIndex].WidthStep * y + x * sizeof(uint))) == label)
                            {
                                // Bgra32 stores four bytes per pixel in B, G, R, A order. With a
                                // stride of 400, pixel (5, 2) starts at byte 820.
                                Color c = colorList[s % colorList.Count];
                                *(dstImgPtr + temp[imgIndex].BackBufferStride * y + 4 * x) = c.B;
                                *(dstImgPtr + temp[imgIndex].BackBufferStride * y + 4 * x + 1) = c.G;
                                *(dstImgPtr + temp[imgIndex].BackBufferStride * y + 4 * x + 2) = c.R;
                                *(dstImgPtr + temp[imgIndex].BackBufferStride * y + 4 * x + 3) = c.A;
                            }
                        }
                    }

                    // Each Lock is paired with this Unlock before the next label, which may target
                    // the same bitmap.
                    temp[imgIndex].Unlock();
                }
            }
            // Bitmaps are returned in slice order, so bitData[i] shows slice i.
            for (int i = 0; i < imgData.OImage.Count; i++)
            {
                bitData.Add(temp[i]);
            }
        }

        /// <summary>
        /// IImageData型の3次元画像データを3次元Bitmap型（Bitmap形式の2次元画像３次元データ）に変換する。
        /// </summary>
        /// <param name="img">変換する画像。</param>
        /// <param name="bitData">変換された画像を表示するためのリスト</param>
        public void ConvertIImageDataToBitmapData(IImageData img, out List<BitmapSource> bitData)
        {
            if (img == null)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }
            PixelFormat format;

            // Only F32 and U8 map to a WPF gray format; U16 and any other type are rejected before
            // any bitmap is built.
            if (img.Type == ImageType.F32)
            {
                format = PixelFormats.Gray32Float;
            }
            else if (img.Type == ImageType.U8)
            {
                format = PixelFormats.Gray8;
            }
            else
            {
                throw new ArgumentException("Invalid Parameter (img.Type)", "img");
            }

            OcvImageData imgData = img as OcvImageData;

            bitData = new List<BitmapSource>();

            for (int i = 0; i < imgData.OImage.Count; i++)
            {
                // One bitmap per slice, in slice order and in the format chosen above.
                WriteableBitmap temp = imgData.OImage[i].ToWriteableBitmap(format);
                bitData.Add(temp);
            }
        }

        /// <summary>
        /// 3次元Bitmap型データをファイルに保存する。
        /// </summary>
        /// <param name="fileNames">保存するファイル名の一覧。</param>
        /// <param name="bitData">保存する3次元Bitmap形式データ。</param>
        public void SaveBitmapData(List<string> fileNames, List<BitmapSource> bitData)
        {
            if (fileNames == null)
            {
                throw new ArgumentException("Invalid Parameter", "fileNames");
            }

            if (bitData == null)
            {
                throw new ArgumentException("Invalid Parameter", "bitData");
            }

            // File names and bitmaps pair by index, so the counts must be equal.
            if (fileNames.Count != bitData.Count)
            {
                throw new ArgumentException("Invalid Parameter (fileNames.Count != bitData.Count)", "fileNames, bitData");
            }

            for (int i = 0; i < fileNames.Count; i++)
            {
                // FileMode.Create replaces an existing file. The using block closes the stream
                // even when encoding fails.
                using (FileStream stream = new FileStream(fileNames[i], FileMode.Create, FileAccess.Write))
                {
                    // Each bitmap is written as a single-frame BMP whatever extension the file
                    // name carries.
                    BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitData[i]));
                    encoder.Save(stream);
                }
            }
        }

        /// <summary>
        /// IImageData型のデータ（画像と付帯情報）をイメージバイナリファイルに保存。
        /// データ転送・研究用途を想定しているため、FF(Fine Structure ファイル)形式で保存する。
        /// </summary>
        /// <param name="fileName">ファイルを保存する場所</param>
        /// <param name="img">保存するデータ。</param>
        public void SaveIImageData(string fileName, IImageData img)
        {
            if (fileName == null)
            {
                throw new ArgumentException("Invalid Parameter", "fileName");
            }

            if (img == null)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }

            // Format and contents are decided by ImageDataIO.Save; this method only checks for
            // null arguments.
            ImageDataIO.Save(fileName, img);
        }

        /// <summary>
        /// IImageData型のデータ（画像）をファイルに保存。
        /// </summary>
        /// <param name="fileNames">保存するファイル名と保存先ディレクトリ情報を含む一覧。</param>
        /// <param name="img">保存するデータ。</param>
        public void SaveImage(List<string> fileNames, IImageData img)
        {
            if (fileNames == null)
            {
                throw new ArgumentException("Invalid Parameter", "fileNames");
            }

            if (img == null)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }

            // One file name per slice, matched by index.
            if (fileNames.Count != img.NumImages)
            {
                throw new ArgumentException("Invalid Parameter (fileNames.Count != img.NumImages)", "fileNames, img");
            }

            OcvImageData imgData = img as OcvImageData;

            for (int i = 0; i < fileNames.Count; i++)
            {
                if (img.Type == ImageType.F32)
                {
                    // ImageData to BitmapData
                    IplImage iplTemp = Cv.CreateImage(
                        Cv.Size(imgData.OImage[i].Width, imgData.OImage[i].Height), BitDepth.U8, 4);
                    // The float slice's raw bytes are copied into a 4-channel 8-bit image of the
                    // same size, so each 32-bit value becomes one four-byte pixel. The saved file
                    // keeps the float bit patterns, not a gray rendering; LoadImage reverses this
                    // for 4-channel 8-bit files.
                    iplTemp.CopyPixelData(imgData.OImage[i].ImageData);

                    // Save Image
                    Cv.SaveImage(fileNames[i], iplTemp);

                    // Another Image for ch1,ch2,ch3,ch4
                    IplImage iplCh1 = Cv.CreateImage(
                        Cv.Size(imgData.OImage[i].Width, imgData.OImage[i].Height), BitDepth.U8, 1);
                    IplImage iplCh2 = Cv.CreateImage(
                        Cv.Size(imgData.OImage[i].Width, imgData.OImage[i].Height), BitDepth.U8, 1);
                    IplImage iplCh3 = Cv.CreateImage(
                        Cv.Size(imgData.OImage[i].Width, imgData.OImage[i].Height), BitDepth.U8, 1);
                    IplImage iplCh4 = Cv.CreateImage(
                        Cv.Size(imgData.OImage[i].Width, imgData.OImage[i].Height), BitDepth.U8, 1);

                    // Split sends channel 0 to iplCh1 through channel 3 to iplCh4. These are saved
                    // into the CH1_R to CH4_A folders next to the main file, under the same file
                    // name.
                    Cv.Split(iplTemp, iplCh1, iplCh2, iplCh3, iplCh4);
                    string ch1path = Path.GetDirectoryName(fileNames[i]) + @"\CH1_R";
                    string ch2path = Path.GetDirectoryName(fileNames[i]) + @"\CH2_G";
                    string ch3path = Path.GetDirectoryName(fileNames[i]) + @"\CH3_B";
                    string ch4path = Path.GetDirectoryName(fileNames[i]) + @"\CH4_A";

                    // Folders are created only when missing, so repeated saves into the same
                    // directory reuse them.
                    if (!Directory.Exists(ch1path))
                        Directory.CreateDirectory(ch1path);

                    if (!Directory.Exists(ch2path))
                        Directory.CreateDirectory(ch2path);

                    if (!Directory.Exists(ch3path))
                        Directory.CreateDirectory(ch3path);

                    if (!Directory.Exists(ch4path))
                        Directory.CreateDirectory(ch4path);

                    string fileName = Path.GetFileName(fileNames[i]);
                    Cv.SaveImage(Path.Combine(ch1path, fileName), iplCh1);
                    Cv.SaveImage(Path.Combine(ch2path, fileName), iplCh2);
                    Cv.SaveImage(Path.Combine(ch3path, fileName), iplCh3);
                    Cv.SaveImage(Path.Combine(ch4path, fileName), iplCh4);

                    // These temporary images belong to no container and are released here after
                    // every save for this slice.
                    Cv.ReleaseImage(iplTemp);
                    Cv.ReleaseImage(iplCh1);
                    Cv.ReleaseImage(iplCh2);
                    Cv.ReleaseImage(iplCh3);
                    Cv.ReleaseImage(iplCh4);
                }

                else if (img.Type == ImageType.U8)
                {
                    // U8 slices are saved as they are, with no channel folders.
                    Cv.SaveImage(fileNames[i], imgData.OImage[i]);
                }
                else
                {
                    // All slices share one type, so U16 data is rejected on the first slice before
                    // any file is written.
                    throw new ArgumentException("Invalid Parameter (img.Type)", "img");
                }
            }
        }

        /// <summary>
        /// IImageData型のデータ（画像と付帯情報）をイメージバイナリファイルから読み込む。
        /// データ転送・研究用途を想定しているため、FF(Fine Structure ファイル)形式で保存してあるもの
        /// </summary>
        /// <param name="fileName">ファイルを読み込む場所</param>
        /// <returns>ファイルから作成したIImageData</returns>
        public IImageData LoadIImageData(string fileName)
        {
            IImageData img;
            LoadIImageData(fileName, out img);
            return img;
        }

        /// <summary>
        /// IImageData型のデータ（画像と付帯情報）をイメージバイナリファイルから読み込む。
        /// データ転送・研究用途を想定しているため、FF(Fine Structure ファイル)形式で保存してあるもの
        /// </summary>
        /// <param name="fileName">ファイルを読み込む場所</param>
        /// <param name="img">ファイルから作成したIImageData</param>
        public void LoadIImageData(string fileName, out IImageData img)
        {
            if (fileName == null)
            {
                throw new ArgumentException("Invalid Parameter", "fileName");
            }

            img = ImageDataIO.Read(fileName);
        }

        /// <summary>
        /// ファイルから画像を読み込む。
        /// </summary>
        /// <param name="fileNames">読み込む画像の場所を示す一覧</param>
        /// <returns>読み込んだ画像から作成したIImageData</returns>
        public IImageData LoadImage(List<string> fileNames)
        {
            IImageData img;
            LoadImage(fileNames, out img);
            return img;
        }

        /// <summary>
        /// ファイルから画像を読み込む。ピッチ情報は含まれない。
        /// </summary>
        /// <param name="fileNames">読み込む画像の場所を示す一覧</param>
        /// <param name="img">読み込んだ画像から作成したIImageData</param>
        public void LoadImage(List<string> fileNames, out IImageData img)
        {
            if (fileNames == null || fileNames.Count == 0)
            {
                throw new ArgumentException("Invalid Parameter", "fileNames");
            }

            OcvImageData imgData = new OcvImageData();

            for (int i = 0; i < fileNames.Count; i++)
            {
                // Each path is checked just before it is loaded, so a missing later file ends the
                // call after the earlier files were read.
                if (!File.Exists(fileNames[i]))
                {
                    throw new ArgumentException("Invalid Parameter (No File)", "fileNames");
                }
                try
                {
                    // Unchanged keeps the file's own channel count and depth, which decides the
                    // branch taken below.
                    IplImage iplTemp = Cv.LoadImage(fileNames[i], LoadMode.Unchanged);

                    if (iplTemp.NChannels == 4 && iplTemp.Depth == BitDepth.U8)
                    {
                        // A 4-channel 8-bit file is read back as one float channel by reusing its
                        // bytes, which reverses SaveImage's F32 path. The width stays the same
                        // because four bytes per pixel match one float.
                        IplImage iplNew = Cv.CreateImage(iplTemp.Size, BitDepth.F32, 1);
                        iplNew.CopyPixelData(iplTemp.ImageData);
                        imgData.OImage.Add(iplNew);
                        Cv.ReleaseImage(iplTemp);
                    }
                    else if (iplTemp.NChannels == 1 && iplTemp.Depth == BitDepth.U8)
                    {
                        // Single-channel 8-bit images are kept as loaded, so the container becomes
                        // U8 when such a file comes first.
                        imgData.OImage.Add(iplTemp);
                    }
                    else if (iplTemp.Depth == BitDepth.U16)
                    {
                        IplImage iplNew = Cv.CreateImage(iplTemp.Size, BitDepth.F32, 1);
                        // CvtScale with its default scale of 1 converts each 16-bit value to the
                        // same float, so 1000 becomes 1000.0.
                        Cv.CvtScale(iplTemp, iplNew);
                        imgData.OImage.Add(iplNew);
                        Cv.ReleaseImage(iplTemp);
                    }
                    else
                    {
                        // This ArgumentException is not an OpenCVException, so it passes the catch
                        // below unchanged.
                        throw new ArgumentException("Invalid Parameter (Load File)", "fileNames");
                    }
                }
                catch (OpenCVException e)
                {
                    // OpenCV failures during load are rethrown as a plain Exception carrying
                    // OpenCV's message.
                    throw new Exception("Out Of Memory: " + e.ErrMsg);
                }
            }

            // Type and size come from the first loaded image only. The cast from OpenCV depth to
            // ImageType mirrors the one in CreateIImageData.
            imgData.Type = (ImageType)imgData.OImage[0].Depth;
            imgData.Width = imgData.OImage[0].Width;
            imgData.Height = imgData.OImage[0].Height;
            imgData.NumImages = imgData.OImage.Count;

            img = imgData;
        }

        /// <summary>
        /// 不要になったImageData型のデータを解放
        /// </summary>
        /// <param name="img">解放するImageData</param>
        public void ReleaseIImageData(IImageData img)
        {
            // Null is accepted and ignored, so callers can release without checking first.
            if (img != null)
            {
                img.Dispose();
            }
        }

        /// <summary>
        /// ImageData型のデータを複製
        /// </summary>
        /// <param name="img">複製するImageData</param>
        public IImageData CloneIImageData(IImageData img)
        {
            if (img == null)
            {
                throw new ArgumentException("Invalid Parameter", "img");
            }
            // How deep the copy goes depends on the container's own Clone implementation.
            return (IImageData)img.Clone();
        }

        /// <summary>
        /// 2つのImageData同士を要素ごとに加算し、結果を新しいImageDataとして返す。
        /// </summary>
        public IImageData AddImage(IImageData src1, IImageData src2)
        {
            // The output takes src1's type, size and slice count. Only an AbortedException
            // releases it before rethrowing; other exceptions propagate without releasing it.
            IImageData output = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);
            try
            {
                AddImage(src1, src2, output);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(output);
                throw ex;
            }
            return output;
        }

        /// <summary>
        /// 2つのImageData同士をそれぞれ要素ごとに加算処理する。加算結果はdstに代入する。
        /// </summary>
        /// <param name="src1">被加算数。ImageData型。</param>
        /// <param name="src2">加算数。ImageData型。</param>
        /// <param name="dst">加算結果。ImageData型。</param>

        public void AddImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }
            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }
            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            // Types must match across all three containers, but sizes and slice counts are not
            // compared. The loop runs over src1's slices, so src2 and dst need at least as many.
            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }
            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Slices are the parallel unit: each index adds one slice pair into the matching dst
            // slice. For U8 data OpenCV saturates the result, so 200 plus 100 gives 255.
            ParallelFor(0, o_src1.OImage.Count, numThread, () => { return isStoping; },
                (int i) => { Cv.Add(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]); });
        }

        /// <summary>
        /// ImageData型の画像と定数値を要素ごとに加算し、結果を新しいImageDataとして返す。
        /// </summary>
        public IImageData AddSImage(IImageData src, double value)
        {
            // Same allocation and abort handling as AddImage, with src as the template for the
            // output.
            IImageData output = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);
            try
            {
                AddSImage(src, value, output);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(output);
                throw ex;
            }
            return output;
        }

        /// <summary>
        /// ImageData型の画像と定数値の画像を要素ごとに加算する。
        /// </summary>
        /// <param name="src">被加算数。ImageData型の画像データ。</param>
        /// <param name="value">加算数。定数値。</param>
        /// <param name="dst">加算後の結果。ImageData型の画像データ。</param>
        public void AddSImage(IImageData src, double value, IImageData dst)
        {
            if (src == null)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            if (src.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src.Type != dst.Type)", "src, dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            // CvScalar(value) fills only the first component, which is the one applied to
            // single-channel slices.
            CvScalar scale = new CvScalar(value);

            // Adds value to every pixel of each slice in parallel; a float pixel of 1.5 plus a
            // value of 2 gives 3.5.
            ParallelFor(0, o_src.OImage.Count, numThread, () => { return isStoping; },
                (int i) => { Cv.AddS(o_src.OImage[i], scale, o_dst.OImage[i]); });
        }

        /// <summary>
        /// 2つのImageData同士を要素ごとに減算し、結果を新しいImageDataとして返す。
        /// </summary>
        public IImageData SubImage(IImageData src1, IImageData src2)
        {
            IImageData output = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);
            try
            {
                // Same allocation and abort handling as AddImage.
                SubImage(src1, src2, output);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(output);
                throw ex;
            }
            return output;
        }

        /// <summary>
        /// 2つのImageData同士を要素ごとに減算する。結果をImageDataに代入して返す。
        /// </summary>
        /// <param name="src1">被減算数。ImageData型の画像データ。</param>
        /// <param name="src2">減算数。ImageData型の画像データ。</param>
        /// <param name="dst">減算結果。ImageData型の画像データ。</param>
        public void SubImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }
            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }
            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }
            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // dst = src1 - src2 per slice. For U8 data negative results clamp to 0, so 10 minus 30
            // gives 0.
            ParallelFor(0, o_src1.OImage.Count, numThread, () => { return isStoping; },
                (int i) => { Cv.Sub(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]); });
        }

        /// <summary>
        /// ImageData型の画像から定数値を要素ごとに減算し、結果を新しいImageDataとして返す。
        /// </summary>
        public IImageData SubSImage(IImageData src, double value)
        {
            IImageData output = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);
            try
            {
                // Same allocation and abort handling as AddSImage.
                SubSImage(src, value, output);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(output);
                throw ex;
            }
            return output;
        }

        /// <summary>
        /// ImageData型の画像と定数値の画像を要素ごとに減算する。
        /// </summary>
        /// <param name="src">被減算数。ImageData型の画像データ。</param>
        /// <param name="value">減算数。定数値。</param>
        /// <param name="dst">減算結果。ImageData型の画像データ。</param>
        public void SubSImage(IImageData src, double value, IImageData dst)
        {
            if (src == null)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            if (src.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src.Type != dst.Type)", "src, dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            CvScalar scale = new CvScalar(value);

            // Subtracts value from every pixel; a float pixel of 5.5 with a value of 2 becomes
            // 3.5.
            ParallelFor(0, o_src.OImage.Count, numThread, () => { return isStoping; },
                (int i) => { Cv.SubS(o_src.OImage[i], scale, o_dst.OImage[i]); });
        }

        /// <summary>
        /// 2つのImageData同士を要素ごとに乗算し、結果を新しいImageDataとして返す。
        /// </summary>
        public IImageData MulImage(IImageData src1, IImageData src2)
        {
            IImageData output = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);
            try
            {
                // Same allocation and abort handling as AddImage.
                MulImage(src1, src2, output);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(output);
                throw ex;
            }
            return output;
        }

        /// <summary>
        /// ImageData型の2つの画像を要素ごとに乗算する。
        /// </summary>
        /// <param name="src1">被乗算数。ImageData型の画像データ。</param>
        /// <param name="src2">乗算数。ImageData型の画像データ。</param>
        /// <param name="dst">乗算結果。ImageData型の画像データ。</param>

        public void MulImage(IImageData src1, IImageData src2, IImageData dst)
        {
            if (src1 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src1");
            }
            if (src2 == null)
            {
                throw new ArgumentException("Invalid Parameter", "src2");
            }
            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            if (src1.Type != src2.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != src2.Type)", "src1, src2");
            }
            if (src1.Type != dst.Type)
            {
                throw new ArgumentException("Invalid Parameter (src1.Type != dst.Type)", "src1, dst");
            }

            OcvImageData o_src1 = src1 as OcvImageData;
            OcvImageData o_src2 = src2 as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            // Cv.Mul with its default scale of 1 multiplies pixel by pixel rather than as a matrix
            // product, so 3 times 4 gives 12.
            ParallelFor(0, o_src1.OImage.Count, numThread, () => { return isStoping; },
                (int i) => { Cv.Mul(o_src1.OImage[i], o_src2.OImage[i], o_dst.OImage[i]); });
        }

        /// <summary>
        /// ImageData型の画像と定数値を要素ごとに乗算し、結果を新しいImageDataとして返す。
        /// </summary>
        public IImageData MulSImage(IImageData src, double value)
        {
            IImageData output = CreateIImageData(src.Type, src.Width, src.Height, src.NumImages);
            try
            {
                // Same allocation and abort handling as AddSImage.
                MulSImage(src, value, output);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(output);
                throw ex;
            }
            return output;
        }

        /// <summary>
        /// ImageData型の画像と定数値の画像を要素ごとに乗算する。
        /// </summary>
        /// <param name="src">被乗算数。ImageData型の画像データ。</param>
        /// <param name="value">乗算数。定数値。</param>
        /// <param name="dst">乗算結果。ImageData型の画像データ</param>
        public void MulSImage(IImageData src, double value, IImageData dst)
        {
            if (src == null)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (dst == null)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;
            CvScalar scale = new CvScalar(value);

            // The scalar is turned back into its first component and passed as CvtScale's scale,
            // so each slice gives dst = src times value, converted to dst's depth.
            ParallelFor(0, o_src.OImage.Count, numThread, () => { return isStoping; },
                (int i) => { Cv.CvtScale(o_src.OImage[i], o_dst.OImage[i], (double)scale); });
        }

        /// <summary>
        /// 2つのImageData同士を要素ごとに除算し、結果を新しいImageDataとして返す。
        /// </summary>
        public IImageData DivImage(IImageData src1, IImageData src2)
        {
            IImageData output = CreateIImageData(src1.Type, src1.Width, src1.Height, src1.NumImages);
            try
            {
                // Allocates from src1 like the other wrappers and delegates to the three-argument
                // DivImage overload, releasing the output only on AbortedException.
                DivImage(src1, src2, output);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(output);
                throw ex;
            }
            return output;
        }
    }
}
