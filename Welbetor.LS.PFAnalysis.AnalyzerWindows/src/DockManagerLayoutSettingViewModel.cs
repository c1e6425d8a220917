/*
 * Backs a layout menu with ten user layout slots, keyed User1 to User10, each showing a display
 * name read from MainDockPanelViewModel. Assigning MainDockPanelViewModel loads all ten names and
 * fills two lookup tables that map a slot key to a getter and to a reloader of its name.
 * ChangeLayoutCommand loads a layout by key. SaveLayoutCommand opens a name editor, saves the
 * current layout under the slot with the entered name, then reloads the shown name. The commands
 * and the name tables depend on MainDockPanelViewModel having been assigned first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Model.Analyzer;
using Welbetor.LS.PFAnalysis.Model.Util;
using Welbetor.LS.PFAnalysis.FullAuto.Model;
using Welbetor.LS.PFAnalysis.FullAuto.View;
using Welbetor.LS.PFAnalysis.FullAuto.ViewModel;
using Welbetor.LS.PFAnalysis.Model.Provider;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PFAnalysis.MultiLink;
using Welbetor.LS.PF.Control;
using System.Windows.Threading;


namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class DockManagerLayoutSettingViewModel : ViewModelBase, IDisposable
    {
        ImageExportSetting imageExportSetting = new ImageExportSetting();
        ImageExportSettingViewModel ImageExportSettingVM = new ImageExportSettingViewModel();

        /// <summary>
        /// Each provider property reads AppProvider.Current on every access, so it follows
        /// whichever instance is current at the time of the call.
        /// </summary>
        public AccountProvider AccountProvider { get { return AppProvider.Current.AccountProvider; } }
        public SettingProvider SettingProvider { get { return AppProvider.Current.SettingProvider; } }
        public SoftwareStatusProvider StatusProvider { get { return AppProvider.Current.StatusProvider; } }
        public LogProvider Logger { get { return AppProvider.Current.Logger; } }
        public SingleAnalysisProvider Analyzer { get { return AppProvider.Current.Analyzer; } }
        public BatchJobProvider BatchJobProvider { get { return AppProvider.Current.BatchJobProvider; } }
        public AutoAnalysisProvider AutoAnalysisProvider { get { return AppProvider.Current.AutoAnalysisProvider; } }
        public WindowItemProvider WindowItemProvider { get { return AppProvider.Current.WindowItem; } }

        public Func<FrameworkElement> GetMainPannelFrameworkElement;

        public Func<double> GetRibbonTopMargin;

        /// <summary>
        /// Keys treated as user slots; ChangeLayoutCommand enables these only when a stored layout
        /// exists for them, while any other key is always enabled.
        /// </summary>
        HashSet<string> userEntrySet = new HashSet<string>() { "User1", "User2", "User3", "User4", "User5", "User6", "User7", "User8", "User9", "User10" };

        /// <summary>
        /// Maps a slot key to a function returning that slot's current display name; the functions
        /// ignore their string argument. It is filled when MainDockPanelViewModel is assigned and
        /// is empty before that.
        /// </summary>
        Dictionary<string, Func<string, string>> GetUserNameFuncDic = new Dictionary<string, Func<string, string>>();

        /// <summary>
        /// Maps a slot key to an action that rereads that slot's name through LayoutNameRead and
        /// stores it in the matching UsernameN property, which raises change notification.
        /// </summary>
        Dictionary<string, Action<string>> SetUserNameFuncDic = new Dictionary<string, Action<string>>();

        /// <summary>
        /// Each slot name starts as its own key, e.g. User1, until MainDockPanelViewModel supplies
        /// the stored name.
        /// </summary>
        string username1 = "User1";
        public string Username1
        {
            get { return username1; }
            set
            {
                username1 = value;
                RaisePropertyChanged("Username1");
            }
        }

        string username2 = "User2";
        public string Username2
        {
            get { return username2; }
            set
            {
                username2 = value;
                RaisePropertyChanged("Username2");
            }
        }

        string username3 = "User3";
        public string Username3
        {
            get { return username3; }
            set
            {
                username3 = value;
                RaisePropertyChanged("Username3");
            }
        }

        string username4 = "User4";
        public string Username4
        {
            get { return username4; }
            set { username4 = value; RaisePropertyChanged("Username4"); }
        }

        string username5 = "User5";
        public string Username5
        {
            get { return username5; }
            set
            {
                username5 = value;
                RaisePropertyChanged("Username5");
            }
        }

        string username6 = "User6";
        public string Username6
        {
            get { return username6; }
            set
            {
                username6 = value;
                RaisePropertyChanged("Username6");
            }
        }

        string username7 = "User7";
        public string Username7
        {
            get { return username7; }
            set
            {
                username7 = value;
                RaisePropertyChanged("Username7");
            }
        }

        string username8 = "User8";
        public string Username8
        {
            get { return username8; }
            set
            {
                username8 = value;
                RaisePropertyChanged("Username8");
            }
        }

        string username9 = "User9";
        public string Username9
        {
            get { return username9; }
            set
            {
                username9 = value;
                RaisePropertyChanged("Username9");
            }
        }

        string username10 = "User10";
        public string Username10
        {
            get { return username10; }
            set
            {
                username10 = value;
                RaisePropertyChanged("Username10");
            }
        }


        MainDockPanelViewModel mainDockPanelViewModel;
        public MainDockPanelViewModel MainDockPanelViewModel
        {
            get { return mainDockPanelViewModel; }
            set
            {
                // The field is set before the reads below because they go through the property
                // getter; assigning null makes the first LayoutNameRead call throw.
                mainDockPanelViewModel = value;

                Username1 = this.MainDockPanelViewModel.LayoutNameRead("User1");
                Username2 = this.MainDockPanelViewModel.LayoutNameRead("User2");
                Username3 = this.MainDockPanelViewModel.LayoutNameRead("User3");
                Username4 = this.MainDockPanelViewModel.LayoutNameRead("User4");
                Username5 = this.MainDockPanelViewModel.LayoutNameRead("User5");
                Username6 = this.MainDockPanelViewModel.LayoutNameRead("User6");
                Username7 = this.MainDockPanelViewModel.LayoutNameRead("User7");
                Username8 = this.MainDockPanelViewModel.LayoutNameRead("User8");
                Username9 = this.MainDockPanelViewModel.LayoutNameRead("User9");
                Username10 = this.MainDockPanelViewModel.LayoutNameRead("User10");

                // Dictionary.Add throws on an existing key, so this setter can complete only once
                // per instance; a second assignment rereads the names and then fails here.
                GetUserNameFuncDic.Add("User1", (para) => { return Username1; });
                GetUserNameFuncDic.Add("User2", (para) => { return Username2; });
                GetUserNameFuncDic.Add("User3", (para) => { return Username3; });
                GetUserNameFuncDic.Add("User4", (para) => { return Username4; });
                GetUserNameFuncDic.Add("User5", (para) => { return Username5; });
                GetUserNameFuncDic.Add("User6", (para) => { return Username6; });
                GetUserNameFuncDic.Add("User7", (para) => { return Username7; });
                GetUserNameFuncDic.Add("User8", (para) => { return Username8; });
                GetUserNameFuncDic.Add("User9", (para) => { return Username9; });
                GetUserNameFuncDic.Add("User10", (para) => { return Username10; });

                SetUserNameFuncDic.Add("User1", (para) => { Username1 = this.MainDockPanelViewModel.LayoutNameRead(para); });
                SetUserNameFuncDic.Add("User2", (para) => { Username2 = this.MainDockPanelViewModel.LayoutNameRead(para); });
                SetUserNameFuncDic.Add("User3", (para) => { Username3 = this.MainDockPanelViewModel.LayoutNameRead(para); });
                SetUserNameFuncDic.Add("User4", (para) => { Username4 = this.MainDockPanelViewModel.LayoutNameRead(para); });
                SetUserNameFuncDic.Add("User5", (para) => { Username5 = this.MainDockPanelViewModel.LayoutNameRead(para); });
                SetUserNameFuncDic.Add("User6", (para) => { Username6 = this.MainDockPanelViewModel.LayoutNameRead(para); });
                SetUserNameFuncDic.Add("User7", (para) => { Username7 = this.MainDockPanelViewModel.LayoutNameRead(para); });
                SetUserNameFuncDic.Add("User8", (para) => { Username8 = this.MainDockPanelViewModel.LayoutNameRead(para); });
                SetUserNameFuncDic.Add("User9", (para) => { Username9 = this.MainDockPanelViewModel.LayoutNameRead(para); });
                SetUserNameFuncDic.Add("User10", (para) => { Username10 = this.MainDockPanelViewModel.LayoutNameRead(para); });
            }
        }



        /// <summary>
        /// Opens a modal editor prefilled with the slot's current name. On OK, the current layout
        /// is saved under the slot key with the trimmed text, then the name is reread from storage
        /// so the shown name matches what was stored; cancelling changes nothing. A key outside
        /// User1 to User10, or a call before MainDockPanelViewModel is set, throws
        /// KeyNotFoundException at the lookup.
        /// </summary>
        void EditAndSaveUsername(string commandparameter)
        {
            ShortTextEditorWindow shortTextEditWindow = new ShortTextEditorWindow()
            {
                Owner = ViewModelBase.GetTargetWindow(this),
                Title = "Edit Name",
                Text = GetUserNameFuncDic[commandparameter](commandparameter)
            };

            // ShowDialog returns a nullable bool, and only an explicit true counts as
            // confirmation, so cancelling or closing the editor skips the save.
            if (shortTextEditWindow.ShowDialog() == true)
            {
                MainDockPanelViewModel.LayoutSave(commandparameter, shortTextEditWindow.Text.Trim());
                SetUserNameFuncDic[commandparameter](commandparameter);
            }
        }

        RelayCommand<string> changeLayoutCommand;
        public ICommand ChangeLayoutCommand
        {
            get
            {
                if (changeLayoutCommand == null)
                {
                    // The command is created lazily on first access and the same instance is
                    // returned afterwards.
                    changeLayoutCommand = new RelayCommand<string>((commandparameter) =>
                    {
                        MainDockPanelViewModel.LayoutRead(commandparameter);
                    },
                    (commandparameter) =>
                    {
                        // Short-circuit: for a key such as User3, the existence check runs and the
                        // command is enabled only if LayoutFileExit("User3") is true. For a key
                        // outside the set, it returns true without touching
                        // MainDockPanelViewModel.
                        return !userEntrySet.Contains(commandparameter) || MainDockPanelViewModel.LayoutFileExit(commandparameter);
                    });
                }

                return changeLayoutCommand;
            }
        }

        RelayCommand<string> saveLayoutCommand;
        public ICommand SaveLayoutCommand
        {
            get
            {
                if (saveLayoutCommand == null)
                {
                    saveLayoutCommand = new RelayCommand<string>((commandparameter) =>
                    {
                        // The status is switched to OnlyZoom while the modal editor is open, and
                        // the previous value is put back afterwards, whether the dialog was
                        // confirmed or cancelled.
                        var preSoftStatus = StatusProvider.Status;
                        StatusProvider.Status = SoftwareStatus.OnlyZoom;

                        EditAndSaveUsername(commandparameter);

                        StatusProvider.Status = preSoftStatus;
                    },
                    (commandparameter) =>
                    {
                        // Saving is enabled for every key.
                        return true;
                    });
                }

                return saveLayoutCommand;
            }
        }



        public void Dispose()
        {
        }
    }
}
