/*
 * Holds the view models that a WPF view binds to when it draws analysis regions and track lines.
 * RegionViewModelBase carries the drawing state the two kinds share: brush, opacity, stroke width,
 * a visibility that a highlight flag can override, and a gate name taken from a gate result or
 * from link trees. RegionViewModel wraps a YRegion whose outlines are picked by ZIndex, and
 * TrackLineViewModel wraps one tracking object. RegionsViewModel is a list of region view models
 * plus a list of track lines; it keeps one visible view model per source object, preferring higher
 * Priority, and picks which regions get label text. Setters raise change notifications for the
 * computed properties that depend on them, so bound views re-read those values.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.Tree;
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// RegionViewModelのベースにするクラス
    /// 新たなViewModelを作成する際は、このクラスを継承すると便利です。
    /// </summary>
    public abstract class RegionViewModelBase : ViewModelBase
    {
        /// <summary>
        /// Min_Stroke_Thickness (1) is both the starting stroke width and the fixed width a filled
        /// RegionViewModel reports. These are mutable statics, so a change affects every instance.
        /// </summary>
        public static int Min_Stroke_Thickness = 1;
        public static int Max_Stroke_Thickness = 3;
        public static int Max_Dilate_Thickness = 2;

        /// <summary>
        /// Setting link trees recomputes GateName, but a non-null GateResult still takes precedence
        /// over them.
        /// </summary>
        public LinkTrees LinkTreesSource
        {
            get { return linkTreesSource; }
            set
            {
                linkTreesSource = value;
                UpdateGateName();
                RaisePropertyChanged("LinkTreesSource");
            }
        }
        /// <summary>
        /// Also raises "ID", because RegionViewModel.ID is computed from this tree's TrackID,
        /// ObjectID and LostTrackIDKey.
        /// </summary>
        public LinkTree LinkTreeSource
        {
            get { return linkTreeSource; }
            set
            {
                linkTreeSource = value;
                RaisePropertyChanged("LinkTreeSource");
                RaisePropertyChanged("ID");
            }
        }
        /// <summary>
        /// Setting or clearing the gate result recomputes GateName. With a null result, the name
        /// falls back to the link trees or to the empty string.
        /// </summary>
        public ObjectsInGate GateResult
        {
            get { return gateResult; }
            set
            {
                gateResult = value;
                UpdateGateName();
                RaisePropertyChanged("GateResult");
            }
        }
        public string GateName
        {
            get { return gateName; }
            internal set { gateName = value; }
        }
        public Brush OutlineBrush
        {
            get { return outlineBrush; }
            set
            {
                outlineBrush = value;
                RaisePropertyChanged("OutlineBrush");
            }
        }
        public double Opacity
        {
            get => opacity;
            set
            {
                opacity = value;
                RaisePropertyChanged("Opacity");
            }
        }
        public virtual int StrokeThickness
        {
            get => strokeThickness;
            set
            {
                strokeThickness = value;
                RaisePropertyChanged("StrokeThickness");
            }
        }
        /// <summary>
        /// Raises "Visibility" as well, since the computed Visibility returns this value while
        /// IsHightlight is null.
        /// </summary>
        public Visibility VisibilityBase
        {
            get { return visibilityBase; }
            set
            {
                visibilityBase = value;
                RaisePropertyChanged("VisibilityBase");
                RaisePropertyChanged("Visibility");
            }
        }
        /// <summary>
        /// Tri-state override: null defers to VisibilityBase, true forces Visible and false forces
        /// Collapsed. Both states are read by the Visibility getter, so the setter notifies it too.
        /// </summary>
        public bool? IsHightlight
        {
            get { return isHightlight; }
            set
            {
                isHightlight = value;
                RaisePropertyChanged("IsHightlight");
                RaisePropertyChanged("Visibility");
            }
        }
        /// <summary>
        /// For example, with VisibilityBase Collapsed and IsHightlight true the result is Visible;
        /// with IsHightlight false it is Collapsed whatever VisibilityBase holds.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                if (isHightlight != null)
                {
                    if (!(bool)isHightlight)
                    {
                        return Visibility.Collapsed;
                    }
                    return Visibility.Visible;
                }
                return visibilityBase;
            }
        }

        // Source
        protected LinkTrees linkTreesSource = null;
        protected LinkTree linkTreeSource = null;


        /// <summary>
        /// Protected so that RegionViewModel's StrokeThickness override can store into it while
        /// reporting a different value when filled.
        /// </summary>
        protected int strokeThickness = Min_Stroke_Thickness;
        private double opacity = 1d;
        private string gateName = "";
        private ObjectsInGate gateResult = null;
        private Brush outlineBrush;
        private Visibility visibilityBase = Visibility.Visible;
        private bool? isHightlight = null;

        /// <summary>
        /// 入力したソースからゲート名を更新します。
        /// <para>GateResult > LinkTreesSource の順で参照します。</para>
        /// <para>GateResult指定時：<see cref="ObjectsInGate.GateName"/></para>
        /// <para>LinkTreesSource指定時：<see cref="GateViewSetting.GetAllName(string)"/></para>
        /// </summary>
        private void UpdateGateName()
        {
            if(gateResult != null)
            {
                gateName = gateResult.GateName;
                return;
            }
            if(linkTreesSource != null)
            {
                gateName = GateViewSetting.GetAllName(linkTreesSource.TreeInfo.Name);
                return;
            }
            // Reached when neither source is set, so clearing both sources resets the name to
            // empty.
            gateName = "";
        }

        protected RegionViewModelBase() : base()
        {

        }
    }

    public class TrackLineViewModel : RegionViewModelBase
    {
        /// <summary>
        /// Returns -2 when no tracking object is assigned, so callers can tell an empty track line
        /// from a real track ID.
        /// </summary>
        public long TrackID
        {
            get
            {
                if (trackingObject == null)
                {
                    return -2L;
                }
                return trackingObject.TrackID;
            }
        }
        public TrackingObject TrackingObject
        {
            get { return trackingObject; }
            set
            {
                trackingObject = value;
                RaisePropertyChanged("TrackingObject");
                RaisePropertyChanged("TrackID");
            }
        }
        public TrackingObjects TrackingObjects
        {
            get { return trackingObjects; }
            set
            {
                trackingObjects = value;
                RaisePropertyChanged("TrackingObjects");
            }
        }
        public TrackLineViewModel ParentViewModel
        {
            get { return parentViewModel; }
            set
            {
                parentViewModel = value;
                RaisePropertyChanged("ParentViewModel");
            }
        }
        public int Priority
        {
            get { return priority; }
            set
            {
                priority = value;
                RaisePropertyChanged("Priority");
            }
        }
        /// <summary>
        /// Defaults to the whole range from 0 to int.MaxValue. The setter raises no change
        /// notification, so a bound view will not see a replacement tuple on its own.
        /// </summary>
        public Tuple<int, int> TimePointRange
        {
            get { return timePointRange; }
            set { timePointRange = value; }
        }
        public int ZIndex
        {
            get { return zIndex; }
            set
            {
                zIndex = value;
                RaisePropertyChanged("ZIndex");
            }
        }
        public int Timepoint
        {
            get { return timepoint; }
            set
            {
                timepoint = value;
                RaisePropertyChanged("Timepoint");
            }
        }
        public bool IsChangeColorWithZIndex
        {
            get { return isChangeColorWithZIndex; }
            set
            {
                isChangeColorWithZIndex = value;
                RaisePropertyChanged("IsChangeColorWithZIndex");
            }
        }
        public int PointRadius
        {
            get => pointRadius;
            set
            {
                pointRadius = value;
                RaisePropertyChanged("PointRadius");
            }
        }

        private TrackingObject trackingObject = null;
        private TrackingObjects trackingObjects = null;
        private TrackLineViewModel parentViewModel = null;
        private int priority = 1;
        private Tuple<int, int> timePointRange = new Tuple<int, int>(0, int.MaxValue);
        private int zIndex = 0;
        private int timepoint = 0;
        private bool isChangeColorWithZIndex = false;
        private int pointRadius = 1;
    }

    /// <summary>
    /// ViewModelのイメージはあくまでViewのために都合のいいメソッドを記載します。
    /// なので、ViewのControlにBindingするプロパティを対象に作ることにします。
    /// </summary>
    public class RegionViewModel : RegionViewModelBase
    {
        /// <summary>
        /// Picks the ID by the link tree's TrackID. A value of 0 or more is returned as is, exactly
        /// -1 returns the tree's ObjectID, and anything below -1 returns LostTrackIDKey. Without a
        /// link tree, the source region's ObjectID is used. For example, TrackID 7 gives 7, and
        /// TrackID -1 with ObjectID 12 gives 12.
        /// </summary>
        public long ID
        {
            get
            {
                if (linkTreeSource != null)
                {
                    if (linkTreeSource.TrackID > -1L)
                    {
                        return linkTreeSource.TrackID;
                    }
                    else if (linkTreeSource.TrackID > -2L)
                    {
                        return linkTreeSource.ObjectID;
                    }
                    return linkTreeSource.LostTrackIDKey;
                }
                return sourceObject.ObjectID;
            }
        }
        /// <summary>
        /// Prefers the link node's LinkName and falls back to the parent region set's ObjectName
        /// only when no link node info is set.
        /// </summary>
        public string Name
        {
            get
            {
                if (linkNodeInfo == null)
                {
                    return parentSource.ObjectName;
                }
                return linkNodeInfo.LinkName;
            }
        }
        /// <summary>
        /// Raises "ID" because ID falls back to this object's ObjectID when no link tree is set.
        /// </summary>
        public YRegion SourceObject
        {
            get { return sourceObject; }
            set
            {
                sourceObject = value;
                RaisePropertyChanged("SourceObject");
                RaisePropertyChanged("ID");
            }
        }
        /// <summary>
        /// Public field alongside the property. RegionsViewModel's label filter reads this field
        /// directly to match root node names.
        /// </summary>
        public YRegions parentSource;
        public YRegions ParentSource
        {
            get { return parentSource; }
            set
            {
                parentSource = value;
                RaisePropertyChanged("ParentSource");
                RaisePropertyChanged("Name");
            }
        }
        public LinkNodeInfo LinkNodeInfo
        {
            get { return linkNodeInfo; }
            set
            {
                linkNodeInfo = value;
                RaisePropertyChanged("LinkNodeInfo");
                RaisePropertyChanged("Name");
            }
        }
        public INode LinkNode
        {
            get { return linkNode; }
            set
            {
                linkNode = value;
                RaisePropertyChanged("LinkNode");
            }
        }
        public int LinkNodeIndex
        {
            get { return linkNodeIndex; }
            set
            {
                linkNodeIndex = value;
                RaisePropertyChanged("LinkNodeIndex");
            }
        }
        public int WriteIndex
        {
            get { return writeIndex; }
            set
            {
                writeIndex = value;
                RaisePropertyChanged("WriteIndex");
            }
        }
        public int Priority
        {
            get { return priority; }
            set
            {
                priority = value;
                RaisePropertyChanged("Priority");
            }
        }
        /// <summary>
        /// CanvasLeft, CanvasTop, Width, Height, MinRect and Outline all read sourceObject[zIndex],
        /// so changing the index notifies each of them for the view to redraw the selected outline.
        /// </summary>
        public int ZIndex
        {
            get { return zIndex; }
            set
            {
                zIndex = value;
                RaisePropertyChanged("CanvasLeft");
                RaisePropertyChanged("CanvasTop");
                RaisePropertyChanged("Width");
                RaisePropertyChanged("Height");
                RaisePropertyChanged("MinRect");
                RaisePropertyChanged("Outline");
            }
        }
        /// <summary>
        /// Smallest non-negative LocationBaseX over every outline in the region, not just the
        /// current ZIndex. The double.MaxValue sentinel means "not yet found", so once a value is
        /// stored the loop does not run again on later reads.
        /// </summary>
        public double MinCanvasLeft
        {
            get
            {
                if (minCanvasLeft == double.MaxValue)
                {
                    foreach(Outline o in SourceObject)
                    {
                        if(minCanvasLeft > o.LocationBaseX)
                        {
                            // Negative X positions are skipped. If every outline is negative (or
                            // there are none), the sentinel stays and the scan repeats on each
                            // read.
                            if(0 <= o.LocationBaseX)
                            {
                                minCanvasLeft = o.LocationBaseX;
                            }
                        }
                    }
                }
                return minCanvasLeft;
            }
        }
        public double MinCanvasTop
        {
            get
            {
                if (minCanvasTop == double.MaxValue)
                {
                    foreach (Outline o in SourceObject)
                    {
                        if (minCanvasTop > o.LocationBaseY)
                        {
                            if (0 <= o.LocationBaseY)
                            {
                                minCanvasTop = o.LocationBaseY;
                            }
                        }
                    }
                }
                return minCanvasTop;
            }
        }
        /// <summary>
        /// Largest Width over all outlines, cached the same way with double.MinValue as the "not
        /// yet computed" sentinel.
        /// </summary>
        public double MaxWidth
        {
            get
            {
                if (maxWidth == double.MinValue)
                {
                    foreach (Outline o in SourceObject)
                    {
                        if (maxWidth < o.Width)
                        {
                            maxWidth = o.Width;
                        }
                    }
                }
                return maxWidth;
            }
        }
        public double MaxHeight
        {
            get
            {
                if (maxHeight == double.MinValue)
                {
                    foreach (Outline o in SourceObject)
                    {
                        if (maxHeight < o.Height)
                        {
                            maxHeight = o.Height;
                        }
                    }
                }
                return maxHeight;
            }
        }
        /// <summary>
        /// Centre of the box spanning all slices. For example, outlines at X 5 and 3 with widths 10
        /// and 14 give MinCanvasLeft 3 and MaxWidth 14, so 14 / 2 + 3 - 1 = 9.
        /// </summary>
        public double CenterX_3D
        {
            get
            {
                return MaxWidth / 2 + MinCanvasLeft - 1;
            }
        }
        public double CenterY_3D
        {
            get
            {
                return MaxHeight / 2 + MinCanvasTop - 1;
            }
        }
        /// <summary>
        /// These four read only the outline at the current ZIndex, unlike the Min/Max extents above
        /// that span every outline.
        /// </summary>
        public double CanvasLeft
        {
            get { return sourceObject[zIndex].LocationBaseX; }
        }
        public double CanvasTop
        {
            get { return sourceObject[zIndex].LocationBaseY; }
        }
        public double Width
        {
            get { return sourceObject[zIndex].Width; }
        }
        public double Height
        {
            get { return sourceObject[zIndex].Height; }
        }
        /// <summary>
        /// Same formula as CenterX_3D but for the current slice. Width 10 at CanvasLeft 20 gives 10
        /// / 2 + 20 - 1 = 24.
        /// </summary>
        public double CenterX
        {
            get { return Width / 2 + CanvasLeft - 1; }
        }
        public double CenterY
        {
            get { return Height / 2 + CanvasTop - 1; }
        }
        public Geometry Outline
        {
            get { return sourceObject[zIndex].ObjectOutline; }
        }
        public Geometry MinRect
        {
            get { return sourceObject[zIndex].MinRect; }
        }
        public bool IsFill
        {
            get => isFill;
            set
            {
                isFill = value;
                RaisePropertyChanged("IsFill");
                RaisePropertyChanged("FillBrush");
                RaisePropertyChanged("StrokeThickness");
            }
        }
        /// <summary>
        /// While IsFill is true, the getter ignores the stored width and returns
        /// Min_Stroke_Thickness. The setter still stores the value, so it reappears once IsFill is
        /// turned off. IsFill's setter raises "StrokeThickness" for this reason.
        /// </summary>
        public override int StrokeThickness
        {
            get
            {
                if (isFill)
                {
                    return Min_Stroke_Thickness;
                }
                return strokeThickness;
            }
            set
            {
                strokeThickness = value;
                RaisePropertyChanged("StrokeThickness");
            }
        }
        public Func<string> CreateViewTextFunc
        {
            get => createViewTextFunc;
            set
            {
                createViewTextFunc = value;
                RaisePropertyChanged("ViewText");
            }
        }
        /// <summary>
        /// Evaluated on every read by calling the current delegate. Replacing the delegate raises
        /// "ViewText" so bound labels pick up the new text.
        /// </summary>
        public string ViewText
        {
            get => CreateViewTextFunc();
        }
        public Func<string> CreateHighlightViewTextFunc
        {
            get => createHighlightViewTextFunc;
            set
            {
                createHighlightViewTextFunc = value;
                RaisePropertyChanged("HighlightViewText");
            }
        }
        public string HighlightViewText
        {
            get => CreateHighlightViewTextFunc();
        }
        public double ViewTextScale
        {
            get { return viewTextScale; }
            set
            {
                viewTextScale = value;
                RaisePropertyChanged("ViewTextScale");
            }
        }


        private YRegion sourceObject = null;
        private LinkNodeInfo linkNodeInfo = null;
        private INode linkNode = null;
        private int linkNodeIndex = -1;
        private int writeIndex = 0;
        private int priority = 1;
        private int zIndex = 0;
        /// <summary>
        /// Sentinel values that make the Min/Max extent getters scan the outlines on first read.
        /// </summary>
        private double minCanvasLeft = double.MaxValue;
        private double minCanvasTop = double.MaxValue;
        private double maxWidth = double.MinValue;
        private double maxHeight = double.MinValue;
        /// <summary>
        /// Starts filled, so a new region reports the minimum stroke width until IsFill is set to
        /// false.
        /// </summary>
        private bool isFill = true;
        private Func<string> createViewTextFunc;
        private Func<string> createHighlightViewTextFunc;
        private double viewTextScale;

        public RegionViewModel()
        {
            // Default label text: empty for any ID of -1 or below, otherwise the ID in decimal,
            // e.g. ID 42 gives "42". The same delegate serves both the normal and the highlight
            // text until either is replaced.
            Func<string> func = () =>
            {
                if(ID <= -1L)
                {
                    return "";
                }
                return ID.ToString();
            };
            CreateViewTextFunc = func;
            CreateHighlightViewTextFunc = func;
        }
    }

    /// <summary>
    /// The list itself holds region view models. Track lines are kept in a separate list that only
    /// DistinctTrackLineViewModelFromSource reads here.
    /// </summary>
    public class RegionsViewModel : List<RegionViewModel>, IDisposable
    {
        private Func<int, List<RegionViewModel>> getViewTextRegionListFunc;
        /// <summary>
        /// Starts with an empty handler so UpdateRegionView can invoke the event when nothing has
        /// subscribed.
        /// </summary>
        public event Action UpdateRegionView_Event = () =>
        {
            // ここでは何も処理を行いません
        };
        private List<TrackLineViewModel> trackLineList = new List<TrackLineViewModel>();
        public List<TrackLineViewModel> TrackLineList
        {
            get => trackLineList;
            set => trackLineList = value;
        }
        public RegionsViewModel() : base()
        {
            getViewTextRegionListFunc = GetViewTextRegion_Default;
        }
        /// <summary>
        /// Finalizer that routes to Dispose. Dispose calls GC.SuppressFinalize, so after an
        /// explicit Dispose the finalizer does not run.
        /// </summary>
        ~RegionsViewModel()
        {
            Dispose();
        }
        /// <summary>
        /// Builds one entry per SourceObject from the visible view models only, keeping the one
        /// with the highest Priority.
        /// </summary>
        public static Dictionary<YRegion, RegionViewModel> DistinctRegionViewModelFromSource(RegionsViewModel list)
        {
            Dictionary<YRegion, RegionViewModel> distinctList = new Dictionary<YRegion, RegionViewModel>();
            foreach (RegionViewModel region in list)
            {
                //非表示のものは除外して
                if (region.Visibility != Visibility.Visible)
                {
                    continue;
                }
                // The comparison is strict, so on equal priorities the first view model in list
                // order is kept. For example, priorities 2 then 2 keep the first, while 1 then 3
                // keep the second.
                if (distinctList.ContainsKey(region.SourceObject))
                {
                    //より優先度が高いViewModelだけ残す
                    if (distinctList[region.SourceObject].Priority < region.Priority)
                    {
                        distinctList[region.SourceObject] = region;
                    }
                    continue;
                }
                distinctList.Add(region.SourceObject, region);
            }
            return distinctList;
        }
        /// <summary>
        /// Same selection as for regions, applied to TrackLineList and keyed by TrackingObject.
        /// </summary>
        public static Dictionary<TrackingObject, TrackLineViewModel> DistinctTrackLineViewModelFromSource(RegionsViewModel list)
        {
            Dictionary<TrackingObject, TrackLineViewModel> distinctList = new Dictionary<TrackingObject, TrackLineViewModel>();
            foreach (TrackLineViewModel trackLine in list.trackLineList)
            {
                //非表示のものは除外して
                if (trackLine.Visibility != Visibility.Visible)
                {
                    continue;
                }
                if (distinctList.ContainsKey(trackLine.TrackingObject))
                {
                    //より優先度が高いViewModelだけ残す
                    if (distinctList[trackLine.TrackingObject].Priority < trackLine.Priority)
                    {
                        distinctList[trackLine.TrackingObject] = trackLine;
                    }
                    continue;
                }
                distinctList.Add(trackLine.TrackingObject, trackLine);
            }
            return distinctList;
        }

        /// <summary>
        /// Lets callers replace the default label selection. Setting it to null makes
        /// GetViewTextRegion return an empty list.
        /// </summary>
        public Func<int, List<RegionViewModel>> GetViewTextRegionListFunc
        {
            get => getViewTextRegionListFunc;
            set => getViewTextRegionListFunc = value;
        }
        /// <summary>
        /// Asks the current selection delegate for up to maxCount regions that should show label
        /// text.
        /// </summary>
        public List<RegionViewModel> GetViewTextRegion(int maxCount)
        {
            if(GetViewTextRegionListFunc == null)
            {
                return new List<RegionViewModel>();
            }
            return GetViewTextRegionListFunc(maxCount);
        }

        private List<RegionViewModel> GetViewTextRegion_Default(int maxCount)
        {
            List<RegionViewModel> result = new List<RegionViewModel>();
            if (Count < 1)
            {
                return result;
            }

            // Collects the root node names of every distinct LinkTrees set on the regions. If
            // there are any, only regions whose parent ObjectName is one of them can get a label;
            // with none, this name filter is skipped.
            HashSet<string> rootNameList = new HashSet<string>();
            foreach (LinkTrees lts in GetLinkTrees())
            {
                rootNameList.Add(lts.GetRootNodeName());
            }
            Func<RegionViewModel, bool> whereFunc = null;
            if (rootNameList.Count > 0)
            {
                whereFunc = (vm) => rootNameList.Contains(vm.parentSource.ObjectName);
            }

            foreach(RegionViewModel region in
                DistinctRegionViewModelFromSource(this).Values
                    .Where((region) =>
                    {
                        // Every candidate must have an outline at its current ZIndex with a
                        // positive Area. The survivors are ordered largest area first, so the
                        // biggest regions get labels.
                        if (region.SourceObject[region.ZIndex] != null)
                        {
                            if (whereFunc != null)
                            {
                                return whereFunc(region) && region.SourceObject[region.ZIndex].Area > 0;
                            }
                            else
                            {
                                return region.SourceObject[region.ZIndex].Area > 0;
                            }
                        }
                        return false;
                    })
                    .OrderByDescending((region) => region.SourceObject[region.ZIndex].Area))
            {
                // Regions with an ID of -1 or below are skipped. The count is checked only after
                // adding, so any maxCount of 1 or less yields at most one region.
                if (region.ID > -1L)
                {
                    result.Add(region);
                    if (result.Count >= maxCount)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The HashSet collapses view models that share the same LinkTrees, so each tree set
        /// contributes its root name once.
        /// </summary>
        private HashSet<LinkTrees> GetLinkTrees()
        {
            HashSet<LinkTrees> result = new HashSet<LinkTrees>();
            foreach(RegionViewModel svm in this)
            {
                if(svm.LinkTreesSource != null)
                {
                    result.Add(svm.LinkTreesSource);
                }
            }
            return result;
        }

        /// <summary>
        /// Invokes whatever handlers are subscribed to UpdateRegionView_Event.
        /// </summary>
        public void UpdateRegionView()
        {
            UpdateRegionView_Event();
        }

        /// <summary>
        /// Drops every subscriber by replacing the event with null, and tells the garbage collector
        /// not to run the finalizer.
        /// </summary>
        public void Dispose()
        {
            UpdateRegionView_Event = null;
            GC.SuppressFinalize(this);
        }
    }
}
