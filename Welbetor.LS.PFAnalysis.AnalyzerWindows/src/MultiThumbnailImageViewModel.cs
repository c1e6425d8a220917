/*
 * Shows the measurement's images as a paged grid of thumbnails, where each grid row is one
 * displayed image view and each column is one step along the chosen dimension: field, Z, time,
 * channel or well. Load builds a ThumbnailKey for each cell, splits the keys into pages of
 * HolizontalImageCount columns and makes a PageViewModel for each page. It then builds the first
 * page; selecting any other page later calls LoadPage through that page's Load callback.
 * MakeImageViewModel runs inside a WaitProgressWindow, renders one bitmap per key and marshals
 * every change to the bound collections through the application dispatcher. It then lays the
 * thumbnails out and adds the row and column captions. ImageVMs and the caption collections are
 * shared state, cleared and refilled for each page. ReportSnapShotCommand renders the element that
 * the view supplies into a bitmap for report export.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using ControlLibrary = Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    // Inside the namespace, so that it is found before the namespace Welbetor.LS.PFImage.
    using PFImage = Welbetor.LS.PFAnalysis.Image;

    public class MultiThumbnailImageViewModel : ControlLibrary.ViewModelBase, IDisposable
    {
        /// <summary>
        /// These pass-through properties read AppProvider.Current on every access and cache
        /// nothing, so they always reflect the provider that is current at call time.
        /// </summary>
        public AccountProvider AccountProvider
        {
            get { return AppProvider.Current.AccountProvider; }
        }

        public SoftwareStatusProvider StatusProvider
        {
            get { return AppProvider.Current.StatusProvider; }
        }

        public WindowItemProvider WindowItemProvider
        {
            get { return AppProvider.Current.WindowItem; }
        }

        /// <summary>
        /// The measurement being viewed; CreateImage reads image data from it, and
        /// MakeImageViewModel reads the size dictionary from it when real-scale sync is on.
        /// </summary>
        public MeasurementDataProvider MeasurementData
        {
            get { return WindowItemProvider.ViewMeasurement; }
        }

        private MultiImageViewModel multiImageViewModel;
        /// <summary>
        /// Must be assigned before Load runs: all three key builders call
        /// GetShowedImageViewBaseViewModels on it. If it is null, the exception is caught inside
        /// the load function and shown as a message box.
        /// </summary>
        public MultiImageViewModel MultiImageViewModel
        {
            get { return multiImageViewModel; }
            set { multiImageViewModel = value; }
        }

        private ContrastSettingViewModel contrastSettingViewModel;
        public ContrastSettingViewModel ContrastSettingViewModel
        {
            get { return contrastSettingViewModel; }
            set { contrastSettingViewModel = value; }
        }

        /// <summary>
        /// Holds the thumbnails of the page currently shown. MakeImageViewModel clears and refills
        /// it, and IsVisibleEye, scale sync, layout and canvas sizing all iterate it.
        /// </summary>
        private ObservableCollection<ThumbnailViewModel> imageVMs = new ObservableCollection<ThumbnailViewModel>();
        public ObservableCollection<ThumbnailViewModel> ImageVMs
        {
            get { return imageVMs; }
            set { imageVMs = value; }
        }

        /// <summary>
        /// Holds one entry per page group from GetGropuKeys; each page's Load callback points at
        /// LoadPage until MakePageViewModel or Dispose detaches it.
        /// </summary>
        private ObservableCollection<PageViewModel> pageVMs = new ObservableCollection<PageViewModel>();
        public ObservableCollection<PageViewModel> PageVMs
        {
            get { return pageVMs; }
            set { pageVMs = value; }
        }

        /// <summary>
        /// Holds the row captions used only in Well view; CreateRowInfo fills ThumbnailRowVMs for
        /// the other views instead.
        /// </summary>
        ObservableCollection<ThumbnailWellInfomationViewModel> thumbnailWellRowVMs = new ObservableCollection<ThumbnailWellInfomationViewModel>();
        public ObservableCollection<ThumbnailWellInfomationViewModel> ThumbnailWellRowVMs
        {
            get { return thumbnailWellRowVMs; }
            set { thumbnailWellRowVMs = value; }
        }

        private ObservableCollection<ThumbnailInfomationViewModel> thumbnailRowVMs = new ObservableCollection<ThumbnailInfomationViewModel>();
        public ObservableCollection<ThumbnailInfomationViewModel> ThumbnailRowVMs
        {
            get { return thumbnailRowVMs; }
            set { thumbnailRowVMs = value; }
        }

        /// <summary>
        /// Holds one column caption per distinct column of the shown page, added by CreateColInfo
        /// after all rows are built.
        /// </summary>
        private ObservableCollection<ThumbnailColInfomationViewModel> thumbnailColVMs = new ObservableCollection<ThumbnailColInfomationViewModel>();
        public ObservableCollection<ThumbnailColInfomationViewModel> ThumbnailColVMs
        {
            get { return thumbnailColVMs; }
            set { thumbnailColVMs = value; }
        }


        /// <summary>
        /// The constructor fills this list in the order Field, Z, Time, Well, Channel, which is not
        /// the enum's declaration order.
        /// </summary>
        private List<ETViewType> viewTypes = new List<ETViewType>();
        public List<ETViewType> ViewTypes
        {
            get { return viewTypes; }
            set { viewTypes = value; }
        }

        private ETViewType selectedViewType = ETViewType.Field;
        /// <summary>
        /// Chooses the key builder in MakeKeys and the caption texts. The setter also raises
        /// IsWellMode, because that getter is derived from this value. Changing it does not rebuild
        /// anything; Load has to run again.
        /// </summary>
        public ETViewType SelectedViewType
        {
            get { return selectedViewType; }
            set
            {
                selectedViewType = value;
                RaisePropertyChanged("SelectedViewType");
                RaisePropertyChanged("IsWellMode");
            }
        }

        bool isScaleSync = true;
        /// <summary>
        /// When true, vm_ScaleChanged copies a zoom change on any thumbnail to all the others.
        /// </summary>
        public bool IsScaleSync
        {
            get { return isScaleSync; }
            set
            {
                isScaleSync = value;
                RaisePropertyChanged("IsScaleSync");
            }
        }

        int holizontalImageCount = 50;
        /// <summary>
        /// Sets the number of columns per page. GetGropuKeys divides by it, so zero raises a
        /// DivideByZeroException inside the load function. Example: 120 columns with 50 give pages
        /// 1, 2 and 3 holding 50, 50 and 20 columns.
        /// </summary>
        public int HolizontalImageCount
        {
            get { return holizontalImageCount; }
            set
            {
                holizontalImageCount = value;
                RaisePropertyChanged("HolizontalImageCount");
            }
        }

        int step = 1;
        /// <summary>
        /// Sets the stride over F/Z/T indices in MakeKeysInFZT and over well columns in
        /// MakeKeysInW. With 0 those for-loops never advance, so it has to be at least 1.
        /// </summary>
        public int Step
        {
            get { return step; }
            set
            {
                step = value;
                RaisePropertyChanged("Step");
            }
        }

        int targetSize = 256;
        /// <summary>
        /// Sets the size requested from GetImageDic in CreateImage. It is also the fallback extent
        /// for a row or column that has no measured thumbnail in MakeImageViewModel and
        /// GetLocationOffset.
        /// </summary>
        public int TargetSize
        {
            get { return targetSize; }
            set
            {
                targetSize = value;
                RaisePropertyChanged("Step");
            }
        }

        bool isSyncRealScale;
        /// <summary>
        /// When true, MakeImageViewModel loads the real image sizes and UpdateRealScale shrinks
        /// each thumbnail relative to the largest source image. When false, the size dictionary is
        /// empty, BaseWidth and BaseHeight stay 0, and ResizeScale stays 1.
        /// </summary>
        public bool IsSyncRealScale
        {
            get { return isSyncRealScale; }
            set
            {
                isSyncRealScale = value;
                RaisePropertyChanged("IsSyncRealScale");
            }
        }

        public bool isVisibleEye = true;
        /// <summary>
        /// The setter pushes the value to every existing thumbnail; thumbnails created later copy
        /// the backing field when they are constructed.
        /// </summary>
        public bool IsVisibleEye
        {
            get { return isVisibleEye; }
            set
            {
                isVisibleEye = value;
                foreach (var vm in ImageVMs)
                {
                    vm.IsVisibleEye = value;
                }
                RaisePropertyChanged("IsVisibleEye");
            }
        }

        public bool IsWellMode
        {
            get { return SelectedViewType == ETViewType.Well; }
        }

        double margin = 5;
        /// <summary>
        /// Sets the gap in pixels between cells. Caption sizes cast it to int, so a value of 5.5
        /// adds 5 there while positions use the full 5.5.
        /// </summary>
        public double Margin
        {
            get { return margin; }
            set
            {
                margin = value;
                RaisePropertyChanged("Margin");
            }
        }

        double canvasWidth;
        /// <summary>
        /// Canvas extent computed by SetCanvasSize from the right-most and bottom-most thumbnails.
        /// </summary>
        public double CanvasWidth
        {
            get { return canvasWidth; }
            set
            {
                canvasWidth = value;
                RaisePropertyChanged("CanvasWidth");
            }
        }

        double canvasHeight;
        public double CanvasHeight
        {
            get { return canvasHeight; }
            set
            {
                canvasHeight = value;
                RaisePropertyChanged("CanvasHeight");
            }
        }

        /// <summary>
        /// Raised by JumpToImageView with (label, wellCol, wellRow, T, F, Z). The empty initial
        /// handler lets it be raised when nothing is subscribed.
        /// </summary>
        public event Action<int?, int, int, int, int, int> ClickedJumpMenu = (p1, p2, p3, p4, p5, p6) => { };

        /// <summary>
        /// Initialize copies this from the protocol's channel setting ZTarget whenever a protocol
        /// source exists.
        /// </summary>
        ZTargetEnum viewZImageType;
        public ZTargetEnum ViewZImageType
        {
            get { return viewZImageType; }
            set
            {
                viewZImageType = value;
                RaisePropertyChanged("ViewZImageType");
            }
        }

        public ChannelSetting ChannelSetting
        {
            get { return WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting; }
        }

        bool isControlEnable;
        /// <summary>
        /// Set by CheckControlEnable; the class itself never recomputes it, so callers must call
        /// CheckControlEnable when login, status or source changes.
        /// </summary>
        public bool IsControlEnable
        {
            get { return isControlEnable; }
            set { isControlEnable = value; RaisePropertyChanged("IsControlEnable"); }
        }

        /// <summary>
        /// The export settings shared by ReportSnapShotCommand and GetImage. GetImage writes the
        /// element's current size into it before each render.
        /// </summary>
        PF.Utility.ImageExportSetting imageExportSetting = new PF.Utility.ImageExportSetting();

        ImageExportSettingViewModel ImageExportSettingVM = new ImageExportSettingViewModel();

        /// <summary>
        /// Selecting through the SelectedViewType property rather than the field raises both
        /// property notifications, so bound controls start on Field.
        /// </summary>
        public MultiThumbnailImageViewModel()
        {
            List<ETViewType> viewTypes = new List<ETViewType>();
            viewTypes.Add(ETViewType.Field);
            viewTypes.Add(ETViewType.Z);
            viewTypes.Add(ETViewType.Time);
            viewTypes.Add(ETViewType.Well);
            viewTypes.Add(ETViewType.Channel);
            this.ViewTypes = viewTypes;
            this.SelectedViewType = this.ViewTypes.First();
        }

        /// <summary>
        /// Uses the same three conditions as the CanExecute of ReportSnapShotCommand: logged in,
        /// idle, and a measurement source loaded.
        /// </summary>
        public void CheckControlEnable()
        {
            bool isControlEnable = AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null;
            IsControlEnable = isControlEnable;
        }

        /// <summary>
        /// Clears the thumbnails and all caption collections but keeps PageVMs. It copies ZTarget
        /// only when the protocol has a source, so a null source leaves the previous ViewZImageType
        /// in place.
        /// </summary>
        public void Initialize()
        {
            ImageVMs.Clear();
            ThumbnailWellRowVMs.Clear();
            ThumbnailRowVMs.Clear();
            ThumbnailColVMs.Clear();
            var measurementBlock = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            if (WindowItemProvider.ViewMeasurement.Protocol.Source != null)
            {
                ViewZImageType = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting.ZTarget;
            }
        }

        /// <summary>
        /// When sync is on, copies the new scale (arg2) to every thumbnail except the sender arg1;
        /// arg3 and arg4 are not read.
        /// </summary>
        void ImageScale_Changed(ThumbnailViewModel arg1, double arg2, int arg3, int arg4)
        {
            if (!IsScaleSync) { return; }
            foreach (var vm in ImageVMs)
            {
                if (vm != arg1)
                {
                    vm.Scale = arg2;
                }
            }
        }

        /// <summary>
        /// Created lazily on first access. It can execute only when the viewed measurement has a
        /// source, because the key builders read its sample container.
        /// </summary>
        public ICommand LoadCommand
        {
            get
            {
                if (loadCommand == null)
                {
                    loadCommand = new RelayCommand(() =>
                    {
                        Load();
                    }, () =>
                    {
                        return WindowItemProvider.ViewMeasurement.Source != null;
                    });
                }
                return loadCommand;
            }
        }

        RelayCommand loadCommand;
        /// <summary>
        /// Does a full rebuild: keys, then pages, then the first page's thumbnails and the canvas
        /// size, all inside one modal progress window. Any exception is turned into its message
        /// string, returned by ShowDialog and shown in a message box once the dialog has closed.
        /// </summary>
        private void Load()
        {
            WaitProgressWindow progressWindow = new WaitProgressWindow(true, false) { Owner = Application.Current.MainWindow, Title = "Load Image", Width = 250 };
            Func<Object> func = () =>
            {
                try
                {
                    List<ThumbnailKey> keys = MakeKeys();
                    Dictionary<int, List<ThumbnailKey>> groupKeyDic = GetGropuKeys(keys);
                    MakePageViewModel(groupKeyDic);
                    var firstPageVM = PageVMs.Count == 0 ? null : PageVMs.First();
                    if (firstPageVM != null)
                    {
                        // SetIsSelected is used instead of IsSelected because the IsSelected
                        // setter would call LoadPage and open a second progress window while this
                        // one is running. The page is built directly on the next line instead.
                        firstPageVM.SetIsSelected(true);
                    }
                    // With no keys, firstPageVM is null: MakeImageViewModel only clears the
                    // collections, and SetCanvasSize then sets both canvas sizes to 0.
                    MakeImageViewModel(firstPageVM, progressWindow);
                    SetCanvasSize();
                }
                catch (Exception exception)
                {
                    return exception.Message;
                }
                return null;
            };

            Object error = progressWindow.ShowDialog(func);
            if (error != null)
            {
                MessageBox.Show(ViewModelBase.GetTargetWindow(this), error.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reached from PageViewModel.IsSelected when a page is set to true. Setting the other
        /// pages to false does not call back, because the setter calls Load only for true.
        /// </summary>
        void LoadPage(PageViewModel pageVM)
        {
            foreach (PageViewModel vm in pageVMs)
            {
                if (!vm.Equals(pageVM))
                {
                    vm.IsSelected = false;
                }
            }
            // Rebuilds only this page's thumbnails and captions; the keys and pages from the last
            // Load are reused, so changes to view type, Step or HolizontalImageCount made since
            // then have no effect until Load runs again.
            WaitProgressWindow progressWindow = new WaitProgressWindow(true, false) { Owner = Application.Current.MainWindow, Title = "Make Thumbnail", Width = 250 };
            Func<Object> func = () =>
            {
                try
                {
                    MakeImageViewModel(pageVM, progressWindow);
                    SetCanvasSize();
                }
                catch (Exception exception)
                {
                    return exception.Message;
                }
                return null;
            };
            Object error = progressWindow.ShowDialog(func);
            if (error != null)
            {
                MessageBox.Show(ViewModelBase.GetTargetWindow(this), error.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Field, Z and Time share one builder; every view type other than Well, which in the enum
        /// is only Channel, falls to MakeKeysInC.
        /// </summary>
        List<ThumbnailKey> MakeKeys()
        {
            if (SelectedViewType == ETViewType.Field || SelectedViewType == ETViewType.Z || SelectedViewType == ETViewType.Time)
            {
                return MakeKeysInFZT();
            }
            else if (SelectedViewType == ETViewType.Well)
            {
                return MakeKeysInW();
            }
            else
            {
                return MakeKeysInC();
            }
        }

        /// <summary>
        /// Makes one grid row per shown image view and walks the chosen dimension from index 0
        /// below its maximum in steps of Step, storing the value 1-based. Example: F_Max 7 with
        /// Step 3 gives i = 0, 3, 6, so F = 1, 4, 7 in columns 0, 1, 2. The other two dimensions
        /// stay at the view's current values and C stays null, so all visible channels are merged.
        /// </summary>
        List<ThumbnailKey> MakeKeysInFZT()
        {
            var mode = MeasurementContainerViewModel.GetWellCaptionMode(WindowItemProvider.ViewMeasurement.Source.SampleContainer);
            List<ThumbnailKey> keys = new List<ThumbnailKey>();
            List<ImageViewBaseViewModel> ivbVMs = this.MultiImageViewModel.GetShowedImageViewBaseViewModels();
            int row = 0;
            foreach (ImageViewBaseViewModel ivbVM in ivbVMs)
            {
                // Chooses the count to walk: F_Max, Z_Max or T_Max for Field, Z or Time.
                int number = SelectedViewType == ETViewType.Field ? ivbVM.F_Max : SelectedViewType == ETViewType.Z ? ivbVM.Z_Max : ivbVM.T_Max;
                // Every key in a row shares one well, so the label is built once per view.
                string lable = WellNameConvertor.ColRowToWellName(ivbVM.SelectWell.Well.Column, ivbVM.SelectWell.Well.Row, mode, ".");
                int col = 0;
                for (int i = 0; i < number; i += Step)
                {
                    ThumbnailKey key = new ThumbnailKey()
                    {
                        Row = row,
                        Col = col,
                        F = SelectedViewType == ETViewType.Field ? i + 1 : ivbVM.F_Current,
                        T = SelectedViewType == ETViewType.Time ? i + 1 : ivbVM.T_Current,
                        Z = SelectedViewType == ETViewType.Z ? i + 1 : ivbVM.Z_Current,
                        WellCol = ivbVM.SelectWell.Well.Column,
                        WellRow = ivbVM.SelectWell.Well.Row,
                        WellLable = lable
                    };
                    keys.Add(key);
                    col++;
                }
                row++;
            }
            return keys;
        }

        /// <summary>
        /// Uses only the first shown view, for its container wells and its current F/T/Z. Grid
        /// columns follow plate columns, stepping by Step, and grid rows follow plate rows one by
        /// one. The grid covers the bounding rectangle of the container's wells, so positions
        /// inside it that have no well still get keys. First() throws when no view is shown, and
        /// the load function reports this as an error.
        /// </summary>
        List<ThumbnailKey> MakeKeysInW()
        {
            var firstIvbVM = this.MultiImageViewModel.GetShowedImageViewBaseViewModels().First();
            var mode = MeasurementContainerViewModel.GetWellCaptionMode(WindowItemProvider.ViewMeasurement.Source.SampleContainer);
            int minRow = firstIvbVM.ContainerInfo.Item2.Min(w => w.Well.Row);
            int minCol = firstIvbVM.ContainerInfo.Item2.Min(w => w.Well.Column);
            int maxRow = firstIvbVM.ContainerInfo.Item2.Max(w => w.Well.Row);
            int maxCol = firstIvbVM.ContainerInfo.Item2.Max(w => w.Well.Column);
            List<ThumbnailKey> keys = new List<ThumbnailKey>();
            int col = 0;
            // Example: wells spanning columns 1 to 12 and rows 1 to 8 with Step 2 give plate
            // columns 1, 3, …, 11, which is 6 grid columns of 8 rows.
            for (int c = minCol; c <= maxCol; c += Step)
            {
                int row = 0;
                for (int r = minRow; r <= maxRow; r++)
                {
                    string lable = WellNameConvertor.ColRowToWellName(c, r, mode, ".");
                    ThumbnailKey key = new ThumbnailKey()
                    {
                        Row = row,
                        Col = col,
                        F = firstIvbVM.F_Current,
                        T = firstIvbVM.T_Current,
                        Z = firstIvbVM.Z_Current,
                        WellCol = c,
                        WellRow = r,
                        WellLable = lable
                    };
                    keys.Add(key);
                    row++;
                }
                col++;
            }
            return keys;
        }

        /// <summary>
        /// Makes one grid row per shown view and one column per visible channel of the view setting
        /// list. A hidden channel takes no column index, so the columns stay contiguous. Setting C
        /// makes GetRBGImage render only that channel.
        /// </summary>
        List<ThumbnailKey> MakeKeysInC()
        {
            List<ThumbnailKey> keys = new List<ThumbnailKey>();
            var mode = MeasurementContainerViewModel.GetWellCaptionMode(WindowItemProvider.ViewMeasurement.Source.SampleContainer);
            var mBlock = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            var list = WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(this.ChannelSetting, mBlock, false);
            List<ImageViewBaseViewModel> ivbVMs = this.MultiImageViewModel.GetShowedImageViewBaseViewModels();
            int row = 0;
            foreach (ImageViewBaseViewModel ivbVM in ivbVMs)
            {
                int col = 0;
                foreach (var tuple in list)
                {
                    if (tuple.Item2.IsVisible)
                    {
                        string lable = WellNameConvertor.ColRowToWellName(ivbVM.SelectWell.Well.Column, ivbVM.SelectWell.Well.Row, mode, ".");
                        ThumbnailKey key = new ThumbnailKey()
                        {
                            Row = row,
                            Col = col,
                            F = ivbVM.F_Current,
                            T = ivbVM.T_Current,
                            Z = ivbVM.Z_Current,
                            C = tuple.Item2.Ch,
                            WellCol = ivbVM.SelectWell.Well.Column,
                            WellRow = ivbVM.SelectWell.Well.Row,
                            WellLable = lable
                        };
                        keys.Add(key);
                        col++;
                    }
                }
                row++;
            }
            return keys;
        }

        /// <summary>
        /// Assigns each key to the 1-based page Col / HolizontalImageCount + 1 and rewrites Col in
        /// place to its position within that page. Example: Col 57 with 50 goes to page 2 with Col
        /// 7. Because the keys are changed in place, a key list must not be grouped twice. Row is
        /// untouched, so every page keeps the full set of rows.
        /// </summary>
        Dictionary<int, List<ThumbnailKey>> GetGropuKeys(List<ThumbnailKey> keys)
        {
            Dictionary<int, List<ThumbnailKey>> dic = new Dictionary<int, List<ThumbnailKey>>();
            foreach (var key in keys)
            {
                int groupKey = (key.Col / HolizontalImageCount) + 1;
                key.Col = key.Col % HolizontalImageCount;
                if (!dic.ContainsKey(groupKey))
                {
                    dic.Add(groupKey, new List<ThumbnailKey>());
                }
                dic[groupKey].Add(key);
            }
            return dic;
        }

        void MakePageViewModel(Dictionary<int, List<ThumbnailKey>> groupKeyDic)
        {
            // PageVMs is bound to the UI, so it is rebuilt on the dispatcher thread.
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                foreach (var vm in this.PageVMs)
                {
                    // Detaching Load from the old pages keeps a stale page from calling LoadPage
                    // if it is selected after being replaced.
                    vm.Load = null;
                }
                this.PageVMs.Clear();
                foreach (var kvp in groupKeyDic)
                {
                    // Text is the page number from GetGropuKeys; Info shows the range that page
                    // covers, from CreatePageInfo.
                    PageViewModel vm = new PageViewModel()
                    {
                        Text = kvp.Key.ToString(),
                        Keys = kvp.Value,
                        IsSelected = false,
                        Info = CreatePageInfo(kvp.Value),
                        Load = this.LoadPage
                    };
                    this.PageVMs.Add(vm);
                }
            }));
        }

        /// <summary>
        /// Rebuilds the thumbnails of one page. Bound collections are cleared on the dispatcher,
        /// then rows are processed in ascending Row order and columns within a row in ascending Col
        /// order. Bitmaps are rendered outside the dispatcher call, while view-model creation and
        /// collection changes happen inside it. The Left and Top set at creation are provisional:
        /// after each row, UpdateImageLocation recomputes every position from the per-row and
        /// per-column maxima.
        /// </summary>
        void MakeImageViewModel(PageViewModel pageViewModel, WaitProgressWindow waitProgressWindow)
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                foreach (var vm in this.ImageVMs)
                {
                    vm.ScaleChanged -= vm_ScaleChanged;
                }
                this.ImageVMs.Clear();
                this.ThumbnailWellRowVMs.Clear();
                this.ThumbnailRowVMs.Clear();
                this.ThumbnailColVMs.Clear();
            }));
            if (pageViewModel == null)
            {
                return;
            }

            // The real source sizes are needed only for real-scale sync; otherwise an empty
            // dictionary leaves every BaseWidth and BaseHeight at 0.
            Dictionary<int, PFData.MetaData.ImageSize> sizeDic = IsSyncRealScale ? MeasurementData.GetImageSizeDic() : new Dictionary<int, PFData.MetaData.ImageSize>();
            int maxWidth = 0;
            int maxHeight = 0;
            double offsetHeight = 0;
            int preRow = -1;
            int count = 1;
            foreach (var keys in pageViewModel.Keys.GroupBy(key => key.Row).OrderBy(g => g.Key))
            {
                // A row number missing between the previous row and this one reserves one
                // threshold height: the tallest bitmap so far, or targetSize before any bitmap
                // exists. Example: rows 0 then 2 with a tallest bitmap of 200 add one extra 200
                // before row 2.
                int threshold = maxHeight == 0 ? targetSize : maxHeight;
                offsetHeight += (keys.Key - preRow - 1) * threshold;
                int maxHeightOfCol = 0;
                foreach (var key in keys.OrderBy(key => key.Col))
                {
                    int baseWidth, baseHeight;
                    // CreateImage returns null when there is no image data; that key then gets no
                    // thumbnail, but count still advances so the progress keeps matching the key
                    // total.
                    BitmapSource bitmap = CreateImage(MeasurementData, key.WellCol, key.WellRow, key.T, key.F, key.Z, ChannelSetting, key.C, sizeDic, out baseWidth, out baseHeight);
                    string info = CreateImageInfo(key);
                    string wellInfoOnImage = null;
                    if (SelectedViewType == ETViewType.Well)
                    {
                        wellInfoOnImage = CreateWellInfoOnImage(key);
                    }
                    if (bitmap != null)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            if (maxWidth < bitmap.PixelWidth)
                            {
                                maxWidth = bitmap.PixelWidth;
                            }
                            if (maxHeight < bitmap.PixelHeight)
                            {
                                maxHeight = bitmap.PixelHeight;
                            }
                            if (maxHeightOfCol < bitmap.PixelHeight)
                            {
                                maxHeightOfCol = bitmap.PixelHeight;
                            }
                            // Freezing makes the bitmap read-only, which WPF requires before a
                            // Freezable can be used from threads other than the one that owns it.
                            bitmap.Freeze();
                            ThumbnailViewModel vm = new ThumbnailViewModel()
                            {
                                ThumbnailKey = key,
                                BitmapSource = bitmap,
                                Left = (maxWidth + Margin) * key.Col,
                                Top = offsetHeight + Margin * key.Row,
                                Width = bitmap.PixelWidth,
                                Height = bitmap.PixelHeight,
                                Scale = 1,
                                Info = info,
                                ResizeScale = 1,
                                BaseWidth = baseWidth,
                                BaseHeight = baseHeight,
                                WellInfoOnImage = wellInfoOnImage,
                                IsVisibleEye = isVisibleEye,
                                SelectedViewType = selectedViewType
                            };
                            vm.ScaleChanged += vm_ScaleChanged;
                            this.ImageVMs.Add(vm);
                            // The progress is the share of keys handled so far; for example, key
                            // 25 of 200 gives (int)12.5 = 12 percent.
                            waitProgressWindow.Percentage = (int)(count * 1.0 / pageViewModel.Keys.Count * 100);
                        }));
                    }
                    count++;
                    // Cancellation ends only this row's loop; the layout and caption steps below
                    // still run for the row.
                    if (waitProgressWindow.GetBackgroundWorkerCancellationPending())
                    {
                        break;
                    }
                }
                // The tallest bitmap of the row is added after the row, so the next row's
                // provisional Top starts below it.
                offsetHeight += maxHeightOfCol;
                preRow = keys.Key;

                // Real-scale sizing and layout are redone after every row, so thumbnails already
                // shown keep correct positions while later rows load.
                UpdateRealScale();

                UpdateImageLocation(TargetSize);

                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    // Row captions go into bound collections, so they are created on the
                    // dispatcher, one per row.
                    CreateRowInfo(sizeDic, maxWidth, offsetHeight, keys);
                }));
            }

            // Column captions are made once, after the last row, using the widest bitmap of the
            // page and the final accumulated height.
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                CreateColInfo(pageViewModel, sizeDic, maxWidth, offsetHeight);
            }));
        }

        /// <summary>
        /// Makes one caption per distinct column, taken from the first key of that column's group.
        /// It renders that key's image again only to size the caption: its width and height are the
        /// bitmap's pixel size plus the integer margin. Positions use the page-wide maxWidth times
        /// the column index, not the offsets from UpdateImageLocation. A column whose first key has
        /// no image gets no caption.
        /// </summary>
        public void CreateColInfo(PageViewModel pageViewModel, Dictionary<int, PFData.MetaData.ImageSize> sizeDic, int maxWidth, double offsetHeight)
        {
            foreach (var keys in pageViewModel.Keys.GroupBy(key => key.Col).OrderBy(g => g.Key))
            {
                ThumbnailKey key = keys.First();
                int baseWidth, baseHeight;
                BitmapSource bitmap = CreateImage(MeasurementData, key.WellCol, key.WellRow, key.T, key.F, key.Z, ChannelSetting, key.C, sizeDic, out baseWidth, out baseHeight);
                if (bitmap != null)
                {
                    ThumbnailColInfomationViewModel vm = new ThumbnailColInfomationViewModel(CreateColInfo(key),
                        bitmap.PixelWidth + (int)Margin, bitmap.PixelHeight + (int)Margin,
                        offsetHeight + Margin * key.Row, (maxWidth + Margin) * key.Col);
                    ThumbnailColVMs.Add(vm);
                }
            }
        }

        /// <summary>
        /// Makes one caption for a row from its first key; a null bitmap skips the caption. Well
        /// view produces a well caption that also carries the well label, and every other view
        /// produces a text caption from CreateRowInfo(ThumbnailKey).
        /// </summary>
        public void CreateRowInfo(Dictionary<int, PFData.MetaData.ImageSize> sizeDic, int maxWidth, double offsetHeight, IGrouping<int, ThumbnailKey> keys)
        {
            ThumbnailKey key = keys.First();
            int baseWidth, baseHeight;
            BitmapSource bitmap = CreateImage(MeasurementData, key.WellCol, key.WellRow, key.T, key.F, key.Z, ChannelSetting, key.C, sizeDic, out baseWidth, out baseHeight);
            if (bitmap == null)
            {
                return;
            }
            if (SelectedViewType == ETViewType.Well)
            {
                string wellInfo = CreateWellInfo(key);
                string wellInfoOnImage = CreateWellInfoOnImage(key);
                ThumbnailWellInfomationViewModel vm = new ThumbnailWellInfomationViewModel(wellInfo,
                    bitmap.PixelWidth + (int)Margin, bitmap.PixelHeight + (int)Margin,
                    offsetHeight + Margin * key.Row, (maxWidth + Margin) * key.Col, wellInfoOnImage);
                ThumbnailWellRowVMs.Add(vm);
            }
            else
            {
                ThumbnailInfomationViewModel vm = new ThumbnailInfomationViewModel(CreateRowInfo(key),
                    bitmap.PixelWidth + (int)Margin, bitmap.PixelHeight + (int)Margin,
                    offsetHeight + Margin * key.Row, (maxWidth + Margin) * key.Col);
                ThumbnailRowVMs.Add(vm);
            }
        }

        /// <summary>
        /// Finds the largest BaseWidth and the largest BaseHeight across all thumbnails so far and
        /// takes the larger of the two as the reference. Each thumbnail's ResizeScale is then its
        /// own longer base side divided by that reference. Example: sources of 2048×2048 and
        /// 1024×1024 give a reference of 2048 and scales of 1.0 and 0.5, so the smaller source is
        /// shown at half its pixel size. The local targetSize shadows the field of the same name.
        /// </summary>
        void UpdateRealScale()
        {
            if (!this.IsSyncRealScale) { return; }
            int maxBaseWidth = 0;
            int maxBaseHeight = 0;
            foreach (ThumbnailViewModel vm in this.ImageVMs)
            {
                if (maxBaseWidth < vm.BaseWidth)
                {
                    maxBaseWidth = vm.BaseWidth;
                }
                if (maxBaseHeight < vm.BaseHeight)
                {
                    maxBaseHeight = vm.BaseHeight;
                }
            }
            double targetSize = maxBaseWidth >= maxBaseHeight ? maxBaseWidth : maxBaseHeight;
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                foreach (ThumbnailViewModel vm in this.ImageVMs)
                {
                    vm.ResizeScale = vm.BaseWidth >= vm.BaseHeight ? vm.BaseWidth / targetSize : vm.BaseHeight / targetSize;
                }
            }));
        }

        /// <summary>
        /// Scales a thumbnail by its base width alone against the given size; UpdateRealScaleHeight
        /// does the same by height.
        /// </summary>
        void UpdateRealScaleWidth(ThumbnailViewModel item, double size)
        {
            item.ResizeScale = item.BaseWidth / size;
        }

        void UpdateRealScaleHeight(ThumbnailViewModel item, double size)
        {
            item.ResizeScale = item.BaseHeight / size;
        }

        /// <summary>
        /// Collects the largest ViewWidth for each within-page column and the largest ViewHeight
        /// for each row. It turns these into cumulative offsets and assigns every thumbnail's Left
        /// and Top on the dispatcher. The arrays are sized by the highest Col and Row present, plus
        /// one.
        /// </summary>
        void UpdateImageLocation(int targetSize)
        {
            int maxCol = 0;
            int maxRow = 0;
            foreach (ThumbnailViewModel vm in this.ImageVMs)
            {
                if (vm.ThumbnailKey.Col > maxCol)
                {
                    maxCol = vm.ThumbnailKey.Col;
                }
                if (vm.ThumbnailKey.Row > maxRow)
                {
                    maxRow = vm.ThumbnailKey.Row;
                }
            }

            double[] maxWidthList = new double[maxCol + 1];
            double[] maxHeightList = new double[maxRow + 1];
            foreach (ThumbnailViewModel vm in this.ImageVMs)
            {
                if (vm.ViewWidth > maxWidthList[vm.ThumbnailKey.Col])
                {
                    maxWidthList[vm.ThumbnailKey.Col] = vm.ViewWidth;
                }
                if (vm.ViewHeight > maxHeightList[vm.ThumbnailKey.Row])
                {
                    maxHeightList[vm.ThumbnailKey.Row] = vm.ViewHeight;
                }
            }

            double[] offsetWidth = GetLocationOffset(maxWidthList, targetSize);
            double[] offsetHeight = GetLocationOffset(maxHeightList, targetSize);

            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                foreach (ThumbnailViewModel vm in this.ImageVMs)
                {
                    vm.Left = offsetWidth[vm.ThumbnailKey.Col];
                    vm.Top = offsetHeight[vm.ThumbnailKey.Row];
                }
            }));
        }

        /// <summary>
        /// Sets offsets[0] to 0 and each later offset to the previous one plus Margin plus the
        /// previous slot's extent. An empty slot (0) borrows the largest extent seen before it, or
        /// targetSize when none has been seen yet. Example: [100, 0, 80] with Margin 5 gives [0,
        /// 105, 210]. The last slot's own extent is not added; SetCanvasSize adds it.
        /// </summary>
        double[] GetLocationOffset(double[] maxList, int targetSize)
        {
            double[] offsets = new double[maxList.Length];
            double lastMax = 0;
            for (int i = 1; i < offsets.Length; i++)
            {
                double max = maxList[i - 1] != 0 ? maxList[i - 1] : lastMax != 0 ? lastMax : targetSize;
                offsets[i] = offsets[i - 1] + Margin + max;
                if (maxList[i - 1] > lastMax)
                {
                    lastMax = maxList[i - 1];
                }
            }
            return offsets;
        }

        /// <summary>
        /// Sets every thumbnail, the sender included. The Scale setter ignores equal values, so the
        /// chain ends: A changes to 2 and raises this handler, B set to 2 raises it again, and the
        /// second pass finds every thumbnail already at 2 and raises nothing.
        /// </summary>
        void vm_ScaleChanged(double obj)
        {
            if (this.IsScaleSync)
            {
                foreach (ThumbnailViewModel vm in this.ImageVMs)
                {
                    vm.Scale = obj;
                }
            }
        }

        /// <summary>
        /// Describes a page by the range of its varying dimension. Well view reports the
        /// plate-column range. Channel reads C.Value, which every key from MakeKeysInC has. A group
        /// always holds at least one key, so Min and Max have input.
        /// </summary>
        string CreatePageInfo(List<ThumbnailKey> keys)
        {
            int min = 0;
            int max = 0;
            if (SelectedViewType == ETViewType.Field)
            {
                min = keys.Min(key => key.F);
                max = keys.Max(key => key.F);
                return "F: " + min.ToString() + " - " + max.ToString();
            }
            else if (SelectedViewType == ETViewType.Z)
            {
                min = keys.Min(key => key.Z);
                max = keys.Max(key => key.Z);
                return "Z: " + min.ToString() + " - " + max.ToString();
            }
            else if (SelectedViewType == ETViewType.Time)
            {
                min = keys.Min(key => key.T);
                max = keys.Max(key => key.T);
                return "T: " + min.ToString() + " - " + max.ToString();
            }
            else if (SelectedViewType == ETViewType.Well)
            {
                min = keys.Min(key => key.WellCol);
                max = keys.Max(key => key.WellCol);
                return "WellCol: " + min.ToString() + " - " + max.ToString();
            }
            else if (SelectedViewType == ETViewType.Channel)
            {
                min = keys.Min(key => key.C.Value);
                max = keys.Max(key => key.C.Value);
                return "Channel: " + min.ToString() + " - " + max.ToString();
            }
            return "";
        }

        /// <summary>
        /// Builds the per-thumbnail tooltip text with the well label and the T, F and Z values.
        /// </summary>
        string CreateImageInfo(ThumbnailKey key)
        {
            return "W=" + key.WellLable + ",T=" + key.T + ",F=" + key.F + ",Z=" + key.Z;
        }

        string CreateWellInfo(ThumbnailKey key)
        {
            return "T=" + key.T + ",F=" + key.F + ",Z=" + key.Z;
        }

        /// <summary>
        /// The text drawn on a thumbnail in Well view is the well label alone.
        /// </summary>
        string CreateWellInfoOnImage(ThumbnailKey key)
        {
            return key.WellLable;
        }

        /// <summary>
        /// Lists the dimensions held fixed in the current view, one per line. Well view returns an
        /// empty string because its captions come from CreateWellInfo instead.
        /// </summary>
        string CreateRowInfo(ThumbnailKey key)
        {
            if (SelectedViewType == ETViewType.Field)
            {
                return "W=" + key.WellLable + "\nZ=" + key.Z + "\nT=" + key.T;
            }
            else if (SelectedViewType == ETViewType.Z)
            {
                return "W=" + key.WellLable + "\nF=" + key.F + "\nT=" + key.T;
            }
            else if (SelectedViewType == ETViewType.Time)
            {
                return "W=" + key.WellLable + "\nF=" + key.F + "\nZ=" + key.Z;
            }
            else if (SelectedViewType == ETViewType.Channel)
            {
                return "W=" + key.WellLable + "\nF=" + key.F + "\nZ=" + key.Z + "\nT=" + key.T;
            }
            return "";
        }

        /// <summary>
        /// Returns the value that varies along the columns; Well view returns an empty string, and
        /// Channel prints the nullable channel number.
        /// </summary>
        string CreateColInfo(ThumbnailKey key)
        {
            if (SelectedViewType == ETViewType.Field)
            {
                return key.F.ToString();
            }
            else if (SelectedViewType == ETViewType.Z)
            {
                return key.Z.ToString();
            }
            else if (SelectedViewType == ETViewType.Time)
            {
                return key.T.ToString();
            }
            else if (SelectedViewType == ETViewType.Channel)
            {
                return key.C.ToString();
            }
            return "";
        }

        public enum ETViewType { Z, Field, Time, Well, Channel }

        /// <summary>
        /// Fetches each channel image for one well, field, time and Z at targetSize and merges them
        /// into one bitmap. Through sizeDic, keyed by each image's SizeID, it reports the largest
        /// source pixel size among the channels; it reports 0 when no ID is found. The merge runs
        /// before DisposeImageDataList because it reads the image data. When GetImageDic returns
        /// null, the result is null and both out values are 0.
        /// </summary>
        public BitmapSource CreateImage(MeasurementDataProvider measurementData, int col, int row, int time, int f, int z, ChannelSetting ch, int? c, Dictionary<int, PFData.MetaData.ImageSize> sizeDic,
            out int baseWidth, out int baseHeight)
        {
            baseWidth = 0;
            baseHeight = 0;
            Dictionary<int, ImageData> imageDic = measurementData.GetImageDic(col, row, f, time, z, ch, targetSize, false);
            BitmapSource bitmapSource = GetRBGImage(imageDic, measurementData, ch, c);
            if (imageDic != null)
            {
                foreach (var kvp in imageDic)
                {
                    var id = kvp.Value;
                    int sizeId = id.Info.SizeID;
                    if (sizeDic.ContainsKey(sizeId))
                    {
                        if (baseWidth < sizeDic[sizeId].PixelWidth)
                        {
                            baseWidth = sizeDic[sizeId].PixelWidth;
                        }
                        if (baseHeight < sizeDic[sizeId].PixelHeight)
                        {
                            baseHeight = sizeDic[sizeId].PixelHeight;
                        }
                    }
                }
                ImageData.DisposeImageDataList(imageDic.Values);
            }
            return bitmapSource;
        }

        /// <summary>
        /// Collects one screen parameter and one image for each channel in the view list that has
        /// data, is visible, and matches c when c is set. A null c takes every such channel. Auto
        /// channels get contrast computed from their pixels; the others use the stored min, max and
        /// gamma. The lists are then merged through ScreenImageManager using the application
        /// dispatcher.
        /// </summary>
        BitmapSource GetRBGImage(Dictionary<int, ImageData> imageDic, MeasurementDataProvider measurementData, ChannelSetting chSetting, int? c)
        {
            if (imageDic == null)
            {
                return null;
            }
            List<IScreenImageParameter> imageParameterList = new List<IScreenImageParameter>();
            List<PFImage.IImage> images = new List<PFImage.IImage>();
            var mBlock = WindowItemProvider.ViewMeasurement.MeasurementBlock;
            var list = WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(chSetting, mBlock);
            foreach (var tuple in list)
            {
                if (!imageDic.ContainsKey(tuple.Item1.VirtualCh.Number) || !tuple.Item2.IsVisible)
                {
                    continue;
                }
                if (!c.HasValue || (c.HasValue && c.Value == tuple.Item1.VirtualCh.Number))
                {
                    var ch = tuple.Item1.MetaCh;
                    var image = imageDic[tuple.Item1.VirtualCh.Number];
                    if (tuple.Item2.IsAuto)
                    {
                        // Auto contrast uses Otsu mode for the two listed optical methods and Skip
                        // mode for all the others.
                        PFImage.AdjustmentOfContrast.Mode adjustmentOfMode = ch.OpticalMethod == PFData.MetaData.OpticalMethodType.RT_Epi_AF647 || ch.OpticalMethod == PFData.MetaData.OpticalMethodType.RT_Epi_AF568 ?
                            PFImage.AdjustmentOfContrast.Mode.Otsu : PFImage.AdjustmentOfContrast.Mode.Skip;
                        // The result array is read as [0] = minimum contrast and [1] = maximum
                        // contrast.
                        var contrast = PFImage.AdjustmentOfContrast.GetContrastValueU16(image.Data.ImageData, image.Data.Width, image.Data.Height, image.Data.Stride, System.Windows.Media.Colors.White, 1, adjustmentOfMode);
                        imageParameterList.Add(new PFImage.ScreenImageParameter() { MinContrast = contrast[0], MaxContrast = contrast[1], Color = tuple.Item2.Color, Gamma = 1, Mode = (int)tuple.Item2.ViewMode });
                    }
                    else
                    {
                        imageParameterList.Add(new PFImage.ScreenImageParameter() { MinContrast = tuple.Item2.MinContrast, MaxContrast = tuple.Item2.MaxContrast, Color = tuple.Item2.Color, Gamma = tuple.Item2.GammaValue, Mode = (int)tuple.Item2.ViewMode });
                    }
                    images.Add(image.Data);
                }
            }
            System.Windows.Media.Imaging.WriteableBitmap writeableBitmap = null;
            ScreenImageManager.MergeImage(ref writeableBitmap, images, imageParameterList, Application.Current.Dispatcher);
            return writeableBitmap;
        }

        /// <summary>
        /// Sets the width to the largest Left plus the Width of the first thumbnail found at that
        /// Left, and the height likewise from Top and Height. Example: Lefts 0, 105, 210 with a
        /// 100-pixel thumbnail at 210 give 310. With no thumbnails, both sizes are 0.
        /// </summary>
        void SetCanvasSize()
        {
            if (ImageVMs.Count == 0)
            {
                CanvasWidth = 0;
                CanvasHeight = 0;
                return;
            }
            double maxLeft = ImageVMs.Max(item => item.Left);
            ThumbnailViewModel maxLeftVM = ImageVMs.Where(item => item.Left == maxLeft).First();
            maxLeft = maxLeft + maxLeftVM.Width;
            double maxTop = ImageVMs.Max(item => item.Top);
            ThumbnailViewModel maxTopVM = ImageVMs.Where(item => item.Top == maxTop).First();
            maxTop = maxTop + maxTopVM.Height;
            CanvasWidth = maxLeft;
            CanvasHeight = maxTop;
        }

        /// <summary>
        /// Passes the thumbnail's plate position and T, F, Z to ClickedJumpMenu; note that the
        /// event takes the column before the row.
        /// </summary>
        public void JumpToImageView(int? label, ThumbnailViewModel vm)
        {
            int row = vm.ThumbnailKey.WellRow;
            int col = vm.ThumbnailKey.WellCol;
            int t = vm.ThumbnailKey.T;
            int f = vm.ThumbnailKey.F;
            int z = vm.ThumbnailKey.Z;
            ClickedJumpMenu(label, col, row, t, f, z);
        }

        /// <summary>
        /// Detaches each page's Load callback so pages kept alive elsewhere no longer call into
        /// this view model; thumbnails and captions are left in place.
        /// </summary>
        public void Dispose()
        {
            foreach (var vm in this.PageVMs)
            {
                vm.Load = null;
            }
        }

        /// <summary>
        /// One grid cell. Width and Height are the bitmap's pixel size, ViewWidth and ViewHeight
        /// scale them by ResizeScale for layout, and Scale is a separate zoom factor that drives
        /// scroll bars and sync.
        /// </summary>
        public class ThumbnailViewModel : ControlLibrary.ViewModelBase
        {
            public ThumbnailKey ThumbnailKey { get; set; }
            BitmapSource bitmapSource;
            public BitmapSource BitmapSource
            {
                get { return bitmapSource; }
                set { bitmapSource = value; RaisePropertyChanged("BitmapSource"); }
            }

            double width;
            public double Width
            {
                get { return width; }
                // ViewWidth is derived from the width, so it is raised as well; Height does the
                // same for ViewHeight.
                set { width = value; RaisePropertyChanged("Width"); RaisePropertyChanged("ViewWidth"); }
            }

            double height;
            public double Height
            {
                get { return height; }
                set { height = value; RaisePropertyChanged("Height"); RaisePropertyChanged("ViewHeight"); }
            }

            public double ViewWidth
            {
                get { return width * this.resizeScale; }
            }

            public double ViewHeight
            {
                get { return height * this.resizeScale; }
            }

            double scale = 1;
            public double Scale
            {
                get { return scale; }
                set
                {
                    // The equality check is what stops the sync loop in vm_ScaleChanged; without
                    // it, every assignment would raise ScaleChanged again.
                    if (value != this.scale)
                    {
                        scale = value;
                        RaisePropertyChanged("Scale");
                        // At zoom 1 the image fits, so scroll bars are disabled; any other zoom
                        // shows them.
                        if (scale == 1)
                        {
                            ScrollBarVisibility = ScrollBarVisibility.Disabled;
                        }
                        else
                        {
                            ScrollBarVisibility = ScrollBarVisibility.Visible;
                        }
                        ScaleChanged(scale);
                    }
                }
            }

            double top;
            public double Top
            {
                get { return top; }
                set
                {
                    // Top and Left notify only on a real change, so UpdateImageLocation can
                    // reassign every thumbnail after each row without raising a notification for
                    // every unchanged one.
                    if (top != value)
                    {
                        top = value;
                        RaisePropertyChanged("Top");
                    }
                }
            }

            double left;
            public double Left
            {
                get { return left; }
                set
                {
                    if (left != value)
                    {
                        left = value;
                        RaisePropertyChanged("Left");
                    }
                }
            }

            string info;
            public string Info
            {
                get { return info; }
                set
                {
                    info = value;
                    RaisePropertyChanged("Info");
                }
            }

            string wellInfoOnImage;
            public string WellInfoOnImage
            {
                get { return wellInfoOnImage; }
                set
                {
                    wellInfoOnImage = value;
                    RaisePropertyChanged("WellInfoOnImage");
                }
            }

            /// <summary>
            /// The empty initial handler lets the Scale setter raise the event before
            /// MakeImageViewModel subscribes vm_ScaleChanged.
            /// </summary>
            public event Action<double> ScaleChanged = (para) => { };

            ScrollBarVisibility scrollBarVisibility;
            public ScrollBarVisibility ScrollBarVisibility
            {
                get { return scrollBarVisibility; }
                set
                {
                    scrollBarVisibility = value;
                    RaisePropertyChanged("ScrollBarVisibility");
                }
            }

            double resizeScale = 1.0;
            public double ResizeScale
            {
                get { return resizeScale; }
                set
                {
                    // ViewWidth and ViewHeight depend on this factor, so both are raised along
                    // with it.
                    resizeScale = value;
                    RaisePropertyChanged("ResizeScale");
                    RaisePropertyChanged("ViewWidth");
                    RaisePropertyChanged("ViewHeight");
                }
            }

            int baseWidth;
            int baseHeight;
            public int BaseWidth
            {
                get { return baseWidth; }
                set { baseWidth = value; RaisePropertyChanged("BaseWidth"); }
            }
            public int BaseHeight
            {
                get { return baseHeight; }
                set { baseHeight = value; RaisePropertyChanged("BaseHeight"); }
            }

            int rowNumber = 1;
            public int RowNumber
            {
                get { return rowNumber; }
                set
                {
                    rowNumber = value;
                    RaisePropertyChanged("RowNumber");
                }
            }

            bool isVisibleEye;
            public bool IsVisibleEye
            {
                get { return isVisibleEye; }
                set
                {
                    isVisibleEye = value;
                    RaisePropertyChanged("IsVisibleEye");
                    // IsWellModeAndOpenEye depends on this flag, so it is raised too.
                    // SelectedViewType is set only once, at creation in MakeImageViewModel.
                    RaisePropertyChanged("IsWellModeAndOpenEye");
                }
            }

            ETViewType selectedViewType = ETViewType.Field;
            public ETViewType SelectedViewType
            {
                get { return selectedViewType; }
                set
                {
                    selectedViewType = value;
                    RaisePropertyChanged("SelectedViewType");
                }
            }

            public bool IsWellModeAndOpenEye
            {
                get { return SelectedViewType == ETViewType.Well && IsVisibleEye; }
            }
        }

        /// <summary>
        /// Identifies one cell. Row and Col give its grid position (GetGropuKeys makes Col
        /// page-relative), WellRow and WellCol give the plate position, and T, F, Z give the image
        /// indices. A null C means all visible channels are merged into the thumbnail.
        /// </summary>
        public class ThumbnailKey
        {
            public int Row { get; set; }
            public int Col { get; set; }
            public int WellRow { get; set; }
            public int WellCol { get; set; }
            public string WellLable { get; set; }
            public int T { get; set; }
            public int F { get; set; }
            public int Z { get; set; }
            int? c;
            public int? C
            {
                get { return c; }
                set { c = value; }
            }
        }

        /// <summary>
        /// One page button. Setting IsSelected to true calls Load with this page, while
        /// SetIsSelected changes the flag without calling it. Keys are the page's cells, with Col
        /// already made page-relative.
        /// </summary>
        public class PageViewModel : ControlLibrary.ViewModelBase
        {
            string text;
            public string Text
            {
                get { return text; }
                set
                {
                    text = value;
                    RaisePropertyChanged("Text");
                }
            }

            string info;
            public string Info
            {
                get { return info; }
                set
                {
                    info = value;
                    RaisePropertyChanged("Info");
                }
            }

            bool isSelected = false;
            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    // The field is set before Load runs, so the page already reads as selected
                    // when LoadPage runs.
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                    if (value && Load != null)
                    {
                        Load(this);
                    }
                }
            }

            List<ThumbnailKey> keys = null;
            public List<ThumbnailKey> Keys
            {
                get { return keys; }
                set { keys = value; }
            }

            public Action<PageViewModel> Load { get; set; }

            public void SetIsSelected(bool value)
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// A row caption whose text, size and position are fixed by its constructor. Deriving from
        /// MultiThumbnailImageViewModel means each instance also runs that constructor and carries
        /// its members; only the members declared here are set.
        /// </summary>
        public class ThumbnailInfomationViewModel : MultiThumbnailImageViewModel
        {
            string wellInfo;
            public string WellInfo
            {
                get { return wellInfo; }
                set
                {
                    wellInfo = value;
                    RaisePropertyChanged("WellInfo");
                }
            }

            int viewWidth;
            public int ViewWidth
            {
                get { return viewWidth; }
                set
                {
                    viewWidth = value;
                    RaisePropertyChanged("ViewWidth");
                }
            }

            int viewHeight;
            public int ViewHeight
            {
                get { return viewHeight; }
                set
                {
                    viewHeight = value;
                    RaisePropertyChanged("ViewHeight");
                }
            }

            double top;
            public double Top
            {
                get { return top; }
                set
                {
                    top = value;
                    RaisePropertyChanged("Top");
                }
            }

            double left;
            public double Left
            {
                get { return left; }
                set
                {
                    left = value;
                    RaisePropertyChanged("Left");
                }
            }

            public ThumbnailInfomationViewModel(string wellInfo, int viewWidth, int viewHeight, double top, double left)
            {
                this.WellInfo = wellInfo;
                this.ViewWidth = viewWidth;
                this.ViewHeight = viewHeight;
                this.Top = top;
                this.Left = left;
            }
        }

        /// <summary>
        /// A row caption for Well view; besides the caption text it carries the well label drawn
        /// over the row.
        /// </summary>
        public class ThumbnailWellInfomationViewModel : MultiThumbnailImageViewModel
        {
            string wellInfo;
            public string WellInfo
            {
                get { return wellInfo; }
                set
                {
                    wellInfo = value;
                    RaisePropertyChanged("WellInfo");
                }
            }

            int viewWidth;
            public int ViewWidth
            {
                get { return viewWidth; }
                set
                {
                    viewWidth = value;
                    RaisePropertyChanged("ViewWidth");
                }
            }

            int viewHeight;
            public int ViewHeight
            {
                get { return viewHeight; }
                set
                {
                    viewHeight = value;
                    RaisePropertyChanged("ViewHeight");
                }
            }

            double top;
            public double Top
            {
                get { return top; }
                set
                {
                    top = value;
                    RaisePropertyChanged("Top");
                }
            }

            double left;
            public double Left
            {
                get { return left; }
                set
                {
                    left = value;
                    RaisePropertyChanged("Left");
                }
            }

            string wellInfoOnImage;
            public string WellInfoOnImage
            {
                get { return wellInfoOnImage; }
                set
                {
                    wellInfoOnImage = value;
                    RaisePropertyChanged("WellInfoOnImage");
                }
            }

            public ThumbnailWellInfomationViewModel(string wellInfo, int viewWidth, int viewHeight, double top, double left, string wellInfoOnImage)
            {
                this.WellInfo = wellInfo;
                this.ViewWidth = viewWidth;
                this.ViewHeight = viewHeight;
                this.Top = top;
                this.Left = left;
                this.WellInfoOnImage = wellInfoOnImage;
            }
        }

        /// <summary>
        /// A column caption; its horizontal position is exposed as ColLeft rather than Left.
        /// </summary>
        public class ThumbnailColInfomationViewModel : MultiThumbnailImageViewModel
        {
            string colWellInfo;
            public string ColWellInfo
            {
                get { return colWellInfo; }
                set
                {
                    colWellInfo = value;
                    RaisePropertyChanged("ColWellInfo");
                }
            }

            int viewWidth;
            public int ViewWidth
            {
                get { return viewWidth; }
                set
                {
                    viewWidth = value;
                    RaisePropertyChanged("ViewWidth");
                }
            }

            int viewHeight;
            public int ViewHeight
            {
                get { return viewHeight; }
                set
                {
                    viewHeight = value;
                    RaisePropertyChanged("ViewHeight");
                }
            }

            double top;
            public double Top
            {
                get { return top; }
                set
                {
                    top = value;
                    RaisePropertyChanged("Top");
                }
            }

            double colLeft;
            public double ColLeft
            {
                get { return colLeft; }
                set
                {
                    colLeft = value;
                    RaisePropertyChanged("ColLeft");
                }
            }

            public ThumbnailColInfomationViewModel(string colWellInfo, int viewWidth, int viewHeight, double top, double left)
            {
                this.ColWellInfo = colWellInfo;
                this.ViewWidth = viewWidth;
                this.ViewHeight = viewHeight;
                this.Top = top;
                this.ColLeft = left;
            }
        }

        /// <summary>
        /// Supplied by the view; GetImage renders whatever element this returns, so it must be set
        /// before a snapshot is taken.
        /// </summary>
        public System.Func<FrameworkElement> GetFrameworkElement { get; set; }

        RelayCommand reportSnapShotCommand;
        /// <summary>
        /// While the export runs, the status is set to Snap, and the previous status is restored
        /// afterwards. The report folder is refreshed only when the export reports success and the
        /// user chose the save target.
        /// </summary>
        public ICommand ReportSnapShotCommand
        {
            get
            {
                if (reportSnapShotCommand == null)
                {
                    reportSnapShotCommand = new RelayCommand(() =>
                    {
                        var saveStatus = StatusProvider.Status;
                        StatusProvider.Status = SoftwareStatus.Snap;
                        var tuple = ImageExportSettingVM.Execute_ScreenShot(GetImage, this.imageExportSetting, "Report", WindowItemProvider.ViewMeasurement.Folders.Reports);
                        if (tuple.Item1 && tuple.Item2 == ImageExportSettingViewModel.ESaveTargetType.User)
                        {
                            WindowItemProvider.ViewMeasurement.OnUpdateReportFolder();
                        }
                        StatusProvider.Status = saveStatus;
                    }, () =>
                    {
                        return AccountProvider.IsLogin && StatusProvider.IsIdle && WindowItemProvider.ViewMeasurement.Source != null;
                    });
                }
                return reportSnapShotCommand;
            }
        }

        /// <summary>
        /// Called back by Execute_ScreenShot. It switches the status to Exporting and pumps pending
        /// UI work with DoEvents before reading the element's size. A zero width or height throws,
        /// because there is nothing to render. The element is arranged at the origin at its actual
        /// size and rendered with the export DPI and pixel format, and the earlier status is
        /// restored before the bitmap is returned.
        /// </summary>
        BitmapSource GetImage()
        {
            var saveStatus = StatusProvider.Status;
            StatusProvider.Status = SoftwareStatus.Exporting;
            UIThreadUtil.DoEvents();

            FrameworkElement element = GetFrameworkElement();
            imageExportSetting.ImageWidth = (int)element.ActualWidth;
            imageExportSetting.ImageHeight = (int)element.ActualHeight;
            if (imageExportSetting.ImageWidth == 0 || imageExportSetting.ImageHeight == 0)
            {
                throw new Exception("There is no image. Please load the image.");
            }

            RenderTargetBitmap targetBitmap = new RenderTargetBitmap(imageExportSetting.ImageWidth, imageExportSetting.ImageHeight,
                imageExportSetting.DpiX, imageExportSetting.DpiY, imageExportSetting.Format);
            // Arranging at (0, 0) renders the element from its own top-left corner, whatever its
            // offset inside its parent.
            element.Arrange(new Rect(0, 0, imageExportSetting.ImageWidth, imageExportSetting.ImageHeight));
            targetBitmap.Render(element);
            StatusProvider.Status = saveStatus;
            return targetBitmap;
        }
    }
}
