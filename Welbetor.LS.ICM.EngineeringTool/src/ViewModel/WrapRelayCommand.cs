/*
 * Builds MVVM Light relay commands whose execute delegate, by default, runs the supplied action
 * inside a try/catch that shows any exception in an error message box instead of letting it
 * escape. The non-generic and generic variants share the static ExecuteWithErrorMessage helper.
 * Their constructors are private, so Create is the only way to build one. A caller-supplied
 * wrapAction replaces the default wrapper entirely, so the original action runs only if that
 * wrapper calls it.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.CommandWpf;

namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    public class WrapRelayCommand : RelayCommand
    {
        /// <summary>
        /// Private so that instances come only from Create, which chooses the delegate the base
        /// command actually runs.
        /// </summary>
        private WrapRelayCommand(Action execute, Func<bool> canExecute) : base(execute, canExecute)
        {
        }

        private Action OriginalExecute { get; set; }

        private Action WrapAction { get; set; }

        public static WrapRelayCommand Create(Action execute, Func<bool> canExecute, Action wrapAction = null)
        {
            // Without a wrapper, the command gets the error-reporting wrapper around execute.
            if (wrapAction == null)
            {
                wrapAction = () => { ExecuteWithErrorMessage(execute); };
            }

            // The base receives the wrapper, not execute; both delegates are also kept on the
            // instance.
            return new WrapRelayCommand(wrapAction, canExecute) { WrapAction = wrapAction, OriginalExecute = execute };
        }

        public static void ExecuteWithErrorMessage(Action execute)
        {
            try
            {
                execute();
            }
            catch (Exception ex)
            {
                // GetBaseException reports the innermost cause, so an exception that wraps another
                // shows the inner message rather than its own.
                MessageBox.Show(ex.GetBaseException().Message, "Exception",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    public class WrapRelayCommand<T> : RelayCommand<T>
    {
        private WrapRelayCommand(Action<T> execute, Func<T, bool> canExecute) : base(execute, canExecute)
        {
        }

        private Action<T> OriginalExecute { get; set; }

        private Action<T> WrapAction { get; set; }

        public static WrapRelayCommand<T> Create(Action<T> execute, Func<T, bool> canExecute, Action<T> wrapAction = null)
        {
            if (wrapAction == null)
            {
                // The lambda captures the command parameter so the parameterless error helper can
                // run the typed action.
                wrapAction = (parameter) => { WrapRelayCommand.ExecuteWithErrorMessage(() => { execute(parameter); }); };
            }

            return new WrapRelayCommand<T>(wrapAction, canExecute) { WrapAction = wrapAction, OriginalExecute = execute };
        }
    }
}
