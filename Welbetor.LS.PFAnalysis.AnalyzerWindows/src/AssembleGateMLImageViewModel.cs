/*
 * View model for a modal dialog that is only confirmed or cancelled. Its two commands are built on
 * first use; each sets the window's DialogResult and closes the window. The provider properties
 * pass through to services on AppProvider.Current without holding state of their own.
 */
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Provider;
using System;
using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// AssembleGateMLImage の ViewModel
    /// </summary>
    public class AssembleGateMLImageViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Backing fields stay null until OkCommand or CancelCommand is first read, so every later
        /// read returns the same command instance.
        /// </summary>
        private RelayCommand<Window> okCommand;
        private RelayCommand<Window> cancelCommand;

        /// <summary>
        /// Each provider property reads AppProvider.Current on every access instead of caching it,
        /// so it returns whatever instance is current at that moment.
        /// </summary>
        public AccountProvider AccountProvider => AppProvider.Current.AccountProvider;
        public SettingProvider SettingProvider => AppProvider.Current.SettingProvider;
        public SoftwareStatusProvider StatusProvider => AppProvider.Current.StatusProvider;
        public LogProvider Logger => AppProvider.Current.Logger;
        public SingleAnalysisProvider Analyzer => AppProvider.Current.Analyzer;
        public BatchJobProvider BatchJobProvider => AppProvider.Current.BatchJobProvider;
        public AutoAnalysisProvider AutoAnalysisProvider => AppProvider.Current.AutoAnalysisProvider;
        public WindowItemProvider WindowItemProvider => AppProvider.Current.WindowItem;

        /// <summary>
        /// OKボタンクリック時のコマンド
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    // Setting DialogResult makes ShowDialog return true; the command parameter
                    // must be the owning window.
                    this.okCommand = new RelayCommand<Window>((window) =>
                    {
                        // WPF allows setting DialogResult only on a window opened with ShowDialog
                        // and throws InvalidOperationException otherwise; a null command parameter
                        // would fail here as well.
                        window.DialogResult = true;
                        window.Close();
                    },
                    (window) =>
                    {
                        // Always executable; the dialog has nothing to validate.
                        return true;
                    });
                }
                return this.okCommand;
            }
        }

        /// <summary>
        /// Cancelボタンクリック時のコマンド
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    // Built like OkCommand and differs only in the result value, so both buttons
                    // end the dialog the same way.
                    this.cancelCommand = new RelayCommand<Window>((window) =>
                    {
                        // A false result tells the caller the dialog was cancelled.
                        window.DialogResult = false;
                        window.Close();
                    },
                    (window) =>
                    {
                        // Cancel, like OK, can always execute.
                        return true;
                    });
                }
                return this.cancelCommand;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
        }
    }
}
