/*
 * Edits which Z slices are analysed, either All or a First..Last range with a step, on top of the
 * shared range-setting base. Initialize removes Selection mode and takes bounds from the current
 * block, or fixes them to 1 for a 2D target. It parses the stored ZStackTarget into a mode, clamps
 * any stored range into the bounds, and sets up a multi-select Z index selector whose clicks reset
 * First and Last to the span of the selected indices. A suspend flag keeps programmatic selector
 * updates from being blocked or fed back. UpdateSource writes the mode, step and range back to the
 * AnalysisZStack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.ModelCommon;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RangeZViewModel : RangeSettingControlViewModel
    {
        #region バインディングプロパティ
        /// <summary>
        /// セッティング値
        /// </summary>
        public AnalysisZStack Source
        {
            get { return source; }
            set { source = value; RaisePropertyChanged("Source"); }
        }
        private AnalysisZStack source;

        /// <summary>
        /// ZindexSelectorMode
        /// </summary>
        public ZIndexSelecterViewModel ZIndexSelecterViewModel
        {
            get { return zIndexSelecterViewModel; }
            set { zIndexSelecterViewModel = value; RaisePropertyChanged("ZIndexSelecterViewModel"); }
        }
        private ZIndexSelecterViewModel zIndexSelecterViewModel;

        /// <summary>
        /// ZTarget設定
        /// </summary>
        public ZTargetEnum ZTarget
        {
            get { return zTarget; }
            set { zTarget = value; RaisePropertyChanged("ZTarget"); }
        }
        private ZTargetEnum zTarget;

        /// <summary>
        /// MainWindowで現在表示中の画像のZを示します。MainWindowからBiding。
        /// </summary>
        public int Z_Current
        {
            get
            {
                return z_Current;
            }
            set
            {
                // Only a real change notifies, so binding the same Z again from the main window
                // raises nothing.
                if (z_Current != value)
                {
                    z_Current = value;
                    RaisePropertyChanged("Z_Current");
                }
            }
        }
        private int z_Current;
       
        /// <summary>
        /// SameIgnoreModeの初期化処理抑止フラグ。
        /// </summary>
        private bool suspendChangeZAct = false;
        #endregion
        #region 実行処理
        public override void Initialize(AnalysisProtocol protocol, bool useClone = true)
        {
            // The ZTarget comes from the protocol's channel setting, not from the Z stack setting.
            this.Initialize(protocol.AnalysisRangeSetting.AnalysisZStack, protocol.ChannelSetting.ZTarget,useClone);
        }
        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        /// <param name="setting"></param>
        public void Initialize(AnalysisZStack setting, ZTargetEnum zTarget, bool useClone = true)
        {
            // This leaves All and Range as the modes offered.
            ModeList.Remove(RangeSettingControl.ModeType.Selection);

            Source = useClone ? setting.Clone() as AnalysisZStack : setting;

            Block = WindowItemProvider.ViewMeasurement.MeasurementBlock;

            ZTarget = zTarget;
            // A 3D target needs at least two slices to be valid, and other targets need one.
            MinimunSelectCount = (ZTarget == ZTargetEnum.ThreeD) ? 2 : 1;

            if (zTarget == ZTargetEnum.TwoD)
            {
                // A 2D target is fixed to a single slice with index 1.
                MinValue = 1;
                MaxValue = 1;
                StepValue = 1;
            }
            else
            {
                MinValue = Block.ZMin;
                MaxValue = Block.ZMax;
                // A stored step below 1, such as 0, is raised to 1.
                StepValue = Source.Step < 1 ? 1 : Source.Step;
            }

            // The stored target is converted by name, so each ZStackTargetType value used must
            // have a ModeType of the same name, or Enum.Parse throws ArgumentException. The
            // assignment also raises ChangeMode.
            SelectMode = (RangeSettingControl.ModeType)Enum.Parse(typeof(RangeSettingControl.ModeType), Source.ZStackTarget.ToString());

            if (Source.ZStackRange == null)
            {
                FirstValue = MinValue;
                LastValue = MaxValue;
            }
            else
            {
                // The stored range is clamped into the bounds. For example, with bounds 1..10, a
                // stored 0..12 gives First 1 and Last 10, while a stored 3..7 stays 3..7.
                FirstValue = MinValue > Source.ZStackRange.Min ? MinValue : Source.ZStackRange.Min;
                LastValue = MaxValue < Source.ZStackRange.Max ? MaxValue : Source.ZStackRange.Max;
            }

            suspendChangeZAct = true;

            // The selector receives the current Z and ChangeZ as its callback. The flag is raised
            // at this point, so callbacks during setup are let through and ignored.
            ZIndexSelecterViewModel.Initialize(WindowItemProvider.ViewMeasurement, zTarget, null, Z_Current, ZIndexSelecterViewModel.EMode.Multi, ChangeZ);
            ZIndexSelecterViewModel.CanChangeValFunc = CanChangeZIndex;

            suspendChangeZAct = false;
        }

        /// <summary>
        /// Zインデックスを★（チェック状態）と同期させます。
        /// </summary>
        public void SyncZindex()
        {
            // The previous flag value is saved and restored, so a call made from an already
            // suspended section stays suspended. The Z selector is checked for selected values
            // first and then unchecked for unselected ones.
            var saveAct = suspendChangeZAct;
            suspendChangeZAct = true;

            HashSet<int> HashSetSelectedValueList = new HashSet<int>();
            HashSet<int> HashSetUnselectedValueList = new HashSet<int>();

            foreach (var field in SelectedValueList)
            {
                HashSetSelectedValueList.Add(field);
            }
            foreach (var field in UnselectedValueList)
            {
                HashSetUnselectedValueList.Add(field);
            }
            ZIndexSelecterViewModel.SelectZ(HashSetSelectedValueList, true);
            ZIndexSelecterViewModel.SelectZ(HashSetUnselectedValueList, false);

            suspendChangeZAct = saveAct;
        }

        /// <summary>
        /// 画面設定項目を制御オブジェクトに格納します。
        /// </summary>
        public override void UpdateSource()
        {
            // Selection is not offered here, so only All and Range write anything. All resets the
            // step to 1 and drops the range.
            if (SelectMode == RangeSettingControl.ModeType.All)
            {
                source.ZStackTarget = ZStackTargetType.All;
                source.Step = 1;
                source.ZStackRange = null;
            }
            else if (SelectMode == RangeSettingControl.ModeType.Range)
            {
                source.ZStackTarget = ZStackTargetType.Range;
                source.Step = StepValue;
                // Range saves the edited first, last and step values, with the bounds stored in a
                // new MinMax.
                source.ZStackRange = new MinMax<int>() { Min = FirstValue, Max = LastValue };
            }

        }
        /// <summary>
        /// Zインデックス変更時の処理
        /// </summary>
        private void ChangeZ(int zIndex, bool changeVal)
        {
            if (suspendChangeZAct) return;

            var save = suspendChangeZAct;
            suspendChangeZAct = true;

            // The range is recomputed from every selected item, not just the one clicked. For
            // example, selected 2, 5 and 7 give First 2 and Last 7, and with none selected both
            // fall back to 1.
            List<ZIndexSelecterItemViewModel> wellsSelected =
                this.ZIndexSelecterViewModel.ZList.Where((item) => item.IsSelected).ToList();

            FirstValue = wellsSelected.Count > 0 ? wellsSelected.Min((item) => item.Index) : 1;
            LastValue = wellsSelected.Count > 0 ? wellsSelected.Max((item) => item.Index) : 1;

            OnChangeSelectedListEventAct();

            suspendChangeZAct = save;
        }

        /// <summary>
        /// 指定Zインデックスを使用中に変更できるか判定します。
        /// </summary>
        /// <param name="zIndex">対象Zインデックス</param>
        /// <param name="changeVal">変更後の状態、true=>使用、false=>未使用</param>
        /// <returns></returns>
        private bool CanChangeZIndex(int zIndex, bool changeVal)
        {
            if (suspendChangeZAct) return true;

            // Programmatic changes always pass, and in All mode nothing may change. Otherwise a
            // value may be deselected only while SelectedValueList holds more than one entry, so
            // the last selected value cannot be removed.
            return SelectMode != RangeSettingControl.ModeType.All && (changeVal || SelectedValueList.Count > 1);
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RangeZViewModel()
        {
            // The selector is created once here so that Initialize can configure it. Unselected
            // indices get a gray border and a gray fill at alpha 75 out of 255.
            zIndexSelecterViewModel = new ZIndexSelecterViewModel()
            {
                UnselectedBorderColor = Brushes.Gray,
                UnselectedColor = new SolidColorBrush(new Color() { R = Brushes.Gray.Color.R, G = Brushes.Gray.Color.G, B = Brushes.Gray.Color.B, A = 75 }),
            };
        }
        #endregion
    }
}
