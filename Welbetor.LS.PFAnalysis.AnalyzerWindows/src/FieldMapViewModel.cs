/*
 * Drives a WPF field map that shows the imaging fields of one selected well of a measurement block
 * and tracks which fields are selected. Initialize resets state and copies the container, block
 * and lens from the measurement data. It also builds a per-channel pixel-to-micrometre table, then
 * creates one FieldMapItemViewModel per field of the selected well. UpdateWellSize supplies the
 * pixel geometry of the host grid, and once both the items and the geometry exist each item is
 * positioned. Selection requests go through mode-keyed dispatch tables to single- or multi-select
 * logic; CanChangeValFunc can veto each change, and ChangeFieldAct reports it unless
 * suspendRaiseChangeField is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using System.Linq;
using Channel = Welbetor.LS.PFData.MetaData.Channel;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Positioning needs both Initialize (well and field data) and UpdateWellSize (pixel geometry);
    /// either order works, because each path calls UpdateFieldLocation and that method waits until
    /// both are present.
    /// </summary>
    public class FieldMapViewModel : ViewModelBase
    {
        /// <summary>
        /// Single selects the requested field and deselects all others, subject to
        /// CanChangeValFunc; Multi sets only the requested fields to the given value.
        /// </summary>
        public enum EMode
        {
            Single,
            Multi
        }

        /// <summary>
        /// Names the longer side of the well; the other axis is the one shrunk by ContainerScale,
        /// see ContainerWidthScale and ContainerHeightScale.
        /// </summary>
        public enum EScaleItem
        {
            Width,
            Height
        }

        #region Members

        /// <summary>
        /// Set while Initialize or UpdateSelectWell applies a selection, so RaiseChangeField stays
        /// quiet; each user saves and restores the prior value so nested calls don't clear it
        /// early.
        /// </summary>
        private bool suspendRaiseChangeField = false;
        /// <summary>
        /// One dispatch table per argument shape of SelectField, each keyed by mode and filled in
        /// the constructor; every EMode value needs an entry or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<EMode, Action<FieldMapItemViewModel, bool>> selectFieldFuncDic_VM;
        private Dictionary<EMode, Action<int, bool>> selectFieldFuncDic_Int;
        private Dictionary<EMode, Action<HashSet<int>, bool>> selectFieldFuncDic_List;

        private EMode mode = EMode.Single;
        private MeasurementDataProvider measurementData = null;
        private SampleContainer container = null;
        private EScaleItem containerScaleType = EScaleItem.Width;
        private MeasurementBlock block = null;
        /// <summary>
        /// Caches whether a well has any "Error" measurement log, so CheckUpdateField queries the
        /// source once per well; ResetItem clears it.
        /// </summary>
        private Dictionary<MeasurementWell, bool> hasErrorDic = new Dictionary<MeasurementWell, bool>();

        /// <summary>
        /// グリッド図形の表示サイズ[mm]
        /// </summary>
        private double containerScale = 1.0;
        /// <summary>
        /// ピクセルをμmに変換するための辞書　Dictionary<チャンネル, 変換値>
        /// </summary>
        private Dictionary<int, double> pixelToUmDic = new Dictionary<int, double>();
        /// <summary>
        /// Lens of the block's first channel; its magnification is used for the pixel conversion of
        /// every channel.
        /// </summary>
        private ObjectiveLens lens = null;
        /// <summary>
        /// GUI上で選択されているウエル
        /// </summary>
        private MeasurementWell selectWell = null;
        /// <summary>
        /// Fieldのロケーション変更通知用のデリゲート
        /// </summary>
        public Action<int, bool> changeFieldAct = (field, changeVal) => { };
        /// <summary>
        /// Fieldのセレクトを操作できるかどうかを判断するFunc
        /// </summary>
        public Func<int, bool, bool> canChangeValFunc = (field, changeVal) => true;

        /// <summary>
        /// Built per selected well by GetFieldViewModel; null while no well, block or source is
        /// available, which makes the selection and layout methods return early.
        /// </summary>
        private List<FieldMapItemViewModel> fieldList = null;
        /// <summary>
        /// Host grid geometry in pixels from UpdateWellSize; all four must have a value before
        /// UpdateFieldLocation positions anything.
        /// </summary>
        private double? wellStartMarginX = null;
        private double? wellStartMarginY = null;
        private double? wellWidth_pix = null;
        private double? wellHeight_pix = null;

        /// <summary>
        /// Field fills use red and green at alpha 75 of 255, so the well drawing shows through;
        /// borders use the opaque brushes below.
        /// </summary>
        private System.Windows.Media.Brush selectedColor = new SolidColorBrush(new Color() { A = 75, R = Colors.Red.R, G = Colors.Red.G, B = Colors.Red.B });
        private System.Windows.Media.Brush unselectedColor = new SolidColorBrush(new Color() { A = 75, R = Colors.Green.R, G = Colors.Green.G, B = Colors.Green.B });

        private System.Windows.Media.Brush selectedBorderColor = Brushes.Red;
        private System.Windows.Media.Brush unselectedBorderColor = Brushes.Green;

        /// <summary>
        /// Invoked by ResetItem on each Initialize; the default does nothing.
        /// </summary>
        private Action setGUIInfoAction = () => { };

        /// <summary>
        /// Zoom factor of the map; values above 1 turn the scroll bars on, and Initialize resets it
        /// to 1 when the block changes.
        /// </summary>
        private double scale = 1.0;
        private double scaleMax = 50.0;
        private double scaleStep = 0.1;

        #endregion

        #region Properties

        public LogProvider Logger
        {
            get
            {
                return AppProvider.Current.Logger;
            }
        }
        /// <summary>
        /// A new mode takes effect on the next SelectField call; fields already selected keep their
        /// state.
        /// </summary>
        public EMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
                RaisePropertyChanged("Mode");
            }
        }
        public MeasurementDataProvider MeasurementData
        {
            get
            { return measurementData; }
            set
            {
                measurementData = value;
                RaisePropertyChanged("MeasurementData");
            }
        }
        public SampleContainer Container
        {
            get
            { return container; }
            set
            {
                container = value;
                RaisePropertyChanged("Container");
                RaisePropertyChanged("Shape");
                RaisePropertyChanged("WellWidth");
                RaisePropertyChanged("WellHeight");
            }
        }
        /// <summary>
        /// Falls back to Generic, as WellWidth and WellHeight fall back to 1.0, so these getters
        /// don't dereference a missing container.
        /// </summary>
        public ShapeType Shape
        {
            get
            {
                if (container == null)
                { return ShapeType.Generic; }
                return container.Shape;
            }
        }
        public double WellWidth
        {
            get
            {
                if (container == null)
                { return 1.0; }
                return container.WellWidth;
            }
        }
        public double WellHeight
        {
            get
            {
                if (container == null)
                { return 1.0; }
                return container.WellHeight;
            }
        }
        /// <summary>
        /// Ratio of the shorter well side to the longer one, from 0 to 1; setting it re-raises
        /// every derived size so the view re-measures.
        /// </summary>
        public double ContainerScale
        {
            get
            { return containerScale; }
            set
            {
                containerScale = value;
                RaisePropertyChanged("ContainerScale");
                RaisePropertyChanged("ContainerWidthScale");
                RaisePropertyChanged("ContainerHeightScale");
                RaisePropertyChanged("BackGroundWellWidth");
                RaisePropertyChanged("BackGroundWellHeight");
            }
        }
        public EScaleItem ContainerScaleType
        {
            get
            {
                return containerScaleType;
            }
            set
            {
                containerScaleType = value;
                RaisePropertyChanged("ContainerScaleType");
                RaisePropertyChanged("ContainerWidthScale");
                RaisePropertyChanged("ContainerHeightScale");
                RaisePropertyChanged("BackGroundWellWidth");
                RaisePropertyChanged("BackGroundWellHeight");
            }
        }
        /// <summary>
        /// Width is scaled only when height is the longer side: a 120 by 80 well gives scale 0.667
        /// with type Width, so this stays 1.0 and ContainerHeightScale returns 0.667.
        /// </summary>
        public double ContainerWidthScale
        {
            get
            {
                if (ContainerScaleType == EScaleItem.Height)
                {
                    return containerScale;
                }
                return 1.0;
            }
        }
        public double ContainerHeightScale
        {
            get
            {
                if (ContainerScaleType == EScaleItem.Width)
                {
                    return containerScale;
                }
                return 1.0;
            }
        }
        public MeasurementBlock Block
        {
            get
            { return block; }
            set
            {
                block = value;
                RaisePropertyChanged("Block");
            }
        }
        public ObjectiveLens Lens
        {
            get
            { return lens; }
            set
            {
                lens = value;
                RaisePropertyChanged("Lens");
                RaisePropertyChanged("Magnification");
                RaisePropertyChanged("MagInfo");
            }
        }
        /// <summary>
        /// Defaults to 10 when no lens is known, and that value then also feeds the pixel
        /// conversion in Initialize; MagInfo formats it with one decimal, e.g. "10.0 x".
        /// </summary>
        public double Magnification
        {
            get
            {
                if (lens == null)
                { return 10; }
                return lens.Magnification;
            }
        }
        public string MagInfo
        { get { return Magnification.ToString("0.0") + " x"; } }
        public MeasurementWell SelectWell
        {
            get
            {
                return selectWell;
            }
            set
            {
                selectWell = value;
                RaisePropertyChanged("SelectWell");
            }
        }
        public Dictionary<int, double> PixelToUmDic
        {
            get
            {
                return pixelToUmDic;
            }
            set
            {
                pixelToUmDic = value;
                RaisePropertyChanged("PixelToUmDic");
            }
        }
        public List<FieldMapItemViewModel> FieldList
        {
            get
            {
                return fieldList;
            }
            set
            {
                fieldList = value;
                RaisePropertyChanged("FieldList");
            }
        }
        /// <summary>
        /// Receives the field index and new selected state for each change made outside a suspended
        /// section; ResetItem sets it to null, and RaiseChangeField checks for that.
        /// </summary>
        public Action<int, bool> ChangeFieldAct
        {
            get
            {
                return changeFieldAct;
            }
            set
            {
                changeFieldAct = value;
                RaisePropertyChanged("ChangeFieldAct");
            }
        }
        /// <summary>
        /// Asked before each selection change with the field index and requested state; returning
        /// false leaves that field unchanged and raises nothing.
        /// </summary>
        public Func<int, bool, bool> CanChangeValFunc
        {
            get
            {
                return canChangeValFunc;
            }
            set
            {
                canChangeValFunc = value;
                RaisePropertyChanged("CanChangeValFunc");
            }
        }
        public Brush SelectedColor
        {
            get
            {
                return selectedColor;
            }
            set
            {
                selectedColor = value;
                RaisePropertyChanged("SelectedColor");
            }
        }
        public Brush UnselectedColor
        {
            get
            {
                return unselectedColor;
            }
            set
            {
                unselectedColor = value;
                RaisePropertyChanged("UnselectedColor");
            }
        }
        public Brush SelectedBorderColor
        {
            get
            {
                return selectedBorderColor;
            }
            set
            {
                selectedBorderColor = value;
                RaisePropertyChanged("SelectedBorderColor");
            }
        }
        public Brush UnselectedBorderColor
        {
            get
            {
                return unselectedBorderColor;
            }
            set
            {
                unselectedBorderColor = value;
                RaisePropertyChanged("UnselectedBorderColor");
            }
        }
        public Action SetGUIInfoAction
        {
            get
            {
                return setGUIInfoAction;
            }
            set
            {
                setGUIInfoAction = value;
                RaisePropertyChanged("SetGUIInfoAction");
            }
        }
        /// <summary>
        /// グリッドの親グリッドからピクセルオフセットX
        /// </summary>
        public double? WellStartMarginX
        {
            get
            {
                return wellStartMarginX;
            }
            set
            {
                wellStartMarginX = value;
                RaisePropertyChanged("WellStartMargineX");
                RaisePropertyChanged("BackGroundWellWidth");
            }
        }
        /// <summary>
        /// グリッドの親グリッドからピクセルオフセットY
        /// </summary>
        public double? WellStartMarginY
        {
            get
            {
                return wellStartMarginY;
            }
            set
            {
                wellStartMarginY = value;
                RaisePropertyChanged("WellStartMargineY");
                RaisePropertyChanged("BackGroundWellHeight");
            }
        }
        /// <summary>
        /// GUIグリッドの幅[pixel]
        /// </summary>
        public double? WellWidth_pix
        {
            get
            {
                return wellWidth_pix;
            }
            set
            {
                wellWidth_pix = value;
                RaisePropertyChanged("WellWidth_pix");
                RaisePropertyChanged("WellCenterX");
                RaisePropertyChanged("BackGroundWellWidth");
            }
        }
        /// <summary>
        /// GUIグリッドの高さ[pixel]
        /// </summary>
        public double? WellHeight_pix
        {
            get
            {
                return wellHeight_pix;
            }
            set
            {
                wellHeight_pix = value;
                RaisePropertyChanged("WellHeight_pix");
                RaisePropertyChanged("WellCenterY");
                RaisePropertyChanged("BackGroundWellHeight");
            }
        }
        /// <summary>
        /// GUIグリッドの中心X
        /// </summary>
        public double WellCenterX
        {
            // Half the grid width in pixels, or 0 until UpdateWellSize supplies it.
            get
            {
                if (wellWidth_pix == null)
                { return 0; }
                return wellWidth_pix.Value / 2;
            }
        }
        /// <summary>
        /// GUIグリッドの中心Y
        /// </summary>
        public double WellCenterY
        {
            get
            {
                if (WellHeight_pix == null)
                { return 0; }
                return WellHeight_pix.Value / 2;
            }
        }
        /// <summary>
        /// GUI上のにおけるサンプル容器のグリッド領域の幅[pixel]
        /// </summary>
        public double BackGroundWellWidth
        {
            // Scales only the inner area between the two margins and adds the margins back: 400 px
            // width, 20 px margin and width scale 1 give 400, while a 400 px height with scale
            // 0.667 gives 360 × 0.667 + 40 = 280. Returns 0 until both size and margin are set.
            get
            {
                if (wellWidth_pix == null || WellStartMarginX == null)
                { return 0; }
                return (WellWidth_pix.Value - (WellStartMarginX.Value * 2.0)) * ContainerWidthScale + (WellStartMarginX.Value * 2.0);
            }
        }
        /// <summary>
        /// GUI上のにおけるサンプル容器のグリッド領域の高さ[pixel]
        /// </summary>
        public double BackGroundWellHeight
        {
            get
            {
                if (WellHeight_pix == null || WellStartMarginY == null)
                { return 0; }
                return (WellHeight_pix.Value - (WellStartMarginY.Value * 2.0)) * ContainerHeightScale + (WellStartMarginY.Value * 2.0);
            }
        }

        public double Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
                RaisePropertyChanged("Scale");
                RaisePropertyChanged("ScrollBarVisibility");
            }
        }
        public double ScaleMax
        {
            get
            {
                return scaleMax;
            }
            set
            {
                scaleMax = value;
                RaisePropertyChanged("ScaleMax");
            }
        }

        public double ScaleStep
        {
            get
            {
                return scaleStep;
            }
            set
            {
                scaleStep = value;
                RaisePropertyChanged("ScaleStep");
            }
        }

        /// <summary>
        /// Scroll bars show only when zoomed in beyond 1; at 1 or below they are disabled rather
        /// than hidden.
        /// </summary>
        public ScrollBarVisibility ScrollBarVisibility
        {
            get
            {
                if (Scale > 1)
                {
                    return ScrollBarVisibility.Visible;
                }
                return ScrollBarVisibility.Disabled;
            }
        }

        #endregion

        #region Methods

        public FieldMapViewModel()
        {
            // In Single mode every entry ignores setVal and selects the target while deselecting
            // the rest; Multi passes setVal through.
            selectFieldFuncDic_VM = new Dictionary<EMode, Action<FieldMapItemViewModel, bool>>()
            {
                {EMode.Single, (target, setVal) => SelectField_Single(target) },
                {EMode.Multi, (target, setVal) => SelectField_Multi(target, setVal) }
            };

            selectFieldFuncDic_Int = new Dictionary<EMode, Action<int, bool>>()
            {
                {EMode.Single, (target, setVal) => SelectField_Single(target) },
                {EMode.Multi, (target, setVal) => SelectField_Multi(target, setVal) }
            };

            // Single uses the lowest index of the set, so {5, 1, 3} selects field 1; SelectField
            // has already rejected an empty set, on which Min would throw.
            selectFieldFuncDic_List = new Dictionary<EMode, Action<HashSet<int>, bool>>()
            {
                {EMode.Single, (target, setVal) => SelectField_Single(target.Min()) },
                {EMode.Multi, (target, setVal) => SelectField_Multi(target, setVal) }
            };
        }

        /// <summary>
        /// Runs the base Initialize, then applies the given selection with notifications
        /// suppressed, so preselected fields don't reach ChangeFieldAct; a null set skips
        /// selection.
        /// </summary>
        public void Initialize(MeasurementDataProvider measurementData, MeasurementWell selectWell, IEnumerable<int> ignoreFieldList, HashSet<int> selectedFieldList, EMode mode, Action<int, bool> changeFieldAct)
        {
            Initialize(measurementData, selectWell, ignoreFieldList, mode, changeFieldAct);
            if (selectedFieldList != null)
            {
                bool bak = this.suspendRaiseChangeField;
                this.suspendRaiseChangeField = true;
                SelectField(selectedFieldList, true);
                this.suspendRaiseChangeField = bak;
            }
        }
        /// <summary>
        /// Same as the set overload but for a single field index; a null index skips selection.
        /// </summary>
        public void Initialize(MeasurementDataProvider measurementData, MeasurementWell selectWell, IEnumerable<int> ignoreFieldList, int? selectedField, EMode mode, Action<int, bool> changeFieldAct)
        {
            Initialize(measurementData, selectWell, ignoreFieldList, mode, changeFieldAct);
            if (selectedField != null)
            {
                bool bak = this.suspendRaiseChangeField;
                this.suspendRaiseChangeField = true;
                SelectField(selectedField.Value, true);
                this.suspendRaiseChangeField = bak;
            }
        }
        /// <summary>
        /// Needs a non-null measurementData, since its block and source are read directly. Order
        /// matters: ResetItem clears the previous well first, and the container and block are
        /// stored before the well scale and pixel table are derived from them. UpdateSelectWell
        /// runs last because GetFieldViewModel reads Block and pixelToUmDic.
        /// </summary>
        public void Initialize(MeasurementDataProvider measurementData, MeasurementWell selectWell, IEnumerable<int> ignoreFieldList, EMode mode, Action<int, bool> changeFieldAct)
        {
            bool bak = this.suspendRaiseChangeField;
            this.suspendRaiseChangeField = true;

            ResetItem();

            // Compares against the block from the previous call, before Block is overwritten
            // below, so zoom is kept when reinitializing on the same block and reset to 1 on a new
            // one.
            if (Block != measurementData.MeasurementBlock)
            {
                Scale = 1.0;
            }

            MeasurementData = measurementData;
            Container = measurementData.Source == null ? null : measurementData.Source.SampleContainer;
            Block = measurementData.MeasurementBlock;
            Mode = mode;
            ChangeFieldAct = changeFieldAct;

            // Stores the shorter-to-longer side ratio and names the longer side: a 120 by 80 well
            // gives 0.667 and Width, and a square well takes the else branch with 1.0 and Height.
            if (Container != null)
            {
                if (container.WellWidth > container.WellHeight)
                {
                    ContainerScale = (container.WellHeight / container.WellWidth);
                    ContainerScaleType = EScaleItem.Width;
                }
                else
                {
                    ContainerScale = (container.WellWidth / container.WellHeight);
                    ContainerScaleType = EScaleItem.Height;
                }
            }
            if (block != null)
            {
                Channel firstCh = block.ChannelList.FirstOrDefault();
                Lens = firstCh == null ? null : firstCh.ObjectiveLens;
                foreach (Channel ch in block.ChannelList)
                {
                    // With a 6.5 μm sensor pixel, magnification 10 and binning 2, one image pixel
                    // is 6.5 / 10 × 2 = 1.3 μm. Dictionary.Add throws if ChannelList repeats a
                    // channel index; entries from earlier calls were already removed by ResetItem.
                    double sensorPixelSize = ch.Camera.CameraPixelSizeX;
                    int binning = ch.Binning;
                    //pixel⇒μmに変換するには以下のように計算する
                    //センサピクセルサイズ(μm)/採光倍率×Binning
                    pixelToUmDic.Add(ch.Index, (sensorPixelSize / Magnification) * binning);
                }
            }
            // With the block set, a non-null well passes the checks and its field list is rebuilt,
            // because ResetItem left SelectWell null; a null well returns early with FieldList
            // still null.
            UpdateSelectWell(selectWell);
            UpdateVisibleField(ignoreFieldList);

            // Restores the saved value instead of writing false, so notifications stay suppressed
            // if a caller had already suspended them.
            this.suspendRaiseChangeField = bak;
        }

        /// <summary>
        /// Clears everything tied to the previous well before Initialize reloads; the error cache
        /// goes too, since it is keyed by wells of the old data.
        /// </summary>
        private void ResetItem()
        {
            ContainerScale = 1.0;
            SetGUIInfoAction();
            pixelToUmDic.Clear();
            Lens = null;
            ChangeFieldAct = null;
            SelectWell = null;
            FieldList = null;
            hasErrorDic.Clear();
        }
        /// <summary>
        /// Switches wells without re-running Initialize. Ignored fields and the given selection are
        /// applied even when UpdateSelectWell kept the old field list, and the selection raises no
        /// ChangeFieldAct.
        /// </summary>
        public void UpdateSelectWell(MeasurementWell selectWell, IEnumerable<int> ignoreFieldList, int? selectedField)
        {
            if (Block == null)
            { return; }

            UpdateSelectWell(selectWell);
            UpdateVisibleField(ignoreFieldList);

            if (selectedField != null)
            {
                bool bak = this.suspendRaiseChangeField;
                this.suspendRaiseChangeField = true;

                SelectField(selectedField.Value, true);

                this.suspendRaiseChangeField = bak;
            }
        }
        /// <summary>
        /// Rebuilds the field list only when the block is set, the well differs from the current
        /// one and CheckUpdateField does not allow reuse. On reuse SelectWell keeps pointing at the
        /// previous well and the existing items stay in place.
        /// </summary>
        public void UpdateSelectWell(MeasurementWell selectWell)
        {
            if (Block == null ||
                this.SelectWell == selectWell ||
                !CheckUpdateField(this.SelectWell, selectWell))
            {
                return;
            }

            SelectWell = selectWell;

            // SelectWell is already updated here, so a null well or missing source clears the list
            // but still records the new selection.
            if (measurementData == null || measurementData.Source == null || selectWell == null)
            {
                FieldList = null;
                return;
            }
            // Positions the new items right away if UpdateWellSize has already supplied geometry;
            // otherwise the next UpdateWellSize does it.
            FieldList = GetFieldViewModel();
            UpdateFieldLocation();
        }

        /// <summary>
        /// Returns false, meaning the current items can be reused, only when Block.IsSameField
        /// holds, both wells exist, their FieldCount and BaseFieldCount match, the list has
        /// FieldCount items and neither well has error logs. Any exception is logged and yields
        /// true, so the list is rebuilt.
        /// </summary>
        private bool CheckUpdateField(MeasurementWell oldSelectWell, MeasurementWell newSelectWell)
        {
            bool ret = true;

            //以下の条件すべてに該当すればFieldListの作り直しをスキップする

            try
            {
                //・同一フィールドであること
                if (Block.IsSameField)
                {
                    //・エラーが発生していないこと
                    if (oldSelectWell != null && !this.hasErrorDic.ContainsKey(oldSelectWell))
                    {
                        // Looks up each well's "Error" log entries by column and row once and
                        // caches the result; both wells are cached before the comparison below, so
                        // its dictionary lookups find their keys.
                        List<MeasurementLog> log = measurementData.Source.GetMeasurementLogList("Error", oldSelectWell.Well.Column, oldSelectWell.Well.Row);
                        this.hasErrorDic[oldSelectWell] = log.Count > 0;
                    }
                    if (newSelectWell != null && !this.hasErrorDic.ContainsKey(newSelectWell))
                    {
                        List<MeasurementLog> log = measurementData.Source.GetMeasurementLogList("Error", newSelectWell.Well.Column, newSelectWell.Well.Row);
                        this.hasErrorDic[newSelectWell] = log.Count > 0;
                    }
                    //・Fieldの個数が前回から変更がなく、gui上のフィールドの個数と一致していること
                    if (oldSelectWell != null && newSelectWell != null &&
                        oldSelectWell.FieldCount == newSelectWell.FieldCount &&
                        oldSelectWell.BaseFieldCount == newSelectWell.BaseFieldCount &&
                        fieldList != null && fieldList.Count == newSelectWell.FieldCount)
                    {
                        if (false == this.hasErrorDic[oldSelectWell] && false == this.hasErrorDic[newSelectWell])
                        {
                            ret = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logger is read from AppProvider.Current on each access; the null check keeps a
                // missing logger from throwing inside the catch.
                if (Logger != null)
                { Logger.Write(this, new TraceLog(e.ToString())); }
            }
            return ret;
        }

        /// <summary>
        /// First keeps one image per field index from the block's image list for this well, then
        /// queries each index from 1 to FieldCount that is still missing on its own. Items keep
        /// that order, so fields found by the second loop come after the rest. Every channel met
        /// needs an entry in pixelToUmDic, or the lookup throws.
        /// </summary>
        private List<FieldMapItemViewModel> GetFieldViewModel()
        {
            // Without a protocol source an empty ChannelSetting is used.
            ChannelSetting channelSetting = this.MeasurementData.Protocol.Source != null ? this.MeasurementData.Protocol.Source.ChannelSetting : new ChannelSetting();

            // Only the two 3-D block types pass 1 as the Z-stack argument; every other type passes
            // null.
            int? zStackBase = (Block.Type == MeasurementBlockType.ThreeD_Same_Z || Block.Type == MeasurementBlockType.ThreeD_Each_Z) ? 1 : default(Nullable<int>);

            List<ImageInfo> imageInfoList = MeasurementDataProvider.GetImageInfoListFromMeasurementBlock(block, channelSetting, selectWell.Well.Column, selectWell.Well.Row, null, 1, zStackBase);

            HashSet<int> viewFieldIndex = new HashSet<int>();
            List<FieldMapItemViewModel> ret = new List<FieldMapItemViewModel>();
            //imageInfoのFieldを持ってくる。Zスタックのゼロ面を使用する前提なので表示用のImageInfoとしてはZスタックの影響を受けない。
            for (int i = 0; i < imageInfoList.Count; i++)
            {
                ImageInfo imageInfo = imageInfoList[i];
                // The first image for a field index wins; images from further channels of the same
                // field are skipped, though each one is still disposed below.
                if (false == viewFieldIndex.Contains(imageInfo.FieldIndex))
                {
                    FieldMapItemViewModel item = new FieldMapItemViewModel();
                    item.Initialize(this, imageInfo, pixelToUmDic[imageInfo.Ch]);
                    ret.Add(item);
                    viewFieldIndex.Add(imageInfo.FieldIndex);
                }
                imageInfo.Dispose();
            }
            //imageInfo以外のFieldを持ってくる。　連番的に欠損しているFieldをImageInfoから詰めてvmを作る
            for (int i = 1; i <= selectWell.FieldCount; i++)
            {
                // A field index with no image gets no item, so FieldList can hold fewer than
                // FieldCount items, and CheckUpdateField then does not reuse it.
                if (false == viewFieldIndex.Contains(i))
                {
                    List<ImageInfo> lostImageInfo = MeasurementDataProvider.GetImageInfoListFromMeasurementBlock(block, channelSetting, selectWell.Well.Column, selectWell.Well.Row, i, 1, null, null);
                    // Only the first returned image builds the item; all returned images are
                    // disposed afterwards.
                    if (lostImageInfo.Count > 0)
                    {
                        ImageInfo imageInfo = lostImageInfo[0];
                        FieldMapItemViewModel item = new FieldMapItemViewModel();
                        item.Initialize(this, imageInfo, pixelToUmDic[imageInfo.Ch]);
                        ret.Add(item);
                        viewFieldIndex.Add(imageInfo.FieldIndex);
                        for (int j = 0; j < lostImageInfo.Count; j++)
                        {
                            lostImageInfo[j].Dispose();
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// FieldMapを表示しないFieldに対してイベントを発火させないマーキング処理
        /// </summary>
        /// <param name="ignoreFieldList"></param>
        private void UpdateVisibleField(IEnumerable<int> ignoreFieldList)
        {
            // Nothing to mark until a field list exists; Initialize and UpdateSelectWell call this
            // right after building it.
            if (fieldList == null)
            { return; }

            Func<int, bool> isVisibleFunc;
            if (ignoreFieldList == null)
            {
                isVisibleFunc = val => true;
            }
            else
            {
                // The lambda keeps the caller's sequence and searches it once per item, so a
                // lazily evaluated sequence is enumerated once per field; a null list makes every
                // field visible.
                isVisibleFunc = val => !ignoreFieldList.Contains(val);
            }
            foreach (FieldMapItemViewModel item in fieldList)
            {
                item.IsVisible = isVisibleFunc(item.Index);
            }
        }

        /// <summary>
        /// GUI上の親グリッドからのオフセットで絶対位置をオフセット分ずらす
        /// </summary>
        private void UpdateFieldLocation()
        {
            //ロケーション系が足りていなければ処理しない
            if (fieldList == null ||
                !wellStartMarginX.HasValue ||
                !wellStartMarginY.HasValue ||
                !wellWidth_pix.HasValue ||
                !wellHeight_pix.HasValue)
            {
                // Returns until a field list and the full grid geometry both exist; whichever of
                // UpdateSelectWell or UpdateWellSize comes second triggers the layout.
                return;
            }

            //シャーレは横長も縦長も想定
            double gridSize = (WellWidth > WellHeight ? WellWidth : WellHeight);
            //pixel-um
            double gridPixelSize = (wellWidth_pix.Value - (wellStartMarginX.Value * 2.0)) / (gridSize * 1000.0);
            //x、yの親から見た座標と何μmに当たるかを引数に渡し、fieldをx、yのピクセルに対して何μmが親のグリッドに配置されているかを算出しGUIを調整する
            double wellCenterOffset = (this.WellStartMarginX.Value + (this.WellWidth_pix.Value - this.BackGroundWellWidth) / 2.0);
            // gridPixelSize is pixels per micrometre along the longer well side, with the
            // dimensions multiplied by 1000 as millimetres: 360 inner pixels over a 120 mm side
            // gives 0.003. Each offset is where the scaled well area starts inside the host grid,
            // the margin plus half the space removed by scaling: 20 + (400 − 280) / 2 = 80 on the
            // shrunk axis and just the margin on the longer one.
            double hellCenterOffset = this.WellStartMarginY.Value + (this.WellHeight_pix.Value - this.BackGroundWellHeight) / 2.0;

            foreach (FieldMapItemViewModel item in fieldList)
            {
                item.UpdateGUILocation(gridPixelSize, wellCenterOffset, hellCenterOffset);
            }
        }

        /// <summary>
        /// 生成するフィールドであるGridの大きさを変更するメソッド
        /// </summary>
        /// <param name="marginX"></param>
        /// <param name="marginY"></param>
        /// <param name="guiWidth"></param>
        /// <param name="guiHeight"></param>
        public void UpdateWellSize(double marginX, double marginY, double guiWidth, double guiHeight)
        {
            // Non-positive values become null, which stops UpdateFieldLocation, so a zero margin
            // or an unmeasured grid leaves items where they were.
            WellStartMarginX = marginX > 0 ? marginX : default(Nullable<double>);
            WellStartMarginY = marginY > 0 ? marginY : default(Nullable<double>);
            WellWidth_pix = guiWidth > 0 ? guiWidth : default(Nullable<double>);
            WellHeight_pix = guiHeight > 0 ? guiHeight : default(Nullable<double>);
            UpdateFieldLocation();
        }
        /// <summary>
        /// Clears the geometry without re-laying out items; positions stay until the next
        /// UpdateWellSize.
        /// </summary>
        public void ResetWellSize()
        {
            WellStartMarginX = default(Nullable<double>);
            WellStartMarginY = default(Nullable<double>);
            WellWidth_pix = default(Nullable<double>);
            WellHeight_pix = default(Nullable<double>);
        }

        /// <summary>
        /// GUI上でFieldのセレクト状態を単体に対して更新するメソッド。
        /// </summary>
        /// <param name="target"></param>
        /// <param name="setVal"></param>
        public void SelectField(FieldMapItemViewModel target, bool setVal = true)
        {
            // Ignored while no field list exists; the mode at call time picks the single or multi
            // handler.
            if (fieldList == null ||
                target == null)
            {
                return;
            }
            selectFieldFuncDic_VM[this.mode].Invoke(target, setVal);
        }
        /// <summary>
        /// GUI上でFieldのセレクト状態を単体に対して更新するメソッド。
        /// </summary>
        /// <param name="targetIndex"></param>
        /// <param name="setVal"></param>
        public void SelectField(int targetIndex, bool setVal = true)
        {
            if (fieldList == null)
            {
                return;
            }
            // An index not in the list deselects every field in Single mode and does nothing in
            // Multi mode.
            selectFieldFuncDic_Int[this.mode].Invoke(targetIndex, setVal);
        }
        /// <summary>
        /// GUI上でFieldのセレクト状態を複数に対し更新するメソッド。
        /// </summary>
        /// <param name="targetList"></param>
        /// <param name="setVal"></param>
        public void SelectField(HashSet<int> targetList, bool setVal = true)
        {
            if (fieldList == null ||
                targetList == null ||
                targetList.Count == 0)
            {
                return;
            }
            selectFieldFuncDic_List[this.mode].Invoke(targetList, setVal);
        }

        /// <summary>
        /// Reports only outside suspended sections and only when a callback is set, so selections
        /// applied by Initialize and UpdateSelectWell stay silent.
        /// </summary>
        private void RaiseChangeField(int fieldIndex, bool changeVal)
        {
            if (!this.suspendRaiseChangeField)
            {
                if (ChangeFieldAct != null)
                {
                    ChangeFieldAct(fieldIndex, changeVal);
                }
            }
        }

        #region SelectField_Each
        private void SelectField_Single(FieldMapItemViewModel target)
        {
            SelectField_Single(target.Index);
        }
        /// <summary>
        /// Sets each item to whether it is the target, touching only items whose state differs. A
        /// veto from CanChangeValFunc affects just that item, so a refused deselection can leave
        /// more than one field selected; each accepted change is reported on its own.
        /// </summary>
        private void SelectField_Single(int targetIndex)
        {
            foreach (FieldMapItemViewModel item in fieldList)
            {
                bool setVal = (targetIndex == item.Index);
                if (item.IsSelected != setVal && CanChangeValFunc(item.Index, setVal))
                {
                    item.IsSelected = setVal;
                    RaiseChangeField(item.Index, setVal);
                }
            }
        }
        /// <summary>
        /// Changes the item only when its state differs and the veto allows it, so repeating a
        /// request raises no second notification.
        /// </summary>
        private void SelectField_Multi(FieldMapItemViewModel target, bool setVal = true)
        {
            if (target.IsSelected != setVal && CanChangeValFunc(target.Index, setVal))
            {
                target.IsSelected = setVal;
                RaiseChangeField(target.Index, setVal);
            }
        }
        /// <summary>
        /// Applies the request to every item with that index; an unknown index does nothing.
        /// </summary>
        private void SelectField_Multi(int targetIndex, bool setVal = true)
        {
            foreach (FieldMapItemViewModel item in fieldList.Where(x => x.Index == targetIndex))
            {
                SelectField_Multi(item, setVal);
            }
        }
        /// <summary>
        /// Indices in the set with no matching item are skipped.
        /// </summary>
        private void SelectField_Multi(HashSet<int> targetIndexList, bool setVal = true)
        {
            foreach (FieldMapItemViewModel item in fieldList.Where(x => targetIndexList.Contains(x.Index)))
            {
                SelectField_Multi(item, setVal);
            }
        }
        #endregion

        #endregion
    }
}
