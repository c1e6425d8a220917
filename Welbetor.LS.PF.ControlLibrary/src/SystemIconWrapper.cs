/*
 * Supplies the system information, warning and error icons as WPF BitmapSource objects through one
 * shared instance. Each icon is converted on its first request and cached in a field, so later
 * reads return the same object.
 */
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// システムアイコンWrapperクラス
    /// </summary>
    public class SystemIconWrapper
    {
        /// <summary>
        /// インフォメーション
        /// </summary>
        private BitmapSource information;

        /// <summary>
        /// 警告
        /// </summary>
        private BitmapSource warning;

        /// <summary>
        /// エラー
        /// </summary>
        private BitmapSource error;

        /// <summary>
        /// シングルトン
        /// </summary>
        private static SystemIconWrapper singleton = new SystemIconWrapper();

        /// <summary>
        /// Constructor
        /// </summary>
        private SystemIconWrapper()
        {
        }

        /// <summary>
        /// シングルトン instance
        /// インスタンス
        /// </summary>
        public static SystemIconWrapper Instance
        {
            // The instance is created during the type's static initialization, so Instance never
            // returns null.
            get
            {
                return singleton;
            }
        }

        /// <summary>
        /// インフォメーション
        /// </summary>
        public BitmapSource Information
        {
            get
            {
                if (this.information == null)
                {
                    // Converted only on the first read; afterwards the field holds the result for
                    // the lifetime of the shared instance.
                    this.information = LoadIcons(System.Drawing.SystemIcons.Information);
                }
                return this.information;
            }
        }

        /// <summary>
        /// 警告
        /// </summary>
        public BitmapSource Warning
        {
            get
            {
                if (this.warning == null)
                {
                    this.warning = LoadIcons(System.Drawing.SystemIcons.Warning);
                }
                return this.warning;
            }
        }

        /// <summary>
        /// エラー
        /// </summary>
        public BitmapSource Error
        {
            get
            {
                if (this.error == null)
                {
                    this.error = LoadIcons(System.Drawing.SystemIcons.Error);
                }
                return this.error;
            }
        }

        /// <summary>
        /// LoadIcon
        /// </summary>
        private BitmapSource LoadIcons(System.Drawing.Icon icon)
        {
            // Int32Rect.Empty converts the whole icon, and null sizing options keep its native
            // size.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, null);
        }
    }
}
