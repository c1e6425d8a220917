using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary.ViewModels
{
    /// <summary>
    /// コントロールが共有する1つのビューモデル
    /// </summary>
    public class MsOptionControlViewModel : ViewModelBase
    {
        private static MsOptionControlViewModel currentInstance;

        /// <summary>
        /// 共有のインスタンスを取得する(初回に作成する)
        /// </summary>
        public static MsOptionControlViewModel GetCurrentInstance()
        {
            // Created on the first call. Every later call returns that same instance.
            return currentInstance ?? (currentInstance = new MsOptionControlViewModel());
        }
    }
}
