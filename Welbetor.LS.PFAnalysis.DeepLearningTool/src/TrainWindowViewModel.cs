/*
 * Backs a WPF training-setup dialog by editing a shared DeepLearningTrainParameter: most
 * properties read and write that object directly and raise change notifications for the bound
 * view. The constructor's mode flags decide which network structures appear in the menu, the
 * default save and stop iteration counts and crop ratios, and which panels are visible.
 * Output-channel captions live in an observable collection whose count and names are checked
 * against the class count and file-name rules. The start command is enabled only while those
 * checks pass and the input paths exist, and its action writes the caption header into the
 * parameter before closing the dialog.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PF.ControlLibrary;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using Welbetor.LS.PF.Utility;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Text;
using System;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// Call Dispose when the dialog is finished so the per-channel caption handlers and the
    /// collection handler are detached.
    /// </summary>
    public class TrainWindowViewModel : ViewModelBase, IDisposable
    {
        #region static media
        /// <summary>
        /// Captions shown in the structure menu. Intialize looks up an entry here for each
        /// structure it adds.
        /// </summary>
        public static Dictionary<DeepLearningStructureType, string> structureDic = new Dictionary<DeepLearningStructureType, string>()
        {
            { DeepLearningStructureType.Segmentation, "Segmentation" },
            { DeepLearningStructureType.Detection, "Detection" },
            { DeepLearningStructureType.GateSingleLayer, "GateSingleLayer(28x28)" },
            { DeepLearningStructureType.GateVGG, "GateVGG(224x224)" },
            { DeepLearningStructureType.GateVGGWide, "GateVGGWide(896x896)" }
        };

        /// <summary>
        /// Each entry becomes one optimizer menu item, in the order the dictionary enumerates; the
        /// first one enumerated is selected by default.
        /// </summary>
        public static Dictionary<DeepLearningOptimizerType, string> optimizerDic = new Dictionary<DeepLearningOptimizerType, string>()
        {
            { DeepLearningOptimizerType.Stable, "A:Stable" },
            { DeepLearningOptimizerType.VeryFast, "B:Very Fast" },
        };
        #endregion

        #region setter getter

        /// <summary>
        /// The parameter object passed in by the caller; nearly every bound property below reads
        /// and writes it, so the caller sees the edits after the dialog closes.
        /// </summary>
        private DeepLearningTrainParameter param;
        public DeepLearningTrainParameter Param
        {
            get { return param; }
            set { param = value; }
        }

        private List<StructureMenu> structureMenuList;
        public List<StructureMenu> StructureMenuList
        {
            get { return structureMenuList; }
            set { structureMenuList = value; }
        }

        /// <summary>
        /// Choosing a structure copies its type into the parameter, resets the minimum crop ratio
        /// to that type's default (clamped by MinRatio to the current maximum), and picks that
        /// type's pretrained model path. The path becomes null when PreTrainFileInfoDic has no
        /// entry for the type, which keeps the start command disabled.
        /// </summary>
        private StructureMenu selectedStructureMenu;
        public StructureMenu SelectedStructureMenu
        {
            get { return selectedStructureMenu; }
            set
            {
                selectedStructureMenu = value;
                param.StructureType = value.StructureType;
                MinRatio = GetDefaultMinCropRatioForGate(value.StructureType);
                Pretrain_data_path = Param.PreTrainFileInfoDic.ContainsKey(value.StructureType) ? Param.PreTrainFileInfoDic[value.StructureType].FilePath : null;
            }
        }

        public string PythonPath
        {
            get { return param.PythonPath; }
            set { param.PythonPath = value; }
        }

        public string RunningPythonFile
        {
            get { return param.RunningPythonFile; }
            set { param.RunningPythonFile = value; }
        }

        private bool isFileSuffixError;
        /// <summary>
        /// Validation runs before the value is stored, so IsFileSuffixError always describes the
        /// suffix currently in the parameter.
        /// </summary>
        public string FileSuffix
        {
            get { return param.FileSuffix; }
            set 
            {
                IsFileSuffixError = CheackFileSuffix(value);
                param.FileSuffix = value;
                RaisePropertyChanged("FileSuffix");
            }
        }

        public bool IsFileSuffixError 
        {
            get { return isFileSuffixError; }
            set
            {
                isFileSuffixError = value;
                RaisePropertyChanged("IsFileSuffixError");
            }
        }
        /// <summary>
        /// Limit on the suffix length in UTF-8 bytes, not characters, as used by CheackFileSuffix.
        /// </summary>
        private int maxSuffixByteCount = 24;
        public int MaxSuffixByteCount
        {
            get { return maxSuffixByteCount; }
            set
            {
                maxSuffixByteCount = value;
                RaisePropertyChanged("MaxSuffixByteCount");
            }
        }

        public int InputChannelNumber
        {
            get { return param.InputChannelNumber; }
            set
            {
                param.InputChannelNumber = value;
                RaisePropertyChanged("InputChannelNumber");
            }
        }

        /// <summary>
        /// ClassNumber also notifies ErrorOutputChannelVisibility because that value compares the
        /// class count with the number of output channels.
        /// </summary>
        public int ClassNumber
        {
            get { return param.ClassNumber; }
            set
            {
                param.ClassNumber = value;
                RaisePropertyChanged("ClassNumber");
                RaisePropertyChanged("ErrorOutputChannelVisibility");
            }
        }

        /// <summary>
        /// The start command's enable check reads this path, so the bound controls are asked to
        /// re-query it.
        /// </summary>
        public string Dataset_folder
        {
            get { return param.Dataset; }
            set
            {
                param.Dataset = value;
                RaisePropertyChanged("Dataset_folder");
                ForceControlToCallCanExecute();
            }
        }

        /// <summary>
        /// When the chosen folder already holds result files, the user is asked whether to delete
        /// them; on Cancel the files stay and the folder is still kept.
        /// </summary>
        public string Result_folder
        {
            get { return param.ResultFolder; }
            set
            {
                param.ResultFolder = value;
                RaisePropertyChanged("Result_folder");
                if (param.HasResultFile())
                {
                    if (MessageBox.Show("There are some files. stop.txt or log.csv. May we remove these files?", "Alert", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        param.RemoveFiles();
                    }
                }
                ForceControlToCallCanExecute();
            }
        }

        public string Log_folder
        {
            get { return param.LogFolder; }
            set
            {
                param.LogFolder = value;
                RaisePropertyChanged("Log_folder");
            }
        }

        public bool IsAutoBatch
        {
            get { return param.IsAutoBatch; }
            set
            {
                param.IsAutoBatch = value;
                RaisePropertyChanged("IsAutoBatch");
            }
        }

        public int BatchSize
        {
            get { return param.BatchSize; }
            set
            {
                param.BatchSize = value;
                RaisePropertyChanged("BatchSize");
            }
        }

        public bool IsDataOnMemory
        {
            get { return param.IsDataOnMemory; }
            set
            {
                param.IsDataOnMemory = value;
                RaisePropertyChanged("IsDataOnMemory");
            }
        }

        /// <summary>
        /// The value is rounded toward zero to a multiple of 10 and never ends up below
        /// SaveTrigger; e.g. 1234 becomes 1230, and with SaveTrigger 500 an input of 300 stores
        /// 500.
        /// </summary>
        public int StopTrigger
        {
            get { return param.StopTrigger; }
            set
            {
                var mod = value / 10;
                var result = mod * 10;
                param.StopTrigger = result;
                if (result < SaveTrigger)
                {
                    param.StopTrigger = SaveTrigger;
                }
                RaisePropertyChanged("StopTrigger");
            }
        }

        /// <summary>
        /// Same rounding as StopTrigger, but capped at the current StopTrigger; e.g. 457 becomes
        /// 450, and with StopTrigger 3000 an input of 5000 stores 3000. Because each setter clamps
        /// against the other's current value, the order of the two assignments matters.
        /// </summary>
        public int SaveTrigger
        {
            get { return param.SaveTrigger ; }
            set
            {
                var mod = value / 10;
                var result = mod * 10;
                param.SaveTrigger = result;
                if (result > StopTrigger)
                {
                    param.SaveTrigger = StopTrigger;
                }
                RaisePropertyChanged("SaveTrigger");
            }
        }

        private List<OptimizerMenu> optimizerMenuList = new List<OptimizerMenu>();
        public List<OptimizerMenu> OptimizerMenuList
        {
            get { return optimizerMenuList; }
            set
            {
                optimizerMenuList = value;
                RaisePropertyChanged("OptimizerMenuList");
            }
        }

        private OptimizerMenu selectedOptimizerMenu;
        /// <summary>
        /// Stores the chosen optimizer type in the parameter; a null selection would throw when
        /// reading OptimizerType.
        /// </summary>
        public OptimizerMenu SelectedOptimizerMenu
        {
            get { return selectedOptimizerMenu; }
            set
            {
                selectedOptimizerMenu = value;
                param.OptimizerType = value.OptimizerType;
                RaisePropertyChanged("SelectedOptimizerMenu");
            }
        }

        /// <summary>
        /// Clamped so the minimum never exceeds the current maximum; e.g. with MaxCropRatio 1.0 an
        /// input of 1.3 stores 1.0.
        /// </summary>
        public decimal MinRatio
        {
            get { return param.MinCropRatio; }
            set
            {
                if (value > param.MaxCropRatio)
                {
                    value = param.MaxCropRatio;
                }
                param.MinCropRatio = value;
                RaisePropertyChanged("MinRatio");
            }
        }
        public bool Useannoation
        {
            get { return param.UseAnnotation; }
            set
            {
                param.UseAnnotation = value;
                RaisePropertyChanged("Useannoation");
            }
        }

        public bool UseLabelImage
        {
            get { return param.UseLabelImage; }
            set
            {
                param.UseLabelImage = value;
                RaisePropertyChanged("UseLabelImage");
            }
        }

        public bool UseWeightMap
        {
            get { return param.UseWeightMap; }
            set
            {
                param.UseWeightMap = value;
                RaisePropertyChanged("UseWeightMap");
            }
        }

        /// <summary>
        /// Clamped so the maximum never falls below the current minimum; e.g. with MinCropRatio 0.8
        /// an input of 0.5 stores 0.8.
        /// </summary>
        public decimal MaxRatio
        {
            get { return param.MaxCropRatio; }
            set
            {
                if (value < param.MinCropRatio)
                {
                    value = param.MinCropRatio;
                }
                param.MaxCropRatio = value;
                RaisePropertyChanged("MaxRatio");
            }
        }


        /// <summary>
        /// Kept only in this view model; when on, the output-channel list must match ClassNumber
        /// and is written into the binary header on start.
        /// </summary>
        private bool useOutChannelInformation = false;
        public bool UseOutChannelInformation
        {
            get { return useOutChannelInformation; }
            set
            {
                useOutChannelInformation = value;
                RaisePropertyChanged("UseOutChannelInformation");
                RaisePropertyChanged("ErrorOutputChannelVisibility");
            }
        }


        /// <summary>
        /// Captions for the output channels. Intialize fills four defaults, and the add and remove
        /// commands change the list afterwards.
        /// </summary>
        private ObservableCollection<OutChannelInfoViewModel> outChannelInformations = new ObservableCollection<OutChannelInfoViewModel>();
        public ObservableCollection<OutChannelInfoViewModel> OutChannelInformations
        {
            get { return outChannelInformations; }
            set
            {
                outChannelInformations = value;
            }
        }

        private OutChannelInfoViewModel selectedOutChannelInformation;
        public OutChannelInfoViewModel SelectedOutChannelInformation
        {
            get { return selectedOutChannelInformation; }
            set
            {
                selectedOutChannelInformation = value;
                RaisePropertyChanged("SelectedOutChannelInformation");
            }
        }

        /// <summary>
        /// Shows the channel-count error while CheackOutputChannelCount fails; ClassNumber,
        /// UseOutChannelInformation and collection changes all raise this property.
        /// </summary>
        public Visibility ErrorOutputChannelVisibility
        {
            get
            {
                return CheackOutputChannelCount() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string Pretrain_data_path
        {
            get { return param.PreTrainModelPath; }
            set
            {
                param.PreTrainModelPath = value;
                RaisePropertyChanged("Pretrain_data_path");
                ForceControlToCallCanExecute();
            }
        }

        /// <summary>
        /// Returns 0.5 for GateVGGWide and 0.8 for every other type, including segmentation and
        /// detection.
        /// </summary>
        public static decimal GetDefaultMinCropRatioForGate(DeepLearningStructureType type)
        {
            if( type == DeepLearningStructureType.GateSingleLayer || type == DeepLearningStructureType.GateVGG)
            {
                return 0.8M;
            }
            else if (type == DeepLearningStructureType.GateVGGWide)
            {
                return 0.5M;
            }
            return 0.8M;
        }

        /// <summary>
        /// Visible only when the dialog is opened in gate mode.
        /// </summary>
        private Visibility gateVisibility = Visibility.Collapsed;
        public Visibility GateVisibility
        {
            get { return gateVisibility; }
            set
            {
                gateVisibility = value;
                RaisePropertyChanged("GateVisibility");
            }
        }

        /// <summary>
        /// Made visible by easy-tool mode, debug mode or gate mode.
        /// </summary>
        private Visibility structureToolVisibility = Visibility.Collapsed;
        public Visibility StructureToolVisibility
        {
            get { return structureToolVisibility; }
            set
            {
                structureToolVisibility = value;
                RaisePropertyChanged("StructureToolVisibility");
            }
        }

        private Visibility easyToolVisibility = Visibility.Collapsed;
        public Visibility EasyToolVisibility
        {
            get { return easyToolVisibility; }
            set
            {
                easyToolVisibility = value;
                RaisePropertyChanged("EasyToolVisibility");
            }
        }

        private Visibility debugVisibility = Visibility.Collapsed;
        public Visibility DebugVisibility
        {
            get { return debugVisibility; }
            set
            {
                debugVisibility = value;
                RaisePropertyChanged("DebugVisibility");
            }
        }

        #endregion

        #region initialize

        /// <summary>
        /// AddOutChannel cycles through these names by channel index.
        /// </summary>
        private List<string> defaultCaptions = new List<string>() { "Background", "Nucleus", "Cytoplasm", "Neurite"};

        /// <summary>
        /// isFolderGate is accepted but not passed on. A null gateTypeList offers all three gate
        /// structures.
        /// </summary>
        public TrainWindowViewModel(DeepLearningTrainParameter param, bool isGate, bool isDetection, bool isSegmentation, bool isFolderGate, List<DeepLearningStructureType> gateTypeList = null, bool isEasyToolMode = false, bool isDebug = false)
        {
            this.param = param;
            Intialize(isGate, isDetection, isSegmentation, gateTypeList, isEasyToolMode, isDebug);
        }

        /// <summary>
        /// Mode blocks run in a fixed order (segmentation, detection, gate), so the triggers and
        /// crop ratios left in the parameter come from the last enabled mode. At least one mode
        /// must add a structure, otherwise First throws on the empty menu list.
        /// </summary>
        private void Intialize(bool isGate, bool isDetection, bool isSegmentation, List<DeepLearningStructureType> typeList, bool isEasyToolMode, bool isDebug)
        {
            if (isGate)
            {
                GateVisibility = Visibility.Visible;
            }
            if (isEasyToolMode)
            {
                EasyToolVisibility = Visibility.Visible;
                StructureToolVisibility = Visibility.Visible;
            }
            if (isDebug)
            {
                DebugVisibility = Visibility.Visible;
                StructureToolVisibility = Visibility.Visible;
            }
            structureMenuList = new List<StructureMenu>();
            if (isSegmentation)
            {
                // StopTrigger is set before SaveTrigger, so the save value is not clamped to the
                // stop value the parameter came with. When several modes are enabled, the last
                // block's values win.
                StopTrigger = 20000;
                SaveTrigger = 500;
                structureMenuList.Add(new StructureMenu() { Caption = structureDic[DeepLearningStructureType.Segmentation], StructureType = DeepLearningStructureType.Segmentation });
            }
            if (isDetection)
            {
                StopTrigger = 30000;
                SaveTrigger = 500;
                MinRatio = 0.8M;
                MaxRatio = 1.2M;
                structureMenuList.Add(new StructureMenu() { Caption = structureDic[DeepLearningStructureType.Detection], StructureType = DeepLearningStructureType.Detection });
            }
            // SaveTrigger is set first here, so 200 is capped by whatever StopTrigger holds at
            // that moment before StopTrigger becomes 3000; MinRatio is likewise clamped to the
            // current maximum before MaxRatio is set.
            if (isGate)
            {
                StructureToolVisibility = Visibility.Visible;
                SaveTrigger = 200;
                StopTrigger = 3000;
                MinRatio = 0.8M;
                MaxRatio = 1.0M;

                if (typeList == null || typeList.Contains(DeepLearningStructureType.GateSingleLayer))
                {
                    structureMenuList.Add(new StructureMenu() { Caption = structureDic[DeepLearningStructureType.GateSingleLayer], StructureType = DeepLearningStructureType.GateSingleLayer });
                }
                if (typeList == null || typeList.Contains(DeepLearningStructureType.GateVGG))
                {
                    structureMenuList.Add(new StructureMenu() { Caption = structureDic[DeepLearningStructureType.GateVGG], StructureType = DeepLearningStructureType.GateVGG });
                }
                if (typeList == null || typeList.Contains(DeepLearningStructureType.GateVGGWide))
                {
                    structureMenuList.Add(new StructureMenu() { Caption = structureDic[DeepLearningStructureType.GateVGGWide], StructureType = DeepLearningStructureType.GateVGGWide });
                }
            }

            // Runs after the mode blocks, so the default minimum crop ratio for the first
            // structure replaces the MinRatio assigned above.
            SelectedStructureMenu = structureMenuList.First();

            // Four default channels named Background, Nucleus, Cytoplasm and Neurite. They are
            // added before the CollectionChanged handler is attached at the end of this method.
            AddOutChannel();
            AddOutChannel();
            AddOutChannel();
            AddOutChannel();
            foreach (KeyValuePair<DeepLearningOptimizerType, string> kvp in optimizerDic)
            {
                optimizerMenuList.Add(new OptimizerMenu() { Caption = kvp.Value, OptimizerType = kvp.Key });
            }
            SelectedOptimizerMenu = optimizerMenuList.First();

            // Attached last so later adds and removes refresh the channel-count error display.
            OutChannelInformations.CollectionChanged += OutChannelInformations_CollectionChanged;
        }

        /// <summary>
        /// The caption index wraps around the defaults: the fifth channel (count 4) gets index 4 %
        /// 4 = 0, so it is named Background again. The caption is set before the handler is
        /// attached, so adding a channel does not run CheckCaption.
        /// </summary>
        private void AddOutChannel()
        {
            var index = OutChannelInformations.Count % defaultCaptions.Count;
            var caption = defaultCaptions[index];

            var addedInfo = new OutChannelInfoViewModel() { Caption = caption };
            addedInfo.CaptionChanged += CheckCaption;
            OutChannelInformations.Add(addedInfo);
        }

        /// <summary>
        /// Rechecks every channel rather than only the one that changed, flagging a caption as an
        /// error when FileUtil.CheckInvalidCharInFileName returns false.
        /// </summary>
        private void CheckCaption()
        {
            foreach (var outChannelInfo in OutChannelInformations)
            {
                outChannelInfo.IsCaptionError = !FileUtil.CheckInvalidCharInFileName(outChannelInfo.Caption);
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// Writes a header only in easy-tool mode; outside it the parameter's header is left
        /// untouched. Only the output-channel stream can be non-null here; the other four are
        /// always passed as null.
        /// </summary>
        private void MakeCaptionStream()
        {
            // easy tool mode
            if (EasyToolVisibility == Visibility.Visible)
            {
                byte[] classificationClassStream = null;
                byte[] outChannelStream = null;

                byte[] classStream = null;
                byte[] weightClassStream = null;
                byte[] weightStream = null;

                if (UseOutChannelInformation && OutChannelInformations.Count > 0)
                {
                    outChannelStream = MakeCaptionStreamForOutputChannel();
                }
                param.SetBinaryHeader(classificationClassStream, outChannelStream, classStream, weightClassStream, weightStream);
            }
        }

        /// <summary>
        /// Layout: a 4-byte count, then for each caption a 4-byte UTF-8 byte length followed by the
        /// raw bytes. BitConverter uses the machine's byte order. For example, captions Background
        /// and Nucleus give 4 + (4 + 10) + (4 + 7) = 29 bytes.
        /// </summary>
        private byte[] MakeCaptionStreamForOutputChannel()
        {
            var ms = new MemoryStream();
            BinaryWriter b = new BinaryWriter(ms);
            // caption count
            b.Write(BitConverter.GetBytes(OutChannelInformations.Count));

            // each caption
            foreach( var outChInfo in OutChannelInformations)
            {
                var bytes = Encoding.UTF8.GetBytes(outChInfo.Caption);
                b.Write(BitConverter.GetBytes(bytes.Length));
                b.Write(bytes);
            }
            // Closing the writer also closes the MemoryStream, but ToArray still returns the
            // written bytes from a closed MemoryStream.
            b.Close();
            var buf = ms.ToArray();
            ms.Close();
            return buf;
        }

        /// <summary>
        /// Passes when channel information is off, or when ClassNumber equals the number of
        /// channels; e.g. ClassNumber 3 with the four default channels fails.
        /// </summary>
        private bool CheackOutputChannelCount()
        {
            if (!UseOutChannelInformation)
            {
                return true;
            }
            return ClassNumber == OutChannelInformations.Count();
        }

        private void OutChannelInformations_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("ErrorOutputChannelVisibility");
        }

        /// <summary>
        /// Returns true when there is an error. An empty suffix is accepted. Otherwise it fails on
        /// an invalid file-name character or on more than MaxSuffixByteCount UTF-8 bytes; e.g. nine
        /// three-byte characters make 27 bytes, over the default 24.
        /// </summary>
        private bool CheackFileSuffix(string str)
        {
            if (str == "")
            {
                return false;
            }

            var isErr = !FileUtil.CheckInvalidCharInFileName(str);
            var byteCount = Encoding.UTF8.GetByteCount(str);
            
            return isErr || byteCount > maxSuffixByteCount;
        }
        #endregion

        #region command

        private RelayCommand<Window> starCommand;
        public ICommand StarCommand
        {
            get
            {
                if (null == starCommand)
                {
                    // The execute action builds the caption header, then falls back to the result
                    // folder for logs when no log folder was chosen, before returning a true
                    // dialog result.
                    starCommand = new RelayCommand<Window>(
                        window =>
                        {
                            MakeCaptionStream();
                            if (Log_folder == null)
                            {
                                Log_folder = Result_folder;
                            }

                            window.DialogResult = true; // Activate Execution
                            window.Close(); // and close Dialog window.
                        }, // if something error would happen, supress hit of star button
                        window =>
                        {
                            // The dataset may be a folder or a single file; File.Exists returns
                            // false for a null pretrain path, so a structure with no pretrained
                            // model keeps the button disabled.
                            return (Directory.Exists(Dataset_folder) || File.Exists(Dataset_folder))
                                && File.Exists(Pretrain_data_path)
                                && CheackOutputChannelCount()
                                && !IsFileSuffixError;
                        });
                }
                return starCommand;
            }
        }

        private RelayCommand addOutChannelCommand;
        public ICommand AddOutChannelCommand
        {
            get
            {
                if (null == addOutChannelCommand)
                {
                    // The enable check stops adding once ten channels exist, so the list never
                    // grows past ten through this command.
                    addOutChannelCommand = new RelayCommand(() =>
                    {
                        AddOutChannel();
                    }, () => OutChannelInformations.Count < 10);
                }
                return addOutChannelCommand;
            }
        }


        private RelayCommand removeOutChannelCommand;
        public ICommand RemoveOutChannelCommand
        {
            get
            {
                if (null == removeOutChannelCommand)
                {
                    removeOutChannelCommand = new RelayCommand(() =>
                    {
                        // The handler is detached before removal, so the removed item no longer
                        // triggers CheckCaption. Removing the item also raises CollectionChanged,
                        // which refreshes the channel-count error.
                        SelectedOutChannelInformation.CaptionChanged -= CheckCaption;
                        OutChannelInformations.Remove(SelectedOutChannelInformation);
                        CheckCaption(); // force refresh the state of caption error
                    }, () => SelectedOutChannelInformation != null);
                }
                return removeOutChannelCommand;
            }
        }

        #endregion
        /// <summary>
        /// One output channel row. Setting Caption raises CaptionChanged, which the parent uses to
        /// recheck all captions.
        /// </summary>
        public class OutChannelInfoViewModel : ViewModelBase
        {
            private string caption;
            public string Caption
            {
                get { return caption; }
                set
                {
                    caption = value;
                    RaisePropertyChanged("Caption");
                    CaptionChanged();
                }
            }

            private bool isCaptionError;
            public bool IsCaptionError
            {
                get { return isCaptionError; }
                set
                {
                    isCaptionError = value;
                    RaisePropertyChanged("IsCaptionError");
                }
            }
            /// <summary>
            /// Starts with an empty handler, so the Caption setter can invoke it even when nothing
            /// else has subscribed.
            /// </summary>
            public event Action CaptionChanged = ()=> { };
        }

        /// <summary>
        /// Menu item pairing a display caption with an optimizer type; built from optimizerDic in
        /// Intialize.
        /// </summary>
        public class OptimizerMenu
        {
            private string caption;
            public string Caption
            {
                get { return caption; }
                set { caption = value; }
            }

            private DeepLearningOptimizerType optimizerType;
            public DeepLearningOptimizerType OptimizerType
            {
                get { return optimizerType; }
                set { optimizerType = value; }
            }
        }

        /// <summary>
        /// Menu item pairing a display caption with a structure type; built from structureDic in
        /// Intialize.
        /// </summary>
        public class StructureMenu
        {
            private string caption;
            public string Caption
            {
                get { return caption; }
                set { caption = value; }
            }

            private DeepLearningStructureType structureType;
            public DeepLearningStructureType StructureType
            {
                get { return structureType; }
                set { structureType = value; }
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in AddOutChannel and at the end of Intialize. Channels
        /// removed by the remove command were already detached there.
        /// </summary>
        public void Dispose()
        {
            foreach(var o in OutChannelInformations)
            {
                o.CaptionChanged -= CheckCaption;
            }
            OutChannelInformations.CollectionChanged -= OutChannelInformations_CollectionChanged;
        }
    }
}
