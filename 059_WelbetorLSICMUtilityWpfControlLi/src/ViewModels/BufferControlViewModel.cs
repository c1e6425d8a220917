using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary.ViewModels
{
    /// <summary>
    /// コントロールが共有する1つのビューモデル
    /// </summary>
    public class BufferControlViewModel : ViewModelBase
    {
        private static BufferControlViewModel currentInstance;

        /// <summary>
        /// 共有のインスタンスを取得する(初回に作成する)
        /// </summary>
        public static BufferControlViewModel GetCurrentInstance()
        {
            return currentInstance ?? (currentInstance = new BufferControlViewModel());
        }
    }
}
