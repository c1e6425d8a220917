/*
 * Starts the administration tool. It applies a theme, hands control to an already running instance
 * if one exists, picks the executable to inspect from the files present, reads the command-line
 * arguments and builds the shared model. It then either runs the OK command without a window and
 * exits, or shows the main window. The model lives in a static field so that the view models,
 * ShowError and the window-close handler all reach the same instance.
 * InitializeAdministrationToolModel must run before any view model is built, because their Source
 * is read from that field.
 */
namespace Welbetor.LS.ICM.AdministrationTool
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using Welbetor.LS.ICM.FrameWorkService;
    using Welbetor.LS.ICM.Util;
    using Welbetor.LS.ICM.Views.AdministrationTool.Model;

    using ModelData_HandlingMachineType = Welbetor.LS.ICM.Models.ModelData.Schema.EHandlingMachineType;
    using ModelData_MachineType = Welbetor.LS.ICM.Models.ModelData.Schema.EMachineType;

    public partial class App : Application
    {
        /// <summary>
        /// These three file names are used both to detect which product is present and to load the
        /// assembly that version information is read from.
        /// </summary>
        private const string cq1exe = "CQ1Software.exe";
        private const string cqvexe = "CQSoftware.exe";
        private const string ss2000exe = "SS2000Software.exe";

        /// <summary>
        /// Stays null until InitializeAdministrationToolModel runs, so ShowError must cope with a
        /// missing model.
        /// </summary>
        private static AdministrationModel administrationToolModel;

        public static AdministrationModel AdministrationToolModel
        {
            get
            {
                return administrationToolModel;
            }

            set
            {
                administrationToolModel = value;
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // A theme failure is swallowed so that startup still goes on.
            try
            {
                WPFStyleUtil.SetDefaultCQ1Themes(); // ”Ä—pƒXƒ^ƒCƒ‹‚É‚·‚é
            }
            catch
            {
            }

            // ShowDialog‚È‚Ç‚Ås‚¤‚½‚ß
            // ExplicitShutdown‚É‚·‚ê‚ÎAD‘®‚È‚Çs‚¤•K—v‚ª‚ ‚é
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

            try
            {
                // Aplication is already running
                if (PrevProcessInstance.Exists())
                {
                    // Environment.Exit ends the process at once with code 0, so the return after
                    // it is never reached and no model is created on this path.
                    PrevProcessInstance.ActivatePrevious(1);
                    Environment.Exit(0);
                    return;
                }

                // cq1exe is the fallback. CQSoftware.exe wins over SS2000Software.exe when both
                // exist. The relative names are resolved against the current working directory.
                string exeFileName = cq1exe;

                if (File.Exists(cqvexe))
                {
                    exeFileName = cqvexe;
                }
                else if (File.Exists(ss2000exe))
                {
                    exeFileName = ss2000exe;
                }

                // A MachineType argument parsed here can override the detected file name inside
                // InitializeAdministrationToolModel.
                AdminArgumentModel model = AdminArgumentsManagerCreator.Create().ReadArguments(e.Args);
                this.InitializeAdministrationToolModel(model, exeFileName);

                // In silent mode no window is created. OKCommand runs only if CanExecute allows
                // it, and the process then exits with code 2 either way.
                if (model.Silent)
                {
                    AdministrationToolMainViewModel vmod = new AdministrationToolMainViewModel() { Source = administrationToolModel };
                    if (vmod.OKCommand.CanExecute(null))
                    {
                        vmod.OKCommand.Execute(null);
                    }

                    Environment.Exit(2);
                }
                else
                {
                    // The first Window created becomes Application.MainWindow, so with
                    // ShutdownMode.OnMainWindowClose, closing this window ends the application.
                    AdministrationToolMainWindow mainWindow = new AdministrationToolMainWindow();
                    mainWindow.DataContext = new AdministrationToolMainViewModel()
                    {
                        Source = administrationToolModel,
                        CloseAction = mainWindow.OnClose
                    };
                    mainWindow.Closed += this.mainWindow_Closed;
                    mainWindow.Show();
                }
            }
            catch (Exception ex)
            {
                // The model may still be null here, for example when argument parsing threw, so
                // the message box title is then empty.
                ShowError("Initialize Error", ex);
                Application.Current.Shutdown(1);
            }
        }

        /// <summary>
        /// An explicit MachineType argument takes precedence over the detected file name. For
        /// example, "CQ" while SS2000Software.exe exists selects MachineType CQ and loads
        /// CQSoftware.exe. "CV1000" keeps the detected file name. An unknown or empty value falls
        /// through to the file-name branches.
        /// </summary>
        private void InitializeAdministrationToolModel(AdminArgumentModel argsModel, string exeFileName)
        {
            administrationToolModel = new AdministrationModel()
            {
                IsSilentMode = argsModel.Silent
            };

            // Setting8dot3Value is copied only when the flag is set; otherwise the model keeps its
            // own value.
            if (argsModel.Setting8dot3)
            {
                administrationToolModel.Setting8dot3Value = argsModel.Setting8dot3Value;
            }

            if (argsModel.MachineType == "ICM")
            {
                administrationToolModel.Initialize(ModelData_MachineType.ICM, ModelData_HandlingMachineType.Nothing);
                exeFileName = cq1exe;
            }
            else if (argsModel.MachineType == "CQ")
            {
                administrationToolModel.Initialize(ModelData_MachineType.CQ, ModelData_HandlingMachineType.Nothing);
                exeFileName = cqvexe;
            }
            else if (argsModel.MachineType == "CV1000")
            {
                administrationToolModel.Initialize(ModelData_MachineType.CV1000, ModelData_HandlingMachineType.Nothing);
            }
            else if (argsModel.MachineType == "SS2000")
            {
                administrationToolModel.Initialize(ModelData_MachineType.ICM, ModelData_HandlingMachineType.SS2000);
                exeFileName = ss2000exe;
            }
            else if (exeFileName == cq1exe)
            {
                administrationToolModel.Initialize(ModelData_MachineType.ICM, ModelData_HandlingMachineType.Nothing);
            }
            else if (exeFileName == cqvexe)
            {
                administrationToolModel.Initialize(ModelData_MachineType.CQ, ModelData_HandlingMachineType.Nothing);
            }
            else if (exeFileName == ss2000exe)
            {
                administrationToolModel.Initialize(ModelData_MachineType.ICM, ModelData_HandlingMachineType.SS2000);
            }
            else
            {
                // Reached only when exeFileName matches none of the three constants.
                administrationToolModel.Initialize();
            }

            // Assembly.LoadFrom throws if the chosen file is absent or is not a .NET assembly. The
            // startup handler catches this and shuts down with code 1.
            VersionInfoCollecter.MainAssembly = Assembly.LoadFrom(exeFileName);
        }

        /// <summary>
        /// Disposes the shared model and unsubscribes, so the handler runs once for the window.
        /// </summary>
        private void mainWindow_Closed(object sender, EventArgs e)
        {
            if (administrationToolModel != null)
            {
                administrationToolModel.Dispose();
            }

            (sender as Window).Closed -= this.mainWindow_Closed;
        }

        private void Application_Exit()
        {
        }

        /// <summary>
        /// The message is info, plus " : " and the exception text when ex is present. The title
        /// comes from the current static model, or is empty when no model exists yet.
        /// </summary>
        public static void ShowError(string info, Exception ex)
        {
            string title = AdministrationToolModel != null ? AdministrationToolModel.SoftwareName : string.Empty;

            MessageBox.Show(info + (ex != null ? " : " + ex.Message : string.Empty), title);

            // MessageBox.Show blocks, so the log entry is written only after the user dismisses
            // the message.
            Provider.Current.WriteLog(new HandledException { Information = info, InnerException = ex });
        }
    }
}
