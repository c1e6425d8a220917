/*
 * Starts a windowless WPF application. Its startup handler checks for five command-line arguments
 * and opens the controller proxy, the external command host and the internal event host through a
 * ConnectionManager. It then waits, first for the parent process to exit and then for each resumed
 * process while resume mode is set. When waiting ends without resume mode, the connections are
 * aborted and the manager is disposed. A startup error is shown in a message box instead, and both
 * paths end in an explicit Shutdown, as do the exit and unhandled-exception handlers.
 */
using System;
using System.Linq;
using System.Text;
using Welbetor.LS.ICM.Model.Models.Robot;
using Welbetor.LS.ICM.Util.IPC;
using Welbetor.LS.ICM.Util.Service;

namespace Welbetor.LS.ICM.ExternalController
{
    class Program
    {
        private const string PROGRAM_NAME = "ExternalController";
        private const int ARGUMENT_COUNT = 5;
        
        /// <summary>
        /// Shared instance whose Serial is filled from the fourth argument before any connection is
        /// opened.
        /// </summary>
        private static IRobotService.ConfirmCertificatePolicy policy = new IRobotService.ConfirmCertificatePolicy();

        [STAThread]
        static void Main()
        {
            System.Windows.Application app = new System.Windows.Application();
            // With explicit shutdown the application keeps running with no window open. It ends
            // only when one of the handlers below calls Shutdown.
            app.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            app.Startup += AppNP_Startup;
            app.Exit += AppNP_Exit;
            app.DispatcherUnhandledException += AppNP_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            app.Run();
        }

        /// <summary>
        /// The handler is async void, so it returns to the dispatcher at its first await. This
        /// keeps the message loop free for the Dispatcher.Invoke calls from showMsgBox while the
        /// waits are pending.
        /// </summary>
        private static async void AppNP_Startup(object o, System.Windows.StartupEventArgs e)
        {

            try
            {
                // コマンドライン引数の数が不正な場合、メッセージダイアログを表示して終了する
                if (e.Args.Count() != ARGUMENT_COUNT)
                {
                    StringBuilder args = new StringBuilder();
                    foreach (var arg in e.Args)
                    {
                        args.AppendLine(arg);
                    }
                    // For example, the three arguments a, b and c give "ExternalController,
                    // Argument error: " followed by a, b and c, each on its own line. The catch
                    // below shows this message and finally shuts down.
                    throw new ArgumentException(PROGRAM_NAME + ", " + "Argument error: " + args.ToString());
                }

                using (ConnectionManager mgr = new ConnectionManager())
                {
                    // The manager is published here, before any host starts, so
                    // EventReceiverService2 can find it as soon as events arrive.
                    ConnectionManagerHolder.Instance = mgr;

                    // ダイアログ表示＆例外発生時の通知のための定義
                    Action<string> showMsgBox = (val) =>
                    {
                        System.Func<System.Windows.MessageBoxResult> show = () =>
                        {
                            return System.Windows.MessageBox.Show(val);
                        };
                        // Invoke shows the message box on the UI thread whichever thread reports
                        // the error, and it blocks the reporting thread until the box is closed.
                        System.Windows.Application.Current.Dispatcher.Invoke(show);
                    };
                    Action<Exception> showException = (ex) =>
                    {
                        showMsgBox(ex.Message);
                    };

                    var longTimeout = TimeSpan.FromMinutes(5);

                    // 接続の実行
                    string internalAddr = e.Args[0];
                    // The arguments are positional: controller address, external command host
                    // address, resume executable path, serial, and then the version string that
                    // selects the V1 or V2 event contract.
                    string externalEventHostAddr = e.Args[1];
                    string resumeExeFilePath = e.Args[2];
                    String serial = e.Args[3];
                    mgr.Version = e.Args[4];

                    policy.Serial = serial;

                    bool isInit = true;

                    while (true)
                    {
                        // The flag is cleared each cycle, so the loop continues only if resume
                        // mode is set again during this wait. For example, if the parent exits
                        // while the flag is still false, the loop breaks.
                        mgr.IsResumeMode = false;
                        var parentProcessWaiter = new ParentProcessWaiter();

                        if (isInit)
                        {
                            // 接続と待ち受けを開始

                            // controllerと通信断時の再接続SW用の通信を開始
                            mgr.ConnectToInternalDeviceControl(internalAddr, showException);

                            // 外部からのコマンド系を受け取るサービスを開始
                            mgr.RunExternalDeviceControlHost(externalEventHostAddr, showException);
                            mgr.RunInternalEventReceiverHost(showException);

                            mgr.ResumeFilePath = resumeExeFilePath;

                            isInit = false;

                            await parentProcessWaiter.WaitForParentExitAsync();
                        }
                        else
                        {
                            // Later cycles wait on the process stored in ResumedProcess, which
                            // must have been set together with IsResumeMode during the previous
                            // cycle.
                            await parentProcessWaiter.WaitForProcess(ConnectionManagerHolder.Instance.ResumedProcess);
                        }

                        // trueならProcessを派生させているので、続行、false（シャットダウン発生）なら終了
                        if (!mgr.IsResumeMode) break;
                    }

                    // The proxies are aborted before the using block disposes the manager. The
                    // holder is cleared so the static slot no longer refers to the manager being
                    // disposed.
                    mgr.Abort();
                    ConnectionManagerHolder.Instance = null;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs after success and after an error alike, because OnExplicitShutdown would
                // otherwise keep the process alive.
                System.Windows.Application.Current.Shutdown();
            }
        }
        private static void AppNP_Exit(object sender, System.Windows.ExitEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        private static void AppNP_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            System.Windows.Application.Current.Shutdown();
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // An unhandled exception on any thread ends the application the same way as the
            // dispatcher handler above.
            System.Windows.Application.Current.Shutdown();
        }

    }
}
