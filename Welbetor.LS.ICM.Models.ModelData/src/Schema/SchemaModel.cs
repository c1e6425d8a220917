#pragma warning disable 1591

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    
    /// <remarks/>
    [System.Serializable()]
    public enum AcquisitionMode
    {
        
        /// <remarks/>
        Optimization,
        
        /// <remarks/>
        Manual,
        
        /// <remarks/>
        Sequential,
        // The mode the instrument model (044) gives its default imaging protocol; the acquisition
        // setting builds it one channel per item, as Manual.
        ContinuousImaging,
    }


    /// <remarks/>
    public enum AlgorithmType
    {
        
        /// <remarks/>
        Basic,
        
        /// <remarks/>
        Advance,
    }

    /// <remarks/>
    public enum AnalysisMethodType
    {

        /// <remarks/>
        Unknown,


        /// <remarks/>
        BasicOperation,


        /// <remarks/>
        ImageOperation,

        /// <remarks/>
        ImageFilter,

        /// <remarks/>
        Binarization,

        /// <remarks/>
        BinarizeTransform,

        /// <remarks/>
        Labeling,

        /// <remarks/>
        LabelTransform,

        /// <remarks/>
        FeatureFilter,

        /// <remarks/>
        Link,
        /// <remarks/>

        BinaryOperation,
        MathematicalMorphology, MathematicalMorphologyLabels, FilteringImage, Algebraic, SegmentingImage, LabelingImage, ConversionImageData, DependencyAnalysis, BinaryImages,
        DetectionFilter,
        ImageProcessing,
        // The method types the instrument model (044) gives its default analysis protocol.
        Contrast,
        Lebel,
        FilterObject,
    }

    /// <remarks/>
    public enum AnalyzedAreaDataSourceType
    {

        /// <remarks/>
        Database,

        /// <remarks/>
        CSV,
        FishEye = 2,
    }

    /// <remarks/>
    public enum AreaDeterminationMethod
    {

        /// <remarks/>
        ObjectCenter,

        /// <remarks/>
        GridPattern,
    }

    /// <summary>
    /// CV Metadataの出力先を定義します。
    /// </summary>
    public enum CVMetadataOutputTarget
    {

        /// <summary>
        /// 測定結果
        /// </summary>
        Measurement,

        /// <summary>
        /// 画像（Image）でOutputMetadata指定したチャネルのみに出力
        /// </summary>
        Image,
        /// <summary>
        /// 画像（Image）およびProjectionに出力。選択オプションによらず出力先は固定でOutputMetadata指定が無視される
        /// </summary>
        ImageAndProjection,
    }

    /// <summary>
    /// CV-PPファイル処理アクション
    /// </summary>
    public enum CVPPFileMoveAction
    {
        /// <summary>
        /// Nothing is pinned to zero, so a default or unset value of this type means no file
        /// action; Move and Copy follow implicitly as 1 and 2, and inserting a member before them
        /// would renumber any stored values.
        /// </summary>
        Nothing = 0,
        Move,
        Copy,
        // The action the start-up loader (011) sets in maintenance mode; no file tells more of it, so it
        // is an action of its own and no move or copy (CVPPPostProcess.HasMoveAction).
        DoOnlyYKWoCode = 3,
    }

    /// <summary>
    /// CV-PP終了時処理モード
    /// </summary>
    public enum CVPPMode
    {
        /// <summary>
        /// The numbers are explicit, so a stored or transmitted integer keeps its meaning even if
        /// members are reordered; Resume is zero and is therefore what a default instance of this
        /// type holds.
        /// </summary>
        Resume = 0,
        Suspend = 1,
        ForceNormal = 2,
    }

    /// <remarks/>
    public enum CellSamplingMode
    {

        /// <remarks/>
        AutomaticExtraction = 1,

        /// <remarks/>
        AutomaticPicking = 2,

        /// <remarks/>
        AutomaticDischarge = 3,

        /// <remarks/>
        AutomaticExtractionDischarge = 4,

        /// <remarks/>
        ManualSampling = 10,

        /// <remarks/>
        ManualSamplingAutoDischarge = 11,

        /// <summary>
        /// Tissue Sampling (No flow/No injection)
        /// </summary>
        AutoTissueSampling = 20,

        /// <summary>
        /// Tissue Sampling (Flow/Injection)
        /// </summary>
        AutoTissueSamplingMS = 21,

        /// <summary>
        /// Manual Tissue Sampling (No flow/No injection)
        /// </summary>
        ManualTissueSampling = 30,

        /// <summary>
        /// Manual Tissue Sampling (Flow/Injection)
        /// </summary>
        ManualTissueSamplingMS = 31,
    }

    /// <remarks/>
    public enum CollectionAttachmentType
    {
        /// <remarks/>
        UnknownType = -1,
        /// <remarks/>
        SS2000CollectionLoader = 1,
        /// <remarks/>
        SS2000CollectionOption,
        /// <remarks/>
        SS2000CollectionBlock,
        // The microplate stage of the SS2000 collection handler (044 sets it on its Z-bottom
        // microplate attachment).
        MicroPlateStage,
    }

    /// <summary>
    /// There is no member for zero, so a default or uninitialized value of this type matches
    /// neither Simple nor Multi and fails a switch or equality test against both.
    /// </summary>
    public enum DPCModeType
    {
        /// <summary>
        /// Simple is 1 and Multi is 2; parsing an integer outside these two still yields a value of
        /// this type, because enums do not check range.
        /// </summary>
        Simple = 1,
        Multi = 2,
    }

    /// <remarks/>
    public enum DirectionType
    {

        /// <remarks/>
        None,

        /// <remarks/>
        LeftTop,

        /// <remarks/>
        LeftBottom,

        /// <remarks/>
        RightTop,

        /// <remarks/>
        RightBottom,

        /// <remarks/>
        Center = RightBottom,
    }

    /// <remarks/>
    public enum EAdminToolExitCode
    {
        /// <remarks/>
        NoError,
        /// <remarks/>
        Error,
        /// <remarks/>
        SilentNoError,
    }

    /// <remarks/>
    public enum EAttachmentType
    {
        /// <remarks/>
        UnknownType = -1,
        /// <remarks/>
        Dish1,
        /// <remarks/>
        Dish3,
        /// <remarks/>
        PreparedSlide1,
        /// <remarks/>
        PreparedSlide4,
        /// <remarks/>
        Microplate,
        /// <remarks/>
        ChamberedSlide,
        /// <remarks/>
        ChamberedMicroplate,
        /// <remarks/>
        Dish1R2,
        /// <remarks/>
        PreparedSlide1R2
        ,
        /// <remarks/>
        LowTempDish1,
        /// <summary>
        /// These two members continue implicitly from LowTempDish1, so adding a member above them
        /// shifts their numbers; UnknownType is -1, so Dish1 starts at 0.
        /// </summary>
        CoverGlassChamber,
        PreparedSlide1R3,
        /// <summary>
        /// The values from here on are explicit and leave gaps, so they stay fixed when members are
        /// added to the implicitly numbered group above, as long as that group stays below 100.
        /// </summary>
        StageCenterAdjuster = 100,
        ShadingMeasurement = 101,
        /// <summary>
        /// The separate thousand-based ranges keep these values apart from the container members
        /// above, and the 3000 and 4000 ranges apart from each other; a new member should keep to
        /// its own range.
        /// </summary>
        ICMAttachment = 3000,
        ICMAttachmentEnviroment = 3001,
        CQAttachmentEnviroment = 4001,
        // The kinds the instrument model (044) filters by machine: the CQ attachment beside its
        // environment one, and the HM attachment that the CQV alone sees (a range of its own).
        CQAttachment = 4000,
        HMAttachment = 5000,

        // The attachment kinds the instrument model (044) names (a range of their own): the base
        // holders (whole-cell, all-wells, slide, dish jig, others, well handling) and the lens
        // layouts over a well plate or well area.
        WholeCellImaging = 6000,
        AllWellsImaging = 6001,
        Slide = 6002,
        DishJig = 6003,
        Others = 6004,
        WellHandling = 6005,
        WellPlate_FixedLens = 6100,
        WellPlate_MoveLens = 6101,
        WellPlateEx_MoveLens = 6102,
        WellArea_MoveLens = 6103,
    }

    /// <remarks/>
    public enum ECellPosition
    {
        /// <remarks/>
        Top,
        /// <remarks/>
        Bottom,
    }

    /// <remarks/>
    public enum ECellSamplingSelectionMethod
    {
        /// <remarks/>
        User,
        /// <remarks/>
        Machine,
    }

    /// <remarks/>
    public enum EChannelZStackMode
    {
        /// <remarks/>
        All,
        /// <remarks/>
        Center1,
        /// <remarks/>
        NSlices,
        /// <remarks/>
        CenterNSlices,
        Average,
    }

    /// <remarks/>
    public enum EGasketType
    {
        /// <remarks/>
        CoverGlassType,
        /// <remarks/>
        SlideGlassType,
    }

    /// <remarks/>
    public enum EHandlingMachineType
    {
        /// <remarks/>
        Nothing,
        /// <remarks/>
        Prototype,
        /// <remarks/>
        SS2000,
        /// <remarks/>
        ParallelPlate,
        /// <remarks/>
        DRAVIRIA_COBAS8800,
        // The handling units the instrument model (044) tells apart.
        Standard = 100,
        MM = 103,
        NoneMM,
        SS_Z,
        // The administration tool's (005) kinds: RobotOnly (no handler) and CQ (the CQV's handler).
        RobotOnly = 200,
        CQ = 202,
    }

    /// <remarks/>
    [System.FlagsAttribute()]
    public enum EHandlingSampleContainerType
    {
        /// <remarks/>
        Unknown = 0,
        /// <remarks/>
        Microplate = 1,
        /// <remarks/>
        PCR = 2,
        /// <remarks/>
        DirectMS = 4,
        /// <remarks/>
        Block = 8,
        /// <remarks/>
        Volume100 = 16,
        /// <remarks/>
        Volume200 = 32,
        /// <remarks/>
        PCRBlock100 = PCR | Block | Volume100,
        /// <remarks/>
        PCRBlock200 = PCR | Block | Volume200,
        // The Z-bottom microplate the instrument model (044) sets on the CVPP microplate stage: a
        // microplate (AsBase gives Microplate) with a flag of its own.
        MicroplateZBottom = Microplate | 64,
        // A microplate held in a rack (044 adds such 96-well plates as handling containers): a flag of its own.
        RackType = 128,
    }

    /// <remarks/>
    public enum EImageCompressType
    {
        /// <remarks/>
        Lzw = 4,
        /// <remarks/>
        Zip = 6,
        /// <remarks/>
        Lzw2 = 7,
    }

    /// <remarks/>
    public enum EIncubationMode
    {

        /// <remarks/>
        HighTemperature,
        /// <remarks/>
        LowTemperature,
        /// <remarks/>
        NoCO2Control,
        /// <remarks/>
        Control,
    }

    /// <remarks/>
    public enum EMachineGenre
    {
        /// <remarks/>
        Imager,
        /// <remarks/>
        Handler,
    }

    /// <remarks/>
    public enum EMachineType
    {
        /// <remarks/>
        CV1000 = 0,
        /// <remarks/>
        ICM = 1,
        /// <remarks/>
        CQ = 2,
        // Machines of their own the instrument model (044) names.
        CQ2 = 4,
        Single = 5,
        // Machine types the engineering tool (019) names: the medium one (SSR heaters) and the separate
        // one (analog heaters).
        Medium = 6,
        Separate = 7,
        // Machines of their own the administration tool (005) names: the high-resolution model,
        // Inspection and Mounter.
        ICM_HighResolution = 8,
        Inspection = 9,
        Mounter = 10,
        // A machine of its own with its own motor list (019 MotorViewModel).
        IDL = 11,
        // The CQ1 (ICM) variant the administration tool (005) names beside it.
        CQ1_2LDDA = 12,
    }

    /// <remarks/>
    public enum EMeasurementResult
    {
        /// <remarks/>
        Completed,
        /// <remarks/>
        Stopped,
        /// <remarks/>
        Aborted,
        /// <remarks/>
        UnexpectedAbort,
    }

    /// <remarks/>
    public enum EPriorityMode
    {
        /// <remarks/>
        ZStakingPriority,
        /// <remarks/>
        ChannelPriority,
    }

    /// <remarks/>
    public enum EResourceFeature
    {
        /// <remarks/>
        RTF,
        /// <remarks/>
        AlmDef,
        /// <remarks/>
        MeasurementMode,
        /// <remarks/>
        Icon,
        /// <remarks/>
        AbtPict,
        /// <remarks/>
        LiPict,
    }

    /// <remarks/>
    public enum ESampleContainerType
    {
        /// <remarks/>
        Dish = 1,
        /// <remarks/>
        PreparedSlide,
        /// <remarks/>
        Microplate,
        /// <remarks/>
        CoverGlassChamber,
        /// <remarks/>
        SlideChamber,
        /// <remarks/>
        Dish60mm,
    }

    /// <remarks/>
    public enum ESaveMemoryMode
    {
        /// <remarks/>
        LensTeachPosPulse,
        /// <remarks/>
        LaserThresh,
    }

    /// <remarks/>
    public enum ESoftFocusFrequency
    {
        /// <remarks/>
        FirstTime,
        /// <remarks/>
        EveryTime,
    }

    /// <remarks/>
    public enum ESubItemKeyMode
    {
        /// <remarks/>
        DontSplit,
        /// <remarks/>
        Well,
        /// <remarks/>
        Area,
    }

    /// <remarks/>
    public enum ETemperatureControlMode
    {
        /// <remarks/>
        Heater,
        /// <remarks/>
        Peltier,
        // Control to a constant target temperature (044 default environment setting).
        Constant,
    }

    /// <remarks/>
    public enum EWellCountMethod
    {
        /// <remarks/>
        Single,
        /// <remarks/>
        HolderCount,
        /// <remarks/>
        ContainerWellCount,
    }

    /// <remarks/>
    public enum ExtractionMethod
    {
        /// <summary>
        /// Ratio is 0 and Number is 1 by implicit numbering, as the trailing notes record;
        /// reordering the two members swaps any stored value.
        /// </summary>
        Ratio, //0
        Number, //1
    }

    /// <remarks/>
    public enum ExtractionOrder
    {
        /// <remarks/>
        Top,
        /// <remarks/>
        Mean,
        /// <remarks/>
        Bottom,
    }

    /// <summary>Fast Time GC(LOH圧縮)の設定を表します。</summary>
    public enum FastTimeGCMode
    {

        /// <summary>設定しません。</summary>
        None = 0,
        /// <summary>既定のモードを使用します。</summary>
        Default = 1,
        /// <summary>LOH圧縮なしモードで測定します。</summary>
        NormalCollection = 2,
        /// <summary>LOH圧縮ありモードで測定します。</summary>
        LOHCompaction = 3,
    }


        /// <remarks/>
    public enum FiledAnalysisType
    {
        /// <remarks/>
        Single,
        /// <remarks/>
        TilingArea,
        /// <remarks/>
        SelectedSingle,
        // Field analysis over the Z/T items, or over fields alone (044 analysis protocol).
        ZT,
        F,
    }

    /// <remarks/>
    public enum FocusLocationType
    {

        /// <remarks/>
        EveryField,

        /// <remarks/>
        CenterArea,

        /// <remarks/>
        CenterWell,
        // Locations of their own the action components (001) name: OFF and before the first field.
        OFF = 3,
        BeforeFirstField = 5,
    }

    /// <remarks/>
    public enum GridPatternFieldSelectMode
    {
        /// <remarks/>
        All,

        /// <remarks/>
        MaxField,

        /// <remarks/>
        MinObject,
    }

    /// <remarks/>
    public enum GroupFunctionType
    {

        /// <remarks/>
        Average,

        /// <remarks/>
        Median,

        /// <remarks/>
        StandardDeviation,

        /// <remarks/>
        Count,

        /// <remarks/>
        Total,
        /// <remarks/>
        Sum = Total,

        /// <remarks/>
        Min,

        /// <remarks/>
        Max,
        FoFidListup = 7,
        None = 8,
    }

    /// <summary>
    /// 各HolderItemType の共通入口の属性
    /// </summary>
    public enum HolderItemType
    {
        /// <remarks/>
        Unknown,
        /// <remarks/>
        Dish,
        /// <remarks/>
        PreparedSlide,
        /// <remarks/>
        Microplate,
        /// <remarks/>
        CoverGlassChamber,
        /// <remarks/>
        SlideChamber,
        /// <remarks/>
        Dish60mm,
    }

        /// <remarks/>
    public enum ImageAFType
    {
        /// <remarks/>
        EveryField,

        /// <remarks/>
        CenterOfArea,

        /// <remarks/>
        CenterOfWell,
    }

    /// <remarks/>
    public enum ImageCorrectionType
    {
        /// <remarks/>
        None,
        /// <remarks/>
        Dark,
        /// <remarks/>
        DarkAndShading,
        Auto,
        Others,
    }

    /// <remarks/>
    public enum ImmersionType
    {

        /// <remarks/>
        Dry,
        /// <remarks/>
        Water,
        /// <remarks/>
        Oil,
        /// <remarks/>
        Glycerin,
        /// <remarks/>
        Silicone,
        // NIL (no lens), LIGHT and Multi_Immersion are the further kinds the instrument model (044) names.
        NIL = 5,
        LIGHT,
        Multi_Immersion,
        // OilAndTank (an oil lens with an oil tank) and MiddleLayer are kinds of their own (001).
        OilAndTank = 8,
        MiddleLayer,
    }

    /// <remarks/>
    public enum JigModeType
    {
        /// <remarks/>
        Left_Dish,
        /// <remarks/>
        Center_Slide,
        /// <remarks/>
        Right_Slide,
    }

    /// <summary>
    /// LaserAF 焦点の基準が何かを表す
    /// </summary>
    public enum LaserAFDetectType
    {
        /// <summary>
        /// メタ情報<see cref="LaserAFDetect"/>に従う
        /// </summary>
        Default,

        /// <summary>
        /// 常に底の位置を計測する
        /// </summary>
        Bottom,

        /// <summary>
        /// 常にデバイス補正値を焦点とする
        /// </summary>
        Nothing,
    }


        /// <summary>
    /// LaserAFの先読みの設定を表す
    /// </summary>
    public enum LaserAFPredictionType
    {
        /// <summary>
        /// 自動
        /// </summary>
        Auto,

        /// <summary>
        /// 手動
        /// </summary>
        Manual,
    }


        /// <summary>
    /// LaserAFの頻度を表す
    /// </summary>
    public enum LaserAFType
    {

        /// <summary>
        /// 測定/解析領域の全てのFieldに実施する
        /// </summary>
        EveryField,

        /// <summary>
        /// 測定/解析領域の中心のAreaの全Fieldにのみ実施する
        /// </summary>
        CenterOfArea,

        /// <summary>
        /// 測定/解析領域のWell中心のAreaの全Fieldにのみ実施する
        /// </summary>
        CenterOfWell,

        /// <summary>
        /// 実施しない
        /// </summary>
        Skip,

        /// <summary>
        /// 先読み
        /// </summary>
        Prediction,
        // The laser AF kinds the action components (001) name: rapid (a near field's AF data of the same
        // time point), by the AF-curve parameter, and after automatic surface detection.
        Rapid,
        AFCurveUsingParameter,
        AutoFocusAfterAutoSurfaceDetection,
    }

    /// <remarks/>
    public enum LightSourceType
    {

        /// <remarks/>
        Laser,

        /// <remarks/>
        Lamp,
    }

    /// <remarks/>
    public enum MaterialType
    {

        /// <remarks/>
        Glass,

        /// <remarks/>
        Plastic,
    }

    /// <updateblock version="5" from="2024.???">ProtocolやCTM等で使用される手法の種別にBF/CEBFを追加を追加。</updateblock>
    /// <remarks/>
    public enum MethodType
    {

        /// <remarks/>
        ConfocalFluorescence,
        /// <remarks/>
        EpiFluorescence,
        /// <remarks/>
        PhaseContrast,
        /// <remarks/>
        BrightField,
        /// <remarks/>
        CEBrightField,
        /// <remarks/>
        Epi,
        // The methods the instrument model (044) names beyond those above. They are members of their
        // own: aliases of ConfocalFluorescence would change the name every saved channel is written
        // with (Enum.ToString picks among equal values).
        FL,
        Fluorescence,
        DIC,
        HoloMonitor,
    }

    /// <remarks/>
    public enum NodeType
    {

        /// <remarks/>
        Single,

        /// <remarks/>
        Link,
        Grainset,
        IndependentNode,
        // The object node of a single-object link tree (002 AnalysisListMaker).
        Obj,
    }

    /// <remarks/>
    public enum PixelInterpolationType
    {

        /// <remarks/>
        NearestNeighbor,

        /// <remarks/>
        Bilinear,
    }

    /// <remarks/>
    public enum PositionCorrectMode
    {

        /// <remarks/>
        Manual,
    }

    /// <summary>
    /// The members are numbered implicitly from zero, so FixedArea is the default value, and any
    /// stored integer depends on this order.
    /// </summary>
    public enum ProtocolUpdateMode
    {
        FixedArea,
        AnalyzedArea,
        InheritArea,
    }

    /// <remarks/>
    public enum PurposeType
    {

        /// <remarks/>
        Fluor,

        /// <remarks/>
        DIC,

        /// <remarks/>
        PH,
        // The purposes the administration tool (005) names: a new lens's standard purpose and
        // bright field.
        Standard,
        BF,
    }

    /// <remarks/>
    public enum RegionViewModeType
    {

        /// <remarks/>
        SingleColor,
        /// <remarks/>
        MultiColor,
    }

    /// <remarks/>
    public enum RelationshipType
    {
        /// <remarks/>
        OneToOne,
        /// <remarks/>
        OneToMany,
        Parent = 3,
    }

    /// <remarks/>
    public enum SamplingTipType
    {
        /// <remarks/>
        Type01 = 1,
        /// <remarks/>
        Type02 = 2,
        /// <remarks/>
        Type03 = 8,
        /// <remarks/>
        Type04 = 10,
    }

    /// <remarks/>
    public enum ShapeEnum
    {
        /// <remarks/>
        Rectangle,
        /// <remarks/>
        Circle,
    }

    /// <remarks/>
    public enum ShapeType
    {
        /// <remarks/>
        Round,
        /// <remarks/>
        Rectangle,
    }

    /// <remarks/>
    public enum TargetSortType
    {

        /// <remarks/>
        None,

        /// <remarks/>
        LeftToRight,

        /// <remarks/>
        TopToBottom,
        // Random order (044 analysed-area controller).
        Random,
    }

    /// <summary>
    /// Zスライスの画像種別
    /// </summary>
    public enum ZImageType
    {
        /// <summary>
        /// 1次元
        /// </summary>
        Slice,

        /// <summary>
        /// 2次元、深さ情報
        /// </summary>
        MIP,

        /// <summary>
        /// 2次元、面情報
        /// </summary>
        SUM,
    }

    /// <summary>
    /// ステップの指定モードを表す。
    /// </summary>
    public enum ZProperStepMode
    {
        /// <summary>
        /// ステップ幅を最適に調整する

        /// </summary>
        Resolution,

        /// <summary>
        /// 表示画角に深さ全体が映るように調整

        /// </summary>
        View,
    }


        /// <remarks/>
    public enum ZTargetType
    {

        /// <summary>
        /// 全体データ
        /// </summary>
        AllData,

        /// <remarks/>
        CenterOne,

        /// <summary>
        /// 射影(最大値投影 :MIP)
        /// </summary>
        MIP,

        /// <remarks/>
        Projection = MIP,

        /// <summary>
        /// 積分値投影
        /// </summary>
        Sum,
        /// <remarks/>
        SUM = Sum,
        ZStackImage, MIPImage = 6, SumImage,
        SkipUsingScaleBarConfig = 11,
        TargetZ = 12,
    }

    #region IGrainParamater

    /// <summary>
    /// ゲインパラメータのインターフェイス
    /// </summary>
    public interface IGainParameter : System.ICloneable
    {
        /// <summary>
        /// ゲイン
        /// </summary>
        object Gain { get; }

        /// <summary>
        /// ゲインの値の分類
        /// </summary>
        Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraParameter.ECameraGainType Type { get; }

        /// <summary>
        /// ゲインパラメータ値の単位
        /// </summary>
        string Unit { get; }

        /// <summary>
        /// ゲインパラメータ名称（UI像での名称）
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// (x0.25などを識別する目的の）ソフト都合のインデックス
        /// </summary>
        int? Index { get; set; }

        /// <summary>
        /// ゲイン値（UI表示可能状態のテキスト（例 ×1.5））
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// ゲイン値
        /// </summary>
        int Value { get; set; }

        /// <summary>
        /// ToStringメソッド
        /// </summary>
        /// <returns></returns>
        string ToString();
    }

    #endregion

    #region IGuideWall

    /// <summary> IF定義対象 </summary>
    public interface IGuideWall : System.ICloneable
    {
        /// <summary>
        /// Returns this wall as an XML element, so it can be written into the surrounding document.
        /// </summary>
        System.Xml.Linq.XElement GetElement();
    }

    #endregion

    /// <summary> IF定義対象 </summary>
    public interface ILightSource : System.ICloneable, System.IEquatable<Welbetor.LS.ICM.Models.ModelData.Schema.ILightSource>
    {
        /// <summary>
        /// This has a setter while the other members here are read-only, so the index can be
        /// reassigned after construction.
        /// </summary>
        int LightSourceIndex { get; set; }
        string Name { get; }
        Welbetor.LS.ICM.Models.ModelData.Primitive.NumericSettingItemBase<decimal> Power { get; }
        Welbetor.LS.ICM.Models.ModelData.Schema.Shutter Shutter { get; }
        System.Xml.Linq.XElement GetElement();
        /// <summary>
        /// Gives a LightSourceParameter form of this light source, next to the XML form from
        /// GetElement.
        /// </summary>
        LightSourceParameter ToLightSourceParameter();
        /// <summary>
        /// The return type is nullable, so an implementation may report no wavelength; callers must
        /// handle null.
        /// </summary>
        System.Nullable<int> GetWaveLength();
    }

    /// <summary>
    /// ISelfDiagnosisItemのインターフェース
    /// </summary>
    public interface ISelfDiagnosisItem
    {
        // エラーメッセージ
        string Message { get; set; }

    }

    /// <summary> IF定義対象 </summary>
    public interface ITargetNode : System.ICloneable
    {
        /// <summary>
        /// ターゲットノード名
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Caption can be set, while Name is read-only and stays fixed as the node's identifier.
        /// </summary>
        string Caption { get; set; }
        /// <summary>
        /// The member name is used as it stands; a rename would break every implementation and
        /// caller.
        /// </summary>
        string TrgetNode { get; set; }
        /// <summary>
        /// Read-only: the relationship is fixed by the implementation and cannot be changed through
        /// this interface.
        /// </summary>
        Welbetor.LS.ICM.Models.ModelData.Schema.RelationshipType Relationship { get; }
    }

    /// <summary>
    /// ウェル共通I/F
    /// </summary>
    public interface IWellHandling
    {
        /// <summary>
        /// ウェル数
        /// </summary>
        int WellCount { get; }
        /// <summary>
        /// WellCount is read-only while the row and column counts can be set, so an implementation
        /// may derive WellCount from them; for example, 8 rows by 12 columns gives 96.
        /// </summary>
        int RowCount { get; set; }

        /// <summary>
        /// The column count is set separately from the row count, and the two together set the grid
        /// that the pitch and margin values below describe.
        /// </summary>
        int ColumnCount { get; set; }
        /// <summary>
        /// Every length in this interface is decimal millimetres, as the _mm suffix shows, and
        /// volume is in microlitres; decimal keeps values such as 0.1 exact, with no binary
        /// rounding.
        /// </summary>
        decimal Width_mm { get; set; }
        decimal Height_mm { get; set; }
        decimal Depth_mm { get; set; }
        /// <summary>
        /// The pitches are the distance between neighbouring columns and rows; with the margins
        /// they fix where each well lies on the plate.
        /// </summary>
        decimal ColumnPitch_mm { get; set; }
        decimal RowPitch_mm { get; set; }
        /// <summary>
        /// Each margin has a matching offset property, so the margin and its offset are kept as
        /// separate settable values.
        /// </summary>
        decimal LeftMargin_mm { get; set; }
        decimal LeftMarginOffset_mm { get; set; }
        decimal TopMargin_mm { get; set; }
        decimal TopMarginOffset_mm { get; set; }
        /// <summary>
        /// Top and bottom well sizes are kept apart, so a well whose opening differs from its floor
        /// can be described.
        /// </summary>
        decimal WellTopWidth_mm { get; set; }
        decimal WellTopHeight_mm { get; set; }
        decimal WellBottomWidth_mm { get; set; }
        decimal WellBottomHeight_mm { get; set; }
        /// <summary>
        /// WellShape uses ShapeType, whose members are Round and Rectangle, and not the separate
        /// ShapeEnum.
        /// </summary>
        Welbetor.LS.ICM.Models.ModelData.Schema.ShapeType WellShape { get; set; }
        /// <summary>
        /// Volume is in microlitres, unlike the millimetre lengths above.
        /// </summary>
        decimal WellVolume_ul { get; set; }
    }
}
#pragma warning restore 1591
