namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public partial class MainWindow
    {
        partial void ConnectToolWindows()
        {
            this.paintButton.Click += (sender, e) => new PaintWindow(this.targetDirectory, this.isDebug) { Owner = this }.Show();
            this.boxButton.Click += (sender, e) => new BoxWindow(this.targetDirectory, this.isDebug) { Owner = this }.Show();
        }
    }
}
