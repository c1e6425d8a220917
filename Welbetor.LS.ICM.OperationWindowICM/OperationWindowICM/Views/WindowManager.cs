using System.Windows;

namespace Welbetor.LS.ICM.OperationWindowICM.Views
{
    /// <summary>
    /// WindowをまとめてCloseするために別途保持する。WindowのActive状態とは独立。
    /// </summary>
    public class WindowManager
    {
        /// <summary>
        /// There is one shared instance that cannot be replaced. MainWindow stays null until
        /// assigned.
        /// </summary>
        public static WindowManager Current { get; } = new WindowManager();

        public Window MainWindow { get; set; }
    }
}
