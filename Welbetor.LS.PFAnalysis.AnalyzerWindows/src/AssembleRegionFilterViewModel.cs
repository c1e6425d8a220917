/*
 * Backs a dialog where region polygons are drawn, moved, deleted and copied across four image
 * views that share one EditRegionClassViewModel holding the classes and shapes. The constructor
 * creates the four views and subscribes to their current-view, draw-mode, scale and preview
 * events. Initialize must be called next: it binds the imaging method, one channel presentation
 * setting and the protocol's well, field, time and Z navigators, then hooks each view's add,
 * delete and location events. Each region change updates the shared editor, recomputes CanCopy and
 * CanZCopy, and redraws every view. OK writes the editor's region parameter back to Source, and
 * Dispose removes the event handlers.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Controls;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFWindow.Annotation;
using Welbetor.LS.PFWindow.Presentation;
using Welbetor.LS.PFWindow.Viewer;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AssembleRegionFilterViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Text shown by WriteStatus for each value of CanRegionWrite; both keys exist, so the
        /// lookup cannot fail.
        /// </summary>
        private Dictionary<bool, string> writeStatusDic = new Dictionary<bool, string> { { true, "Enable" }, { false, "Disable" } };
        private MLFilterSVMSegProvider MLFilterProvider = new MLFilterSVMSegProvider();

        /// <summary>
        /// Number of image views built by the constructor; Initialize reads one entry of its
        /// indexes list per view, and PreviewAreaFinder indexes views 0 to 3.
        /// </summary>
        private const int Max_ImageCount = 4;
        private RegionAnalysisType? regionAnalysisType;
        private bool canRegionWrite;
        private bool isSlice;
        private bool canCopy;
        private bool canZCopy;

        private ImagingMethod source;
        private int selectedIndex = 0;

        /// <summary>
        /// Resolved from the application provider on every read rather than cached.
        /// </summary>
        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        private EditRegionClassViewModel editRegionClassViewModel = new EditRegionClassViewModel();
        public EditRegionClassViewModel EditRegionClassViewModel
        {
            get { return editRegionClassViewModel; }
            set
            {
                editRegionClassViewModel = value;
            }
        }

        private List<ImageViewRegionFilterViewModel> imageVMs = new List<ImageViewRegionFilterViewModel>();
        public List<ImageViewRegionFilterViewModel> ImageVMs
        {
            get { return imageVMs; }
            set
            {
                imageVMs = value;
            }
        }

        /// <summary>
        /// Receives its single entry in Initialize; until then
        /// ChannelImagePresentationParamViewModel calls First() on an empty list and throws
        /// InvalidOperationException.
        /// </summary>
        private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams = new List<ChannelImagePresentationParamViewModel>();
        public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
        {
            get { return channelImagePresentationParams; }
        }

        public ChannelImagePresentationParamViewModel ChannelImagePresentationParamViewModel
        {
            get
            {
                return ChannelImagePresentationParams.First();
            }
        }

        /// <summary>
        /// DrawMode is derived from this value, so its change is raised too, and write permission
        /// is recomputed because it also depends on a mode being chosen.
        /// </summary>
        public RegionAnalysisType? RegionAnalysisType
        {
            get { return regionAnalysisType; }
            set
            {
                regionAnalysisType = value;
                this.RaisePropertyChanged("RegionAnalysisType");
                this.RaisePropertyChanged("DrawMode");
                RegionWriteChange();
            }
        }

        public string DrawMode
        {
            // A null mode shows as "None(Scrollable)"; otherwise the enum member name is shown.
            get { return !regionAnalysisType.HasValue ? "None(Scrollable)" : regionAnalysisType.Value.ToString(); }
        }

        public bool CanRegionWrite
        {
            get
            {
                return canRegionWrite;
            }
            set
            {
                // Notifies only on a real change; WriteStatus is raised as well because its text
                // follows this flag.
                if (canRegionWrite != value)
                {
                    canRegionWrite = value;
                    this.RaisePropertyChanged("CanRegionWrite");
                    this.RaisePropertyChanged("WriteStatus");
                }
            }
        }

        public string WriteStatus
        {
            get { return writeStatusDic[canRegionWrite]; }
        }


        private RangeWellsViewModel rangeWellsViewModel = new RangeWellsViewModel();
        public RangeWellsViewModel RangeWellsViewModel
        {
            get { return rangeWellsViewModel; }
            set
            {
                rangeWellsViewModel = value;
                this.RaisePropertyChanged("RangeWellsViewModel");
            }
        }

        private bool isContainerExpand = true;
        public bool IsContainerExpand
        {
            get { return isContainerExpand; }
            set
            {
                isContainerExpand = value;
                this.RaisePropertyChanged("IsContainerExpand");
            }
        }

        private FieldRangeNavigatorViewModel fieldsViewModel = new FieldRangeNavigatorViewModel();
        public FieldRangeNavigatorViewModel FieldsViewModel
        {
            get { return fieldsViewModel; }
            set
            {
                fieldsViewModel = value;
                this.RaisePropertyChanged("FieldsViewModel");
            }
        }

        private bool isFieldExpand = true;
        public bool IsFieldExpand
        {
            get { return isFieldExpand; }
            set
            {
                isFieldExpand = value;
                this.RaisePropertyChanged("IsFieldExpand");
            }
        }

        private TimeRangeNavigatorViewModel timeViewModel = new TimeRangeNavigatorViewModel();
        public TimeRangeNavigatorViewModel TimeViewModel
        {
            get { return timeViewModel; }
            set
            {
                timeViewModel = value;
                this.RaisePropertyChanged("TimeViewModel");
            }
        }

        private bool isTimepointExpand = true;
        public bool IsTimepointExpand
        {
            get { return isTimepointExpand; }
            set
            {
                isTimepointExpand = value;
                this.RaisePropertyChanged("IsTimepointExpand");
            }
        }

        private ZRangeNavigatorViewModel zViewModel = new ZRangeNavigatorViewModel();
        public ZRangeNavigatorViewModel ZViewModel
        {
            get { return zViewModel; }
            set
            {
                zViewModel = value;
                this.RaisePropertyChanged("ZViewModel");
            }
        }

        private bool isZExpand = true;
        public bool IsZExpand
        {
            get { return isZExpand; }
            set
            {
                isZExpand = value;
                this.RaisePropertyChanged("IsZExpand");
            }
        }

        private bool is2D = true;
        public bool Is2D
        {
            get { return is2D; }
            set
            {
                is2D = value;
                this.RaisePropertyChanged("Is2D");
            }
        }

        public bool IsSlice
        {
            get { return isSlice; }
            set
            {
                isSlice = value;
                this.RaisePropertyChanged("IsSlice");
            }
        }

        private bool isSameObject = true;
        public bool IsSameObject
        {
            get { return isSameObject; }
            set
            {
                isSameObject = value;
                this.RaisePropertyChanged("IsSameObject");
            }
        }

        public bool CanCopy
        {
            get { return canCopy; }
            set
            {
                canCopy = value;
                this.RaisePropertyChanged("CanCopy");
            }
        }

        public bool CanZCopy
        {
            get { return canZCopy; }
            set
            {
                canZCopy = value;
                this.RaisePropertyChanged("CanZCopy");
            }
        }

        public ImagingMethod Source
        {
            get { return source; }
            set
            {
                source = value;
            }
        }

        /// <summary>
        /// Besides notifying, the setter moves the editor to the same tab and refreshes its class
        /// list and the copy flags, so setting it during Initialize already touches the editor.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                this.RaisePropertyChanged("SelectedIndex");
                this.EditRegionClassViewModel.SelectedTabIndex = selectedIndex;
                UpdateEditRegionClass();
            }
        }

        private bool isScaleSync = true;
        public bool IsScaleSync
        {
            get { return isScaleSync; }
            set
            {
                isScaleSync = value;
                this.RaisePropertyChanged("IsScaleSync");
            }
        }

        /// <summary>
        /// Pushes the flag to every image view before notifying, so all four views show or hide
        /// results together.
        /// </summary>
        private bool isResultVisible = true;
        public bool IsResultVisible
        {
            get { return isResultVisible; }
            set
            {
                isResultVisible = value;
                foreach (var vm in ImageVMs)
                {
                    vm.IsResultVisible = value;
                }

                this.RaisePropertyChanged("IsResultVisible");
            }
        }

        private bool isAutoPreview = true;
        public bool IsAutoPreview
        {
            get { return isAutoPreview; }
            set
            {
                isAutoPreview = value;
                this.RaisePropertyChanged("IsAutoPreview");
            }
        }

        /// <summary>
        /// Creates exactly Max_ImageCount views and wires their callbacks to this object; the
        /// handlers depend on the editor, which is only set up later by Initialize.
        /// </summary>
        public AssembleRegionFilterViewModel()
        {
            for (int i = 0; i < Max_ImageCount; i++)
            {
                ImageViewRegionFilterViewModel vm = new ImageViewRegionFilterViewModel();
                // Assigned as a delegate rather than added as an event, so any view can clear the
                // current flag on all four views before marking itself.
                vm.InitializeIsCurrent = new Action(InitializeIsCurrent);
                vm.CurrentChanged += new Action(ImageView_ChangeCurrent);
                vm.CurrentDrawModeChanged += new Action<RegionAnalysisType?>(ImageView_ChangeDrawMode);
                vm.ImageScale_Changed += new Action<ViewerBaseViewModel, double, int, int>(ImageScale_Changed);
                vm.ImageViewPreview_Completed += new Action<ImageViewRegionFilterViewModel>(ImageViewPreview_Completed);
                ImageVMs.Add(vm);
            }
        }

        /// <summary>
        /// The sending view's scale bar is always redrawn; arg2 becomes the third argument of
        /// UpdateScaleBar. With IsScaleSync on, every other view receives the difference of scale
        /// keys, e.g. sender key 5 and other key 3 gives SetScaleKey(2, true), and then redraws its
        /// scale bar.
        /// </summary>
        private void ImageScale_Changed(ViewerBaseViewModel arg1, double arg2, int arg3, int arg4)
        {
            var updateVM = (ImageViewRegionFilterViewModel)arg1;
            updateVM.UpdateScaleBar(arg3, arg4, arg2);
            if (!IsScaleSync)
            {
                return;
            }
            foreach (var vm in ImageVMs)
            {
                if (vm == updateVM) continue;
                vm.SetScaleKey(updateVM.ScaleKey - vm.ScaleKey, true);
                vm.UpdateScaleBar(arg3, arg4, arg2);
            }
        }

        /// <summary>
        /// Routes a view's draw-mode change through the property so the notifications and write
        /// permission update.
        /// </summary>
        private void ImageView_ChangeDrawMode(RegionAnalysisType? type)
        {
            RegionAnalysisType = type;
        }

        private void ImageViewPreview_Completed(ImageViewRegionFilterViewModel arg1)
        {

        }

        public void Initialize(ObjectDetectSettingList keepObjectDetectSettingList, ObjectDetectSettingList filterObjectDetectSettingList, ImagingMethod method, int selectedTabIndex, List<Tuple<int, int, int, int, int>> indexes, ChannelViewSetting viewSetting, Channel channel)
        {
            // Gives the method an empty region parameter when it has none, because the editor
            // below is initialized from it and OK later overwrites it.
            if (null == method.RegionParameter)
                method.RegionParameter = new RegionParameter();
            Source = method;
            SelectedIndex = selectedTabIndex;



            // User contrast, visibility and auto-contrast changes all call OnContrastChanged,
            // which redraws the filtered images.
            ChannelImagePresentationParams.Add(new ChannelImagePresentationParamViewModel(new ChannelImagePresentationParam())
            {
                OnUserContrastChanged = new Action<int>(OnContrastChanged),
                OnUserIsVisibleChanged = new Action<int>(OnContrastChanged),
                OnIsAutoContrastEnabledChanged = new Action<int>(OnContrastChanged)
            });
            ChannelImagePresentationParamViewModel.Source.ViewSetting = viewSetting;
            ChannelImagePresentationParamViewModel.Source.ViewSetting.Color = System.Windows.Media.Colors.White;
            ChannelImagePresentationParamViewModel.Source.Channel = channel;
            ChannelImagePresentationParamViewModel.UpdateViewSetting(viewSetting);
            ChannelImagePresentationParamViewModel.IsAdvance = true;


            // Without an edit protocol the method stops here: the navigators, the region editor
            // and the per-view events stay unset, and the views are not initialized.
            if (null == WindowItemProvider.EditProtocol.Source)
                return;
            var vMeasurement = WindowItemProvider.ViewMeasurement;
            var protocol = WindowItemProvider.EditProtocol.Source;
            rangeWellsViewModel.Initialize(protocol.AnalysisRangeSetting.AnalysisWells, false);
            fieldsViewModel.RangeHeader = "Selected";
            fieldsViewModel.Initialize(protocol, Visibility.Collapsed);
            timeViewModel.RangeHeader = "Selected";
            timeViewModel.Initialize(protocol, Visibility.Collapsed);
            zViewModel.RangeHeader = "Selected";
            zViewModel.Initialize(protocol, Visibility.Collapsed);

            // Fields are set directly, so no change notification is raised; is2D ends true only
            // for a ThreeD Z target, and any other target also resets isSameObject to true.
            is2D = false;
            if (protocol.ChannelSetting.ZTarget == ZTargetEnum.ThreeD)
            {
                is2D = true;
            }
            else
            {
                isSameObject = true;
            }

            EditRegionClassViewModel.Initialize(protocol.ChannelSetting.ZTarget, method.RegionParameter, selectedTabIndex, indexes);
            // These subscriptions are the ones Dispose removes; calling Initialize twice would add
            // them twice.
            EditRegionClassViewModel.Event_DeleteRegion += new Action(DeleteRegion);
            EditRegionClassViewModel.Event_CanRegionWrite += new Action(RegionWriteChange);
            CanCopy = this.EditRegionClassViewModel.GetCanCopy();
            CanZCopy = this.EditRegionClassViewModel.GetCanZCopy();
            RegionWriteChange();

            // View i receives indexes[i], so indexes needs at least four entries or
            // ArgumentOutOfRangeException is thrown.
            for (int i = 0; i < ImageVMs.Count; i++)
            {
                var vm = ImageVMs[i];
                var range = indexes[i];
                vm.LocationChange += new Action<int, Tuple<int, int, int, int, int>>(SetLocationForEditList);
                vm.Event_AddRegion += new Action<RegionShapeViewModelBase>(AddRegionItem);
                vm.Event_DeleteRegion += new Action<RegionShapeViewModelBase, int>(DeleteRegionItem);
                vm.Initialize(keepObjectDetectSettingList, filterObjectDetectSettingList, method, i, range, EditRegionClassViewModel, ChannelImagePresentationParamViewModel);

            }
        }

        /// <summary>
        /// Runs when the editor deletes a region: the copy flags are recomputed and every view
        /// redraws its shapes.
        /// </summary>
        private void DeleteRegion()
        {
            CanCopy = this.EditRegionClassViewModel.GetCanCopy();
            CanZCopy = this.EditRegionClassViewModel.GetCanZCopy();
            foreach (var vm in imageVMs)
            {
                vm.UpdateRegionShapeView();
            }
        }

        /// <summary>
        /// Writing is allowed only when the editor reports IsDelete and a draw mode is chosen; it
        /// is recomputed after mode changes and after editor events.
        /// </summary>
        private void RegionWriteChange()
        {
            CanRegionWrite = EditRegionClassViewModel.IsDelete && RegionAnalysisType.HasValue;
        }

        /// <summary>
        /// A shape drawn in one view joins the shared editor list, so all four views redraw it.
        /// </summary>
        private void AddRegionItem(RegionShapeViewModelBase regionShape)
        {
            EditRegionClassViewModel.RegionShapeViewModels.Add(regionShape);
            CanCopy = this.EditRegionClassViewModel.GetCanCopy();
            CanZCopy = this.EditRegionClassViewModel.GetCanZCopy();
            foreach (var vm in imageVMs)
            {
                vm.UpdateRegionShapeView();
            }
        }

        /// <summary>
        /// Deletes only the shape's polygons lying on currentZIndex, both from its class and as
        /// shape view models. Example: a shape with polygons ID 4 at Z 0 and ID 5 at Z 1, deleted
        /// at Z 1, removes ID 5 and keeps ID 4.
        /// </summary>
        private void DeleteRegionItem(RegionShapeViewModelBase regionShape, int currentZIndex)
        {
            var deleteIdList = new HashSet<int>();
            foreach (var s in regionShape.Sources)
            {
                if (s is PolygonInfo)
                {
                    var info = s as PolygonInfo;
                    if (info.Z == currentZIndex)
                    {
                        deleteIdList.Add(info.RegionID);
                        regionShape.RegionClass.PolygonInfoList.RemoveAll(item => item.RegionID == info.RegionID);
                        regionShape.RegionClass.DisplayUpdate();
                    }
                }
            }

            // Iterates a ToList copy so shapes can be removed from the editor list without
            // breaking the enumeration; a shape with several matching sources is removed again,
            // which has no effect.
            foreach (var vm in EditRegionClassViewModel.RegionShapeViewModels.ToList())
            {
                foreach (var s in vm.Sources)
                {
                    if (s is PolygonInfo && deleteIdList.Contains((s as PolygonInfo).RegionID))
                    {
                        EditRegionClassViewModel.RegionShapeViewModels.Remove(vm);
                    }
                }
                // DisplayUpdate runs for the class of every shape, including the shapes just
                // removed.
                vm.RegionClass.DisplayUpdate();
            }
            CanCopy = this.EditRegionClassViewModel.GetCanCopy();
            CanZCopy = this.EditRegionClassViewModel.GetCanZCopy();
            foreach (var vm in imageVMs)
            {
                vm.UpdateRegionShapeView();
            }
        }


        /// <summary>
        /// Takes the first other shape with the same RegionId and class label whose first source is
        /// a PolygonInfo. Its sources are replaced by the moved shape's first source, its points
        /// are copied for polygon shapes, and the class's matching PolygonInfo gets the new point
        /// list. The loop stops after that one match, and all views refresh even when nothing
        /// matched.
        /// </summary>
        public void UpdateMoveRegion(RegionShapeViewModelBase regionShape)
        {
            foreach (var editRegionVM in EditRegionClassViewModel.RegionShapeViewModels)
            {
                if (editRegionVM.Equals(regionShape))
                {
                    continue;
                }
                // Reads Sources[0] on both shapes, so a shape with no sources throws here.
                if (editRegionVM.RegionId.Equals(regionShape.RegionId) && editRegionVM.Sources[0] is PolygonInfo && regionShape.Sources[0] is PolygonInfo && editRegionVM.RegionClass.Label == regionShape.RegionClass.Label)
                {
                    editRegionVM.Sources.Clear();
                    editRegionVM.Sources.Add(regionShape.Sources[0]);
                    if (editRegionVM is PolygonRegionShapeViewModel && regionShape is PolygonRegionShapeViewModel)
                    {
                        (editRegionVM as PolygonRegionShapeViewModel).Points = (regionShape as PolygonRegionShapeViewModel).Points;

                        // Matches by reference; SingleOrDefault throws if the same class object
                        // appears twice in ClassesVM.
                        var editVMClass = EditRegionClassViewModel.ClassesVM.SingleOrDefault(item => item == editRegionVM.RegionClass);
                        if (editVMClass != null)
                        {
                            bool isMove = false;
                            // Sources was just reduced to one item, so this loop updates at most
                            // one PolygonInfo.
                            foreach (var source in editRegionVM.Sources)
                            {
                                var polygon = source as PolygonInfo;
                                foreach (var info in editVMClass.PolygonInfoList)
                                {
                                    if (info.RegionID == polygon.RegionID)
                                    {
                                        info.PointList = polygon.PointList;
                                        isMove = true;
                                        break;
                                    }
                                }
                                if (isMove)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    break;

                }

            }
            foreach (var vm in imageVMs)
            {
                vm.UpdateRegionMove();
            }
        }

        /// <summary>
        /// Builds one overlay color per label from 0 to 254: the class color at alpha 70, or
        /// Transparent when no class has that label. Example: a class labelled 3 colored (255,0,0)
        /// makes entry 3 (70,255,0,0). SingleOrDefault throws if two classes share a label.
        /// </summary>
        public void PreviewAreaFinder(ImageViewRegionFilterViewModel target)
        {
            var pars = new MLParameter();

            ///色の設定
            var colors = new List<Color>();
            for (int index = 0; index < 255; index++)
            {
                var rClass = EditRegionClassViewModel.ClassesVM.SingleOrDefault(cl => cl.Label == index);

                if (rClass != null)
                {
                    var originColor = rClass.Color;
                    var newColor = new Color() { A = 70, R = originColor.R, G = originColor.G, B = originColor.B };
                    colors.Add(newColor);
                }
                else
                {
                    colors.Add(Colors.Transparent);
                }
            }

            var targetVM = new List<ImageViewRegionFilterViewModel>();
            // With no target, the views follow the tab: 0 uses view 0, 1 uses views 0 and 1, 2
            // uses all four, and any other index selects none.
            if (null == target)
            {

                if (SelectedIndex == 0)
                    targetVM.Add(ImageVMs[0]);
                else if (SelectedIndex == 1)
                {
                    targetVM.Add(ImageVMs[0]);
                    targetVM.Add(ImageVMs[1]);
                }
                else if (SelectedIndex == 2)
                {
                    targetVM.Add(ImageVMs[0]);
                    targetVM.Add(ImageVMs[1]);
                    targetVM.Add(ImageVMs[2]);
                    targetVM.Add(ImageVMs[3]);
                }
            }
            else
            {
                targetVM.Add(target);
            }

            // Views with no filter image stack are first prepared with PreviewBeforeFilter(true).
            foreach (var vm in targetVM)
            {
                if (vm.FilterImageStack == null)
                {
                    vm.PreviewBeforeFilter(true);
                }

            }



            var progressWindow = new WaitProgressWindow(true, false) { Owner = GetTargetWindow(this), Title = "Any Region Filter Preview", Width = 250 };
            // The work checks for cancellation before each view and sets the progress through the
            // UI dispatcher; with four views, the second one reports (2/4)*100 = 50. It returns
            // the exception message on failure or null on success.
            Func<object> DoWork = () =>
            {
                try
                {
                    int count = 0;
                    foreach (var vm in targetVM)
                    {
                        if (progressWindow.GetBackgroundWorkerCancellationPending())
                        {
                            break;
                        }

                        count++;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressWindow.Percentage = (int)(((double)count / targetVM.Count) * 100);
                        });
                    }
                }
                catch (Exception e)
                {
                    return e.Message;
                }
                return null;
            };
            var result = progressWindow.ShowDialog(DoWork);
            // A non-null result from the dialog is the error text and is shown in an error box
            // owned by this view's window.
            if (result != null)
            {
                MessageBox.Show(GetTargetWindow(this), result.ToString(), AppProvider.Current.SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// コントラスト変更時の発火イベントです。
        /// </summary>
        private void OnContrastChanged(int chNumber)
        {
            // The channel number is ignored; each view that has a filter image stack is redrawn
            // with the new contrast.
            foreach (var vm in ImageVMs)
            {
                if (vm.FilterImageStack != null)
                {
                    vm.UpdateImageByContrastChange();
                }
            }
        }

        /// <summary>
        /// Sets every well to the same value, pushes the change to the source and resets the
        /// protocol's well selection.
        /// </summary>
        public void UpdateAllWell(bool setVal)
        {
            RangeWellsViewModel.ChangeAllValue(setVal);
            RangeWellsViewModel.UpdateSource();
            WindowItemProvider.EditProtocol.ResetIsSelectedWell();
        }

        public void UpdateWell(MeasurementContainerControl.WellData changeWell)
        {
            RangeWellsViewModel.UpdateSource(changeWell);
            WindowItemProvider.EditProtocol.ResetIsSelectedWell();
            ForceControlToCallCanExecute();
        }

        /// <summary>
        /// Copies the selected class's polygons to each selected well at each time point and field
        /// in the navigator ranges, skipping the class's own location. Each copy gets new region
        /// IDs from CopyBase, sharing one ID set. Example: two selected wells, one of them the
        /// source, times {1,2}, field {1}, source at T1 F1 gives three copies.
        /// </summary>
        public void SetCopyObject()
        {
            var targetClass = EditRegionClassViewModel.SelectedRegionClassViewModel;
            if (null == targetClass)
            {
                MessageBox.Show("Not selected class. Please select class item.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            var targetRow = targetClass.Row;
            var targetColumn = targetClass.Column;
            var targetField = targetClass.F;
            var targetT = targetClass.T;
            var targetPointList = targetClass.PolygonInfoList;
            var targetTimePoints = TimeViewModel.Source.GetTimePointList(TimeViewModel.Block.TMin, TimeViewModel.Block.TMax);
            var targetFields = FieldsViewModel.Source.GetFieldList(FieldsViewModel.Block.FMin, FieldsViewModel.Block.FMax);
            var setalAutoNumbs = EditRegionClassViewModel.GetAllRegionIdList();
            foreach (var p in RangeWellsViewModel.ContainerViewModel.MeasurementWellList)
            {
                // Well rows and columns are 1-based while Welldata is 0-based, hence the minus
                // one.
                var well = RangeWellsViewModel.ContainerViewModel.Welldata[p.Well.Row - 1, p.Well.Column - 1];
                if (well.Selected)
                {
                    foreach (var t in targetTimePoints)
                    {
                        foreach (var f in targetFields)
                        {
                            // Fields the well does not have are skipped, e.g. f = 3 in a well
                            // whose FieldCount is 2.
                            if (p.FieldCount < f)
                            {
                                continue;
                            }
                            if (targetRow == well.Row && targetColumn == well.Column && targetT == t && targetField == f)
                            {
                                continue;
                            }
                            var copyPointList = CopyBase(setalAutoNumbs, targetPointList);
                            EditRegionClassViewModel.AddClass(t, well.Row, well.Column, f, copyPointList);
                            // Pairs the copy with the last entry of ClassesVM as the class just
                            // added.
                            EditRegionClassViewModel.SetRegionShape(EditRegionClassViewModel.ClassesVM.Last(), copyPointList);
                        }
                    }
                    // Runs once for each selected well rather than once after all copies.
                    UpdateEditRegionClass();
                }
            }
            foreach (var vm in imageVMs)
            {
                vm.UpdateRegionShapeView();
            }
        }

        /// <summary>
        /// Copies the polygons on the lowest Z of the selected class to every other Z in the
        /// navigator range. With IsSameObject they are added as Z regions of the same object;
        /// otherwise each Z gets a new class at the same T, well and field. Example: range 0 to 3
        /// with lowest Z 1 copies to Z 0, 2 and 3.
        /// </summary>
        public void SetCopyZObject()
        {
            var targetClass = EditRegionClassViewModel.SelectedRegionClassViewModel;
            if (null == targetClass)
            {
                MessageBox.Show("Not selected class. Please select class item.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            var targetRow = targetClass.Row;
            var targetColumn = targetClass.Column;
            var targetField = targetClass.F;
            var targetT = targetClass.T;
            // Min throws InvalidOperationException when the selected class has no polygons.
            var targetZ = targetClass.PolygonInfoList.Min(item => item.Z);
            var targetPointList = targetClass.PolygonInfoList.Where(item => item.Z == targetZ).ToList();
            var targetZPoints = ZViewModel.Source.GetZList(ZViewModel.Block.ZMin, ZViewModel.Block.ZMax).ToList();
            targetZPoints.Remove(targetZ);
            var setalAutoNumbs = EditRegionClassViewModel.GetAllRegionIdList();

            foreach (var t in targetZPoints)
            {
                var copyPointList = CopyBase(setalAutoNumbs, targetPointList, t);
                if (IsSameObject)
                {
                    EditRegionClassViewModel.AddZRegion(copyPointList);
                }
                else
                {
                    EditRegionClassViewModel.AddClass(targetT, targetRow, targetColumn, targetField, copyPointList);
                    EditRegionClassViewModel.SetRegionShape(EditRegionClassViewModel.ClassesVM.Last(), copyPointList);
                }
            }

            UpdateEditRegionClass();
            foreach (var vm in imageVMs)
            {
                vm.UpdateRegionShapeView();
            }
        }
        /// <summary>
        /// Gives each clone the smallest non-negative ID not yet in allIdList and records it there,
        /// so later clones and later calls that share the set never reuse it. Example: IDs {0,1,3}
        /// and two polygons produce IDs 2 then 4. A given z overrides each clone's Z; otherwise the
        /// original Z is kept.
        /// </summary>
        private List<PolygonInfo> CopyBase(HashSet<int> allIdList, List<PolygonInfo> list, int? z = null)
        {
            var resultList = new List<PolygonInfo>();
            foreach (var item in list)
            {
                int nextRegionID = 0;
                while (allIdList.Contains(nextRegionID))
                {
                    nextRegionID++;
                }
                var copyPoly = item.Clone() as PolygonInfo;
                copyPoly.RegionID = nextRegionID;
                copyPoly.Z = !z.HasValue ? item.Z : z.Value;
                resultList.Add(copyPoly);
                allIdList.Add(nextRegionID);
            }
            return resultList;
        }

        /// <summary>
        /// A view's location change is stored in the editor for the current tab and view number,
        /// and the copy flags follow the new location.
        /// </summary>
        private void SetLocationForEditList(int number, Tuple<int, int, int, int, int> indexes)
        {
            EditRegionClassViewModel.SetLocation(SelectedIndex, number, indexes);
            CanCopy = this.EditRegionClassViewModel.GetCanCopy();
            CanZCopy = this.EditRegionClassViewModel.GetCanZCopy();
        }

        /// <summary>
        /// Refreshes the editor for the current tab and then the copy flags that depend on it.
        /// </summary>
        private void UpdateEditRegionClass()
        {
            EditRegionClassViewModel.UpdateEditRegionClass(SelectedIndex);
            CanCopy = this.EditRegionClassViewModel.GetCanCopy();
            CanZCopy = this.EditRegionClassViewModel.GetCanZCopy();
        }

        private void InitializeIsCurrent()
        {
            foreach (var item in ImageVMs)
            {
                item.SetIsCurrentFalse();
            }
        }

        /// <summary>
        /// Reports the index of the first view marked current, or 0 when none is marked.
        /// </summary>
        private void ImageView_ChangeCurrent()
        {
            var selectedIndex = 0;
            var i = 0;
            foreach (var item in ImageVMs)
            {
                if (item.IsCurrent)
                {
                    selectedIndex = i;
                    break;
                }
                i++;
            }
            EditRegionClassViewModel.CurrentNumber = selectedIndex;
        }

        #region ICommand

        /// <summary>
        /// Availability follows the same label check as OK.
        /// </summary>
        private RelayCommand previewCommand;
        public ICommand PreviewCommand
        {
            get
            {
                if (previewCommand == null)
                {
                    previewCommand = new RelayCommand(() =>
                    {

                    }, () => this.CanExcutePreviewCommad());
                }
                return previewCommand;
            }
        }

        private RelayCommand<Window> okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // Writes the editor's region parameter into the method given to Initialize,
                    // then closes the dialog with a true result.
                    okCommand = new RelayCommand<Window>(window =>
                    {
                        Source.RegionParameter = EditRegionClassViewModel.UpdateSource();
                        window.DialogResult = true;
                        window.Close();
                    }, window => true);
                }
                return okCommand;
            }
        }

        private RelayCommand<Window> cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    // Closes with a false result without writing anything back, so Source keeps
                    // its region parameter.
                    cancelCommand = new RelayCommand<Window>(window =>
                    {
                        window.DialogResult = false;
                        window.Close();
                    }, window => true);
                }
                return cancelCommand;
            }
        }

        /// <summary>
        /// True only when every class label in ClassesVM also appears in the editor source's
        /// RegionClassList; an empty ClassesVM gives true.
        /// </summary>
        private bool CanExcuteOKCommad()
        {
            var result = true;
            foreach (var item in EditRegionClassViewModel.ClassesVM)
            {
                bool isLabel = false;
                foreach (var source in EditRegionClassViewModel.Source.RegionClassList)
                {
                    if (source.Label == item.Label)
                    {
                        isLabel = true;
                        break;
                    }
                }
                if (!isLabel)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        private bool CanExcutePreviewCommad()
        {
            return CanExcuteOKCommad();
        }

        #endregion

        #region IDisposable メンバ
        /// <summary>
        /// Removes the handlers added in the constructor and Initialize before disposing each view
        /// and then the editor.
        /// </summary>
        public void Dispose()
        {
            foreach (var vm in ImageVMs)
            {
                vm.CurrentChanged -= ImageView_ChangeCurrent;
                vm.CurrentDrawModeChanged -= ImageView_ChangeDrawMode;
                vm.ImageScale_Changed -= ImageScale_Changed;
                vm.ImageViewPreview_Completed -= ImageViewPreview_Completed;
                vm.LocationChange -= SetLocationForEditList;
                vm.Event_AddRegion -= AddRegionItem;
                vm.Event_DeleteRegion -= DeleteRegionItem;
                vm.Dispose();
            }
            EditRegionClassViewModel.Event_DeleteRegion -= DeleteRegion;
            EditRegionClassViewModel.Event_CanRegionWrite -= RegionWriteChange;
            EditRegionClassViewModel.Dispose();
        }
        #endregion
    }
}
