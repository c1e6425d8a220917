/*
 * Holds a removal code and a message for display, raising change notification from each setter,
 * plus a reference to an owning window. Dispose only clears that window reference.
 */
using System;
using System.Windows;

namespace Welbetor.LS.PF.ControlLibrary
{
    public class RemovalCodeViewModel : ViewModelBase, IDisposable
    {
        internal Window Owner
        {
            get
            {
                return this.owner;
            }
            set
            {
                this.owner = value;
            }
        }

        private Window owner;

        public string RemovalCode
        {
            get
            {
                return this.removalCode;
            }
            set
            {
                // A notification is raised on every assignment, even when the value does not
                // change.
                this.removalCode = value;
                this.RaisePropertyChanged("RemovalCode");
            }
        }
        private string removalCode;

        public void Dispose()
        {
            this.owner = null;
        }

        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                this.message = value;
                this.RaisePropertyChanged("Message");
            }
        }

        private string message;
    }
}
