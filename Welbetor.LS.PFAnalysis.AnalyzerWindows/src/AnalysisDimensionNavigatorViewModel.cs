/*
 * Drives the navigator's analysis choices (Z dimension, field type, projection and binning factor)
 * and pushes each user change into an assemble-channel view model, then on to the edit protocol
 * and viewer. Initialize loads the protocol's channel setting into chViewModel, rebuilds the
 * selectable lists from cached per-enum view models, and selects the entries that match the
 * channel state. While it runs, isInitialize is set so that these selections do not write back.
 * After that, each selection setter calls its Update method, which copies the choice into
 * chViewModel, calls UpdateSourceObject, and then runs UpdateEditProtocolAndImage. The projection
 * step must run after the dimension step because it reads the selected dimension.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using GalaSoft.MvvmLight.CommandWpf;

using PFAProvider = Welbetor.LS.PFAnalysis.Provider;
using ZTarget = Welbetor.LS.PFAnalysis.Model.ZTargetEnum;
using FTarget = Welbetor.LS.PFAnalysis.Model.FTargetEnum;
using ProjectionType = Welbetor.LS.PFAnalysis.Model.ProjectionType;
using ActivateOptionSetting = Welbetor.LS.PFAnalysis.Model.ActivateOptionSetting;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnalysisDimensionNavigatorViewModel : PF.ControlLibrary.ViewModelBase
    {
        /// <summary>
        /// Holds one view model per ZTarget value, built once in the constructor. InitializeCh
        /// refills AnalysisDimensionList with these same instances, so each dimension keeps the
        /// same list object every time the navigator is re-initialized.
        /// </summary>
        private Dictionary<ZTarget, AnalysisDimensionViewModel> zTargetToAnalysisDimensionDic = new Dictionary<ZTarget, AnalysisDimensionViewModel>();
        /// <summary>
        /// Holds one view model per FTarget value, reused by InitializeFiledType in the same way.
        /// </summary>
        private Dictionary<FTarget, AnalysisFieldTypeViewModel> fTargetToFieldTypeDic = new Dictionary<FTarget, AnalysisFieldTypeViewModel>();
        /// <summary>
        /// True only while Initialize runs. Each Update method returns early while it is set, so
        /// selections made while rebuilding the lists don't write back to chViewModel or the
        /// protocol.
        /// </summary>
        private bool isInitialize = false;

        /// <summary>
        /// Sentinel entry shown when channels disagree on projection. Tuple does not overload ==,
        /// so the checks in UpdateProjection compare by reference, and a real entry that carries
        /// ProjectionType.None is not mistaken for it.
        /// </summary>
        private Tuple<string, Model.ProjectionType> mixedChannelProjection = new Tuple<string, ProjectionType>("Mixed", ProjectionType.None);

        public AnalysisDimensionNavigatorViewModel()
        {
            // Enum.GetValues yields every declared value, so each dictionary holds an entry per
            // enum member and the indexer lookups in the Initialize methods find their keys.
            foreach (var item in (ZTarget[])Enum.GetValues(typeof(ZTarget)))
            {
                var viewModel = new AnalysisDimensionViewModel();
                viewModel.BorderBrush = System.Windows.Media.Brushes.Transparent;
                viewModel.Initialize(item);
                zTargetToAnalysisDimensionDic.Add(item, viewModel);
            }

            foreach (var item in (FTarget[])Enum.GetValues(typeof(FTarget)))
            {
                var viewModel = new AnalysisFieldTypeViewModel();
                viewModel.BorderBrush = System.Windows.Media.Brushes.Transparent;
                viewModel.Initialize(item);
                fTargetToFieldTypeDic.Add(item, viewModel);
            }
        }

        #region Properties
        public ActivateOptionSetting ActivateOptionSetting => PFAProvider.AppProvider.Current.SettingProvider.ActivateOptionSetting;

        /// <summary>
        /// Command For Assemble Channel.
        /// </summary>
        public System.Windows.Input.ICommand AssembleChannelCommand => WindowItemProvider.ViewCommands.AssembleChannelCommand;

        /// <summary>
        /// Casts the shared command with as. UpdateEditProtocolAndImage executes it with an
        /// (updateImage, isCloseAnalysis, tab) tuple.
        /// </summary>
        public GalaSoft.MvvmLight.CommandWpf.RelayCommand<Tuple<bool, bool, PFAnalysis.AnalyzerWindows.PropertyViewerViewModel.TabName>> SetProtocolToViewerCommand => WindowItemProvider.ViewCommands.SetProtocolToViewerCommand as RelayCommand<Tuple<bool, bool, PropertyViewerViewModel.TabName>>;

        /// <summary>
        /// Provider of Software status
        /// </summary>
        public PFAProvider.SoftwareStatusProvider StatusProvider => PFAProvider.AppProvider.Current.StatusProvider;

        /// <summary>
        /// Provider of Logger
        /// </summary>
        public PFAProvider.LogProvider Logger => PFAProvider.AppProvider.Current.Logger;

        /// <summary>
        /// Provider of windows.
        /// </summary>
        public PFAProvider.WindowItemProvider WindowItemProvider => PFAProvider.AppProvider.Current.WindowItem;

        public PFAProvider.SingleAnalysisProvider Analyzer => PFAProvider.AppProvider.Current.Analyzer;
        
        AssembleChannelViewModel chViewModel = new AssembleChannelViewModel();
        AnalysisDimensionViewModel selectedAnalysisDimension = new AnalysisDimensionViewModel();
        ObservableCollection<AnalysisDimensionViewModel> analysisDimensionList = new ObservableCollection<AnalysisDimensionViewModel>();

        /// <summary>
        /// Get/Set ViewModel for display/edit assemble channel.
        /// </summary>
        public AssembleChannelViewModel ChViewModel
        {
            get { return chViewModel; }
            set
            { 
                chViewModel = value;
                RaisePropertyChanged("ChViewModel");
                RaisePropertyChanged("AnalysisDimension");
            }
        }

        /// <summary>
        /// AnalysisDimension For Ratiometric or Lifetime.
        /// </summary>
        public AnalysisDimensionViewModel SelectedAnalysisDimension
        {
            get { return selectedAnalysisDimension; }
            set
            {
                selectedAnalysisDimension = value;
                RaisePropertyChanged("SelectedAnalysisDimension");
                // Runs on every assignment, including the one made by InitializeCh. The
                // isInitialize guard inside UpdateAnalysisDimension keeps that one from writing
                // back.
                UpdateAnalysisDimension();
            }
        }

        public ObservableCollection<AnalysisDimensionViewModel> AnalysisDimensionList
        {
            get{ return analysisDimensionList; }
            set
            {
                analysisDimensionList = value;
                RaisePropertyChanged("AnalysisDimension");
            }
        }

        /// <summary>
        /// Projection For 2D/3D/4D.
        /// </summary>
        bool canEditProjection = false;
        public bool CanEditProjection
        {
            get { return canEditProjection; }
            set 
            { 
                canEditProjection = value;
                RaisePropertyChanged("CanEditProjection");
            }
        }

        ObservableCollection<Tuple<string, ProjectionType>> projectionList = new ObservableCollection<Tuple<string, ProjectionType>>();
        public ObservableCollection<Tuple<string, ProjectionType>> ProjectionList
        {
            get{ return projectionList; }
            set 
            { 
                projectionList = value;
                RaisePropertyChanged("ProjectionList");
            }
        }

        Tuple<string, ProjectionType> selectedProjection = null;
        public Tuple<string, ProjectionType> SelectedProjection
        { 
            get 
            {
                return selectedProjection;
            }
            set
            {
                selectedProjection = value;
                RaisePropertyChanged("SelectedProjection");
                // Applies the choice to the channels unless the navigator is initializing,
                // projection is not editable, or the Mixed sentinel is chosen.
                UpdateProjection();
            }
        }

        bool isEnableField_Tile = true;
        public bool IsEnableField_Tile
        {
            get { return isEnableField_Tile; }
            set
            {
                isEnableField_Tile = value;
                RaisePropertyChanged("IsEnableField_Tile");
            }
        }

        AnalysisFieldTypeViewModel selectedAnalysisFieldType = new AnalysisFieldTypeViewModel();
        ObservableCollection<AnalysisFieldTypeViewModel> analysisFieldTypeList = new ObservableCollection<AnalysisFieldTypeViewModel>();

        public AnalysisFieldTypeViewModel SelectedAnalysisFieldType
        {
            get { return selectedAnalysisFieldType; }
            set
            {
                selectedAnalysisFieldType = value;
                RaisePropertyChanged("SelectedAnalysisFieldType");
                UpdateAnalysisFieldType();
            }
        }

        public ObservableCollection<AnalysisFieldTypeViewModel> AnalysisFieldTypeList
        {
            get { return analysisFieldTypeList; }
            set
            {
                analysisFieldTypeList = value;
                RaisePropertyChanged("AnalysisFieldTypeList");
            }
        }

        /// <summary>
        /// BinningFactor ComboBoxItemsSource.
        /// </summary>
        public ObservableCollection<int>  BinningFactors
        {
            get
            {
                // Falls back to a new empty collection on each call when chViewModel is null, so
                // bindings get an empty list instead of null.
                if(chViewModel == null){ return new ObservableCollection<int>();}
                return chViewModel.BinningFactors;
            }
        }

        /// <summary>
        /// Nullable so that Initialize can pass through null. UpdateBinningFactor reads .Value, so
        /// outside initialization this must hold a value.
        /// </summary>
        int? binningFactor = 1;
        /// <summary>
        /// SelectedBinning Factor.
        /// </summary>
        public int? BinningFactor
        {
            get { return binningFactor; }
            set
            {
                binningFactor = value;
                RaisePropertyChanged("BinningFactor");
                UpdateBinningFactor();
            }
        }


        #endregion

        /// <summary>
        /// Initialize Assemble Channel Tree.(Called When Measurement Metadata Loaded.)
        /// </summary>
        public void Initialize(PFAProvider.MeasurementDataProvider measurement, Model.AnalysisProtocol protocol)
        {
            // Order matters here. InitializeCh sets selectedAnalysisDimension, which
            // InitializeProjection then reads to decide whether projection is editable.
            isInitialize = true;
            InitializeCh(protocol);
            InitializeProjection(measurement);
            InitializeFiledType(protocol);

            // Both assignments raise BinningFactor change notifications. Because isInitialize is
            // still true, neither reaches UpdateBinningFactor, so the null step never hits
            // BinningFactor.Value.
            BinningFactor = null;
            BinningFactor = chViewModel.BinningFactor;
            // The flag is cleared only here, so user changes after this point flow through the
            // Update methods.
            isInitialize = false;
        }

        void InitializeCh(Model.AnalysisProtocol protocol)
        {
            chViewModel.Initialize(protocol.ChannelSetting, true);

            AnalysisDimensionList.Clear();
            // TwoD is always offered; ThreeD and Slice are offered only when the channel model
            // enables them. For example, with only ThreeD enabled the list becomes [TwoD, ThreeD].
            AnalysisDimensionList.Add(zTargetToAnalysisDimensionDic[ZTarget.TwoD]);
            if(chViewModel.IsEnableAnalysisDimension_3D)
            {
                AnalysisDimensionList.Add(zTargetToAnalysisDimensionDic[ZTarget.ThreeD]);
            }
            if(chViewModel.IsEnableAnalysisDimension_Slice)
            {
                AnalysisDimensionList.Add(zTargetToAnalysisDimensionDic[ZTarget.Slice]);
            }
            // Selects the entry whose dimension matches the channel model. If that dimension was
            // not added, for example Slice while Slice is disabled, the selection becomes null.
            SelectedAnalysisDimension = AnalysisDimensionList.SingleOrDefault(item => chViewModel.AnalysisDimension == item.AnalysisDimension);
        }

        void InitializeProjection(PFAProvider.MeasurementDataProvider measurement)
        {
            // A null selection makes the null-conditional comparison false, so projection stays
            // non-editable.
            bool isSingleDimension = this.selectedAnalysisDimension?.AnalysisDimension == ZTarget.TwoD ? true : false;
            bool isEnableProjection = (measurement.MeasurementBlock?.Type == Welbetor.LS.PFData.MetaData.MeasurementBlockType.ThreeD_Each_Z) ? true : false;
            // Projection is editable only for TwoD analysis of a ThreeD_Each_Z block. Otherwise
            // ProjectionList stays empty after the Clear below, and SelectedProjection keeps its
            // previous value.
            CanEditProjection = isSingleDimension && isEnableProjection;
            ProjectionList.Clear();

            // Only Single Dimension we update channel projection.
            var targetCh = chViewModel.ChList != null ? chViewModel.ChList.FirstOrDefault() : null;
            if(targetCh != null && CanEditProjection)
            {
                // The offered choices come from the first channel's valid projections only.
                foreach (var item in targetCh.ValidProjectionList)
                {
                    ProjectionList.Add(new Tuple<string, ProjectionType>(item.ProjectionStr, item.Source));
                }
                bool isEqualAll = true;
                ProjectionType selectProjection = targetCh.SelectedProjection.Source;
                // Compares every channel, the first one included, against the first channel's
                // projection, so a single channel always counts as uniform. For example, two
                // channels with different SelectedProjection.Source values set isEqualAll to
                // false.
                foreach (var item in chViewModel.ChList)
                {
                    if (selectProjection != item.SelectedProjection.Source)
                    {
                        isEqualAll = false;
                        break;
                    }
                }

                if(isEqualAll)
                {
                    // Becomes null when the shared source is not among the first channel's valid
                    // projections.
                    this.SelectedProjection = ProjectionList.SingleOrDefault(item => item.Item2 == selectProjection);
                }
                else
                {
                    // Puts the sentinel at index 0 and selects it. UpdateProjection ignores the
                    // sentinel, so showing the mixed state changes no channel.
                    ProjectionList.Insert(0, mixedChannelProjection);
                    this.SelectedProjection = mixedChannelProjection;
                }
            }
        }

        void InitializeFiledType(Model.AnalysisProtocol protocol)
        {
            // Tile is still added to the list below when this is false. The flag is exposed as a
            // separate property.
            IsEnableField_Tile = WindowItemProvider.ViewMeasurement.HasExMetadata;

            AnalysisFieldTypeList.Clear();
            AnalysisFieldTypeList.Add(fTargetToFieldTypeDic[FTarget.Single]);
            AnalysisFieldTypeList.Add(fTargetToFieldTypeDic[FTarget.Tile]);
            // Selects the entry matching the channel model's field type, or null if none matches.
            SelectedAnalysisFieldType = AnalysisFieldTypeList.SingleOrDefault(item => chViewModel.FieldAnalysisType == item.AnalysisFieldType);
        }

        void UpdateBinningFactor()
        {
            if(this.isInitialize){ return;}

            // .Value throws if BinningFactor is null. The null assignment in Initialize is stopped
            // by the guard above.
            chViewModel.BinningFactor = BinningFactor.Value;
            // Every Update method follows the same sequence: copy the choice into chViewModel,
            // call UpdateSourceObject, then push to the protocol and viewer.
            chViewModel.UpdateSourceObject();
            UpdateEditProtocolAndImage(updateImage: true, isCloseAnalysis: true);
        }

        void UpdateAnalysisDimension()
        {
            if(this.isInitialize || selectedAnalysisDimension == null) { return; }

            // Entries without a dimension value are ignored, leaving the channel model unchanged.
            if(selectedAnalysisDimension.AnalysisDimension.HasValue)
            {
                this.chViewModel.AnalysisDimension = selectedAnalysisDimension.AnalysisDimension.Value;
                chViewModel.UpdateSourceObject();

                UpdateEditProtocolAndImage(updateImage: true, isCloseAnalysis: true);
            }
        }

        void UpdateProjection()
        {
            // The sentinel check compares by reference, so selecting Mixed leaves each channel's
            // own projection untouched.
            if (this.isInitialize || !this.CanEditProjection || this.SelectedProjection == this.mixedChannelProjection) { return; }

            foreach (var ch in chViewModel.ChList)
            {
                // Each channel looks up the chosen source in its own valid list. A channel that
                // lacks that source keeps its current projection.
                var projection = ch.ValidProjectionList.FirstOrDefault(item => item.Source == selectedProjection.Item2);
                if(projection != null)
                {
                    ch.SelectedProjection = projection;
                }
            }
            chViewModel.UpdateSourceObject();

            UpdateEditProtocolAndImage(updateImage: true, isCloseAnalysis: true);

            // Drops the sentinel once a real projection has been applied. Remove does nothing when
            // the sentinel is absent.
            ProjectionList.Remove(this.mixedChannelProjection);
        }

        void UpdateAnalysisFieldType()
        {
            if (this.isInitialize || selectedAnalysisFieldType == null) { return; }

            if (selectedAnalysisFieldType.AnalysisFieldType.HasValue)
            {
                this.chViewModel.FieldAnalysisType = selectedAnalysisFieldType.AnalysisFieldType.Value;
                chViewModel.UpdateSourceObject();

                UpdateEditProtocolAndImage(updateImage: true, isCloseAnalysis: true);
            }
        }

        void UpdateEditProtocolAndImage(bool updateImage, bool isCloseAnalysis)
        {
            var measurement = WindowItemProvider.ViewMeasurement;
            var block = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // Rebuilds the edit protocol's channel setting from the channel model's source,
            // together with the measurement and its current block.
            WindowItemProvider.EditProtocol.SetChannel(this.chViewModel.GetSource(), measurement.Source, block);

            // The viewer is refreshed only if the command allows it. This method always passes
            // TabName.None.
            if (SetProtocolToViewerCommand.CanExecute(null))
            {
                SetProtocolToViewerCommand.Execute(new Tuple<bool, bool, PFAnalysis.AnalyzerWindows.PropertyViewerViewModel.TabName>(updateImage, isCloseAnalysis, PropertyViewerViewModel.TabName.None));
            }
        }

    }

}
