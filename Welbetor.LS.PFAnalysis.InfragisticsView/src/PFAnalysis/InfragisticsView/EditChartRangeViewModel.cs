/*
 * Base view model for a dialog that edits the range of a gate drawn on an X/Y chart. It keeps the
 * two axis feature infos and derives display decimal places from them. It lazily builds Apply, OK
 * and Cancel commands whose actions each hand this view model to the UpdateGate callback.
 * Subclasses decide through CheckApplyOK whether Apply and OK are enabled, and through UndoValue
 * how Cancel restores values from Gateparamater. The provider properties read AppProvider.Current
 * on every access rather than keeping a reference.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Chart編集画面データクラス基底クラス
    /// </summary>
    public abstract class EditChartRangeViewModel : ViewModelBase
    {
        #region define

        /// <summary>
        /// 適用ボタンの処理
        /// </summary>
        public Action<EditChartRangeViewModel> UpdateGate;

        /// <summary>
        /// 編集元のデータ
        /// </summary>
        public IGateParameter Gateparamater;
        #endregion

        #region Member variable
        private IFeatureInfo featureX;
        private IFeatureInfo featureY;
        private RelayCommand<Window> applyCommand;
        private RelayCommand<Window> okCommand;
        private RelayCommand<Window> cancelCommand;
        #endregion

        #region Property

        /// <summary>
        /// アカウントマネージャ
        /// </summary>
        public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;

        /// <summary>
        /// 設定マネージャ
        /// </summary>
        public SettingProvider SettingProvider => AppProvider.Current.SettingProvider;

        /// <summary>
        /// ワークベンチ状態
        /// </summary>
        public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;

        /// <summary>
        /// ログ出力管理 
        /// </summary>
        public LogProvider Logger => AppProvider.Current.Logger;

        /// <summary>
        ///  単独解析データ操作
        /// </summary>
        public SingleAnalysisProvider Analyzer => AppProvider.Current.Analyzer;

        /// <summary>
        /// バッチジョブ管理
        /// </summary>
        public BatchJobProvider BatchJobProvider => AppProvider.Current.BatchJobProvider;

        /// <summary>
        /// 自動解析管理
        /// </summary>
        public AutoAnalysisProvider AutoAnalysisProvider => AppProvider.Current.AutoAnalysisProvider;

        /// <summary>
        /// ウィンドウの管理
        /// </summary>
        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        /// <summary>
        /// Both click flags start true, and the shown subclasses set them true again each time
        /// CheckApplyOK runs.
        /// </summary>
        private bool isOkClick = true;

        /// <summary>
        /// Ok仮押ししたフラグ
        /// </summary>
        public bool IsOkClick
        {
            get { return isOkClick; }
            set
            {
                isOkClick = value;
                RaisePropertyChanged("IsOkClick");
            }
        }

        private bool isApplyClick = true;

        /// <summary>
        /// Apply仮押ししたフラグ
        /// </summary>
        public bool IsApplyClick
        {
            get { return isApplyClick; }
            set
            {
                isApplyClick = value;
                RaisePropertyChanged("IsApplyClick");
            }
        }

        /// <summary>
        /// X軸の特徴量情報
        /// </summary>
        public IFeatureInfo FeatureX
        {
            get
            {
                return featureX;
            }
            set
            {
                featureX = value;
                RaisePropertyChanged("FeatureX");
            }
        }

        /// <summary>
        /// Y軸の特徴量情報
        /// </summary>
        public IFeatureInfo FeatureY
        {
            get
            {
                return featureY;
            }
            set
            {
                featureY = value;
                RaisePropertyChanged("FeatureY");
            }
        }

        /// <summary>
        /// X軸の表示桁数
        /// </summary>
        public int DecimalX
        {
            // Falls back to 0 when the feature is missing or has no DecimalPlace; a DecimalPlace
            // of 2 yields 2. The value is computed on each read, and the FeatureX setter raises
            // notification only for FeatureX itself.
            get { return this.featureX != null && this.featureX.DecimalPlace.HasValue ? this.featureX.DecimalPlace.Value : 0; }
        }

        /// <summary>
        /// Y軸の表示桁数
        /// </summary>
        public int DecimalY
        {
            get { return this.featureY != null && this.featureY.DecimalPlace.HasValue ? this.featureY.DecimalPlace.Value : 0; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// EditChart編集画面データクラス基底クラスコンストラクタ
        /// </summary>
        public EditChartRangeViewModel()
        {
            this.Initialize();
        }

        #endregion

        private void Initialize()
        {
        }

        #region public method
        /// <summary>
        /// Apply仮押しボタンクリックイベント
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                // Created on first read and cached, so every binding shares one command instance.
                if (this.applyCommand == null)
                {
                    applyCommand = new RelayCommand<Window>(window =>
                      {
                          // UpdateGate is invoked without a null check, so it must be assigned
                          // before the command runs. The dialog stays open after Apply.
                          UpdateGate.Invoke(this);
                      }, window =>
                      {
                          // Each requery of the command's enabled state calls CheckApplyOK, so any
                          // side effects there run repeatedly.
                          return CheckApplyOK();
                      });
                }

                return applyCommand;
            }
        }
        /// <summary>
        /// OK仮押しボタンクリックイベント
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if  (this.okCommand==null)
                {
                    okCommand = new RelayCommand<Window>(window =>
                    {
                        // Pushes the edited values through UpdateGate before closing. Setting
                        // DialogResult needs a non-null window shown with ShowDialog; otherwise
                        // WPF throws InvalidOperationException.
                        UpdateGate.Invoke(this);
                        window.DialogResult = true;
                        window.Close();
                    }, window =>
                    {
                        return CheckApplyOK();
                    });
                }

                return okCommand;
            }
        }

        /// <summary>
        /// キャンセルボタンクリックイベント
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if  (this.cancelCommand==null)
                {
                    cancelCommand = new RelayCommand<Window>(window =>
                     {
                         // Values are restored first so that UpdateGate then applies the original
                         // values rather than the edited ones; reversing the two calls would leave
                         // the edit in effect.
                         UndoValue();
                         UpdateGate.Invoke(this);
                         window.DialogResult = false;
                         window.Close();
                     }, window =>
                     {
                         // Cancel is always enabled, unlike Apply and OK.
                         return true;
                     });
                }

                return cancelCommand;
            }
        }

        /// <summary>
        /// ダイアログのサイズを設定画面の空き幅に合わせるためのActionの設定
        /// </summary>
        public Action WindowSizeChange { get; set; }

        /// <summary>
        /// 確定ボタンの判定
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckApplyOK();

        /// <summary>
        /// キャンセルボタンクリックイベント
        /// </summary>
        public abstract void UndoValue();
        #endregion
    }
}
