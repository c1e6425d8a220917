/*
 * Shows a bitmap in a scroll viewer and lets the user zoom, pan and draw analysis regions over it.
 * Its dependency properties forward each change to PropertyChanged, and the XAML inside mainPanel
 * binds to the control itself. Wheel zoom asks the parent ImageViewRegionFilterViewModel for the
 * next scale, then scrolls so the point under the pointer stays put. A left-button drag pans the
 * view only while no RegionAnalysisType is set; downPoint_Scroll and downPoint_Scroll_Offset carry
 * the drag from button down to move and are cleared together. Region-canvas handlers look up
 * ancestor windows' view models to decide whether drawing is allowed and to file new polygons
 * under the selected region class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.Common;
using Welbetor.LS.PFAnalysis.UITestControl;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ImageViewRegionFilter.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageViewRegionFilter : UserControl, INotifyPropertyChanged, IScrollbarSize, IDisposable
    {
        /// <summary>
        /// Raised on every move with the pointer position in imageArea coordinates, truncated to
        /// int; Image_MouseLeave raises it with -1,-1.
        /// </summary>
        public event Action<int, int> ImageArea_MouseMove = (int x, int y) => { };
        /// <summary>
        /// Raised on right button down over the image; it carries no position.
        /// </summary>
        public event Action ImageArea_MouseRightBottonDown = () => { };

        /// <summary>
        /// Raised after each scroll change with the viewport in scroll-viewer units and the visible
        /// part of the image in image pixels, or with two nulls when no image is loaded.
        /// </summary>
        public event Action<Rect?, Rect?> ScrollChanged = (Rect? scrollViewer, Rect? imageArea) => { };
        /// <summary>
        /// Raised after a wheel zoom that changed the scale, with the clamped offsets that were
        /// just applied.
        /// </summary>
        public event Action<double, double> ScrollChangedFromScaleChanged = (double holizontalOffset, double verticalOffset) => { };

        /// <summary>
        /// Set on load from the bar's Width and on each scroll change from its ActualWidth; the
        /// scroll handlers treat a value above zero as the vertical bar being in use.
        /// </summary>
        private double verticalScrollBarSize;
        public double VerticalScrollbarWidth { get { return verticalScrollBarSize; } set { verticalScrollBarSize = value; } }

        /// <summary>
        /// Same as the vertical size, for the horizontal bar's height; a value above zero enables
        /// horizontal conversion in the scroll handlers.
        /// </summary>
        private double horizontalScrollBarSize;
        public double HorizontalScrollbarHeight { get { return horizontalScrollBarSize; } set { horizontalScrollBarSize = value; } }

        /// <summary>
        /// Last visible image region in image pixels, rebuilt in scrollViewer_ScrollChanged.
        /// </summary>
        private Rect imageAreaRect;

        /// <summary>
        /// Last viewport in scroll-viewer coordinates (offsets and viewport size), rebuilt
        /// alongside imageAreaRect.
        /// </summary>
        private Rect scrollViewerRect;

        /// <summary>
        /// Starts as true and is only read and written through CanSettingMultiRegion.
        /// </summary>
        private bool canSettingMultiRegion=true; 

        private Dictionary<string,UIElement> canvasElementDic=new Dictionary<string,UIElement>();

        #region Image

        /// <summary>
        /// Two-way by default; its change callback also notifies the four size properties that
        /// derive from the bitmap's pixel size.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(BitmapSource), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageSourceChanged));

        public BitmapSource ImageSource
        {
            get { return (BitmapSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        private static void OnImageSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnImageSourceChanged(args);
        }
        /// <summary>
        /// Notifies the image and the four pixel-size properties, so bindings on mainPanel re-read
        /// the new dimensions.
        /// </summary>
        private void OnImageSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageSource = (BitmapSource)args.NewValue;
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageSource"));
            this.PropertyChanged(this,new PropertyChangedEventArgs("ScalingImageWidth"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageHeight"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionWidth"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionHeight"));
        }
        #endregion

        #region Image Data

        public static readonly DependencyProperty ImageDataProperty =
            DependencyProperty.Register( "ImageData", typeof(IImage), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata( null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageDataChanged));

        public IImage ImageData
        {
            get { return (IImage)GetValue(ImageDataProperty); }
            set { SetValue(ImageDataProperty, value); }
        }

        private static void OnImageDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnImageDataChanged(args);
        }
        private void OnImageDataChanged(DependencyPropertyChangedEventArgs args)
        {
        }
        #endregion

        #region Result Image

        /// <summary>
        /// Two-way by default; a change is forwarded as a ResultImageSource notification.
        /// </summary>
        public static readonly DependencyProperty ResultImageSourceProperty =
            DependencyProperty.Register("ResultImageSource", typeof(BitmapSource), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnResultImageSourceChanged));

        public BitmapSource ResultImageSource
        {
            get { return (BitmapSource)GetValue(ResultImageSourceProperty); }
            set { SetValue(ResultImageSourceProperty, value); }
        }

        private static void OnResultImageSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnResultImageSourceChanged(args);
        }
        private void OnResultImageSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ResultImageSource = (BitmapSource)args.NewValue;
            this.PropertyChanged(this, new PropertyChangedEventArgs("ResultImageSource"));
        }
        #endregion

        #region IsResultVisible

        /// <summary>
        /// Defaults to true and binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty IsResultVisibleProperty =
            DependencyProperty.Register("IsResultVisible", typeof(bool), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata(true,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsResultVisibleChanged));

        public bool IsResultVisible
        {
            get { return (bool)GetValue(IsResultVisibleProperty); }
            set { SetValue(IsResultVisibleProperty, value); }
        }

        private static void OnIsResultVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnIsResultVisibleChanged(args);
        }
        private void OnIsResultVisibleChanged(DependencyPropertyChangedEventArgs args)
        {
            if(args.NewValue!=args.OldValue)
            {
                this.IsResultVisible = (bool)args.NewValue;
                this.PropertyChanged(this, new PropertyChangedEventArgs("IsResultVisible"));    
            }
        }
        #endregion

        #region Image Scale

        /// <summary>
        /// Defaults to 0.5; Image_MouseWheel overwrites it with the scale the parent view model
        /// returns.
        /// </summary>
        public static readonly DependencyProperty ImageScaleProperty =
            DependencyProperty.Register("ImageScale", typeof(double), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata(0.5,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageScaleChanged));

        public double ImageScale
        {
            get { return (double)GetValue(ImageScaleProperty); }
            set 
            { 
                SetValue(ImageScaleProperty, value);
            }
        }

        private static void OnImageScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnImageScaleChanged(args);
        }
        /// <summary>
        /// ScalingImageWidth, ScalingImageHeight, RegionWidth and RegionHeight all return unscaled
        /// pixel sizes, so these notifications only make bindings re-read them. The multiplication
        /// by ImageScale happens in the handlers that need it.
        /// </summary>
        private void OnImageScaleChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageScale = (double)args.NewValue;
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageScale"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageWidth"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("ScalingImageHeight"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionWidth"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionHeight"));
        }

        /// <summary>
        /// Uses PixelWidth, as RegionWidth does, so the image and the region canvas agree whatever
        /// the bitmap's DPI. A 2000-pixel image at 192 DPI gives 2000.
        /// </summary>
        public double ScalingImageWidth
        {
            get
            {
                // With no image the width is 0, so bindings get an empty size instead of a null
                // dereference.
                if (this.ImageSource == null) return 0;
                return this.ImageSource.PixelWidth;
            }
        }
        public double ScalingImageHeight 
        {
            get
            {
                // Mirrors ScalingImageWidth for the height, returning 0 with no image.
                if (this.ImageSource == null) return 0;
                return this.ImageSource.PixelHeight;
            }
        }

        #endregion

        #region Image Scale Min

        /// <summary>
        /// Defaults to 0.1; Image_MouseWheel sets it to 0.01 or 0.1 depending on the image's larger
        /// side.
        /// </summary>
        public static readonly DependencyProperty ImageScaleMinProperty =
            DependencyProperty.Register("ImageScaleMin", typeof(double), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata(0.1,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageScaleMinChanged));

        public double ImageScaleMin
        {
            get { return (double)GetValue(ImageScaleMinProperty); }
            set { SetValue(ImageScaleMinProperty, value); }
        }

        private static void OnImageScaleMinChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnImageScaleMinChanged(args);
        }
        private void OnImageScaleMinChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageScaleMin = (double)args.NewValue;
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageScaleMin"));
        }

        #endregion

        #region Image Scale Max

        /// <summary>
        /// Defaults to 10.
        /// </summary>
        public static readonly DependencyProperty ImageScaleMaxProperty =
            DependencyProperty.Register("ImageScaleMax", typeof(double), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata(10d,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageScaleMaxChanged));

        public double ImageScaleMax
        {
            get { return (double)GetValue(ImageScaleMaxProperty); }
            set { SetValue(ImageScaleMaxProperty, value); }
        }

        private static void OnImageScaleMaxChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnImageScaleMaxChanged(args);
        }
        private void OnImageScaleMaxChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageScaleMax = (double)args.NewValue;
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageScaleMax"));
        }
        #endregion

        #region Image Scale Step

        /// <summary>
        /// Defaults to 0.05 and binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty ImageScaleStepProperty =
            DependencyProperty.Register("ImageScaleStep", typeof(double), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata(0.05,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnImageScaleStepChanged));

        public double ImageScaleStep
        {
            get { return (double)GetValue(ImageScaleStepProperty); }
            set { SetValue(ImageScaleStepProperty, value); }
        }

        private static void OnImageScaleStepChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnImageScaleStepChanged(args);
        }
        private void OnImageScaleStepChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ImageScaleStep = (double)args.NewValue;
            this.PropertyChanged(this, new PropertyChangedEventArgs("ImageScaleStep"));
        }
        #endregion

        #region ScaleBar
        
        /// <summary>
        /// Holds scale-bar view models for binding; a change is forwarded as a notification.
        /// </summary>
        public static readonly DependencyProperty ScaleBarContainerProperty =
            DependencyProperty.Register( "ScaleBarContainer", typeof(ObservableCollection<ScaleBarControlViewModel>), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata( null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnScaleBarContainerChanged));

        public ObservableCollection<ScaleBarControlViewModel> ScaleBarContainer
        {
            get { return (ObservableCollection<ScaleBarControlViewModel>)GetValue(ScaleBarContainerProperty); }
            set { SetValue(ScaleBarContainerProperty, value); }
        }
        
        private static void OnScaleBarContainerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnScaleBarContainerChanged(args);
        }
        private void OnScaleBarContainerChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ScaleBarContainer = (ObservableCollection<ScaleBarControlViewModel>)args.NewValue;
            this.PropertyChanged(this, new PropertyChangedEventArgs("ScaleBarContainer"));
        }
        #endregion

        #region RegionAnalysisType

        /// <summary>
        /// Null means no analysis type is selected; IsRegionWrite is then false, and left-drag pans
        /// the image instead of drawing.
        /// </summary>
        public static readonly DependencyProperty RegionAnalysisTypeProperty =
            DependencyProperty.Register("RegionAnalysisType", typeof(RegionAnalysisType?), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRegionShapeChanged));

        public RegionAnalysisType? RegionAnalysisType
        {
            get { return (RegionAnalysisType?)GetValue(RegionAnalysisTypeProperty); }
            set { SetValue(RegionAnalysisTypeProperty, value); }
        }

        private static void OnRegionShapeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnRegionShapeChanged(args);
        }
        /// <summary>
        /// Raises the notification for RegionAnalysisType only; IsRegionWrite, which derives from
        /// it, gets no notification of its own here.
        /// </summary>
        private void OnRegionShapeChanged(DependencyPropertyChangedEventArgs args)
        {
            if(args.NewValue == args.OldValue)
            {
                return;
            }
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionAnalysisType"));
        }

        #endregion

        #region RegionShapeViewModels

        /// <summary>
        /// Holds the region shape view models for binding; a change is forwarded as a
        /// RegionShapeViewModels notification.
        /// </summary>
        public static readonly DependencyProperty RegionShapeViewModelsProperty =
            DependencyProperty.Register("RegionShapeViewModels", typeof(ObservableCollection<RegionShapeViewModelBase>), typeof(ImageViewRegionFilter), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnOnItemsSourceChartChangedChartChanged));

        public ObservableCollection<RegionShapeViewModelBase> RegionShapeViewModels
        {
            get { return (ObservableCollection<RegionShapeViewModelBase>)GetValue(RegionShapeViewModelsProperty); }
            set { SetValue(RegionShapeViewModelsProperty, value); }
        }

        private static void OnOnItemsSourceChartChangedChartChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as ImageViewRegionFilter).OnItemsSourceChartChanged(args);
        }
        private void OnItemsSourceChartChanged(DependencyPropertyChangedEventArgs args)
        {
            if(args.NewValue == args.OldValue)
            {
                return;
            }
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionShapeViewModels"));
        }

        #endregion
        
        /// <summary>
        /// The no-op initial delegate lets the change callbacks call PropertyChanged directly
        /// without a null check.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (object sender, PropertyChangedEventArgs arg) => { };

        /// <summary>
        /// mainPanel binds to the control, while the control's own DataContext is left for the
        /// parent, which Image_MouseWheel reads as an ImageViewRegionFilterViewModel.
        /// </summary>
        public ImageViewRegionFilter()
        {
            InitializeComponent();
            this.mainPanel.DataContext = this;

        }
        ~ImageViewRegionFilter()
        {
            Dispose();
        }
        /// <summary>
        /// True whenever a RegionAnalysisType is set, whatever its value.
        /// </summary>
        public bool IsRegionWrite
        {
            get
            {
                return this.RegionAnalysisType.HasValue;
            }
        }

        /// <summary>
        /// Plain accessor over canSettingMultiRegion; setting it raises no notification.
        /// </summary>
        public bool CanSettingMultiRegion
        {
            get
            {
                return canSettingMultiRegion;
            }
            set
            {
                canSettingMultiRegion = value;
            }
        }
        /// <summary>
        /// The region canvas is sized in image pixels, matching ScalingImageWidth; 0 with no image.
        /// </summary>
        public double RegionWidth
        {
            get
            {
                return this.ImageSource == null ? 0 : this.ImageSource.PixelWidth;
            }
        }
        public double RegionHeight
        {
            get
            {
                return this.ImageSource == null ? 0 : this.ImageSource.PixelHeight;
            }
        }
        /// <summary>
        /// Reads the bar sizes from the template parts once the template is applied; the null
        /// checks leave the sizes at 0 when a part is missing.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollBar verticalScrollBar = (ScrollBar)scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer);
            if (verticalScrollBar != null) verticalScrollBarSize = verticalScrollBar.Width;
            ScrollBar horizontalScrollBar = (ScrollBar)scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer);
            if (horizontalScrollBar != null) horizontalScrollBarSize = horizontalScrollBar.Height;
        }

        /// <summary>
        /// Zooms around the pointer. Example: pointer at imageArea (100,50), at scroll viewer
        /// (40,20), new scale 2 gives offsets 200-40=160 and 100-20=80. Each offset is then clamped
        /// to between 0 and scaled size - 1 - viewport; for a 1000-pixel width and a 600 viewport
        /// that upper bound is 1399. The delta is read but the scroll itself is left to this
        /// handler.
        /// </summary>
        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Both positions are taken before the scale changes, so they refer to the layout the
            // user was pointing at.
            Point mousePointImage = e.MouseDevice.GetPosition(imageArea);
            Point mousePointScrollViewer = e.MouseDevice.GetPosition(scrollViewer);
            double previousScale= this.ImageScale;
            // Uses Width and Height in device-independent units, not PixelWidth, to pick the
            // larger side that is compared with 5000.
            double size=this.ImageSource.Width>this.ImageSource.Height?this.ImageSource.Width:this.ImageSource.Height;

            if (size>5000)
            {
                this.ImageScaleMin = 0.01;
            }
            else
            {
                this.ImageScaleMin = 0.1;
            }
            // The parent view model owns the scale steps. A notch of 120 is passed as +1 or -1,
            // and integer division turns a delta below 120 into 0. The new scale is then read back
            // from it.
            ImageViewRegionFilterViewModel parentVM = this.DataContext as ImageViewRegionFilterViewModel;
            parentVM.SetScaleKey(e.Delta / 120,false);
            this.ImageScale = parentVM.GetScaleValue();

            // When the scale stayed the same, for example already at a limit, nothing is scrolled
            // or raised.
            if (previousScale != ImageScale)
            {
                double scalingImageWidth = this.ScalingImageWidth * this.ImageScale;
                double scalingImageHetight = this.ScalingImageHeight * this.ImageScale;
                // Pointer position in image units times the new scale gives where that point lies
                // in the zoomed content.
                double imageScaleMoveX = mousePointImage.X * ImageScale;
                double imageScaleMoveY = mousePointImage.Y * ImageScale;
                double offsetX = imageScaleMoveX - mousePointScrollViewer.X;
                double scrollXAvailableWidth = scalingImageWidth - 1 - scrollViewer.ViewportWidth;
                if (offsetX < 0)
                {
                    offsetX = 0;
                }
                else if (offsetX > scrollXAvailableWidth)
                {
                    offsetX = scrollXAvailableWidth;
                }

                double offsetY = imageScaleMoveY - mousePointScrollViewer.Y;
                double scrollYAvailableHetight = scalingImageHetight - 1 - scrollViewer.ViewportHeight;
                if (offsetY < 0)
                {
                    offsetY = 0;
                }
                else if (offsetY > scrollYAvailableHetight)
                {
                    offsetY = scrollYAvailableHetight;
                }

                scrollViewer.ScrollToHorizontalOffset(offsetX);
                scrollViewer.ScrollToVerticalOffset(offsetY);
                // The region size is renotified so the region canvas rebinds after the zoom.
                this.PropertyChanged(this, new PropertyChangedEventArgs("RegionWidth"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("RegionHeight"));
                ScrollChangedFromScaleChanged(offsetX,offsetY);
            }
            // Marking the event handled keeps the wheel event from going on to other handlers.
            e.Handled = true;
        }
        /// <summary>
        /// Reports the pointer position on every move, whether or not a drag is running.
        /// </summary>
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePoint = e.MouseDevice.GetPosition(imageArea);
            int x = (int)mousePoint.X;
            int y = (int)mousePoint.Y;

            ImageArea_MouseMove(x, y);

            // Without the left button, any stored drag start is dropped, so a press that ended
            // outside the control does not keep panning.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                this.ResetPoint();
            }

            // With an analysis type set, dragging belongs to region drawing, so the view is not
            // panned.
            if (!this.RegionAnalysisType.HasValue)
            {
                // Both start values must exist, and they are only set together in
                // Image_MouseLeftButtonDown.
                if (this.downPoint_Scroll.HasValue && this.downPoint_Scroll_Offset.HasValue)
                {
                    Point movePoint = e.MouseDevice.GetPosition(scrollViewer);
                    MoveScrollViewer(downPoint_Scroll_Offset.Value, downPoint_Scroll.Value, movePoint);
                }
            }
        }
        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            ImageArea_MouseMove(-1,-1);
        }

        private void Image_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ImageArea_MouseRightBottonDown();
        }
        /// <summary>
        /// Sets absolute scroll offsets in scroll-viewer units; a null argument leaves that axis as
        /// it is.
        /// </summary>
        public void ChangeViewLocation(double? x,double? y)
        {
            if (x != null)
            {
                scrollViewer.ScrollToHorizontalOffset((double)x);
            }
            if (y != null)
            {
                scrollViewer.ScrollToVerticalOffset((double)y);
            }
        }
        /// <summary>
        /// Moves the offsets by the given amounts from the current ones; a null argument leaves
        /// that axis unchanged.
        /// </summary>
        public void AddViewLocationOffset(double? x, double? y)
        {
            if (x != null)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + (double)x);
            }
            if (y != null)
            {
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + (double)y);
            }
        }

        /// <summary>
        /// Converts the viewport into image pixels. Example: offset 300, viewport 600, scale 2
        /// gives x 150 and width 300. An axis whose bar size is 0 keeps x or y at 0 and the full
        /// pixel width or height.
        /// </summary>
        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (this.ImageSource == null)
            {
                ScrollChanged(null,null);
                return;
            }

            // Refreshes the bar sizes from their current ActualWidth and ActualHeight, because the
            // checks below decide per axis from them.
            ScrollBar verticalScrollbar = (ScrollBar)scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer);
            verticalScrollBarSize = verticalScrollbar.ActualWidth;
            ScrollBar horizontalScrollBar = (ScrollBar)scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer);
            horizontalScrollBarSize = horizontalScrollBar.ActualHeight;

            double x = 0;
            double y = 0;
            double width = ImageSource.PixelWidth;
            double height = ImageSource.PixelHeight;
            if (this.horizontalScrollBarSize > 0)
            {
                x = scrollViewer.HorizontalOffset / ImageScale;
                width = scrollViewer.ViewportWidth / ImageScale;
            }
            if (this.verticalScrollBarSize > 0)
            {
                y = scrollViewer.VerticalOffset / ImageScale;
                height = scrollViewer.ViewportHeight / ImageScale;
            }

            this.scrollViewerRect = new Rect(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset, scrollViewer.ViewportWidth, scrollViewer.ViewportHeight);
            this.imageAreaRect = new Rect(x, y, width, height);

            // The region size is renotified on every scroll change, before listeners get the new
            // rectangles.
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionWidth"));
            this.PropertyChanged(this, new PropertyChangedEventArgs("RegionHeight"));

            ScrollChanged(scrollViewerRect, imageAreaRect);
        }

        /// <summary>
        /// Centres the viewport on the centre of a rectangle given in image pixels. Example: centre
        /// x 500 on a 1000-pixel image with an extent of 2000 maps to 1000; with a 600 viewport the
        /// offset is 700. An empty rectangle is ignored, and an axis whose bar size is 0 is not
        /// scrolled.
        /// </summary>
        public void ScrollChangeToMoveRegion(Rect rect)
        {
            if (rect.IsEmpty) return;

            ScrollBar verticalScrollbar = (ScrollBar)scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer);
            verticalScrollBarSize = verticalScrollbar.ActualWidth;
            ScrollBar horizontalScrollBar = (ScrollBar)scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer);
            horizontalScrollBarSize = horizontalScrollBar.ActualHeight;

            double x = rect.Left + (rect.Width / 2);
            double y = rect.Top + (rect.Height / 2);

            double runX = 0;
            if (this.horizontalScrollBarSize > 0)
            {
                // Maps the image-pixel coordinate to scroll-viewer units through the ratio of the
                // extent to the pixel width, rather than through ImageScale.
                x = x / ScalingImageWidth * scrollViewer.ExtentWidth;
                runX = x - (scrollViewer.ViewportWidth / 2);
                scrollViewer.ScrollToHorizontalOffset(runX);
            }

            double runY = 0;
            if (this.verticalScrollBarSize > 0)
            {
                y = y / ScalingImageHeight * scrollViewer.ExtentHeight;
                runY = y - (scrollViewer.ViewportHeight / 2);
                scrollViewer.ScrollToVerticalOffset(runY);
            }
        }
        /// <summary>
        /// Pointer position in scroll-viewer coordinates at the left press; together with the next
        /// field it anchors a pan.
        /// </summary>
        private Point? downPoint_Scroll;
        /// <summary>
        /// Scroll offsets at the left press; panning subtracts the pointer travel from these.
        /// </summary>
        private Point? downPoint_Scroll_Offset;
        /// <summary>
        /// Records where a possible pan starts, even while an analysis type is set; Image_MouseMove
        /// only uses these when none is set.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.downPoint_Scroll = e.MouseDevice.GetPosition(scrollViewer);
            this.downPoint_Scroll_Offset = new Point(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset);
        }
        /// <summary>
        /// Files a newly drawn region. It reads the selected region class from the
        /// AssembleRegionFilterWindow ancestor's view model, and the image view model from the
        /// ImageViewRegionFilterControl ancestor. With no class selected the region is dropped.
        /// Otherwise the class is attached, and a polygon in Sources[0] gets a fresh region ID and
        /// the current z index, is added to the class's list and the class display is refreshed.
        /// The region is then handed to the image view model.
        /// </summary>
        private void RegionCanvas_AddRegion(RegionShapeViewModelBase vmBase)
        {
            EditRegionClassViewModel editRegionClassVM = (ViewModelBase.SearchParentItem(this, typeof(AssembleRegionFilterWindow)).DataContext as AssembleRegionFilterViewModel).EditRegionClassViewModel;

            RegionClassViewModel regionClassVM = editRegionClassVM.SelectedRegionClassViewModel;
            ImageViewRegionFilterViewModel imageVM = (ViewModelBase.SearchParentItem(this, typeof(ImageViewRegionFilterControl)) as ImageViewRegionFilterControl).DataContext as ImageViewRegionFilterViewModel;

            int zIndex = imageVM.ZIndex;
            if (regionClassVM != null)
            {
                vmBase.RegionClass = regionClassVM;
                // Only the first source is inspected; a non-polygon source is still attached to
                // the class and added to the image view model, but not to PolygonInfoList.
                if (vmBase.Sources[0] is PolygonInfo)
                {
                    PolygonInfo info = vmBase.Sources[0] as PolygonInfo;
                    info.RegionID = GetRegionID(editRegionClassVM);
                    info.Z = zIndex;
                    regionClassVM.PolygonInfoList.Add(info);
                    regionClassVM.DisplayUpdate();
                }

                imageVM.AddRegion(vmBase);
            }
        }

        /// <summary>
        /// Forwards a moved region to the window's view model, which updates it.
        /// </summary>
        private void RegionCanvas_MoveRegion(RegionShapeViewModelBase vmBase)
        {
            (ViewModelBase.SearchParentItem(this, typeof(AssembleRegionFilterWindow)).DataContext as AssembleRegionFilterViewModel).UpdateMoveRegion(vmBase);
        }

        /// <summary>
        /// Gathers every region ID across all classes and returns 0 when there are none; otherwise
        /// it returns the smallest ID from 1 up that is unused. Example: {0,1,3} gives 2, {0} gives
        /// 1.
        /// </summary>
        private int GetRegionID(EditRegionClassViewModel editVM)
        {
            HashSet<int> filterSet = new HashSet<int>();
            foreach (var classVM in editVM.ClassesVM)
            {
                classVM.PolygonInfoList.ForEach(item => filterSet.Add(item.RegionID));

            }
            if (filterSet.Count == 0) return 0;

            int regionID = 1;
            while (filterSet.Contains(regionID)) regionID++;

            return regionID;
        }
        /// <summary>
        /// Decides whether the canvas may draw. A class must be selected, its T, Row, Column and F
        /// must match the image view model's TIndex, selected well and FIndex, and an analysis type
        /// must be set. The canvas colour follows the selected class even when these do not match.
        /// The result is also copied to the window's view model.
        /// </summary>
        private void RegionCanvas_CanRegionWrite()
        {
            FrameworkElement parent= ViewModelBase.SearchParentItem(this, typeof(AssembleRegionFilterWindow));
            RegionClassViewModel regionClassVM = (parent.DataContext as AssembleRegionFilterViewModel).EditRegionClassViewModel.SelectedRegionClassViewModel;
            ImageViewRegionFilterViewModel imageVM = ViewModelBase.SearchParentItem(this,typeof(ImageViewRegionFilterControl)).DataContext as ImageViewRegionFilterViewModel;

            bool canAddRegion = regionClassVM != null;
            bool canRegionWrite = false;
            if (canAddRegion)
            {
                canRegionWrite = regionClassVM.T == imageVM.TIndex &&
                                 regionClassVM.Row == imageVM.SelectWell.Well.Row &&
                                 regionClassVM.Column == imageVM.SelectWell.Well.Column &&
                                 regionClassVM.F == imageVM.FIndex;
                regionCanvas.SelectColor = regionClassVM.Color;
            }
            regionCanvas.IsRegionWrite = (canAddRegion && canRegionWrite) && this.RegionAnalysisType.HasValue;

            (parent.DataContext as AssembleRegionFilterViewModel).CanRegionWrite = regionCanvas.IsRegionWrite;
        }

        /// <summary>
        /// Releasing the left button ends any pan.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetPoint();
        }

        /// <summary>
        /// Moves content with the pointer: new offset = start offset - pointer travel. Example:
        /// start offset 200, pointer moved right by 50, gives 150. An axis with nothing to scroll
        /// is skipped.
        /// </summary>
        private void MoveScrollViewer(Point offsetPoint,Point startPoint,Point movePoint)
        {
            if (scrollViewer.ScrollableWidth > 0)
            {
                double moveX = movePoint.X - startPoint.X;
                scrollViewer.ScrollToHorizontalOffset(offsetPoint.X - moveX);
            }
            if (scrollViewer.ScrollableHeight > 0)
            {
                double moveY = movePoint.Y - startPoint.Y;
                scrollViewer.ScrollToVerticalOffset(offsetPoint.Y - moveY);
            }
        }

        private void ResetPoint()
        {
            this.downPoint_Scroll = null;
            this.downPoint_Scroll_Offset = null;
        }
        
        /// <summary>
        /// On a background thread the notification is queued on the application dispatcher and
        /// arrives later; otherwise it is raised at once.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action act = new Action(() =>
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
                });
                Application.Current.Dispatcher.BeginInvoke(act);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
          
        }

        /// <summary>
        /// Clears the move handler, both data contexts and the image inside a try whose exceptions
        /// are swallowed, then suppresses finalization either way. From a background thread the
        /// work is queued to the dispatcher, so Dispose returns before it has run.
        /// </summary>
        public void Dispose()
        {
            Action act = new Action(() =>
            {
                try
                {
                    this.ImageArea_MouseMove = null;
                    mainPanel.DataContext = null;
                    this.DataContext = null;
                    this.ImageSource = null;
                }
                catch
                {
                    //Dispose失敗を抑制する
                }

                GC.SuppressFinalize(this);
            });
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Application.Current.Dispatcher.BeginInvoke(act);
            }
            else
            {
                act();
            }
        
        }
    }
}
