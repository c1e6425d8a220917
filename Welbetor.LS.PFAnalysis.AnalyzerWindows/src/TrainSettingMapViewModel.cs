/*
 * Offers a "map" action that either reopens a saved deep-learning training setting or builds a new
 * one for the current measurement. Map scans each subfolder of the PFTrain folder for a
 * TrainSetting.xml and sorts the usable ones into a same-analysis list and an other list. It shows
 * them in a selection dialog, then loads the chosen setting, hands it back through ReOpenObj and
 * closes, or opens a channel dialog to create a fresh setting and reset the class list. The host
 * supplies its behaviour as delegates through Initialize, and ChannelImagePresentationParams is
 * set separately through its property; both are needed before MapCommand runs.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFAnalysis.Model.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class TrainSettingMapViewModel : ViewModelBase
    {
        private DeepLearningTrainModeType deepLearningTrainMode;

        private IEditMLCommonDeepClassViewModel editMLClassViewModel;

        private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams;

        private string targetNode;

        private bool useAnalysisData;

        /// <summary>
        /// Stays (false, null, null) until the user picks a same-analysis entry; Map then stores
        /// (true, chosen setting, its folder's full path) here and calls WindowClose instead of
        /// loading the setting itself.
        /// </summary>
        private Tuple<bool, TrainSetting, string> reOpenObj = new Tuple<bool, TrainSetting, string>(false, null, null);

        private RelayCommand mapCommand;

        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        public DeepLearningTrainModeType DeepLearningTrainMode
        {
            get
            {
                return deepLearningTrainMode;
            }

            set
            {
                deepLearningTrainMode = value;
            }
        }

        public IEditMLCommonDeepClassViewModel EditClassVM
        {
            get
            {
                return editMLClassViewModel;
            }

            set
            {
                editMLClassViewModel = value;
            }
        }

        public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get
            {
                return channelImagePresentationParams;
            }
            set
            {
                channelImagePresentationParams = value;
            }
        }

        public string TargetNode
        {
            get
            {
                return targetNode;
            }

            set
            {
                targetNode = value;
            }
        }

        public bool HasAnalysisData
        {
            get
            {
                return useAnalysisData;
            }

            set
            {
                useAnalysisData = value;
            }
        }

        public Tuple<bool, TrainSetting, string> ReOpenObj
        {
            get
            {
                return reOpenObj;
            }
        }

        /// <summary>
        /// The defaults do nothing, and GetLockChannelCount returns null, so these delegates can be
        /// called before Initialize without throwing; Initialize replaces all of them, including
        /// with null if null is passed.
        /// </summary>
        public Action<TrainSetting, string, string> InitializeTrainSettingProvider = (setting, pastDataPath, folderSufix) => { };
        public Action UpdateCaptionAndSaveTrainSetting = () => { };
        public Action SetParameterNull = () => { };
        public Func<int?> GetLockChannelCount = () => { return null; };
        public Action ReadObjectSizeFromAnnotationFileAndSetObjectSize = () => { };
        public Action SetBoundaryObjectSize = () => { };
        public Action WindowClose = () => { };

        /// <summary>
        /// Copies each argument into its field or delegate; ChannelImagePresentationParams is not
        /// set here and must be assigned through its property before a new map is created.
        /// </summary>
        public void Initialize(DeepLearningTrainModeType trainModeType,
            IEditMLCommonDeepClassViewModel editMLClassViewModel,
            Action<TrainSetting, string, string> InitializeTrainSettingProvider,
            bool hasAnalysisData, string targetNode, Action SetParameterNull,
            Func<int?> GetLockChannelCount, Action UpdateCaptionAndSaveTrainSetting,
            Action ReadObjectSizeFromAnnotationFileAndSetObjectSize, Action SetBoundaryObjectSize,
            Action WindowClose)
        {
            this.deepLearningTrainMode = trainModeType;
            this.editMLClassViewModel = editMLClassViewModel;
            this.InitializeTrainSettingProvider = InitializeTrainSettingProvider;
            this.HasAnalysisData = hasAnalysisData;
            this.targetNode = targetNode;
            this.SetParameterNull = SetParameterNull;
            this.GetLockChannelCount = GetLockChannelCount;
            this.UpdateCaptionAndSaveTrainSetting = UpdateCaptionAndSaveTrainSetting;
            this.ReadObjectSizeFromAnnotationFileAndSetObjectSize = ReadObjectSizeFromAnnotationFileAndSetObjectSize;
            this.SetBoundaryObjectSize = SetBoundaryObjectSize;
            this.WindowClose = WindowClose;


        }

        private void Map()
        {
            // Stops with a message when loaded analysis data exists but its folder path does not
            // contain the last opened measurement path, so the analysis does not belong to that
            // measurement; nothing is saved in that case.
            if (
                WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData
                && !WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder.Contains(WindowItemProvider.LastOpenMeasurementInfo.MeasurementPath)
                )
            {
                System.Windows.MessageBox.Show("It couldn't open the Load Train Data Window after Pre-Analysis. Please Analyze or Open measurement data.");
                return;
            }

            // Runs before any dialog opens, so the current setting is saved even if the user then
            // cancels.
            UpdateCaptionAndSaveTrainSetting();

            // An empty string makes CheckMapPastData treat the current state as having no analysis
            // folder.
            string analysisFolderPath = HasAnalysisData
                ? WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder
                : "";
            List<List<Tuple<string, string, TrainSetting>>> pastDataList = CheckMapPastData(analysisFolderPath);
            // canReOpen is true unless Initialize was given a null WindowClose.
            var mapWindowResult = ShowMapListWindow(pastDataList, GetTargetWindow(this), WindowClose != null);
            // Item1 is null for cancel or closing the window, true when a past entry was chosen,
            // and false when New was pressed.
            if (!mapWindowResult.Item1.HasValue)
            {
                //キャンセルまたはx押し
                return;
            }

            if (mapWindowResult.Item1.HasValue && mapWindowResult.Item1.Value)
            {
                // Item4 is true only when the pick came from the same-analysis list; other picks
                // are loaded in place here.
                if (!mapWindowResult.Item4.Value)
                {
                    //previous mapを開く
                    LoadPastData(mapWindowResult.Item2, mapWindowResult.Item3);
                    return;
                }
                else
                {
                    //（analysisFolder 一致した子）previous mapを開く
                    reOpenObj = new Tuple<bool, TrainSetting, string>(true, mapWindowResult.Item2, mapWindowResult.Item3);
                    WindowClose();
                    return;
                }
            }
            //新規

            //mapの新規repositoryを開く
            var windowResult = ShowTrainChannelWindow(
                 deepLearningTrainMode.ToString(), GetTargetWindow(this),
                 channelImagePresentationParams, targetNode);
            if (windowResult.Item1)
            {
                //mapの新規repositoryを開く
                InitializeTrainSettingProvider(windowResult.Item2, null, windowResult.Item3);
                if (windowResult.Item2.HasWeightmap)
                {
                    SetBoundaryObjectSize();
                }

                // A new map starts with a fixed class count: 1 for Gate, 4 for Segmentation, and 2
                // for every other mode.
                this.EditClassVM.RemoveAllClass();
                if (deepLearningTrainMode == DeepLearningTrainModeType.Gate)
                {
                    this.EditClassVM.AddClass();
                }
                else if (deepLearningTrainMode == DeepLearningTrainModeType.Segmentation)
                {
                    this.EditClassVM.AddClass(); //ROIClass
                    this.EditClassVM.AddClass(); //Annotation(Area)
                    this.EditClassVM.AddClass(); //Line
                    this.EditClassVM.AddClass(); //Dot
                }
                else
                {
                    this.EditClassVM.AddClass();
                    this.EditClassVM.AddClass();
                }
            }
        }

        /// <summary>
        /// Returns a two-item list: [0] holds settings that match the current state and [1] holds
        /// the rest. Each tuple is (folder name, folder full path, loaded setting). Settings
        /// already exported or made for another train mode are skipped. A setting counts as from a
        /// changed measurement when its BlockID differs, its FTarget or ZTarget differs from the
        /// edit protocol, or, in SegmentationCell mode, its clip tree name differs from TargetNode.
        /// </summary>
        private List<List<Tuple<string, string, TrainSetting>>> CheckMapPastData(string currentAnalysisFoloder)
        {
            var mapSameAnalysisFoldersList = new List<Tuple<string, string, TrainSetting>>();
            var mapOtherAnalysisFoldersList = new List<Tuple<string, string, TrainSetting>>();

            string trainFolderPath = WindowItemProvider.ViewMeasurement.Folders.PFTrain;
            string analysisFolderPath = WindowItemProvider.ViewMeasurement.Folders.PFAnalysis;

            //検出条件 
            //最終作成スキーマとBlockID一致
            //スキーマ存在中に解析アイテムを変更した場合はBlockIDが不一致
            //TrainChList中のFTarget,ZTargetが一致
            DirectoryInfo diFiles = new DirectoryInfo(trainFolderPath);
            // Only direct subfolders are scanned; a subfolder without a TrainSetting.xml is
            // ignored.
            DirectoryInfo[] files = diFiles.GetDirectories();

            for (int i = 0; i < files.Count(); i++)
            {
                DirectoryInfo dir = files[i];
                string path = System.IO.Path.Combine(dir.FullName, "TrainSetting.xml");
                if (System.IO.File.Exists(path))
                {
                    var setting = Welbetor.LS.PFAnalysis.Model.TrainSetting.Load(path);
                    if (setting.IsExported)
                    {
                        continue;
                    }
                    if (setting.DeepLearningTrainMode != this.deepLearningTrainMode)
                    {
                        continue;
                    }

                    bool changedMeasureiment = false;
                    if (setting.BlockID != WindowItemProvider.ViewMeasurement.MeasurementBlock.ID)
                    {
                        changedMeasureiment = true;
                    }

                    if (
                        setting.TrainChannelList.FTarget != WindowItemProvider.EditProtocol.Source.ChannelSetting.FTarget
                        || setting.TrainChannelList.ZTarget != WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget)
                    {
                        changedMeasureiment = true;
                    }
                    if (deepLearningTrainMode == DeepLearningTrainModeType.SegmentationCell && setting.TrainClipSetting.TreeName != this.TargetNode)
                    {
                        changedMeasureiment = true;
                    }

                    // Turns the full current analysis path into the relative form stored in
                    // settings, e.g. "X\PFAnalysis\A1" becomes "A1"; on later loop passes the
                    // prefix is already gone.
                    if (currentAnalysisFoloder == null)
                    {
                        currentAnalysisFoloder = "";
                    }
                    else
                    {
                        currentAnalysisFoloder = currentAnalysisFoloder.Replace(analysisFolderPath + "\\", "");
                    }

                    //path,fullname,設定ファイル
                    var item = new Tuple<string, string, TrainSetting>(dir.Name, dir.FullName, setting);

                    // A setting with an analysis folder is listed only if that folder still exists
                    // under PFAnalysis; it goes to the same list only when the measurement is
                    // unchanged and the relative folder names are equal, and otherwise to the
                    // other list.
                    if (setting.AnalysisFolder != "")
                    {
                        string fullName = System.IO.Path.Combine(analysisFolderPath, setting.AnalysisFolder);
                        if (System.IO.Directory.Exists(fullName))
                        {
                            if (!changedMeasureiment && setting.AnalysisFolder == currentAnalysisFoloder)
                            {
                                //same  analysis
                                mapSameAnalysisFoldersList.Add(item);
                            }
                            else
                            {
                                mapOtherAnalysisFoldersList.Add(item);
                            }
                        }
                    }
                    else if (setting.AnalysisFolder == "" && currentAnalysisFoloder == "")
                    {
                        if (!changedMeasureiment && CheckTrainChannels(setting))
                        {
                            //same  analysis
                            mapSameAnalysisFoldersList.Add(item);
                        }
                        else
                        {
                            mapOtherAnalysisFoldersList.Add(item);
                        }
                    }
                }
            }

            return new List<List<Tuple<string, string, TrainSetting>>>() { mapSameAnalysisFoldersList, mapOtherAnalysisFoldersList };
        }

        /// <summary>
        /// Builds keys of the form "channel number,train channel text" from the current
        /// measurement's protocol and block. Returns false as soon as a saved train channel has no
        /// matching key, or when its element text differs from the protocol channel at the key's
        /// position in that generated list. Extra current channels do not matter, and an empty
        /// saved channel list returns true.
        /// </summary>
        public bool CheckTrainChannels(TrainSetting setting)
        {
            List<string> trainCh = new List<string>();
            MeasurementDataProvider viewMeasurement = WindowItemProvider.ViewMeasurement;
            MeasurementBlock mb = viewMeasurement.MeasurementBlock;
            AnalysisProtocol protocol = viewMeasurement.Protocol.Source;
            foreach (TrainChannel item in TrainSettingViewModel.MakeTrainChannelsFromViewMeasurement(protocol.ChannelSetting, mb.ChannelList))
            {
                trainCh.Add(item.Channel.Number + "," + item);
            }

            foreach (TrainChannel item in setting.TrainChannelList)
            {
                var chItem = item.Channel.Number + "," + item;
                if (!trainCh.Contains(chItem))
                {
                    return false;
                }
                // Contains and IndexOf both take the first match, so duplicate keys always resolve
                // to the first position.
                var idx = trainCh.IndexOf(chItem);
                if (item.Channel.GetElement().ToString() != protocol.ChannelSetting[idx].GetElement().ToString())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Initializes the provider with the setting and its folder path (no suffix), reads object
        /// sizes from annotation data, then rebuilds the classes with one class per saved label
        /// before copying captions, weights and colours. It assumes GetMLClassList returns exactly
        /// the classes just added, since it indexes TrainLabelList by their position.
        /// </summary>
        public void LoadPastData(TrainSetting setting, string path)
        {
            InitializeTrainSettingProvider(setting, path, null);
            ReadObjectSizeFromAnnotationFileAndSetObjectSize();

            this.EditClassVM.RemoveAllClass();
            for (int i = 0; i < setting.TrainLabelList.Count; i++)
            {
                this.EditClassVM.AddClass();
            }
            var ClassList = this.EditClassVM.GetMLClassList();
            for (int i = 0; i < ClassList.Count; i++)
            {
                ClassList[i].Caption = setting.TrainLabelList[i].Caption;

                var filterDeepClass = ClassList[i] as MLFilterDeepSegClassViewModel;
                // A filter segmentation class takes the saved weight only when the setting has no
                // weight map and a weight was stored; every other filter class is reset to 1. For
                // example, a stored weight of 3 with HasWeightmap true still gives 1.
                if (filterDeepClass != null && !setting.HasWeightmap && setting.TrainLabelList[i].LabelWeight.HasValue)
                {
                    filterDeepClass.LabelWeight = setting.TrainLabelList[i].LabelWeight.Value;
                }
                else
                {
                    if (filterDeepClass != null)
                    {
                        filterDeepClass.LabelWeight = 1;
                    }
                }

                var gateDeepClass = ClassList[i] as MLGateDeepImageClassViewModel;
                if (gateDeepClass != null && setting.TrainLabelList[i].Color.HasValue)
                {
                    gateDeepClass.Color = setting.TrainLabelList[i].Color.Value;
                }
            }
            // Called only after every class has its caption, weight and colour.
            EditClassVM.CreateSampleViewFromMap();

            // A setting saved without a pixel size gets one computed from the current block and
            // edit protocol channels; this is set on the same object already passed to
            // InitializeTrainSettingProvider.
            if (!setting.PixelSizePerMicro.HasValue)
            {
                var channelSettings = WindowItemProvider.EditProtocol.Source.ChannelSetting;
                var MeasurementBlock = WindowItemProvider.ViewMeasurement.MeasurementBlock;
                setting.PixelSizePerMicro = MeasurementDataProvider.GetPixelSize(MeasurementBlock, channelSettings);
            }

        }

        /// <summary>
        /// Returns (true, setting, folder full path, isSame) on OK, (false, null, null, null) when
        /// New was pressed, and all nulls otherwise. The first list fills the dialog's first slot
        /// and the second list its second.
        /// </summary>
        private Tuple<bool?, TrainSetting, string, bool?> ShowMapListWindow(List<List<Tuple<string, string, TrainSetting>>> analysisFoldersList, System.Windows.Window parentWindow, bool canReOpen)
        {
            bool isSegImage = deepLearningTrainMode == DeepLearningTrainModeType.Segmentation;
            var win = new SelectMapListWindow(isSegImage);

            var vm = new SelectMapListWindowViewModel();
            vm.Initialize(analysisFoldersList[0], analysisFoldersList[1], canReOpen);
            win.DataContext = vm;
            win.Owner = parentWindow;
            bool? result = win.ShowDialog();
            if (result.HasValue && result.Value)
            {

                // When SelectedAnalysis is null, the entry is taken from SelectedAnalysis2 and
                // flagged as same-analysis.
                bool isSameAnalysis = vm.SelectedAnalysis == null;
                var analysysItem = !isSameAnalysis ? vm.SelectedAnalysis : vm.SelectedAnalysis2;
                return new Tuple<bool?, TrainSetting, string, bool?>(true, analysysItem.TrainSetting, analysysItem.FolderFullName, isSameAnalysis);
            }

            if (vm.IsPressedNewButton)
            {
                return new Tuple<bool?, TrainSetting, string, bool?>(false, null, null, null);
            }
            else
            {
                return new Tuple<bool?, TrainSetting, string, bool?>(null, null, null, null);
            }
        }

        private Tuple<bool, TrainSetting, string> ShowTrainChannelWindow(string prefix, System.Windows.Window parentWindow, List<ChannelImagePresentationParamViewModel> channelImagePresentationParams, string targetNode)
        {
            MeasurementDataProvider viewMeasurement = WindowItemProvider.ViewMeasurement;
            AnalysisProtocol protocol = viewMeasurement.Protocol.Source;
            MeasurementBlock mb = viewMeasurement.MeasurementBlock;
            // The lock count comes from the host delegate and is null under the default.
            int? LockChnlCount = GetLockChannelCount();
            string currentAnalysisFolderName = "No_Analysis";
            if (viewMeasurement.AnalysisData.AnalysisFolder != null)
            {
                currentAnalysisFolderName = viewMeasurement.AnalysisData.AnalysisFolder.Replace(WindowItemProvider.ViewMeasurement.Folders.PFAnalysis, "");
                currentAnalysisFolderName = currentAnalysisFolderName.Substring(16);
            }
            SelectTrainChanelWindowViewModel cw_vm = new SelectTrainChanelWindowViewModel();
            cw_vm.Initialize(protocol.ChannelSetting, mb, LockChnlCount, currentAnalysisFolderName, DeepLearningTrainMode);
            SelectTrainChannelWindow win = new SelectTrainChannelWindow();
            // The weight-map checkbox shows only in Segmentation mode, the only mode that copies
            // HasWeightmap into the new setting.
            if (deepLearningTrainMode != DeepLearningTrainModeType.Segmentation)
            {
                win.chb_weightmap.Visibility = Visibility.Collapsed;
            }
            win.DataContext = cw_vm;
            win.Owner = parentWindow;
            bool? cw_result = win.ShowDialog();
            // The dialog view model is closed whether the user confirmed or cancelled.
            cw_vm.Close();

            if (cw_result.HasValue && cw_result.Value)
            {
                Tuple<bool, TrainSetting, string> value;
                // 学習設定をNewする。
                TrainSetting setting = TrainSetting.GenDefault();
                // Stored relative to the PFAnalysis folder, the same form that CheckMapPastData
                // compares against.
                setting.AnalysisFolder =
                HasAnalysisData
                ? WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder.Replace(WindowItemProvider.ViewMeasurement.Folders.PFAnalysis + "\\", "")
                : "";

                setting.DeepLearningTrainMode = deepLearningTrainMode;

                // BlockID, FTarget and ZTarget are recorded so that CheckMapPastData can later
                // tell whether the measurement changed.
                setting.BlockID = WindowItemProvider.ViewMeasurement.MeasurementBlock.ID;
                setting.PixelSizePerMicro = MeasurementDataProvider.GetPixelSize(mb, protocol.ChannelSetting);
                if (setting.DeepLearningTrainMode == DeepLearningTrainModeType.Segmentation)
                {
                    setting.HasWeightmap = cw_vm.HasWeightmap;
                }

                setting.TrainChannelList.FTarget = WindowItemProvider.EditProtocol.Source.ChannelSetting.FTarget;
                setting.TrainChannelList.ZTarget = WindowItemProvider.EditProtocol.Source.ChannelSetting.ZTarget;

                for (int i = 0; i < cw_vm.ChList.Count; i++)
                {
                    TrainChanelItemViewModel chItemVM = cw_vm.ChList[i];
                    // Each channel's image visibility follows its selection. Single throws unless
                    // exactly one presentation parameter has that channel number, so
                    // ChannelImagePresentationParams must list each channel once.
                    channelImagePresentationParams.Where(item => item.ChannelNumber == chItemVM.Number).Single().IsVisible = chItemVM.IsSelected;
                    if (chItemVM.IsSelected)
                    {
                        TrainChannel ch = new TrainChannel(chItemVM.Source.Clone() as Channel, chItemVM.BaseCh);
                        setting.TrainChannelList.Add(ch);
                    }
                }
                setting.TrainClipSetting.TreeName = targetNode;



                // The user-defined directory name becomes the folder suffix that Map passes to
                // InitializeTrainSettingProvider.
                value = new Tuple<bool, TrainSetting, string>(item1: true, item2: setting, item3: cw_vm.UserDefineDirectoryName);
                return value;

            }


            return new Tuple<bool, TrainSetting, string>(item1: false, item2: null, item3: null);
        }

        /// <summary>
        /// Created on first access and reused; it can always execute, so every check happens inside
        /// Map.
        /// </summary>
        public ICommand MapCommand
        {
            get
            {
                if (this.mapCommand == null)
                {
                    this.mapCommand = new RelayCommand(() =>
                    {
                        this.Map();
                    }, () =>
                    {
                        return true;
                    });
                }
                return this.mapCommand;
            }
        }
    }
}
