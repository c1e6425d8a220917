/*
 * Abstract base view model for a list of analysis items that tracks two marked items: the current
 * one and the one opened in the measurement view. The CurrentData and OpendData setters clear the
 * flag on the old item and set it on the new one, so at most one item carries each flag while it
 * is changed only through them. Initialize subscribes to the measurement's analysis-data change
 * event and Dispose unsubscribes, so the two must be called as a pair; Dispose also clears the
 * list. The provider properties read AppProvider.Current on every access.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public abstract class AnalysisListViewModel : ViewModelBase, IDisposable
    {
        #region プロパティ

        public AccountProvider AccountProvider
        {
            get
            {
                return AppProvider.Current.AccountProvider;
            }
        }

        public SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }

        public SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        public LogProvider Logger
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }

        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// Replacing the whole collection raises DataList. Adds and removes inside it are reported
        /// by ObservableCollection itself.
        /// </summary>
        protected ObservableCollection<AnalysisListItemViewModel> dataList = new ObservableCollection<AnalysisListItemViewModel>();
        public ObservableCollection<AnalysisListItemViewModel> DataList
        {
            get { return dataList; }
            set { dataList = value; RaisePropertyChanged("DataList"); }
        }

        protected AnalysisListItemViewModel currentData = null;
        public AnalysisListItemViewModel CurrentData
        {
            get { return currentData; }
            set
            {
                if (currentData != null) currentData.IsCurrent = false;
                currentData = value;
                RaisePropertyChanged("CurrentData");
                if (currentData != null) currentData.IsCurrent = true;
                // The event fires on every assignment, including null and reassigning the same
                // item. Reassigning the same item sets its IsCurrent to false and then back to
                // true.
                ChangeCurrentData(currentData);
            }
        }

        protected AnalysisListItemViewModel opendData = null;
        public AnalysisListItemViewModel OpendData
        {
            get { return opendData; }
            set
            {
                if (opendData != null) opendData.IsOpend = false;
                opendData = value;
                RaisePropertyChanged("OpendData");
                if (opendData != null) opendData.IsOpend = true;
            }
        }

        #endregion

        #region イベント

        /// <summary>
        /// It starts with an empty handler, so it can be raised with no subscribers without a null
        /// check.
        /// </summary>
        public event Action<AnalysisListItemViewModel> ChangeCurrentData = item => { };

        #endregion

        #region コマンド

        /// <summary>
        /// 画像フォルダを開く
        /// </summary>
        private RelayCommand openFolderCommand = null;
        public ICommand OpenFolderCommand
        {
            get
            {
                if (openFolderCommand == null)
                {
                    // CanExecute returns false while currentData is null, which keeps the execute
                    // action from reading the Path of a missing item.
                    openFolderCommand = new RelayCommand(
                        () =>
                        {
                            WindowUtil.OpenExplorer(currentData.Path);
                        },
                        () =>
                        {
                            return currentData != null;
                        }
                        );
                }
                return openFolderCommand;
            }
        }

        #endregion

        #region publicメソッド

        public virtual void Initialize()
        {
            // Must be paired with Dispose, which removes this same handler.
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData += AnalysisData_ChangeAnalysisData;
        }

        public virtual void AddData(AnalysisListItemViewModel item)
        {
            if (item != null)
            {
                DataList.Add(item);
                // An item whose path equals the folder open in the measurement view is marked as
                // opened when it is added.
                if (WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData && item.Path == WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder)
                {
                    OpendData = item;
                }
            }
        }

        public virtual void RemoveData(AnalysisListItemViewModel item)
        {
            if (item != null)
            {
                DataList.Remove(item);
                // Removing the opened item clears OpendData, so the property never keeps a row
                // that is no longer in the list.
                if (item.IsOpend) OpendData = null;
            }
        }

        public virtual void Clear()
        {
            OpendData = null;
            DataList.Clear();
        }

        #endregion

        #region イベントハンドラ

        private void AnalysisData_ChangeAnalysisData(AnalysisDataProvider obj)
        {
            if (DataList == null) return;
            // When no path matches, the result is null and OpendData is cleared. SingleOrDefault
            // throws if more than one item has that path.
            var newOpendData = DataList.SingleOrDefault(item => item.Path == obj.AnalysisFolder);
            OpendData = newOpendData;
        }

        #endregion

        #region IDisposable メンバー

        public virtual void Dispose()
        {
            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData -= AnalysisData_ChangeAnalysisData;
            // Clear also sets OpendData to null, which resets IsOpend on the opened item.
            Clear();
        }

        #endregion
    }
}
