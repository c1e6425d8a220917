/*
 * Hosts the link setting node editor: InitializeComponent builds the XAML layout, and ViewModel
 * reads DataContext back as an EditLinkSettingNodeViewModel, yielding null for any other type.
 */
using System.Windows.Controls;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// リンク設定ノード編集コントロール
    /// </summary>
    public partial class EditLinkSettingNodeControl : UserControl
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EditLinkSettingNodeControl()
        {
            InitializeComponent();
        }
       #endregion

        #region Properties
        /// <summary>
        /// VieMoedlのプロパティ取得
        /// </summary>
        public EditLinkSettingNodeViewModel ViewModel => DataContext as EditLinkSettingNodeViewModel;
        #endregion
    }
}
