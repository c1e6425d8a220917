/*
 * Gives view models a PropertyChanged event, WPF validation through IDataErrorInfo, and a factory
 * for delegate-based commands. Validation reads a private dictionary of messages keyed by property
 * name. Error reports whether any entry exists, and the indexer returns the message for one
 * property. Commands made by CreateCommand wrap an execute delegate and an optional can-execute
 * delegate. Their CanExecuteChanged is tied to CommandManager.RequerySuggested, so WPF
 * re-evaluates them without explicit notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Welbetor.LS.PF.ControlLibrary
{
    public abstract class ActivateViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Keys are property names and values are their messages; Error and the indexer both read
        /// only this dictionary, so its contents alone decide what validation shows.
        /// </summary>
        private Dictionary<string, string> errorMessage = new Dictionary<string, string>();

        string IDataErrorInfo.Error
        {
            get
            {
                // Null means no error to WPF; any entry at all yields the fixed text "Error",
                // never the stored messages.
                if (errorMessage.Count == 0)
                {
                    return null;
                }
                else
                {
                    return "Error";
                }
            }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                if (errorMessage.ContainsKey(columnName))
                {
                    return errorMessage[columnName];
                }
                else
                {
                    return null;
                }
            }
        }

        protected ICommand CreateCommand(Action<object> command, Func<object, bool> canexecute)
        {
            return new DelegateCommand(command, canexecute);
        }

        public class DelegateCommand : ICommand
        {
            Action<object> command;
            Func<object, bool> canexecute;
            public DelegateCommand(Action<object> command, Func<object, bool> canExecute)
            {
                // A null execute delegate is rejected at once; a null can-execute delegate is
                // allowed and makes the command always enabled (see CanExecute).
                if (command == null)
                {
                    throw new System.ArgumentException();
                }
                this.command = command;
                this.canexecute = canExecute;
            }

            void ICommand.Execute(object parameter)
            {
                this.command(parameter);
            }

            bool ICommand.CanExecute(object parameter)
            {
                if (this.canexecute == null)
                {
                    return true;
                }
                return this.canexecute(parameter);
            }

            event System.EventHandler ICommand.CanExecuteChanged
            {
                // Handlers go onto the static RequerySuggested event, so WPF re-queries CanExecute
                // on its own triggers, such as input and focus changes.
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }
        }
    }
}
