/*
 * Holds one light source's name, laser flag, index, intensity and checked state for binding;
 * Index, Intensity and IsChecked raise PropertyChanged on every set, even an unchanged value,
 * while IsLaser and Name never notify.
 */
namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    using GalaSoft.MvvmLight;

    public class LightSourceData : ViewModelBase
    {
        public bool IsLaser { get; set; }
        public string Name { get; set; }

        private int index;

        public int Index
        {
            get { return index; }

            set 
            {
               index = value;
               this.RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// Starts at 50 until set; the setter stores any int without a range check.
        /// </summary>
        private int intensity = 50;

        public int Intensity
        {
            get { return intensity; }

            set 
            {
                intensity = value;
                this.RaisePropertyChanged("Intensity");
            }
        }

        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }

            set 
            {
                isChecked = value;
                this.RaisePropertyChanged("IsChecked");
            }
        }
    }
}
