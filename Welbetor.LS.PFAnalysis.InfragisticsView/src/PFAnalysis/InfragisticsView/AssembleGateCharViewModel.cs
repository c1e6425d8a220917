/*
 * Backs a modal dialog in which gates are drawn on a cell chart for one target node and turned
 * into assemble-gate entries. The constructor builds a CellChartViewModel and loads the protocol's
 * gate settings. Through Initialize, it then restores any gates already saved under GraphName into
 * the chart. Shapes added to or removed from the chart's GateShapeViewModels reach
 * GateShapeViewModels_CollectionChanged. That handler keeps EditGateCollection and the shared
 * GateList in step, refreshes a cloned protocol's gate list and reruns caption validation, which
 * decides CanCommit. Range dialogs write edited bounds back into gate parameters, and OK and
 * Cancel both detach from the chart through Dispose before closing the window.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using GalaSoft.MvvmLight.CommandWpf;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;

using Welbetor.LS.PFAnalysis.DBManager;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// Two lists are kept apart. GateList is the caller's list of all assemble gates and is changed
    /// in place. EditGateCollection holds only the entries for this graph that the dialog edits.
    /// Every edit entry added here is also in GateList, and removals touch both.
    /// </summary>
    public class AssembleGateCharViewModel : ViewModelBase, IDisposable
    {
        #region AccountProvider
        ///システムプロバイダ
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        #endregion

        #region SettingProvider
        ///アプリ内設定プロバイダ
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }
        #endregion

        #region StatusProvider
        ///ステータスバープロバイダ
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        #endregion

        #region Logger
        ///ログ出力プロバイダ
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }
        #endregion

        #region BatchJobProvider
        ///バッチジョブプロバイダ
        public BatchJobProvider BatchJobProvider { get { return AppProvider.Current.BatchJobProvider; } }
        #endregion

        #region AnalysisProvider
        ///自動解析プロバイダ
        public AutoAnalysisProvider AutoAnalysisProvider { get { return AppProvider.Current.AutoAnalysisProvider; } }
        #endregion

        #region PFItemProvider
        /// <summary>
        /// プロトコルアイテムプロバイダプロバイダ
        /// </summary>
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }
        #endregion

        #region Source
        /// <summary>
        /// Gate settings of the protocol passed to the constructor, one entry per target node; the
        /// constructor and Initialize look up the entry for TargetNode with Single, so exactly one
        /// must exist.
        /// </summary>
        private GateSettingList source;
        public GateSettingList Source
        {
            get { return source; }
            set
            {
                source = value;
                RaisePropertyChanged("Source");
            }
        }
        #endregion
        #region GateList
        /// <summary>
        /// Held by reference, so adds and removes made here change the list the caller passed in.
        /// </summary>
        private List<AssembleGateInfoViewModelBase> gateList;
        public List<AssembleGateInfoViewModelBase> GateList
        {
            get { return gateList; }
            set
            {
                gateList = value;
                RaisePropertyChanged("GateList");
            }
        }
        #endregion
        #region EditGateCollection
        /// <summary>
        /// Snapshots of gate parameters as XElement, keyed by gate Name; BeforeShowingViewSetting
        /// fills it and ClosedViewSetting empties it.
        /// </summary>
        private Dictionary<string, XElement> paramCache = new Dictionary<string, XElement>();
        /// <summary>
        /// ValidateCaption checks only these entries, and an empty collection keeps CanCommit
        /// false.
        /// </summary>
        private ObservableCollection<AssembleGateChartInfoViewModel> editGateCollection = new ObservableCollection<AssembleGateChartInfoViewModel>();
        public ObservableCollection<AssembleGateChartInfoViewModel> EditGateCollection
        {
            get { return editGateCollection; }
            set
            {
                editGateCollection = value;
            }
        }
        #endregion
        #region SelectedItem
        private AssembleGateChartInfoViewModel selectedItem;
        public AssembleGateChartInfoViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }
        #endregion

        #region TargetNode
        /// <summary>
        /// Initialize selects the chart table whose SourceName equals this value, and new gates are
        /// created with it.
        /// </summary>
        private string targetNode;
        public string TargetNode
        {
            get { return targetNode; }
            set
            {
                targetNode = value;
                RaisePropertyChanged("Source");
            }
        }
        #endregion

        #region ParentNode
        /// <summary>
        /// The gate named here becomes the only checked entry in DataGates and is stored on each
        /// gate created by AddGate.
        /// </summary>
        private string parentNode;
        public string ParentNode
        {
            get { return parentNode; }
            set
            {
                parentNode = value;
                RaisePropertyChanged("ParentNode");
            }
        }
        #endregion
        #region GraphName
        /// <summary>
        /// Selects which entries of GateList belong to this dialog, both when restoring saved gates
        /// and when AddGate recolors.
        /// </summary>
        private string graphName;
        public string GraphName
        {
            get { return graphName; }
            set
            {
                graphName = value;
                RaisePropertyChanged("GraphName");
            }
        }
        #endregion

        #region CellChartMode
        /// <summary>
        /// Set in the constructor before Initialize, which copies it to the chart and picks the
        /// gate type from it; the setter raises no change notification.
        /// </summary>
        private ECellChartMode cellChartMode;
        public ECellChartMode CellChartMode
        {
            get { return cellChartMode; }
            set
            {
                cellChartMode = value;
            }
        }
        #endregion

        #region CellChartViewModel
        private CellChartViewModel cellChartViewModel;
        public CellChartViewModel CellChartViewModel
        {
            get { return cellChartViewModel; }
            set
            {
                cellChartViewModel = value;
                RaisePropertyChanged("CellChartViewModel");
            }
        }
        #endregion

        #region CanCommit
        /// <summary>
        /// Starts true and is recomputed by ValidateCaption_GateList after every change.
        /// </summary>
        private bool canCommit = true;
        public bool CanCommit
        {
            get { return canCommit; }
            set
            {
                canCommit = value;
                RaisePropertyChanged("CanCommit");
            }
        }
        #endregion

        #region WindowTitle
        private string windowTitle;
        public string WindowTitle
        {
            get { return windowTitle; }
            set
            {
                windowTitle = value;
                RaisePropertyChanged("WindowTitle");
            }
        }
        #endregion

        #region LinkSetting
        private ObjectLinkSetting linkSetting;
        public ObjectLinkSetting LinkSetting
        {
            get { return linkSetting; }
            set
            {
                linkSetting = value;
                RaisePropertyChanged("LinkSetting");
                RaisePropertyChanged("TreeName");
            }
        }

        /// <summary>
        /// Caption of the current link setting, or null when none was found; the LinkSetting setter
        /// raises the change for this property too.
        /// </summary>
        public string TreeName { get { return linkSetting == null ? null : linkSetting.Caption; } }
        #endregion

        /// <summary>
        /// Every Update*Gate method invokes this without a null check, so the owner must assign it
        /// before any gate is edited.
        /// </summary>
        public Action ChangeWindowSize;

        #region コンストラクタ

        /// <summary>
        /// Order matters here: mode, Source and the node and graph names must be set before
        /// Initialize runs, because it reads all of them.
        /// </summary>
        public AssembleGateCharViewModel(string targetNode
            , AnalysisProtocol protocol
            , FeatureDB featureDataBase
            , ECellChartMode mode
            , CellChartSettingViewModel setting
            , string parentNode
            , string graphName
            , List<AssembleGateInfoViewModelBase> gateList
            , Func<List<AssembleGateInfoViewModelBase>, GateSettingList> getGateSettingList
            )
        {
            // Handing BeforeShowingViewSetting and ClosedViewSetting to the chart lets gate
            // parameters be rolled back when its settings view is cancelled; Dispose sets both
            // back to null.
            this.CellChartViewModel = new CellChartViewModel(null, EChartContextMenuMode.Gate)
            {
                BeforeShowingViewSetting = BeforeShowingViewSetting,
                ClosedViewSetting = ClosedViewSetting
            };
            this.CellChartViewModel.Intialize(protocol, featureDataBase);

            this.Source = protocol.ImagingAnalysisProtocol.GateSettingList;
            this.TargetNode = targetNode;
            this.ParentNode = parentNode;
            this.GraphName = graphName;
            this.GateList = gateList;
            this.CellChartMode = mode;
            this.GetGateSettingList = getGateSettingList;

            // SingleOrDefault leaves LinkSetting null when no link setting has this name, and
            // throws if two do.
            LinkSetting = protocol.ImagingAnalysisProtocol.ObjectLinkSettingList.SingleOrDefault(item => item.Name == TargetNode);
            // Source.Single throws unless exactly one gate setting targets targetNode; the parent
            // gate found inside it may be null.
            var parentGate = Source.Single(item => item.TargetNode == targetNode).GateInfoList.SingleOrDefault(item => item.Name == ParentNode);
            var targetGate = parentGate != null ? parentGate.Caption : null;

            // Only Scatter gets the scatter title; any other mode is titled as a histogram.
            if (mode == ECellChartMode.Scatter)
                this.WindowTitle = "Assemble Gate - Scatter";
            else
                this.WindowTitle = "Assemble Gate - Histogram";
            Initialize(protocol, setting);
        }

        /// <summary>
        /// 初回表示用セル情報
        /// </summary>
        private void Initialize(AnalysisProtocol protocol, CellChartSettingViewModel setting)
        {
            // Single throws unless the chart's table list has exactly one table for TargetNode.
            this.CellChartViewModel.SelectedTableInfo = this.CellChartViewModel.TableList.Single(item => item.SourceName == TargetNode);
            //オブジェクトを変更することを禁止
            this.CellChartViewModel.IsChangeableTableCenter = false;
            this.CellChartViewModel.CellChartMode = CellChartMode;

            // 見た目は統一しておくの
            var defaultSetting = this.CellChartViewModel.Setting.Clone() as CellChartSettingViewModel;
            // The chart's own setting was cloned first because this line replaces it with the
            // caller's setting, while the next line keeps the chart's table list.
            this.CellChartViewModel.Setting = setting;
            this.CellChartViewModel.Setting.ChartTableList = defaultSetting.ChartTableList;
            //バグ回避のため新しい方を選択
            var item = defaultSetting.ChartTableList.Single(tmp => tmp.ColElement == setting.SelectedChartTable.ColElement && tmp.RowElement == setting.SelectedChartTable.RowElement);
            // The table is matched by ColElement and RowElement, so the selected entry is an
            // instance from the new ChartTableList rather than the caller's object; Single throws
            // if no entry, or more than one, matches.
            this.CellChartViewModel.Setting.SelectedChartTable = this.CellChartViewModel.Setting.ChartTableList[this.CellChartViewModel.Setting.ChartTableList.IndexOf(item)];

            // DataGates is rebuilt from the gate infos of the target node, all unchecked at first.
            this.CellChartViewModel.Setting.DataGates.Clear();
            foreach (Model.GateInfo info in this.Source.Single(item2 => item2.TargetNode == TargetNode).GateInfoList)
            {
                this.CellChartViewModel.Setting.DataGates.Add(new CheckViewModel(EChartTableElement.Gate, info.Caption, info.Name, typeof(string), true) { IsChecked = false });
            }
            // Then only the entry whose value equals ParentNode is checked; with no match, none
            // is.
            foreach (CheckViewModel item6 in this.CellChartViewModel.Setting.DataGates)
            {
                item6.IsChecked = ((string)item6.Value) == ParentNode;
            }

            this.CellChartViewModel.Setting.SelectedLegendsDirection = ELegendsDirection.Right;
            //ゲート表示用にOFF
            this.CellChartViewModel.Setting.SelectedTextBoxDirection = ELegendsDirection.None;
            this.CellChartViewModel.Setting.SelectedTimeStampDirection = ELegendsDirection.None;

            //　CellChartMode(ECellChartMode)の変更があるため、GateAnalysisType設定はここにいて
            if (CellChartMode == ECellChartMode.Histogram)
            {
                this.CellChartViewModel.GateAnalysisType = GateAnalysisType.Linear;
            }
            else if (CellChartMode == ECellChartMode.Scatter)
            {
                this.CellChartViewModel.GateAnalysisType = GateAnalysisType.Rectangle;
            }

            // Subscribed before the restore below, so each restored shape the restore adds to the
            // chart also reaches the handler. AddGate returns at once for it, because its entries
            // are already in EditGateCollection. cloneProtocol is still null at that point, so the
            // gate list refresh is skipped.
            this.CellChartViewModel.GateShapeViewModels.CollectionChanged += GateShapeViewModels_CollectionChanged;

            // Only a graph that already has saved gates is restored and locked; for a new graph
            // the chart starts empty and its columns stay selectable.
            if (GateList.Any(item => item.GraphName == GraphName))
            {
                Initialize_ChartViewModel(protocol);
            }

            // The clone is taken after the restore and before validation. From here on, each gate
            // change reassigns the clone's GateSettingList, and both naming and caption checks
            // read the clone.
            cloneProtocol = protocol.Clone() as AnalysisProtocol;
            usedGateNameStarted = new List<string>();
            usedGateCaptionStarted = new List<string>();
            // Names and captions of every gate present when the dialog opened, across all target
            // nodes, are recorded for GetGateName and GetGateCaption.
            foreach (var c in this.Source)
            {
                foreach (var d in c.GateInfoList)
                {
                    usedGateNameStarted.Add(d.Name);
                    usedGateCaptionStarted.Add(d.Caption);
                }
            }
            ValidateCaption();
        }

        private void Initialize_ChartViewModel(AnalysisProtocol protocol)
        {
            // A restored graph is locked to its saved table and columns; the three on-mouse grid
            // flags are cleared and the three out-mouse flags set.
            this.CellChartViewModel.IsKeepGate = true;

            this.CellChartViewModel.IsChangeableTableCenter = false;
            this.CellChartViewModel.IsChangeableColumnX = false;
            this.CellChartViewModel.IsChangeableColumnY = false;

            this.CellChartViewModel.IsOnMouseObjectGrid = false;
            this.CellChartViewModel.IsOnMouseXAxisGrid = false;
            this.CellChartViewModel.IsOnMouseYAxisGrid = false;

            this.CellChartViewModel.IsOutMouseObjectGrid = true;
            this.CellChartViewModel.IsOutMouseXAxisGrid = true;
            this.CellChartViewModel.IsOutMouseYAxisGrid = true;

            // The cast throws if an entry for this graph is not an AssembleGateChartInfoViewModel.
            var gates = GateList.Where(item => item.GraphName == graphName).Select(item => (AssembleGateChartInfoViewModel)item).ToList();
            if (gates != null && gates.Count != 0)
            {
                // Gates are grouped by the first source of their shape, so gates whose shapes
                // begin with the same parameter end up sharing one shape, the first gate's.
                foreach (var gateCs in gates.GroupBy(item => item.GateShapeViewModelBase.Sources[0]))
                {
                    var first = gateCs.First();
                    first.GateShapeViewModelBase.Strokes.Clear();
                    // IsEdit stays off while strokes are rebuilt, and is set back on once every
                    // gate of the group points at the shared shape.
                    first.GateShapeViewModelBase.IsEdit = false;
                    // Strokes are rebuilt in the order of the shape's Sources, so stroke i colors
                    // source i; for a shape with sources A then B, A's color is added first.
                    foreach (var gate in gateCs.OrderBy(gate => gate.GateShapeViewModelBase.Sources.IndexOf(gate.Source)))
                    {
                        var brush = new SolidColorBrush(gate.Color);
                        first.GateShapeViewModelBase.Strokes.Add(brush);
                    }

                    foreach (var gate in gateCs)
                    {
                        // Each gate is rewired to the shared shape, and to ValidateCaption for
                        // caption edits, before it enters EditGateCollection.
                        gate.GateShapeViewModelBase = first.GateShapeViewModelBase;
                        gate.UpdateCaptionAction = ValidateCaption;
                        EditGateCollection.Add(gate);
                    }
                    first.GateShapeViewModelBase.IsEdit = true;

                    this.CellChartViewModel.GateShapeViewModels.Add(first.GateShapeViewModelBase);
                }

                // Axis limits come from the first gate's graph parameter and are fixed. Auto min
                // and max are turned off and log scale can no longer be toggled. Y limits are set
                // only when the parameter has a Y axis.
                var parameter = gates.First().GateShapeViewModelBase.Sources[0].GraphParameter;
                this.CellChartViewModel.SettingBase.MinX = (double)parameter.XAxis.Min;
                this.CellChartViewModel.SettingBase.MaxX = (double)parameter.XAxis.Max;
                this.CellChartViewModel.SettingBase.IsLogScaleX = parameter.GraphScaleX == GraphScaleType.Logarithmic;
                this.CellChartViewModel.SettingBase.IsAutoMinX = false;
                this.CellChartViewModel.SettingBase.IsAutoMaxX = false;
                if (parameter.YAxis != null)
                {
                    this.CellChartViewModel.SettingBase.MinY = (double)parameter.YAxis.Min;
                    this.CellChartViewModel.SettingBase.MaxY = (double)parameter.YAxis.Max;
                    this.CellChartViewModel.SettingBase.IsAutoMinY = false;
                    this.CellChartViewModel.SettingBase.IsAutoMaxY = false;
                }
                // When GraphScaleY is absent, the Y log setting is left as it was.
                if (parameter.GraphScaleY != null)
                {
                    this.CellChartViewModel.SettingBase.IsLogScaleY = parameter.GraphScaleY == GraphScaleType.Logarithmic;
                }
                this.CellChartViewModel.SettingBase.IsLogScaleXEnable = false;
                this.CellChartViewModel.SettingBase.IsLogScaleYEnable = false;

                // The X feature is mapped to its column through the protocol's object and table
                // pairs; each Single here throws unless exactly one match exists.
                var dictionary = ProtocolProvider.GetObjectTablesPairs(protocol);
                var item = dictionary.Keys.Single(item2 => item2.SourceName == TargetNode);
                var tuples = dictionary[item];
                FeatureSetting fs = parameter.XAxisFeature;
                IFeatureInfo xifi = fs.GetIFeatureInfoForGate();
                ColumnInfo xColumn = tuples.Single(item3 => item3.Item1.Equals(xifi)).Item2;
                this.CellChartViewModel.SelectedXColumnInfo = this.CellChartViewModel.XColumnsList.Single(item2 => item2.Name == xColumn.Name);
                // A LinearParameter source has no Y feature, so the Y column is selected only for
                // other source types.
                if (!(gates.First().Source is LinearParameter))
                {
                    FeatureSetting fs2 = parameter.YAxisFeature;
                    IFeatureInfo yifi = fs2.GetIFeatureInfoForGate();
                    ColumnInfo yColumn = tuples.Single(item3 => item3.Item1.Equals(yifi)).Item2;
                    this.CellChartViewModel.SelectedYColumnInfo = this.CellChartViewModel.YColumnsList.Single(item2 => item2.Name == yColumn.Name);
                }
            }
        }

        private void GateShapeViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each added shape goes through AddGate, which creates one entry per source of the
            // shape.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (GateShapeViewModelBase item in e.NewItems)
                {
                    this.AddGate(item);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Every edit entry that uses a removed shape leaves both EditGateCollection and
                // GateList; ToList copies the matches first so the collection is not changed while
                // it is being enumerated.
                foreach (var oldItem in e.OldItems)
                {
                    foreach (var item in EditGateCollection.Where(item1 => item1.GateShapeViewModelBase == oldItem).ToList())
                    {
                        EditGateCollection.Remove(item);
                        GateList.Remove(item);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {

            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {

            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset carries no old items, so all edit entries are dropped from GateList and
                // then from EditGateCollection.
                foreach (var gate in EditGateCollection)
                {
                    GateList.Remove(gate);
                }
                EditGateCollection.Clear();
            }
            // Replace and Move change nothing. For every action, the clone's gate list is rebuilt
            // from GateList once the clone exists, and captions are rechecked.
            if (cloneProtocol != null)
                cloneProtocol.ImagingAnalysisProtocol.GateSettingList = GetGateSettingList(GateList);
            ValidateCaption();
        }

        #region Validate
        /// <summary>
        /// Filled once in Initialize from the gates present at start-up and not updated as gates
        /// are added here.
        /// </summary>
        List<string> usedGateNameStarted;
        List<string> usedGateCaptionStarted;

        /// <summary>
        /// Only the GateSettingList property of this copy is reassigned, so the protocol passed in
        /// keeps its own list.
        /// </summary>
        private AnalysisProtocol cloneProtocol;

        private void ValidateCaption()
        {
            // Each edit entry checks its caption against the list built from the clone, which
            // already reflects GateList.
            var defList = ProtocolProvider.GetCaptionList(cloneProtocol, false, false, false, false, true);
            foreach (var vm in EditGateCollection)
            {
                vm.ValidateCaption(defList);
            }

            ValidateCaption_GateList();
        }

        /// <summary>
        /// Entries already marked in error by ValidateCaption are left alone. For the rest, a
        /// trimmed caption equal to another GateList entry's sets the error with no message. One
        /// differing only in case sets Error_SameName_Message. For example, 'Gate1 ' against
        /// 'Gate1' is an exact match, while 'gate1' against 'Gate1' is a case match.
        /// </summary>
        private void ValidateCaption_GateList()
        {
            foreach (var main in EditGateCollection)
            {
                if (!main.IsCaptionError)
                {
                    bool isError = false;
                    string message = null;
                    if (GateList.Where(item => item != main).Select(item => item.Caption.Trim()).ToList().Contains(main.Caption.Trim()))
                    {
                        isError = true;
                    }
                    else
                    {
                        foreach (var vm in GateList)
                        {
                            if (!object.ReferenceEquals(main, vm))
                            {
                                // The case-insensitive comparison uses the current culture's
                                // rules.
                                if (main.Caption.Trim().Equals(vm.Caption.Trim(), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    isError = true;
                                    message = ProtocolProvider.Error_SameName_Message;
                                    break;
                                }
                            }
                        }
                    }
                    main.IsCaptionError = isError;
                    main.CaptionErrorMessage = message;
                }
            }

            // Commit is allowed only when no edit entry has a caption error and at least one entry
            // exists.
            bool isCanCommit = true;
            foreach (var vm in EditGateCollection)
            {
                if (vm.IsCaptionError)
                {
                    isCanCommit = false;
                    break;
                }
            }

            if (EditGateCollection.Count == 0)
                isCanCommit = false;

            CanCommit = isCanCommit;
        }
        #endregion

        #endregion

        #region Command
        #region EditGateCommand
        private RelayCommand<AssembleGateChartInfoViewModel> editGateCommand;
        public ICommand EditGateCommand
        {
            get
            {
                // EditGate runs only for a non-null gate whose type is not Polygon, the one drawn
                // gate that has no range dialog.
                return editGateCommand ?? (editGateCommand = new RelayCommand<AssembleGateChartInfoViewModel>(SelectedItem => EditGate(SelectedItem)
                                                                                                            , SelectedItem => SelectedItem != null
                                                                                                                              && SelectedItem.GateAnalysisType != GateAnalysisType.Polygon.ToString()));
            }
        }
        #endregion

        #region RemoveCommand
        private RelayCommand<AssembleGateChartInfoViewModel> removeCommand;
        public ICommand RemoveCommand
        {
            get
            {
                // Enabled for any non-null gate; RemoveGate does the work.
                return removeCommand ?? (removeCommand = new RelayCommand<AssembleGateChartInfoViewModel>(SelectedItem => RemoveGate(SelectedItem)
                                                                                                        , SelectedItem => SelectedItem != null));
            }
        }
        #endregion

        #region OkCommand
        private RelayCommand<Window> okCommand;
        public ICommand OkCommand
        {
            get
            {
                // Dispose runs before the dialog result is set, so the handler is detached from
                // the chart's shape collection before the window closes.
                return okCommand ?? (okCommand = new RelayCommand<Window>(window =>
                                          {
                                              this.Dispose();
                                              window.DialogResult = true;
                                              window.Close();
                                          }
                                        , window =>
                                        {
                                            // Follows CanCommit, which every caption validation
                                            // pass recomputes.
                                            return this.CanCommit;
                                        }));
            }
        }
        #endregion

        #region CancelCommand
        private RelayCommand<Window> cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // Cancel is always enabled and also calls Dispose; nothing here undoes changes
                // already made to GateList.
                return cancelCommand ?? (cancelCommand = new RelayCommand<Window>(window =>
                    {
                        this.Dispose();
                        window.DialogResult = false;
                        window.Close();
                    }
                ,window => true));
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Supplied by the caller to turn GateList into a GateSettingList; called after each gate
        /// add and each chart collection change to refresh the clone.
        /// </summary>
        public Func<List<AssembleGateInfoViewModelBase>, GateSettingList> GetGateSettingList { get; set; }

        #region AddGate
        private void AddGate(GateShapeViewModelBase vm)
        {
            // index starts at the GateList count before this add and drives the color choice
            // below.
            int index = GateList.Count;
            var graphs = EditGateCollection.Select(item => item.GateShapeViewModelBase).ToList();
            // A shape whose entries are already in EditGateCollection, such as a restored one, is
            // not added twice.
            if (graphs.Count != 0 && graphs.Contains(vm))
                return;
            foreach (var source in vm.Sources)
            {
                // Name and caption are generated from the clone and the start-up lists. The clone
                // is refreshed after each entry, so the next name in this loop comes from a
                // protocol that already includes the entry just added.
                var name = ProtocolProvider.GetGateName(cloneProtocol, usedGateNameStarted);
                var cVM = new AssembleGateChartInfoViewModel(ProtocolProvider.GetGateCaption(cloneProtocol, usedGateCaptionStarted), name, targetNode, parentNode, graphName, vm, source, ValidateCaption);
                EditGateCollection.Add(cVM);
                GateList.Add(cVM);
                if (cloneProtocol != null)
                    cloneProtocol.ImagingAnalysisProtocol.GateSettingList = GetGateSettingList(GateList);
            }
            // The new entries for this shape are recolored in source order, and the strokes are
            // rebuilt with one null placeholder per source.
            foreach (var gateVMs in GateList.Where(item =>
                item.GraphName == graphName &&
                ((AssembleGateChartInfoViewModel)item).GateShapeViewModelBase == vm
            ).GroupBy(item => (item as AssembleGateChartInfoViewModel).GateShapeViewModelBase.Sources[0]))
            {
                ((AssembleGateChartInfoViewModel)gateVMs.First()).GateShapeViewModelBase.Strokes.Clear();
                foreach (AssembleGateChartInfoViewModel gate in gateVMs.OrderBy(gate => (gate as AssembleGateChartInfoViewModel).GateShapeViewModelBase.Sources.IndexOf(gate.Source)))
                {
                    // Colors cycle through BrushList. With 4 brushes and 5 gates before the add, a
                    // two-source shape takes brushes 1 and 2 (5 % 4 and 6 % 4).
                    int cIndex = index % AssembleGateInfoViewModelBase.BrushList.Count;
                    gate.GateShapeViewModelBase.Strokes.Add(null);
                    gate.Color = AssembleGateInfoViewModelBase.BrushList[cIndex].Color;
                    index++;
                }
            }
        }
        #endregion
        #region EditGate
        private void EditGate(AssembleGateChartInfoViewModel vm)
        {
            // The chart's current axis range is passed to the range dialog as bounds, alongside
            // the gate's own values, which are read from its shape's first source.
            double xMin = this.CellChartViewModel.Setting.MinX;
            double xMax = this.CellChartViewModel.Setting.MaxX;
            double yMin = this.CellChartViewModel.Setting.MinY;
            double yMax = this.CellChartViewModel.Setting.MaxY;
            var iFeatureInfoX = this.CellChartViewModel.FeatureSettingX.GetIFeatureInfoForGate();
            EditChartRangeViewModel editChartRangeViewModel = null;
            string gateName = vm.Caption;
            if (vm.GateShapeViewModelBase.GateAnalysisType == GateAnalysisType.Linear)
            {
                var linear = (vm.GateShapeViewModelBase.Sources.First()) as LinearParameter;
                decimal linearXMin = linear.XRange.Min;
                decimal linearXMax = linear.XRange.Max;
                editChartRangeViewModel = new EditLinerRangeViewModel(gateName, linearXMin, linearXMax, xMin, xMax, iFeatureInfoX, UpdateLinerGate, linear.Clone() as LinearParameter);
                // Each update callback runs once before the dialog opens, writing the dialog's
                // starting values into the gate and calling ChangeWindowSize. The dialog receives
                // a clone of the parameter and the callback.
                UpdateLinerGate(editChartRangeViewModel);
            }
            else if (vm.GateShapeViewModelBase.GateAnalysisType == GateAnalysisType.Rectangle)
            {
                var rectangle = (vm.GateShapeViewModelBase.Sources.First()) as RectangleParameter;
                var iFeatureInfoY = this.CellChartViewModel.FeatureSettingY.GetIFeatureInfoForGate();
                decimal rectangleXMin = rectangle.XRange.Min;
                decimal rectangleXMax = rectangle.XRange.Max;
                decimal rectangleYMin = rectangle.YRange.Min;
                decimal rectangleYMax = rectangle.YRange.Max;
                editChartRangeViewModel = new EditRectangleRangeViewModel(gateName, rectangleXMin, rectangleXMax, rectangleYMin, rectangleYMax, xMin, xMax, yMin, yMax, iFeatureInfoX, iFeatureInfoY, UpdateRectangleGate, rectangle.Clone() as RectangleParameter);
                UpdateRectangleGate(editChartRangeViewModel);
            }
            else if (vm.GateShapeViewModelBase.GateAnalysisType == GateAnalysisType.Quadtree)
            {
                var quadtree = (vm.GateShapeViewModelBase.Sources.First()) as QuadtreeParameter;
                var iFeatureInfoY = this.CellChartViewModel.FeatureSettingY.GetIFeatureInfoForGate();
                decimal quadtreeXCenter = quadtree.Center.X;
                decimal quadtreeYCenter = quadtree.Center.Y;
                editChartRangeViewModel = new EditQuadtreeRangeViewModel(xMin, xMax, yMin, yMax, quadtreeXCenter, quadtreeYCenter, iFeatureInfoX, iFeatureInfoY, UpdateQuadtreeGate, quadtree.Clone() as QuadtreeParameter);
                UpdateQuadtreeGate(editChartRangeViewModel);
            }
            else if (vm.GateShapeViewModelBase.GateAnalysisType == GateAnalysisType.QuadtreeWithHinge)
            {
                var hinge = vm.GateShapeViewModelBase as QuadtreeWithHingeGateShapeViewModel;
                var quadtree = (vm.GateShapeViewModelBase.Sources.First()) as QuadtreeWithHingeParameter;
                var iFeatureInfoY = this.CellChartViewModel.FeatureSettingY.GetIFeatureInfoForGate();
                decimal quadtreeXCenter = quadtree.Center.X;
                decimal quadtreeYCenter = quadtree.Center.Y;
                decimal hingeXMax = quadtree.CrossXAxisTop;
                decimal hingeXMin = quadtree.CrossXAxisBottom;
                decimal hingeYMin = quadtree.CrossYAxisLeft;
                decimal hingeYMax = quadtree.CrossYAxisRight;
                // Each of the four flags is true when either of two adjacent sources exists: flag
                // 1 for S1 or S2, 2 for S2 or S3, 3 for S3 or S4, and 4 for S4 or S1.
                bool hasGraphName1 = hinge.SourceS1 != null || hinge.SourceS2 != null;
                bool hasGraphName2 = hinge.SourceS2 != null || hinge.SourceS3 != null;
                bool hasGraphName3 = hinge.SourceS3 != null || hinge.SourceS4 != null;
                bool hasGraphName4 = hinge.SourceS4 != null || hinge.SourceS1 != null;
                editChartRangeViewModel = new EditHingeRangeViewModel(xMin, xMax, yMin, yMax, quadtreeXCenter, quadtreeYCenter, hingeXMax, hingeXMin, hingeYMin, hingeYMax, iFeatureInfoX, iFeatureInfoY, hasGraphName1, hasGraphName2, hasGraphName3, hasGraphName4, UpdateHingeGate, quadtree.Clone() as QuadtreeWithHingeParameter);
                UpdateHingeGate(editChartRangeViewModel);
            }
            else
            {
                // Any other gate type throws; EditGateCommand already keeps Polygon gates from
                // reaching here.
                throw new Exception();
            }

            // The range window is modal and owned by the window that hosts this view model.
            Window window = new EditChartRangeWindow();
            window.DataContext = editChartRangeViewModel;
            window.Owner = ViewModelBase.GetTargetWindow(this);
            window.ShowDialog();
        }
        #region UpdateGate
        /// <summary>
        /// Writes into SelectedItem's parameter, not into the gate passed to EditGate, so
        /// SelectedItem must be that gate and hold a LinearParameter.
        /// </summary>
        public void UpdateLinerGate(EditChartRangeViewModel editChartRangeViewModel)
        {
            var temp = editChartRangeViewModel as EditLinerRangeViewModel;
            var gate = selectedItem.Source as LinearParameter;
            gate.XRange.Min = temp.MinX;
            gate.XRange.Max = temp.MaxX;
            ChangeWindowSize();
        }

        /// <summary>
        /// SelectedItem must be the edited gate and hold a RectangleParameter; both ranges are
        /// copied from the dialog.
        /// </summary>
        public void UpdateRectangleGate(EditChartRangeViewModel editChartRangeViewModel)
        {
            var temp = editChartRangeViewModel as EditRectangleRangeViewModel;
            var gate = selectedItem.Source as RectangleParameter;
            gate.XRange.Min = temp.MinX;
            gate.XRange.Max = temp.MaxX;
            gate.YRange.Min = temp.MinY;
            gate.YRange.Max = temp.MaxY;
            ChangeWindowSize();
        }

        /// <summary>
        /// The center is written into every edit entry, so every entry's source must be a
        /// QuadtreeParameter, and all end up with the same center.
        /// </summary>
        public void UpdateQuadtreeGate(EditChartRangeViewModel editChartRangeViewModel)
        {
            var temp = editChartRangeViewModel as EditQuadtreeRangeViewModel;
            foreach (var item in EditGateCollection)
            {
                var gate = item.Source as QuadtreeParameter;
                gate.Center.X = temp.CenterX;
                gate.Center.Y = temp.CenterY;
            }
            ChangeWindowSize();
        }

        /// <summary>
        /// Center and the four crossing values go to every edit entry, each of which must hold a
        /// QuadtreeWithHingeParameter.
        /// </summary>
        public void UpdateHingeGate(EditChartRangeViewModel editChartRangeViewModel)
        {
            var temp = editChartRangeViewModel as EditHingeRangeViewModel;
            foreach (var item in EditGateCollection)
            {
                var gate = item.Source as QuadtreeWithHingeParameter;
                gate.Center.X = temp.CenterX;
                gate.Center.Y = temp.CenterY;
                gate.CrossXAxisTop = temp.TopX;
                gate.CrossXAxisBottom = temp.BottomX;
                gate.CrossYAxisLeft = temp.LeftY;
                gate.CrossYAxisRight = temp.RightY;
            }
            ChangeWindowSize();
        }
        #endregion

        #endregion
        #region RemoveGate
        private void RemoveGate(AssembleGateChartInfoViewModel vm)
        {
            // The entry leaves both lists first; what happens to its chart shape then depends on
            // the gate type.
            EditGateCollection.Remove(vm);
            GateList.Remove(vm);

            if (vm.GateAnalysisType == GateAnalysisType.Quadtree.ToString())
            {
                // The query is deferred, so it is evaluated in the loop below, after the source
                // has been removed from gateShape; a shape shared with gateShape no longer matches
                // by then.
                var items = EditGateCollection.Where(item => item.GateShapeViewModelBase.Sources.Contains(vm.Source));
                var gateShape = (QuadtreeGateShapeViewModel)vm.GateShapeViewModelBase;

                // Sources and Strokes run in parallel, so the same index is removed from both;
                // removing the second of three sources drops stroke 1 as well.
                int index = gateShape.Sources.IndexOf(vm.Source);
                gateShape.Sources.RemoveAt(index);
                gateShape.Strokes.RemoveAt(index);
                foreach (var item in items)
                {
                    item.GateShapeViewModelBase.Sources.RemoveAt(index);
                    item.GateShapeViewModelBase.Strokes.RemoveAt(index);
                }
                // The chart shape is dropped once the quadtree has nothing left to draw. Single
                // throws if the chart holds no Quadtree shape, or more than one.
                if (gateShape.CanRemove())
                {
                    var tempgateShape = this.CellChartViewModel.GateShapeViewModels.Single(item => item.GateAnalysisType == GateAnalysisType.Quadtree);
                    this.CellChartViewModel.GateShapeViewModels.Remove(tempgateShape);
                }
                // UpdateProperty runs whether or not the shape was dropped from the chart.
                gateShape.UpdateProperty();
            }
            else if (vm.GateAnalysisType == GateAnalysisType.QuadtreeWithHinge.ToString())
            {
                var items = EditGateCollection.Where(item => item.GateShapeViewModelBase.Sources.Contains(vm.Source));
                var gateShape = (QuadtreeWithHingeGateShapeViewModel)vm.GateShapeViewModelBase;

                int index = gateShape.Sources.IndexOf(vm.Source);
                gateShape.Sources.RemoveAt(index);
                gateShape.Strokes.RemoveAt(index);
                foreach (var item in items)
                {
                    item.GateShapeViewModelBase.Sources.RemoveAt(index);
                    item.GateShapeViewModelBase.Strokes.RemoveAt(index);
                }
                // The same rule applies to the hinge shape, which is looked up by QuadtreeWithHinge type.
                if (gateShape.CanRemove())
                {
                    var tempgateShape = this.CellChartViewModel.GateShapeViewModels.Single(item => item.GateAnalysisType == GateAnalysisType.QuadtreeWithHinge);
                    this.CellChartViewModel.GateShapeViewModels.Remove(tempgateShape);
                }
                gateShape.UpdateProperty();
            }
            else
            {
                // Other gate types own a whole shape. Removing it fires the collection handler,
                // which drops any other entries still using that shape and refreshes the clone.
                this.CellChartViewModel.GateShapeViewModels.Remove(vm.GateShapeViewModelBase);
            }
            // Captions are rechecked last, which also updates CanCommit.
            ValidateCaption();
        }
        #endregion

        #region BeforeShowingViewSetting
        /// <summary>
        /// Dictionary.Add throws on a duplicate Name, or if a previous ClosedViewSetting did not
        /// clear the cache, so the two calls must come in pairs.
        /// </summary>
        private void BeforeShowingViewSetting()
        {
            foreach (var vm in EditGateCollection)
            {
                paramCache.Add(vm.Name, vm.Source.GetElement(false));
            }
        }
        #endregion

        #region ClosedViewSetting
        /// <summary>
        /// When the settings view is cancelled, each gate with a snapshot is restored from it and
        /// refreshed; gates added since the snapshot keep their values. The cache is cleared either
        /// way.
        /// </summary>
        private void ClosedViewSetting(bool result)
        {
            if (!result)
            {
                foreach (var vm in EditGateCollection)
                {
                    if (paramCache.ContainsKey(vm.Name))
                    {
                        var data = paramCache[vm.Name];
                        vm.Source.SetValuesFromXElement(data, PFSchemaUtil.NS, false);
                        vm.UpdateProperty();
                    }
                }
            }
            paramCache.Clear();
        }
        #endregion

        /// <summary>
        /// Detaches from the chart so it no longer calls back into this view model; both the OK and
        /// Cancel commands call it.
        /// </summary>
        public void Dispose()
        {
            this.CellChartViewModel.GateShapeViewModels.CollectionChanged -= GateShapeViewModels_CollectionChanged;
            this.CellChartViewModel.BeforeShowingViewSetting = null;
            this.CellChartViewModel.ClosedViewSetting = null;
        }
    }
}
