/*
 * View-model for adding a machine-learning gate that classifies regions by SVM features. The
 * constructor installs an SVM-feature editing view-model in the base class, and the typed property
 * reads it back so the other members can reach its feature settings, sample registration and
 * rebuild. Initialize must run first: it prepares that editor and then the shared base state,
 * including a factory for image view-models. The parameter command shows a modal settings dialog
 * and, on OK, stores the new feature setting and may delete old images and rebuild behind a wait
 * window. PreviewGate loads missing images, then runs prediction over each target image in the
 * background with progress, cancellation and error reporting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.CommandWpf;
using Infragistics.Windows.DataPresenter;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Forward Featureゲート追加時に使用するViewModel
    /// </summary>
    public class AssembleMLGateSVMFeatureViewModel : AssembleMLGateCommonModel
    {
        #region Fields

        #endregion

        #region Constractor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssembleMLGateSVMFeatureViewModel()
        {
            // Installing the SVM-feature editor here means the typed property below returns it
            // rather than null.
            EditMLCommonClassViewModel = new EditMLGateSVMFeatureClassViewModel();
        }

        #endregion

        #region Properties

        /// <summary>
        /// 基底クラスのEditMLClassViewModelを独自のものに切り替えて使用
        /// </summary>
        public EditMLGateSVMFeatureClassViewModel EditMLGateSVMFeatureClassViewModel { get { return EditClassViewModel as EditMLGateSVMFeatureClassViewModel; } }

        #endregion

        #region Action & Function

        /// <summary>
        /// 識別機ゲートEditウィンドウCommand
        /// </summary>
        private RelayCommand openMLPrameterWindowCommand;
        /// <summary>
        /// SVMゲートパラメータ設定ウィンドウ表示用Command
        /// </summary>
        public ICommand OpenMLPrameterWindowCommand
        {
            get
            {
                // The command is built on first access and cached, so bindings always get the same
                // instance.
                return this.openMLPrameterWindowCommand ??
                    (this.openMLPrameterWindowCommand = new RelayCommand(
                            () =>
                            {
                                var viewModel = new MLGateSVMFeatureParameterViewModel();
                                // The dialog gets the current feature parameter, the target node,
                                // whether a Fisher score can be calculated, and the object data
                                // dictionary.
                                viewModel.Initialize(this.EditMLGateSVMFeatureClassViewModel.MLFeatureParameter, TargetNode, EditMLGateSVMFeatureClassViewModel.CanCalcFisherSocre(), EditMLGateSVMFeatureClassViewModel.ObjectDataDic);
                                var window = new MLGateSVMFeatureParameterWindow() { DataContext = viewModel, Owner = ViewModelBase.GetTargetWindow(this) };
                                // Changes are applied only when the dialog closes with true; a
                                // cancel leaves the feature setting untouched.
                                if (window.ShowDialog().Value)
                                {
                                    MLGateSVMFeatureParameterChanged(viewModel);
                                }
                            },
                            () =>
                            {
                                // Always executable, so the button is never disabled by this
                                // command.
                                return true;
                            }));
            }
        }

        /// <summary>
        /// Viewからの初期化処理
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="targetNode"></param>
        /// <param name="parentNode"></param>
        /// <param name="graphName"></param>
        public void Initialize(AnalysisProtocol protocol, string targetNode, string parentNode, string graphName, List<AssembleGateInfoViewModelBase> gateList, ContrastSettingViewModel contrastSettingViewModel,
            Func<List<AssembleGateInfoViewModelBase>, GateSettingList> getGateSettingList)
        {
            // The SVM-feature editor is prepared before the base initialization that receives the
            // same protocol, nodes and gate list.
            EditMLGateSVMFeatureClassViewModel.Initialize(protocol, targetNode, parentNode, graphName, gateList, getGateSettingList);
            // The factory gives the same image view-model type that CreateImageViewModel returns.
            InitializeBase(protocol, targetNode, parentNode, graphName, gateList, contrastSettingViewModel, getGateSettingList, () => new ImageViewMLGateSVMFeatureViewModel());
        }


        /// <summary>
        /// ゲートパラメーターが変更された際の動作を記述したメソッド
        /// </summary>
        private void MLGateSVMFeatureParameterChanged(MLGateSVMFeatureParameterViewModel mLGateSVMFeatureParameterViewModel)
        {
            // The new feature setting is stored even when no rebuild is requested.
            EditMLGateSVMFeatureClassViewModel.MLFeatureParameter.FeatureSetting = mLGateSVMFeatureParameterViewModel.Source;
            // Old images are deleted and the model rebuilt only when the dialog asked for it.
            if (mLGateSVMFeatureParameterViewModel.IsDeteteImageAndRebulidFlag)
            {

                // 画像削除
                EditMLGateSVMFeatureClassViewModel.DeleteOldImage();

                // キャンセルなしの待ち時間ウィンドウ
                var progressWindow = new WaitTimeWindow();
                progressWindow.Owner = GetTargetWindow(this);
                progressWindow.Title = "Rebuild";
                progressWindow.Message = "Rebuilding now. Please wait.";
                progressWindow.Width = 250d;

                Action rebuild = () =>
                {
                    EditMLGateSVMFeatureClassViewModel.Rebuild();
                };

                // The rebuild runs while the wait window is shown modally, so the user cannot
                // interact until it finishes.
                progressWindow.ShowDialog(rebuild);
            }
        }

        /// <summary>
        /// サンプル登録
        /// </summary>
        public void RegistrateSample(RegionViewModel regionViewModel, BitmapSource bitmapSource)
        {
            // Delegates to the SVM-feature editor, which holds the samples.
            EditMLGateSVMFeatureClassViewModel.RegistrateSample(regionViewModel, bitmapSource);
        }

        /// <summary>
        /// 表示する画像のVMを生成する
        /// </summary>
        /// <returns></returns>
        public override ImageViewMLCommonRegionViewModel CreateImageViewModel()
        {
            return new ImageViewMLGateSVMFeatureViewModel();
        }

        /// <summary>
        /// プレビュー
        /// </summary>
        /// <param name="target"></param>
        public override void PreviewGate(ImageViewMLGateCommonViewModel target)
        {
            // 識別結果に対応するブラシの取得
            var brushDics = CreateBrushDic();
            // Item1 maps classification labels to brushes and Item2 maps gate names to brushes,
            // and both go to each image's prediction.
            var brushLabelDic = brushDics.Item1;
            var brushGateNameDic = brushDics.Item2;

            // 推論対象の画像VM一式を取得
            var targetVM = GetTargetImageVMs<ImageViewMLGateCommonViewModel>(target);

            // 画像が未取得であれば、画像と親ゲートのプレビューを更新する
            foreach (var vm in targetVM)
            {
                // Only images not yet loaded are fetched, together with their parent-gate preview,
                // before prediction starts.
                if (vm.ViewImage == null)
                {
                    vm.UpdateImageAndPreviewParentGate();
                }
            }

            // プレビュー中のプログレスウィンドウ
            var progressWindow = new WaitProgressWindow(true, false)
            {
                Owner = GetTargetWindow(this),
                Title = "Machine-Learning Gate Preview",
                Width = 250d,
            };

            // 各領域に対し実行
            Func<object> previewGate = () =>
            {
                #region プレビュー処理
                try
                {
                    // count is both the index passed to each prediction and the number of images
                    // finished.
                    int count = 0;
                    foreach (var vm in targetVM)
                    {
                        // キャンセルが実行されたら途中で抜ける
                        if (progressWindow.GetBackgroundWorkerCancellationPending())
                        {
                            // On cancel the remaining images are skipped and the lambda still
                            // returns null, so a cancel is not reported as a failure.
                            break;
                        }

                        // 予測処理
                        vm.PreviewGate(count, EditClassViewModel.GetParamterForPreview(), brushLabelDic, brushGateNameDic);

                        // 進捗管理
                        int index = count++;
                        // The percentage is set through the application dispatcher so the UI
                        // thread updates the window; count is already incremented, so with 3
                        // images the first one gives (int)(1/3*100) = 33 and the last gives 100.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { progressWindow.Percentage = (int)(count * 1d / targetVM.Count * 100d); }));
                    }
                }
#region エラー処理
                catch (Exception ex)
                {
                    // The first exception stops the loop and its message becomes the dialog
                    // result.
                    return ex.Message;
                }
                #endregion

                // null tells the caller that the preview finished without error.
                return null;
                #endregion
            };

            // プレビュー実行
            var result = progressWindow.ShowDialog(previewGate);
            // エラー
            if (result != null)
            {
                // A non-null result is treated as failure: the user sees a generic message and the
                // log gets that text with the exception message appended directly after it.
                MessageBox.Show(GetTargetWindow(this), "Pre-Analysis failed.", AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
                Logger.Write(this, new TraceLog("Pre-Analysis failed." + result));
            }
        }
        #endregion
    }
}
