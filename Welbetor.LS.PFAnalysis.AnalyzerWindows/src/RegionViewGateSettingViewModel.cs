using System;
using System.Windows.Media;
using PFUtil = Welbetor.LS.PF.Utility.Util;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// リージョン表示設定のゲートItemのビューモデル
    /// </summary>
    public class RegionViewGateSettingViewModel : ViewModelBase
    {

       /// <summary>
        /// 表示設定情報
        /// </summary>
        GateViewSetting source;

        /// <summary>
        /// 表示設定情報
        /// </summary>
        public GateViewSetting Source
        {
            get
            {
                return source;
            }
            set
            {
                // Every other property except Parent reads from source, so all of them are raised
                // together.
                source = value;
                RaisePropertyChanged("Source");
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Caption");
                RaisePropertyChanged("GroupName");
                RaisePropertyChanged("Color");
                RaisePropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                if (source == null) { return null; }
                return source.Name;
            }
        }

        /// <summary>
        /// 表示名称
        /// </summary>
        public string Caption
        {
            get
            {
                //参照リンクのAll Linkでは、Nameが表示名称になっているので、参照Object名のRegionViewTargetViewModelを探し、表示するCaptionを生成
                if (parent!=null && parent.Name == "All Link")
                {
                    if (source == null) { return null; }
                    return getReferenceVMFunc(source.Name).Caption + " - " + source.Caption;
                }
                else
                {
                    if (source == null) { return null; }
                    return source.Caption;
                }
            }
        }

        /// <summary>
        /// グループ名
        /// </summary>
        public string GroupName
        {
            get
            {
                if (source == null) { return null; }
                return source.GroupName;
            }
        }

        
        /// <summary>
        /// 表示カラー
        /// </summary>
        public System.Windows.Media.Color Color
        {
            get
            {
                // Black is shown when no setting is attached.
                if (source == null) { return Colors.Black; }
                return source.Color;
            }
            set
            {
                // Writes through to the setting, so source must be non-null.
                // UpdateAnalysisViewSettingAction must also be set, because it is called
                // unconditionally.
                source.Color = value;
                RaisePropertyChanged("Color");
                updateAnalysisViewSettingAction();
            }
        }

        /// <summary>
        /// 表示有無
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (source == null) { return false; }
                return source.IsVisible;
            }
            set
            {
                // The same preconditions as Color apply: a non-null source and a set update
                // action.
                source.IsVisible = value;
                RaisePropertyChanged("IsVisible");
                updateAnalysisViewSettingAction();
            }
        }

        RegionViewTargetViewModel parent;
        /// <summary>
        /// オブジェクト情報
        /// </summary>
        public RegionViewTargetViewModel Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                RaisePropertyChanged("Parent");
                // Caption depends on the parent's name, so it is raised as well.
                RaisePropertyChanged("Caption");
            }
        }

        /// <summary>
        /// フィルタ表示・非表示設定の更新メソッド(Viewで設定される想定)
        /// </summary>
        public Action UpdateAnalysisViewSettingAction
        {
            get { return updateAnalysisViewSettingAction; }
            set
            {
                updateAnalysisViewSettingAction = value;
                RaisePropertyChanged("UpdateAnalysisViewSettingAction");
            }
        }
        private Action updateAnalysisViewSettingAction;

        /// <summary>
        /// オブジェクト名から、表示名称を取得するメソッド(Viewで設定される想定)
        /// </summary>
        public Func<string,RegionViewTargetViewModel> GetReferenceVMFunc
        {
            get { return getReferenceVMFunc; }
            set
            {
                getReferenceVMFunc = value;
                RaisePropertyChanged("GetReferenceVMFunc");
            }
        }
        private Func<string,RegionViewTargetViewModel> getReferenceVMFunc;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="viewSetting">表示設定情報</param>
        /// <param name="parent">オブジェクト情報</param>
        /// <param name="updateAnalysisViewSettingAction">フィルタ表示・非表示設定の更新メソッド(Viewで設定される想定)</param>
        /// <param name="getReferenceVMFunc">オブジェクト名から、表示名称を取得するメソッド(Viewで設定される想定)</param>
        public void Initialize(
            GateViewSetting viewSetting,
            RegionViewTargetViewModel parent,
            Action updateAnalysisViewSettingAction,
            Func<string,RegionViewTargetViewModel> getReferenceVMFunc)
        {
            // Source and Parent each raise Caption before GetReferenceVMFunc is assigned in the
            // next steps.
            Source = viewSetting;
            Parent = parent;
            UpdateAnalysisViewSettingAction = updateAnalysisViewSettingAction;
            GetReferenceVMFunc = getReferenceVMFunc;
        }

        /// <summary>
        /// 終了時にガベージコレクションができるように、参照をクリア
        /// </summary>
        public void Dispose()
        {
            // After this, setting Color or IsVisible and reading Caption under an "All Link"
            // parent no longer work. Source and parent are kept.
            updateAnalysisViewSettingAction = null;
            getReferenceVMFunc = null;
        }
    }
}
