using System.IO;
using System.Windows;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public partial class MainWindow
    {
        partial void ConnectToolWindows()
        {
            this.paintButton.Click += (sender, e) => { if (this.ChooseTargetDirectory()) new PaintWindow(this.targetDirectory, this.isDebug) { Owner = this }.Show(); };
            this.boxButton.Click += (sender, e) => { if (this.ChooseTargetDirectory()) new BoxWindow(this.targetDirectory, this.isDebug) { Owner = this }.Show(); };
        }

        /// <summary>
        /// Asks for the dataset folder (the one that holds the annotation folder) in
        /// SetInputOutputDirectoryWindow, starting from the last one chosen; the tool windows need
        /// no output folder, so that row is hidden. A missing annotation folder is reported as
        /// Preview_Excute_Sequence reports it, and no window opens.
        /// </summary>
        private bool ChooseTargetDirectory()
        {
            var setFolderWindow = new SetInputOutputDirectoryWindow { Owner = this };
            setFolderWindow.tb1.Text = this.targetDirectory;
            setFolderWindow.outputRow.Visibility = Visibility.Collapsed;
            var result = setFolderWindow.ShowDialog();
            if (!(result.HasValue && result.Value))
            {
                return false;
            }
            var annotationFolder = Path.Combine(setFolderWindow.tb1.Text, ManualAnnotationConverterViewModel.Annotation_Folder_Name);
            if (Directory.Exists(annotationFolder) == false)
            {
                MessageBox.Show(this, annotationFolder + " folder doesn't exist");
                return false;
            }
            this.targetDirectory = setFolderWindow.tb1.Text;
            return true;
        }
    }
}
