/*
 * Wraps one region display setting for binding: getters read the underlying RegionViewSetting with
 * fixed fallbacks when none is set, and setters write straight through, raise their own
 * notifications and call the change action supplied by the owning target view model. Initialize
 * must run before any setter, since setters use both the settings object and the action without
 * checks. The lookup function is used only to build the caption of entries under the All Link
 * target, prefixing the caption of the target named by the setting's ParentName.
 */
using System;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>領域表示設定情報ViewModel</summary>
    public class RegionViewSettingViewModel : ViewModelBase
    {
        /// <summary>設定</summary>
        private RegionViewSetting source;

        /// <summary>所属しているWindow</summary>
        private RegionViewTargetViewModel parent;

        /// <summary>領域表示設定値変更通知アクション</summary>
        private Action updateAnalysisViewSettingAction;

        /// <summary>親(Link元)を取得する処理</summary>
        private Func<string, RegionViewTargetViewModel> getReferenceVMFunc;

        /// <summary>表示表示設定情報</summary>
        public RegionViewSetting Source
        {
            get
            {
                return this.source;
            }
            set
            {
                // Every bound property reads through the settings object, so replacing it
                // re-raises all of them.
                this.source = value;
                this.RaisePropertyChanged("Source");
                this.RaisePropertyChanged("Name");
                this.RaisePropertyChanged("Caption");
                this.RaisePropertyChanged("IsFill");
                this.RaisePropertyChanged("NotFill");
                this.RaisePropertyChanged("IsEnabledFill");
                this.RaisePropertyChanged("Color");
                this.RaisePropertyChanged("StrokeThickness");
                this.RaisePropertyChanged("Opacity");
                this.RaisePropertyChanged("IsVisible");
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
                // Entries under the All Link target show where they come from: the caption of the
                // target found by ParentName, a dash, then their own caption, e.g. "Cell" and
                // "Nucleus" give "Cell - Nucleus". The lookup must find that target, since its
                // Caption is read directly.
                if (this.parent != null && this.parent.Name == "All Link")
                {
                    if (this.source == null)
                    {
                        return null;
                    }

                    return this.getReferenceVMFunc(this.source.ParentName).Caption + " - " + this.source.Caption;
                }

                if (this.source == null)
                {
                    return null;
                }

                return this.source.Caption;
            }
        }

        /// <summary>
        /// 塗りつぶし
        /// </summary>
        public bool IsFill
        {
            get
            {
                if (this.source == null)
                {
                    return false;
                }

                return this.source.IsFill;
            }

            set
            {
                // NotFill is computed from IsFill, so it is notified here too.
                this.source.IsFill = value;
                this.RaisePropertyChanged("IsFill");
                this.RaisePropertyChanged("NotFill");
                this.updateAnalysisViewSettingAction.Invoke();
            }
        }

        /// <summary>
        /// 線
        /// </summary>
        public bool NotFill
        {
            get
            {
                // The inverse of IsFill, which is false without settings, so NotFill then reads
                // true.
                return this.IsFill == false;
            }
        }

        /// <summary>
        /// 塗りつぶし使用可フラグ
        /// </summary>
        public bool IsEnabledFill
        {
            get
            {
                if (this.source == null)
                {
                    return false;
                }

                // Fill is offered for every entry except the one named TrackLine.
                return this.source.Name != "TrackLine";
            }
        }
        
        /// <summary>
        /// 色
        /// </summary>
        public Color Color
        {
            get
            {
                if (this.source == null)
                {
                    return Colors.Black;
                }

                return this.source.Color;
            }

            set
            {
                this.source.Color = value;
                this.RaisePropertyChanged("Color");
                // Every successful write is reported to the owner through the same action, so the
                // panel sees it as a region change.
                this.updateAnalysisViewSettingAction.Invoke();
            }
        }

        /// <summary>
        /// 大きさ
        /// </summary>
        public int StrokeThickness
        {
            get
            {
                if (this.source == null)
                {
                    return 0;
                }

                return this.source.StrokeThickness;
            }

            set
            {
                this.source.StrokeThickness = value;
                this.RaisePropertyChanged("StrokeThickness");
                this.updateAnalysisViewSettingAction.Invoke();
            }
        }

        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity
        {
            get
            {
                if (this.source == null)
                {
                    return 0;
                }

                return this.source.Opacity;
            }

            set
            {
                this.source.Opacity = value;
                this.RaisePropertyChanged("Opacity");
                this.updateAnalysisViewSettingAction.Invoke();
            }
        }

        /// <summary>
        /// 表示／非表示
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (this.source == null)
                {
                    return false;
                }

                return this.source.IsVisible;
            }

            set
            {
                this.source.IsVisible = value;
                this.RaisePropertyChanged("IsVisible");
                this.updateAnalysisViewSettingAction.Invoke();
            }
        }

        /// <summary>
        /// 大きさの表示可能最小値
        /// </summary>
        public int MinStrokeThickness
        {
            get
            {
                // The range bounds are shared constants of RegionViewModelBase; the
                // StrokeThickness setter does not clamp to them.
                return RegionViewModelBase.Min_Stroke_Thickness;
            }
        }

        /// <summary>
        /// 大きさの表示可能最大値
        /// </summary>
        public int MaxStrokeThickness
        {
            get
            {
                return RegionViewModelBase.Max_Stroke_Thickness;
            }
        }

        /// <summary>
        /// 所属しているWindow
        /// </summary>
        public RegionViewTargetViewModel Parent
        {
            get
            {
                return this.parent;
            }

            set
            {
                // Caption depends on whether the parent is the All Link target, so it is re-raised
                // when the parent changes.
                this.parent = value;
                this.RaisePropertyChanged("Parent");
                this.RaisePropertyChanged("Caption");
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
        /// 親(Link元)を取得する処理
        /// </summary>
        public Func<string, RegionViewTargetViewModel> GetReferenceVMFunc
        {
            get
            {
                return this.getReferenceVMFunc;
            }

            set
            {
                this.getReferenceVMFunc = value;
                this.RaisePropertyChanged("GetReferenceVMFunc");
            }
        }

        /// <summary>
        /// 初期化します
        /// </summary>
        /// <param name="viewSetting">設定</param>
        /// <param name="parent">所属しているWindow</param>
        /// <param name="updateAnalysisViewSettingAction">領域表示設定値変更通知</param>
        /// <param name="getReferenceVMFunc">親(Link元)を取得する処理</param>
        public void Initialize(RegionViewSetting viewSetting, RegionViewTargetViewModel parent, Action updateAnalysisViewSettingAction, Func<string, RegionViewTargetViewModel> getReferenceVMFunc)
        {
            this.Source = viewSetting;
            this.Parent = parent;
            // Each value is set through its property so its notification is raised; the two
            // delegates are stored last.
            this.UpdateAnalysisViewSettingAction = updateAnalysisViewSettingAction;
            this.GetReferenceVMFunc = getReferenceVMFunc;
        }

        /// <summary>
        /// 破棄する処理
        /// </summary>
        public void Dispose()
        {
            // Dropping both delegates releases this entry's references to the panel that supplied
            // them; setters and the All Link caption need them, so they are not used after this.
            this.updateAnalysisViewSettingAction = null;
            this.getReferenceVMFunc = null;
        }
    }
}
