/*
 * Code-behind for the license agreement window. The caller fills richTextBox1 with RTF, either
 * from a file path or from an embedded assembly resource. Hyperlinks in that text are opened by
 * handing a target string to Process.Start. Once the native window exists, its minimize box is
 * disabled through WPFWindowStyleUtil.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Reflection;
using Welbetor.LS.PF.ControlLibrary;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
	/// LicenseAgreementWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class LicenseAgreementWindow : Window
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LicenseAgreementWindow()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Windowのソース初期化イベント処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // This must run after base.OnSourceInitialized, when the native window handle exists,
            // so that its style can be changed.
            WPFWindowStyleUtil.SetMinimizeBoxEnable(this, false);
        }

        /// <summary>
        /// フォルダからRtfファイルコードを読み込む
        /// </summary>
        /// <param name="fileName">Rtfファイルコードへの絶対パス</param>
        public void LoadLicenseRtf(string fileName)
        {
            // The range spans the whole document from start to end, so loading replaces any
            // earlier text instead of appending to it.
            TextRange textRange = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);

            // Opening throws if the file is missing, and that exception is not caught here.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                textRange.Load(fileStream, DataFormats.Rtf);
                fileStream.Close();
            }
        }
        /// <summary>
        /// .NETリソースからRtfファイルを読み込む
        /// </summary>
        /// <param name="assembly">リソースを含んだアセンブリ</param>
        /// <param name="name">リソースファイル名</param>
        public void LoadLicenseRtfFromResource(Assembly assembly, string name)
        {
            TextRange textRange = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);

            using (StreamReader sr = new StreamReader(assembly.GetManifestResourceStream(name)))
            //名前空間.名前
            {
                // The resource is read into a string and turned back into bytes with
                // Encoding.Default, because TextRange.Load takes a stream. A resource name that is
                // not found gives a null stream, which the StreamReader constructor rejects.
                using (MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.Default.GetBytes(sr.ReadToEnd())))
                {
                    textRange.Load(memoryStream, DataFormats.Rtf);
                    memoryStream.Close();
                }
                sr.Close();
            }

        }


        /// <summary>
        /// Rtfコード内リンクを開く。
        /// </summary>
        /// <param name="sender">送り主</param>
        /// <param name="e">パラメータ</param>
        private void Hyperlink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            string navigateUri;
            // The check is a substring test anywhere in the URI, so any link that contains "http"
            // is passed on unchanged.
            if (link.NavigateUri.ToString().Contains("http"))
            {
                // 「http」を含む文字列はそのまま開く
                navigateUri = link.NavigateUri.ToString();
            }
            else if (link.NavigateUri.ToString().Contains("Python") || link.NavigateUri.ToString().Contains("DeepLearningParameter"))
            {
                // Links that mention Python or DeepLearningParameter are also passed on as
                // written, rather than being resolved against the current directory.
                navigateUri = link.NavigateUri.ToString();
            }
            else
            {
                //カレントディレクトリからの相対パスとして開く
                var view = System.Uri.UnescapeDataString(link.NavigateUri.ToString());
                // Escaped characters are decoded before the path is joined to the current
                // directory; for example, "Read%20Me.txt" becomes "Read Me.txt" under that
                // directory.
                navigateUri = System.IO.Path.Combine(Directory.GetCurrentDirectory(), view);
            }

            // Failures from Process.Start are not caught here and propagate out of the event
            // handler.
            Process.Start(navigateUri);
        }
    }
}
