/*
 * View model for the analysis window's preview command bar. Initialize must run first: it creates
 * the four range commands and takes the wells action from the ribbon view model. All four commands
 * can run only while a user is logged in and both the view measurement and the edit protocol have
 * a Source. The time, fields and Z commands call the ribbon's methods directly. The wells command
 * goes through ShowRangeWell, which afterwards refreshes CanPreview from
 * EditProtocol.IsSelectedWell. CanPreview is refreshed only at that point and at the end of
 * Initialize.
 */
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Checker.RangeInputChecker;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Utility.Meaning;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 解析ウィンドウのプレビューウィンドウコマンドとコマンドバーをバインドしたアイテム達のコンテキスト
    /// </summary>
    public class PreviewAnalyzeWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as a delegate that does nothing, so calling it before Initialize replaces it has
        /// no effect.
        /// </summary>
        private Action showRangeWellsWindowAct = delegate { };

        private bool canPreview;

        /// <summary>
        /// The four command fields stay null until Initialize assigns them.
        /// </summary>
        private ICommand rangeWellsCommand;

        private ICommand rangeTimeCommand;

        private ICommand rangeFieldsCommand;

        private ICommand rangeZCommand;

        /// <summary>
        /// アカウントコントローラ
        /// </summary>
        public AccountProvider AccountProvider
        {
            get
            {
                // Reads AppProvider.Current on every access instead of keeping a reference; the
                // two providers below work the same way.
                return AppProvider.Current.AccountProvider;
            }
        }

        /// <summary>
        /// ステータスコントローラ
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        /// <summary>
        /// ウィンドウコントローラ
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// 到達ウェルの制御にかかわる代理プロパティ
        /// </summary>
        public Action ShowRangeWellsWindowAct
        {
            set
            {
                showRangeWellsWindowAct = value;
                // Change notification lets bindings pick up a newly assigned action.
                RaisePropertyChanged("ShowRangeWellsWindowAct");
            }

            get
            {
                return showRangeWellsWindowAct;
            }
        }
      
        /// <summary>
        /// リボンのタブにプレビューが表示できるかを決定する代理プロパティ
        /// </summary>
        public bool CanPreview
        {
            get
            {
                return this.canPreview;
            }
            set
            {
                canPreview = value;
                // Raises PropertyChanged on every set, even when the value is unchanged.
                RaisePropertyChanged("CanPreview");
            }
        }

        /// <summary>
        /// 到達ウェルのコマンド
        /// </summary>
        public ICommand RangeWellsCommand
        {
            get
            {
                return this.rangeWellsCommand;
            }
            set
            {
                rangeWellsCommand = value;
                RaisePropertyChanged("RangeWellsCommand");
            }
        }

        /// <summary>
        /// 到達時刻のコマンド
        /// </summary>
        public ICommand RangeTimeCommand
        {
            get
            {
                return this.rangeTimeCommand;
            }
            set
            {
                rangeTimeCommand = value;
                RaisePropertyChanged("RangeTimeCommand");
            }
        }

        /// <summary>
        /// 到達フィールドのコマンド
        /// </summary>
        public ICommand RangeFieldsCommand
        {
            get
            {
                return this.rangeFieldsCommand;
            }
            set
            {
                rangeFieldsCommand = value;
                RaisePropertyChanged("RangeFieldsCommand");
            }
        }

        /// <summary>
        /// 到達Zのコマンド
        /// </summary>
        public ICommand RangeZCommand
        {
            get
            {
                return this.rangeZCommand;
            }
            set
            {
                rangeZCommand = value;
                RaisePropertyChanged("RangeZCommand");
            }
        }
        /// <summary>
        /// ビューのコンテキスト初期化
        /// </summary>
        public void Initialize(RibbonViewModel ribbonVM)
        {
            // Keeps the ribbon's wells dialog as a delegate so ShowRangeWell can call it and then
            // update CanPreview.
            ShowRangeWellsWindowAct = ribbonVM.ShowRangeWellsWindow;

            // Unlike the other three commands, the wells command runs the local ShowRangeWell
            // wrapper instead of the ribbon method directly.
            RangeWellsCommand = new RelayCommand(ShowRangeWell, () =>
            {
                // RelayCommand evaluates this condition again when WPF requeries command state,
                // enabling or disabling the bound controls.
                return AccountProvider.IsLogin && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null;
            });

            // Time, fields and Z run the ribbon's methods directly, so CanPreview is not
            // recomputed after them.
            RangeTimeCommand = new RelayCommand(ribbonVM.ShowRangeTimepointWindow, () =>
            {
                return AccountProvider.IsLogin && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null;
            }); ;

            RangeFieldsCommand = new RelayCommand(ribbonVM.ShowRangeFieldsWindow, () =>
            {
                return AccountProvider.IsLogin && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null;
            });

            RangeZCommand = new RelayCommand(ribbonVM.ShowRangeZWindow, () =>
            {
                return AccountProvider.IsLogin && WindowItemProvider.ViewMeasurement.Source != null && WindowItemProvider.EditProtocol.Source != null;
            });

            // Sets the preview state once from the current protocol.
            UpdateCanPreview();
        }

        /// <summary>
        /// 到達ウェルダイアログ表示
        /// </summary>
        void ShowRangeWell()
        {
            ShowRangeWellsWindowAct();
            // Runs after the wells action returns, so a well selection made by it is reflected in
            // CanPreview.
            UpdateCanPreview();
        }

        /// <summary>
        /// プレビュータブのリボンにプレビューするために必要なインプットが有るか判定する。
        /// </summary>
        private void UpdateCanPreview()
        {
            // Preview is possible only when the edit protocol reports a selected well.
            this.CanPreview = WindowItemProvider.EditProtocol.IsSelectedWell;
        }

    }
}
