/*
 * Parses the command line, keeps one running instance through a named mutex, then initializes the
 * software and runs either the WPF window or a ConsoleEngine job. When another instance already
 * holds the mutex, the arguments are forwarded to it and this process exits with -1, optionally
 * waiting for that instance to end first. Console runs with the multi flag skip the mutex check,
 * so several can run side by side. ExitSoftware runs after both the window and console paths and
 * releases the held mutex. Two unhandled-exception handlers log through the shared logger.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.Startup
{
    /// <summary>
    /// ソフト起動エントリー
    /// </summary>
    public class WindowsEntry
    {
        /// <summary>
        ///コマンドライン引数処理のロジックもここに入れてる
        ///極力、他にロジックを持たせないため
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            // -------------------------------------
            // 種々の排他チェック

            ArgumentModel model = null;
            // A false result does not mean model is null: ReadArguments may return a model that
            // later checks reject, and that model still decides the multi and console flags below.
            bool result = CheckArgs(args, out model);

            // 多重起動条件
            bool isMultiMode = model != null && model.SpecifyConsole && model.SpecifyMulti;

            // ソフトの起動終了を待機 
            // 多重起動条件であっても, 起動終了を待たないとWPF関連のエラーが発生する
            bool isWaitExit = args.Contains("-waitExit");

            // In multi mode the mutex is never taken, so mutexObject stays null and ExitSoftware
            // has nothing to release.
            if (isMultiMode == false)
            {
                // 二重起動条件
                if (CheckAlreadyRunning() == false)
                {
                    // assign列のコマンド入力時は、自動でexeを起動しない
                    // よって、既に起動している場合、標準起動はメッセージを出す
                    // ただし、コマンドプロンプトからの起動が想定される場合は、メッセージ抑制のため、
                    // 引数指定が無い場合は、標準起動と見なす
                    if (args.Count() == 0)
                    {
                        // Only a start with no arguments shows this message; with arguments the
                        // other instance is sent them instead.
                        MessageBox.Show("This application is already running.", VersionInfoCollecter.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        // コマンドライン起動
                        // 後発プロセスの情報を先だっているプロセスへ渡し
                        // タブ追加などをしたりする
                        Action<object, EventArgs> onError = (sender, eventArgs) =>
                        {
                            MessageBox.Show("An Error occurred in communication.", VersionInfoCollecter.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                        };
                        // Hands this process's arguments to the instance already running; onError
                        // reports communication failures and a false Result shows the returned
                        // message.
                        var sendResult = ArgumentCommunicationService.SendCommandLineArgument(args, onError);
                        if (!sendResult.Result)
                        {
                            MessageBox.Show(sendResult.Message, VersionInfoCollecter.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else if (isWaitExit) // トランザクションとして処理結果を出力する場合に機能する
                        {
                            // Polls every 500 ms until this process can acquire the mutex, which
                            // only succeeds once the other instance has released it, so -waitExit
                            // makes the caller wait for that run to finish.
                            while (CheckAlreadyRunning() == false)
                            {
                                Thread.Sleep(500);
                            }
                        }
                    }

                    // Every already-running case ends here with -1, whether the arguments were
                    // forwarded or not.
                    return -1;
                }
            }
            // -------------------------------------
            // ソフトの初期化

            SoftwareInitializer initializer = new SoftwareInitializer();

            ActivateOptionSetting optionFlag;
            // A true result ends the process with -1 before any initialization runs.
            if (initializer.Activate(out optionFlag, model?.SpecifyConsole ?? false))
            {
                return -1;
            }

            initializer.KillProcessOnExeManager();

            bool isWindow = true; // ウィンドウ起動かどうか

            // Console mode needs arguments that passed every CheckArgs rule; in window mode the
            // model is dropped so RunApplication receives null.
            if (model != null && model.SpecifyConsole)
            {
                isWindow = false;

                // 引数エラー時は終了
                if (result == false)
                {
                    return -1;
                }
            }
            else
            {
                model = null; // 念のため
            }

            return RunApplication(initializer, optionFlag, isWindow, model);
        }

        /// <summary>
        /// 二重起動排他のための定義
        /// </summary>
        const string SoftwareID = "D8F639E0-F7FF-48DB-B5C8-F7868DF4FB68";

        /// <summary>
        /// 自身が二重起動していないかチェック
        /// </summary>
        /// <returns></returns>
        private static bool CheckAlreadyRunning()
        {
            // The mutex name is SoftwareID, so it is shared by every process of this software;
            // WaitOne(0) tries once without blocking.
            Mutex mutex = new Mutex(false, SoftwareID);
            if (mutex.WaitOne(0, false))
            {
                // Keeping the acquired mutex in a static field holds it for the life of the
                // process; a mutex that was not acquired is disposed at once.
                mutexObject = mutex;
                return true;
            }
            mutex.Dispose();

            return false;
        }
        private static Mutex mutexObject; // 二重起動排他用のミューテックス

        private static int RunApplication(SoftwareInitializer initializer, ActivateOptionSetting optionFlag, bool isWindowMode, ArgumentModel model)
        {
            var initResult = initializer.Initialize(optionFlag, isWindowMode);

            // Stays 1 for console runs and initialization failure; only the window path replaces
            // it with the value from Run.
            int returnValue = 1;

            // Item1 is the success flag, Item2 carries the exception shown in the message, and
            // Item3 is the application run in window mode.
            if (initResult.Item1 == false)
            {
                MessageBox.Show("Initialize Error" + Environment.NewLine + initResult.Item2.Message, VersionInfoCollecter.AssemblyTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            else
            {
                if (isWindowMode)
                {
                    // The dispatcher handler is attached only in window mode, while the AppDomain
                    // handler below is attached in both modes.
                    Application.Current.DispatcherUnhandledException += App_DispatcherUnhandledException;
                }
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                // ソフトのステータスを設定
                AppProvider.Current.StatusProvider.Status = SoftwareStatus.Normal;

                if (isWindowMode)
                {
                    // ソフトの実行
                    returnValue = initResult.Item3.Run();
                }
                else
                {
                    // The console path logs the Windows user in before the job, then blocks inside
                    // ConsoleEngine.Run until the job signals completion.
                    PFCommands.LoginWindowsUser();

                    ConsoleEngine cosoleEngine = new ConsoleEngine();
                    cosoleEngine.Init(model);
                    cosoleEngine.Run();
                }

            }

            // Runs on the failure path too, so cleanup and mutex release happen whether
            // initialization succeeded or not.
            ExitSoftware();

            return returnValue;
        }

        static bool CheckArgs(string[] args, out ArgumentModel model)
        {
            ArgumentsManager manager = new ArgumentsManager();

            // An empty argument list prints help and returns false with a null model, which Main
            // treats as a normal window start.
            if (args.Length == 0)
            {
                manager.WriteHelp();
                model = null;
                return false;
            }

            model = manager.ReadArguments(args);
            if (model == null)
            {
                Console.WriteLine("NG:Unknown argument.");
                return false;
            }

            // Only the first recorded exception is reported, prefixed with "NG:".
            if (model.ExceptionList.Count > 0)
            {
                Console.WriteLine("NG:" + model.ExceptionList[0].Message);
                return false;
            }

            if (model.SpecifyConsole == false)
            {
                Console.WriteLine("NG: No set Console.");
                return false;
            }

            // Since && binds tighter than ||, this rejects both the case where neither Measurement
            // nor Train is given and the case where both are.
            if (!model.SpecifyMeasurement && !model.SpecifyTrain
                || model.SpecifyMeasurement && model.SpecifyTrain)
            {
                Console.WriteLine("NG: No set based Measurement or Train.");
                return false;
            }

            if (model.SpecifyProtocol == false)
            {
                Console.WriteLine("NG: No set based Protocol.");
                return false;
            }

            if (model.SpecifyKeyword == false)
            {
                Console.WriteLine("NG: No set based Prefix.");
                return false;
            }

            return true;
        }

        private static void ExitSoftware()
        {
            // Any exception during cleanup is swallowed so the exit code is still returned.
            try
            {
                SoftwareDestractor destractor = new SoftwareDestractor();
                destractor.Destract(AppProvider.Current);

                if (mutexObject != null)
                {
                    mutexObject.Dispose();
                }
                if (AppProvider.Current.WindowItem != null && AppProvider.Current.WindowItem.ArgService != null)
                {
                    AppProvider.Current.WindowItem.ArgService.Dispose();
                }
            }
            catch
            {
            }
        }

        internal static void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (AppProvider.Current != null && AppProvider.Current.Logger != null)
            {
                AppProvider.Current.Logger.Write(null, AlarmInfoDictionary.GetLogObject(LogDefineEnum.PFP_001x001001, e.Exception));
            }
            // Marking the exception handled keeps the WPF dispatcher running instead of ending the
            // application.
            e.Handled = true;
        }

        internal static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (AppProvider.Current != null && AppProvider.Current.Logger != null)
            {
                // ExceptionObject need not be an Exception; other non-null objects are logged as a
                // trace line from their ToString text.
                if (e.ExceptionObject is Exception)
                {
                    AppProvider.Current.Logger.Write(null, AlarmInfoDictionary.GetLogObject(LogDefineEnum.PFP_001x001001, (Exception)e.ExceptionObject));
                }
                else if (e.ExceptionObject != null)
                {
                    AppProvider.Current.Logger.Write(null, new TraceLog(e.ExceptionObject.ToString()));
                }
            }
        }
    }
}
