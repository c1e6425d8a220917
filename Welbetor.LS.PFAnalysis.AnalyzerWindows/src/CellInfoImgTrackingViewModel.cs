/*
 * Shows tracked cells as a grid of clipped images, with one row per tracking ID and one column per
 * time point, plus a movie view that shows one tile per track at the time point picked by
 * TCounter. Initialize must run first, because it stores the table info and the well list that the
 * clipping code looks up. Update reads the tracks from the GetTrackingObjectDatas delegate and
 * lays out the grid and captions. It reuses image view models keyed by object ID, rebuilds the
 * movie tiles, then makes the missing clip bitmaps in a progress window. Those bitmaps come from
 * region bounding boxes, sized alike per track. Commands and SaveEachClipImage export a
 * screenshot, a movie or one file per clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Common;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFImage;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class CellInfoImgTrackingViewModel : CellInfoImgBaseViewModel, IDisposable
    {
        private TableInfo tableInfo;
        /// <summary>
        /// Filled by Initialize from the feature DB. Well IDs are looked up here with Single, which
        /// throws if a well of a clipped object is not in this list.
        /// </summary>
        List<Welbetor.LS.PFAnalysis.DBManager.WellInfo> wellInfos = new List<Welbetor.LS.PFAnalysis.DBManager.WellInfo>();
        /// <summary>
        /// ImageViewModels keyed by ObjectData.ID, kept across Update calls so that objects whose
        /// bitmap already exists are not clipped again.
        /// </summary>
        private Dictionary<long, ImageViewModel> imageVMDic = new Dictionary<long, ImageViewModel>();
        /// <summary>
        /// Movie tiles keyed by tracking ID, rebuilt by MakeMovieViewModel; the TCounter setter
        /// uses it to find the tile for each image in the selected column.
        /// </summary>
        private Dictionary<long, MovieViewModel> movieVMDic = new Dictionary<long, MovieViewModel>();
        /// <summary>
        /// Holds only the images that currently have a bitmap: Update adds those that already have
        /// one, and MakeBitmap adds each one as it is clipped.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ImageViewModel> imageVMs = new System.Collections.ObjectModel.ObservableCollection<ImageViewModel>();
        /// <summary>
        /// One caption per time column; Index is the column number that SetIsSelected matches
        /// against ImageViewModel.Column.
        /// </summary>
        private List<CellInfoImgCaptionVM> captionsT = new List<CellInfoImgCaptionVM>();
        /// <summary>
        /// One caption per track row; Index is the row number matched against ImageViewModel.Row.
        /// </summary>
        private List<CellInfoImgCaptionVM> captionsID = new List<CellInfoImgCaptionVM>();
        // timesList : 時間。tCounterで選択される1レコード目
        // trackingIDList : TrackingID。

        private List<int> timesList = new List<int>();
        private List<long> trackingIDList = new List<long>();
        private System.Collections.ObjectModel.ObservableCollection<MovieViewModel> movieVMs = new System.Collections.ObjectModel.ObservableCollection<MovieViewModel>();

        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }

        public System.Collections.ObjectModel.ObservableCollection<ImageViewModel> ImageVMs
        {
            get { return imageVMs; }
            set { imageVMs = value; }
        }
        public List<CellInfoImgCaptionVM> CaptionsT
        {
            get { return captionsT; }
            set
            {
                captionsT = value;
                RaisePropertyChanged("CaptionsT");
            }
        }
        public List<CellInfoImgCaptionVM> CaptionsID
        {
            get { return captionsID; }
            set
            {
                captionsID = value;
                RaisePropertyChanged("CaptionsID");
            }
        }
        double imageItemControlsWidth = 0;
        double imageItemControlsHeight = 0;
        public double ImageItemControlsWidth
        {
            get { return imageItemControlsWidth; }
            set
            {
                imageItemControlsWidth = value;
                RaisePropertyChanged("ImageItemControlsWidth");
            }
        }
        public double ImageItemControlsHeight
        {
            get { return imageItemControlsHeight; }
            set
            {
                imageItemControlsHeight = value;
                RaisePropertyChanged("ImageItemControlsHeight");
            }
        }
        int imageRows;
        public int ImageRows
        {
            get { return imageRows; }
            set
            {
                imageRows = value;
                this.RaisePropertyChanged("ImageRows");
            }
        }
        int imageColumns;
        public int ImageColumns
        {
            get { return imageColumns; }
            set
            {
                imageColumns = value;
                this.RaisePropertyChanged("ImageColumns");
            }
        }

        public List<int> TimesList
        {
            get { return timesList; }
            set { timesList = value; }
        }
        public List<long> TrackingIDList
        {
            get { return trackingIDList; }
            set { trackingIDList = value; }
        }
        public System.Collections.ObjectModel.ObservableCollection<MovieViewModel> MovieVMs
        {
            get { return movieVMs; }
            set { movieVMs = value; }
        }

        // 表示するタイムポイントのカウンタ
        int tCounter = 1;
        /// <summary>
        /// 1-based: a value of n shows column n - 1, which is TimesList[n - 1]. A value outside
        /// 1..Count matches no image, so every movie tile is left empty and CurrentTimePoint keeps
        /// its old value.
        /// </summary>
        public int TCounter
        {
            get { return tCounter; }
            set
            {
                tCounter = value;
                RaisePropertyChanged("TCounter");

                // Tiles are detached first, so that a track with no image in the new column shows
                // nothing rather than a stale frame.
                foreach (MovieViewModel movieVM in MovieVMs)
                {
                    movieVM.ImageViewModel = null;
                }
                var ivms = ImageVMs.Where(vm => vm.Column == tCounter - 1);
                foreach (var ivm in ivms)
                {
                    // The track ID is read from the object's data dictionary under the track-ID
                    // column name, and movieVMDic must hold that ID, or the indexer throws.
                    var trackingID = (long)ivm.ObjectData.DataDic[ObjectData.GetTrackIDColumnName()];
                    var movieVM = movieVMDic[trackingID];
                    movieVM.ImageViewModel = ivm;
                }
                // The query is lazy, so Count and First run the filter over ImageVMs again; with
                // no image in the column, CurrentTimePoint is not changed.
                if (ivms.Count() > 0)
                {
                    CurrentTimePoint = ivms.First().ObjectData.TimePoint;
                }
            }
        }


        // 表示するタイムポイントを直接指定
        int currentTimePoint = 1;
        public int CurrentTimePoint
        {
            get
            {
                return currentTimePoint;
            }
            set
            {
                currentTimePoint = value;
                RaisePropertyChanged("CurrentTimePoint");
            }
        }

        double movieItemControlsWidth = 0;
        double movieItemControlsHeight = 0;
        public double MovieItemControlsWidth
        {
            get { return movieItemControlsWidth; }
            set
            {
                movieItemControlsWidth = value;
                RaisePropertyChanged("MovieItemControlsWidth");
            }
        }
        public double MovieItemControlsHeight
        {
            get { return movieItemControlsHeight; }
            set
            {
                movieItemControlsHeight = value;
                RaisePropertyChanged("MovieItemControlsHeight");
            }
        }

        /// <summary>
        /// In SaveEachClipImage, User saves under the measurement's Reports folder; any other value
        /// opens a folder browser.
        /// </summary>
        public enum SaveTargetType
        {
            User,
            Manual,
        }

        /// <summary>
        /// Side length in pixels of one grid cell; every image, caption and movie tile is sized and
        /// placed in multiples of it.
        /// </summary>
        decimal uniformGridSize = 50;
        public decimal UniformGridSize
        {
            get { return uniformGridSize; }
            set
            {
                // Besides storing the value, the setter re-lays out the whole grid. For example, a
                // size of 50 with 4 columns and 3 rows gives a 200 x 150 area, and the image in
                // row 2, column 1 moves to Left 50, Top 100. Movie tiles are not resized here.
                uniformGridSize = value;

                // 全体の幅情報を更新
                this.ImageItemControlsWidth = (double)value * ImageColumns;
                this.ImageItemControlsHeight = (double)value * ImageRows;
                // すべての要素の幅を更新
                foreach (var ivm in imageVMDic.Values)
                {
                    ivm.Left = ivm.Column * (double)value;
                    ivm.Top = ivm.Row * (double)value;
                    ivm.Width = (double)value;
                    ivm.Height = (double)value;
                }
                for (int i = 0; i < CaptionsT.Count; i++)
                {
                    CaptionsT[i].Left = (double)i * (double)value;
                    CaptionsT[i].Width = (double)value;
                }
                for (int i = 0; i < CaptionsID.Count; i++)
                {
                    CaptionsID[i].Top = (double)i * (double)value;
                    CaptionsID[i].Height = (double)value;
                }

                this.RaisePropertyChanged("UniformGridSize");
            }
        }


        /// <summary>
        /// Gates ReportSnapShotCommand; IsMovieView below gates ReportMovieCommand.
        /// </summary>
        bool isSnapView = true;
        public bool IsSnapView
        {
            get { return isSnapView; }
            set
            {
                isSnapView = value;
                RaisePropertyChanged("IsSnapView");
            }
        }

        bool isMovieView = false;
        public bool IsMovieView
        {
            get { return isMovieView; }
            set
            {
                isMovieView = value;
                RaisePropertyChanged("IsMovieView");
            }
        }

        /// <summary>
        /// When set, MakeMovieViewModel adds 20 pixels of tile height for the ID label; changing it
        /// takes effect on the next rebuild.
        /// </summary>
        bool isShowTrackingID = true;
        public bool IsShowTrackingID
        {
            get { return isShowTrackingID; }
            set
            {
                isShowTrackingID = value;
                RaisePropertyChanged("IsShowTrackingID");
            }
        }
        /// <summary>
        /// Number of movie tiles per row before wrapping, used as divisor and modulus in
        /// MakeMovieViewModel.
        /// </summary>
        int imageHorizontalCount = 5;
        public int ImageHorizontalCount
        {
            get { return imageHorizontalCount; }
            set
            {
                imageHorizontalCount = value;
                RaisePropertyChanged("ImageHorizontalCount");
            }
        }

        SaveTargetType saveTarget = SaveTargetType.User;
        public SaveTargetType SaveTarget
        {
            get { return saveTarget; }
            set
            {
                saveTarget = value;
                RaisePropertyChanged("SaveTarget");
            }
        }

        EImageSavingFormat imageSavingFormat;
        public EImageSavingFormat ImageSavingFormat
        {
            get { return imageSavingFormat; }
            set
            {
                imageSavingFormat = value;
                RaisePropertyChanged("ImageSavingFormat");
            }
        }

        MovieFileFormat movieFileFormat = MovieFileFormat.Gif;
        public MovieFileFormat MovieFileFormat
        {
            get { return movieFileFormat; }
            set
            {
                movieFileFormat = value;
                RaisePropertyChanged("MovieFileFormat");
            }
        }

        /// <summary>
        /// A single export setting object shared by the snapshot and movie commands, so settings
        /// chosen in one carry over to the other.
        /// </summary>
        private ImageExportSetting imageExportSetting = new ImageExportSetting();
        public ImageExportSetting ImageExportSetting { get { return imageExportSetting; } }

        private System.Windows.Input.ICommand reportSnapShotCommand;
        public System.Windows.Input.ICommand ReportSnapShotCommand
        {
            get
            {
                if (reportSnapShotCommand == null)
                {
                    // Status is saved, switched to Util for the export and restored afterwards;
                    // the CanExecute check needs StatusProvider.IsIdle, so other commands that
                    // check idleness are held off meanwhile.
                    reportSnapShotCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                    {
                        var status = StatusProvider.Status;
                        StatusProvider.Status = SoftwareStatus.Util;

                        var result = this.ImageExportSettingVM.Execute_ScreenShot(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports);
                        // Execute_ScreenShot reports success and the save target; the report
                        // folder view is refreshed only when the image went to the user target.
                        if (result.Item1 && result.Item2 == Welbetor.LS.PF.ControlLibrary.ImageExportSettingViewModel.ESaveTargetType.User)
                        {
                            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                        }

                        StatusProvider.Status = status;

                    }, () =>
                    {
                        // Enabled only for a logged-in user with a loaded measurement, while idle
                        // and in snap view.
                        return (AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && IsSnapView);
                    });
                }
                return reportSnapShotCommand;
            }
        }

        private System.Windows.Input.ICommand reportMultiSnapShotCommand;
        public System.Windows.Input.ICommand ReportMultiSnapShotCommand
        {
            get
            {
                if (reportMultiSnapShotCommand == null)
                {
                    reportMultiSnapShotCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                    {
                        var status = StatusProvider.Status;
                        StatusProvider.Status = SoftwareStatus.Util;

                        // The dialog binds to this view model, so SaveTarget and ImageSavingFormat
                        // are set there before SaveEachClipImage reads them.
                        var window = new MultiSnapShotSaveWindow() { DataContext = this };
                        if (window.ShowDialog().Value)
                        {
                            SaveEachClipImage();

                            // The report folder is refreshed after any accepted dialog, whatever
                            // SaveTarget is.
                            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                        }

                        StatusProvider.Status = status;
                    }, () =>
                    {
                        // Needs at least one clipped image, since SaveBase writes one file per
                        // entry of ImageVMs.
                        return (AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && this.ImageVMs.Count > 0);
                    });
                }
                return reportMultiSnapShotCommand;
            }
        }

        private System.Windows.Input.ICommand reportMovieCommand;
        public System.Windows.Input.ICommand ReportMovieCommand
        {
            get
            {
                if (reportMovieCommand == null)
                {
                    reportMovieCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
                    {
                        var status = StatusProvider.Status;
                        StatusProvider.Status = SoftwareStatus.Util;


                        // A fresh list is filled with the current time points, so the export
                        // setting holds its own copy rather than the timesList instance that
                        // Update replaces.
                        List<int> savedTimePoint = new List<int>();
                        for (int i = 0; i < timesList.Count; i++)
                        {
                            savedTimePoint.Add(timesList[i]);
                        }
                        imageExportSetting.AnalysisedTimePoints = savedTimePoint;

                        var nowTimePoint = CurrentTimePoint;

                        // Passes Update(int), which maps a time point to TCounter, together with
                        // the time point now on screen.
                        var result = this.ImageExportSettingVM.Execute_Movie(GetImage, imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports, new Action<int>(Update), nowTimePoint);
                        if (result.Item1 && result.Item2 == Welbetor.LS.PF.ControlLibrary.ImageExportSettingViewModel.ESaveTargetType.User)
                        {
                            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                        }

                        StatusProvider.Status = status;
                    }, () =>
                    {
                        // Same gate as the snapshot command, but requires movie view instead of
                        // snap view.
                        return (AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null && IsMovieView);
                    });
                }
                return reportMovieCommand;
            }
        }


        public CellInfoImgTrackingViewModel()
        {

        }
        /// <summary>
        /// Must be called before Update: MakeClipInfoListDicInOneField uses tableInfo.SourceName,
        /// and the clipping code looks up wells in wellInfos.
        /// </summary>
        public void Initialize(TableInfo tableInfo)
        {
            imageVMDic.Clear();
            ImageVMs.Clear();
            MovieVMs.Clear();

            movieVMDic.Clear();
            CaptionsID.Clear();
            // The caption lists are replaced rather than only cleared, so the setters raise
            // PropertyChanged and bound views drop their old items.
            CaptionsID = new List<CellInfoImgCaptionVM>();
            CaptionsT.Clear();
            CaptionsT = new List<CellInfoImgCaptionVM>();
            wellInfos.Clear();

            this.tableInfo = tableInfo;


            var featureDB = WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB;
            if (featureDB != null)
            {
                // With no feature DB, wellInfos stays empty and later well lookups throw.
                wellInfos = featureDB.GetWellInfoList(1);

            }

        }

        /// <summary>
        /// Keeps the ImageViewModel objects in imageVMDic but drops their bitmaps, so the next
        /// Update treats every object as lacking an image and clips it again, while keeping
        /// per-object state such as IsSelected.
        /// </summary>
        public void InitializeByReload()
        {
            ImageVMs.Clear();
            CaptionsID.Clear();
            CaptionsID = new List<CellInfoImgCaptionVM>();
            CaptionsT.Clear();
            CaptionsT = new List<CellInfoImgCaptionVM>();
            foreach (var ivm in imageVMDic.Values)
            {
                ivm.BitmapSource = null;
            }
        }
        /// <summary>
        /// Rebuilds the grid from the current tracking data. It collects the objects of up to 1000
        /// tracks, derives the sorted time columns and the track rows, and builds the captions. It
        /// reuses or creates one ImageViewModel per object and drops those no longer present,
        /// rebuilds the movie tiles, then clips the missing bitmaps under a progress window.
        /// </summary>
        public void Update()
        {
            TrackingIDList.Clear();
            TimesList.Clear();
            List<ObjectData> objectDatas = new List<ObjectData>();
            // Each item from the delegate is cast to ObjectTrackingData, so the delegate must
            // supply only that type; its ID is the tracking ID.
            var trackingList = GetTrackingObjectDatas().Select(x => (ObjectTrackingData)x);
            HashSet<int> timeset = new HashSet<int>();
            HashSet<long> trackingset = new HashSet<long>();

            // Counts every track, including those past the cap, so the end of the method can tell
            // the user when tracks were left out.
            int counter = 0;
            foreach (var otd in trackingList)
            {
                counter++;
                // 上限は1000
                if (counter <= 1000)
                {
                    trackingset.Add(otd.ID);
                    // Fetches every object that belongs to this tracking ID in its well, for the
                    // current table's source; a null or empty result adds nothing, though the
                    // track still gets a row.
                    var objs = ChartViewModelBase.featureDBChartManager.GetObjectDataInTrackingNumber(tableInfo.SourceName, otd.ID, otd.WellID);
                    if (objs != null && objs.Count > 0)
                    {
                        foreach (var iObj in objs)
                        {
                            objectDatas.Add((ObjectData)iObj);
                            timeset.Add(((ObjectData)iObj).TimePoint);
                        }
                    }
                }
            }

            // Time points sorted ascending become the columns, so column i is the i-th smallest
            // time point. For example, times {5, 1, 3} give columns 1, 3, 5.
            TimesList = timeset.ToList().OrderBy(item => item).ToList();
            // Track IDs keep set order and are not sorted, unlike the times.
            TrackingIDList = trackingset.ToList();

            ImageColumns = this.timesList.Count;
            ImageRows = this.TrackingIDList.Count;

            ImageItemControlsWidth = (double)UniformGridSize * ImageColumns;
            ImageItemControlsHeight = (double)UniformGridSize * ImageRows;

            // コントロールで表示する要素の作成
            var tempCaptionsT = new List<CellInfoImgCaptionVM>();
            // Maps a time point to its column index; Add throws on a duplicate key, which the set
            // above rules out.
            var timeDic = new Dictionary<int, int>();
            for (int i = 0; i < timesList.Count; i++)
            {
                var text = timesList[i].ToString();
                var captionVM = new CellInfoImgCaptionVM()
                {
                    Left = (double)UniformGridSize * i,
                    Top = 0,
                    Index = i,
                    Width = (double)UniformGridSize,
                    Height = 20,
                    Text = text,
                };
                tempCaptionsT.Add(captionVM);
                timeDic.Add(timesList[i], i);
            }
            CaptionsT = tempCaptionsT;

            var tempCaptionsID = new List<CellInfoImgCaptionVM>();
            // Maps a tracking ID to its row index.
            var trackingDic = new Dictionary<long, int>();
            for (int i = 0; i < TrackingIDList.Count; i++)
            {
                var text = TrackingIDList[i].ToString();
                var captionVM = new CellInfoImgCaptionVM()
                {
                    Left = 0,
                    Top = (double)UniformGridSize * i,
                    Index = i,
                    Width = 20,
                    Height = (double)UniformGridSize,
                    Text = text
                };
                tempCaptionsID.Add(captionVM);
                trackingDic.Add(TrackingIDList[i], i);
            }
            CaptionsID = tempCaptionsID;


            // ObjectDataの Remove ObjectData.ID Collectionの作成
            var removeObjectDataID = new HashSet<long>();
            // Starts with every known object ID and strikes out each one seen in this update;
            // whatever is left belongs to objects no longer tracked and is removed below.
            foreach (var id in imageVMDic.Keys.ToList())
            {
                removeObjectDataID.Add(id);
            }
            foreach (var obj in objectDatas)
            {
                // Both lookups throw if an object's TimePoint or TrackID was not collected above,
                // so every object must carry the tracking ID it was fetched under.
                var col = timeDic[obj.TimePoint];
                var row = trackingDic[obj.TrackID];
                // An existing view model keeps its bitmap, so only new or reload-cleared objects
                // reach MakeBitmap.
                if (imageVMDic.ContainsKey(obj.ID) == false)
                {
                    imageVMDic[obj.ID] = new ImageViewModel()
                    {
                        ObjectData = obj,
                    };
                }
                imageVMDic[obj.ID].Column = col;
                imageVMDic[obj.ID].Row = row;
                imageVMDic[obj.ID].Left = (double)UniformGridSize * col;
                imageVMDic[obj.ID].Top = (double)UniformGridSize * row;

                removeObjectDataID.Remove(obj.ID);
            }
            // 残ったObjectDataは取り除く
            foreach (var oid in removeObjectDataID)
            {
                imageVMDic[oid] = null;
                imageVMDic.Remove(oid);
            }

            imageVMs.Clear();
            // 画像が作れないのは最後に回す
            var noImageFeature = objectDatas.Where(f => imageVMDic[f.ID].BitmapSource == null);
            // Images that already have a bitmap are shown at once; the rest are appended by
            // MakeBitmap as they are clipped.
            foreach (var obj in objectDatas.Where(f => imageVMDic[f.ID].BitmapSource != null))
            {
                ImageVMs.Add(imageVMDic[obj.ID]);
            }

            // ここまでで足りないところに画像を入れれば完成

            MakeMovieViewModel();

            if (noImageFeature == null)
            {
                this.TCounter = 1;
                return;
            }
            else
            {
                // MakeMovieViewModel has already set TCounter to 1, but only images with bitmaps
                // were attached then; the delegate below runs MakeBitmap and sets TCounter to 1
                // again, so the new images reach the movie tiles.
                var window = new WaitProgressWindow(true, false) { Owner = Application.Current.MainWindow, Title = "Make Clipped Cell Image", Width = 250 };

                // Returns null on success or the exception message; ShowDialog hands that value
                // back, and a non-null value is shown as an error, skipping the cap message.
                Func<object> f = () =>
                {
                    try
                    {
                        MakeBitmap(noImageFeature, window);
                        // 始めの1枚だけ表示。
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Goes through the dispatcher because TCounter updates bound movie
                            // tiles.
                            this.TCounter = 1;
                        });
                    }
                    catch (Exception e)
                    {
                        return e.Message;
                    }
                    return null;
                };

                var result = window.ShowDialog(f);
                if (result != null)
                {
                    MessageBox.Show(this.GetTargetWindow(), result.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }


            // counter counts all tracks, so 1001 or more means only the first 1000 are shown.
            if (counter > 1000)
            {
                MessageBox.Show("It only shows 1000 trackings.");
            }
        }

        /// <summary>
        /// Clips a bitmap for each given object. It first works out a clip rectangle per object,
        /// field by field, then widens all rectangles of a track to that track's largest width and
        /// height. Finally it loads each needed field image once per chosen Z index and clips all
        /// of its objects from it. It is called from the delegate given to WaitProgressWindow,
        /// which exposes background-worker cancellation, so every change to bound view models goes
        /// through the dispatcher.
        /// </summary>
        private void MakeBitmap(IEnumerable<ObjectData> noImageFeature, WaitProgressWindow window)
        {

            int count = 0;
            // The total is taken before any bitmap is set, so it stays the denominator of the
            // progress shown as "count / total".
            int totalCount = noImageFeature.Count();

            // 矩形の大きさを決め付けるために、まず全部把握する
            // 時間 - 画像番号 - 矩形情報が属する(Wellでグループ化、その中の時間 - 画像番号 - 矩形情報)
            var fullList = new Dictionary<Tuple<int, int, int, int>, Dictionary<int, List<CellInfoImgBaseViewModel.ClipInfo>>>();
            // Feature情報が属する(WellでグループしたあとのTrackingID - 画像番号 - 矩形情報)
            var allFieldClipInfoListDicInTrackID = new Dictionary<long, List<CellInfoImgBaseViewModel.ClipInfo>>();

            // One group per (time point, well, field, Z index), since the region data and the
            // field image are loaded per field.
            foreach (var wfs in noImageFeature.GroupBy(x => new { x.TimePoint, x.WellID, x.FieldIndex, x.ZIndex }).Select(g => g))
            {
                // 時間・Well・視野・Zごと
                var objs = wfs.ToList();
                var obj = objs.First();
                var clipInfoziDic = MakeClipInfoListDicInOneField(objs, allFieldClipInfoListDicInTrackID);
                // Add throws on a duplicate key, which the grouping rules out.
                fullList.Add(new Tuple<int, int, int, int>(obj.TimePoint, obj.WellID, obj.FieldIndex, obj.ZIndex), clipInfoziDic);
            }
            // トラックごとに矩形の大きさを揃える
            foreach (var field in allFieldClipInfoListDicInTrackID)
            {
                // Every clip of one track gets the same size, so a track's frames line up across
                // time points.
                int maxWidth = int.MinValue;
                int maxHeight = int.MinValue;
                foreach (var clip in field.Value)
                {
                    if (clip.Rect.Width > maxWidth)
                    {
                        maxWidth = clip.Rect.Width;
                    }
                    if (clip.Rect.Height > maxHeight)
                    {
                        maxHeight = clip.Rect.Height;
                    }
                }

                foreach (var clip in field.Value)
                {
                    // The rectangle grows around its centre. For example, a 30 x 20 clip at X 100,
                    // Y 50 in a track whose largest clip is 40 x 30 becomes 40 x 30 at X 95, Y 45;
                    // odd differences are cut to an int.
                    double newX = clip.Rect.X - (maxWidth - clip.Rect.Width) / 2.0;
                    double newY = clip.Rect.Y - (maxHeight - clip.Rect.Height) / 2.0;
                    clip.Rect = new Int32Rect((int)(newX), (int)(newY), maxWidth, maxHeight);
                }
            }

            // 画像クリップ
            foreach (var pair in fullList)
            {
                // Feature情報に関連する矩形情報(画像番号 - 矩形情報が属する)
                foreach (var innerPair in pair.Value)
                {
                    // The inner key is the Z index chosen for each object in
                    // MakeClipInfoListDicInOneField, so objects in one field may be clipped from
                    // different Z planes.
                    var targetZIndex = innerPair.Key;
                    var firstObjectData = innerPair.Value.First().ObjectData;
                    var wellInfo = wellInfos.Single(w => w.ID == firstObjectData.WellID);
                    // The well's column and row, together with field, time point and Z index,
                    // select the image set that GetRBGImage combines into one image to clip from.
                    Dictionary<int, ImageData> imageDic = WindowItemProvider.ViewMeasurement.GetImageDic(wellInfo.Column, wellInfo.Row, firstObjectData.FieldIndex, firstObjectData.TimePoint, targetZIndex, null, false);
                    var image = GetRBGImage(imageDic);
                    foreach (var info in innerPair.Value)
                    {
                        var bmp = ClipBitmap(image, targetZIndex, info);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            imageVMDic[info.ObjectData.ID].BitmapSource = bmp;
                            // The background brush is applied only when IsBackgournd is set in the
                            // base class.
                            imageVMDic[info.ObjectData.ID].BackgroundBrush = IsBackgournd ? BackgroundBrush : null;
                            // 幅情報はseriesVMのUniformGridSizeで代用
                            imageVMDic[info.ObjectData.ID].Width = (double)UniformGridSize;
                            imageVMDic[info.ObjectData.ID].Height = (double)UniformGridSize;
                            ImageVMs.Add(imageVMDic[info.ObjectData.ID]);
                            // Progress is updated inside the dispatcher call, so count is
                            // incremented on the UI thread.
                            window.SubMessage = (++count).ToString() + " / " + totalCount.ToString();
                            window.Percentage = (int)((count * 1.0 / totalCount) * 100);
                        });
                        // On cancel the method stops; objects not yet clipped keep a null bitmap
                        // and stay out of ImageVMs.
                        if (window.GetBackgroundWorkerCancellationPending())
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds clip info for the objects of one field, given as a list that must not be empty.
        /// For each object it gathers the regions linked to it, finds the Z planes whose bounding
        /// box of those regions is largest, and takes the median of those planes. It groups the
        /// results by that Z index and also adds each one to the per-track list passed in, which
        /// MakeBitmap later resizes.
        /// </summary>
        private Dictionary<int, List<ClipInfo>> MakeClipInfoListDicInOneField(List<ObjectData> q2, Dictionary<long, List<ClipInfo>> allFieldClipInfoListDicInTrackID)
        {
            var clipInfoziDic = new Dictionary<int, List<CellInfoImgBaseViewModel.ClipInfo>>();
            var firstObj = q2.First();
            var wellInfo = wellInfos.Single(w => w.ID == q2.First().WellID);
            var rdb = WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;
            var regionSources = new RegionSourceViewModel();
            // A Z index of 0 is passed to the region DB as null.
            regionSources.YRegionsDic = rdb.GetYRegions(wellInfo.Column, wellInfo.Row, firstObj.FieldIndex, firstObj.TimePoint, firstObj.ZIndex == 0 ? (int?)null : firstObj.ZIndex);
            regionSources.LinkTreesDic = rdb.GetLinkTrees(wellInfo.Column, wellInfo.Row, firstObj.FieldIndex, firstObj.TimePoint, firstObj.ZIndex == 0 ? (int?)null : firstObj.ZIndex);
            // Link trees are taken for the current table's source; the indexer throws if the field
            // has none for it.
            var linkTrees = regionSources.LinkTreesDic[tableInfo.SourceName];

            clipInfoziDic = new Dictionary<int, List<CellInfoImgBaseViewModel.ClipInfo>>();
            foreach (var obj in q2)
            {
                // Each object's ID must be in the tree dictionary, or the indexer throws.
                var tree = linkTrees.TreeUIDDic[obj.ID];
                // 選択矩形の抽出
                var selectedForObjYRegions = new YRegions();
                // For each link node info, the regions of the source object at the indices in the
                // object's node are collected into one set.
                foreach (var pinf in linkTrees.LinkNodeInfoOfInfoKey.Values)
                {
                    foreach (var oi in tree.GetNode(pinf.NodePath).ObjectIndices)
                    {
                        selectedForObjYRegions.Add(regionSources.YRegionsDic[pinf.SourceObject][oi]);
                    }
                }


                // Starts at -1 so that a plane whose bounding box has zero area still counts when
                // no plane has more.
                int maxRectArea = -1;
                var zIndexRegionDic = new Dictionary<int, Int32Rect>();
                // Z planes are numbered from 1 up to ZMax of the measurement block.
                for (int zIndex = 1; zIndex <= WindowItemProvider.ViewMeasurement.MeasurementBlock.ZMax; zIndex++)
                {
                    int minimumX = int.MaxValue;
                    int minimumY = int.MaxValue;
                    int maximumX = int.MinValue;
                    int maximumY = int.MinValue;
                    foreach (var r in selectedForObjYRegions)
                    {
                        // Only regions with a non-empty shape on this plane widen the box.
                        if (r[zIndex] != null && r[zIndex].Area > 0)
                        {
                            int rMinimumX = r[zIndex].LocationBaseX;
                            int rMinimumY = r[zIndex].LocationBaseY;
                            int rMaximumX = r[zIndex].LocationBaseX + r[zIndex].Width;
                            int rMaximumY = r[zIndex].LocationBaseY + r[zIndex].Height;
                            minimumX = Math.Min(rMinimumX, minimumX);
                            maximumX = Math.Max(rMaximumX, maximumX);
                            minimumY = Math.Min(rMinimumY, minimumY);
                            maximumY = Math.Max(rMaximumY, maximumY);
                        }
                    }

                    // The minima still hold int.MaxValue when no region touched this plane, so the
                    // test is true only if at least one region contributed.
                    if (minimumX <= maximumX)
                    // minimum == maxmumは一つ分の幅
                    {
                        // A plane with equal area joins the kept planes; a strictly larger one
                        // first clears them. For example, areas 80, 120, 120, 90 on planes 1 to 4
                        // keep planes 2 and 3.
                        if (maxRectArea <= (maximumX - minimumX) * (maximumY - minimumY))
                        {
                            // 元の大きさの矩形を探して、それが描画矩形となる
                            if (maxRectArea < (maximumX - minimumX) * (maximumY - minimumY))
                            {
                                maxRectArea = (maximumX - minimumX) * (maximumY - minimumY);
                                zIndexRegionDic.Clear();
                            }
                            zIndexRegionDic.Add(zIndex, new Int32Rect(minimumX, minimumY, maximumX - minimumX, maximumY - minimumY));
                        }
                    }

                }

                // TrackID-Objの切り分けには最大部分でいいけど
                // 実際表示に使うのが中央値
                if (zIndexRegionDic.Count != 0)
                {
                    // Picks the middle plane among those kept, the upper one for an even count.
                    // For example, planes {2, 3} give index 1, so plane 3; planes {1, 2, 3} give
                    // plane 2.
                    var medianList = zIndexRegionDic.Keys.OrderBy(key => key).ToList();
                    var maxTargetZIndex = medianList[medianList.Count / 2];
                    var clipInfo = new CellInfoImgBaseViewModel.ClipInfo()
                    {
                        ObjectData = obj,
                        Rect = zIndexRegionDic[maxTargetZIndex],
                        YRegions = selectedForObjYRegions,
                    };
                    // Objects whose regions lie on no plane get no clip info and are never
                    // clipped.
                    if (clipInfoziDic.ContainsKey(maxTargetZIndex) == false)
                    {
                        clipInfoziDic[maxTargetZIndex] = new List<ClipInfo>();
                    }
                    clipInfoziDic[maxTargetZIndex].Add(clipInfo);
                    // Feature情報(Well単位)に紐づくTrackID - 矩形情報(全部の画像)
                    if (allFieldClipInfoListDicInTrackID.ContainsKey(clipInfo.ObjectData.TrackID) == false)
                    {
                        // The same ClipInfo object goes into both dictionaries, so the size change
                        // MakeBitmap makes through the per-track list also holds for the per-Z
                        // list.
                        allFieldClipInfoListDicInTrackID[clipInfo.ObjectData.TrackID] = new List<ClipInfo>();
                    }
                    allFieldClipInfoListDicInTrackID[clipInfo.ObjectData.TrackID].Add(clipInfo);
                }

            }
            return clipInfoziDic;
        }
        /// <summary>
        /// Rebuilds one movie tile per track row and wraps them ImageHorizontalCount to a line,
        /// then resets the view to the first time point. Reads ImageRows and TrackingIDList, so it
        /// relies on Update having set them.
        /// </summary>
        public void MakeMovieViewModel()
        {
            MovieVMs.Clear();
            movieVMDic.Clear();
            // Gap in pixels between tiles, added to each cell and once more to the total size.
            const int div = 3;
            double itemWidth = (double)UniformGridSize + div;
            // With UniformGridSize 50 each cell is 53 wide and 73 tall when IDs are shown, or 53
            // tall when not.
            double itemHeight = IsShowTrackingID ? (double)UniformGridSize + div + 20 : (double)UniformGridSize + div;
            // トラックごとに1枚ずつ、横にImageHorizontalCount個並べる
            for (int i = 0; i < ImageRows; i++)
            {
                // Row-major wrap. For example, with 5 per line, the track at index 7 goes to row
                // 1, column 2, at Left 106 and Top 73 when IDs are shown.
                int row = i / ImageHorizontalCount;
                int column = i % ImageHorizontalCount;
                var movieVM = new MovieViewModel()
                {
                    Column = column,
                    Row = row,
                    Left = itemWidth * column,
                    Top = itemHeight * row,
                    Width = (double)UniformGridSize,
                    Height = (double)UniformGridSize,
                    TrackingID = TrackingIDList[i],
                    IsShowID = IsShowTrackingID,
                };
                MovieVMs.Add(movieVM);
                movieVMDic.Add(movieVM.TrackingID, movieVM);
            }

            // The largest 0-based column and row are raised by one to give counts. For example, 7
            // tracks at 5 per line give 5 columns and 2 rows, so 5 * 53 + 3 = 268 wide and 2 * 73
            // + 3 = 149 tall.
            if (MovieVMs.Count != 0)
            {
                var column = MovieVMs.Max(item => item.Column) + 1;
                var row = MovieVMs.Max(item => item.Row) + 1;

                // 本当の幅は0-origin値を入れるので、+1しないとけない
                MovieItemControlsWidth = itemWidth * column + div;
                MovieItemControlsHeight = itemHeight * row + div;
            }



            // Falls back to 1 when there are no time points.
            CurrentTimePoint = TimesList.Count > 0 ? TimesList.First() : 1;

            // Attaches the images of the first column to the tiles and may set CurrentTimePoint
            // again from them.
            this.TCounter = 1;
        }


        /// <summary>
        /// Clears the bitmaps and rebuilds everything, so every clip is made again; the status is
        /// held at Util for the duration and then restored.
        /// </summary>
        public void Reload()
        {
            var status = this.StatusProvider.Status;
            this.StatusProvider.Status = SoftwareStatus.Util;

            InitializeByReload();

            Update();
            this.StatusProvider.Status = status;
        }


        #region Save

        ImageExportSettingViewModel ImageExportSettingVM = new ImageExportSettingViewModel();




        /// <summary>
        /// Saves every clipped image as its own file in a new timestamped subfolder of the target
        /// folder. The subfolder is created and the files are written inside the progress window,
        /// and any error message is shown afterwards.
        /// </summary>
        public void SaveEachClipImage()
        {
            string foder = "";
            // To allow users to specify and change the location to save the captured imags
            if (SaveTarget == SaveTargetType.User)
            {
                // The user target writes under the measurement's Reports folder without asking.
                foder = WindowItemProvider.ViewMeasurement.Folders.Reports;
            }
            else
            {
                // Any other target asks for a folder; cancelling the dialog saves nothing.
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = "Select Folder";
                dialog.RootFolder = System.Environment.SpecialFolder.Desktop;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    foder = dialog.SelectedPath;
                }
                else
                {
                    return;
                }
            }

            // Each save gets its own subfolder named from the local date and time to the second.
            foder = System.IO.Path.Combine(foder, DateTime.Now.ToString("yyyyMMdd_HHmmss"));

            var window = new WaitProgressWindow(true, false) { Owner = Application.Current.MainWindow, Title = "Save Clipped Cell Image", Width = 250 };

            // Returns null on success or the exception message, which is shown after the progress
            // window closes.
            Func<object> f = () =>
            {
                try
                {
                    System.IO.Directory.CreateDirectory(foder);
                    // Save the file to be specified
                    SaveBase(foder, window);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
                return null;
            };

            var result = window.ShowDialog(f);
            if (result != null)
            {
                MessageBox.Show(this.GetTargetWindow(), result.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies each image in ImageVMs into a new Rgb24 bitmap and encodes it in the chosen
        /// format. Cancellation stops the loop, keeping the files already written.
        /// </summary>
        unsafe void SaveBase(string foder, WaitProgressWindow waitProgressWindow)
        {
            int count = 0;
            foreach (var vm in ImageVMs)
            {
                var img = vm.BitmapSource as WriteableBitmap;

                int imageWidth = 0;
                int imageHeight = 0;
                int imageStride = 0;
                int imageSize = 0;
                byte* imagePointer_byte = null;

                // The source bitmap is locked, measured and its buffer pointer taken through the
                // dispatcher; it stays locked while its bytes are read here and is unlocked
                // through the dispatcher after the copy.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    img.Lock();
                    imageWidth = img.PixelWidth;
                    imageHeight = img.PixelHeight;
                    imageStride = img.BackBufferStride;
                    imageSize = imageWidth * imageHeight;
                    imagePointer_byte = (byte*)img.BackBuffer.ToPointer();
                });


                // A new 96-dpi Rgb24 bitmap of the same size receives the pixels.
                WriteableBitmap bi = new WriteableBitmap(imageWidth, imageHeight, 96, 96, System.Windows.Media.PixelFormats.Rgb24, null);
                bi.Lock();
                byte* pointer_byte = (byte*)bi.BackBuffer.ToPointer();

                // Copies three bytes per pixel, row by row, from the locked clip buffer into the
                // new bitmap.
                for (int y = 0; y < imageHeight; y++)
                {
                    byte* imageP = imagePointer_byte + y * imageStride;
                    byte* saveP = pointer_byte + y * imageStride;
                    for (int x = 0; x < imageWidth; x++)
                    {
                        saveP[x * 3 + 0] = imageP[x * 3 + 0];
                        saveP[x * 3 + 1] = imageP[x * 3 + 1];
                        saveP[x * 3 + 2] = imageP[x * 3 + 2];
                    }

                }

                bi.AddDirtyRect(new Int32Rect(0, 0, bi.PixelWidth, bi.PixelHeight));
                bi.Unlock();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    img.Unlock();
                });




                // The encoder comes from the chosen saving format, and the same format's name is
                // used as the file extension.
                var encoder = BitmapEncoderUtil.GetBitmapEncoder(ImageSavingFormat);
                encoder.Frames.Add(BitmapFrame.Create(bi));
                // File names are built from the track ID and time point, for example
                // TrackID_12_Time_3 with the extension added.
                using (var fileStream = System.IO.File.Create(System.IO.Path.Combine(foder, "TrackID_" + vm.ObjectData.TrackID + "_Time_" + vm.ObjectData.TimePoint + "." + ImageSavingFormat.ToString())))
                {
                    encoder.Save(fileStream);
                }

                count++;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The percentage is over the number of images in ImageVMs.
                    waitProgressWindow.Percentage = (int)(count * 1.0 / ImageVMs.Count * 100);

                });
                if (waitProgressWindow.GetBackgroundWorkerCancellationPending())
                {
                    return;
                }
            }
        }

        #endregion

        /// <summary>
        /// Marks as selected every shown image whose track ID is in ids, together with its row
        /// caption. When isSingle is true it also marks each such image's time column caption. It
        /// then updates the movie tiles from the images they show. Only images in ImageVMs, those
        /// with bitmaps, are visited.
        /// </summary>
        public void SetIsSelected(HashSet<long> ids, bool isSingle)
        {
            foreach (var captionT in this.CaptionsT)
            {
                captionT.IsSelected = false;
            }
            foreach (var captionID in this.CaptionsID)
            {
                captionID.IsSelected = false;
            }

            foreach (var item in this.imageVMs)
            {
                // The track ID is read from the data dictionary under the track-ID column name and
                // cast to long.
                item.IsSelected = ids.Contains((long)item.ObjectData.DataDic[ObjectData.GetTrackIDColumnName()]);

                if (item.IsSelected == true)
                {
                    var row = item.Row;
                    // Single needs exactly one caption with this index, which holds while the
                    // captions match the rows and columns made by the same Update.
                    CaptionsID.Single(item2 => item2.Index == row).IsSelected = true;
                    if (isSingle == true)
                    {
                        var col = item.Column;
                        captionsT.Single(item2 => item2.Index == col).IsSelected = true;
                    }
                }
            }

            foreach (var item in MovieVMs)
            {
                // Writing through the tile sets the same flag on its image again and raises
                // IsSelected on the tile, so the tile's binding refreshes; a tile with no image
                // stays unselected.
                item.IsSelected = item.ImageViewModel != null && ids.Contains((long)item.ImageViewModel.ObjectData.DataDic[ObjectData.GetTrackIDColumnName()]);
            }
        }

        /// <summary>
        /// Clears selection on every known image, including those without a bitmap, on every tile
        /// and on all captions.
        /// </summary>
        public void SetIsNotSelected()
        {
            foreach (var item in imageVMDic)
            {
                item.Value.IsSelected = false;
            }
            foreach (var item in MovieVMs)
            {
                item.IsSelected = false;
            }
            foreach (var item in CaptionsT)
            {
                item.IsSelected = false;
            }
            foreach (var item in CaptionsID)
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        /// Returns the object data of every selected image in imageVMDic, whether or not its bitmap
        /// has been made yet.
        /// </summary>
        public List<IFeatureData> GetSelectedObjectDatas()
        {
            var selected = new List<IFeatureData>();
            foreach (var item in imageVMDic)
            {
                if (item.Value.IsSelected == true)
                {
                    selected.Add(item.Value.ObjectData);
                }
            }
            return selected;
        }

        /// <summary>
        /// One clipped image in the grid. Left, Top, Width and Height place it, while Row and
        /// Column are grid indices that are set without change notification.
        /// </summary>
        public class ImageViewModel : ViewModelBase, IDisposable
        {
            double width;
            double height;

            double left;
            double top;

            int row;
            int column;

            System.Windows.Media.Brush backgroundBrush;
            BitmapSource bitmapSource;
            bool isSelected;
            ObjectData objectData;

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
            public double Left
            {
                get { return left; }
                set
                {
                    left = value;
                    RaisePropertyChanged("Left");
                }
            }
            public double Top
            {
                get { return top; }
                set
                {
                    top = value;
                    RaisePropertyChanged("Top");
                }
            }
            public int Row
            {
                get { return row; }
                set { row = value; }
            }
            public int Column
            {
                get { return column; }
                set { column = value; }
            }
            public System.Windows.Media.Brush BackgroundBrush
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
                set { objectData = value; }
            }

            public void ClearImage()
            {
                this.BitmapSource = null;
            }

            public void Dispose()
            {
                return;
            }
        }




        /// <summary>
        /// One tile of the movie view for a single track. Its bitmap, brush and selection are read
        /// from the ImageViewModel it currently shows, which the TCounter setter swaps as the time
        /// point changes.
        /// </summary>
        public class MovieViewModel : ViewModelBase
        {

            ImageViewModel imageViewModel;
            double width;
            double height;

            double left;
            double top;

            int row;
            int column;

            long trackingID;
            bool isShowID;

            /// <summary>
            /// Raises change for the three pass-through properties, since their values come from
            /// the attached image.
            /// </summary>
            public ImageViewModel ImageViewModel
            {
                get { return imageViewModel; }
                set
                {
                    imageViewModel = value;
                    // ImageViewModelの値通知を流す
                    RaisePropertyChanged("BitmapSource");
                    RaisePropertyChanged("BackgroundBrush");
                    RaisePropertyChanged("IsSelected");
                }
            }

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
            public double Left
            {
                get { return left; }
                set
                {
                    left = value;
                    RaisePropertyChanged("Left");
                }
            }
            public double Top
            {
                get { return top; }
                set
                {
                    top = value;
                    RaisePropertyChanged("Top");
                }
            }
            public int Row
            {
                get { return row; }
                set { row = value; }
            }
            public int Column
            {
                get { return column; }
                set { column = value; }
            }

            public long TrackingID {
                get { return trackingID; }
                set { 
                    this.trackingID = value;
                    RaisePropertyChanged("TrackingID");
                }
            }

            public bool IsShowID {
                get { return isShowID; }
                set
                {
                    this.isShowID = value;
                    RaisePropertyChanged("IsShowID");
                }
            }

            /// <summary>
            /// Reads and writes the attached image's flag; with no image it reads false and ignores
            /// writes.
            /// </summary>
            public bool IsSelected
            {
                get
                {
                    if (this.ImageViewModel == null)
                    {
                        return false;
                    }
                    else
                    {
                        return ImageViewModel.IsSelected;
                    }
                }
                set
                {
                    if (this.ImageViewModel != null)
                    {
                        ImageViewModel.IsSelected = value;
                        RaisePropertyChanged("IsSelected");
                    }
                }
            }

            /// <summary>
            /// Null when no image is attached; the view re-reads it when ImageViewModel is set.
            /// </summary>
            public BitmapSource BitmapSource
            {
                get
                {
                    if (this.ImageViewModel == null)
                    {
                        return null;

                    }
                    else
                    {
                        return ImageViewModel.BitmapSource;
                    }
                }
            }
            public System.Windows.Media.Brush BackgroundBrush
            {
                get
                {
                    if (this.ImageViewModel == null)
                    {
                        return null;

                    }
                    else
                    {
                        return ImageViewModel.BackgroundBrush;
                    }
                }
            }

        }

        /// <summary>
        /// A caption above a time column or beside a track row. Index is the column or row it
        /// labels, and the selection code matches it against ImageViewModel.Column or Row.
        /// </summary>
        public class CellInfoImgCaptionVM : ViewModelBase
        {
            double width;
            double height;

            double left;
            double top;

            int index;
            string text;
            bool isSelected;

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
            public double Left
            {
                get { return left; }
                set
                {
                    left = value;
                    RaisePropertyChanged("Left");
                }
            }
            public double Top
            {
                get { return top; }
                set
                {
                    top = value;
                    RaisePropertyChanged("Top");
                }
            }
            public int Index
            {
                get { return index; }
                set
                {
                    index = value;
                }
            }
            public string Text
            {
                get { return text; }
                set
                {
                    text = value;
                    RaisePropertyChanged("Text");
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
        }

        /// <summary>
        /// Supplies the tracks to show; every item must be an ObjectTrackingData, and Update must
        /// not run after Dispose has cleared it.
        /// </summary>
        public Func<List<IFeatureData>> GetTrackingObjectDatas { get; set; }
        /// <summary>
        /// Handed to the snapshot and movie exports to render the current view.
        /// </summary>
        public Func<System.Windows.Media.Imaging.BitmapSource> GetImage { get; set; }

        /// <summary>
        /// Clears the tracking delegate; Update fails after this.
        /// </summary>
        public void Dispose()
        {
            this.GetTrackingObjectDatas = null;
        }
        /// <summary>
        /// 自分側からタイムポイントを指定して更新します
        /// </summary>
        /// <param name="time"></param>
        public void Update(int time)
        {
            // IndexOf returns -1 for an unknown time point, giving TCounter 0, which shows no
            // column and leaves the movie tiles empty. For example, TimesList {1, 3, 5} and time 3
            // give index 1 and TCounter 2.
            var index = TimesList.IndexOf(time);
            TCounter = index + 1;
        }
    }
}
