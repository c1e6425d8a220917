/*
 * Drives one image pane of a DeepSSD filter window. The pane shows either a preview result, drawn
 * as region outlines, or a train overlay clipped to an ROI. ChangeLocation_Main responds to
 * location changes by syncing the field map and Z selector, then either fully resetting the result
 * or only reloading the image. UpdateImage chooses what to draw: ResultYRegions (set by
 * ShowSinglePreviewResult) wins, otherwise SetTrainImage runs. imageViewControlWithRegion must be
 * assigned before any drawing or selection call, since those use it directly. SetTrainImage must
 * run before ImportRegionToTrainImage, which reads the location it records.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ImageViewMLFilterDeepSSDViewModel : ImageViewMLCommonRegionViewModel, IDisposable
    {
        #region Static
        // Constant
        const string canvas_Item_SelectObjectInfo = "SelectObjectInfoRectangle";
        /// <summary>
        /// Canvas key under which imgCtrl, holding the train or segmentation overlay, is placed at
        /// the image origin.
        /// </summary>
        const string canvas_Item_TrainImage = "TrainImageControl";
        #endregion


        /// <summary>
        /// False until the first full reload in ChangeLocation_Main or InitializedPreview; while
        /// false, a Z change takes the full reset path instead of the light redraw.
        /// </summary>
        bool isFirstUpdateImage;

        #region SelectTrainObjectInfo
        /// <summary>
        /// Well, well name, T, F and Z recorded by the last SetTrainImage; null until SetTrainImage
        /// has run.
        /// </summary>
        Tuple<MeasurementWell, string, int, int, int> trainSegmentationLocation;
        /// <summary>
        /// Int32Rect.Empty means no train object is currently highlighted.
        /// </summary>
        Int32Rect selectedTrainObjectInfoRect = Int32Rect.Empty;
        /// <summary>
        /// Raised with control index, highlight rectangle and object ID; the no-op default handler
        /// lets it be raised without a null check.
        /// </summary>
        public event Action<int, Int32Rect, long?> SelectedTrainObjectInfoChanged = (controlIndex, rect, id) => { };
        #endregion

        #region Train Details
        ImageViewControlWithRegion imageViewControlWithRegion;
        /// <summary>
        /// One Image control is reused for every overlay update and passed by ref to AddImage.
        /// </summary>
        System.Windows.Controls.Image imgCtrl = new System.Windows.Controls.Image();
        /// <summary>
        /// Train Details用のConverter ImageViewControlWithRegion
        /// </summary>
        public ImageViewControlWithRegion ImageViewControlWithRegion { get { return imageViewControlWithRegion; } set { imageViewControlWithRegion = value; } }
        /// <summary>
        /// Trainの設定を持つ
        /// </summary>
        TrainSettingViewModel trainVM;
        /// <summary>
        /// TrainImageを持つ
        /// </summary>
        public TrainSettingViewModel TrainVM { get { return trainVM; } set { trainVM = value; } }
        WriteableBitmap segmentationImage;
        public WriteableBitmap SegmentationImage { get { return segmentationImage; } set { segmentationImage = value; } }
        IMLClass selectedClass;
        public IMLClass SelectedClass { get { return selectedClass; } set { selectedClass = value; } }
        double pointSize;
        public double PointSize { get { return pointSize; } set { pointSize = value; } }
        MLFilterDeepSSDMode mlFilterDeepSSDMode = MLFilterDeepSSDMode.Region;
        public MLFilterDeepSSDMode MLFilterDeepSSDMode { get { return mlFilterDeepSSDMode; } set { mlFilterDeepSSDMode = value; } }
        protected List<int> inputChannelList;
        public List<int> InputChannelList { get { return inputChannelList; } set { inputChannelList = value; } }

        /// <summary>
        /// Replacing the dictionary disposes every image in each stack of the previous one;
        /// ResetResult relies on this by assigning null.
        /// </summary>
        protected Dictionary<int, ImageStack> inputImageStack;
        public Dictionary<int, ImageStack> InputImageStack
        {
            get { return inputImageStack; }
            set
            {
                if (inputImageStack != null)
                {
                    foreach (var pairKeyValue in inputImageStack)
                        foreach (var pairKeyValueKeyValue in pairKeyValue.Value)
                            pairKeyValueKeyValue.Value.Dispose();
                }
                inputImageStack = value;
            }
        }

        protected YRegions resultYRegions;
        public YRegions ResultYRegions { get { return resultYRegions; } set { resultYRegions = value; } }
        bool isResultVisible = true;
        /// <summary>
        /// Setting this redraws at once; false only clears the control's source, so
        /// SegmentationImage is kept and reappears when set back to true.
        /// </summary>
        public bool IsResultVisible
        {
            get { return isResultVisible; }
            set
            {
                isResultVisible = value;
                UpdateSegmentationImage();
            }
        }
        /// <summary>
        /// Every region is visible, whatever its ID.
        /// </summary>
        public override bool CheckRegionVisibility(long id)
        {
            return true;
        }
        #endregion

        /// <summary>
        /// The OperationType decides the path. All syncs the well and Z selectors, then returns
        /// with no reload. Z after the first update, with regions present and a non-Slice ZTarget,
        /// reloads only the image and redraws the existing regions. Every other case (Well, Field,
        /// or Z before the first update) drops the result and reloads fully.
        /// </summary>
        public override void ChangeLocation_Main(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            if (type == ImageLocationControl.OperationType.All || type == ImageLocationControl.OperationType.Well)
            {
                // The ignore list comes from the current SelectWell, not the well argument, and is
                // null unless the analysis range dictionary exists and contains it.
                var ignoreList = SelectWell != null && fieldIndexOfAnalysisRange != null && fieldIndexOfAnalysisRange.ContainsKey(SelectWell) ? fieldIndexOfAnalysisRange[SelectWell].IgnoreList : null;
                FieldMapViewModel.UpdateSelectWell(well, ignoreList, FIndex);
            }

            if (type == ImageLocationControl.OperationType.Field)
            {
                FieldMapViewModel.SelectField(FIndex, true);
            }

            if (type == ImageLocationControl.OperationType.All || type == ImageLocationControl.OperationType.Z)
            {
                ZIndexSelecterViewModel.SelectZ(ZIndex, true);
            }

            if (type == ImageLocationControl.OperationType.All) return;

            if (type == ImageLocationControl.OperationType.Z && isFirstUpdateImage)
            {
                // With no regions there is nothing to redraw, so only the image is reloaded.
                if (Regions == null) { UpdateImage(); return; }

                // With per-slice Z targeting, a result computed for the previous slice no longer
                // applies, so it is discarded.
                if (WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget == ZTargetEnum.Slice)
                {
                    ResetRegionSource();
                    ResetResult();
                    UpdateImage();
                    On_ImageViewPreview_Completed(this);
                    return;
                }

                UpdateImage();
                // The regions are kept and only their view is refreshed, on the UI dispatcher.
                Action action = () => Regions.UpdateRegionView();
                Application.Current.Dispatcher.Invoke(action);
            }
            else
            {
                ResetRegionSource();
                ResetResult();
                UpdateImage();
                On_ImageViewPreview_Completed(this);
                // After this, later Z changes can take the lighter redraw path above.
                isFirstUpdateImage = true;
            }
        }
        /// <summary>
        /// Stores the settings, builds a frozen brush per region name, then initializes containers
        /// and field/Z before applying the index tuple. Duplicate region names make Dictionary.Add
        /// throw.
        /// </summary>
        public void Initialize(Tuple<int, int, int, int, int> indexTuple, ObjectLinkSettingList objectLinkSettingList, List<RegionViewMLSettingViewModel> regionSettingVMs, List<ChannelImagePresentationParamViewModel> channelImagePresentationParams, List<ChannelViewSetting> viewSettingList, TrainSettingViewModel trainSettingViewModel)
        {
            RegionSettingVMs = regionSettingVMs;
            ChannelImagePresentationParams = channelImagePresentationParams;
            ViewSettingList = viewSettingList;
            TrainVM = trainSettingViewModel;

            TargetObjectLinkSettingList = objectLinkSettingList;
            TargetObjectLinkColorDic = new Dictionary<string, Brush>();
            foreach (var regionVM in RegionSettingVMs)
            {
                TargetObjectLinkColorDic.Add(regionVM.Name, new SolidColorBrush(regionVM.Color));
                // Freezing makes the brush immutable, so it can be shared across bindings and
                // threads.
                TargetObjectLinkColorDic[regionVM.Name].Freeze();
            }

            InitializeContainerItems();
            InitializeFieldZ();
            SetIndex(indexTuple);
        }
        public override void UpdateImage()
        {
            // Once base has loaded the image, the pane shows either the preview result or the
            // train overlay, never both.
            base.UpdateImage();

            if (ResultYRegions != null)
            {
                // Clearing the train overlay before redrawing leaves only the result regions
                // visible.
                SegmentationImage = null;
                UpdateSegmentationImage();
                // Region views are built for the current ZIndex from the single result set.
                var rvm = RegionControlViewModel.CreateRegionViewModelList(WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting, new List<YRegions>() { ResultYRegions }, ZIndex);
                UpdateViewParameter(ResultYRegions, ImageWidth, ImageHeight);
                Regions = rvm;
            }
            else
                SetTrainImage();
        }
        /// <summary>
        /// Performs the first display and sets the flag that enables the light Z redraw path.
        /// </summary>
        public void InitializedPreview(Window owner)
        {
            UpdateImage();
            On_ImageViewPreview_Completed(this);
            isFirstUpdateImage = true;
        }
        public override void ShowSinglePreviewResult(object sender, EventArgs e)
        {
            // e must be a MethodPreviewCallbackInfo; any other type gives null here and the next
            // line throws.
            var info = e as MethodPreviewCallbackInfo;
            this.ResultYRegions = info.OutputRegion;

            // Dispatcher.Invoke blocks until the redraw finishes, so the callback info is released
            // only after UpdateImage has used the result.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.UpdateImage();
            });
            ReleaseMethodPreviewCallbackInfo(info);
        }

        public override void UpdateRegionView()
        {
            // Does nothing when no regions are shown; delegates only when the first region's name
            // is a configured region setting.
            if (Regions == null || Regions.Count == 0) return;

            if (RegionSettingVMDic.ContainsKey(Regions.First().Name))
            {
                base.UpdateRegionView();
            }
        }

        public void ResetResult()
        {
            Regions = null;
            RegionsDic.Clear();
            ResultYRegions = null;
            // Assigning null disposes the images of the previous input stacks through the setter.
            InputImageStack = null;
        }
        /// <summary>
        /// Mapped状態であればTrain Details用の画像を取得する
        /// </summary>
        public void SetTrainImage()
        {
            // Fetches a box image and its ROI for the current block, well, T, F and Z, but only
            // when training is mapped and an image is loaded; in every other case the overlay and
            // ROI are cleared.
            if (TrainVM.IsAlreadyMapped)
            {
                SaveTrainImage();
                Rect roi = Rect.Empty;
                if (ViewImage != null)
                {
                    var well = SelectWell.Well;
                    SegmentationImage = TrainVM.InformationVM.GetBoxImage(Block.ID, well.ID, well.Row, well.Column, TIndex, FIndex, ZIndex, ImageWidth, ImageHeight, out roi);
                    ROI = roi;
                }
                else
                {
                    SegmentationImage = null;
                    ROI = Rect.Empty;
                }
            }
            else
            {
                SegmentationImage = null;
                ROI = Rect.Empty;
            }
            UpdateSegmentationImage();
            // Records where the overlay came from; ImportRegionToTrainImage takes its well from
            // here.
            trainSegmentationLocation =
                Tuple.Create(base.SelectWell, SelectWellName, TIndex, FIndex, ZIndex);

        }
        private void UpdateSegmentationImage()
        {
            imgCtrl.Source = IsResultVisible ? SegmentationImage : null;
            // The overlay always spans the full image size from (0,0).
            imageViewControlWithRegion.AddImage(canvas_Item_TrainImage, 0, 0, ImageWidth, ImageHeight, ref imgCtrl);
            // Rect.Empty means no clipping, so the whole overlay is shown.
            if (ROI == Rect.Empty)
                imgCtrl.Clip = null;
            else
                imgCtrl.Clip = new RectangleGeometry(ROI);

            // A stale highlight would point at the old overlay, so listeners get an empty
            // rectangle and a null ID before it is removed.
            if (selectedTrainObjectInfoRect != Int32Rect.Empty)
                SelectedTrainObjectInfoChanged(ControlIndex, Int32Rect.Empty, null);
            ReleaseSelectedObjectInfo();
        }
        public void SaveTrainImage()
        {
        }
        /// <summary>
        /// Asks the information view model for the object at pixel (x, y). A miss removes the
        /// highlight and a hit draws one. Listeners are notified either way, and the return value
        /// says whether an object was hit.
        /// </summary>
        public bool SelectTrainObjectInfo(int x, int y)
        {
            var well = SelectWell.Well;
            var result = TrainVM.InformationVM.SelectObjectInfo(Block.ID, well.ID, well.Row, well.Column, TIndex, FIndex, ZIndex, x, y);
            var rect = result.Item1;
            var objectID = result.Item2;
            if (rect == Int32Rect.Empty)
                imageViewControlWithRegion.RemoveCanvasItem(canvas_Item_SelectObjectInfo);
            else
            {
                // White with alpha 128 of 255, about half transparent, so the object stays visible
                // under the highlight.
                var color = new Color { R = 255, G = 255, B = 255, A = 128 };
                imageViewControlWithRegion.AddRectangle(canvas_Item_SelectObjectInfo, rect.X, rect.Y, rect.Width, rect.Height, color, false, 1, default(Color));
            }
            selectedTrainObjectInfoRect = rect;
            SelectedTrainObjectInfoChanged(ControlIndex, rect, objectID);
            return rect != Int32Rect.Empty;
        }
        public void ReleaseSelectedObjectInfo()
        {
            imageViewControlWithRegion.RemoveCanvasItem(canvas_Item_SelectObjectInfo);
            selectedTrainObjectInfoRect = Int32Rect.Empty;
        }
        /// <summary>
        /// windowResult.Item1 names the link and Item2 selects the node info; Item3 and Item4 are
        /// not read. Unknown keys make the dictionary lookups throw. The well comes from the
        /// recorded location, while F, T and Z are the current indices.
        /// </summary>
        public Tuple<List<Int32Rect>, List<BitmapSource>> ImportRegionToTrainImage(Tuple<string, string, string, int> windowResult)
        {
            var location = trainSegmentationLocation;

            var well = location.Item1.Well;
            var regionDB = WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;
            var linkNameLinkTreeDicDic = regionDB.GetLinkTrees(well.Column, well.Row, FIndex, TIndex, ZIndex);
            var objectNameYRegionsDic = regionDB.GetYRegions(well.Column, well.Row, FIndex, TIndex, ZIndex);
            // A set, because the same object index can appear in several trees.
            var validIDs = new HashSet<long>();

            var linkTrees = linkNameLinkTreeDicDic[windowResult.Item1];
            var nodeInfo = linkTrees.LinkNodeInfoOfLink[windowResult.Item2];
            foreach (var pairTree in linkTrees.TreeIDDic)
            {
                // Each tree contributes the object indices at the node path, and only those
                // objects are kept later.
                foreach (var id in pairTree.Value.GetNode(nodeInfo.NodePath).ObjectIndices)
                    validIDs.Add(id);
            }

            var yRegions = objectNameYRegionsDic[nodeInfo.SourceObject];
            Func<YRegion, bool> isLinkedObject = yRegion => validIDs.Contains(yRegion.ObjectID);
            return ImportRegionToTrainImageBase(yRegions, isLinkedObject);
        }
        public Tuple<List<Int32Rect>, List<BitmapSource>> ImportPreviewToTrainImage()
        {
            // Returns null when there is no preview result; otherwise every displayed region's
            // source object is accepted.
            if (ResultYRegions == null) return null;

            var sourceYRegions = Regions.Select(region => region.SourceObject).ToList();
            Func<YRegion, bool> isLinkedObject = yRegion => true;
            return ImportRegionToTrainImageBase(sourceYRegions, isLinkedObject);
        }
        /// <summary>
        /// Keeps accepted regions that have a slice at the current ZIndex and a non-zero area,
        /// returning rectangles and bitmaps paired by index.
        /// </summary>
        private Tuple<List<Int32Rect>, List<BitmapSource>> ImportRegionToTrainImageBase(List<YRegion> yRegions, Func<YRegion, bool> IsLinkedObject)
        {
            var rects = new List<Int32Rect>();
            var bitmaps = new List<BitmapSource>();
            foreach (var yRegion in yRegions)
            {
                if (IsLinkedObject(yRegion))
                {
                    var zIndexStep = yRegion.ZIndexStep;
                    var zIndexBegin = yRegion.BeginZIndex;
                    var zIndexEnd = zIndexBegin + zIndexStep * (yRegion.Count() - 1);
                    // Slices lie at BeginZIndex + k·step. For example, begin 2, step 3 and Count 4
                    // give 2, 5, 8 and 11: ZIndex 8 passes because (8−2)%3 is 0, while ZIndex 7
                    // fails.
                    if (zIndexBegin <= ZIndex && ZIndex <= zIndexEnd && (ZIndex - zIndexBegin) % zIndexStep == 0)
                    {
                        var outline = yRegion[ZIndex];
                        var x = outline.LocationBaseX;
                        var y = outline.LocationBaseY;
                        var width = outline.Width;
                        var height = outline.Height;
                        // A zero-area outline adds neither a rectangle nor a bitmap, so the two
                        // lists stay aligned.
                        if (width * height != 0)
                        {
                            var rect = new Int32Rect { X = x, Y = y, Width = width, Height = height };
                            rects.Add(rect);
                            var bitmap = GetClipImage(rect);
                            bitmaps.Add(bitmap);
                        }
                    }
                }
            }
            return Tuple.Create(rects, bitmaps);
        }

        /// <summary>
        /// 表示サイズ拡大・縮小（等倍表示サイズも）に伴い、マウスポインタ位置の表示内容を更新する
        /// </summary>
        /// <param name="x"> マウスポインタ位置x </param>
        /// <param name="y"> マウスポインタ位置y </param>
        public override void UpdateMouseLocationInfo(int x, int y)
        {
            base.UpdateMouseLocationInfo(x, y);
        }
        /// <summary>
        /// Disposes the images of the current input stacks, as the setter does, but leaves the
        /// field set.
        /// </summary>
        public void Dispose()
        {
            if (inputImageStack != null)
            {
                foreach (var pairKeyValue in inputImageStack)
                    foreach (var pairKeyValueKeyValue in pairKeyValue.Value)
                        pairKeyValueKeyValue.Value.Dispose();
            }
        }
    }
}
