/*
 * Builds and crops the colour images shown for individual cells. GetRBGImage merges the
 * per-channel 16-bit images of one field into a single RGB bitmap, using each channel's
 * visibility, contrast and colour view settings from the current measurement. ClipBitmap then cuts
 * a cell's rectangle out of that bitmap. It either copies the whole rectangle or, when
 * IsBackgournd is set, paints the rectangle with Background and copies only the cell's pixels at
 * the given z. Both clip paths lock the source and new bitmaps, create and release the new bitmap
 * on the UI dispatcher, and copy pixels through raw pointers in between.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ViemMeasurement Tabレイアウトの各セル情報画像用ViewModelの基底クラス
    /// </summary>
    public class CellInfoImgBaseViewModel : ViewModelBase
    {
        #region Property
        /// <summary>
        /// WindowItemProvider
        /// </summary>
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        /// <summary>
        /// Selects the clip path: true paints every non-cell pixel with Background, while false
        /// copies the rectangle unchanged.
        /// </summary>
        private bool isBackgournd = true;
        /// <summary>
        /// 背景の画像の使用の有無（セル品質画像）
        /// </summary>
        public bool IsBackgournd
        {
            get { return this.isBackgournd; }
            set
            {
                this.isBackgournd = value;
                RaisePropertyChanged(() => this.IsBackgournd);
            }
        }

        private Color background = Colors.Black;
        /// <summary>
        /// 背景に使用するカラー（セル品質画像）
        /// </summary>
        public Color Background
        {
            get { return this.background; }
            set
            {
                this.background = value;
                // Keeps BackgroundBrush in step with the colour; assigning BackgroundBrush
                // directly does not change Background.
                this.BackgroundBrush = new SolidColorBrush(value);
                RaisePropertyChanged(() => this.Background);
            }
        }

        private Brush backgroundBrush = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// 背景に使用するカラーブラシ
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return this.backgroundBrush; }
            set
            {
                this.backgroundBrush = value;
                RaisePropertyChanged(() => this.BackgroundBrush);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// RGBの画像を画像辞書から取得
        /// </summary>
        /// <param name="imgDic"></param>
        /// <returns></returns>
        public BitmapSource GetRBGImage(Dictionary<int, ImageData> imgDic)
        {
            // A null dictionary yields null; an empty one still reaches the merge, with empty
            // lists.
            if (imgDic == null) return null;

            // paramList and baseImgList are filled together, so entry n of each describes the same
            // channel when they are merged.
            List<IScreenImageParameter> paramList = new List<IScreenImageParameter>();
            List<IImage> baseImgList = new List<IImage>();
            var setting = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;
            var metaData = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // Each item pairs channel metadata (Item1) with its view settings (Item2). Only
            // channels that are visible and have an image in imgDic, keyed by virtual channel
            // number, are merged.
            foreach (var view in WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(setting, metaData))
            {
                if (!imgDic.ContainsKey(view.Item1.VirtualCh.Number) || !view.Item2.IsVisible) continue; // ビューに見当たらないか非表示
                var metaCh = view.Item1.MetaCh;
                ImageData img = imgDic[view.Item1.VirtualCh.Number];

                if (view.Item2.IsAuto)
                {
                    // Auto contrast uses Otsu thresholding for epi- and confocal fluorescence
                    // channels and Skip mode for every other optical method.
                    AdjustmentOfContrast.Mode mode = metaCh.OpticalMethod == OpticalMethodType.EpiFluorescence || metaCh.OpticalMethod == OpticalMethodType.ConfocalFluorescence ? AdjustmentOfContrast.Mode.Otsu : AdjustmentOfContrast.Mode.Skip;
                    // The returned array holds the minimum contrast at index 0 and the maximum at
                    // index 1, as used below.
                    var contrastArray = AdjustmentOfContrast.GetContrastValueU16(img.Data.ImageData, img.Data.Width, img.Data.Height, img.Data.Stride, Colors.Gray, 1, mode);

                    // Auto mode ignores the stored gamma and uses 1.
                    paramList.Add(new ScreenImageParameter() { MinContrast = contrastArray[0], MaxContrast = contrastArray[1], Color = view.Item2.Color, Gamma = 1, Mode = ((int)view.Item2.ViewMode) });
                }
                else
                {
                    // Manual mode takes the contrast limits and gamma stored in the channel's view
                    // settings.
                    paramList.Add(new ScreenImageParameter() { MinContrast = view.Item2.MinContrast, MaxContrast = view.Item2.MaxContrast, Color = view.Item2.Color, Gamma = view.Item2.IsAuto ? 1 : view.Item2.GammaValue, Mode = ((int)view.Item2.ViewMode) });
                }
                baseImgList.Add(img.Data);
            }

            WriteableBitmap resultBitmap = null as WriteableBitmap;
            // The null bitmap is passed by reference, and the result is whatever MergeImage
            // assigns to it.
            ScreenImageManager.MergeImage(ref resultBitmap, baseImgList, paramList);

            return resultBitmap;
        }

        /// <summary>
        /// Bitmapのクリップ
        /// </summary>
        /// <param name="oneFieldBitmap"></param>
        /// <param name="z"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public BitmapSource ClipBitmap(BitmapSource oneFieldBitmap, int z, ClipInfo info)
        {
            // A null source gives null whichever clip path would apply.
            if (oneFieldBitmap == null) return null;

            if (IsBackgournd)
            {
                return this.ClipBitmapOverlay(oneFieldBitmap, z, info);
            }
            else
            {
                return this.ClipBitmapWithoutOverlay(oneFieldBitmap, z, info);
            }
        }

        /// <summary>
        /// Bitmapのクリップ(アウトラインを付けない）
        /// </summary>
        /// <param name="oneFieldBitmap"></param>
        /// <param name="z"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private unsafe BitmapSource ClipBitmapWithoutOverlay(BitmapSource oneFieldBitmap, int z, ClipInfo info)
        {
            // Expects the merged field bitmap to be a WriteableBitmap with 3 bytes per pixel,
            // matching the 3 * X offsets below.
            var baseImage = oneFieldBitmap as WriteableBitmap;
            WriteableBitmap image = null;
            int imageWidth = 0, imageHeight = 0, imageStride = 0, imageSize = 0;
            byte* imagePointer_byte = null;

            // WPF bitmaps belong to the thread that creates them, so the new bitmap is created,
            // locked and measured on the UI dispatcher. The pointer and sizes captured here are
            // then used by the copy loop, which runs on the calling thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                //Bitmapを新規生成
                image = new WriteableBitmap(info.Rect.Width, info.Rect.Height, 96, 96, PixelFormats.Rgb24, null);
                image.Lock();

                imageWidth = image.PixelWidth;
                imageHeight = image.PixelHeight;
                imageStride = image.BackBufferStride;
                imageSize = imageWidth * imageHeight;
                imagePointer_byte = (byte*)image.BackBuffer.ToPointer();
            });

            // Locking the source keeps its back buffer fixed while it is read through the pointer.
            baseImage.Lock();
            var basePointer_byte = (byte*)baseImage.BackBuffer.ToPointer();
            int baseStride = baseImage.BackBufferStride;

            // Rows are addressed by stride rather than width * 3 because stride can include
            // padding. Example: with Rect at X=10, Y=20 and a 3000-byte source stride, row 0 of
            // the crop starts at source byte 20*3000 + 30 = 60030.
            for (int i = 0; i < imageHeight; i++)
            {
                //画像新規
                byte* p_byte = imagePointer_byte + (i * imageStride);

                //画像元
                byte* pb_byte = basePointer_byte + (info.Rect.Y + i) * baseStride + 3 * info.Rect.X;

                for (int j = 0; j < imageWidth; j++)
                {
                    // Bytes are copied in the same order, so the crop keeps the source's channel
                    // order.
                    p_byte[j * 3] = pb_byte[j * 3];           //R
                    p_byte[j * 3 + 1] = pb_byte[j * 3 + 1];   //G
                    p_byte[j * 3 + 2] = pb_byte[j * 3 + 2];   //B
                }
            }

            // Marking the whole bitmap dirty before unlocking makes WPF pick up the pointer
            // writes; both calls run on the UI thread that owns the bitmap.
            Application.Current.Dispatcher.Invoke(() =>
            {
                image.AddDirtyRect(new Int32Rect(0, 0, image.PixelWidth, image.PixelHeight));
                image.Unlock();
            });
            baseImage.Unlock();

            return image;
        }

        /// <summary>
        /// Bitmapのクリップ(アウトラインを付ける）
        /// </summary>
        /// <param name="oneFieldBitmap"></param>
        /// <param name="z"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private unsafe BitmapSource ClipBitmapOverlay(BitmapSource oneFieldBitmap, int z, ClipInfo info)
        {
            var baseImage = oneFieldBitmap as WriteableBitmap;
            WriteableBitmap image = null;
            int imageWidth = 0, imageHeight = 0, imageStride = 0, imageSize = 0;
            byte* imagePointer_byte = null;

            Application.Current.Dispatcher.Invoke(() =>
            {
                //Bitmapを新規生成
                image = new WriteableBitmap(info.Rect.Width, info.Rect.Height, 96, 96, PixelFormats.Rgb24, null);
                image.Lock();

                imageWidth = image.PixelWidth;
                imageHeight = image.PixelHeight;
                imageStride = image.BackBufferStride;
                imageSize = imageWidth * imageHeight;
                imagePointer_byte = (byte*)image.BackBuffer.ToPointer();
            });

            baseImage.Lock();
            var basePointer_byte = (byte*)baseImage.BackBuffer.ToPointer();
            int baseStride = baseImage.BackBufferStride;

            //セル画像以外を背景色で埋める
            for (int i = 0; i < imageHeight; i++)
            {
                //画像新規
                byte* p_byte = imagePointer_byte + (i * imageStride);

                // This first pass paints every crop pixel with Background, so anything outside the
                // cell regions keeps that colour.
                for (int j = 0; j < imageWidth; j++)
                {
                    p_byte[j * 3] = this.Background.R;             //R
                    p_byte[j * 3 + 1] = this.Background.G;         //G
                    p_byte[j * 3 + 2] = this.Background.B;         //B
                }
            }

            //対象座標を入れる
            foreach (var r in info.YRegions)
            {
                // Each region yields the pixel locations it covers on slice z, in source-bitmap
                // coordinates.
                var locationList = r.GetLocation(z);
                foreach (var location in locationList)
                {
                    //画像元
                    byte* pb_byte = basePointer_byte + location.Y * baseStride + 3 * location.X;
                    // Subtracting the rectangle origin maps a source location into the crop, so
                    // locations must lie inside Rect for the write to stay within the crop.
                    // Example: location (15, 25) with Rect at (10, 20) lands at crop pixel (5, 5).
                    byte* p_byte = imagePointer_byte + (location.Y - info.Rect.Y) * imageStride + 3 * (location.X - info.Rect.X);
                    p_byte[0] = pb_byte[0];
                    p_byte[1] = pb_byte[1];
                    p_byte[2] = pb_byte[2]; ;
                }
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                image.AddDirtyRect(new Int32Rect(0, 0, image.PixelWidth, image.PixelHeight));
                image.Unlock();
            });
            baseImage.Unlock();

            return image;
        }
        #endregion

        /// <summary>
        /// Describes one crop. Rect is the window in source-bitmap pixels and sets the crop size,
        /// and YRegions supplies the cell's pixel locations used by the background path.
        /// </summary>
        public class ClipInfo
        {
            public ObjectData ObjectData { get; set; }
            public Int32Rect Rect { get; set; }
            public YRegions YRegions { get; set; }
        }
    }
}
