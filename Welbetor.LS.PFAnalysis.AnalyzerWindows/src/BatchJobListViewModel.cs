/*
 * BatchJobListViewModel is an observable list of BatchJobViewModel rows that also carries a
 * selected row (CurrentData) and a visibility flag for its folder command. Its two lazily built
 * commands pass CurrentData's measurement or analysis path to WindowUtil.OpenExplorer, and each is
 * enabled only while CurrentData is set and its path exists as a directory. Property notices for
 * the added properties go through a thread-aware OnPropertyChanged.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// bacth解析system解析系列表，処理済み系列表中のアイテム数據遍歴した場合、コントローラ生成
    /// </summary>
    public class BatchJobListViewModel : ObservableCollection<BatchJobViewModel>
    {
        #region--property--
        /// <summary>
        /// 当前数据属性
        /// </summary>
        public BatchJobViewModel CurrentData
        {
            get
            {
                return currentData;
            }
            set
            {
                currentData = value;
                // The notice goes through the string overload below, so a set from a background
                // thread is raised later on the dispatcher.
                OnPropertyChanged("CurrentData");
            }
        }

        /// <summary>
        /// measurement data、解析データ是否可視
        /// </summary>
        public Visibility VisibleOpenAnalysisFolderCommand
        {
            get
            {
                return visibleOpenAnalysisFolderCommand;
            }
            set
            {
                visibleOpenAnalysisFolderCommand = value;
                OnPropertyChanged("VisibleOpenAnalysisFolderCommand");
            }
        }

        /// <summary>
        /// 計測データフォルダを開くコマンドを取得
        /// </summary>
        public ICommand OpenMeasurementFolderCommand
        {
            get
            {
                return this.openMeasurementFolderCommand
                    ?? (this.openMeasurementFolderCommand = new RelayCommand(() =>
                    {
                        // CanExecute checks that the folder exists, but it may have been removed
                        // by the time this runs.
                        WindowUtil.OpenExplorer(currentData.MeasurementPath);
                    }, () =>
                    {
                        if (currentData == null)
                        {
                            return false;
                        }

                        // Directory.Exists is run on every enablement query, so it touches the
                        // file system each time.
                        return currentData.MeasurementPath != null && Directory.Exists(currentData.MeasurementPath);
                    }));
            }
        }

        /// <summary>
        /// 解析データフォルダを開くコマンドを取得
        /// </summary>
        public ICommand OpenAnalysisFolderCommand
        {
            get
            {
                return this.openAnalysisFolderCommand
                    ?? (this.openAnalysisFolderCommand = new RelayCommand(() =>
                    {
                        // Execution reads currentData again, which may differ from the row checked
                        // when enablement was last queried.
                        WindowUtil.OpenExplorer(currentData.AnalysisPath);
                    }, () =>
                    {
                        if (currentData == null)
                        {
                            return false;
                        }

                        // The path is read once so the null check and Directory.Exists test the
                        // same value.
                        string analysisPath = currentData.AnalysisPath;
                        return analysisPath != null && Directory.Exists(analysisPath);
                    }));
            }
        }
        #endregion

        #region--method--
        /// <summary>
        /// This string overload does not override the base
        /// OnPropertyChanged(PropertyChangedEventArgs), so Count and indexer notices from Add or
        /// Clear do not pass through this thread check.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Notices raised from a background thread are queued to the dispatcher without
            // waiting; foreground threads, including non-UI foreground threads, raise them
            // directly.
            if (Application.Current != null && System.Threading.Thread.CurrentThread.IsBackground)
            {
                Action action = () => base.OnPropertyChanged(new PropertyChangedEventArgs(name));
                // BeginInvoke returns at once, so listeners may see the notice after the setter
                // has returned.
                Application.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                base.OnPropertyChanged(new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region--variable--
        /// <summary>
        /// Being protected, this field can be set by a derived class without raising CurrentData's
        /// notice; both commands read it directly.
        /// </summary>
        protected BatchJobViewModel currentData;

        /// <summary>
        /// Until set, this holds the enum default, Visibility.Visible.
        /// </summary>
        private Visibility visibleOpenAnalysisFolderCommand;

        /// <summary>
        /// Built on the first read of its property and reused afterwards.
        /// </summary>
        private RelayCommand openMeasurementFolderCommand;

        private RelayCommand openAnalysisFolderCommand;
        #endregion
    }
}
