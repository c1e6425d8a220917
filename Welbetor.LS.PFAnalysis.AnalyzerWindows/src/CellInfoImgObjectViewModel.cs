/*
 * Builds, caches, shows and saves one clipped image per object (cell) of the current table.
 * Initialize stores the table and well list, and must run before Update, which reads them. Update
 * pulls the objects through GetObjectDatas and keeps one ImageViewModel per object ID in
 * imageVMDic. It then fills bitmaps for objects that lack one, on a progress-window worker:
 * MakeBitmap groups the objects by image plane, MakeClipDictionary picks a crop rectangle and Z
 * slice for each, and results reach the UI thread through the Dispatcher. ImageVMs holds only
 * cached entries that have a bitmap, and the selection, save and snapshot members work from these.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// セル情報(ObjectInBlock)画像のViewModelクラス
    /// </summary>
    public class CellInfoImgObjectViewModel : CellInfoImgBaseViewModel, IDisposable
    {
        #region ImageViewModelクラス

        /// <summary>
        /// Per-object item bound by the grid view. BitmapSource stays null until MakeBitmap assigns
        /// it, and a null bitmap keeps the item out of ImageVMs.
        /// </summary>
        public class ImageViewModel : ViewModelBase, IDisposable
        {
            #region 変数

            private double width;
            private double height;
            private Brush backgroundBrush;
            private BitmapSource bitmapSource;
            private bool isSelected;
            private ObjectData objectData;

            #endregion

            #region プロパティ

            public double Width
            {
                get { return width; }
                set
                {
                    width = value;
                    RaisePropertyChanged("Width");
                }
            }

            public double Height
            {
                get { return height; }
                set
                {
                    height = value;
                    RaisePropertyChanged("Height");
                }
            }

            public Brush BackgroundBrush
            {
                get { return backgroundBrush; }
                set
                {
                    backgroundBrush = value;
                    RaisePropertyChanged("BackgroundBrush");
                }
            }

            public BitmapSource BitmapSource
            {
                get { return bitmapSource; }
                set
                {
                    bitmapSource = value;
                    RaisePropertyChanged("BitmapSource");
                }
            }

            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }

            public ObjectData ObjectData
            {
                get { return objectData; }
                // Has no change notification; it is set once, when Update creates the item.
                set { objectData = value; }
            }

            #endregion

            /// <summary>
            /// WriteableBitmapを保持している画像を削除します。
            /// </summary>
            public void ClearImage()
            {
                // The owner relies on a null BitmapSource to mean the image must be rebuilt on the
                // next Update.
                BitmapSource = null;
            }

            public void Dispose()
            {
            }
        }

        #endregion

        #region 変数

        /// <summary>
        /// Which table's regions are clipped; its SourceName is the key into the region and
        /// link-tree dictionaries.
        /// </summary>
        private TableInfo tableInfo;
        private string sourceName;
        private string treeName;
        private SaveTargetType saveTarget;
        private EImageSavingFormat imageSavingFormat;
        private RelayCommand reportSnapShotCommand;
        private RelayCommand reportMultiSnapShotCommand;

        /// <summary>
        /// Looked up by well ID in MakeBitmap to get the column and row for region and image
        /// queries; it stays empty if Initialize found no FeatureDB.
        /// </summary>
        private List<WellInfo> wellInfos = new List<WellInfo>();

        /// <summary>
        /// Cache of item view models by ObjectData.ID. It outlives each Update, so bitmaps and
        /// selection survive while only new objects are added.
        /// </summary>
        private Dictionary<long, ImageViewModel> imageVMDic = new Dictionary<long, ImageViewModel>();
        /// <summary>
        /// The displayed subset of imageVMDic: only entries whose bitmap exists, in the order
        /// Update and MakeBitmap add them.
        /// </summary>
        private ObservableCollection<ImageViewModel> imageVMs = new ObservableCollection<ImageViewModel>();
        /// <summary>
        /// Edge length, in device-independent units, given to every image item; 50 until the view
        /// changes it.
        /// </summary>
        private decimal uniformGridSize = 50;
        private ImageExportSetting imageExportSetting = new ImageExportSetting();
        private ImageExportSettingViewModel ImageExportSettingVM = new ImageExportSettingViewModel();

        #endregion

        #region 他ViewModel取得用

        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }

        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        #endregion

        #region データ取得用

        /// <summary>
        /// ObjectDataのリストを返却します。
        /// </summary>
        public Func<List<IFeatureData>> GetObjectDatas { get; set; }

        #endregion

        #region 選択される

        public enum SaveTargetType
        {
            User,
            Manual
        }
        #endregion

        #region 初期化

        /// <summary>
        /// 画像を作成します。
        /// </summary>
        public void Initialize(TableInfo tableInfo)
        {
            // Stored before the null checks, so a null table stays stored even though the method
            // returns early.
            this.tableInfo = tableInfo;

            imageVMDic.Clear();
            ImageVMs.Clear();

            wellInfos.Clear();

            FeatureDB fDB = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            // With no FeatureDB, wellInfos stays empty and a later MakeBitmap would fail on its
            // Single lookup.
            if (fDB == null)
                return;

            if (tableInfo == null)
                return;

            wellInfos = fDB.GetWellInfoList(1);

            SetTreeNameAndNodeName();
        }

        /// <summary>
        /// Finds out whether the table was derived from object link data. SingleOrDefault throws if
        /// more than one link-data table shares the source name.
        /// </summary>
        public void SetTreeNameAndNodeName()
        {
            var tableInfos = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.GetTableInfo();
            var linkInfos = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB.GetLinkInfo();
            var originalTableInfo = tableInfos.SingleOrDefault(item => item.OriginalType == EOriginalTableType.ObectLinkData && item.SourceName == tableInfo.SourceName);

            // The table is original object data, so its own source name serves both fields.
            if (originalTableInfo == null)
            {
                // オリジナルデータ
                sourceName = tableInfo.SourceName;
                treeName = tableInfo.SourceName;
                return;
            }

            // Follows the link table back to the object table it targets. First throws if no link
            // entry names the derived table, and Single throws unless exactly one table has that
            // name.
            var parentObjectTableName = linkInfos.Where(item => item.ObjectLinkTableName == originalTableInfo.Name).First().TargetObjectTableName;

            var parentTreeName = tableInfos.Single(item => item.Name == parentObjectTableName)
                            .SourceName;
            var nodeName = tableInfo.SourceName;

            sourceName = nodeName;
        }

        /// <summary>
        /// Empties the display and drops every cached bitmap, but keeps the cache entries and their
        /// IsSelected flags, so the next Update rebuilds every image.
        /// </summary>
        public void InitializeByReload()
        {
            ImageVMs.Clear();

            foreach (var image in imageVMDic.Values)
            {
                image.BitmapSource = null;
            }
        }

        #endregion

        #region 更新

        /// <summary>
        /// Featureに変更があったとき、画像を更新します。
        /// </summary>
        public void Update()
        {
            // GetObjectDatas must be set before this runs. The cast throws if an item is not
            // ObjectData. The Select is lazy and re-runs over the returned list each time features
            // is enumerated.
            var features = GetObjectDatas().Select(x => (ObjectData)x);

            foreach (var f in features)
            {
                // Existing entries are kept as they are, so an object keeps its bitmap and
                // selection across updates.
                if (!imageVMDic.ContainsKey(f.ID))
                {
                    // 新たに追加されたFeatureの画像だけ作成する
                    imageVMDic[f.ID] = new ImageViewModel()
                    {
                        ObjectData = f,
                    };
                }
            }

            // The display is rebuilt from scratch: first the cached images, then each new one as
            // MakeBitmap finishes it.
            imageVMs.Clear();

            // 画像が未取得のFeatureを取り出す
            var noImageFeature = features.Where(f => imageVMDic[f.ID].BitmapSource == null);

            foreach (var f in features.Where(f => imageVMDic[f.ID].BitmapSource != null))
            {
                ImageVMs.Add(imageVMDic[f.ID]);
            }

            if (noImageFeature == null)
                return;

            // 画像を作成する
            WaitProgressWindow progressWindow = new WaitProgressWindow(true) { Owner = System.Windows.Application.Current.MainWindow, Title = "Make Clipped Cell Image", Width = 250 };
            // The delegate runs on the progress window's worker. Any exception becomes its message
            // string, and null means success.
            var result = progressWindow.ShowDialog(() =>
            {
                try
                {
                    MakeBitmap(noImageFeature, progressWindow);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
                return null;
            });

            // A failure or a partial run leaves the unfinished objects with null bitmaps, so a
            // later Update tries them again.
            if (result != null)
            {
                System.Windows.MessageBox.Show(GetTargetWindow(this), result.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Runs on the worker thread. Touching view-model properties and ImageVMs goes through
        /// Dispatcher.Invoke because those objects are bound by the UI.
        /// </summary>
        private void MakeBitmap(IEnumerable<ObjectData> noImageFeature, WaitProgressWindow window)
        {
            int count = 0;
            int totalCount = noImageFeature.Count();

            // Objects that share time point, well, field and Z share one region query, so each
            // group is handled with one MakeClipDictionary call.
            foreach (var group in noImageFeature.GroupBy(x => new { x.TimePoint, x.WellID, x.FieldIndex, x.ZIndex }).Select(g => g))
            {
                var objectDatas = group.ToList();
                var firstObjectData = objectDatas.First();
                // Single throws when the well ID is missing or repeated in wellInfos; the message
                // then reaches the error box in Update.
                var wellInfo = wellInfos.Single(w => w.ID == firstObjectData.WellID);

                var clipDic = MakeClipDictionary(objectDatas, ref firstObjectData, wellInfo);

                foreach (var pair in clipDic)
                {
                    var zIndex = pair.Key;
                    // One image set is loaded per chosen Z slice and shared by every object
                    // clipped from that slice.
                    var imageDic = WindowItemProvider.ViewMeasurement.GetImageDic(wellInfo.Column, wellInfo.Row, firstObjectData.FieldIndex, firstObjectData.TimePoint, zIndex);
                    var rbgImage = GetRBGImage(imageDic);

                    // With no composed image, every object assigned to this slice keeps a null
                    // bitmap and is not shown.
                    if (rbgImage == null)
                    {
                        continue;
                    }

                    foreach (var info in pair.Value)
                    {
                        var bmp = ClipBitmap(rbgImage, zIndex, info);

                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            imageVMDic[info.ObjectData.ID].BitmapSource = bmp;
                            imageVMDic[info.ObjectData.ID].BackgroundBrush = IsBackgournd ? BackgroundBrush : null;
                            imageVMDic[info.ObjectData.ID].Width = (double)UniformGridSize;
                            imageVMDic[info.ObjectData.ID].Height = (double)UniformGridSize;
                            this.ImageVMs.Add(imageVMDic[info.ObjectData.ID]);
                            // The progress counter is read and changed only inside this UI-thread
                            // callback. For example, the 3rd of 12 images gives "3 / 12" and 25
                            // percent.
                            window.SubMessage = (++count) + " / " + totalCount;
                            window.Percentage = (int)((count * 1.0 / totalCount) * 100);
                        }));

                        // Checked after each image, so a cancel keeps the images already made and
                        // stops at once.
                        if (window.GetBackgroundWorkerCancellationPending())
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// クリップ座標取得
        /// </summary>
        /// <param name="objectDatas"></param>
        /// <param name="firstObjectData"></param>
        /// <param name="wellInfo"></param>
        /// <returns></returns>
        private Dictionary<int, List<ClipInfo>> MakeClipDictionary(List<ObjectData> objectDatas, ref ObjectData firstObjectData, WellInfo wellInfo)
        {
            // For each object, gathers its regions and picks the Z slice where their combined
            // bounding box is largest. Results are grouped by that slice. An object with no
            // non-empty region on any slice is left out, so it gets no image.
            var regionDB = WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;

            RegionSourceViewModel regionSourceVM = new RegionSourceViewModel();

            // Regions are queried for the group's first object, whose Z is shared by the group; Z
            // index 0 is passed as null.
            regionSourceVM.YRegionsDic = regionDB.GetYRegions(
                wellInfo.Column, wellInfo.Row, firstObjectData.FieldIndex, firstObjectData.TimePoint,
                firstObjectData.ZIndex == 0 ? (int?)null : firstObjectData.ZIndex);

            regionSourceVM.LinkTreesDic = regionDB.GetLinkTrees(wellInfo.Column, wellInfo.Row, firstObjectData.FieldIndex, firstObjectData.TimePoint, firstObjectData.ZIndex == 0 ? (int?)null : firstObjectData.ZIndex);

            Dictionary<int, List<ClipInfo>> clipDic = new Dictionary<int, List<ClipInfo>>();

            foreach (ObjectData objectData in objectDatas)
            {
                //  YRegionを分類の親子関係を辿って取得する
                var subYRegions = new YRegions();
                // When link trees exist for this table, an object stands for a tree of linked
                // objects. Regions are then collected from every node of its tree, across the
                // source objects those nodes name.
                if (regionSourceVM.LinkTreesDic.ContainsKey(tableInfo.SourceName))
                {
                    var linkTrees = regionSourceVM.LinkTreesDic[tableInfo.SourceName];

                    // The indexer throws if the object ID has no tree.
                    var linkTree = linkTrees.TreeUIDDic[objectData.ID];

                    foreach (var linkNodeInfo in linkTrees.LinkNodeInfoOfInfoKey.Values)
                    {
                        foreach (var index in linkTree.GetNode(linkNodeInfo.NodePath).ObjectIndices)
                        {
                            subYRegions.Add(regionSourceVM.YRegionsDic[linkNodeInfo.SourceObject][index]);
                        }
                    }
                }
                else
                {
                    // Without link trees, the object's own region is found by its ObjectNumber.
                    subYRegions.Add(regionSourceVM.YRegionsDic[tableInfo.SourceName][(int)objectData.ObjectNumber]);
                }

                // Largest union area seen so far. zRectDictionary keeps only the slices that reach
                // it, including ties.
                int max = -1;
                //全ZのRectが入る辞書
                //(in Z) z->rect
                Dictionary<int, Int32Rect> zRectDictionary = new Dictionary<int, Int32Rect>();

                // Z slices are 1-based up to the measurement's ZMax.
                for (int z = 1; z <= WindowItemProvider.ViewMeasurement.MeasurementBlock.ZMax; z++)
                {
                    int zMinX = int.MaxValue;
                    int zMinY = int.MaxValue;
                    int zMaxX = int.MinValue;
                    int zMaxY = int.MinValue;

                    foreach (var subRegion in subYRegions)
                    {
                        // Missing or empty regions on a slice do not widen the box.
                        if (subRegion[z] == null
                            || subRegion[z].Area <= 0)
                        {
                            continue;
                        }

                        int x = subRegion[z].LocationBaseX;
                        int y = subRegion[z].LocationBaseY;
                        int x2 = x + subRegion[z].Width;
                        int y2 = y + subRegion[z].Height;

                        if (x < zMinX)
                            zMinX = x;
                        if (x2 > zMaxX)
                            zMaxX = x2;
                        if (y < zMinY)
                            zMinY = y;
                        if (y2 > zMaxY)
                            zMaxY = y2;
                    }

                    // The first test is true only when no region counted on this slice, because
                    // the minimum is still int.MaxValue. The short-circuit skips the area product,
                    // which would overflow for the untouched extremes. Slices with a smaller area
                    // are dropped.
                    if (zMinX > zMaxX || max > (zMaxX - zMinX) * (zMaxY - zMinY))
                        continue;

                    // A strictly larger area discards the slices kept so far, so that only slices
                    // of the new maximum remain.
                    if (max < (zMaxX - zMinX) * (zMaxY - zMinY))
                    {
                        max = (zMaxX - zMinX) * (zMaxY - zMinY);
                        zRectDictionary.Clear();
                    }

                    zRectDictionary.Add(z, new Int32Rect(zMinX, zMinY, zMaxX - zMinX, zMaxY - zMinY));
                }

                if (zRectDictionary.Count == 0)
                {
                    //全部=0ならRectを作れないのでスキップ
                    continue;
                }

                //ソートしてから真ん中のRectとZ値を持ってくる
                var zArray = zRectDictionary.Keys.OrderBy(key => key).ToList();
                // Picks the middle of the tied slices. With ZMax 5 and areas 100, 200, 200, 150,
                // 200, the slices kept are 2, 3 and 5, and Count / 2 = 1 selects Z 3. For two
                // slices, 2 and 4, it selects 4.
                int medianZ = zArray[zArray.Count / 2];
                ClipInfo info = new ClipInfo()
                {
                    ObjectData = objectData,
                    Rect = zRectDictionary[medianZ],
                    YRegions = subYRegions,
                };

                // Objects are grouped under their chosen slice, so MakeBitmap loads each slice's
                // image once.
                if (!clipDic.ContainsKey(medianZ))
                    clipDic[medianZ] = new List<ClipInfo>();
                clipDic[medianZ].Add(info);
            }
            return clipDic;
        }

        /// <summary>
        /// Reportウインドウの再表示時に呼ばれます
        /// </summary>
        public void Reload()
        {
            // The previous status is restored after the rebuild, so LoadingCore applies only while
            // images are regenerated.
            var api = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.LoadingCore;
            InitializeByReload();

            this.Update();
            StatusProvider.Status = api;
        }

        #endregion

        #region 保存

        /// <summary>
        /// IsSelectedがTrueのオブジェクトの画像を保存します。
        /// </summary>
        public void Save()
        {
            // User saves under the measurement's Reports folder; any other target asks for a
            // folder, and cancelling that dialog saves nothing.
            string foder = "";
            if (SaveTarget == SaveTargetType.User)
            {
                foder = WindowItemProvider.ViewMeasurement.Folders.Reports;
            }
            else
            {
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                fbd.Description = "Select Folder";
                fbd.RootFolder = Environment.SpecialFolder.Desktop;
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    foder = fbd.SelectedPath;
                }
                else
                {
                    return;
                }
            }
            // Each save gets its own sub-folder named by the current local time, down to the
            // second.
            foder = Path.Combine(foder, DateTime.Now.ToString("yyyyMMdd_HHmmss"));

            // 画像を作成する
            WaitProgressWindow progressWindow = new WaitProgressWindow(true) { Owner = System.Windows.Application.Current.MainWindow, Title = "Save Clipped Cell Image", Width = 250 };
            var result = progressWindow.ShowDialog(() =>
            {
                try
                {
                    // The folder is created on the worker, so a failure to create it shows as an
                    // error message like any other save failure.
                    Directory.CreateDirectory(foder);
                    SaveBase(foder, progressWindow);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
                return null;
            });

            if (result != null)
            {
                System.Windows.MessageBox.Show(GetTargetWindow(this), result.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Runs on the progress worker. It writes each displayed image as a 24-bit RGB file named
        /// after its object ID, with the format enum's name as the extension.
        /// </summary>
        unsafe private void SaveBase(string foder, WaitProgressWindow waitProgressWindow)
        {
            int count = 0;
            foreach (var vm in ImageVMs)
            {
                // The `as` cast yields null if the bitmap is not a WriteableBitmap, and the Lock
                // call below then throws.
                var img = vm.BitmapSource as WriteableBitmap;
                int imageWidth = 0;
                int imageHeight = 0;
                int imageStride = 0;
                int imageSize = 0;
                byte* imagePointer_byte = null;
                // Lock and the back-buffer address must be taken on the UI thread that owns the
                // bitmap. The buffer stays locked until the matching Unlock below, so the pointer
                // stays valid while it is read.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    img.Lock();
                    imageWidth = img.PixelWidth;
                    imageHeight = img.PixelHeight;
                    imageStride = img.BackBufferStride;
                    imageSize = imageWidth * imageHeight;
                    imagePointer_byte = (byte*)img.BackBuffer.ToPointer();
                }));

                //Radioボタンで選択されたタイプで保存する
                WriteableBitmap wb = new WriteableBitmap(imageWidth, imageHeight, 96, 96, PixelFormats.Rgb24, null);
                wb.Lock();
                byte* imagePointer_byte_wb = (byte*)wb.BackBuffer.ToPointer();
                // Copies 3 bytes per pixel, which assumes a 3-byte pixel layout in the source. Row
                // offsets for both buffers come from the source stride.
                for (int y = 0; y < imageHeight; y++)
                {
                    byte* p = imagePointer_byte + (int)(y * imageStride);
                    byte* pIndex = imagePointer_byte_wb + (int)(y * imageStride);
                    for (int x = 0; x < imageWidth; x++)
                    {
                        pIndex[x * 3] = p[x * 3];
                        pIndex[x * 3 + 1] = p[x * 3 + 1];
                        pIndex[x * 3 + 2] = p[x * 3 + 2];
                    }
                }
                wb.AddDirtyRect(new Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight));
                wb.Unlock();

                // Releases the source bitmap on its owning thread once the copy is done.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    img.Unlock();
                }));

                // The encoder type follows ImageSavingFormat. The new bitmap was created on this
                // worker thread, so it can be encoded here without the Dispatcher.
                var encoder = BitmapEncoderUtil.GetBitmapEncoder(ImageSavingFormat);
                encoder.Frames.Add(BitmapFrame.Create(wb));
                using (var stream = File.Create(Path.Combine(foder, vm.ObjectData.ID + "." + ImageSavingFormat.ToString())))
                {
                    encoder.Save(stream);
                }

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The percentage is based on the displayed count. For example, the 5th of 20
                    // images gives 25.
                    waitProgressWindow.Percentage = (int)((++count * 1.0 / ImageVMs.Count) * 100);
                }));

                // A cancel keeps the files already written in the timestamped folder.
                if (waitProgressWindow.GetBackgroundWorkerCancellationPending())
                {
                    return;
                }
            }
        }

        #endregion

        #region 選択

        /// <summary>
        /// 指定されたIDのオブジェクトを選択状態にします。
        /// </summary>
        public void SetIsSelected(HashSet<long> ids)
        {
            // Covers every cached object, not only displayed ones; objects whose ID is absent are
            // cleared.
            foreach (var pair in imageVMDic)
            {
                pair.Value.IsSelected = ids.Contains(pair.Key);
            }
        }

        /// <summary>
        /// すべてのオブジェクトを非選択状態にします。
        /// </summary>
        public void SetIsNotSelected()
        {
            foreach (var pair in imageVMDic)
            {
                pair.Value.IsSelected = false;
            }
        }

        /// <summary>
        /// 選択されているオブジェクトのリストを返却します。
        /// </summary>
        public List<IFeatureData> GetSelectedObjectDatas()
        {
            var selected = new List<IFeatureData>();
            // Reads the whole cache, so selected objects still lacking a bitmap are returned too.
            foreach (var pair in imageVMDic)
            {
                if (pair.Value.IsSelected)
                {
                    selected.Add(pair.Value.ObjectData);
                }
            }
            return selected;
        }

        #endregion

        #region プロパティ

        public ObservableCollection<ImageViewModel> ImageVMs
        {
            get
            {
                return imageVMs;
            }
            set
            {
                imageVMs = value;
            }
        }

        public decimal UniformGridSize
        {
            get
            {
                return uniformGridSize;
            }
            set
            {
                uniformGridSize = value;
                // Resizes every cached item, including hidden ones, so they match when shown.
                // MakeBitmap applies the current value to each new image.
                foreach (var vm in imageVMDic.Values)
                {
                    vm.Width = (double)value;
                    vm.Height = (double)value;
                }
                RaisePropertyChanged("UniformGridSize");
            }
        }

        public SaveTargetType SaveTarget
        {
            get
            {
                return saveTarget;
            }
            set
            {
                saveTarget = value;
                RaisePropertyChanged("SaveTarget");
            }
        }

        public EImageSavingFormat ImageSavingFormat
        {
            get
            {
                return imageSavingFormat;
            }
            set
            {
                imageSavingFormat = value;
                RaisePropertyChanged("ImageSavingFormat");
            }
        }

        public ICommand ReportSnapShotCommand
        {
            get
            {
                // Created on first access and reused. It can run only for a logged-in, idle
                // session with an open source and at least one displayed image.
                if (reportSnapShotCommand == null)
                {
                    reportSnapShotCommand =
                        new RelayCommand(() =>
                        {
                            var api = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.LoadingCore;

                            // 保存開始
                            var result = ImageExportSettingVM.Execute_ScreenShot(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports);
                            // The report folder view is refreshed only for a successful save to
                            // the user's report folder.
                            if (result.Item1 && result.Item2 == ImageExportSettingViewModel.ESaveTargetType.User)
                            {
                                WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                            }

                            StatusProvider.Status = api;
                        },
                        () => AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && ImageVMs.Count > 0);
                }
                return reportSnapShotCommand;
            }
        }

        public ICommand ReportMultiSnapShotCommand
        {
            get
            {
                if (reportMultiSnapShotCommand == null)
                {
                    reportMultiSnapShotCommand =
                        new RelayCommand(() =>
                        {
                            var api = StatusProvider.Status;
                            StatusProvider.Status = SoftwareStatus.LoadingCore;

                            // The dialog's DataContext is this view model. Save runs only when the
                            // dialog returns true, and the report folder is then refreshed
                            // whatever target was chosen.
                            if (new MultiSnapShotSaveWindow() { DataContext = this }.ShowDialog() == true)
                            {
                                Save();
                                WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                            }

                            StatusProvider.Status = api;
                        },
                        () => AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && ImageVMs.Count > 0);
                }
                return reportMultiSnapShotCommand;
            }
        }

        /// <summary>
        /// スナップショット
        /// </summary>
        /// <returns></returns>
        private BitmapSource GetImage()
        {
            var api = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Processing;
            // Lets pending UI work run before the element is measured and rendered.
            UIThreadUtil.DoEvents();
            var list = GetFrameworkElement();

            // The capture uses the element's current rendered size at the DPI and pixel format
            // from imageExportSetting; these values are written back into that setting.
            imageExportSetting.ImageWidth = (int)list.ActualWidth;
            imageExportSetting.ImageHeight = (int)list.ActualHeight;

            var bmp = new RenderTargetBitmap(imageExportSetting.ImageWidth, imageExportSetting.ImageHeight, imageExportSetting.DpiX, imageExportSetting.DpiY, imageExportSetting.Format);
            bmp.Render(list);

            StatusProvider.Status = api;

            return bmp;
        }

        #endregion

        #region GetFrameworkElement

        /// <summary>
        /// 引数のFrameworkElementの取得に使います。
        /// </summary>
        public Func<FrameworkElement> GetFrameworkElement { get; set; }

        #endregion



        #region IDispose
        public void Dispose()
        {
            // Drops the data-source delegate; Update would fail if called after this.
            GetObjectDatas = null;
        }
        #endregion
    }
}
