/*
 * Backs an output-settings view. It loads a protocol's output, statistics and exclusion settings
 * into bindable properties, builds the list of CSV files the user can check or uncheck, and writes
 * the edited state back into an OutputFeatureSettingList. Initialize must run first. It raises
 * suspendUpdateCSVFile so that setters which would rebuild the file list do nothing until every
 * input is set, then builds the list once. Later changes to the time-point unit, the
 * analysis-folder flag, or whether any statistic function is selected rebuild the list, saving
 * unchecked files as exclusions first so those choices carry over.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.Application;
using Welbetor.LS.PFAnalysis.PFRegion;
using Welbetor.LS.PFAnalysis.PFUtility;
using Welbetor.LS.PFAnalysis.Protocols.Analysis;
using Welbetor.LS.PFAnalysis.Protocols.PostProcess;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Disposing it disposes the link object view models held in LinkObjectList.
    /// </summary>
    public class OutputSettingViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// true: suspend to update CSV file after setting.
        /// これはメソッド内、Setterで強制的にCSVファイル名リストを更新させない状態のため
        /// 初期化後、このフラグをfalseにして明示的に更新する必要がある
        /// </summary>
        private bool suspendUpdateCSVFile;
        /// <summary>
        /// Snapshot of the statistic items that were selected when GetTableFileList last built the
        /// file list. SelectGroupFuncItem_ChangeOutput compares the current selection count against
        /// it to decide whether a rebuild is needed.
        /// </summary>
        private List<SelectGroupFuncItem> groupList = new List<SelectGroupFuncItem>();

        /// <summary>
        /// Outputにおいて表示したり、選択したり可能なWell情報（解析時に決定される情報）である
        /// プロパティ
        /// すなわち出力設定Viewの”Well Selection tab”に表示される情報
        /// </summary>
        private MeasurementContainerViewModel containerViewModel = 
            new MeasurementContainerViewModel();

        /// <summary>
        /// Settings passed to Initialize. GetOutputSetting clones this object rather than editing
        /// it, so it stays as loaded.
        /// </summary>
        private OutputFeatureSettingList outputSource;
        private AnalysisProtocol analysisProtocol;

        /// <summary>
        /// 出力対象の画像の選択単位をGroup/Field/Wellのいずれかから選択するプロパティ
        /// Model
        /// </summary>
        private ObjectLinkSettingList linkSettingList;

        /// <summary>
        /// 選択画像の情報を格納するプロパティ
        /// Model
        /// </summary>
        private ObservableCollection<OutputFeatureLinkObjectViewModel> linkObjectList = 
            new ObservableCollection<OutputFeatureLinkObjectViewModel>();

        /// <summary>
        /// 集計関数とその出力有無を格納するプロパティ
        /// </summary>
        private ObservableCollection<SelectGroupFuncItem> groupFuncAndOutputList = 
            new ObservableCollection<SelectGroupFuncItem>();

        /// <summary>
        /// 出力するファイルの情報を格納するプロパティ
        /// View
        /// </summary>
        private ObservableCollection<OutputFileViewModel> outputFileViewModels = 
            new ObservableCollection<OutputFileViewModel>();

        /// <summary>
        /// Exclusion list consulted whenever the file list is rebuilt and refilled by
        /// ResetExcludeInfoList. SetOutputFeatureSetting replaces it with a newly built object.
        /// </summary>
        private OutputExcludeSetting outputExclude;

        private bool isShowMode;

        private WellRangeType wellRangeType;

        private TimePointType timePointType;

        private bool isIncludePlateName;

        private bool isAnalysisFolder;      // 解析フォルダに出力
        private bool isChangeOutputFolderName;
        private bool isOutputFolder;        // 指定フォルダに出力
        private string outputFolderPath;

        /// <summary>
        /// 選択されている画像の情報
        /// </summary>
        private OutputFeatureLinkObjectViewModel selectedLinkObject;

        /// <summary>
        /// Both events start with an empty handler, so raising them needs no null check even when
        /// nobody has subscribed.
        /// </summary>
        public event System.Action<OutputSettingViewModel> ChangeCheckItem = item => { };
        public event System.Action ChangeIsOK = () => { };

        /// <summary>
        /// Resolved from AppProvider.Current on every read. Its measurement supplies the experiment
        /// folder, time range and experiment-info checks used below.
        /// </summary>
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        /// <summary>
        /// One statistic function with its checkbox state. The parent subscribes to ChangeOutput to
        /// react when the checkbox flips.
        /// </summary>
        public class SelectGroupFuncItem : ViewModelBase
        {
            private GroupFunctionType func;
            private bool isOutput;

            public GroupFunctionType Func
            {
                get
                {
                    return func;
                }

                set
                {
                    func = value;
                    this.RaisePropertyChanged("Func");
                }
            }

            public bool IsOutput
            {
                get
                {
                    return isOutput;
                }

                // Raises ChangeOutput on every assignment, even when the value is unchanged. When
                // set in an object initializer before any handler is attached, only the empty
                // default handler runs.
                set
                {
                    isOutput = value;
                    this.RaisePropertyChanged("IsOutput");
                    this.ChangeOutput(this);
                }
            }

            public event System.Action<SelectGroupFuncItem> ChangeOutput = item => { };
        }


        /// <summary>
        /// 解析完了後の表示モードかどうか
        /// </summary>
        public bool IsShowMode
        {
            get
            {
                return isShowMode;
            }

            set
            {
                isShowMode = value;
                this.RaisePropertyChanged("IsShowMode");
            }
        }

        public OutputFeatureSettingList OutputSource
        {
            get
            {
                return outputSource;
            }

            set
            {
                outputSource = value;
                this.RaisePropertyChanged("OutputSource");
            }
        }

        public AnalysisProtocol AnalysisProtocol
        {
            get
            {
                return analysisProtocol;
            }

            set
            {
                analysisProtocol = value;
            }
        }


        public ObjectLinkSettingList LinkSettingList
        {
            get
            {
                return linkSettingList;
            }

            set
            {
                linkSettingList = value;
                this.RaisePropertyChanged("LinkSettingList");
            }
        }

        public ObservableCollection<OutputFeatureLinkObjectViewModel> LinkObjectList
        {
            get
            {
                return linkObjectList;
            }

            set
            {
                linkObjectList = value;
                this.RaisePropertyChanged("LinkObjectList");
            }
        }

        public OutputFeatureLinkObjectViewModel SelectedLinkObject
        {
            get
            {
                return selectedLinkObject;
            }

            set
            {
                selectedLinkObject = value;
                this.RaisePropertyChanged("SelectedLinkObject");
            }
        }

        public ObservableCollection<SelectGroupFuncItem> GroupFuncAndOutputList
        {
            get
            {
                return groupFuncAndOutputList;
            }

            set
            {
                groupFuncAndOutputList = value;
                this.RaisePropertyChanged("GroupFuncAndOutputList");
            }
        }


        /// <summary>
        /// 表示用のCSVファイル名と出力先のCSVファイル名、出力有無
        /// View
        /// </summary>
        public ObservableCollection<OutputFileViewModel> OutputFileViewModels
        {
            get
            {
                return outputFileViewModels;
            }

            set
            {
                outputFileViewModels = value;
                this.RaisePropertyChanged("OutputFileViewModels");
            }
        }

        public MeasurementContainerViewModel ContainerViewModel
        {
            get
            {
                return containerViewModel;
            }

            set
            {
                containerViewModel = value;
                this.RaisePropertyChanged("ContainerViewModel");
            }
        }

        public OutputExcludeSetting OutputExclude
        {
            get
            {
                return outputExclude;
            }

            set
            {
                outputExclude = value;
                this.RaisePropertyChanged("OutputExclude");
            }
        }

        public WellRangeType WellRangeType
        {
            get
            {
                return wellRangeType;
            }

            set
            {
                wellRangeType = value;
                this.RaisePropertyChanged("WellRangeType");
            }
        }

        public TimePointType TimePointType
        {
            get
            {
                return timePointType;
            }

            // Acts only on a real change. ResetExcludeInfoList runs before InitOutputList because
            // the rebuild clears outputFileViewModels; saving the unchecked names first lets the
            // rebuilt list keep them unchecked. While suspendUpdateCSVFile is set, both calls
            // return at once.
            set
            {
                if (timePointType != value)
                {
                    timePointType = value;
                    this.RaisePropertyChanged("TimePointType");
                    this.ResetExcludeInfoList();
                    this.InitOutputList();
                }
            }
        }

        public bool IsIncludePlateName
        {
            get
            {
                return isIncludePlateName;
            }

            set
            {
                isIncludePlateName = value;
                this.RaisePropertyChanged("IsIncludePlateName");
            }
        }

        public bool IsAnalysisFolder
        {
            get
            {
                return isAnalysisFolder;
            }

            // Unlike TimePointType there is no equality check, so every assignment raises
            // ChangeIsOK and rebuilds the file list. The folder flag feeds the output file names
            // built in GetTableFileList.
            set
            {
                isAnalysisFolder = value;
                this.RaisePropertyChanged("IsAnalysisFolder");
                this.ChangeIsOK();
                this.ResetExcludeInfoList();
                this.InitOutputList();
            }
        }

        public bool IsChangeOutputFolderName
        {
            get
            {
                return isChangeOutputFolderName;
            }

            set
            {
                isChangeOutputFolderName = value;
                this.RaisePropertyChanged("IsChangeOutputFolderName");
            }
        }

        /// <summary>
        /// The backing field holds the inverse: the setter stores !value and the getter returns
        /// !field, so reading gives back what was written. For example, setting true stores false
        /// and reads true.
        /// </summary>
        public bool IsOutputFolder
        {
            get
            {
                return !isOutputFolder;
            }

            set
            {
                isOutputFolder = !value;
                this.RaisePropertyChanged("IsOutputFolder");
            }
        }

        public string OutputFolderPath
        {
            get
            {
                return outputFolderPath;
            }

            set
            {
                outputFolderPath = value;
                this.RaisePropertyChanged("OutputFolderPath");
            }
        }

        /// <summary>
        /// Experimentの情報を取る関数を返す
        /// </summary>
        private Func<bool> GetHasExperimentInfoFunc
        {
            // Depends on IsShowMode, which is why Initialize sets that mode before anything builds
            // the file list. Show mode checks the analysis feature DB; edit mode asks the
            // measurement for experiment info.
            get
            {
                if (this.IsShowMode)
                {
                    return this.GetHasExperimentInfoFromReport;
                }
                else
                {
                    return this.GetHasExperimentInfoFromPostprocess;
                }
            }
        }

        /// <summary>
        /// 出力設定の情報を用いて初期化する
        /// 
        /// 引数は
        /// protocol                : 解析プロトコル
        /// linkSettingList         : 画像の選択単位の設定
        /// OutputFeatureSettingList: 集計単位、プレート名の有無、出力先の情報を含んでいるがSource扱い
        /// OutputStatisticsSetting : 求める統計値の情報だけ
        /// OutputExcludeSetting    : 除外するファイルの設定情報
        /// isShow                  : 解析完了後の表示モードなのかどうか
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="linkSettingList"></param>
        /// <param name="outputFeatureList"></param>
        /// <param name="outputStatistics"></param>
        /// <param name="outputExclude"></param>
        /// <param name="isShow"></param>
        public void Initialize(AnalysisProtocol protocol, ObjectLinkSettingList linkSettingList
            , OutputFeatureSettingList outputFeatureList
            , OutputStatisticsSetting outputStatistics, OutputExcludeSetting outputExclude, bool isShow)
        {
            // Blocks the rebuilds triggered by the TimePointType and IsAnalysisFolder setters
            // below. Without this they would build the file list from a half-set state, for
            // example before the statistic functions are loaded.
            this.suspendUpdateCSVFile = true;
            // Set before anything else because GetHasExperimentInfoFunc picks its source from this
            // flag.
            this.IsShowMode = isShow;
            this.analysisProtocol = protocol;
            this.LinkSettingList = linkSettingList;
            this.OutputSource = outputFeatureList;
            // ResetExcludeInfoList later clears and refills the list held by this object.
            this.OutputExclude = outputExclude;

            // _____パネルでの入力値に関するプロパティへのセットアップ_____

            // 集計情報の単位
            this.TimePointType = outputFeatureList.TimePoint;

            // プレート名の表示
            this.IsIncludePlateName = outputFeatureList.IsIncludePlateName;

            this.IsChangeOutputFolderName = outputFeatureList.IsChangeOutputFolderName;

            // 解析フォルダに出力するのかどうかというプロパティのセットアップ
            this.IsAnalysisFolder = outputFeatureList.IsAnalysisFolder;

            // Keeps the two folder options opposite each other; the analysis-folder flag set just
            // above decides both.
            this.IsOutputFolder = !this.IsAnalysisFolder;

            this.OutputFolderPath = outputFeatureList.OutputPath;

            // Raised once more after every folder setting, including the path, is in place.
            this.ChangeIsOK();

            // ______表示モードならウェルの中での解析範囲をセット。編集モードならブランク。_____
            if (isShow)
            {
                // Analysed wells as points with X = column and Y = row; a well at row 2, column 5
                // becomes (5, 2).
                List<PointInt> selectedList = new List<PointInt>();

                var wells = this.analysisProtocol.AnalysisRangeSetting.AnalysisWells;

                // Wellから解析対象のウェルを選択し、座標として格納
                foreach (AnalysisWell anlWell in wells)
                {
                    if (anlWell.IsAnalysis)
                    {
                        selectedList.Add(new PointInt { X = anlWell.Column, Y = anlWell.Row });
                    }
                }

                MeasurementDataProvider src = AppProvider.Current.WindowItem.ViewMeasurement;
                // Pairs the opened container with its measured wells for the two
                // ImageLocationControl calls below.
                var src2 = new Tuple<SampleContainer, List<MeasurementWell>>(src.Source.SampleContainer,
                                                                             src.MeasurementBlock.WellList);
                var dic = new Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem>();
                // Fills dic from the protocol's field setting and the measured wells. The next
                // call reads dic to fill tg, and tg becomes the well list the container view is
                // initialised with.
                ImageLocationControl.UpdateCanSelectFieldEachWell(this.analysisProtocol.AnalysisRangeSetting.AnalysisFields, src2, ref dic);
                var tg = new List<MeasurementWell>();
                ImageLocationControl.UpdateCanSelectWell(wells, src2, dic, ref tg);

                this.containerViewModel.Initialize(src.Source.SampleContainer, tg);
                // Marks the analysed wells only after the container has been initialised with tg.
                this.containerViewModel.SelectedWellList = selectedList;
            }

            // プロトコルから集計関数のリストを取得し、InitializeGroupFuncList呼び出し
            this.InitializeGroupFuncList(ProtocolProvider.WellStatisticsGroupFunctionList, outputStatistics);

            // Lifted only now, once every input is set, so the file list below is built from the
            // complete state.
            this.suspendUpdateCSVFile = false;
            this.InitOutputListInInitialize();
        }

        /// <summary>
        /// 引数は【
        /// List<GroupFunctionType> - プロトコルから取得した集計関数のリスト
        /// OutputStatisticsSetting - 出力対象の集計値（Mean, CV等）に関する情報
        /// 】
        /// 引数を受けて集計関数とその出力有無のリストを作成し、プロパティにセットする
        /// </summary>
        /// <param name="funcList"></param>
        /// <param name="outputStatistics"></param>
        private void InitializeGroupFuncList(List<GroupFunctionType> funcList, OutputStatisticsSetting outputStatistics)
        {
            // Detaches handlers from the previous items first so the old items can no longer
            // trigger rebuilds.
            this.ClearGroupFuncList();

            Dictionary<GroupFunctionType, bool> funcOutputDic = new Dictionary<GroupFunctionType, bool>();

            // 引数には集計情報が含まれているので、それをGroupFunctionTypeとその出力有無という情報として
            // Dictionaryに代入
            foreach (var outputInfo in outputStatistics.OutputStatisticsInfoList)
            {
                GroupFunctionType gType = outputInfo.GroupFunction;
                // Every function present in the saved statistics counts as selected. Repeated
                // entries for the same function are skipped by the ContainsKey check.
                bool isOutput = true;

                if (!funcOutputDic.ContainsKey(gType))
                {
                    funcOutputDic.Add(gType, isOutput);
                }
            }

            // プロトコルから取得した集計関数ごとに、UIで表示するためのSelectGroupFuncItemを作る
            foreach (var item in funcList)
            {
                // Functions from funcList that the saved statistics do not mention start
                // unchecked, and saved functions absent from funcList are dropped. IsOutput is
                // assigned in the initializer before the handler is attached on the next line, so
                // it does not reach SelectGroupFuncItem_ChangeOutput.
                SelectGroupFuncItem select = new SelectGroupFuncItem
                {
                    Func = item,
                    IsOutput = funcOutputDic.ContainsKey(item) ? funcOutputDic[item] : false
                };

                select.ChangeOutput += this.SelectGroupFuncItem_ChangeOutput;
                this.GroupFuncAndOutputList.Add(select);
            }
        }

        /// <summary>
        /// 集計関数リストのクリア
        /// </summary>
        private void ClearGroupFuncList()
        {
            foreach (var item in this.GroupFuncAndOutputList)
            {
                item.ChangeOutput -= this.SelectGroupFuncItem_ChangeOutput;
            }

            this.GroupFuncAndOutputList.Clear();
        }


        /// <summary>
        /// 出力対象の集計関数の有無が変わった場合に、除外情報と出力ファイルリストを作り直す
        /// </summary>
        /// <param name="obj"></param>
        private void SelectGroupFuncItem_ChangeOutput(SelectGroupFuncItem obj)
        {
            // 出力対象の集計関数のみ抜き出す
            List<SelectGroupFuncItem> tgList = this.GroupFuncAndOutputList.Where(item => item.IsOutput).ToList();

            // Rebuilds only when the selection crosses between none and some, compared with
            // groupList from the last build. Example: with Mean and CV selected at the last build,
            // unchecking CV leaves one selected and nothing happens. Unchecking Mean as well
            // leaves zero, so the list is rebuilt and GetTableFileList resets groupList to empty.
            if ((groupList.Count > 0 && tgList.Count == 0) ||
                (groupList.Count == 0 && tgList.Count > 0))
            {
                this.ResetExcludeInfoList();
                this.InitOutputList();
            }
        }

        private void InitOutputListInInitialize()
        {
            // A StructVersion that parses as a number selects InitOutputList, which matches
            // exclusions by header name. Null or text that does not parse goes to
            // InitOutputListOldVersion, which matches by output file name.
            double tVal = 0;
            if(double.TryParse(this.analysisProtocol.PostProcessList.StructVersion, out tVal))
            {
                this.InitOutputList();
                return;
            }

            // 古いバージョン
            this.InitOutputListOldVersion();
        }
        private void InitOutputListOldVersion()
        {
            if (this.suspendUpdateCSVFile)
            {
                return;
            }

            var funcOrNameList = this.GetTableFileList(this.GetHasExperimentInfoFunc);
            this.outputFileViewModels.Clear();


            var excludeList = this.outputExclude.OutputExcludeInfoList;

            foreach (var outputInfo in funcOrNameList)
            {
                OutputFileViewModel vm = new OutputFileViewModel();
                vm.OutputFileHeaderName = outputInfo.Item1;
                vm.OutputFileName = outputInfo.Item2;
                // Header names longer than three characters that end in "All" start unchecked
                // whatever the exclusions say. For example, "MeanAll" is unchecked, while "All"
                // alone is too short to match and falls to the exclusion check.
                if(vm.OutputFileHeaderName.Length > 3 && vm.OutputFileHeaderName.Substring(vm.OutputFileHeaderName.Length - 3, 3) == "All")
                {
                    vm.IsChecked = false;
                }
                else
                {
                    // Here exclusions are matched against the output file name (Item2), whereas
                    // InitOutputList matches the header name (Item1). With no exclusions, every
                    // remaining file is checked.
                    vm.IsChecked = (excludeList.Count > 0) ? !this.CheckExcludeList(excludeList, outputInfo.Item2) : true;
                }

                this.outputFileViewModels.Add(vm);
            }
        }

        /// <summary>
        /// 出力ファイルリストを作り直し、除外リストにないものをチェック状態にする
        /// </summary>
        private void InitOutputList()
        {
            if (this.suspendUpdateCSVFile)
            {
                return;
            }

            // Also refreshes groupList as a side effect of building the names.
            List<Tuple<string, string>> funcOrNameList = this.GetTableFileList(this.GetHasExperimentInfoFunc);
            var excludeList = this.outputExclude.OutputExcludeInfoList;

            this.outputFileViewModels.Clear();

            foreach (Tuple<string, string> outputInfo in funcOrNameList)
            {
                OutputFileViewModel vm = new OutputFileViewModel();
                vm.OutputFileHeaderName = outputInfo.Item1;
                vm.OutputFileName = outputInfo.Item2;
                // Checked unless an exclusion carries the same header name, which is the name
                // ResetExcludeInfoList and SetOutputFeatureSetting store.
                vm.IsChecked = !this.CheckExcludeList(excludeList, outputInfo.Item1);

                this.outputFileViewModels.Add(vm);
            }
        }

        private bool CheckExcludeList(List<OutputExcludeInfo> excludeList, string name)
        {
            // True for exactly one match. SingleOrDefault throws InvalidOperationException if two
            // exclusions share the name.
            return excludeList.SingleOrDefault(item => item.ExcludeFileName == name) != null;
        }

        private List<Tuple<string, string>> GetTableFileList(Func<bool> getHasExperimentInfoFunc)
        {
            // Uses only the last segment of the opened folder path; a path ending in Exp01 yields
            // Exp01.
            string expFolder = new DirectoryInfo(this.WindowItemProvider.ViewMeasurement.OpenFolder).Name;
            var block = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;

            int tMin = block.TMin;
            int tMax = block.TMax;

            // 出力対象の集計関数を抜き出す
            groupList = this.GroupFuncAndOutputList.Where(item => item.IsOutput).ToList();

            var validFuncList = new List<GroupFunctionType>();
            groupList.ForEach(item => { validFuncList.Add(item.Func); return; });
            // Invoked once and passed to both GetCSVFileList calls so display and output names
            // agree on experiment info.
            bool hasExpInfo = getHasExperimentInfoFunc.Invoke();

            // Called twice with identical inputs apart from the folder flag. The first call, with
            // true, gives the display names; the second, with the current isAnalysisFolder, gives
            // the names used for output.
            var fileList = ProtocolProvider.GetCSVFileList(expFolder, tMin, tMax, this.analysisProtocol, validFuncList, this.TimePointType, true, hasExpInfo);
            var outFileList = ProtocolProvider.GetCSVFileList(expFolder, tMin, tMax, this.analysisProtocol, validFuncList, this.TimePointType, this.isAnalysisFolder, hasExpInfo);

            // Pairs by position up to the shorter list. With 5 display names and 4 output names,
            // only the first 4 pairs are returned and the fifth display name is dropped.
            int count = (fileList.Count <= outFileList.Count) ? fileList.Count : outFileList.Count;

            List<Tuple<string, string>> funcOrNameList = new List<Tuple<string, string>>();

            // 表示用、出力先用のファイル名の組を返している
            for (int i = 0; i < count; i++)
            {
                funcOrNameList.Add(new Tuple<string, string>(fileList[i], outFileList[i]));
            }

            return funcOrNameList;
        }


        private void ResetExcludeInfoList()
        {
            if (this.suspendUpdateCSVFile)
            {
                return;
            }

            // Rebuilds the exclusions from the current checkboxes before the file list is
            // replaced, storing header names as InitOutputList expects. While suspendUpdateCSVFile
            // is set, the loaded exclusions are left untouched.
            this.outputExclude.OutputExcludeInfoList.Clear();
            foreach (var vm in this.outputFileViewModels)
            {
                if (!vm.IsChecked)
                {
                    var info = new OutputExcludeInfo();
                    info.ExcludeFileName = vm.OutputFileHeaderName;
                    this.outputExclude.OutputExcludeInfoList.Add(info);
                }
            }
        }

        private bool GetHasExperimentInfoFromPostprocess()
        {
            // Edit mode: true when the measurement returns any experiment info.
            return this.WindowItemProvider.ViewMeasurement.GetExperimentInfo() != null;
        }

        private bool GetHasExperimentInfoFromReport()
        {
            // Show mode: asks CSVOutputController about the feature DB of the analysis results.
            return Controller.CSVOutputController.HasExperimentInfo(this.WindowItemProvider.ViewMeasurement.AnalysisData.FeatureDB);
        }

        public OutputFeatureSettingList GetOutputSetting()
        {
            // Works on a clone so OutputSource itself stays as loaded.
            var output = this.outputSource.Clone() as OutputFeatureSettingList;
            this.SetOutputFeatureSetting(output);
            return output;
        }

        public void SetOutputFeatureSetting(OutputFeatureSettingList settingList)
        {
            // Clear runs first so values from the source do not mix with the ones set below. Only
            // CSV output is turned on here; FCS and ICE are always switched off.
            settingList.Clear();
            settingList.TimePoint = this.TimePointType;
            settingList.IsIncludePlateName = this.IsIncludePlateName;

            settingList.IsOutputCSV = true;
            settingList.IsOutputFCS = false;
            settingList.IsOutputICE = false;
            settingList.IsChangeOutputFolderName = this.IsChangeOutputFolderName;
            settingList.IsAnalysisFolder = this.IsAnalysisFolder;
            settingList.OutputPath = this.OutputFolderPath;

            // One statistics entry per checked function, in list order.
            OutputStatisticsSetting gotofuFuncSetting = new OutputStatisticsSetting();
            foreach (var item in this.GroupFuncAndOutputList)
            {
                if (item.IsOutput)
                {
                    OutputStatisticsInfo funcInfo = new OutputStatisticsInfo();
                    funcInfo.GroupFunction = item.Func;
                    gotofuFuncSetting.OutputStatisticsInfoList.Add(funcInfo);
                }
            }

            settingList.OutputStatisticsSetting = gotofuFuncSetting;

            OutputExcludeSetting excludeSetting = new OutputExcludeSetting();
            foreach (var item in this.OutputFileViewModels)
            {
                if (!item.IsChecked)
                {
                    OutputExcludeInfo info = new OutputExcludeInfo();
                    info.ExcludeFileName = item.OutputFileHeaderName;
                    excludeSetting.OutputExcludeInfoList.Add(info);
                }
            }

            // Replaces the stored exclusions so later rebuilds in this view model use the list
            // just saved. The same object is handed to settingList.
            this.outputExclude = excludeSetting;
            settingList.OutputExcludeSetting = excludeSetting;
        }

        public void Dispose()
        {
            // Disposes each link object but keeps the collection and its entries.
            foreach (var item in this.linkObjectList)
            {
                item.Dispose();
            }
        }
    }
}
