/*
 * View-model item that pairs an ordering index with an ActionAcquire and raises PropertyChanged
 * when either one changes. Sorting compares only the index.
 */
using System;
using System.ComponentModel;
using Welbetor.LS.BTS.Measurement.Data;

namespace Welbetor.LS.BTS.CV8KMain.ViewModel
{
#pragma warning disable 0659

    public class ConnectableSource : INotifyPropertyChanged, IComparable<ConnectableSource>
    {
        public const int NONE_INDEX = -2;

        private int _index;
        public int Index
        {
            get { return _index; }
            set
            {
                // Assigning the same value returns early and raises no PropertyChanged. This
                // includes a constructor setting Index to 0 on a new object.
                if (_index == value) return;
                _index = value;
                this.OnPropertyChanged("Index");
            }
        }

        private ActionAcquire _action;
        public ActionAcquire Action
        {
            get { return _action; }
            // Only the constructors can set the action.
            private set
            {
                if (_action == value) return;
                _action = value;
                this.OnPropertyChanged("Action");
            }
        }

        public ConnectableSource(int index, ActionAcquire action)
        {
            this.Index = index;
            this.Action = action;
        }

        public ConnectableSource(ActionAcquire action)
        {
            this.Index = 0;
            this.Action = action;
        }

        #region INotifyPropertyChanged メンバ
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        /// <summary>
        /// Orders by the difference of the Index values; for example, 3 against 5 gives -2, so this
        /// item sorts first. A null other compares as equal.
        /// </summary>
        public int CompareTo(ConnectableSource other)
        {
            return other != null ? this.Index - other.Index : 0;
        }
    }

#pragma warning restore 0659
}
