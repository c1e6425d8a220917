using System;

namespace Welbetor.LS.PF.Utility
{
    /// <summary>
    /// Holds the current value of a status enum (starting at its first value) and tells who
    /// listens when it is set. Written from its callers (AutoAnalysisStatusModel, UdpController,
    /// SoftwareStatusProvider); it belongs to PFUtility, whose namespace they import.
    /// </summary>
    public class StatusManager<E>
        where E : struct, Enum
    {
        public event EventHandler<SatusChangedEventArg<E>> SatusChanged = delegate { };

        private E current;

        public StatusManager()
        {
            this.current = (E)Enum.GetValues(typeof(E)).GetValue(0);
        }

        public E Status
        {
            get
            {
                return this.current;
            }

            set
            {
                E previous = this.current;
                this.current = value;
                this.SatusChanged(this, new SatusChangedEventArg<E>(previous, value));
            }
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
}
