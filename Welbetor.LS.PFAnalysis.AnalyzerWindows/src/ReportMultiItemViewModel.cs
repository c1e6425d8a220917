/*
 * An abstract view model holds the settings for exporting images of one measurement across several
 * wells, fields, time points and Z slices, with optional scale bar, timestamp and Z text overlays.
 * Initialize reads the current measurement and its protocol through WindowItemProvider, fills the
 * range sub-view-models and the link and channel lists, and sizes the overlays from the first
 * channel's displayed image. Before exporting, UpdateOuputRange turns the current selections into
 * WellList, WellField, TimeList and ZStackList and reports whether anything would be written;
 * GetFieldList depends on that having run. The protected helpers make the timestamped output
 * folder, merge channel images, build overlay controls and place them in corner panels for a
 * derived Output. IsReportFolder and OutputFolderPath decide IsOK through ChangeIsOK.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Channel = Welbetor.LS.PFData.MetaData.Channel;
using RelationshipType = Welbetor.LS.PFAnalysis.Model.RelationshipType;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Concrete export view models derive from this class and supply Output. The constructor does
    /// no work, so an instance is usable only after Initialize has run.
    /// </summary>
    public abstract class ReportMultiItemViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Creates the folder only if it is missing. Intermediate folders are created along with
        /// it.
        /// </summary>
        protected Action<string> createDirAct = (string path) =>
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        };

        #region Singleton Properties
        /// <summary>
        /// Each getter reads AppProvider.Current on every access, so these follow whatever provider
        /// is current at the time of the call instead of one captured at construction.
        /// </summary>
        public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;
        public SettingProvider SettingProvider => AppProvider.Current.SettingProvider;
        public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;
        public LogProvider Logger => AppProvider.Current.Logger;
        public SingleAnalysisProvider Analyzer => AppProvider.Current.Analyzer;
        public BatchJobProvider BatchJobProvider => AppProvider.Current.BatchJobProvider;
        public AutoAnalysisProvider AutoAnalysisProvider => AppProvider.Current.AutoAnalysisProvider;
        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;
        #endregion


        /// <summary>
        /// The four range view models are created by field initializers, and Initialize calls their
        /// own Initialize methods. Assigning a different instance before Initialize changes which
        /// one gets set up.
        /// </summary>
        public RangeWellsViewModel RangeWellsViewModel
        {
            get
            {
                return this.rangeWellsViewModel;
            }
            set
            {
                this.rangeWellsViewModel = value;
                RaisePropertyChanged("RangeWellsViewModel");
            }
        }
        public RangeFieldsViewModel RangeFieldsViewModel
        {
            get
            {
                return this.rangeFieldsViewModel;
            }
            set
            {
                this.rangeFieldsViewModel = value;
                RaisePropertyChanged("RangeFieldsViewModel");
            }
        }
        public RangeTimeViewModel RangeTimeViewModel
        {
            get
            {
                return this.rangeTimeViewModel;
            }
            set
            {
                this.rangeTimeViewModel = value;
                RaisePropertyChanged("RangeTimeViewModel");
            }
        }
        public RangeZViewModel RangeZViewModel
        {
            get
            {
                return this.rangeZViewModel;
            }
            set
            {
                this.rangeZViewModel = value;
                RaisePropertyChanged("RangeZViewModel");
            }
        }
        /// <summary>
        /// This container is loaded with the measurement block's wells in Initialize, and its
        /// selection is set to the block's first well.
        /// </summary>
        public MeasurementContainerViewModel ContainerViewModel
        {
            get
            {
                return this.containerViewModel;
            }
            set
            {
                this.containerViewModel = value;
                RaisePropertyChanged("ContainerViewModel");
            }
        }
        /// <summary>
        /// The setter raises no change notification. Initialize assigns this from its argument
        /// before anything reads it, and Dispose sets it to null.
        /// </summary>
        public ContrastSettingViewModel ContrastSettingViewModel
        {
            get
            {
                return this.contrastSettingViewModel;
            }
            set
            {
                this.contrastSettingViewModel = value;
            }
        }
        /// <summary>
        /// Initialize writes the backing field directly, so no notification is raised at that
        /// point. UpdateOuputRange reads this to choose between all wells and the selected wells.
        /// </summary>
        public WellRangeType WellRangeType
        {
            get
            {
                return this.wellRangeType;
            }
            set
            {
                this.wellRangeType = value;
                RaisePropertyChanged("WellRangeType");
            }
        }
        /// <summary>
        /// Holds the number of selected wells in the range view model's container, read once by
        /// Initialize.
        /// </summary>
        public int WellCount
        {
            get
            {
                return this.wellCount;
            }
            set
            {
                this.wellCount = value;
                RaisePropertyChanged("WellCount");
            }
        }
        /// <summary>
        /// The F_, T_ and Z_ values are snapshots of the mode, maximum and count that Initialize
        /// reads from the field, time and Z range view models. They are not refreshed when those
        /// view models change later.
        /// </summary>
        public RangeSettingControl.ModeType F_Mode
        {
            get
            {
                return this.f_Mode;
            }
            set
            {
                this.f_Mode = value;
                RaisePropertyChanged("F_Mode");
            }
        }
        /// <summary>
        /// The three minimum values have no setter and keep their initial value of 1.
        /// </summary>
        public int F_Min => this.f_Min;
        public int F_Max
        {
            get
            {
                return this.f_Max;
            }
            set
            {
                this.f_Max = value;
                RaisePropertyChanged("F_Max");
            }
        }
        public int F_Count
        {
            get
            {
                return this.f_Count;
            }
            set
            {
                this.f_Count = value;
                RaisePropertyChanged("F_Count");
            }
        }
        public RangeSettingControl.ModeType T_Mode
        {
            get
            {
                return this.t_Mode;
            }
            set
            {
                this.t_Mode = value;
                RaisePropertyChanged("T_Mode");
            }
        }
        public int T_Min => this.t_Min;
        public int T_Max
        {
            get
            {
                return this.t_Max;
            }
            set
            {
                this.t_Max = value;
                RaisePropertyChanged("T_Max");
            }
        }
        public int T_Count
        {
            get
            {
                return this.t_Count;
            }
            set
            {
                this.t_Count = value;
                RaisePropertyChanged("T_Count");
            }
        }
        public RangeSettingControl.ModeType Z_Mode
        {
            get
            {
                return this.z_Mode;
            }
            set
            {
                this.z_Mode = value;
                RaisePropertyChanged("Z_Mode");
            }
        }
        public int Z_Min => this.z_Min;
        public int Z_Max
        {
            get
            {
                return this.z_Max;
            }
            set
            {
                this.z_Max = value;
                RaisePropertyChanged("Z_Max");
            }
        }
        public int Z_Count
        {
            get
            {
                return this.z_Count;
            }
            set
            {
                this.z_Count = value;
                RaisePropertyChanged("Z_Count");
            }
        }
        /// <summary>
        /// Initialize sets this to true when the ZTarget of the protocol's channel setting is
        /// anything other than TwoD.
        /// </summary>
        public bool Is3D
        {
            get
            {
                return this.is3D;
            }
            set
            {
                this.is3D = value;
                RaisePropertyChanged("Is3D");
            }
        }
        /// <summary>
        /// Initialize appends one item per channel without clearing the collection first, so a
        /// second call adds another set.
        /// </summary>
        public ObservableCollection<ChannelSettingItem> ChannelSettingItems
        {
            get
            {
                return this.channelSettingItems;
            }
            set
            {
                this.channelSettingItems = value;
                RaisePropertyChanged("ChannelSettingItems");
            }
        }
        
        /// <summary>
        /// One entry for each object link setting in the imaging analysis protocol. Each pairs the
        /// setting with its editable list of output nodes, which GetRegionViewInfo turns into label
        /// values.
        /// </summary>
        public List<Tuple<ObjectLinkSetting, ObservableCollection<LinkInfoViewModel>>> OutputLinkInfoList
        {
            get
            {
                return this.outputLinkInfoList;
            }
            set
            {
                this.outputLinkInfoList = value;
                RaisePropertyChanged("OutputLinkInfoList");
            }
        }

        public bool IsDeleteBoundary
        {
            get
            {
                return this.isDeleteBoundary;
            }
            set
            {
                this.isDeleteBoundary = value;
                RaisePropertyChanged("IsDeleteBoundary");
            }
        }

        /// <summary>
        /// Initialize sets this from whether the viewed measurement already has analysis data.
        /// </summary>
        public bool IsEnableRegion
        {
            get
            {
                return this.isEnableRegion;
            }
            set
            {
                this.isEnableRegion = value;
                RaisePropertyChanged("IsEnableRegion");
            }
        }
        public Visibility IsVisibleRegion
        {
            get
            {
                return this.isVisibleRegion;
            }
            set
            {
                this.isVisibleRegion = value;
                RaisePropertyChanged("IsVisibleRegion");
            }
        }
        
        //Scalebar
        public double Scale
        {
            get
            {
                return this.scale;
            }
            set
            {
                this.scale = value;
                RaisePropertyChanged("Scale");
            }
        }
        /// <summary>
        /// The length is in the unit of the pixel size; both Initialize and CreateScaleBarControl
        /// divide it by a pixel size to get pixels.
        /// </summary>
        public int ScalebarLength
        {
            get
            {
                return this.scalebarLength;
            }
            set
            {
                // Values below MinScaleLength are raised to it. Lowering MinScaleLength later does
                // not change a length that is already stored.
                if(MinScaleLength > value)
                {
                    this.scalebarLength = MinScaleLength;
                }
                else
                {
                    this.scalebarLength = value;
                }
                RaisePropertyChanged("ScalebarLength");
                // This notifies BarHeight_pixel but does not recompute it; only Initialize sets
                // its value.
                RaisePropertyChanged("BarHeight_pixel");

            }
        }
        public bool IsScalebar
        {
            get
            {
                return this.isScalebar;
            }
            set
            {
                this.isScalebar = value;
                RaisePropertyChanged("IsScalebar");
            }
        }
        /// <summary>
        /// ScalePosition, TimestampPosition and ZPosition all return the same collection instance,
        /// so every position index points into one shared list of four corner names.
        /// </summary>
        public ObservableCollection<string> ScalePosition => this.position;
        /// <summary>
        /// The default of 3 selects "BottomRight". OutputScaleBar indexes ScalePosition with this
        /// value, so it must stay between 0 and 3.
        /// </summary>
        public int SelectScalebarIndex
        {
            get
            {
                return this.selectScalebarIndex;
            }
            set
            {
                this.selectScalebarIndex = value;
                RaisePropertyChanged("SelectScalebarIndex");
            }
        }
        /// <summary>
        /// Initialize sets this from the pixel size, and the ScalebarLength setter uses it as the
        /// floor.
        /// </summary>
        public int MinScaleLength
        {
            get
            {
                return this.minScaleLength;
            }
            set
            {
                this.minScaleLength = value;
                RaisePropertyChanged("MinScaleLength");
            }
        }
        public int ScalebarFontSize
        {
            get
            {
                return this.scalebarFontSize;
            }
            set
            {
                this.scalebarFontSize = value;
                RaisePropertyChanged("ScalebarFontSize");
            }
        }
        /// <summary>
        /// Initialize replaces the initial value of 2 with a tenth of the scale bar font size.
        /// </summary>
        public int StrokeThickness
        {
            get
            {
                return this.strokeThickness;
            }
            set
            {
                this.strokeThickness = value;
                RaisePropertyChanged("StrokeThickness");
            }
        }
        /// <summary>
        /// Initialize calculates this height from the scale bar length, the pixel size and the
        /// stroke. CreateScaleBarControl then multiplies it by Scale.
        /// </summary>
        private double barHeight_pixel;
        public double BarHeight_pixel { get=>this.barHeight_pixel; set { barHeight_pixel = value; RaisePropertyChanged("BarHeight_pixel"); } }

        //TimeStamp
        public bool IsTimestamp
        {
            get
            {
                return this.isTimestamp;
            }
            set
            {
                this.isTimestamp = value;
                RaisePropertyChanged("IsTimestamp");
            }
        }
        public ObservableCollection<string> TimestampPosition => this.position;
        private int selectTimestampIndex;
        public int SelectTimestampIndex
        {
            get
            {
                return this.selectTimestampIndex;
            }
            set
            {
                this.selectTimestampIndex = value;
                RaisePropertyChanged("SelectTimestampIndex");
            }
        }
        /// <summary>
        /// CreateTimeStampControl passes the selected index plus one as the display key. The
        /// default index 2 selects "H:M:S", which becomes key 3.
        /// </summary>
        public ObservableCollection<string> TimestampFormat => this.timestampFormat;
        public int SelectTimestampFormatIndex
        {
            get
            {
                return this.selectTimestampFormatIndex;
            }
            set
            {
                this.selectTimestampFormatIndex = value;
                RaisePropertyChanged("SelectTimestampFormatIndex");
            }
        }
        /// <summary>
        /// Initialize multiplies this by the size ratio, and CreateTimeStampControl keeps the
        /// scaled size at 8 or more.
        /// </summary>
        public int TimeStampFontSize
        {
            get
            {
                return this.timeStampFontSize;
            }
            set
            {
                this.timeStampFontSize = value;
                RaisePropertyChanged("TimeStampFontSize");
            }
        }

        //Z
        public bool IsZInclude
        {
            // Initialize switches this off when the Z range counts one slice or none.
            get
            {
                return this.isZInclude;
            }
            set
            {
                this.isZInclude = value;
                RaisePropertyChanged("IsZInclude");
            }
        }

        public ObservableCollection<string> ZPosition => this.position;
        private int selectPositionZIndex;
        public int SelectPositionZIndex
        {
            get
            {
                return this.selectPositionZIndex;
            }
            set
            {
                this.selectPositionZIndex = value;
                RaisePropertyChanged("SelectPositionZIndex");
            }
        }
        /// <summary>
        /// CreateTextBoxControl passes the selected index plus one as the display key. The default
        /// index 1 selects "Motor Z", which becomes key 2.
        /// </summary>
        public ObservableCollection<string> ZFormat=> this.zFormat;
        public int SelectZFormatIndex
        {
            get
            {
                return this.selectZFormatIndex;
            }
            set
            {
                this.selectZFormatIndex = value;
                RaisePropertyChanged("SelectZFormatIndex");
            }
        }
        public int ZIndexFontSize
        {
            get
            {
                return this.zIndexFontSize;
            }
            set
            {
                this.zIndexFontSize = value;
                RaisePropertyChanged("ZIndexFontSize");
            }
        }

        /// <summary>
        /// Only this flag decides between the report folder and OutputFolderPath, both in
        /// GetOutputFolder and in ChangeIsOK.
        /// </summary>
        public bool IsReportFolder
        {
            get
            {
                return this.isReportFolder;
            }
            set
            {
                this.isReportFolder = value;
                RaisePropertyChanged("IsReportFolder");
                // Switching between the report folder and a chosen folder re-checks whether output
                // is allowed. Changing OutputFolderPath does not re-check it.
                this.ChangeIsOK();
            }
        }
        /// <summary>
        /// Initialize keeps this as the opposite of IsReportFolder. ChangeIsOK and GetOutputFolder
        /// do not read it.
        /// </summary>
        public bool IsOutputFolder
        {
            get
            {
                return this.isOutputFolder;
            }
            set
            {
                this.isOutputFolder = value;
                RaisePropertyChanged("IsOutputFolder");
            }
        }

        /// <summary>
        /// When IsReportFolder is false, GetOutputFolder adds a timestamped subfolder under this
        /// path.
        /// </summary>
        public string OutputFolderPath
        {
            get
            {
                return this.outputFolderPath;
            }
            set
            {
                this.outputFolderPath = value;
                RaisePropertyChanged("OutputFolderPath");
            }
        }
        
        /// <summary>
        /// Each point holds a well's column in X and its row in Y, the same pairing GetWellField
        /// and GetFieldList use to look up measurement wells.
        /// </summary>
        public List<PointInt> WellList
        {
            get
            {
                return this.wellList;
            }
            set
            {
                this.wellList = value;
                RaisePropertyChanged("WellList");
            }
        }
        /// <summary>
        /// GetWellField fills this through ImageLocationControl.UpdateCanSelectFieldEachWell.
        /// GetFieldList then searches it by column and row.
        /// </summary>
        public Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> FieldIndexOfAnalysisRange
        {
            get
            {
                return this.fieldIndexOfAnalysisRange;
            }
            set
            {
                this.fieldIndexOfAnalysisRange = value;
                RaisePropertyChanged("FieldIndexOfAnalysisRange");
            }
        }
        /// <summary>
        /// Item1 is the total field count over all wells and Item2 maps each measurement well to
        /// its field indices. Setting this also notifies WellFieldCount.
        /// </summary>
        public Tuple<int, Dictionary<MeasurementWell, List<int>>> WellField
        {
            get
            {
                return this.wellField;
            }
            set
            {
                this.wellField = value;
                RaisePropertyChanged("WellField");
                RaisePropertyChanged("WellFieldCount");
            }
        }
        public int WellFieldCount
        {
            get
            {
                // Before UpdateOuputRange has run, the count is 0.
                if (this.wellField == null) return 0;
                return this.wellField.Item1;
            }
        }
        /// <summary>
        /// UpdateOuputRange assigns the time range view model's own selected list, not a copy.
        /// </summary>
        public ObservableCollection<int> TimeList
        {
            get
            {
                return this.timeList;
            }
            set
            {
                this.timeList = value;
                RaisePropertyChanged("TimeList");
            }
        }
        public ObservableCollection<int> ZStackList
        {
            get
            {
                return this.zStackList;
            }
            set
            {
                this.zStackList = value;
                RaisePropertyChanged("ZStackList");
            }
        }

        /// <summary>
        /// Derived views can bind an OK or export command to this. ChangeIsOK is the only method
        /// here that changes it.
        /// </summary>
        public bool IsOK
        {
            get
            {
                return this.isOK;
            }
            set
            {
                this.isOK = value;
                RaisePropertyChanged("IsOK");
            }
        }

        #region メソッド
        /// <summary>
        /// Initialize must run before any output helper. It needs a viewed measurement with a
        /// protocol, a measurement block with at least one channel and well, and a displayed image
        /// for the first channel in the contrast view model. Overrides should call this base
        /// method.
        /// </summary>
        public virtual void Initialize(ContrastSettingViewModel contrastSettingViewModel)
        {
            MeasurementDataProvider measurement = WindowItemProvider.ViewMeasurement;
            MeasurementBlock block = measurement.MeasurementBlock;
            AnalysisRangeSetting analysisRangeSetting = WindowItemProvider.ViewMeasurement.Protocol.Source.AnalysisRangeSetting;
            ChannelSetting analysisChannelSetting = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;

            // This is stored first because the channel loop and the overlay sizing below read it
            // through the property.
            this.ContrastSettingViewModel = contrastSettingViewModel;

            IsEnableRegion = WindowItemProvider.ViewMeasurement.AnalysisData.HasAnalysisData;

            // A new list replaces any earlier one, so calling Initialize again rebuilds the link
            // output settings from the protocol.
            OutputLinkInfoList = new List<Tuple<ObjectLinkSetting, ObservableCollection<LinkInfoViewModel>>>();
            foreach(ObjectLinkSetting linkSetting in WindowItemProvider.ViewMeasurement.Protocol.Source.ImagingAnalysisProtocol.ObjectLinkSettingList)
            {
                ObservableCollection<LinkInfoViewModel> infoList = new ObservableCollection<LinkInfoViewModel>();
                
                // The root link always comes first with label 1. Sub-links take labels 2, 3 and so
                // on by position. One boundary entry, labelled 254 with a dilation of 5, follows
                // them.
                infoList.Add(new LinkInfoViewModel()
                {
                    Source = linkSetting.RootLinkSetting,
                    IsOutput = true,
                    LabelVal = 1,
                });
                for (int i = 0; i < linkSetting.SubLinkSettingList.Count; i++)
                {
                    SubLinkSetting subLinkSetting = linkSetting.SubLinkSettingList[i];
                    infoList.Add(new LinkInfoViewModel()
                    {
                        Source = subLinkSetting,
                        IsOutput = subLinkSetting.Relationship == RelationshipType.OneToMany, // For a one-to-many relationship.
                        LabelVal = (byte)(i+2),
                    });
                }
                // The boundary entry is added after every link. GetRegionViewInfo finds it by
                // name, not by position.
                infoList.Add(LinkInfoViewModel.CreateBoundaryInfo());

                // Each pair keeps the protocol's link setting next to its node list, so the UI can
                // move nodes within one link without touching the others.
                OutputLinkInfoList.Add(new Tuple<ObjectLinkSetting, ObservableCollection<LinkInfoViewModel>>(linkSetting, infoList));
            }

            // The wells range is initialized first because the well mode and count below read its
            // container's lists.
            RangeWellsViewModel.Initialize(analysisRangeSetting.AnalysisWells, true);
            // The well mode is decided by comparing counts only. If every well is selected it is
            // All; otherwise it is Selected.
            this.wellRangeType = (RangeWellsViewModel.ContainerViewModel.MeasurementWellList.Count == RangeWellsViewModel.ContainerViewModel.SelectedWellList.Count) ? WellRangeType.All : WellRangeType.Wells;
            // The count comes from the selection, so with WellRangeType.All it matches the number
            // of measurement wells.
            this.WellCount = RangeWellsViewModel.ContainerViewModel.SelectedWellList.Count;

            // The field range receives the measurement, the analysis fields and wells and the
            // channel setting. The field mode, maximum and count are then read from its
            // SameWellViewModel.
            RangeFieldsViewModel.Initialize(measurement, analysisRangeSetting.AnalysisFields, analysisRangeSetting.AnalysisWells, analysisChannelSetting, true);
            this.f_Mode = this.RangeFieldsViewModel.SameWellViewModel.SelectMode;
            this.f_Max = this.RangeFieldsViewModel.SameWellViewModel.MaxValue;
            this.f_Count = this.RangeFieldsViewModel.SameWellViewModel.SelectedValueList.Count;

            // The result is null when the block is null or has no wells.
            var well = measurement.MeasurementBlock?.WellList.FirstOrDefault();

            if (measurement.MeasurementBlock != null)
            {
                // The container shows the sample container with the block's wells, and its
                // selection starts at the first well only.
                ContainerViewModel.Initialize(measurement.Source.SampleContainer, block.WellList);
                // This assumes the block has at least one well, because well comes from
                // FirstOrDefault and is used here without a null check.
                ContainerViewModel.SelectedWellList = new List<PointInt> { new PointInt { X = well.Well.Column, Y = well.Well.Row } };
            }
            else
            {
                // Without a measurement block the container is initialized empty, with both
                // arguments null.
                ContainerViewModel.Initialize(null, null);
            }

            ((RangeSettingControlViewModel)RangeTimeViewModel).Initialize(WindowItemProvider.ViewMeasurement.Protocol.Source, true);
            // The time mode picks which source value becomes the count. In Range mode that is the
            // range's Range value, and in Selection mode it is the number of selected time points.
            this.t_Mode = this.RangeTimeViewModel.SelectMode;
            this.t_Max = this.RangeTimeViewModel.MaxValue;
            // For Clipping the count is taken as the maximum, so the whole time range is counted.
            if (this.t_Mode == RangeSettingControl.ModeType.Clipping)
            {
                this.t_Count = this.t_Max;
            }
            else if (this.t_Mode == RangeSettingControl.ModeType.Range)
            {
                this.t_Count = this.RangeTimeViewModel.Source.TimePointRange.Range;
            }
            else if (this.t_Mode == RangeSettingControl.ModeType.Selection)
            {
                this.t_Count = this.RangeTimeViewModel.Source.SelectionTimePoint.Count;
            }
            // With one time point or none, a timestamp carries no information, so it is switched
            // off.
            if (this.t_Count <= 1)
            {
                this.IsTimestamp = false;
            }

            ((RangeSettingControlViewModel)RangeZViewModel).Initialize(WindowItemProvider.ViewMeasurement.Protocol.Source, true);
            // The Z values are read the same way as the time values, from the Z range view model
            // after its base Initialize.
            this.z_Mode = this.RangeZViewModel.SelectMode;
            this.z_Max = this.RangeZViewModel.MaxValue;
            if (this.z_Mode == RangeSettingControl.ModeType.Clipping)
            {
                this.z_Count = this.z_Max;
            }
            else if (this.z_Mode == RangeSettingControl.ModeType.Range)
            {
                this.z_Count = this.RangeZViewModel.Source.ZStackRange.Range;
            }
            // Z has no Selection branch, so in that mode z_Count stays at its earlier value.
            if (this.z_Count <= 1)
            {
                this.IsZInclude = false;
            }

            // Only ZTarget is read from this copy, so nothing here changes the protocol's channel
            // setting.
            ChannelSetting analysisSetting = (ChannelSetting)WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting.Clone();

            this.Is3D = analysisSetting.ZTarget != ZTargetEnum.TwoD; 
            

            // Items are numbered from 1 in the order of the presentation parameters. Each starts
            // checked exactly when that channel is visible at this moment.
            int channelCount = contrastSettingViewModel.ChannelImagePresentationParams.Count;
            for (int i = 0; i < channelCount; i++)
            {
                bool isChecked = this.ContrastSettingViewModel.ChannelImagePresentationParams[i].IsVisible;
                this.ChannelSettingItems.Add(new ChannelSettingItem { IsChecked = isChecked, Number = i + 1 });
            }

            // BarMode
            Channel metaCh = WindowItemProvider.ViewMeasurement.MeasurementBlock.ChannelList.First();
            // The pixel size is taken from the measurement block with the channel setting of the
            // protocol being edited, not the viewed one.
            double pixelSize = MeasurementDataProvider.GetPixelSize(block, WindowItemProvider.EditProtocol.Source.ChannelSetting);

            // The longer side of the first channel's displayed image sets the size basis for the
            // overlays.
            int maxSize = this.ContrastSettingViewModel.ViewImageSourceDic[metaCh.Index].Data.Width > this.ContrastSettingViewModel.ViewImageSourceDic[metaCh.Index].Data.Height ?
                this.ContrastSettingViewModel.ViewImageSourceDic[metaCh.Index].Data.Width :
                this.ContrastSettingViewModel.ViewImageSourceDic[metaCh.Index].Data.Height;

            // The ratio grows by one for every 640 pixels of the longer image side, using integer
            // division, so 2560 px gives 4, 1279 px gives 1 and anything under 640 px gives 0,
            // which is raised to 1 below.
            int ratio = (4 * maxSize) / 2560;
            // Images under 640 pixels on their longer side would get a ratio of 0 and make every
            // scaled size 0, so the ratio is raised to 1.
            if(ratio <= 0)
            {
                ratio = 1;
            }


            // For Zoom
            MinScaleLength = pixelSize < 0.1 ? 1 : (int)Math.Ceiling(pixelSize * 10);
            // The length is set through the property, so the MinScaleLength floor applies;
            // MinScaleLength must be set first or the old minimum of 10 would clamp it.
            ScalebarLength = MinScaleLength * ratio;

            // These multiply the current values, so calling Initialize a second time on the same
            // instance scales the font sizes again.
            ScalebarFontSize *= ratio;
            // With a base size of 12, an image whose longer side is 2560 px gets a ratio of 4, so
            // each font becomes 48.
            TimeStampFontSize *= ratio;
            ZIndexFontSize *= ratio;

            // Integer division: a font size of 12 at ratio 1 gives a stroke of 1, and at ratio 4
            // (48) gives 4.
            StrokeThickness = ScalebarFontSize / 10;
            // This reads the backing field after ScalebarLength is set, so it uses the clamped
            // length. With a length of 10, a pixel size of 0.5 and a stroke of 1, the height is 10
            // / 0.5 * 0.4 + 1 = 9.
            BarHeight_pixel = scalebarLength / pixelSize * 0.4 + StrokeThickness;

            // This setter runs ChangeIsOK, so IsOK ends up true. The output-folder option is the
            // opposite of this one.
            IsReportFolder = true;
            // Together with the setter above, this leaves the report folder chosen and IsOK true
            // after every Initialize.
            IsOutputFolder = !IsReportFolder;
        }

        /// <summary>
        /// Builds the export lists from the current selections. When isProjection is true, Z is
        /// reduced to one entry. Returns true only when the product of fields, time points and Z
        /// slices is positive.
        /// </summary>
        public virtual bool UpdateOuputRange(bool isProjection)
        {
            List<PointInt> wellPointList = new List<PointInt>();

            // With All selected, the well points are rebuilt from every measurement well, whatever
            // is selected in the container.
            if (WellRangeType == WellRangeType.All)
            {
                // X takes the well column and Y the row, the pairing GetWellField matches against.
                this.RangeWellsViewModel.ContainerViewModel.MeasurementWellList.ForEach(item => wellPointList.Add(new PointInt { X = item.Well.Column, Y = item.Well.Row }));
            }
            else
            {
                // This takes the container's list instance itself, so WellList changes along with
                // the selection.
                wellPointList = this.RangeWellsViewModel.ContainerViewModel.SelectedWellList;
            }
            this.WellList = wellPointList;

            // A fresh dictionary is passed to GetWellField on each call, so field ranges from an
            // earlier call do not remain.
            this.FieldIndexOfAnalysisRange = new Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem>();
            this.WellField = this.GetWellField(this.WellList, this.FieldIndexOfAnalysisRange);

            // The final count uses the backing fields timeList and zStackList, which these setters
            // have just assigned.
            this.TimeList = RangeTimeViewModel.SelectedValueList;

            if(isProjection == false)
            {
                // Without projection, every selected Z slice is exported.
                this.ZStackList = RangeZViewModel.SelectedValueList;
            }
            else
            {
                // A projection always exports as a single Z entry, numbered 1, whatever the Z
                // range.
                this.ZStackList = new ObservableCollection<int>();
                this.ZStackList.Add(1);
            }

            // Returns false when the wells, time points or Z slices come to nothing, for example
            // an empty selection, because then there is nothing to export.
            return this.WellFieldCount * this.timeList.Count * this.zStackList.Count > 0;
        }
        /// <summary>
        /// Left corners align the control to the left and right corners to the right before it is
        /// added to the matching panel. A position string other than the four names adds nothing.
        /// </summary>
        protected virtual void OutputScaleBar(ScaleBarControlView scalebar, StackPanel TopLeftPanel, StackPanel TopRightPanel, StackPanel BottomLeftPanel, StackPanel BottomRightPanel)
        {
            if (this.ScalePosition[this.SelectScalebarIndex] == "TopLeft")
            {
                scalebar.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                TopLeftPanel.Children.Add(scalebar);
            }
            else if (this.ScalePosition[this.SelectScalebarIndex] == "TopRight")
            {
                scalebar.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                TopRightPanel.Children.Add(scalebar);
            }
            else if (this.ScalePosition[this.SelectScalebarIndex] == "BottomLeft")
            {
                scalebar.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                BottomLeftPanel.Children.Add(scalebar);
            }
            else if (this.ScalePosition[this.SelectScalebarIndex] == "BottomRight")
            {
                scalebar.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                BottomRightPanel.Children.Add(scalebar);
            }
        }

        /// <summary>
        /// The timestamp is placed by the same rules as the scale bar, using its own position
        /// index.
        /// </summary>
        protected virtual void OutputTimestamp(TimeStampControlView timestamp, StackPanel TopLeftPanel, StackPanel TopRightPanel, StackPanel BottomLeftPanel, StackPanel BottomRightPanel)
        {
            if (this.TimestampPosition[this.SelectTimestampIndex] == "TopLeft")
            {
                timestamp.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                TopLeftPanel.Children.Add(timestamp);
            }
            else if (this.TimestampPosition[this.SelectTimestampIndex] == "TopRight")
            {
                timestamp.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                TopRightPanel.Children.Add(timestamp);
            }
            else if (this.TimestampPosition[this.SelectTimestampIndex] == "BottomLeft")
            {
                timestamp.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                BottomLeftPanel.Children.Add(timestamp);
            }
            else if (this.TimestampPosition[this.SelectTimestampIndex] == "BottomRight")
            {
                timestamp.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                BottomRightPanel.Children.Add(timestamp);
            }
        }

        /// <summary>
        /// The Z text is placed by the same rules, using SelectPositionZIndex.
        /// </summary>
        protected virtual void OutputZ(ViewerTextBoxControlView zIndexText, StackPanel TopLeftPanel, StackPanel TopRightPanel, StackPanel BottomLeftPanel, StackPanel BottomRightPanel)
        {
            if (this.ZPosition[this.SelectPositionZIndex] == "TopLeft")
            {
                zIndexText.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                TopLeftPanel.Children.Add(zIndexText);
            }
            else if (this.ZPosition[this.SelectPositionZIndex] == "TopRight")
            {
                zIndexText.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                TopRightPanel.Children.Add(zIndexText);
            }
            else if (this.ZPosition[this.SelectPositionZIndex] == "BottomLeft")
            {
                zIndexText.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                BottomLeftPanel.Children.Add(zIndexText);
            }
            else if (this.ZPosition[this.SelectPositionZIndex] == "BottomRight")
            {
                zIndexText.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                BottomRightPanel.Children.Add(zIndexText);
            }
        }

        #endregion

        #region 出力Method
        /// <summary>
        /// Each concrete view model supplies the export itself. The protected helpers in this
        /// region are the pieces it can combine.
        /// </summary>
        public abstract void Output();

        /// <summary>
        /// Returns a folder path ending in a backslash, created on disk if needed. The timestamp
        /// format writes year, month and day, a literal T, then hours, minutes and seconds on the
        /// 24-hour clock.
        /// </summary>
        protected virtual string GetOutputFolder()
        {
            string path = "";

            string dateTime = DateTime.Now.ToString("yyyyMMdd'T'HHmmss");

            if (this.IsReportFolder)
            {
                var reportPath = this.WindowItemProvider.ViewMeasurement.Folders.Reports;
                // The measurement's report folder is created first, so the timestamped subfolder
                // has a parent.
                createDirAct(reportPath);
                // Each export goes into a new subfolder named with the local time to the second,
                // so two exports in the same second share one folder.
                path = Path.Combine(reportPath, dateTime) + "\\";
            }
            else
            {
                // This uses the backing field directly. ChangeIsOK checks that the folder exists
                // before output is allowed.
                path = Path.Combine(this.outputFolderPath, dateTime) + "\\";
            }
            // Both branches create the final folder here. Directory.CreateDirectory also makes any
            // missing parent folders.
            createDirAct(path);

            return path;
        }

        /// <summary>
        /// フィールド数、ウエル毎のフィールドインデックスのリスト
        /// </summary>
        protected virtual Tuple<int, Dictionary<MeasurementWell, List<int>>> GetWellField(List<PointInt> wellList, Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> fieldIndexOfAnalysisRange)
        {
            // Item2 holds every well of the measurement block, and the loop below searches it for
            // each chosen point.
            Tuple<SampleContainer, List<MeasurementWell>> SCRWellList = new Tuple<SampleContainer, List<MeasurementWell>>(this.WindowItemProvider.ViewMeasurement.Source.SampleContainer, this.WindowItemProvider.ViewMeasurement.MeasurementBlock.WellList);
            List<MeasurementWell> measurementWellList = new List<MeasurementWell>();
            foreach (var well in wellList)
            { 
                // Single throws if a chosen well point matches no measurement well, or matches
                // more than one.
                measurementWellList.Add(SCRWellList.Item2.Single(item => item.Well.Column == well.X && item.Well.Row == well.Y));
            }
            // The same sample container is paired with the chosen measurement wells only, so
            // fields are worked out for those wells alone.
            Tuple<SampleContainer, List<MeasurementWell>> effectiveWellList = new Tuple<SampleContainer, List<MeasurementWell>>(this.WindowItemProvider.ViewMeasurement.Source.SampleContainer, measurementWellList);

            // The field source has to be refreshed before the per-well ranges are worked out from
            // it.
            this.RangeFieldsViewModel.UpdateSource();
            // The dictionary is passed by ref, and the loop below reads whatever the call leaves
            // in it.
            ImageLocationControl.UpdateCanSelectFieldEachWell(this.RangeFieldsViewModel.Source, effectiveWellList, ref fieldIndexOfAnalysisRange);
            int fieldCount = 0;

            Dictionary<MeasurementWell, List<int>> fieldIndexList = new Dictionary<MeasurementWell, List<int>>();
            // Example: a well with a full range from 1 to 4 adds 4 to the count and gets the list
            // [1, 2, 3, 4]. A well with the values [2, 5] adds 2. The total is then 6.
            foreach (var item in fieldIndexOfAnalysisRange)
            {
                ImageLocationControl.LocationRangeItem source = item.Value.RangeItem;
                List<int> list = new List<int>();
                if (source.IsFullRange)
                {
                    // For a full range the count adds MaxValue, not MaxValue - MinValue + 1, so
                    // the total matches the list length only when MinValue is 1.
                    fieldCount += source.MaxValue;
                    for (int field = source.MinValue; field <= source.MaxValue; field++)
                    {
                        list.Add(field);
                    }
                }
                else
                {
                    fieldCount += source.ValueList.Count;
                    // This list is the source's own instance, not a copy, so later changes to it
                    // show up in WellField.
                    list = source.ValueList;
                }
                fieldIndexList.Add(item.Key, list);
            }

            return new Tuple<int, Dictionary<MeasurementWell, List<int>>>(fieldCount, fieldIndexList);
        }
        /// <summary>
        /// Merges the visible channels of one image set into a single colour bitmap. The keys of
        /// imageDic are virtual channel numbers, and a null dictionary returns null.
        /// </summary>
        protected virtual BitmapSource GetRBGImage(Dictionary<int, ImageData> imageDic)
        {
            if (imageDic == null) return null;


            ChannelSetting channelSetting = this.WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;
            MeasurementBlock block = this.WindowItemProvider.ViewMeasurement.MeasurementBlock;
            // Each entry pairs an analysis channel with its view setting, which supplies the
            // colour, gamma and view mode used below.
            List<Tuple<AnalysisChannel, ChannelViewSetting>> viewChList = this.WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(channelSetting, block, false);

            // The two lists are filled together, so entry i of imageList goes with entry i of
            // screenImageParameters in the merge.
            List<IImage> imageList = new List<IImage>();
            List<IScreenImageParameter> screenImageParameters = new List<IScreenImageParameter>();


            foreach (var item in viewChList)
            {
                
                // A channel is merged only when it has an image and its view setting is visible.
                // Unchecked ChannelSettingItems have no effect here.
                if (imageDic.ContainsKey(item.Item1.VirtualCh.Number) && item.Item2.IsVisible)
                {
                    // Single throws unless exactly one presentation parameter matches the channel
                    // number.
                    ChannelImagePresentationParamViewModel parametersViewModel = this.contrastSettingViewModel.ChannelImagePresentationParams.Single(prm => prm.ChannelNumber == item.Item1.VirtualCh.Number);
                    // The first element of the returned array is used as the minimum contrast and
                    // the second as the maximum.
                    int[] contrast = parametersViewModel.GetContrast(imageDic[item.Item1.VirtualCh.Number], item);
                    screenImageParameters.Add(new ScreenImageParameter()
                    {
                        MinContrast = contrast[0],
                        MaxContrast = contrast[1],
                        Color = item.Item2.Color,
                        Gamma = item.Item2.GammaValue,
                        Mode = (int)item.Item2.ViewMode
                    });
                    imageList.Add(imageDic[item.Item1.VirtualCh.Number].Data);
                }
            }

            // Rendering
            WriteableBitmap writeableBitmap = null;
            // The merge creates the bitmap through the ref argument, using the application
            // dispatcher. When no channel qualifies, what it returns depends on MergeImage.
            ScreenImageManager.MergeImage(ref writeableBitmap, imageList, screenImageParameters, System.Windows.Application.Current.Dispatcher);

            // Both lists are emptied and released once the merge has produced the bitmap. The
            // caller keeps only the returned bitmap.
            imageList.Clear();
            imageList = null;
            screenImageParameters.Clear();
            screenImageParameters = null;

            return writeableBitmap;
        }

        /// <summary>
        /// Builds a static scale bar for export. scale_um is the size of one pixel in micrometres,
        /// and maxSize is the longer image side used for the margin.
        /// </summary>
        protected virtual ScaleBarControlView CreateScaleBarControl(Channel metaCh, int minBinning, double scale_um, int maxSize)
        {
            var viewScalebar = new ScaleBarControlView();

            // The view model is built from the channel's objective lens and camera, the binning
            // and the current Scale. The values set below then override its defaults.
            viewScalebar.DataContext = new ScaleBarControlViewModel(metaCh.ObjectiveLens, metaCh.Camera, minBinning, 0, 0, this.Scale);

            // The effective text size is kept at 8 or more. With font 12 and Scale 0.5 the product
            // is 6, so the scale becomes 8/12 ≈ 0.67.
            viewScalebar.ScaleBarControlViewModel.Scale = this.ScalebarFontSize* this.Scale >8? this.Scale: 8d/this.ScalebarFontSize;
            // This converts the length in micrometres into pixels, using scale_um as micrometres
            // per pixel.
            viewScalebar.ScaleBarControlViewModel.LineLength_pixel = this.ScalebarLength / scale_um;
            // The stroke is kept at 1 pixel or more and the bar height at 5 pixels or more after
            // scaling.
            viewScalebar.ScaleBarControlViewModel.StrokeThickness = (int)(this.StrokeThickness*Scale) > 1 ? (int)(this.StrokeThickness*Scale) : 1;
            // Example: a bar height of 9 at Scale 0.5 gives 4, which is raised to 5.
            viewScalebar.ScaleBarControlViewModel.BarHeight_pixel = (int)(this.BarHeight_pixel*Scale) > 5 ? (int)(this.BarHeight_pixel*Scale) : 5;
            viewScalebar.ScaleBarControlViewModel.FontSize = this.ScalebarFontSize;
            // The caption margins multiply whatever the view model started with, so they shrink or
            // grow with Scale.
            viewScalebar.ScaleBarControlViewModel.MarginCaptionLeft *= this.Scale;
            viewScalebar.ScaleBarControlViewModel.MarginCaptionTop *= this.Scale;
            // The margin is 1% of the longer image side, scaled: 2048 px at Scale 1 gives about
            // 20.
            viewScalebar.Margin = new Thickness(maxSize * (0.01) * Scale);
            // Static mode is set last, after all sizes are assigned.
            viewScalebar.ScaleBarControlViewModel.ViewMode = ScaleBarControlView.EMode.Static;

            return viewScalebar;
        }

        /// <summary>
        /// Builds a static timestamp control showing timeSpan in the selected format, sized and
        /// spaced like the scale bar.
        /// </summary>
        protected virtual TimeStampControlView CreateTimeStampControl(TimeSpan timeSpan,Channel metaCh, int maxSize)
        {
            TimeStampControlView viewTimeStamp = new TimeStampControlView()
            {
                DataContext = new TimeStampControlViewModel()
            };
            // The time is set before the scale and format key are assigned.
            viewTimeStamp.TimeStampControlViewModel.UpdateTimeStamp(timeSpan);
            
            // Like the scale bar, the timestamp keeps its effective font size at 8 or more.
            viewTimeStamp.TimeStampControlViewModel.Scale = (this.timeStampFontSize * this.Scale) > 8 ? this.Scale : 8d / this.TimeStampFontSize;
            // The display key is one-based, while the list index is zero-based.
            viewTimeStamp.TimeStampControlViewModel.DispDicKey = this.SelectTimestampFormatIndex + 1;
            // The font size is the unscaled value. Scale is applied separately through the view
            // model's Scale.
            viewTimeStamp.TimeStampControlViewModel.FontSize = this.TimeStampFontSize;
            // The margin is 1% of the longer image side times Scale, the same as the other
            // overlays.
            viewTimeStamp.Margin = new Thickness(maxSize * (0.01) * Scale);
            viewTimeStamp.TimeStampControlViewModel.ViewMode = TimeStampControlView.EMode.Static;
            
            return viewTimeStamp;
        }
        /// <summary>
        /// Builds the static Z text for slice z at motor position zPosi. The text holds both the
        /// motor Z and the corrected Z, and the selected format decides which parts are shown.
        /// </summary>
        protected virtual ViewerTextBoxControlView CreateTextBoxControl(int z, double zPosi, Channel metaCh, int maxSize)
        {
            // Z Position
            double immersionRefractiveIndex = metaCh?.ObjectiveLens.ImmersionRefractiveIndex ?? 1; //Immersion屈折率
            MeasurementDataProvider measurement = this.WindowItemProvider.ViewMeasurement;

            // When there is no source or no sample container, the medium index defaults to 1.
            double mediumRefractiveIndex = measurement.Source?.SampleContainer != null ? measurement.Source.SampleContainer.MediumRefractiveIndex : 1; //試料容器から
            double motorZ = zPosi; //Motor座標系Z
            // The motor Z is turned into corrected Z from the ratio of the immersion and medium
            // refractive indices.
            double correctedZ = UnitConverter.GetCorrectZ(motorZ, immersionRefractiveIndex, mediumRefractiveIndex); //Correction 座標系Z

            ViewerTextBoxControlView viewTextBox = new ViewerTextBoxControlView()
            {
                DataContext = new ViewerTextBoxViewModel()
                {
                    ViewMode = ViewerTextBoxControlView.EMode.Static,
                    DispDicKey =this.SelectZFormatIndex+1

                }
            };

            // DispDicKey is already set in the initializer, so the text is created with the chosen
            // format.
            viewTextBox.ViewerTextBoxViewModel.CreateText(z, correctedZ, motorZ);
            // Example: with font 12 and Scale 1 the product is 12, which is above 8, so Scale
            // stays at 1.
            viewTextBox.ViewerTextBoxViewModel.Scale = (this.zIndexFontSize * this.Scale) > 8 ? this.Scale : 8d / this.ZIndexFontSize;
            viewTextBox.ViewerTextBoxViewModel.TextFontSize = this.ZIndexFontSize;
            viewTextBox.Margin = new Thickness(maxSize * (0.01) * Scale);

            return viewTextBox;
        }

        #endregion

        #region 内部処理
        /// <summary>
        /// Recalculates IsOK from the folder choice. The IsReportFolder setter calls it, and so can
        /// a derived view after OutputFolderPath changes.
        /// </summary>
        public virtual void ChangeIsOK()
        {
            // The report folder always passes, because GetOutputFolder creates it when it is
            // missing.
            if (this.IsReportFolder)
            {
                this.IsOK = true;
                return;
            }

            // Outside the report folder, output is allowed only when a non-empty path to an
            // existing directory is set.
            if (this.OutputFolderPath != null && this.outputFolderPath.Count() > 0 && Directory.Exists(this.outputFolderPath))
            {
                this.IsOK = true;
                return;
            }

            this.IsOK = false;
        }
        /// <summary>
        /// Moves the selected node one place up within its own link's list through
        /// ObservableCollection.Move. The node keeps its label value.
        /// </summary>
        public void IndexUpLink(Tuple<ObjectLinkSetting, ObservableCollection<LinkInfoViewModel>> selectedTree)
        {
            int i = this.GetSelectedLinkItemIndex(selectedTree);
            // Index 0 cannot move up, and -1 means nothing is selected.
            if (i > 0)
            {
                selectedTree.Item2.Move(i, i - 1);
            }
        }
        /// <summary>
        /// Moves the selected node one place down. Nothing happens when no single node is selected.
        /// </summary>
        public void IndexDownLink(Tuple<ObjectLinkSetting, ObservableCollection<LinkInfoViewModel>> selectedTree)
        {
            int i = this.GetSelectedLinkItemIndex(selectedTree);
            if (i > -1)
            {
                // The last item cannot move down.
                if (selectedTree.Item2.Count - 1 > i)
                {
                    selectedTree.Item2.Move(i, i + 1);
                }
            }
        }
        /// <summary>
        /// Returns the index of the one selected node, or -1 when the tree is null or nothing is
        /// selected.
        /// </summary>
        private int GetSelectedLinkItemIndex(Tuple<ObjectLinkSetting, ObservableCollection<LinkInfoViewModel>> selectedTree)
        {
            if (selectedTree is null) return -1;

            // SingleOrDefault throws if more than one item is selected. Because new items start
            // selected, the selection must be narrowed down to one first.
            LinkInfoViewModel model = selectedTree.Item2.SingleOrDefault(item => item.IsSelected == true);

            if (model is null) return -1;

            // The index comes from the same collection that Move later acts on.
            return selectedTree.Item2.IndexOf(model);
        }

        /// <summary>
        /// Returns the link nodes to draw, each with its label value, and reads the boundary
        /// options from the boundary entry. When there is more than one boundary entry, the last
        /// one wins. Without any, the defaults are 254, a size of 5 and deletion on.
        /// </summary>
        internal static List<Tuple<LinkNodeInfo, byte>> GetRegionViewInfo(Tuple<ObjectLinkSetting, ObservableCollection<LinkInfoViewModel>> link, LinkTrees targetLinkTree, out bool deleteBoundary, out int boundarySize, out byte boudaryVal)
        {
            deleteBoundary = true;
            boudaryVal = 254;
            boundarySize = 5;

            List<Tuple<LinkNodeInfo, byte>> result = new List<Tuple<LinkNodeInfo, byte>>();
            // The result keeps the order of the node list, so moving nodes with IndexUpLink or
            // IndexDownLink changes the order of the returned pairs.
            foreach (var item in link.Item2)
            {
                if (item.Source.Name == LinkInfoViewModel.BoundaryInfoName)
                {
                    // Here IsOutput on the boundary entry becomes the delete-boundary flag instead
                    // of adding a node to the result.
                    deleteBoundary = item.IsOutput;
                    boudaryVal = item.LabelVal;
                    if (item.DilateSize.HasValue)
                    {
                        boundarySize = item.DilateSize.Value;
                    }
                }
                else if (item.IsOutput)
                {
                    // The indexer throws if the link tree has no node under this name.
                    result.Add(new Tuple<LinkNodeInfo, byte>(targetLinkTree.LinkNodeInfoOfLink[item.Source.Name], item.LabelVal));
                }
            }
            return result;
        }

        /// <summary>
        /// Shows count out of total as a percentage and as the text "count/total". Invoke waits
        /// until the UI thread has applied both values.
        /// </summary>
        protected virtual void SetProgressCount(WaitProgressWindow progressWindow, int total, int count)
        {
            // Integer percentage: 3 of 8 gives 37. A total of 0 throws. This marshals onto the UI
            // thread so it can be called from a worker.
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => { progressWindow.Percentage = ((count * 100) / total); progressWindow.SubMessage = $"{count}" + "/" + $"{total}"; }));
        }

        /// <summary>
        /// Returns the field indices chosen for one well point, or an empty list when no
        /// measurement well at that column and row is in the analysis range.
        /// </summary>
        protected virtual List<int> GetFieldList(PointInt well)
        {
            // SingleOrDefault on key-value pairs returns a default pair whose Key is null when
            // there is no match, and the check below relies on that.
            var kvp = this.FieldIndexOfAnalysisRange.SingleOrDefault(item => item.Key.Well.Column == well.X && item.Key.Well.Row == well.Y);

            // A key of null means no entry matched, so no fields are exported for this well.
            if(kvp.Key == null)
            {
                return new List<int>();
            }

            // This assumes GetWellField has already run through UpdateOuputRange, so both
            // dictionaries share the same keys.
            return this.WellField.Item2[kvp.Key];
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// Releases the well and field range view models and drops the contrast view model. The
        /// instance should not be initialized again afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            // The Z and time range view models and the container are not disposed here.
            this.RangeWellsViewModel.Dispose();

            this.RangeFieldsViewModel.Dispose();

            this.ContrastSettingViewModel = null;
        }
        #endregion


        #region Field
        private ContrastSettingViewModel contrastSettingViewModel;
        private WellRangeType wellRangeType;
        private int wellCount;
        private RangeSettingControl.ModeType f_Mode;
        private int f_Count;
        private RangeSettingControl.ModeType t_Mode;
        private int t_Count;
        private RangeSettingControl.ModeType z_Mode;
        private int z_Count;
        private bool is3D;
        private List<Tuple<ObjectLinkSetting, ObservableCollection<LinkInfoViewModel>>> outputLinkInfoList;
        private bool isOutputFolder;
        private string outputFolderPath;
        private List<PointInt> wellList;
        private Dictionary<MeasurementWell, ImageLocationControl.FieldLocationRangeItem> fieldIndexOfAnalysisRange;
        private Tuple<int, Dictionary<MeasurementWell, List<int>>> wellField;
        private ObservableCollection<int> timeList;
        private ObservableCollection<int> zStackList;

        // 解析条件
        private RangeWellsViewModel rangeWellsViewModel = new RangeWellsViewModel();
        /// <summary>
        /// These range view models exist from construction, so the range views can bind to them
        /// before Initialize fills them.
        /// </summary>
        private RangeFieldsViewModel rangeFieldsViewModel = new RangeFieldsViewModel();
        private RangeTimeViewModel rangeTimeViewModel = new RangeTimeViewModel();
        private RangeZViewModel rangeZViewModel = new RangeZViewModel();

        /// <summary>
        /// Fields start at 1, and Initialize replaces the maximum with the field range's maximum.
        /// </summary>
        private int f_Min = 1;
        private int f_Max = 1;

        private MeasurementContainerViewModel containerViewModel = new MeasurementContainerViewModel();

        private int t_Min = 1;
        private int t_Max = 1;
        private int z_Min = 1;
        private int z_Max = 1;

        private ObservableCollection<ChannelSettingItem> channelSettingItems = new ObservableCollection<ChannelSettingItem>();

        private bool isDeleteBoundary = true;
        private bool isEnableRegion = true; 
        private Visibility isVisibleRegion = Visibility.Collapsed;

        //Scalebar
        private double scale = 1;
        /// <summary>
        /// Shared by the scale bar, timestamp and Z position selectors. The Output* methods compare
        /// against these exact strings.
        /// </summary>
        private ObservableCollection<string> position = new ObservableCollection<string> { "TopLeft", "TopRight", "BottomLeft", "BottomRight" };

        /// <summary>
        /// The default length matches the default minimum, so the clamp in the setter has no effect
        /// until Initialize changes MinScaleLength.
        /// </summary>
        private int scalebarLength = 10;
        private bool isScalebar = true;
        private int selectScalebarIndex = 3;
        private int minScaleLength = 10;
        private int scalebarFontSize = 12;
        private int strokeThickness = 2;


        //TimeStamp
        private bool isTimestamp = true;
        /// <summary>
        /// The list order sets the display key: the index plus one is passed to the timestamp
        /// control.
        /// </summary>
        private ObservableCollection<string> timestampFormat = new ObservableCollection<string> { "D:H:M", "D:H:M:S", "H:M:S", "H:M:S:MS", "M:S:MS" };
        private int selectTimestampFormatIndex = 2;
        private int timeStampFontSize = 12;

        //Z
        private bool isZInclude = true;
        /// <summary>
        /// The list order sets the display key: the index plus one is passed to the Z text control.
        /// </summary>
        private ObservableCollection<string> zFormat = new ObservableCollection<string> { "Corrected Z", "Motor Z", "Corrected Z (Index)", "Motor Z (Index)", "Index" };
        private int selectZFormatIndex = 1;
        private int zIndexFontSize = 12;

        private bool isReportFolder = true;

        /// <summary>
        /// Starts true to match the default report folder choice, before ChangeIsOK has run.
        /// </summary>
        private bool isOK = true;

        /// <summary>
        /// Does no work. Every value comes from the field initializers or from Initialize.
        /// </summary>
        protected ReportMultiItemViewModel() { }

        /// <summary>
        /// One row of a link's output list: the node, whether it is drawn and which label value it
        /// gets. The boundary row reuses IsOutput and LabelVal for its own options.
        /// </summary>
        public class LinkInfoViewModel : ViewModelBase
        {
            /// <summary>
            /// The asterisks in this name set the boundary entry apart from real link names, and
            /// GetRegionViewInfo matches on it.
            /// </summary>
            public const string BoundaryInfoName = "*Boundary*";
            public const string BoundaryInfoCaption = "Boundary";
            /// <summary>
            /// New rows start selected, so a list must be narrowed to one selected row before the
            /// move methods can act.
            /// </summary>
            private bool isSelected = true;
            private bool isOutput = true;
            /// <summary>
            /// The label value written for this node's region. Initialize gives the root 1,
            /// sub-links 2 upward and the boundary 254.
            /// </summary>
            private byte labelVal;
            private ITargetNode source;
            private int? dilateSize;

            public bool IsSelected
            {
                get
                {
                    return isSelected;
                }
                set
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }

            public bool IsOutput
            {
                get
                {
                    return isOutput;
                }
                set
                {
                    isOutput = value;
                    RaisePropertyChanged("IsOutput");
                }
            }

            public byte LabelVal
            {
                get
                {
                    return labelVal;
                }
                set
                {
                    labelVal = value;
                    RaisePropertyChanged("LabelVal");
                }
            }

            public ITargetNode Source
            {
                get
                {
                    return source;
                }
                set
                {
                    source = value;
                    RaisePropertyChanged("Source");
                }
            }

            /// <summary>
            /// Only the boundary row gets a value in the shown code. A null value hides the size
            /// editor through DilateSizeVisibility.
            /// </summary>
            public int? DilateSize
            {
                get => dilateSize;
                set
                {
                    dilateSize = value;
                    RaisePropertyChanged("DilateSize");
                    RaisePropertyChanged("DilateSizeVisibility");
                }
            }

            /// <summary>
            /// Derived from dilateSize alone. The DilateSize setter raises the notification for it.
            /// </summary>
            public Visibility DilateSizeVisibility 
            {
                get
                {
                    if (!dilateSize.HasValue)
                    {
                        return Visibility.Collapsed;
                    }
                    return Visibility.Visible;
                }
            }
            /// <summary>
            /// The boundary row carries a fresh RootLinkSetting that holds only the reserved name
            /// and the caption, so it never matches a real link node.
            /// </summary>
            public static LinkInfoViewModel CreateBoundaryInfo()
            {
                return new LinkInfoViewModel()
                {
                    Source = new RootLinkSetting()
                    {
                        Name = BoundaryInfoName,
                        Caption = BoundaryInfoCaption,
                    },
                    IsOutput = true,
                    LabelVal = 254,
                    DilateSize = 5,
                };
            }
        }

        /// <summary>
        /// One checkbox row per channel. Initialize fills IsChecked from the channel's visibility,
        /// and GetRBGImage does not read it.
        /// </summary>
        public class ChannelSettingItem : ViewModelBase
        {
            private bool isChecked;
            /// <summary>
            /// Channel numbers start at 1, matching Initialize, which uses i + 1.
            /// </summary>
            private int number = 1;
            public bool IsChecked
            {
                get
                {
                    return this.isChecked;
                }
                set
                {
                    this.isChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }

            public int Number
            {
                get
                {
                    return this.number;
                }
                set
                {
                    number = value;
                    RaisePropertyChanged("Number");
                }
            }
        }
        #endregion
    }

}
