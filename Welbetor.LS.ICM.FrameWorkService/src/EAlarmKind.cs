namespace Welbetor.LS.ICM.FrameWorkService
{
    /// <summary>
    /// アラーム種別
    /// </summary>
    public enum EAlarmKind
    {
        /// <summary>
        /// 通常の警報レベル
        /// </summary>
        Alarm,

        /// <summary>
        /// 注意喚起用のレベル
        /// </summary>
        Caution,

        /// <summary>
        /// 故障・障害レベル
        /// </summary>
        Error,
        /// <summary>
        /// 設備メンテナンス
        /// </summary>
        MaintenanceInfo,
        // The kinds the instrument model (044) and the core engine (037) name: written to the system
        // alarm log, a warning, a dialog. Provider raises a kind it has no class for as an Alarm.
        SystemAlarm,
        WARNING,
        Dialog,
    }
}
