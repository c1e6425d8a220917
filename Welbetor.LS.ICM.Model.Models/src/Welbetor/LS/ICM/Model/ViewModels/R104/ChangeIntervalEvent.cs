/*
 * View model that wraps a TimelapsEvent for WPF binding. NumberTrigger and the changing interval
 * are read from and written to the wrapped object, raising change notifications. PastTime and
 * IsEditable live only in this object. Update re-raises the notifications for the source-backed
 * properties, so the view refreshes after the source changes elsewhere.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.ViewModels.R104
{
    using System;

    using GalaSoft.MvvmLight;

    public class ChangeIntervalEvent : ViewModelBase, IModelViewUpdate
    {
        public TimeSpan pastTime;
        private Welbetor.LS.ICM.Models.ModelData.Schema.TimelapsEvent source;
        private bool isEditable = true;

        public ChangeIntervalEvent(TimelapsEvent source)
        {
            this.source = source;
        }

        /// <summary>
        /// Replacing the source raises no notification; call Update afterwards to refresh the bound
        /// values.
        /// </summary>
        public TimelapsEvent Source
        {
            get { return this.source; }
            set { source = value; }
        }

        public int NumberTrigger
        {
            get
            {
                return this.source.NumberTrigger;
            }

            set
            {
                this.source.NumberTrigger = value;
                this.RaisePropertyChanged(nameof(this.NumberTrigger));
            }
        }

        public int Interval_sec
        {
            get
            {
                // Rounds to the nearest second: 89.6 s gives (int)90.1 = 90, and 89.4 gives 89.
                // The cast truncates toward zero, so -2.7 gives (int)-2.2 = -2.
                return (int)(this.source.ChangingInterval.TotalSeconds + 0.5);
            }

            set
            {
                // Both names are raised because Interval_sec and Interval read the same
                // ChangingInterval.
                this.source.ChangingInterval = TimeSpan.FromSeconds(value);
                this.RaisePropertyChanged(nameof(this.Interval_sec));
                this.RaisePropertyChanged(nameof(this.Interval));
            }
        }


        public TimeSpan Interval
        {
            get
            {
                return this.source.ChangingInterval;
            }

            set
            {
                this.source.ChangingInterval = value;
                this.RaisePropertyChanged(nameof(this.Interval));
            }
        }

        public TimeSpan PastTime
        {
            get
            {
                return this.pastTime;
            }
            set
            {
                this.pastTime = value;
                this.RaisePropertyChanged(nameof(this.PastTime));
            }
        }

        public bool IsEditable
        {
            get
            {
                return this.isEditable;
            }

            set
            {
                this.isEditable = value;
                this.RaisePropertyChanged(nameof(this.IsEditable));
            }
        }

        /// <summary>
        /// PastTime and IsEditable are left out because they are stored here, not in the source, so
        /// they cannot change behind this object.
        /// </summary>
        public void Update()
        {
            this.RaisePropertyChanged(nameof(this.NumberTrigger));
            this.RaisePropertyChanged(nameof(this.Interval_sec));
            this.RaisePropertyChanged(nameof(this.Interval));
        }
    }
}
