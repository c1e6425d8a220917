/*
 * Coordinates the two field editors of a range setting: a same-well editor for fields shared by
 * all wells and an each-well editor for per-well choices, both working on one AnalysisFields
 * object. Initialize builds both editors and points the same-well map at the each-well editor's
 * current well. It then subscribes to mode and well changes, and Dispose removes those
 * subscriptions. UpdateSource writes the same-well settings first, then either stores or resets
 * the per-well values depending on whether Selection mode is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RangeFieldsViewModel : ViewModelBase, IDisposable
    {
        #region バインディングプロパティ
        /// <summary>
        /// セッティング値
        /// </summary>
        public AnalysisFields Source
        {
            get { return source; }
            set { source = value; RaisePropertyChanged("Source"); }
        }
        private AnalysisFields source;

        /// <summary>
        /// 同一ウェルSameウェルsame Well
        /// </summary>
        public RangeFieldsSameWellViewModel SameWellViewModel
        {
            get { return sameWellViewModel; }
            set { sameWellViewModel = value; RaisePropertyChanged("SameWellViewModel"); }
        }
        private RangeFieldsSameWellViewModel sameWellViewModel;

        /// <summary>
        /// なんとかウェルeach well
        /// </summary>
        public RangeFieldsEachWellViewModel EachWellViewModel
        {
            get { return eachWellViewModel; }
            set { eachWellViewModel = value; RaisePropertyChanged("EachWellViewModel"); }
        }
        private RangeFieldsEachWellViewModel eachWellViewModel;
        #endregion
        #region 実行処理
        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        /// <param name="measutementData"></param>
        /// <param name="setting"></param>
        /// <param name="wells"></param>
        /// <param name="ch"></param>
        /// <param name="useClone"></param>
        public void Initialize(MeasurementDataProvider measutementData, AnalysisFields setting, AnalysisWells wells, ChannelSetting ch, bool useClone = true)
        {

            // With useClone, both editors work on the object returned by Clone rather than on
            // setting itself.
            Source = useClone ? setting.Clone() as AnalysisFields : setting;

            var sameWellVM = new RangeFieldsSameWellViewModel();
            sameWellVM.Initialize(this.source);
            SameWellViewModel = sameWellVM;

            var eachWellVM = new RangeFieldsEachWellViewModel();
            eachWellVM.Initialize(measutementData, source, wells, ch, source.SameIgnoreFields);
            // Per-well image updates start enabled only for a Selection field target, matching
            // what SameWellViewModel_ChangeMode does on later mode changes.
            eachWellVM.IsUpdateImage = setting.FieldTarget == FieldTargetType.Selection;
            EachWellViewModel = eachWellVM;
            // This is called directly once, so the same-well map shows the each-well editor's
            // current well before any ChangeWell event fires.
            EachWellViewModel_ChangeWell(eachWellVM.SelectWell_ImageView);

            //SameIgnoreMode変更時の処理
            SameWellViewModel.ChangeMode += SameWellViewModel_ChangeMode;

            //EachWellModeでウェル変更時の処理
            EachWellViewModel.ChangeWell += EachWellViewModel_ChangeWell;
        }


        /// <summary>
        /// 画面設定したプロパティを制御オブジェクトに反映します。
        /// </summary>
        public void UpdateSource()
        {
            // Same-well values go first. The each-well part is then saved only in Selection mode;
            // otherwise ResetSource is called instead.
            SameWellViewModel.UpdateSource();

            //Each値を登録
            if (sameWellViewModel.SelectMode == RangeSettingControl.ModeType.Selection)
            {
                EachWellViewModel.UpdateSource();
            }
            else
            {
                EachWellViewModel.ResetSource();
            }
        }

        /// <summary>
        /// Runs on every SelectMode assignment of the same-well editor. Selection turns per-well
        /// images on and refreshes them, any other mode turns them off and stops loading, and the
        /// field map is then resynced with the lists.
        /// </summary>
        private void SameWellViewModel_ChangeMode(RangeSettingControl.ModeType mode)
        {
            //Modeが変わった時に必ずするべき処理

            //イメージビューの表示・非表示処理
            if (mode == RangeSettingControl.ModeType.Selection)
            {
                EachWellViewModel.IsUpdateImage = true;
                EachWellViewModel.UpdateImage();
            }
            else
            {
                EachWellViewModel.IsUpdateImage = false;
                EachWellViewModel.StopLoadImage();
            }
            SameWellViewModel.SyncFieldMap();
        }

        /// <summary>
        /// SameFieldのSameで扱うフィールド情報を更新します。
        /// </summary>
        public void UpdateSameIgnoreList()
        {
            // The current excluded fields are passed as a new set, so the each-well editor holds
            // its own collection rather than the live list.
            EachWellViewModel.UpdateSameIgnoreList(new HashSet<int>(SameWellViewModel.UnselectedValueList));
        }

        /// <summary>
        /// ウェル変更を処理します。
        /// </summary>
        /// <param name="well"></param>
        internal void ChangeWell(MeasurementContainerControl.WellData well)
        {
            // Finds the block well with the same column and row. SingleOrDefault yields null when
            // nothing matches and throws if more than one well matches; a null block or a null
            // well also gives null.
            var newwell = SameWellViewModel.Block != null && well != null ? SameWellViewModel.Block.WellList.SingleOrDefault((item) => { return item.Well.Column == well.Column && item.Well.Row == well.Row; }) : null;
            EachWellViewModel_ChangeWell(newwell);
        }

        private void EachWellViewModel_ChangeWell(MeasurementWell well)
        {
            // A null well gives a null name, and both are passed through to the same-well editor.
            var name = well != null ? PF.Utility.WellNameConvertor.ColRowToWellName(well.Well.Column, well.Well.Row, EachWellViewModel.WellNameMode, ".") : null;
            SameWellViewModel.ChangeSelectWell(well, name);
        }

        public void Dispose()
        {
            // Removes the handlers attached in Initialize so the child editors no longer reference
            // this object, then disposes the each-well editor.
            SameWellViewModel.ChangeMode -= SameWellViewModel_ChangeMode;
            EachWellViewModel.ChangeWell -= EachWellViewModel_ChangeWell;
            EachWellViewModel.Dispose();
        }
        #endregion
    }
}
