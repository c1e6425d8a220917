/*
 * Aggregates the four range-navigator panels of the analysis range window (wells, fields,
 * timepoints and Z) and keeps the shared preview range setting in step with them. Initialize must
 * run once the edit protocol has a source. It loads the well child from the protocol's analysis
 * wells. It gives each of the field, time and Z children a delegate for its default selected
 * value, then initializes that child against the same protocol. Later setting changes from those
 * three children, and well updates from other controls, all clear PreviewAnalysisRangeSetting on
 * the window item provider. Dispose removes the three event subscriptions and disposes the well
 * child.
 */
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisRangeNavigatorViewModel : ViewModelBase, System.IDisposable
    {

        #region プロパティ
        RangeWellsViewModel rangeWellsViewModel = new RangeWellsViewModel();
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }

        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
        /// <summary>
        /// Reads and writes pass through to WindowItemProvider. With no provider, the getter yields
        /// null and the setter does nothing. Assigning null here is how this class discards a
        /// preview setting that a range change has made stale.
        /// </summary>
        public AnalysisRangeSetting PreviewAnalysisRangeSetting { get { return WindowItemProvider != null ? WindowItemProvider.PreviewAnalysisRangeSetting : null; } set { if (WindowItemProvider != null) WindowItemProvider.PreviewAnalysisRangeSetting = value; } }

        #region コマンド

        /// <summary>
        /// Well(s)グループ設定
        /// </summary>
        public ICommand RangeWellsCommand
        {
            // The four command properties return the shared commands from the window item's
            // ViewCommands. Unlike PreviewAnalysisRangeSetting, they do not guard against a null
            // window item.
            get { return AppProvider.Current.WindowItem.ViewCommands.RangeWellsCommand; }
        }

        /// <summary>
        /// タイムラプス設定
        /// </summary>
        public ICommand RangeTimeCommand
        {
            get { return AppProvider.Current.WindowItem.ViewCommands.RangeTimeCommand; }
        }

        /// <summary>
        /// Fieldグループ設定
        /// </summary>
        public ICommand RangeFieldsCommand
        {
            get { return AppProvider.Current.WindowItem.ViewCommands.RangeFieldsCommand; }
        }

        /// <summary>
        /// Zセクション設定
        /// </summary>
        public ICommand RangeZCommand
        {
            get { return AppProvider.Current.WindowItem.ViewCommands.RangeZCommand; }
        }
        #endregion

        /// <summary>
        /// Wellグループ表示
        /// </summary>
        public RangeWellsViewModel RangeWellsViewModel
        {
            get { return rangeWellsViewModel; }
            set
            {
                rangeWellsViewModel = value;
                this.RaisePropertyChanged("RangeWellsViewModel");

            }
        }

        FieldRangeNavigatorViewModel fieldsViewModel = new FieldRangeNavigatorViewModel();

        /// <summary>
        /// Fieldグループ表示
        /// </summary>
        public FieldRangeNavigatorViewModel FieldsViewModel
        {
            get { return fieldsViewModel; }
            set
            {
                fieldsViewModel = value;
                RaisePropertyChanged("FieldsViewModel");
            }
        }

        TimeRangeNavigatorViewModel timeViewModel = new TimeRangeNavigatorViewModel();

        /// <summary>
        /// 時間グループ表示
        /// </summary>
        public TimeRangeNavigatorViewModel TimeViewModel
        {
            get { return timeViewModel; }
            set
            {
                timeViewModel = value; RaisePropertyChanged("TimeViewModel");
            }
        }

        ZRangeNavigatorViewModel zViewModel = new ZRangeNavigatorViewModel();

        /// <summary>
        /// Z位置グループ表示
        /// </summary>
        public ZRangeNavigatorViewModel ZViewModel
        {
            get { return zViewModel; }
            set { zViewModel = value; RaisePropertyChanged("ZViewModel"); }
        }

        /// <summary>
        /// True when any of the field, time or Z children reports an error. The well child is not
        /// consulted, and no change notification is raised for this property.
        /// </summary>
        public bool IsError { get { return FieldsViewModel.IsError || TimeViewModel.IsError || ZViewModel.IsError; } }
        #endregion

        #region 初期化Initialize
        public void Initialize(System.Func<int> getFieldIndex, System.Func<int> getTimepoint, System.Func<int> getZIndex)
        {

            // Without an edit protocol source, nothing is initialized or subscribed, so the
            // children keep their constructed state.
            if (WindowItemProvider.EditProtocol.Source == null) return;
            _ = WindowItemProvider.ViewMeasurement;
            AnalysisProtocol protocol = WindowItemProvider.EditProtocol.Source;
            rangeWellsViewModel.Initialize(protocol.AnalysisRangeSetting.AnalysisWells,false);
            // Each default-value delegate is assigned before the matching Initialize call, so it
            // is already set while that child initializes.
            fieldsViewModel.GetDefaultSelectedModeValue = getFieldIndex;
            fieldsViewModel.Initialize(protocol, System.Windows.Visibility.Visible);
            timeViewModel.GetDefaultSelectedModeValue = getTimepoint;
            timeViewModel.Initialize(protocol, System.Windows.Visibility.Visible);
            zViewModel.GetDefaultSelectedModeValue = getZIndex;
            zViewModel.Initialize(protocol, System.Windows.Visibility.Visible);
            // Subscriptions are made only after all three children are initialized, so any
            // ChangeSetting raised during their initialization is not handled here.
            fieldsViewModel.ChangeSetting += RangeViewModel_ChangeSetting;
            timeViewModel.ChangeSetting += RangeViewModel_ChangeSetting;
            zViewModel.ChangeSetting += RangeViewModel_ChangeSetting;
        }

        #region 他コントロールからの操作
        /// <summary>
        /// 全Wellの一括操作
        /// </summary>
        /// <param name="setVal"></param>
        public void UpdateAllWell(bool setVal)
        {
            // Sets every well to setVal in the well view model and writes that state back to its
            // source. Only then are the edit protocol's selected-well flags reset and the preview
            // setting cleared.
            this.RangeWellsViewModel.ChangeAllValue(setVal);
            this.RangeWellsViewModel.UpdateSource();
            WindowItemProvider.EditProtocol.ResetIsSelectedWell();
            PreviewAnalysisRangeSetting = null;
        }

        /// <summary>
        /// Well情報の一括操作
        /// </summary>
        /// <param name="changeWell"></param>
        public void UpdateWell(MeasurementContainerControl.WellData changeWell)
        {
            // Writes the single changed well back to the source. Unlike UpdateAllWell, this path
            // also calls ForceControlToCallCanExecute at the end.
            this.RangeWellsViewModel.UpdateSource(changeWell);
            WindowItemProvider.EditProtocol.ResetIsSelectedWell();
            PreviewAnalysisRangeSetting = null;
            ForceControlToCallCanExecute();
        }
        #endregion

        #region リソース開放

        /// <summary>
        /// リソース開放
        /// </summary>
        public void Dispose()
        {
            // The well child is null-checked before disposal, while the field, time and Z children
            // are unsubscribed directly.
            if (rangeWellsViewModel != null) rangeWellsViewModel.Dispose();
            fieldsViewModel.ChangeSetting -= RangeViewModel_ChangeSetting;
            timeViewModel.ChangeSetting -= RangeViewModel_ChangeSetting;
            zViewModel.ChangeSetting -= RangeViewModel_ChangeSetting;
        }
        #endregion

        #region キャッシュデータ関連
        /// <summary>
        /// Shared handler for the field, time and Z children: whichever child changed, the cached
        /// preview range setting is dropped.
        /// </summary>
        private void RangeViewModel_ChangeSetting(RangeNavigatorViewModel obj)
        {
            PreviewAnalysisRangeSetting = null;
        }

        #endregion
        #endregion

        #region 開閉フラグ
        /// <summary>
        /// All four expand flags start true, so every section is shown expanded until the view
        /// changes them.
        /// </summary>
        bool isContainerExpand = true;
        /// <summary>
        /// コンテナ欄の展開フラグ
        /// </summary>
        public bool IsContainerExpand
        {
            get { return isContainerExpand; }
            set { isContainerExpand = value; RaisePropertyChanged("IsContainerExpand"); }
        }
        bool isFieldExpand = true;
        /// <summary>
        /// Field欄の展開フラグ
        /// </summary>
        public bool IsFieldExpand
        {
            get { return isFieldExpand; }
            set { isFieldExpand = value; RaisePropertyChanged("IsFieldExpand"); }
        }
        bool isTimepointExpand = true;
        /// <summary>
        /// TimePoint欄の展開フラグ
        /// </summary>
        public bool IsTimepointExpand
        {
            get { return isTimepointExpand; }
            set { isTimepointExpand = value; RaisePropertyChanged("IsTimepointExpand"); }
        }
        bool isZExpand = true;
        /// <summary>
        /// Z欄の展開フラグ
        /// </summary>
        public bool IsZExpand
        {
            get { return isZExpand; }
            set { isZExpand = value; RaisePropertyChanged("IsZExpand"); }
        }
        #endregion
    }
}
