/*
 * Wraps one ObjectDetectSetting for an editing view and rebuilds it into a finished setting.
 * Initialize attaches the setting, the channel and classifier lists and a caption-validation
 * callback, then keeps a clone as SourceAtStarted. Caption, RefCh, AlgorithmType and
 * SelectedClassifier read and write straight through to Source, and return fixed fallbacks while
 * Source is null. GetObjectDetectSetting returns a clone of Source whose imaging algorithm is
 * picked by GetImagingAlgorithm. That algorithm is the starting one when classifier and mode are
 * unchanged, and otherwise a default or converted one from ProtocolProvider. The static SetNewName
 * renames a setting and carries the new name into its output object names and the parameters that
 * refer to them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Assemble objectdetect ViewModel
    /// </summary>
    public class AssembleObjectItemViewModel : ViewModelBase
    {
        #region Public Properties

        /// <summary>
        /// ObjectDetectSetting
        /// </summary>
        public ObjectDetectSetting Source
        {
            get => source;
            // The dependent properties all read through source, so each of them is announced as
            // changed along with Source.
            set
            {
                source = value;
                RaisePropertyChanged(nameof(Source));
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(Caption));
                RaisePropertyChanged(nameof(RefCh));
                RaisePropertyChanged(nameof(AlgorithmType));
                RaisePropertyChanged(nameof(SelectedClassifier));
            }
        }

        /// <summary>
        /// ObjectDetectSetting at started
        /// </summary>
        public ObjectDetectSetting SourceAtStarted
        {
            get => sourceAtStarted;
            // GetImagingAlgorithm compares against this snapshot and reads it without a null
            // check. Initialize sets it, and this must happen before GetObjectDetectSetting is
            // called.
            set
            {
                sourceAtStarted = value;
                RaisePropertyChanged(nameof(SourceAtStarted));
            }
        }



        /// <summary>
        /// ObjectDetectSetting Name
        /// </summary>
        public string Name
        {
            // Read-only here; renaming goes through the static SetNewName.
            get
            {
                if (source == null)
                {
                    return null;
                }
                return source.Name;
            }
        }


        /// <summary>
        /// ObjectDetectSetting Caption
        /// </summary>
        public string Caption
        {
            get
            {
                if (source == null)
                {
                    return null;
                }
                return source.Caption;
            }
            // Only leading whitespace is removed while editing; trailing spaces stay until
            // UpdateSource trims both ends. The callback then runs with this item. It is a no-op
            // until Initialize supplies validateCaption. The change is raised even when there is
            // no source.
            set
            {
                if (source != null)
                {
                    //' 文字列のトリム
                    source.Caption = value.TrimStart();

                    //' 入力チェック
                    UpdateCaptionAction(this);
                }
                RaisePropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        ///  EF Channel No
        /// </summary>
        public int? RefCh
        {
            get
            {
                if (source == null)
                {
                    return null;
                }
                return source.ReferenceChannel;
            }
            // A null value leaves the setting's reference channel unchanged, but the change
            // notification is still raised.
            set
            {
                if (source != null && value != null)
                {
                    source.ReferenceChannel = value.Value;
                }
                RaisePropertyChanged(nameof(RefCh));
            }
        }

        /// <summary>
        /// AlgorithmType
        /// </summary>
        public AlgorithmType AlgorithmType
        {
            // With no source this reports Manual, and writes are dropped.
            get
            {
                if (source == null)
                {
                    return AlgorithmType.Manual;
                }
                return source.ImagingAlgorithm.Mode;
            }
            set
            {
                if (source != null)
                {
                    source.ImagingAlgorithm.Mode = value;
                }
                RaisePropertyChanged(nameof(AlgorithmType));
            }
        }

        /// <summary>
        /// ClassifierType
        /// </summary>
        public ClassifierType SelectedClassifier
        {
            // With no source this reports LSTM_L2, and writes are dropped.
            get
            {
                if (source == null)
                {
                    return ClassifierType.LSTM_L2;
                }
                return source.ImagingAlgorithm.ClassifierName;
            }
            set
            {
                if (source != null)
                {
                    source.ImagingAlgorithm.ClassifierName = value;
                }
                RaisePropertyChanged(nameof(SelectedClassifier));
            }
        }

        /// <summary>
        /// Index
        /// </summary>
        public int? Index
        {
            // GetObjectDetectSetting compares this against the classifier's minimum reference
            // region number; a null Index skips that check.
            get => index;
            set
            {
                index = value;
                RaisePropertyChanged(nameof(Index));
            }
        }

        /// <summary>
        /// Selctable AnalysisChannel List
        /// </summary>
        public ObservableCollection<AnalysisChannel> SelectableChannelList
        {
            get => selectableChannelList;
            set
            {
                selectableChannelList = value;
                RaisePropertyChanged(nameof(SelectableChannelList));
            }
        }

        /// <summary>
        /// Selected AnalysisChannel
        /// </summary>
        public AnalysisChannel SelectedChannel
        {
            get => selectedChannel;
            set
            {
                selectedChannel = value;
                RaisePropertyChanged(nameof(SelectedChannel));
                // Choosing a channel also writes its virtual channel number into the setting. A
                // null channel leaves the setting's reference channel as it was.
                RefCh = selectedChannel?.VirtualCh.Number;
            }
        }

        /// <summary>
        /// Classifier List
        /// </summary>
        public ObservableCollection<ClassifierType> ClassifierTypeList
        {
            get => classifierTypeList;
            set
            {
                classifierTypeList = value;
                RaisePropertyChanged(nameof(ClassifierTypeList));
            }
        }

        /// <summary>
        /// Whether LInkを使用しているかのフラグ
        /// </summary>
        public bool IsLinkData
        {
            get => isLinkData;
            set
            {
                isLinkData = value;
                RaisePropertyChanged(nameof(IsLinkData));
            }
        }

        /// <summary>
        /// Whether require validate Detect Caption.
        /// </summary>
        public bool IsCaptionError
        {
            // Set by ValidateCaption to the negation of the provider's check result.
            get => isCaptionError;
            set
            {
                isCaptionError = value;
                RaisePropertyChanged(nameof(IsCaptionError));
            }
        }

        /// <summary>
        /// The message of error when validate Detect Caption.
        /// </summary>
        public string CaptionErrorMessage
        {
            get => captionErrorMessage;
            set
            {
                captionErrorMessage = value;
                RaisePropertyChanged(nameof(CaptionErrorMessage));
            }
        }

        /// <summary>
        /// The delegate for update Caption of ObjectDeteceSetting
        /// </summary>
        public Action<AssembleObjectItemViewModel> UpdateCaptionAction
        {
            // Defaults to an empty lambda (see the field), so the Caption setter can invoke it
            // before Initialize has run.
            get => updateCaptionAction;
            set => updateCaptionAction = value;
        }

        #endregion
        #region Private members

        private ObjectDetectSetting source;
        private ObjectDetectSetting sourceAtStarted;
        private int? index;
        private ObservableCollection<AnalysisChannel> selectableChannelList;
        private AnalysisChannel selectedChannel;
        private ObservableCollection<ClassifierType> classifierTypeList;
        private bool isLinkData;
        private bool isCaptionError;
        private string captionErrorMessage = "";
        private Action<AssembleObjectItemViewModel> updateCaptionAction = vm => { };

        #endregion

        #region Public Methods

        /// <summary>
        /// Renames the target, then rewrites its method outputs. Every occurrence of the old name
        /// inside an OutputObjectName is replaced, and each changed output is recorded as an
        /// old-to-new pair. For example, with old name "Obj1", new name "Cell" and output
        /// "Obj1_Mask", the output becomes "Cell_Mask". The second pass then updates parameters
        /// whose value is "Obj1_Mask". Add throws if two methods had the same output name before
        /// the change.
        /// </summary>
        public static void SetNewName(ObjectDetectSetting target, string newName)
        {
            string oldName = target.Name;
            target.Name = newName;
            Dictionary<string, string> changeObjectNameDic = new Dictionary<string, string>();
            foreach (var item in target.ImagingAlgorithm)
            {
                if(item.OutputObjectName != null)
                { 
                    string oldOutName = item.OutputObjectName;
                    string newOutName = oldOutName.Replace(oldName, newName);
                    if (!oldOutName.Equals(newOutName))
                    {
                        item.OutputObjectName = newOutName;
                        changeObjectNameDic.Add(oldOutName, newOutName);
                    }
                }
            }

            foreach (var imagingMethod in target.ImagingAlgorithm)
            {
                // The method's parameter descriptions are looked up by the string form of its
                // MethodName.
                var info = ProtocolProvider.MethodInfoDic[imagingMethod.MethodName.ToString()];
                foreach (var param in imagingMethod.ParameterList)
                {
                    // Matches the parameter description by name. SingleOrDefault gives null when
                    // none matches and throws when several do.
                    var paramValue = info.ParamValueAndInfos.SingleOrDefault(item => item.ParametaName == param.Name);
                    // Only string parameters that the method info describes as analysis-object
                    // references are candidates for remapping.
                    if (paramValue != null
                        && paramValue.ValueInfo is AnalysisObjectValueInfo
                        && param is ValueData<string>)
                    {
                        var valueData = param as ValueData<string>;
                        // Values that were not renamed in the first pass are left as they were.
                        if (changeObjectNameDic.ContainsKey(valueData.Value))
                        {
                            valueData.Value = changeObjectNameDic[valueData.Value];
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Initialize ObjectDetect ViewModel
        /// </summary>
        /// <param name="detect">ObjectDetectSetting</param>
        /// <param name="index">Index</param>
        /// <param name="isLinkData">The link flag</param>
        /// <param name="selectableChannelList">Selectable AnalysisChannel List</param>
        /// <param name="classifierTypeList">Classifier List</param>
        /// <param name="validateCaption">The delegate for Caption Validation.</param>
        public void Initialize(ObjectDetectSetting detect,
                               int index,
                               bool isLinkData,
                               ObservableCollection<AnalysisChannel> selectableChannelList,
                               ObservableCollection<ClassifierType> classifierTypeList,
                               Action<AssembleObjectItemViewModel> validateCaption)
        {
            // Assigns through the property setters, so each assignment raises its change
            // notification.
            Index = index;
            IsLinkData = isLinkData;
            SelectableChannelList = selectableChannelList;
            // This runs while Source still holds the previous setting, so the RefCh write from the
            // SelectedChannel setter goes to the old source, or is dropped if there is none. If no
            // channel matches, SelectedChannel is null and the reference channel is kept.
            SelectedChannel = selectableChannelList.SingleOrDefault(item => item.VirtualCh.Number == detect.ReferenceChannel);
            ClassifierTypeList = classifierTypeList;
            UpdateCaptionAction = validateCaption;
            Source = detect;
            // Taken from the incoming setting after Source is set. This clone is the baseline that
            // GetImagingAlgorithm compares classifier and mode against.
            SourceAtStarted = detect.Clone() as ObjectDetectSetting;
        }

        /// <summary>
        /// Caption validation.
        /// </summary>
        /// <param name="defaultCheckNameList">Names to check the caption against</param>
        public void ValidateCaption(HashSet<string> defaultCheckNameList)
        {
            // Checks the fully trimmed caption, although the stored caption may still have
            // trailing spaces. The error message is always replaced with the one the check
            // returns. Source must not be null.
            string errorMessage;
            bool isOk = ProtocolProvider.CheckCaptionOfObjectDetect(source.Caption.Trim(), defaultCheckNameList, out errorMessage, 25);
            IsCaptionError = !isOk;
            CaptionErrorMessage = errorMessage;
        }

        /// <summary>
        /// Get ObjectDetectSetting
        /// </summary>
        /// <param name="refItems">channel and frame</param>
        /// <param name="zTarget">The z index of analysis window</param>
        /// <param name="convertDic">The Dictionary of converting advanced method</param>
        /// <param name="currentIndex">The current index for assembled label</param>
        /// <returns></returns>
        public ObjectDetectSetting GetObjectDetectSetting(string[] refItems, ZTargetEnum zTarget, Dictionary<string, string> convertDic, int currentIndex)
        {
            //' PseudoClassifier(InAF_L2)においては、Objectが存在しないので、切り替えを不可能にする※GUIでdisable
            if (this.Index != null && this.Index < ProtocolProvider.GetMinimumReferenceRegionNumber(this.SelectedClassifier) && this.AlgorithmType == AlgorithmType.Manual)
            {
                // Thrown only when all three hold: Index is set, Index is below the classifier's
                // minimum reference region number, and mode is Manual. For example, if the minimum
                // is 2, Index 1 in Manual mode throws, while Index 2 or any non-Manual mode
                // passes.
                throw new ArgumentException(this.SelectedClassifier + " can't get any parameter(region). " + Environment.NewLine +
                                            "Please select other classifiers except for pseudo classifier.");
            }

            // Only the clone's ImagingAlgorithm is reassigned; Source keeps its own reference.
            var objectDetect = this.Source.Clone() as ObjectDetectSetting;
            // Classifier and mode come from the clone, so they are Source's current values.
            objectDetect.ImagingAlgorithm = GetImagingAlgorithm(objectDetect.ImagingAlgorithm.ClassifierName,
                                                                objectDetect.ImagingAlgorithm.Mode,
                                                                refItems,
                                                                zTarget,
                                                                convertDic);


            //' マニュアルかつ、Label = 1の時、SelectOnRefがないエラーを出すように。
            bool isError = false;
            // Only the first label (currentIndex 0) is checked. There, any SelectOnRef method in
            // the rebuilt algorithm is an error, because no earlier region exists to refer to. For
            // example, currentIndex 0 with one SelectOnRef throws, and currentIndex 1 with the
            // same algorithm passes.
            if (currentIndex == 0)
            {
                if (objectDetect.ImagingAlgorithm.FindAll(x => x.MethodName == AnalysisMethodName.SelectOnRef).Count != 0)
                {
                    isError = true;
                }
            }
            if (isError)
            {
                throw new ArgumentException("There is no  reference-candidate region at " + AnalysisMethodName.SelectOnRef.ToString() + " method." + Environment.NewLine +
                                            " Please select a new reference");
            }



            return objectDetect;
        }

        /// <summary>
        /// Get ImagingAlgorithm from ClassifierType and AlgorithmType
        /// </summary>
        /// <param name="type">ClassifierType</param>
        /// <param name="mode">AlgorithmType</param>
        /// <param name="refItems">string[] of channel and frame</param>
        /// <param name="zTarget">The z index or others</param>
        /// <param name="convertDic">converting dictionary</param>
        /// <returns>ImagingAlgorithm</returns>
        private ImagingAlgorithm GetImagingAlgorithm(ClassifierType type, AlgorithmType mode, string[] refItems, ZTargetEnum zTarget, Dictionary<string,string> convertDic)
        {
            // Gives null when no setting is attached.
            if (source == null)
            {
                return null;
            }
            //'' 変更時は、オリジナルを持つ
            if (SourceAtStarted.ImagingAlgorithm.ClassifierName == type && SourceAtStarted.ImagingAlgorithm.Mode == mode)
            {
                // Unchanged classifier and mode: the algorithm captured at Initialize is cloned.
                // Edits made to Source's algorithm since then are not used.
                return SourceAtStarted.ImagingAlgorithm.Clone() as ImagingAlgorithm;
            }

            // Manual mode builds a default algorithm from Name, the reference channel and the
            // first two refItems entries. RefCh must hold a value and refItems needs at least two
            // elements.
            if (mode == AlgorithmType.Manual)
            {
                //' マニュアルの時、NodeNameが必要
                return ProtocolProvider.GetDefaultClassifierAlgorithm(Name, RefCh.Value, type, mode, refItems[0], refItems[1],zTarget);
            }
            else
            {
                ImagingAlgorithm initAlgorithm;
                // Same classifier but started in Manual: Source's current algorithm is the input
                // for conversion. Any other case starts from a fresh default. For example,
                // starting as LSTM_L2 Manual and switching only the mode converts the existing
                // algorithm rather than a default.
                if (SourceAtStarted.ImagingAlgorithm.ClassifierName == type && SourceAtStarted.ImagingAlgorithm.Mode == AlgorithmType.Manual)
                {
                    initAlgorithm = Source.ImagingAlgorithm;
                }
                else
                {
                    initAlgorithm = ProtocolProvider.GetDefaultClassifierAlgorithm(Name, RefCh.Value, type, mode, refItems[0], refItems[1], zTarget);
                }
                // Every non-Manual result goes through ConvertAdvanceMethod with the caller's
                // conversion dictionary.
                return ProtocolProvider.ConvertAdvanceMethod(Name, RefCh.Value, type, initAlgorithm, convertDic);
            }
        }

        /// <summary>
        /// Update Source
        /// </summary>
        public void UpdateSource()
        {
            //' オブジェクトの抽出のプロパティ
            Caption = Caption.Trim();
        }
        #endregion

        /// <summary>
        /// The ObjectdetectViewModel for Ref.
        /// </summary>
        public class RefObjectDetectSetting : ViewModelBase
        {
            /// <summary>
            /// The flag which set reference objects.
            /// </summary>
            public bool SpecifiedReference { get => specifiedReference; set { specifiedReference = value; RaisePropertyChanged(nameof(SpecifiedReference)); } }
            /// <summary>
            /// Whether removed from view.
            /// </summary>
            public bool IsRemoved { get => isRemoved; set { isRemoved = value; RaisePropertyChanged(nameof(IsRemoved)); } }
            /// <summary>
            /// AssembleObjectItemViewModel
            /// </summary>
            public AssembleObjectItemViewModel Source { get => source; set { source = value; RaisePropertyChanged(nameof(Source)); RaisePropertyChanged("Caption"); } }

            /// <summary>
            /// A new reference wrapper starts as a specified reference and is not removed.
            /// </summary>
            private bool specifiedReference = true;
            private bool isRemoved = false;
            private AssembleObjectItemViewModel source;
        }
    }
}
