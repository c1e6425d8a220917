/*
 * A WPF user control that draws a set of region outlines and tracking lines into a cached 32-bit
 * bitmap. It lays a 2-bit highlight bitmap over it for the region under the mouse and reports
 * clicks on that region. Setting Regions rebuilds the sorted region and track-line lists, a
 * 100-pixel grid used for hit testing, and both bitmaps. The view model's update event later
 * redraws them in place. ViewScale and BinningSize pick a power-of-two downsampling factor, and
 * bitmaps are cached per factor. While the control is unloaded or hidden and ForceUpdateControl is
 * off, drawing calls only set isDirty, and the work is done on the next load or show.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Input;

using GalaSoft.MvvmLight.Threading;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.ObjectModel;
using Welbetor.LS.PFAnalysis.Region;
using PFUtility;
using RelationshipType = Welbetor.LS.PFAnalysis.Region.RelationshipType;
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// RegionViewControl.xaml の相互作用ロジック
    /// </summary>
    public partial class RegionViewControl : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Raised on left button release with the region found by the last mouse move, which is
        /// null when nothing was hovered. The empty default handler lets it be invoked without a
        /// null check.
        /// </summary>
        public event Action<object, RegionViewModel> Mouse_LeftClick = (sender, region) => { };

        /// <summary>
        /// Binds two-way by default. Its callback moves the view model's update-event subscription
        /// to the new value and rebuilds every list, map and bitmap derived from it.
        /// </summary>
        public static readonly DependencyProperty RegionsProperty = DependencyProperty.Register
            (
                    "Regions",
                    typeof(RegionsViewModel),
                    typeof(RegionViewControl),
                    new FrameworkPropertyMetadata(default(RegionsViewModel), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnRegionsChanged))
            );
        /// <summary>
        /// Together with BinningSize this picks RegionBitmapBinning, so a change can replace both
        /// bitmaps with ones of another size.
        /// </summary>
        public static readonly DependencyProperty ViewScaleProperty = DependencyProperty.Register
            (
                "ViewScale",
                typeof(double),
                typeof(RegionViewControl),
                new FrameworkPropertyMetadata((double) 1f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnViewScaleChanged))
            );
        /// <summary>
        /// SetBitmapBinningSize divides ViewScale by this value; the default 1 leaves the zoom
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty BinningSizeProperty = DependencyProperty.Register
            (
                "BinningSize",
                typeof(int),
                typeof(RegionViewControl),
                new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnBinningSizeChanged))
            );
        /// <summary>
        /// When false, AddShowTextItem leaves ViewTextRegions empty.
        /// </summary>
        public static readonly DependencyProperty ShowViewTextProperty = DependencyProperty.Register
            (
                "ShowViewText",
                typeof(bool),
                typeof(RegionViewControl),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnShowViewTextChanged))
            );
        /// <summary>
        /// Shows or collapses the hover model only; the highlight bitmap keeps its pixels either
        /// way.
        /// </summary>
        public static readonly DependencyProperty ShowHighlightViewTextProperty = DependencyProperty.Register
            (
                "ShowHighlightViewText",
                typeof(bool),
                typeof(RegionViewControl),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnShowHighlightViewTextChanged))
            );
        /// <summary>
        /// Passed to the view model when collecting the regions that get text labels; a change
        /// refills ViewTextRegions.
        /// </summary>
        public static readonly DependencyProperty MaxViewTextCountProperty = DependencyProperty.Register
            (
                "MaxViewTextCount",
                typeof(int),
                typeof(RegionViewControl),
                new FrameworkPropertyMetadata(300, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnMaxViewTextCountChanged))
            );
        /// <summary>
        /// Written to every region-bitmap pixel before regions are drawn. Any value other than
        /// Transparent also makes outline-only regions clear their interiors back to transparent.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register
            (
                "BackgroundColor",
                typeof(Color),
                typeof(RegionViewControl),
                new FrameworkPropertyMetadata(Colors.Transparent, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnBackgroundColorChanged))
            );
        /// <summary>
        /// When true, drawing runs even while the control is unloaded or hidden, because every
        /// drawing method tests this flag before its isDirty guard.
        /// </summary>
        public static readonly DependencyProperty ForceUpdateControlProperty = DependencyProperty.Register
            (
                "ForceUpdateControl",
                typeof(bool),
                typeof(RegionViewControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnForceUpdateControlChanged))
            );
        /// <summary>
        /// Smallest region area, counted in binned bitmap pixels, that still gets a hover
        /// highlight; see UpdateHighlightBitmap.
        /// </summary>
        private double MinViewScaledArea = 0.1;
        /// <summary>
        /// Edge length, in control pixels, of the square cells of regionsMap.
        /// </summary>
        private int mapBlockSize = 100;

        /// <summary>
        /// Hit-test grid keyed by (column, row) cell. Each list holds every region whose widened
        /// bounding box touches the cell, in reverse drawing order. It is null when there is no
        /// region list.
        /// </summary>
        private Dictionary<Tuple<int, int>, List<RegionViewModel>> regionsMap;
        /// <summary>
        /// Regions that have an outline at their current ZIndex, sorted by Priority and then by
        /// descending MinRectangleArea; this is also the drawing order.
        /// </summary>
        private List<RegionViewModel> selectedRegionList;
        /// <summary>
        /// Track lines visible at the current ZIndex and time window, sorted by Priority; null when
        /// Regions is null.
        /// </summary>
        private List<TrackLineViewModel> selectedTrackLineList;
        /// <summary>
        /// For each link tree whose line belongs to the current time point, that line followed by
        /// its drawable ancestors. It is used to highlight the track of a hovered region.
        /// </summary>
        private Dictionary<LinkTree, List<TrackLineViewModel>> trackLineViewModelDic;

        /// <summary>
        /// Hover model whose Source is the region under the pointer; its Visibility follows
        /// ShowHighlightViewText.
        /// </summary>
        private HighlightRegionViewModel onMouseRegion = new HighlightRegionViewModel();
        /// <summary>
        /// Region bitmaps cached by binning factor, so returning to an earlier zoom step reuses the
        /// buffer instead of allocating a new one.
        /// </summary>
        private Dictionary<int, WriteableBitmap> regionsBitmapDic = new Dictionary<int, WriteableBitmap>();
        /// <summary>
        /// Number of control pixels per side that one bitmap pixel covers; SetBitmapBinningSize
        /// keeps it between 1 and 16.
        /// </summary>
        private int regionBitmapBinning = 1;
        private Dictionary<int, WriteableBitmap> highlightBitmapDic = new Dictionary<int, WriteableBitmap>();
        /// <summary>
        /// Set when a drawing call was skipped because the control was not shown. RePaintRegion
        /// then redraws everything and clears it.
        /// </summary>
        private bool isDirty = false;
        private WriteableBitmap regionsBitmap;
        private WriteableBitmap highlightBitmap;
        private BitmapScalingMode bitmapScalingMode = BitmapScalingMode.NearestNeighbor;
        /// <summary>
        /// Regions that currently get a text label; AddShowTextItem refills it.
        /// </summary>
        private ObservableCollection<RegionViewModel> viewTextRegions = new ObservableCollection<RegionViewModel>();

        /// <summary>
        /// Starts with an empty handler so it can be raised directly without a null check.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = (sender, arg) => { };

        public RegionViewControl()
        {
            InitializeComponent();
            // Makes bindings inside mainPanel resolve against this control's own properties.
            mainPanel.DataContext = this;
        }

        public RegionsViewModel Regions
        {
            get { return (RegionsViewModel)GetValue(RegionsProperty); }
            set { SetValue(RegionsProperty, value); }
        }

        /// <summary>
        /// This and the other static dependency-property callbacks forward to the instance method
        /// of the same name.
        /// </summary>
        private static void OnRegionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionViewControl).OnRegionsChanged(args);
        }

        private void OnRegionsChanged(DependencyPropertyChangedEventArgs args)
        {
            // The old view model is unsubscribed first, so its UpdateRegionView_Event no longer
            // repaints this control after it has been replaced. Dispose relies on this by setting
            // Regions to null.
            ResetRegionsViewModelEvent(args.OldValue as RegionsViewModel);
            var vm = args.NewValue as RegionsViewModel;
            SetRegionsViewModelEvent(vm);
            Regions = vm;

            PropertyChanged(this, new PropertyChangedEventArgs("Regions"));

            // Rebuilds everything that was derived from the previous view model.
            InitializeRegion();
        }

        private void SetRegionsViewModelEvent(RegionsViewModel vm)
        {
            if (vm == null) { return; }

            // Edits reported by the view model go to the parameterless UpdateRegionsBitmap, which
            // rebuilds the lists and the hit map synchronously and then repaints.
            vm.UpdateRegionView_Event += UpdateRegionsBitmap;
        }

        private void ResetRegionsViewModelEvent(RegionsViewModel vm)
        {
            if (vm == null) { return; }

            vm.UpdateRegionView_Event -= UpdateRegionsBitmap;
        }

        public double ViewScale
        {
            get { return (double)GetValue(ViewScaleProperty); }
            set { SetValue(ViewScaleProperty, value); }
        }

        private static void OnViewScaleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionViewControl).OnViewScaleChanged(args);
        }

        private void OnViewScaleChanged(DependencyPropertyChangedEventArgs args)
        {
            ViewScale = (double)args.NewValue;

            PropertyChanged(this, new PropertyChangedEventArgs("ViewScale"));
            // The factor depends on ViewScale divided by BinningSize. Only if the resulting factor
            // changes does the RegionBitmapBinning setter re-create both bitmaps.
            SetBitmapBinningSize();
        }

        public int BinningSize
        {
            get { return (int)GetValue(BinningSizeProperty); }
            set { SetValue(BinningSizeProperty, value); }
        }

        private static void OnBinningSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionViewControl).OnBinningSizeChanged(args);
        }

        private void OnBinningSizeChanged(DependencyPropertyChangedEventArgs args)
        {
            BinningSize = (int)args.NewValue;

            PropertyChanged(this, new PropertyChangedEventArgs("BinningSize"));
            // Same recomputation as for ViewScale.
            SetBitmapBinningSize();
        }

        public bool ShowViewText
        {
            get { return (bool)GetValue(ShowViewTextProperty); }
            set { SetValue(ShowViewTextProperty, value); }
        }

        private static void OnShowViewTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionViewControl).OnShowViewTextChanged(args);
        }

        private void OnShowViewTextChanged(DependencyPropertyChangedEventArgs args)
        {
            ShowViewText = (bool)args.NewValue;

            PropertyChanged(this, new PropertyChangedEventArgs("ShowViewText"));
            // Refilling also clears the labels when ShowViewText turns false.
            AddShowTextItem();
        }

        public bool ShowHighlightViewText
        {
            get { return (bool)GetValue(ShowHighlightViewTextProperty); }
            set { SetValue(ShowHighlightViewTextProperty, value); }
        }

        private static void OnShowHighlightViewTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionViewControl).OnShowHighlightViewTextChanged(args);
        }

        private void OnShowHighlightViewTextChanged(DependencyPropertyChangedEventArgs args)
        {
            ShowHighlightViewText = (bool)args.NewValue;

            PropertyChanged(this, new PropertyChangedEventArgs("ShowHighlightViewText"));
            // Only the visibility of the hover model changes; the highlight bitmap is not redrawn.
            OnMouseRegion.Visibility = ShowHighlightViewText ? Visibility.Visible : Visibility.Collapsed;
        }

        public int MaxViewTextCount
        {
            get { return (int)GetValue(MaxViewTextCountProperty); }
            set { SetValue(MaxViewTextCountProperty, value); }
        }

        private static void OnMaxViewTextCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionViewControl).OnMaxViewTextCountChanged(args);
        }

        private void OnMaxViewTextCountChanged(DependencyPropertyChangedEventArgs args)
        {
            MaxViewTextCount = (int)args.NewValue;

            PropertyChanged(this, new PropertyChangedEventArgs("MaxViewTextCount"));
            // Refills the label list with the new count.
            AddShowTextItem();
        }


        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        private static void OnBackgroundColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionViewControl).OnBackgroundColorChanged(args);
        }

        private void OnBackgroundColorChanged(DependencyPropertyChangedEventArgs args)
        {
            BackgroundColor = (Color)args.NewValue;

            PropertyChanged(this, new PropertyChangedEventArgs("BackGroundColor"));
            // Repaints the current region bitmap in place with the new background; the highlight
            // bitmap is left as it is.
            UpdateRegionsBitmap(regionsBitmap);
        }

        public bool ForceUpdateControl
        {
            get { return (bool)GetValue(ForceUpdateControlProperty); }
            set { SetValue(ForceUpdateControlProperty, value); }
        }

        private static void OnForceUpdateControlChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as RegionViewControl).OnForceUpdateControlChanged(args);
        }

        private void OnForceUpdateControlChanged(DependencyPropertyChangedEventArgs args)
        {
            ForceUpdateControl = (bool)args.NewValue;

            PropertyChanged(this, new PropertyChangedEventArgs("ForceUpdateControl"));
            // Turning the flag on catches up on drawing that was skipped while the control was
            // hidden. Turning it off has no immediate effect.
            if (ForceUpdateControl && isDirty)
            {
                RePaintRegion();
            }
        }



        public HighlightRegionViewModel OnMouseRegion
        {
            get { return onMouseRegion; }
            set
            {
                onMouseRegion = value;
                this.OnPropertyChanged("OnMouseRegion");
            }
        }

        /// <summary>
        /// Setting this redraws only the part of the highlight bitmap that changes: the previous
        /// highlight is erased and, for a non-null value, the new one is drawn.
        /// </summary>
        public RegionViewModel OnMouseRegionSource
        {
            get { return onMouseRegion.Source; }
            set
            {
                // The previous source is captured before assignment because erasing needs its
                // geometry.
                var oldVM = onMouseRegion.Source;
                onMouseRegion.Source = value;
                UpdateHighlightBitmap(highlightBitmap, oldVM, onMouseRegion.Source);
                this.OnPropertyChanged("OnMouseRegionSource");
            }
        }

        public Dictionary<int, WriteableBitmap> RegionsBitmapDic
        {
            get { return regionsBitmapDic; }
            set
            {
                regionsBitmapDic = value;
                this.OnPropertyChanged("RegionsBitmapDic");
            }
        }

        public WriteableBitmap RegionsBitmap
        {
            get { return regionsBitmap; }
            set
            {
                regionsBitmap = value;
                this.OnPropertyChanged("RegionsBitmap");
            }
        }

        public int RegionBitmapBinning
        {
            get { return regionBitmapBinning; }
            internal set
            {
                // Only a real change rebuilds, so zoom changes within one power-of-two step cost
                // nothing. The region bitmap is built before the highlight bitmap, the order
                // InitializeRegion also keeps.
                if (regionBitmapBinning != value)
                {
                    regionBitmapBinning = value;
                    this.OnPropertyChanged("RegionBitmapBinning");
                    CreateRegionsBitmap();
                    CreateHighlightBitmap();
                }
            }
        }

        public Dictionary<int, WriteableBitmap> HighlightBitmapDic
        {
            get { return highlightBitmapDic; }
            set
            {
                highlightBitmapDic = value;
                this.OnPropertyChanged("RegionsBitmapDic");
            }
        }

        public WriteableBitmap HighlightBitmap
        {
            get { return highlightBitmap; }
            set
            {
                highlightBitmap = value;
                this.OnPropertyChanged("HighlightBitmap");
            }
        }

        public BitmapScalingMode BitmapScalingMode
        {
            get { return bitmapScalingMode; }
            set
            {
                bitmapScalingMode = value;
                this.OnPropertyChanged("BitmapScalingMode");
            }
        }

        /// <summary>
        /// Read-only reference: the same collection instance is cleared and refilled, so bindings
        /// to it see item changes.
        /// </summary>
        public ObservableCollection<RegionViewModel> ViewTextRegions
        {
            get { return viewTextRegions; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Draws anything skipped before loading. RePaintRegion does nothing when isDirty is
            // false and ForceUpdateControl is off.
            RePaintRegion();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the references to every cached bitmap while unloaded; isDirty makes the next
            // load redraw them.
            ResetCash();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Before the first load, visibility changes are ignored unless ForceUpdateControl is
            // set.
            if (!ForceUpdateControl && !IsLoaded) { return; }

            // Tests the control's own Visibility property. When only an ancestor hides the
            // control, Visibility is still Visible and the repaint branch runs.
            if (Visibility == Visibility.Visible)
            {
                RePaintRegion();
            }
            else
            {
                ResetCash();
            }
        }

        private void InitializeRegion()
        {
            // Erases the hover highlight first, while trackLineViewModelDic still describes the
            // old regions, because GetMinRectangle reads it to size the rectangle to clear.
            OnMouseRegionSource = null;

            // Labels from the old view model are dropped here even if AddShowTextItem below is
            // skipped because the control is hidden.
            viewTextRegions.Clear();

            // Both lists must exist before the map thread starts and before any bitmap is drawn,
            // since all of them read selectedRegionList.
            UpdateSelectedRegionList();
            UpdateSelectedTrackLineList();
            // 別スレッドで領域マップの作成を開始する。
            var initializeThread = new Thread(obj =>
            {
                // The thread receives its inputs as one object array: the region list, then the
                // width and height in control pixels.
                object[] arg = obj as object[];
                CreateRegionsMap(arg[0] as List<RegionViewModel>, (int)arg[1], (int)arg[2]);
            });
            // Width and Height are read here on the calling thread, because dependency properties
            // can only be read on the thread that owns the control; the int casts truncate
            // fractional sizes.
            initializeThread.Start(new object[] { selectedRegionList, (int)Width, (int)Height });

            // 領域形状データを先に事前作成する。
            if ((Regions != null && selectedRegionList.Count > 0))
            {
                // Each worker handles a contiguous index range. The return values are discarded;
                // the outlines are asked here, in parallel and ahead of drawing, for the same
                // contour and image data the drawing code requests later.
                Parallel.ForEach(Partitioner.Create(0, selectedRegionList.Count), (range, loopState) =>
                {
                    for (int i = range.Item1; i < range.Item2; i++)
                    {
                        var outline = selectedRegionList[i].SourceObject[selectedRegionList[i].ZIndex];
                        outline.GetContourPoints(selectedRegionList[i].StrokeThickness);
                        outline.GetOutlineImage();
                    }
                });
            }

            CreateRegionsBitmap();
            // RegionBitmapの作成後HightlightBitmapを作成しないと座標位置がづれる。
            CreateHighlightBitmap();
            // The bitmaps and labels are built while the map thread may still be running. None of
            // them reads regionsMap, which only the mouse handlers use, and those cannot run on
            // this thread until the Join below returns.
            AddShowTextItem();
            // 領域マップの作成完了を待つ
            initializeThread.Join();
        }

        private void UpdateSelectedRegionList()
        {
            // A null list tells CreateRegionsMap and AddShowTextItem that there are no regions.
            if (Regions == null) { selectedRegionList = null;  return; }

            // Only the values of the returned dictionary are used.
            var viewModelDic = RegionsViewModel.DistinctRegionViewModelFromSource(Regions);

            // Regions without an outline at their current ZIndex are dropped, so drawing can index
            // SourceObject[ZIndex] directly. Low-priority, large regions come first. A later
            // region paints over them only where it has a higher priority and a smaller area, as
            // tested in WriteFillRegion.
            var sortedVM = viewModelDic.Values
                            .Where(region => region.SourceObject[region.ZIndex] != null)
                            .OrderBy(region => region.Priority)
                            .ThenByDescending(region => region.SourceObject[region.ZIndex].MinRectangleArea);

            selectedRegionList = sortedVM.ToList();
        }

        private void UpdateSelectedTrackLineList()
        {
            // Both track-line structures become null together with Regions.
            if (Regions == null) { selectedTrackLineList = null; trackLineViewModelDic = null; return; }

            var viewModelDic = RegionsViewModel.DistinctTrackLineViewModelFromSource(Regions);
            var allViewModel = viewModelDic.Values;

            Dictionary<LinkTree, List<TrackLineViewModel>> trackLineDic;
            // Filtering to visible lines and building the link-tree map happen in one pass;
            // sorting by Priority then fixes the drawing order.
            var sortedVM = GetAllTrackLineAndSetTrackLineDic(allViewModel, out trackLineDic)
                            .OrderBy(line => line.Priority);

            selectedTrackLineList = sortedVM.ToList();
            trackLineViewModelDic = trackLineDic;
        }

        private HashSet<TrackLineViewModel> GetAllTrackLineAndSetTrackLineDic(IEnumerable<TrackLineViewModel> distictLineList, out Dictionary<LinkTree, List<TrackLineViewModel>> trackLineFromLinkTreeDic)
        {
            // Every line visible at the current ZIndex and time window is collected. Each line
            // that also belongs to the current time point starts a list under its LinkTreeSource.
            var allLines = new HashSet<TrackLineViewModel>();
            trackLineFromLinkTreeDic = new Dictionary<LinkTree, List<TrackLineViewModel>>();
            foreach (var line in distictLineList)
            {
                bool isThisTimeObject;
                if (CheckIsVisibleTrackLineThisTime(line, out isThisTimeObject))
                {
                    allLines.Add(line);
                    if (isThisTimeObject)
                    {
                        // Dictionary.Add throws on a duplicate key, so at most one current-time
                        // line may have a given LinkTreeSource.
                        trackLineFromLinkTreeDic.Add(line.LinkTreeSource, new List<TrackLineViewModel>() { line });
                    }
                }
            }

            // 親を追加してTrackLine
            foreach (var dic in trackLineFromLinkTreeDic)
            {
                // Walks up the parent chain, appending each ancestor whose time range starts no
                // later than its tracking object's last time point. The walk stops at the first
                // ancestor that fails this test, so ancestors beyond it are not added even if they
                // would pass.
                var linkTree = dic.Key;
                var parent = dic.Value[0].ParentViewModel;
                while (parent != null)
                {
                    TrackLineViewModel nextParent = null;
                    if (parent != null && parent.TimePointRange.Item1 <= parent.TrackingObject.MaxTimepoint)
                    {
                        // Appends through the indexer to the list object. The dictionary itself is
                        // not modified, so the surrounding foreach over it stays valid.
                        trackLineFromLinkTreeDic[linkTree].Add(parent);

                        nextParent = parent.ParentViewModel;
                    }
                    parent = nextParent;
                }
            }

            return allLines;
        }

        private bool CheckIsVisibleTrackLineThisTime(TrackLineViewModel line, out bool isThisTimeObject)
        {
            isThisTimeObject = false;

            bool isVisible = false;
            // Example: ZIndex 4 with BeginZIndex 1 and EndZIndex 10, a TimePointRange of (3, 7)
            // and a lifetime of 5 to 12 is visible, since 3 <= 12 and 5 <= 7. It is also a
            // current-time object only if LinkTreeSource is set and Timepoint lies in 5..12.
            if (line.Visibility == Visibility.Visible
                && line.TrackingObjects.BeginZIndex <= line.ZIndex && line.ZIndex <= line.TrackingObjects.EndZIndex)
            {
                // Evaluated only for lines that pass the visibility and Z test; for any other line
                // it stays false.
                isThisTimeObject = (line.LinkTreeSource != null && line.TrackingObject.MinTimepoint <= line.Timepoint && line.Timepoint <= line.TrackingObject.MaxTimepoint);
                isVisible = line.TimePointRange.Item1 <= line.TrackingObject.MaxTimepoint
                            && line.TrackingObject.MinTimepoint <= line.TimePointRange.Item2;
            }

            return isVisible;
        }

        private HashSet<TrackLineViewModel> GetParentLineList(IEnumerable<TrackLineViewModel> lineList, ref Dictionary<LinkTree, List<TrackLineViewModel>> trackLineFromLinkTreeDic)
        {
            var parentList = new HashSet<TrackLineViewModel>();

            var parentPoolFlowList = lineList;

            while (parentPoolFlowList.Count() > 0)
            {
                var next = new HashSet<TrackLineViewModel>();
                foreach (var flowLine in parentPoolFlowList)
                {
                    var parent = flowLine.ParentViewModel;
                    if (parent != null && !parentList.Contains(parent) && parent.TimePointRange.Item1 < parent.TrackingObject.MaxTimepoint)
                    {
                        parentList.Add(flowLine.ParentViewModel);
                        next.Add(flowLine.ParentViewModel);
                        trackLineFromLinkTreeDic[parent.LinkTreeSource].Add(flowLine.ParentViewModel);
                    }
                }
                parentPoolFlowList = next;
            }

            return parentList;
        }

        private void RePaintRegion()
        {
            if (ForceUpdateControl || isDirty)
            {
                // isDirty must be cleared before the calls below, because each of them returns at
                // once while it is set and ForceUpdateControl is off.
                isDirty = false;
                CreateRegionsBitmap();
                CreateHighlightBitmap();
                AddShowTextItem();
            }
        }

        private void ResetCash()
        {
            isDirty = true;

            RegionsBitmap = null;
            // Clearing the dictionaries also drops the bitmaps cached for other binning factors,
            // so the next repaint allocates fresh ones.
            RegionsBitmapDic.Clear();
            HighlightBitmap = null;
            HighlightBitmapDic.Clear();
            ViewTextRegions.Clear();
        }

        private unsafe void ResetImage(WriteableBitmap bitmap)
        {
            if (bitmap == null) { return; }

            bitmap.Lock();
            // Covers stride times height bytes, row padding included. For the Indexed2 highlight
            // bitmap, byte 0 means palette index 0, transparent, for all four pixels in it.
            int allStride = bitmap.BackBufferStride * bitmap.PixelHeight;
            byte* imagePointer_byte = (byte*)bitmap.BackBuffer.ToPointer();

            for (int i = 0; i < allStride; i++)
            {
                *imagePointer_byte = 0;
                imagePointer_byte++;
            }

            // Marks the whole image as changed so WPF re-renders it after Unlock.
            bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));

            bitmap.Unlock();
        }

        private void CreateRegionsBitmap()
        {
            // Updateが必須でない ＆ 表示されていない場合は更新しない。
            if ((!ForceUpdateControl) && (isDirty || !IsLoaded || Visibility != Visibility.Visible)) { isDirty = true; return; }

            if (Regions == null) { RegionsBitmap = null; return; }

            var dpi = 96d;

            // Sizes are rounded up so a partial block at the right or bottom edge still gets a
            // pixel. Example: Width 1001 at binning 4 gives 250, plus 1 for the remainder, so 251
            // pixels.
            var width = (int)(Width / regionBitmapBinning);
            if (Width % regionBitmapBinning > 0) { width++; }

            var height = (int)(Height / regionBitmapBinning);
            if (Height % regionBitmapBinning > 0) { height++; }

            // A zero dimension, such as a Width or Height of 0, gives no bitmap.
            if (width * height == 0) { RegionsBitmap = null; return; }

            // Reuses the bitmap cached for this binning factor while its size still matches.
            var regionsBitmap = regionsBitmapDic.ContainsKey(regionBitmapBinning) ? regionsBitmapDic[regionBitmapBinning] : null;

            // サイズが変わった場合のみ新規作成～キャッシュ
            if (regionsBitmap == null || width != regionsBitmap.PixelWidth || height != regionsBitmap.PixelHeight)
            {
                // Bgra32 is stored as one 32-bit little-endian value per pixel, which is the
                // layout the int writes in UpdateRegionsBitmap and the packing in ColorToBgra32Int
                // produce.
                regionsBitmap = new WriteableBitmap(width, height, dpi, dpi, PixelFormats.Bgra32, null);
                regionsBitmapDic[regionBitmapBinning] = regionsBitmap;
            }

            // The property setter raises change notification, so bindings switch to the cached or
            // new buffer.
            RegionsBitmap = regionsBitmap;

            UpdateRegionsBitmap(RegionsBitmap);
        }

        private int ColorToBgra32Int(Color color, double opacity)
        {
            // Packs A into bits 24–31, R into 16–23, G into 8–15 and B into 0–7. In little-endian
            // memory this is the B, G, R, A byte order of Bgra32. Only alpha is scaled by opacity
            // and truncated; the colour channels are not premultiplied. Example: A 255 at opacity
            // 0.5 gives alpha 127, so 0x7F in the top byte. Alpha of 128 or more sets the sign
            // bit, which GetColorFunc drops with its byte cast.
            int R = color.R << 16;
            int G = color.G << 8;
            int B = color.B;
            int A = ((int)(color.A * opacity)) << 24;
            int bgra32Int = R | G | B | A;

            return bgra32Int;
        }

        /// <summary>
        /// リージョンの更新（アウトラインを手動で動かし場合等に使用）。
        /// </summary>
        private void UpdateRegionsBitmap()
        {
            // Runs synchronously on the raising thread. The lists and the hit map are rebuilt,
            // then the existing bitmap is repainted at its current size and binning. The highlight
            // bitmap is not redrawn.
            UpdateSelectedRegionList();
            UpdateSelectedTrackLineList();
            CreateRegionsMap(selectedRegionList, (int)Width, (int)Height);

            UpdateRegionsBitmap(regionsBitmap);

            AddShowTextItem();
        }

        private unsafe void UpdateRegionsBitmap(WriteableBitmap bitmap)
        {
            // Updateが必須でない ＆ 表示されていない場合は更新しない。
            if ((!ForceUpdateControl) && (isDirty || !IsLoaded || Visibility != Visibility.Visible)) { isDirty = true; return; }

            if (bitmap == null) { return; }

            bitmap.Lock();

            var width = bitmap.PixelWidth;
            var height = bitmap.PixelHeight;
            int imageStride = bitmap.BackBufferStride;
            // The two scratch buffers are tightly packed at width entries per row, unlike the
            // image rows, which are stride bytes apart.
            int pixelSize = width * height;

            // 実データ用ポインタ
            byte* imagePointer_byte = (byte*)bitmap.BackBuffer.ToPointer();
            // 各ピクセルに描画済みの領域面積
            IntPtr areaHandle = Marshal.AllocHGlobal(pixelSize * 4);
            // Each pixel starts at int.MaxValue, so any region's MinRectangleArea passes the area
            // test on an unpainted pixel.
            int* areaPointer = (int*)areaHandle.ToPointer();
            // 各ピクセルに描画済みの優先度
            IntPtr priorityHandle = Marshal.AllocHGlobal(pixelSize);
            // Priorities are stored through a byte cast, which keeps their low 8 bits. Every pixel
            // starts at 0, so a region needs a priority of at least 1 to paint it.
            byte* priorityPointer = (byte*)priorityHandle.ToPointer();

            // 関係ない部分を0初期化しない様に差し込んだカラーのみで初期値を与える。
            int transparentColor = ColorToBgra32Int(Colors.Transparent, 1);
            // Only a non-transparent background requires outline-only regions to overwrite their
            // interior with transparentColor; see WriteThickness.
            bool notTransparentColor = (BackgroundColor != Colors.Transparent);
            int backgroundColor = ColorToBgra32Int(BackgroundColor, 1);

            for (int row = 0; row < height; row++)
            {
                int* imagePointer_rowOffset = (int*)(imagePointer_byte + row * imageStride);
                int pixelRowOffset = row * width;

                for (int column = 0; column < width; column++)
                {
                    // Before any region is drawn, every pixel gets the background colour and the
                    // pixel's area and priority entries are reset.
                    imagePointer_rowOffset[column] = backgroundColor;
                    areaPointer[pixelRowOffset + column] = int.MaxValue;
                    priorityPointer[pixelRowOffset + column] = 0;
                }
            }
            // 領域の描画
            WriteRegion(width, height, imageStride, imagePointer_byte, areaPointer, priorityPointer, transparentColor, notTransparentColor);
            // Only the region pass uses the area buffer, so it is released before track lines are
            // drawn.
            Marshal.FreeHGlobal(areaHandle);

            // トラックラインの描画
            if (selectedTrackLineList != null)
            {
                // Priorities are reset, so track lines compete only with each other and overwrite
                // region pixels of any priority.
                for (int row = 0; row < height; row++)
                {
                    int pixelRowOffset = row * width;
                    for (int column = 0; column < width; column++)
                    {
                        priorityPointer[pixelRowOffset + column] = 0;
                    }
                }
                WriteTrackLine(width, height, imageStride, imagePointer_byte, priorityPointer);
            }
            // The priority buffer outlives the region pass because the track-line pass uses it
            // too.
            Marshal.FreeHGlobal(priorityHandle);

            bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));

            bitmap.Unlock();
        }

        private unsafe void WriteRegion(int imageWidth, int imageHeight, int imageStride, byte* imagePointer_byte, int* areaPointer, byte* priorityPointer, int transparentVal, bool notTransparentColor)
        {
            // Groups are keyed by the parent object's name and WriteIndex and drawn in ascending
            // WriteIndex. GroupBy keeps first-seen order and OrderBy is stable, so groups with
            // equal WriteIndex, and the regions inside each group, keep selectedRegionList order.
            var regionGrouping = selectedRegionList
                                    .GroupBy(vm => new { vm.ParentSource.ObjectName, vm.WriteIndex })
                                    .OrderBy(grouping => grouping.Key.WriteIndex);
            foreach (var group in regionGrouping)
            {
                // Groups are drawn one after another. The regions of one group are split into
                // index ranges that are drawn in parallel into the same shared buffers.
                var targetVMList = group.ToList();
                // 領域の描画
                Parallel.ForEach(Partitioner.Create(0, targetVMList.Count), (range, loopState) =>
                {
                    for (int index = range.Item1; index < range.Item2; index++)
                    {
                        RegionViewModel vm = targetVMList[index];
                        // A region whose IsFill is false and whose StrokeThickness is 0 draws
                        // nothing.
                        if (vm.IsFill)
                        {
                            WriteFillRegion(vm, imagePointer_byte, imageWidth, imageHeight, imageStride, areaPointer, priorityPointer);
                        }
                        else if (vm.StrokeThickness > 0)
                        {
                            WriteThickness(vm, imagePointer_byte, imageWidth, imageHeight, imageStride, areaPointer, priorityPointer, notTransparentColor, transparentVal);
                        }
                    }
                });
            }
        }

        private unsafe void WriteFillRegion(RegionViewModel region, byte* imagePointer_byte, int width, int height, int stride, int* areaPointer, byte* priorityPointer)
        {
            // The colour comes from OutlineBrush, which must be a SolidColorBrush for the cast to
            // succeed; its alpha is scaled by Opacity.
            var regionColor = ColorToBgra32Int(((SolidColorBrush)region.OutlineBrush).Color, region.Opacity);
            WriteFillRegion(region, imagePointer_byte, width, height, stride, areaPointer, priorityPointer, regionColor, true);
            return;
        }

        private unsafe void WriteFillRegion(RegionViewModel region, byte* imagePointer_byte, int width, int height, int stride, int* areaPointer, byte* priorityPointer, int regionColor, bool isUpdateAreaAndPriority = true)
        {
            Outline outline = region.SourceObject[region.ZIndex];

            var bitArray = outline.GetOutlineImage();

            // リージョンを描画
            for (int i = 0; i < outline.Height; i++)
            {
                // Outline pixel (j, i) maps to bitmap pixel ((LocationBaseX + j) / binning,
                // (LocationBaseY + i) / binning), so several outline pixels can land on one bitmap
                // pixel. Example: LocationBaseX 10, j 5 and binning 4 give column 3.
                int outlineRowOffset = i * outline.Width;
                int* imagePointer_rowOffset = (int*)(imagePointer_byte + ((outline.LocationBaseY + i) / RegionBitmapBinning) * stride);
                int pixelRowOffset = ((outline.LocationBaseY + i) / RegionBitmapBinning) * width;

                for (int j = 0; j < outline.Width; j++)
                {
                    int column = (j + outline.LocationBaseX) / RegionBitmapBinning;
                    // A pixel is painted only when the region covers it, its recorded priority is
                    // strictly lower, and its recorded area is strictly larger than this region's
                    // MinRectangleArea. Example: after a priority 2 region of area 500, a priority
                    // 3 region of area 200 can paint over it, but neither a priority 3 region of
                    // area 800 nor a priority 2 region of area 100 can.
                    if (bitArray[outlineRowOffset + j] == true
                        && priorityPointer[pixelRowOffset + column] < region.Priority
                        && areaPointer[pixelRowOffset + column] > region.SourceObject[region.ZIndex].MinRectangleArea)
                    {
                        imagePointer_rowOffset[column] = regionColor;
                        // WriteThickness passes false when clearing an interior, so the clearing
                        // blocks neither later regions nor the region's own contour.
                        if (isUpdateAreaAndPriority)
                        {
                            priorityPointer[pixelRowOffset + column] = (byte)region.Priority;
                            areaPointer[pixelRowOffset + column] = region.SourceObject[region.ZIndex].MinRectangleArea;
                        }
                    }
                }
            }
        }

        private unsafe void WriteThickness(RegionViewModel region, byte* imagePointer_byte, int width, int height, int stride, int* areaPointer, byte* priorityPointer, bool overPaintRegion, int transparentVal)
        {
            if (overPaintRegion)
            {
                // 半透明やBackgroudに色が付いた際は上書きする必要がある（塗りつぶし部分を上書きしている）。
                WriteFillRegion(region, imagePointer_byte, width, height, stride, areaPointer, priorityPointer, transparentVal, false);
            }

            // Contour pixels use the same priority and area test as fills and record this region's
            // values when they win.
            var regionColor = ColorToBgra32Int(((SolidColorBrush)region.OutlineBrush).Color, region.Opacity);

            Outline outline = region.SourceObject[region.ZIndex];

            // Contour points are offsets from the outline's LocationBase. Unlike the fill loop,
            // they are checked against the bitmap bounds before writing.
            var thicknessPointList = outline.GetContourPoints(region.StrokeThickness);
            foreach (var point in thicknessPointList)
            {
                int x = (point.X + outline.LocationBaseX) / RegionBitmapBinning;
                int y = (outline.LocationBaseY + point.Y) / RegionBitmapBinning;
                if (x > -1 && x < width && y > -1 && y < height)
                {
                    int* imagePointer_rowOffset = (int*)(imagePointer_byte + y * stride) + x;
                    int pixelIndex = y * width + x;
                    if (priorityPointer[pixelIndex] < region.Priority && areaPointer[pixelIndex] > region.SourceObject[region.ZIndex].MinRectangleArea)
                    {
                        imagePointer_rowOffset[0] = regionColor;
                        priorityPointer[pixelIndex] = (byte)region.Priority;
                        areaPointer[pixelIndex] = region.SourceObject[region.ZIndex].MinRectangleArea;
                    }
                }
            }
        }

        private unsafe void WriteTrackLine(int imageWidth, int imageHeight, int imageStride, byte* imagePointer_byte, byte* priorityPointer)
        {
            // Holds the TrackID of every parent that a drawn line was connected to; the second
            // pass gives those lines no end marker. Example: if line B is connected to its parent
            // A, A's TrackID is recorded, so only B gets an end marker.
            HashSet<long> includedLineIdSet = new HashSet<long>();
            // Lines with zero thickness or that are not Visible are skipped in both passes.
            var visibleLines = selectedTrackLineList.Where(line => line.StrokeThickness > 0 && line.Visibility == Visibility.Visible);
            foreach (var line in visibleLines)
            {
                var parentTrackID = WriteTrackLine(line, imagePointer_byte, imageWidth, imageHeight, imageStride, priorityPointer);
                if (parentTrackID != null) { includedLineIdSet.Add(parentTrackID.Value); }
            }

            foreach (var line in visibleLines)
            {
                if(!includedLineIdSet.Contains(line.TrackID))
                {
                    WriteTrackLineEndPoint(line, imagePointer_byte, imageWidth, imageHeight, imageStride, priorityPointer);
                }
            }
        }

        private unsafe long? WriteTrackLine(TrackLineViewModel line, byte* imagePointer_byte, int width, int height, int stride, byte* priorityPointer)
        {
            long? parentTrackID = null;
            var regionColorFunc = GetColorFunc(line);

            // Base領域においてトラック線を描画
            var timeDataPointList = line.TrackingObject.GetTrackingLine(line.StrokeThickness, line.TimePointRange.Item1, line.TimePointRange.Item2, true);
            // Draws the line's own path over its TimePointRange.
            WriteTrackLine_Base(timeDataPointList, imagePointer_byte, width, height, stride, line.ZIndex, line.Priority, priorityPointer, regionColorFunc);

            // 親のトラック線がある場合、トラック線の親の時間情報（位置ではない）と当画像のトラック線の最初の時間を結ぶトラック線を描画
            if (line.ParentViewModel != null && line.ParentViewModel.TrackingObject.MaxTimepoint >= line.TimePointRange.Item1)
            {
                // The returned parent TrackID tells the caller not to mark that parent's end
                // point.
                parentTrackID = line.ParentViewModel.TrackID;

                // Both lookups index TimeDataDic at the minimum and maximum time points, so each
                // tracking object needs entries under those keys or the indexer throws.
                var firstTime = line.TrackingObject.TimeDataDic[line.TrackingObject.MinTimepoint];
                // 最初のトラック線の時間のから親の最後のトラック線の時間データを結ぶように描画
                var parentLastTime = line.ParentViewModel.TrackingObject.TimeDataDic[line.ParentViewModel.TrackingObject.MaxTimepoint];
                var pointList = TrackingObject.GetLinePoint(firstTime, parentLastTime, line.StrokeThickness, true);
                WriteTrackLine_Base(pointList, imagePointer_byte, width, height, stride, line.ZIndex, line.Priority, priorityPointer, regionColorFunc);
            }

            return parentTrackID;
        }

        private unsafe void WriteTrackLineEndPoint(TrackLineViewModel line, byte* imagePointer_byte, int width, int height, int stride, byte* priorityPointer)
        {
            var regionColorFunc = GetColorFunc(line);

            // End markers are sized by PointRadius instead of StrokeThickness; a null point list
            // draws nothing.
            var pointList = line.TrackingObject.GetTrackingEndPoint(line.PointRadius, line.TimePointRange.Item1, line.TimePointRange.Item2, true);
            if (pointList != null)
            {
                WriteTrackLine_Base(pointList, imagePointer_byte, width, height, stride, line.ZIndex, line.Priority, priorityPointer, regionColorFunc);
            }
        }

        private unsafe void WriteTrackLine_Base(IEnumerable<PointInt3D> pointList, byte* imagePointer_byte, int width, int height, int stride,
                                                int zIndex, int priority, byte* priorityPointer, Func<PointInt3D, int, int> regionColorFunc)
        {
            foreach (var point in pointList)
            {
                // Unlike outline points, track points are not offset by a LocationBase. They are
                // only divided by the binning factor and then clipped to the bitmap.
                int x = point.X / RegionBitmapBinning;
                int y = point.Y / RegionBitmapBinning;
                if (x > -1 && x < width && y > -1 && y < height)
                {
                    int pixelIndex = y * width + x;
                    // Only a strictly greater priority wins, so among lines of equal priority the
                    // first one drawn keeps the pixel. Lines are drawn in selectedTrackLineList
                    // order, which is ascending Priority.
                    if (priorityPointer[pixelIndex] < priority)
                    {
                        int* imagePointer_rowOffset = (int*)(imagePointer_byte + y * stride);
                        imagePointer_rowOffset[x] = regionColorFunc(point, zIndex);
                        priorityPointer[pixelIndex] = (byte)priority;
                    }
                }
            }
        }

        private unsafe Func<PointInt3D, int, int> GetColorFunc(TrackLineViewModel line)
        {
            // ベースカラー
            var regionColor = ColorToBgra32Int(((SolidColorBrush)line.OutlineBrush).Color, line.Opacity);
            // 色を動かす処理を挿入する。
            Func<PointInt3D, int, int> colorFunc;
            if (line.IsChangeColorWithZIndex == true)
            {
                // 透明度0Colorにしない為の最小アルファ値
                byte alpha = (byte)(regionColor >> 24);
                byte minAlpha = 80;

                double baseAlpha = 0.8; // 全体の透過度
                // Opacity falls linearly with the point's Z, by 0.8 divided by the number of Z
                // levels per level. Example: BeginZIndex 1 and EndZIndex 10 give a step of 0.08,
                // so a point at Z 6 gets opacity 0.6 and alpha 255 becomes 153.
                double variableOpacityVal = baseAlpha / (double)(line.TrackingObjects.EndZIndex - line.TrackingObjects.BeginZIndex + 1);
                colorFunc = (point, zIndex) =>
                {
                    // Colours already fainter than minAlpha are returned unchanged.
                    if (alpha < minAlpha) { return regionColor; }

                    // Results are floored at alpha 80. A point whose opacity falls to zero or
                    // below, or whose scaled alpha would be 80 or less, gets 80. Example: Z 20
                    // with the span above gives opacity −0.52 and alpha 80. A Z below 1 is capped
                    // at full opacity.
                    byte tmpOpacity = minAlpha;
                    double opacity = 1.0 - ((point.Z - 1) * variableOpacityVal);
                    if (opacity > 1.0) { opacity = 1.0; }
                    if (opacity > 0)
                    {
                        byte newOpacity = (byte)(alpha * opacity);
                        if (newOpacity > minAlpha) { tmpOpacity = newOpacity; }
                    }
                    // Keeps the RGB bits and replaces the top byte with the new alpha.
                    return (regionColor & 0xFFFFFF) | ((tmpOpacity) << 24);
                };
            }
            else
            {
                colorFunc = (point, zIndex) => { return regionColor; };
            }
            return colorFunc;
        }

        private void CreateHighlightBitmap()
        {
            // Updateが必須でない ＆ 表示されていない場合は更新しない。
            if ((!ForceUpdateControl) && (isDirty || !IsLoaded || Visibility != Visibility.Visible)) { isDirty = true; return; }

            if (Regions == null) { HighlightBitmap = null; return; }

            var dpi = 96d;

            // Sized exactly like the region bitmap, so the two images overlay pixel for pixel.
            var width = (int)(Width / regionBitmapBinning);
            if (Width % regionBitmapBinning > 0) { width++; }

            var height = (int)(Height / regionBitmapBinning);
            if (Height % regionBitmapBinning > 0) { height++; }

            if (width * height == 0) { HighlightBitmap = null; return; }

            var highlightBitmap = highlightBitmapDic.ContainsKey(regionBitmapBinning) ? highlightBitmapDic[regionBitmapBinning] : null;

            // サイズが変わった場合のみ新規作成～キャッシュ
            if (highlightBitmap == null || width != highlightBitmap.PixelWidth || height != highlightBitmap.PixelHeight)
            {
                // Palette index 2: yellow at alpha 60.
                var color = new Color()
                {
                    A = (byte)60,
                    R = Colors.Yellow.R,
                    G = Colors.Yellow.G,
                    B = Colors.Yellow.B
                };
                var palette = new BitmapPalette(new List<Color>() {
                    Colors.Transparent
                    , Colors.Yellow
                    , color
                    , Colors.Yellow
                });

                // Indexed2 packs four pixels per byte with the leftmost pixel in the two highest
                // bits, which every highlight writer relies on.
                highlightBitmap = new WriteableBitmap(width, height, dpi, dpi, PixelFormats.Indexed2, palette);
                highlightBitmapDic[regionBitmapBinning] = highlightBitmap;
            }

            // サイズが変わった場合はイメージのリセットを行う。
            if ((HighlightBitmap != null) && (HighlightBitmap != highlightBitmap))
            {
                // The outgoing bitmap stays cached under its own binning factor, so it is cleared
                // before being set aside; reusing it later starts from a blank image.
                ResetImage(HighlightBitmap);
            }

            HighlightBitmap = highlightBitmap;

            // With no old or new region this call only marks the bitmap dirty. The current hover
            // highlight is not redrawn into a replacement bitmap.
            UpdateHighlightBitmap(HighlightBitmap);
        }

        private void UpdateHighlightBitmap(WriteableBitmap bitmap)
        {
            UpdateHighlightBitmap(bitmap, null, null);
        }

        /// <summary>
        /// Masks for ResetHighlightRectangle, keyed by how many pixels of the byte are cleared.
        /// This one keeps the high bits and clears the last 1, 2 or 3 pixels of the byte.
        /// </summary>
        private static Dictionary<int, byte> preResetFlagDic = new Dictionary<int, byte>()
        {
            { 1, 0xFC}, { 2, 0xF0}, { 3, 0xC0}
        };    
        /// <summary>
        /// Clears the first 1, 2 or 3 pixels of the byte and keeps the rest in the low bits.
        /// </summary>
        private static Dictionary<int, byte> sufixResetFlagDic = new Dictionary<int, byte>()
        {
            { 1, 0x3F}, { 2, 0x0F}, { 3, 0x03}
        };

        private unsafe void UpdateHighlightBitmap(WriteableBitmap bitmap, RegionViewModel oldRegion, RegionViewModel newRegion)
        {
            // Updateが必須でない ＆ 表示されていない場合は更新しない。
            if ((!ForceUpdateControl) && (isDirty || !IsLoaded || Visibility != Visibility.Visible)) { isDirty = true; return; }
            if (bitmap == null) { return; }

            bitmap.Lock();

            var width = bitmap.PixelWidth;
            var height = bitmap.PixelHeight;

            // 実データ用ポインタ
            byte* imagePointer_byte = (byte*)bitmap.BackBuffer.ToPointer();

            // Regions too small at the current binning are skipped for both erasing and drawing,
            // so they are never highlighted. Example: area 5 at binning 8 gives 5 / 64 ≈ 0.078,
            // below 0.1.
            if (oldRegion != null && oldRegion.SourceObject[oldRegion.ZIndex].Area / (double)(regionBitmapBinning * regionBitmapBinning) >= MinViewScaledArea)
            {
                // The old highlight is cleared over its whole bounding rectangle, track lines
                // included, before the new one is drawn, so overlapping parts of the new highlight
                // survive.
                ResetHighlightRectangle(imagePointer_byte, oldRegion, width, height, bitmap.BackBufferStride);
            }

            if (newRegion != null && newRegion.SourceObject[newRegion.ZIndex].Area / (double)(regionBitmapBinning * regionBitmapBinning) >= MinViewScaledArea)
            {
                // Filled regions get opaque yellow. Outline-only regions get a translucent
                // interior with a yellow contour drawn over it.
                if (newRegion.IsFill) { WriteHighlightImage(imagePointer_byte, newRegion, width, height, bitmap.BackBufferStride, 1); }
                else
                {
                    WriteHighlightImage(imagePointer_byte, newRegion, width, height, bitmap.BackBufferStride, 2);
                    WriteHighlightThickness(imagePointer_byte, newRegion, width, height, bitmap.BackBufferStride);
                }
                // The track is highlighted only for a one-to-one link node whose tree has lines at
                // the current time point.
                if (newRegion.LinkTreeSource != null && trackLineViewModelDic.ContainsKey(newRegion.LinkTreeSource)
                    && newRegion.LinkNode.Relationship == RelationshipType.OneToOne)
                {
                    WriteHighlightTrackLine(trackLineViewModelDic[newRegion.LinkTreeSource], imagePointer_byte, width, height, bitmap.BackBufferStride);
                }
            }

            bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));

            bitmap.Unlock();
        }

        private unsafe void WriteHighlightImage(byte* imagePointer, RegionViewModel region, int width, int height, int stride, byte writeColor)
        {
            Outline outline = region.SourceObject[region.ZIndex];

            var bitArray = outline.GetOutlineImage();

            // The palette index is first placed in the byte's two highest bits, then shifted right
            // two bits per pixel position. Example: writeColor 2 at x 5 gives byte 1, position 1,
            // value 0x80 >> 2 = 0x20 and mask 0x30; the byte's other three pixels are kept.
            int opeColor = writeColor << 6;

            // リージョンを描画
            for (int i = 0; i < outline.Height; i++)
            {
                int outlineRowOffset = i * outline.Width;
                // Coordinates are divided by the binning factor, so several outline pixels may
                // write the same 2-bit cell with the same value.
                int rowOffset = (outline.LocationBaseY + i) / RegionBitmapBinning * stride;
                for (int j = 0; j < outline.Width; j++)
                {
                    if (bitArray[outlineRowOffset + j] == true)
                    {
                        int dataIndex = (j + outline.LocationBaseX) / RegionBitmapBinning;
                        byte* sPoint = imagePointer + rowOffset + dataIndex / 4;
                        int realIndex = dataIndex % 4;

                        byte newColor = (byte)(opeColor >> (realIndex * 2));

                        byte flag = (byte)(0xC0 >> (realIndex * 2));
                        byte prefix = (byte)(*sPoint & ~flag);
                        byte suffix = (byte)(prefix | newColor);

                        *sPoint = suffix;
                    }
                }
            }
        }

        private unsafe void WriteHighlightThickness(byte* imagePointer, RegionViewModel region, int width, int height, int stride)
        {
            Outline outline = region.SourceObject[region.ZIndex];

            var contourPoints = outline.GetContourPoints(region.StrokeThickness);

            foreach (var point in contourPoints)
            {
                int x = (outline.LocationBaseX + point.X) / RegionBitmapBinning;
                int y = (outline.LocationBaseY + point.Y) / RegionBitmapBinning;
                if (x > -1 && x < width && y > -1 && y < height)
                {
                    int row = y * stride;
                    byte* imagePointer_rowOffset = imagePointer + row + (x / 4);
                    int realIndex = x % 4;

                    // 0x40 is palette index 1 in the highest position; it is shifted to the target
                    // pixel as in WriteHighlightImage.
                    byte newColor = (byte)(0x40 >> (realIndex * 2));

                    byte flag = (byte)(0xC0 >> (realIndex * 2));
                    byte prefix = (byte)(*imagePointer_rowOffset & ~flag);
                    byte suffix = (byte)(prefix | newColor);
                    *imagePointer_rowOffset = suffix;
                }
            }
        }

        private unsafe void WriteHighlightTrackLine(List<TrackLineViewModel> lineList, byte* imagePointer, int width, int height, int stride)
        {
            // Same two-pass scheme as WriteTrackLine, on the highlight bitmap. Every line's path
            // and parent connector are drawn first, then end markers only for lines that no drawn
            // line was connected to as a parent.
            HashSet<long> includedLineIdSet = new HashSet<long>();
            foreach (var line in lineList)
            {
                // Base領域においてトラック線を描画
                var timeDataPointList = line.TrackingObject.GetTrackingLine(line.StrokeThickness, line.TimePointRange.Item1, line.TimePointRange.Item2, true);
                WriteHighlightTrackLine_Base(timeDataPointList, imagePointer, width, height, stride, line.ZIndex);


                // 親のトラック線がある場合、トラック線の親の時間情報（位置ではない）と当画像のトラック線の最初の時間を結ぶトラック線を描画
                if (line.ParentViewModel != null && line.ParentViewModel.TrackingObject.MaxTimepoint >= line.TimePointRange.Item1)
                {
                    // 最初のトラック線の時間データを取得
                    var firstTime = line.TrackingObject.TimeDataDic[line.TrackingObject.MinTimepoint];
                    // 親の最後のトラック線の時間データを取得
                    var parentLastTime = line.ParentViewModel.TrackingObject.TimeDataDic[line.ParentViewModel.TrackingObject.MaxTimepoint];
                    // 1と2を結ぶ座標を取得（マックス・ミニマムサイズ分太いトラック線を描画
                    var pointList = TrackingObject.GetLinePoint(firstTime, parentLastTime, line.StrokeThickness, true);
                    WriteHighlightTrackLine_Base(pointList, imagePointer, width, height, stride, line.ZIndex);

                    includedLineIdSet.Add(line.ParentViewModel.TrackID);
                }
            }

            foreach (var line in lineList)
            {
                if (!includedLineIdSet.Contains(line.TrackID))
                {
                    WriteHighlightTrackLineEndPoint(line, imagePointer, width, height, stride);
                }
            }
        }

        private unsafe void WriteHighlightTrackLineEndPoint(TrackLineViewModel line, byte* imagePointer_byte, int width, int height, int stride)
        {
            var regionColorFunc = GetColorFunc(line);

            var pointList = line.TrackingObject.GetTrackingEndPoint(line.PointRadius, line.TimePointRange.Item1, line.TimePointRange.Item2, true);
            if (pointList != null)
            {
                WriteHighlightTrackLine_Base(pointList, imagePointer_byte, width, height, stride, line.ZIndex);
            }
        }

        private unsafe void WriteHighlightTrackLine_Base(IEnumerable<PointInt3D> pointList, byte* imagePointer, int width, int height, int stride, int zIndex)
        {
            foreach (var point in pointList)
            {
                int x = point.X / RegionBitmapBinning;
                int y = point.Y / RegionBitmapBinning;
                if (x > -1 && x < width && y > -1 && y < height)
                {
                    int row = y * stride;
                    byte* imagePointer_rowOffset = imagePointer + row + (x / 4);
                    int realIndex = x % 4;

                    // 0xC0 is palette index 3 and equals the mask, so the target pixel is simply
                    // set.
                    byte newColor = (byte)(0xC0 >> (realIndex * 2));

                    byte flag = (byte)(0xC0 >> (realIndex * 2));
                    byte prefix = (byte)(*imagePointer_rowOffset & ~flag);
                    byte suffix = (byte)(prefix | newColor);
                    *imagePointer_rowOffset = suffix;
                }
            }
        }

        private unsafe void ResetHighlightRectangle(byte* imagePointer, RegionViewModel region, int imageWidth, int imageHeight, int stride)
        {
            int x, y, width, height;
            // The rectangle is in bitmap pixels. Negative starts move to 0, the size is cut at the
            // right and bottom edges, and a start past the bitmap leaves nothing to clear.
            GetMinRectangle(region, out x, out y, out width, out height);

            // 描画範囲の決定。
            if (x < 0) { x = 0; }
            else if (x >= imageWidth) { return; }

            if (y < 0) { y = 0; }
            else if (y >= imageHeight) { return; }

            if (x + width > imageWidth) { width = imageWidth - x; }

            if (y + height > imageHeight) { height = imageHeight - y; }

            for (int i = 0; i < height; i++)
            {
                int imageRowOffset = (y + i) * stride;
                byte* sPoint = imagePointer + imageRowOffset + x / 4;

                // Each row is cleared in three parts: pixels up to the next byte boundary through
                // a mask, whole bytes set to zero, then the first pixels of the last byte through
                // a mask. Example: x 6 and width 9 give preSize 2, clearing pixels 6 and 7 with
                // 0xF0. One whole byte clears 8 to 11, and sufixSize 3 clears 12 to 14 with 0x03.
                int preSize = (4 - x % 4) % 4;
                if (preSize > 0)
                {
                    var prefix = (byte)(*sPoint & preResetFlagDic[preSize]);
                    *sPoint = prefix;
                    sPoint++;
                }
                int middleSize = (width - preSize) / 4;
                for (int j = 0; j < middleSize; j++)
                {
                    *sPoint = 0x00;
                    sPoint++;
                }
                int sufixSize = (width - preSize) % 4;
                if (sufixSize > 0)
                {
                    var sufix = (byte)(*sPoint & sufixResetFlagDic[sufixSize]);
                    *sPoint = sufix;
                    sPoint++;
                }
            }
        }

        private void GetMinRectangle(RegionViewModel region, out int x, out int y, out int width, out int height)
        {
            Outline outline = region.SourceObject[region.ZIndex];

            // まず、ハイライト対象となる矩形を算出
            var thickness = region.IsFill ? 0 : (region.StrokeThickness - 1);

            // Outline-only boxes are widened by StrokeThickness − 1 on each side, then divided by
            // the binning factor. Example: LocationBaseX 10, Width 20, filled, binning 2 gives x 5
            // and right 15, so width 11.
            x = (outline.LocationBaseX - thickness) / RegionBitmapBinning;
            y = (outline.LocationBaseY - thickness) / RegionBitmapBinning;
            var right = (outline.LocationBaseX + outline.Width + thickness) / RegionBitmapBinning;
            var bottom = (outline.LocationBaseY + outline.Height + thickness) / RegionBitmapBinning;

            // 当該オブジェクトのトラック線の外角も領域として追加。
            if (region.LinkTreeSource != null && trackLineViewModelDic.ContainsKey(region.LinkTreeSource)
                && region.LinkNode.Relationship == RelationshipType.OneToOne)
            {
                // Each of the region's track lines that reports a non-empty rectangle enlarges the
                // box, so erasing the highlight also removes the highlighted track.
                var lines = trackLineViewModelDic[region.LinkTreeSource];
                foreach (var line in lines)
                {
                    var lineRect = line.TrackingObject.GetMinRectangle(line.PointRadius, line.TimePointRange.Item1, line.TimePointRange.Item2);
                    if (lineRect != Int32Rect.Empty)
                    {
                        var lineX = lineRect.X / RegionBitmapBinning;
                        if (x > lineX) { x = lineX; }
                        var lineRight = (lineRect.X + lineRect.Width) / RegionBitmapBinning;
                        if (right < lineRight) { right = lineRight; }

                        var lineY = lineRect.Y / RegionBitmapBinning;
                        if (y > lineY) { y = lineY; }
                        var lineBottom = (lineRect.Y + lineRect.Height) / RegionBitmapBinning;
                        if (bottom < lineBottom) { bottom = lineBottom; }
                    }
                }
            }

            // right and bottom are inclusive, hence the + 1.
            width = right - x + 1;
            height = bottom - y + 1;
        }

        private void CreateRegionsMap(List<RegionViewModel> regions, int width, int height)
        {
            if (regions == null) { this.regionsMap = null; return; }

            var regionsMap = new Dictionary<Tuple<int, int>, List<RegionViewModel>>();

            // Cells cover the control rounded up to whole blocks. Example: width 250 gives 3
            // columns of 100 pixels.
            var widthMapCount = width / mapBlockSize;
            if (width % mapBlockSize != 0) { widthMapCount++; }
            var heightMapCount = height / mapBlockSize;
            if (height % mapBlockSize != 0) { heightMapCount++; }

            for (int i = 0; i < heightMapCount; i++)
            {
                for (int j = 0; j < widthMapCount; j++)
                {
                    regionsMap.Add(new Tuple<int, int>(j, i), new List<RegionViewModel>());
                }
            }

            // Iterating backwards puts the regions drawn last first in each cell list, so
            // GetHitRegion finds them before the regions drawn under them.
            for (int i = regions.Count - 1; i > -1; i--)
            {
                var region = regions[i];
                var outline = region.SourceObject[region.ZIndex];

                // Boxes are grown by RegionViewModelBase.Max_Dilate_Thickness on every side, the
                // same margin GetHitRegion allows when testing contours.
                int dilate = RegionViewModelBase.Max_Dilate_Thickness;
                var left = outline.LocationBaseX - dilate;
                var top = outline.LocationBaseY - dilate;
                var right = outline.LocationBaseX + outline.Width - 1 + dilate;
                var bottom = outline.LocationBaseY + outline.Height - 1 + dilate;

                // Cell indices are clamped to the grid. A box lying entirely outside it gives an
                // empty range and the region goes into no cell. Integer division rounds toward
                // zero, so small negative coordinates already land in cell 0.
                var leftMapIndex = left / mapBlockSize; if (leftMapIndex < 0) { leftMapIndex = 0; }
                var topMapIndex = top / mapBlockSize; if (topMapIndex < 0) { topMapIndex = 0; }
                var rightMapIndex = right / mapBlockSize; if (rightMapIndex >= widthMapCount) { rightMapIndex = widthMapCount - 1; }
                var bottomMapIndex = bottom / mapBlockSize; if (bottomMapIndex >= heightMapCount) { bottomMapIndex = heightMapCount - 1; }

                for (int j = topMapIndex; j <= bottomMapIndex; j++)
                {
                    for (int k = leftMapIndex; k <= rightMapIndex; k++)
                    {
                        regionsMap[new Tuple<int, int>(k, j)].Add(region);
                    }
                }
            }

            // The map is assigned only once complete, so a reader sees either the previous map or
            // the new one.
            this.regionsMap = regionsMap;
        }

        private RegionViewModel GetHitRegion(int x, int y)
        {
            // x and y are unbinned control pixels, the same coordinates as outline locations.
            int mapIndexX = x / mapBlockSize;
            int mapIndexY = y / mapBlockSize;

            RegionViewModel hitRegion = null;
            var mapKey = new Tuple<int, int>(mapIndexX, mapIndexY);
            // Points beyond the grid hit nothing.
            if (!regionsMap.ContainsKey(mapKey)) { return null; }

            // 描画順を逆にして画面に表示されているものを優先する。
            foreach (var region in regionsMap[mapKey])
            {
                if (region.Visibility != System.Windows.Visibility.Visible) { continue; }

                var outline = region.SourceObject[region.ZIndex];
                if (outline == null) { continue; }

                int regionMapX = x - outline.LocationBaseX;
                int regionMapY = y - outline.LocationBaseY;
                if (0 <= regionMapX && regionMapX < outline.Width && 0 <= regionMapY && regionMapY < outline.Height)
                {
                    // Inside the box, the region's own mask decides the hit.
                    int imageIndex = regionMapY * outline.Width + regionMapX;
                    if (outline.RegionImage[imageIndex])
                    {
                        hitRegion = region;
                        break;
                    }
                }

                var dilate = RegionViewModelBase.Max_Dilate_Thickness;
                regionMapX = x - outline.LocationBaseX;
                regionMapY = y - outline.LocationBaseY;
                // Outline-only regions thicker than 1 are also hit on their contour, tested within
                // the dilation margin around the box. Contour points are offsets from
                // LocationBase, like regionMapX and regionMapY.
                if (!region.IsFill && region.StrokeThickness > 1
                    && -dilate <= regionMapX && regionMapX < outline.Width + dilate
                    && -dilate <= regionMapY && regionMapY < outline.Height + dilate)
                {
                    var contourList = outline.GetContourPoints(region.StrokeThickness);
                    var point = new PointInt() { X = regionMapX, Y = regionMapY };
                    if (contourList.Contains(point))
                    {
                        hitRegion = region;
                        break;
                    }
                }
            }

            return hitRegion;
        }

        private void SetBitmapBinningSize()
        {
            // 2 raised to −log2(BinningSize) is 1 / BinningSize, so scale is ViewScale /
            // BinningSize.
            var scale = Math.Pow(2, -Math.Log(BinningSize, 2)) * ViewScale;
            if (scale > 1) { RegionBitmapBinning = 1; return; }

            // size is halved until it is no larger than scale or reaches 1/16, and the factor is
            // its inverse. Example: scale 0.3 stops at 0.25, giving 4; scale 0.5 or 1.0 keeps 0.5,
            // giving 2; scale 0.01 stops at 1/16, giving 16.
            double size = 0.5;
            while (scale < size && size > 1.0 / 16) { size *= 0.5; }
            var tmp = (int)(1.0 / size);
            RegionBitmapBinning = (tmp > 16) ? 16 : tmp;
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the control erases the hover highlight.
            OnMouseRegionSource = null;
        }

        private void Canvas_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Without regions there is nothing to hit-test.
            if (Regions == null) { return; }

            var control = sender as IInputElement;
            // The position is relative to the canvas and is truncated to whole control pixels
            // below.
            var p = e.GetPosition(control);
            var vm = GetHitRegion((int)p.X, (int)p.Y);

            // The setter erases and redraws the highlight on every move, even when the same region
            // is still hovered.
            OnMouseRegionSource = vm;
        }

        private void Canvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Passes the region found by the last mouse move, which may be null.
            Mouse_LeftClick(sender, OnMouseRegionSource);
        }

        private void AddShowTextItem()
        {
            // bitmapを作る必要がない場合は何もしない
            if ((!ForceUpdateControl) && (isDirty || !IsLoaded || Visibility != Visibility.Visible)) { isDirty = true; return; }

            // The labels are cleared before the Regions, list and ShowViewText checks, so if any
            // of them fails the collection stays empty.
            viewTextRegions.Clear();
            if ((Regions == null) || (selectedRegionList == null) || (!ShowViewText)) { return; }

            // The view model chooses which regions get labels, given MaxViewTextCount.
            var regionList = Regions.GetViewTextRegionListFunc(MaxViewTextCount);
            foreach (var region in regionList)
            {
                viewTextRegions.Add(region);
            }
        }

        public void OnPropertyChanged(String name)
        {
            // Notifications raised on a background thread are queued to the application's
            // dispatcher and delivered later. On other threads, or when there is no Application,
            // they are raised at once. A thread created with new Thread is a foreground thread by
            // default and takes the direct path.
            if (Application.Current != null && Thread.CurrentThread.IsBackground == true)
            {
                Action action = () => { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name)); };
                Application.Current.Dispatcher.BeginInvoke(action, null);
            }
            else
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Refresh画面の明示的呼び出しタイミングが不明瞭な為、マルチスレッドの可能性を含めたDispose処理
        /// </summary>
        public void Dispose()
        {
            Action disposeAction = () =>
            {
                try
                {
                    // 親から参照の元になっているRegions参照を解除。
                    mainPanel.DataContext = null;
                    DataContext = null;
                    Regions = null;
                }
                catch { }
                // Exceptions from the clearing are swallowed, so finalization is suppressed
                // whether or not it succeeded.
                GC.SuppressFinalize(this);
            };
            // From a background thread the work is queued to the dispatcher, because dependency
            // properties can only be set on the thread that owns the control. Dispose then returns
            // before the work has run.
            if (Application.Current != null && Thread.CurrentThread.IsBackground == true)
            {
                Application.Current.Dispatcher.BeginInvoke(disposeAction, null);
            }
            else
            {
                disposeAction();
            }
        }
    }
}
