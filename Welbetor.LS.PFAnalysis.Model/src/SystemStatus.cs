namespace Welbetor.LS.PFAnalysis.Model
{
    using System.ComponentModel;

    /// <summary>
    /// System status code(Define in IF-Spec:010-02-01-0020-2011).
    /// </summary>
    public enum SoftwareStatus
    {

        /// <summary>
        /// Software status : Initialzed
        /// </summary>
        [Description("Initialzed")]
        Initialzed = 0,

        /// <summary>
        /// Software status : Idle
        /// </summary>
        [Description("Idle")]
        Idle = 1,


        /// <summary>
        /// Software status : MeasurementOpend
        /// </summary>
        [Description("MeasurementOpend")]
        MeasurementOpened = 3,

        /// <summary>
        /// Software status : ProtocolSetted
        /// </summary>
        [Description("ProtocolSetted")]
        ProtocolSetted = 7,

        /// <summary>
        /// Software status : Analyzed
        /// </summary>
        [Description("Analyzed")]
        Analyzed = 15,

        /// <summary>
        /// Software status : Busy
        /// </summary>
        [Description("Busy")]
        Busy = 0x100,

        /// <summary>
        /// Software status : Analyzing
        /// </summary>
        [Description("Analyzing")]
        Analyzing = 0x101,

        /// <summary>
        /// Software status : Preview
        /// </summary>
        [Description("Preview")]
        Preview = 0x102,

        /// <summary>
        /// Software status : Initializing
        /// </summary>
        [Description("Initializing")]
        Initializing = 0x150,

        /// <summary>
        /// Software status : Reporting
        /// </summary>
        [Description("Reporting")]
        Reporting = 0x151,

        /// <summary>
        /// Software status : Deleting
        /// </summary>
        [Description("Deleting")]
        Deleting = 0x152,

        /// <summary>
        /// Software status : Exporting
        /// </summary>
        [Description("Exporting")]
        Exporting = 0x153,

        /// <summary>
        /// Software status : Operating
        /// </summary>
        [Description("Operating")]
        Operating = 0x200,

        /// <summary>
        /// Software status : EditingProtocol
        /// </summary>
        [Description("EditingProtocol")]
        EditingProtocol = 0x201,

        /// <summary>
        /// Software status : AutoPlaying
        /// </summary>
        [Description("AutoPlaying")]
        AutoPlaying = 0x202,

        // The names below are the ones the providers set. The group is decided by value
        // (SoftwareStatusProvider): below Busy (0x100) idle, from Busy up to Op busy, from Op upward
        // operating.

        // Idle: data shown, nothing running.
        NoMeasurement = 0x10,
        MeasurementLoaded = 0x11,
        MeasurementLoadedWithAnlysis = 0x12,
        WaitingRawData = 0x13,
        Preparing = 0x14,
        PreviewReady = 0x15,
        Setting = 0x16,
        DeepLearningAnalysisComplete = 0x17,
        Opening_Completed_Analysis = 0x18,
        Opening_Completed_Measurement = 0x19,
        解析データ開放済み = 0x1A,
        // Idle, so the data tab may open a measurement while a training window reopens its
        // source (from the ribbon, and from the gate step).
        DataTabControlling = 0x1B,
        IsWaiting = 0x1C,
        SplitPage = 0x1D,

        // Busy: a job or a file operation is running.
        RunningMain = 0x160,
        RunningOneAndMulti = 0x161,
        FirstAnalysis = 0x162,
        DeepLearningAnalysis = 0x163,
        Batch = 0x164,
        Convert = 0x165,
        DeleteFile = 0x166,
        Import = 0x167,

        // Operating: from Operating (0x200) upward.
        Op_Ready = 0x203,
        BatchPreparation = 0x204,
        Writing = 0x168,
        EXECUTED_OTHER = 0x23,
        LoadingCore = 0x169,
        Processing = 0x16A,
        Util = 0x16B,
        Report = 0x16C,
        Snap = 0x16D,
        MovieReport = 0x16E,
        ViewSetting = 0x16F,
        OnlyZoom = 0x170,
        Runing = 0x171,
        AnalysisEdit = 0x205,
        WindowOpen = 0x208,
    }

    /// <summary>
    /// Unlike SoftwareStatus above, with its explicit values, these are positional from 0 to 7:
    /// Waiting is the default, and Initializing, listed last, is 7. Inserting a member renumbers
    /// every later one, so add new states at the end.
    /// </summary>
    public enum StatusMember
    {
        /// <summary>
        /// ステータス：分析待ち状態
        /// </summary>
        Waiting,
        /// <summary>
        /// ステータス：データ待ち状態
        /// </summary>
        Data_Waiting,
        /// <summary>
        /// ステータス：分析中
        /// </summary>
        Analyzing,
        /// <summary>
        /// ステータス：完了
        /// </summary>
        Completed,
        /// <summary>
        /// ステータス：エラー終了
        /// </summary>
        Error,
        /// <summary>
        /// ステータス：中断終了
        /// </summary>
        Aborted,
        /// <summary>
        /// ステータス：実施しない
        /// </summary>
        Skipped,
        /// <summary>
        /// ステータス：初期化中
        /// </summary>
        Initializing,

        // States the batch job provider uses beyond those above: WaitForStart (taken out of the
        // queue, about to run) and STOPPED.
        WaitForStart = 8,
        STOPPED = 9,
    }
}
