/*
 * Displays a TIFF image with pseudo-color contrast and measures its shading. It loads an image and
 * an optional boolean mask, renders them, and fills bindable properties with corner and center
 * intensity averages and shading ratios computed by the reporter. InitializeImage drives the flow:
 * it resets the view, converts pixels to an RGB bitmap through UpdateContrast, computes results
 * with SetImageInfo or SetImageInfoUseMask, then draws the mask, the shading center marker and the
 * measurement rectangles on imageView under fixed names. The view toggles and visibility helpers
 * later look those canvas items up by the same names, and GetShadingInfo turns the stored results
 * into a text report.
 */
namespace Correction {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    public partial class ShadingCheckControl : UserControl, INotifyPropertyChanged, IDisposable {
        #region Declaration
        /// <summary>
        /// Keys under which the center marker, the measurement rectangles (prefix plus an index)
        /// and the mask overlay are registered on imageView; the visibility helpers look items up
        /// by these same strings.
        /// </summary>
        private string CenterName = "Cneter";
        private string RectPrefix = "ShadingRect";
        private string MaskName = "Mask";

        /// <summary>
        /// Number of blue corner rectangles drawn by the last InitializeImage; the green center
        /// rectangle takes this value as its own index, so names run from RectPrefix plus 0 to
        /// RectPrefix plus this count.
        /// </summary>
        private int shadingRectCount;

        /// <summary>
        /// image is the displayed RGB bitmap, while sourceImage holds the raw intensities used for
        /// measurement; mask, when non-null, is indexed [y, x].
        /// </summary>
        private BitmapSource image;
        private ImageData sourceImage;
        private bool[,] mask;

        private PseudoColorConvertor con = new PseudoColorConvertor();
        private ShadingRepoter reporter = new ShadingRepoter();
        private TiffIO tiffIO = new TiffIO();

        /// <summary>
        /// Margin fraction passed to the reporter for placing the shading blocks; changing it
        /// through Margine recomputes the results.
        /// </summary>
        private double margine = 0.05;

        /// <summary>
        /// Contrast window defaults, replaced by each UpdateContrast call.
        /// </summary>
        private int minContrast = 3000;
        private int maxContrast = 10000;

        private bool viewCenter = true;
        private bool viewMask = true;
        private bool viewRect = true;

        /// <summary>
        /// Shading ratios are stored as percentages (reporter ratio times 100) alongside the block
        /// averages, all exposed through the notifying properties below.
        /// </summary>
        private double shadingCSU, shadingSC, shadingMin, aveIntensity_CSU, aveIntensity_SC, aveIntensity_TopLeft, aveIntensity_BottomLeft, aveIntensity_TopRight, aveIntensity_BottomRight;
        #endregion

        #region Constructor
        public ShadingCheckControl() {
            // Bindings in the XAML resolve against this control itself, so the notifying
            // properties below feed the view directly.
            this.InitializeComponent();

            this.DataContext = this;
        }

        /// <summary>
        /// Runs the same teardown as Dispose when Dispose was never called; Dispose suppresses this
        /// finalizer.
        /// </summary>
        ~ShadingCheckControl() {
            Dispose();
        }
        #endregion

        #region Property
        /// <summary>
        /// Raises change notification so the bound image element redraws; SourceImage, by contrast,
        /// raises none.
        /// </summary>
        public BitmapSource Image {
            get { return this.image; }
            set {
                this.image = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("Image"));
            }
        }

        public ImageData SourceImage {
            get { return this.sourceImage; }
            set {
                this.sourceImage = value;
            }
        }

        /// <summary>
        /// Notifies MaskCheckBoxVisibility rather than Mask, because that derived property reads
        /// this field.
        /// </summary>
        public bool[,] Mask {
            get { return this.mask; }
            set {
                this.mask = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("MaskCheckBoxVisibility"));
            }
        }

        /// <summary>
        /// Recomputes only on a real change and only once both the displayed bitmap and the raw
        /// data exist, choosing the masked or unmasked calculation by whether a mask is held.
        /// </summary>
        public double Margine {
            get {
                return margine;
            }
            set {
                if (this.margine != value) {
                    this.margine = value;

                    if (this.image != null && this.sourceImage != null) {
                        if (this.mask == null) {
                            SetImageInfo();
                        }
                        else {
                            SetImageInfoUseMask();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each result setter stores the value and raises PropertyChanged with its own name so
        /// bound text refreshes; ResetView relies on these setters to clear the display.
        /// </summary>
        public double ShadingCSU {
            get { return this.shadingCSU; }
            set {
                this.shadingCSU = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ShadingCSU"));
            }
        }

        public double ShadingSC {
            get { return this.shadingSC; }
            set {
                this.shadingSC = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ShadingSC"));
            }
        }

        public double ShadingMin {
            get { return this.shadingMin; }
            set {
                this.shadingMin = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ShadingMin"));
            }
        }

        public double AveIntensity_CSU {
            get { return this.aveIntensity_CSU; }
            set {
                this.aveIntensity_CSU = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("AveIntensity_CSU"));
            }
        }

        public double AveIntensity_SC {
            get { return this.aveIntensity_SC; }
            set {
                this.aveIntensity_SC = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("AveIntensity_SC"));
            }
        }

        public double AveIntensity_TopLeft {
            get { return this.aveIntensity_TopLeft; }
            set {
                this.aveIntensity_TopLeft = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("AveIntensity_TopLeft"));
            }
        }
        public double AveIntensity_BottomLeft {
            get { return this.aveIntensity_BottomLeft; }
            set {
                this.aveIntensity_BottomLeft = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("AveIntensity_BottomLeft"));
            }
        }
        public double AveIntensity_TopRight {
            get { return this.aveIntensity_TopRight; }
            set {
                this.aveIntensity_TopRight = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("AveIntensity_TopRight"));
            }
        }
        public double AveIntensity_BottomRight {
            get { return this.aveIntensity_BottomRight; }
            set {
                this.aveIntensity_BottomRight = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("AveIntensity_BottomRight"));
            }
        }

        /// <summary>
        /// CenterX and CenterY hold the shading center from the reporter in pixel coordinates; the
        /// CenterDif values are its offset from the geometric image center.
        /// </summary>
        private double centerX, centerY, centerDifX, centerDifY;
        public double CenterX {
            get { return this.centerX; }
            set {
                this.centerX = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("CenterX"));
            }
        }
        public double CenterY {
            get { return this.centerY; }
            set {
                this.centerY = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("CenterY"));
            }
        }
        public double CenterDifX {
            get { return this.centerDifX; }
            set {
                this.centerDifX = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("CenterDifX"));
            }
        }
        public double CenterDifY {
            get { return this.centerDifY; }
            set {
                this.centerDifY = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("CenterDifY"));
            }
        }

        public bool IsViewItem {
            get { return (bool)GetValue(IsViewItemProperty); }
            set { SetValue(IsViewItemProperty, value); }
        }
        /// <summary>
        /// Dependency property defaulting to false; InitializeImage sets it true after drawing and
        /// ResetView sets it false.
        /// </summary>
        public static readonly DependencyProperty IsViewItemProperty =
            DependencyProperty.Register("IsViewItem", typeof(bool), typeof(ShadingCheckControl), new PropertyMetadata(false, OnIsViewItemChanged));
        private static void OnIsViewItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) {
            (obj as ShadingCheckControl).OnIsViewItemChanged(args);
        }
        /// <summary>
        /// Also raises PropertyChanged for IsViewItem so bindings that listen through
        /// INotifyPropertyChanged refresh.
        /// </summary>
        private void OnIsViewItemChanged(DependencyPropertyChangedEventArgs args) {
            this.IsViewItem = (bool)args.NewValue;
            this.PropertyChanged(this, new PropertyChangedEventArgs("IsViewItem"));
        }

        /// <summary>
        /// Collapsed when there is no mask or a zero-length mask, so the mask toggle only appears
        /// when there is something to show.
        /// </summary>
        public Visibility MaskCheckBoxVisibility {
            get {
                if (this.mask == null || this.mask.Length <= 0) {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public int MinContrast {
            get { return this.minContrast; }
        }

        public int MaxContrast {
            get { return this.maxContrast; }
        }

        /// <summary>
        /// Each view toggle stores the flag, notifies, then applies it to the matching canvas items
        /// at once; InitializeImage reapplies the stored flags when it redraws those items.
        /// </summary>
        public bool ViewCenter {
            get { return this.viewCenter; }
            set {
                this.viewCenter = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ViewCenter"));

                this.ChangeVisibilityCenter(viewCenter);
            }
        }
        public bool ViewMask {
            get { return this.viewMask; }
            set {
                this.viewMask = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ViewMask"));

                this.ChangeVisibilityMask(viewMask);
            }
        }
        public bool ViewRect {
            get { return this.viewRect; }
            set {
                this.viewRect = value;
                this.PropertyChanged(this, new PropertyChangedEventArgs("ViewRect"));

                this.ChangeVisibilityShadingRect(viewRect);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Loads both files and defers to the ImageData overload; a missing file or a name not
        /// ending exactly in ".tif" gives null, which for the image stops after the reset and for
        /// the mask means unmasked measurement.
        /// </summary>
        public void InitializeImage(string path, string maskPath, int minContrast, int maxContrast, int imageBlockLength) {
            ImageData image = ReadSourceImage(path);
            bool[,] mask = ReadMask(maskPath);

            this.InitializeImage(image, mask, minContrast, maxContrast, imageBlockLength);
        }

        public void InitializeImage(string path, int minContrast, int maxContrast, int imageBlockLength) {
            ImageData image = ReadSourceImage(path);

            this.InitializeImage(image, null, minContrast, maxContrast, imageBlockLength);
        }

        public void InitializeImage(ImageData image, int minContrast, int maxContrast, int imageBlockLength) {
            this.InitializeImage(image, null, minContrast, maxContrast, imageBlockLength);
        }

        /// <summary>
        /// Order matters: ResetView clears canvas and results first; UpdateContrast must run before
        /// SetImageInfo because that method reads this.image dimensions; and the shading center it
        /// computes must exist before the center marker and green rectangle are placed at CenterX,
        /// CenterY. Any exception is shown in a message box rather than propagated.
        /// </summary>
        public void InitializeImage(ImageData image, bool[,] mask, int minContrast, int maxContrast, int imageBlockLength) {
            try {
                ResetView();

                this.sourceImage = image;
                this.mask = mask;

                // With no image the control stays reset, with IsViewItem false.
                if (this.sourceImage == null) {
                    return;
                }


                UpdateContrast(minContrast, maxContrast, imageBlockLength);

                this.textBlockSize.Text = "w:" + image.Width + ", h:" + image.Height;

                if (mask == null) {
                    SetImageInfo();
                }
                else {
                    // マスク
                    SetImageInfoUseMask();

                    // Overlay covers the full image from the origin at 0.9 opacity.
                    Image imgMask = CreateMaskImage(mask, 0.9);
                    imageView.AddImage(MaskName, 0, 0, image.Width, image.Height, ref imgMask);
                    ChangeVisibilityMask(viewMask);
                }

                // センター
                int width = image.Width > image.Height ? image.Width : image.Height;
                // Marker radius scales with the larger dimension: for a 2048 by 1536 image it is
                // 2048 * 0.005 = 10.24 pixels.
                this.imageView.AddCircle(this.CenterName, CenterX, CenterY, width * 0.005, width * 0.005, Colors.Black);
                ChangeVisibilityCenter(viewCenter);

                // シェーディング矩形
                List<Rect> rectList = this.reporter.GetShadingRect(image.Width, image.Height, this.margine);
                // Blue rectangles are named RectPrefix0, RectPrefix1 and so on at half opacity;
                // the counter ends at the number of blocks, which the green center rectangle then
                // uses as its index.
                this.shadingRectCount = 0;
                foreach (Rect rect in rectList) {
                    this.imageView.AddRectangle(RectPrefix + this.shadingRectCount, rect.X, rect.Y, rect.Width, rect.Height, Colors.Blue);
                    this.imageView.GetCanvasItem(RectPrefix + this.shadingRectCount).Opacity = 0.5;
                    this.shadingRectCount++;
                }

                // Only the first rectangle of this list is drawn, placed around the computed
                // shading center.
                List<Rect> centerList = this.reporter.GetShadingRect(image.Width, image.Height, CenterX, CenterY, this.margine);
                this.imageView.AddRectangle(RectPrefix + this.shadingRectCount, centerList[0].X, centerList[0].Y, centerList[0].Width, centerList[0].Height, Colors.Green);
                this.imageView.GetCanvasItem(RectPrefix + this.shadingRectCount).Opacity = 0.5;

                ChangeVisibilityShadingRect(viewRect);

                IsViewItem = true;
            }
            catch (Exception e) {
                MessageBox.Show(e.ToString(), "Error");
            }
        }

        /// <summary>
        /// Stores the window and, when raw data exists, converts pixels to packed RGB bytes, three
        /// per pixel, so the stride is width * 3; for width 640 that is 1920. A null result from
        /// the convertor leaves Image null. Setting Image notifies the bound view.
        /// </summary>
        public void UpdateContrast(int minContrast, int maxContrast, int imageBlockLength) {
            this.minContrast = minContrast;
            this.maxContrast = maxContrast;

            if (this.sourceImage != null) {
                byte[] pixelData = this.con.Convert(this.sourceImage.Pixels, minContrast, maxContrast, imageBlockLength);
                BitmapSource source = pixelData != null ? BitmapSource.Create(this.sourceImage.Width, this.sourceImage.Height, 96, 96, PixelFormats.Rgb24, null, pixelData, this.sourceImage.Width * 3) : null;
                this.Image = source;
            }
        }

        /// <summary>
        /// Clears data, canvas items and every result, raising change notifications through the
        /// setters so displayed values return to zero. Margin, contrast window and view toggles are
        /// kept.
        /// </summary>
        public void ResetView() {
            this.IsViewItem = false;

            // データリセット
            this.sourceImage = null;
            this.Image = null;

            this.mask = null;
            this.imageView.ResetCanvas();

            this.ShadingCSU = 0;
            this.AveIntensity_CSU = 0;

            this.AveIntensity_TopLeft = 0;
            this.AveIntensity_TopRight = 0;
            this.AveIntensity_BottomLeft = 0;
            this.AveIntensity_BottomRight = 0;

            this.CenterX = 0;
            this.CenterY = 0;

            this.CenterDifX = 0;
            this.CenterDifY = 0;

            this.ShadingSC = 0;
            this.ShadingMin = 0;
            this.AveIntensity_SC = 0;
        }

        /// <summary>
        /// Returns what imageView renders, overlays included.
        /// </summary>
        public BitmapSource GetCanvasImage() {
            return this.imageView.GetScreenshot();
        }

        /// <summary>
        /// Builds a "label, value" text report in three sections. Shading values are stored as
        /// percentages, so each line prints both the ratio (divided by 100) and the percentage: a
        /// stored 85.3 prints "0.853, 85.3 %". The timestamp is local time.
        /// </summary>
        public string GetShadingInfo() {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("=== Shading Info ===");
            sb.AppendLine("Date time, " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
            string maskUsage = this.mask != null ? "use" : "none";
            sb.AppendLine("Mask, " + maskUsage);

            sb.AppendLine();
            sb.AppendLine("=== Shading Result ===");
            sb.AppendLine("ShadingCenterX, " + this.CenterX.ToString("F3"));
            sb.AppendLine("ShadingCenterY, " + this.CenterY.ToString("F3"));
            sb.AppendLine("CenterX (Shading  - Image), " + this.CenterDifX.ToString("F3"));
            sb.AppendLine("CenterY (Shading  - Image), " + this.CenterDifY.ToString("F3"));

            sb.AppendLine();
            sb.AppendLine("Shading : Average(corner block) / Image Center, " + (this.ShadingCSU / 100).ToString("F3") + ",  " + this.ShadingCSU.ToString("F1") + " %");
            sb.AppendLine("Shading : Average(corner block) / Shading Center, " + (this.ShadingSC / 100).ToString("F3") + ", " + this.ShadingSC.ToString("F1") + " %");
            sb.AppendLine("Shading : Minimum(corner block) / Shading Center, " + (this.ShadingMin / 100).ToString("F3") + ", " + this.ShadingMin.ToString("F1") + " %");

            sb.AppendLine();
            sb.AppendLine("=== Average intensity of shading blocks ===");
            sb.AppendLine("Image Center, " + this.AveIntensity_CSU.ToString("F2"));
            sb.AppendLine("Shading Center, " + this.AveIntensity_SC.ToString("F2"));
            sb.AppendLine("Top-Left, " + this.AveIntensity_TopLeft.ToString("F2"));
            sb.AppendLine("Top-Right, " + this.AveIntensity_TopRight.ToString("F2"));
            sb.AppendLine("Bottom-Left, " + this.AveIntensity_BottomLeft.ToString("F2"));
            sb.AppendLine("Bottom-Right, " + this.AveIntensity_BottomRight.ToString("F2"));

            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Any load failure becomes null rather than an exception, and the extension check compares
        /// exactly, so names ending in ".TIF" or ".tiff" are rejected.
        /// </summary>
        private ImageData ReadSourceImage(string path) {
            if (!File.Exists(path) || Path.GetExtension(path) != ".tif") {
                return null;
            }

            try {
                ImageData image = new ImageData(path);

                return image;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Same rules as for the source image; the TIFF reader fills a boolean grid.
        /// </summary>
        private bool[,] ReadMask(string path) {
            if (!File.Exists(path) || Path.GetExtension(path) != ".tif") {
                return null;
            }

            try {
                bool[,] mask;
                this.tiffIO.ReadTiff(path, out mask);

                return mask;
            }
            catch {
                return null;
            }
        }

        private void ResetMask() {
            this.mask = null;

            this.imageView.RemoveCanvasItem("Mask");
        }

        /// <summary>
        /// Fits the image in the view by taking the smaller axis scale: an 800 by 600 view and a
        /// 1600 by 1000 image give 0.5 and 0.6, so 0.5. Requires this.image, which UpdateContrast
        /// sets.
        /// </summary>
        private void SetImageInfo() {
            // イメージビューの拡大率設定
            double xScale = this.imageView.ActualWidth / this.image.Width;
            double yScale = this.imageView.ActualHeight / this.image.Height;
            this.imageView.ImageScale = xScale > yScale ? yScale : xScale;

            double[] aveIntensities;
            // The reporter returns a ratio, stored times 100; averages come back ordered center,
            // top-left, top-right, bottom-left, bottom-right.
            this.ShadingCSU = this.reporter.CalcShading(this.sourceImage, this.margine, out aveIntensities) * 100;
            this.AveIntensity_CSU = aveIntensities[0];

            this.AveIntensity_TopLeft = aveIntensities[1];
            this.AveIntensity_TopRight = aveIntensities[2];
            this.AveIntensity_BottomLeft = aveIntensities[3];
            this.AveIntensity_BottomRight = aveIntensities[4];

            double newCenterX, newCenterY;
            this.reporter.CalcShadingCenter(this.sourceImage, out newCenterX, out newCenterY);
            this.CenterX = newCenterX;
            this.CenterY = newCenterY;
            // Offset from the geometric center (Width - 1) / 2: for width 1024 that is 511.5, so a
            // shading center at 520 gives 8.5.
            this.CenterDifX = newCenterX - (this.image.Width - 1) / 2.0;
            this.CenterDifY = newCenterY - (this.image.Height - 1) / 2.0;

            double smallestValue;
            double[] averages;
            // The second measurement uses blocks around the computed shading center rather than
            // the image center, and reports the smallest corner ratio separately as ShadingMin.
            this.ShadingSC = this.reporter.CalcShading_SelectCenter(this.sourceImage, this.margine, newCenterX, newCenterY, out averages, out smallestValue) * 100;
            this.ShadingMin = smallestValue * 100;
            this.AveIntensity_SC = averages[0];
        }

        /// <summary>
        /// Same steps as SetImageInfo, with the mask passed into each reporter call.
        /// </summary>
        private void SetImageInfoUseMask() {
            // イメージビューの拡大率設定
            double xScale = this.imageView.ActualWidth / this.image.Width;
            double yScale = this.imageView.ActualHeight / this.image.Height;
            this.imageView.ImageScale = xScale > yScale ? yScale : xScale;

            double[] aveIntensities;
            this.ShadingCSU = this.reporter.CalcShading(this.sourceImage, this.mask, this.margine, out aveIntensities) * 100;
            this.AveIntensity_CSU = aveIntensities[0];

            this.AveIntensity_TopLeft = aveIntensities[1];
            this.AveIntensity_TopRight = aveIntensities[2];
            this.AveIntensity_BottomLeft = aveIntensities[3];
            this.AveIntensity_BottomRight = aveIntensities[4];

            double newCenterX, newCenterY;
            this.reporter.CalcShadingCenter(this.sourceImage, this.mask, out newCenterX, out newCenterY);
            this.CenterX = newCenterX;
            this.CenterY = newCenterY;
            this.CenterDifX = newCenterX - (this.image.Width - 1) / 2.0;
            this.CenterDifY = newCenterY - (this.image.Height - 1) / 2.0;

            double smallestValue;
            double[] averages;
            this.ShadingSC = this.reporter.CalcShading_SelectCenter(this.sourceImage, this.mask, this.margine, newCenterX, newCenterY, out averages, out smallestValue) * 100;
            this.ShadingMin = smallestValue * 100;
            this.AveIntensity_SC = averages[0];
        }

        /// <summary>
        /// Raw pixels are indexed [row, column], so arg2 is y and arg1 is x; positions outside the
        /// image leave the readout unchanged.
        /// </summary>
        private void imageView_ImageArea_MouseMove(int arg1, int arg2) {
            if (this.sourceImage.Pixels != null && arg1 > -1 && arg1 < this.sourceImage.Width && arg2 > -1 && arg2 < this.sourceImage.Height) {
                double intensity = this.sourceImage.Pixels[arg2, arg1];
                this.textBlockLocation.Text = arg1 + ", " + arg2;
                this.textBlockIntensity.Text = intensity.ToString("0");
            }
        }

        /// <summary>
        /// Builds a BGRA overlay in which every pixel is black, true mask cells fully transparent
        /// and false cells opaque, so at opacity 0.9 the excluded area shows nearly black over the
        /// image. The mask is [y, x], so dimension 0 is the height.
        /// </summary>
        private Image CreateMaskImage(bool[,] mask, double opacity) {
            int w = mask.GetLength(1);
            int h = mask.GetLength(0);
            byte[] maskPixels = new byte[w * h * 4];
            for (int y = 0; y < h; y++) {
                for (int x = 0; x < w; x++) {
                    int index = y * w * 4 + x * 4;
                    maskPixels[index + 0] = 0;
                    maskPixels[index + 1] = 0;
                    maskPixels[index + 2] = 0;
                    maskPixels[index + 3] = mask[y, x] ? (byte)0 : (byte)255;
                }
            }

            BitmapSource maskSource = mask != null ? BitmapSource.Create(this.sourceImage.Width, this.sourceImage.Height, 96, 96, PixelFormats.Bgra32, null, maskPixels, w * 4) : null;
            Image imgMask = new Image() {
                Source = maskSource
            };
            imgMask.Opacity = opacity;

            return imgMask;
        }

        private void ChangeVisibilityCenter(bool visible) {
            UIElement uiElem = this.imageView.GetCanvasItem(CenterName);

            if (uiElem != null) {
                uiElem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void ChangeVisibilityShadingRect(bool visible) {
            // Inclusive bound so index shadingRectCount, the green center rectangle, is also
            // covered.
            for (int i = 0; i <= this.shadingRectCount; i++) {
                UIElement uiElem = this.imageView.GetCanvasItem(RectPrefix + i);

                if (uiElem != null) {
                    uiElem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        private void ChangeVisibilityMask(bool visible) {
            UIElement uiElem = this.imageView.GetCanvasItem(MaskName);

            if (uiElem != null) {
                uiElem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// The empty delegate lets the setters raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        #endregion

        #region IDisposable
        /// <summary>
        /// Clears the view, disposes imageView and detaches the data context; exceptions are
        /// swallowed so disposal always reaches SuppressFinalize, which stops the finalizer from
        /// repeating this.
        /// </summary>
        public void Dispose() {
            try {
                this.ResetView();
                this.imageView.Dispose();
                this.DataContext = null;
            }
            catch {
            }

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
