/*
 * Previews one location by running the imaging protocol only up to its filter stage. It then draws
 * the floating-point image stack that this produces as contrast-scaled grayscale and lays a per-z
 * result map over it, colored by a supplied palette. For each preview it swaps in the pre-analysis
 * imaging methods and a single-location range setting, and runs the analysis in a modal window
 * whose callback stores the filter stack. Afterwards it restores the saved imaging protocol and
 * range setting. A z change after the first preview redraws from the stored stack, and other
 * location changes rerun the filter preview. Mouse moves update a position and intensity readout,
 * draw cursor circles, and decide whether ClipImage may cut a square patch from the current z
 * slice.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using GalaSoft.MvvmLight.CommandWpf;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Base;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFImage.Base;
using Welbetor.LS.PFImageProcessing.Converter;
using Welbetor.LS.PFRegion;
using Welbetor.LS.PFRegion.Base;
using Welbetor.LS.PFRegion.Model;
using Welbetor.LS.PFRegion.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using System.Windows.Controls;
using System.Linq;
using Welbetor.LS.PFAnalysis.Method;
using Welbetor.LS.PFAnalysis.Method.Scripting;
using Welbetor.LS.PFAnalysis.Method.DeepLearningScript;
using Welbetor.LS.PFAnalysis.Method.DeepLearningModel;
using PFML.ClassMap;
using PFML;
using PFML.LinearZernikeMethod;
using Welbetor.LS.PFAnalysis.Method.DeepLearning;
using Welbetor.LS.PFAnalysis.Method.Deeplearning;
using ImageType = Welbetor.LS.PFAnalysis.Image.ImageType;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ImageViewMLFilterSVMSegViewModel
        : ImageViewMLCommonRegionViewModel, IDisposable
    {
        /// <summary>
        /// Copy of the protocol's range setting taken in Initialize; PreviewBeforeFilter puts it
        /// back after every preview so the single-location range never stays in the edit protocol.
        /// </summary>
        private AnalysisRangeSetting tempRangeSetting;

        /// <summary>
        /// 設定ウィンドウ表示前のオブジェクト検出設定リスト
        /// </summary>
        private ObjectDetectSettingList tempDetectSettingList;
        /// <summary>
        /// Source of the imaging methods that SetFilterImagingProtocol copies, matched by setting
        /// name, into the edit protocol before a filter preview.
        /// </summary>
        private ObjectDetectSettingList preAnalysisDetectSettingList;

        /// <summary>
        /// True when the stored filter stack belongs to the current location; it starts true, is
        /// set by PreviewFilterImage and cleared by ResetImage, and UpdateView reruns the preview
        /// when it is false.
        /// </summary>
        private bool isCompletedFilterImage = true;
        /// <summary>
        /// Set by the preview callbacks as their last step, so PreviewFilterImage can tell a dialog
        /// that closed with success but never delivered images.
        /// </summary>
        private bool isRunningCompletedTextureImage;
        /// <summary>
        /// Once set, a z-only location change redraws from the stored stack instead of rerunning
        /// the filter preview.
        /// </summary>
        private bool isFirstUpdateImage;
        /// <summary>
        /// Recomputed on every mouse move and read by ClipImage, so a clip uses the bounds check
        /// for the last reported cursor position.
        /// </summary>
        private bool canClip;

        /// <summary>
        /// When this callback returns true, PreviewBeforeFilter does nothing.
        /// </summary>
        private Func<bool> canFilterPreview;

        /// <summary>
        /// Last display minimum and maximum used to scale the filter image to 0-255.
        /// </summary>
        private double contrastMin;
        private double contrastMax;

        #region For Binary Filter Binded Image Property
        /// <summary>
        /// Image Stack for Filter
        /// </summary>
        private ImageStack filterImageStack;
        /// <summary>
        /// Image Data for Filter
        /// </summary>
        private IImage filterImageData;
        #endregion

        /// <summary>
        /// Result bitmap for the current z, shown through imgCtrl when IsResultVisible is true.
        /// </summary>
        private BitmapSource viewResultImage;

        private ChannelImagePresentationParamViewModel channelImagePresentationParamViewModel;
        private ImageViewControlWithRegion imageViewControlWithRegion;
        /// <summary>
        /// Side length in pixels of the square that ClipImage cuts out; it also sets the margin
        /// required by the canClip test.
        /// </summary>
        private int saveWidth;

        /// <summary>
        /// Diameter of the outer yellow cursor circle.
        /// </summary>
        private int pointSize;
        /// <summary>
        /// Diameter of the inner cursor circle, drawn only when HasInsideRecognitionArea returns
        /// true.
        /// </summary>
        private int inMaskSize;
        private bool isIntensity;
        private RecognitionArea intensityArea;
        private bool isMorophology;
        private RecognitionArea morophologyArea;

        private IMLClass selectedClass;

        /// <summary>
        /// Canvas item names used to add, move and remove the two cursor circles.
        /// </summary>
        private string mouse_outcircle_name = "MouseOutCircle";
        private string mouse_incircle_name = "MouseInCircle";
        /// <summary>
        /// The result overlay is always added under this single name, so each AddImage call here
        /// refers to the same canvas item.
        /// </summary>
        private readonly string canvas_Item_ResultImage = "ResultImageControl";
        /// <summary>
        /// One Image control is reused for the overlay; only its Source changes between z slices
        /// and resets.
        /// </summary>
        private System.Windows.Controls.Image imgCtrl = new System.Windows.Controls.Image();
        /// <summary>
        /// Result map per z index, filled by ShowSinglePreviewResult with frozen indexed bitmaps.
        /// </summary>
        private Dictionary<int, BitmapSource> resultImageStack = new Dictionary<int, BitmapSource>();

        /// <summary>
        /// True while the cursor circles are off the canvas, so they are added only once on entry
        /// and only moved afterwards.
        /// </summary>
        private bool isAreadyLeave = true;
        private bool isResultVisible = true;
        /// <summary>
        /// Palette for the result overlay; a result pixel value k is drawn with entry k.
        /// </summary>
        private List<System.Windows.Media.Color> currentColorList;
        public ImageViewMLFilterSVMSegViewModel()
            : base()
        {
        }
        #region Properties
        public double ContrastMin
        {
            get { return this.contrastMin; }
            set { contrastMin = value; }
        }

        public double ContrastMax
        {
            get { return this.contrastMax; }
            set { contrastMax = value; }
        }
        /// <summary>
        /// Get or Set Filter Image Stack 
        /// </summary>
        public ImageStack FilterImageStack
        {
            get
            {
                return filterImageStack;
            }
            // The old stack's images are disposed before the new stack is stored, so callers
            // assign a fresh clone, as both preview callbacks do, and never the same instance
            // again.
            set
            {
                if (this.filterImageStack != null)
                {
                    foreach (KeyValuePair<int, IImage> v in this.filterImageStack)
                    {
                        v.Value.Dispose();
                    }
                }

                this.filterImageStack = value;
                RaisePropertyChanged("FilterImageStack");
            }
        }
        /// <summary>
        /// Get or Set Filter Image
        /// </summary>
        public IImage FilterImageData
        {
            get
            {
                return filterImageData;
            }
            set
            {
                filterImageData = value;
                RaisePropertyChanged("FilterImageData");
            }
        }
        /// <summary>
        /// Keys are z indexes; UpdateImage shows the entry for the current zIndex when one exists.
        /// </summary>
        public Dictionary<int, BitmapSource> ResultImageStack
        {
            get { return resultImageStack; }
            set { resultImageStack = value; }
        }

        public BitmapSource ViewResultImage
        {
            get { return viewResultImage; }
            set
            {
                viewResultImage = value;
                RaisePropertyChanged("ViewResultImage");
            }
        }

        public ChannelImagePresentationParamViewModel ChannelImagePresentationParamViewModel
        {
            get { return channelImagePresentationParamViewModel; }
        }


        public ImageViewControlWithRegion ImageViewControlWithRegion
        {
            get { return imageViewControlWithRegion; }
            set { imageViewControlWithRegion = value; }
        }

        public int SaveWidth
        {
            get { return saveWidth; }
            set
            {
                this.saveWidth = value;
                RaisePropertyChanged("SaveWidth");
            }
        }
        public int PointSize
        {
            get { return pointSize; }
            set
            {
                this.pointSize = value;
                RaisePropertyChanged("PointSize");
            }
        }
        public int InMaskSize
        {
            get { return inMaskSize; }
            set
            {
                this.inMaskSize = value;
                RaisePropertyChanged("InMaskSize");
            }
        }
        public bool IsIntensity
        {
            get { return isIntensity; }
            set
            {
                this.isIntensity = value;
                RaisePropertyChanged("IsIntensity");
            }
        }
        public RecognitionArea IntensityArea
        {
            get { return intensityArea; }
            set
            {
                this.intensityArea = value;
                RaisePropertyChanged("IntensityArea");
            }
        }
        public bool IsMorophology
        {
            get { return isMorophology; }
            set
            {
                this.isMorophology = value;
                RaisePropertyChanged("IsMorophology");
            }
        }
        public RecognitionArea MorophologyArea
        {
            get { return morophologyArea; }
            set
            {
                this.morophologyArea = value;
                RaisePropertyChanged("MorophologyArea");
            }
        }

        public IMLClass SelectedClass
        {
            get { return selectedClass; }
            set { this.selectedClass = value; }
        }
        /// <summary>
        /// Requires ImageViewControlWithRegion to be set, because the overlay control is re-added
        /// to it each time the flag changes.
        /// </summary>
        public bool IsResultVisible
        {
            get { return isResultVisible; }
            set
            {
                this.isResultVisible = value;
                // Hiding only clears the Source and keeps ViewResultImage, so turning the flag
                // back on restores the same bitmap without recomputing it.
                this.imgCtrl.Source = value ? ViewResultImage : null;
                imageViewControlWithRegion.AddImage(canvas_Item_ResultImage, 0, 0, ImageWidth, ImageHeight, ref imgCtrl);
            }
        }
        public List<System.Windows.Media.Color> CurrentColorList
        {
            get { return currentColorList; }
            set { currentColorList = value; }
        }

        #endregion

        /// <summary>
        /// Must run before any preview. It stores the presentation parameters and the preview
        /// guard, snapshots the range setting and both detect-setting lists, builds the location
        /// items, and moves the preview to the location given by indexTuple.
        /// </summary>
        public void Initialize(ObjectDetectSettingList objectDetectSettingList, ObjectDetectSettingList objectDetectSettingList2, Tuple<int, int, int, int, int> indexTuple, ChannelImagePresentationParamViewModel channelImagePresentationParamViewModel, Func<bool> canPreviewFilter)
        {
            //ロケーションウィンドウのプレビューモードで使用するチャンネルのパラメータを指定。
            this.channelImagePresentationParamViewModel = channelImagePresentationParamViewModel;
            this.canFilterPreview = canPreviewFilter;

            AnalysisProtocol ap = WindowItemProvider.EditProtocol.Source;
            // Cloned so later edits to the protocol's range setting leave the snapshot unchanged.
            this.tempRangeSetting = ap.AnalysisRangeSetting.Clone() as AnalysisRangeSetting;

            //EditProtocolを編集される前の情報として保存しておく。
            this.tempDetectSettingList = objectDetectSettingList;
            this.preAnalysisDetectSettingList = objectDetectSettingList2;

            this.InitializeContainerItems();
            this.InitializeFieldZ();

            // 指定されたザイルがプレビューの初期位置になるように対処。
            this.SetIndex(indexTuple);
        }

        /// <summary>
        /// First preview after the window opens: it clears any old overlay, runs the filter
        /// preview, and notifies listeners only when filter images were produced.
        /// </summary>
        public void InitializedPreview(Window owner)
        {
            ResetResult();
            this.PreviewBeforeFilter(true, owner);
            if (isCompletedFilterImage)
            {
                this.On_ImageViewPreview_Completed(this);
            }
            // Set even when the preview failed, so later z changes go through UpdateView, which
            // reruns the preview while isCompletedFilterImage is false.
            isFirstUpdateImage = true;
        }



        /// <summary>
        /// Temporarily narrows the protocol to the selected location, optionally runs the filter
        /// analysis, then restores the imaging methods and the range setting from the snapshots
        /// taken in Initialize.
        /// </summary>
        public void PreviewBeforeFilter(bool doFilter, Window owner = null)
        {
            if (!IsUpdateImage)
            {
                return;
            }
            // The preview is skipped entirely when the guard returns true; the protocol is then
            // left untouched.
            if (canFilterPreview.Invoke())
            {
                return;
            }
            AnalysisRangeSetting newAnalysisRangeSetting = this.GetSinglePreviewAnalysisRangeSetting();
            WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(newAnalysisRangeSetting);

            if (doFilter)
            {
                PreviewFilterImage(owner);
            }
            // Restoring here undoes the method swap made by SetFilterImagingProtocol, so the edit
            // protocol again holds the user's imaging methods.
            this.ResetImagingProtocol(WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList);
            WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(this.tempRangeSetting);
            isFirstUpdateImage = true;
            // モデルのインスタンスを取得する関係でフィルタ前のチャンネルデータを更新。
            this.ImageWidth = this.ImageWidth;
            this.ImageHeight = this.ImageHeight;
        }

        /// <summary>
        /// Runs the analysis up to the filter stage in a modal progress window; CompleteFilterImage
        /// receives the images while the dialog is open.
        /// </summary>
        private void PreviewFilterImage(Window owner)
        {
            // Both flags are cleared first so that a cancelled or failed run leaves them false.
            this.isRunningCompletedTextureImage = false;
            this.isCompletedFilterImage = false;

            //フィルタまで解析を行う画像データをセット
            this.SetFilterImagingProtocol(WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList);

            var paAnalyzeViewModel = new AnalyzeSingleViewModel() { ProgressVisibility = false, RemainingTimeVisibility = false };
            // The dialog is owned by the given window, or otherwise by the window found for this
            // view model.
            Window win = owner != null ? owner : ViewModelBase.GetTargetWindow(this);
            var window = new AnalyzeSingleWindow();
            window.Owner = win;
            window.DataContext = paAnalyzeViewModel;
            window.Topmost = true;
            // The callback fills FilterImageStack and sets isRunningCompletedTextureImage before
            // the dialog closes.
            paAnalyzeViewModel.StartPreviewAnalysis("FilterPreview", true, CompleteFilterImage);

            // Open Analysis Window
            window.ShowDialog();

            // Success needs both a true dialog result and a callback that ran to its end; a null
            // Result counts as failure.
            this.isCompletedFilterImage = (paAnalyzeViewModel.Result ?? false) && isRunningCompletedTextureImage;
            paAnalyzeViewModel.Dispose();

            // On failure the display and overlay are cleared so no image from another location
            // stays on screen.
            if (!this.isCompletedFilterImage)
            {
                ResetImage();
            }
        }

        /// <summary>
        /// Replaces each detect setting's imaging methods with those of the same-named setting in
        /// preAnalysisDetectSettingList. Single throws when a name has no match or more than one.
        /// </summary>
        private void SetFilterImagingProtocol(ObjectDetectSettingList target)
        {
            //一度編集用プロトコルのイメージ計測用プロトコルをクリアしておく
            foreach (ObjectDetectSetting detect in target)
            {
                detect.ImagingAlgorithm.Clear();
            }

            // The method objects are added by reference, not copied, so both lists hold the same
            // instances until ResetImagingProtocol assigns clones.
            foreach (var detect in target)
            {
                List<ImagingMethod> previewProtocol = preAnalysisDetectSettingList.Single(item => item.Name == detect.Name).ImagingAlgorithm;
                foreach (ImagingMethod method in previewProtocol)
                {
                    detect.ImagingAlgorithm.Add(method);
                }
            }
        }

        /// <summary>
        /// Preview callback for the filter run: it stores a clone of the output stack, redraws on
        /// the UI thread, and releases the callback data.
        /// </summary>
        private void CompleteFilterImage(object sender, EventArgs e)
        {
            MethodPreviewCallbackInfo info = e as MethodPreviewCallbackInfo;

            // Cloned before the callback data is released, because the stack outlives the callback
            // and is disposed by this class.
            this.FilterImageStack = info.OutputImage.Clone() as ImageStack;

            // Invoke blocks until the redraw finishes, so the images are drawn before the callback
            // data is released.
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.UpdateImage();
                })
            );
            this.ReleaseMethodPreviewCallbackInfo(info);

            // Set last, so an exception in the steps above leaves it false and PreviewFilterImage
            // reports failure.
            this.isRunningCompletedTextureImage = true;
        }

        /// <summary>
        /// 画像を更新する
        /// </summary>
        public override void UpdateImage()
        {
            this.UpdateImage(this.FilterImageStack, this.ResultImageStack);
        }

        /// <summary>
        /// 画像を更新する
        /// </summary>
        private void UpdateImage(ImageStack filterImageStack, Dictionary<int, BitmapSource> resultImageStack)
        {
            // A missing stack means no preview result, so the display is cleared rather than left
            // with a stale image.
            if (filterImageStack == null)
            {
                this.ResetImage();
                return;
            }

            this.UpdateImageByContrastChange();

            // The overlay changes only when a result exists for this z; otherwise the previous
            // overlay stays as it is.
            if (resultImageStack.ContainsKey(this.zIndex) && resultImageStack[this.zIndex] != null)
            {
                this.ViewResultImage = resultImageStack[this.zIndex];
                this.imgCtrl.Source = this.IsResultVisible ? this.ViewResultImage : null;
                imageViewControlWithRegion.AddImage(canvas_Item_ResultImage, 0, 0, ImageWidth, ImageHeight, ref imgCtrl);
            }
        }

        /// <summary>
        /// Redraws the current z slice with the presentation parameters' contrast and stores the
        /// min and max that were used.
        /// </summary>
        public void UpdateImageByContrastChange()
        {
            this.FilterImageData = this.FilterImageStack[this.zIndex];

            double min, max;
            // Passing the current ViewImage lets CreateImageBitmap write into it when size and
            // format match, instead of allocating a new bitmap.
            var data = this.CreateImageBitmap(this.FilterImageData, 1, out min, out max, this.ViewImage);
            this.ViewImage = data;
            this.ContrastMin = min;
            this.ContrastMax = max;
        }

        /// <summary>
        /// Hands the image to the presentation parameters, recomputes contrast when they are set to
        /// automatic, then renders with the resulting min and max.
        /// </summary>
        private BitmapSource CreateImageBitmap(IImage image, int minRange, out double min, out double max, BitmapSource bitmap)
        {
            this.ChannelImagePresentationParamViewModel.SetImageData(image);

            if (this.ChannelImagePresentationParamViewModel.Source.ViewSetting.IsAuto)
            {
                // The automatic contrast is computed from the 32-bit float pixels, with minRange
                // passed through; the first two returned values become the new min and max.
                var contrast = AdjustmentOfContrast.GetContrastValueF32(image.ImageData, image.Width, image.Height, image.Stride, Colors.Gray, minRange);
                this.ChannelImagePresentationParamViewModel.UpdateContrast(new double[] { contrast[0], contrast[1] });
            }

            min = this.ChannelImagePresentationParamViewModel.ContrastMin;
            max = this.ChannelImagePresentationParamViewModel.ContrastMax;

            return this.CreateImageBitmap(image, min, max, bitmap);
        }

        /// <summary>
        /// 画像を作成する
        /// </summary>
        /// <param name="image">IImage</param>
        /// <param name="bitmap">画像</param>
        /// <returns></returns>
        private unsafe WriteableBitmap CreateImageBitmap(IImage image, double min, double max, BitmapSource bitmapImage)
        {
            // Maps 32-bit float pixels to an 8-bit grayscale indexed bitmap. Bitmap creation and
            // locking run on the UI thread, the per-pixel loop runs on the calling thread, and the
            // UI thread then marks the bitmap dirty and unlocks it.
            int width = image.Width;
            int height = image.Height;
            byte* imagePointer = (byte*)image.ImageData.ToPointer();
            int imageStride = image.Stride;

            WriteableBitmap outImage = null;
            byte* outImagePointer = null;
            int outImageStride = 0;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //カラーパレット作成
                List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>();
                // Palette index i is the gray (i, i, i), so an output byte reads directly as
                // brightness.
                for (int i = 0; i <= 255; i++)
                {
                    colors.Add(new System.Windows.Media.Color() { R = (byte)i, G = (byte)i, B = (byte)i, A = 255 });
                }
                BitmapPalette palette = new BitmapPalette(colors);

                // An existing bitmap is reused only when it has the same width, height and
                // Indexed8 format; otherwise a new one with the gray palette is made.
                outImage = bitmapImage != null && bitmapImage.PixelWidth == width && bitmapImage.PixelHeight == height && bitmapImage.Format == PixelFormats.Indexed8
                    ? (WriteableBitmap)bitmapImage
                    : new WriteableBitmap(width, height, 96, 96, PixelFormats.Indexed8, palette);

                // Locking on the UI thread exposes the back buffer pointer that the loop below
                // writes from this thread.
                outImage.Lock();
                outImagePointer = (byte*)outImage.BackBuffer.ToPointer();
                outImageStride = outImage.BackBufferStride;
            }));

            for (int y = 0; y < height; y++)
            {
                byte* outPointer = outImagePointer + outImageStride * y;
                // Rows are addressed through each image's own stride, because rows can carry
                // padding beyond width times the pixel size.
                float* rawPointer = (float*)(imagePointer + imageStride * y);

                for (int x = 0; x < width; x++)
                {
                    // Pixels below min become 0 and pixels above max become 255. A value in
                    // between scales linearly and truncates: with min 100 and max 300, a pixel of
                    // 200 gives 100 * 255 / 200 = 127.5, stored as 127.
                    if (min > *rawPointer)
                    {
                        *outPointer = 0;
                    }
                    else if (max < *rawPointer)
                    {
                        *outPointer = 255;
                    }
                    else
                    {
                        *outPointer = (byte)(((*rawPointer) - min) * 255 / (max - min));
                    }
                    rawPointer++;
                    outPointer++;
                }

            }

            // Without the dirty rectangle, WPF would not redraw the changed pixels after Unlock.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                outImage.AddDirtyRect(new Int32Rect(0, 0, outImage.PixelWidth, outImage.PixelHeight));
                outImage.Unlock();
            }));

            return outImage;
        }


        /// <summary>
        /// 表示される画像を初期化する
        /// </summary>
        private void ResetImage()
        {
            // 画像をリセット
            this.FilterImageStack = null;
            // Clearing through FilterImageStack disposes the old images, and the flag is cleared
            // at the end so the next UpdateView reruns the preview.
            this.ViewImage = null;
            this.FilterImageData = null;

            // 結果マップをリセット
            this.resultImageStack.Clear();


            // The empty overlay control is re-added so the canvas item no longer shows an old
            // result.
            this.ViewResultImage = null;
            this.imgCtrl.Source = null;
            imageViewControlWithRegion.AddImage(canvas_Item_ResultImage, 0, 0, ImageWidth, ImageHeight, ref imgCtrl);

            this.isCompletedFilterImage = false;
        }
        /// <summary>
        /// Preview callback for the full run: it stores the input stack as the filter image,
        /// converts each output z slice into a frozen palette bitmap, then redraws on the UI
        /// thread.
        /// </summary>
        public override void ShowSinglePreviewResult(object sender, EventArgs e)
        {
            MethodPreviewCallbackInfo info = e as MethodPreviewCallbackInfo;
            this.FilterImageStack = info.InputImage.Clone() as ImageStack;

            // Results from the previous run are dropped first, so z indexes missing from this
            // output show no overlay.
            this.ResultImageStack.Clear();

            foreach (var item in info.OutputImage)
            {
                int z = item.Key;
                BitmapSource graphImage = ConvertFromIplImageToGrayScaleBitmap(item.Value, this.CurrentColorList);
                // Frozen bitmaps can be read from any thread, which lets this callback thread
                // build them for the UI thread to display.
                graphImage.Freeze();
                this.ResultImageStack.Add(z, graphImage);
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.UpdateImage();
                })
            );
            this.ReleaseMethodPreviewCallbackInfo(info);

            // Set last, as in CompleteFilterImage, so PreviewFilterImage only counts a callback
            // that finished.
            this.isRunningCompletedTextureImage = true;
        }
        /// <summary>
        /// Turns a float result image into an Indexed8 bitmap whose pixel values index into colors.
        /// A value of 2.7 truncates to index 2, and values below 0 or above 255 are drawn with
        /// index 0.
        /// </summary>
        private static unsafe BitmapSource ConvertFromIplImageToGrayScaleBitmap(IImage src, List<System.Windows.Media.Color> colors)
        {
            BitmapPalette palette = new BitmapPalette(colors);

            var wb = new WriteableBitmap(src.Width, src.Height, 96, 96, PixelFormats.Indexed8, palette);

            wb.Lock();
            byte* srcPointer = (byte*)src.ImageData.ToPointer();
            byte* desPointer = (byte*)wb.BackBuffer.ToPointer();
            int srcStride = src.Stride;
            int desStride = wb.BackBufferStride;


            for (int y = 0; y < src.Height; y++)
            {
                // The source row pointer is cast per row because the stride is in bytes while
                // pixels are 4-byte floats.
                float* p = (float*)srcPointer;
                for (int x = 0; x < src.Width; x++)
                {
                    var value = p[x];
                    if (value > 255 || value < 0)
                    {
                        value = 0;
                    }
                    desPointer[x] = (byte)value;
                }
                srcPointer += srcStride;
                desPointer += desStride;
            }

            wb.AddDirtyRect(new Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight));
            wb.Unlock();
            // Returned frozen, so the bitmap can no longer be changed and may be used across
            // threads.
            wb.Freeze();
            return wb;
        }

        /// <summary>
        /// Regions are hidden for every id in this view.
        /// </summary>
        public override bool CheckRegionVisibility(long id)
        {
            return false;
        }

        /// <summary>
        /// Keeps the well map and z selector in step with the location control. A z-only change
        /// after the first preview only redraws, and an All change returns without a preview; any
        /// other change reruns the filter preview.
        /// </summary>
        public override void ChangeLocation_Main(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            if (ImageLocationControl.OperationType.All == type || ImageLocationControl.OperationType.Well == type)
            {
                // The ignore list comes from the analysis-range index of SelectWell when both are
                // known, otherwise null.
                var ignoreList = SelectWell != null && this.fieldIndexOfAnalysisRange != null && this.fieldIndexOfAnalysisRange.ContainsKey(SelectWell) ? this.fieldIndexOfAnalysisRange[SelectWell].IgnoreList : null;
                this.FieldMapViewModel.UpdateSelectWell(well, ignoreList, this.FIndex);
            }

            if (ImageLocationControl.OperationType.Field == type)
            {
                // ロケーションダイアログで操作したものだけプレビューできるように対処。
                this.FieldMapViewModel.SelectField(this.FIndex, true);
            }

            if (ImageLocationControl.OperationType.All == type || ImageLocationControl.OperationType.Z == type)
            {
                // ロケーションダイアログで操作したものだけプレビューできるように対処。
                this.ZIndexSelecterViewModel.SelectZ(this.ZIndex, true);
            }

            // An All change only updates the selectors here; no preview runs for it.
            if (ImageLocationControl.OperationType.All == type)
            {
                return;
            }

            // A z change reuses the stored filter stack for the new slice instead of rerunning the
            // analysis.
            if (ImageLocationControl.OperationType.Z == type && this.isFirstUpdateImage)
            {
                this.UpdateView();
                return;
            }
            else
            {
                // Same sequence as InitializedPreview, but the dialog owner is found from this
                // view model.
                ResetResult();
                this.PreviewBeforeFilter(true);
                if (isCompletedFilterImage)
                {
                    this.On_ImageViewPreview_Completed(this);
                }
                isFirstUpdateImage = true;
            }
        }
        /// <summary>
        /// Reruns the filter preview only when the stored stack is not valid, then redraws the
        /// current z slice.
        /// </summary>
        private void UpdateView()
        {
            if (!isCompletedFilterImage)
            {
                PreviewBeforeFilter(!isCompletedFilterImage);
            }
            this.UpdateImage();
        }

        /// <summary>
        /// Clears only the result overlay and keeps the filter image on screen.
        /// </summary>
        private void ResetResult()
        {
            ResultImageStack.Clear();
            ViewResultImage = null;
            imgCtrl.Source = null;
            imageViewControlWithRegion.AddImage(canvas_Item_ResultImage, 0, 0, ImageWidth, ImageHeight, ref imgCtrl);
        }

        /// <summary>
        /// Shows the position and filter intensity under the cursor, then updates the cursor
        /// circles and canClip. When there is no image for the current z it returns before the
        /// circles are touched.
        /// </summary>
        public override void UpdateMouseLocationInfo(int x, int y)
        {
            if (this.FilterImageStack == null || this.FilterImageStack != null && this.FilterImageStack[this.zIndex] == null)
            {
                return;
            }
            // The readout is shown only for coordinates inside the image; for example, with width
            // 512, an x of 512 or -1 shows "---".
            if (this.FilterImageStack[this.zIndex] is IImage image && x > -1 && x < image.Width && y > -1 && y < image.Height)
            {
                this.LocationStr = x + ", " + y;
                // Intensity is the filter image value at (x, y), shown with up to three decimals.
                this.IntensityStr = (this.filterImageStack[this.zIndex] != null) ? this.filterImageStack[this.zIndex][x, y].ToString("0.###") : "---";
            }
            else
            {
                this.LocationStr = "---, ---";
                this.IntensityStr = "---";
            }

            EnterOrLearveMousePointerObject(x, y);
        }

        private void EnterOrLearveMousePointerObject(int x, int y)
        {
            // The SaveWidth square centred on the cursor must lie inside the image with a margin.
            // For SaveWidth 32 and ImageWidth 512, the half width is 16 and x must satisfy x - 16
            // > 1 and x + 16 < 511, giving 18..494.
            canClip = (1 < (x - this.SaveWidth / 2) && (x + this.SaveWidth / 2) < (this.ImageWidth - 1)) && (1 < (y - this.SaveWidth / 2) && (y + this.SaveWidth / 2) < (this.ImageHeight - 1));
            // (-1, -1) signals that the pointer left the image; it and positions that cannot be
            // clipped both remove the circles.
            if ((x == -1 && y == -1) || !canClip)
            {
                isAreadyLeave = true;
                imageViewControlWithRegion.RemoveCanvasItem(mouse_outcircle_name);
                if (HasInsideRecognitionArea())
                {
                    imageViewControlWithRegion.RemoveCanvasItem(mouse_incircle_name);
                }
            }
            else
            {
                // Circles are added only on entry, so repeated moves do not stack duplicate canvas
                // items.
                if (isAreadyLeave)
                {
                    imageViewControlWithRegion.AddCircle(mouse_outcircle_name, x - PointSize / 2d, y - PointSize / 2d, PointSize, PointSize, Colors.Transparent, true, 2, Colors.Yellow);
                    if (HasInsideRecognitionArea())
                    {
                        imageViewControlWithRegion.AddCircle(mouse_incircle_name, x - InMaskSize / 2d, y - InMaskSize / 2d, InMaskSize, InMaskSize, Colors.Transparent, true, 2, System.Windows.Media.Color.FromArgb(100, 255, 255, 102));
                    }
                }
                isAreadyLeave = false;
                // Each circle's top-left corner is offset by half its size, so it stays centred on
                // the cursor.
                imageViewControlWithRegion.MoveCanvasItems(mouse_outcircle_name, x - PointSize / 2d, y - PointSize / 2d);
                if (HasInsideRecognitionArea())
                {
                    imageViewControlWithRegion.MoveCanvasItems(mouse_incircle_name, x - InMaskSize / 2d, y - InMaskSize / 2d);
                }
            }
        }

        /// <summary>
        /// The inner circle applies only when intensity or morphology recognition is on with an
        /// area other than OneArea.
        /// </summary>
        private bool HasInsideRecognitionArea()
        {
            return (IsIntensity && IntensityArea != RecognitionArea.OneArea) || (IsMorophology && MorophologyArea != RecognitionArea.OneArea);
        }

        /// <summary>
        /// Cuts a SaveWidth by SaveWidth patch centred on (x, y) from the current z slice. It
        /// depends on canClip from the last mouse update, so x and y should match the last position
        /// passed to UpdateMouseLocationInfo.
        /// </summary>
        public unsafe void ClipImage(int x, int y, out YImage obj)
        {
            if (!canClip)
            {
                obj = null;
                return;
            }
            // Integer halving: for SaveWidth 32 and a point (100, 50), the patch starts at (84,
            // 34); an odd width such as 33 also halves to 16.
            int south_west_x = x - this.SaveWidth / 2;
            int south_west_y = y - this.SaveWidth / 2;

            IImage src = this.filterImageStack[this.zIndex];
            YImage result = new YImage(ImageType.U16, this.SaveWidth, this.SaveWidth);

            // The start is offset by four bytes per float column plus one stride per row.
            byte* sourcePoint = (byte*)src.ImageData.ToPointer() + south_west_x * sizeof(float) + south_west_y * src.Stride;
            byte* resultPointer = (byte*)result.ImageData.ToPointer();

            // Each row copies SaveWidth values as 32-bit floats, and both pointers then advance by
            // their own image's stride.
            for (int height = 0; height < result.Height; height++)
            {
                float* srcPoint = (float*)sourcePoint;
                float* dest = (float*)resultPointer;
                for (int width = 0; width < result.Width; width++)
                {
                    dest[width] = srcPoint[width];
                }
                sourcePoint += src.Stride;
                resultPointer += result.Stride;
            }

            obj = result;
        }

        private void ResetImagingProtocol(ObjectDetectSettingList target)
        {
            //イメージ計測プロトコル設定リストをもとにイメージ計測プロトコルを設定
            foreach (ObjectDetectSetting detect in target)
            {
                // Single throws unless exactly one saved setting has this name.
                ObjectDetectSetting tempDetectSetting = this.tempDetectSettingList.Single(item => item.Name == detect.Name);

                detect.ReferenceChannel = tempDetectSetting.ReferenceChannel;
                // A clone is assigned so the edit protocol never shares a list with the snapshot,
                // because SetFilterImagingProtocol later clears this list in place.
                detect.ImagingAlgorithm = tempDetectSetting.ImagingAlgorithm.Clone() as ImagingAlgorithm;
            }
        }

        /// <summary>
        /// Because the class lists IDisposable again, disposing through that interface calls this
        /// method. A call through a base-class reference runs only the base Dispose.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            // The filter images are disposed here directly; the property setter is not used, so
            // the field keeps its reference.
            if (this.filterImageStack != null)
            {
                foreach (KeyValuePair<int, IImage> v in this.filterImageStack)
                {
                    v.Value.Dispose();
                }
            }

            // Dropping the guard releases whatever the callback holds on to.
            this.canFilterPreview = null;
        }
    }
}
