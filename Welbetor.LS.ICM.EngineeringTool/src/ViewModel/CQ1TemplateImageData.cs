namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public enum E_GUIDE
    {
        CLEAR = 0,
        /// OKボタンを押してください。
        PRESSOK,       
        /// エラー検出中 ※何度も表示される
        DETECT_ERROR,
        /// エラー未検出 ※何度も表示される
        UNDETECT_ERROR,
        /// ガイド数
        MAX,
    }
    public enum E_STATUS
    {
        CLEAR = 0,
        /// CQ1外へ出しましたか？
        START,
        /// USB-ドングル検出済
        DETECT_USB,
        /// プログラムデータ書き込み中
        WRITE_PROGRAM_DATA,
        /// パラメータデータ書き込み中
        WRITE_PARAMETER_DATA,
        /// プログラムデータ書き込み完了
        COMPLETE_PROGRAM_DATA,
        /// パラメータデータ書き込み完了
        COMPLETE_PARAMETER_DATA,
        /// USB-ドングル未検出
        UNDETECT_USB,
        /// 完了
        COMPLETE,
        /// データ数
        MAX,
    }
}
