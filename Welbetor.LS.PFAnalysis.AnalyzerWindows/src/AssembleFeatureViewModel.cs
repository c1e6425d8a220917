/*
 * Backs the feature-extraction screen: it copies the edit protocol's feature settings and builds
 * one FeatureTreeViewModel per setting, each given a protocol copy that holds only that setting's
 * object link. Each tree gets three callbacks into this class, which it can use to get a new
 * expression name and caption, to check a caption against the other expressions, and to re-run the
 * screen-wide error check. Expression name and caption checks work on a temporary feature list
 * rebuilt from the trees' current expressions. HasError becomes true when any tree reports an
 * error, and it disables both the OK and Next buttons. GetFeatureSettingList reassembles the
 * edited settings from the trees in tree order, and Dispose releases the trees and clears the
 * next-command properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 「特徴量の抽出」画面のViewModelクラス
    /// </summary>
    public class AssembleFeatureViewModel : ViewModelBase, IDisposable
    {
        #region メンバ変数
        /// <summary>
        /// 特徴量の抽出で使用しない特徴量名リスト
        /// </summary>
        private List<string> nonUseExpressionNameList;
        #endregion

        #region プロパティ
        /// <summary>
        /// ウィンドウのプロバイダ
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// 入力元
        /// </summary>
        private FeatureSettingList source;
        /// <summary>
        /// 入力元
        /// </summary>
        public FeatureSettingList Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
                RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// FeatureTreeViewModelのリスト
        /// </summary>
        private List<FeatureTreeViewModel> treeListViewModel;
        /// <summary>
        /// FeatureTreeViewModelのリスト
        /// </summary>
        public List<FeatureTreeViewModel> TreeListViewModel
        {
            get
            {
                return this.treeListViewModel;
            }
            set
            {
                this.treeListViewModel = value;
                RaisePropertyChanged("TreeListViewModel");
            }
        }


        /// <summary>
        /// 選択中のFeatureTreeViewModel
        /// </summary>
        private FeatureTreeViewModel selectedTreeViewModel;
        /// <summary>
        /// 選択中のFeatureTreeViewModel
        /// </summary>
        public FeatureTreeViewModel SelectedTreeViewModel
        {
            get
            {
                return this.selectedTreeViewModel;
            }
            set
            {
                this.selectedTreeViewModel = value;
                RaisePropertyChanged("SelectedTreeViewModel");
            }
        }

        /// <summary>
        /// エラーの有無
        /// </summary>
        private bool hasError;
        /// <summary>
        /// エラーの有無
        /// </summary>
        public bool HasError
        {
            get
            {
                return this.hasError;
            }
            set
            {
                this.hasError = value;
                RaisePropertyChanged("HasError");
                // IsEnableOKButton and IsEnableNextButton are both computed from hasError and have
                // no setters, so this setter must notify for them or bound buttons keep their old
                // state.
                RaisePropertyChanged("IsEnableOKButton");
                RaisePropertyChanged("IsEnableNextButton");
            }
        }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // The text is fixed and does not say which tree reported the error.
                return "Output feature value should be less than " + 1000 + ".";
            }
        }

        /// <summary>
        /// OKボタンを活性化するかどうか
        /// </summary>
        public bool IsEnableOKButton
        {
            get
            {
                return !this.hasError;
            }
        }

        /// <summary>
        /// Nextボタンを活性化するかどうか
        /// </summary>
        public bool IsEnableNextButton
        {
            get { return !this.hasError; }
        }

        /// <summary>
        /// 定義の再計算ボタンのコマンド
        /// </summary>
        private Tuple<string, ICommand> nextCommand;
        /// <summary>
        /// 定義の再計算ボタンのコマンド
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
                RaisePropertyChanged("NextCommand");

                // Setting NextCommand also selects it, so the selection follows the assigned
                // command without a separate assignment.
                SelectedNextCommand = value;
            }
        }

        /// <summary>
        /// 「次へ」「出力設定へ」ボタンのコマンドリスト
        /// </summary>
        private List<Tuple<string, ICommand>> nextCommandList;
        public List<Tuple<string, ICommand>> NextCommandList
        {
            get { return this.nextCommandList; }
            set
            {
                this.nextCommandList = value;
                RaisePropertyChanged("NextCommandList");
            }
        }

        /// <summary>
        /// 「次へ」「出力設定へ」ボタンで選択されているもの
        /// </summary>
        private Tuple<string, ICommand> selectedNextCommand;
        public Tuple<string, ICommand> SelectedNextCommand
        {
            get { return this.selectedNextCommand; }
            set
            {
                this.selectedNextCommand = value;
                RaisePropertyChanged("SelectedNextCommand");

            }
        }

        /// <summary>
        /// Nextボタンを押したかどうか
        /// </summary>
        private bool isClickNext;
        /// <summary>
        /// Nextボタンを押したかどうか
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
                RaisePropertyChanged("IsClickNext");
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(string selectedName)
        {
            // Both values come from the shared edit protocol. The private overload copies the
            // feature list before anything is edited.
            var protocol = this.WindowItemProvider.EditProtocol.Source;
            var chSetting = this.WindowItemProvider.EditProtocol.Source.ChannelSetting;

            Initialize(protocol, chSetting, selectedName);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize(AnalysisProtocol protocol, ChannelSetting chSetting, string selectedName)
        {
            // Works on a copy, so edits made on this screen stay out of the edit protocol until
            // GetFeatureSettingList's result is applied elsewhere.
            this.Source = protocol.ImagingAnalysisProtocol.FeatureSettingList.Clone() as FeatureSettingList;
            // Captured once, from the expression names present when the screen opens. Every later
            // GetNewExpressionFeatureName call gets this same list, whatever has been added or
            // removed since.
            this.nonUseExpressionNameList = ProtocolProvider.GetExpressionNameList(this.Source).ToList();

            var objDic = ProtocolProvider.GetObjectNameToCaptionDic(protocol.ImagingAnalysisProtocol.ObjectDetectSettingList);

            List<FeatureTreeViewModel> treeViewList = new List<FeatureTreeViewModel>();
            foreach (FeatureSetting setting in this.Source)
            {
                // SingleOrDefault gives null when no link has this name and throws when two or
                // more do. A null result is still added to the copied protocol's link list below.
                ObjectLinkSetting linkSetting = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == setting.TargetNode);
                // Each tree gets its own protocol copy with exactly one link entry, so a tree's
                // view of links is limited to its own target node and cannot affect the others.
                AnalysisProtocol linkProtocol = protocol.Clone() as AnalysisProtocol;
                linkProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Clear();
                linkProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.Add(linkSetting);

                FeatureTreeViewModel vm = new FeatureTreeViewModel();
                // The method-group callbacks let the tree ask this view model for new names,
                // caption validation and a re-check of HasError.
                vm.Initialize(setting, linkSetting, linkProtocol, chSetting, objDic, GetNewExpressionNameAndCaption, ValidateUserExpressionCaption, CheckError);
                treeViewList.Add(vm);
            }
            this.TreeListViewModel = treeViewList;

            // A null selectedName matches nothing, so selection falls back to the first tree, or
            // to null when there are no feature settings.
            var selecteds = this.TreeListViewModel.Where(item => selectedName != null && item.Source.TargetNode == selectedName);
            if (selecteds.Count() > 0)
            {
                this.SelectedTreeViewModel = selecteds.First();
            }
            else
            {
                this.SelectedTreeViewModel = this.TreeListViewModel.FirstOrDefault();
            }

            // Run after the trees exist so HasError reflects any error state the trees start with.
            CheckError();

            RaisePropertyChanged("IsEnableFeatureAdd");
        }

        /// <summary>
        /// 特徴量設定の取得
        /// </summary>
        /// <returns>特徴量設定</returns>
        public FeatureSettingList GetFeatureSettingList()
        {
            // Cloning keeps the list-level properties of the working copy. Clearing then drops its
            // items, so the result holds exactly one setting per tree, in tree order, taken from
            // the trees' edited state.
            FeatureSettingList source = this.source.Clone() as FeatureSettingList;
            source.Clear();
            foreach (FeatureTreeViewModel vm in this.TreeListViewModel)
            {
                source.Add(vm.GetFeatureSetting());
            }
            return source;
        }

        /// <summary>
        /// 新規の式特徴量名を取得
        /// </summary>
        /// <returns>新規の式特徴量名</returns>
        public Tuple<string, string> GetNewExpressionNameAndCaption()
        {
            //計測対象一覧からツリーViewModelのリストを一時的に作成して、名前を作成
            var tempInfoList = CreateTempFeatureSettingListForUserExpression();
            // tempInfoList reflects expressions currently in the trees, including ones added on
            // this screen. The list captured at initialization is passed alongside it.
            var name = ProtocolProvider.GetNewExpressionFeatureName(tempInfoList, this.nonUseExpressionNameList);

            //キャプションの重複が起こらない名前を作成
            var caption = ProtocolProvider.GetUserExpressionCaption(tempInfoList);

            return new Tuple<string, string>(name, caption);
        }

        /// <summary>
        /// キャプションの重複チェック
        /// </summary>
        /// <param name="info">式特徴量情報</param>
        /// <returns>true：重複しない、false：重複する</returns>
        private Tuple<bool, string> ValidateUserExpressionCaption(ExpressionFeatureInfo info)
        {
            //計測対象一覧からツリーViewModelのリストを一時的に作成して、名前を作成
            var tempInfoList = CreateTempFeatureSettingListForUserExpression(info);
            // The expression being checked is left out of tempInfoList by name, so its own current
            // caption is not counted as a duplicate of itself.
            var captionList = ProtocolProvider.GetExpressionCaptionList(tempInfoList);

            string errorMessage = "";
            // The caption is trimmed first, so surrounding spaces do not change the outcome of the
            // check.
            bool isValid = ProtocolProvider.CheckCaptionOfUserExpression(info.Caption.Trim(), captionList, out errorMessage);

            return new Tuple<bool, string>(isValid, errorMessage);
        }

        /// <summary>
        /// 式特徴量の特徴量名・キャプションチェック用の一時的な特徴量設定リストを作成
        /// </summary>
        /// <param name="excludeInfo">除外する式特徴量情報</param>
        /// <returns>一時的に作成した特徴量設定リスト</returns>
        private FeatureSettingList CreateTempFeatureSettingListForUserExpression(ExpressionFeatureInfo excludeInfo = null)
        {
            //計測対象一覧からツリーViewModelのリストを一時的に作成して、名前を作成
            FeatureSettingList tempInfoList = new FeatureSettingList();
            // Uses the field directly. The list must already be assigned, which Initialize does
            // before any tree callback can reach here after setup.
            foreach (var vm in this.treeListViewModel)
            {
                // Only TargetNode and TargetNodeType are copied, since the name and caption
                // helpers work on targets and their expression lists.
                FeatureSetting setting = new FeatureSetting()
                {
                    TargetNode = vm.Source.TargetNode,
                    TargetNodeType = vm.Source.TargetNodeType
                };
                foreach (var feature in vm.ExpressionList)
                {
                    // Example: a tree with expressions named E1 and E2, with excludeInfo named E1,
                    // yields a setting holding only E2. With no excludeInfo, both are kept.
                    if (excludeInfo == null || excludeInfo.Name != feature.Source.Name)
                    {
                        setting.ExpressionFeatureInfoList.Add(feature.Source);
                    }
                }
                // A setting is added for every tree, even one left with no expressions after the
                // exclusion.
                tempInfoList.Add(setting);
            }

            return tempInfoList;
        }

        /// <summary>
        /// 状態を確認
        /// </summary>
        public void CheckError()
        {
            // The tree list is null before Initialize assigns it, so an early call leaves HasError
            // unchanged.
            if (this.treeListViewModel == null)
            {
                return;
            }

            // The loop stops at the first tree with an error. With no trees, HasError ends up
            // false.
            bool hasError = false;
            foreach (FeatureTreeViewModel vm in this.treeListViewModel)
            {
                if (vm.HasError)
                {
                    hasError = true;
                    break;
                }
            }

            this.HasError = hasError;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Dispose()
        {
            // Each tree is disposed before the command properties are cleared. Clearing them
            // through the setters also raises change notifications.
            foreach (FeatureTreeViewModel vm in this.treeListViewModel)
            {
                vm.Dispose();
            }

            this.NextCommand = null;
            this.NextCommandList = null;
            this.SelectedNextCommand = null;
        }
        #endregion
    }
}
