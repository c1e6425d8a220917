using System.Windows;

namespace Welbetor.LS.ICM.OperationWindowICM.Views
{
    /// <summary>
    /// The instrument-control application. AppNP.Main attaches Startup and Exit before Run.
    /// </summary>
    public partial class App : Application
    {
    }
}
