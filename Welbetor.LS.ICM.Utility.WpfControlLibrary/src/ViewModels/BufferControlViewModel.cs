using System.Collections.Generic;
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

        private List<SS2kBufferInfo> bufferMap = new List<SS2kBufferInfo>();

        /// <summary>
        /// The buffers as the last buffer detection reported them.
        /// </summary>
        public List<SS2kBufferInfo> BufferMap
        {
            get { return bufferMap; }
            private set
            {
                bufferMap = value;
                RaisePropertyChanged(nameof(BufferMap));
            }
        }

        /// <summary>
        /// Shows the buffers of a detection result.
        /// </summary>
        public void UpdateControl(List<SS2kBufferInfo> map)
        {
            BufferMap = map;
        }
    }
}
