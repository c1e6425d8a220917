/*
 * Holds the per-run processing results and the folder scans that build them. ProcessingData lazily
 * loads report image entries from one or more report folders into a shared collection, and derives
 * a capped filtered view from it. A raised DoLoadingReportFolder flag makes the next read reload
 * the data. Analyses scans a base directory for run folders and wraps each in an AnalysisData; a
 * report-folder update is routed to the matching entry, which raises the flag and fires its event.
 * RegionDataBase builds one region-file path per detection setting for an image position and loads
 * the files that exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    #region Analysis
    /// <summary>
    /// 解析結果の実データ
    /// </summary>
    /// <summary>
    /// 1回の実行結果の管理クラス
    /// </summary>
    public class AnalysisData : ProcessingData
    {
        /// <summary>
        /// The no-op default handler means the event starts with a subscriber, so raising it with
        /// no external handlers does nothing instead of failing.
        /// </summary>
        public event Action<AnalysisData> UpdateReportFolder = (analysis) => { };
        /// <summary>
        /// Raises the reload flag before notifying, so a handler that reads ReportImages or
        /// FilterdReportImage gets freshly loaded data.
        /// </summary>
        public void OnUpdateReportFolder()
        {
            this.DoLoadingReportFolder = true;
            this.UpdateReportFolder?.Invoke(this);
        }

    }
    #endregion Analysis

    /// <summary>
    /// 結果リストの保持オーナークラス
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SubDataInfo<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        /// <summary>
        /// 管理データの基準フォルダ
        /// </summary>
        public string Directory { get; set; }
    }

    #region processingBase
    /// <summary>
    /// Base class for a result folder whose report images are loaded on demand; subclasses change
    /// which folders are read, how they are loaded and how the filtered view is built.
    /// </summary>
    public class ProcessingData
    {
        /// <summary>
        /// レポートフォルダを再読み込みする必要があるかどうか
        /// </summary>
        public bool DoLoadingReportFolder { get; set; } = true;


        /// <summary>
        /// Default cap on the filtered image list, used to initialise MaxFilterCount.
        /// </summary>
        public const int filter_item_count = 6;
        /// <summary>
        /// 自身のフォルダ
        /// </summary>
        public DirectoryInfo Directory { get; set; }

        /// <summary>
        /// このデータに表示する画像情報
        /// </summary>
        protected System.Collections.ObjectModel.ObservableCollection<ReportImgInfo> reportImages = new System.Collections.ObjectModel.ObservableCollection<ReportImgInfo>();

        /// <summary>
        /// リストボックスで選択したレポートの比較用パス
        /// </summary>
        /// <returns></returns>
        public virtual List<string> ReportFolders
        {
            get
            {
                // Exactly one path, Directory joined with the report directory name;
                // Analyses.UpdateReportFolder relies on this single entry, and Directory must be
                // set before this is read.
                return new List<string>() { System.IO.Path.Combine(this.Directory.FullName, ReportMaker.REPORT_DIRECTORY_NAME) };
            }
        }

        /// <summary>
        /// このフォルダが持つ画像情報
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ReportImgInfo> ReportImages
        {
            get
            {
                // Starts true, so the first read loads; after that the stored collection is
                // returned until the flag is raised again.
                if (this.DoLoadingReportFolder)
                {
                    // Cleared before loading, so re-reading ReportImages or FilterdReportImage
                    // during the load does not start a second load.
                    this.DoLoadingReportFolder = false;
                    Dictionary<string, System.Collections.ObjectModel.ObservableCollection<ReportImgInfo>> temp = new Dictionary<string, System.Collections.ObjectModel.ObservableCollection<ReportImgInfo>>();
                    // Each folder is loaded into its own temporary collection through the virtual
                    // overload, so subclasses choose the loader.
                    foreach (var folder in this.ReportFolders)
                    {
                        var reportImages = new System.Collections.ObjectModel.ObservableCollection<ReportImgInfo>();
                        var isLoad = LoadReportImages(folder, this, ref reportImages);
                        // A folder is kept only when its load reports success, and a folder path
                        // listed twice contributes its images only once.
                        if (isLoad && !temp.ContainsKey(folder))
                        {
                            temp.Add(folder, reportImages);
                        }
                    }
                    // The existing collection is cleared and refilled rather than replaced, so
                    // anything bound to it keeps the same instance and sees the change
                    // notifications.
                    this.reportImages.Clear();
                    foreach (var reportInfo in temp)
                    {
                        foreach (var item in reportInfo.Value)
                        {
                            this.reportImages.Add(item);
                        }
                    }
                    temp.Clear();
                    // Rebuilds the filtered view from the new data with no condition, keeping at
                    // most maxFilterCount items in source order.
                    UpdateFilterList(this.reportImages, ref this.filterdReportImage, this.maxFilterCount);
                }
                return this.reportImages;
            }
            set { this.reportImages = value; }
        }
        private int maxFilterCount = filter_item_count;
        public int MaxFilterCount
        {
            get { return this.maxFilterCount; }
            set { this.maxFilterCount = value; }
        }

        /// <summary>
        /// 内部で扱うフィルター適用済みの画像情報
        /// </summary>
        protected System.Collections.ObjectModel.ObservableCollection<ReportImgInfo> filterdReportImage = new System.Collections.ObjectModel.ObservableCollection<ReportImgInfo>();
        /// <summary>
        /// フィルター問わない全数
        /// </summary>
        public virtual System.Collections.ObjectModel.ObservableCollection<ReportImgInfo> FilterdReportImage
        {
            get
            {
                if (this.DoLoadingReportFolder)
                {
                    // The value is read only for its side effect: reading ReportImages reloads the
                    // data and refreshes filterdReportImage.
                    var list = this.ReportImages;
                }
                return this.filterdReportImage;
            }
        }

        #region report image common
        /// <summary>
        /// 結果リストウィンドウで表示しているレポートイメージ情報を取得
        /// </summary>
        /// <param name="reportFolder"></param>
        /// <param name="maxItemCount"></param>
        public virtual void LoadReportImages(string reportFolder, int maxItemCount, ProcessingData parent)
        {
            // Loads straight into the stored collection with an item limit and does not touch the
            // reload flag.
            ReportLoader.LoadReportImages(reportFolder, maxItemCount, parent, ref this.reportImages);
        }
        protected virtual bool LoadReportImages(string reportFolder, ProcessingData parent, ref System.Collections.ObjectModel.ObservableCollection<ReportImgInfo> reportImages)
        {
            return ReportLoader.LoadReportImages(reportFolder, parent, ref reportImages);
        }

        /// <summary>
        /// 最大保持数(maxCount)までにフィルタ
        /// </summary>
        /// <param name="source"></param>
        /// <param name="filterdList">結果とするリスト</param>
        /// <param name="maxCount">最大保持数</param>
        public static void UpdateFilterList(IEnumerable<ReportImgInfo> source, ref System.Collections.ObjectModel.ObservableCollection<ReportImgInfo> filterdList, int maxCount)
        {
            // Passes a condition that accepts every item, so only the count cap applies.
            UpdateFilterList(source, ref filterdList, (item) => { return true; }, maxCount);
        }
        /// <summary>
        /// フィルタリング
        /// </summary>
        /// <param name="source">フィルタ対象</param>
        /// <param name="filterdList">格納対象</param>
        /// <param name="conditionFunc">条件</param>
        public static void UpdateFilterList(IEnumerable<ReportImgInfo> source, ref System.Collections.ObjectModel.ObservableCollection<ReportImgInfo> filterdList, Func<ReportImgInfo, bool> conditionFunc, int maxCount)
        {
            // Cleared first, so a null source leaves the list empty rather than holding stale
            // items.
            filterdList.Clear();

            if (source == null)
            {
                return;
            }
            foreach (var item in source)
            {
                if (conditionFunc(item))
                {
                    filterdList.Add(item);
                }
                // Stops once the cap is reached. For example, with ten items that all match and
                // maxCount 6, the list holds the first six in source order; items that fail the
                // condition are skipped and do not count toward the cap.
                if (filterdList.Count >= maxCount)
                {
                    return;
                }
            }
        }
        #endregion
    }
    #endregion processingBase

    #region Data checker
    /// <summary>
    /// 解析結果の配置状態を確認、更新する
    /// </summary>
    public class Analyses : SubDataInfo<AnalysisData>, ISubDataCheckable
    {
        /// <summary>
        /// 解析結果のフォルダを取得、解析内容を記録して返す
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static Analyses GetAnalyses(DirectoryInfo dir)
        {
            // Directory is recorded even when the folder is missing, so a later CheckFolder can
            // fill the collection once the folder exists.
            Analyses analyses = new Analyses();
            analyses.Directory = dir.FullName;
            if (!dir.Exists)
            {
                return analyses;
            }

            analyses.CheckAnalysisFolder();

            return analyses;
        }

        /// <summary>
        /// 解析情報コレクションを更新
        /// </summary>
        public void CheckFolder()
        {
            this.CheckAnalysisFolder();
        }

        /// <summary>
        /// 解析結果のチェックと追加
        /// 解析結果ファイルを持つフォルダを新しい順に登録する
        /// </summary>
        public void CheckAnalysisFolder()
        {
            // Rebuilds the collection from scratch on each call, so entries for removed folders
            // disappear.
            this.Clear();
            if (this.Directory == null)
            {
                return;
            }

            var directoryInfo = new DirectoryInfo(this.Directory);
            if (!directoryInfo.Exists)
            {
                return;
            }

            //「解析プレビュー」フォルダを除外
            var targetFile = AppModel.CurrentInstance.EquipmentProvider.MachineType.IsCQV() ? "AnalysisResultBegin.arf" : "AnalysisResult.xml";
            // A subfolder qualifies when its name does not start with PreviewAnalysis and it
            // directly contains the marker file chosen for the machine type; matches are added in
            // descending name order. Creating an AnalysisData does no disk reads, because report
            // images load lazily.
            foreach (var analysisDir in directoryInfo.EnumerateDirectories().AsParallel().Where(di => !di.Name.StartsWith("PreviewAnalysis") && File.Exists(Path.Combine(di.FullName, targetFile))).OrderByDescending(di => di.Name))
            {
                try
                {
                    AnalysisData analysisData = new AnalysisData()
                    {
                        Directory = analysisDir,
                    };
                    this.Add(analysisData);
                }
                catch (UnauthorizedAccessException ex)
                {
                    // An error while adding one folder shows a message and moves on to the next
                    // folder, so one bad folder does not stop the scan.
                    MessageBox.Show(Application.Current.MainWindow, ex.Message, Resources.MSG_Analyses_AccessError, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, ex.Message, Resources.MSG_Analyses_ReadError, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// レポートフォルダ更新を該当データに通知
        /// </summary>
        /// <param name="reportPath"></param>
        public void UpdateReportFolder(string reportPath)
        {
            // Each item's ReportFolders has exactly one path, so Single holds; if two entries
            // share the same report path, SingleOrDefault throws. When no entry matches, nothing
            // is notified.
            AnalysisData targetData = this.Where((item) => item.ReportFolders.Single() == reportPath).SingleOrDefault();
            if (targetData != null)
            {
                targetData.OnUpdateReportFolder();
            }
        }
    }

    /// <summary>
    /// Cell情報の取り扱いクラス
    /// </summary>
    public class RegionDataBase
    {
        #region privates
        /// <summary>
        /// Supplies the file path for a well, field, time point and setting name; set once by the
        /// constructor.
        /// </summary>
        private RegionPathCreator regionPathCreator { get; set; }
        #endregion privates

        #region public methods
        public RegionDataBase(RegionPathCreator rPathCreator)
        {
            this.regionPathCreator = rPathCreator;
        }

        /// <summary>
        /// Returns one loaded region set for each detection setting whose file exists; missing
        /// files are skipped, so the result may be shorter than the settings list.
        /// </summary>
        public List<YRegions> GetYRegions(ImageCursor imageCursor, List<ObjectDetectSetting> objectDetectSetting)
        {
            List<YRegions> yRegions = new List<YRegions>();

            //region files path
            List<string> paths = GetYRegionsPaths(imageCursor, objectDetectSetting);

            if (paths.Count > 0)
            {
                var lockObj = new Object();
                // Files load in parallel, so the result order follows completion order, not the
                // order of the settings.
                System.Threading.Tasks.Parallel.For(0, paths.Count, (i) => {
                    string path = paths[i];
                    if (File.Exists(path))
                    {
                        YRegions info = YRegions.Load(path);
                        // List<T>.Add is not thread-safe, so concurrent adds from the parallel
                        // loop are serialised by the lock.
                        lock (lockObj)
                        {
                            yRegions.Add(info);
                        }
                    }
                });
            }

            return yRegions;
        }
        private List<string> GetYRegionsPaths(ImageCursor imageCursor, List<ObjectDetectSetting> objectDetectSetting)
        {
            List<string> r = new List<string>();
            // All three indices are required to build a path; if any one is missing, the result is
            // an empty list and nothing is loaded.
            if (!imageCursor.WellNumber.HasValue ||
                 !imageCursor.FieldIndex.HasValue ||
                 !imageCursor.TimePointIndex.HasValue)
            {
                return r;
            }

            foreach (var d in objectDetectSetting)
            {
                var subPath = this.regionPathCreator.CreateFilePath
                    (imageCursor.WellNumber.Value,
                     imageCursor.FieldIndex.Value,
                     imageCursor.TimePointIndex.Value,
                     d.Name);
                r.Add(subPath);
            }

            return r;
        }
        #endregion public methods
    }
    #endregion Data checker
}
