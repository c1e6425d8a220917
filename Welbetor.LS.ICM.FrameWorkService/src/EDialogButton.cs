namespace Welbetor.LS.ICM.FrameWorkService
{
    /// <summary>
    /// ダイアログに表示するボタン一覧
    /// </summary>
    public enum EDialogButton
    {
        /// <summary>
        /// 閉じる
        /// </summary>
        Close,

        /// <summary>
        /// OK
        /// </summary>
        OK,

        /// <summary>
        /// キャンセル
        /// </summary>
        Cancel,

        /// <summary>
        /// 中止
        /// </summary>
        Abort,

        /// <summary>
        /// リトライ
        /// </summary>
        Retry,

        /// <summary>
        /// 無視
        /// </summary>
        Ignore,

        /// <summary>
        /// 承諾する
        /// </summary>
        Accept,

        /// <summary>
        /// 停止
        /// </summary>
        Stop,
        // Yes (001 ActionItemExciterPower offers it to retry).
        YES,
    }
}
