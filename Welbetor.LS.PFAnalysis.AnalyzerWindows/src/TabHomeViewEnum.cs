namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Indexes of the main window's ribbon tabs (RibbonControl.xaml: File, Data, Analysis, View, Batch, Server);
    /// Protocol is the Analysis tab, where the protocol is edited.
    /// What MainWindowViewModel compares SelectedRibbonIndex with.
    /// </summary>
    public enum TabHomeViewEnum
    {
        File = 0,
        Data = 1,
        Protocol = 2,
        View = 3,
        Batch = 4,
        Server = 5,
    }
}
