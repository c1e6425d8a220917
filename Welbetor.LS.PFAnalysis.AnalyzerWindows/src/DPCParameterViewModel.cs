/*
 * Provides the view model for the DPC settings window. It edits a working DPCParameter, named
 * Source, through bindable properties whose setters notify the view and call UpdateImage with
 * flags that choose which of the top, bottom and DPC previews to rebuild. Initialize and
 * SetDefault clear IsUpdateImage while they assign properties, then restore it and run one full
 * update. UpdateImage_Main loads the requested images and then applies contrast. The contrast
 * methods reset changeContrastResetEvent while they run, which makes a later UpdateImage_Main wait
 * for them. They clear isUpdateContrast so that writing the min/max properties does not start
 * another contrast pass. SearchZIndex runs a Z search whose callback clamps the result into
 * MinZ..MaxZ and stores it.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.AnalyzerWindows.Utility;
using Welbetor.LS.PFCommon.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// DPC画像処理中のViewModelクラス
    /// </summary>
    public class DPCParameterViewModel : AbstractProjectionParameterViewModel
    {
        /// <summary>Alphaの値タイプ</summary>
        public enum AlphaValueType
        {
            /// <summary>タイプ1 = 3</summary>
            Three = 3,
            /// <summary>タイプ2 = 5</summary>
            Five = 5,
        }

        #region Private Field

        /// <summary>DPC画像処理中のコントラストの最小値</summary>
        private int sourceContrastMin;

        /// <summary>DPC画像最終結果のコントラストの最小値</summary>
        private int dpcContrastMin;

        /// <summary>Alphaの値のタイプ</summary>
        private AlphaValueType alphaType = AlphaValueType.Three;

        #endregion Private Field

        #region Public Constructor

        /// <summary>
        /// DPC処理のクラスコンストラクタ
        /// </summary>
        public DPCParameterViewModel() : base()
        {
        }

        #endregion Public Constructor

        #region Public Property

        /// <summary>Model側のプロパティ</summary>
        public new DPCParameter Source
        {
            // The getter returns base.Source cast with as, so it is null if the base holds another
            // parameter type. The setter also raises Alpha and ContrastAbsValue because both
            // properties read through Source.
            get { return base.Source as DPCParameter; }
            set
            {
                base.Source = value;
                RaisePropertyChanged("Source");
                RaisePropertyChanged("Alpha");
                RaisePropertyChanged("ContrastAbsValue");
            }
        }

        /// <summary>Alphaの値のタイププロパティ</summary>
        public AlphaValueType AlphaType
        {
            get { return alphaType; }
            set
            {
                // The enum's numeric value is written to Alpha, so Five sets Alpha to 5.0, which
                // redraws only the DPC preview.
                alphaType = value;
                RaisePropertyChanged("AlphaType");
                Alpha = (int)value;
            }
        }
        /// <summary>Alphaプロパティ</summary>
        public float Alpha
        {
            get { return Source.Alpha; }
            set
            {
                // There is no equality check here, so every assignment, even of the same value,
                // triggers a DPC-only redraw.
                Source.Alpha = value;
                RaisePropertyChanged("Alpha");
                UpdateImage(false, false, true, false);
            }
        }

        /// <summary>Contrast 画像ソースの最小値を負の数（DPC値の指数で表示する）で表示するための開始位置を指定する</summary>
        public float ContrastAbsValue
        {
            get { return Source.ContrastAbsValue; }
            set
            {
                // The redraw is skipped when the value is unchanged.
                if (Source.ContrastAbsValue != value)
                {
                    Source.ContrastAbsValue = value;
                    RaisePropertyChanged("ContrastAbsValue");
                    UpdateImage(false, false, true, false);
                }
            }
        }

        /// <summary>DPC Modeプロパティ</summary>
        public DPCModeType DPCMode
        {
            get { return Source.DPCMode; }
            set
            {
                // The mode also decides whether the OK button is enabled, so UpdateOKButton must
                // run after the change.
                Source.DPCMode = value;
                RaisePropertyChanged("DPCMode");
                UpdateImage(false, false, true, false);
                UpdateOKButton();
            }
        }

        public decimal NormalizeEnergy
        {
            // This reads through Source.DPCMultiParameter, so that object must exist whenever the
            // window binds to this property.
            get { return Source.DPCMultiParameter.NormalizeEnergy; }
            set
            {
                if (Source.DPCMultiParameter.NormalizeEnergy != value)
                {
                    Source.DPCMultiParameter.NormalizeEnergy = value;
                    RaisePropertyChanged("NormalizeEnergy");
                    UpdateImage(false, false, true, false);
                }
            }
        }

        public int GridSize
        {
            get { return Source.DPCMultiParameter.GridSize; }
            set
            {
                if(Source.DPCMultiParameter.GridSize != value)
                {
                    Source.DPCMultiParameter.GridSize = value;
                    RaisePropertyChanged("GridSize");
                    UpdateImage(false, false, true, false);
                }
            }
        }

        public int Step
        {
            // ZStep also gates the OK button (TopZ - BottomZ >= Step) and decides whether
            // DPCImageViewModel loads an image at all.
            get { return Source.DPCMultiParameter.ZStep; }
            set
            {
                if (Source.DPCMultiParameter.ZStep != value)
                {
                    Source.DPCMultiParameter.ZStep = value;
                    RaisePropertyChanged("Step");
                    UpdateOKButton();
                    UpdateImage(false, false, true, false);
                }
            }
        }

        /// <summary>TopImageプロパティ</summary>
        public SourceImageViewModel TopImage
        {
            get { return topImage; }
            set { topImage = value; RaisePropertyChanged("TopImage"); }
        }

        /// <summary>BottomImageプロパティ</summary>
        public SourceImageViewModel BottomImage
        {
            get { return bottomImage; }
            set { bottomImage = value; RaisePropertyChanged("BottomImage"); }
        }

        /// <summary>Auto Contrast Toggleプロパティ</summary>
        public bool SourceAutoContrast
        {
            get { return sourceAutoContrast; }
            set
            {
                // Turning auto contrast on recomputes min/max from the loaded source images and
                // redraws both of them.
                sourceAutoContrast = value;
                RaisePropertyChanged("SourceAutoContrast");
                //AutoContrastの値を反映
                UpdateContrastSourceImage(sourceAutoContrast, true, true);
            }
        }

        /// <summary>Contrast Min値プロパティ</summary>
        public int SourceContrastMin
        {
            get { return sourceContrastMin; }
            set
            {
                // While auto contrast is on and images are loaded, the call below recomputes the
                // range and overwrites the value just assigned. The nested set returns at once
                // because isUpdateContrast is false during that pass.
                sourceContrastMin = value;
                RaisePropertyChanged("SourceContrastMin");
                UpdateContrastSourceImage(sourceAutoContrast, true, true);
            }
        }

        /// <summary>Contrast Max値プロパティ</summary>
        public int SourceContrastMax
        {
            get { return sourceContrastMax; }
            set
            {
                sourceContrastMax = value;
                RaisePropertyChanged("SourceContrastMax");
                UpdateContrastSourceImage(sourceAutoContrast, true, true);
            }
        }

        public DPCImageViewModel DPCImage
        {
            get { return dpcImage; }
            set { dpcImage = value; RaisePropertyChanged("DPCImage"); }
        }

        /// <summary>Auto Contrast Toggleプロパティ</summary>
        public bool DPCAutoContrast
        {
            get { return dpcAutoContrast; }
            set
            {
                dpcAutoContrast = value;
                RaisePropertyChanged("DPCAutoContrast");
                // The DPC preview keeps its own auto flag and range, separate from the top/bottom
                // pair.
                UpdateContrastDPCImage(dpcAutoContrast);
            }
        }

        /// <summary>Contrast Min値プロパティ</summary>
        public int DPCContrastMin
        {
            get { return dpcContrastMin; }
            set
            {
                dpcContrastMin = value;
                RaisePropertyChanged("DPCContrastMin");
                // Same behaviour as SourceContrastMin: with auto on, a manual value is replaced by
                // the computed one.
                UpdateContrastDPCImage(dpcAutoContrast);
            }
        }

        /// <summary>Contrast Max値プロパティ</summary>
        public int DPCContrastMax
        {
            get { return dpcContrastMax; }
            set
            {
                dpcContrastMax = value;
                RaisePropertyChanged("DPCContrastMax");
                UpdateContrastDPCImage(dpcAutoContrast);
            }
        }

        /// <summary>
        /// Top and bottom preview models are created here and disposed in Dispose_Main.
        /// </summary>
        private SourceImageViewModel topImage = new SourceImageViewModel();

        private SourceImageViewModel bottomImage = new SourceImageViewModel();

        /// <summary>
        /// Auto contrast starts on for the source pair. Until the first auto pass, the max field
        /// stays at its initial 10000.
        /// </summary>
        private bool sourceAutoContrast = true;

        /// <summary>Contrast Max値フィールド</summary>
        private int sourceContrastMax = 10000;

        /// <summary>
        /// The DPC preview is a DPCImageViewModel, which can refuse to load when the Z step does
        /// not fit the analysis range.
        /// </summary>
        private DPCImageViewModel dpcImage = new DPCImageViewModel();

        private bool dpcAutoContrast = true;

        /// <summary>Contrast Max値フィールド</summary>
        private int dpcContrastMax = 10000;

        #endregion Public Property

        #region Public Method

        /// <summary>画像処理の初期化処理を呼ぶ</summary>
        /// <param name="parameter">画像処理ウィンドウで使用するパラメータ</param>
        /// <param name="zrange">解析Zのレンジ情報</param>
        /// <param name="minZ">Zliceの最小値</param>
        /// <param name="maxZ">Zliceの最大値</param>
        public void Initialize(DPCParameter parameter, AnalysisZStack zrange, int minZ, int maxZ, PFData.MetaData.Channel metaCh, ChannelSetting chSetting)
        {
            // The caller's update flag is saved and cleared so the setters used below (AlphaType
            // to Alpha to UpdateImage) can run without redrawing. It is restored at the end.
            bool isUpdate = IsUpdateImage;
            IsUpdateImage = false;

            ProjectionType = Model.ProjectionType.DPC;
            Source = parameter.Clone() as DPCParameter;
            AnalysisZStack zr = zrange.Clone() as AnalysisZStack;
            //解析Zレンジを最小最大値の範囲内に収める
            if(zr.ZStackRange.Min < minZ)
            {   zr.ZStackRange.Min = minZ;  }
            if(zr.ZStackRange.Max > maxZ)
            {   zr.ZStackRange.Max = maxZ;  }
            // The cloned Z range is narrowed to the allowed slices; for example, 0..40 with minZ 2
            // and maxZ 30 becomes 2..30.
            ZRange = zr;
            MinZ = minZ;
            MaxZ = maxZ;

            AlphaValueType a = AlphaValueType.Three;
            // The float Alpha is compared with each enum value. Alpha 5 selects Five, but any
            // other value such as 4 falls back to Three. AlphaType then writes 3 into
            // Source.Alpha, replacing the original value.
            foreach (AlphaValueType at in Enum.GetValues(typeof(AlphaValueType)))
            {
                if((int)at == parameter.Alpha)
                {
                    a = at;
                    break;
                }
            }
            AlphaType = a;

            // This runs after Source and ZRange are set, because the DPC preview's channel is
            // built from both.
            InitializePreviweItems(metaCh, chSetting);

            IsUpdateImage = isUpdate;
            if (IsUpdateImage)
            {
                // A single full reload with forced auto contrast happens only if updates were
                // enabled on entry.
                UpdateImage(true, true, true, true);
            }

            UpdateOKButton();
        }

        /// <summary>プレビュー部分を初期化する</summary>
        private void InitializePreviweItems(PFData.MetaData.Channel metaCh, ChannelSetting chSetting)
        {
            // SetMeasurementBlock sets Block. When it stays null, no well is selected and
            // SelectWell keeps its previous value.
            SetMeasurementBlock(chSetting);
            if (Block != null)
            {
                //最初に表示するWellを可視的に選択するためにSelectedItem設定する必要がある
                ContainerInfo = new Tuple<SampleContainer, List<MeasurementWell>>(WindowItemProvider.ViewMeasurement.Source.SampleContainer, Block.WellList);
                // The first well is selected so the view shows a selection; an empty list gives
                // null.
                SelectWell = (0 < Block.WellList.Count) ? Block.WellList.First() : null;
            }

            Ch = metaCh;

            // Top and bottom share this one setting. It holds a plain channel 1 that refers to
            // metaCh.Index, which is enough to extract raw slices.
            ChannelSetting setting = new ChannelSetting()
            {
                ZTarget = Model.ZTargetEnum.ThreeD,
                FTarget = chSetting.FTarget,
                TTarget = chSetting.TTarget
            };
            //どれでもextractは同じなのでCh1を入れとく
            setting.Add(new Model.Channel() { Number = 1, ReferenceChannel = metaCh.Index });
            topImage.ChSetting = setting;
            bottomImage.ChSetting = setting;
            Model.Channel ch = new Model.Channel() 
            { 
                Number = 1, 
                ReferenceChannel = metaCh.Index, 
                ZProjection = Model.ProjectionType.DPC,
                AnalysisZStack = ZRange,
            };
            // The DPC channel holds the same Source object that the properties edit, so Alpha,
            // mode and step changes reach the DPC preview without rebuilding this setting.
            ch.ProjectionParameterDic.Add(ParameterTarget.Z, Source);

            ChannelSetting _setting = new ChannelSetting()
            {
                ZTarget = Model.ZTargetEnum.ThreeD,
                FTarget = chSetting.FTarget,
                TTarget = chSetting.TTarget
            };
            _setting.Add(ch);
            dpcImage.ChSetting = _setting;

            // The field map runs in single-selection mode and reports field changes through
            // ChangeField.
            FieldMapViewModel.Initialize(
                WindowItemProvider.ViewMeasurement,
                SelectWell,
                null,
                FIndex,
                FieldMapViewModel.EMode.Single,
                ChangeField);
        }

        /// <summary>基本値を適用する</summary>
        public void SetDefault()
        {
            bool isUpdate = IsUpdateImage;
            IsUpdateImage = false;

            // A fresh DPCParameter supplies the defaults. Only Alpha, ContrastAbsValue and the Z
            // bounds (reset to the full MinZ..MaxZ) are applied.
            DPCParameter p = new DPCParameter();
            Alpha = p.Alpha;
            ContrastAbsValue = p.ContrastAbsValue;
            BottomZ = MinZ;
            TopZ = MaxZ;

            IsUpdateImage = isUpdate;
            if (IsUpdateImage)
            {
                UpdateImage(true, true, true, true);
            }
        }

        /// <summary>DPC用のTop/BottomのZ探索を開始する</summary>
        public void SearchZIndex()
        {
            // The search window is 10 µm. If no step count can be derived from it, the full
            // MinZ..MaxZ range is used.
            double range_um = 10;
            int defaultBottom = MinZ;
            int defaultTop = MaxZ;
            // Operations stay disabled until CompleteSearchedZIndex turns them back on.
            CanOperation = false;
            int? zIndexRange = GetSearchZRange(range_um);
            if (zIndexRange != null)
            {
                DPCZSearchCommand dc = new DPCZSearchCommand();
                dc.Exec(WindowItemProvider.ViewMeasurement, Block, SelectWell.Well.Column, SelectWell.Well.Row, FIndex, TIndex,
                    topImage.ChSetting,
                    zIndexRange.Value, MinZ, MaxZ,
                    CompleteSearchedZIndex);
            }
            else
            {
                // No search is possible, so the callback is invoked directly with success and the
                // full range.
                CompleteSearchedZIndex(true, new int[] { defaultBottom, defaultTop });
            }
        }

        /// <summary>探査終了後コールバック処理</summary>
        /// <param name="result"></param>
        /// <param name="z"></param>
        private void CompleteSearchedZIndex(bool result, int[] z)
        {
            // On failure the Z values are left as they were, but operations are still re-enabled
            // below.
            if (result)
            {
                bool isUpdate = IsUpdateImage;
                IsUpdateImage = false;

                // z[0] is the bottom and z[1] the top; each is clamped independently, so [-1, 50]
                // with MinZ 0 and MaxZ 40 becomes [0, 40].
                if (z[0] < MinZ) { z[0] = MinZ; }
                else if (z[0] > MaxZ) { z[0] = MaxZ; }
                if (z[1] > MaxZ) { z[1] = MaxZ; }
                else if (z[1] < MinZ) { z[1] = MinZ; }
                ZValue = new List<int>(z);
                IsUpdateImage = isUpdate;
                if (IsUpdateImage)
                {
                    // All three previews are reloaded without forcing auto contrast; the auto
                    // flags still apply.
                    UpdateImage(true, true, true, false);
                }
            }
            CanOperation = true;
        }

        /// <summary>指定された長さで索敵アルゴリズムの打ち切りが可能なZの差分数を求める</summary>
        /// <param name="range_um">探索範囲の長さ(μm)</param>
        /// <returns></returns>
        private int? GetSearchZRange(double range_um)
        {
            int? result = null;
            // Example: ZRange 30 µm, ZStep 2 µm and 16 slices give 10 / 2 = 5 steps. With a 20 µm
            // step the ratio 0.5 is raised to 1.
            if (Ch.ZRange != null && (double)Ch.ZRange > range_um && Ch.ZScliceCount > 2)
            {
                double rerangeValue = range_um / Ch.ZStep;
                result = (rerangeValue > 1) ? (int)rerangeValue : 1;
            }
            else if (Ch.ZScliceCount > 10)
            {
                // When the µm range is unknown or no larger than 10 µm, more than 10 slices give a
                // fixed 5. Otherwise the result is null and no search is run.
                result = 5;
            }
            return result;
        }

        /// <summary>Source側とDPCの画像をUpdateする</summary>
        protected override void UpdateImage_Main(bool doTopImage, bool doBottomImage, bool doDPCImage, bool forceAutoContrast)
        {
            //コントラスト変更中は待つ
            changeContrastResetEvent.WaitOne();
            // While this flag is set, UpdateMouseLocationInfo shows placeholders instead of
            // reading pixels.
            DoUpdatingImage = true;

            if (doTopImage && isStop == false)
            {
                // A true entry at index 0, 1 or 2 of preParameter skips the top, bottom or DPC
                // reload respectively.
                if (preParameter == null || preParameter[0] == false)
                {
                    topImage.UpdateImage(WindowItemProvider.ViewMeasurement, Block,
                            SelectWell.Well.Column, SelectWell.Well.Row, FIndex, TIndex, TopZ);
                }
            }
            if (doBottomImage && isStop == false)
            {
                if (preParameter == null || preParameter[1] == false)
                {
                    bottomImage.UpdateImage(WindowItemProvider.ViewMeasurement, Block,
                        SelectWell.Well.Column, SelectWell.Well.Row, FIndex, TIndex, BottomZ);
                }
            }

            if (doDPCImage && isStop == false)
            {
                if (preParameter == null || preParameter[2] == false)
                {
                    // The DPC preview is requested at BottomZ; the Z range it works over comes
                    // from its channel's AnalysisZStack.
                    DPCImage.UpdateImage(WindowItemProvider.ViewMeasurement, Block,
                       SelectWell.Well.Column, SelectWell.Well.Row, FIndex, TIndex, BottomZ);
                }
            }
            if (isStop == false)
            {
                // Source contrast runs even when neither image was reloaded. With both flags
                // false, auto mode may still recompute the shared min/max, but nothing is redrawn.
                bool forceAutoContrast_ = forceAutoContrast || sourceAutoContrast;
                bool doTopImage_ = doTopImage && (preParameter == null || preParameter[0] == false);
                bool doBottomImage_ = doBottomImage && (preParameter == null || preParameter[1] == false);
                UpdateContrastSourceImage(forceAutoContrast_, doTopImage_, doBottomImage_);
            }
            if (doDPCImage && isStop == false)
            {
                if (preParameter == null || preParameter[2] == false)
                {
                    // The DPC contrast is applied only when the DPC image was actually reloaded.
                    UpdateContrastDPCImage(forceAutoContrast || dpcAutoContrast);
                }
            }
            DoUpdatingImage = false;
        }

        /// <summary>コントラストを変更する</summary>
        /// <param name="isAuto">自動でコントラスト比を変更するか</param>
        private void UpdateContrastSourceImage(bool isAuto, bool doTopImage, bool doBottomImage)
        {
            // A false flag means a contrast pass is already writing min/max, so this nested call
            // does nothing. It also leaves the reset event untouched.
            if (isUpdateContrast == false) return;
            changeContrastResetEvent.Reset();

            bool isTop = (topImage.ViewImageSourceList != null && topImage.ViewImageSourceList.Count != 0);
            bool isBottom = (bottomImage.ViewImageSourceList != null && bottomImage.ViewImageSourceList.Count != 0);
            // The min/max is computed over whichever of the two images has data, so top and bottom
            // are drawn with the same range.
            if (isAuto && (isTop | isBottom))
            {
                List<ImageViewModel> list = new List<ImageViewModel>();
                if(isTop)
                {
                    list.Add(topImage);
                }
                if (isBottom)
                {
                    list.Add(bottomImage);
                }
                int[] minMax = GetAutoContrastValue(list);
                isUpdateContrast = false;
                SourceContrastMin = minMax[0];
                SourceContrastMax = minMax[1];
                isUpdateContrast = true;
            }
            if(doTopImage)
            {
                // Each image is redrawn with the current shared range, whether it came from auto
                // contrast or from the user.
                topImage.UpdateRBGImage(SourceContrastMin, SourceContrastMax, System.Windows.Media.Colors.White);
            }
            if (doBottomImage)
            {
                bottomImage.UpdateRBGImage(SourceContrastMin, SourceContrastMax, System.Windows.Media.Colors.White);
            }
            // Setting the event releases any UpdateImage_Main waiting for this pass to finish.
            changeContrastResetEvent.Set();
        }

        /// <summary>DPCのコントラストを変更する</summary>
        /// <param name="isAuto">自動でコントラスト比を変更するか</param>
        private void UpdateContrastDPCImage(bool isAuto)
        {
            if (isUpdateContrast == false) return;

            // An empty or cleared list, as DPCImageViewModel leaves when the step does not fit,
            // disables the auto computation.
            bool isUpdate = (dpcImage.ViewImageSourceList != null && dpcImage.ViewImageSourceList.Count != 0);

            changeContrastResetEvent.Reset();

            if (isAuto && isUpdate)
            {
                int[] minMax = GetAutoContrastValue(dpcImage);
                isUpdateContrast = false;
                DPCContrastMin = minMax[0];
                DPCContrastMax = minMax[1];
                isUpdateContrast = true;
            }
            // The DPC image is redrawn with the current range whether or not auto contrast ran.
            dpcImage.UpdateRBGImage(DPCContrastMin, DPCContrastMax, System.Windows.Media.Colors.White);

            changeContrastResetEvent.Set();
        }

        /// <summary>画像上の座標と対応する画像値などの情報を更新する</summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public override void UpdateMouseLocationInfo(int x, int y)
        {
            // The top bitmap sets the valid coordinate range, or the bottom one if top has none.
            // The same x, y is then read from all three images.
            BitmapSource bmp = (TopImage.ViewImage != null) ? TopImage.ViewImage : BottomImage.ViewImage;
            if (DoUpdatingImage == false && bmp != null && x > -1 && x < bmp.PixelWidth && y > -1 && y < bmp.PixelHeight)
            {
                try
                {

                    LocationStr = x + ", " + y;

                    StringBuilder sb = new StringBuilder();

                    var top = topImage.GetImageValue(x, y);
                    // Values are shown rounded to whole numbers and a null value shows as ---,
                    // giving text such as Top:1234, Bottom:---, DPC:-5.
                    sb.Append("Top:" + ((top == null) ? "---" : top.Value.ToString("0")) + ", ");

                    var bottom = bottomImage.GetImageValue(x, y);
                    sb.Append("Bottom:" + ((bottom == null) ? "---" : bottom.Value.ToString("0")) + ", ");

                    var dpc = dpcImage.GetImageValue(x, y);
                    sb.Append("DPC:" + ((dpc == null) ? "---" : dpc.Value.ToString("0")));

                    IntensityStr = sb.ToString(0, sb.Length);
                }
                catch (Exception)
                {
                    // Any failure while reading pixel values falls back to the same placeholders
                    // used for out-of-range positions.
                    LocationStr = "---, ---";
                    IntensityStr = "---";
                }
            }
            else
            {
                LocationStr = "---, ---";
                IntensityStr = "---";
            }
        }

        /// <summary>Z送りボタン操作・FieldMap・説明文でZIndexを変更させる場合に移動する</summary>
        /// <param name="well"></param>
        /// <param name="timepoint"></param>
        /// <param name="field"></param>
        /// <param name="z"></param>
        /// <param name="type"></param>
        public void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
        {
            // Z and Well changes refresh the field map's well selection, and a Field change
            // refreshes the selected field.
            if (type == ImageLocationControl.OperationType.Z || type == ImageLocationControl.OperationType.Well)
            {
                FieldMapViewModel.UpdateSelectWell(well, null, FIndex);
            }
            if (type == ImageLocationControl.OperationType.Field)
            {
                FieldMapViewModel.SelectField(FIndex, true);
            }
            if (type != ImageLocationControl.OperationType.Z)
            {
                // A Z-only change reloads nothing here; every other type reloads all three
                // previews without forcing auto contrast.
                UpdateImage(true, true, true, false);
            }
        }

        /// <summary>Top画像からNormalizeEnergyを算出する</summary>
        public void CalculateNormalizeValue()
        {
            // Normalization uses the first raw top slice, passing its pointer, width, height and
            // stride. Nothing happens if no slice is loaded.
            var image = topImage.ViewImageSourceList.FirstOrDefault();
            if (image != null)
            {
                IntPtr ptr = image.ImageData;
                int stride = image.Stride;
                // The int cast drops any fractional part, so 1234.9 becomes 1234. The setter then
                // redraws the DPC preview only if the value changed.
                NormalizeEnergy = (decimal)(int)Welbetor.LS.DPC.DPCCreator.CalcNormaizeEnergy(ptr, image.Width, image.Height, stride);
            }
        }

        protected override void UpdateOKButton()
        {
            // Simple mode always allows OK. Otherwise the Z span must cover the step; for example,
            // bottom 10, top 14 and step 5 give 4 < 5, so OK is disabled.
            IsEnableOKButton = DPCMode == DPCModeType.Simple || TopZ - BottomZ >= Step;
        }

        #endregion Public Method

        #region Destructor
        public override void Dispose_Main()
        {
            // The base is disposed first, then the three preview models this class created.
            base.Dispose_Main();
            topImage.Dispose();
            bottomImage.Dispose();
            dpcImage.Dispose();
        }
        #endregion Destructor

        /// <summary>DPC画像のViewModelクラス</summary>
        public class DPCImageViewModel : SourceImageViewModel
        {
            public DPCImageViewModel()
            {
            }

            /// <summary>Zのステップ数が解析Zレンジに収まる場合のみ画像を更新する</summary>
            public override void UpdateImage(MeasurementDataProvider provider, MeasurementBlock block, int col, int row, int fIndex, int tIndex, int zIndex)
            {
                // The first channel of ChSetting is the DPC channel built in
                // InitializePreviweItems, whose Z entry holds the DPCParameter.
                Model.Channel ch = ChSetting.FirstOrDefault();
                DPCParameter parameter = (ch != null && ch.ProjectionParameterDic.ContainsKey(ParameterTarget.Z))
                    ? ch.ProjectionParameterDic[ParameterTarget.Z] as DPCParameter
                    : null;
                // Only Multi mode has a step to check, so any other mode uses 0 and always passes.
                int step = (parameter != null && parameter.DPCMode == DPCModeType.Multi) ? parameter.DPCMultiParameter.ZStep : 0;
                // Example: Multi mode with step 5 and a range of 4 fails the check and clears the
                // list, so no image is shown and contrast skips auto.
                if (step <= ch.AnalysisZStack.ZStackRange.Range)
                {
                    base.UpdateImage(provider, block, col, row, fIndex, tIndex, zIndex);
                    return;
                }
                ViewImageSourceList = null;
            }
        }
    }
}
