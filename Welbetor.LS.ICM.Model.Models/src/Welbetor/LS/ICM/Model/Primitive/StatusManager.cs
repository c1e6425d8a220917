/*
 * Runs a small state machine over the members of enum E, with one StatusObject per member. Setting
 * Status fires Exit on the left state and Entry on the new one, then raises SatusChanged with the
 * previous and new values. When a WPF Application exists, handlers run synchronously on its
 * dispatcher thread, even if the setter is called from another thread. The manager remembers one
 * previous state, which ReturnToHistory switches back to.
 */
namespace Welbetor.LS.ICM.Model.Primitive
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    using Welbetor.LS.ICM.Model.ViewModels;

    public class StatusManager<E>
        where E : Enum
    {
        private List<StatusObject<E>> statusObjects;

        /// <summary>
        /// The empty delegate lets the event be raised without a null check; Entry and Exit use the
        /// same pattern.
        /// </summary>
        public event EventHandler<SatusChangedEventArg<E>> SatusChanged = delegate { };

        private StatusObject<E> current;
        private StatusObject<E> previous;

        public StatusManager()
        {
            this.statusObjects = new List<StatusObject<E>>();
            foreach (Enum en in Enum.GetValues(typeof(E)))
            {
                this.statusObjects.Add(new StatusObject<E>() { Status = (E)en });
            }

            // An enum with no members leaves the list empty and First throws. Otherwise the
            // manager starts at the first value Enum.GetValues returns, which is sorted by
            // underlying value.
            this.current = this.statusObjects.First();
            this.previous = this.current;
        }

        public E Status
        {
            get
            {
                return this.current.Status;
            }

            set
            {
                StatusObject<E> state = this.GetStatusObject(value);
                // The fields are swapped before Leave and Enter run, so any handler reading Status
                // already sees the new value.
                if(this.current != state)
                {
                    this.previous = this.current;
                    this.current = state;

                    this.previous.Leave();
                    this.current.Enter();
                }
                else
                {
                    // Setting the same value again leaves previous untouched and fires no Exit,
                    // but re-fires Entry and SatusChanged. PreviousValue is then the state that
                    // was left last.
                    this.current.Enter();
                }

                if (Application.Current != null && Thread.CurrentThread != Application.Current.Dispatcher.Thread)
                    Application.Current.Dispatcher.Invoke(
                    new Action(() =>
                    {
                        this.SatusChanged(this, new SatusChangedEventArg<E>(this.previous.Status, this.current.Status));
                    }));
                else
                    this.SatusChanged(this, new SatusChangedEventArg<E>(this.previous.Status, this.current.Status));
            }
        }

        public StatusObject<E> GetStatusObject(E appStatus)
        {
            // Single throws when nothing matches, so a cast integer that is not a declared member
            // cannot be set. Members sharing one underlying value yield duplicate StatusObjects,
            // and Single throws for those too.
            return this.statusObjects.Single(st => st.Status.Equals(appStatus));
        }

        public void ReturnToHistory()
        {
            // The setter turns the current state into previous, so repeated calls toggle between
            // the last two states: from B with previous A, one call gives A, the next gives B
            // again.
            this.Status = this.previous.Status;
        }
    }

    public class SatusChangedEventArg<E> : EventArgs
    {
        public SatusChangedEventArg(E previousValue, E newValue)
        {
            this.PreviousValue = previousValue;
            this.NewValue = newValue;
        }

        public E PreviousValue { get; set; }
        public E NewValue { get; set; }
    }

    public class StatusObject<E> where E : Enum
    {
        public E Status { get; set; }

        public event EventHandler Entry = delegate { };

        public event EventHandler Exit = delegate { };

        internal void Enter()
        {
            // Without a WPF Application, as in a plain test run, no Entry is raised at all, while
            // the manager's SatusChanged still fires on the calling thread; Leave behaves the same
            // way for Exit.
            if(Application.Current == null)
            {
                return;
            }

            if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
            {
                Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    this.Entry(this, EventArgs.Empty);
                }));
            }
            else
            {
                this.Entry(this, EventArgs.Empty);
            }
        }

        internal void Leave()
        {
            if (Application.Current == null)
            {
                return;
            }

            if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
            {
                Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    this.Exit(this, EventArgs.Empty);
                }));
            }
            else
            {
                this.Exit(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return this.Status.ToString();
        }
    }
}
