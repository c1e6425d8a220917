/*
 * Collects three training inputs, a dataset, a result folder and a pretrained parameter file, by
 * drag-and-drop onto text boxes or through dialogs, and stores each accepted path on the
 * TrainWindowViewModel. A dataset is accepted as a directory that has a subdirectory named
 * ManualAnnotationConverterViewModel.Annotation_Folder_Name. It is also accepted as a .txt file in
 * which every line names an existing directory, with relative lines resolved against the text
 * file's folder. The text file's encoding is found by round-tripping its bytes, first through
 * UTF-8 and then through code page 932. A pretrain file must have the .dlp extension and pass
 * DeepParameterBinary.ValidationParameter for one of three structure types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAI.DeepLearning;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// TrainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TrainWindow : Window
    {
        public TrainWindow()
        {
            InitializeComponent();
        }

        public TrainWindowViewModel TrainWindowViewModel { get { return this.DataContext as TrainWindowViewModel; } }

        /// <summary>
        /// Shows the copy cursor only when the drag carries files; Handled is set so the text box's
        /// own drag handling does not override the effect.
        /// </summary>
        private void tb_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true) == true)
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
            // A drop without file data gives null and is ignored; when several paths are dropped,
            // only the first is used.
            var dataForString = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (dataForString != null && dataForString.Count() > 0)
            {
                var    path = dataForString[0];
                CheckAndSetDatasetFolder(path);
            }
        }

        private void CheckAndSetDatasetFolder(string path)
        {
            // The extension test is exact, so a file named list.TXT is not treated as a batch file
            // and, since it is not a directory either, is ignored with no message.
            if(File.Exists(path))
            {
                FileInfo fileInfo = new FileInfo(path);
                if(fileInfo.Extension == ".txt")
                {
                    if(CheackBatchTextFile(path))
                    {
                        this.TrainWindowViewModel.Dataset_folder = path;
                        return;
                    }
                }
            }

            // Only immediate subdirectories are checked, with an exact name comparison.
            if(Directory.Exists(path))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                foreach(var d in directoryInfo.GetDirectories())
                {
                    if(d.Name == ManualAnnotationConverterViewModel.Annotation_Folder_Name)
                    {
                        this.TrainWindowViewModel.Dataset_folder = path;
                        return;
                    }
                }
                // A path that is neither an existing file nor an existing directory produces no
                // message at all.
                MessageBox.Show(this, "This directory doesn't countain  a directory named \"annotation\"");
            }
        }

        /// <summary>
        /// Returns true when every line resolves to an existing directory; at the first failing
        /// line it shows the path and returns false. A file with no lines returns true, and a blank
        /// line becomes the text file's own folder, which exists, so it passes.
        /// </summary>
        private bool CheackBatchTextFile(string textFile)
        {
            FileInfo fileInfo = new FileInfo(textFile);
            string directory = fileInfo.Directory.FullName;

            // FileShare.ReadWrite lets the list be read while another program has it open for
            // writing.
            FileStream fs = new FileStream(textFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);

            //エンコードを取得
            Encoding encode = DetectEncoding(bytes);
            // Null means neither UTF-8 nor code page 932 reproduced the bytes exactly.
            if (encode == null)
            {
                fs.Close();
                MessageBox.Show(this, "Not found Encoding. Please save it formmatted utf-8" + Environment.NewLine);
                return false;
            }

            fs.Close();
            //エンコードに合わせて行をパースする
            StreamReader sr = new StreamReader(new MemoryStream(bytes), encode);

            string path;
            while ((path = sr.ReadLine()) != null)
            {
                // A relative line such as "set1" in a list stored in D:\data becomes D:\data\set1.
                if (!System.IO.Path.IsPathRooted(path))
                {
                    path = System.IO.Path.Combine(directory, path);
                }

                if (!Directory.Exists(path))
                {
                    MessageBox.Show(this, "There's no such a directory." + Environment.NewLine + path);
                    sr.Close();
                    return false;
                }
            }

            sr.Close();
            return true;
        }

        /// <summary>
        /// 引き数として指定された文字列のエンコードを判定する
        /// </summary>
        /// <param name="srcBytes">判定する文字列のバイト配列</param>
        /// <returns>適切と思われるエンコード。判定できなかった場合はnull</returns>
        public static Encoding DetectEncoding(byte[] srcBytes){
            // UTF-8 is tried first, so a plain ASCII file, which round-trips in both encodings, is
            // read as UTF-8.
            if (DetectEncoding(srcBytes, Encoding.UTF8)){
                return Encoding.UTF8;
            }

            if (DetectEncoding(srcBytes, Encoding.GetEncoding(932))){
                return Encoding.GetEncoding(932);
            }

            return null;
        }

        /// <summary>
        /// Decoding replaces invalid sequences, so re-encoding changes the bytes. For example, a
        /// lone byte 0x82 decodes under UTF-8 to U+FFFD, which re-encodes as three bytes, EF BF BD;
        /// the lengths differ and the method returns false.
        /// </summary>
        private static bool DetectEncoding(Byte[] srcBytes, Encoding encoding){
            //文字列に変換する
            string confirmationStr = encoding.GetString(srcBytes);

            //文字列をバイト配列に変換する
            byte[] encodedBytes = encoding.GetBytes(confirmationStr);

            //サイズが異なる場合は別のエンコードと判断する
            if (srcBytes.Length != encodedBytes.Length){
                return false;
            }

            //内容が同じかどうかチェックする
            for (int i = 0; i < srcBytes.Length; i++){
                if (!srcBytes[i].Equals(encodedBytes[i])){
                    return false;
                }
            }

            //すべて同じだった適切なエンコードであると判断できる
            return true;
        }

        /// <summary>
        /// The result folder is taken only when the first dropped path is an existing directory;
        /// anything else is ignored with no message.
        /// </summary>
        private void tb2_Drop(object sender, DragEventArgs e)
        {
            var dataForString = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (dataForString != null && dataForString.Count() > 0)
            {
                var path = dataForString[0];
                if (Directory.Exists(path))
                {
                    this.TrainWindowViewModel.Result_folder = path;
                }
            }
        }

        /// <summary>
        /// An existing file is passed on, and the extension and format checks happen in
        /// Set_Pretrain_data_path.
        /// </summary>
        private void tb3_Drop(object sender, DragEventArgs e)
        {
            var dataForString = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (dataForString != null && dataForString.Count() > 0)
            {
                var path = dataForString[0];
                if (File.Exists(path))
                {
                    Set_Pretrain_data_path(path);
                }
            }
        }

        private void Button_DatasetFolder_Change_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Select Folder";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // A folder picked in the dialog goes through the same checks as a dropped path.
                CheckAndSetDatasetFolder(dialog.SelectedPath);
            }
        }

        //learning_result_folderを選択
        private void Button_ResultFolder_Change_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Select Folder";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Stored without further checks, unlike the dataset path.
                this.TrainWindowViewModel.Result_folder = dialog.SelectedPath;
            }
        }

        //pretrain用パラメータファイルを選択
        private void Button_Pretrain_FileChange_Click(object sender, RoutedEventArgs e)
        {
            string path = WindowUtil.OpenFileSelectDialog("Select deep learning parameter file", "Deep Learning Parameter|*.dlp", FolderUtil.DeepLearningParameter, null);
            // Null means the user cancelled, and the stored path stays unchanged.
            if(path == null)
            {
                return;
            }
            Set_Pretrain_data_path(path);
        }

        private void Set_Pretrain_data_path(string selectFile)
        {
            FileInfo fileInfo = new FileInfo(selectFile);
            // The extension is compared exactly, so ".DLP" is rejected.
            if(fileInfo.Extension != ".dlp")
            {
                MessageBox.Show(this, $"The extension is not .dlp");
                return;
            }
            // Parameter files of any of these three structure types are accepted as pretrained
            // data.
            HashSet<DeepLearningStructureType> structureTypes = new HashSet<DeepLearningStructureType>()
            {
                DeepLearningStructureType.BoundingBoxSingleImage,
                DeepLearningStructureType.BoundingBoxSequenceImage, 
                DeepLearningStructureType.Segmentation
            };
            // The path is stored only when validation succeeds; otherwise the earlier path is kept
            // and a message is shown.
            if (DeepParameterBinary.ValidationParameter(selectFile, structureTypes,out DeepParameterBinary.HeaderInformation information))
            {
                this.TrainWindowViewModel.Pretrain_data_path = selectFile;
                return;
            }
            MessageBox.Show(this, $"It is a parameter file of an invalid forma");
        }
    }
}
