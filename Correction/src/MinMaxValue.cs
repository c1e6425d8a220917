/*
 * Holds an integer min/max pair and raises PropertyChanged for each bound and for the derived
 * Range.
 */
using System;
using System.ComponentModel;

namespace Correction
{
    public class MinMaxValue : INotifyPropertyChanged
    {
        private int minValue;
        /// <summary>
        /// Starting with an empty delegate means the event always has at least one handler.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public int MinValue
        {
            get
            {
                return this.minValue;
            }
            set
            {
                this.minValue = value;
                // Range has no setter and is computed from both bounds, so each bound's setter
                // also announces it.
                this.OnPropertyChanged("MinValue");
                this.OnPropertyChanged("Range");
            }
        }

        private int maxValue;
        public int MaxValue
        {
            get
            {
                return this.maxValue;
            }
            set
            {
                this.maxValue = value;
                this.OnPropertyChanged("MaxValue");
                this.OnPropertyChanged("Range");
            }
        }

        /// <summary>
        /// Inclusive count of integers between the bounds: Min 10 and Max 20 give 11, and equal
        /// bounds give 1.
        /// </summary>
        public int Range
        {
            get
            {
                return this.maxValue - this.minValue + 1;
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
