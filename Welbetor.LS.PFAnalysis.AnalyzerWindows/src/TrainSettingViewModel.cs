/*
 * View model for a deep-learning training-setting panel that coordinates four child view models:
 * parameter import, mapping, object size and creation information. Initialize chooses the training
 * mode (Gate, Segmentation or Detection) and passes the children callbacks into each other and
 * into InitializeTrainSettingProvider. Through these, the parameter and mapping views can create
 * or drop the shared TrainSettingProvider. A new provider is handed to the object-size and
 * information views, derived properties are refreshed and MapChanged reports whether a provider
 * now exists. Training is started from a settings dialog, either on a server through a progress
 * window or locally through the Analyzer with a train monitor. Initialize must run before the
 * commands are used, since they dereference EditClassVM.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class TrainSettingViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Null until mapping or parameter import calls InitializeTrainSettingProvider with a
        /// setting; whether it is null defines IsAlreadyMapped.
        /// </summary>
        private TrainSettingProvider trainSettingProvider;
        private IEditMLCommonDeepClassViewModel editMLClassViewModel;
        private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams;
        private string targetNode;
        /// <summary>
        /// The four child view models are created with this object and live as long as it does;
        /// only informationVM is disposed in Dispose.
        /// </summary>
        private TrainSettingImportParameterViewModel parameterVM = new TrainSettingImportParameterViewModel();
        private TrainSettingMapViewModel mapVM = new TrainSettingMapViewModel();
        private TrainSettingObjectSizeViewModel objectSizeVM = new TrainSettingObjectSizeViewModel();
        private TrainSettingInformationViewModel informationVM = new TrainSettingInformationViewModel();

        /// <summary>
        /// WindowItemProvider取得
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }
        /// <summary>
        /// AccountProvider取得
        /// </summary>
        public AccountProvider AccountProvider
        {
            get
            {
                return AppProvider.Current.AccountProvider;
            }
        }

        /// <summary>
        /// SettingProvider取得
        /// </summary>
        public SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }
        /// <summary>
        /// Analyzer取得
        /// </summary>
        public SingleAnalysisProvider Analyzer
        {
            get
            {
                return AppProvider.Current.Analyzer;
            }
        }
        /// <summary>
        /// Segmentation until Initialize chooses the mode from isBox and targetNode.
        /// </summary>
        private DeepLearningTrainModeType deepLearningTrainMode = DeepLearningTrainModeType.Segmentation;
        /// <summary>
        /// モードのタイプ
        /// </summary>
        public DeepLearningTrainModeType DeepLearningTrainMode
        {
            get { return deepLearningTrainMode; }
        }

        /// <summary>
        /// 学習設定を作成するProvider
        /// </summary>
        public TrainSettingProvider TrainSettingProvider
        {
            get { return trainSettingProvider; }
            set
            {
                // The previous provider is disposed before it is replaced, including when null is
                // assigned.
                if (trainSettingProvider != null)
                {
                    trainSettingProvider.Dispose();
                }
                trainSettingProvider = value;
                // The same provider, or null, is shared with the object-size and information views
                // so all three work on one instance.
                ObjectSizeVM.TrainSettingProvider = value;
                InformationVM.TrainSettingProvider = value;
            }
        }


        /// <summary>
        /// パラメータ情報
        /// </summary>
        public TrainSettingImportParameterViewModel ParameterVM { get { return parameterVM; } }

        /// <summary>
        /// 割り当て情報
        /// </summary>
        public TrainSettingMapViewModel MapVM { get { return mapVM; } }

        /// <summary>
        /// オブジェクトサイズ
        /// </summary>
        public TrainSettingObjectSizeViewModel ObjectSizeVM { get { return objectSizeVM; } }

        /// <summary>
        /// 作成情報
        /// </summary>
        public TrainSettingInformationViewModel InformationVM { get { return informationVM; } }

        /// <summary>
        /// 学習設定 クラス編集VM
        /// </summary>
        public IEditMLCommonDeepClassViewModel EditClassVM
        {
            get { return editMLClassViewModel; }
            set
            {
                editMLClassViewModel = value;
            }
        }

        /// <summary>
        /// ChannelImagePresentationParam
        /// </summary>
        public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get { return channelImagePresentationParams; }
            set
            {
                // The same list reference is shared with InformationVM and MapVM, so later edits
                // to the list are seen by all three.
                channelImagePresentationParams = value;
                InformationVM.ChannelImagePresentationParams = value;
                MapVM.ChannelImagePresentationParams = value;
            }
        }

        /// <summary>
        /// ターゲットのノード名
        /// </summary>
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

        /// <summary>
        /// デバッグモード
        /// </summary>
        public bool IsDebugMode
        {
            get
            {
                // Read from the current user setting on each access, not cached.
                return SettingProvider.UserSetting.DebugParameter.IsDebugMode;
            }
        }

        /// <summary>
        /// 割り当てが完了してるか
        /// </summary>
        public bool IsAlreadyMapped
        {
            get
            {
                return TrainSettingProvider != null;
            }
        }

        /// <summary>
        /// ゲート画像のキャプションを変える時に使用するプロパティ
        /// </summary>
        public bool CanEditGateCaption
        {
            get
            {
                // True only in Detection mode, once a provider exists or a binary parameter has
                // been imported.
                return deepLearningTrainMode == DeepLearningTrainModeType.Detection
                    && (IsAlreadyMapped || ParameterVM.DeepImageParameterBinary != null);
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="editMLClassViewModel">学習クラス編集VM</param>
        /// <param name="isBox">ボックスによる学習か</param>
        /// <param name="targetNode">ターゲットのノード</param>
        /// <param name="hasAnalysisData">分析データを持っているか</param>
        /// <param name="windowClose">ウィンドウを閉じる</param>
        public void Initialize(IEditMLCommonDeepClassViewModel editMLClassViewModel,bool isBox, string targetNode, bool hasAnalysisData,Action windowClose)
        {
            EditClassVM = editMLClassViewModel;
            // Written to the field directly, unlike EditClassVM, which goes through its property.
            this.targetNode = targetNode;
            if (isBox)
            {
                // isBox with a target node gives Detection, isBox without one gives Segmentation,
                // and no box gives Gate whatever targetNode holds.
                deepLearningTrainMode = targetNode != null
                                      ? DeepLearningTrainModeType.Detection : DeepLearningTrainModeType.Segmentation;
            }
            else
            {
                deepLearningTrainMode = DeepLearningTrainModeType.Gate;
            }

            // The information view gets the object-size getter, so it reads the size from
            // ObjectSizeVM on demand.
            informationVM.Initialize(EditClassVM, ObjectSizeVM.GetObjectSize_um);

            // Both the parameter view and the mapping view get the same provider callback, so
            // either can create or drop the provider.
            parameterVM.Initialize(deepLearningTrainMode, EditClassVM, (setting, pastDataPath, floderSuffix) => InitializeTrainSettingProvider(setting, pastDataPath, floderSuffix)
                                                        , () => { return IsAlreadyMapped; }
                                                        , (objectSizeum) => { ObjectSizeVM.SetObjectSizeum(objectSizeum); });

            // The mapping view is wired to methods on its sibling views: clearing imported
            // parameters, reading the lock channel count, saving captions, and setting object
            // sizes from annotation files or boundaries. It can also close the window.
            mapVM.Initialize(deepLearningTrainMode, EditClassVM, (setting, pastDataPath, floderSuffix) => InitializeTrainSettingProvider(setting, pastDataPath, floderSuffix)
                                           , hasAnalysisData
                                           , targetNode
                                           , parameterVM.SetNullParameter
                                           , parameterVM.GetLockChannelCount
                                           , informationVM.UpdateCaptionAndSaveTrainSetting
                                           , ObjectSizeVM.ReadObjectSizeFromAnnotationFileAndSetObjectSize
                                           , ObjectSizeVM.SetBoundaryObjectSize
                                           , windowClose);
        }

        /// <summary>
        /// 割り当てが変わった時のイベント
        /// </summary>
        public event Action<bool> MapChanged = delegate { };

        /// <summary>
        /// 学習設定のProviderを作成または破棄し、表示を更新する
        /// </summary>
        private void InitializeTrainSettingProvider(TrainSetting setting, string pastDataPath, string floderSuffix)
        {
            // A non-null setting creates a fresh provider, and the property setter disposes the
            // old one; a null setting disposes it and leaves none.
            if (setting != null)
            {
                TrainSettingProvider = new TrainSettingProvider();
                var protocol = WindowItemProvider.EditProtocol.Source;
                var measurementData = WindowItemProvider.ViewMeasurement;
                var user = AccountProvider.Account.UserName;
                // The lambda captures this call's measurement data, so the provider keeps reading
                // images from that measurement.
                Func<int, int, int, int, int, ChannelSetting, Dictionary<int, ImageData>> getImageDic = (col, row, field, time, z, ch) =>
                {
                    return measurementData.GetImageDic(col, row, field, time, z, ch);
                };

                // The application dispatcher is passed in with the measurement folders, region DB,
                // mode and target node.
                TrainSettingProvider.Initialize( setting
                                                     , protocol
                                                     , measurementData.Folders.PFAnalysis
                                                     , measurementData.AnalysisData.AnalysisFolder
                                                     , measurementData.Folders.PFTrain
                                                     , user
                                                     , measurementData.MeasurementBlock
                                                     , measurementData.Source
                                                     , measurementData.ExSource
                                                     , measurementData.AnalysisData.RegionDB
                                                     , getImageDic
                                                     , deepLearningTrainMode
                                                     , TargetNode
                                                     , pastDataPath
                                                     , floderSuffix
                                                     , System.Windows.Application.Current.Dispatcher);
            }
            else
            {
                TrainSettingProvider = null;
            }
            //Annotationファイルを見てラベルの数を決める
            InformationVM.UpdateAnnotationFileViewModels();
            // Runs after the provider changes, so the channel views and contrast visibility follow
            // the new setting, or null.
            InformationVM.UpdateTrainChanelViewsAndSetContrastVisible(setting);
            // These properties are computed from the provider, so they must be raised by hand when
            // it changes.
            RaisePropertyChanged("IsAlreadyMapped");
            RaisePropertyChanged("CanEditGateCaption");
            // Subscribers get true when a provider now exists and false when it was dropped.
            MapChanged(TrainSettingProvider != null);
        }

        /// <summary>
        /// セグメンテーションのパラメータ情報を初期化（インポートされたパラメータセットの情報が無い時に呼ばれる）
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="methodName"></param>
        /// <param name="basicMode"></param>
        /// <param name="defaultInputChannelList"></param>
        /// <param name="sizes"></param>
        /// <param name="inputAndOutputLockCount"></param>
        public void InitializeDeepParameterForSegmentation(DeepParameter paramter, AnalysisMethodName methodName,
            string basicMode, List<int> defaultInputChannelList, System.Tuple<decimal, decimal, decimal, int> sizes, Tuple<int, int> inputAndOutputLockCount)
        {
            // Splits the work: channel and parameter data go to the parameter view, and the size
            // tuple goes to the object-size view.
            parameterVM.InitializeDeepParameterForSegmentation(paramter, methodName, basicMode, defaultInputChannelList, inputAndOutputLockCount);
            objectSizeVM.InitializeForSegmentation(sizes);
        }

        /// <summary>
        /// SSDのパラメータ情報を初期化（インポートされたパラメータセットの情報が無い時に呼ばれる）
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="methodName"></param>
        /// <param name="basicMode"></param>
        /// <param name="defaultInputChannelList"></param>
        /// <param name="sizes"></param>
        /// <param name="detectFactors"></param>
        /// <param name="splitFactors"></param>
        /// <param name="splitFactorsZ"></param>
        public void InitializeDeepParameterForSSD(DeepParameter paramter, AnalysisMethodName methodName, string basicMode
                                                , List<int> defaultInputChannelList, Tuple<decimal, decimal, decimal, int> sizes
                                                , Tuple<decimal, decimal, decimal, int> detectFactors
                                                , Tuple<decimal, decimal, decimal, int> splitFactors
                                                , Tuple<decimal, decimal, decimal, int> splitFactorsZ)
        {
            // The detection and split factor tuples go only to the object-size view; the parameter
            // view gets no size data for SSD.
            parameterVM.InitializeDeepParameterForSSD(paramter, methodName, basicMode, defaultInputChannelList);
            objectSizeVM.InitializeForSSD(sizes, detectFactors, splitFactors, splitFactorsZ);
        }
        /// <summary>
        /// ゲートのインポートパラメータの初期化
        /// </summary>
        /// <param name="deepImageParameter">インポートしたパラメータ</param>
        public void InitializeDeepImageParameterForGate(DeepImageParameter deepImageParameter)
        {
            // Gate import needs no object-size setup, so only the parameter view is touched.
            parameterVM.InitializeDeepImageParameterForGate(deepImageParameter);
        }

        /// <summary>
        /// 割り当てをしてるかどうか
        /// </summary>
        /// <returns>割り当てをしてるかどうかのフラグ</returns>
        public bool CheackMap()
        {
            // Shows a message box owned by this view's window and returns false when no provider
            // exists.
            if (!IsAlreadyMapped)
            {
                MessageBox.Show(ViewModelBase.GetTargetWindow(this), "Please click 'Create Train Data' button.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// ViewMeasurementのChannelSettingからTrainChannelを作る
        /// </summary>
        /// <param name="channelList">ViewMeasurementのChannelSetting</param>
        /// <param name="metaChannelList">メタデータファイルのChannelList</param>
        /// <returns></returns>
        public static List<TrainChannel> MakeTrainChannelsFromViewMeasurement(ChannelSetting channelList, List<Welbetor.LS.PFData.MetaData.Channel> metaChannelList)
        {
            var returnLIst = new List<TrainChannel>();
            for (int i = 0; i < channelList.Count; i++)
            {
                var ch = new TrainChannel();
                ch.Channel = channelList[i];
                // Single throws InvalidOperationException unless exactly one metadata channel's
                // Index equals the channel's ReferenceChannel.
                var metaCh = metaChannelList.Single(item => item.Index == channelList[i].ReferenceChannel);
                foreach (var light in metaCh.LightSourceList)
                {
                    ch.LightSourceList.Add(light.Item1.Name);
                }
                // A missing emission filter is stored as an empty string, not null.
                ch.EmissionFilter = metaCh.EmissionFilter == null ? "" : metaCh.EmissionFilter.Name;
                returnLIst.Add(ch);
            }
            return returnLIst;
        }

        /// <summary>
        /// 学習パラメータウィンドウを開く処理。
        /// 処理内容：トレインパラメータウィンドウを開き、OKが押された時に学習パラメータ情報を作り学習の設定を作りにいく。
        /// </summary>
        private void OpenTrainPrameterWindow()
        {
            // Saves the caption and setting first, then reads the output folder and suffix from
            // TrainSettingProvider, so a provider must exist when this runs.
            InformationVM.UpdateCaptionAndSaveTrainSetting();
            var window = new DeepLearningTrainSettingWindow();
            var vm = new DeepLearningTrainSettingWindowViewModel(deepLearningTrainMode, TrainSettingProvider.OutputFolder, TrainSettingProvider.OutputFolderSuffix);

            var targetWindow = ViewModelBase.GetTargetWindow(this);
            window.Owner = targetWindow;

            window.DataContext = vm;
            // ShowDialog returns bool?, and Value is read directly; training starts only when it
            // is true.
            if (window.ShowDialog().Value)
            {
                //プロトコルの作りなおし
                var protocol = vm.CreateDeepLearningTrainProtocol();
                // With the server option on, training runs behind a modal progress window, and its
                // view model is disposed once that window closes.
                if (SettingProvider.ActivateOptionSetting.EnableWelbetorServer)
                {
                    var trainVM = new AnalyzeSingleViewModel() { ProgressVisibility = false, RemainingTimeVisibility = false};
                    var trainWindow = new AnalyzeSingleWindow();
                    trainWindow.Owner = ViewModelBase.GetTargetWindow(this);
                    trainWindow.DataContext = trainVM;
                    trainVM.StartTrain(vm.FileSuffix, vm.DatasetFolder, protocol);
                    trainWindow.ShowDialog();
                    trainVM.Dispose();
                }
                else
                {
                    // The local path initializes the job on the dataset folder before starting
                    // training. The monitor gets parameterVM.ImportParameterAfterTrain so results
                    // are imported when training finishes.
                    Analyzer.InitJob(vm.DatasetFolder, protocol);
                    Analyzer.StartTrain(vm.FileSuffix);
                    var trianMonitorManager = new TrainMonitorManager(
                                                    parameterVM.ImportParameterAfterTrain
                                                    , AppProvider.Current.Analyzer.DeepLearningTrainProvider
                                                    , targetWindow);
                    trianMonitorManager.Run();
                }
            }
        }

        /// <summary>
        /// OpenTrainPrameterWindowCommand
        /// </summary>
        private RelayCommand openTrainPrameterWindowCommand;
        public System.Windows.Input.ICommand OpenTrainPrameterWindowCommand
        {
            get
            {
                if (openTrainPrameterWindowCommand == null)
                {
                    // Enabled by the class-edit view model's train check alone.
                    openTrainPrameterWindowCommand = new RelayCommand(
                        () => { OpenTrainPrameterWindow(); },
                        () => { return EditClassVM.CanExcuteTrainCommad(); });
                }
                return openTrainPrameterWindowCommand;
            }
        }
        private string FolderSelect()
        {
            // Returns the chosen path, or null when the dialog is cancelled.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "please select a folder.";

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dialog.SelectedPath;
            }
            else
            {
                return null;
            }
        }

        private RelayCommand exportCommand;
        public System.Windows.Input.ICommand ExportCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    exportCommand = new RelayCommand(
                        () => { 
                            // The selected folder path is passed straight to the provider's
                            // export.
                            var folderName = FolderSelect();
                            TrainSettingProvider.ExportData(folderName);
                        },
                        () => { return TrainSettingProvider != null && TrainSettingProvider.HasTrainningData; }
                        );
                }
                return exportCommand;
            }
        }

        public void Dispose()
        {
            // Disposes the information view and the current provider, if any.
            informationVM.Dispose();
            if (TrainSettingProvider != null)
            {
                TrainSettingProvider.Dispose();
            }
        }
    }
}
