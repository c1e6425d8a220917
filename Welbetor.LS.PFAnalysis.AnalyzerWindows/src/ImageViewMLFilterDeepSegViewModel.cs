/*
 * Drives the image view of the deep segmentation window: it shows the image, lays a class-label
 * map over it at 0.7 opacity, and lets the user paint that map with a square brush or a polygon.
 * The map stores one byte per pixel, the class label. It is loaded from and saved to the training
 * information of the shared TrainSettingViewModel, at the location recorded when it was loaded.
 * Preview results arrive as frozen bitmaps per Z in ResultImageStack, and while one of them is
 * shown, painting leaves it unchanged. A location change either drops or reuses these results,
 * depending on whether only Z changed.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using System.Threading;
using Welbetor.LS.PFAnalysis.Image;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Region;
using System.Windows.Media.Effects;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// ML条件変更Viewを表示するためのViewModel
    /// </summary>
    public class ImageViewMLFilterDeepSegViewModel : ImageViewMLCommonRegionViewModel, IDisposable
    {
        //Properties
        #region ImageViewControlWithRegion
        /// <summary>
        /// ImageViewControlWithRegionを取得または設定します。
        /// </summary>
        public ImageViewControlWithRegion ImageViewControlWithRegion
        {
            get { return imageViewControlWithRegion; }
            set { imageViewControlWithRegion = value; }
        }
        #endregion

        #region LearnSetting
        /// <summary>
        /// LearnSettingを取得または設定します。
        /// </summary>
        public TrainSettingViewModel TrainVM
        {
            get { return trainVM; }
            set { trainVM = value; }
        }
        #endregion

        #region SegmentationImage
        /// <summary>
        /// SegmentationImageを取得または設定します。
        /// </summary>
        public WriteableBitmap SegmentationImage
        {
            get { return segmentationImage; }
            set { segmentationImage = value; RaisePropertyChanged("SegmentationImage"); }
        }
        #endregion

        #region SelectedClass
        /// <summary>
        /// SelectedClassを取得または設定します。
        /// </summary>
        public IMLClass SelectedClass
        {
            get { return selectedClass; }
            set { selectedClass = value; }
        }
        #endregion

        /// <summary>
        /// Setting the brush size redraws the cursor square so its outline matches the new size
        /// immediately.
        /// </summary>
        public double PointSize
        {
            get { return pointSize; }
            set { pointSize = value; ReDrawRectangle(); }
        }

        #region MLFilterDeepSegMode
        /// <summary>
        /// MLFilterDeepSegModeを取得または設定します。
        /// </summary>
        public MLFilterDeepSegMode MLFilterDeepSegMode
        {
            get { return mlFilterDeepSegMode; }
            // Changing the mode discards any polygon points already placed on the canvas.
            set { mlFilterDeepSegMode = value; ResetPolygon(); }
        }
        #endregion

        #region MLFilterDeepSegPaintMode
        /// <summary>
        /// MLFilterDeepSegPaintModeを取得または設定します。
        /// </summary>
        public MLFilterDeepSegPaintMode MLFilterDeepSegPaintMode
        {
            get { return mlFilterDeepSegPaintMode; }
            set { mlFilterDeepSegPaintMode = value;
                ResetPolygon();
            }
        }
        #endregion

        #region InputChannelList
        /// <summary>
        /// InputChannelListを取得または設定します。
        /// </summary>
        public List<int> InputChannelList
        {
            get { return inputChannelList; }
            set { inputChannelList = value; }
        }
        #endregion

        #region InputImageStack
        /// <summary>
        /// InputImageStackを取得または設定します。
        /// </summary>
        public Dictionary<int, ImageStack> InputImageStack
        {
            get { return inputImageStack; }
            set
            {
                // Every image in every Z entry of the old stack is disposed before it is replaced,
                // so assigning null, as ResetResult does, releases them.
                if (inputImageStack != null)
                {
                    foreach (var imageStack in inputImageStack)
                    {
                        foreach (var image in imageStack.Value)
                        {
                            image.Value.Dispose();
                        }
                    }
                }
                inputImageStack = value;
            }
        }
        #endregion

        #region ResultImageStack
        /// <summary>
        /// ResultImageStackを取得
        /// </summary>
        public Dictionary<int, BitmapSource> ResultImageStack
        {
            get { return resultImageStack; }
            set { resultImageStack = value; }
        }
        #endregion

        #region IsResultVisible
        /// <summary>
        /// IsResultVisibleを取得または設定します。
        /// </summary>
        public bool IsResultVisible
        {
            get { return isResultVisible; }
            set
            {
                // The overlay is re-applied; hiding sets its source to null rather than removing
                // the control.
                isResultVisible = value;
                UpdateSegmentationImage();
            }
        }
        #endregion

        #region CurrentColorList
        /// <summary>
        /// CurrentColorListを取得または設定します。
        /// </summary>
        public List<Color> CurrentColorList
        {
            get { return currentColorList; }
            set { currentColorList = value; }
        }
        #endregion

        //Methods
        public override bool CheckRegionVisibility(long id)
        {
            // Every region is shown, whatever its id.
            return true;
        }

        /// <summary>
        /// タイムポイント、フィールド、Zのインデックスを更新します。
        /// </summary>
        /// <param name="timepoint">インデックス更新後のタイムポイント。</param>
        /// <param name="field">インデックス更新後のフィールド。</param>
        /// <param name="z">インデックス更新後のZ。</param>
        /// <param name="type">インデックス更新時の指定。</param>
        public override void ChangeLocation_Main(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // Begin and Well both refresh the field map, passing the ignore list of the selected
            // well's analysis range when one is stored, and null otherwise.
            if (type == ImageLocationControl.OperationType.Begin | type == ImageLocationControl.OperationType.Well)
            {
                var ignoreList = (SelectWell != null && fieldIndexOfAnalysisRange != null && fieldIndexOfAnalysisRange.ContainsKey(SelectWell)) ?
                    fieldIndexOfAnalysisRange[SelectWell].IgnoreList :
                    null;
                FieldMapViewModel.UpdateSelectWell(well, ignoreList, FIndex);
            }
            if (type == ImageLocationControl.OperationType.Field)
            {
                FieldMapViewModel.SelectField(FIndex, true);
            }
            if (type == ImageLocationControl.OperationType.Begin | type == ImageLocationControl.OperationType.Z)
            {
                ZIndexSelecterViewModel.SelectZ(ZIndex, true);
            }
            // On Begin the method stops after syncing the field map and Z selector, without
            // loading an image or clearing results.
            if (type == ImageLocationControl.OperationType.Begin)
            {
                return;
            }

            //Z以外の変更、または初回表示前の場合は結果を初期化
            if (type != ImageLocationControl.OperationType.Z || !isFirstUpdateImage)
            {
                // Any change other than Z, or a Z change before the first image was shown, drops
                // all cached results and input images, reloads the image, reruns the preview and
                // marks the first update as done.
                ResetResult();
                UpdateImage();
                On_ImageViewPreview_Completed(this);
                isFirstUpdateImage = true;
                return;
            }

            // For a Z-only change the results for all Z are kept, so UpdateImage can show the
            // stored result for the new Z. Regions are redrawn on the UI thread, and nothing
            // happens when Regions is null.
            if (Regions != null)
            {
                UpdateImage();
                if (WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget == ZTargetEnum.Slice)
                {
                    // With a slice Z target the preview depends on the Z chosen, so it is run
                    // again.
                    On_ImageViewPreview_Completed(this);
                }
                var action = new Action(Regions.UpdateRegionView);
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// False until an image has been shown and previewed, either by InitializedPreview or by
        /// the first location change that is not Begin.
        /// </summary>
        private bool isFirstUpdateImage;

        /// <summary>
        /// メンバを初期化します。
        /// </summary>
        /// <param name="indexTuple">ブロックID、ウェルID、WEllRow、WEllColumn, TIdnex, FIndex, ZIndexを含むタプル。</param>
        /// <param name="objectLinkSettingList">ObjectLink設定リスト。</param>
        /// <param name="regionSettingVMs">リージョン表示設定リスト。</param>
        /// <param name="channelImagePresentationParams">チャンネル表示設定リスト。</param>
        /// <param name="viewSettingList">チャンネルビュー設定リスト。</param>
        /// <param name="trainSettingViewModel">パラメータ設定ViewModel。</param>
        public void Initialize(Tuple<int, int, int, int, int> indexTuple, ObjectLinkSettingList objectLinkSettingList, List<RegionViewMLSettingViewModel> regionSettingVMs, List<ChannelImagePresentationParamViewModel> channelImagePresentationParams, List<ChannelViewSetting> viewSettingList, TrainSettingViewModel trainSettingViewModel)
        {
            // Stores the setting lists and the shared training view model, then builds one frozen
            // brush per region name; Dictionary.Add throws if two region settings share a name.
            // Frozen brushes can be used from any thread.
            RegionSettingVMs = regionSettingVMs;
            ChannelImagePresentationParams = channelImagePresentationParams;
            ViewSettingList = viewSettingList;
            TrainVM = trainSettingViewModel;

            TargetObjectLinkSettingList = objectLinkSettingList;
            TargetObjectLinkColorDic = new Dictionary<string, Brush>();
            foreach (var region in RegionSettingVMs)
            {
                TargetObjectLinkColorDic.Add(region.Name, new SolidColorBrush(region.Color));
                TargetObjectLinkColorDic[region.Name].Freeze();
            }

            // Containers and field/Z items are initialized before SetIndex applies the location
            // from indexTuple.
            InitializeContainerItems();
            InitializeFieldZ();

            SetIndex(indexTuple);
        }

        /// <summary>
        /// 画像を更新します。
        /// </summary>
        public override void UpdateImage()
        {
            // Clears any unfinished polygon and loads the base image, then chooses the overlay.
            // When a preview result exists for the current Z, pending paint is saved first and the
            // result is shown. Otherwise SetTrainImage saves pending paint and loads the training
            // map for the new location.
            ResetPolygon();

            base.UpdateImage();
            if (ResultImageStack.ContainsKey(ZIndex))
            {
                SaveTrainImage();
                // Result bitmaps are created frozen, so while one is shown, neither free-hand nor
                // polygon painting changes it.
                SegmentationImage = ResultImageStack[ZIndex] as WriteableBitmap;
                UpdateSegmentationImage();
            }
            else
            {
                SetTrainImage();
            }
        }

        /// <summary>
        /// True while the brush cursor square is not on the canvas; the next qualifying mouse move
        /// then creates it before moving it.
        /// </summary>
        private bool isAreadyLeave = true;
        private string mouse_rectangle_name = "MouseRect";

        /// <summary>
        /// プレビューウィンドウ初回を表示
        /// </summary>
        public void InitializedPreview(Window owner)
        {
            UpdateImage();
            On_ImageViewPreview_Completed(this);
            isFirstUpdateImage = true;
        }

        /// <summary>
        /// 解析法単一画像実行完了コールバック
        /// </summary>
        public override void ShowSinglePreviewResult(object sender, EventArgs e)
        {
            // The event args are read as MethodPreviewCallbackInfo. Results of the previous run
            // are cleared, and each output image is converted with the current palette and keyed
            // by its Z index.
            var output = e as MethodPreviewCallbackInfo;
            ResultImageStack.Clear();
            foreach (var imageObj in output.OutputImage)
            {
                var thumbnailZ = imageObj.Key;
                var source = ConvertFromIplImageToGrayScaleBitmap((IImage)imageObj.Value, CurrentColorList);
                // Freezing makes the bitmap usable from any thread, including the UI thread that
                // displays it.
                source.Freeze();
                ResultImageStack.Add(thumbnailZ, source);
            }
            // Dispatcher.Invoke waits until UpdateImage finishes, so the callback info is released
            // only after every output image has been copied and shown.
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    UpdateImage();
                }));
            ReleaseMethodPreviewCallbackInfo(output);
        }

        /// <summary>
        /// IPLイメージをBitmapSourceに変換する
        /// </summary>
        /// <param name="src">IPLイメージとlineSize</param>
        /// <param name="colors">パレットのカラーリスト</param>
        /// <returns>BitmapSource</returns>
        public static unsafe BitmapSource ConvertFromIplImageToGrayScaleBitmap(IImage src, List<Color> colors)
        {
            // Each source pixel is read as a 32-bit float from rows src.Stride bytes apart and
            // written as one palette index byte. Values above 255 or below 0 become 0 and
            // fractions are truncated, so 3.7 gives index 3 and 300 gives 0. Indexes select colors
            // from the given list, and the returned bitmap is frozen.
            var palette = new BitmapPalette(colors);
            var bitmap = new WriteableBitmap(
                src.Width,
                src.Height,
                96,//達成可能なdpi
                96,//達成可能なdpi
                PixelFormats.Indexed8,
                palette);
            // The back buffer is written only while locked, and the whole image is marked dirty
            // before unlocking so it is redrawn.
            bitmap.Lock();
            var srcStart = (byte*)src.ImageData.ToPointer();
            var destStart = (byte*)bitmap.BackBuffer.ToPointer();
            var srcStride = src.Stride;
            var destStride = bitmap.BackBufferStride;
            for (var y = 0; y < src.Height; y++)
            {
                var source = (float*)srcStart;
                for (var x = 0; x < src.Width; x++)
                {
                    var data = source[x];
                    if (data > 255 || data < 0)
                    {
                        data = 0;
                    }
                    destStart[x] = (byte)data;
                }
                srcStart += srcStride;
                destStart += destStride;
            }
            bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
            bitmap.Unlock();
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// 解析結果を初期化
        /// </summary>
        public void ResetResult()
        {
            // Clearing the results and assigning null to InputImageStack, whose setter disposes
            // the old images, leaves no cached preview for any Z.
            ResultImageStack.Clear();
            InputImageStack = null;
        }

        /// <summary>
        /// トレイン画像としてイメージを生成
        /// </summary>
        public void SetTrainImage()
        {
            // Without a mapping there is no training map, so the overlay is cleared. With one,
            // pending paint is first saved to the previous location. Then the map for the current
            // block, well, time, field and Z is fetched together with the ROI that clips it.
            // Finally the current location is recorded for later saves, and the painted flag is
            // cleared.
            if (TrainVM.IsAlreadyMapped)
            {
                SaveTrainImage();
                var roi = Rect.Empty;
                if (ViewImage != null)
                {
                    var well = SelectWell.Well;
                    SegmentationImage = TrainVM.InformationVM.GetSegmentationImage(
                        Block.ID, well.ID, well.Row, well.Column, TIndex, FIndex, ZIndex, ImageWidth, ImageHeight, out roi);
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
            isPainted = false;
            trainSegmentationLocation = new Tuple<MeasurementWell, string, int, int, int>(SelectWell, SelectWellName, TIndex, FIndex, ZIndex);
        }

        /// <summary>
        /// One Image control is reused for the overlay and handed to AddImage by reference under a
        /// fixed canvas name.
        /// </summary>
        private System.Windows.Controls.Image imgCtrl = new System.Windows.Controls.Image() { Opacity = 0.7 };
        /// <summary>
        /// セグメンテーションの表示を更新する
        /// </summary>
        private readonly string canvas_Item_ResultImage = "ResultImageControl";
        private void UpdateSegmentationImage()
        {
            imgCtrl.Source = IsResultVisible ? SegmentationImage : null;
            imageViewControlWithRegion.AddImage(canvas_Item_ResultImage, 0, 0, ImageWidth, ImageHeight, ref imgCtrl);
            // An empty ROI means no clipping; otherwise only the ROI rectangle of the overlay is
            // drawn.
            if (ROI == Rect.Empty)
            {
                imgCtrl.Clip = null;
            }
            else
            {
                imgCtrl.Clip = new RectangleGeometry(ROI);
            }
        }

        /// <summary>
        /// Well, well name, T, F and Z at which the current map was loaded; saves go there even
        /// after the view has moved on.
        /// </summary>
        private Tuple<MeasurementWell, string, int, int, int> trainSegmentationLocation;
        private bool isPainted = false;
        /// <summary>
        /// セグメンテーション画像をDICTに保存
        /// </summary>
        public void SaveTrainImage()
        {
            // Writes only when mapping is active, something was painted since the last save or
            // load, and a location has been recorded. The flag is then cleared so the same map is
            // not saved twice.
            if (TrainVM.IsAlreadyMapped && isPainted && trainSegmentationLocation != null)
            {
                var loc = trainSegmentationLocation;
                var wellInfo = trainSegmentationLocation.Item1.Well;
                TrainVM.InformationVM.AddSegmentationImage(
                    loc.Item1.BlockID, wellInfo.ID, wellInfo.Row, wellInfo.Column, loc.Item2, loc.Item3, loc.Item4, loc.Item5, SegmentationImage);
                isPainted = false;
            }
        }

        /// <summary>
        /// リージョンからトレイン画像としてインポートする
        /// </summary>
        /// <param name="windowResults">大小セグメンテーション結果</param>
        /// <param name="isBoundaryOption">輪郭塗分けオプション</param>
        /// <param name="boundaryThickness">輪郭の太さ</param>
        /// <param name="isPaintLinkOrderFromChildToParent">リージョン大小位置関係のペイントオプション</param>
        public void ImportRegionToTrainImage(List<TrainSegmentationPaintInformation> windowResults, bool isBoundaryOption, int boundaryThickness, bool isPaintLinkOrderFromChildToParent)
        {
            // Paints regions from the analysis region database into the current map for this well,
            // field, time and Z. The map is stored at the recorded location right away and the
            // view is reloaded. SetTrainImage must have recorded a location first.
            var loc = trainSegmentationLocation;
            var wellInfo = trainSegmentationLocation.Item1.Well;
            var regionDB = WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;

            TrainSegmentationPaintInformation.CreateSegmentationImage(windowResults, isBoundaryOption, boundaryThickness, isPaintLinkOrderFromChildToParent,
                wellInfo.Row, wellInfo.Column, FIndex, TIndex, ZIndex, regionDB, SegmentationImage);

            TrainVM.InformationVM.AddSegmentationImage(
                loc.Item1.BlockID, wellInfo.ID, wellInfo.Row, wellInfo.Column, loc.Item2, loc.Item3, loc.Item4, loc.Item5, SegmentationImage);
            UpdateImage();
        }

        /// <summary>
        /// 結果画像をトレインへインポートする
        /// </summary>
        /// <param name="paintDic">ペイントビット色変更ディクショナリ</param>
        public void ImportPreviewToTrainImage(Dictionary<byte, byte> paintDic)
        {
            //予測結果がない
            if (ResultImageStack.Count == 0)
            {
                // Importing is only possible after a preview has produced results.
                throw new Exception();
            }

            // PaintTrainImageForPreview replaces SegmentationImage with a remapped copy, and that
            // copy is what gets stored.
            var loc = trainSegmentationLocation;
            var wellInfo = trainSegmentationLocation.Item1.Well;

            //画像からペイントビットを変換して画像を生成
            PaintTrainImageForPreview(paintDic);
            TrainVM.InformationVM.AddSegmentationImage(
                loc.Item1.BlockID, wellInfo.ID, wellInfo.Row, wellInfo.Column, loc.Item2, loc.Item3, loc.Item4, loc.Item5, SegmentationImage);
        }

        /// <summary>
        /// マウス位置情報を更新します。
        /// </summary>
        /// <param name="x">View中のマウスx座標。</param>
        /// <param name="y">View中のマウスy座標。</param>
        public override void UpdateMouseLocationInfo(int x, int y)
        {
            // Each mouse move updates the base location info, then paints if the left button is
            // held in free-hand mode, then moves the brush cursor.
            base.UpdateMouseLocationInfo(x, y);
            PaintTrainImage(x, y);

            EnterOrLearveMousePointerObject(x, y);
        }

        private void EnterOrLearveMousePointerObject(int x, int y)
        {
            // (-1, -1) signals that the pointer has left the image; the cursor square is removed
            // and is recreated on the next entry.
            if (x == -1 && y == -1)
            {
                isAreadyLeave = true;
                imageViewControlWithRegion.RemoveCanvasItem(mouse_rectangle_name);
                return;
            }
            AddMoveRectangle(x, y);
        }

        private void AddMoveRectangle(int x, int y)
        {
            // The cursor square is shown only when a class is selected, free-hand paint mode is on
            // and the view ignores image-area mouse moves; otherwise it is removed.
            if (SelectedClass != null
                     && imageViewControlWithRegion.IgnoreImageAreaMouseMove
                     && this.MLFilterDeepSegPaintMode == MLFilterDeepSegPaintMode.PaintFreeHand)
            {
                if (isAreadyLeave)
                {
                    // A transparent class color gets a black outline so the square stays visible.
                    if (SelectedClass.Color == Colors.Transparent)
                    {
                        imageViewControlWithRegion.AddRectangle(mouse_rectangle_name, x - PointSize / 2, y - PointSize / 2, PointSize, PointSize, SelectedClass.Color, true, 1, Colors.Black);
                    }
                    else
                    {
                        imageViewControlWithRegion.AddRectangle(mouse_rectangle_name, x - PointSize / 2, y - PointSize / 2, PointSize, PointSize, SelectedClass.Color);
                    }
                }
                isAreadyLeave = false;
                // The square is centered on the pointer: with PointSize 10 at (50, 40) its
                // top-left is (45, 35). The point is kept for ReDrawRectangle.
                imageViewControlWithRegion.MoveCanvasItems(mouse_rectangle_name, x - PointSize / 2, y - PointSize / 2);
                mousePoint.X = x;
                mousePoint.Y = y;
            }
            else
            {
                isAreadyLeave = true;
                imageViewControlWithRegion.RemoveCanvasItem(mouse_rectangle_name);
            }
        }

        /// <summary>
        /// Acts only while the square is on the canvas: forcing isAreadyLeave to true makes
        /// AddMoveRectangle add a square of the current PointSize at the last mouse point.
        /// </summary>
        public void ReDrawRectangle()
        {
            if (!isAreadyLeave)
            {
                isAreadyLeave = true;
                AddMoveRectangle((int)mousePoint.X, (int)mousePoint.Y);
                isAreadyLeave = false;
            }
        }

        private Point mousePoint;
        /// <summary>
        /// トレインマップを更新（フリーペイント）
        /// </summary>
        private unsafe void PaintTrainImage(int x, int y)
        {
            // Negative coordinates, including the (-1, -1) leave signal, and points outside the
            // map are ignored.
            if (x < 0 || y < 0 || (SegmentationImage != null && x >= SegmentationImage.PixelWidth) || (SegmentationImage != null && y >= SegmentationImage.PixelHeight))
            {
                return;
            }
            var isFreePaint = imageViewControlWithRegion.IgnoreImageAreaMouseMove && MLFilterDeepSegPaintMode == MLFilterDeepSegPaintMode.PaintFreeHand;
            var isLabelSelected = SelectedClass != null;

            // Painting needs free-hand mode, a selected class, the left button held and an
            // unfrozen map, so a displayed preview result is never changed.
            if (isFreePaint && isLabelSelected && Mouse.LeftButton == MouseButtonState.Pressed && SegmentationImage != null && !SegmentationImage.IsFrozen)
            {
                // The byte written to each pixel is the selected class label.
                var paintByte = (byte)SelectedClass.Label;
                var size = (int)PointSize;

                var bitmap = SegmentationImage;
                bitmap.Lock();
                var imageWidth = bitmap.PixelWidth;
                var imageHeight = bitmap.PixelHeight;
                var stride = bitmap.BackBufferStride;
                var sgamntPointer = (byte*)bitmap.BackBuffer.ToPointer();

                //範囲指定
                var left = (x - size / 2);
                var top = (y - size / 2);
                // The brush covers size by size pixels around the point and is then clipped to the
                // map. With size 5 at x = 1, left = 1 - 2 = -1 and right = 4; left is raised to 0,
                // so columns 0 to 3 are painted.
                var right = left + size;
                var bottom = top + size;

                //整数オーバーフロー無し
                //top-leftでの対応
                if (left < 0)
                {
                    left = 0;
                }
                if (top < 0)
                {
                    top = 0;
                }

                //bottom-rightでの対応
                if (right > imageWidth)
                {
                    right = imageWidth;
                }
                if (bottom > imageHeight)
                {
                    bottom = imageHeight;
                }

                // Row i starts stride * i bytes into the back buffer, and column j is one byte per
                // pixel.
                for (var i = top; i < bottom; i++)
                {
                    var startIndex = stride * i;
                    for (var j = left; j < right; j++)
                    {
                        (sgamntPointer + j)[startIndex] = paintByte;
                    }
                }
                // Only the painted rectangle is marked dirty, and the painted flag lets
                // SaveTrainImage store the change later.
                bitmap.AddDirtyRect(new Int32Rect(left, top, right - left, bottom - top));
                bitmap.Unlock();
                isPainted = true;
            }
        }

        /// <summary>
        /// ポリゴンによるペイント
        /// </summary>
        /// <param name="points">ポイントリスト</param>
        public unsafe void PaintPolygonOnTrainImage(List<Tuple<int, int>> points)
        {
            // Nothing happens without a selected class, or when the map is missing or frozen.
            if (SelectedClass == null)
            {
                return;
            }

            //判定用
            var paintByte = (byte)SelectedClass.Label;
            var bitmap = SegmentationImage;
            if (bitmap == null || bitmap.IsFrozen)
            {
                return;
            }

            var wx = new List<double>();
            var wy = new List<double>();
            int left = int.MaxValue, top = int.MaxValue;
            int right = int.MinValue, bottom = int.MinValue;
            // Finds the bounding box of the points and copies their coordinates; the first point
            // is then appended again so the last edge closes the polygon. An empty list throws at
            // First.
            foreach (var pt in points)
            {
                //外接矩形を求めるためのminmax
                //top-left
                if (pt.Item1 < left)
                {
                    left = pt.Item1;
                }
                if (pt.Item2 < top)
                {
                    top = pt.Item2;
                }

                //bottom-right
                if (pt.Item1 > right)
                {
                    right = pt.Item1;
                }
                if (pt.Item2 > bottom)
                {
                    bottom = pt.Item2;
                }

                wx.Add(pt.Item1);
                wy.Add(pt.Item2);
            }

            //閉じる
            var temp = points.First();
            wx.Add(temp.Item1);
            wy.Add(temp.Item2);

            double[] poly_x = wx.ToArray();
            double[] poly_y = wy.ToArray();

            //矩形で囲う
            var xx = left;
            var yy = top;
            var w = right - left + 1;
            var h = bottom - top + 1;
            var stride = bitmap.BackBufferStride;
            var pointer = (byte*)bitmap.BackBuffer.ToPointer();

            bitmap.Lock();
            // Each pixel inside the bounding box is tested with the winding rule and set to the
            // class label when it lies inside.
            for (var j = yy; j < bottom; j++)
            {
                var j_offset = pointer + j * stride;
                for (var i = xx; i < right; i++)
                {
                    //判定
                    if (InPolygon(i, j, poly_x, poly_y))
                    {
                        j_offset[i] = paintByte;
                    }
                }
            }
            bitmap.AddDirtyRect(new Int32Rect(xx, yy, w, h));
            bitmap.Unlock();
            // The painted flag is set for SaveTrainImage, and the change notification refreshes
            // bindings to the map.
            isPainted = true;
            RaisePropertyChanged("SegmentationImage");
        }

        /// <summary>
        /// 結果画像トレインマップに利用
        /// </summary>
        /// <param name="paintDic">ペイントビット色変更ディクショナリ</param>
        private unsafe void PaintTrainImageForPreview(Dictionary<byte, byte> paintDic)
        {
            // Works on a writable copy of the map, so a frozen preview result can be remapped.
            // Each pixel whose value is a key of paintDic gets the mapped value, and other pixels
            // keep theirs; with paintDic {1: 2}, every pixel of label 1 becomes 2. The copy then
            // replaces SegmentationImage.
            var newImage = new WriteableBitmap(SegmentationImage);
            newImage.Lock();
            var imageWidth = newImage.PixelWidth;
            var imageHeight = newImage.PixelHeight;
            var stride = newImage.BackBufferStride;
            var sgamntPointer = (byte*)newImage.BackBuffer.ToPointer();

            for (var i = 0; i < imageHeight; i++)
            {
                var startIndex = stride * i;
                for (var j = 0; j < imageWidth; j++)
                {
                    var val = (sgamntPointer + j)[startIndex];
                    if (paintDic.ContainsKey(val))
                    {
                        (sgamntPointer + j)[startIndex] = paintDic[val];
                    }
                }
            }
            newImage.AddDirtyRect(new Int32Rect(0, 0, imageWidth, imageHeight));
            newImage.Unlock();
            SegmentationImage = newImage;
        }

        /// <summary>
        /// 点と点の外積の和の値と0の比較で判定する
        /// </summary>
        private static bool InPolygon(double fx, double fy, double[] poly_x, double[] poly_y)
        {
            // Sums the signed crossings of all edges; because the arrays end with the first point
            // again, Length - 1 edges are checked. A nonzero sum means inside, so overlapping
            // parts of a self-crossing polygon also count as inside.
            var wn = 0;
            for (var i = 0; i < poly_x.Length - 1; i++)
            {
                wn += GetWindingCount(fx, fy, poly_x[i], poly_x[i + 1], poly_y[i], poly_y[i + 1]);
            }
            return wn != 0;
        }
        /// <summary>
        /// 点と点の外積の和の値を返す
        /// </summary>
        /// <param name="featureX"></param>
        /// <param name="featureY"></param>
        /// <param name="polyX"></param>
        /// <param name="polyXnext"></param>
        /// <param name="polyY"></param>
        /// <param name="polyYnext"></param>
        /// <returns></returns>
        internal static int GetWindingCount(double featureX, double featureY, double polyX, double polyXnext, double polyY, double polyYnext)
        {
            // An edge counts only if it crosses the horizontal line through the point and the
            // crossing lies to the right of it: +1 when y grows along the edge, -1 when it
            // shrinks. The half-open test counts a shared vertex once and skips horizontal edges,
            // so the division never divides by zero. For the square (0,0), (10,0), (10,10),
            // (0,10), point (5,5) gets +1 from the edge at x = 10 and 0 from the edge at x = 0, so
            // it is inside.
            var wn = 0;
            if (polyY <= featureY && featureY < polyYnext)
            {
                var tmp = (featureY - polyY) / (polyYnext - polyY);
                if (featureX < polyX + tmp * (polyXnext - polyX))
                {
                    wn++;
                }
            }
            else if (polyY > featureY && featureY >= polyYnext)
            {
                var tmp = (featureY - polyY) / (polyYnext - polyY);
                if (featureX < polyX + tmp * (polyXnext - polyX))
                {
                    wn--;
                }
            }
            return wn;
        }

        private void ResetPolygon()
        {
            // Removes the circle markers Circle0 to CircleN-1 for the N placed points, plus
            // CircleN, then clears the point list so the next click starts a new polygon.
            if (ImageViewControlWithRegion != null)
            {
                int cancelCircleCount = ImageViewControlWithRegion.beforepoints.Count;
                ImageViewControlWithRegion.RemoveCanvasItem("Circle" + cancelCircleCount);
                for (int i = 0; i < ImageViewControlWithRegion.beforepoints.Count; i++)
                {
                    ImageViewControlWithRegion.RemoveCanvasItem("Circle" + i);
                }
                ImageViewControlWithRegion.beforepoints.Clear();
            }
        }

        /// <summary>
        /// リソース解放処理
        /// </summary>
        public void Dispose()
        {
            // Disposes every image in every Z entry of the input stack.
            if (inputImageStack != null)
            {
                foreach (var imageStack in inputImageStack)
                {
                    foreach (var image in imageStack.Value)
                    {
                        image.Value.Dispose();
                    }
                }
            }
        }

        //Fields
        private ImageViewControlWithRegion imageViewControlWithRegion;
        private TrainSettingViewModel trainVM;
        private WriteableBitmap segmentationImage;
        /// <summary>
        /// Starts in Region mode with Move paint mode, so free-hand painting stays off until the
        /// paint mode is changed.
        /// </summary>
        private MLFilterDeepSegMode mlFilterDeepSegMode = MLFilterDeepSegMode.Region;
        private MLFilterDeepSegPaintMode mlFilterDeepSegPaintMode = MLFilterDeepSegPaintMode.Move;
        private IMLClass selectedClass;
        private double pointSize;
        private List<int> inputChannelList;
        private Dictionary<int, ImageStack> inputImageStack;
        /// <summary>
        /// Preview results keyed by Z index; cleared on each new preview and on every location
        /// change other than Z.
        /// </summary>
        private Dictionary<int, BitmapSource> resultImageStack = new Dictionary<int, BitmapSource>();
        /// <summary>
        /// The overlay is visible by default.
        /// </summary>
        private bool isResultVisible = true;
        private List<Color> currentColorList;
    }
}
