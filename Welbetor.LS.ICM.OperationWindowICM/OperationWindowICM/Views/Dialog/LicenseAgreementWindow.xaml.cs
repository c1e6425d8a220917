using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;

namespace Welbetor.LS.ICM.OperationWindowICM.Views.Dialog
{
    /// <summary>
    /// LicenseAgreementWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LicenseAgreementWindow : Window
    {
        /// <summary>
        /// Shown before the App exists, so the default theme is merged into the window itself.
        /// </summary>
        public LicenseAgreementWindow(bool isSetDefaultCQ1Themes)
        {
            // The theme is merged before InitializeComponent so controls created from XAML already
            // see the Aero styles.
            if (isSetDefaultCQ1Themes)
            {
                this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/PresentationFramework.Aero;component/themes/Aero.NormalColor.xaml", UriKind.Relative) });
            }
            this.InitializeComponent();
            // This runs only when DataContext changes. Any DataContext that is not a
            // LicenseAgreementViewModel counts as not view mode.
            this.DataContextChanged += (s, e) =>
            {
                // The view-only display has no accept or decline, only Close.
                var isViewMode = (this.DataContext as LicenseAgreementViewModel)?.IsViewMode ?? false;
                this.acceptButton.Visibility = this.declineButton.Visibility = isViewMode ? Visibility.Collapsed : Visibility.Visible;
                this.closeButton.Visibility = isViewMode ? Visibility.Visible : Visibility.Collapsed;
            };
        }

        /// <summary>
        /// .NETリソースからRtfファイルを読み込む
        /// </summary>
        /// <param name="assembly">リソースを含んだアセンブリ</param>
        /// <param name="name">リソースファイル名(名前空間.名前)</param>
        public void LoadLicenseRtfFromResource(Assembly assembly, string name)
        {
            // The range spans the whole document, so loading replaces any text already shown.
            TextRange textRange = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
            // name must match the manifest resource name exactly. The text is re-encoded with the
            // system code page before it is parsed as RTF.
            using (StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(name)))
            using (MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.Default.GetBytes(sr.ReadToEnd())))
            {
                textRange.Load(memoryStream, DataFormats.Rtf);
            }
        }

        private void AcceptButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns this value.
            this.DialogResult = true;
        }

        private void DeclineButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
