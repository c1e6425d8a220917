using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
    /// <summary>
    /// COMポート(ポート名と表示名)
    /// </summary>
    public class COMPort : ObservableObject
    {
        private string name;
        private string caption;

        /// <summary>
        /// ポート名(COM1 など)
        /// </summary>
        public string Name
        {
            get { return name; }
            // Set raises PropertyChanged only when the value actually changes.
            set { Set(() => Name, ref name, value); }
        }

        /// <summary>
        /// 表示名
        /// </summary>
        public string Caption
        {
            get { return caption; }
            // Same as Name: a notification is raised only when the value differs.
            set { Set(() => Caption, ref caption, value); }
        }
    }
}
