namespace Welbetor.LS.ICM.OperationWindowICM.Views.Dialog
{
    /// <summary>
    /// ライセンス許諾画面の ViewModel
    /// </summary>
    public class LicenseAgreementViewModel
    {
        private static string pictName;

        /// <summary>
        /// システム名
        /// </summary>
        public static string ProductName { get; set; }

        public static string IconName { get; set; }

        /// <summary>
        /// Stores the full pack URI of a picture in this assembly's Resources.
        /// </summary>
        public static string PictName
        {
            get { return pictName; }
            set { pictName = "pack://application:,,,/OperationWindowICM;component/Resources/" + value; }
        }

        /// <summary>
        /// 表示のみ (起動後の再表示)。許諾の選択はない
        /// </summary>
        public bool IsViewMode { get; set; }
    }
}
