/*
 * Shows the fields of one well as a grid of image tiles, lets the user mark fields to be skipped
 * per well, and writes those marks back into the AnalysisFields source. Initialize fills the well
 * selection, the z, time and field ranges and the tree of ignored wells from the source. Image
 * loads run on a BackgroundWorker. A request that arrives while a load is running replaces any
 * earlier pending one and sets isStop, so the running pass stops between fields and the completion
 * handler starts the newest request. The tree and the tiles' ignore flags are guarded by one
 * shared lock. Dispose waits for a running load to finish before it tears the worker down.
 */
namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    using GalaSoft.MvvmLight.CommandWpf;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Welbetor.LS.PF.ControlLibrary;
    using Welbetor.LS.PF.Metadata;
    using Welbetor.LS.PF.Utility;
    using Welbetor.LS.PFAnalysis.Image;
    using Welbetor.LS.PFAnalysis.Model;
    using Welbetor.LS.PFAnalysis.Provider;
    using Welbetor.LS.PFData.MetaData;

    /// <summary>
    /// Holds two views of the same ignore data. IgnoreWellList is the tree of wells and their
    /// ignored field numbers, and ViewImageList has one tile per field of the selected well in the
    /// current range. The tree is the one that UpdateSource copies into Source.
    /// </summary>
    public class RangeFieldsEachWellViewModel : ViewModelBase, IDisposable
    {
        #region Property
        /// <summary>
        /// Cancel flag for the load pass. UpdateImage_Main and UpdateSameIgnoreList check it
        /// between tiles, and it is set when a newer request is queued or when StopLoadImage is
        /// called.
        /// </summary>
        protected bool isStop;
        /// <summary>
        /// True when a request arrived during a running load. The completion handler then starts
        /// preParameter instead of finishing normally.
        /// </summary>
        protected bool nextRun;
        protected BackgroundWorker imageLoadWorker;
        /// <summary>
        /// Arguments of the newest queued load, in the same eight-slot order that worker_DoWork
        /// unpacks. Each queued request overwrites the previous one, so only the latest survives.
        /// </summary>
        protected object[] preParameter;

        public LogProvider Logger { get { return AppProvider.Current.Logger; } }

        /// <summary>
        /// Set by Dispose when the worker is still busy, so that the completion handler runs
        /// Dispose_Main once the load ends.
        /// </summary>
        private bool doDisposeWorkerComplated;

        private AnalysisFields source;
        public AnalysisFields Source
        {
            get { return source; }
            set
            { source = value; RaisePropertyChanged("Source"); }
        }


        private ObservableCollection<IgnoreWellViewModel> ignoreWellList = new ObservableCollection<IgnoreWellViewModel>();
        public ObservableCollection<IgnoreWellViewModel> IgnoreWellList
        {
            get { return ignoreWellList; }
            set
            { ignoreWellList = value; RaisePropertyChanged("IgnoreWellList"); }
        }


        private IgnoreWellViewModel selectWell_TreeView;
        public IgnoreWellViewModel SelectWell_TreeView
        {
            get { return selectWell_TreeView; }
            set
            { selectWell_TreeView = value; RaisePropertyChanged("SelectWell_TreeView"); }
        }


        /// <summary>
        /// Field numbers ignored in every well. Tiles whose FieldIndex is in this set get
        /// IsSameIgnore and a red border.
        /// </summary>
        private HashSet<int> sameIgnoreFieldList;
        public HashSet<int> SameIgnoreFieldList
        {
            get { return sameIgnoreFieldList; }
            set
            { sameIgnoreFieldList = value; RaisePropertyChanged("SameIgnoreFieldList"); }
        }


        private MeasurementDataProvider measurementData;
        /// <summary>
        /// Block and F_Max_Block are computed from this provider, so the setter also raises change
        /// notifications for both.
        /// </summary>
        public MeasurementDataProvider MeasurementData
        {
            get { return measurementData; }
            set
            {
                measurementData = value;
                RaisePropertyChanged("MeasurementData");
                RaisePropertyChanged("Block");
                RaisePropertyChanged("F_Max_Block");
            }
        }

        /// <summary>
        /// Null when no provider is set. The range getters and InitializeImageLocation fall back to
        /// defaults in that case.
        /// </summary>
        public MeasurementBlock Block { get { return measurementData == null ? null : measurementData.MeasurementBlock; } }

        private Tuple<SampleContainer, List<MeasurementWell>> containerInfo = null;
        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return containerInfo; }
            set
            { containerInfo = value; RaisePropertyChanged("ContainerInfo"); }
        }
        #region ZSelectPageViewModel
        private ZIndexSelecterViewModel zIndexSelecterViewModel = new ZIndexSelecterViewModel();

        public ZIndexSelecterViewModel ZIndexSelecterViewModel
        {
            get { return zIndexSelecterViewModel; }
            set { zIndexSelecterViewModel = value; RaisePropertyChanged("ZIndexSelecterViewModel"); }
        }
        #endregion


        private MeasurementWell selectWell_ImageView;
        public MeasurementWell SelectWell_ImageView
        {
            get { return selectWell_ImageView; }
            set
            {
                // Compared before the assignment so that ChangeWell fires only on a real switch of
                // well, not when the same well is assigned again.
                var wellChanged = selectWell_ImageView != value;

                selectWell_ImageView = value;
                RaisePropertyChanged("SelectWell_ImageView");
                RaisePropertyChanged("SelectedWellID");

                if (selectWell_ImageView != null)
                {
                    // Keeps the f_Max backing field equal to the well's field count, because
                    // UpdateImage and ChangeLocation read the field rather than the F_Max getter.
                    F_Max = selectWell_ImageView.FieldCount;
                }

                if (wellChanged) ChangeWell(selectWell_ImageView);
            }
        }

        /// <summary>
        /// Starts with an empty handler, so the setter can raise the event without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event Action<MeasurementWell> ChangeWell = (well) => { };

        /// <summary>
        /// Reads 0 when no well is selected. A write looks the ID up in ContainerInfo's well list
        /// and does nothing when ContainerInfo is null or the ID already matches.
        /// </summary>
        public int SelectedWellID
        {
            get { return SelectWell_ImageView != null ? this.SelectWell_ImageView.WellID : 0; }
            set
            {
                if (containerInfo != null)
                {
                    if (SelectWell_ImageView == null || SelectWell_ImageView.WellID != value)
                    {
                        // An ID with no match clears the selection to null. An ID that matches
                        // more than one well makes SingleOrDefault throw.
                        this.SelectWell_ImageView = containerInfo.Item2.SingleOrDefault(item => item.WellID == value);
                    }
                }
            }
        }

        public WellNameConvertor.ConvertMode WellNameMode
        {
            get
            { return wellNameMode; }
            set
            {
                wellNameMode = value;
                RaisePropertyChanged("WellNameMode");
            }
        }
        private WellNameConvertor.ConvertMode wellNameMode;

        /// <summary>
        /// Guards isStop, nextRun and preParameter between the UI thread and the completion
        /// handler.
        /// </summary>
        protected object imageLoadWorkerLockObj = new object();
        /// <summary>
        /// Reset when a load starts and set when it completes, whether or not another request
        /// follows.
        /// </summary>
        protected AutoResetEvent loadImageAutoResetEvent = new AutoResetEvent(false);

        private int f_Min = 1;
        /// <summary>
        /// With no well selected this returns the backing value, which nothing here changes from 1.
        /// Otherwise it returns the block's minimum, so a block must be loaded whenever a well is
        /// selected.
        /// </summary>
        public int F_Min { get { return selectWell_ImageView == null ? f_Min : Block.FMin; } }


        private int t_Min = 1;
        public int T_Min { get { return selectWell_ImageView == null ? t_Min : Block.TMin; } }


        private int z_Min = 1;
        public int Z_Min
        {
            get { return z_Min; }
            set
            { z_Min = value; RaisePropertyChanged("Z_Min"); }
        }

        private int f_Max = 1;
        public int F_Max
        {
            // With a well selected the getter ignores the backing field and returns that well's
            // field count. The setter still updates the field and raises the change.
            get { return selectWell_ImageView == null ? f_Max : selectWell_ImageView.FieldCount; }
            set
            { f_Max = value; RaisePropertyChanged("F_Max"); }
        }
        /// <summary>
        /// Upper bound over the whole block, or 1 without a block. InitializeImageLocation uses it
        /// to pick the default EndField.
        /// </summary>
        public int F_Max_Block { get { return Block == null ? 1 : Block.FMax; } }


        private int t_Max = 1;
        public int T_Max
        {
            // Same rule as F_Min: the backing value applies only while no well is selected.
            get { return selectWell_ImageView == null ? t_Max : Block.TMax; }
            set
            { t_Max = value; RaisePropertyChanged("T_Max"); }
        }


        private int z_Max = 1;
        public int Z_Max
        {
            get { return z_Max; }
            set
            { z_Max = value; RaisePropertyChanged("Z_Max"); }
        }

        /// <summary>
        /// Shared by the tree edits, the tile ignore flags and SyncViewImageList, which run partly
        /// on the worker thread and partly on the UI thread.
        /// </summary>
        protected object ignoreItemChangeLockObject = new object();


        private int t_Current = 1;
        public int T_Current
        {
            get { return t_Current; }
            set
            {
                if (t_Current != value)
                {
                    t_Current = value;
                    RaisePropertyChanged("T_Current");
                }
            }
        }


        private int z_Current = 1;
        public int Z_Current
        {
            get { return z_Current; }
            set
            {
                if (z_Current != value)
                {
                    z_Current = value;
                    RaisePropertyChanged("Z_Current");
                }
            }
        }


        private ChannelSetting chSetting;
        public ChannelSetting ChSetting
        {
            get { return chSetting; }
            set
            {
                chSetting = value;
                RaisePropertyChanged("ChSetting");
            }
        }


        private ObservableCollection<ViewImageViewModel> viewImageList = new ObservableCollection<ViewImageViewModel>();
        public ObservableCollection<ViewImageViewModel> ViewImageList
        {
            get { return viewImageList; }
            set
            { viewImageList = value; RaisePropertyChanged("ViewImageList"); }
        }

        private bool isUpdateImage = true;
        public bool IsUpdateImage
        {
            get { return isUpdateImage; }
            set
            { isUpdateImage = value; RaisePropertyChanged("IsUpdateImage"); }
        }

        private bool useFieldFilter = true;
        /// <summary>
        /// Any change reloads the images, because it switches between the StartField–EndField range
        /// and the full range of the well.
        /// </summary>
        public bool UseFieldFilter
        {
            get { return useFieldFilter; }
            set
            {
                if (useFieldFilter != value)
                {
                    useFieldFilter = value;
                    RaisePropertyChanged("UseFieldFilter");
                    UpdateImage();
                }
            }
        }

        private int startField = 1;
        /// <summary>
        /// Reloads only while the filter is on. With the filter off, the value is kept and applies
        /// again once the filter is switched back on.
        /// </summary>
        public int StartField
        {
            get { return startField; }
            set
            {
                if (startField != value)
                {
                    startField = value;
                    RaisePropertyChanged("StartField");

                    if (useFieldFilter)
                    {
                        UpdateImage();
                    }
                }
            }
        }

        private int endField = 1;
        public int EndField
        {
            get { return endField; }
            set
            {
                if (endField != value)
                {
                    endField = value;
                    RaisePropertyChanged("EndField");

                    if (useFieldFilter)
                    {
                        UpdateImage();
                    }
                }
            }
        }
        #endregion




        /// <summary>
        /// The handlers are attached once here and detached in Dispose_Main. Every load reuses this
        /// single worker.
        /// </summary>
        public RangeFieldsEachWellViewModel()
        {
            imageLoadWorker = new BackgroundWorker();
            imageLoadWorker.DoWork += new DoWorkEventHandler(worker_DoWork);
            imageLoadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        /// <summary>
        /// Call this before any image load. It sets the source, provider and channels, picks the
        /// well, fills the ignore tree and starts the z selector. The ignore set may be null and is
        /// replaced with an empty set.
        /// </summary>
        public void Initialize(MeasurementDataProvider measurementData, AnalysisFields setting, AnalysisWells wells, ChannelSetting chSetting, HashSet<int> ignoreFieldList)
        {
            // Loading is switched off while the setters below run. Without this, the EndField and
            // selection setters would each start a load with half-initialized state.
            var wasUpdateImage = IsUpdateImage;
            IsUpdateImage = false;
            try
            {
                this.Source = setting;
                this.MeasurementData = measurementData;
                this.ChSetting = chSetting;
                this.SameIgnoreFieldList = ignoreFieldList ?? new HashSet<int>();

                InitializeImageLocation(measurementData.Source.SampleContainer, wells);
                InitializeIgnoreField();

                // When the protocol has no source, the z target is cast from the value 1. ChangeZ
                // receives the selector's later z choices.
                this.ZIndexSelecterViewModel.Initialize(
                    AppProvider.Current.WindowItem.ViewMeasurement,
                    (ZTargetEnum)(AppProvider.Current.WindowItem.EditProtocol.Source == null ? 1 : (int)AppProvider.Current.WindowItem.EditProtocol.Source.ChannelSetting.ZTarget),
                    null,
                    this.Z_Current,
                    ZIndexSelecterViewModel.EMode.Single, ChangeZ);
            }
            finally
            {
                // The earlier flag is restored even if setup threw. A reload then happens only
                // when the source's field target is Selection.
                IsUpdateImage = wasUpdateImage;
                if (this.Source.FieldTarget == FieldTargetType.Selection)
                {
                    UpdateImage();
                }
            }
        }

        /// <summary>
        /// With a block, the first target well found by column and row is selected, and the first
        /// well of the block is used when there is no match. Without a block, every range falls
        /// back to 1.
        /// </summary>
        private void InitializeImageLocation(SampleContainer container, AnalysisWells wells)
        {
            if (Block != null)
            {
                var targetWell = wells.GetFirstTargetWell();
                var well = Block != null && targetWell != null ? Block.WellList.SingleOrDefault(item => item.Well.Column == targetWell.Column && item.Well.Row == targetWell.Row) : null;

                ContainerInfo = new Tuple<SampleContainer, List<MeasurementWell>>(container, Block.WellList);
                // Assigning through the property fires ChangeWell when the well differs from the
                // previous selection.
                SelectWell_ImageView = well != null ? well : (Block.WellList.Count > 0 ? Block.WellList.First() : null);
                T_Max = Block.TMax;
                Z_Max = Block.ZMax;
                Z_Min = Block.ZMin;
            }
            else
            {
                ContainerInfo = null;
                SelectWell_ImageView = null;
                T_Max = 1;
                Z_Max = 1;
                Z_Min = 1;
            }

            if (selectWell_ImageView != null) F_Max = SelectWell_ImageView.FieldCount;
            // The default range end is capped at 20. For example, a block FMax of 9 gives EndField
            // 9, and an FMax of 50 gives 20.
            EndField = F_Max_Block < 20 ? F_Max_Block : 20;
        }

        /// <summary>
        /// Rebuilds the ignore tree from Source, one node per column/row pair. Wells are sorted by
        /// column and then by row, and fields keep their source order. Without ContainerInfo the
        /// tree stays empty.
        /// </summary>
        private void InitializeIgnoreField()
        {
            this.IgnoreWellList.Clear();

            if (this.ContainerInfo == null)
                return;

            this.WellNameMode = MeasurementContainerViewModel.GetWellCaptionMode(this.ContainerInfo.Item1);

            var grouping = source.GroupBy(item => new { item.Column, item.Row }).OrderBy(item => item.Key.Column).ThenBy(item => item.Key.Row);

            foreach (var group in grouping)
            {
                // Single throws if a source entry names a well that is missing from the block.
                var well = Block.WellList.Single(item => item.Well.Column == group.Key.Column && item.Well.Row == group.Key.Row);
                var wellVM = new IgnoreWellViewModel()
                {
                    Well = well,
                    WellCaption = WellNameConvertor.ColRowToWellName(well.Well.Column, well.Well.Row, WellNameMode, ".")
                };

                foreach (var item in group)
                {
                    wellVM.IgnoreFieldList.Add(new IgnoreFieldViewModel()
                    {
                        Parent = wellVM,
                        FieldIndex = item.Number
                    });
                }

                IgnoreWellList.Add(wellVM);
            }
        }

        /// <summary>
        /// Only adopts the z index when the selector reports a value change. It does not start a
        /// load itself.
        /// </summary>
        private void ChangeZ(int zIndex, bool changeVal)
        {
            if (changeVal)
            {
                Z_Current = zIndex;
            }
        }

        /// <summary>
        /// Computes the field range and loads the selected well at the current time and z. It does
        /// nothing while loading is switched off or while no block or well is set.
        /// </summary>
        public void UpdateImage()
        {
            if (!IsUpdateImage || Block == null || SelectWell_ImageView == null || Block == null)
                return;

            int startField;
            int endField;

            if (UseFieldFilter)
            {
                startField = this.startField;
                // The end is clamped to the well's field count. For example, StartField 3,
                // EndField 20 and f_Max 12 load fields 3 to 12.
                endField = this.f_Max < this.endField ? this.f_Max : this.endField;
            }
            else
            {
                // Without the filter, the whole well is loaded, from f_Min (1) to f_Max.
                startField = this.f_Min;
                endField = this.f_Max;
            }

            UpdateImage(measurementData, selectWell_ImageView.Well.Column, selectWell_ImageView.Well.Row, startField, endField, T_Current, Z_Current, chSetting);
        }

        /// <summary>
        /// Either starts the worker or, when it is busy, queues the request and asks the running
        /// pass to stop. The completion handler then picks up the queued request.
        /// </summary>
        private void UpdateImage(MeasurementDataProvider measurementData, int col, int row, int startField, int endField, int time, int z, ChannelSetting ch)
        {
            if (!IsUpdateImage) return;

            if (imageLoadWorker.IsBusy)
            {
                lock (imageLoadWorkerLockObj)
                {
                    // These three fields are written under the lock so that the completion handler
                    // never reads a half-written request.
                    nextRun = true;
                    preParameter = new object[] { measurementData, col, row, startField, endField, time, z, chSetting };
                    isStop = true;
                }
            }
            else
            {
                // A fresh start clears both flags. A stale isStop from an earlier cancel would
                // otherwise end the new pass at once.
                loadImageAutoResetEvent.Reset();
                isStop = false;
                nextRun = false;
                imageLoadWorker.RunWorkerAsync(new object[] { measurementData, col, row, startField, endField, time, z, chSetting });
            }
        }

        /// <summary>
        /// Cancels the running pass after its current tile and drops any queued request, so the
        /// completion handler re-enables the tiles instead of restarting.
        /// </summary>
        public void StopLoadImage()
        {
            lock (imageLoadWorkerLockObj)
            {
                isStop = true;
                nextRun = false;
                preParameter = null;
            }
        }

        /// <summary>
        /// Runs on a worker thread. The argument array has the same slot order as the one built in
        /// UpdateImage.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var parameter = e.Argument as object[];

            UpdateImage_Main((MeasurementDataProvider)parameter[0], (int)parameter[1], (int)parameter[2], (int)parameter[3], (int)parameter[4], (int)parameter[5], (int)parameter[6], (ChannelSetting)parameter[7]);
            // The result records whether the pass was interrupted.
            e.Result = isStop;
        }

        /// <summary>
        /// BackgroundWorker has already cleared IsBusy at this point, so a call to UpdateImage here
        /// starts a new run rather than queuing again.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (nextRun)
            {
                MeasurementDataProvider measurementData;
                int col;
                int row;
                int startField;
                int endField;
                int time;
                int z;
                ChannelSetting ch;

                // The queued arguments are copied out and cleared under the lock, so a request
                // that arrives meanwhile is kept for the next round.
                lock (imageLoadWorkerLockObj)
                {
                    measurementData = (MeasurementDataProvider)preParameter[0];
                    col = (int)preParameter[1];
                    row = (int)preParameter[2];
                    startField = (int)preParameter[3];
                    endField = (int)preParameter[4];
                    time = (int)preParameter[5];
                    z = (int)preParameter[6];
                    ch = (ChannelSetting)preParameter[7];
                    preParameter = null;
                }

                loadImageAutoResetEvent.Set();
                // If loading was switched off in the meantime, this call drops the queued request.
                UpdateImage(measurementData, col, row, startField, endField, time, z, ch);
            }
            else
            {
                // Tiles are made editable again only when no further load follows.
                // UpdateImage_Main disabled them before it loaded.
                foreach (var imageVM in ViewImageList) imageVM.IsEnableChange = true;
                loadImageAutoResetEvent.Set();

                // Finishes a Dispose that arrived while this load was running.
                if (doDisposeWorkerComplated) Dispose_Main();
            }
        }

        /// <summary>
        /// First adjusts the tiles to the range on the UI thread, then clears tiles whose cached
        /// key no longer matches. After that it fills each tile's ignore flags and image in order,
        /// stopping early when isStop is set.
        /// </summary>
        private void UpdateImage_Main(MeasurementDataProvider measurementData, int col, int row, int startField, int endField, int time, int z, ChannelSetting ch)
        {
            // ViewImageList is a bound collection, so tiles are added and removed through the
            // dispatcher. Invoke blocks until this step is done.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                lock (ignoreItemChangeLockObject)
                {
                    SyncViewImageList(startField, endField);
                }
            }));

            // Runs before any image loads, so that tiles from another well, time or z go blank
            // instead of showing stale pictures.
            foreach (var imageVM in ViewImageList)
            {
                imageVM.IsEnableChange = false;
                imageVM.PreLoadImage(col, row, time, z);
            }

            IgnoreWellViewModel ignoreWellVM = null;

            // The tree node is looked up once per pass. A null result means no field of this well
            // is ignored.
            lock (ignoreItemChangeLockObject)
            {
                ignoreWellVM = this.ignoreWellList.SingleOrDefault(item => item.Well.Well.Column == col && item.Well.Well.Row == row);
            }

            for (int i = 0; i < ViewImageList.Count; i++)
            {
                if (isStop)
                    break;

                // A failing field is logged and skipped, so the remaining tiles still load.
                try
                {
                    var imageVM = ViewImageList[i];

                    lock (ignoreItemChangeLockObject)
                    {
                        imageVM.IsIgnore = ignoreWellVM != null && ignoreWellVM.IgnoreFieldList.SingleOrDefault(item => item.FieldIndex == imageVM.FieldIndex) != null;
                        imageVM.IsSameIgnore = SameIgnoreFieldList.Contains(imageVM.FieldIndex);
                    }

                    imageVM.UpdateViewImage(measurementData, col, row, time, z, ch);
                }
                catch (Exception ex)
                {
                    Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.USE_OLD_EXTENSIONMETADATA, ex));
                }
            }
        }

        /// <summary>
        /// Removes the tiles outside [startField, endField] and inserts the missing ones in order.
        /// For example, with tiles 3–6 and range 5–8, tiles 3 and 4 go, 5 and 6 stay at index 0 and
        /// 1, tile 7 goes in at 2 and tile 8 at 3.
        /// </summary>
        private void SyncViewImageList(int startField, int endField)
        {
            var fieldIndexList = new HashSet<int>();

            // The loop runs over a copy, because it removes items from the list it walks.
            foreach (var vm in ViewImageList.ToList())
            {
                if (startField <= vm.FieldIndex && vm.FieldIndex <= endField)
                {
                    fieldIndexList.Add(vm.FieldIndex);
                }
                else
                {
                    vm.ScaleChanged -= imageVM_ScaleChanged;
                    ViewImageList.Remove(vm);
                }
            }

            // insIndex counts every number in the range, present or not. This keeps the tiles
            // sorted, as long as the kept tiles were already contiguous and ascending.
            int insIndex = 0;
            for (int i = startField; i <= endField; i++)
            {
                if (!fieldIndexList.Contains(i))
                {
                    var viewImage = new ViewImageViewModel { FieldIndex = i };
                    viewImage.ScaleChanged += imageVM_ScaleChanged;
                    ViewImageList.Insert(insIndex, viewImage);
                }

                insIndex++;
            }
        }

        /// <summary>
        /// Mirrors one tile's IsIgnore into the tree for the selected well. The call is ignored
        /// while a load is running. A node is created when needed and is added to or removed from
        /// the list depending on whether it still holds fields.
        /// </summary>
        public void UpdateIgnoreTreeViewModel(ViewImageViewModel changeVM)
        {
            if (imageLoadWorker.IsBusy) return;

            lock (ignoreItemChangeLockObject)
            {
                bool isNew = false;

                // Matches by reference to the selected MeasurementWell. Creating a node requires
                // that a well is selected.
                var wellVM = ignoreWellList.SingleOrDefault(item => item.Well == SelectWell_ImageView);
                if (wellVM == null)
                {
                    isNew = true;
                    wellVM = new IgnoreWellViewModel()
                    {
                        Well = SelectWell_ImageView,
                        WellCaption = WellNameConvertor.ColRowToWellName(SelectWell_ImageView.Well.Column, SelectWell_ImageView.Well.Row, WellNameMode, ".")
                    };
                }

                if (changeVM.IsIgnore)
                {
                    // Finds the first entry with a larger field number, so the new entry goes
                    // after any equal or smaller ones. For example, inserting 5 into [2, 4, 7]
                    // gives [2, 4, 5, 7].
                    int insIndex = 0;
                    for (int i = 0; i < wellVM.IgnoreFieldList.Count; i++)
                    {
                        if (wellVM.IgnoreFieldList[i].FieldIndex > changeVM.FieldIndex)
                            break;

                        insIndex++;
                    }

                    wellVM.IgnoreFieldList.Insert(insIndex, new IgnoreFieldViewModel() { Parent = wellVM, FieldIndex = changeVM.FieldIndex });
                }
                else
                {
                    var fieldVM = wellVM.IgnoreFieldList.SingleOrDefault(item => item.FieldIndex == changeVM.FieldIndex);
                    if (fieldVM != null)
                    {
                        wellVM.IgnoreFieldList.Remove(fieldVM);
                    }
                }

                // A new node joins the tree only if it received a field. It is placed before the
                // first well with a larger WellID.
                if (isNew && wellVM.IgnoreFieldList.Count > 0)
                {
                    int insIndex = 0;
                    for (int i = 0; i < IgnoreWellList.Count; i++)
                    {
                        if (IgnoreWellList[i].Well.WellID > wellVM.Well.WellID)
                            break;

                        insIndex++;
                    }

                    IgnoreWellList.Insert(insIndex, wellVM);
                }
                else if (!isNew && wellVM.IgnoreFieldList.Count == 0)
                {
                    // An existing node whose last field was cleared leaves the tree.
                    IgnoreWellList.Remove(wellVM);
                }
            }
        }

        /// <summary>
        /// Walks a copy of the list, because each cancel removes the field from the same list, and
        /// the node itself once it is empty.
        /// </summary>
        public void CancelIgnoreWell(IgnoreWellViewModel well)
        {
            lock (ignoreItemChangeLockObject)
            {
                foreach (var field in well.IgnoreFieldList.ToList())
                {
                    CancelIgnoreField_Main(field);
                }
            }
        }

        public void CancelIgnoreField(IgnoreFieldViewModel field)
        {
            lock (ignoreItemChangeLockObject)
            {
                CancelIgnoreField_Main(field);
            }
        }

        /// <summary>
        /// Unlinks the field from its parent node and drops the node once it is empty. If that well
        /// is on screen, the matching tile's ignore mark is cleared too.
        /// </summary>
        private void CancelIgnoreField_Main(IgnoreFieldViewModel field)
        {
            var wellVM = field.Parent;

            wellVM.IgnoreFieldList.Remove(field);
            if (wellVM.IgnoreFieldList.Count == 0)
            {
                IgnoreWellList.Remove(wellVM);
            }

            if (SelectWell_ImageView == wellVM.Well)
            {
                var image = ViewImageList.SingleOrDefault(item => item.FieldIndex == field.FieldIndex);
                if (image != null)
                    image.IsIgnore = false;
            }
        }

        /// <summary>
        /// Replaces the contents of Source with the tree: one entry per ignored field, in tree
        /// order. It does nothing when no source is set.
        /// </summary>
        public void UpdateSource()
        {
            if (this.source == null) return;

            this.source.Clear();
            foreach (var well in IgnoreWellList)
            {
                foreach (var item in well.IgnoreFieldList)
                {
                    this.source.Add(new IgnoreField { Column = well.Well.Well.Column, Row = well.Well.Well.Row, Number = item.FieldIndex });
                }
            }
        }

        /// <summary>
        /// Clears every ignored field in Source, but leaves the tree and the tiles untouched.
        /// </summary>
        public void ResetSource()
        {
            if (this.source == null) return;

            this.source.Clear();
        }

        /// <summary>
        /// Swaps in the new set and refreshes IsSameIgnore on each tile. When isStop is set, the
        /// method returns part-way and the remaining tiles keep their old flag.
        /// </summary>
        public void UpdateSameIgnoreList(HashSet<int> ignoreList)
        {
            lock (ignoreItemChangeLockObject)
            {
                SameIgnoreFieldList = ignoreList;

                for (int i = 0; i < ViewImageList.Count; i++)
                {
                    if (isStop)
                        return;

                    var imageVM = ViewImageList[i];
                    imageVM.IsSameIgnore = SameIgnoreFieldList.Contains(imageVM.FieldIndex);
                }
            }
        }

        /// <summary>
        /// Copies one tile's scale to all tiles. The Scale setter fires only on a real change, so
        /// the nested calls this causes stop once every tile holds the same value.
        /// </summary>
        private void imageVM_ScaleChanged(ViewImageViewModel obj)
        {
            foreach (var item in viewImageList)
            {
                item.Scale = obj.Scale;
            }
        }

        /// <summary>
        /// Reloads for the given well, time point and z, using the same field range rule as
        /// UpdateImage. For a Z operation it first re-selects the current z in the selector.
        /// </summary>
        public void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            if (type == ImageLocationControl.OperationType.None)
                return;

            if (type == ImageLocationControl.OperationType.None || type == ImageLocationControl.OperationType.Z)
            {
                this.ZIndexSelecterViewModel.SelectZ(this.Z_Current, true);
            }

            if (well != null)
            {
                int startField;
                int endField;

                if (UseFieldFilter)
                {
                    startField = this.startField;
                    endField = this.f_Max < this.endField ? this.f_Max : this.endField;
                }
                else
                {
                    startField = this.f_Min;
                    endField = this.f_Max;
                }

                UpdateImage(measurementData, well.Well.Column, well.Well.Row, startField, endField, timepoint, z, chSetting);
            }
        }

        /// <summary>
        /// Cancels loading first. If the worker is still running, teardown is deferred to its
        /// completion handler, so the worker is never disposed mid-run.
        /// </summary>
        public void Dispose()
        {
            this.StopLoadImage();

            if (imageLoadWorker.IsBusy)
            {
                doDisposeWorkerComplated = true;
            }
            else
            {
                Dispose_Main();
            }
        }

        /// <summary>
        /// Detaches all tile handlers and worker handlers before disposing the worker and the reset
        /// event. Removing a newly built delegate works because delegates compare by target and
        /// method.
        /// </summary>
        private void Dispose_Main()
        {
            foreach (var imageVM in viewImageList)
            {
                imageVM.ScaleChanged -= imageVM_ScaleChanged;
            }
            viewImageList.Clear();

            imageLoadWorker.DoWork -= new DoWorkEventHandler(worker_DoWork);
            imageLoadWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            imageLoadWorker.Dispose();

            loadImageAutoResetEvent.Dispose();
        }

        #region class

        /// <summary>
        /// Tree node for one well that has at least one ignored field. Its fields are child nodes.
        /// </summary>
        public class IgnoreWellViewModel : ViewModelBase
        {
            private MeasurementWell well;

            public MeasurementWell Well
            {
                get { return well; }
                set
                { well = value; RaisePropertyChanged("MeasurementWell"); }
            }


            private string wellCaption;

            public string WellCaption
            {
                get { return wellCaption; }
                set
                { wellCaption = value; RaisePropertyChanged("WellCaption"); }
            }


            private ObservableCollection<IgnoreFieldViewModel> ignoreFieldList = new ObservableCollection<IgnoreFieldViewModel>();
            public ObservableCollection<IgnoreFieldViewModel> IgnoreFieldList
            {
                get { return ignoreFieldList; }
                set
                { ignoreFieldList = value; RaisePropertyChanged("IgnoreFieldList"); }
            }
        }

        public class IgnoreFieldViewModel : ViewModelBase
        {
            private IgnoreWellViewModel parent;

            /// <summary>
            /// Back-reference that lets a single field be cancelled without searching the tree for
            /// its well.
            /// </summary>
            public IgnoreWellViewModel Parent
            {
                get { return parent; }
                set
                { parent = value; RaisePropertyChanged("Parent"); }
            }


            private bool isSelected;

            public bool IsSelected
            {
                get { return isSelected; }
                set
                { isSelected = value; RaisePropertyChanged("IsSelected"); }
            }


            private int fieldIndex;

            public int FieldIndex
            {
                get { return fieldIndex; }
                set
                { fieldIndex = value; RaisePropertyChanged("FieldIndex"); }
            }


        }

        /// <summary>
        /// One tile: the merged channel image of a single field. It caches the position it last
        /// loaded so that repeat requests skip the fetch.
        /// </summary>
        public class ViewImageViewModel : ViewModelBase
        {
            public event Action<ViewImageViewModel> ScaleChanged = (sender) => { };

            /// <summary>
            /// Position of the image now shown. PreLoadImage resets them to zero, and CheckImageKey
            /// compares against them.
            /// </summary>
            private int loadImageKey_Col;
            private int loadImageKey_Row;
            private int loadImageKey_Time;
            private int loadImageKey_Z;
            private int loadImageKey_F;

            private bool isEnableChange;
            public bool IsEnableChange
            {
                get { return isEnableChange; }
                set
                { isEnableChange = value; RaisePropertyChanged("IsEnableChange"); }
            }

            private bool isIgnore;
            public bool IsIgnore
            {
                get { return isIgnore; }
                set
                { isIgnore = value; RaisePropertyChanged("IsIgnore"); }
            }

            private bool isSameIgnore = false;
            public bool IsSameIgnore
            {
                get { return isSameIgnore; }
                set
                { isSameIgnore = value; RaisePropertyChanged("IsSameIgnore"); RaisePropertyChanged("BorderBrush"); }
            }


            private int fieldIndex;
            public int FieldIndex
            {
                get { return fieldIndex; }
                set
                { fieldIndex = value; RaisePropertyChanged("FieldIndex"); }
            }

            public bool IsVisible { get { return viewImage != null; } }

            /// <summary>
            /// Red marks a field that is ignored in all wells. BorderBrush is recomputed whenever
            /// IsSameIgnore is set.
            /// </summary>
            public Brush BorderBrush { get { return isSameIgnore ? Brushes.Red : Brushes.Transparent; } }


            private int targetSize = 256;
            public int TargetSize
            {
                get { return targetSize; }
                set
                { targetSize = value; RaisePropertyChanged("TargetSize"); }
            }


            private BitmapSource viewImage;

            public BitmapSource ViewImage
            {
                get { return viewImage; }
                set
                {
                    viewImage = value;
                    RaisePropertyChanged("ViewImage");
                    RaisePropertyChanged("IsVisible");
                }
            }

            private int width;
            public int Width
            {
                get { return width; }
                set
                { width = value; RaisePropertyChanged("Width"); }
            }


            private int height;
            public int Height
            {
                get { return height; }
                set
                { height = value; RaisePropertyChanged("Height"); }
            }

            private double scale = 1;
            public double Scale
            {
                get { return scale; }
                set
                {
                    // The equality check stops the ScaleChanged echo when imageVM_ScaleChanged
                    // copies the same value back to this tile.
                    if (scale != value)
                    {
                        scale = value;
                        RaisePropertyChanged("Scale");
                        ScaleChanged(this);
                    }
                }
            }

            /// <summary>
            /// Fetches the channel images of this field, merges them into one bitmap and sizes the
            /// tile so that its longer side fits TargetSize. It then disposes the raw image data
            /// and records the position.
            /// </summary>
            public void UpdateViewImage(MeasurementDataProvider measurementData, int col, int row, int time, int z, ChannelSetting ch)
            {
                // Nothing is fetched when the tile already shows this well, time point, z and
                // field.
                if (CheckImageKey(col, row, time, z))
                    return;

                Dictionary<int, ImageData> imageDic = measurementData.GetImageDic(col, row, fieldIndex, time, z, ch, targetSize);

                // Assigned on the worker thread. A null result leaves the tile empty and its size
                // unchanged.
                ViewImage = GetRBGImage(imageDic, measurementData, ch);
                if (ViewImage != null)
                {
                    int imageWidth = 0;
                    int imageHeight = 0;

                    // The pixel size is read through the dispatcher, because the merged bitmap
                    // belongs to the UI thread.
                    System.Action action = () =>
                    {
                        imageWidth = ViewImage.PixelWidth;
                        imageHeight = ViewImage.PixelHeight;
                    };
                    System.Windows.Application.Current.Dispatcher.Invoke(action);

                    // For example, a 1024×768 image with TargetSize 256 gives scale 0.25 and a
                    // tile of 256×192. Setting Scale then spreads this value to every tile.
                    int size = imageWidth > imageHeight ? imageWidth : imageHeight;
                    double scale = (double)targetSize / (double)size;
                    Width = (int)(imageWidth * scale);
                    Height = (int)(imageHeight * scale);
                    Scale = scale;
                }

                // The raw images are released once the merge has copied them into the bitmap.
                foreach (var imageData in imageDic.Values)
                {
                    if (imageData != null)
                    {
                        if (imageData.Info != null)
                            imageData.Info.Dispose();

                        if (imageData.Data != null)
                            imageData.Data.Dispose();
                    }
                }

                // The key is stored only after a successful load, so a load that throws is fetched
                // again on the next pass.
                loadImageKey_Col = col;
                loadImageKey_Row = row;
                loadImageKey_Time = time;
                loadImageKey_Z = z;
                loadImageKey_F = fieldIndex;
            }

            /// <summary>
            /// Blanks the tile and zeroes its key when the requested position differs, so the next
            /// UpdateViewImage always fetches anew.
            /// </summary>
            public void PreLoadImage(int col, int row, int time, int z)
            {
                if (!CheckImageKey(col, row, time, z))
                {
                    ViewImage = null;
                    loadImageKey_Col = 0;
                    loadImageKey_Row = 0;
                    loadImageKey_Time = 0;
                    loadImageKey_Z = 0;
                    loadImageKey_F = 0;
                }
            }

            /// <summary>
            /// Includes the tile's own fieldIndex, so a tile whose field number changed is treated
            /// as not loaded.
            /// </summary>
            private bool CheckImageKey(int col, int row, int time, int z)
            {
                return loadImageKey_Col == col && loadImageKey_Row == row && loadImageKey_Time == time && loadImageKey_Z == z && loadImageKey_F == fieldIndex;
            }

            /// <summary>
            /// Builds one display parameter per visible channel that has image data, taking either
            /// the automatic or the stored contrast, and merges them all into a single bitmap. It
            /// returns null when there is no image dictionary.
            /// </summary>
            private BitmapSource GetRBGImage(Dictionary<int, ImageData> imageDic, MeasurementDataProvider measurementData, ChannelSetting chSetting)
            {
                if (imageDic == null)
                    return null;

                var param = new List<IScreenImageParameter>();
                var image = new List<IImage>();

                var chList = measurementData.ViewSetting.GetViewChSettingList(chSetting, measurementData.MeasurementBlock);

                foreach (var item in chList)
                {
                    // The image dictionary is keyed by virtual channel number. Hidden channels and
                    // channels without data are left out of the merge.
                    if (item.Item2.IsVisible && imageDic.ContainsKey(item.Item1.VirtualCh.Number))
                    {
                        var imageData = imageDic[item.Item1.VirtualCh.Number];

                        double[] contrast;
                        if (item.Item2.IsAuto)
                        {
                            //メタ上のチャンネル情報を取得する
                            var metaCh = item.Item1.MetaCh;

                            // Bright-field and DIC channels use Skip mode, and every other optical
                            // method uses Otsu for the automatic contrast.
                            var mode = metaCh.OpticalMethod == OpticalMethodType.BrightField || metaCh.OpticalMethod == OpticalMethodType.DIC
                              ? AdjustmentOfContrast.Mode.Skip
                              : AdjustmentOfContrast.Mode.Otsu;

                            var c = AdjustmentOfContrast.GetContrastValueU16(
                                imageData.Data.ImageData,
                                imageData.Data.Width,
                                imageData.Data.Height,
                                imageData.Data.Stride,
                                Colors.Gray,
                                MeasurementContainerViewModel.AutoContrastAdjustParameter,
                                mode);

                            contrast = new double[] { c[0], c[1] };
                        }
                        else
                        {
                            contrast = new double[] { item.Item2.MinContrast, item.Item2.MaxContrast };
                        }

                        // With automatic contrast the gamma is fixed at 1, and the stored gamma
                        // applies only to manual settings.
                        param.Add(new ScreenImageParameter
                        {
                            MinContrast = contrast[0],
                            MaxContrast = contrast[1],
                            Color = item.Item2.Color,
                            Gamma = item.Item2.IsAuto ? 1 : item.Item2.GammaValue,
                            Mode = (int)item.Item2.ViewMode
                        });
                        image.Add(imageData.Data);
                    }
                }

                // The current bitmap is passed by ref so that MergeImage can reuse it or replace
                // it. It is null when the tile has no image or holds another bitmap type.
                WriteableBitmap viewImgae = this.viewImage as WriteableBitmap;
                ScreenImageManager.MergeImage(ref viewImgae, image, param, System.Windows.Application.Current.Dispatcher);
                return viewImgae;
            }
        }

        #endregion class


    }
}
