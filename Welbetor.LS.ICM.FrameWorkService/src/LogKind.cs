namespace Welbetor.LS.ICM.FrameWorkService
{
    /// <summary>
    /// ログ用のenum
    /// </summary>
    public enum LogKind
    {
        /// <summary>
        /// 情報
        /// </summary>
        Infomation,

        /// <summary>
        /// 警告
        /// </summary>
        Warning,

        /// <summary>
        /// エラー
        /// </summary>
        Error,

        /// <summary>
        /// ソフトウェア例外
        /// </summary>
        SoftwareException,

        /// <summary>
        /// 例外ハンドルされなかった
        /// </summary>
        NonHandledException,

        /// <summary>
        /// デバッグ用の情報
        /// </summary>
        /// <remarks>
        /// リリース版では発生しないように実装します
        /// </remarks>
        DebugInfo,

        /// <summary>
        /// アラーム
        /// </summary>
        Alarm,

        /// <summary>
        /// 注意喚起
        /// </summary>
        Caution
    }
}
