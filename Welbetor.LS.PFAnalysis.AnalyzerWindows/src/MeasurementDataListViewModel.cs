/*
 * Base list of measurement folders for one view. It keeps DataList and TempDataList in step
 * through AddData, RemoveData and Clear. CurrentData and OpendData each point at one item and move
 * the IsCurrent or IsOpend flag when reassigned. CurrentData also raises ChangeCurrentData.
 * Initialize subscribes to the measurement viewer's ChangeSource so that OpendData follows the
 * folder actually opened there. Dispose removes that subscription and empties the lists, so
 * callers should pair Initialize with Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using static Welbetor.LS.PF.ControlLibrary.SoftwareKeyResource;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public abstract class MeasurementDataListViewModel : ViewModelBase, IDisposable
    {
        #region property
        public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;

        public SettingProvider SettingProvider => AppProvider.Current.SettingProvider;

        public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;

        public LogProvider Logger => AppProvider.Current.Logger;

        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        /// <summary>
        /// A public field, not a property: it gets no change notification. It is filled and emptied
        /// only alongside DataList by the collection methods below.
        /// </summary>
        public ObservableCollection<MeasurementDataListItemViewModel> TempDataList = new ObservableCollection<MeasurementDataListItemViewModel>();

        protected ObservableCollection<MeasurementDataListItemViewModel> dataList = new ObservableCollection<MeasurementDataListItemViewModel>();
        public ObservableCollection<MeasurementDataListItemViewModel> DataList
        {
            get
            {
                return dataList;
            }
            set
            {
                dataList = value;
                RaisePropertyChanged(nameof(DataList));
            }
        }

        protected MeasurementDataListItemViewModel currentData = null;
        public MeasurementDataListItemViewModel CurrentData
        {
            get
            {
                return currentData;
            }
            set
            {
                // The old item is cleared first, so only the newly assigned item keeps IsCurrent
                // set to true.
                if (currentData != null)
                {
                    currentData.IsCurrent = false;
                }
                currentData = value;
                RaisePropertyChanged(nameof(CurrentData));
                if (currentData != null)
                {
                    currentData.IsCurrent = true;
                }
                // ChangeCurrentData starts with an empty handler, so this call never hits a null
                // event, even with no subscribers.
                ChangeCurrentData(currentData);
            }
        }
        /// <summary>
        /// Raised with the new value, which may be null, every time CurrentData is assigned, even
        /// to the same item.
        /// </summary>
        public event Action<MeasurementDataListItemViewModel> ChangeCurrentData = item => { };

        protected MeasurementDataListItemViewModel opendData = null;
        public MeasurementDataListItemViewModel OpendData
        {
            get
            {
                return opendData;
            }
            set
            {
                // Same pattern as CurrentData: the old item loses IsOpend before the new one gains
                // it, keeping a single opened item.
                if (opendData != null)
                {
                    opendData.IsOpend = false;
                }
                opendData = value;
                RaisePropertyChanged(nameof(OpendData));
                if (opendData != null)
                {
                    opendData.IsOpend = true;
                }
            }
        }

        SelectionMode listViewSelectionMode = SelectionMode.Extended;
        public SelectionMode ListViewSelectionMode
        {
            get
            {
                return listViewSelectionMode;
            }
            set
            {
                listViewSelectionMode = value;
                RaisePropertyChanged(nameof(ListViewSelectionMode));
            }
        }
        /// <summary>
        /// When false, AddData does not mark a newly added item as opened.
        /// </summary>
        bool isCheckOpendData = true;


        public bool IsCheckOpendData
        {
            get
            {
                return isCheckOpendData;
            }
            set
            {
                isCheckOpendData = value;
                RaisePropertyChanged(nameof(IsCheckOpendData));
            }
        }

        RelayCommand openFolderCommand;
        public ICommand OpenFolderCommand
        {
            get
            {
                if (openFolderCommand == null)
                {
                    // The command can run only while an item is current. The action reads
                    // currentData when it runs, not when the command is created.
                    openFolderCommand = new RelayCommand(
                        () => WindowUtil.OpenExplorer(currentData.Path),
                        () => currentData != null
                        );
                }
                return openFolderCommand;
            }
        }
        #endregion

        public virtual void Initialize()
        {
            // Must run before list changes can track the viewer. Dispose removes this same
            // handler.
            WindowItemProvider.ViewMeasurement.ChangeSource += ViewMeasurement_ChangeSource;
        }

        #region collection method
        public virtual void AddData(MeasurementDataListItemViewModel item)
        {
            if (item != null)
            {
                DataList.Add(item);
                TempDataList.Add(item);
                // Marks the new item as opened when a measurement source is loaded and its
                // measurement folder equals this item's path.
                if (isCheckOpendData && WindowItemProvider.ViewMeasurement.Source != null
                    && item.Path == WindowItemProvider.ViewMeasurement.Folders.MeasurementFolder)
                {
                    OpendData = item;
                }
            }
        }

        public virtual void RemoveData(MeasurementDataListItemViewModel item)
        {
            if (item != null)
            {
                DataList.Remove(item);
                TempDataList.Remove(item);
                // Removing the opened item also resets OpendData, so no removed item keeps the
                // opened role.
                if (item.IsOpend)
                {
                    OpendData = null;
                }
            }
        }

        public virtual void Clear()
        {
            // OpendData is reset first so its IsOpend flag is cleared before the items leave the
            // lists.
            OpendData = null;
            DataList.Clear();
            TempDataList.Clear();
        }
        #endregion

        private void ViewMeasurement_ChangeSource(MeasurementDataProvider obj)
        {
            if (DataList == null)
            {
                return;
            }
            // A null source means nothing is open, so OpendData is cleared. Otherwise the item
            // whose path matches the measurement folder is chosen. SingleOrDefault throws if two
            // items have that same path, and returns null if none does.
            var item = (obj.Source == null) ? null :
                       DataList.SingleOrDefault(mdlItem => (mdlItem.Path == obj.Folders.MeasurementFolder));

            OpendData = item;
        }

        #region IDisposable
        public virtual void Dispose()
        {
            // Unsubscribes before clearing, so a late ChangeSource cannot set OpendData on the
            // emptied list.
            WindowItemProvider.ViewMeasurement.ChangeSource -= ViewMeasurement_ChangeSource;
            Clear();
        }
        #endregion
    }
}
