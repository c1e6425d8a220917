/*
 * Represents one target in the region display settings panel and owns the view models for its
 * region entries and gate entries. Initialize wraps every RegionViewSetting and GateViewSetting of
 * the target, giving each entry this object as parent, the shared change action, and the matching
 * lookup: by target name for region entries, by gate ownership for gate entries. ViewMode edits
 * and edits inside the entries all report through that same action, and Dispose drops it and
 * disposes every entry.
 */
using System;
using System.Collections.ObjectModel;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>領域表示設定Window情報ViewModel</summary>
    public class RegionViewTargetViewModel : ViewModelBase
    {
        /// <summary>領域表示設定Window情報</summary>
        private RegionViewTarget source;

        /// <summary>重心設定情報リスト</summary>
        private ObservableCollection<RegionViewSettingViewModel> regionViewSettingList = new ObservableCollection<RegionViewSettingViewModel>();

        /// <summary>Gate設定情報リスト</summary>
        private ObservableCollection<RegionViewGateSettingViewModel> gateViewSettingList = new ObservableCollection<RegionViewGateSettingViewModel>();

        /// <summary>領域表示設定値変更通知アクション</summary>
        private Action updateAnalysisViewSettingAction;

        /// <summary>表示表示設定情報</summary>
        public RegionViewTarget Source
        {
            get
            {
                return this.source;
            }
            set
            {
                // Name, Caption and IsLink all read through the settings object, so they are
                // re-raised with it.
                this.source = value;
                this.RaisePropertyChanged("Source");
                this.RaisePropertyChanged("Name");
                this.RaisePropertyChanged("Caption");
                this.RaisePropertyChanged("IsLink");
            }
        }

        /// <summary>名称</summary>
        public string Name
        {
            get
            {
                if (this.source == null)
                {
                    return null;
                }

                return this.source.Name;
            }
        }

        /// <summary>表示名</summary>
        public string Caption
        {
            get
            {
                if (this.source == null)
                {
                    return null;
                }

                return this.source.Caption;
            }
        }

        /// <summary>
        /// Link設定フラグ
        /// </summary>
        public bool IsLink
        {
            get
            {
                if (this.source == null)
                {
                    return false;
                }

                return this.source.IsLink;
            }
        }

        /// <summary>
        /// 表示モード
        /// </summary>
        public RegionViewModeType ViewMode
        {
            get
            {
                // Without settings the mode reads as Selected; the setter writes straight through
                // and needs Initialize to have set both the settings object and the action.
                if (this.source == null)
                {
                    return RegionViewModeType.Selected;
                }

                return this.source.ViewMode;
            }

            set
            {
                this.source.ViewMode = value;
                this.RaisePropertyChanged("ViewMode");
                // A mode change is reported through the shared action, which the panel flags as a
                // region change.
                this.updateAnalysisViewSettingAction.Invoke();
            }
        }

        /// <summary>
        /// 重心設定情報リスト
        /// </summary>
        public ObservableCollection<RegionViewSettingViewModel> RegionViewSettingList
        {
            get
            {
                return this.regionViewSettingList;
            }

            set
            {
                this.regionViewSettingList = value;
                this.RaisePropertyChanged("RegionViewSettingList");
            }
        }

        /// <summary>
        /// Gate設定情報リスト
        /// </summary>
        public ObservableCollection<RegionViewGateSettingViewModel> GateViewSettingList
        {
            get
            {
                return this.gateViewSettingList;
            }

            set
            {
                this.gateViewSettingList = value;
                this.RaisePropertyChanged("GateViewSettingList");
            }
        }

        /// <summary>
        /// 領域表示設定値変更通知アクション
        /// </summary>
        public Action UpdateAnalysisViewSettingAction
        {
            get
            {
                return this.updateAnalysisViewSettingAction;
            }

            set
            {
                this.updateAnalysisViewSettingAction = value;
                this.RaisePropertyChanged("UpdateAnalysisViewSettingAction");
            }
        }

        /// <summary>
        /// 初期化します
        /// </summary>
        /// <param name="targetSetting">表示設定</param>
        /// <param name="updateAnalysisViewSettingAction">領域表示設定値変更通知アクション</param>
        /// <param name="getReferenceVM_RegionFunc">親(Link元)を取得する処理(リージョンタブ用)</param>
        /// <param name="getReferenceVM_GateFunc">親(Link元)を取得する処理(Gateタブ用：子Gateを１つでも持っていればLink元となる)</param>
        public void Initialize(
            RegionViewTarget targetSetting, 
            Action updateAnalysisViewSettingAction,
            Func<string, RegionViewTargetViewModel> getReferenceVM_RegionFunc,
            Func<string, RegionViewTargetViewModel> getReferenceVM_GateFunc)
        {
            this.Source = targetSetting;
            this.UpdateAnalysisViewSettingAction = updateAnalysisViewSettingAction;

            // Entries are appended to the collections, which start empty from their field
            // initializers, so one Initialize gives one entry per setting in the model's order.
            foreach (RegionViewSetting current in targetSetting.RegionViewSettingList)
            {
                var regionVM = new RegionViewSettingViewModel();
                // Region entries get the name-based lookup, used for their All Link captions.
                regionVM.Initialize(current, this, updateAnalysisViewSettingAction, getReferenceVM_RegionFunc);
                this.RegionViewSettingList.Add(regionVM);
            }

            foreach (GateViewSetting current in targetSetting.GateViewSettingList)
            {
                var gateVM = new RegionViewGateSettingViewModel();
                // Gate entries get the gate-ownership lookup instead of the name-based one.
                gateVM.Initialize(current, this, updateAnalysisViewSettingAction, getReferenceVM_GateFunc);
                this.GateViewSettingList.Add(gateVM);
            }
        }

        /// <summary>
        /// 破棄する処理
        /// </summary>
        public void Dispose()
        {
            // The target drops its own action first, then each region and gate entry is disposed
            // in turn.
            this.updateAnalysisViewSettingAction = null;
            foreach (var regionVM in this.regionViewSettingList)
            {
                regionVM.Dispose();
            }

            foreach (var gateVM in this.gateViewSettingList)
            {
                gateVM.Dispose();
            }
        }
    }
}
