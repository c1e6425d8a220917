/*
 * Lets the user choose a training dataset by dropping a path onto a text box or browsing for a
 * folder, and stores an accepted path in the view model's DatasetFolder. Both routes go through
 * CheckAndSetDatasetFolder, which accepts a folder holding the annotation subfolder, or a .txt
 * list file whose lines all name existing directories. The list file's encoding is chosen by a
 * decode/re-encode round trip, UTF-8 first and then code page 932.
 */
using Welbetor.LS.PFAnalysis.DeepLearningTool;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for DeepLearningTrainSettingWindow.xaml
    /// </summary>
    public partial class DeepLearningTrainSettingWindow : Window
    { 
        public DeepLearningTrainSettingWindow()
        {
            InitializeComponent();
            this.Closed += Window_Closed;
        }

        /// <summary>
        /// The getter yields null for any other DataContext type; CheckAndSetDatasetFolder
        /// dereferences it, so it must be set before a path is accepted.
        /// </summary>
        public DeepLearningTrainSettingWindowViewModel ViewModel
        {
            get
            {
                return this.DataContext as DeepLearningTrainSettingWindowViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Marking the preview event handled keeps the text box's own drag handling from overriding
        /// the effect; file drops show a copy cursor, anything else none.
        /// </summary>
        private void tb_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void tb1_Drop(object sender, DragEventArgs e)
        {
            // Only the first path of a multi-file drop is used; non-file drops give null and are
            // ignored.
            string[] path = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (path != null)
            {
                if (path.Count() > 0)
                {
                    string droppedPath = path[0];
                    CheckAndSetDatasetFolder(droppedPath);
                }
            }
        }
        /// <summary>
        /// Paths that are neither file nor folder, and files whose extension is not exactly ".txt"
        /// (the comparison is case-sensitive), are ignored without a message.
        /// </summary>
        private void CheckAndSetDatasetFolder(string path)
        {
            if (File.Exists(path))
            {
                FileInfo f = new FileInfo(path);
                //テキストドキュメント
                if (f.Extension == ".txt" && CheackBatchTextFile(path))
                {
                    this.ViewModel.DatasetFolder = path;
                }
            }
            else if (Directory.Exists(path))
            {
                DirectoryInfo directory = new DirectoryInfo(path);
                {
                    // Only immediate subfolders are matched, by exact name; a match accepts the
                    // dropped folder itself, not the subfolder.
                    foreach (var child in directory.GetDirectories())
                    {
                        if (child.Name == ManualAnnotationConverterViewModel.Annotation_Folder_Name)
                        {
                            this.ViewModel.DatasetFolder = path;
                            return;
                        }
                    }
                    MessageBox.Show(this, "This directory doesn't countain  a directory named \"annotation\"");
                }
            }
            return;
        }

        private bool CheackBatchTextFile(string textFile)
        {
            FileInfo FI_textFile = new FileInfo(textFile);
            string baseDirectory = FI_textFile.Directory.FullName;
            FileStream fs = new FileStream(textFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] data = new byte[fs.Length];
            fs.Read(data, 0, data.Length);
            var encode = DetectEncoding(data);
            if (encode == null)
            {
                fs.Close();
                MessageBox.Show(this, $"Not found Encoding. Please save it formmatted utf-8{Environment.NewLine}");
                return false;
            }
            fs.Close();
            StreamReader reader = new StreamReader(new MemoryStream(data), encode);

            string targetDirectory;
            // Relative lines are joined to the list file's folder, so a blank line resolves to
            // that folder and passes; the first missing directory aborts with a message, and an
            // empty file has no lines and is accepted.
            while ((targetDirectory = reader.ReadLine()) != null)
            {
                if (!System.IO.Path.IsPathRooted(targetDirectory))
                {
                    targetDirectory = System.IO.Path.Combine(baseDirectory, targetDirectory);
                }
                if (!Directory.Exists(targetDirectory))
                {
                    MessageBox.Show(this, $"There's no such a directory.{Environment.NewLine}{targetDirectory}");
                    reader.Close();
                    return false;
                }
            }
            reader.Close();
            return true;
        }
        /// <summary>
        /// Returns the first candidate that reproduces the bytes exactly, else null. For example, a
        /// lone 0x82 byte decodes under UTF-8 to a replacement character that re-encodes as three
        /// bytes, so the lengths differ and UTF-8 is rejected.
        /// </summary>
        public static System.Text.Encoding DetectEncoding(byte[] srcBytes)
        {
            if (DetectEncoding(srcBytes, System.Text.Encoding.UTF8))
            {
                return System.Text.Encoding.UTF8;
            }
            if (DetectEncoding(srcBytes, System.Text.Encoding.GetEncoding(932)))
            {
                return System.Text.Encoding.GetEncoding(932);
            }
            return null;
        }
        private static bool DetectEncoding(byte[] srcBytes, System.Text.Encoding encoding)
        {
            string s = encoding.GetString(srcBytes);
            byte[] dstBytes = encoding.GetBytes(s);

            if (srcBytes.Length != dstBytes.Length)
            {
                return false;
            }
            for (int i = 0; i < srcBytes.Length; i++)
            {
                if (!srcBytes[i].Equals(dstBytes[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private void Button_DatasetFolder_Change_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();

            dlg.Description = "Select Folder";
            // Cancelling the dialog changes nothing; a chosen folder passes the same checks as a
            // dropped path.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                CheckAndSetDatasetFolder(dlg.SelectedPath);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // A window closed without an explicit result is given false; the handler then detaches
            // itself.
            if (this.DialogResult == null)
            {
                this.DialogResult = false;
            }
            this.Closed -= Window_Closed;
        }
    }
}
