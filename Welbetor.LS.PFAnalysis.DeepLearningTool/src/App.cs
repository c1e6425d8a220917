/*
 * Starts the tool only when the activation check and the deep learning license flag both pass,
 * then checks the command-line arguments and opens the main window. Each failed check shows a
 * message box and shuts the application down before any window exists.
 */
using System;
using System.Linq;
using System.Windows;


namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    /// <summary>
    /// Class for Application entry point
    /// </summary>
    public partial class App : Application
    {

        protected override void OnStartup(StartupEventArgs e)
        {
            // Runtimeライセンスチェック
            AppSetting appSetting = AppSetting.Current;
            // Activation is checked before the license flag, and each failure returns right after
            // Shutdown so startup goes no further.
            if (!appSetting.CheckActivation())
            {
                // アクティベートされていないプロダクトの場合
                MessageBox.Show("It is not activated.", "Deep Learning Tool", MessageBoxButton.OK, MessageBoxImage.Information);
                Application.Current.Shutdown();
                return;
            }
            if (!appSetting.CanDeepLearningTool)
            {
                // 使用許可されていない場合
                MessageBox.Show("It is not a license available.", "Deep Learning Tool", MessageBoxButton.OK, MessageBoxImage.Information);
                Application.Current.Shutdown();
                return;

            }


            // Args check
            if (e.Args.Count()>1
                ||(e.Args.Count()==1 && e.Args[0] != "-d" && e.Args[0] != "-D"))
            {
                // The only accepted inputs are no arguments or exactly one "-d" or "-D"; for
                // example "-x" or "-d -d" lands here.
                MessageBox.Show( "Args option error");
                Application.Current.Shutdown();
                return;
            }

            var isDebug = (e.Args.Count() == 1 && (e.Args[0] == "-d" || e.Args[0] == "-D"));

            // MainWindow生成
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // OnMainWindowClose is set just before this window is created, so closing it ends the
            // application; "-d" or "-D" passes true as the debug flag.
            var window = new MainWindow("", isDebug);


            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
        }
    }
}
