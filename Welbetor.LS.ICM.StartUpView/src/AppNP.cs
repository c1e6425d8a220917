/*
 * Starts the application: it reads the command-line arguments, optionally waits, and exits if
 * another instance is already running. Unless maintenance mode is requested, it makes sure the
 * current assembly version's license has been accepted. When the agreement dialog had to be shown,
 * it starts a fresh copy of itself and exits. Otherwise it raises the process priority, creates
 * the WPF App, wires the lifecycle and exception handlers, and runs it. The Startup handler hands
 * initialization to ModuleLoader, and the Exit handler saves user settings and finalizes logging.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.OperationWindowICM.Views;
using System.IO;
using System.Reflection;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System.Windows.Controls;
using Welbetor.LS.ICM.OperationWindowICM.Views.Dialog;
using System.Globalization;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.LocalizeResource;
using System.Threading;

namespace Welbetor.LS.ICM.StartUpView
{
    /// <summary>
    /// Entry Point 
    /// </summary>
    public class AppNP
    {
        [STAThread]
        static int Main(string[] args)
        {
            CQ1ArgumentModel argsModel = CQ1ArgumentsManagerCreator.Create().ReadArguments(args);
            // The wait happens before the running-instance check, so a relaunched copy given
            // "/WAIT 1000" waits for its parent to exit before that check runs.
            if (argsModel.SpecifyWait)
            {
                Thread.Sleep(argsModel.Wait);
            }
            // 20210317 起動タイミングのためクラシックボタンを使用する
            // 既に起動しているか
            if (PrevProcessInstance.Exists())
            {
                // The message is shown only when GetCount returns exactly 2; with any other count
                // the process still exits with code 1, but without a message.
                if (PrevProcessInstance.GetCount() == 2)
                {
                    MessageBox.Show(
                        LocalizeResource.Properties.Resources.StartUp_Win_MSG_MultiProcessRunning,
                        Process.GetCurrentProcess().ProcessName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk
                        );
                }
                return 1;
            }
            // システムのスリープを防ぐ
            try { SleepPreventer.PreventSleep(); } catch { }
            //CQ1のテーマを適用する
            try { WPFStyleUtil.SetDefaultCQ1Themes(); } catch { }

            // メンテナンスモード指定し無ければ、システム画面_Licence Agreement表示する
            if (!(argsModel.SpecifyMaintenanceMode && argsModel.MaintenanceMode))
            {
                // ライセンス認証
                if (!CheckLicenseAgreementWindow(out bool isShowDialog))
                {
                    // -1 covers both a missing DeploySetting.xml and a declined or cancelled
                    // agreement.
                    return -1;
                }

                // Licence Agreement画面を表示した場合はAppを正常終了して、再起動を行う
                if (isShowDialog)
                {
                    // For example, args {"/A", "/B"} become "/A /B /WAIT 1000", and null or empty
                    // args become just "/WAIT 1000", so the new process keeps the original
                    // switches and adds a one-second wait.
                    string argsString = args != null && args.Length != 0 ? string.Join(" ", args) + " " : "";
                    argsString = argsString + "/WAIT 1000";
                    Process.Start(Application.ResourceAssembly.Location, argsString);
                    return 0;
                }
            }
            
            // ライセンス認証したらApplicationを生成
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;
            var app = new OperationWindowICM.Views.App();
            // The Startup, Exit and exception handlers are attached before App.InitializeComponent
            // and Run, so the Startup event raised by Run reaches AppNP_Startup.
            InitializeComponent(app);
            app.InitializeComponent();
            return app.Run();
        }


        /// <summary>
        /// Returns true when the current assembly version is already in the accepted list or the
        /// user accepts now. Returns false when DeploySetting.xml is missing or the user declines.
        /// isShowWindow becomes true only once the dialog is about to be shown, which is how Main
        /// knows to relaunch.
        /// </summary>
        public static bool CheckLicenseAgreementWindow(out bool isShowWindow)
        {
            isShowWindow = false;
            string LAAVFileName = "LicenseAcceptedVersions.xml";
            string LAAVPath = Path.Combine(FolderUtil.GetUserSettingFolder(), LAAVFileName);

            // LicenseAccepted.xmlから変更要求毎の許諾有無を読み込み
            var la = Serializer<LicenseAccepted>.Load(LAAVPath);
            // When Load yields null, an empty version list is used, so every version then requires
            // acceptance.
            la = la ?? new LicenseAccepted() { Ver = new string[0] };

            // バージョン判定
            var currentVersion = VersionInfoCollecter.AssemblyVersion;
            // Versions are matched by exact string equality, so each new assembly version asks for
            // acceptance again.
            if (!la.Ver.Any(ver => ver == currentVersion))
            {
                // 初回起動時のライセンス認証
                DeploySetting deploy = null;
                var cq1DeployPath = Path.Combine(FolderUtil.GetAppStartupFolder(), "DeploySetting.xml");
                if (File.Exists(cq1DeployPath))
                {
                    deploy = DeploySetting.Load(cq1DeployPath);
                }
                else
                {
                    var msg = string.Format(LocalizeResource.Properties.Resources.StartUp_Win_MSG_FileDoesNotExists, cq1DeployPath.ToString());
                    MessageBox.Show(msg,
                        Process.GetCurrentProcess().ProcessName,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk
                        );
                    return false;
                }

                isShowWindow = true;
                // A null dialog result, such as a window closed without a choice, counts as
                // declining.
                if (ShowLicenseAgreement(deploy)?? false)
                {
                    // Yesボタンの場合は　LicenseAccepted.xml更新
                    la.Ver = la.Ver.Concat(new string[] { currentVersion }).ToArray();
                    var la_ser = new Serializer<LicenseAccepted>(la);
                    la_ser.Save(LAAVPath);
                }
                else
                {
                    // Exit
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// View-only entry point: if DeploySetting.xml is absent, the built-in defaults are used,
        /// and no error is shown. With isViewOnly true the UI culture is not changed, and the
        /// default theme is not applied to the window.
        /// </summary>
        public static void ShowLicenseAgreement()
        {
            DeploySetting deploy = null;
            var cq1DeployPath = Path.Combine(FolderUtil.GetAppStartupFolder(), "DeploySetting.xml");
            if (File.Exists(cq1DeployPath))
            {
                deploy = DeploySetting.Load(cq1DeployPath);
            }

            ShowLicenseAgreement(deploy, true, false);
        }

        /// <summary>
        /// The static view-model fields are first reset to built-in defaults. When a DeploySetting
        /// is given, they are overridden from its ResourceSet entries whose Name matches an
        /// EResourceFeature name; a later entry with the same name replaces an earlier one.
        /// </summary>
        public static bool? ShowLicenseAgreement(DeploySetting setting, bool isViewOnly = false, bool isSetDefaultCQ1Themes=true)
        {
            string RtfFileName = Resource.DefaultLicenseAgreementResourcePath;
            LicenseAgreementViewModel.ProductName = "CQ1 Software";
            LicenseAgreementViewModel.IconName = "CQAppIcon.ico";
            LicenseAgreementViewModel.PictName = "CQ1Logo_Posi_W88.png";

            if (!(setting == null))
            {
                LicenseAgreementViewModel.ProductName = setting.ProductName;

                foreach (var r in setting.ResourceSet)
                {
                    if (r.Name == EResourceFeature.Icon.ToString())
                    {
                        LicenseAgreementViewModel.IconName = r.FileName;
                    }
                    if (r.Name == EResourceFeature.LiPict.ToString())
                    {
                        LicenseAgreementViewModel.PictName = r.FileName;
                    }
                    if (r.Name == EResourceFeature.RTF.ToString())
                    {
                        RtfFileName = r.FileName;
                    }
                }
            }
            // Outside view-only mode, the UI culture is switched to en-US before the window is
            // created.
            if (!isViewOnly)
            {
                var uiName = System.Globalization.CultureInfo.CurrentUICulture.Name;
                LanguageSwitch.Current.ChangeCulture("en-US");
            }
            
            LicenseAgreementViewModel viewModel = new LicenseAgreementViewModel() { IsViewMode = isViewOnly };
            

            LicenseAgreementWindow window = new LicenseAgreementWindow(isSetDefaultCQ1Themes)
            {
                DataContext = viewModel,
            };
            

            var assm = Assembly.GetEntryAssembly();
            // 23/10/02 更新 CQ1-7561
            var asmName = "Welbetor.LS.ICM.StartUpView";

            // The resource name is the fixed prefix joined to the file name with a dot, e.g.
            // "Welbetor.LS.ICM.StartUpView." + RtfFileName, looked up in the entry assembly.
            window.LoadLicenseRtfFromResource(assm, $"{asmName}.{RtfFileName}");
            return window.ShowDialog();
        }


        private static void InitializeComponent(OperationWindowICM.Views.App app)
        {
            app.Startup += new StartupEventHandler(AppNP_Startup);
            app.Exit += new ExitEventHandler(AppNP_Exit);
            app.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(AppNP_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }


        /// <summary>
        /// Start Up 
        /// </summary>
        static void AppNP_Startup(object o, StartupEventArgs e)
        {
            // The theme is applied again here, inside the running Application; unlike in Main, a
            // failure is logged rather than ignored.
            try { WPFStyleUtil.SetDefaultCQ1Themes(); } catch (Exception ex)
            {
                Provider.Current.WriteLog(new HandledException()
                {
                    Information = $"Failed SetDefaultCQ1Themes",
                    InnerException = ex,
                });
            }
            // The arguments are re-read from StartupEventArgs and passed to ModuleLoader, whose
            // loop decides whether the application keeps running or shuts down.
            var argsModel = CQ1ArgumentsManagerCreator.Create().ReadArguments(e.Args);
            ModuleLoader indicator = new ModuleLoader();

            indicator.Initialize(argsModel);

            return;
        }

        /// <summary>
        /// Exit 
        /// </summary>
        static void AppNP_Exit(object sender, ExitEventArgs e)
        {
            // Without an AppModel instance, the method returns at once: no settings are saved, no
            // exit log is written, and FinalizeProcess is not called.
            if (AppModel.CurrentInstance == null)
            {
                return;
            }

            if (AppModel.CurrentInstance.SettingProvider != null)
            {
                try
                {
                    AppModel.CurrentInstance.SettingProvider.User.Save(AppModel.CurrentInstance.UserSettingPath);
                }
                catch (Exception ex)
                {
                    Provider.Current.WriteLog(new HandledException()
                    {
                        Information = "Failed save UserSetting.xml",
                        InnerException = ex,
                    });
                }
            }

            Provider.Current.WriteLog(new OperationLog()
            {
                Information = "Exit application.",
            });

            // FinalizeProcess runs last, after the exit log entry has been written.
            Provider.Current.FinalizeProcess();
            
        }
        
        /// <summary>
        /// DispatcherUnhandledException
        /// </summary>
        static void AppNP_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            HandledException exception = new HandledException()
            {
                InnerException = e.Exception,
                Information = "DispatcherUnhandledException;WPFアプリケーション中でキャッチされなかった例外",
            };
            Provider.Current.WriteLog(exception);
            // Marking the exception handled keeps the dispatcher running instead of terminating
            // the application.
            e.Handled = true;
            AbortQueryToUser(e.Exception);
        }


        /// <summary>
        /// UnhandledException
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            HandledException exception = new HandledException()
            {
                InnerException = e.ExceptionObject as Exception,
                Information = "CurrentDomain_UnhandledException;UIスレッド以外で発生してキャッチされなかった例外",
            };
            Provider.Current.WriteLog(exception);
            // ExceptionObject is not always an Exception; in that case the "as" cast yields null,
            // and null is what gets logged and passed on.
            AbortQueryToUser(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// This method invokes when AbortException
        /// </summary>
        static void AbortQueryToUser(Exception e)
        {
        }
    }
}
