/*
 * Coordinates the navigation pane beside the image view. It owns the analysis range, assemble and
 * image viewer navigator view models, passes through the shared analyze and template commands, and
 * keeps the image viewer navigator's position in sync with the image view's. Initialize attaches
 * an image view model, then initializes the three navigators; the range navigator receives
 * delegates that read the image view's current field, timepoint and Z. Position changes travel
 * both ways: from the navigator through ImageViewerNavigator_Change_Location to the image view,
 * and from the image view's Change_Location event back to the navigator. The suspendChangeLocation
 * flag is set around each such update, so a change echoed back during it is ignored rather than
 * bouncing between the two.
 */
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.ImageLocationControl;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class NavigationViewerViewModel : ViewModelBase, System.IDisposable
    {
        #region 親ウィンドウからの操作
        /// <summary>
        /// 表示位置位置ずれ量表示処理を抑止するか
        /// </summary>
        bool suspendChangeLocation = false;


        /// <summary>
        /// The template and cache commands, like the analysis commands below, are the shared
        /// instances from the window item's ViewCommands.
        /// </summary>
        public ICommand TemplateLoadCommand { get { return WindowItemProvider.ViewCommands.TemplateLoadCommand; } }
        public ICommand TemplateSaveCommand { get { return WindowItemProvider.ViewCommands.TemplateSaveCommand; } }
        public ICommand OpenDataFromCacheCommand { get { return WindowItemProvider.ViewCommands.OpenDataFromCacheCommand; } }

        #region コマンド
        /// <summary>
        /// プレビュー解析コマンド
        /// </summary>
        public ICommand PreviewAnalyzeCommand
        {
            get { return WindowItemProvider.ViewCommands.PreviewAnalyzeCommand; }
        }

        /// <summary>
        /// バッチ解析コマンド
        /// </summary>
        public ICommand AnalyzeBatchCommand
        {
            get { return WindowItemProvider.ViewCommands.AnalyzeBatchCommand; }
        }

        /// <summary>
        /// 解析コマンド
        /// </summary>
        public ICommand AnalyzeAnalyzeCommand
        {
            get { return WindowItemProvider.ViewCommands.AnalyzeAnalyzeCommand; }
        }
        #endregion

        /// <summary>
        /// 画像表示ウィンドウのVM
        /// </summary>
        ImageViewBaseViewModel imageViewBaseViewModel;

        #endregion

        #region プロパティ

        /// <summary>
        /// アカウント情報
        /// </summary>
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        AnalysisRangeNavigatorViewModel analysisRangeNavigatorViewModel=new AnalysisRangeNavigatorViewModel();
        AssembleNavigatorViewModel assembleNavigatorViewModel=new AssembleNavigatorViewModel();
        ImageViewerNavigatorViewModel imageViewerNavigatorViewModel=new ImageViewerNavigatorViewModel();
        public SingleAnalysisProvider Analyzer { get { return AppProvider.Current.Analyzer; } }

        /// <summary>
        /// 解析範囲 窓のVM
        /// </summary>
        public AnalysisRangeNavigatorViewModel AnalysisRangeNavigatorViewModel
        {
            get { return analysisRangeNavigatorViewModel; }
            set { analysisRangeNavigatorViewModel = value; RaisePropertyChanged("AnalysisRangeNavigatorViewModel"); }
        }

        /// <summary>
        /// アセンブル 窓のVM
        /// </summary>
        public AssembleNavigatorViewModel AssembleNavigatorViewModel
        {
            get { return assembleNavigatorViewModel; }
            set
            {
                assembleNavigatorViewModel = value;
                RaisePropertyChanged("AssembleNavigatorViewModel");
            }
        }

        /// <summary>
        /// 画像表示 窓のVM
        /// </summary>
        public ImageViewerNavigatorViewModel ImageViewerNavigatorViewModel
        {
            get { return imageViewerNavigatorViewModel; }
            set
            {
                imageViewerNavigatorViewModel = value;
                RaisePropertyChanged("ImageViewerNavigatorViewModel");
            }
        }

        /// <summary>
        /// 画像表示ウィンドウのVM
        /// </summary>
        public ImageViewBaseViewModel ImageViewBaseViewModel
        {
            // The setter moves the Change_Location subscription from the previous image view model
            // to the new one, so only the currently attached view drives the navigator. Assigning
            // null simply detaches.
            get
            {
                return imageViewBaseViewModel;
            }
            set
            {
                if (imageViewBaseViewModel != null)
                {
                    imageViewBaseViewModel.Change_Location -= ImageViewBaseViewModel_Change_Location;
                }
                imageViewBaseViewModel = value;
                if (imageViewBaseViewModel != null)
                {
                    imageViewBaseViewModel.Change_Location += ImageViewBaseViewModel_Change_Location;
                }
                RaisePropertyChanged("ImageViewBaseViewModel");
            }
        }

        bool isShow = false;

        /// <summary>
        /// コントロール表示フラグ
        /// </summary>
        public bool IsShow
        {
            get { return isShow; }
            set { isShow = value; RaisePropertyChanged("IsShow"); }
        }
        #endregion

        #region 初期化
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(ImageViewBaseViewModel imageViewBaseVM, bool isReset = true)
        {

            //表示位置ずれ量表示処理を抑止する
            suspendChangeLocation = true;

            // The pane is shown only when the viewed measurement has a protocol source.
            IsShow = WindowItemProvider.ViewMeasurement.Protocol.Source != null;

            //VMコントローラー注入
            ImageViewBaseViewModel = imageViewBaseVM;

            //各ウィンドウ初期化
            AnalysisRangeNavigatorViewModel.Initialize(GetFieldIndex, GetTimepoint, GetZIndex);

            // isReset is handed only to the image viewer navigator.
            ImageViewerNavigatorViewModel.Initialize(isReset);

            // The assemble navigator initializes last. The suspend flag is then cleared outright
            // rather than restored to its value on entry, unlike in the location methods below.
            AssembleNavigatorViewModel.Initialize();


            //表示位置ずれ量表示処理を再開する
            suspendChangeLocation = false;

        }
        #endregion

        /// <summary>
        /// ImageViewerNavigatorの領域を画像表示領域に更新する
        /// </summary>
        public void UpdateImageViewerNavigator()
        {
            // Saves the flag so it can be restored afterwards. This lets the method run inside
            // another suppressed update without re-enabling location handling early.
            bool oldvalue = suspendChangeLocation;
            {
                //表示位置ずれ量表示処理を抑止する
                suspendChangeLocation = true;

                // Reads the image view's current well, timepoint, field and Z, so
                // ImageViewBaseViewModel must already be set. The navigator is moved there with
                // OperationType.Init.
                var well = ImageViewBaseViewModel.SelectWell;
                var timepoint = ImageViewBaseViewModel.T_Current;
                var field = ImageViewBaseViewModel.F_Current;
                var z = ImageViewBaseViewModel.Z_Current;
                var type = OperationType.Init;

                ImageViewerNavigatorViewModel.ChangeLocation(well, timepoint, field, z, type);
            }
            suspendChangeLocation = oldvalue;
        }

        /// <summary>
        /// Entry point for position changes made in the image viewer navigator. It returns at once
        /// while another location update is in progress.
        /// </summary>
        public void ImageViewerNavigator_Change_Location(MeasurementWell well, int timepoint, int field, int z, OperationType type)
        {
            if(suspendChangeLocation)
            {
                return;
            }
            bool oldvalue = suspendChangeLocation;
            {
                //表示位置ずれ量表示処理を抑止する
                suspendChangeLocation = true;

                // With no image view attached, nothing is updated, not even the navigator itself.
                if (ImageViewBaseViewModel != null)
                {
                    //親ウィンドウのnavigator範囲を更新する
                   
                    ImageViewerNavigatorViewModel.ChangeLocation(well, timepoint, field, z, type);

                    // The image view is always told Init, whatever the incoming type. If it raises
                    // Change_Location synchronously, the handler below finds the flag set and
                    // returns, so the change does not echo back to the navigator.
                    ImageViewBaseViewModel.ChangeLocation(well, timepoint, field, z, OperationType.Init);
                }

            }
            // Restoring rather than clearing keeps any outer suppression in force.
            suspendChangeLocation = oldvalue;

        }

        /// <summary>
        /// 表示位置が変わったイベントハンドラ
        /// </summary>
        /// <param name="well"></param>
        /// <param name="timepoint"></param>
        /// <param name="field"></param>
        /// <param name="z"></param>
        /// <param name="type"></param>
        void ImageViewBaseViewModel_Change_Location(MeasurementWell well, int timepoint, int field, int z, OperationType type)
        {
            // Skipped while a location update started here or in the navigator is still running.
            if (suspendChangeLocation)
            {
                return;
            }
            bool oldvalue = suspendChangeLocation;
            {
                //表示位置ずれ量表示処理を抑止する
                suspendChangeLocation = true;
                
                //ナビゲーションバーの位置を現在の画像位置に変更
                if (type != OperationType.Init)
                {
                    // Only changes whose type is not Init are mirrored to the navigator, which is
                    // moved with Init. Init changes from the image view, such as the one sent by
                    // ImageViewerNavigator_Change_Location, are not copied back.
                    ImageViewerNavigatorViewModel.ChangeLocation(well, timepoint, field, z, OperationType.Init);
                }
            }
            suspendChangeLocation = oldvalue;

        }

        /// <summary>
        /// These three providers back the range navigators' default selection. Each returns 1 when
        /// no image view model is attached, and otherwise the image view's current field, timepoint
        /// or Z value.
        /// </summary>
        int GetFieldIndex()
        {
            if (imageViewBaseViewModel == null) return 1;
            return ImageViewBaseViewModel.F_Current;
        }
        int GetTimepoint()
        {
            if (imageViewBaseViewModel == null) return 1;
            return ImageViewBaseViewModel.T_Current;
        }
        int GetZIndex()
        {
            if (imageViewBaseViewModel == null) return 1;
            return ImageViewBaseViewModel.Z_Current;
        }

        #region リソース開放

        /// <summary>
        /// リソース開放
        /// </summary>
        public void Dispose()
        {
            // Detaches from the image view before disposing the analysis range and image viewer
            // navigators.
            if (imageViewBaseViewModel != null)
            {
                imageViewBaseViewModel.Change_Location -= ImageViewBaseViewModel_Change_Location;
            }

            analysisRangeNavigatorViewModel.Dispose();
            imageViewerNavigatorViewModel.Dispose();
        }
        #endregion

    }
}
