/*
 * Keeps the field part of an analysis protocol's range setting in step with a multi-select field
 * map and, for blocks whose wells have different fields, a well picker. Initialize reads the
 * current measurement block and copies its field bounds into the base class. It fills the base
 * class's selected and unselected lists from the protocol's ignored fields, then hands those lists
 * to the field map with ChangeField and CanChangeField as callbacks. A click on the map moves one
 * field between the lists and writes them back through UpdateSelectMode. Mode changes and well
 * changes push the lists out to the map through SyncFieldMap. The isInitialize and
 * suspendChangeFieldAct flags mark the stretches in which map callbacks are ignored, so internal
 * updates do not loop back into the protocol.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using Welbetor.LS.PFAnalysis.Model;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFAnalysis.Utility;
using System.Text;
using System;
using System.Windows;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class FieldRangeNavigatorViewModel : RangeNavigatorViewModel
    {
        private bool suspendChangeFieldAct = false; // ignores field map changes while the selection is updated internally
        private AnalysisFields source;
        private FieldMapViewModel fieldMapViewModel;
        private bool isEachField;
        private MeasurementContainerViewModel containerViewModel;
        private string selectWellName;
        private Visibility rangeFieldsButtonVisibility;

        /// <summary>
        /// Command for opening set up window
        /// </summary>
        public ICommand RangeFieldsCommand
        {
            get { return WindowItemProvider.ViewCommands.RangeFieldsCommand; }
        }

        public AnalysisFields Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
            }
        }
        public FieldMapViewModel FieldMapViewModel
        {
            get { return fieldMapViewModel; }
            set
            {
                fieldMapViewModel = value;
                RaisePropertyChanged("FieldMapViewModel");
            }
        }
        public bool IsEachField
        {
            get { return isEachField; }
            set
            {
                isEachField = value;
                RaisePropertyChanged("IsEachField");
            }
        }
        public MeasurementContainerViewModel ContainerViewModel
        {
            get { return containerViewModel; }
            set
            {
                containerViewModel = value;
                RaisePropertyChanged("ContainerViewModel");
            }
        }
        public string SelectWellName
        {
            get { return selectWellName; }
            set
            {
                selectWellName = value;
                RaisePropertyChanged("SelectWellName");
            }
        }
        public Visibility RangeFieldsButtonVisibility
        {
            get { return rangeFieldsButtonVisibility; }
            set
            {
                rangeFieldsButtonVisibility = value;
                RaisePropertyChanged("RangeFieldsButtonVisibility");
            }
        }

        /// <summary>
        /// Unselected cells get gray at alpha 75 of 255, a faint tint behind a solid gray border.
        /// </summary>
        public FieldRangeNavigatorViewModel() : base()
        {
            fieldMapViewModel = new FieldMapViewModel() { UnselectedBorderColor = Brushes.Gray };
            fieldMapViewModel.UnselectedColor = new SolidColorBrush(Color.FromArgb(75, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B));

            containerViewModel = new MeasurementContainerViewModel();
        }

        /// <summary>
        /// Returns at once on a null protocol. Both flags stay raised for the whole body, so the
        /// field map's Initialize, which receives ChangeField, cannot write back into the protocol
        /// while the lists are being built.
        /// </summary>
        public override void Initialize(AnalysisProtocol protocol, Visibility buttonVisibility = Visibility.Visible)
        {
            if (protocol == null) { return; }
            isInitialize = true;
            suspendChangeFieldAct = true;

            RangeFieldsButtonVisibility = buttonVisibility;
            MeasurementDataProvider provider = WindowItemProvider.ViewMeasurement;
            // sameBlock is worked out before Block is replaced, so reopening on the same block
            // keeps the well the map already showed, while a new block starts at its first well.
            bool sameBlock = Block != null && Block == provider.MeasurementBlock;
            Block = provider.MeasurementBlock;
            Protocol = protocol;

            MinimumSelectedCount = 1;
            SetStartSelectedValue = SetSelectModeValue;
            source = protocol.AnalysisRangeSetting.AnalysisFields;

            // Only All and Selection are offered; UpdateRangeMode does nothing in this class.
            ModeList.Remove(RangeSettingControl.ModeType.Range);

            // Every target other than All (Selection, Is, IsInclude as written by UpdateSelectMode)
            // analyses the fields outside SameIgnoreFields, so it maps to Selection.
            SelectMode = Source.FieldTarget == FieldTargetType.All ? RangeSettingControl.ModeType.All : RangeSettingControl.ModeType.Selection;
            // Order matters: the bounds are set before InitSelectSetting fills the lists from
            // SameIgnoreFields, and UpdateViewItems and the field map read those lists afterwards.
            InitRangeSetting(protocol);
            InitSelectSetting();

            UpdateViewItems();

            // FieldMapviewModel Set.
            MeasurementWell selectWell = sameBlock ? FieldMapViewModel.SelectWell : Block?.WellList.FirstOrDefault();
            // True only when the block reports that its wells have differing fields; a null block
            // gives false.
            IsEachField = Block != null ? Block.IsSameField == false : false;
            FieldMapViewModel.Initialize(WindowItemProvider.ViewMeasurement, selectWell, null, new HashSet<int>(SelectedValueList), FieldMapViewModel.EMode.Multi, ChangeField);
            FieldMapViewModel.CanChangeValFunc = CanChangeField;

            // Container
            if (Block != null && selectWell != null && IsEachField)
            {
                // The well picker is only filled when fields differ per well, and it starts with
                // the chosen well as its single selected point, X being the column and Y the row.
                SelectWellName = selectWell != null ? WellNameConvertor.ColRowToWellName(selectWell.Well.Column, selectWell.Well.Row, ContainerViewModel.WellCaptionMode, ".") : null;
                ContainerViewModel.Initialize(provider.Source.SampleContainer, Block.WellList);
                ContainerViewModel.SelectedWellList = new List<PointInt>()
                {
                    new PointInt()
                    {
                        X = selectWell.Well.Column,
                        Y = selectWell.Well.Row
                    }
                };
            }
            else { ContainerViewModel.Initialize(null, null); }

            suspendChangeFieldAct = false;
            isInitialize = false;
        }

        /// <summary>
        /// Sets only the bounds, from the block's FMin and FMax, or 1 to 1 without a block; the
        /// protocol argument is not read.
        /// </summary>
        internal override void InitRangeSetting(AnalysisProtocol protocol)
        {
            MinValue = Block != null ? Block.FMin : 1;
            MaxValue = Block != null ? Block.FMax : 1;
        }

        /// <summary>
        /// Set items to list source
        /// </summary>
        internal override void InitSelectSetting()
        {
            // The ignored-field set stored in the protocol is handed over as it is, including a
            // null set as written by UpdateAllMode.
            InitSelectSetting_Base(Source.SameIgnoreFields, true);
        }

        /// <summary>
        /// Copies both lists into sets and marks the map, selected fields first and unselected ones
        /// second; with the flag raised, any ChangeField call this triggers returns early instead
        /// of moving the field again.
        /// </summary>
        private void SyncFieldMap()
        {
            // The flag is saved and restored rather than cleared, so a call made inside another
            // suppressed stretch, such as UpdateWell, leaves the outer suppression in place.
            bool oldSuspend = suspendChangeFieldAct;
            suspendChangeFieldAct = true;

            HashSet<int> selectedSet = new HashSet<int>();
            HashSet<int> unselectedSet = new HashSet<int>();
            foreach (int field in SelectedValueList) { selectedSet.Add(field); }
            foreach (int field in UnselectedValueList) { unselectedSet.Add(field); }
            FieldMapViewModel.SelectField(selectedSet, true);
            FieldMapViewModel.SelectField(unselectedSet, false);

            suspendChangeFieldAct = oldSuspend;
        }

        /// <summary>
        /// Returns without change when there is no block. SelectMin and SelectMax are the first and
        /// last entries of the analysed field list, and ViewRange is its count. For example, a list
        /// of 1, 2, 5, 6 gives 1, 6 and "4".
        /// </summary>
        private void UpdateViewItems()
        {
            if (Block == null) { return; }
            List<int> analysisList = source.GetFieldList(Block.FMin, Block.FMax).ToList();
            SelectMin = analysisList[0];
            SelectMax = analysisList[analysisList.Count - 1];
            UpdateDetailView(analysisList);
            ViewRange = analysisList.Count.ToString();
        }

        /// <summary>
        /// Runs when another well is picked. The block's well with the same column and row is found
        /// (SingleOrDefault, so two matches would throw), and the map is pointed at it. The map is
        /// then re-marked from the same shared lists, since one field selection serves every well.
        /// A null wellData or no match gives a null well and a null name.
        /// </summary>
        public void UpdateWell(MeasurementContainerControl.WellData wellData)
        {
            bool oldSuspend = suspendChangeFieldAct;
            suspendChangeFieldAct = true;

            MeasurementWell selectWell = Block != null && wellData != null ? Block.WellList.SingleOrDefault(item => item.Well.Column == wellData.Column && item.Well.Row == wellData.Row) : null;
            FieldMapViewModel.UpdateSelectWell(selectWell);
            SyncFieldMap();
            SelectWellName = selectWell != null ? WellNameConvertor.ColRowToWellName(selectWell.Well.Column, selectWell.Well.Row, ContainerViewModel.WellCaptionMode, ".") : null;

            suspendChangeFieldAct = oldSuspend;
        }

        /// <summary>
        /// Update detail view
        /// </summary>
        internal override void UpdateDetailView()
        {
            if (source == null) { return; } // it's probably default settings, there may be time to bind so do nothing
            List<int> analysisList = source.GetFieldList(Block.FMin, Block.FMax).ToList();
            UpdateDetailView(analysisList);
        }
        /// <summary>
        /// Appends RangeHeader, " Field:" and each field followed by ", ", then cuts the last two
        /// characters. Example: fields 2 and 3 build "header Field:2, 3, " and show "header
        /// Field:2, 3".
        /// </summary>
        private void UpdateDetailView(List<int> analysisList)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(RangeHeader + " Field:");
            foreach (int analysisPosition in analysisList)
            {
                builder.Append(analysisPosition + ", ");
            }
            int lengthOffset = builder.Length > 0 ? 2 : 0;
            DetailView = builder.ToString(0, builder.Length - lengthOffset);
        } 

        #region change source event

        /// <summary>
        /// Entering Selection resets the lists to one default field selected and the rest
        /// unselected. It writes that to the protocol without touching the map, then rebuilds the
        /// lists from what was written, so protocol and lists agree. The map is re-marked once at
        /// the end for either branch.
        /// </summary>
        protected override void ChangeSelectMode()
        {
            if (SelectMode == RangeSettingControl.ModeType.Selection)
            {
                SetStartSelectedValue(SelectedValueList, UnselectedValueList, GetDefaultSelectedModeValue);
                UpdateSelectMode(false);
                InitRangeSetting(Protocol);
                InitSelectSetting();
            }
            else { base.ChangeSelectMode(); }

            SyncFieldMap();
        }

        /// <summary>
        /// Approves a map click before it takes effect. Selecting is always allowed, but
        /// deselecting only while more than MinimumSelectedCount fields are selected, so with the
        /// minimum of 1 the last selected field cannot be cleared. Every change is approved during
        /// initialization or suppression, so programmatic marking is never blocked.
        /// </summary>
        private bool CanChangeField(int fieldIndex, bool changeVal)
        {
            if (isInitialize || suspendChangeFieldAct) { return true; }
            return changeVal || SelectedValueList.Count > MinimumSelectedCount;
        }

        /// <summary>
        /// Moves the clicked field between the lists, passing MinimumSelectedCount as the last
        /// argument when taking it out of the selected list and 0 when adding it. The map already
        /// shows the click, so UpdateSelectMode is told not to re-sync it.
        /// </summary>
        private void ChangeField(int fieldIndex, bool changeVal)
        {
            if (isInitialize || suspendChangeFieldAct) { return; }

            if (changeVal) { RangeSettingControl.ExcahngeIndex(new List<int>() { fieldIndex }, UnselectedValueList, SelectedValueList, 0); }
            else { RangeSettingControl.ExcahngeIndex(new List<int>() { fieldIndex }, SelectedValueList, UnselectedValueList, MinimumSelectedCount); }

            UpdateSelectMode(false);
        }

        internal override void UpdateAllMode()
        {
            if (isInitialize) { return; }

            // With no ignore set stored, every field between the block's FMin and FMax is
            // analysed.
            source.FieldTarget = FieldTargetType.All;
            source.SameIgnoreFields = null;

            UpdateViewItems();
        }
        internal override void UpdateRangeMode()
        {
            // not support this mode
        }
        internal override void UpdateSelectMode()
        {
            UpdateSelectMode(true);
        }

        /// <summary>
        /// Stores the unselected list as the ignore set with target IsInclude, which Initialize
        /// maps back to Selection mode. The set is a new copy, so later list edits do not reach the
        /// protocol until this runs again. OnChangeSetting is raised last, after the summary is
        /// refreshed.
        /// </summary>
        internal void UpdateSelectMode(bool updateFieldMap)
        {
            if (isInitialize) { return; }

            source.FieldTarget = FieldTargetType.IsInclude;
            source.SameIgnoreFields = new HashSet<int>(UnselectedValueList);

            UpdateViewItems();
            if (updateFieldMap) { SyncFieldMap(); }

            OnChangeSetting();
        }

        /// <summary>
        /// For re-initialize range selector
        /// </summary>
        /// <param name="selectedList"></param>
        /// <param name="unselectedList"></param>
        /// <param name="getFirstVal"></param>
        private void SetSelectModeValue(ObservableCollection<int> selectedList, ObservableCollection<int> unselectedList, Func<int> getFirstVal)
        {
            // Every field in the block's range except the value from getFirstVal goes to the
            // unselected list, and the selected list is not touched here. Example: FMin 1, FMax 4
            // and a first value of 2 leave 1, 3 and 4 unselected. Without a block the unselected
            // list is just emptied.
            int firstChannel = getFirstVal();

            unselectedList.Clear();
            if (Block != null)
            {
                for (int channel = Block.FMin; channel <= Block.FMax; channel++)
                {
                    if (firstChannel != channel) { unselectedList.Add(channel); }
                }
            }
        }
        #endregion
    }
}
