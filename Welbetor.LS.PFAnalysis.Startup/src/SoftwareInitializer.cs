/*
 * Brings the application up in order. It opens the system log and raises process priority, builds
 * the providers that share the logger's Write delegate, and wires their login, logout and setting
 * events. It then loads system settings and, in window mode only, creates the WPF application.
 * Initialize runs these steps on AppProvider.Current and turns any exception into a result tuple.
 * The class also shows the license dialog for a version not yet accepted, gathers activation
 * options, and kills processes recorded in the ExeManager file that pass its checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Welbetor.LS.PFAnalysis.AnalyzerWindows;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.ICM.Util;
using FolderUtil = Welbetor.LS.PF.ModelCommon.FolderUtil;
using VersionInfoCollecter = Welbetor.LS.PF.Utility.VersionInfoCollecter;

namespace Welbetor.LS.PFAnalysis.Startup
{
    public class SoftwareInitializer
    {
        /// <summary>
        /// Returns (success, exception, app). On failure the exception is the one caught and app is
        /// null; in console mode app is null even on success. The logger must be created first,
        /// because InitializeApplication and every provider write through it.
        /// </summary>
        public Tuple<bool, Exception, AnalyzerWindows.App> Initialize(ActivateOptionSetting optionFlag, bool isWindowMode)
        {
            AnalyzerWindows.App app = null;
            bool result = true;
            Exception exception = null;
            try
            {

                var initializer = new SoftwareInitializer();

                initializer.InitializeProcess();
                initializer.InitializeApplication(AppProvider.Current, optionFlag, isWindowMode);
                if(isWindowMode)
                    app = initializer.InitializeWPFWindow();
            }
            catch (Exception origin)
            {
                result = false;
                exception = origin;
            }
            return new Tuple<bool, Exception, AnalyzerWindows.App>(result, exception, app);
        }

        public void InitializeProcess()
        {
            this.InitializeLog(AppProvider.Current);
            // A failure to prevent sleep is ignored so that startup continues. Raising the
            // priority is not guarded, so an exception there reaches Initialize.
            try
            {
                SleepPreventer.PreventSleep();
            }
            catch { }
            Process p = Process.GetCurrentProcess();
            p.PriorityClass = ProcessPriorityClass.High;
        }

        private void InitializeLog(AppProvider app)
        {
            app.Logger = new LogProvider();
            app.Logger.OpenSystemLog(FolderUtil.SystemLog);
        }

        //=========================================
        //check license and license version
        //=========================================
        public bool CheckLicense()
        {
            // Returns true when the current assembly version is already recorded as accepted or
            // the user accepts now. Closing or declining the dialog returns false, and nothing is
            // saved.
            bool result = true;

            var licenseAcceptedVersionsFileName = Path.Combine(FolderUtil.UserSettingFolder, "LicenseAcceptedVersions.xml");
            // When Load returns null, an empty list is used, so the dialog will be shown.
            var licenseVersions = Serializer<LicenseAccepted>.Load(licenseAcceptedVersionsFileName) ?? new LicenseAccepted() { Ver = new string[0] };
            var currentVersion = VersionInfoCollecter.AssemblyVersion;

            // Versions are compared as exact strings, so every new assembly version needs its own
            // acceptance.
            if (!licenseVersions.Ver.Any(ver => { return ver == currentVersion; }))
            {
                var License_FileName = "Software License Agreement(CellPathfinder).rtf";
                // An embedded resource name is the default namespace plus the file name, so the
                // entry assembly is searched under this combined name.
                var License_ResourceName = "Welbetor.LS.PFAnalysis.Startup." + License_FileName;

                var window = new LicenseAgreementWindow();
                var entryAssembly = Assembly.GetEntryAssembly();
                window.LoadLicenseRtfFromResource(entryAssembly, License_ResourceName);
                var dialogResult = window.ShowDialog();
                // ShowDialog returns a nullable bool; only true counts as acceptance.
                if (dialogResult == true)
                {
                    // Appends rather than replaces, so earlier accepted versions stay in the file.
                    licenseVersions.Ver = licenseVersions.Ver.Concat( new string[] { currentVersion }).ToArray();
                    new Serializer<LicenseAccepted>(licenseVersions).Save(licenseAcceptedVersionsFileName);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the activation command, whose callback copies the granted feature flags from the
        /// activation code into the local options. It returns true only when the callback reports
        /// no code together with a shutdown request. If the command cannot execute, the options
        /// keep their defaults and false is returned.
        /// </summary>
        public bool Activate(out ActivateOptionSetting optionFlag)
        {
            ActivateOptionSetting optionFlag_Local = new ActivateOptionSetting();

            bool isDoingShutDown = false;

            var activationSettingCommand = new ActivationSettingCommandModel();
            activationSettingCommand.ShareActivationPath = FolderUtil.ShareActivation;
            activationSettingCommand.ActivationCompleted = (PFActivationCode actires, bool isShutDown) => {
                if (actires != null)
                {

                    optionFlag_Local.Enable3DViewer = actires.Enable3DViewer;
                    optionFlag_Local.EnableDeepLearning = actires.EnableDeepLearning;
                    optionFlag_Local.EnableDeepLearningTool = actires.EnableDeepLearningTool;
                    optionFlag_Local.EnableNoAnalysisMode = actires.EnableNoAnalysisMode;
                    optionFlag_Local.EnableTimeInSameRegion = actires.EnableTimeInSameRegion;
                    optionFlag_Local.EnableGate = actires.EnableGate;
                    optionFlag_Local.EnableTracking = actires.EnableTracking;
                    optionFlag_Local.EnableCEBrightField = actires.EnableCEBrightField;
                    optionFlag_Local.EnableMachineLearning = actires.EnableMachineLearning;
                    optionFlag_Local.EnableDeepAreaFinder = actires.EnableDeepAreaFinder;
                    optionFlag_Local.EnableDeepDetection = actires.EnableDeepDetection;
                    optionFlag_Local.EnableDeepImageGate = actires.EnableDeepImageGate;
                }
                else if (isShutDown) isDoingShutDown = true;
            };
            if (activationSettingCommand.CanExecute(true))
                activationSettingCommand.Execute(true, false);

            // Assigned after Execute, so optionFlag carries whatever the callback set by then.
            optionFlag = optionFlag_Local;
            return isDoingShutDown;
        }

        public void KillProcessOnExeManager()
        {
            // The shared file is handled only while the ExeManager lock is held, and the lock is
            // released after the main step; if the lock is not obtained, nothing is done.
            if (ExeManager.Lock(10, 100))
            {
                KillProcessOnExeManager_Main();
                ExeManager.UnLock();
            }
        }
        /// <summary>
        /// Reads the recorded launches and compares each one with the running processes, looked up
        /// by process id.
        /// </summary>
        private void KillProcessOnExeManager_Main()
        {
            string fileName = Path.Combine(FolderUtil.UserSettingFolder, ExeManager.FILE_NAME);
            var list = ExeManager.Load(fileName);


            var processList = Process.GetProcesses();
            var processDictionary = new Dictionary<int, Process>();
            foreach (var p in processList)
            {
                processDictionary.Add(p.Id, p);
            }

            if (list.ExeInfo != null)
            {
                // Iterates over a copy because entries are removed from list.ExeInfo inside the
                // loop.
                foreach (var exe in list.ExeInfo.ToList())
                {
                    if (processDictionary.ContainsKey(exe.ID))
                    {
                        var tmp = processDictionary[exe.ID];
                        // A process is killed only when it is running, the process named by
                        // CurrentProcessID is not, and both name and start time match. The extra
                        // checks keep a different process that reused the id from being killed.
                        if (!processDictionary.ContainsKey(exe.CurrentProcessID))
                        {
                            if (tmp.ProcessName == exe.ProcessName)
                            {
                                // The start time is compared as the text produced by ToString, so
                                // it matches only when the stored string was written in the same
                                // format.
                                if (tmp.StartTime.ToString() == exe.StartTime)
                                {
                                    tmp.Kill();
                                    list.ExeInfo.Remove(exe);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Records for processes that are no longer running are dropped.
                        list.ExeInfo.Remove(exe);
                    }
                }
                // An emptied list deletes the file instead of saving an empty one; otherwise the
                // pruned list is written back.
                if (list.ExeInfo.Count == 0)
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                else
                {
                    list.Save(fileName);
                }
            }
        }

        /// <summary>
        /// Providers and event handlers are set up before the option settings are stored and system
        /// settings are loaded. This way the SettingProvider exists, and any change events raised
        /// during loading reach their handlers.
        /// </summary>
        public void InitializeApplication(AppProvider app, ActivateOptionSetting optionFlag, bool isWindowMode)
        {
            app.Logger.Write(this, AlarmInfoDictionary.GetLogObject(LogDefineEnum.START_APPLICATION, null));

            InitializeProvider(app, isWindowMode);
            InitializeEvent(app, isWindowMode);

            app.SettingProvider.ActivateOptionSetting = optionFlag;
            app.SettingProvider.LoadOrCreateSystemSetting(app.AccountProvider);
        }

        /// <summary>
        /// Every provider receives app.Logger.Write, so the logger must be set before this runs.
        /// The batch job, auto analysis and window item providers are created only in window mode
        /// and stay unset otherwise.
        /// </summary>
        private void InitializeProvider(AppProvider app, bool isWindowMode)
        {
            //create instance
            app.AccountProvider = new AccountProvider(app.Logger.Write);
            app.SettingProvider = new SettingProvider(app.Logger.Write);
            app.StatusProvider = new SoftwareStatusProvider(app.Logger.Write);
            app.Analyzer = new SingleAnalysisProvider(app.Logger.Write);
            app.PythonToolProvider = new PythonToolProvider(app.Logger.Write);

            if (isWindowMode)
            {
                app.BatchJobProvider = new BatchJobProvider(app.Logger.Write);
                app.AutoAnalysisProvider = new AutoAnalysisProvider(app.Logger.Write);
                app.WindowItem = new WindowItemProvider();
            }
        }

        /// <summary>
        /// Subscriptions to the window-only providers are guarded by the same isWindowMode flag as
        /// their creation in InitializeProvider, since those providers do not exist in console
        /// mode.
        /// </summary>
        private void InitializeEvent(AppProvider app, bool isWindowMode)
        {
            app.AccountProvider.LoginEvent += app.Logger.AccountProvider_LoginEvent;
            app.AccountProvider.LogoutEvent += app.Logger.AccountProvider_LogoutEvent;
            if (isWindowMode)
            {
                app.AccountProvider.LoginEvent += app.AutoAnalysisProvider.AccountProvider_LoginEvent;
                app.AccountProvider.LogoutEvent += app.AutoAnalysisProvider.AccountProvider_LogoutEvent;
                app.AccountProvider.LoginEvent += app.BatchJobProvider.AccountProvider_LoginEvent;
                app.AccountProvider.LogoutEvent += app.BatchJobProvider.AccountProvider_LogoutEvent;
            }

            app.AccountProvider.LoginEvent += app.Analyzer.WelbetorServerProvider.AccountProvider_LoginEvent;
            app.AccountProvider.LogoutEvent += app.Analyzer.WelbetorServerProvider.AccountProvider_LogoutEvent;

            app.SettingProvider.ChangeSystemSetting += app.Logger.SettingProvider_ChangeSystemSetting;
            app.SettingProvider.ChangeSystemSetting += app.Analyzer.WelbetorServerProvider.SettingProvider_ChangeSystemSetting;
            // PythonToolProvider.Initialize runs whenever user settings and Python items change.
            app.SettingProvider.ChangeUserSettingAndPythonItems += app.PythonToolProvider.Initialize;
        }

        /// <summary>
        /// Creates the WPF application, hooks its Startup and Exit events and calls
        /// InitializeComponent. It is returned without being run, and the Startup handler shows the
        /// main window once it is run.
        /// </summary>
        public AnalyzerWindows.App InitializeWPFWindow()
        {
            var application = new AnalyzerWindows.App();
            application.Startup += WPFWindow_Startup;
            application.Exit += WPFWindow_Exit;

            application.InitializeComponent();

            return application;
        }

        static void WPFWindow_Startup(object sender, StartupEventArgs e)
        {
            // OnMainWindowClose ends the application when the main window closes, even if other
            // windows remain open. The startup arguments are passed on to ShowMainWindow.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            var app = sender as AnalyzerWindows.App;
            app.ShowMainWindow(e.Args);
        }

        /// <summary>
        /// Unsubscribes both static handlers on exit, so the application object holds no references
        /// to them afterwards.
        /// </summary>
        static void WPFWindow_Exit(object sender, ExitEventArgs e)
        {
            (sender as AnalyzerWindows.App).Startup -= WPFWindow_Startup;
            (sender as AnalyzerWindows.App).Exit -= WPFWindow_Exit;
        }
    }
}
