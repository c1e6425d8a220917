/*
 * Edits which fields of the current measurement block are analysed for every well alike, on top of
 * the shared range-setting base. Initialize drops Range mode and maps the stored FieldTarget to
 * All or Selection. It turns SameIgnoreFields into the unselected list and its complement over
 * FMin..FMax into the selected list, then sets up a multi-select field map whose clicks call
 * ChangeField and are gated by CanChangeField. The suspendChangeFieldAct flag is raised around
 * every programmatic map update, so those updates are neither blocked nor fed back into the lists.
 * UpdateSource writes the mode and the excluded fields back to the AnalysisFields object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Interactivity;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Views;
using Welbetor.LS.PFAnalysis.UserControlViews;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Views.ProtocolSetting;
using Welbetor.LS.PFAnalysis.ModelCommon;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RangeFieldsSameWellViewModel : RangeSettingControlViewModel
    {
        #region バインディングプロパティ

        /// <summary>
        /// セッティング値
        /// </summary>
        public AnalysisFields Source
        {
            get { return source; }
            // MinimunSelectCount is raised as well, so bindings on it are re-read whenever the
            // settings object is swapped.
            set { source = value; RaisePropertyChanged("Source");RaisePropertyChanged("MinimunSelectCount"); }
        }
        private AnalysisFields source;

        /// <summary>
        /// フィールドマップビューモデル
        /// </summary>
        public FieldMapViewModel FieldMapViewModel
        {
            get { return fieldMapViewModel; }
            set { fieldMapViewModel = value; RaisePropertyChanged("FieldMapViewModel"); }
        }
        private FieldMapViewModel fieldMapViewModel;

        /// <summary>
        /// フィルードごとであるステータス
        /// </summary>
        public bool IsEachField
        {
            get
            {
                return isEachField;
            }
            set
            {
                isEachField = value;
                RaisePropertyChanged("IsEachField");
            }
        }
        private bool isEachField;

        /// <summary>
        /// 選択中ウェル名
        /// </summary>
        public string SelectWellName
        {
            get
            {
                return selectWellName;
            }
            set
            {
                selectWellName = value;
                RaisePropertyChanged("SelectWellName");
            }
        }
        private string selectWellName;
        #endregion
        #region プロパティ
        /// <summary>
        /// SameIgnoreModeの初期化処理抑止フラグ。
        /// </summary>
        private bool suspendChangeFieldAct = false;
        #endregion
        #region イベント
        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="useClone"></param>
        public override void Initialize(AnalysisProtocol protocol, bool useClone = true)
        {
            Initialize(protocol.AnalysisRangeSetting.AnalysisFields);
        }
        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        /// <param name="setting"></param>
        public void Initialize(AnalysisFields setting)
        {
            // Removing Range leaves All and Selection as the modes offered. The mode list is a
            // per-instance field, so other range view models keep all of their own entries.
            ModeList.Remove(RangeSettingControl.ModeType.Range);

            Source = setting;

            Block = WindowItemProvider.ViewMeasurement.MeasurementBlock;

            // Fields span the block's FMin..FMax. First and Last cover the whole span because no
            // Range mode is offered here.
            MinValue = Block.FMin;
            MaxValue = Block.FMax;
            FirstValue = MinValue;
            LastValue = MaxValue;

            // Every FieldTarget other than All (Selection, Is, IsInclude) analyses the fields
            // outside SameIgnoreFields, so it maps to Selection.
            SelectMode = Source.FieldTarget == FieldTargetType.All ? RangeSettingControl.ModeType.All : RangeSettingControl.ModeType.Selection;

            UnselectedValueList = new ObservableCollection<int>();
            // A null SameIgnoreFields means nothing is excluded, so every field from FMin to FMax
            // ends up selected.
            if (Source.SameIgnoreFields != null)
            {
                // The ignored fields are sorted because GetComplementList walks its source in step
                // with the ascending range and only skips values it meets in order. An unsorted
                // source would leave some excluded fields in the selected list.
                foreach (var field in Source.SameIgnoreFields.OrderBy((field) => { return field; }))
                {
                    UnselectedValueList.Add(field);
                }
            }
            // Example: with FMin 1, FMax 4 and ignore set {3, 1}, the unselected list is [1, 3]
            // and the selected list is [2, 4].
            SelectedValueList = GetComplementList(UnselectedValueList, MinValue, MaxValue);

            // The flag is raised while the map is set up, so any callbacks the map makes during
            // setup are allowed by CanChangeField and ignored by ChangeField.
            suspendChangeFieldAct = true;

            // IsEachField is the inverse of the block's IsSameField, and it gates
            // ChangeSelectWell; when it is false, well changes do not redraw the map.
            IsEachField = Block != null ? !Block.IsSameField : false;
            var firstwell = Block != null ? Block.WellList.FirstOrDefault() : null;
            // The map starts on the block's first well, or on none, with the currently selected
            // fields checked in Multi mode. ChangeField is its change callback.
            FieldMapViewModel.Initialize(WindowItemProvider.ViewMeasurement, firstwell, null, new HashSet<int>(SelectedValueList), FieldMapViewModel.EMode.Multi, ChangeField);
            // The veto function is attached after the map's Initialize, so every later toggle on
            // the map goes through CanChangeField.
            FieldMapViewModel.CanChangeValFunc = CanChangeField;

            suspendChangeFieldAct = false;
        }
        /// <summary>
        /// 画面設定項目を制御オブジェクトに格納します。
        /// </summary>
        public override void UpdateSource()
        {
            source.Clear();

            // Only All and Selection write anything after the Clear, because Range was removed
            // from this instance's modes.
            if (SelectMode == RangeSettingControl.ModeType.All)
            {
                source.FieldTarget = FieldTargetType.All;
                // All stores no ignore set at all, which Initialize reads back as "nothing
                // excluded".
                source.SameIgnoreFields = null;
            }
            else if (SelectMode == RangeSettingControl.ModeType.Selection)
            {
                source.FieldTarget = FieldTargetType.Selection;
                // Selection saves the excluded fields, not the selected ones. It stores them in a
                // new HashSet, so later edits to UnselectedValueList do not reach the saved
                // settings.
                source.SameIgnoreFields = new HashSet<int>(UnselectedValueList);

            }
        }



        /// <summary>
        /// フィールドマップを★（チェック状態）と同期させます。
        /// </summary>
        internal void SyncFieldMap()
        {
            // The previous flag value is saved and restored rather than cleared. A call made from
            // inside another suspended section, such as ChangeSelectWell, therefore leaves the
            // flag raised.
            var saveAct = suspendChangeFieldAct;
            suspendChangeFieldAct = true;

            var HashSetSelectedValueList = new HashSet<int>();
            var HashSetUnselectedValueList = new HashSet<int>();

            foreach (var field in SelectedValueList)
            {
                HashSetSelectedValueList.Add(field);
            }
            foreach (var field in UnselectedValueList)
            {
                HashSetUnselectedValueList.Add(field);
            }
            // Selected fields are checked first and unselected ones then unchecked. With the flag
            // raised, CanChangeField allows both even outside Selection mode, and ChangeField
            // ignores them.
            FieldMapViewModel.SelectField(HashSetSelectedValueList, true);
            FieldMapViewModel.SelectField(HashSetUnselectedValueList, false);

            suspendChangeFieldAct = saveAct;
        }

        /// <summary>
        /// フィールドの変更ができるかを判定します。
        /// </summary>
        /// <param name="fieldIndex"></param>
        /// <param name="changeVal"></param>
        /// <returns></returns>
        private bool CanChangeField(int fieldIndex, bool changeVal)
        {
            // Programmatic changes always pass. User clicks are allowed only in Selection mode, so
            // in All mode the map cannot be edited.
            if (suspendChangeFieldAct) return true;

            //選択モードならば操作可能。
            return SelectMode == RangeSettingControl.ModeType.Selection;
        }


        /// <summary>
        /// フィールドマップでフィールドを操作された場合の動作を行います。
        /// </summary>
        /// <param name="fieldIndex"></param>
        /// <param name="changeVal"></param>
        private void ChangeField(int fieldIndex, bool changeVal)
        {
            // Returning here during programmatic updates stops map syncing from moving fields
            // between the lists.
            if (suspendChangeFieldAct) return;

            var save = suspendChangeFieldAct;
            suspendChangeFieldAct = true;
            if (changeVal)
            {
                // Checking a field moves its index from the unselected list to the selected list;
                // unchecking moves it back the other way.
                RangeSettingControl.ExcahngeIndex(new List<int> { fieldIndex }, UnselectedValueList, SelectedValueList, 0);
            }
            else
            {
                RangeSettingControl.ExcahngeIndex(new List<int> { fieldIndex }, SelectedValueList, UnselectedValueList, 0);
            }

            // The owner's callback runs while the flag is still raised, so any map update it
            // causes is not fed back into ChangeField.
            OnChangeSelectedListEventAct();

            suspendChangeFieldAct = save;
        }

        /// <summary>
        /// ウェルが変更された場合の動作を行います。
        /// </summary>
        /// <param name="well"></param>
        /// <param name="wellName"></param>
        public void ChangeSelectWell(MeasurementWell well, string wellName)
        {
            // Well changes are ignored unless IsEachField is true.
            if (!IsEachField) return;

            bool save = suspendChangeFieldAct;
            suspendChangeFieldAct = true;

            SelectWellName = wellName;

            // The map switches to the new well, and SyncFieldMap then re-applies the current
            // lists. Those lists are single shared collections, not kept per well.
            FieldMapViewModel.UpdateSelectWell(well);
            SyncFieldMap();

            suspendChangeFieldAct = save;
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        public RangeFieldsSameWellViewModel()
        {
            // The field map is created once here so that Initialize can configure it. Unselected
            // fields get a gray border and a gray fill at alpha 75 out of 255.
            fieldMapViewModel = new FieldMapViewModel()
            {
                UnselectedBorderColor = Brushes.Gray,
                UnselectedColor = new SolidColorBrush(new Color() { R = Brushes.Gray.Color.R, G = Brushes.Gray.Color.G, B = Brushes.Gray.Color.B, A = 75 }),
            };
        }
        #endregion
    }
}
