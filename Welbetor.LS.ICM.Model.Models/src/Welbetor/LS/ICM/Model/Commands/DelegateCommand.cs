/*
 * Thin subclasses of the MVVM Light WPF RelayCommand types: a generic one whose action takes a T
 * parameter and a parameterless one. Each constructor passes its delegates straight to the base.
 */
using GalaSoft.MvvmLight.CommandWpf;

using System;

namespace Welbetor.LS.ICM.Model.Commands
{
    public class DelegateCommand<T> : RelayCommand<T>
    {
        public DelegateCommand(Action<T> execute) : base(execute)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute) : base(execute, canExecute)
        {
        }
    }

    public class DelegateCommand : RelayCommand
    {
        public DelegateCommand(Action execute) : base(execute)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute) : base(execute, canExecute)
        {
        }
    }
}
