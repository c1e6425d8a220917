/*
 * Drives the region display settings panel: it exposes the common track display options of the
 * shown measurement's analysis view setting, a list of per-target view models built from either
 * the 2D or 3D region target list, and the selected target. Every user edit ends in
 * OnUpdateAnalysisViewSetting, which raises UpdateAnalysisViewSetting with three flags saying
 * whether channel, common or region settings changed. While view models are being built or rebuilt
 * the isSendingUpdateAnalysisViewSetting flag is off, so setting SelectedTarget then raises no
 * event. Initialize subscribes to the provider's ChangeAnalysisViewSetting to rebuild on each
 * reported change, and Dispose removes that handler and disposes the targets.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>領域表示設定画面のViewModel</summary>
    public class RegionViewSettingControlViewModel : ViewModelBase, IDisposable
    {
        /// <summary>領域表示設定値変更通知フラグ</summary>
        private bool isSendingUpdateAnalysisViewSetting;

        /// <summary>3D表示用フラグ</summary>
        private bool is3DViewer;

        /// <summary>領域表示設定器 source</summary>
        private AnalysisViewSetting source;

        /// <summary>領域表示設定ターゲットリスト</summary>
        private List<RegionViewTargetViewModel> targetList;

        /// <summary>選択中の領域表示設定ターゲット</summary>
        private RegionViewTargetViewModel selectedTarget;

        /// <summary>保存ボタンの使用可否</summary>
        private bool isEnableSaveButton;

        /// <summary>領域表示設定値変更通知イベント</summary>
        public event Action<RegionViewSettingControlViewModel, bool, bool, bool> UpdateAnalysisViewSetting = delegate { };

        /// <summary>使用可能な Account を提供するプロバイダを取得します。</summary>
        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }

        /// <summary>使用可能な SettingProvider を提供するプロバイダを取得します。</summary>
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }

        /// <summary>使用可能な SoftwareStatus を提供するプロバイダを取得します。</summary>
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        /// <summary>使用可能な Log を提供するプロバイダを取得します。</summary>
        public Provider.LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        /// <summary>使用可能な SingleAnalysisProvider を提供するプロバイダを取得します。</summary>
        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }

        /// <summary>バッチ管理プロバイダを取得します。</summary>
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>データ分析設定プロバイダを取得します。</summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }

        /// <summary>Window管理プロバイダを取得します。</summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// 領域表示設定
        /// </summary>
        public AnalysisViewSetting Source
        {
            get
            {
                return this.source;
            }
            set
            {
                // Replacing the settings object changes the value behind every common option, so
                // their notifications are raised together with Source.
                this.source = value;
                this.RaisePropertyChanged("Source");
                this.RaisePropertyChanged("ShowID");
                this.RaisePropertyChanged("NumberOfTimepointShowTrackLine");
                this.RaisePropertyChanged("ChangeTheColorOfTrackLineByZ");
                this.RaisePropertyChanged("TrackingPointRadius");
            }
        }

        /// <summary>
        /// Tracking表示チェックボックス
        /// </summary>
        public bool ShowID
        {
            get
            {
                // Without settings the getters fall back to fixed values: no text, 100000
                // timepoints of track line, Z-based colouring on, and a radius of 1.
                if (this.source == null)
                {
                    return false;
                }

                return this.source.CommonSetting.ShowText;
            }

            set
            {
                // Writes are ignored while there is no settings object; otherwise the value goes
                // straight into the shared CommonSetting and the event reports a common-settings
                // change (false, true, false).
                if (this.source != null)
                {
                    this.source.CommonSetting.ShowText = value;
                    this.RaisePropertyChanged("ShowID");
                    this.OnUpdateAnalysisViewSetting(false, true, false);
                }
            }
        }

        /// <summary>
        /// 軌跡表示数
        /// </summary>
        public int NumberOfTimepointShowTrackLine
        {
            get
            {
                if (this.source == null)
                {
                    return 100000;
                }

                return this.source.CommonSetting.NumberOfTimepointShowTrackLine;
            }

            set
            {
                if (this.source != null)
                {
                    this.source.CommonSetting.NumberOfTimepointShowTrackLine = value;
                    this.RaisePropertyChanged("NumberOfTimepointShowTrackLine");
                    this.OnUpdateAnalysisViewSetting(false, true, false);
                }
            }
        }

        /// <summary>
        /// Z軸値による軌跡の色を変える
        /// </summary>
        public bool ChangeTheColorOfTrackLineByZ
        {
            get
            {
                if (this.source == null)
                {
                    return true;
                }

                return this.source.CommonSetting.ChangeTheColorOfTrackLineByZ;
            }

            set
            {
                if (this.source != null)
                {
                    this.source.CommonSetting.ChangeTheColorOfTrackLineByZ = value;
                    this.RaisePropertyChanged("ChangeTheColorOfTrackLineByZ");
                    this.OnUpdateAnalysisViewSetting(false, true, false);
                }
            }
        }

        /// <summary>３Ｄ重心表示の大きさの表示可能最小値</summary>
        public int MinTrackingPointRadius
        {
            get
            {
                // The bounded range for TrackingPointRadius is 1 to 5; the TrackingPointRadius
                // setter does not clamp to it.
                return 1;
            }
        }

        /// <summary>３Ｄ重心表示の大きさの表示可能最大値</summary>
        public int MaxTrackingPointRadius
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// ４Ｄトレース：３Ｄ重心表示の大きさ
        /// </summary>
        public int TrackingPointRadius
        {
            get
            {
                if (this.source == null)
                {
                    return 1;
                }

                return this.source.CommonSetting.TrackingPointRadius;
            }

            set 
            {
                if (this.source != null)
                {
                    this.source.CommonSetting.TrackingPointRadius = value;
                    this.RaisePropertyChanged("TrackingPointRadius");
                    this.OnUpdateAnalysisViewSetting(false, true, false);
                }
            }
        }

        /// <summary>領域表示設定ターゲットリスト</summary>
        public List<RegionViewTargetViewModel> TargetList
        {
            get
            {
                return this.targetList;
            }

            set
            {
                this.targetList = value;
                this.RaisePropertyChanged("TargetList");
            }
        }

        /// <summary>
        /// 選択中の領域表示設定ターゲット
        /// </summary>
        public RegionViewTargetViewModel SelectedTarget
        {
            get
            {
                return this.selectedTarget;
            }

            set
            {
                this.selectedTarget = value;
                // The selection name is written into the target list this panel was initialized
                // for, so a 3D panel never changes the 2D selection and the reverse. A null
                // selection is stored in the field but leaves the saved name unchanged and raises
                // no event.
                if (this.source != null && this.selectedTarget != null)
                {
                    // 選択対象の更新
                    if (this.is3DViewer)
                    {
                        this.source.Region3DViewTargetList.SelectedTargetName = this.selectedTarget.Name;
                    }
                    else
                    {
                        this.source.RegionViewTargetList.SelectedTargetName = this.selectedTarget.Name;
                    }

                    // This reports a region change (false, false, true); while the panel is being
                    // built the flag suppresses it.
                    this.OnUpdateAnalysisViewSetting();
                }

                this.RaisePropertyChanged("SelectedTarget");
            }
        }

        /// <summary>
        /// 保存ボタンの使用可否
        /// </summary>
        public bool IsEnableSaveButton
        {
            get
            {
                return this.isEnableSaveButton;
            }

            set
            {
                this.isEnableSaveButton = value;
                this.RaisePropertyChanged("IsEnableSaveButton");
            }
        }
        
        /// <summary>
        /// 初期化する処理
        /// </summary>
        public void Initialize(bool is3DView = false)
        {
            // 初期化用フラグ
            this.isSendingUpdateAnalysisViewSetting = false;

            // The mode is remembered so later rebuilds from the provider event and SelectedTarget
            // writes use the same 2D or 3D list.
            this.is3DViewer = is3DView;

            AnalysisViewSetting viewSetting = this.WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting;
            // With no analysis view setting, Source and TargetList keep their previous values; the
            // provider subscription below still happens.
            if (viewSetting != null)
            {
                if (is3DView)
                {
                    this.Initialize(viewSetting, viewSetting.Region3DViewTargetList);
                }
                else
                {
                    this.Initialize(viewSetting, viewSetting.RegionViewTargetList);
                }
            }

            // The handler is added on each call to this method and removed in Dispose.
            this.WindowItemProvider.ViewMeasurement.ViewSetting.ChangeAnalysisViewSetting += this.ViewSetting_ChangeAnalysisViewSetting;

            // 初期化用フラグ
            this.isSendingUpdateAnalysisViewSetting = true;
        }

        /// <summary>
        /// 初期化する処理
        /// </summary>
        /// <param name="viewSetting">領域表示設定</param>
        /// <param name="targetList">領域表示設定Window情報リスト</param>
        private void Initialize(AnalysisViewSetting viewSetting, RegionViewTargetList targetList)
        {
            // Source is assigned before the null check, so a null settings object still clears
            // Source and re-notifies its dependent options.
            this.Source = viewSetting;

            if (viewSetting == null)
            {
                return;
            }

            // A new list is built and assigned in one step, replacing the previous TargetList
            // rather than editing it.
            List<RegionViewTargetViewModel> tempTargetList = new List<RegionViewTargetViewModel>();
            foreach (RegionViewTarget current in targetList)
            {
                var vm = new RegionViewTargetViewModel();
                // Passing the parameterless OnUpdateAnalysisViewSetting means every edit inside a
                // target is reported as a region change; the two lookup functions let region and
                // gate entries resolve their Link source by name within this panel's current list.
                vm.Initialize(current, this.OnUpdateAnalysisViewSetting, this.GetReferenceVM_Region, this.GetReferenceVM_Gate);
                tempTargetList.Add(vm);
            }

            this.TargetList = tempTargetList;
            // Restores the saved selection by name; no match gives null, and more than one target
            // with that name makes SingleOrDefault throw InvalidOperationException, so target
            // names must be unique.
            this.SelectedTarget = tempTargetList.SingleOrDefault(item => item.Name == targetList.SelectedTargetName);
        }

        /// <summary>
        /// 画面表示設定値変更通知イベント
        /// </summary>
        /// <param name="provider">領域表示設定に関するプロバイダ</param>
        private void ViewSetting_ChangeAnalysisViewSetting(ViewSettingProvider provider)
        {
            // 初期化用フラグ
            this.isSendingUpdateAnalysisViewSetting = false;

            // Rebuilds from the provider's current settings using the list matching the mode
            // chosen at Initialize, with notifications suppressed for the duration.
            if (this.is3DViewer)
            {
                this.Initialize(provider.AnalysisViewSetting, provider.AnalysisViewSetting.Region3DViewTargetList);
            }
            else
            {
                this.Initialize(provider.AnalysisViewSetting, provider.AnalysisViewSetting.RegionViewTargetList);
            }

            // 初期化用フラグ
            this.isSendingUpdateAnalysisViewSetting = true;
        }

        /// <summary>
        /// 領域表示設定値変更通知
        /// </summary>
        private void OnUpdateAnalysisViewSetting()
        {
            // Edits reported through this overload come from target, region and gate entries and
            // are flagged as region changes only.
            this.OnUpdateAnalysisViewSetting(false, false, true);
        }

        /// <summary>
        /// 領域表示設定値変更通知
        /// </summary>
        private void OnUpdateAnalysisViewSetting(bool changeCh, bool changeCommon, bool changeRegion)
        {
            // While the flag is false during building, edits update the model but raise no event.
            if (this.isSendingUpdateAnalysisViewSetting)
            {
                this.UpdateAnalysisViewSetting(this, changeCh, changeCommon, changeRegion);
            }
        }

        /// <summary>
        /// 親となるWindowを取得する処理
        /// </summary>
        /// <param name="targetName">ターゲット名</param>
        /// <returns>親となるWindow</returns>
        private RegionViewTargetViewModel GetReferenceVM_Region(string targetName)
        {
            // Returns the target with the given name from the current list, or null; duplicate
            // names make SingleOrDefault throw.
            return this.targetList.SingleOrDefault(item => item.Name == targetName);
        }

        /// <summary>
        /// 親となるWindowを取得する処理(Gateタブ用：子Gateを１つでも持っていればLink元となる)
        /// </summary>
        /// <param name="subName">子Gate名</param>
        /// <returns>親となるWindow</returns>
        private RegionViewTargetViewModel GetReferenceVM_Gate(string subName)
        {
            RegionViewTargetViewModel parentRegionView = null;
            foreach (var item in this.targetList)
            {
                // These two targets are excluded as gate owners, so a gate listed under them never
                // resolves to them.
                if (item.Name == "Objects" || item.Name == "All Link")
                {
                    continue;
                }

                // The first remaining target whose gate list holds a gate with that name wins;
                // e.g. with targets A (gates G1, G2) and B (gate G2), asking for G2 returns A.
                // Null is returned when no target holds it.
                var temp = item.GateViewSettingList.SingleOrDefault(targetItem => targetItem.Name == subName);
                if (temp != null)
                {
                    parentRegionView = item;
                    break;
                }
            }

            return parentRegionView;
        }

        /// <summary>
        /// 破棄する処理
        /// </summary>
        public void Dispose()
        {
            // Removing the handler stops provider changes from rebuilding this panel; each target
            // then drops its callbacks and those of its entries.
            this.WindowItemProvider.ViewMeasurement.ViewSetting.ChangeAnalysisViewSetting -= this.ViewSetting_ChangeAnalysisViewSetting;

            if (this.targetList != null)
            {
                foreach (RegionViewTargetViewModel target in this.targetList)
                {
                    target.Dispose();
                }
            }
        }
    }
}
