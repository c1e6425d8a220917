/*
 * Models cell-sampling run folders and their report folders. CellSamples scans a base directory
 * for subfolders that directly hold a sampling XML file, and wraps each one in a CellSampleData
 * with its XML and XSLT files. It searches each folder's tree for report and manual-sampling
 * folders and stores their relative paths. CellSampleData turns those relative paths back into
 * full report folder paths, loads them with the sampling loader and shows only entries that have
 * converted data. An update for a report path is routed to every sample whose report folders
 * contain it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    #region Sample class
    /// <summary>
    /// 試料設置情報保持クラス
    /// 1解析に複数個
    /// </summary>
    public class CellSampleData : ProcessingData
    {
        public event System.Action<CellSampleData> UpdateReportFolder = (cellSample) => { };
        /// <summary>
        /// Passing false sends the notification without forcing the next read of ReportImages to
        /// reload.
        /// </summary>
        public void OnUpdateReportFolder(bool isLoading = true)
        {
            this.DoLoadingReportFolder = isLoading;
            this.UpdateReportFolder?.Invoke(this);
        }

        public FileInfo XmlFile { get; set; }
        public FileInfo XsltFile { get; set; }

        /// <summary>
        /// Holds paths relative to Directory, filled by CellSamples during the folder scan; an
        /// empty list means no report folders and nothing is loaded.
        /// </summary>
        public List<string> ReportDirectoryNames { get; set; } = new List<string>();
        /// <summary>
        /// リストボックスで選択したレポートの比較用パス
        /// </summary>
        /// <returns></returns>
        public override List<string> ReportFolders
        {
            get
            {
                var listReportFolder = new List<string>();
                foreach (var reportDirectoryName in this.ReportDirectoryNames)
                {
                    // Any trailing separator is trimmed, so these paths compare equal to the
                    // trimmed path in CellSamples.UpdateReportFolder. For example, Directory
                    // C:\S\A with name Report\ gives C:\S\A\Report.
                    listReportFolder.Add(Path.Combine(this.Directory.FullName, reportDirectoryName).TrimEnd(Path.DirectorySeparatorChar));
                }
                return listReportFolder;
            }
        }

        #region Filter用プロパティ
        /// <summary>
        /// フィルターを適用した試料設置データ
        /// </summary>
        public override System.Collections.ObjectModel.ObservableCollection<ReportImgInfo> FilterdReportImage
        {
            get
            {
                // Rebuilt on every read, and the read of ReportImages also reloads when flagged;
                // the list keeps only items that pass HasSourceData, capped at MaxFilterCount.
                UpdateFilterList(this.ReportImages, ref this.filterdReportImage, this.HasSourceData, this.MaxFilterCount);
                return this.filterdReportImage;
            }
        }
        #endregion Filter用プロパティ
        public override void LoadReportImages(string reportFolder, int maxItemCount, ProcessingData parent)
        {
            ReportLoader.LoadSamplingReportData(reportFolder, maxItemCount, parent, ref this.reportImages);
        }
        protected override bool LoadReportImages(string reportFolder, ProcessingData parent, ref System.Collections.ObjectModel.ObservableCollection<ReportImgInfo> reportImages)
        {
            return ReportLoader.LoadSamplingReportData(reportFolder, parent, ref reportImages);
        }
        /// <summary>
        /// 変換データが有るものだけ
        /// </summary>
        private bool HasSourceData(ReportImgInfo item)
        {
            // Items that are not ReportImgInfoWithSource always pass; items that are pass only
            // when HasConvertedData is true.
            var hasSource = true;
            if (item is ReportImgInfoWithSource)
            {
                hasSource = (item as ReportImgInfoWithSource).HasConvertedData;
            }
            return hasSource;
        }

    }

    /// <summary>
    /// 試料設置実行結果保持クラスのコレクション
    /// </summary>
    public class CellSamples : SubDataInfo<CellSampleData>, ISubDataCheckable
    {
        /// <summary>
        /// Name fragment used both in the XML search pattern and as the exact XSLT file name.
        /// </summary>
        private const string Cell_Sampling_Info = "CellSamplingInfo";

        public const string Report_Directory_Name = "Report";

        /// <summary>
        /// フォルダを確認しインスタンス化して保持する
        /// </summary>
        public void CheckFolder()
        {
            this.CheckCellSamplesFolder();
        }

        /// <summary>
        /// 「試料検査設置の範囲スキャンしたフォルダから選択」用のフォルダをチェック
        /// </summary>
        public void CheckCellSamplesFolder()
        {
            this.Clear();
            if (this.Directory == null)
            {
                return;
            }

            var sampleDirInfo = new DirectoryInfo(this.Directory);
            if (!sampleDirInfo.Exists)
            {
                return;
            }

            // A subfolder qualifies when its top level holds an .xml file whose name contains the
            // fragment; results are taken in descending name order.
            foreach (var sampleDir in sampleDirInfo.EnumerateDirectories().AsParallel().Where(di => di.EnumerateFiles("*" + Cell_Sampling_Info + "*.xml", System.IO.SearchOption.TopDirectoryOnly).Any()).OrderByDescending(di => di.Name))
            {
                try
                {
                    // When several XML files match, the last one in enumeration order is used; the
                    // XSLT file must match the exact name, and it is null when absent.
                    var sampleData = new CellSampleData()
                    {
                        Directory = sampleDir,
                        XmlFile = sampleDir.EnumerateFiles("*" + Cell_Sampling_Info + "*.xml", System.IO.SearchOption.TopDirectoryOnly).LastOrDefault(),
                        XsltFile = sampleDir.EnumerateFiles(Cell_Sampling_Info + ".xslt").FirstOrDefault()
                    };
                    List<String> listReportDirectoryName = new List<string>();
                    // The sample folder is both the base for relative paths and the first folder
                    // searched.
                    GetSamplingReportFolder(sampleDir, sampleDir, ref listReportDirectoryName);
                    sampleData.ReportDirectoryNames.AddRange(listReportDirectoryName);
                    Add(sampleData);
                }
                catch (UnauthorizedAccessException ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, ex.Message, Resources.MSG_CellSamples_AccessError, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, ex.Message, Resources.MSG_CellSamples_ReadError, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// 
        /// レポートフォルダ更新メッセージを受けて該当データにスレッド通知
        /// </summary>
        /// <param name="reportPath"></param>
        public void UpdateReportFolder(string reportPath)
        {
            // Trimmed the same way as ReportFolders, so a path given with or without a trailing
            // separator matches.
            string convReportPath = reportPath.TrimEnd(Path.DirectorySeparatorChar);
            // Every sample that lists the path is notified with reload enabled, not just the first
            // one.
            var targetData = this.Where((item) => item.ReportFolders.Contains(convReportPath));
            if (targetData != null)
            {
                foreach (var item in targetData)
                {
                    item.OnUpdateReportFolder(true);
                }
            }
        }
        /// <summary>
        /// Adds the path of each report or manual-sampling subfolder relative to baseFolder. For
        /// example, for base A holding X\Report1, the relative path of X\Report1 is added.
        /// </summary>
        private void GetSamplingReportFolder(DirectoryInfo baseFolder, DirectoryInfo checkFolder, ref List<String> list)
        {
            Boolean hasReportFolder = false;
            foreach (var checkSubFolder in checkFolder.GetDirectories())
            {
                if (ReportLoader.IsReportFolder(checkSubFolder.Name) || ReportLoader.IsManualSamplingFolder(checkSubFolder.Name))
                {
                    list.Add(FileUtil.GetRelativeDirectoryPath(baseFolder.FullName, checkSubFolder.FullName,true));
                    hasReportFolder = true;
                }
            }

            // The search goes deeper only at a level where no subfolder matched; once one
            // subfolder matches, its siblings and their contents are not searched.
            if(!hasReportFolder)
            {
                foreach (var checkSubFolder in checkFolder.GetDirectories())
                {

                    GetSamplingReportFolder(baseFolder, checkSubFolder, ref list);
                }
            }
        }
    }
    #endregion Sample

}
