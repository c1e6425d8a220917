/*
 * Provides layered abstract view-model bases on top of MvvmLight's ViewModelBase. The generic
 * variants hold a source object of type T, and SetSource stores it and then calls Refresh so that
 * derived classes can rebuild their state from it. The edit variant creates six command objects,
 * each given this view model, and its Refresh calls OnCanExecuteChanged on every one of them after
 * the base refresh. Save, Add, Delete and Default are empty hooks for subclasses to override.
 * Selection and close notifications go through delegates that stay null unless a subclass assigns
 * them; while they are null, OnSelect and OnClose do nothing.
 */
using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.AdministrationTool
{
    /// <summary>
    /// すべてのViewModelの基本クラス
    /// </summary>
    public abstract class AdminToolViewModelBase : ViewModelBase
    {
        public virtual void Refresh()
        {
        }
        /// <summary>
        /// Forwards a property name to RaisePropertyChanged so that bindings on that property read
        /// it again.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            RaisePropertyChanged(name);
        }
    }
    /// <summary>
    /// Settingウインドウ以外で使用するViewModelの基本クラス。
    /// </summary>
    public abstract class AdminToolViewModelBase<T> : AdminToolViewModelBase
    {
        protected T _source;
        /// <summary>
        /// Stays null unless a subclass assigns it, in which case OnSelect has no effect.
        /// </summary>
        protected ChangeSelectedItemHandler _onSelect = null;
        protected AdminToolViewModelBase(){}
        /// <summary>
        /// Refresh runs only after the field is set, so an override can read _source inside
        /// Refresh.
        /// </summary>
        public virtual void SetSource(T source)
        {
            _source = source;
            this.Refresh();
        }
        public virtual T GetSource { get { return _source; } }

        public void OnSelect()
        {
            if (_onSelect != null)
            {
                // The handler receives this view model itself as the selected item.
                _onSelect(this);
            }
        }
    }
    /// <summary>
    /// Settingウインドウで使用するViewModelの基本クラス。
    /// </summary>
    public abstract class AdminToolViewModelBaseForEdit : AdminToolViewModelBase
    {
        protected CloseWindowHandler _onClose = null;
        /// <summary>
        /// The commands must exist before any Refresh, because the Refresh override calls each one
        /// and a null property would throw NullReferenceException.
        /// </summary>
        protected AdminToolViewModelBaseForEdit()
        {
            this.OkCommand = new OkCommand(this);
            this.CancelCommand = new CancelCommand(this);
            this.SaveCommand = new SaveCommand(this);
            this.DefaultCommand = new DefaultCommand(this);
            this.AddCommand = new AddCommand(this);
            this.DeleteCommand = new DeleteCommand(this);
        }
        
        public OkCommand OkCommand { get; set; }
        public CancelCommand CancelCommand { get; set; }
        public SaveCommand SaveCommand { get; set; }
        public DefaultCommand DefaultCommand { get; set; }
        public AddCommand AddCommand { get; set; }
        public DeleteCommand DeleteCommand { get; set; }
        /// <summary>
        /// The result is passed unchanged to the close delegate, and nothing happens if no delegate
        /// was assigned.
        /// </summary>
        public virtual void OnClose(bool result)
        {
            if (_onClose != null)
            {
                _onClose(result);
            }
        }
        public virtual void Save() { }
        public virtual void Add() { }
        public virtual void Delete() { }
        public virtual void Default() { }

        /// <summary>
        /// The base refresh runs first, then every command's OnCanExecuteChanged is called, so
        /// command state follows the values just refreshed.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            this.OkCommand.OnCanExecuteChanged();
            this.CancelCommand.OnCanExecuteChanged();
            this.SaveCommand.OnCanExecuteChanged();
            this.DefaultCommand.OnCanExecuteChanged();
            this.AddCommand.OnCanExecuteChanged();
            this.DeleteCommand.OnCanExecuteChanged();
        }
    }
    /// <summary>
    /// System.WindowのDataContextプロパティで使われるオブジェクトのクラス。
    /// </summary>
    public abstract class AdminToolViewModelBaseForEdit<T> : AdminToolViewModelBaseForEdit
    {
        protected T _source;
        protected ChangeSelectedItemHandler _onSelect = null;
        protected AdminToolViewModelBaseForEdit(){}
        /// <summary>
        /// Follows the same store-then-Refresh order as AdminToolViewModelBase&lt;T&gt;, but here
        /// Refresh also updates the six commands.
        /// </summary>
        public virtual void SetSource(T source)
        {
            _source = source;
            this.Refresh();
        }
        public virtual T GetSource { get { return _source; } }

        public void OnSelect()
        {
            if (_onSelect != null)
            {
                _onSelect(this);
            }
        }
    }
}
