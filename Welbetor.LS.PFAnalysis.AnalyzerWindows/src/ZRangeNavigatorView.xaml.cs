/*
 * Keeps the Z-stack part of an analysis protocol's range setting in step with a range control, a
 * multi-select Z slice selector and a readout of the chosen depth in micrometres. Initialize reads
 * the block, its first channel and the refractive indices, and maps the stored target to a mode.
 * It fills the base class's lists from the stored range, then gives the selected slices to the
 * selector with ChangeZ and CanChangeZIndex as callbacks. Slice clicks become a first-to-last span
 * written back through UpdateRangeMode, which rebuilds the lists, refreshes the readout and error
 * state, and may close 3D analysis data. The isInitialize and suspendChangeZAct flags mark the
 * stretches in which selector callbacks are ignored.
 */
using System.Collections.Generic;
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
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ZRangeNavigatorViewModel : RangeNavigatorViewModel
    {
        private bool suspendChangeZAct = false; // ignores Z selector changes while the selection is updated internally
        private AnalysisZStack source;
        private Channel channel;
        private ZIndexSelecterViewModel zIndexSelecterViewModel;
        private double lensImmersionRefractiveIndex;
        private double mediumRefractiveIndex;
        private string correctedViewRange;
        private Visibility rangeZButtonVisibility;

        /// <summary>
        /// Command for opening set up window
        /// </summary>
        public ICommand RangeZCommand
        {
            get { return WindowItemProvider.ViewCommands.RangeZCommand; }
        }

        public AnalysisZStack Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
            }
        }
        /// <summary>
        /// Channel used to obtain the objective lens and Z direction information
        /// </summary>
        public Channel Channel
        {
            get { return channel; }
            set
            {
                channel = value;
                RaisePropertyChanged("Channel");
            }
        }
        public ZIndexSelecterViewModel ZIndexSelecterViewModel
        {
            get { return zIndexSelecterViewModel; }
            set
            {
                zIndexSelecterViewModel = value;
                RaisePropertyChanged("ZIndexSelecterViewModel");
            }
        }
        /// <summary>
        /// Refractive index of the lens immersion side
        /// </summary>
        public double LensImmersionRefractiveIndex
        {
            get { return lensImmersionRefractiveIndex; }
            set
            {
                lensImmersionRefractiveIndex = value;
                RaisePropertyChanged("LensImmersionRefractiveIndex");
            }
        }
        /// <summary>
        /// Refractive index of the medium
        /// </summary>
        public double MediumRefractiveIndex
        {
            get { return mediumRefractiveIndex; }
            set
            {
                mediumRefractiveIndex = value;
                RaisePropertyChanged("MediumRefractiveIndex");
            }
        }
        public string CorrectedViewRange
        {
            get { return correctedViewRange; }
            set
            {
                correctedViewRange = value;
                RaisePropertyChanged("CorrectedViewRange");
            }
        }
        public Visibility RangeZButtonVisibility
        {
            get { return rangeZButtonVisibility; }
            set
            {
                rangeZButtonVisibility = value;
                RaisePropertyChanged("RangeZButtonVisibility");
            }
        }

        /// <summary>
        /// Both refractive indices start at 1 and the corrected readout at "-" until Initialize
        /// finds real values; unselected slices get gray at alpha 75 of 255.
        /// </summary>
        public ZRangeNavigatorViewModel() : base()
        {
            zIndexSelecterViewModel = new ZIndexSelecterViewModel() { UnselectedBorderColor = Brushes.Gray };
            zIndexSelecterViewModel.UnselectedColor = new SolidColorBrush(Color.FromArgb(75, Colors.Gray.R, Colors.Gray.G, Colors.Gray.B));

            lensImmersionRefractiveIndex = 1;
            mediumRefractiveIndex = 1;

            correctedViewRange = "-";
        }

        /// <summary>
        /// Returns at once on a null protocol. Both flags stay raised for the whole body, so the
        /// selector's Initialize, which receives ChangeZ, cannot write back into the protocol while
        /// the lists are being built.
        /// </summary>
        public override void Initialize(AnalysisProtocol protocol, Visibility buttonVisibility = Visibility.Visible)
        {
            if (protocol == null) { return; }
            isInitialize = true;
            suspendChangeZAct = true;

            RangeZButtonVisibility = buttonVisibility;
            MeasurementDataProvider provider = WindowItemProvider.ViewMeasurement;
            Block = provider.MeasurementBlock;
            Protocol = protocol;
            // Falls back to 1 when there is no source or sample container, just as the lens index
            // below falls back to 1 when the block has no channel.
            MediumRefractiveIndex = provider.Source != null && provider.Source.SampleContainer != null ? provider.Source.SampleContainer.MediumRefractiveIndex : 1;
            SetStartSelectedValue = SetRangeModeValue;

            // channel and Z axis information
            Channel = Block != null ? Block.ChannelList.FirstOrDefault() : null;
            // 3D analysis needs at least two slices; every other target needs one.
            MinimumSelectedCount = protocol.ChannelSetting.ZTarget == ZTargetEnum.ThreeD ? 2 : 1;
            LensImmersionRefractiveIndex = Channel != null ? Channel.ObjectiveLens.ImmersionRefractiveIndex : 1;
            source = protocol.AnalysisRangeSetting.AnalysisZStack;
            // Only All and Range are offered; UpdateSelectMode does nothing in this class.
            ModeList.Remove(RangeSettingControl.ModeType.Selection);

            // The mode is found by name, so the stored ZStackTarget's name must also be a ModeType
            // name, or Enum.Parse throws ArgumentException.
            SelectMode = (RangeSettingControl.ModeType)Enum.Parse(typeof(RangeSettingControl.ModeType), Source.ZStackTarget.ToString());
            InitRangeSetting(protocol);
            InitSelectSetting();
            UpdateViewItemsAndErrorCheck();

            // ZIndeSelecterViewModel Set.
            ZTargetEnum zTarget = WindowItemProvider.EditProtocol.Source != null ? WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget : ZTargetEnum.ThreeD;
            // Without a block the selector starts with slice 1 alone selected. The target given to
            // the selector comes from the protocol being edited, or ThreeD when it has none, not
            // from the protocol argument.
            HashSet<int> zIndexSet = Block == null ? new HashSet<int> { 1 } : new HashSet<int>(source.GetZList(Block.ZMin, Block.ZMax));
            ZIndexSelecterViewModel.Initialize(WindowItemProvider.ViewMeasurement, zTarget, null, zIndexSet, ZIndexSelecterViewModel.EMode.Multi, ChangeZ);
            ZIndexSelecterViewModel.CanChangeValFunc = CanChangeZIndex;

            suspendChangeZAct = false;
            isInitialize = false;
        }
        /// <summary>
        /// With a block, other targets allow the block's ZMin to ZMax, and 1 to 1 without one. The
        /// stored range and step are then handed to the base class.
        /// </summary>
        internal override void InitRangeSetting(AnalysisProtocol protocol)
        {
            // The 2D target limits the range control to slice 1.
            if (protocol.ChannelSetting.ZTarget == ZTargetEnum.TwoD)
            {
                MinValue = 1;
                MaxValue = 1;
            }
            else
            {
                MinValue = Block != null ? Block.ZMin : 1;
                MaxValue = Block != null ? Block.ZMax : 1;
            }

            InitRangeSetting_Base(Source.ZStackRange, Source.Step);
        } 

        /// <summary>
        /// Set items to list source
        /// </summary>
        internal override void InitSelectSetting()
        {
            // The selected set is the stored Z list taken over the block's full ZMin to ZMax, or
            // slice 1 alone without a block.
            HashSet<int> zIndexSet = Block == null ? new HashSet<int> { 1 } : new HashSet<int>(source.GetZList(Block.ZMin, Block.ZMax));
            InitSelectSetting_Base(zIndexSet, false);
        }

        /// <summary>
        /// Marks selected slices first and unselected ones second. With the flag raised, any
        /// ChangeZ call this triggers returns early. The flag is restored rather than cleared, so
        /// an outer suppression survives.
        /// </summary>
        private void SyncZindex()
        {
            bool oldSuspend = suspendChangeZAct;
            suspendChangeZAct = true;

            HashSet<int> selectedSet = new HashSet<int>();
            HashSet<int> unselectedSet = new HashSet<int>();
            foreach (int z in SelectedValueList) { selectedSet.Add(z); }
            foreach (int z in UnselectedValueList) { unselectedSet.Add(z); }
            ZIndexSelecterViewModel.SelectZ(selectedSet, true);
            ZIndexSelecterViewModel.SelectZ(unselectedSet, false); 

            suspendChangeZAct = oldSuspend;
        }

        /// <summary>
        /// Summarises the slices the stored setting picks within MinValue to MaxValue: the first
        /// and last give SelectMin and SelectMax, or 0 and 0 for an empty list. IsError is set when
        /// fewer slices than MinimumSelectedCount are picked, such as one slice in 3D where 2 are
        /// needed, and controls then re-query CanExecute. UpdateRealZ comes last because it reads
        /// SelectMin and SelectMax.
        /// </summary>
        private void UpdateViewItemsAndErrorCheck()
        {
            List<int> analysisList = source.GetZList(MinValue, MaxValue).ToList();
            SelectMin = analysisList.Count > 0 ? analysisList[0] : 0;
            SelectMax = analysisList.Count > 0 ? analysisList[analysisList.Count - 1] : 0;
            UpdateDetailView(analysisList);
            IsError = analysisList.Count < MinimumSelectedCount;
            ErrorMessage = IsError ? "Please select at least two Z slice." : null;
            ForceControlToCallCanExecute();

            UpdateRealZ();
        }

        /// <summary>
        /// Turns slice indices into depth: slice 1 sits at the channel's bottom offset (0 if unset)
        /// and each further slice is one ZStep higher. Example: offset 10, ZStep 2, SelectMin 3 and
        /// SelectMax 5 give "14.0 - 18.0 um". The corrected range passes both ends through
        /// UnitConverter.GetCorrectZ with the lens immersion and medium indices. Without a channel
        /// both texts show "-".
        /// </summary>
        private void UpdateRealZ()
        {
            bool oldSuspendZindexChange = suspendChangeZAct;
            suspendChangeZAct = true;

            if (channel == null) {
                ViewRange = "-";
                CorrectedViewRange = "-";
            }
            else {
                double bottomZ = channel.ZBottomOffset.HasValue ? channel.ZBottomOffset.Value : 0;
                double minZ = bottomZ + (SelectMin - 1) * channel.ZStep;
                double maxZ = bottomZ + (SelectMax - 1) * channel.ZStep;
                string valRange = minZ.ToString("#0.0") + " - " + maxZ.ToString("#0.0") + " um";
                double minCorrectZ = UnitConverter.GetCorrectZ(minZ, lensImmersionRefractiveIndex, mediumRefractiveIndex);
                double maxCorrectZ = UnitConverter.GetCorrectZ(maxZ, lensImmersionRefractiveIndex, mediumRefractiveIndex);
                string valCorrectedRange = minCorrectZ.ToString("#0.0") + " - " + maxCorrectZ.ToString("#0.0") + " um";

                ViewRange = valRange;
                CorrectedViewRange = valCorrectedRange;
            }

            suspendChangeZAct = oldSuspendZindexChange;
        }

        /// <summary>
        /// Update detail view
        /// </summary>
        internal override void UpdateDetailView()
        {
            if (source == null) { return; } // it's probably default settings, there may be time to bind so do nothing
            List<int> analysisList = Source.GetZList(MinValue, MaxValue).ToList();
            UpdateDetailView(analysisList);
        }
        /// <summary>
        /// The two trailing characters are cut only when at least one slice was appended, so an
        /// empty list leaves "header Z:" whole. Example: slices 1, 3 and 5 show "header Z:1, 3, 5".
        /// </summary>
        private void UpdateDetailView(List<int> analysisList)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(RangeHeader + " Z:");
            foreach (int analysisPosition in analysisList)
            {
                builder.Append(analysisPosition + ", ");
            }
            int lengthOffset = analysisList.Count > 0 ? 2 : 0;
            DetailView = builder.ToString(0, builder.Length - lengthOffset);
        }

        #region change source event
        /// <summary>
        /// Whichever branch runs, the method ends by writing the range values back through
        /// UpdateRangeMode and re-marking the selector from the lists.
        /// </summary>
        protected override void ChangeSelectMode()
        {
            if (SelectMode == RangeSettingControl.ModeType.Selection)
            {
                SetStartSelectedValue(SelectedValueList, UnselectedValueList, GetDefaultSelectedModeValue);
                UpdateRangeMode(false);
                InitRangeSetting(Protocol);
                InitSelectSetting();
            }
            else { base.ChangeSelectMode(); }

            UpdateRangeMode();
            SyncZindex();
        }

        /// <summary>
        /// Selecting a slice is always allowed, but clearing one only while more than one is
        /// selected, a fixed limit rather than MinimumSelectedCount. Every change passes during
        /// initialization or suppression.
        /// </summary>
        private bool CanChangeZIndex(int zIndex, bool changeVal)
        {
            if (isInitialize || suspendChangeZAct) { return true; }
            return changeVal || SelectedValueList.Count > 1;
        }

        /// <summary>
        /// Reduces the selector's marked slices to their lowest and highest index, or 1 and 1 when
        /// none are marked; for example, marking slices 2 and 5 gives FirstValue 2 and LastValue 5.
        /// UpdateRangeMode then stores that span, rebuilds the lists and re-marks the selector from
        /// them. InitRangeSetting then reapplies the bounds and the new range to the control.
        /// </summary>
        private void ChangeZ(int zIndex, bool changeVal)
        {
            if (isInitialize || suspendChangeZAct) { return; }

            List<ZIndexSelecterItemViewModel> selectedList = ZIndexSelecterViewModel.ZList.Where(item => item.IsSelected == true).ToList();

            // isInitialize is raised only around the two assignments, so any of this class's
            // update methods reached from them return early and the range is written once
            // afterwards with both ends set.
            isInitialize = true;
            FirstValue = selectedList.Count > 0 ? selectedList.Min(item => item.Index) : 1;
            LastValue = selectedList.Count > 0 ? selectedList.Max(item => item.Index) : 1;
            isInitialize = false;
            UpdateRangeMode(true);
            InitRangeSetting(Protocol);
        }

        /// <summary>
        /// For re-initialize range selector
        /// </summary>
        /// <param name="selectedList"></param>
        /// <param name="unselectedList"></param>
        /// <param name="getFirstVal"></param>
        private void SetRangeModeValue(ObservableCollection<int> selectedList, ObservableCollection<int> unselectedList, Func<int> getFirstVal)
        {
            // Clears the unselected list and refills it with every value from the block's FMin to
            // FMax except the first value from getFirstVal; the selected list is left as it is,
            // and without a block the unselected list stays empty.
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

        internal override void UpdateAllMode()
        {
            if (isInitialize) { return; }

            // All mode stores step 1 and no range; any closing of 3D data then depends on the
            // error state just refreshed.
            source.ZStackTarget = ZStackTargetType.All;
            source.Step = 1;
            source.ZStackRange = null;
            UpdateViewItemsAndErrorCheck();

            CheckAndCloseAnalysisData();
        }
        internal override void UpdateRangeMode()
        {
            UpdateRangeMode(true);
        }
        /// <summary>
        /// Stores the control's first value, last value and step as a Range target.
        /// InitSelectSetting must follow the write because it rebuilds the selected list from
        /// source.GetZList. Pass false to skip re-marking the selector. OnChangeSetting is raised
        /// last, after the error state and any closing of analysis data.
        /// </summary>
        internal void UpdateRangeMode(bool updateZIndex)
        {
            if (isInitialize) { return; }

            source.ZStackTarget = ZStackTargetType.Range;
            source.Step = StepValue;
            source.ZStackRange = new MinMax<int>() { Min = FirstValue, Max = LastValue };
            InitSelectSetting();
            
            UpdateViewItemsAndErrorCheck();

            CheckAndCloseAnalysisData();

            if (updateZIndex) { SyncZindex(); }

            OnChangeSetting();
        }

        internal override void UpdateSelectMode()
        {
            // not support this mode
        }

        /// <summary>
        /// The Z target is read from the protocol being edited, not from the Protocol property.
        /// </summary>
        private void CheckAndCloseAnalysisData()
        {
            // In 3D mode, close the analysis data
            bool isFocalPlane = WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget == ZTargetEnum.ThreeD;
            // Existing 3D results are closed only once the new range is valid, so they
            // stay open while fewer slices than needed are chosen.
            if (isFocalPlane && IsError == false) { CloseAnalysisData(); }
        }
        #endregion

    }
}
