/*
 * Previews images while the user edits projection parameters: a Z range, a Z stack target, and the
 * field, Z and T indices of a selected well in a measurement block. The Z range setters (ZValue,
 * BottomZ, TopZ, ZStackTarget) write into the shared AnalysisZStack and call UpdateImage.
 * UpdateImage either starts the single BackgroundWorker or, if it is busy, merges the request into
 * preParameter and sets nextRun so the completion handler runs it again. Subclasses supply
 * UpdateImage_Main, which runs on the worker thread, and UpdateMouseLocationInfo. If the worker is
 * still running at Dispose, releasing the worker and events is deferred to its completion handler.
 * The nested image view models own their source images and render a colored preview on the UI
 * dispatcher.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.SettingInformation;
using Welbetor.LS.PFData.MetaData.Repository;
using Welbetor.LS.PFData.Shared;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.Region;
using Welbetor.LS.PF.ModelCommon;
using Channel = Welbetor.LS.PFData.MetaData.Channel;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 変換処理等の共通のViewModelクラス
    /// </summary>
    public abstract class AbstractProjectionParameterViewModel : Welbetor.LS.PF.ControlLibrary.ViewModelBase, IDisposable
    {
        #region privateメンバ
        
        // 画像ロードにかかる時間が長いため、スレッドで制御
        protected object imageLoadWorkerLockObj = new object();
        /// <summary>
        /// Set to true when a new request arrives while the worker is busy, or when Dispose runs
        /// during a load. It is cleared before each new run and is returned as the worker's result,
        /// so UpdateImage_Main can read it during a pass.
        /// </summary>
        protected bool isStop = false;
        /// <summary>
        /// Set when a request arrives while the worker is busy; worker_RunWorkerCompleted then runs
        /// UpdateImage again with preParameter. Dispose clears it so that no further run starts.
        /// </summary>
        protected bool nextRun = false;
        protected BackgroundWorker imageLoadWorker;
        /// <summary>
        /// Pending request flags in the order top, bottom, projection, forceAutoContrast, or null
        /// when nothing is queued. Queued requests are OR-merged so no flag is lost: while busy,
        /// (true,false,true,false) then (false,true,true,false) give (true,true,true,false).
        /// </summary>
        protected bool[] preParameter;
        /// <summary>
        /// Reset just before each worker run starts and set when that run completes, so a wait on
        /// it lasts until the current load finishes.
        /// </summary>
        protected AutoResetEvent loadImageAutoResetEvent = new AutoResetEvent(false); 
        protected bool isUpdateContrast = true;
        /// <summary>
        /// Starts signaled. Dispose blocks on it before looking at the worker, so disposal waits
        /// whenever it has been reset.
        /// </summary>
        protected ManualResetEvent changeContrastResetEvent = new ManualResetEvent(true);

        /// <summary>
        /// OKボタンEnable/Disable
        /// </summary>
        private bool isEnableOKButton = true;

        /// <summary>
        /// Zの最小値
        /// </summary>
        private int minZ = 1;
        /// <summary>
        /// Zの最大値
        /// </summary>
        private int maxZ = 1;

        /// <summary>
        /// DisposeDoWorkが終了したかどうか
        /// </summary>
        private bool doDisposeWorkerComplated = false;

        /// <summary>
        /// FieldMapView用のVM
        /// </summary>
        private FieldMapViewModel fieldMapViewModel = new FieldMapViewModel();
        /// <summary>
        /// ZIndex用のVM
        /// </summary>
        private ZIndexSelecterViewModel zIndexSelecterViewModel = new ZIndexSelecterViewModel();

        /// <summary>
        /// Field番号
        /// </summary>
        private int fIndex = 1;
        
        /// <summary>
        /// Z番号
        /// </summary>
        private int zIndex = 1;

        /// <summary>
        /// T番号
        /// </summary>
        private int tIndex = 1;
        
        /// <summary>
        /// キャンバス上のオペレーションが可能かどうか
        /// </summary>
        protected bool? canOperation = null;

        /// <summary>
        /// 画像を更新するかどうか
        /// </summary>
        private bool isUpdateImage = true;
        
        /// <summary>
        /// プレビュー画像を更新しているかどうか
        /// </summary>
        private bool doUpdatingImage = false;

        /// <summary>
        /// 画像表示絵のスケール
        /// </summary>
        private double imageScale = 1.0;

        /// <summary>
        /// LocationStr
        /// </summary>
        private string locationStr = "---, ---";

        /// <summary>
        /// intensityStr
        /// </summary>
        private string intensityStr = "---";
        #endregion

        #region コンストラクタ
        /// <summary>
        /// The handlers are attached once here and detached in Dispose_Main. RunWorkerCompleted is
        /// raised on the synchronization context that was current at RunWorkerAsync, which is the
        /// UI thread when a load is started from a property setter bound to the view.
        /// </summary>
        public AbstractProjectionParameterViewModel()
        {
            this.imageLoadWorker = new BackgroundWorker();
            this.imageLoadWorker.DoWork += new DoWorkEventHandler(worker_DoWork);
            this.imageLoadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }
        #endregion

        #region プロパティ

       /// <summary>
        /// ウィンドウプロバイダ
        /// </summary>
        public WindowItemProvider WindowItemProvider
        {
            get
            {
                // Reads the application-wide provider on every access instead of caching it, so it
                // always reflects the measurement currently shown.
                return AppProvider.Current.WindowItem;
            }
        }

        /// <summary>
        /// Null means operations have not been enabled yet, and the getter reports that as false.
        /// The first worker completion switches it to true.
        /// </summary>
        public bool CanOperation
        {
            get
            {
                if (this.canOperation == null)
                {
                    return false;
                }
                return this.canOperation.Value;
            }
            set
            {
                this.canOperation = value;
                this.RaisePropertyChanged("CanOperation");
            }
        }
     
        public bool DoUpdatingImage
        {
            get
            {
                return this.doUpdatingImage;
            }
            set
            {
                this.doUpdatingImage = value;
                this.RaisePropertyChanged("DoUpdatingImage");
            }
        }
        public bool IsEnableOKButton
        {
            get
            {
                return this.isEnableOKButton;
            }
            set
            {
                this.isEnableOKButton = value;
                RaisePropertyChanged("IsEnableOKButton");
            }
        }

        /// <summary>
        /// 投影方法
        /// </summary>
        private ProjectionType projectionType;

        public virtual ProjectionType ProjectionType
        {
            get
            {
                return projectionType;
            }
            set
            {
                this.projectionType = value;
                this.RaisePropertyChanged("ProjectionType");
            }
        }

        /// <summary>
        /// パラメータ
        /// </summary>
        private IProjectionParameter source;
        public virtual IProjectionParameter Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
                this.RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// ZStackのPropertyChanged通知用
        /// </summary>
        private AnalysisZStack zRange;
        /// <summary>
        /// Clears the cached zValue so that the next ZValue read rebuilds it from the new range's
        /// Min and Max. Every dependent property is raised so bindings re-read all of them.
        /// </summary>
        public AnalysisZStack ZRange
        {
            get
            {
                return zRange;
            }
            set
            {
                zRange = value;
                this.zValue = null;
                this.RaisePropertyChanged("ZRange");
                this.RaisePropertyChanged("ZValue");
                this.RaisePropertyChanged("TopZ");
                this.RaisePropertyChanged("BottomZ");
                this.RaisePropertyChanged("ZStackTarget");
            }
        }
        /// <summary>
        /// Zスタックの対象
        /// </summary>
        public ZStackTargetType ZStackTarget
        {
            get
            {
                // Reads straight from zRange, so ZRange must be assigned before this is bound or
                // read.
                return zRange.ZStackTarget;
            }
            set
            {
                // A change of target reloads top, bottom and projection images, but the
                // auto-contrast flag stays false. Assigning the current value does nothing.
                if (zRange.ZStackTarget != value)
                {
                    zRange.ZStackTarget = value;
                    this.RaisePropertyChanged("ZStackTarget");
                    this.UpdateImage(true, true, true, false);
                }
            }
        }

        /// <summary>
        /// スライダー用のプロパティ
        /// index:0:下限(subZ)
        /// index:1:上限(topZ)
        /// </summary>
        private List<int> zValue;

        /// <summary>
        /// Two-element slider value: [0] is the lower Z (ZStackRange.Min) and [1] is the upper Z
        /// (ZStackRange.Max). BottomZ and TopZ index into this same list.
        /// </summary>
        public List<int> ZValue
        {
            get
            {
                if (this.zValue == null)
                {
                    // Built lazily, on the first read and after each ZRange assignment, from the
                    // current ZStackRange bounds.
                    this.zValue = new List<int>() { this.zRange.ZStackRange.Min, this.zRange.ZStackRange.Max };
                }
                return this.zValue;
            }
            set
            {
                // 値が変更されたときのみ
                if (value != null && this.zValue != null && value.Count == this.zValue.Count
                    && this.zValue.Count == 2 && (this.zValue[0] != value[0] || this.zValue[1] != value[1]))
                {
                    // Reached only when the incoming list has two entries and differs from the
                    // cached one. Example: [3,8] to [3,10] changes only Max, so
                    // UpdateImage(true,false,true,false) reloads the top and projection images but
                    // not the bottom one. The incoming list instance replaces the cached one.
                    this.zValue = value;
                    bool updateBottom = false;
                    if (this.zRange.ZStackRange.Min != value[0])
                    {
                        this.zRange.ZStackRange.Min = value[0];
                        updateBottom = true;
                    }
                    bool updateTop = false;
                    if (this.zRange.ZStackRange.Max != value[1])
                    {
                        this.zRange.ZStackRange.Max = value[1];
                        updateTop = true;
                    }
                    this.RaisePropertyChanged("ZValue");
                    this.RaisePropertyChanged("BottomZ");
                    this.RaisePropertyChanged("TopZ");
                    // UpdateOKButton is virtual and is evaluated before the reload starts; the
                    // base version only enables the button.
                    this.UpdateOKButton();
                    // updateTop goes with index 1 (Max) and updateBottom with index 0 (Min). The
                    // projection image is requested every time because either bound changes it.
                    this.UpdateImage(updateTop, updateBottom, true, false);
                }
            }
        }

        /// <summary>
        /// 下限
        /// </summary>
        public int BottomZ
        {
            get
            {
                return this.ZValue[0];
            }
            set
            {
                // Compares against the stored range rather than the cached list. It then writes
                // both the range and ZValue[0] so the two stay equal, and reloads only the bottom
                // and projection images.
                if (this.zRange.ZStackRange.Min != value)
                {
                    this.zRange.ZStackRange.Min = value;
                    // ZValue is mutated in place (and built first if null), so the list bound to
                    // the slider keeps the same instance.
                    this.ZValue[0] = value;
                    this.RaisePropertyChanged("BottomZ");
                    this.RaisePropertyChanged("ZValue");
                    this.UpdateImage(false, true, true, false);
                }
            }
        }

        /// <summary>
        /// 上限
        /// </summary>
        public int TopZ
        {
            get
            {
                return ZValue[1];
            }
            set
            {
                // Mirrors BottomZ for the upper bound: the range Max and ZValue[1] are updated
                // together, and only the top and projection images are reloaded.
                if (this.zRange.ZStackRange.Max != value)
                {
                    this.zRange.ZStackRange.Max = value;
                    this.ZValue[1] = value;
                    this.RaisePropertyChanged("TopZ");
                    this.RaisePropertyChanged("ZValue");
                    this.UpdateImage(true, false, true, false);
                }
            }
        }
        /// <summary>
        /// ZMaxとZMinの下限
        /// </summary>
        public int MinZ
        {
            get
            {
                return minZ;
            }
            set
            {
                minZ = value;
                this.RaisePropertyChanged("MinZ");
            }
        }

        /// <summary>
        /// ZMaxとZMinの上限
        /// </summary>
        public int MaxZ
        {
            get
            {
                return maxZ;
            }
            set
            {
                maxZ = value;
                this.RaisePropertyChanged("MaxZ");
            }
        }

        /// <summary>
        /// MeasurementBlock
        /// </summary>
        private MeasurementBlock block;
        public MeasurementBlock Block
        {
            get { return block; }
            set
            {
                block = value;
                this.RaisePropertyChanged("Block");
            }
        }

        /// <summary>
        /// ContainerInfo
        /// </summary>
        private Tuple<SampleContainer, List<MeasurementWell>> containerInfo;
        public Tuple<SampleContainer, List<MeasurementWell>> ContainerInfo
        {
            get { return containerInfo; }
            set
            {
                containerInfo = value;
                this.RaisePropertyChanged("ContainerInfo");
            }
        }

        public FieldMapViewModel FieldMapViewModel
        {
            get
            {
                return fieldMapViewModel;
            }
            set
            {
                fieldMapViewModel = value;
                this.RaisePropertyChanged("FieldMapViewModel");
            }
        }

        public ZIndexSelecterViewModel ZIndexSelecterViewModel
        {
            get
            {
                return zIndexSelecterViewModel;
            }
            set
            {
                zIndexSelecterViewModel = value;
                this.RaisePropertyChanged("ZIndexSelecterViewModel");
            }
        }

        /// <summary>
        /// WellPosInfo
        /// </summary>
        private MeasurementWell selectWell;
        public MeasurementWell SelectWell
        {
            get { return selectWell; }
            set
            {
                selectWell = value;
                this.RaisePropertyChanged("SelectWell");
            }
        }

        /// <summary>
        /// FMax
        /// </summary>
        public int FMax
        {
            get
            {
                // Falls back to 1 when no well is selected, so field selectors always get an upper
                // bound of at least one.
                if (selectWell == null)
                {
                    return 1;
                }
                return selectWell.FieldCount;
            }
        }

        /// <summary>
        /// TMax
        /// </summary>
        public int TMax
        {
            get
            {
                // Needs both a selected well and a block; otherwise it reports a single time
                // point.
                if (selectWell == null || block == null)
                {
                    return 1;
                }
                return block.TMax;
            }
        }
        public bool IsEnableZIndex
        {
            get
            {
                // Reads the protocol of the viewed measurement on each access, so ViewMeasurement
                // must be set. The Z index is offered only when the channel setting targets
                // ThreeD.
                var ap = this.WindowItemProvider.ViewMeasurement.Protocol.Source;
                if (ap == null)
                {
                    return false;
                }
                if (ap.ChannelSetting.ZTarget == ZTargetEnum.ThreeD)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Field番号
        /// </summary>
        public int FIndex
        {
            get
            {
                return fIndex;
            }
            set
            {
                // Notifies only on a real change and does not reload images itself; ZIndex and
                // TIndex behave the same way.
                if (fIndex != value)
                {
                    fIndex = value;
                    RaisePropertyChanged("FIndex");
                }
            }
        }

        /// <summary>
        /// Z番号
        /// </summary>
        public int ZIndex
        {
            get { return zIndex; }
            set
            {
                if (zIndex != value)
                {
                    zIndex = value;
                    RaisePropertyChanged("ZIndex");
                }
            }
        }


        /// <summary>
        /// T番号
        /// </summary>
        public int TIndex
        {
            get { return tIndex; }
            set
            {
                if (tIndex != value)
                {
                    tIndex = value;
                    RaisePropertyChanged("TIndex");
                }
            }
        }

        /// <summary>
        /// chSetting
        /// </summary>
        private Channel ch;
        public Channel Ch
        {
            get { return ch; }
            set
            {
                ch = value;
                this.RaisePropertyChanged("Ch");
            }
        }

        /// <summary>
        /// プレビュー画像表示の更新の有無
        /// </summary>
        public bool IsUpdateImage
        {
            get
            {
                return isUpdateImage;
            }
            set
            {
                isUpdateImage = value;
                RaisePropertyChanged("IsUpdateImage");
            }
        }

        /// <summary>
        /// 画像表示絵のスケール
        /// </summary>
        public double ImageScale
        {
            get
            {
                return imageScale;
            }
            set
            {
                imageScale = value;
                RaisePropertyChanged("ImageScale");
            }
        }

        /// <summary>
        /// LocationStr
        /// </summary>
        public string LocationStr
        {
            get
            {
                return locationStr;
            }
            set
            {
                locationStr = value;
                RaisePropertyChanged("LocationStr");
            }
        }

        /// <summary>
        /// intensityStr
        /// </summary>
        public string IntensityStr
        {
            get
            {
                return intensityStr;
            }
            set
            {
                intensityStr = value;
                RaisePropertyChanged("IntensityStr");
            }
        }
#endregion

        #region メソッド

        /// <summary>
        /// チャンネルセットを設定
        /// </summary>
        /// <param name="chSetting"></param>
        protected void SetMeasurementBlock(ChannelSetting chSetting)
        {
            // With no viewed measurement, Block becomes null, and UpdateImage then returns without
            // loading anything.
            if (this.WindowItemProvider.ViewMeasurement != null)
            {
                this.Block = this.WindowItemProvider.ViewMeasurement.GetMeasurementBlock(chSetting);
            }
            else
            {
                this.Block = null;
            }
        }

        #region 2.x.x 資料変換
        protected void UpdateImage(bool doTopImage, bool doBottomImage, bool doProjectionImage, bool forceAutoContrast = false)
        {
            // Requests are dropped without being queued when preview updates are switched off, or
            // when there is no block, no well or no protocol source.
            if (IsUpdateImage == false || this.Block == null
                || this.SelectWell == null || this.WindowItemProvider.ViewMeasurement.Protocol.Source == null)
            {
                return;
            }

            if (imageLoadWorker.IsBusy == true)
            {
                // A load is already running, so the request is recorded under the lock that
                // worker_RunWorkerCompleted also uses when it takes preParameter.
                lock (imageLoadWorkerLockObj)
                {
                    this.nextRun = true;
                    if (this.preParameter == null)
                    {
                        this.preParameter = new bool[] { doTopImage, doBottomImage, doProjectionImage, forceAutoContrast };
                    }
                    else
                    {
                        // OR-merge with the already queued request: for example, a queued
                        // (false,true,true,false) combined with a new (true,false,false,true)
                        // becomes (true,true,true,true).
                        this.preParameter = new bool[] { (doTopImage || this.preParameter[0]),
                                                         (doBottomImage || this.preParameter[1]), 
                                                         (doProjectionImage || this.preParameter[2]), 
                                                        (forceAutoContrast || this.preParameter[3]) };
                    }
                    // Asks the running pass to stop early, since a newer request is waiting.
                    this.isStop = true;
                }
            }
            else
            {
                // The completion event is reset and both flags are cleared before the new run, so
                // state left over from the previous run does not carry into it.
                this.loadImageAutoResetEvent.Reset();
                this.isStop = false;
                this.nextRun = false;
                // The flags are boxed in the exact order that worker_DoWork unpacks them by index.
                this.imageLoadWorker.RunWorkerAsync(new object[] { doTopImage, doBottomImage, doProjectionImage, forceAutoContrast });
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so UpdateImage_Main must marshal any work on WPF objects
        /// to the dispatcher, as UpdateRBGImage does.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] parameter = e.Argument as object[];
            UpdateImage_Main((bool)parameter[0], (bool)parameter[1], (bool)parameter[2], (bool)parameter[3]);
            // Reports whether a stop was requested by the end of the pass.
            e.Result = isStop;
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The event is set before any rerun, so waiters are released for this run even if
            // another run follows immediately and resets it.
            loadImageAutoResetEvent.Set();
            if (nextRun == true)
            {
                bool doTopImage;
                bool doBottomImage;
                bool doProjectionImage;
                bool forceAutoContrast;
                // The queued flags are copied and preParameter is cleared under the lock, so a
                // request that arrives after this point starts a fresh merge instead of being
                // folded into the run taken here.
                lock (imageLoadWorkerLockObj)
                {
                    doTopImage = this.preParameter[0];
                    doBottomImage = this.preParameter[1];
                    doProjectionImage = this.preParameter[2];
                    forceAutoContrast = this.preParameter[3];
                    this.preParameter = null;
                }
                UpdateImage(doTopImage, doBottomImage, doProjectionImage, forceAutoContrast);
            }
            // The first completed load enables canvas operations.
            if (this.canOperation == null || this.canOperation.Value == false)
            {
                this.CanOperation = true;
            }
            //BGWorker完了してるかどうか
            if (doDisposeWorkerComplated)
            {
                // Dispose was called while this run was active, so the worker and events are
                // released now that the run has finished.
                Dispose_Main();
            }
        }

        /// <summary>
        /// Implemented by each projection dialog; it runs on the worker thread. The flags say which
        /// of the top, bottom and projection images to rebuild, and whether to force auto contrast.
        /// </summary>
        protected abstract void UpdateImage_Main(bool doTopImage, bool doBottomImage, bool doProjectionImage, bool forceAutoContrast);

        /// <summary>
        /// OKボタンの有無を更新
        /// </summary>
        protected virtual void UpdateOKButton()
        {
            // The base version always enables OK; being virtual, it can be overridden where a
            // range must be checked.
            this.IsEnableOKButton = true;
        }

        /// <summary>
        /// 自動コントラストの値を取得する
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        protected int[] GetAutoContrastValue(ImageViewModel image)
        {
            // Wraps the single image so that both overloads share the same contrast computation.
            return GetAutoContrastValue(new List<ImageViewModel> { image });
        }

        /// <summary>
        /// 自動コントラストの値を取得する
        /// [0]MinValue [1]MaxValue [2]GammaValue
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        protected int[] GetAutoContrastValue(List<ImageViewModel> imageList)
        {
            // Collects the first raw image buffer of each image view model; images without sources
            // add nothing. Width, height and stride come from the last image that had data, so all
            // images are expected to share one size. If none had data, an empty array with zero
            // sizes is passed on. The result is [0] min, [1] max, [2] gamma.
            List<IntPtr> list = new List<IntPtr>();

            int width = 0;
            int height = 0;
            int stride = 0;

            foreach (var item in imageList)
            {
                GetImageInfo(item, ref list, ref width, ref height, ref stride);
            }

            Welbetor.LS.PFAnalysis.Image.AdjustmentOfContrast.Mode mode;

            // Ch must be set. Confocal and epi-fluorescence channels use Otsu mode; all other
            // optical methods use Skip mode.
            if (this.Ch.OpticalMethod == OpticalMethodType.ConfocalFluorescence
                || this.Ch.OpticalMethod == OpticalMethodType.EpiFluorescence)
            {
                mode = Welbetor.LS.PFAnalysis.Image.AdjustmentOfContrast.Mode.Otsu;
            }
            else
            {
                mode = Welbetor.LS.PFAnalysis.Image.AdjustmentOfContrast.Mode.Skip;
            }

            return AdjustmentOfContrast.GetContrastValueU16(list.ToArray(), width, height, stride, mode);
        }

        /// <summary>
        /// 画像取得共通処理
        /// </summary>
        /// <param name="imageBlockViewModel"></param>
        /// <param name="list"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="stride"></param>
        protected void GetImageInfo(ImageViewModel imageBlockViewModel, ref List<IntPtr> list, ref int width, ref int height, ref int stride)
        {
            if (imageBlockViewModel.ViewImageSourceList != null && imageBlockViewModel.ViewImageSourceList.Count > 0)
            {
                //サイズを揃えるので、とりあえず一つ取得する
                var first = imageBlockViewModel.ViewImageSourceList.First();
                if (first != null)
                {
                    list.Add(first.ImageData);
                    width = first.Width;
                    height = first.Height;
                    stride = first.Stride;
                }
            }
        }

        /// <summary>
        /// Fieldの値を変更する
        /// </summary>
        /// <param name="fieldIndex"></param>
        /// <param name="changeVal"></param>
        protected void ChangeField(int fieldIndex, bool changeVal)
        {
            // The field changes only when changeVal is true; the FIndex setter then notifies only
            // if the value actually differs.
            if (changeVal == true)
            {
                FIndex = fieldIndex;
            }
        }

        /// <summary>
        /// Zの値を変更する
        /// </summary>
        /// <param name="zIndex"></param>
        /// <param name="changeVal"></param>
        protected void ChangeZ(int zIndex, bool changeVal)
        {   
            // Same rule as ChangeField: ZIndex is updated only when changeVal is true.
            if (changeVal == true)
            {
                ZIndex = zIndex;
            }
        }

        #endregion

        /// <summary>
        /// カーソル中心の座標を更新する
        /// </summary>
        public abstract void UpdateMouseLocationInfo(int x, int y);
        #endregion

        #region IDisposable メンバ
        public virtual void Dispose()
        {
            //BGWorker完了してるかどうか
            changeContrastResetEvent.WaitOne();
            if (imageLoadWorker.IsBusy)
            {
                // The worker is still running, so release is deferred: nextRun is cleared to stop
                // queued reruns, isStop asks the pass to end, and the flag lets
                // worker_RunWorkerCompleted call Dispose_Main.
                lock (imageLoadWorker)
                {
                    this.nextRun = false;
                    this.isStop = true;
                    doDisposeWorkerComplated = true;
                }
            }
            else
            {
                Dispose_Main();
            }
        }
        /// <summary>
        /// Dispose処理を実行する
        /// </summary>
        public virtual void Dispose_Main()
        {
            // Detaches both handlers before disposing the worker, so no completion callback
            // reaches this instance afterwards. The two events are disposed last.
            imageLoadWorker.DoWork -= new DoWorkEventHandler(worker_DoWork);
            imageLoadWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            imageLoadWorker.Dispose();
            loadImageAutoResetEvent.Dispose();
            changeContrastResetEvent.Dispose();
        }
        #endregion

        #region ImageViewModel
        /// <summary>
        /// Holds the source images for one preview and the bitmap rendered from them. It owns the
        /// source images: replacing or clearing the list disposes the old ones.
        /// </summary>
        public abstract class ImageViewModel : Welbetor.LS.PF.ControlLibrary.ViewModelBase, IDisposable
        {
            #region プロパティ
            /// <summary>
            /// chSetting
            /// </summary>
            private ChannelSetting chSetting;
            public ChannelSetting ChSetting
            {
                get { return this.chSetting; }
                set
                {
                    this.chSetting = value;
                    this.RaisePropertyChanged("ChSetting");
                }
            }

            /// <summary>
            /// 元となる画像ソース
            /// </summary>
            private List<IImage> viewImageSourceList;
            public List<IImage> ViewImageSourceList
            {
                get { return this.viewImageSourceList; }
                set
                {
                    // Every non-null image in the previous list is disposed before the
                    // replacement, so images from a replaced list must not be used afterwards.
                    // Assigning null releases them.
                    if (this.viewImageSourceList != null)
                    {
                        foreach (var viewImageSource in this.viewImageSourceList)
                        {
                            if (viewImageSource != null)
                            {
                                viewImageSource.Dispose();
                            }
                        }
                    }
                    this.viewImageSourceList = value;
                    this.RaisePropertyChanged("ViewImageSourceList");
                }
            }

            /// <summary>
            /// 表示する画像
            /// </summary>
            private BitmapSource viewImage;
            public BitmapSource ViewImage
            {
                get { return this.viewImage; }
                set
                {
                    this.viewImage = value;
                    this.RaisePropertyChanged("ViewImage");
                    // ImageWidth and ImageHeight are derived from the bitmap, so they are raised
                    // together with it.
                    this.RaisePropertyChanged("ImageWidth");
                    this.RaisePropertyChanged("ImageHeight");
                }
            }

            /// <summary>
            /// 画像サイズ
            /// </summary>
            /// <returns></returns>
            public int ImageWidth
            {
                get
                {
                    // Returns 1 rather than 0 when there is no bitmap; ImageHeight does the same.
                    if (this.viewImage == null)
                    {
                        return 1;
                    }
                    return this.viewImage.PixelWidth;
                }
            }

            /// <summary>
            /// 画像サイズ
            /// </summary>
            /// <returns></returns>
            public int ImageHeight
            {
                get
                {
                    if (this.viewImage == null)
                    {
                        return 1;
                    }
                    return this.viewImage.PixelHeight;
                }
            }
            #endregion

            #region メソッド
            /// <summary>
            /// 指定した元画像を、min→max、color変換してラベルとして扱う
            /// </summary>
            public void UpdateRBGImage(int min, int max, Color color)
            {
                // With no source images, the preview is cleared instead of being rendered.
                if (this.ViewImageSourceList == null || this.ViewImageSourceList.Count == 0)
                {
                    this.ViewImage = null;
                    return;
                }
                // Only the first source image is rendered.
                var image = this.ViewImageSourceList[0];
                // Linear mapping from min to max (gamma 1) in the given color, with Mode 0.
                var contrastParam = new ScreenImageParameter
                {
                    MinContrast = min,
                    MaxContrast = max,
                    Color = color,
                    Gamma = 1,
                    Mode = 0,
                };

                Func<BitmapSource> act = () =>
                {
                    if (this.ViewImageSourceList == null)
                    {
                        return null;
                    }
                    // この関数では画像を初期化しない。常に画像を引き継ぐので、必要な部分(Mergeなど)を書き換える
                    var work = this.viewImage as WriteableBitmap;
                    ScreenImageManager.MergeImage(ref work, new List<IImage> { image }, new List<IScreenImageParameter> { contrastParam });
                    return work;
                };

                // WPF bitmaps belong to the UI thread, so rendering runs there. Dispatcher.Invoke
                // blocks the caller, such as the worker thread, until it completes, and then the
                // result is assigned.
                this.ViewImage = Application.Current.Dispatcher.Invoke<BitmapSource>(act);
            }

            /// <summary>
            /// 切り出した座標に表示されている画像の値を取得
            /// </summary>
            public virtual double? GetImageValue(int x, int y)
            {
                if (this.ViewImageSourceList != null && this.ViewImageSourceList.Count > 0)
                {
                    // Reads the pixel value at (x, y) from the first source image; null means
                    // there is no source image.
                    return this.ViewImageSourceList.First()[x, y];
                }
                else
                {
                    return null;
                }
            }
            #endregion

            #region IDisposable メンバ

            public virtual void Dispose()
            {
                // Setting the list to null disposes every source image through the setter, and the
                // bitmap is then dropped.
                this.ViewImageSourceList = null;
                this.ViewImage = null;
            }
            #endregion
        }
        /// <summary>
        /// 元画像データ用クラス
        /// </summary>
        public class SourceImageViewModel : ImageViewModel
        {
            #region メソッド

            /// <summary>
            /// Imageを更新する
            /// </summary>
            /// <param name="provider"></param>
            /// <param name="block"></param>
            /// <param name="fIndex"></param>
            /// <param name="zIndex"></param>
            public virtual void UpdateImage(MeasurementDataProvider provider, MeasurementBlock block, int col, int row,
                int fIndex, int tIndex, int zIndex)
            {
                List<IImage> viewImageSource = null;
                // Fetches the image data for this block, well position (col, row), field, time
                // point, Z index and the channel setting.
                var imageBlockData = provider.GetImageDic(block, col, row, fIndex, tIndex, zIndex, ChSetting);
                if (imageBlockData != null)
                {
                    viewImageSource = new List<IImage>();
                    // Each ImageData entry contributes its Data image, in the dictionary's value
                    // order.
                    foreach (Welbetor.LS.PFAnalysis.Model.ImageData imagedata in imageBlockData.Values)
                    {
                        viewImageSource.Add(imagedata.Data);
                    }
                }
                
                // The assignment disposes the previous images. A null lookup result therefore
                // clears the preview's sources.
                this.ViewImageSourceList = viewImageSource;
            }
            #endregion
        }
        #endregion
    }
}
