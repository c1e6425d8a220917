/*
 * Holds one class's sample images, keeps SampleCount equal to their number, and renders each
 * registered float image as an 8-bit grayscale bitmap of its centre square.
 * CreateViewAndRegistrateSample crops the centre into a temporary image, renders it on the
 * dispatcher thread when called from a background thread, and stores the full image in an
 * MLSampleImage, which then owns and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Collections.ObjectModel;

using Welbetor.LS.PFAnalysis.Image;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// クラスのビューモデルクラス
    /// </summary>
    public class MLFilterSVMSegClassViewModel : MLCommonClass, IDisposable
    {

        /// <summary>
        /// サンプル数
        /// </summary>
        private int sampleCount;
        /// <summary>
        /// サンプル数
        /// </summary>
        public int SampleCount
        {
            get
            {
                return this.sampleCount;
            }
            set
            {
                this.sampleCount = value;
                // The change notification lets bindings show the new count.
                this.RaisePropertyChanged("SampleCount");
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MLFilterSVMSegClassViewModel()
        {
            this.SampleViews = new ObservableCollection<MLCommonSampleImage>();
            // The handler updates SampleCount after every add, remove or clear; Dispose
            // unsubscribes it.
            this.SampleViews.CollectionChanged += sampleViews_CollectionChanged;
        }

        /// <summary>
        /// サンプルが変更したときに数も更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void sampleViews_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.SampleCount = this.SampleViews.Count;
        }

        /// <summary>
        /// サンプルの登録
        /// </summary>
        public BitmapSource CreateViewAndRegistrateSample(Welbetor.LS.PFAnalysis.Image.YImage obj, double min, double max, int imageWidth, int cutWidth)
        {

            // The crop is a cutWidth square of 32-bit floats used only for rendering and disposed
            // once the bitmap exists.
            var cut = new Welbetor.LS.PFAnalysis.Image.YImage(ImageType.F32, cutWidth, cutWidth);
            CutYImage(obj, cut);

            // WriteableBitMapを作成する。
            BitmapSource bitmap = CreateImageBitmap(cut, min, max, 1);
            cut.Dispose();

            MLSampleImage s = new MLSampleImage();
            s.Width = imageWidth;
            s.Height = imageWidth;
            s.BitmapSource = bitmap;
            s.IsSelected = false;
            s.ContrastMin = min;
            s.ContrastMax = max;
            // The full-size image, not the crop, is kept; feature vectors are later computed from
            // it.
            s.SampleImage = obj;
            this.SampleViews.Add(s);

            return bitmap;
        }

        /// <summary>
        /// YImage切り取り
        /// </summary>
        /// <param name="src"></param>
        /// <param name="dst"></param>
        private unsafe static void CutYImage(YImage src, YImage dst)
        {
            // The offset centres the crop: a 100-wide source and 60-wide target give offset 20, so
            // copying starts at row 20, column 20. Width is used for both axes, and offset * 4 is
            // the byte width of 20 float pixels.
            int offset = (src.Width - dst.Width) / 2;
            byte* ptr = (byte*)src.ImageData.ToPointer() + offset * src.Stride + offset * 4;
            byte* dstptr = (byte*)dst.ImageData.ToPointer();
            for (int h = 0; h < dst.Height; h++)
            {
                float* s = (float*)ptr;
                float* d = (float*)dstptr;
                for (int w = 0; w < dst.Width; w++)
                {
                    d[w] = s[w];
                }

                // Each pointer advances by its own image's stride, since a row can be wider in
                // bytes than its pixels.
                ptr += src.Stride;
                dstptr += dst.Stride;
            }
        }

        /// <summary>
        /// WriteableBitMap作成
        /// </summary>
        /// <param name="picture"></param>
        /// <returns></returns>
        private BitmapSource CreateImageBitmap(IImage image, double min, double max, int minRange)
        {
            BitmapSource bitmapImage = null;
            // On a background thread the bitmap is built through Dispatcher.Invoke, which blocks
            // until it finishes, so bitmapImage is set before it is returned.
            if (Thread.CurrentThread.IsBackground)
            {
                Action refImage = () =>
                {
                    bitmapImage = CreateImageBitmap(image, min, max);
                };
                Application.Current.Dispatcher.Invoke(refImage);
            }
            else
            {
                bitmapImage = CreateImageBitmap(image, min, max);
            }
            return bitmapImage;
        }

        /// <summary>
        /// WriteableBitMap作成
        /// メインスレッドでこの処理を実行すること
        /// </summary>
        /// <param name="picture"></param>
        /// <returns></returns>
        private unsafe WriteableBitmap CreateImageBitmap(IImage image, double min, double max)
        {
            int width = image.Width;
            int height = image.Height;

            List<System.Windows.Media.Color> colorList = new List<System.Windows.Media.Color>();

            // The palette maps index i to gray level i, so each byte written below is the pixel's
            // brightness.
            for (int i = 0; i <= 255; i++)
            {
                colorList.Add(new System.Windows.Media.Color()
                {
                    R = (byte)i,
                    G = (byte)i,
                    B = (byte)i,
                    A = 255
                });
            }

            // カラーパレットを作成する。
            BitmapPalette palette = new BitmapPalette(colorList);

            // WriteableBitmapを作成する。
            WriteableBitmap bitmap = new WriteableBitmap(width, height, 96.0, 96.0, PixelFormats.Indexed8, palette);
            // The back buffer may only be written while locked; AddDirtyRect and Unlock below
            // publish the changes.
            bitmap.Lock();

            var img = (byte*)image.ImageData.ToPointer();
            int yimgStride = image.Stride;

            byte* imgptr = (byte*)bitmap.BackBuffer.ToPointer();
            int stride = bitmap.BackBufferStride;
            for (int h = 0; h < height; h++)
            {
                byte* currentimgptr = imgptr + (stride * h);
                // Source rows are reached by the image's own stride and read as one float per
                // pixel.
                float* currentimg = (float*)(img + (yimgStride * h));

                for (int w = 0; w < width; w++)
                {
                    // Values are windowed: below min give 0, above max give 255, and values
                    // between are scaled linearly. Example: min 100, max 200 and value 150 give
                    // 127.5, truncated to 127.
                    if (min > ((*currentimg)))
                    {
                        *currentimgptr = 0;
                    }
                    else if (max < ((*currentimg)))
                    {
                        *currentimgptr = 255;
                    }
                    else
                    {
                        *currentimgptr = ((byte)((((*currentimg)) - min) * 255.0 / (max - min)));
                    }
                    currentimg++;
                    currentimgptr++;
                }
            }

            // bitmapの内容をフォームに反映する。
            bitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
            bitmap.Unlock();
            return bitmap;
        }

        /// <summary>
        /// 廃棄
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing first keeps SampleCount from reacting during teardown; the collection
            // itself is not cleared.
            this.SampleViews.CollectionChanged -= sampleViews_CollectionChanged;
            foreach (MLCommonSampleImage sampleImage in this.SampleViews)
            {
                (sampleImage as MLSampleImage).Dispose();
            }
        }

        /// <summary>
        /// サンプルイメージ情報
        /// </summary>
        public class MLSampleImage : MLCommonSampleImage, IDisposable
        {
            /// <summary>
            /// The contrast window used to render the sample; UpdateSource saves it with the image.
            /// </summary>
            private double contrastMin;
            public double ContrastMin
            {
                get
                {
                    return contrastMin;
                }
                set

                {
                    this.contrastMin = value;
                }
            }
            private double contrastMax;
            public double ContrastMax
            {
                get
                {
                    return contrastMax;
                }
                set

                {
                    this.contrastMax = value;
                }
            }

            /// <summary>
            /// The full-size image this sample owns.
            /// </summary>
            private Welbetor.LS.PFAnalysis.Image.YImage sampleImage;
            public Welbetor.LS.PFAnalysis.Image.YImage SampleImage
            {
                get
                {
                    return sampleImage;
                }
                set

                {
                    this.sampleImage = value;
                }
            }

            /// <summary>
            /// Disposes the owned image and drops the bitmap reference.
            /// </summary>
            public void Dispose()
            {
                if(this.SampleImage != null)
                {
                    SampleImage.Dispose();
                }
                BitmapSource = null;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public MLSampleImage()
            {
            }
        }
    }
}
