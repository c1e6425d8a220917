/*
 * Builds and shows the main window from the command line. It picks a real or dummy 3D viewer model
 * from an option setting, binds the view model and the window commands, then starts a background
 * argument service whose callbacks feed the same view model. Any measurement data named in the
 * arguments is opened last, through the same method the service uses.
 */
using System.Windows;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Methods

        /// <summary>
        /// Show MainWindow
        /// </summary>
        /// <param name="args">Argument of Command Line</param>
        public void ShowMainWindow( string[] args )
        {
            var window = new MainWindow();

            // create view model
            var viewModel = new MainWindowViewModel();
            // When the 3D viewer option is off a dummy model is assigned, so both branches leave
            // the property set before the window is bound.
            if ( AppProvider.Current.SettingProvider.ActivateOptionSetting.Enable3DViewer )
            {
                viewModel.MultiImage3DViewModel = new MultiImage3DViewModel();
            }
            else
            {
                viewModel.MultiImage3DViewModel = new MultiImage3DDummyViewModel();
            }

            // bind
            window.DataContext = viewModel;

            window.ViewModel.Initialize();

            // set default windows commands
            PFViewCommandBinder.BindCommands( AppProvider.Current.WindowItem, window.ViewModel );

            // show main windows
            Current.MainWindow = window;
            window.Show();
            UIThreadUtil.DoEvents();

            // login to windows users list
            PFCommands.LoginWindowsUser();

            // start argument communication serivce
            AppProvider.Current.WindowItem.ArgService = ArgumentCommunicationService.CreateServiceHost();
            // The callbacks are hooked before OpenServer runs, so requests that arrive once the
            // server is open reach this window's view model.
            AppProvider.Current.WindowItem.ArgService.OpenMeasurementData = window.ViewModel.OepnMeasurementDataFromArgs;
            AppProvider.Current.WindowItem.ArgService.CheckStatus = window.ViewModel.CheckStatus;
            // OpenServer runs on a started task, so ShowMainWindow goes on to open the
            // command-line data without waiting for it.
            var task = new System.Threading.Tasks.Task(() => { AppProvider.Current.WindowItem.ArgService.OpenServer(); });
            task.Start();
            window.ViewModel.OepnMeasurementDataFromArgs( args );
        }


        #endregion
    }
}
