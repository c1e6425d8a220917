/*
 * Holds the bindable state of one numbered, coloured entry: an enable flag, an auto flag and two
 * pairs of decimal bounds, MinValue/MaxValue and Min/Max. Every setter stores the value and raises
 * PropertyChanged under the property's name, even when the value is unchanged, so bound views
 * refresh on each assignment.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public class ContrastItemViewModel : ViewModelBase
    {

        /// <summary>
        /// Assigning through the properties rather than the fields raises notifications during
        /// construction, but no handler can be attached yet, so only the stored values matter here.
        /// </summary>
        public ContrastItemViewModel(int number, Color color)
        {

            this.Number = number;
            this.Color = color;

        }

        int number;
        public int Number
        {

            get { return this.number; }
            set
            {
                this.number = value;
                this.RaisePropertyChanged("Number");

            }
        }
        bool isEnable;
        public bool IsEnable
        {

            get { return this.isEnable; }
            set
            {
                this.isEnable = value;
                this.RaisePropertyChanged("IsEnable");

            }
        }

        /// <summary>
        /// Starts true, unlike IsEnable, which starts false; the four decimal bounds start at zero.
        /// </summary>
        bool isAuto = true;
        public bool IsAuto
        {

            get { return this.isAuto; }
            set
            {
                this.isAuto = value;
                this.RaisePropertyChanged("IsAuto");

            }
        }




        Color color;
        public Color Color
        {

            get { return this.color; }
            set
            {
                this.color = value;
                this.RaisePropertyChanged("Color");

            }
        }

        /// <summary>
        /// No setter relates the bounds to each other, so MinValue may exceed MaxValue and Min may
        /// exceed Max unless callers keep them ordered.
        /// </summary>
        decimal minValue;
        public decimal MinValue
        {

            get { return this.minValue; }
            set
            {
                this.minValue = value;
                this.RaisePropertyChanged("MinValue");

            }
        }

        decimal maxValue;
        public decimal MaxValue
        {

            get { return this.maxValue; }
            set
            {
                this.maxValue = value;
                this.RaisePropertyChanged("MaxValue");

            }
        }

        decimal min;
        public decimal Min
        {

            get { return this.min; }
            set
            {
                this.min = value;
                this.RaisePropertyChanged("Min");

            }
        }

        decimal max;
        public decimal Max
        {

            get { return this.max; }
            set
            {
                this.max = value;
                this.RaisePropertyChanged("Max");

            }
        }
    }
}
