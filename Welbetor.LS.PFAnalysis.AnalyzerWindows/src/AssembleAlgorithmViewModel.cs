/*
 * Backs the dialog where the user assembles image-analysis algorithms. Initialize builds one
 * ObjectDetectSettingViewModel per object-detect setting in the edited protocol, gives them all
 * one shared preview pane and hooks their method-group change events. The commands then verify,
 * commit, roll back or preview the edits. The working-image pool that methods pick inputs from is
 * gathered here from method outputs, each setting's result image and the usable channel source
 * images. A method preview swaps a cloned protocol into WindowItemProvider.EditProtocol, runs one
 * single-field analysis per job and puts the original back in a finally block. Initialize must run
 * before the commands are used, and Dispose removes the handlers Initialize added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PFAnalysis.ProtocolWindows;
using System.Windows.Input;
using System.Collections.Specialized;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFImage;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Implements IDisposable so the owner can detach the event handlers that Initialize attaches
    /// and release the preview pane and histogram view models.
    /// </summary>
    public class AssembleAlgorithmViewModel : ViewModelBase, IDisposable
    {
        public ObservableCollection<ObjectDetectSettingViewModel> ObjectDetectSettingViewModels { get { return objectDetectSettingViewModels; } set { objectDetectSettingViewModels = value; } }        
        /// <summary>
        /// Created on first read. It receives the ChannelImagePresentationParams list, and
        /// SetChannelViewSetting refills that same list object rather than replacing the field. Its
        /// two delegates let the pane ask this class to rebuild the channel view setting and to
        /// report whether the feature-filter histogram is shown.
        /// </summary>
        public AdvancedPreviewPaneViewModel AdvancedPreviewPaneViewModel
        {
            get
            {
                if (advancedPreviewPaneViewModel == null)
                {
                    // The histogram lambda only runs when the pane calls it, so building the pane
                    // does not force FeatureFilterHistogramViewModel into existence, and the two
                    // lazy getters do not recurse into each other.
                    advancedPreviewPaneViewModel = new AdvancedPreviewPaneViewModel(this.ChannelImagePresentationParams)
                    {
                        SetChannelViewSetting = () =>
                        {
                            this.SetChannelViewSetting();
                        },
                        FeatureFilterHistogramViewModelIsShow = () => this.FeatureFilterHistogramViewModel.IsShow
                    };
                }

                return advancedPreviewPaneViewModel;
            }
        }

        private AdvancedPreviewPaneViewModel advancedPreviewPaneViewModel = null;

        public ObjectDetectSettingViewModel SelectedObjectDetectSetting
        {
            get
            {
                return selectedObjectDetectSetting;
            }
            set
            {
                selectedObjectDetectSetting = value;                
                RaisePropertyChanged("SelectedObjectDetectSetting");
            }
        }

        public MultiImageViewModel MultiImageViewModel { get { return multiImageViewModel; } set { multiImageViewModel = value; } }

        private ObjectDetectSettingViewModel selectedObjectDetectSetting;        
        private MultiImageViewModel multiImageViewModel;

        /// <summary>
        /// Created on first read. Its getter reads AdvancedPreviewPaneViewModel to hand over
        /// UpdateFeatureFilterImage, so reading this property also creates the pane if it does not
        /// exist yet.
        /// </summary>
        public FeatureFilterHistogramViewModel FeatureFilterHistogramViewModel
        {
            get
            {
                if (featureFilterHistogramViewModel == null)
                {
                    featureFilterHistogramViewModel = new FeatureFilterHistogramViewModel()
                    {
                        UpdateRegionAction = this.AdvancedPreviewPaneViewModel.UpdateFeatureFilterImage
                    };
                }
                return featureFilterHistogramViewModel;
            }
            set
            {
                this.featureFilterHistogramViewModel = value;
            }
        }

        private FeatureFilterHistogramViewModel featureFilterHistogramViewModel = null;

        /// <summary>
        /// One entry per channel usable for analysis, filled by Initialize. GetGlovalWorkingImages
        /// appends it to the pool, so Initialize must have filled it before that sequence is
        /// enumerated.
        /// </summary>
        private List<WorkingDataViewModel> channelSourceImgs;
             
        /// <summary>
        /// Reports false when no status provider is available, so editing stays disabled rather
        /// than assumed idle.
        /// </summary>
        public bool IsIdle { get { return StatusProvider == null ? false : StatusProvider.IsIdle; } }        
        /// <summary>
        /// True only when every viewer used by the current preview layout shows an image. Single
        /// and BeforeAfter check viewer 1, Double checks viewers 1 and 2, and Quad checks all four.
        /// Any other page value leaves the result false.
        /// </summary>
        public bool IsImageDisplay {
            get {
                bool isImageDisplay = false;
                           
                switch (this.AdvancedPreviewPaneViewModel.PreviewPage)
                {
                    case EPreviewPage.Single:
                        isImageDisplay = AdvancedPreviewPaneViewModel.AdvancedViewerViewModel1.IsImageDisplay;
                        break;
                    case EPreviewPage.Double:
                        isImageDisplay = AdvancedPreviewPaneViewModel.AdvancedViewerViewModel1.IsImageDisplay && AdvancedPreviewPaneViewModel.AdvancedViewerViewModel2.IsImageDisplay;
                        break;
                    case EPreviewPage.Quad:
                        isImageDisplay = AdvancedPreviewPaneViewModel.AdvancedViewerViewModel1.IsImageDisplay && AdvancedPreviewPaneViewModel.AdvancedViewerViewModel2.IsImageDisplay && AdvancedPreviewPaneViewModel.AdvancedViewerViewModel3.IsImageDisplay && AdvancedPreviewPaneViewModel.AdvancedViewerViewModel4.IsImageDisplay;
                        break;
                    case EPreviewPage.BeforeAfter:
                        isImageDisplay = AdvancedPreviewPaneViewModel.AdvancedViewerViewModel1.IsImageDisplay;
                        break;
                }
                return isImageDisplay;
            }
        }

        public bool IsEditSetting { get { return IsIdle; } }

        /// <summary>
        /// Initialize sets this. While it is true, CancelClickCommand cannot execute, so the dialog
        /// cannot be cancelled.
        /// </summary>
        public bool ToFixTheErrors { get; set; }
        /// <summary>
        /// Initialize sets this to true only around the InitIndexRanges call and clears it right
        /// afterwards.
        /// </summary>
        public bool HasMeasurementSettingUpdatedFlagForAdvancedEditor { get; set; }
        /// <summary>
        /// Decides where GetGlovalWorkingImages takes method outputs from: the editing method
        /// groups when true, the ImagingMethodViewModels when false. Initialize sets it to true
        /// once the editing groups exist.
        /// </summary>
        public bool IsEditingMode { get; set; }        

        /// <summary>
        /// the IsEnable property of some button on the main window  
        /// is bound to this ViewModel's IsVerificated property.
        /// </summary>
        public bool IsVerificated
        {
            get { return isVerificated; }
            set
            {
                isVerificated = value;
                RaisePropertyChanged("IsVerificated");
            }
        }
        private bool isVerificated;                

        /// <summary>
        /// the IsEnable property of preview button on the main window  
        /// is bound to this ViewModel's IsPreviewEnabled property.
        /// </summary>
        public bool IsPreviewEnabled
        {
            get { return isPreviewEnabled; }
            set
            {
                isPreviewEnabled = value;
                RaisePropertyChanged("IsPreviewEnabled");
            }
        }
        private bool isPreviewEnabled;

        /// <summary>
        /// Starts true. The setter pushes each new value to every viewer of the preview pane, and
        /// it creates the pane if none exists yet.
        /// </summary>
        private bool isVisibleAnalysisPreview = true;
        /// <summary>
        /// A bool value that indicates whether analysis preview image is visible or not.
        /// </summary>
        public bool IsVisibleAnalysisPreview
        {
            get
            {
                return this.isVisibleAnalysisPreview;
            }

            set
            {
                this.isVisibleAnalysisPreview = value;
                this.RaisePropertyChanged("IsVisibleAnalysisPreview");
                foreach (var item in (this.AdvancedPreviewPaneViewModel.AdvancedViewerViewModels))
                {
                    item.IsVisibleAnalysisPreview = this.isVisibleAnalysisPreview;
                }
            }
        }

        /// <summary>
        /// Null until InitializeContrastSetting runs. Its entries are reset to white, automatic
        /// contrast, gamma 1 and normal mode, and SetChannelViewSetting reads them for the channel
        /// image view.
        /// </summary>
        public List<ChannelViewSetting> ChannelViewSettingList { get { return channelViewSettingList; } }
        private List<ChannelViewSetting> channelViewSettingList;

        /// <summary>
        /// A second list built from the same inputs but recoloured cyan. SetAnalysisViewSetting
        /// reads it when a method preview shows processed images.
        /// </summary>
        public List<ChannelViewSetting> ChannelViewSettingListAnalysis { get { return channelViewSettingListAnalysis; } }
        private List<ChannelViewSetting> channelViewSettingListAnalysis;

        private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams = new List<ChannelImagePresentationParamViewModel>();
        public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get { return channelImagePresentationParams; }
        }

        /// <summary>
        /// Returns the first entry and throws InvalidOperationException if the list is empty. Both
        /// Set*ViewSetting methods add an entry before they read this property.
        /// </summary>
        public ChannelImagePresentationParamViewModel ChannelImagePresentationParamViewModel
        {
            get { return ChannelImagePresentationParams.First(); }
        }

        /// <summary>
        /// Assigning NextCommand also copies the value into SelectedNextCommand, so one assignment
        /// raises two change notifications.
        /// </summary>
        public Tuple<string, ICommand> NextCommand
        {
            get
            {
                return this.nextCommand;
            }
            set
            {
                this.nextCommand = value;
                this.RaisePropertyChanged("NextCommand");
                this.SelectedNextCommand = value;
            }
        }

        public List<Tuple<string, ICommand>> NextCommandList
        {
            get
            {
                return this.nextCommandList;
            }
            set
            {
                this.nextCommandList = value;
                this.RaisePropertyChanged("NextCommandList");
            }
        }

        public Tuple<string, ICommand> SelectedNextCommand
        {
            get
            {
                return this.selectedNextCommand;
            }
            set
            {
                this.selectedNextCommand = value;
                this.RaisePropertyChanged("SelectedNextCommand");
            }
        }

        /// <summary>
        /// NextClickCommand sets this to true. Nothing in this class sets it back to false.
        /// </summary>
        public bool IsClickNext
        {
            get
            {
                return this.isClickNext;
            }
            set
            {
                this.isClickNext = value;
                this.RaisePropertyChanged("IsClickNext");
            }
        }

        private Tuple<string, ICommand> nextCommand;
        private List<Tuple<string, ICommand>> nextCommandList;
        private Tuple<string, ICommand> selectedNextCommand;
        private bool isClickNext = false;

        /// <summary>
        /// Initializing by opening AssembleAlgorithm dialog.
        /// </summary>
        /// <param name="toFixTheErrors">whether the dialog is opened to fix errors.</param>
        /// <param name="selectedName">name of the object detect setting to select initially.</param>
        public void Initialize(bool toFixTheErrors, string selectedName = null)
        {
            //metadata
            if (WindowItemProvider.ViewMeasurement.MeasurementBlock == null)
            {
                // Without a loaded measurement block nothing is built. The dialog then has no
                // settings, and channelSourceImgs stays null.
                return;
            }
            // These channels are filtered against the edited protocol to keep only the ones
            // ProtocolProvider reports as usable.
            var c = WindowItemProvider.ViewMeasurement.MeasurementBlock.ChannelList;

            //get source image
            ObservableCollection<AnalysisChannel> chUg = new ObservableCollection<AnalysisChannel>(ProtocolProvider.GetCanUseChannel(WindowItemProvider.EditProtocol.Source, c));
            // Each usable channel becomes a ChannelSource image keyed by its virtual channel
            // number, so a method can take a raw channel as its input.
            channelSourceImgs = chUg.Select((ch) =>
               new WorkingDataViewModel()
               {
                   AnalysisObjectType = AnalysisObjectType.Image,
                   WorkType = EWorkType.ChannelSource,
                   SourceChannelNo = ch.VirtualCh.Number,

               }).ToList();

            //set advanced editor              
            this.AdvancedPreviewPaneViewModel.MultiImageViewModel = this.MultiImageViewModel;

            //get methodInfo info            
            var toSelect = MakeSelectableMethods();
            // The full and the basic method catalogues. Each setting gets the one that matches its
            // algorithm mode.
            var toSelectBasic = BasicMakeSelectableMethods();

            // A 1-based position in protocol order: the first setting gets 1 and the second gets
            // 2.
            int algorithmNumber = 1;
            foreach (ObjectDetectSetting vOd in WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectDetectSettingList)
            {
                var methodsToSelect = (vOd.ImagingAlgorithm.Mode == AlgorithmType.Basic) ? toSelectBasic : toSelect;

                // The delegates let each setting read the shared working-image pool and broadcast
                // pool updates or the removal of an output to every method in every setting.
                // IsIdle is copied once here and not tracked afterwards.
                ObjectDetectSettingViewModel vmObjDetSetting = new ObjectDetectSettingViewModel(vOd,algorithmNumber
                    , () => this.GetGlovalWorkingImages()
                    , methodsToSelect
                    , this.RaiseUpdateGlovalWorkingImages
                    , this.RaiseRemoveGlovalInputReference)
                {
                    IsIdle = this.IsIdle
                };

                algorithmNumber++;

                // Every setting shares this one pane instance. The next line reassigns the same
                // handler on each pass, so the last assignment stands and is identical to the
                // earlier ones.
                vmObjDetSetting.AdvancedPreviewPaneViewModel = this.AdvancedPreviewPaneViewModel;

                vmObjDetSetting.AdvancedPreviewPaneViewModel.ObjectDetectSettingViewChange = SetCanOtherWindowButtonParameterSetProperty;

                objectDetectSettingViewModels.Add(vmObjDetSetting);
            }

            // Each setting switches to its editing method groups before anything reads
            // MethodGroups. The resolving loop, the event hookup and GetGlovalWorkingImages in
            // editing mode all walk these groups.
            foreach (var vmObjDet in ObjectDetectSettingViewModels)
            {
                vmObjDet.MakeMethodGroupToEditing();
                vmObjDet.IsEditingMode = true;
            }

            this.IsEditingMode = true;

            // This runs only after every setting has been built and switched to editing. That way
            // the pool returned by GetGlovalWorkingImages already holds the outputs of all
            // settings when each method resolves its pending inputs.
            foreach (ObjectDetectSettingViewModel o in ObjectDetectSettingViewModels)
            {
                o.RaiseUpdateUsableWorkingImages();
                foreach (ImagingMethodGroupViewModel group in o.MethodGroups)
                {
                    foreach (ImagingMethodViewModel vm in group)
                    {
                        vm.ResolvePendingInputStr();
                    }
                }
            }


            // set unopened if there are at least 1 errors.
            this.ToFixTheErrors = toFixTheErrors;

            // Selects the first setting whose Name equals selectedName. If selectedName is null or
            // matches nothing, the first setting is selected. With no settings at all, the
            // selection stays as it was, which is null on a new instance.
            if (ObjectDetectSettingViewModels.Count > 0)
            {
                //選択されて表示される詳細設定の初期値
                var kmobjdets = ObjectDetectSettingViewModels.Where((item) => (selectedName != null) && (item.Name == selectedName));
                if (kmobjdets.Count() > 0)
                {
                    this.SelectedObjectDetectSetting = kmobjdets.First();
                }
                else
                {
                    this.SelectedObjectDetectSetting = ObjectDetectSettingViewModels.FirstOrDefault();
                }
            }
            // The pane must have the selection before InitializeContrastSetting runs, because
            // SetChannelViewSetting looks up the channel through the pane's selected setting.
            this.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel = this.SelectedObjectDetectSetting;

            this.HasMeasurementSettingUpdatedFlagForAdvancedEditor = true;
            this.AdvancedPreviewPaneViewModel.InitIndexRanges(this.HasMeasurementSettingUpdatedFlagForAdvancedEditor);
            this.HasMeasurementSettingUpdatedFlagForAdvancedEditor = false;

            // Adding or removing a method in any group re-evaluates the per-method button flags.
            // Dispose removes exactly these handlers.
            foreach (ObjectDetectSettingViewModel od in ObjectDetectSettingViewModels)
            {
                foreach (ImagingMethodGroupViewModel group in od.MethodGroups)
                {
                    group.CollectionChanged += this.MethodGroup_CollectionChanged;
                }
            }

            // Showing the histogram disables location control in the viewers. See
            // FeatureFilterHistogramViewModel_IsShowChanged.
            this.FeatureFilterHistogramViewModel.IsShowChanged += FeatureFilterHistogramViewModel_IsShowChanged;

            // Runs last because it depends on the selection handed to the pane above.
            InitializeContrastSetting();
        }

        private void InitializeContrastSetting()
        {
            // Update and sort since some channel's information above could be changed after Save as Current Sets (such as LIVEAF CH count)

            this.channelViewSettingList = ViewSettingProvider.UpdateChannelViewSettingList(
                WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting.ChannelViewSettingList,
                WindowItemProvider.EditProtocol.Source,
                WindowItemProvider.ViewMeasurement.MeasurementBlock);

            //Change color and mode to Preview Before Analysis's default value to display analysis channel images
            //The reason to Change color is to make sure that images are displayed normally
            foreach (var item in this.ChannelViewSettingList)
            {
                item.Color = System.Windows.Media.Colors.White;
                item.IsAuto = true;
                item.GammaValue = 1;
                item.ViewMode = ImageViewModeType.Normal;
            }

            // This has to run after channelViewSettingList is filled. SetChannelViewSetting does
            // nothing with the list while it is null, or while no setting is selected.
            this.SetChannelViewSetting();

            // A second call builds the list for the after-analysis preview instead of reusing the
            // first list, whose entries were just overridden with white.
            this.channelViewSettingListAnalysis = ViewSettingProvider.UpdateChannelViewSettingList(
                WindowItemProvider.ViewMeasurement.ViewSetting.AnalysisViewSetting.ChannelViewSettingList,
                WindowItemProvider.EditProtocol.Source,
                WindowItemProvider.ViewMeasurement.MeasurementBlock);

            //Change color to Preview After Analysis's default value
            foreach (var item in this.ChannelViewSettingListAnalysis)
            {
                item.Color = System.Windows.Media.Colors.Cyan;
                item.IsAuto = true;
                item.GammaValue = 1;
                item.ViewMode = ImageViewModeType.Normal;
            }
        }

        /// <summary>
        /// Applies to all four viewers regardless of the current layout. Showing the histogram
        /// disables location control, and hiding it enables location control again.
        /// </summary>
        private void FeatureFilterHistogramViewModel_IsShowChanged(bool isHistogramFilterShowed)
        {
            AdvancedPreviewPaneViewModel.AdvancedViewerViewModel1.IsEnableLocationControl = !isHistogramFilterShowed;
            AdvancedPreviewPaneViewModel.AdvancedViewerViewModel2.IsEnableLocationControl = !isHistogramFilterShowed;
            AdvancedPreviewPaneViewModel.AdvancedViewerViewModel3.IsEnableLocationControl = !isHistogramFilterShowed;
            AdvancedPreviewPaneViewModel.AdvancedViewerViewModel4.IsEnableLocationControl = !isHistogramFilterShowed;
        }

        /// <summary>
        /// Catalogue for settings whose algorithm mode is not Basic, filtered by
        /// GroupingRule.Default.
        /// </summary>
        private IEnumerable<ImagingMethodViewModel> MakeSelectableMethods()
        {
            return this.MakeSelectableMethods(GroupingRule.Default);
        }

        /// <summary>
        /// Catalogue for Basic-mode settings, filtered by GroupingRule.BasicDefault.
        /// </summary>
        private IEnumerable<ImagingMethodViewModel> BasicMakeSelectableMethods()
        {
            return this.MakeSelectableMethods(GroupingRule.BasicDefault);
        }

        /// <summary>
        /// Keeps only method definitions whose MethodType appears in any rule, and turns each one
        /// into a new ImagingMethod whose parameters are the definition's default values. For
        /// example, if the rules cover types A and B and the definitions have types A and C, only
        /// the A definition is kept. Enum.Parse throws ArgumentException if a definition's
        /// MethodName is not an AnalysisMethodName member. The result is a deferred LINQ query, so
        /// each enumeration reads the definitions again and creates fresh view models.
        /// </summary>
        private IEnumerable<ImagingMethodViewModel> MakeSelectableMethods(IEnumerable<GroupingRule> groupRule)
        {
            var toSelect = ProtocolProvider.GetImagingMethodInfoDefines();

            // Flattens the method types of all rules into one sequence. Duplicates do no harm
            // because the sequence is only tested with Any.
            var analysisMethodTypes = groupRule.SelectMany((rule) => rule.AnalysisMethodTypes, (rule, t) => t);

            return toSelect
                .Where((mi) => analysisMethodTypes.Any((t) => t == mi.MethodType))
                .Select((mi) => new
                {
                    mi = mi,
                    paras = mi.ParamValueAndInfos.Select((pvi) => pvi.ValueData)
                })
                .Select((a) => new
                {
                    imgMet = new ImagingMethod()
                    {
                        MethodName = (AnalysisMethodName)Enum.Parse(typeof(AnalysisMethodName), a.mi.MethodName),
                        MethodType = a.mi.MethodType,
                        OutputObjectName = a.mi.OutputInfo.Value,
                        ParameterList = a.paras.ToList(),
                    },
                })
                .Select((a) => new ImagingMethodViewModel(a.imgMet));
        }

        /// <summary>
        /// Builds the pool in this order: every method output of every setting in protocol order,
        /// then one result image per setting, then the channel source images. For example, 2
        /// settings with 3 methods each and 4 usable channels give 6 + 2 + 4 = 12 entries. The
        /// query is deferred, so it reflects the state at the moment it is enumerated.
        /// </summary>
        public IEnumerable<WorkingDataViewModel> GetGlovalWorkingImages()
        {
            IEnumerable<WorkingDataViewModel> methodOutputs;
            if (this.IsEditingMode == false)
            {
                methodOutputs = this.ObjectDetectSettingViewModels
                    .SelectMany((obj) => obj.ImagingMethodViewModels,
                    (obj, me) => me.Output);
            }
            else
            {
                methodOutputs = this.ObjectDetectSettingViewModels
                    .SelectMany((obj) => obj.MethodGroups, (obj, gr) => new { obj, gr })
                    .SelectMany((a) => a.gr, (a, me) => me.Output);
            }

            IEnumerable<WorkingDataViewModel> resultImageList = this.ObjectDetectSettingViewModels.Select((obj) => obj.ResultImageViewModel);

            return methodOutputs.Concat(resultImageList).Concat(this.channelSourceImgs);
        }

        /// <summary>
        /// Asks every method in every editing group to refresh its copy of the pool. It walks
        /// MethodGroups whatever the value of IsEditingMode.
        /// </summary>
        public void RaiseUpdateGlovalWorkingImages()
        {
            foreach (var met in this.ObjectDetectSettingViewModels
                .SelectMany((obj) => obj.MethodGroups, (obj, grp) => new { obj, grp })
                .SelectMany((a) => a.grp, (a, met) => met))
            {
                met.UpdateGlovalWorkingImages();
            }
        }

        /// <summary>
        /// Every method in every editing group is told to drop any input that points at the given
        /// output.
        /// </summary>
        internal void RaiseRemoveGlovalInputReference(WorkingDataViewModel methodOutput)
        {
            foreach (var met in this.ObjectDetectSettingViewModels
                .SelectMany((obj) => obj.MethodGroups, (obj, grp) => new { obj, grp })
                .SelectMany((a) => a.grp, (a, met) => met))
            {
                met.RemoveInputReference(methodOutput);
            }
        }

        /// <summary>
        /// Any add, remove or move inside a method group re-evaluates the method button flags.
        /// </summary>
        private void MethodGroup_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetCanOtherWindowButtonParameterSetProperty();
        }

        /// <summary>
        /// Walks all methods across all settings in order. algoNum counts the methods seen so far
        /// whose IsErrorOccurring is true. A method's train, region and parameter buttons are
        /// enabled only while that count is still zero and its own inputs are not in error. For
        /// example, with M1 fine, M2 in error and M3 fine, M1 and M2 are checked with a count of 0,
        /// and M3 sees 1 and is disabled. The command CanExecute predicates call this method, so it
        /// reruns whenever WPF requeries the commands.
        /// </summary>
        internal void SetCanOtherWindowButtonParameterSetProperty()
        {
            int algoNum = 0;
            foreach (var met in this.ObjectDetectSettingViewModels
                .SelectMany((objDetVM) => objDetVM.MethodGroups, (objDetVM, gr) => new { objDetVM, gr })
                .SelectMany((a) => a.gr, (a, met) => met))
            {
                var algoLast = algoNum == 0;

                bool b = algoLast && (met.IsErrorOccurringInput == false);

                met.CanTrain = b;
                met.CanTrainBasic = b;
                met.CanRegion = b;
                met.CanDeepParameterSet = b;
                met.CanDeepParameterSetExpand = b;

                // The count is raised after the flags are set, so the erroring method itself is
                // judged with the count from before it.
                if (met.IsErrorOccurring)
                {
                    ++algoNum;
                }
            }
        }

        /// <summary>
        /// The channel number is ignored. Any contrast, visibility or auto-contrast change redraws
        /// the whole pane.
        /// </summary>
        private void OnContrastChanged(int chNumber)
        {
            this.AdvancedPreviewPaneViewModel.UpdateImageByContrastChange();
        }

        /// <summary>
        /// Replaces the list's content with one fresh entry whose change callbacks redraw the pane.
        /// The entry is filled in only when the settings list exists and the pane has a selected
        /// setting. Before InitializeContrastSetting fills the list, only the empty entry is added.
        /// List.Find returns null when no setting has the selected channel number.
        /// </summary>
        private void SetChannelViewSetting()
        {
            this.ChannelImagePresentationParams.Clear();
            this.ChannelImagePresentationParams.Add(
                new ChannelImagePresentationParamViewModel(new ChannelImagePresentationParam())
                {
                    OnUserContrastChanged = this.OnContrastChanged,
                    OnUserIsVisibleChanged = this.OnContrastChanged,
                    OnIsAutoContrastEnabledChanged = this.OnContrastChanged,
                }
            );
            if (this.ChannelViewSettingList != null && this.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel != null)
            {
                ChannelViewSetting viewSetting =
                    ChannelViewSettingList.Find((x) => x.Ch == this.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel.Channel.VirtualCh.Number);
                this.ChannelImagePresentationParamViewModel.Source.ViewSetting = viewSetting;
                this.ChannelImagePresentationParamViewModel.Source.Channel = this.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel.Channel.VirtualCh;
                this.ChannelImagePresentationParamViewModel.UpdateViewSetting(viewSetting);
                this.ChannelImagePresentationParamViewModel.IsAdvance = true;
                this.RaisePropertyChanged("ChannelImagePresentationParamViewModel");
            }
        }

        /// <summary>
        /// Does the same as SetChannelViewSetting but with the cyan after-analysis list. It expects
        /// that list and the pane's selected setting to be present, and only the preview command
        /// calls it, after Initialize.
        /// </summary>
        private void SetAnalysisViewSetting()
        {
            this.ChannelImagePresentationParams.Clear();
            this.ChannelImagePresentationParams.Add(
                new ChannelImagePresentationParamViewModel(new ChannelImagePresentationParam())
                {
                    OnUserContrastChanged = this.OnContrastChanged,
                    OnUserIsVisibleChanged = this.OnContrastChanged,
                    OnIsAutoContrastEnabledChanged = this.OnContrastChanged,
                });
            ChannelViewSetting viewSetting =
                    ChannelViewSettingListAnalysis.Find((x) => x.Ch == this.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel.Channel.VirtualCh.Number);
            this.ChannelImagePresentationParamViewModel.Source.ViewSetting = viewSetting;
            this.ChannelImagePresentationParamViewModel.Source.Channel = this.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel.Channel.VirtualCh;
            this.ChannelImagePresentationParamViewModel.UpdateViewSetting(viewSetting);
            this.ChannelImagePresentationParamViewModel.IsAdvance = true;
            this.RaisePropertyChanged("ChannelImagePresentationParamViewModel");
        }

        /// <summary>
        /// The int parameter is the index of the setting to select after committing. Execute does
        /// nothing unless every setting is verified. It then commits each setting's edits to its
        /// source and selects that index, or the first setting when the index is past the end. For
        /// example, with 3 settings, index 1 selects the second setting and index 5 selects the
        /// first.
        /// </summary>
        private RelayCommand<int> okClickCommand;
        public ICommand OKClickCommand
        {
            get
            {
                return this.okClickCommand ?? (this.okClickCommand = new RelayCommand<int>(
                    (index) =>
                    {
                         if (this.ObjectDetectSettingViewModels.All((ovm) => ovm.Verified))
                         {
                             foreach (var objDetVM in this.ObjectDetectSettingViewModels)
                             {
                                 objDetVM.CommitEditingToSource();
                             }
                            if (this.objectDetectSettingViewModels != null
                            && this.objectDetectSettingViewModels.Count > 0)
                            {
                                var selectedViewModel
                                    = this.objectDetectSettingViewModels.Count > index
                                    ? this.objectDetectSettingViewModels[index]
                                    : this.objectDetectSettingViewModels.First()
                                    ;
                                SelectedObjectDetectSetting = selectedViewModel;
                            }
                        }
                    },
                    (index) =>
                    {
                        // CanExecute refreshes the per-method flags first and stores the
                        // verification result in IsVerificated, which is bound to buttons on the
                        // main window. OK is enabled only when every setting is verified and the
                        // histogram is hidden. With no settings, All returns true.
                        this.SetCanOtherWindowButtonParameterSetProperty();

                        //if all algorhythm are verificated, set IsVerificated as true.
                        IsVerificated = this.ObjectDetectSettingViewModels.All((ovm) => ovm.Verified);

                        bool featureFilterNotShowHistogram = !FeatureFilterHistogramViewModel.IsShow;

                        return IsVerificated && featureFilterNotShowHistogram;
                    }));
            }
        }

        /// <summary>
        /// The initial value of Message.
        /// </summary>
        public static readonly string ErrMsg_ = "Please correct some errors.";
        public string Message { get { return this.message; } set { this.message = value; this.RaisePropertyChanged("Message"); } }
        private string message = ErrMsg_;

        /// <summary>
        /// The parameter is the window to close. Closing does not roll back edits, because that is
        /// done by RorebackFromPreviousWhenCancelAndClose.
        /// </summary>
        private RelayCommand<Window> cancelClickCommand;
        public ICommand CancelClickCommand
        {
            get
            {
                return this.cancelClickCommand ?? (this.cancelClickCommand = new RelayCommand<Window>(
                    (window) =>
                    {
                        window.Close();
                    },
                    (window) =>
                    {
                        return !ToFixTheErrors;
                    }
                    ));

            }
        }

        /// <summary>
        /// Each setting restores its pre-editing state.
        /// </summary>
        internal void RorebackFromPreviousWhenCancelAndClose()
        {
            foreach (var objDetVM in this.ObjectDetectSettingViewModels)
            {
                objDetVM.RollbackToPreEditing();
            }
        }

        /// <summary>
        /// Stops at the first setting that reports a change and returns true. With no settings, or
        /// no changes, it returns false.
        /// </summary>
        internal bool CheckObjectDetectionSettingChange()
        {
            bool ret = false;
            foreach (var ovm in ObjectDetectSettingViewModels)
            {
                ret = ovm.CheckObjectDetectionSettingChange();
                if (ret)
                {
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// the next button's command object for AssembleAlgorithm Window.
        /// It executes OKClickCommand and can be executed when OKClickCommand can.
        /// </summary>
        private RelayCommand<int> nextClickCommand;
        /// <summary>
        /// IsClickNext is set to true even when OK's own check finds an unverified setting and
        /// commits nothing.
        /// </summary>
        public ICommand NextClickCommand
        {
            get
            {
                return this.nextClickCommand ?? (this.nextClickCommand = new RelayCommand<int>(
                    (index) =>
                    {
                        this.IsClickNext = true;
                        OKClickCommand.Execute(index);
                    },
                    (index) =>
                    {
                        return OKClickCommand.CanExecute(index);
                    }
                    ));

            }
        }

        /// <summary>
        /// The parameter is the method to preview up to.
        /// </summary>
        private ICommand methodPreviewCommand;
        public ICommand MethodPreviewCommand
        {
            get
            {
                return this.methodPreviewCommand ?? (this.methodPreviewCommand = new RelayCommand<ImagingMethodViewModel>(
                    (vm) =>
                    {
                        // Settings are processed in order until one's WriteBackEditingToSource
                        // returns true. Each processed setting writes back its edits, and akoName
                        // records that setting's name. Every setting after it has its source
                        // algorithm cleared. For example, with settings A, B and C where B returns
                        // true, akoName ends as B's name and C is cleared.
                        bool first = false;
                        string akoName = null;
                        foreach (ObjectDetectSettingViewModel objDetSetVM in this.ObjectDetectSettingViewModels)
                        {
                            if (!first)
                            {
                                first = objDetSetVM.WriteBackEditingToSource(vm);
                                akoName = objDetSetVM.Name;
                            }
                            else
                            {
                                objDetSetVM.Source.ImagingAlgorithm.Clear();
                            }
                        }
                        // The jobs are taken from the pane for the setting recorded in akoName.
                        var jobFields = this.AdvancedPreviewPaneViewModel.GetJobAnalysisOneFields(akoName);

                        // Holds the protocol in use before the swap so the finally block can put
                        // it back.
                        var protocol = WindowItemProvider.EditProtocol.Source;

                        //preview the path to here.
                        WindowItemProvider.EditProtocol.SetProtocol((AnalysisProtocol)protocol.Clone(), true);
                        try
                        {
                            // After the swap, the feature and expression lists in every feature
                            // setting of the current protocol are emptied before the preview runs.
                            foreach (var feat in WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.FeatureSettingList)
                            {
                                feat.FeatureInfoList.Clear();
                                feat.ExpressionFeatureInfoList.Clear();
                            }

                            // Results are indexed by JobNumber - 1, so job numbers are expected to
                            // run from 1 to the job count. For example, jobs 1, 2 and 3 use slots
                            // 0, 1 and 2.
                            var infoArray = new MethodPreviewCallbackInfo[jobFields.Count()];
                            int jobNo = 0;
                            // executed when anasysis  single finished.
                            Action<object, EventArgs> callback = (sender, e) =>
                            {
                                //callback to a restricted part.
                                MethodPreviewCallbackInfo info = e as MethodPreviewCallbackInfo;
                                // jobNo is captured by the lambda and read when the callback runs,
                                // so the result lands in the slot of the job the loop is on at
                                // that moment. The as-cast yields null for any other EventArgs
                                // type, which leaves the slot null and ends the loop below.
                                infoArray[jobNo - 1] = info;

                                Action doCallbackInRestrictedPart = () =>
                                {
                                    this.AdvancedPreviewPaneViewModel.UpdateProcessedImage(jobNo, info);
                                };

                                // Dispatcher.Invoke runs the pane update on the application's UI
                                // thread and waits for it to finish.
                                Application.Current.Dispatcher.Invoke(doCallbackInRestrictedPart, null);
                            };
                            // The pane is cleared and switched to the cyan after-analysis view
                            // before the first job runs.
                            this.AdvancedPreviewPaneViewModel.ClearImages();
                            SetAnalysisViewSetting();

                            foreach (var job in jobFields)
                            {
                                jobNo = job.JobNumber;
                                // copiedJob is the first job with the same field, time index and
                                // well. If that first match is not earlier than the current job, a
                                // real analysis runs. Otherwise the stored result of the earlier
                                // job is replayed. For example, for jobs 1 (F0, T0, W1), 2 (F1,
                                // T0, W1) and 3 (F0, T0, W1), job 3 finds job 1 and copies slot 0
                                // into slot 2 without a new run.
                                JobAnalysisOneField copiedJob = jobFields.First((x) => x.FieldIndex == job.FieldIndex && x.TIndex == job.TIndex && x.WellNumber == job.WellNumber);

                                if (copiedJob.JobNumber >= jobNo)
                                {
                                    // Before each run, the analysis range is narrowed to this
                                    // job's well, field and, where applicable, time point.
                                    var arangeSet = GetAnalysisRangeSetting(job);
                                    WindowItemProvider.EditProtocol.SetAnalysisRangeSetting(arangeSet);

                                    // Progress and remaining time are hidden for preview runs.
                                    var singleVM = new AnalyzeSingleViewModel()
                                    {
                                        ProgressVisibility = false,
                                        RemainingTimeVisibility = false,
                                    };

                                    var w = new AnalyzeSingleWindow();
                                    w.Owner = ViewModelBase.GetTargetWindow(this);
                                    w.DataContext = singleVM;

                                    //start analysis single
                                    singleVM.StartPreviewAnalysis(jobNo.ToString(), true, callback);

                                    //open analysis single window (it is closed when analysis single finished)
                                    w.ShowDialog(); // analysis single window popped. and Waiting.

                                    // ShowDialog blocks until the window closes, so the callback
                                    // for this job has already had its chance to fill the slot by
                                    // this point.
                                    singleVM.Dispose();
                                }
                                else
                                {
                                    callback(null, infoArray[copiedJob.JobNumber - 1]);
                                }

                                // A null slot means the current job produced no preview info, and
                                // the remaining jobs are skipped.
                                if (infoArray[jobNo - 1] == null)
                                {
                                    break;
                                }
                            }

                            // Goes through the property setter, so every viewer is switched to
                            // show the analysis preview.
                            this.IsVisibleAnalysisPreview = true;
                        }
                        finally
                        {
                            // The original protocol is put back also when the preview throws.
                            WindowItemProvider.EditProtocol.SetProtocol(protocol, true);
                        }
                    },
                    (vm) =>
                    {
                        // Like OK, it refreshes the method flags and requires every setting to be
                        // verified. Unlike OK, it does not look at the histogram.
                        this.SetCanOtherWindowButtonParameterSetProperty();

                        IsPreviewEnabled = this.ObjectDetectSettingViewModels.All((ovm) => ovm.Verified); ;
                        return IsPreviewEnabled;
                    }
                    ));
            }
        }

        /// <summary>
        /// Works on a clone of the edited protocol's range setting. Only the job's well stays
        /// marked for analysis. Fields switch to Selection, and every field from FMin to FMax
        /// except the job's own goes into SameIgnoreFields. For example, with FMin 1, FMax 4 and
        /// job field 2, the ignored fields are 1, 3 and 4.
        /// </summary>
        private AnalysisRangeSetting GetAnalysisRangeSetting(JobAnalysisOneField job)
        {
            int fieldIndex1 = job.FieldIndex;
            MeasurementBlock m = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            AnalysisRangeSetting setting1 = (AnalysisRangeSetting)WindowItemProvider.EditProtocol.Source.AnalysisRangeSetting.Clone();
            foreach (AnalysisWell analysiswell in setting1.AnalysisWells)
                analysiswell.IsAnalysis = analysiswell.Number == job.WellNumber;
            setting1.AnalysisFields.FieldTarget = FieldTargetType.Selection;
            setting1.AnalysisFields.SameIgnoreFields = new HashSet<int>();
            setting1.AnalysisFields.Clear();
            for (int fieldIndex2 = m.FMin; fieldIndex2 <= m.FMax; ++fieldIndex2)
            {
                if (fieldIndex2 != job.FieldIndex)
                    setting1.AnalysisFields.SameIgnoreFields.Add(fieldIndex2);
            }

            //time
            if (WindowItemProvider.EditProtocol.Source.ImagingAnalysisProtocol.ObjectTrackingSettingList.First().TTarget != TimeAnalysisType.All)
            {
                setting1.AnalysisTimePoints.TimePointTarget = TimePointTargetType.Selection;
                setting1.AnalysisTimePoints.Step = 1;
                setting1.AnalysisTimePoints.TimePointRange = new PFAnalysis.Model.MinMax<int>() { Min = job.TIndex, Max = job.TIndex };
            }

            return setting1;
        }

        private HashSet<string> GetObjectNameHashSet(ImagingAnalysisProtocol protocol)
        {
            //cell stracking information
            HashSet<string> first = new HashSet<string>();
            foreach (ObjectTrackingSetting objectTrackingSetting in protocol.ObjectTrackingSettingList)
            {
                if (objectTrackingSetting.TTarget == TimeAnalysisType.All)
                    first.Add(objectTrackingSetting.TargetNode);
            }
            HashSet<string> stringSet = new HashSet<string>();
            foreach (ObjectLinkSetting objectLinkSetting in protocol.ObjectLinkSettingList)
            {
                if (first.Contains(objectLinkSetting.Name))
                {
                    stringSet.Add(objectLinkSetting.RootLinkSetting.Name);
                    foreach (SubLinkSetting subLinkSetting in objectLinkSetting.SubLinkSettingList)
                        stringSet.Add(subLinkSetting.LinkNode);
                }
            }
            return stringSet;
        }

        /// <summary>
        /// Undoes what Initialize attached: it detaches the group and histogram handlers, then
        /// disposes the histogram and pane view models. Clearing the next-command properties raises
        /// their change notifications.
        /// </summary>
        public void Dispose()
        {
            if (this.AdvancedPreviewPaneViewModel != null)
            {
                this.AdvancedPreviewPaneViewModel.ClearImages();
            }

            foreach (ObjectDetectSettingViewModel od in ObjectDetectSettingViewModels)
            {
                foreach (ImagingMethodGroupViewModel group in od.MethodGroups)
                {
                    group.CollectionChanged -= this.MethodGroup_CollectionChanged;
                }
            }

            this.FeatureFilterHistogramViewModel.IsShowChanged -= FeatureFilterHistogramViewModel_IsShowChanged;
            this.FeatureFilterHistogramViewModel.Dispose();

            this.AdvancedPreviewPaneViewModel.Dispose();

            this.NextCommand = null;
            this.NextCommandList = null;
            this.SelectedNextCommand = null;

        }

        /// <summary>
        /// Each provider is read from AppProvider.Current on every access and is not cached here.
        /// </summary>
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }
        public SingleAnalysisProvider Analyzer { get { return AppProvider.Current.Analyzer; } }
        public BatchJobProvider BatchJobProvider { get { return AppProvider.Current.BatchJobProvider; } }
        public AutoAnalysisProvider AutoAnalysisProvider { get { return AppProvider.Current.AutoAnalysisProvider; } }
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        /// <summary>
        /// Created with the instance, so Initialize appends to the same collection that bindings
        /// already see.
        /// </summary>
        private ObservableCollection<ObjectDetectSettingViewModel> objectDetectSettingViewModels = new ObservableCollection<ObjectDetectSettingViewModel>();
    }
}
