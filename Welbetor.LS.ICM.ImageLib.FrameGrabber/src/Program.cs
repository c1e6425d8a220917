/*
 * Runs as a windowless WPF process that hosts one frame-grabber IPC service over named pipes and
 * stays alive until its parent process exits. Startup reads the base address, endpoint addresses
 * and grabber name from the command line. It then builds the matching service host manager on a
 * dedicated server thread. That thread parks on exitThreadEvent, and Startup signals the event
 * once the parent is gone, joins the thread, disposes the managers and shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AndorSDK3.NativeDLLWrapper;
using Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.Dcam;
using static Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraProviderItems;
using Welbetor.LS.ICM.Util.IPC;
using Welbetor.LS.ICM.Util.Service;

namespace Welbetor.LS.ICM.ImageLib.FrameGrabber
{
    class Program
    {
        /// <summary>
        /// Maps a grabber name to a factory, so each ServiceHostManager is built lazily and only on
        /// the server thread.
        /// </summary>
        private static Dictionary<string, Func<IServiceHostManager>> createServiceHostManagerDic = new Dictionary<string, Func<IServiceHostManager>>()
        {
            { GrabberName.DCAM.ToString(), () => { return new ServiceHostManager<DcamAPIService,IDcamAPIService>(); } },
            { GrabberName.AndorSDK3.ToString(), () => { return new ServiceHostManager<AtCoreService,IAtCoreService>(); } }
        };
        private static WaitHandle[] autoEvent;


        /// <summary>
        /// Signalled once by Startup after the parent exits, which releases the server thread from
        /// ServerThreadLoop.
        /// </summary>
        private static AutoResetEvent exitThreadEvent;

        [STAThread]
        static void Main()
        {
            // With OnExplicitShutdown the process never exits on its own, because it has no
            // windows; only the Shutdown calls below end it.
            var app = new Application
            {
                ShutdownMode = ShutdownMode.OnExplicitShutdown
            };
            app.Startup += AppNP_Startup;
            app.Exit += AppNP_Exit;
            app.DispatcherUnhandledException += AppNP_DispatcherUnhandledException;
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += CurrentDomain_UnhandledException;
            app.Run();
        }
        static async void AppNP_Startup(object o, StartupEventArgs e)
        {
            exitThreadEvent = new AutoResetEvent(false);
            autoEvent = new WaitHandle[]
           {
                exitThreadEvent,
           };
            // Filled on the server thread and read in finally, which runs after Join on the normal
            // path.
            List<IServiceHostManager> managerList = new List<IServiceHostManager>();
            try
            {
                // With two or more arguments the last one names the grabber and must be a key of
                // createServiceHostManagerDic; with only one argument AndorNeo is used. For
                // example, "base ep1 ep2 DCAM" hosts DCAM with endpoints ep1 and ep2.
                var taregetGrabber = e.Args.Count() > 1 ? e.Args.Last() : GrabberName.AndorSDK3.ToString();
                // With no arguments First throws InvalidOperationException, so the user sees a
                // message box and the application shuts down.
                var baseAddress = e.Args.First();
                var endPointAddressList = new List<string>();
                // Every argument equal to the base address is skipped, and collection stops at the
                // first one equal to the grabber name. For example, "base ep1 DCAM" yields [ep1].
                foreach (var arg in e.Args)
                {
                    if (baseAddress == arg) { continue; }
                    if (taregetGrabber == arg) { break; }
                    endPointAddressList.Add(arg);
                }

                // An unknown grabber name throws KeyNotFoundException here, inside the surrounding
                // try.
                var createManager = createServiceHostManagerDic[taregetGrabber];
                Thread ServerThread = new Thread(() =>
                {
                    var m = createManager.Invoke();
                    m.BaseAddress = baseAddress;
                    m.EndPointAddressList = endPointAddressList;
                    m.BindingMode = BindingCreator.BindingMode.NetNamedPipe;

                    // An empty base address creates no host and adds nothing to managerList, but
                    // the thread still waits for the exit signal.
                    if (!string.IsNullOrEmpty(m.BaseAddress))
                    {
                        m.Run();
                        managerList.Add(m);
                    }

                    // Keeps the server thread, and the hosts it opened, alive until
                    // exitThreadEvent is set.
                    ServerThreadLoop();
                });

                ServerThread.Start();
                ServerThread.Name = "IPC Server Thread";


                // 親プロセスの終了を待機
                var parentWaiter = new ParentProcessWaiter();
                // Control returns to the dispatcher while waiting, so the UI thread is not blocked
                // until Join.
                await parentWaiter.WaitForParentExitAsync();
                //親プロセス終了
                exitThreadEvent.Set();
                ServerThread.Join(); //サーバースレッドが終了するまで待つ

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                foreach (var manager in managerList)
                {
                    manager.Dispose();
                }

                exitThreadEvent.Dispose();
                Application.Current.Shutdown();
            }
        }

        private static void ServerThreadLoop()
        {
            while (true)
            {
                // WaitOne with no timeout returns true only when signalled, so the loop ends after
                // the first Set.
                if (exitThreadEvent.WaitOne())
                {
                    break;
                }
            }
        }

        private static void AppNP_Exit(object sender, ExitEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private static void AppNP_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Application.Current.Shutdown();
        }
        /// <summary>
        /// Covers exceptions on any thread. Shutdown is called in every case and nothing is logged.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
