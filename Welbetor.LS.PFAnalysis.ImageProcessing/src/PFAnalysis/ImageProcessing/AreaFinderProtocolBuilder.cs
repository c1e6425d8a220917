/*
 * Turns an image into lists of float feature vectors for area finding, using Gabor-based
 * morphology values, intensity values from AvgSdvCenterPoint, or both, as an AreaFinderParam
 * selects. Initialize builds a 25-entry map keyed by the (morphology area, intensity area) pair
 * and runs the entry for the configured pair. That entry creates the convolution masks, sizes the
 * per-area result buffers, fills the matching per-area action arrays and picks one calculation
 * delegate. CalcFeature then converts the input image, runs that delegate and releases the
 * converted image. The delegates share the instance's mask and buffer fields: per-area actions
 * write into buffers, and MakeFeatureVector copies them into a new list, so each buffer must be
 * filled before each copy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OpenCvSharp;
using Welbetor.LS.PFAnalysis.Image;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// Initialize must run before use: until then feaAction is null and CalcFeature returns null.
    /// Calling Initialize again rebuilds the map and replaces every mask, buffer and action for the
    /// new parameters.
    /// </summary>
    public class AreaFinderProtocolBuilder
    {
        /// <summary>
        /// Supplies the area choices, the mask sizes (averageSizeOut, averageSizeIn), the Gabor
        /// inputs (Uh, calculateSize) and the binning passed to GaborImage. The map's lambdas read
        /// it when they run, not when they are built, so it must be assigned before SetActionParam.
        /// </summary>
        protected AreaFinderParam areaFinderParam;
        /// <summary>
        /// Both widths are passed to RotationImageCreater.Create on every morphology calculation,
        /// so a change made through the properties takes effect on the next CalcFeature call
        /// without reinitializing.
        /// </summary>
        private int displayWidth;
        private int saveWidth;

        /// <summary>
        /// Maps (morphology area, intensity area) to the action that sets masks, buffers and
        /// delegates for that combination. Tuple keys compare by value, so SetActionParam can look
        /// up an entry with a freshly built tuple.
        /// </summary>
        protected Dictionary<Tuple<RecognitionArea, RecognitionArea>, Action> feaImgActionMap;
        #region 特徴量生成に必要なマスクやアクション
        /// <summary>
        /// One entry per Gabor filter from CreateGaborMask. Its length sets how many Gabor images
        /// GenerateMorophologyImage allocates and how many floats each morphology buffer holds. It
        /// is null whenever the morphology area is None.
        /// </summary>
        private CvMat[][] gaborMask;
        /// <summary>
        /// Circle masks paired with an int that the intensity actions pass on to AvgSdvCenterPoint,
        /// while the morphology actions read only Item1. When morphology and intensity use the same
        /// area they share one mask. Each map entry assigns all four mask fields, creating the ones
        /// its chosen actions read and setting the rest to null.
        /// </summary>
        private Tuple<CvMat, int> globalMask;
        private Tuple<CvMat, int> localMask;
        private Tuple<CvMat, int> holeMask;

        /// <summary>
        /// One buffer per morphology area, index-aligned with morophologyFeatureAction. The buffers
        /// are reused and overwritten for every image, so their values must be copied out by
        /// MakeFeatureVector before the next image is processed.
        /// </summary>
        private float[][] morophologyFeature;
        /// <summary>
        /// One two-element buffer per intensity area, holding the two out values of
        /// AvgSdvCenterPoint in [0] and [1]. It is index-aligned with intensityFeatureAction.
        /// </summary>
        private float[][] intensityFeature;

        /// <summary>
        /// Action i always writes into buffer i of the matching feature array. Each action array is
        /// replaced together with its buffer array, so the lengths always match.
        /// </summary>
        private Action<IplImage[], float[]>[] morophologyFeatureAction;
        private Action<IplImage, float[]>[] intensityFeatureAction;

        /// <summary>
        /// The calculation chosen by SetFeatureAction; null means no feature is configured and
        /// CalcFeature returns null.
        /// </summary>
        private Func<IplImage, List<List<float>>> feaAction;
        #endregion 特徴量生成に必要なマスクやアクション

        /// <summary>
        /// Read-only. A different parameter set takes effect only through Initialize, because the
        /// masks and buffers are derived from it there.
        /// </summary>
        public AreaFinderParam AreaFinderParam
        {
            get
            {
                return areaFinderParam;
            }
        }

        public int DisplayWidth
        {
            get
            {
                return displayWidth;
            }

            set
            {
                displayWidth = value;
            }
        }

        public int SaveWidth
        {
            get
            {
                return saveWidth;
            }

            set
            {
                saveWidth = value;
            }
        }

        /// <summary>
        /// Leaves every field unset; Initialize must follow before CalcFeature yields any features.
        /// </summary>
        public AreaFinderProtocolBuilder()
        {

        }

        /// <summary>
        /// The order matters: the map must exist and areaFinderParam must be stored before
        /// SetActionParam runs an entry. The entry's lambda reads areaFinderParam for mask sizes
        /// and Gabor inputs at the moment it runs.
        /// </summary>
        public void Initialize(AreaFinderParam param,int displayWidth,int saveWidth)
        {
            feaImgActionMap = CreateFeaImgActionMap();
            areaFinderParam = param;
            DisplayWidth = displayWidth;
            SaveWidth = saveWidth;
            // The two flags and two areas from the parameter select exactly one map entry; a
            // disabled flag overrides its area, as SetActionParam shows.
            SetActionParam(areaFinderParam.isMorophology, areaFinderParam.isIntensity, areaFinderParam.morophologyArea, areaFinderParam.intensityArea);
        }

        /// <summary>
        /// モルフォロジー、輝度を行うエリアの組み合わせによって行う処理を決めるマップを生成する。
        /// </summary>
        /// <returns>モルフォロジーと輝度で行うエリアの組み合わせをkeyにしたAction実行マップ(Item1:モルフォロジー、Item2:輝度)</returns>
        protected Dictionary<Tuple<RecognitionArea, RecognitionArea>, Action> CreateFeaImgActionMap()
        {
            // Covers every pairing of the five RecognitionArea values used here, 5 × 5 = 25 keys.
            // Within each entry gaborMask is assigned before SetMorophologyAction, which reads
            // gaborMask.Length to size the buffers; reversing those steps would fail on a null
            // gaborMask. SetFeatureAction picks Morophology or Intensity when only one side is
            // active, All when both are, and None for the empty pair.
            return new Dictionary<Tuple<RecognitionArea, RecognitionArea>, Action>()
        {
            {
                    // なにもしない
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.None,RecognitionArea.None),
                    () =>
                    {
                        // 使用しないマスクはnullにする
                        gaborMask = null;
                        globalMask = null;
                        localMask = null;
                        holeMask = null;
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.None);
                        SetIntensityAction(RecognitionArea.None);
                        // With all masks null and both action arrays empty, feaAction becomes
                        // null, so CalcFeature returns null for this configuration.
                        SetFeatureAction(SelectedFeatureAction.None);
                    }
              }
              ,
              {
                    // 輝度のみグローバルエリア
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.None,RecognitionArea.OneArea),
                    () =>
                    {
                        // ガボールマスクは使用しない
                        gaborMask = null;
                        // 輝度はグローバルマスクを使用する
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        // 使用しないマスクはnullにする
                        localMask = null;
                        holeMask = null;
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.None);
                        SetIntensityAction(RecognitionArea.OneArea);
                        // Intensity only on the global area: CalcFeature yields a single vector of
                        // two values taken from the unrotated image.
                        SetFeatureAction(SelectedFeatureAction.Intensity);
                    }
              } 
              ,
              {
                    // 輝度のみグローバルとローカルエリア
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.None,RecognitionArea.TwoAreas),
                    () =>
                    {
                        // ガボールマスクは使用しない
                        gaborMask = null;
                        // 輝度はグローバルとローカルマスクを使用する
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        // Global uses averageSizeOut and local uses averageSizeIn.
                        // SetIntensityAction(TwoAreas) orders them global then local, so the
                        // vector is [global0, global1, local0, local1].
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 使用しないマスクはnullにする
                        holeMask = null;
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.None);
                        SetIntensityAction(RecognitionArea.TwoAreas);
                        SetFeatureAction(SelectedFeatureAction.Intensity);
                    }
              } 
              ,
              {
                    // 輝度のみ孔エリア
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.None,RecognitionArea.OneAreaWithHole),
                    () =>
                    {
                        // ガボールマスクは使用しない
                        gaborMask = null;
                        // 輝度は孔マスクを使用する
                        globalMask = null;
                        localMask = null;
                        // The hole mask is built from both sizes. Only this mask is needed,
                        // because IntensityOfHoleMask is the single intensity action for
                        // OneAreaWithHole.
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.None);
                        SetIntensityAction(RecognitionArea.OneAreaWithHole);
                        SetFeatureAction(SelectedFeatureAction.Intensity);
                    }
              } 
              ,
              {
                    // 輝度のみ孔とローカルエリア
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.None,RecognitionArea.TwoAreasWithHole),
                    () =>
                    {
                        // ガボールマスクは使用しない
                        gaborMask = null;
                        // 輝度は孔とローカルマスクを使用する
                        globalMask = null;
                        localMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // Here the order is hole first, then local, so the four intensity values
                        // come out as the hole pair followed by the local pair.
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.None);
                        SetIntensityAction(RecognitionArea.TwoAreasWithHole);
                        SetFeatureAction(SelectedFeatureAction.Intensity);
                    }
              }
              ,
              {
                    // グローバルのみモルフォロジー
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneArea,RecognitionArea.None),
                    () =>
                    {
                        // ガボールマスクはグローバル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // 輝度は使わない
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        // globalMask above is still required although intensity is off, because
                        // MorophologyOfGlobalMask reads its Item1; only localMask and holeMask go
                        // unused here.
                        localMask = null;
                        holeMask = null;
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneArea);
                        SetIntensityAction(RecognitionArea.None);
                        SetFeatureAction(SelectedFeatureAction.Morophology);
                    }
              }   
              ,
              {
                    // グローバルはモルフォロジーと輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneArea,RecognitionArea.OneArea),
                    () =>
                    {
                        // ガボールマスクはグローバル
                        gaborMask = ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // 輝度もグローバル
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        // A single globalMask serves both the morphology action and the intensity
                        // action. Each vector is therefore gaborMask.Length global Gabor values
                        // followed by the two global intensity values.
                        localMask = null;
                        holeMask = null;
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneArea);
                        SetIntensityAction(RecognitionArea.OneArea);
                        // All installs CalcAllFeature: one vector per rotated image, each ending
                        // in the same intensity values computed from the unrotated image.
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              }
              ,
              {
                    // グローバルはモルフォロジー、グローバルとローカルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneArea,RecognitionArea.TwoAreas),
                    () =>
                    {
                        // ガボールマスクはグローバル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // 輝度はグローバルとローカル
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        holeMask = null;
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneArea);
                        SetIntensityAction(RecognitionArea.TwoAreas);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              } 
              ,
              {
                    // グローバルはモルフォロジー、孔は輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneArea,RecognitionArea.OneAreaWithHole),
                    () =>
                    {
                        // ガボールマスクはグローバル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // 輝度は孔
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        // globalMask feeds the morphology side and holeMask the intensity side, so
                        // the two sides read different areas.
                        localMask = null;
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneArea);
                        SetIntensityAction(RecognitionArea.OneAreaWithHole);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              } 
              ,
              {
                    // グローバルはモルフォロジー、孔とローカルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneArea,RecognitionArea.TwoAreasWithHole),
                    () =>
                    {
                        // ガボールマスクはグローバル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // 輝度は孔とローカル
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        // All three circle masks are used: global for morphology, and hole and
                        // local for intensity.
                        localMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneArea);
                        SetIntensityAction(RecognitionArea.TwoAreasWithHole);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              } ,
              {
                    // グローバルとローカルはモルフォロジー
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreas,RecognitionArea.None),
                    () =>
                    {
                        // ガボールマスクはグローバルとローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // Morphology on two areas produces two Gabor buffers, global then local,
                        // so each vector holds 2 × gaborMask.Length morphology values.
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度を使用しない
                        holeMask = null;
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreas);
                        SetIntensityAction(RecognitionArea.None);
                        SetFeatureAction(SelectedFeatureAction.Morophology);
                    }
              }
              ,
              {
                    // グローバルとローカルはモルフォロジー、グローバルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreas,RecognitionArea.OneArea),
                    () =>
                    {
                        // ガボールマスクはグローバルとローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度はグローバル
                        holeMask = null;
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreas);
                        // Intensity reuses the globalMask already built for the morphology side,
                        // so no extra mask is needed.
                        SetIntensityAction(RecognitionArea.OneArea);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              }
              ,
              {
                    // グローバルとローカルはモルフォロジー、グローバルとローカルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreas,RecognitionArea.TwoAreas),
                    () =>
                    {
                        // ガボールマスクはグローバルとローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度もグローバルとローカル
                        holeMask = null;
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreas);
                        // Example: if gaborMask held 10 entries, each vector would have 10 + 10
                        // morphology values followed by 2 + 2 intensity values, 24 in total.
                        SetIntensityAction(RecognitionArea.TwoAreas);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              }
              ,
              {
                    // グローバルとローカルはモルフォロジー、孔は輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreas,RecognitionArea.OneAreaWithHole),
                    () =>
                    {
                        // ガボールマスクはグローバルとローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度は孔
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreas);
                        // Morphology reads globalMask and localMask, while intensity reads
                        // holeMask alone.
                        SetIntensityAction(RecognitionArea.OneAreaWithHole);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              } 
              ,
              {
                    // グローバルとローカルはモルフォロジー、孔とローカルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreas,RecognitionArea.TwoAreasWithHole),
                    () =>
                    {
                        // ガボールマスクはグローバルとローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度は孔とローカル
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreas);
                        SetIntensityAction(RecognitionArea.TwoAreasWithHole);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              }
              ,
              {
                    // 孔はモルフォロジー
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneAreaWithHole,RecognitionArea.None),
                    () =>
                    {
                        // ガボールマスクは孔
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // 輝度は使わない
                        globalMask = null;
                        localMask = null;
                        // Morphology with a hole reads only holeMask, because
                        // MorophologyOfHoleMask is the single morphology action; global and local
                        // stay null.
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneAreaWithHole);
                        SetIntensityAction(RecognitionArea.None);
                        SetFeatureAction(SelectedFeatureAction.Morophology);
                    }
              } 
              ,
              {
                    // 孔はモルフォロジー、グローバルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneAreaWithHole,RecognitionArea.OneArea),
                    () =>
                    {
                        // ガボールマスクは孔
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // 輝度はグローバル
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask = null;
                        // holeMask serves the morphology side, and globalMask above is the mask
                        // the intensity side reads.
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneAreaWithHole);
                        SetIntensityAction(RecognitionArea.OneArea);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              }
              ,
              {
                    // 孔はモルフォロジー、グローバルとローカルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneAreaWithHole,RecognitionArea.TwoAreas),
                    () =>
                    {
                        // ガボールマスクは孔
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // Every circle mask is needed: hole for morphology, and global and local
                        // for intensity.
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneAreaWithHole);
                        SetIntensityAction(RecognitionArea.TwoAreas);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              }
              ,
              {
                    // 孔とモルフォロジー、輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneAreaWithHole,RecognitionArea.OneAreaWithHole),
                    () =>
                    {
                        // ガボールマスクは孔
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // 輝度は孔
                        globalMask = null;
                        // One holeMask is shared by the morphology action and the intensity
                        // action.
                        localMask = null;
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneAreaWithHole);
                        SetIntensityAction(RecognitionArea.OneAreaWithHole);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              } 
              ,
              {
                    // 孔はモルフォロジー、孔とローカルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.OneAreaWithHole,RecognitionArea.TwoAreasWithHole),
                    () =>
                    {
                        // ガボールマスクは孔
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // global stays null here. hole is shared by both sides, and local is read
                        // only by IntensityOfLocalMask.
                        globalMask = null;
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.OneAreaWithHole);
                        SetIntensityAction(RecognitionArea.TwoAreasWithHole);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              },
              {
                    // 孔とローカルのモルフォロジー
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreasWithHole,RecognitionArea.None),
                    () =>
                    {
                        // ガボールマスクは孔とローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // Morphology on hole and local needs both masks even with intensity off,
                        // so holeMask below is still created for MorophologyOfHoleMask.
                        globalMask = null;
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度は使わない
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreasWithHole);
                        SetIntensityAction(RecognitionArea.None);
                        SetFeatureAction(SelectedFeatureAction.Morophology);
                    }
              }
              ,
              {
                    // 孔とローカルのモルフォロジー、グローバルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreasWithHole,RecognitionArea.OneArea),
                    () =>
                    {
                        // ガボールマスクは孔とローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // globalMask is read by the intensity side; localMask and holeMask are
                        // read by the morphology side.
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度はグローバル
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreasWithHole);
                        SetIntensityAction(RecognitionArea.OneArea);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              },
              {
                    // 孔とローカルのモルフォロジー、グローバルとローカルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreasWithHole,RecognitionArea.TwoAreas),
                    () =>
                    {
                        // ガボールマスクは孔とローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // hole and local feed morphology while global and local feed intensity, so
                        // localMask is shared.
                        globalMask = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut);
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度はグローバルとローカル
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreasWithHole);
                        SetIntensityAction(RecognitionArea.TwoAreas);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              },
              {
                    // 孔とローカルのモルフォロジー、孔は輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreasWithHole,RecognitionArea.OneAreaWithHole),
                    () =>
                    {
                        // ガボールマスクは孔とローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // Neither side reads globalMask in this combination, so it is left null.
                        globalMask = null;
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度は孔
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreasWithHole);
                        SetIntensityAction(RecognitionArea.OneAreaWithHole);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              },
              {
                    // 孔とローカルのモルフォロジー、孔とローカルは輝度
                    new Tuple<RecognitionArea, RecognitionArea>(RecognitionArea.TwoAreasWithHole,RecognitionArea.TwoAreasWithHole),
                    () =>
                    {
                        // ガボールマスクは孔とローカル
                        gaborMask =  ConvolutionProcessor.CreateGaborMask(7, 6, 0.45f, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        // Both sides use hole then local. The vector is therefore [hole Gabor
                        // values, local Gabor values, hole intensity pair, local intensity pair].
                        globalMask = null;
                        localMask  = ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn);
                        // 輝度は孔とローカル
                        holeMask = ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn);
                        // モルフォロジーと輝度の特徴量計算アクションを格納する配列生成
                        SetMorophologyAction(RecognitionArea.TwoAreasWithHole);
                        SetIntensityAction(RecognitionArea.TwoAreasWithHole);
                        SetFeatureAction(SelectedFeatureAction.All);
                    }
              }
         };
        }

        /// <summary>
        /// A disabled flag forces its side to None, whatever area is configured. Example: isMoro
        /// false, isInte true, moroArea TwoAreas and inteArea OneAreaWithHole give the key (None,
        /// OneAreaWithHole), so only holeMask is built and each vector has two values. An area
        /// value outside the 25 keys makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        protected void SetActionParam(bool isMoro, bool isInte, RecognitionArea moroArea, RecognitionArea inteArea)
        {
            RecognitionArea m = isMoro ? moroArea : RecognitionArea.None;
            RecognitionArea i = isInte ? inteArea : RecognitionArea.None;
            Tuple<RecognitionArea, RecognitionArea> key = new Tuple<RecognitionArea, RecognitionArea>(m, i);
            feaImgActionMap[key]();
        }

        /// <summary>
        /// Each area gets one buffer of gaborMask.Length floats, so gaborMask must already be
        /// assigned for every case except None. The action order fixes where each area's values
        /// land in the vector: global before local, and hole before local.
        /// </summary>
        private void SetMorophologyAction(RecognitionArea param)
        {
            switch (param)
            {
                case RecognitionArea.None:
                    // Empty arrays rather than null let GenerateMorophologyImage and
                    // MakeFeatureVector loop zero times.
                    morophologyFeature = new float[0][];
                    morophologyFeatureAction = new Action<IplImage[], float[]>[0];
                    break;

                case RecognitionArea.OneArea:
                    morophologyFeature = new float[][] { new float[gaborMask.Length] };
                    morophologyFeatureAction = new Action<IplImage[], float[]>[] { MorophologyOfGlobalMask };
                    break;

                case RecognitionArea.TwoAreas:
                    morophologyFeature = new float[][] { new float[gaborMask.Length], new float[gaborMask.Length] };
                    morophologyFeatureAction = new Action<IplImage[], float[]>[] { MorophologyOfGlobalMask, MorophologyOfLocalMask };
                    break;

                case RecognitionArea.OneAreaWithHole:
                    morophologyFeature = new float[][] { new float[gaborMask.Length] };
                    morophologyFeatureAction = new Action<IplImage[], float[]>[] { MorophologyOfHoleMask };
                    break;

                case RecognitionArea.TwoAreasWithHole:
                    morophologyFeature = new float[][] { new float[gaborMask.Length], new float[gaborMask.Length] };
                    morophologyFeatureAction = new Action<IplImage[], float[]>[] { MorophologyOfHoleMask, MorophologyOfLocalMask };
                    break;

                default:
                    // Reached only for a RecognitionArea value without a case; the map's entries
                    // pass only the five handled values.
                    throw new ArgumentException("Invalid Parameter", nameof(param));


            }
        }

        /// <summary>
        /// Each area gets two floats because AvgSdvCenterPoint produces two out values. The
        /// ordering matches the morphology side: global before local, and hole before local.
        /// </summary>
        private void SetIntensityAction(RecognitionArea param)
        {
            switch (param)
            {
                case RecognitionArea.None:
                    // Empty arrays make GenerateIntensityImage a no-op and add nothing to the
                    // vector.
                    intensityFeature = new float[0][];
                    intensityFeatureAction = new Action<IplImage, float[]>[0];
                    break;

                case RecognitionArea.OneArea:
                    intensityFeature = new float[][] { new float[2] };
                    intensityFeatureAction = new Action<IplImage, float[]>[] { IntensityOfGlobalMask };
                    break;

                case RecognitionArea.TwoAreas:
                    intensityFeature = new float[][] { new float[2], new float[2] };
                    intensityFeatureAction = new Action<IplImage, float[]>[] { IntensityOfGlobalMask, IntensityOfLocalMask };
                    break;

                case RecognitionArea.OneAreaWithHole:
                    intensityFeature = new float[][] { new float[2] };
                    intensityFeatureAction = new Action<IplImage, float[]>[] { IntensityOfHoleMask };
                    break;

                case RecognitionArea.TwoAreasWithHole:
                    intensityFeature = new float[][] { new float[2], new float[2] };
                    intensityFeatureAction = new Action<IplImage, float[]>[] { IntensityOfHoleMask, IntensityOfLocalMask };
                    break;

                default:
                    throw new ArgumentException("Invalid Parameter", nameof(param));

            }
        }

        /// <summary>
        /// Chooses which calculation CalcFeature runs. The delegates differ in whether rotated
        /// images are made and whether intensity is computed once per call.
        /// </summary>
        private void SetFeatureAction(SelectedFeatureAction param)
        {
            switch (param)
            {
                case SelectedFeatureAction.None:
                    feaAction = null;
                    break;
                case SelectedFeatureAction.Morophology:
                    feaAction = CalcMorophologyFeature;
                    break;
                case SelectedFeatureAction.Intensity:
                    feaAction = CalcIntensityFeature;
                    break;
                case SelectedFeatureAction.All:
                    feaAction = CalcAllFeature;
                    break;
                default:
                    throw new ArgumentException("Invalid Parameter", nameof(param));

            }
        }

        /// <summary>
        /// Returns null when no calculation is configured, including before Initialize. Otherwise
        /// it converts the image to IplImage, runs the selected calculation and releases the
        /// converted image. The returned lists are new copies, so they stay valid after later calls
        /// reuse the buffers.
        /// </summary>
        public List<List<float>> CalcFeature(YImage src)
        {
            if(feaAction != null)
            {
                IplImage img = ImageConverter.ConvertFromIImageToIplImage(src);
                List<List<float>> result = feaAction(img);
                Cv.ReleaseImage(img);
                return result;
            }

            return null;

        }

        /// <summary>
        /// Intensity-only path: no rotations are made, so the result always holds exactly one
        /// vector. GenerateIntensityImage fills intensityFeature before MakeFeatureVector copies
        /// it. Because morophologyFeature is empty in this mode, the vector holds only intensity
        /// values, 2 or 4 of them.
        /// </summary>
        private List<List<float>> CalcIntensityFeature(IplImage src)
        {
            List<List<float>> featureList = new List<List<float>>();

            GenerateIntensityImage(src);
            List<float> feature = MakeFeatureVector();

            featureList.Add(feature);

            return featureList;
        }

        /// <summary>
        /// Produces one vector per rotated image, in the order of the rotation list. The range loop
        /// runs in parallel, but each GenerateMorophologyImage and MakeFeatureVector pair runs
        /// inside the lock, because both use the shared morophologyFeature buffers. Without the
        /// lock, one image's values could be copied while another image is overwriting them.
        /// </summary>
        private List<List<float>> CalcMorophologyFeature(IplImage src)
        {
            List<IplImage> srcList = MakeRotationImageSourceList(src);
            List<List<float>> featureList = new List<List<float>>();
            
            // Writing by index keeps the result order equal to the rotation order, whichever
            // worker finishes first.
            List<float>[] featureListArray = new List<float>[srcList.Count];

            Parallel.ForEach(Partitioner.Create(0, srcList.Count), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    IplImage target = srcList[i];
                    // The lock is on a local array, so it serializes only this call's workers. It
                    // spans both computing and copying, so each copy sees a single image's values.
                    lock (featureListArray)
                    {
                        GenerateMorophologyImage(target);
                        List<float> feature = MakeFeatureVector();
                        featureListArray[i] = feature;
                    }
                }

            });
            // Each element is a separate list built by MakeFeatureVector, so later buffer reuse
            // does not change it.
            featureList = featureListArray.ToList();

            // The rotated images are released only after all features are taken;
            // GenerateMorophologyImage releases its Gabor images but not its input.
            foreach (var target in srcList)
            {
                Cv.ReleaseImage(target);
            }

            return featureList;
        }

        /// <summary>
        /// Intensity is computed once on the unrotated source, so every vector ends with the same
        /// intensity values, while morphology is recomputed for each rotated image. With R rotated
        /// images the result holds R vectors. This path runs sequentially, so no lock is taken.
        /// </summary>
        private List<List<float>> CalcAllFeature(IplImage src)
        {
            List<List<float>> featureList = new List<List<float>>();
            // This call must precede the loop, because MakeFeatureVector copies intensityFeature
            // on every iteration. Without it, the buffer would still hold the previous image's
            // values.
            GenerateIntensityImage(src);
            List<IplImage> srcList = MakeRotationImageSourceList(src);

            foreach (var target in srcList)
            {
                GenerateMorophologyImage(target);
                List<float> feature = MakeFeatureVector();
                featureList.Add(feature);
            }

            foreach (var target in srcList)
            {
                Cv.ReleaseImage(target);
            }

            return featureList;
        }

        /// <summary>
        /// The number and size of the rotated images come from RotationImageCreater with the
        /// current displayWidth and saveWidth. The caller releases the returned images.
        /// </summary>
        private List<IplImage> MakeRotationImageSourceList(IplImage src)
        {
            return RotationImageCreater.Create(src, displayWidth, saveWidth);
        }

        /// <summary>
        /// Builds a new list with all morphology buffers in index order, then all intensity
        /// buffers. Because it copies, later refills of the buffers do not affect the returned
        /// list. The flag checks agree with SetActionParam, which has already emptied the buffer
        /// array of a disabled side.
        /// </summary>
        private List<float> MakeFeatureVector()
        {
            List<float> features = new List<float>();

            if (areaFinderParam.isMorophology)
            {
                for (int i = 0; i < morophologyFeature.Length; i++)
                {
                    float[] target = morophologyFeature[i];
                    for (int j = 0; j < target.Length; j++)
                    {
                        features.Add(target[j]);
                    }
                }
            }

            if (areaFinderParam.isIntensity)
            {
                for (int i = 0; i < intensityFeature.Length; i++)
                {
                    float[] target = intensityFeature[i];
                    for (int j = 0; j < target.Length; j++)
                    {
                        features.Add(target[j]);
                    }
                }
            }

            return features;
        }

        /// <summary>
        /// Each morphology action fills feaImg, sized to gaborMask.Length, from the Gabor images
        /// using only Item1 of its mask. The three actions differ only in which mask they read, and
        /// that mask must be non-null for the configured area.
        /// </summary>
        private void MorophologyOfGlobalMask(IplImage[] gabor, float[] feaImg)
        {
            ConvolutionProcessor.AvgGaborCenterPoint(gabor, feaImg, globalMask.Item1);
        }

        private void MorophologyOfLocalMask(IplImage[] gabor, float[] feaImg)
        {
             ConvolutionProcessor.AvgGaborCenterPoint(gabor, feaImg, localMask.Item1);
        }

        private void MorophologyOfHoleMask(IplImage[] gabor, float[] feaImg)
        {
            ConvolutionProcessor.AvgGaborCenterPoint(gabor, feaImg, holeMask.Item1);
        }


        /// <summary>
        /// Writes the two out values of AvgSdvCenterPoint straight into fea[0] and fea[1], passing
        /// both the mask and its paired int; the local and hole variants differ only in the mask.
        /// </summary>
        private void IntensityOfGlobalMask(IplImage img, float[] fea)
        {
            ConvolutionProcessor.AvgSdvCenterPoint(img,out fea[0],out fea[1], globalMask.Item1, globalMask.Item2);
        }

        private void IntensityOfLocalMask(IplImage img, float[] fea)
        {
            ConvolutionProcessor.AvgSdvCenterPoint(img, out fea[0],out fea[1], localMask.Item1, localMask.Item2);
        }

        private void IntensityOfHoleMask(IplImage img, float[] fea)
        {
            ConvolutionProcessor.AvgSdvCenterPoint(img, out fea[0], out fea[1], holeMask.Item1, holeMask.Item2);
        }

        /// <summary>
        /// Allocates one single-channel 32-bit float image per Gabor mask at the input's size and
        /// has GaborImage fill them using the binning setting. It then runs every morphology action
        /// over that same set of images. Each action writes only its own buffer
        /// morophologyFeature[i], so the actions can run in parallel while sharing the images for
        /// reading.
        /// </summary>
        private void GenerateMorophologyImage(IplImage img)
        {
            int w = img.Width;
            int h = img.Height;
            int maskNum = gaborMask.Length;
            IplImage[] gaborImg = new IplImage[maskNum];

            for (int i = 0; i < maskNum; i++)
            {
                gaborImg[i] = new IplImage(new CvSize(w, h),BitDepth.F32,1);
            }

            ConvolutionProcessor.GaborImage(img, gaborImg, gaborMask, areaFinderParam.binning);
         
            Parallel.ForEach(Partitioner.Create(0, morophologyFeatureAction.Length), range =>
            {
                for (int i = range.Item1; i < range.Item2; i++)
                {
                    morophologyFeatureAction[i](gaborImg, morophologyFeature[i]);
                }

            });

            // Parallel.ForEach returns only after every range has finished, so releasing the Gabor
            // images here cannot overlap with the actions reading them.
            for (int i = 0; i < maskNum; i++)
            {
                Cv.ReleaseImage(gaborImg[i]);
            }
        }

        /// <summary>
        /// Runs on the image as given, one action at a time, and each action i fills
        /// intensityFeature[i]. With no intensity area the array is empty and nothing happens.
        /// </summary>
        private void GenerateIntensityImage(IplImage img)
        {
            for (int i = 0; i < intensityFeatureAction.Length; i++)
            {
                intensityFeatureAction[i](img, intensityFeature[i]);
            }
        }

        /// <summary>
        /// Names the calculation that SetFeatureAction installs; All selects CalcAllFeature, which
        /// combines morphology and intensity.
        /// </summary>
        private enum SelectedFeatureAction
        {
            None, Morophology, Intensity, All
        }
    }
}
