/*
 * Coordinates the 3D image view models of one viewer window. It creates them, pushes every display
 * setting to each one (contrast, slice depth, intensity, opacity, Z step, bar and property
 * visibility) and relays their scale, jump, Z range and Z step events back up. Jumps from cell
 * charts, tracking charts, thumbnails and main window cursor changes become per-view time, field
 * and well selections. View setting updates are coalesced through a 50 ms dispatcher timer so only
 * the latest parameters reach the views, while a second timer drives auto rotation at a
 * speed-dependent interval. Report snapshot and movie commands are delegated to an internal
 * MultiImageViewModel, and Dispose removes the handlers the constructor and the
 * ContrastSettingViewModel setter attach.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.InfragisticsView;
using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System.Timers;
using Welbetor.LS.PFData.MetaData;
using System.Windows.Interop;
using Microsoft.Win32;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Image3DView用ViewModel
    /// </summary>
    public class MultiImage3DViewModel : ViewModelBase, IMultiImage3DViewModel, IDisposable
    {
        #region 定数
        /// <summary>
        /// Initialized with an empty handler so JumpInfoItemsChanged can invoke it without a null
        /// check even when nobody has subscribed.
        /// </summary>
        public event Action<List<JumpInfoItem>> JumpInfoItems_Changed = item => { };
        /// <summary>
        /// Number of image view models the constructor creates; they are numbered from 1, and
        /// JumpFromThumbnailImageView maps a label back to index label minus 1.
        /// </summary>
        private const int imageVM_MaxCount = 1;
        #endregion 定数

        #region フィールド
        /// <summary>
        /// Chooses what GetShowedImageViewBaseViewModels returns: 0 gives the first image view
        /// model, 1 the first two, any other value all of them. Setting it raises no change
        /// notification.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// Backing field for IsHideBar; BarClosing and BarOpening write it directly and raise the
        /// notification themselves.
        /// </summary>
        bool isHideBar = false;

        private bool isHideProperty = false;
        private bool isControlEnable = false;

        private ContrastSettingViewModel3D contrastSettingViewModel;
        /// <summary>
        /// When true, a scale change reported by one image view model is copied to all the others
        /// in ImageScale_Changed.
        /// </summary>
        public bool IsScaleSync { get { return isScaleSync; } set { isScaleSync = value; this.RaisePropertyChanged("IsScaleSync"); } }
        private bool isScaleSync = true;
        private RegionViewSettingControlViewModel regionViewSettingViewModel = new RegionViewSettingControlViewModel();
        private ObservableCollection<IImage3DViewBaseViewModel> imageVMs = new ObservableCollection<IImage3DViewBaseViewModel>();
        private Thickness margin = new Thickness(0, 0, 0, 0);
        private ImageLocationParameterViewModel imageLocationParameterViewModel;
        /// <summary>
        /// Created by RunUpdateImageTimer and set back to null when a tick finally applies the
        /// cached view setting, so a non-null value means an update is still pending.
        /// </summary>
        private DispatcherTimer updateImageTimer;
        /// <summary>
        /// Debounce flag: each new request clears it, and a tick that finds it cleared sets it and
        /// waits one more interval, so the update runs only after a full 50 ms tick passes with no
        /// new request.
        /// </summary>
        private bool doUpdateImage = false;
        private bool showViewSetting = true;
        private int volumeSlice;
        /// <summary>
        /// Divided by 10 before being pushed to the image view models, so the default 10 becomes
        /// 1.0.
        /// </summary>
        private int volumeIntensity = 10;
        /// <summary>
        /// Divided by 100 before being pushed to the image view models, so the default 70 becomes
        /// 0.7.
        /// </summary>
        private int volumeOpacity = 70;
        private int angle;
        /// <summary>
        /// Only the initial value; the constructor sets AutoPlaySpeed to 1, which replaces it with
        /// 100 ms.
        /// </summary>
        private int interval = 1000;
        private int speed = 1;
        private bool isAutoPlaying;
        /// <summary>
        /// Drives auto rotation: each tick passes the current Angle to every image view model, and
        /// its interval comes from AutoPlaySpeed through Interval.
        /// </summary>
        private DispatcherTimer autoDispatcherTimer = new DispatcherTimer();

        // PV色属性強化
        private int zStep = 1;
        /// <summary>
        /// Z range reported by the image view models through ZMinMaxChanged; both start at 1 until
        /// the first report arrives.
        /// </summary>
        private int z_Min = 1;
        private int z_Max = 1;

        /// <summary>
        /// GUIからの速度－再生間隔の辞書.
        /// </summary>
        private Dictionary<int, int> autoPlaySpeedToIntervalDic = new Dictionary<int, int>()
        {
            { -1, 12 },  { 1, 100 },  { 2, 50},  { 3, 25 }
        };
        /// <summary>
        /// 自動回転再生ボタンのコマンド動作と実行用メソッドとの辞書.
        /// </summary>
        private Dictionary<string, Action> autoPlayCommandExecuteDic = new Dictionary<string, Action>();
        /// <summary>
        /// Built on first access to AutoRotatePlayCommand and reused afterwards.
        /// </summary>
        private RelayCommand<string> autoRotatePlayCommand;
        private RelayCommand resetPositionCommand;
        private RelayCommand reportSnapShotCommand;
        private RelayCommand reportMovieCommand;
        /// <summary>
        /// 帳票出力用ViewModel.
        /// </summary>
        private MultiImageViewModel multiImageViewModel = new MultiImageViewModel();
        /// <summary>
        /// 画像取得の排他制御用オブジェクト.
        /// </summary>
        private Object updateImageTimerLockObject = new Object();

        #region プロパティ
        /// <summary>
        /// 操作可能フラグ.
        /// </summary>
        public bool IsControlEnable
        {
            get { return isControlEnable; }
            set
            {
                isControlEnable = value;
                RaisePropertyChanged("IsControlEnable");
            }
        }

        /// <summary>
        /// 解析設定の取得
        /// </summary>
        public AccountProvider AccountProvider
        {
            // Each provider property reads through AppProvider.Current on every access instead of
            // keeping its own reference.
            get { return AppProvider.Current.AccountProvider; }
        }

        /// <summary>
        /// 設定管理.
        /// </summary>
        public SettingProvider SettingProvider
        {
            get
            {
                return AppProvider.Current.SettingProvider;
            }
        }

        /// <summary>
        /// Current Status Provider.
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        /// <summary>
        /// ログプロバイダ.
        /// </summary>
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }

        /// <summary>
        /// single解析provider.
        /// </summary>
        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }

        /// <summary>
        /// ジョブ管理
        /// </summary>
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }

        /// <summary>
        /// 自動解析管理
        /// </summary>
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get
            {
                return AppProvider.Current.AutoAnalysisProvider;
            }
        }

        /// <summary>
        /// ウィンドウアイテムアクセサ
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// コントラスト設定ビューモデル
        /// </summary>
        /// <value>Image3DView用コントラスト設定ビューモデルのインスタンス.</value>
        public ContrastSettingViewModel3D ContrastSettingViewModel
        {
            get
            {
                return contrastSettingViewModel;
            }
            set
            {
                // Detach from the previous instance first so a replaced contrast view model no
                // longer forwards its updates here.
                if (contrastSettingViewModel != null)
                {
                    // ContrastSettingViewModelが更新されるためPFPVMainで変更申請するようにする
                    contrastSettingViewModel.UpdateAnalysisViewSetting -= contrastSettingViewModel_UpdateAnalysisViewSetting;
                }

                contrastSettingViewModel = value;
                // Every image view model receives the same contrast settings object, so a change
                // made there applies to all views.
                foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                {
                    imgVM.ContrastSettingViewModel = value;
                }

                if (contrastSettingViewModel != null)
                {
                    // ContrastSettingViewModelが更新されるためPFPVMainで変更申請するようにする
                    contrastSettingViewModel.UpdateAnalysisViewSetting += contrastSettingViewModel_UpdateAnalysisViewSetting;
                }
                RaisePropertyChanged("ContrastSettingViewModel");
            }
        }

        /// <summary>
        /// 表示設定ビューモデル
        /// </summary>
        public RegionViewSettingControlViewModel RegionViewSettingViewModel
        {
            get
            {
                return regionViewSettingViewModel;
            }
            set
            {
                regionViewSettingViewModel = value;
                RaisePropertyChanged("RegionViewSettingViewModel");
            }
        }

        /// <summary>
        /// イメージ表示フレームの間隔のビューモデル.
        /// </summary>
        /// <value>Image3DView用表示フレームの間隔のビューモデルのインスタンス.</value>
        public ImageLocationParameterViewModel ImageLocationParameterViewModel
        {
            get
            {
                return imageLocationParameterViewModel;
            }
            set
            {
                imageLocationParameterViewModel = value;
                // As with the contrast settings, one ImageLocationParameterViewModel instance is
                // handed to all image view models.
                foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                {
                    imgVM.ImageLocationParameterViewModel = value;
                }
                RaisePropertyChanged("ImageLocationParameterViewModel");
            }
        }

        /// <summary>
        /// イメージビューモデル
        /// </summary>
        /// <value>Image3DViewBase画像表示用ビューモデルのリスト.</value>
        public ObservableCollection<IImage3DViewBaseViewModel> ImageVMs
        {
            get
            {
                return imageVMs;
            }
            set
            {
                imageVMs = value;
            }
        }

        /// <summary>
        /// 現在選択してるImageのindexを取得する
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
            }
        }

        /// <summary>
        /// 表示領域のマージン
        /// </summary>
        /// <value>Image3DView表示領域のマージン</value>
        public Thickness Margin
        {
            get { return margin; }
            set
            {
                margin = value;
                RaisePropertyChanged("Margin");
            }
        }

        /// <summary>
        /// イメージ帯の縮小表示設定
        /// </summary>
        /// <value><c>true</c> if this instance is hide bar; otherwise, <c>false</c>.</value>
        public bool IsHideBar
        {
            get { return isHideBar; }
            set
            {
                isHideBar = value;
                // Unlike BarClosing and BarOpening, this setter leaves Margin unchanged and only
                // toggles each view's scroll bars and location control.
                foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                {
                    imgVM.ScrollBarVisibility = isHideBar ? ScrollBarVisibility.Hidden : ScrollBarVisibility.Auto;
                    imgVM.ImageLocationControlVisibility = isHideBar ? Visibility.Collapsed : Visibility.Visible;
                }
                RaisePropertyChanged("IsHideBar");
            }
        }

        /// <summary>
        /// 表示・非表示ボタンビジブル
        /// trueだったらBarClosing、falseだったらBarOpening
        /// </summary>
        public bool IsHideProperty
        {
            get { return isHideProperty; }
            set
            {
                isHideProperty = value;
                foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                {
                    imgVM.ImageViewPropertyControlVisibility = isHideProperty ? Visibility.Collapsed : Visibility.Visible;
                }
                RaisePropertyChanged("IsHideProperty");
            }
        }

        /// <summary>
        /// コントラスト・スライス設定領域の表示・非表示
        /// </summary>
        public bool ShowViewSetting
        {
            get { return showViewSetting; }
            set
            {
                showViewSetting = value;
                RaisePropertyChanged("ShowViewSetting");
                // The column span is computed from showViewSetting, so its notification is raised
                // here whenever the flag changes.
                RaisePropertyChanged("MainPanelGridColumnSpanOfImageViewer");
            }
        }

        public int MainPanelGridColumnSpanOfImageViewer
        {
            get
            {
                // The image viewer spans 2 grid columns when the settings area is hidden and 1
                // when it is shown.
                return showViewSetting == false ? 2 : 1;
            }
        }

        /// <summary>
        /// スライスの深度.
        /// </summary>
        /// <value>スライスの深度.</value>
        public int VolumeSlice
        {
            get
            {
                return volumeSlice;
            }
            set
            {
                volumeSlice = value;
                // Maps the slider value to a negative slice distance: 0 gives -4.3 and 286 gives
                // -(1 + 4.3) = -5.3. ForceRender makes each view redraw with the new value.
                foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                {
                    // スライダーで調整
                    imgVM.SliceDistance = -(volumeSlice / 286f + 4.3f);
                    imgVM.ForceRender = true;
                }
                RaisePropertyChanged("VolumeSlice");
            }
        }

        /// <summary>
        /// シンチレーションの量.
        /// </summary>
        /// <value>シンチレーションの量.</value>
        public int VolumeIntensity
        {
            get
            {
                return volumeIntensity;
            }
            set
            {
                volumeIntensity = value;
                foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                {
                    // Intensity is sent as value / 10, so 10 gives 1.0 and 25 gives 2.5.
                    imgVM.VolumeIntensity = volumeIntensity / 10f;
                    imgVM.ForceRender = true;
                }
            }
        }

        /// <summary>
        /// 不透明度設定.
        /// </summary>
        /// <value>不透明度設定.</value>
        public int VolumeOpacity
        {
            get
            {
                return volumeOpacity;
            }
            set
            {
                volumeOpacity = value;
                foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                {
                    // Opacity is sent as a fraction: 70 gives 0.7 and 100 gives 1.0.
                    imgVM.VolumeOpacity = volumeOpacity / 100f;
                    imgVM.ForceRender = true;
                }
            }
        }

        /// <summary>
        /// 回転角度設定
        /// </summary>
        public int Angle
        {
            get
            {
                return angle;
            }
            set
            {
                angle = value;
                RaisePropertyChanged("Angle");
            }
        }

        /// <summary>
        /// スキャン頻度制御用.
        /// </summary>
        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
                // Applied straight to the auto rotation timer, so a speed change during playback
                // alters its tick rate.
                autoDispatcherTimer.Interval = TimeSpan.FromMilliseconds(value);
            }
        }

        /// <summary>
        /// 再生速度.
        /// </summary>
        public int AutoPlaySpeed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
                // Values of 5 or more wrap to 1. Because AutoPlayCommandExecute_Speed increments
                // by one, the speed cycles 1, 2, 3, 4, 1.
                if (speed >= 5)
                {
                    speed = 1;  // 速度を最大にすると最小に戻る
                }
                RaisePropertyChanged("AutoPlaySpeed");

                // Speeds with no table entry fall back to key -1. Speeds 1, 2 and 3 give intervals
                // of 100, 50 and 25 ms, while 4, 0 or any negative speed gives 12 ms.
                int speedKey = autoPlaySpeedToIntervalDic.ContainsKey(speed) ? speed : -1;

                Interval = autoPlaySpeedToIntervalDic[speedKey];
            }
        }

        /// <summary>
        /// 再生中を意味するプロパティ.
        /// </summary>
        /// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
        public bool IsAutoPlaying
        {
            get
            {
                return isAutoPlaying;
            }
            set
            {
                // Notifies only on an actual change, so repeated StopAutoPlay calls raise nothing.
                if (value != isAutoPlaying)
                {
                    isAutoPlaying = value;
                    RaisePropertyChanged("IsAutoPlaying");
                    AutoRotatePlayCommand.CanExecute("Start");
                }
            }
        }

        ///<summary>
        /// Z方向のステップ値
        ///</summary>
        public int ZStep
        {
            get
            {
                return zStep;
            }
            set
            {
                // Acts only on a change: it updates and notifies through ZStepSetter, then pushes
                // the value to every image view model. ZStepChanged uses ZStepSetter alone, so a
                // value reported by a view is not sent back to the views.
                if (zStep != value)
                {
                    ZStepSetter(value);
                    foreach (IImage3DViewBaseViewModel viewModel in ImageVMs)
                    {
                        viewModel.ZStep = value;
                    }
                }
            }
        }

        public int Z_Min
        {
            get
            {
                return z_Min;
            }
            set
            {
                z_Min = value;
                RaisePropertyChanged("Z_Min");
            }
        }

        ///<summary>
        /// Z方向のmax値
        ///</summary>
        public int Z_Max
        {
            get
            {
                return z_Max;
            }
            set
            {
                z_Max = value;
                RaisePropertyChanged("Z_Max");
            }
        }
        #endregion

        #region コマンドプロパティ

        /// <summary>
        /// コマンドプロパティ：認識実行.
        /// </summary>
        /// <value>The recognize command.</value>
        public ICommand RecognizeCommand
        {
            // Both commands come from the shared window item provider; this view model only
            // exposes them to its bindings.
            get { return WindowItemProvider.ViewCommands.RecognizeCommand; }
        }

        /// <summary>
        /// コマンドプロパティ：設定値保存.
        /// </summary>
        /// <value>The save view setting command.</value>
        public ICommand SaveViewSettingCommand
        {
            get { return WindowItemProvider.ViewCommands.SaveViewSettingCommand; }
        }

        /// <summary>
        /// 回転再生ボタンのコマンド.
        /// </summary>
        public ICommand AutoRotatePlayCommand
        {
            get
            {
                if (autoRotatePlayCommand == null)
                {
                    autoRotatePlayCommand = new RelayCommand<string>(
                        para =>
                        {
                            // Parameter strings map to the actions the constructor registers
                            // (Start, Stop, Speed); any other string is ignored.
                            string commandParameter = para.ToString();
                            if (autoPlayCommandExecuteDic.ContainsKey(commandParameter))
                                autoPlayCommandExecuteDic[commandParameter]();
                        },

                        para =>
                        {
                            string commandParameter = para.ToString();
                            // Stop and Speed stay enabled at all times, while Start and any other
                            // parameter are enabled only when auto rotation is not running.
                            if (commandParameter == "Stop" || commandParameter == "Speed")   // 動作中以外の要素を見極める
                                return true;
                            return !IsAutoPlaying;      // commandParameter が "Start" だった場合には、プロパティIsAutoPlayingに従う
                        }
                        );
                }
                return autoRotatePlayCommand;
            }
        }

        /// <summary>
        /// 角度初期化ボタンコマンド.
        /// </summary>
        public ICommand ResetPositionCommand
        {
            get
            {
                if (resetPositionCommand == null)
                {
                    resetPositionCommand = new RelayCommand(
                        () =>
                        {
                            // Resets every image view model, not only the shown ones.
                            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                            {
                                imgVM.ResetPosition();
                            }
                        },
                        () =>
                        {
                            return true;
                        }
                        );
                }
                return resetPositionCommand;
            }
        }

        #endregion コマンドプロパティ

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public MultiImage3DViewModel()
            : base()
        {
            // Each view model is numbered from 1 and gets InitializeIsCurrent as a delegate so it
            // can clear IsCurrent on all views. Dispose removes the event subscriptions added here
            // again.
            for (int i = 0; i < imageVM_MaxCount; i++)
            {
                Image3DViewBaseViewModel imgVM = new Image3DViewBaseViewModel();
                imgVM.Number = i + 1;
                imgVM.InitializeIsCurrent = InitializeIsCurrent;
                // イメージサイズ更新処理
                imgVM.ImageScale_Changed += ImageScale_Changed;
                imgVM.JumpInfoItems_Changed += JumpInfoItemsChanged;
                // PV色属性強化
                imgVM.ZMinMax_Changed += ZMinMaxChanged;
                imgVM.ZStep_Changed += ZStepChanged;

                ImageVMs.Add(imgVM);
            }
            // Assigned through the property so the new contrast settings reach every image view
            // model created above and its update event gets subscribed.
            ContrastSettingViewModel = new ContrastSettingViewModel3D();

            // Sets the auto rotation interval to 100 ms through the speed table before the tick
            // handler and command actions are registered.
            AutoPlaySpeed = 1;
            autoDispatcherTimer.Tick += DispatcherTimer_Tick;
            autoPlayCommandExecuteDic.Add("Start", AutoPlayCommandExecute_Start);
            autoPlayCommandExecuteDic.Add("Stop", AutoPlayCommandExecute_Stop);
            autoPlayCommandExecuteDic.Add("Speed", AutoPlayCommandExecute_Speed);
        }

        /// <summary>
        /// コントロールの操作可否を設定する.
        /// </summary>
        public void CheckControlEnable()
        {
            //オプションで3dviewerが禁止されていたら非活性
            StopAutoPlay();
            // StopAutoPlay runs first, so rotation halts whenever the enabled state is
            // re-evaluated. Controls are enabled only when the user is logged in, the software is
            // idle, the 3D viewer option is on and a measurement is loaded.
            bool isEnable = AccountProvider.IsLogin && StatusProvider.IsIdle && SettingProvider.ActivateOptionSetting.Enable3DViewer && WindowItemProvider.ViewMeasurement.Source != null;

            IsControlEnable = isEnable;
        }

        /// <summary>
        /// Measurement変更時処理
        /// </summary>
        public void Initialize(bool isReset = true, bool updateImage = true)
        {
            CheckControlEnable();

            // Without a measurement the views are cleared, and the contrast and region settings
            // are left uninitialized.
            if (WindowItemProvider.ViewMeasurement.Source == null)
            {
                Reset();
                return;
            }

            // The shared settings are initialized before the image view models are.
            ContrastSettingViewModel.Initialize();
            RegionViewSettingViewModel.Initialize(true);

            // isReset and updateImage are passed unchanged to every image view model.
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                imgVM.Initialize(isReset, updateImage);
            }
        }

        /// <summary>
        /// コントラスト設定のリスナー
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="changeCh"></param>
        /// <param name="chNumber"></param>
        void contrastSettingViewModel_UpdateAnalysisViewSetting(ContrastSettingViewModel arg1, bool changeCh, int chNumber)
        {
            // Contrast changes carry the channel number but never report a region change (false).
            WindowItemProvider.ViewMeasurement.ViewSetting.OnUpdate3DViewSettingParameter(changeCh, false, chNumber);
        }

        /// <summary>
        /// 領域表示設定のリスナー
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="changeCh"></param>
        /// <param name="changeCommon"></param>
        /// <param name="changeRegion"></param>
        void regionViewSettingViewModel_UpdateAnalysisViewSetting(RegionViewSettingControlViewModel obj, bool changeCh, bool changeCommon, bool changeRegion)
        {
            // Region setting changes are forwarded with channel number 0, and changeCommon is not
            // passed on.
            WindowItemProvider.ViewMeasurement.ViewSetting.OnUpdate3DViewSettingParameter(changeCh, changeRegion, 0);
        }

        /// <summary>
        /// Delegateメソッド
        /// </summary>
        /// 3D画像を見るボタンを押してこの画面を開くとき、他のimageViewModelのIsCurrentを全部falseにするためのメソッド
        public void InitializeIsCurrent()
        {
            // Clears IsCurrent on every image view model, including the one that invoked the
            // delegate.
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                imgVM.SetIsCurrentFalse();
            }
        }

        /// <summary>
        /// 測定切り替え時の処理
        /// </summary>
        public void Reset()
        {
            //画面初期化
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                // Clears every image view model; Initialize calls this when no measurement is
                // loaded.
                imgVM.Reset();
            }
        }

        /// <summary>
        /// 3DViewer処理の終了をする
        /// </summary>
        public void Stop()
        {
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                // Shuts down the 3D viewer of every image view model; unlike Dispose, it leaves
                // all event subscriptions in place.
                imgVM.Stop3DViewer();
            }
        }


        /// <summary>
        /// サイズ調整ボタンを押した際、全select
        /// </summary>
        /// <param name="scale">The scale.</param>
        /// <param name="sender">The sender.</param>
        private void ImageScale_Changed(Image3DViewBaseViewModel sender, double scale, int width, int height)
        {
            // サイズ同期ボタンが有効でない場合は何もしない
            if (!IsScaleSync) { return; }

            // 自分以外のImage3DViewBaseViewModelのスケールを同じにする
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                // Skips the sender, which already has the new scale.
                if (imgVM == sender)
                    continue;
                imgVM.ImageScale = scale;
            }
        }

        #region その他メソッド

        /// <summary>
        /// 指定した点をMultiImage3DViewModel内のJumpInfoItems_Changed に委譲する。
        /// </summary>
        /// <param name="jumpInfoItems">変更のあったJumpInfoItem</param>
        private void JumpInfoItemsChanged(List<JumpInfoItem> jumpInfoItems)
        {
            // Runs for a change reported by any image view model and clears highlights on all of
            // them, not only on the sender.
            foreach (var img in ImageVMs)
            {
                img.RegionControlViewModel.ResetHighlight();        // 領域ごとのハイライトをクリアしてしまう　*メモ*　不具合を回避するためこの処理を挟み込んでいる
            }

            this.JumpInfoItems_Changed(jumpInfoItems);
        }

        /// <summary>
        /// IsCurrentがtrueのImage3DViewBaseViewModelを返す.
        /// もし存在しなければVM_Listの最初の要素を返す.
        /// </summary>
        /// <returns>GetCurrentImageViewBaseViewModel.</returns>
        public IImage3DViewBaseViewModel GetCurrentImageViewBaseViewModel()
        {
            // SingleOrDefault throws if more than one view is current. When none is current, the
            // first image view model is returned instead.
            IImage3DViewBaseViewModel result = imageVMs.SingleOrDefault(item => item.IsCurrent);
            //見つからなかった時VM_Listの最初の要素を返す
            if (result == null) result = ImageVMs[0];
            return result;
        }

        /// <summary>
        /// 表示対象のImage3DViewBaseViewModelのリストを返す.
        /// </summary>
        /// <returns>GetShowedImageViewBaseViewModels.</returns>
        public List<IImage3DViewBaseViewModel> GetShowedImageViewBaseViewModels()
        {
            //表示対象のイメージVMリストを返す
            if (selectedIndex == 0)
                return new List<IImage3DViewBaseViewModel>() { ImageVMs[0] };
            else if (selectedIndex == 1)
                return new List<IImage3DViewBaseViewModel>() { ImageVMs[0], ImageVMs[1] };
            else
                return ImageVMs.ToList();

        }

        #endregion

        /// <summary>
        /// PV色属性強化
        /// </summary>
        /// <param name="zMin"></param>
        /// <param name="zMax"></param>
        private void ZMinMaxChanged(int zMin, int zMax)
        {
            // Both setters raise notifications, so bindings see Z_Min and then Z_Max update.
            this.Z_Min = zMin;
            this.Z_Max = zMax;
        }

        /// <summary>
        /// PV色属性強化
        /// </summary>
        /// <param name="value"></param>
        private void ZStepSetter(int value)
        {
            // Writes the field directly, so the ZStep setter's push to the image view models is
            // bypassed.
            this.zStep = value;
            this.RaisePropertyChanged("ZStep");
        }

        /// <summary>
        /// PV色属性強化
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="arg"></param>
        private void ZStepChanged(object obj, System.EventArgs arg)
        {
            // Only senders of type Image3DViewBaseViewModel are read; any other sender is ignored.
            var viewModel = obj as Image3DViewBaseViewModel;
            if (viewModel != null)
            {
                //リスナーから渡された値をセットする
                this.ZStepSetter(viewModel.ZStep);
            }
        }


        /// <summary>
        /// 指定した時刻の画像を画像ビューモデルにセットする
        /// </summary>
        /// <param name="time">時刻.</param>
        private void UpdateImageT(int time)
        {
            // Sets the time point on every image view model, shown or not. Update passes this on
            // as the time callback during movie export.
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                imgVM.T_Current = time;
            }
        }

        #region ViewSettingイベントのリスナー

        /// <summary>
        /// ViewSettingのリスナー
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="changeCh">The changeCh.</param>
        /// <param name="changeRegion">The changeRegion.</param>
        /// <param name="chNumber">The chNumber.</param>
        public void ViewSetting_UpdateViewSettingParameter(ViewSettingProvider obj, bool changeCh, bool changeRegion, int chNumber)
        {
            // The lock pairs with updateImageTimer_Tick so the cached parameters and the debounce
            // flag are read and written together.
            lock (updateImageTimerLockObject)
            {
                // Only the latest parameters are kept. Requests that arrive within the debounce
                // window overwrite earlier ones, which are never applied on their own.
                this.viewSettingParamCache = new object[] { obj, changeCh, changeRegion, chNumber };
                RunUpdateImageTimer();
            }
        }

        private object[] viewSettingParamCache;

        /// <summary>
        /// 画像のリロードを行うタイマーをスタートする.
        /// </summary>
        private void RunUpdateImageTimer()
        {
            // Clearing the flag on every call postpones a pending update. Only the call that
            // creates the timer sets it back to true, so a lone request fires on the first tick,
            // 50 ms later.
            doUpdateImage = false;
            if (updateImageTimer == null)
            {
                updateImageTimer = new DispatcherTimer(DispatcherPriority.Normal);
                updateImageTimer.Interval = TimeSpan.FromMilliseconds(50);
                updateImageTimer.Tick += updateImageTimer_Tick;
                doUpdateImage = true;
                updateImageTimer.Start();
            }
        }

        /// <summary>
        /// updateImageTimerのTickイベント.
        /// 時刻・波長・領域番号・各VMにJumpInfoを渡す
        /// 不要な画像を削除する
        /// 残りの画像をロードする
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void updateImageTimer_Tick(object sender, EventArgs e)
        {
            lock (updateImageTimerLockObject)
            {
                //最後に通った処理で実行する
                if (doUpdateImage)
                {
                    // The timer is stopped, unhooked and dropped before the views are updated, so
                    // the next request builds a fresh timer.
                    updateImageTimer.Stop();
                    updateImageTimer.Tick -= updateImageTimer_Tick;
                    updateImageTimer = null;
                    foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                    {
                        // The cached array holds the provider, changeCh, changeRegion and chNumber
                        // in that order, and each element is cast back here.
                        imgVM.ViewSetting_UpdateViewSettingParameter((ViewSettingProvider)viewSettingParamCache[0],
                            (bool)viewSettingParamCache[1],
                            (bool)viewSettingParamCache[2],
                            (int)viewSettingParamCache[3]);
                    }
                }
                else
                {
                    // A request arrived since the last tick, so wait one more 50 ms interval.
                    doUpdateImage = true;
                }
            }
        }

        /// <summary>
        /// Asks every image view model to rebuild its region view model;
        /// ViewSetting_ChangeAnalysisViewSetting calls this when the analysis view setting changes.
        /// </summary>
        public void UpdateRegionViewModel()
        {
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                imgVM.SetRegionViewModel();
            }
        }

        /// <summary>
        /// viewSettingのリスナー.
        /// </summary>
        /// <param name="obj"></param>
        public void ViewSetting_ChangeAnalysisViewSetting(ViewSettingProvider obj)
        {
            UpdateRegionViewModel();
        }

        #endregion ViewSettingイベントのリスナー

        #region 各Viewとの連動処理

        /// <summary>
        /// ↓↓　時間・視野・細胞　連動処理　↓↓
        /// </summary>

        /// <summary>
        /// Cellチャートからジャンプしてきた時の処理.
        /// </summary>
        public void JumpFromCellChart(List<JumpInfoItem> jumpInfos)
        {
            // A single cell means exactly one jump item holding exactly one object ID; the null
            // test inside the expression keeps this line valid before the null guard below.
            bool isSingleCell = jumpInfos != null && jumpInfos.Count == 1 && jumpInfos.First().ObjectIDs.Count == 1;

            // Null or empty input only clears highlights and leaves every view's time, field and
            // well unchanged.
            if (jumpInfos == null || jumpInfos != null && jumpInfos.Count == 0)        // 領域が存在しない場合
            {
                foreach (var img in ImageVMs)
                {
                    img.RegionControlViewModel.ResetHighlight();        // 領域ごとのハイライトをクリアしてしまう　*メモ*　不具合を回避するためこの処理を挟み込んでいる
                }
                return;
            }

            if (isSingleCell)
            {
                JumpInfoItem jumpInfo = jumpInfos.First();
                List<IImage3DViewBaseViewModel> showedImageVMs = GetShowedImageViewBaseViewModels();
                // A view corresponds when its time, well and field match the item and the item's Z
                // is 0. With a nonzero Z no view corresponds, so JumpSingleCell takes its no-match
                // path.
                IEnumerable<IImage3DViewBaseViewModel> coorespondedImageVMs = showedImageVMs.Where(vm =>
                        vm.T_Current == jumpInfo.T && vm.SelectedWellID == jumpInfo.WellID
                                && vm.F_Current == jumpInfo.F && jumpInfo.Z == 0);

                JumpSingleCell(jumpInfo, showedImageVMs, coorespondedImageVMs);
            }
            else
            {
                foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                {
                    // SingleOrDefault throws if several items match the same view's field, time
                    // and well.
                    JumpInfoItem target = jumpInfos.SingleOrDefault(jumpInfo =>
                        imgVM.F_Current == jumpInfo.F && imgVM.T_Current == jumpInfo.T && imgVM.SelectedWellID == jumpInfo.WellID && jumpInfo.Z == 0);
                    if (target != null)
                    {
                        //対象座標が見つかれば処理する
                        imgVM.JumpFromChart(target);
                    }
                    else
                    {
                        //他の時刻の情報を含んでいたとしても、今移動すべき時刻がなければ前回値を使用する
                        JumpInfoItem nowinfo = jumpInfos.First().Clone() as JumpInfoItem;
                        // The clone keeps the first item's position data but drops its object IDs,
                        // so no objects are passed to this view.
                        nowinfo.ObjectIDs.Clear();
                        nowinfo.ObjectIDs.Clear();
                        imgVM.JumpFromChart(nowinfo);
                    }
                }
            }
        }

        /// <summary>
        /// Trackingチャートからジャンプしてきた時の処理.
        /// </summary>
        public void JumpFromTrackingChart(List<JumpInfoItem> jumpInfos)
        {
            HashSet<long> usedTrackIDSet = new HashSet<long>();
            // Track IDs are pooled across all items, so repeats of one ID still count as one
            // track; null input is treated as empty here.
            foreach (var jumpInfoItem in jumpInfos ?? new List<JumpInfoItem>())
            {
                foreach (var trackId in jumpInfoItem.TrackIDs)
                {
                    usedTrackIDSet.Add(trackId);
                }
            }
            // True only when exactly one distinct track ID appears, however many items carry it.
            bool isOnlyOneTrakID = usedTrackIDSet.Count == 1;

            if (jumpInfos == null || jumpInfos != null && jumpInfos.Count == 0)        // 領域が存在しない場合
            {
                foreach (var img in ImageVMs)
                {
                    img.RegionControlViewModel.ResetHighlight();        // 領域ごとのハイライトをクリアしてしまう　*メモ*　不具合を回避するためこの処理を挟み込んでいる
                }
                return;
            }

            if (isOnlyOneTrakID)
            {
                JumpInfoItem jumpInfo = jumpInfos.First();
                // Fetches every object recorded for the first item's first track ID and collects
                // their time points, so a view showing any time on that track counts as
                // corresponding.
                List<IFeatureData> r = ChartViewModelBase.featureDBChartManager.GetObjectDataInTrackingNumber(jumpInfo.SourceName, jumpInfo.TrackIDs.First());
                HashSet<int> times = new HashSet<int>();
                foreach (var feature in r)
                {
                    times.Add((int)feature.DataDic[ObjectData.GetTimePointColumnName()]);
                }

                List<IImage3DViewBaseViewModel> showedImageVMs = GetShowedImageViewBaseViewModels();
                // Same match as the cell chart path, except that the view's time may be any time
                // point of the track.
                IEnumerable<IImage3DViewBaseViewModel> coorespondedImageVMs = showedImageVMs.Where(vm =>
                        times.Contains(vm.T_Current) && vm.SelectedWellID == jumpInfo.WellID
                                && vm.F_Current == jumpInfo.F && jumpInfo.Z == 0);

                JumpSingleCell(jumpInfo, showedImageVMs, coorespondedImageVMs);
            }
            else
            {
                foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
                {
                    // Items that match the view's field and well with Z 0 are ordered by time, and
                    // the earliest one is used.
                    var query = from item in jumpInfos
                                where imgVM.F_Current == item.F && imgVM.SelectedWellID == item.WellID && item.Z == 0
                                orderby item.T
                                select item;

                    if (query != null && query.Count() > 0)        //　ここで対象タイムポイントを取得するようにしている
                    {
                        imgVM.JumpFromChart(query.First());
                    }
                    else            //　存在しないタイムポイントの場合は　そのImageVMを変更しない　例外回避用
                    {
                        //他の時刻の情報を含んでいたとしても、今移動すべき時刻がなければ前回値を使用する
                        JumpInfoItem nowinfo = jumpInfos.First().Clone() as JumpInfoItem;
                        // As in the cell chart path, the fallback is the first item without object
                        // IDs.
                        nowinfo.ObjectIDs.Clear();
                        nowinfo.ObjectIDs.Clear();
                        imgVM.JumpFromChart(nowinfo);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by both chart jump paths: showedImageVMs are the views to update, and
        /// coorespondedImageVMs are those already at the jump's time, field and well.
        /// </summary>
        private static void JumpSingleCell(JumpInfoItem jumpInfo,
            List<IImage3DViewBaseViewModel> showedImageVMs,
            IEnumerable<IImage3DViewBaseViewModel> coorespondedImageVMs)
        {
            // When no view corresponds, only the current shown view is forced to the jump's time,
            // field, well and Z; the others get a copy without object IDs.
            if (coorespondedImageVMs == null || coorespondedImageVMs.Count() == 0)
            {
                // SingleOrDefault throws if several shown views are current. With none current,
                // every shown view gets the cleared copy and none is forced or zoomed.
                IImage3DViewBaseViewModel currentVM = showedImageVMs.SingleOrDefault(item => item.IsCurrent);

                foreach (var vm in showedImageVMs)
                {
                    // The zoom rectangle is read only after the forced update and the jump have
                    // run for this view.
                    if (currentVM != null && vm == currentVM)
                    {
                        // 起点となる画像ビューを描画
                        currentVM.UpdateImageForcedForJumpFromChart(jumpInfo.T, jumpInfo.F, jumpInfo.WellID, jumpInfo.Z);
                        // 移動（スライス位置）を描画
                        currentVM.JumpFromChart(jumpInfo);

                        // 組織領域を拡大・移動
                        Rect size = currentVM.GetRectOfHighlightedRegion();
                        currentVM.MoveToSingleRegion(size);
                    }
                    else
                    {
                        // 移動（スライス位置）を描画
                        JumpInfoItem nowinfo = jumpInfo.Clone() as JumpInfoItem;
                        nowinfo.ObjectIDs.Clear();
                        nowinfo.ObjectIDs.Clear();
                        vm.JumpFromChart(nowinfo);
                    }
                }
            }
            else
            {
                // When at least one view corresponds, every shown view, not only the matching
                // ones, gets the full item and zooms to its highlighted region.
                foreach (IImage3DViewBaseViewModel vm in showedImageVMs)
                {
                    // 組織領域を拡大・移動
                    vm.JumpFromChart(jumpInfo);
                    Rect size = vm.GetRectOfHighlightedRegion();
                    vm.MoveToSingleRegion(size);
                }
            }
        }

        /// <summary>
        /// ↑↑　時間・視野・細胞　連動処理　↑↑
        /// </summary>

        #endregion 各Viewとの連動処理

        #region 帳票出力用
        /// <summary>
        /// Image3DViewの帳票スナップショット印刷ボタンのコマンド.
        /// </summary>
        public ICommand ReportSnapShotCommand
        {
            get
            {
                // Reuses the report view model's command; the cast requires it to be a plain
                // RelayCommand.
                if (reportSnapShotCommand == null)
                { reportSnapShotCommand = (RelayCommand)multiImageViewModel.ReportSnapShotCommand; }
                return reportSnapShotCommand;
            }
        }

        /// <summary>
        /// Image3DViewの帳票ムービー書き出しボタンのコマンド.
        /// </summary>
        public ICommand ReportMovieCommand
        {
            get
            {
                if (reportMovieCommand == null)
                {
                    reportMovieCommand = new RelayCommand(() =>
                    {
                        // Sync mode is on only for the duration of the export call. Update is
                        // handed to the exporter as its time callback and sets every view's time
                        // point.
                        SetIsSyncModeFromUpdateImage(true);
                        multiImageViewModel.ExecuteReportMovieCommand(Update);
                        SetIsSyncModeFromUpdateImage(false);
                    }, () => multiImageViewModel.ReportMovieCommand.CanExecute(null));
                }
                return reportMovieCommand;
            }
        }


        /// <summary>
        /// 更新Actionにて時刻を拾うメソッド.
        /// </summary>
        public void Update(int time)
        {
            UpdateImageT(time);
        }
        #endregion

        /// <summary>
        /// Image表示非表示czリスナー.
        /// </summary>
        public void BarClosing()
        {
            // Moves the panel up by 30 units into the hidden bar's space, then hides each view's
            // scroll bars and location control.
            Margin = new Thickness(0, -30, 0, 0);
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                imgVM.ScrollBarVisibility = ScrollBarVisibility.Hidden;
                imgVM.ImageLocationControlVisibility = Visibility.Collapsed;
            }
            // Writes the field instead of IsHideBar so the per-view loop is not repeated; the
            // notification keeps bindings in step.
            isHideBar = true;
            RaisePropertyChanged("IsHideBar");
        }

        /// <summary>
        /// Image表示非表示czリスナー.
        /// </summary>
        public void BarOpening()
        {
            // Mirror of BarClosing: restores a zero margin and shows each view's scroll bars and
            // location control again.
            Margin = new Thickness(0, 0, 0, 0);
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                imgVM.ScrollBarVisibility = ScrollBarVisibility.Auto;
                imgVM.ImageLocationControlVisibility = Visibility.Visible;
            }
            isHideBar = false;
            RaisePropertyChanged("IsHideBar");
        }

        /// <summary>
        /// ベース画像のSyncモードを更新する.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetIsSyncModeFromUpdateImage(bool value)
        {
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                imgVM.IsSyncModeFromUpdateImage = value;
            }
        }

        /// <summary>
        /// 表示するWellリストを取得する
        /// （帳票出力で使用する）
        /// </summary>
        /// <returns></returns>
        public HashSet<MeasurementWell> GetShowWellList()
        {
            //所属するwellを重複なく洗い出す
            HashSet<MeasurementWell> hsMesWell = new HashSet<MeasurementWell>();
            // Only the shown views count, and the set drops duplicate wells, so two views on one
            // well yield one entry.
            List<IImage3DViewBaseViewModel> showedImageVMs = GetShowedImageViewBaseViewModels();

            foreach (var imgVM in showedImageVMs)
            {
                hsMesWell.Add(imgVM.SelectWell);
            }

            return hsMesWell;
        }


        /// <summary>
        /// trackingChartからのダブルクリックで3DViewerが更新されない問題（5.5.2）から、いらないかもしれないが保存しておく
        /// </summary>
        /// <param name="time"></param>
        public void MainWindowCursor_ChangeTime(int time)
        {
            // Time, field and well cursor changes apply only to the shown views, unlike
            // UpdateImageT, which covers all of them.
            List<IImage3DViewBaseViewModel> showedImageVMs = GetShowedImageViewBaseViewModels();
            foreach (var imgVM in showedImageVMs)
            {
                imgVM.T_Current = time;
            }
        }

        /// <summary>
        /// Zのみクラスがないので何もしない
        /// </summary>
        /// <param name="z"></param>
        public void MainWindowCursor_ChangeZ(int z)
        {
        }

        public void MainWindowCursor_ChangeField(int field)
        {
            List<IImage3DViewBaseViewModel> showedImageVMs = GetShowedImageViewBaseViewModels();
            foreach (var imgVM in showedImageVMs)
            {
                imgVM.F_Current = field;
            }
        }

        public void MainWindowCursor_ChangeWell(int wellID)
        {
            List<IImage3DViewBaseViewModel> showedImageVMs = GetShowedImageViewBaseViewModels();
            foreach (var imgVM in showedImageVMs)
            {
                imgVM.SelectedWellID = wellID;
            }
        }

        #region 自動再生
        /// <summary>
        /// PF Auto Rotate.
        /// </summary>
        private void AutoPlayCommandExecute_Start()
        {
            // When the timer is not running, StopAutoPlay first sets IsAutoPlaying to false before
            // StartAutoPlay sets it to true; a running timer is simply started again.
            if (!autoDispatcherTimer.IsEnabled)
            {
                StopAutoPlay();
            }
            StartAutoPlay();
        }

        private void AutoPlayCommandExecute_Stop()
        {
            StopAutoPlay();
        }
        private void AutoPlayCommandExecute_Speed()
        {
            // Goes through the setter, which wraps 5 back to 1 and updates the timer interval.
            AutoPlaySpeed++;
        }


        /// <summary>
        /// Starts the automatic play.
        /// </summary>
        private void StartAutoPlay()
        {
            // Start's CanExecute reads IsAutoPlaying, so Start reports disabled while playback
            // runs.
            autoDispatcherTimer.Start();
            IsAutoPlaying = true;
        }

        /// <summary>
        /// Stops the automatic play.
        /// </summary>
        public void StopAutoPlay()
        {
            // CheckControlEnable also calls this, so every enabled state check halts rotation.
            autoDispatcherTimer.Stop();
            IsAutoPlaying = false;
        }

        /// <summary>
        /// Dispatcers the timer tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {

            // Angle is not advanced here; each tick hands the bound Angle to every view's
            // UpdateRotation.
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                imgVM.UpdateRotation(Angle);
            }
        }
        #endregion

        /// <summary>
        /// ThumbnailImageView側の、一覧の1画像ごとのボタンがクリックされたときの挙動.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="wellCol">The well col.</param>
        /// <param name="wellRow">The well row.</param>
        /// <param name="t">The time.</param>
        /// <param name="f">The field.</param>
        /// <param name="z">The z.</param>
        public void JumpFromThumbnailImageView(int? label, int wellCol, int wellRow, int t, int f, int z)
        {
            var vm = default(IImage3DViewBaseViewModel);
            if (label == null)
            {
                // With no label the current view is used, falling back to the first view.
                vm = GetCurrentImageViewBaseViewModel();    // 現在のImage番号を得る
            }
            else
            {
                // Labels are 1-based, matching the Number each view gets in the constructor.
                vm = ImageVMs[label.Value - 1];
            }

            // Single throws unless exactly one well in the view's container info has this row and
            // column.
            int WellID = vm.ContainerInfo.Item2.Single(w => w.Well.Row == wellRow && w.Well.Column == wellCol).WellID;
            vm.UpdateImageForcedForJumpFromChart(t, f, WellID, z);
        }

        /// <summary>
        /// MultiViewの出力コマンドを実行する。.
        /// </summary>
        public Func<Tuple<FrameworkElement, Int32Rect>> GetFrameworkElement
        {
            // Kept on the report view model rather than in a field of this class.
            get { return multiImageViewModel.GetFrameworkElement; }
            set { multiImageViewModel.GetFrameworkElement = value; }
        }

        /// <summary>
        /// Image3DViewer終了時
        /// </summary>
        public void Dispose()
        {
            //使用しているイベントを削除する

            //ディスパッチでリロードタイマーの削除
            autoDispatcherTimer.Tick -= DispatcherTimer_Tick;
            //Provider系データリスナー削除
            contrastSettingViewModel.UpdateAnalysisViewSetting -= contrastSettingViewModel_UpdateAnalysisViewSetting;

            // Removes each handler the constructor attached before disposing the view, so a
            // disposed view no longer calls back into this object.
            foreach (IImage3DViewBaseViewModel imgVM in ImageVMs)
            {
                imgVM.JumpInfoItems_Changed -= JumpInfoItemsChanged;
                imgVM.ImageScale_Changed -= ImageScale_Changed;
                // PV色属性強化
                imgVM.ZMinMax_Changed -= ZMinMaxChanged;
                imgVM.ZStep_Changed -= ZStepChanged;
                imgVM.Dispose();
            }

            //帳票出力
            multiImageViewModel.Dispose();
        }
        #endregion プロパティ
    }
}
