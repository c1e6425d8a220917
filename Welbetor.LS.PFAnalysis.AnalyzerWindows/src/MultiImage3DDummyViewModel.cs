/*
 * Implements IMultiImage3DViewModel without holding any viewer state of its own. Its provider
 * properties read through to AppProvider.Current each time, and RecognizeCommand and
 * SaveViewSettingCommand come from the shared WindowItemProvider.ViewCommands. The remaining
 * properties return fixed values and drop whatever is assigned. Its own RelayCommands are made on
 * first read, do nothing, and can always execute. Its methods either do nothing or return null.
 * ImageVMs is a collection created with the instance that nothing here fills, and
 * GetFrameworkElement is the only member that stores an assigned value.
 */
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using TimeStampControl = Welbetor.LS.PFAnalysis.AnalyzerWindows.TimeStampControlView;
using Welbetor.LS.PFAnalysis.Reporter;
using Welbetor.LS.Show;
using Welbetor.LS.PFImage;
using Welbetor.LS.PFImage.Helper;
using Welbetor.LS.PFImage.AxesScaleBar;
using Welbetor.LS.PFImage.Drawing;
using Welbetor.LS.PFView;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class MultiImage3DDummyViewModel : ViewModelBase, IMultiImage3DViewModel, IDisposable
    {
        #region ■プロパティ

        /// <summary>
        /// Each provider property reads AppProvider.Current on every access and caches nothing, so
        /// it returns whatever instance is current at that moment.
        /// </summary>
        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }
        public SettingProvider SettingProvider
        {
            get { return AppProvider.Current.SettingProvider; }
        }
        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }
        public LogProvider Logger
        {
            get { return AppProvider.Current.Logger; }
        }
        public SingleAnalysisProvider Analyzer
        {
            get { return AppProvider.Current.Analyzer; }
        }
        public BatchJobProvider BatchJobProvider
        {
            get { return AppProvider.Current.BatchJobProvider; }
        }
        public AutoAnalysisProvider AutoAnalysisProvider
        {
            get { return AppProvider.Current.AutoAnalysisProvider; }
        }
        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// Always false, and assignments are ignored; MultiImage3DViewControl's scale-change
        /// handler returns at once when this is false.
        /// </summary>
        public bool IsScaleSync { get { return false; } set { } }

        /// <summary>
        /// These three sub-view-models read as null and discard assignments, so anything bound to
        /// them has no source object.
        /// </summary>
        public ContrastSettingViewModel3D ContrastSettingViewModel { get { return null; } set { } }
        public RegionViewSettingControlViewModel RegionViewSettingViewModel { get { return null; } set { } }
        public ImageLocationParameterViewModel ImageLocationParameterViewModel { get { return null; } set { } }
        /// <summary>
        /// Created once with the instance and never filled or replaced here, so it stays empty
        /// unless a caller adds items to the returned collection.
        /// </summary>
        private ObservableCollection<IImage3DViewBaseViewModel> imageVMs = new ObservableCollection<IImage3DViewBaseViewModel>();

        public ObservableCollection<IImage3DViewBaseViewModel> ImageVMs
        {
            get
            {
                return imageVMs;
            }
            // Assignments are dropped, so ImageVMs keeps returning the same collection;
            // MultiImage3DViewControl reads its items by index to set each child control's data
            // context.
            set
            {
            }
        }

        



        /// <summary>
        /// Always 1; MultiImage3DViewControl compares SelectedIndex with the intensity image tab
        /// value to decide which child controls count as shown.
        /// </summary>
        public int SelectedIndex { get { return 1; } set { } }

        /// <summary>
        /// A new zero Thickness is built on each read, and assigned margins are ignored.
        /// </summary>
        public Thickness Margin { get { return new Thickness(0, 0, 0, 0); } set { } }

        /// <summary>
        /// The visibility and enable flags are fixed: bar and property panel hidden, controls
        /// disabled, view setting not shown.
        /// </summary>
        public bool IsHideBar { get { return true; } set { } }

        public bool IsHideProperty { get { return true; } set { } }

        public bool IsControlEnable { get { return false; } set { } }

        public bool ShowViewSetting { get { return false; } set { } }

        public int MainPanelGridColumnSpanOfImageViewer { get { return 1; } }

        /// <summary>
        /// Volume rendering and playback values are fixed at 1 and autoplay at false; their setters
        /// discard their input.
        /// </summary>
        public int VolumeSlice { get { return 1; } set { } }

        public int VolumeIntensity { get { return 1; } set { } }

        public int VolumeOpacity { get { return 1; } set { } }

        public int Angle { get { return 1; } set { } }

        public int Interval { get { return 1; } set { } }

        public int AutoPlaySpeed { get { return 1; } set { } }

        public bool IsAutoPlaying { get { return false; } set { } }

        /// <summary>
        /// Taken from the shared WindowItemProvider.ViewCommands on each read, so executing it runs
        /// the common view command, not one owned by this class.
        /// </summary>
        public ICommand RecognizeCommand
        {
            get
            {
                return WindowItemProvider.ViewCommands.RecognizeCommand;
            }
        }

        public ICommand SaveViewSettingCommand
        {
            get
            {
                return WindowItemProvider.ViewCommands.SaveViewSettingCommand;
            }
        }

        //------------------------------
        #region ●自動回転コマンド
        RelayCommand<string> autoRotatePlayCommand;  // 書き込み禁止
        public ICommand AutoRotatePlayCommand
        {
            get
            {
                // Made on first read and reused after that; the action ignores its string
                // parameter and the can-execute check always returns true.
                if (autoRotatePlayCommand == null)
                {
                    autoRotatePlayCommand = new RelayCommand<string>((param) =>
                    {
                    },
                 (param) =>
                 {
                     return true;
                 });
                }

                return autoRotatePlayCommand;
            }
        }
        #endregion RelayCommand

        //------------------------------
        #region ●回転位置を元に戻すコマンド
        RelayCommand resetPositionCommand; //書き込み禁止

        public ICommand ResetPositionCommand
        {
            get
            {
                // Built lazily like the other commands; its action does nothing and it can always
                // execute.
                if (resetPositionCommand == null)
                {
                    resetPositionCommand = new RelayCommand(() =>
                    {
                    },
                 () =>
                 {
                     return true;
                 });
                }

                return resetPositionCommand;
            }
        }
        #endregion RelayCommand

        /// <summary>
        /// The Z range is fixed, with ZStep, Z_Min and Z_Max all 1.
        /// </summary>
        public int ZStep { get { return 1; } set { } }

        public int Z_Min { get { return 1; } set { } }

        public int Z_Max { get { return 1; } set { } }

        #endregion ■プロパティ


        #region ■コマンド
        #endregion ■コマンド

        #region ■公開するイベント
        /// <summary>
        /// Starts with a no-op handler so raising it needs no null check even without subscribers;
        /// nothing in this class raises it.
        /// </summary>
        public event Action<List<JumpInfoItem>> JumpInfoItems_Changed = item => { };
        #endregion ■公開するイベント


        #region ■publicメソッド
        /// <summary>
        /// The lifecycle, update, jump and cursor methods accept their arguments and do nothing.
        /// </summary>
        public void CheckControlEnable()
        {

        }
        public void Initialize(bool isReset = true, bool updateImage = true)
        {

      
        }

        public void InitializeIsCurrent()
        {
          
        }

        public void Reset()
        {
       
        }

        /// <summary>
        /// Returns null rather than an object, so callers must test the result before using it.
        /// </summary>
        public IImage3DViewBaseViewModel GetCurrentImageViewBaseViewModel()
        {
            return null;
        }
        /// <summary>
        /// Returns null, not an empty list, so a caller must check for null before iterating.
        /// </summary>
        public List<IImage3DViewBaseViewModel> GetShowedImageViewBaseViewModels()
        {
            return null;
        }

        public void UpdateRegionViewModel()
        {

        }

        public void JumpFromCellChart(List<JumpInfoItem> jumpInfos)
        {

        }

        public void JumpFromTrackingChart(List<JumpInfoItem> jumpInfos)
        {

        }
        #endregion ■publicメソッド

        #region ■イベント処理

        //---------------------------------
        #region 解析設定変更イベント　AnalysisViewSetting_ChangeAnalysisViewSetting
        public void ViewSetting_ChangeAnalysisViewSetting(ViewSettingProvider obj)
        {
    
         }
        #endregion 解析設定変更イベント　AnalysisViewSetting_ChangeAnalysisViewSetting
        
        
        //---------------------------------
        #region パラメータ変更イベント　
        public void ViewSetting_UpdateViewSettingParameter(ViewSettingProvider obj, bool changeCh, bool changeRegion, int chNumber)
        {

          
        }
        #endregion パラメータ変更イベント
        
        ////---------------------------------
        #region 画像解析コマンド
        RelayCommand reportSnapShotCommand;
        /// <summary>
        /// The snapshot and movie report commands follow the same lazy pattern: built once on first
        /// read, with no action, and always executable.
        /// </summary>
        public ICommand ReportSnapShotCommand
        {
            get
            {
                if (reportSnapShotCommand == null)
                {
                    reportSnapShotCommand = new RelayCommand(() =>
                    {
                    },
                    () =>
                    {

                        return true;
                    });
                }


                return reportSnapShotCommand;
            }
        }

        RelayCommand reportMovieCommand;
        public ICommand ReportMovieCommand
        {
            get
            {
                if (reportMovieCommand == null)
                {
                    reportMovieCommand = new RelayCommand(() =>
                    {
                    },
                    () =>
                    {

                        return true;
                    });
                }


                return reportMovieCommand;
            }
        }
        #endregion 画像解析コマンド





        #region コンポーネント制御


        #region 呼び出し制御

        public void Update(int time)
        {
         
        }

        public void BarClosing()
        {
        }

        public void BarOpening()
        {

        }
        #endregion


        #region イベントハンドラー

        /// <summary>
        /// Returns null, not an empty set.
        /// </summary>
        public HashSet<MeasurementWell> GetShowWellList()
        {
            return null;
        }

        public void MainWindowCursor_ChangeTime(int time)
        {
        }
        public void MainWindowCursor_ChangeZ(int z)
        {

         
        }
        public void MainWindowCursor_ChangeField(int field)
        {

        }

        public void MainWindowCursor_ChangeWell(int wellID)
        {
        }
        #endregion
        #endregion
        #endregion


        #region ■IDisposable の実装

        /// <summary>
        /// Does nothing, since the class holds no disposable fields.
        /// </summary>
        public void Dispose()
        {
    
        }
        #endregion ■IDisposable の実装



        public void Stop()
        {
        }
        public void StopAutoPlay()
        {
        }

        public void JumpFromThumbnailImageView(int? label, int wellCol, int wellRow, int t, int f, int z)
        {
          
        }

        /// <summary>
        /// Stays null until assigned. MultiImage3DViewControl sets it to its GetFrameworkElemnt
        /// method when this view model becomes its data context with the 3D viewer enabled, so
        /// invoking it then returns the image panel and its pixel rectangle.
        /// </summary>
        public Func<Tuple<FrameworkElement, Int32Rect>> GetFrameworkElement { get; set; }
    
    }

}
