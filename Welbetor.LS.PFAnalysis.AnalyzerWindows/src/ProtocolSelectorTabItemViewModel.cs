/*
 * Lists the protocol files found in a set of folders as one tab of selectable items. LoadFiles
 * walks DirectoryList, loads each ".ptl" file, and adds an item view model to TemplateList on the
 * UI thread through the dispatcher. Each item then starts loading its own preview image.
 * StopLoading and Dispose set flags that the loops check between folders and between files.
 * SelectedProtocol tracks the single current item and raises the SelectedItem event.
 * UpdateSelectedItemList gathers the items marked as selected, for multiple selection.
 */
using System.Linq;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Welbetor.LS.PFAnalysis.Provider;
    using Welbetor.LS.PF.ControlLibrary;

    /// <summary>
    /// ディレクトリごとに分けたViewModel
    /// </summary>
    public class ProtocolSelectorTabItemViewModel : ViewModelBase, System.IDisposable
    {
        /// <summary>
        /// Besides the display mode, this also sets the order in which GetFiles returns files.
        /// </summary>
        public enum ViewModeType
        {
            Image,
            List,
        }

        /// <summary>
        /// Starts with an empty handler, so the setter can raise it without a null check.
        /// </summary>
        public event Action SelectedItem = () => { };

        public LogProvider Logger => AppProvider.Current.Logger;
        
        /// <summary>
        /// 処理中Flag
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// DisposeFlag
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// 停止Flag
        /// </summary>
        private bool isStop;
        /// <summary>
        /// view modeの設定
        /// </summary>
        private ViewModeType viewMode;
        /// <summary>
        /// phrotocol 保存先のフォルダリスト
        /// Item1: フォルダのパス
        /// Item2: Lockフォルダならtrue。
        /// </summary>
        private List<Tuple<string, bool>> directoryList;

        private string header = "";
        /// <summary>
        /// Filled only on the UI thread through queued dispatcher actions, and set to null by
        /// Dispose.
        /// </summary>
        private ObservableCollection<ProtocolSelectorItemViewModel> templateList = new ObservableCollection<ProtocolSelectorItemViewModel>();
        /// <summary>
        /// Protocolの選択リスト
        /// </summary>
        private List<ProtocolSelectorItemViewModel> selectedProtocolList = new List<ProtocolSelectorItemViewModel>();
        /// <summary>
        /// 現在選択中のprotocol
        /// </summary>
        private ProtocolSelectorItemViewModel selectedProtocol;
        #region public property
        /// <summary>
        /// view modeの設定
        /// Image: 画像モード
        /// List: リストモード
        /// </summary>
        public ViewModeType ViewMode
        {
            get { return this.viewMode; }
            set
            {
                this.viewMode = value;
                base.RaisePropertyChanged("ViewMode");
            }
        }

        /// <summary>
        /// phrotocol 保存先のフォルダリスト
        /// Item1: フォルダのパス
        /// Item2: Lockフォルダならtrue。
        /// </summary>
        public List<Tuple<string, bool>> DirectoryList
        {
            get { return directoryList; }
            set
            {
                this.directoryList = value;
                base.RaisePropertyChanged("DirectoryList");
            }
        }

        /// <summary>
        /// ヘッダー
        /// </summary>
        public string Header
        {
            get { return this.header; }
            set
            {
                this.header = value;
                base.RaisePropertyChanged("Header");
            }
        }

        /// <summary>
        /// テンプレートのリスト
        /// </summary>
        public ObservableCollection<ProtocolSelectorItemViewModel> TemplateList
        {
            get { return templateList; }
            set
            {
                this.templateList = value;
                base.RaisePropertyChanged("TemplateList");
            }
        }

        /// <summary>
        /// 選択中のprotocol
        /// リストから選択された時点で発生するよ
        /// </summary>
        public ProtocolSelectorItemViewModel SelectedProtocol
        {
            get { return this.selectedProtocol; }
            set
            {
                // Clears IsCurrent on the previous item before marking the new one, so at most one
                // item is current.
                if (this.selectedProtocol != null)
                {
                    this.selectedProtocol.IsCurrent = false;
                }
                this.selectedProtocol = value;
                if (this.selectedProtocol != null)
                {
                    this.selectedProtocol.IsCurrent = true;
                }
                base.RaisePropertyChanged("SelectedProtocol");
                base.RaisePropertyChanged("IsSelectedItem");
                // Raised on every assignment, including null and reselecting the same item.
                this.SelectedItem();
            }
        }

        /// <summary>
        /// 選択中のリスト
        /// </summary>
        public List<ProtocolSelectorItemViewModel> SelectedProtocolList
        {
            get { return this.selectedProtocolList; }
        }

        public bool IsSelectedItem { get { return this.selectedProtocol != null; } }
        #endregion

        /// <summary>
        /// load files
        /// </summary>
        public void LoadFiles()
        {
            // Each pass checks the flags: disposal or a stop request ends the scan before the next
            // folder.
            foreach (var folderInfo in this.DirectoryList)
            {
                if (isDisposed) break;
                if (isStop) return;
                this.LoadFiles(folderInfo.Item1, folderInfo.Item2);
            }
        }

        /// <summary>
        /// loading directory files
        /// </summary>
        /// <param name="folder"></param>
        private void LoadFiles(string folder, bool isLockFolder)
        {
            // A folder that does not exist is skipped without an error.
            if (Directory.Exists(folder) == false) return;
            // Clears the stop flag before scanning this folder; the outer loop has already checked
            // it, so a stop made before the folder began was honoured there.
            this.isStop = false;
            var dirInfo = new DirectoryInfo(folder);
            var files = (this.GetFiles(dirInfo));

            foreach (var file in files)
            {
                if (isDisposed) break;
                if (isStop) return;
                //protocol読み込み
                var protocol = ProtocolProvider.Load(file.FullName, true);
                // Skips files that fail to load or have no imaging analysis part.
                if (protocol != null && protocol.ImagingAnalysisProtocol != null)
                {
                    // Created on the loading thread; the item's own notifications are sent to the
                    // dispatcher when raised from a background thread.
                    var item = new ProtocolSelectorItemViewModel()
                    {
                        ProtocolFilePath = file.FullName,
                        Protocol = protocol,
                        IsLocked = isLockFolder,
                    };
                    Action actAdd = () =>
                    {
                        // Dispose may have set the list to null before this queued action runs, so
                        // the item is only added while the list still exists.
                        if (this.TemplateList != null)
                        {
                            this.TemplateList.Add(item);
                        }
                        // Queues the preview image load on the thread pool, so reading the file
                        // does not block the UI thread.
                        item.ReadImage();
                    };

                    // Queued without waiting, so loading goes on while items appear in the order
                    // they were queued.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(actAdd, null);
                }
            }            
        }

        private IEnumerable<FileInfo> GetFiles(DirectoryInfo dirInfo )
        {
            if (this.viewMode == ViewModeType.List)
            {
                // List mode shows the most recently written files first.
                return dirInfo.GetFiles("*.ptl")
                              .OrderByDescending(file => file.LastWriteTime);
            }
            else
            {
                // Image mode orders files by name.
                return dirInfo.GetFiles("*.ptl")
                              .OrderBy(file => file.Name);
            }
        }

        /// <summary>
        /// 現在の選択状態を、リストに反映
        /// </summary>
        public void UpdateSelectedItemList()
        {
            // Cleared first, so items that are no longer selected are dropped; if the list is
            // null, it stays empty and no notification is raised.
            this.selectedProtocolList.Clear();
            if (this.templateList == null) return;
            
            foreach (var item in this.templateList)
            {
                if (item.IsSelected)
                {
                    this.selectedProtocolList.Add(item);
                }
            }
            base.RaisePropertyChanged("SelectedProtocolList");
        }

        public void StopLoading()
        {
            // Checked before each folder and each file, so loading stops at the next file
            // boundary, not partway through loading a file.
            this.isStop = true;
        }

        public void Dispose()
        {
            // Set before the items are disposed, so a load still running stops at its next check.
            this.isStop = true;

            if (this.isBusy)
            {
                // Polls every 50 ms until isBusy is false.
                while (this.isBusy)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }

            foreach (var template in this.TemplateList)
            {
                // Releases each item's bitmap and image stream.
                template.Dispose();
            }
            this.TemplateList = null;
            this.isDisposed = true;
        }
    }
}
