/*
 * Shows a license in a rich text box and ties the Next button to the Agree/Disagree radio choice.
 * Next only closes this window, while Cancel shuts down the whole application. The text is filled
 * from an embedded RTF resource by LoadLicenseRtfFromResource.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace InstallLauncher
{
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void LoadLicenseRtfFromResource(System.Reflection.Assembly assembly, string name)
        {
            // The range spans the whole document, so loading into it replaces any existing
            // content.
            TextRange range = new TextRange(richTextBox1.Document.ContentStart, richTextBox1.Document.ContentEnd);
            // StreamReader decodes the resource as text, which is then re-encoded with the system
            // default code page into a memory stream that TextRange.Load parses as RTF.
            using (var sr = new StreamReader(assembly.GetManifestResourceStream(name)))
            using (var ms = new MemoryStream(System.Text.Encoding.Default.GetBytes(sr.ReadToEnd())))
            {
                range.Load(ms, System.Windows.DataFormats.Rtf);
                ms.Close();
            }
        }

        private void AgreeButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats null as unchecked.
            if (AgreeButton.IsChecked == true)
            {
                NextButton.IsEnabled = true;
            }
        }

        private void DisagreeButton_Click(object sender, RoutedEventArgs e)
        {
            if (DisagreeButton.IsChecked == true)
            {
                NextButton.IsEnabled = false;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
        }
    }
}
