namespace Welbetor.LS.CVPP.CVPPSchema
{
    // The enumerations of the CVPP schema, with the members its users name. They are
    // written to XML by member name.

    /// <summary>
    /// アクションの状態
    /// </summary>
    public enum StatusEnum
    {
        Waiting,
    }

    /// <summary>
    /// ログレベル
    /// </summary>
    public enum LogLevelEnum
    {
        Information,
        Warning,
        Error,
    }

    /// <summary>
    /// アナリシス解析アクションの種別
    /// </summary>
    public enum AnalysisActionTypeEnum
    {
        None,
        Notify,
        Analysis,
    }

    /// <summary>
    /// 補正画像のモード
    /// </summary>
    public enum CorrectImageModeEnum
    {
        DarkAndShading,
        CorrectBeforeSendAnalysisSoft,
    }

    /// <summary>
    /// 幾何補正のモード
    /// </summary>
    public enum GeometricCorrectionModeEnum
    {
        None,
        NearestNeighbor,
    }

    /// <summary>
    /// チャネル位置合わせのモード
    /// </summary>
    public enum ChannelRegistrationModeEnum
    {
        None,
        OpticalGroup,
    }

    /// <summary>
    /// 移動、コピーの対象
    /// </summary>
    public enum TargetFolderTypeEnum
    {
        MeasurementData,
        MeasurementFolder,
    }

    /// <summary>
    /// ジョブの中断モード
    /// </summary>
    public enum SuspendModeEnum
    {
        Auto,
        Schedule,
    }
}
