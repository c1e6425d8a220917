using System;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// Entry point (App has no App.xaml, so the generated Main is written here).
    /// </summary>
    public partial class App
    {
        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.Run();
        }
    }
}
