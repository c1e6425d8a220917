/*
 * Wraps a SampleContainer for WPF binding through MVVM Light, exposing an editing flag and four
 * commands. Each command is created on the first read of its property and then reused. Each one
 * pairs an action with a can-execute check that always returns true. EditStart sets IsEditing,
 * whose setter raises PropertyChanged so bound views update. The wrapped container can be replaced
 * through SampleContainerData without any change notification.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.ViewModels
{
    public class SampleContainerViewModel : ViewModelBase
    {
        /// <summary>
        /// Wrapped model; it is null when the view model is built with the parameterless
        /// constructor.
        /// </summary>
        private SampleContainer sampleContainer;

        private RelayCommand startEditCommand;
        private RelayCommand commitChangesCommand;
        private RelayCommand cancelEditingCommand;
        private RelayCommand saveAsCommand;

        private bool isEditing;

        /// <summary>
        /// Chains to the main constructor with null, leaving SampleContainerData null until it is
        /// assigned.
        /// </summary>
        public SampleContainerViewModel() : this(null) { }

        public SampleContainerViewModel(SampleContainer sampleContainer)
        {
            this.sampleContainer = sampleContainer;
        }

        public SampleContainer SampleContainerData
        {
            get
            {
                return sampleContainer;
            }
            // Replacing the container raises no PropertyChanged, so bindings to this property are
            // not refreshed.
            set
            {
                sampleContainer = value;
            }
        }

        #region Command

        public System.Windows.Input.ICommand StartEditCommand
        {
            get
            {
                // Lazy creation keeps one RelayCommand instance per view model, so every read
                // returns the same object that bindings attached to.
                if (startEditCommand == null)
                {
                    startEditCommand = new RelayCommand(EditStart, CanEditStart);
                }
                return startEditCommand;
            }
        }
        public System.Windows.Input.ICommand CommitChangesCommand
        {
            get
            {
                if (commitChangesCommand == null)
                {
                    commitChangesCommand = new RelayCommand(CommitChanges, CanCommitChanges);
                }
                return commitChangesCommand;
            }
        }
        public System.Windows.Input.ICommand CancelEditingCommand
        {
            get
            {
                if (cancelEditingCommand == null)
                {
                    cancelEditingCommand = new RelayCommand(CancelEditing, CanCancelEditing);
                }
                return cancelEditingCommand;
            }
        }

        public System.Windows.Input.ICommand SaveAsCommand
        {
            get
            {
                if (saveAsCommand == null)
                {
                    saveAsCommand = new RelayCommand(SaveAs, CanSaveAs);
                }
                return saveAsCommand;
            }
        }

        #endregion

        public bool IsEditing
        {
            get { return isEditing; }
            set
            {
                isEditing = value;
                // Notifies bindings by name; the string must match the property name exactly or
                // views miss the change.
                RaisePropertyChanged("IsEditing");
            }
        }

        #region YMLIP_WELLPLATE
        private bool CanEditStart()
        {
            return true;
        }
        /// <summary>
        /// Only sets the flag; the container itself is not touched, so the edit state lives in
        /// IsEditing alone.
        /// </summary>
        public void EditStart()
        {
            IsEditing = true;
        }
        #endregion YMLIP_WELLPLATE

        private bool CanCommitChanges()
        {
            return true;
        }

        public void CommitChanges()
        {
        }

        private bool CanCancelEditing()
        {
            return true;
        }
        public void CancelEditing()
        {
        }

        private bool CanSaveAs()
        {
            return true;
        }
        public void SaveAs()
        {
        }

        private void Verify()
        {
            throw new InvalidOperationException(Resources.EXEC_SampleContainer_NotInplemented);
        }
    }
}
