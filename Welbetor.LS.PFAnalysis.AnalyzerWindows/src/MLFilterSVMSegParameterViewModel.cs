/*
 * Edits an ML parameter's moving-average mask sizes in pixels and in micrometres, its binning, and
 * which feature kind and area it uses. Initialize copies values from Source and must run first,
 * since the micrometre setters divide by PixelSize. Pixel sizes are clamped to 3..1001, and the
 * micrometre setters convert through PixelSize while keeping the outer size above the inner.
 * CheckDeteteImageFlag and CheckRebuild compare the edits with Source to tell callers whether
 * samples must be deleted or features recomputed; OK runs both checks and then writes the values
 * back into Source.
 */
using System;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// MLパラメータ編集に関するビューモデルクラス
    /// </summary>
    public class MLFilterSVMSegParameterViewModel : Welbetor.LS.PF.ControlLibrary.ViewModelBase
    {
        /// <summary>
        /// MinMask
        /// </summary>
        private const int MIN_MASK_SIZE = 3;

        /// <summary>
        /// MaxMask
        /// </summary>
        private const int MAX_MASK_SIZE = 1001;
        
        private MLParameter source;

        /// <summary>
        /// ソース（元情報）
        /// </summary>
        public MLParameter Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// サンプルの削除が必要かどうか
        /// </summary>
        private bool isDeteteImageFlag;
        /// <summary>
        /// サンプルの削除が必要かどうか
        /// </summary>
        public bool IsDeteteImageFlag
        {
            get
            {
                return this.isDeteteImageFlag;
            }
            set
            {
                this.isDeteteImageFlag = value;
                this.RaisePropertyChanged("IsDeteteImageFlag");
            }
        }

        /// <summary>
        /// 再計算が必要かどうか
        /// </summary>
        private bool isRebuildFlag;
        /// <summary>
        /// 再計算が必要かどうか
        /// </summary>
        public bool IsRebuildFlag
        {
            get
            {
                return this.isRebuildFlag;
            }
            set
            {
                this.isRebuildFlag = value;
                this.RaisePropertyChanged("IsRebuildFlag");
            }
        }

        /// <summary>
        /// 平均化サイズ[outer]
        /// </summary>
        private int averageSizeOut;
        /// <summary>
        /// 平均化サイズ[outer]
        /// </summary>
        public int AverageSizeOut
        {
            get
            {
                return this.averageSizeOut;
            }
            set
            {
                // Out-of-range values are clamped, not rejected: 1200 is stored as 1001 and 1 as
                // 3.
                this.averageSizeOut = RoundMaskSize(value);
                this.RaisePropertyChanged("AverageSizeOut");
            }
        }

        /// <summary>
        /// 平均化サイズ[inner]
        /// </summary>
        private int averageSizeIn;
        /// <summary>
        /// 平均化サイズ[inner]
        /// </summary>
        public int AverageSizeIn
        {
            get
            {
                return this.averageSizeIn;
            }
            set
            {
                this.averageSizeIn = RoundMaskSize(value);
                this.RaisePropertyChanged("AverageSizeIn");
            }
        }

        /// <summary>
        /// 平均化サイズ[outter] (um)
        /// </summary>
        private double averageSizeOutUM;
        /// <summary>
        /// 平均化サイズ[outter] (um)
        /// </summary>
        public double AverageSizeOutUM
        {
            get
            {
                return this.averageSizeOutUM;
            }
            set
            {
                this.averageSizeOutUM = value;
                // Adding 0.5 before truncating rounds to the nearest pixel for non-negative input:
                // 10.4 um at 0.5 um per pixel gives 20.8 + 0.5, stored as 21.
                this.AverageSizeOut = (int)((value / PixelSize) + 0.5);

                // Keeps outer above inner: with inner 21 px and outer requested 20, outer becomes
                // 22 and its micrometre value is recomputed from it.
                if(averageSizeOut <= averageSizeIn)
                {
                    //内側タブが外側に張り付くみたいなことになった場合
                    this.AverageSizeOut = this.averageSizeIn + 1;
                    this.averageSizeOutUM = this.averageSizeOut * PixelSize;

                    // When one pixel step is under 0.1 um, outer is set 0.1 um above inner, so the
                    // shown micrometre value need not equal pixels times PixelSize.
                    if(averageSizeOutUM - averageSizeInUM < 0.1)
                    {
                        //PixelSizeが大きすぎて、最小分解能以下になった場合
                        this.averageSizeOutUM = this.averageSizeInUM + 0.1;
                    }
                }

                // At the pixel maximum the micrometre value is replaced by 1001 * PixelSize
                // rounded to one decimal: at 0.25 um per pixel, 250.25 becomes 250.3.
                if(averageSizeOut == MAX_MASK_SIZE)
                {
                    //入力できる最大値が外側タブだった場合
                    //ピクセルサイズが大きすぎて、丸めた結果が Maxを超え 他の値を返すことがある。
                    averageSizeOutUM = Math.Round(MAX_MASK_SIZE * PixelSize, 1, MidpointRounding.AwayFromZero);
                }
                else if(averageSizeOut == MIN_MASK_SIZE - 1)
                {
                    //入力できる最小値が外側タブだった場合
                    averageSizeOutUM = Math.Round(((MIN_MASK_SIZE - 1) * PixelSize), 1, MidpointRounding.AwayFromZero);
                }
                
                // When values come from attribute information, the sample-delete flag is not
                // updated.
                if(!isNoneImage)
                {
                    CheckDeteteImageFlag();
                }
                // Notification comes after all adjustments, so bindings read the final micrometre
                // value.
                this.RaisePropertyChanged("AverageSizeOutUM");
            }
        }
        /// <summary>
        /// 平均化サイズ[inner] (um)
        /// </summary>
        private double averageSizeInUM;
        /// <summary>
        /// 平均化サイズ[inner] (um)
        /// </summary>
        public double AverageSizeInUM
        {
            get
            {
                return this.averageSizeInUM;
            }
            set
            {
                this.averageSizeInUM = value;
                // Same rounding to the nearest pixel as the outer setter, followed by clamping.
                this.AverageSizeIn = (int)((value / PixelSize) + 0.5);

                if (averageSizeOut <= averageSizeIn)
                {
                    //外側タブが内側に張り付くみたいなことになった場合
                    this.AverageSizeIn = this.averageSizeOut - 1;
                    this.averageSizeInUM = this.averageSizeIn * PixelSize;

                    if (averageSizeOutUM - averageSizeInUM < 0.1)
                    {
                        this.averageSizeInUM = this.averageSizeOutUM - 0.1;
                    }
                }

                // 1000 px is the largest inner value that still lies below the largest outer
                // value.
                if (averageSizeIn == MAX_MASK_SIZE - 1)
                {
                    //入力できる最大値が内側タブだった場合
                    this.averageSizeInUM = Math.Round((MAX_MASK_SIZE - 1) * PixelSize, 1, MidpointRounding.AwayFromZero);
                }
                else if (averageSizeIn == MIN_MASK_SIZE)
                {
                    //入力できる最小値が内側タブだった場合　　//ピクセルサイズが大きすぎて、丸めた結果が　Minを下回り 他の値を返すことがある。
                    this.averageSizeInUM = Math.Round((MIN_MASK_SIZE * PixelSize), 1, MidpointRounding.AwayFromZero);
                }

                if (!isNoneImage)
                {
                    CheckDeteteImageFlag();
                }
                this.RaisePropertyChanged("AverageSizeInUM");
            }
        }

        /// <summary>
        /// ビニングサイズ
        /// </summary>
        private int binning;
        /// <summary>
        /// ビニングサイズ
        /// </summary>
        public int Binning
        {
            get
            {
                return this.binning;
            }
            set
            {
                this.binning = value;
                this.RaisePropertyChanged("Binning");
            }
        }

        /// <summary>
        /// 輝度情報の使用フラグ
        /// </summary>
        private bool isIntensity;
        /// <summary>
        /// 輝度情報の使用フラグ
        /// </summary>
        public bool IsIntensity
        {
            get
            {
                return this.isIntensity;
            }
            set
            {
                this.isIntensity = value;
                if (value)
                {
                    // Intensity and morphology exclude each other only when one is switched on;
                    // switching one off leaves the other as it is, so both can be false. Setting
                    // the other to false does not call back here.
                    IsMorophology = false;
                }
                this.RaisePropertyChanged("IsIntensity");
            }
        }

        /// <summary>
        /// オブジェクト領域指定
        /// </summary>
        private RecognitionArea intensityArea;
        /// <summary>
        /// オブジェクト領域指定
        /// </summary>
        public RecognitionArea IntensityArea
        {
            get
            {
                return this.intensityArea;
            }
            set
            {
                this.intensityArea = value;
                this.RaisePropertyChanged("IntensityArea");
            }
        }

        /// <summary>
        /// 形態情報の使用フラグ
        /// </summary>
        private bool isMorophology;
        /// <summary>
        /// 形態情報の使用フラグ
        /// </summary>
        public bool IsMorophology
        {
            get
            {
                return this.isMorophology;
            }
            set
            {
                this.isMorophology = value;
                if (value)
                {
                    IsIntensity = false;
                }
                this.RaisePropertyChanged("IsMorophology");
            }
        }

        /// <summary>
        /// オブジェクト領域指定
        /// </summary>
        private RecognitionArea morophologyArea;
        /// <summary>
        /// オブジェクト領域指定
        /// </summary>
        public RecognitionArea MorophologyArea
        {
            get
            {
                return this.morophologyArea;
            }
            set
            {
                this.morophologyArea = value;
                this.RaisePropertyChanged("MorophologyArea");
            }
        }

        /// <summary>
        /// ピクセルサイズ
        /// </summary>
        private double pixelSize;
        /// <summary>
        /// ピクセルサイズ
        /// </summary>
        public double PixelSize
        {
            get
            {
                // Read-only; only Initialize sets it.
                return this.pixelSize;
            }
        }

        /// <summary>
        /// 属性情報から指定しているかどうか
        /// </summary>
        private bool isNoneImage;
        /// <summary>
        /// 属性情報から指定しているかどうか
        /// </summary>
        public bool IsNoneImage
        {
            set
            {
                isNoneImage = value;
            }
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MLFilterSVMSegParameterViewModel()
        {
        }

        /// <summary>
        /// ベースパラメータの設定
        /// </summary>
        /// <param name="paramter"></param>
        /// <param name="isNoneImage">属性情報から指定しているかどうか</param>
        /// <param name="pixelSize">ピクセルサイズ</param>
        public void Initialize(MLParameter paramter, bool isNoneImage, double pixelSize = 1.0)
        {
            this.Source = paramter;
            // Sizes go through the clamping setters, so stored values outside 3..1001 are
            // corrected here.
            this.AverageSizeOut = paramter.AverageSizeOut;
            this.AverageSizeIn = paramter.AverageSizeIn;
            this.pixelSize = pixelSize;
            // Micrometre values are written to the fields directly, skipping their setters'
            // adjustments and flag checks; pixelSize must already be set above.
            this.averageSizeOutUM = this.AverageSizeOut * PixelSize;
            this.averageSizeInUM = this.AverageSizeIn * PixelSize;
            this.Binning = paramter.Binning;
            this.IsIntensity = paramter.IsIntensity;
            // If the parameter has both flags true, morphology is set second, wins, and clears
            // intensity.
            this.IsMorophology = paramter.IsMorophology;
            this.IntensityArea = paramter.IntensityArea;
            this.MorophologyArea = paramter.MorophologyArea;
            this.isNoneImage = isNoneImage;
        }

        /// <summary>
        /// サンプルの再作成のフラグ（移動平均）
        /// </summary>
        public void CheckDeteteImageFlag()
        {
            // Compares the clamped pixel sizes, so a micrometre edit that rounds to the same
            // pixels leaves the flag false.
            if (AverageSizeIn != Source.AverageSizeIn)
            {
                this.IsDeteteImageFlag = true;
            }
            else if (AverageSizeOut != Source.AverageSizeOut)
            {
                this.IsDeteteImageFlag = true;
            }
            else
            {
                this.IsDeteteImageFlag = false;
            }
        }

        /// <summary>
        /// 特徴量の再計算のチェック
        /// </summary>
        public void CheckRebuild()
        {
            // True when the feature kind or either recognition area differs from Source; binning
            // and mask sizes are not compared here.
            if (IsIntensity != Source.IsIntensity)
            {
                IsRebuildFlag = true;
            }
            else if (IsMorophology != Source.IsMorophology)
            {
                IsRebuildFlag = true;
            }
            else if (IntensityArea != Source.IntensityArea)
            {
                IsRebuildFlag = true;
            }
            else if (MorophologyArea != Source.MorophologyArea)
            {
                IsRebuildFlag = true;
            }
            else
            {
                IsRebuildFlag = false;
            }
        }

        /// <summary>
        /// OK
        /// </summary>
        public void OK()
        {
            // Both checks run before the copy below, because afterwards every comparison would
            // find equal values.
            this.CheckDeteteImageFlag();
            this.CheckRebuild();

            this.Source.AverageSizeOut = this.AverageSizeOut;
            this.Source.AverageSizeIn = this.AverageSizeIn;
            // CalculateSize takes the outer mask size.
            this.Source.CalculateSize = this.AverageSizeOut;
            this.Source.Binning = this.Binning;
            this.Source.IsIntensity = this.IsIntensity;
            this.Source.IsMorophology = this.IsMorophology;
            this.Source.IntensityArea = this.IntensityArea;
            this.Source.MorophologyArea = this.MorophologyArea;
        }
        #region privateメソッド

        /// <summary>
        /// マスクサイズを補正
        /// </summary>
        /// <param name="maskSize"></param>
        /// <returns></returns>
        private int RoundMaskSize(int maskSize)
        {
            int newMaskSize;
            // Only clamps to the range; the value is not adjusted otherwise, so even sizes pass
            // through unchanged.
            if (maskSize < MIN_MASK_SIZE)
            {
                newMaskSize = MIN_MASK_SIZE;
            }
            else if (maskSize > MAX_MASK_SIZE)
            {
                newMaskSize = MAX_MASK_SIZE;
            }
            else
            {
                newMaskSize = maskSize;
            }
            return newMaskSize;
        }
        #endregion
    }
}
