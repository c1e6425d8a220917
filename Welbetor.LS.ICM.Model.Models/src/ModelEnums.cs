/*
 * Shared enumerations for the model layer: cursor dimensions, autofocus outcomes, analysis and
 * recording modes, device, loader, measurement and protocol states, surface and peak kinds, image
 * formats and pump types. Except for EFlagKind, members take implicit values from 0 in declaration
 * order. Inserting or reordering members therefore shifts the integers of later members wherever
 * those values are stored or cast.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    public enum CursorDim
    {
        T,
        F,
        Ch,
        Z
    }

    /// <summary>
    /// Successed is 0, so a default-initialized value reads as success.
    /// </summary>
    public enum EAFFailStatus
    {
        Successed,
        RetrySuccessed,
        NearestField,
        Previous,
        ReferDataNone,
        MissingReferenceLog,
        UnexpectedReferenceLog,
        ReferenceLogAvailableWithNarrowSpacing
    }

    public enum EAnalysisMode
    {
        Undetermined,
        SingleObjectMethodPreview,
        SingleObjectAnalyze,
        OneFieldAnalyze,
        PreRecAnalyze,
        PastAnalyze
    }

    public enum ECaptureRange
    {
        Image,
        Window,
        Chart1,
        Chart2,
        Chart3
    }

    public enum EChamberLoadingStatus
    {
        Unloaded,
        AutoDetected,
        UserSelected
    }

    public enum EEcquipmentStatus
    {
        DisConnected,
        Connected,
        Connecting,
        LidOpen
    }

    public enum EFirmStatus
    {
        Init,
        Connected,
        Undefined
    }

    public enum EFlagKind
    {
        /// <summary>
        /// Numbered explicitly from 1, so default(EFlagKind) is 0 and matches no named member.
        /// </summary>
        R = 1,
        G = 2,
        B = 3,
        Y = 4
    }

    public enum EHandlingProtocolStatus
    {
        Nothing,
        SingleCell,
        // The handling protocol may be edited (034's extraction tool).
        Editable
    }

    public enum EImageSavingFormat
    {
        Png,
        Jpeg
    }

    public enum EInterlockStatus
    {
        On,
        Off
    }

    public enum ELensMoveingMode
    {
        Long,
        Middle,
        Short,
        OutOfWD
    }

    public enum ELoaderStatus
    {
        LoaderIdle,
        LoaderMoving
    }

    /// <summary>
    /// Idle is 0 and is the default value of this status.
    /// </summary>
    public enum EMeasurementStatus
    {
        Idle,
        Recording,
        RecordingIdle,
        PauseWaiting,
        Paused,
        StopWaiting,
        Initial,
        LoaderOpen,
        AnalyzingOnly,
        TipRackReading,
        Sampling
    }

    /// <summary>
    /// Manual is 0 and is the default mode.
    /// </summary>
    public enum EOperationMode
    {
        Manual,
        External
    }

    public enum EPattern
    {
        Fine,
        MediumNone,
        MediumShortage,
        ImmersionNone,
        ImmersionShort,
        Divide,
        Noisy,
        LowSN,
        SecondPeakLost,
        SampleLost,
        Undefined,
        CalculationError
    }

    public enum EPeakDetectionMode
    {
        Single,
        Double
    }

    public enum EPeakLevel
    {
        None,
        Air_Glass,
        ImWater_Glass,
        ImSilicone_Glass,
        ImOil_Glass,
        Glass_Medium,
        Medium_Air,
        Glass_Air,
        SmallPeak,
        MiddlePeak,
        LargePeek,
        Nois
    }

    public enum EProtocolOperationMode
    {
        Normal,
        Sequential
    }

    public enum EProtocolStatus
    {
        CQ,
        HDD,
        ResetMeasurementStatus,
        // The protocol may be edited (034's extraction tool).
        Editable
    }

    /// <summary>
    /// Undetermined is 0, so an uninitialized mode reads as undetermined.
    /// </summary>
    public enum ERecordingMode
    {
        Undetermined,
        OneClick,
        Snap,
        Map,
        CurrentArea,
        SampleSearch,
        PreRec,
        Rec,
        // On-field Z-priority sample search (002).
        OnField_Z_Priority,
    }

    public enum ERecordingStatus
    {
        Completed,
        Stopped,
        Aborted,
        Finished,
        Failed
    }

    public enum ESampleKindAs
    {
        Dish,
        Slide,
        ByLens
    }

    /// <summary>
    /// Members beginning with a digit are prefixed with an underscore, because C# identifiers
    /// cannot start with a digit.
    /// </summary>
    public enum ESendToIJMode
    {
        Unknown,
        ButtonCtrl,
        Stack,
        MergedStack,
        HyperStack,
        Montage,
        _3DProjection,
        _4DProjection,
        CellAnalysis,
        _3DViewer,
        _4DViewer,
        Stitching,
        MacroExecution
    }

    public enum ESurface
    {
        Unable,
        GlassLower,
        GlassUpper,
        Medium_Air,
        Air_Immersion
    }

    public enum ETubePumpType
    {
        Atto_Perista,
        Welbetor
    }

    public enum EWaterLevelStatus
    {
        Unknown,
        Short,
        Normal,
        Full
    }
}
