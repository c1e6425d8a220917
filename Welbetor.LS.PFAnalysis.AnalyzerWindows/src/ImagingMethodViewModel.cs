/*
 * Holds the editable state of one imaging-method step and writes it back to the stored model.
 * SetSource wraps an ImagingMethod (Source), looks up its ImagingMethodInfo metadata and
 * left-joins that metadata with the stored values to build parameter view models. The joined items
 * split into up to four input references and Tuning, More and None parameter groups. Inputs become
 * WorkingDataViewModel objects through the GetWork delegate the owner supplies, and candidate
 * lists are rebuilt from delegate-supplied local and global working images. Three dictionaries
 * feed IDataErrorInfo and INotifyDataErrorInfo. CommitToSource and
 * RemoveNotUsedParameterFromSource copy the edited state back into Source.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using static Welbetor.LS.PFAnalysis.Model.DeepParameterBinary;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ImagingMethodViewModel : ViewModelBase, ICloneable, IDataErrorInfo, INotifyDataErrorInfo
    {
        /// <summary>
        /// Stored in errorsTrain by the IsErrorOccurringTrain getter, only while the matching train
        /// button flag (CanTrain or CanTrainBasic) is true and the machine-learning parameters are
        /// invalid.
        /// </summary>
        public static readonly string ErrMsg_TrainButton = "Please press Train button.";
        /// <summary>
        /// Deep Learning の依存関係の設定が変更された場合のエラーメッセージ
        /// </summary>
        public static readonly string ErrMsg_DeepLearningSetButton = "Please press Set button."; // 設定情報変更後は、Setボタンを押さなければtrainできない
        /// <summary>
        /// Appended after the method name and an input label by the Input..Input4 setters whenever
        /// an input is set to the WorkingDataViewModel.LostReference sentinel.
        /// </summary>
        public static readonly string ErrMsg_LostReference = "Referencing object was lost. Please assign the valid input.";

        /// <summary>
        /// Keys are "Input", "Input2", "Input3" and "Input4"; a null value means that input has no
        /// error. Entries are nulled but never removed, so every reader filters out nulls. Feeds
        /// Error, the string indexer and IsErrorOccurringInput.
        /// </summary>
        private Dictionary<string, string> errors = new Dictionary<string, string>();
        /// <summary>
        /// Keys are nameof(CanTrain) and nameof(CanTrainBasic). Only the IsErrorOccurringTrain
        /// getter writes them, so their contents reflect the last time that getter ran; HasErrors,
        /// ErrorTrain and GetErrors only read them.
        /// </summary>
        private Dictionary<string, string> errorsTrain= new Dictionary<string, string>();

        /// <summary>
        /// Deep Learning 用のエラーが無くなった場合のvalidation処理に必要な辞書。 keyはプロパティ名、valueはエラーメッセージ
        /// </summary>
        private Dictionary<string, string> errorsDeepLearning = new Dictionary<string, string>();
        /// <summary>
        /// Shared by all instances. Both parameterized constructors and Clone pre-increment it to
        /// give each instance a new InstanceSerialNo; the parameterless constructor leaves the
        /// serial number at 0.
        /// </summary>
        private static int totalInstanceNewCount = 0;

        public SettingProvider SettingProvider
        {
            // Resolved from AppProvider.Current on every read, so the option flags below always
            // reflect the current settings rather than those at construction.
            get { return AppProvider.Current.SettingProvider; }
        }

        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        public string InstanceSerialNoStr => "";
        public int InstanceSerialNo { get; set; }

        private bool isFirstItem;

        /// <summary>
        /// Indicating whether this item is in the first of processes.
        /// </summary>
        public bool IsFirstItem
        {
            get { return isFirstItem; }
            set { isFirstItem = value; RaisePropertyChanged("IsFirstItem"); }
        }


        private bool isLastItem;

        /// <summary>
        /// Indicating whether this item is in the last of processes.
        /// </summary>
        public bool IsLastItem
        {
            get { return isLastItem; }
            set { isLastItem = value; RaisePropertyChanged("IsLastItem"); }
        }


        /// <summary>
        /// Also pushed into output so the produced WorkingDataViewModel knows its owning detect
        /// setting; UpdateGlovalWorkingImage uses that owner's Index to hide outputs from the same
        /// or later detect settings.
        /// </summary>
        private ObjectDetectSettingViewModel ownedObjectDetectSetting;
        public ObjectDetectSettingViewModel OwnedObjectDetectSetting
        {
            get { return ownedObjectDetectSetting; }
            set
            {
                ownedObjectDetectSetting = value;
                // output is assigned by its field initializer, which runs before any constructor
                // body, so it is non-null even when the constructor sets this property first.
                output.OwnedObjectDetectSetting = value;
            }
        }


        /// <summary>
        /// Assigned only by SetSource and Clone. MethodName, AnalysisMethodType and many derived
        /// flags dereference it, so after the parameterless constructor SetSource must run before
        /// those members are read.
        /// </summary>
        public ImagingMethod Source { get; private set; }

        /// <summary>
        /// Metadata fetched by method name in SetSource; it supplies the parameter definitions, the
        /// input specifications, the caption, the description and the figure path.
        /// </summary>
        public ImagingMethodInfo Info { get; private set; }

        public AnalysisMethodName MethodName
        {
            get { return Source.MethodName; }
            set
            {
                Source.MethodName = value;
                RaisePropertyChanged("MethodName");
            }
        }

        /// <summary>
        /// These option flags are read live from the settings; SelectBasicOption uses them to drop
        /// disabled choices from the method list.
        /// </summary>
        public bool EnableMachineLearningOption => SettingProvider.ActivateOptionSetting.EnableMachineLearning;
        public bool EnableDeepDetectionOption => SettingProvider.ActivateOptionSetting.EnableDeepDetection;
        public bool EnableDeepAreaFinderOption => SettingProvider.ActivateOptionSetting.EnableDeepAreaFinder;
        /// <summary>
        /// Holds the selected value of the method key-data-list parameter in TuningParameters, or
        /// an empty string when none exists. IsDeepLearningExpand, SetTrainVisibility,
        /// DisplayVisibilityParameter and RemoveNotUsedParameterFromSource all branch on it.
        /// </summary>
        private string currentMethodName = "";

        /// <summary>
        /// The setter raises no change notification. Bindings that depend on it, such as
        /// IsDeepLearningExpand, refresh only when DisplayVisibilityParameter raises them.
        /// </summary>
        public string CurrentMethodName
        {
            get { return currentMethodName; }
            set
            {
                currentMethodName = value;
            }
        }

        // DisplayNameは柔軟に変えられねばならないので、設定値ではないとして設定に含めない。
        public string Caption
        {
            // Caption lives on Info, not on Source, so CommitToSource does not write it into the
            // stored method.
            get { return Info.Caption; }
            set {
                Info.Caption = value;
                RaisePropertyChanged("Caption");
            }
        }

        //  Edit Pane Work Stack 上の順番
        private int index;
        /// <summary>
        /// The setter mirrors the value into output.Index. UpdateWorkingImage offers only local
        /// images whose Index is lower than this value, and CheckOrderInputReference compares
        /// against it after the list is reordered.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
                RaisePropertyChanged("Index");
                output.Index = value;
            }
        }

        /// <summary>
        /// Describes what this step produces and is offered to later steps as a candidate input.
        /// Clone replaces it with a copy so the copy does not share it.
        /// </summary>
        private WorkingDataViewModel output = new WorkingDataViewModel() { WorkType = EWorkType.Work };
        public WorkingDataViewModel Output => output;

        public AnalysisMethodType AnalysisMethodType
        {
            get { return Source.MethodType; }
        }

        public string Description
        {
            get { return Info.Description; }
        }

        /// <summary>
        /// A new BitmapImage is built from the relative FigurePath on every read. Any exception
        /// thrown while building it, for instance on a null path, is swallowed and the getter
        /// returns null.
        /// </summary>
        public BitmapImage Figure
        {
            get
            {
                try
                {
                    return new BitmapImage(new Uri(Info.FigurePath, UriKind.Relative));
                }
                catch
                {
                    return null;
                }
            }
        }



        /// <summary>
        /// Assigned in SetSource from a deferred LINQ query. Every enumeration (Count, ElementAt,
        /// First, foreach) re-runs the join and the factory call. As a result, each pass produces
        /// freshly created view models and reads Source.ParameterList as it is at that moment.
        /// </summary>
        private IEnumerable<Object> qInputXML;

        public IEnumerable<Object> QInputXML
        {
            get
            {
                return qInputXML;
            }
            set
            {
                qInputXML = value;
            }
        }

        /// <summary>
        /// HasInput4 plays no part: DoubleInput means the second input is shown and the third is
        /// not, and TripleInput means both are shown.
        /// </summary>
        public bool DoubleInput
        {
            get
            {
                return HasInput2 && !HasInput3;
            }
        }

        public bool TripleInput
        {
            get
            {
                return HasInput2 && HasInput3;
            }
        }

        private string inputName1;
        public string InputName1
        {
            get { return inputName1; }
            set { inputName1 = value; RaisePropertyChanged("InputName1"); }
        }

        /// <summary>
        /// Candidate inputs from images in the same detect setting, rebuilt in place by
        /// UpdateUsableWorkingImages with Clear and Add. Bindings therefore keep their collection
        /// instance; the setter replaces the instance without a notification.
        /// </summary>
        private ObservableCollection<WorkingDataViewModel> usableWorkingImages = new ObservableCollection<WorkingDataViewModel>();
        public ObservableCollection<WorkingDataViewModel> UsableWorkingImages
        {
            get { return usableWorkingImages; }
            set { usableWorkingImages = value; }
        }

        /// <summary>
        /// Candidate inputs drawn from images across all detect settings, rebuilt in place by
        /// UpdateGlovalWorkingImages.
        /// </summary>
        private ObservableCollection<WorkingDataViewModel> glovalWorkingImages = new ObservableCollection<WorkingDataViewModel>();
        public ObservableCollection<WorkingDataViewModel> GlovalWorkingImages
        {
            get { return glovalWorkingImages; }
            set { glovalWorkingImages = value; }
        }

        /// <summary>
        /// Input specification for the first input, taken from the first input item in SetSource.
        /// RequiredInputType returns the enum's zero value while it is null, and UpdateWorkingImage
        /// leaves the candidate list untouched in that case.
        /// </summary>
        private AnalysisObjectValueInfo inputValueInfo;

        public AnalysisObjectValueInfo InputValueInfo
        {
            get { return inputValueInfo; }
            set { inputValueInfo = value; }
        }

        public AnalysisObjectType RequiredInputType
        {
            get { return inputValueInfo == null ? 0 : inputValueInfo.ObjectType; }
        }

        /// <summary>
        /// The raw reference string stored in Source for input 1. ResolvePendingInputStr passes it
        /// to GetWork again once the referenced images can be found.
        /// </summary>
        public string Input1PendingStr { get; private set; }
        
        // 型:WorkingDataViewModel
        private WorkingDataViewModel input;

        /// <summary>
        /// Setting the LostReference sentinel records an error and opens the tuning expander so the
        /// user sees the input. Any other value nulls the entry. The setter then raises Error and
        /// both IsErrorOccurring properties so bound error displays are re-read.
        /// </summary>
        public WorkingDataViewModel Input
        {
            get { return input; }
            set
            {
                input = value;
                if (input == WorkingDataViewModel.LostReference)
                {
                    // Example: for method Nuclear the entry reads "Nuclear Input Referencing
                    // object was lost. Please assign the valid input."
                    errors["Input"] = MethodName.ToString() + " Input " + ErrMsg_LostReference;
                    IsExpanderTuning = true;
                }
                else
                {
                    errors["Input"] = null;
                }

                RaisePropertyChanged("Input");
                RaisePropertyChanged("Error");
                RaisePropertyChanged("IsErrorOccurringInput");
                RaisePropertyChanged("IsErrorOccurring");
            }
        }


        private bool hasInput2;

        /// <summary>
        /// DoubleInput and TripleInput are derived from this flag, so the setter raises them too.
        /// </summary>
        public bool HasInput2
        {
            get { return hasInput2; }
            set {
                hasInput2 = value;

                RaisePropertyChanged("HasInput2");
                RaisePropertyChanged("DoubleInput");
                RaisePropertyChanged("TripleInput");
            }
        }

        private string inputName2;
        public string InputName2
        {
            get { return inputName2; }
            set { inputName2 = value; RaisePropertyChanged("InputName2"); }
        }

        private ObservableCollection<WorkingDataViewModel> usableWorkingImages2 = new ObservableCollection<WorkingDataViewModel>();
        public ObservableCollection<WorkingDataViewModel> UsableWorkingImages2
        {
            get { return usableWorkingImages2; }
            set { usableWorkingImages2 = value; }
        }

        private ObservableCollection<WorkingDataViewModel> glovalWorkingImages2 = new ObservableCollection<WorkingDataViewModel>();
        public ObservableCollection<WorkingDataViewModel> GlovalWorkingImages2
        {
            get { return glovalWorkingImages2; }
            set { glovalWorkingImages2 = value; }
        }

        private AnalysisObjectValueInfo inputValueInfo2;

        public AnalysisObjectValueInfo InputValueInfo2
        {
            get { return inputValueInfo2; }
            set { inputValueInfo2 = value; }
        }

        public AnalysisObjectType RequiredInputType2
        {
            get { return inputValueInfo2 == null ? 0 : inputValueInfo2.ObjectType; }
        }

        public string Input2PendingStr { get; private set; }

        // 型:WorkingDataViewModel
        private WorkingDataViewModel input2;

        public WorkingDataViewModel Input2
        {
            get { return input2; }
            set
            {
                input2 = value;
                // Same rule as Input: the LostReference sentinel stores an error under "Input2"
                // and opens the tuning expander; any other value nulls that entry.
                if (input2 == WorkingDataViewModel.LostReference)
                {
                    errors["Input2"] = MethodName.ToString() + "Input2 " + ErrMsg_LostReference;
                    IsExpanderTuning = true;
                }
                else
                {
                    errors["Input2"] = null;
                }

                RaisePropertyChanged("Input2");
                RaisePropertyChanged("Error");
                RaisePropertyChanged("IsErrorOccurringInput");
                RaisePropertyChanged("IsErrorOccurring");
            }
        }


        private bool hasInput3;

        public bool HasInput3
        {
            get { return hasInput3; }
            set
            {
                hasInput3 = value;
                RaisePropertyChanged("HasInput3");
                RaisePropertyChanged("DoubleInput");
                RaisePropertyChanged("TripleInput");
            }
        }

        private string inputName3;
        public string InputName3
        {
            get { return inputName3; }
            set { inputName3 = value; RaisePropertyChanged("InputName3"); }
        }

        private ObservableCollection<WorkingDataViewModel> usableWorkingImages3 = new ObservableCollection<WorkingDataViewModel>();
        public ObservableCollection<WorkingDataViewModel> UsableWorkingImages3
        {
            get { return usableWorkingImages3; }
            set { usableWorkingImages3 = value; }
        }

        private ObservableCollection<WorkingDataViewModel> glovalWorkingImages3 = new ObservableCollection<WorkingDataViewModel>();
        public ObservableCollection<WorkingDataViewModel> GlovalWorkingImages3
        {
            get { return glovalWorkingImages3; }
            set { glovalWorkingImages3 = value; }
        }

        private AnalysisObjectValueInfo inputValueInfo3;

        public AnalysisObjectValueInfo InputValueInfo3
        {
            get { return inputValueInfo3; }
            set { inputValueInfo3 = value; }
        }

        public AnalysisObjectType RequiredInputType3
        {
            get { return inputValueInfo3 == null ? 0 : inputValueInfo3.ObjectType; }
        }

        public string Input3PendingStr { get; private set; }

        // 型:WorkingDataViewModel
        private WorkingDataViewModel input3;

        public WorkingDataViewModel Input3
        {
            get { return input3; }
            set
            {
                input3 = value;
                // Same rule as Input, keyed "Input3".
                if (input3 == WorkingDataViewModel.LostReference)
                {
                    errors["Input3"] = MethodName.ToString() + "Input3 " + ErrMsg_LostReference;
                    IsExpanderTuning = true;
                }
                else
                {
                    errors["Input3"] = null;
                }

                RaisePropertyChanged("Input3");
                RaisePropertyChanged("Error");
                RaisePropertyChanged("IsErrorOccurringInput");
                RaisePropertyChanged("IsErrorOccurring");
            }
        }



        private bool hasInput4;

        public bool HasInput4
        {
            get { return hasInput4; }
            set
            {
                hasInput4 = value;
                RaisePropertyChanged("HasInput4");
                RaisePropertyChanged("DoubleInput");
                RaisePropertyChanged("TripleInput");
            }
        }

        private string inputName4;
        public string InputName4
        {
            get { return inputName4; }
            set { inputName4 = value; RaisePropertyChanged("InputName4"); }
        }

        private ObservableCollection<WorkingDataViewModel> usableWorkingImages4 = new ObservableCollection<WorkingDataViewModel>();
        public ObservableCollection<WorkingDataViewModel> UsableWorkingImages4
        {
            get { return usableWorkingImages4; }
            set { usableWorkingImages4 = value; }
        }

        private ObservableCollection<WorkingDataViewModel> glovalWorkingImages4 = new ObservableCollection<WorkingDataViewModel>();
        public ObservableCollection<WorkingDataViewModel> GlovalWorkingImages4
        {
            get { return glovalWorkingImages4; }
            set { glovalWorkingImages4 = value; }
        }

        private AnalysisObjectValueInfo inputValueInfo4;

        public AnalysisObjectValueInfo InputValueInfo4
        {
            get { return inputValueInfo4; }
            set { inputValueInfo4 = value; }
        }

        public AnalysisObjectType RequiredInputType4
        {
            get { return inputValueInfo4 == null ? 0 : inputValueInfo4.ObjectType; }
        }

        public string Input4PendingStr { get; private set; }

        // 型:WorkingDataViewModel
        private WorkingDataViewModel input4;

        public WorkingDataViewModel Input4
        {
            get { return input4; }
            set
            {
                input4 = value;
                // Same rule as Input, keyed "Input4".
                if (input4 == WorkingDataViewModel.LostReference)
                {
                    errors["Input4"] = MethodName.ToString() + "Input4 " + ErrMsg_LostReference;
                    IsExpanderTuning = true;
                }
                else
                {
                    errors["Input4"] = null;
                }

                RaisePropertyChanged("Input4");
                RaisePropertyChanged("Error");
                RaisePropertyChanged("IsErrorOccurringInput");
                RaisePropertyChanged("IsErrorOccurring");

                // Only the fourth input re-runs the visibility pass. With its default argument
                // that pass sets only HasInput2 and HasInput3 and never calls an Input setter, so
                // it cannot recurse back here.
                DisplayVisibilityParameter();
            }
        }

        /// <summary>
        /// Counts only parameters that SetParameter matched to metadata, which excludes input
        /// items.
        /// </summary>
        public bool HasParameter
        {
            get { return Parameters.Count > 0; }
        }
        /// <summary>
        /// Every parameter view model that SetParameter matched to metadata. Each one also goes
        /// into at most one of TuningParameters, MoreParameters or NoneParameters, depending on its
        /// ExpanderInfo.
        /// </summary>
        private ObservableCollection<Object> parameters = new ObservableCollection<Object>();
        public ObservableCollection<Object> Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }

        private ObservableCollection<Object> tuningParameters = new ObservableCollection<Object>();
        public ObservableCollection<Object> TuningParameters
        {
            get
            {
                return tuningParameters;
            }
            set
            {
                tuningParameters = value;
            }
        }

        private ObservableCollection<Object> moreParameters = new ObservableCollection<Object>();
        public ObservableCollection<Object> MoreParameters
        {
            get
            {
                return moreParameters;
            }
            set
            {
                moreParameters = value;
            }
        }

        private ObservableCollection<Object> noneParameters = new ObservableCollection<Object>();
        public ObservableCollection<Object> NoneParameters
        {
            get
            {
                return noneParameters;
            }
            set
            {
                noneParameters = value;
            }
        }

        /// <summary>
        /// Each key is a parameter name, or list name + key name + numeric name for an item inside
        /// a key-data list. Each value is a set of joined condition strings. When a current key
        /// from GetControlVisibilityMapKey is in the set, the item's ControlVisibility becomes
        /// true. RemoveNotUsedParameterFromSourceBase then treats that item as unused and removes
        /// it.
        /// </summary>
        private Dictionary<string, HashSet<string>> controlVisibilityMap = new Dictionary<string, HashSet<string>>();
        public Dictionary<string, HashSet<string>> ControlVisibilityMap
        {
            get
            {
                return controlVisibilityMap;
            }
            set
            {
                controlVisibilityMap = value;
            }
        }


        /// <summary>
        /// Set to true by the input setters when a reference is lost, so the expander that holds
        /// the inputs opens.
        /// </summary>
        private bool isExpanderTuning;
        public bool IsExpanderTuning
        {
            get { return isExpanderTuning; }
            set { isExpanderTuning = value; RaisePropertyChanged("IsExpanderTuning"); }
        }

        private bool isExpanderMore;
        public bool IsExpanderMore
        {
            get { return isExpanderMore; }
            set { isExpanderMore = value; RaisePropertyChanged("IsExpanderMore"); }
        }

        /// <summary>
        /// Set by SetParameter for the Grid, PseudoCell and PseudoMembrane methods. IsNotPseudo
        /// raises no notification of its own and relies on bindings re-reading it.
        /// </summary>
        private bool isPseudoOrGrid;
        public bool IsPseudoOrGrid
        {
            get { return isPseudoOrGrid; }
            set { isPseudoOrGrid = value; RaisePropertyChanged("IsPseudoOrGrid"); }
        }
        public bool IsNotPseudo
        {
            get { return !isPseudoOrGrid; }
        }

        /// <summary>
        /// Deep-learning methods are excluded even when their type is MachineLearning, so they
        /// never get the plain train-button validation.
        /// </summary>
        public bool IsMachineLearning => (AnalysisMethodType == AnalysisMethodType.MachineLearning && !IsDeepLearning);
        public bool IsCreateRegionManually => (AnalysisMethodType == AnalysisMethodType.CreateRegionManually);

        private bool isMachineLearningBasic;
        public bool IsMachineLearningBasic
        {
            get { return isMachineLearningBasic; }
            set
            {
                isMachineLearningBasic = value;
                RaisePropertyChanged("IsMachineLearningBasic");
            }
        }
        /// <summary>
        /// A machine-learning setup needs at least two classes and a region setup at least one. A
        /// null parameter object counts as invalid; for example, one class makes IsInvalidMLParam
        /// true when IsMachineLearning holds.
        /// </summary>
        public bool IsInvalidMLParam => (IsMachineLearning && (Source.MLParameter == null || Source.MLParameter.MLClassList.Count < 2));
        public bool IsInvalidMLParamBasic => (IsMachineLearningBasic && (Source.MLParameter == null || Source.MLParameter.MLClassList.Count < 2));
        public bool IsInvalidRegionParam => (IsCreateRegionManually && (Source.RegionParameter == null || Source.RegionParameter.RegionClassList.Count < 1));

        private bool canTrain;
        public bool CanTrain
        {
            get { return canTrain; }
            set
            {
                canTrain = value;
                RaisePropertyChanged("CanTrain");
            }
        }

        /// <summary>
        /// Starts enabled while canTrain starts disabled, so a basic-mode train error can be shown
        /// before anything sets the flag.
        /// </summary>
        private bool canTrainBasic = true;
        public bool CanTrainBasic
        {
            get { return canTrainBasic; }
            set
            {
                canTrainBasic = value;
                RaisePropertyChanged("CanTrainBasic");
            }
        }

        private bool canRegion;
        public bool CanRegion
        {
            get { return canRegion; }
            set
            {
                canRegion = value;
                RaisePropertyChanged("CanRegion");
            }
        }

        public bool HasChartButton
        {
            get
            {
                // Reads the ZTarget of the protocol being edited, so an EditProtocol must be
                // loaded when this is read. Tuple.Create yields value-equal tuples, so the set
                // lookup matches on contents.
                var condition = Tuple.Create(WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget, MethodName);
                bool disableCondition = DisabledFeatureFilterSet.Contains(condition);

                // Example: an MLMethod-type step named DeepAreaFinder under ZTarget_FarGolgi is in
                // DisabledFeatureFilterSet and gets no chart button. The same step under another
                // ZTarget does. Nuclear, Spot, Dot, Line and Plane always get one.
                if ((AnalysisMethodType == AnalysisMethodType.MLMethod && !disableCondition) || MethodName == AnalysisMethodName.Nuclear || MethodName == AnalysisMethodName.Spot
                     || MethodName == AnalysisMethodName.Dot || MethodName == AnalysisMethodName.Line || MethodName == AnalysisMethodName.Plane
                     )
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsDeepLearning
        {
            get
            {
                // Source is null after the parameterless constructor, and this guard keeps the
                // default GetWork delegate and other early readers from failing then.
                if (Source == null) return false;
                return ProtocolProvider.IsDeepLearningMethod(Source);
            }
        }

        public bool IsDeepAreaFinder => MethodName == AnalysisMethodName.DeepAreaFinder;
        public bool IsDeepCellDetector => MethodName == AnalysisMethodName.DeepCellDetector;



        public bool IsDeepLearningExpand
        {
            get
            {
                // The second ("expand") model is used only when a deep-learning step has the
                // machinelearningbasicdeepcellfilter choice selected as its method.
                if (IsDeepLearning) return (currentMethodName == BasicBaseMethod.machinelearningbasicdeepcellfilter.ToString());
                return false;
            }
        }

        // Train or Setボタンを表示するかどうかの変数
        private bool canDeepParameterSet;
        /// <summary>
        /// Enables the base-model Set/Train controls. CanDeepParameterTrain and
        /// IsEnableDeepParameterPanel are derived from it, so the setter raises them too.
        /// </summary>
        public bool CanDeepParameterSet
        {
            get { return canDeepParameterSet; }
            set
            {
                canDeepParameterSet = value;
                RaisePropertyChanged("CanDeepParameterSet");
                RaisePropertyChanged("CanDeepParameterTrain");
                RaisePropertyChanged("IsEnableDeepParameterPanel");
            }
        }

        public bool IsEnableDeepParameterPanel
        {
            get { return canDeepParameterSet; }
        }

        private bool canDeepParameterSetExpand;
        /// <summary>
        /// Same role for the second ("expand") model, with its own derived properties raised.
        /// </summary>
        public bool CanDeepParameterSetExpand
        {
            get { return canDeepParameterSetExpand; }
            set
            {
                canDeepParameterSetExpand = value;
                RaisePropertyChanged("CanDeepParameterSetExpand");
                RaisePropertyChanged("CanDeepParameterTrainExpand");
                RaisePropertyChanged("IsEnableDeepParameterPanelExpand");
            }
        }

        /// <summary>
        /// ExpandのDeepLearningの設定StackパネルのIsEnabled
        /// </summary>
        public bool IsEnableDeepParameterPanelExpand
        {
            get
            {
                // False while the base model is missing, so the expand panel stays disabled until
                // a base model is present in Source.
                return !IsInvalidDeepParameterParam && canDeepParameterSetExpand;
            }
        }

        // DeepLearningの基準のモデル設定情報入力時に使われるStackパネルのIsEnableのプロパティ値
        public bool CanDeepParameterTrain => CanDeepParameterSet && EnableDeepLearningOption;

        // DeepLearningの調整モデル設定情報入力時に使われるStackパネルのIsEnableのプロパティ値
        public bool CanDeepParameterTrainExpand => CanDeepParameterSetExpand && EnableDeepLearningOption;

        public bool EnableDeepLearningOption => SettingProvider.ActivateOptionSetting.EnableDeepLearning;


        /// <summary>
        /// Looks at Source.DeepParameter, not at the header, although the header setters still
        /// raise it so bindings re-read it.
        /// </summary>
        public bool IsInvalidDeepParameterParam => IsDeepLearning && Source.DeepParameter == null; // 基準モデルがnullか
        public bool IsInvalidDeepParameterExpandParam => IsDeepLearningExpand && Source.ExpandDeepParameter == null; // 調整モデルがnullか

        /// <summary>
        /// 基準のDeepLearningモデルのErrorプロパティ用値
        /// </summary>
        public bool IsErrorOccurringDeepParameter
        {
            get
            {
                // Reading this getter has side effects: GetErrorDeepParameter writes
                // errorsDeepLearning and raises ErrorsChanged. That is why the header setter
                // raises this property, which makes bindings re-evaluate it and refresh the error
                // state.
                return GetErrorDeepParameter(
                    IsInvalidDeepParameterParam
                    , CanDeepParameterSet
                    , nameof(CanDeepParameterSet)
                    );
            }
        }

        /// <summary>
        /// 調整のDeepLearningモデルのErrorプロパティ用値
        /// </summary>
        public bool IsErrorOccurringDeepParameterExpand
        {
            get
            {
                return GetErrorDeepParameter(
                    IsInvalidDeepParameterExpandParam
                    , CanDeepParameterSetExpand
                    , nameof(CanDeepParameterSetExpand)
                    );
            }
        }

        /// <summary>
        /// 基準のDeepLearningモデルのエラープロパティ用文字列
        /// </summary>
        public string ErrorDeepParameter
        {
            // When any deep-learning entry is non-null, the base-model entry is returned.
            // StringBuilder.Append of a null string adds nothing, so an error held only under the
            // expand key yields an empty string rather than null.
            get
            {
                if (this.errorsDeepLearning.Values.Where(v => v != null).Count() > 0)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append(this.errorsDeepLearning["CanDeepParameterSet"]);

                    OnErrorsChanged(nameof(IsErrorOccurringDeepParameter));
                    return sb.ToString();
                }

                OnErrorsChanged(nameof(IsErrorOccurringDeepParameter));
                return null;
            }
        }

        /// <summary>
        /// 調整のDeepLearningモデルのエラープロパティ用文字列
        /// </summary>
        public string ErrorDeepParameterExpand
        {
            // Mirror of ErrorDeepParameter for the expand entry; ErrorsChanged is raised in both
            // branches.
            get
            {
                if (this.errorsDeepLearning.Values.Where(v => v != null).Count() > 0)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append(this.errorsDeepLearning["CanDeepParameterSetExpand"]);

                    OnErrorsChanged(nameof(IsErrorOccurringDeepParameterExpand));
                    return sb.ToString();
                }

                OnErrorsChanged(nameof(IsErrorOccurringDeepParameterExpand));
                return null;
            }
        }

        /// <summary>
        /// Header read from the base model binary by RestoreBinaryHeaderBase. Its
        /// InputChannelDescriptions count decides whether inputs 2 and 3 are shown, and
        /// DeepParameterCheckForBasic checks its StructureType.
        /// </summary>
        private HeaderInformation deepHeaderInformation;
        /// <summary>
        /// 基量モデルの Binary header information
        /// </summary>
        public HeaderInformation DeepHeaderInformation
        {
            get
            {
                return deepHeaderInformation;
            }
            set
            {
                // Raising IsErrorOccurringDeepParameter after the change makes the bound getter
                // run again and rewrite errorsDeepLearning.
                deepHeaderInformation = value;

                RaisePropertyChanged(nameof(DeepHeaderInformation));
                RaisePropertyChanged(nameof(IsInvalidDeepParameterParam));
                RaisePropertyChanged(nameof(IsEnableDeepParameterPanelExpand));
                RaisePropertyChanged(nameof(IsErrorOccurringDeepParameter)); // これが入力情報エラーにないと、Trainできなくなる
            }
        }

       
        private HeaderInformation deepHeaderInformationExpand;
        /// <summary>
        /// 調整モデルの Binary header information
        /// </summary>
        public HeaderInformation DeepHeaderInformationExpand
        {
            get
            {
                return deepHeaderInformationExpand;
            }
            set
            {
                // Same pattern for the expand model's header.
                deepHeaderInformationExpand = value;

                RaisePropertyChanged(nameof(DeepHeaderInformationExpand));
                RaisePropertyChanged(nameof(IsInvalidDeepParameterExpandParam));
                RaisePropertyChanged(nameof(IsErrorOccurringDeepParameterExpand)); // これが入力情報エラーにないと、Trainできなくなる
            }
        }

        /// <summary>
        /// エラー情報が発生しているかのプロパティ値
        /// </summary>
        public bool HasErrors
        {
            // Only the first non-null entry of each dictionary matters. The key holding that
            // message decides which enable flag gates the result; for example, an entry under
            // CanTrain counts only while CanTrain is true. The dictionaries reflect the last run
            // of the side-effecting getters.
            get
            {
                var ervs = this.errorsTrain.Values.Where(v => v != null);
                bool isErrorOccurring = false;

                // エラーがあるとき、エラーを発生させているプロパティ名で、
                // CanTrainBasic 若しくは CanTrain のどちらかがTrueならばエラープロパティが有効になる
                if (ervs.Count() > 0)
                {
                    var errorKey = errorsTrain.First(x => x.Value == ervs.First()).Key;
                    if (errorKey == nameof(CanTrain))
                    {
                        isErrorOccurring = isErrorOccurring || this.CanTrain;
                    }
                    else if (errorKey == nameof(CanTrainBasic))
                    {
                        isErrorOccurring = isErrorOccurring || this.CanTrainBasic;
                    }
                }
                

                var ervsDL = this.errorsDeepLearning.Values.Where(v => v != null);

                // エラーがあるとき、エラーを発生させているプロパティ名で、
                // CanDeepParameterSet 若しくは CanDeepParameterSetExpand のどちらかがTrueならばエラーメッセージが表示される
                if (ervsDL.Count() > 0)
                {
                    var errorKey = errorsDeepLearning.First(x => x.Value == ervsDL.First()).Key;
                    if (errorKey == nameof(CanDeepParameterSet))
                    {
                        isErrorOccurring = isErrorOccurring || this.CanDeepParameterSet;
                    }
                    else if (errorKey == nameof(CanDeepParameterSetExpand))
                    {
                        isErrorOccurring = isErrorOccurring || this.CanDeepParameterSetExpand;
                    }

                }

                return isErrorOccurring;
            }
        }

        /// <summary>
        /// Reading this runs the side-effecting train and deep-learning getters. Because ||
        /// short-circuits, an input error stops evaluation early and leaves errorsTrain and
        /// errorsDeepLearning as they were.
        /// </summary>
        public bool IsErrorOccurring 
        {
            get
            {
                return this.IsErrorOccurringInput
                    || this.IsErrorOccurringTrain
                    || this.IsErrorOccurringDeepParameter
                    || this.IsErrorOccurringDeepParameterExpand;
            }
        }

        public bool IsErrorOccurringInput
        {
            get
            {
                // Lost input references from the setters above.
                bool isGivenInValid = errors.Values.Any(v => v != null);
                // Any parameter in the three groups that implements IDataErrorInfo and reports a
                // non-null Error marks the inputs invalid. Parameters outside those groups are not
                // checked.
                bool isTuningParamInvalid =
                    TuningParameters.Where(prm => prm is IDataErrorInfo).Select(prm => new { prm, err = (prm as IDataErrorInfo).Error })
                                    .Select(a => a.err).Any(e => e != null);

                bool isMoreParamInvalid =
                    MoreParameters.Where(prm => prm is IDataErrorInfo).Select(prm => new { prm, err = (prm as IDataErrorInfo).Error })
                                    .Select(a => a.err).Any(e => e != null);

                bool isNoneParamInvalid =
                    NoneParameters.Where(prm => prm is IDataErrorInfo).Select(prm => new { prm, err = (prm as IDataErrorInfo).Error })
                                    .Select(a => a.err).Any(e => e != null);

                bool isInputInValid = isTuningParamInvalid || isMoreParamInvalid || isNoneParamInvalid;

                return (isGivenInValid || isInputInValid);
            }
        }

        public bool IsErrorOccurringTrain
        {
            get {
                // The return value ignores the button flags, but each message is stored only while
                // its button is enabled. Example: IsMachineLearning with one class and CanTrain
                // false returns true while errorsTrain[CanTrain] stays null.
                bool isTrainButtonInvalid = IsInvalidMLParam || IsInvalidMLParamBasic;
                if (IsInvalidMLParam && CanTrain)
                {
                    errorsTrain[nameof(CanTrain)] = ErrMsg_TrainButton;
                }
                else
                {
                    errorsTrain[nameof(CanTrain)] = null;
                }
                // ErrorsChanged is raised on every read, so the view asks GetErrors again for both
                // button properties.
                OnErrorsChanged(nameof(CanTrain));

                if (IsInvalidMLParamBasic && IsMachineLearningBasic && CanTrainBasic)
                {
                    errorsTrain[nameof(CanTrainBasic)] = ErrMsg_TrainButton;
                }
                else
                {
                    errorsTrain[nameof(CanTrainBasic)] = null;
                }
                OnErrorsChanged(nameof(CanTrainBasic));

                return isTrainButtonInvalid;
            } 
        }

        public string Error
        {
            get
            {
                // Non-null messages are joined with line breaks and no break after the last one.
                // Example: lost Input and Input3 give two lines. The result is null when there are
                // no messages.
                var errs = errors.Values.Where(v => v != null);
                int count = errs.Count();
                if (0 < count)
                {
                    StringBuilder sb = new StringBuilder();
                    int i = 1;
                    foreach (var err in errs)
                    {
                        if (i < count)
                        {
                            sb.AppendLine(err);
                        }
                        else
                        {
                            sb.Append(err);
                        }
                        i++;
                    }
                    return sb.ToString();
                }

                return null;
            }
        }

        public string this[string columnName]
        {
            get 
            {
                string res;
                // TryGetValue leaves res null for an absent key, so any column other than the
                // input keys returns null.
                this.errors.TryGetValue(columnName, out res);
                return res;
            }
        }

        /// <summary>
        /// TrainError
        /// </summary>
        public string ErrorTrain
        {
            get
            {
                // Joins the train messages the same way as Error, and raises ErrorsChanged for
                // IsErrorOccurringTrain on both paths.
                var ervs = this.errorsTrain.Values.Where(v => v != null);
                var errCount = ervs.Count();

                if (errCount  > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    int i = 1;

                    
                    foreach (var err in ervs)
                    {
                        if (i < errCount)
                        {
                            sb.AppendLine(err);
                        }
                        else
                        {
                            sb.Append(err);
                        }
                        i++;
                    }

                    OnErrorsChanged(nameof(IsErrorOccurringTrain));

                    return sb.ToString();
                }

                OnErrorsChanged(nameof(IsErrorOccurringTrain));
                return null;
            }
        }

        #region delegate

        /// <summary>
        /// A no-op default lets callers invoke the delegate without a null check.
        /// </summary>
        Action<ImagingMethodViewModel> onSelected = (vm) => { };
        public Action<ImagingMethodViewModel> NotifyOnSelected
        {
           get
           {
                return onSelected;
            }
           set
           {
                onSelected = value;
            }
        }

        /// <summary>
        /// Turns a stored reference string into a WorkingDataViewModel. SetSource, SetInputSource
        /// and ResolvePendingInputStr call it for every input, so it must be assigned before
        /// SetSource runs.
        /// </summary>
        private Func<ImagingMethodViewModel, string, WorkingDataViewModel> getWork;
        public Func<ImagingMethodViewModel, string, WorkingDataViewModel> GetWork
        {
            get { return getWork; }
            set { getWork = value; }
        }

        /// <summary>
        /// Given this step's Index, returns the output type of the step before it;
        /// UpdateWorkingImage offers NotSpecified only when that type matches the input spec.
        /// </summary>
        Func<int, AnalysisObjectType> getPreviousItemType;
        public Func<int, AnalysisObjectType> GetPreviousItemType
        {
            get { return getPreviousItemType; }
            set { getPreviousItemType = value; }
        }

        /// <summary>
        /// Must be assigned before UpdateUsableWorkingImages is called, which invokes it without a
        /// null check.
        /// </summary>
        Func<IEnumerable<WorkingDataViewModel>> getLocalWorkingImages;

        public Func<IEnumerable<WorkingDataViewModel>> GetLocalWorkingImages
        {
            get { return getLocalWorkingImages; }
            set { getLocalWorkingImages = value; }
        }

        Func<IEnumerable<WorkingDataViewModel>> getGlovalWorkingImages;

        public Func<IEnumerable<WorkingDataViewModel>> GetGlovalWorkingImages
        {
            get { return getGlovalWorkingImages; }
            set
            {
                getGlovalWorkingImages = value;
                // Assigning this delegate rebuilds the global candidate lists at once. That reads
                // OwnedObjectDetectSetting.Index, so the owner must already be set, and the
                // single-argument constructor never sets it.
                UpdateGlovalWorkingImages();
            }
        }

        #endregion

        /// <summary>
        /// Leaves Source, Info, qInputXML and GetWork unset; SetSource must be called before most
        /// members work.
        /// </summary>
        public ImagingMethodViewModel()
        {

            // 逆シリアル化されたとき呼ばれる
        }

        public ImagingMethodViewModel(ImagingMethod source, ObjectDetectSettingViewModel owned ,Func<ImagingMethodViewModel, string, WorkingDataViewModel> getWorkDelegate)
        {
            InstanceSerialNo = ++totalInstanceNewCount;

            // Set before SetSource so that Output carries its owner when the inputs are resolved.
            OwnedObjectDetectSetting = owned;

            // GetWork must be in place before SetSource, which resolves every input through it.
            GetWork = getWorkDelegate;

            SetSource(source);
        }

        public ImagingMethodViewModel(ImagingMethod source)
        {
            InstanceSerialNo = ++totalInstanceNewCount;

            // This default ignores the reference string: deep-learning methods get ReferenceNone
            // and all others NotSpecified. IsDeepLearning is evaluated at call time, after
            // SetSource has set Source.
            GetWork = (vm, s) => (IsDeepLearning) ? WorkingDataViewModel.ReferenceNone : WorkingDataViewModel.NotSpecified;

            SetSource(source);
        }


        public void SetSource(ImagingMethod source)
        {
            // Source is assigned first because MethodName, used for the Info lookup, reads it.
            Source = source;
            Info = ProtocolProvider.GetImagingMethodInfo(MethodName.ToString());

            Output.OwnedMethodName = MethodName.ToString();
            Output.OwnedMethodCaption = Info.Caption;
            Output.AnalysisObjectType = Info.OutputInfo.ObjectType;

            // Missing parameters are added to Source before the join, so the join normally finds a
            // stored value for every metadata entry.
            AddAllParameter(ref source, Info.ParamValueAndInfos);

            // The join starts from the metadata: each ParamValueAndInfo yields one view model.
            // subValueData is null when Source holds no value of that name, and the factory
            // receives that null.
            var qInputXML_and_Param = from paramInfo in Info.ParamValueAndInfos
                          join valueData in source.ParameterList on paramInfo.ParametaName equals valueData.Name into leftJoined
                          from subValueData in leftJoined.DefaultIfEmpty()
                          select ValueDataViewModelFactory.Create(paramInfo.ValueData.ValueType, subValueData, paramInfo.ValueInfo, this);

            // Input items keep the metadata order, so element 0 is input 1, element 1 is input 2,
            // and so on; SetInputSource and CommitToInputSource rely on this.
            qInputXML = qInputXML_and_Param.Where(vm => vm is AnalysisObjectValueInfoViewModel);

            var param = qInputXML_and_Param.Where(vm => !(vm is AnalysisObjectValueInfoViewModel));
            SetParameter(param);

            // Must follow SetParameter because it scans TuningParameters for the method selector.
            SetCurrentMethodName();

            // The header is restored before SetInputSource because whether inputs 2 and 3 are
            // shown depends on its channel count.
            if(IsDeepLearning && DeepHeaderInformation == null && source.DeepParameter != null)
            {
                DeepHeaderInformation = DeepParameterBinary.RestoreBinaryHeaderBase(source.DeepParameter.DeepParameterBinary);
            }

            if (IsDeepLearningExpand && DeepHeaderInformationExpand == null && source.ExpandDeepParameter != null)
            {
                DeepHeaderInformationExpand = DeepParameterBinary.RestoreBinaryHeaderBase(source.ExpandDeepParameter.DeepParameterBinary);
            }


            // First() throws when the metadata declares no input item, so every imaging method
            // needs at least one AnalysisObjectValueInfo parameter.
            var inputXmlDetail = qInputXML.First() as AnalysisObjectValueInfoViewModel;
            Input1PendingStr = inputXmlDetail.Value;
            Input = GetWork(this, inputXmlDetail.Value);
            InputValueInfo = inputXmlDetail.inf as AnalysisObjectValueInfo;
            InputName1 = (inputXmlDetail.inf.Attribute != null) ? inputXmlDetail.inf.Attribute.Caption : null;
            SetInputSource();

            // Drops disabled options before the map is built and visibility is applied.
            SelectBasicOption(qInputXML_and_Param);

            CreateControlVisibilityMap(qInputXML_and_Param);
            DisplayVisibilityParameter();
        }

        public void SetCurrentMethodName(string changeCurrentMethod)
        {
            // A null or empty string is ignored and the previous selection is kept. No visibility
            // refresh happens here; callers run DisplayVisibilityParameter if needed.
            if (changeCurrentMethod != null && changeCurrentMethod != "")
            {
                CurrentMethodName = changeCurrentMethod;
            }
        }

        void SetCurrentMethodName()
        {
            string methodName = "";

            // Only the first method-named key-data list counts; if none exists the name becomes
            // the empty string.
            foreach (Object valueModel in TuningParameters)
            {
                if (valueModel is KeyDataListValueDataViewModel && (valueModel as KeyDataListValueDataViewModel).Name == ProtocolProvider.METHOD_PARAMETER_NAME)
                {
                    methodName = (valueModel as KeyDataListValueDataViewModel).Value;
                    break;
                }
            }
            CurrentMethodName = methodName;
        }

        void SetInputSource()
        {
            // Each extra input is shown when the method is not deep learning, or when the model
            // header lists enough channels. Example: a header with two channel descriptions shows
            // input 2 and hides input 3, which needs more than two. Hidden inputs are still
            // resolved through GetWork.
            int numInput = qInputXML.Count();

            if (numInput > 1)
            {
                var inputXmlDetail2 = qInputXML.ElementAt(1) as AnalysisObjectValueInfoViewModel;
                Input2PendingStr = inputXmlDetail2.Value;
                
                // deep learning のヘッダーで、利用しないチャネルがあるかどうかで表示するか決める
                this.HasInput2 = !IsDeepLearning || (DeepHeaderInformation != null && DeepHeaderInformation.InputChannelDescriptions != null && DeepHeaderInformation.InputChannelDescriptions.Count > 1);

                Input2 = GetWork(this, inputXmlDetail2.Value);
                InputValueInfo2 = inputXmlDetail2.inf as AnalysisObjectValueInfo;
                InputName2 = (inputXmlDetail2.inf.Attribute != null) ? inputXmlDetail2.inf.Attribute.Caption : null;
            }

            if (numInput > 2)
            {
                var inputXmlDetail3 = qInputXML.ElementAt(2) as AnalysisObjectValueInfoViewModel;
                Input3PendingStr = inputXmlDetail3.Value;

                // deep learning のヘッダーで、利用しないチャネルがあるかどうかで表示するのか決める
                this.HasInput3 = !IsDeepLearning || (DeepHeaderInformation != null && DeepHeaderInformation.InputChannelDescriptions != null && DeepHeaderInformation.InputChannelDescriptions.Count > 2);

                Input3 = GetWork(this, inputXmlDetail3.Value);
                InputValueInfo3 = inputXmlDetail3.inf as AnalysisObjectValueInfo;
                InputName3 = (inputXmlDetail3.inf.Attribute != null) ? inputXmlDetail3.inf.Attribute.Caption : null;
            }

            if (numInput > 3)
            {
                var inputXmlDetail4 = qInputXML.ElementAt(3) as AnalysisObjectValueInfoViewModel;
                Input4PendingStr = inputXmlDetail4.Value;
                // A fourth input, when declared, is always shown; no header check applies to it.
                this.HasInput4 = true;
                Input4 = GetWork(this, inputXmlDetail4.Value);
                InputValueInfo4 = inputXmlDetail4.inf as AnalysisObjectValueInfo;
                InputName4 = (inputXmlDetail4.inf.Attribute != null) ? inputXmlDetail4.inf.Attribute.Caption : null;
            }
        }
        /// <summary>
        /// Removes choices whose licence option is off from the method selector's SelectableList.
        /// It edits that list object itself, not a copy, and loops over a copy because removing
        /// from a List during foreach throws.
        /// </summary>
        void SelectBasicOption(IEnumerable<Object> query)
        {
            // 基本設定のListBoxから、有効でないオプションのメソッドを除く
            foreach (var valueModel in query.Where(vm => vm is KeyDataListValueDataViewModel))
            {
                if (valueModel is IControlVisibility)
                {
                    string itemName = ((IControlVisibility)valueModel).Name;

                    if (valueModel is KeyDataListValueDataViewModel && itemName == ProtocolProvider.METHOD_PARAMETER_NAME)
                    {
                        List<string> methodNames = ((valueModel as KeyDataListValueDataViewModel).inf as StringSelectValueInfo).SelectableList; // 全要素をListにコピー
                        var copyOfMethodNames = methodNames.ToList(); // 要素削除のループのために、コピー

                        foreach (var methodName in copyOfMethodNames)
                        {
                            // オプションが有効にならなければ、基本設定に表示しない。
                            if (!this.EnableMachineLearningOption && methodName.ToString() == BasicBaseMethod.machinelearningbasic.ToString())
                            {
                                methodNames.Remove(methodName);
                                continue;
                            }

                            // 領域絞り込み(DeepLearning)が有効でない場合、基本設定には表示しない
                            if (!this.EnableDeepAreaFinderOption && methodName.ToString() == BasicBaseMethod.machinelearningbasicdeepareafinder.ToString()
                            || !this.EnableDeepAreaFinderOption && methodName.ToString() == BasicBaseMethod.machinelearningbasicdeepcellfilter.ToString()
                            )
                            {
                                methodNames.Remove(methodName);
                                continue;
                            }

                            // 細胞検出(DeepLearning)が有効でない場合、基本設定には表示しない
                            if (!this.EnableDeepDetectionOption && methodName.ToString() == BasicBaseMethod.machinelearningbasicdeepdetection.ToString())
                            {
                                methodNames.Remove(methodName);
                                continue;
                            }
                        }
                    }
                }
            }
 
        }

        /// <summary>
        /// Re-resolves the raw strings saved by SetSource and SetInputSource. Inputs 2 to 4 are
        /// redone only while shown, and each assignment goes through the setter, so a failed lookup
        /// returning LostReference records an error.
        /// </summary>
        public void ResolvePendingInputStr()
        {
            Input = GetWork(this, Input1PendingStr);

            if (HasInput2)
            {
                Input2 = GetWork(this, Input2PendingStr);
            }

            if (HasInput3)
            {
                Input3 = GetWork(this, Input3PendingStr);
            }

            if (HasInput4)
            {
                Input4 = GetWork(this, Input4PendingStr);
            }
        }

        void SetParameter(IEnumerable<Object> sParam)
        {
            // NoneParameters is not cleared here, only filled.
            Parameters.Clear();
            TuningParameters.Clear();
            MoreParameters.Clear();

            // Compared against the Info metadata name string rather than the Source enum value.
            IsPseudoOrGrid = (Info.MethodName == AnalysisMethodName.Grid.ToString()
                              || Info.MethodName == AnalysisMethodName.PseudoCell.ToString()
                              || Info.MethodName == AnalysisMethodName.PseudoMembrane.ToString());

            foreach (var vm in sParam)
            {
                // The factory may yield null for a parameter type it does not handle; such entries
                // are skipped.
                if (vm == null)
                    continue;
            
                // Each supported view-model type exposes Name differently, so the name is read
                // through the concrete type (the range type through IValueData). SingleOrDefault
                // throws if two metadata entries share that name. Types not listed here leave
                // prmInfo null and are dropped.
                ParamValueAndInfo prmInfo;

                if (vm is KeyDataListValueDataViewModel)
                {
                    prmInfo = Info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == (vm as KeyDataListValueDataViewModel).Name);
                }
                else if (vm is StringValueDataViewModel)
                {
                    prmInfo = Info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == (vm as StringValueDataViewModel).Name);
                }
                else if(vm is BoolValueDataViewModel)
                {
                    prmInfo = Info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == (vm as BoolValueDataViewModel).Name);
                }
                else if (vm is RangeValueDataViewModel)
                {
                    prmInfo = Info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == ((IValueData)(vm as RangeValueDataViewModel)).Name);
                }
                else if (vm is NumericValueDataViewModel)
                {
                    prmInfo = Info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == (vm as NumericValueDataViewModel).Name);
                }
                else 
                {
                    prmInfo = null;
                }


                // Items whose ExpanderInfo is none of Tuning, More or None still go into
                // Parameters but into no group.
                if (prmInfo != null)
                {
                    Parameters.Add(vm);

                    if (prmInfo.ExpanderInfo == ParamValueAndInfo.ExpanderInfoType.Tuning)
                    {
                        TuningParameters.Add(vm);
                    }
                    else if (prmInfo.ExpanderInfo == ParamValueAndInfo.ExpanderInfoType.More)
                    {
                        MoreParameters.Add(vm);
                    }
                    else if( prmInfo.ExpanderInfo == ParamValueAndInfo.ExpanderInfoType.None)
                    {
                        NoneParameters.Add(vm);
                    }
                }

                    
            }

        }

        public void UpdateUsableWorkingImages()
        {
            // Local images and the previous step's type are fetched once and shared by all four
            // slots. A slot whose InputValueInfo is null keeps its old list.
            var localWorkingImages = GetLocalWorkingImages();
            AnalysisObjectType prevType = GetPreviousItemType(index);

            UpdateWorkingImage(usableWorkingImages, this.Source, InputValueInfo, index, prevType, localWorkingImages);
            RaisePropertyChanged("UsableWorkingImages");

            UpdateWorkingImage(usableWorkingImages2, this.Source, InputValueInfo2, index, prevType, localWorkingImages);
            RaisePropertyChanged("UsableWorkingImages2");

            UpdateWorkingImage(usableWorkingImages3, this.Source, InputValueInfo3, index, prevType, localWorkingImages);
            RaisePropertyChanged("UsableWorkingImages3");

            UpdateWorkingImage(usableWorkingImages4, this.Source, InputValueInfo4, index, prevType, localWorkingImages);
            RaisePropertyChanged("UsableWorkingImages4");
        }

        void UpdateWorkingImage(ObservableCollection<WorkingDataViewModel> target, ImagingMethod method, AnalysisObjectValueInfo spec, int index, AnalysisObjectType previousOutputType, IEnumerable<WorkingDataViewModel> localWorkingImages)
        {
            if (method == null || spec == null)
                return;

            target.Clear();
            
            // The spec returns flags for this method. PrevReferenceChannel limits the NotSpecified
            // choice to the step at Index 1.
            InputSelectionType mask = spec.GetInputType(method);
            bool first = (mask & InputSelectionType.PrevReferenceChannel) > 0;
            // Reads as (first && index == 1) || !first. Example: without PrevReferenceChannel,
            // NotSpecified is offered at any index when the types match; with it, only at index 1.
            if (first && index == 1 || !first)
            {
                // NotSpecified stands for the previous step's output and is offered only when the
                // required type equals that output type. PreAssemble never gets it.
                if (spec.ObjectType == previousOutputType && method.MethodName != AnalysisMethodName.PreAssemble) // PreAssemble は入力チャネル、前画像
                {
                    target.Add(WorkingDataViewModel.NotSpecified);
                }
            }

            if ((mask & InputSelectionType.UseReferenceNone) > 0)
            {
                target.Add(WorkingDataViewModel.ReferenceNone);
            }

            if ((mask & InputSelectionType.AllSameObjectType) > 0) // 画像処理
            {
                // Only steps before this one qualify, and the bitwise test accepts an image whose
                // type flags share any bit with the spec's type.
                foreach (var then in localWorkingImages.Where(wi => wi.Index < index 
                                                                 && (wi.AnalysisObjectType & spec.ObjectType) > 0))
                {
                    target.Add(then);
                }
            }
        }

        /// <summary>
        /// di に入力できるグローバル出力オブジェクトを更新する。
        /// </summary>
        public void UpdateGlovalWorkingImages()
        {
            // The owner must be set: its Index is read for all four slots.
            var globalWorkingImages = GetGlovalWorkingImages();

            UpdateGlovalWorkingImage(glovalWorkingImages, this.Source, InputValueInfo, this.OwnedObjectDetectSetting.Index, globalWorkingImages);
            RaisePropertyChanged("GlovalWorkingImages");

            UpdateGlovalWorkingImage(glovalWorkingImages2, this.Source, InputValueInfo2, this.OwnedObjectDetectSetting.Index, globalWorkingImages);
            RaisePropertyChanged("GlovalWorkingImages2");

            UpdateGlovalWorkingImage(glovalWorkingImages3, this.Source, InputValueInfo3, this.OwnedObjectDetectSetting.Index, globalWorkingImages);
            RaisePropertyChanged("GlovalWorkingImages3");

            UpdateGlovalWorkingImage(glovalWorkingImages4, this.Source, InputValueInfo4, this.OwnedObjectDetectSetting.Index, globalWorkingImages);
            RaisePropertyChanged("GlovalWorkingImages4");
        }

        void UpdateGlovalWorkingImage(ObservableCollection<WorkingDataViewModel> target, ImagingMethod method, AnalysisObjectValueInfo spec, int detectObjectIndex, IEnumerable<WorkingDataViewModel> glovalWorkingImages)
        {
            if (method == null || spec == null)
                return;

            target.Clear();

            InputSelectionType mask = spec.GetInputType(method);

            // Masks, results and work images from other detect settings are always eligible. Both
            // PrevReferenceChannel and AllSameObjectType also allow raw channel sources. Result and
            // Work are already in the base set, so the extra flags in the AllSameObjectType branch
            // add only ChannelSource.
            EWorkType validWorkType = EWorkType.MaskImage | EWorkType.Result | EWorkType.Work;
            if ((mask & InputSelectionType.PrevReferenceChannel) > 0)
            {
                // PreAssemble の場合
                validWorkType |= EWorkType.ChannelSource;
            }
            else if (((mask & InputSelectionType.AllSameObjectType) > 0))
            {
                validWorkType |= EWorkType.ChannelSource | EWorkType.Result | EWorkType.Work;
            }

            // An image qualifies when its type flags overlap the spec and its work type is
            // allowed. It must also be owned by no detect setting or by one with a lower Index, so
            // outputs of this and later detect settings are never offered.
            foreach (var then in glovalWorkingImages.Where(wi => (wi.AnalysisObjectType & spec.ObjectType) > 0 
            && ((wi.WorkType & validWorkType) > 0)
            && (wi.OwnedObjectDetectSetting == null || wi.OwnedObjectDetectSetting.Index < detectObjectIndex)))
            {
                target.Add(then);
            }
        }

        /// <summary>
        /// Must run after both candidate lists are rebuilt. Input 1 is always checked; inputs 2 to
        /// 4 only while shown.
        /// </summary>
        public void ValidateInput()
        {
            ValidateInput(Input, true, UsableWorkingImages, GlovalWorkingImages, () => Input = WorkingDataViewModel.LostReference);
            ValidateInput(Input2, HasInput2, UsableWorkingImages2, GlovalWorkingImages2, () => Input2 = WorkingDataViewModel.LostReference);
            ValidateInput(Input3, HasInput3, UsableWorkingImages3, GlovalWorkingImages3, () => Input3 = WorkingDataViewModel.LostReference);
            ValidateInput(Input4, HasInput4, UsableWorkingImages4, GlovalWorkingImages4, () => Input4 = WorkingDataViewModel.LostReference);
        }


        void ValidateInput(WorkingDataViewModel input, bool hasInput, ObservableCollection<WorkingDataViewModel> usableWorkingImages, ObservableCollection<WorkingDataViewModel> glovalWorkingImages, Action setInputAction)
        {
            if (hasInput)
            {
                // Contains uses Equals, so a null input or one missing from both lists is replaced
                // with LostReference, which records an error through the setter.
                if (!(usableWorkingImages.Contains(input) || glovalWorkingImages.Contains(input)))
                {
                    setInputAction();
                }
            }
        }

        public void CommitToSource(bool removeNotUseParameter = false)
        {
            // Input references are written first so later steps see current names.
            CommitToInputSource();

            // Pairs every stored parameter with every view model of the same name, a cross join
            // filtered by Name. It is materialised with ToList before the loop.
            var pares = (from x in Source.ParameterList
                         from prmvm in this.Parameters
                         where (x.Name == (prmvm as IValueData).Name)
                         select new { x, prmvm }).Select(a => new {a.x, a.prmvm});

            foreach(var prmStPair in pares.ToList())
            {
                // Only the three MinMax range types are copied in this loop; other parameter kinds
                // get no assignment here.
                if (prmStPair.x is ValueData<MinMax<decimal>>)
                {
                    MinMax<decimal> d = ((prmStPair.prmvm as RangeValueDataDecimalViewModel).ValueObj as MinMax<decimal>);
                    (prmStPair.x as ValueData<MinMax<decimal>>).Value = d;
                }

                if (prmStPair.x is ValueData<MinMax<double>>)
                {
                    MinMax<double> d = ((prmStPair.prmvm as RangeValueDataDoubleViewModel).ValueObj as MinMax<double>);
                    (prmStPair.x as ValueData<MinMax<double>>).Value = d;
                }

                if (prmStPair.x is ValueData<MinMax<int>>)
                {
                    MinMax<int> d = ((prmStPair.prmvm as RangeValueDataIntViewModel).ValueObj as MinMax<int>);
                    (prmStPair.x as ValueData<MinMax<int>>).Value = d;
                }

                    
            }

            // Optional pruning of parameters that do not apply to the current selection.
            if (removeNotUseParameter)
            {
                RemoveNotUsedParameterFromSource();
            }

            
            
            // Output's name is stored as the method's output object name, so later steps can refer
            // to it.
            Source.OutputObjectName = Output.Name;
        }

        void CommitToInputSource()
        {
            // The input metadata entries in metadata order; input N uses entry N-1, and ElementAt
            // throws if fewer exist.
            IEnumerable<ParamValueAndInfo> xInfs = Info.ParamValueAndInfos.Where(vai => vai.ValueInfo is AnalysisObjectValueInfo);
            ParamValueAndInfo input1Inf = xInfs.First();
            IValueData inXmlParam1 = Source.ParameterList.Find(p => p.Name == input1Inf.ParametaName);

            // A null input is saved as NotSpecified's name.
            WorkingDataViewModel input = Input ?? WorkingDataViewModel.NotSpecified;

            if (inXmlParam1 != null)
            {
                (inXmlParam1 as ValueData<string>).Value = input.Name;
            }
            else
            {
                var valueData = new ValueData<string>() { Name = input1Inf.ParametaName, Value = input.Name };
                // A missing input entry is inserted at its input position (0 for input 1, 1 for
                // input 2, and so on), so inputs stay at the front of ParameterList.
                Source.ParameterList.Insert(0, valueData);
            }


            // A hidden input is still written when it is ReferenceNone, so the stored value
            // records that no reference is used. A hidden input with any other value keeps its
            // stored string.
            if (HasInput2 || Input2 == WorkingDataViewModel.ReferenceNone)
            {
                ParamValueAndInfo input2Inf = xInfs.ElementAt(1);
                IValueData inXmlParam2 = Source.ParameterList.Find(p => p.Name == input2Inf.ParametaName);

                WorkingDataViewModel input2 = Input2 ?? WorkingDataViewModel.NotSpecified;

                if (inXmlParam2 != null)
                {
                    (inXmlParam2 as ValueData<string>).Value = input2.Name;
                }
                else
                {
                    var valueData = new ValueData<string>() { Name = input2Inf.ParametaName, Value = input2.Name };
                    Source.ParameterList.Insert(1, valueData);
                }
            }

            if (HasInput3 || Input3 == WorkingDataViewModel.ReferenceNone)
            {
                ParamValueAndInfo input3Inf = xInfs.ElementAt(2);

                IValueData inXmlParam3 = Source.ParameterList.Find(p => p.Name == input3Inf.ParametaName);

                WorkingDataViewModel input3 = Input3 ?? WorkingDataViewModel.NotSpecified;

                if (inXmlParam3 != null)
                {
                    (inXmlParam3 as ValueData<string>).Value = input3.Name;
                }
                else
                {
                    var valueData = new ValueData<string>() { Name = input3Inf.ParametaName, Value = input3.Name };
                    Source.ParameterList.Insert(2, valueData);
                }
            }

            if (HasInput4 || Input4 == WorkingDataViewModel.ReferenceNone)
            {
                ParamValueAndInfo input4Inf = xInfs.ElementAt(3);

                IValueData inXmlParam4 = Source.ParameterList.Find(p => p.Name == input4Inf.ParametaName);

                WorkingDataViewModel input4 = Input4 ?? WorkingDataViewModel.NotSpecified;

                if (inXmlParam4 != null)
                {
                    (inXmlParam4 as ValueData<string>).Value = input4.Name;
                }
                else
                {
                    var valueData = new ValueData<string>() { Name = input4Inf.ParametaName, Value = input4.Name };
                    Source.ParameterList.Insert(3, valueData);
                }
            }
        }

        private void AddAllParameter(ref ImagingMethod source, IEnumerable<ParamValueAndInfo> paramValueAndInfos)
        {
            //　必要な全ての設定項目を引数のセッティング (source. つっこむ)

            // 新追加の項目をセッティング情報に追加
            var index = 0;
            // Pass one fills in parameters missing from Source, inserting each at its metadata
            // position. Example: metadata [a,b,c] with stored [a,c] inserts b at index 1, giving
            // [a,b,c].
            foreach (ParamValueAndInfo param in paramValueAndInfos)
            {
                // SingleOrDefault throws if Source holds two parameters of the same name.
                var target = source.ParameterList.SingleOrDefault(item => item.Name == param.ParametaName);

                if (target == null)
                {
                    // The metadata default is cloned, so later edits do not reach the shared
                    // definition.
                    source.ParameterList.Insert(index, param.ValueData.Clone() as IValueData);
                }

                index++;
            }

            // 全ての ValueData について、新規に KeyDataList にパラメータが増やされたとき
            // valuObj が varlueObj だったとき、足りないパラメータを足す
            foreach (ParamValueAndInfo data in paramValueAndInfos.Where(item => item.ValueData.ValueType == typeof(KeyDataList))) {
                // Pass two rebuilds the sub-parameters of the selected key from metadata: names
                // and order come from OffsetDic, stored values are kept by name, and names no
                // longer defined are dropped.
                var current = source.ParameterList.SingleOrDefault(item => item.Name == data.ParametaName);

                var keyDatas = (current.ValueObj as KeyDataList).Param;
                var copyToRemove = new List<IValueData>();
                foreach (var keyData in keyDatas) // 一旦全ての要素をコピーする
                {
                    copyToRemove.Add(keyData);
                }
                keyDatas.Clear();


                // The sub-parameter definitions come from the OffsetDic entry for the currently
                // selected key name.
                foreach (var value in (data.ValueInfo as StringSelectValueInfo).OffsetDic[(current.ValueObj as KeyDataList).KeyName])
                {
                    var name = value.Attribute.Name;

                    object thenValue = null;
                    // Zero decimal places means an int value, more means a double, and a negative
                    // count reaches the exception below.
                    if (value.DecimalPlaces == 0)
                    {
                        thenValue = (int)value.Default.Value;
                    }
                    else if (value.DecimalPlaces > 0)
                    {
                        thenValue = (double)value.Default.Value;
                    }

                    foreach (var remove_then in copyToRemove)
                    {

                        if (remove_then.Name == name)
                        {
                            // A stored value of the same name overrides the default.
                            thenValue = remove_then.ValueObj;
                            break;
                        }
                    }

                    if (value.DecimalPlaces == 0)
                    {
                        (current.ValueObj as KeyDataList).Param.Add((IValueData)new ValueData<int>() { Name = name, Value = (int)thenValue });
                    }
                    else if (value.DecimalPlaces > 0)
                    {
                        (current.ValueObj as KeyDataList).Param.Add((IValueData)new ValueData<double>() { Name = name, Value = (double)thenValue });
                    }
                    else
                    {
                        throw new NotImplementedException("Unsupported types are included.");
                    }
                }
            }
        }

        public void RemoveNotUsedParameterFromSource()
        {
            // MachineLearning でないなら MLParameter は null にしておかないと、
            // 予期せぬ MLParameter の情報でモデルパスを出力してしまい、必要な情報が出力されない
            if (this.Source.MethodType != AnalysisMethodType.MachineLearning)
            {
                if (this.currentMethodName != BasicBaseMethod.machinelearningbasic.ToString() && this.Source.MLParameter != null)
                {
                    this.Source.MLParameter = null;
                }
            }

            // Model data is cleared whenever the step or the current choice no longer uses it.
            if (!this.IsDeepLearning)
            {
                this.Source.DeepParameter = null;
            }

            if (!IsDeepLearningExpand)
            {
                this.Source.ExpandDeepParameter = null;
            }

            if (!this.IsDeepLearning)
            {
                // For non-deep-learning steps, src2 and src3 string entries are removed when their
                // value is "ReferenceNone", and removed in every case for PreAssemble. ToList
                // takes a snapshot so the removal does not disturb the enumeration.
                foreach (var item in Source.ParameterList.Where(item => item is ValueData<string>
                                                                    && ((item as ValueData<string>).Value == "ReferenceNone"
                                                                    || Source.MethodType == AnalysisMethodType.PreAssemble)
                                                                    && ((item as ValueData<string>).Name == "src2" || (item as ValueData<string>).Name == "src3")
                                                                    ).ToList())
                {
                    Source.ParameterList.Remove(item);
                }
            }

            // remove unnecessaly からパラメータをけしていく。
            this.RemoveNotUsedParameterFromSourceBase();
        }

        private void RemoveNotUsedParameterFromSourceBase()
        {
            // IControlVisibility なパラメータと KeyDataList の中身のパラメータをひとつずつチェックして、
            // ControlVisibility が TRUE になっていたら、パラメータを除去する。
            foreach (Object viewModel in this.Parameters)
            {
                // Every entry in Parameters is treated as IControlVisibility. An item marked
                // ControlVisibility true is removed from Source by name.
                var _iCVhandle = viewModel as IControlVisibility;
                if (_iCVhandle.ControlVisibility)
                {
                    var isControlVisibleExistsInSource = Source.ParameterList.SingleOrDefault(item => item.Name == _iCVhandle.Name);
                    if (isControlVisibleExistsInSource != null) Source.ParameterList.Remove(isControlVisibleExistsInSource);
                }
            }

            // key value パラメータ
            foreach (var svm in from param in this.Parameters where param is KeyDataListValueDataViewModel
                                select param as KeyDataListValueDataViewModel)
            {
                // Inside each key-data list, numeric items marked ControlVisibility true are
                // removed from the stored KeyDataList of the same name.
                foreach (var vm in svm.NumericVMList.Where(v => v.ControlVisibility))
                {
                    // トップレベルの ValueData を取得
                    var paramValueOfSource = this.Source.ParameterList.SingleOrDefault(item => item.Name == svm.Name);
                    if (paramValueOfSource != null)
                    {
                        // KeyDataList のパラメータを取得
                        var paramValueOfSourceKeyDataList = (paramValueOfSource.ValueObj as KeyDataList).Param.SingleOrDefault(item => item.Name == vm.Name);
                        if (paramValueOfSourceKeyDataList != null)
                        {
                            (paramValueOfSource.ValueObj as KeyDataList).Param.Remove(paramValueOfSourceKeyDataList);
                        }
                    }
                }
            }
        }

        internal void RemoveInputReference(WorkingDataViewModel workingDataViewModel)
        {
            // Only work-type references equal to the removed item are replaced. Channel sources
            // and special values stay, and only inputs 1 to 3 are checked.
            if (Input != null && Input.WorkType == EWorkType.Work && Input == workingDataViewModel)
            {
                Input = WorkingDataViewModel.LostReference;
            }

            if (Input2 != null && Input2.WorkType == EWorkType.Work && Input2 == workingDataViewModel)
            {
                Input2 = WorkingDataViewModel.LostReference;
            }
            
            if (Input3 != null && Input3.WorkType == EWorkType.Work && Input3 == workingDataViewModel)
            {
                Input3 = WorkingDataViewModel.LostReference;
            }
        }

        internal void CheckOrderInputReference()
        {
            // After reordering, a reference to a work output of the same detect setting at the
            // same or a later Index is invalid. Example: this step at Index 2 reading a work
            // output with Index 3 becomes LostReference. Input must be non-null here.
            if (Input.WorkType == EWorkType.Work 
            && Input.OwnedObjectDetectSetting == this.OwnedObjectDetectSetting 
            && Input.Index >= this.Index)
            {
                Input = WorkingDataViewModel.LostReference;
            }

            if (HasInput2 
            &&  Input2.WorkType == EWorkType.Work 
            && Input2.OwnedObjectDetectSetting == this.OwnedObjectDetectSetting 
            && Input2.Index >= this.Index)
            {
                Input2 = WorkingDataViewModel.LostReference;
            }

            if (HasInput3 
            && Input3.WorkType == EWorkType.Work 
            && Input3.OwnedObjectDetectSetting == this.OwnedObjectDetectSetting 
            && Input3.Index >= this.Index)
            {
                Input3 = WorkingDataViewModel.LostReference;
            }
        }

        #region DeepAreaFinder
        /// <summary>
        /// DeepAreaFinder用に、パラメータをセーブする前に呼び出す。
        /// 自身の入力画像リストを返す。
        /// </summary>
        /// <returns></returns>
        public List<int> GetInputSourceForDeepAreaFinderBeforImportingParameter()
        {
            // Collects channel numbers and stops at the first ReferenceNone. Example: Input
            // NotSpecified with owning channel 2 and Input2 ReferenceNone returns [2].
            var input1 = GetInputChanenlNumber(Input);

            if (Input2 == WorkingDataViewModel.ReferenceNone)
            {
                return new List<int>() { input1 };
            }

            var input2 = GetInputChanenlNumber(Input2);

            if (Input3 == WorkingDataViewModel.ReferenceNone)
            {
                return new List<int>() { input1, input2 };
            }

            var input3 = GetInputChanenlNumber(Input3);
            return new List<int>() { input1, input2, input3 };
        }

        private int GetInputChanenlNumber(WorkingDataViewModel vm)
        {
            // NotSpecified maps to the owning detect setting's virtual channel number.
            if (WorkingDataViewModel.NotSpecified.Name == vm.Name) // 「入力Ch」の場合
            {
                return this.OwnedObjectDetectSetting.Channel.VirtualCh.Number;
            }

            // Otherwise the channel-source prefix is stripped from the name and the rest is
            // parsed. int.Parse throws FormatException for any name not built that way, such as a
            // work image.
            return int.Parse(vm.Name.Replace(WorkingDataViewModel.GetChannelSourceName(), ""));
        }

        /// <summary>
        ///  DeepAreaFinder用に、パラメータを読み込んだ後に呼び出す
        /// </summary>
        /// <param name="inputChannelList"></param>
        public void SetInputSourceForDeepAreaFinderAfterImportingParameter(List<int> inputChannelList)
        {
            // The fallback is the last channel in the protocol, matched to a global image whose
            // name contains that channel number.
            Channel defaultCh = WindowItemProvider.EditProtocol.Source.ChannelSetting[WindowItemProvider.EditProtocol.Source.ChannelSetting.Count - 1];
            var defaultInputVM = GlovalWorkingImages.SingleOrDefault(item => item.Name.Contains(defaultCh.Number.ToString()));

            // 1ch は 必ずあるとする。
            Input = GetDeepInputViewModel(inputChannelList[0], defaultInputVM);

            if (inputChannelList.Count > 1)
            {
                this.HasInput2 = true;

                Input2 = GetDeepInputViewModel(inputChannelList[1], defaultInputVM);
            }
            else
            {
                this.HasInput2 = false;
                Input2 = WorkingDataViewModel.ReferenceNone;
            }

            if (inputChannelList.Count > 2)
            {
                this.HasInput3 = true;

                Input3 = GetDeepInputViewModel(inputChannelList[2], defaultInputVM);

            }
            else
            {
                this.HasInput3 = false;
                Input3 = WorkingDataViewModel.ReferenceNone;
            }
        }

        private WorkingDataViewModel GetDeepInputViewModel(int inputCh, WorkingDataViewModel defaultInputVM)
        {
            // Exact-name lookup of the channel source; when not found the fallback is returned,
            // which can itself be null.
            var inputVM = GlovalWorkingImages.SingleOrDefault(item => item.Name == WorkingDataViewModel.GetChannelSourceName(inputCh));
            if (inputVM == null)
            {
                inputVM = defaultInputVM;
            }

            return inputVM;
        }
        #endregion

        private void CreateControlVisibilityMap(IEnumerable<object> param)
        {
            // Rebuilt from scratch on every call. The param sequence includes the input items, so
            // inputs with visibility rules get entries too, and DisplayVisibilityParameter reads
            // them for inputs 2 and 3.
            controlVisibilityMap.Clear();

            foreach (Object valueModel in param)
            {
                if (valueModel is IControlVisibility)
                {
                    IControlVisibility vObj = (IControlVisibility)valueModel;
                    string itemName = vObj.Name;
                    var pObj = vObj.inf.Attribute;
                    if (pObj != null)
                    {
                        if (valueModel is KeyDataListValueDataViewModel)
                        {
                            if (vObj.inf.Attribute.ControlVisibilityList != null)
                            {
                                controlVisibilityMap[itemName] = new HashSet<string>();

                                // Each inner string array is joined without separators. Example:
                                // [["a","b"],["c"]] gives the set {"ab","c"}.
                                foreach (string[] subList in vObj.inf.Attribute.ControlVisibilityList)
                                {
                                    string value = "";
                                    foreach (string subValue in subList)
                                    {
                                        value += subValue;
                                    }
                                    // keydataのコンボボックスのkeyValueに対してControlVisivityが設定可能になっているため
                                    // keyValueがValueDataに保存されないならば、visivility行き
                                    controlVisibilityMap[itemName].Add(value);
                                }
                            }

                            // key value のパラメータリストを作る
                            var keyValueList = ((valueModel as KeyDataListValueDataViewModel).inf as StringSelectValueInfo).OffsetDic;

                            foreach (var keyValue in keyValueList)
                            {
                                string keyName = keyValue.Key;
                                foreach (var valueInfo in keyValue.Value)
                                {
                                    if (valueInfo.Attribute != null)
                                    {
                                        string numericValueName = valueInfo.Attribute.Name;

                                        if (valueInfo.Attribute.ControlVisibilityList != null)
                                        {
                                            // Sub-item keys join list name, key name and numeric
                                            // name, the same shape SetMoreVisibility builds from
                                            // the list name, selected key and child name.
                                            controlVisibilityMap[itemName + keyName + numericValueName] = new HashSet<string>();
                                            foreach (string[] subList in valueInfo.Attribute.ControlVisibilityList)
                                            {
                                                string value = "";

                                                foreach (string subValue in subList)
                                                {
                                                    value += subValue;
                                                }

                                                controlVisibilityMap[itemName + keyName + numericValueName].Add(value);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // Non-list parameters and inputs get a single entry under their own
                            // name.
                            if (vObj.inf.Attribute.ControlVisibilityList != null)
                            {

                                controlVisibilityMap[itemName] = new HashSet<string>();

                                foreach (string[] subList in vObj.inf.Attribute.ControlVisibilityList)
                                {
                                    string value = "";
                                    foreach (string subValue in subList)
                                    {
                                        value += subValue;
                                    }

                                    this.controlVisibilityMap[itemName].Add(value);
                                }
                            }
                        }
                    }

                }
            }
        }

        public void DisplayVisibilityParameter(bool isMethodChange = false)
        {
            // Train visibility is updated first so IsMachineLearningBasic matches the current
            // choice.
            SetTrainVisibility();

            var numInput = qInputXML.Count();

            // 入力チャネルの表示

            if (numInput > 1
            && controlVisibilityMap.ContainsKey((qInputXML.ElementAt(1) as AnalysisObjectValueInfoViewModel).Name))
            {
                // Only inputs with a map entry are touched. A deep-learning step changes the flag
                // only when its header lists enough channels; otherwise HasInput2 is left as it
                // was. Example: currentMethodName present in input 2's set hides input 2.
                if (!this.IsDeepLearning || (this.DeepHeaderInformation != null && this.DeepHeaderInformation.InputChannelDescriptions != null && this.DeepHeaderInformation.InputChannelDescriptions.Count > 1))
                {
                    this.HasInput2 = true;
                    var controlVisibilityKey = (qInputXML.ElementAt(1) as AnalysisObjectValueInfoViewModel).Name;
                    if (this.controlVisibilityMap[controlVisibilityKey].Contains(currentMethodName))
                    {
                        this.HasInput2 = false;
                    }
                }

            }

            if (numInput > 2
             && controlVisibilityMap.ContainsKey((qInputXML.ElementAt(2) as AnalysisObjectValueInfoViewModel).Name))
            {

                if (!this.IsDeepLearning || (this.DeepHeaderInformation != null && this.DeepHeaderInformation.InputChannelDescriptions != null && this.DeepHeaderInformation.InputChannelDescriptions.Count > 2))
                {
                    this.HasInput3 = true;
                    var controlVisibilityKey = (qInputXML.ElementAt(2) as AnalysisObjectValueInfoViewModel).Name;
                    if (this.controlVisibilityMap[controlVisibilityKey].Contains(currentMethodName))
                    {
                        this.HasInput3 = false;
                    }
                }


            }

            // On a method change the order matters: global and local candidate lists are rebuilt,
            // inputs missing from both become LostReference, and the result is written back to
            // Source.
            if (isMethodChange)
            {
                // Input の再設定
                UpdateGlovalWorkingImages();
                UpdateUsableWorkingImages();
                ValidateInput();

                CommitToSource();
            }

            // パラメータの表示
            var name = this.GetControlVisibilityMapKey();
            // Empty when the method has no referenceRegion input.
            var nameForRegion = this.GetControlVisibilityMapKeyForReferenceRegion();

            // ReferenceRegion がないときの name は
            // [ "basic setting", "pixel", "basic setting" + "pixel", "skeleton", "What to end up with the cells" ]
            // ReferenceRegion があるときに show されるのは、上記に加えて 
            // [ referenceRegion, "basic setting" + referenceRegion ]
            // GetControlVisibilityMapKeyForReferenceRegion は対象エレメントの名前を見つけるか空文字を返す。
            string[] names = new string[] {name[0], name[1], name[2], name[3], name[4]
                                            , nameForRegion, nameForRegion + name[0]        // ControlVisivilityを適切に表示するため
                                            };

            // Only MoreParameters get visibility recomputed here; Tuning and None items are left
            // unchanged.
            SetMoreVisibility(names);

            // アサンブル画面のwork stack画面操作中に、
            // Deep Learning メソッドの設定の入力項目が
            // - Input1ch が追加される
            // - Input2ch、Input3ch が削除される
            // などの、視覚的な変化が起きるはずだが、
            // プロパティが設定されている情報が更新されていない。
            // そのためバインディングしているViewModelのプロパティに変化がない。
            // その為、Visibilityが変更されるようにする
            this.RaisePropertyChanged(nameof(this.IsDeepLearning));
            // These deep-learning properties read Source and currentMethodName, which have no
            // setter notifications, so they are raised explicitly here.
            this.RaisePropertyChanged(nameof(this.IsInvalidDeepParameterParam));

            this.RaisePropertyChanged(nameof(this.IsDeepLearningExpand));
            this.RaisePropertyChanged(nameof(this.IsInvalidDeepParameterExpandParam));
            this.RaisePropertyChanged(nameof(this.IsEnableDeepParameterPanelExpand));
        }

        public void DeepParameterCheckForBasic()
        {
            var isValidDeepLearning = false;

            if (this.IsDeepLearning)
            {
                // The allowed structure types depend on the (MethodName, CurrentMethodName) pair.
                // The dictionary indexer throws KeyNotFoundException for a pair it lacks, so every
                // deep-learning combination needs an entry.
                var deepDepends = DeepParameter.MethodNameToStructureNameBasicDeepParameterDic[Tuple.Create(this.MethodName, this.CurrentMethodName)];

                foreach (var d in deepDepends)
                {
                    if (this.DeepHeaderInformation != null && this.DeepHeaderInformation.StructureType == d)
                    {
                        isValidDeepLearning = true;
                    }
                }
            }

            if(!isValidDeepLearning)
            {
                // A loaded model of the wrong structure is discarded. Inputs are validated, inputs
                // 2 and 3 are hidden, and header and model are cleared, which raises the header's
                // dependent properties.
                if (this.IsDeepLearning && Source.DeepParameter != null)
                {
                    ValidateInput();
                    this.HasInput2 = false;
                    this.HasInput3 = false;
                    this.DeepHeaderInformation = null;
                    Source.DeepParameter = null;

                }
            }
            

            // Raised so the Set panel and the bound error getter run again with the new model
            // state.
            RaisePropertyChanged(nameof(CanDeepParameterSet));
            RaisePropertyChanged(nameof(CanDeepParameterTrain));
            RaisePropertyChanged(nameof(IsInvalidDeepParameterParam));
            RaisePropertyChanged(nameof(IsErrorOccurringDeepParameter)); // これが入力情報エラーにないと、Trainできなくなる

            #region ExpandのDeepLearningの処理
            var isValidExpandDeepLearning = false;
            if (this.IsDeepLearningExpand)
            {
                // The expand model is checked against the same structure list as the base model.
                var deepDepends = DeepParameter.MethodNameToStructureNameBasicDeepParameterDic[Tuple.Create(this.MethodName, this.CurrentMethodName)];

                foreach (var d in deepDepends)
                {
                    if (this.DeepHeaderInformationExpand != null && this.DeepHeaderInformationExpand.StructureType == d)
                    {
                        isValidExpandDeepLearning = true;
                    }
                }
            }

            if(!isValidExpandDeepLearning)
            {
                // Same discard as for the base model, without touching input visibility.
                if (this.IsDeepLearningExpand && Source.ExpandDeepParameter != null)
                {
                    ValidateInput();
                    this.DeepHeaderInformationExpand = null;
                    Source.ExpandDeepParameter = null;
                }
            }

            RaisePropertyChanged(nameof(CanDeepParameterSetExpand));
            RaisePropertyChanged(nameof(CanDeepParameterTrainExpand));
            RaisePropertyChanged(nameof(IsInvalidDeepParameterExpandParam));
            RaisePropertyChanged(nameof(IsEnableDeepParameterPanelExpand));
            RaisePropertyChanged(nameof(IsErrorOccurringDeepParameterExpand));
            #endregion
        }

        void SetMoreVisibility(string[] name)
        {
            foreach (Object viewModel in this.MoreParameters)
            {
                if (viewModel is KeyDataListValueDataViewModel)
                {
                    // keydataが一つ目となる項目
                    var itemName = (viewModel as IControlVisibility).Name;

                    // The list itself is matched by name, then each numeric child of the selected
                    // key by list name + selected key + child name, the key shape built in
                    // CreateControlVisibilityMap.
                    UpdateMoreVisibility(name, viewModel as KeyDataListValueDataViewModel, itemName);

                    var parentValue = (viewModel as KeyDataListValueDataViewModel).Name;
                    var parentName = (viewModel as KeyDataListValueDataViewModel).Value;

                    foreach (NumericValueDataViewModel nvm in (viewModel as KeyDataListValueDataViewModel).NumericVMList)
                    {
                        var childName = nvm.Name;
                        UpdateMoreVisibility(name, nvm, parentValue + parentName + childName);
                    }
                }
                else
                {
                    var itemName = (viewModel as IControlVisibility).Name;

                    UpdateMoreVisibility(name, viewModel as IControlVisibility, itemName);
                }
            }
        }

        void UpdateMoreVisibility(string[] name, IControlVisibility item, string itemName)
        {
            HashSet<String> targetSet;

            // keydataが一つ目となる項目
            if (controlVisibilityMap.TryGetValue(itemName, out targetSet))
            {
                // Items with a map entry start hidden-false and become true on the first key found
                // in their set. Items without an entry keep their current flag.
                item.ControlVisibility = false;

                for (int i = 0; i < name.Length; i++)
                {
                    if (targetSet.Contains(name[i]))
                    {
                        item.ControlVisibility = true;
                        return;
                    }
                }
            }
        }


        void SetTrainVisibility()
        {
            // 一つ目のkeyDataが Methodかどうかをチェック
            foreach (Object viewModel in this.TuningParameters)
            {
                // Only the first method-named key-data list is used.
                var keyItem = viewModel as KeyDataListValueDataViewModel;
                if ((keyItem != null) && (keyItem.Name == ProtocolProvider.METHOD_PARAMETER_NAME))
                {
                    if (currentMethodName == BasicBaseMethod.machinelearningbasicdeepdetection.ToString())
                    {
                        // Deep detection starts with training hidden. The loop below can override
                        // this, because each numeric item overwrites the flag and the last one
                        // wins. Example: TrainVisibility values [true,false] leave it false.
                        IsMachineLearningBasic = false; // Deep learning の物体検出
                    }


                    // methodNameに紐づくキー内のValueの値を保持している値
                    var keyHasNumericValues = (keyItem as KeyDataListValueDataViewModel);

                    // methodNameに紐づくキー内のValueをループ
                    foreach (var keyHasNumericValue in keyHasNumericValues.NumericVMList)
                    {
                        IsMachineLearningBasic = keyHasNumericValue.inf.Attribute.TrainVisibility;
                    }

                    break;
                }
            }
        }

        private string[] GetControlVisibilityMapKey()
        {
            // Slot 0 holds the method choice and slot 1 the division mode. Slot 2 joins the two,
            // slot 3 is "skeleton" plus bool.ToString(), and slot 4 is the method plus
            // "emphasizeSmallObject". Example: method m, division d, skeleton true gives
            // ["m","d","md","skeletonTrue",""].
            string[] name = new string[]{ "", "", "", "", "" };
            // 一つ目のkeyDataが Methodかどうかをチェック
            foreach (Object viewModel in this.TuningParameters)
            {
                if ((viewModel is KeyDataListValueDataViewModel) && ((viewModel as KeyDataListValueDataViewModel).Name == ProtocolProvider.METHOD_PARAMETER_NAME))
                {
                    name[0] = (viewModel as KeyDataListValueDataViewModel).Value;
                }
            }


            foreach (Object viewModel in this.MoreParameters)
            {
                if ((viewModel is KeyDataListValueDataViewModel) && ((viewModel as KeyDataListValueDataViewModel).Name == ProtocolProvider.DIVISIONMODE_PARAMETER_NAME))
                {
                    name[1] = (viewModel as KeyDataListValueDataViewModel).Value;
                    name[2] = name[0] + name[1];
                }
                else if (viewModel is BoolValueDataViewModel)
                {
                    var item = (viewModel as BoolValueDataViewModel).Name;
                    // The emphasizeSmallObject slot is filled whenever that parameter exists,
                    // whatever its value.
                    if (item == "skeleton") name[3] = item + (viewModel as BoolValueDataViewModel).Value.ToString();
                    else if (item == "emphasizeSmallObject") name[4] = name[0] + item;
                }
            }

            return name;
        }

        // ReferenceRegionがないとき、空文字が返される
        private string GetControlVisibilityMapKeyForReferenceRegion()
        {
            // Position in qInputXML maps to Input through Input4. The referenceRegion item yields
            // its own name while its input is set, or its name plus the ReferenceNone caption when
            // it is not; the first hit wins.
            string name = "";
            var index = 0;
            foreach (Object viewModel in this.qInputXML)
            {
                if (viewModel is AnalysisObjectValueInfoViewModel && (viewModel as AnalysisObjectValueInfoViewModel).Name == "referenceRegion" &&
                   ((index == 0 && Input.Caption != WorkingDataViewModel.GetReferenceNoneCaption()) ||
                    (index == 1 && Input2.Caption != WorkingDataViewModel.GetReferenceNoneCaption()) ||
                    (index == 2 && Input3.Caption != WorkingDataViewModel.GetReferenceNoneCaption()) ||
                    (index == 3 && Input4.Caption != WorkingDataViewModel.GetReferenceNoneCaption())))
                {
                    name = (viewModel as AnalysisObjectValueInfoViewModel).Name;
                }
                else if (viewModel is AnalysisObjectValueInfoViewModel && (viewModel as AnalysisObjectValueInfoViewModel).Name == "referenceRegion" &&
                        ((index == 0 && Input.Caption == WorkingDataViewModel.GetReferenceNoneCaption()) ||
                        (index == 1 && Input2.Caption == WorkingDataViewModel.GetReferenceNoneCaption()) ||
                        (index == 2 && Input3.Caption == WorkingDataViewModel.GetReferenceNoneCaption()) ||
                        (index == 3 && Input4.Caption == WorkingDataViewModel.GetReferenceNoneCaption())))
                {
                    name = (viewModel as AnalysisObjectValueInfoViewModel).Name + WorkingDataViewModel.GetReferenceNoneCaption();
                }

                if (name != "")
                {
                    break;
                }

                index++;
            }

            return name;
        }

        void OnErrorsChanged(string propertyName)
        {
            // Lets WPF re-query GetErrors for the named property.
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// INotifyDataErrorInfoの実装。
        /// </summary>
        /// <see cref="INotifyDataErrorInfo.GetErrors(String)"/>
        public IEnumerable GetErrors(string propertyName)
        {
            // Returns one message string or null. A train entry is returned only while the flag of
            // the first key holding an error is on. A deep-learning entry for the same name would
            // overwrite it.
            if (String.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            string err = null;

            if(this.errorsTrain.ContainsKey(propertyName))
            {
                var ervs = this.errorsTrain.Values.Where(v => v != null);

                
                // エラーがあるとき、エラーを発生させているプロパティ名で、
                // CanTrainBasic 若しくは CanTrain のどちらかがTrueならばエラーメッセージが表示される
                if (ervs.Count() > 0)
                {
                    var errorKey = errorsTrain.First(x => x.Value == ervs.First()).Key;
                    if (errorKey == nameof(CanTrain))
                    {
                        err = (this.CanTrain) ? errorsTrain[propertyName] : null;
                    }else if(errorKey == nameof(CanTrainBasic))
                    {
                        err = (this.CanTrainBasic) ? errorsTrain[propertyName] : null;
                    }
                }

            }

            if(this.errorsDeepLearning.ContainsKey(propertyName))
            {
                var ervs = this.errorsDeepLearning.Values.Where(v => v != null);

                // エラーがあるとき、エラーを発生させているプロパティ名で、
                // CanDeepParameterSet 若しくは CanDeepParameterSetExpand のどちらかがTrueならばエラーメッセージが表示される
                if (ervs.Count() > 0)
                {
                    var errorKey = errorsDeepLearning.First(x => x.Value == ervs.First()).Key;
                    if (errorKey == nameof(CanDeepParameterSet))
                    {
                        err = (this.CanDeepParameterSet) ? errorsDeepLearning[propertyName] : null;
                    }
                    else if (errorKey == nameof(CanDeepParameterSetExpand))
                    {
                        err = (this.CanDeepParameterSetExpand) ? errorsDeepLearning[propertyName] : null;
                    }

                }
            }

            return err;
        }


        /// <summary>
        /// CanDeepParameterSet と CanDeepParameterSetExpand 用の、
        /// IsErrorOccurringDeepParameter, IsErrorOccurringDeepParameterExpand 処理の実装
        /// </summary>
        /// <param name="isInvalid"></param>
        /// <param name="canParamSet"></param>
        /// <param name="paramSetPropertyName"></param>
        /// <returns></returns>
        bool GetErrorDeepParameter(bool isInvalid, bool canParamSet, string paramSetPropertyName)
        {
            // The message is stored only when the model is missing and its Set button is enabled,
            // but isInvalid is returned either way. Example: no model with the button disabled
            // returns true and stores null.
            if (isInvalid && canParamSet)
            {
                errorsDeepLearning[paramSetPropertyName] = ErrMsg_DeepLearningSetButton;

            }
            else
            {
                errorsDeepLearning[paramSetPropertyName] = null;

            }
            OnErrorsChanged(paramSetPropertyName);

            return isInvalid;
        }

        public void InitializeFeatureFilterHistogram(AssembleAlgorithmViewModel assembleAlgorithmViewModel)
        {
            // For PreAssemble, rangeMode is switched on and trainMode off just for the preview and
            // restored after. For other types SetValues changes nothing.
            var beforeMLParam = SetValues(AnalysisMethodType, new bool[] { true, false });

            // 領域抽出
            assembleAlgorithmViewModel.MethodPreviewCommand.Execute(this);

            SetValues(AnalysisMethodType, beforeMLParam);

            var features = new List<double>();

            // Feature values from every advanced viewer are pooled into one histogram input.
            foreach (var ad in assembleAlgorithmViewModel.AdvancedPreviewPaneViewModel.AdvancedViewerViewModels)
            {
                if (ad.FeatureValue != null)
                {
                    features.AddRange(ad.FeatureValue);
                }
            }

            assembleAlgorithmViewModel.FeatureFilterHistogramViewModel.Initialize(features, this);
            assembleAlgorithmViewModel.FeatureFilterHistogramViewModel.IsShow = true;
        }

        public AssembleMLFilterSVMSegViewModel InitializeMLFilter(AssembleAlgorithmViewModel assembleAlgorithmViewModel)
        {
            // trainMode is turned on while both setting lists are captured, then restored.
            var beforeMLParam = SetValues(AnalysisMethodType, new bool[] { false, true });

            var copyOdsl = new ObjectDetectSettingList();
            foreach (var ods in assembleAlgorithmViewModel.ObjectDetectSettingViewModels)
            {
                copyOdsl.Add(ods.GetSourceFromEditing());
            }

            var copyOdslFromEditing = CreateCurrentObjectDetectSettingList(assembleAlgorithmViewModel);

            SetValues(AnalysisMethodType, beforeMLParam);

            var parameterProviderForMLFilter = new List<Tuple<int, int, int, int, int>>();
            int patternNum = 0;
            assembleAlgorithmViewModel.AdvancedPreviewPaneViewModel.GetParameterForMLFilterWidow(out patternNum, parameterProviderForMLFilter);

            var ml = new AssembleMLFilterSVMSegViewModel();
            // A clone of Source is passed, so edits in the filter window do not reach this step.
            // The channel view setting is matched on the selected detect setting's virtual
            // channel.
            ml.Initialize(copyOdsl, copyOdslFromEditing,
                          (this.Source.Clone() as ImagingMethod), patternNum, parameterProviderForMLFilter,
                          assembleAlgorithmViewModel.ChannelViewSettingListAnalysis.Find(x => x.Ch == assembleAlgorithmViewModel.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel.Channel.VirtualCh.Number).Clone() as ChannelViewSetting,
                          assembleAlgorithmViewModel.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel.Channel.VirtualCh);


            return ml;
        }
        private ObjectDetectSettingList CreateCurrentObjectDetectSettingList(AssembleAlgorithmViewModel assembleAlgorithmViewModel, bool isML = true)
        {
            
            ObjectDetectSettingList queryODSLFromEditing = new ObjectDetectSettingList();

            bool isObjectNameFound = false;
            var PlaceholderReplaceSet = new Dictionary<string, string>();

            // Every detect setting is cloned. Until one reports that it holds this step, each is
            // rebuilt from its editing state with this Source; after that, clones get an empty
            // algorithm list.
            foreach (ObjectDetectSettingViewModel ods in assembleAlgorithmViewModel.ObjectDetectSettingViewModels)
            {
                ObjectDetectSetting copyMethods = ods.Source.Clone() as ObjectDetectSetting;
                
                if (!isObjectNameFound)
                {
                    if(AnalysisMethodType == AnalysisMethodType.PreAssemble)
                    {
                        // Only this PreAssemble path fills PlaceholderReplaceSet; the other two
                        // leave it empty.
                        isObjectNameFound = ods.GetSourceFromBackEditingBasic(Source, copyMethods, ods.Name, PlaceholderReplaceSet);
                    }
                    else if (isML)
                    {
                        isObjectNameFound = ods.GetSourceFromBackEditing(Source, copyMethods, ods.Name);
                    }
                    else
                    {
                        isObjectNameFound = ods.GetSourceFromBackEditingRegion(Source, copyMethods, ods.Name);
                    }
                }
                else
                {
                    copyMethods.ImagingAlgorithm.Clear();
                }
                

                queryODSLFromEditing.Add(copyMethods);
            }

            // Output names in the built list are rewritten through the collected placeholder map.
            ProtocolProvider.ConvertOutputObjectName(queryODSLFromEditing, PlaceholderReplaceSet);

            return queryODSLFromEditing;
        }

        public AssembleRegionFilterViewModel InitializeRegionFilter(AssembleAlgorithmViewModel assembleAlgorithmViewModel)
        {
            var copyOdsl = new ObjectDetectSettingList();
            foreach (var ods in assembleAlgorithmViewModel.ObjectDetectSettingViewModels)
            {
                copyOdsl.Add(ods.GetSourceFromEditing());
            }

            // Same build as the ML filter, but through the region path and without switching
            // rangeMode or trainMode.
            var copyOdslFromEditing = CreateCurrentObjectDetectSettingList(assembleAlgorithmViewModel, false);

            var parameterProviderForMLFilter = new List<Tuple<int, int, int, int, int>>();
            int patternNum = 0;
            assembleAlgorithmViewModel.AdvancedPreviewPaneViewModel.GetParameterForMLFilterWidow(out patternNum, parameterProviderForMLFilter);

            var ml = new AssembleRegionFilterViewModel();
            ml.Initialize(copyOdsl, copyOdslFromEditing,
                          (this.Source.Clone() as ImagingMethod), patternNum, parameterProviderForMLFilter,
                          assembleAlgorithmViewModel.ChannelViewSettingListAnalysis.Find(x => x.Ch == assembleAlgorithmViewModel.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel.Channel.VirtualCh.Number).Clone() as ChannelViewSetting,
                          assembleAlgorithmViewModel.AdvancedPreviewPaneViewModel.SelectedObjectDetectSettingViewModel.Channel.VirtualCh);

            return ml;
        }

        private bool[] SetValues(AnalysisMethodType type, bool[] values)
        {
            // Only PreAssemble steps carry these two switches. Other steps get [false,false] and
            // no change, so restoring with that array is also a no-op.
            if (AnalysisMethodType != AnalysisMethodType.PreAssemble)
            {
                return new bool[2] { false, false };
            }
            else
            {
                return SetBoolean(Parameters, new string[2] { "rangeMode", "trainMode" }, values);
            }
        }



        #region Feature Filter Histgram非対応の領域整形メソッド

        /// <summary>
        /// Value-based tuple equality lets HasChartButton match on contents. These (ZTarget,
        /// method) pairs get no chart button for MLMethod-type steps.
        /// </summary>
        private static HashSet<Tuple<ZTargetEnum, AnalysisMethodName>> DisabledFeatureFilterSet = new HashSet<Tuple<ZTargetEnum, AnalysisMethodName>>()
        {
            new Tuple<ZTargetEnum, AnalysisMethodName>(ZTargetEnum.ZTarget_FarMitochondria, AnalysisMethodName.DeepAreaFinder),
            new Tuple<ZTargetEnum, AnalysisMethodName>(ZTargetEnum.ZTarget_FarMitochondria, AnalysisMethodName.DeepCellDetector),
            new Tuple<ZTargetEnum, AnalysisMethodName>(ZTargetEnum.ZTarget_FarMitochondria, AnalysisMethodName.DeepCellFinderArea),

            new Tuple<ZTargetEnum, AnalysisMethodName>(ZTargetEnum.ZTarget_FarGolgi, AnalysisMethodName.DeepAreaFinder),
            new Tuple<ZTargetEnum, AnalysisMethodName>(ZTargetEnum.ZTarget_FarGolgi, AnalysisMethodName.DeepCellDetector),
            new Tuple<ZTargetEnum, AnalysisMethodName>(ZTargetEnum.ZTarget_FarGolgi, AnalysisMethodName.DeepCellFinderArea),

            new Tuple<ZTargetEnum, AnalysisMethodName>(ZTargetEnum.ZTarget_FarOrganelle, AnalysisMethodName.DeepNucleusFinderMLFilter),
            new Tuple<ZTargetEnum, AnalysisMethodName>(ZTargetEnum.ZTarget_FarOrganelle, AnalysisMethodName.DeepNucleusDetectorMLFilter),

        };

        #endregion
        #region オブジェクトの追加入力項目制御メソッド

        private bool[] SetBoolean(ObservableCollection<Object> param, string[] name, bool[] value)
        {
            // Returns the previous values so the caller can restore them. A name with no matching
            // bool parameter keeps false in the result and changes nothing.
            bool[] oldValue = new bool[name.Length];

            for (int i = 0; i < name.Length; i++)
            {
                foreach (Object viewModel in param)
                {
                    if (viewModel is BoolValueDataViewModel && (viewModel as BoolValueDataViewModel).Name == name[i])
                    {
                        oldValue[i] = (viewModel as BoolValueDataViewModel).Value;
                        (viewModel as BoolValueDataViewModel).Value = value[i];
                        break;
                    }
                }
            }

            return oldValue;
        }
        #endregion

        /// <summary>
        /// MemberwiseClone shares every reference field with the copy. Only Source, Output and the
        /// Parameters entries are cloned into it, and its input errors start empty. Each parameter
        /// must implement ICloneable.
        /// </summary>
        public object Clone()
        {
            ImagingMethodViewModel retViewModel = this.MemberwiseClone() as ImagingMethodViewModel;

            // The copy gets a new serial number from the shared counter.
            retViewModel.InstanceSerialNo = ++totalInstanceNewCount;
            retViewModel.output = (WorkingDataViewModel)this.Output.Clone();

            // Only this error dictionary is replaced; errorsTrain and errorsDeepLearning remain
            // shared with the original.
            retViewModel.errors = new Dictionary<string, string>();

            retViewModel.Source = Source.Clone() as ImagingMethod;

            // The copy's Parameters hold clones, so CommitToSource on the copy writes into its own
            // cloned Source.
            retViewModel.Parameters = new ObservableCollection<Object>();

            foreach (object param in this.Parameters)
            {
                var paramClone = (param as ICloneable).Clone();
                retViewModel.Parameters.Add(paramClone);
            }

            return retViewModel;
        }

        public override string ToString()
        {
            // デバッグ用
            return this.AnalysisMethodType + "." + this.MethodName + "(" + this.Input.ToString() + ") : " + this.Output.Name + " ; "
                + base.ToString();
        }

    }
}
