/*
 * Process entry point that chooses between the WPF window and the console analysis engine. Main
 * parses the arguments first, then uses a named mutex to keep a single instance. When another
 * process holds that mutex, Main forwards the arguments to the running instance. Console runs with
 * the multi flag skip the mutex test. After license and activation checks, RunApplication
 * initializes the software, installs unhandled-exception logging, runs either the window or
 * ConsoleEngine, and then calls ExitSoftware to tear down shared state, the mutex and the argument
 * service.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.Startup
{
    public class WindowsEntry
    {
        #region Definition

        /// <summary>
        /// Name of the system-wide mutex; every instance opens this same name, which is how a
        /// second instance detects the first.
        /// </summary>
        private const string SoftwareID = "D8F639E0-F7FF-48DB-B5C8-F7868DF4FB68";

        #endregion

        #region Entry Method

        /// <summary>
        /// This method is entry point of this Software.
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        private static int Main(string[] args)
        {
            ArgumentModel model = null;
            // checkResult is true only for a complete console job; model can still be non-null
            // when it is false, and is null when there are no arguments or they could not be read.
            var checkResult = CheckArgs(args, out model);

            // CheckAlreadyRunning returns false when another process holds the mutex, so this
            // branch handles a second instance; console runs with the multi flag short-circuit the
            // test and never take the mutex.
            if ((model == null || !model.SpecifyConsole || !model.SpecifyMulti) && (!CheckAlreadyRunning()))
            {
                // With no arguments this only shows a notice; otherwise the arguments go to the
                // running instance, and any failure message it returns is shown as a warning.
                if (args.Count() == 0)
                {
                    // 単一起動でない場合のメッセージを表示する。
                    MessageBox.Show(
                        "This application is already running.",
                        VersionInfoCollecter.AssemblyTitle,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
                else
                {
                    // すでに起動中に引数が与えられた
                    Action<object, EventArgs> errorEvent = (sender, eventArgs) =>
                    {
                        MessageBox.Show(
                            "An Error occurred in communication.",
                            VersionInfoCollecter.AssemblyTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    };

                    var result = ArgumentCommunicationService.SendCommandLineArgument(args, errorEvent);
                    if (!result.Result)
                    {
                        MessageBox.Show(
                            result.Message,
                            VersionInfoCollecter.AssemblyTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                }

                // Every early exit from Main returns -1: a duplicate instance, a failed license,
                // activation asking to stop, or an incomplete console job.
                return -1;
            }

            // Confirm License.
            var initializer = new SoftwareInitializer();
            if (!initializer.CheckLicense())
            {
                return -1;
            }

            // 多重起動設定(/OM or /OS)の確認
            ActivateOptionSetting optionFlag;
            var activateResult = initializer.Activate(out optionFlag);
            // A true result from Activate ends the process here rather than meaning success.
            if (activateResult)
            {
                return -1;
            }

            // Exe Managerを事前に終了しておく
            initializer.KillProcessOnExeManager();

            bool isWindowMode;
            // Console mode needs the console flag and a fully valid argument set; any other
            // arguments fall back to window mode with the model dropped, so nothing reaches
            // ConsoleEngine.
            if (model != null && model.SpecifyConsole)
            {
                isWindowMode = false;

                if (!checkResult)
                {
                    return -1;
                }
            }
            else
            {
                isWindowMode = true;
                model = null;
            }

            return RunApplication(initializer, optionFlag, isWindowMode, model);
        }

        #endregion

        #region CheckAlreadyRunning

        /// <summary>
        /// Kept in a static field so the acquired mutex stays open until ExitSoftware disposes it;
        /// it stays null when this process never acquired it.
        /// </summary>
        private static Mutex mutexObject = null;

        /// <summary>
        /// Check of starting that is duplicated.
        /// </summary>
        /// <returns></returns>
        private static bool CheckAlreadyRunning()
        {
            Mutex mutex = new Mutex(false, SoftwareID);
            // A zero timeout makes this a non-blocking probe: true means this process now owns the
            // mutex, and false means another process holds it, so the handle is closed at once.
            if (mutex.WaitOne(0, false))
            {
                mutexObject = mutex;

                return true;
            }
            else
            {
                mutex.Dispose();

                return false;
            }
        }

        #endregion

        #region RunApplication Method

        private static int RunApplication(SoftwareInitializer initializer, ActivateOptionSetting optionFlag, bool isWindowMode, ArgumentModel model)
        {
            // Initialize returns a tuple: Item1 is success, Item2 is the exception shown on
            // failure, and Item3 is the object whose Run drives window mode.
            var initialized = initializer.Initialize(optionFlag, isWindowMode);

            // The value 1 is returned after an initialization failure and after console mode; only
            // window mode replaces it with the application's own result.
            var returnValue = 1;
            if (!initialized.Item1)
            {
                MessageBox.Show(
                        "Initialize Error" + Environment.NewLine +
                            initialized.Item2.Message,
                            VersionInfoCollecter.AssemblyTitle,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
            }
            else
            {

                // The dispatcher handler is attached only in window mode, while the domain-wide
                // handler below covers both modes.
                if (isWindowMode)
                {
                    System.Windows.Application.Current.DispatcherUnhandledException += App_DispatcherUnhandledException;
                }

                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                // Status is set to initialized before either mode starts running.
                AppProvider.Current.StatusProvider.Status = SoftwareStatus.Initialzed;

                if (isWindowMode)
                {
                    returnValue = initialized.Item3.Run();
                }
                else
                {
                    // Console mode logs in as the Windows user and then runs the job
                    // synchronously; engine.Run returns only after the analysis completion event
                    // fires.
                    PFCommands.LoginWindowsUser();
                    var engine = new ConsoleEngine();
                    engine.Init(model);
                    engine.Run();
                }
            }

            // Reached after an initialization failure as well as after a normal run, so teardown
            // happens on both paths.
            ExitSoftware();

            return returnValue;
        }

        #endregion

        private static bool CheckArgs(string[] args, out ArgumentModel model)
        {
            var jobDispatcher = new ArgumentsManager();

            // No arguments prints help and yields false with a null model, which Main then treats
            // as window mode.
            if (args.Length == 0)
            {
                jobDispatcher.WriteHelp();
                model = null;
                return false;
            }
            else
            {
                // Checks run in order, and each failure prints a single NG line and returns, so
                // only the first problem is reported; for example, a console run that gives both
                // Measurement and Train fails at the source check even if Protocol is also
                // missing.
                model = jobDispatcher.ReadArguments(args);

                if (model == null)
                {
                    Console.WriteLine("NG:Unknown argument.");
                    return false;
                }

                if (model.ExceptionList.Count > 0)
                {
                    Console.WriteLine("NG:" + model.ExceptionList[0].Message);
                    return false;
                }

                if (!model.SpecifyConsole)
                {
                    Console.WriteLine("NG: No set Console.");
                    return false;
                }

                // Exactly one of Measurement or Train is accepted; giving neither, or both
                // together, is rejected.
                if (!(model.SpecifyMeasurement ||model.SpecifyTrain) ||
                    (model.SpecifyMeasurement&&model.SpecifyTrain))
                {
                    Console.WriteLine("NG: No set based Measurement or Train.");
                    return false;
                }

                if (!(model.SpecifyProtocol))
                {
                    Console.WriteLine("NG: No set based Protocol.");
                    return false;
                }

                if (!(model.SpecifyKeyword))
                {
                    Console.WriteLine("NG: No set based Prefix.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The event of dispatcher-destruction has this instance managed
        /// </summary>
        private static void ExitSoftware()
        {
            // Exceptions thrown during teardown are caught here, so Main still gets its return
            // value back.
            try
            {
                SoftwareDestractor destractor = new SoftwareDestractor();
                destractor.Destract(AppProvider.Current);

                if (mutexObject != null)
                {
                    // Release Mutex Object
                    mutexObject.Dispose();
                }
                if (AppProvider.Current.WindowItem != null &&
                    AppProvider.Current.WindowItem.ArgService != null)
                    // 多重起動制御解除
                {
                    AppProvider.Current.WindowItem.ArgService.Dispose();
                }
            }
            catch
            {
            }
        }

        #region 未ハンドル防止処理

        internal static void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // ここでログを出力する
            if (AppProvider.Current != null &&
                AppProvider.Current.Logger != null)
            {
                AppProvider.Current.Logger.Write(null,
                    AlarmInfoDictionary.GetLogObject(LogDefineEnum.UNHANDLED_EXCEPTION, e.Exception));
            }
            // Marking the exception handled keeps the window application running after the log
            // entry is written.
            e.Handled = true;
        }

        /// <summary>
        /// 未ハンドル防止処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ここでログを出力する
            if (AppProvider.Current != null &&
                AppProvider.Current.Logger != null)
            {
                // This event has no Handled flag, so the handler only logs: Exception objects go
                // through the alarm log definition, other thrown objects are logged as their
                // ToString text, and a null object is not logged.
                if (e.ExceptionObject is Exception)
                {
                    AppProvider.Current.Logger.Write(null,
                        AlarmInfoDictionary.GetLogObject(LogDefineEnum.UNHANDLED_EXCEPTION, e.ExceptionObject as Exception));
                }
                else if (e.ExceptionObject != null)
                {
                    AppProvider.Current.Logger.Write(null, new TraceLog(e.ExceptionObject.ToString()));
                }
            }
        }

        #endregion

    }
}
