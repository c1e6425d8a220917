/*
 * Commands that let WPF controls trigger edit actions on a view model. The generic base stores the
 * view model given to its constructor and reports CanExecute as true unless a subclass overrides
 * it. Its Execute does nothing. The subclasses override Execute to call into
 * AdminToolViewModelBaseForEdit. OkCommand saves and then closes with true. CancelCommand closes
 * with false without saving. Bound controls re-query CanExecute only when the owner calls
 * OnCanExecuteChanged.
 */
using System;
using System.Windows.Input;
using Welbetor.LS.ICM.AdministrationTool;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class AdminToolCommandBase<T> : ICommand
    {
        protected T _viewModel;

        public AdminToolCommandBase(T viewmodel)
        {
            _viewModel = viewmodel;
        }

        /// <summary>
        /// Raises CanExecuteChanged with null event args. The null check skips the raise when
        /// nothing has subscribed yet.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, null);
            }
        }
        /// <summary>
        /// With no override this returns true, so a bound button stays enabled whatever the view
        /// model's state.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;
        public virtual void Execute(object parameter)
        {
        }
    }

    /// <summary>
    /// Saveコマンド
    /// </summary>
    public class SaveCommand : AdminToolCommandBase<AdminToolViewModelBaseForEdit>
    {

        public SaveCommand(AdminToolViewModelBaseForEdit viewmodel):base(viewmodel)
        {
        }

        public override void Execute(object parameter)
        {
            _viewModel.Save();
        }
    }

    /// <summary>
    /// Okコマンド
    /// </summary>
    public class OkCommand : AdminToolCommandBase<AdminToolViewModelBaseForEdit>
    {
        public OkCommand(AdminToolViewModelBaseForEdit viewmodel) : base(viewmodel)
        {
        }

        public override void Execute(object parameter)
        {
            _viewModel.Save();
            // Runs only after Save returns, so if Save throws, the dialog is not closed.
            _viewModel.OnClose(true);
        }
    }

    /// <summary>
    /// Cancelコマンド
    /// </summary>
    public class CancelCommand : AdminToolCommandBase<AdminToolViewModelBaseForEdit>
    {
        public CancelCommand(AdminToolViewModelBaseForEdit viewmodel) : base(viewmodel)
        {
        }

        public override void Execute(object parameter)
        {
            _viewModel.OnClose(false);
        }
    }

    /// <summary>
    /// Defaultコマンド
    /// </summary>
    public class DefaultCommand : AdminToolCommandBase<AdminToolViewModelBaseForEdit>
    {
        public DefaultCommand(AdminToolViewModelBaseForEdit viewmodel) : base(viewmodel)
        {
        }

        public override void Execute(object parameter)
        {
            _viewModel.Default();
        }
    }

    /// <summary>
    /// 新規追加コマンド
    /// </summary>
    public class AddCommand : AdminToolCommandBase<AdminToolViewModelBaseForEdit>
    {
        public AddCommand(AdminToolViewModelBaseForEdit viewmodel) : base(viewmodel)
        {
        }

        public override void Execute(object parameter)
        {
            _viewModel.Add();
        }
    }

    /// <summary>
    /// 削除コマンド
    /// </summary>
    public class DeleteCommand : AdminToolCommandBase<AdminToolViewModelBaseForEdit>
    {
        public DeleteCommand(AdminToolViewModelBaseForEdit viewmodel) : base(viewmodel)
        {
        }

        public override void Execute(object parameter)
        {
            _viewModel.Delete();
        }
    }
}
