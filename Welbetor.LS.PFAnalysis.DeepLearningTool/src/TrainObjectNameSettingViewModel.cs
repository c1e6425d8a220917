using System;
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public class TrainObjectNameSettingViewModel : ViewModelBase, ICloneable
    {
        private Color color;
        private string caption;
        private byte index;
        
        public TrainObjectNameSettingViewModel()
        {
        }

        public Color Color { get { return color; } set { color = value; RaisePropertyChanged("Color"); } }
        public string Caption { get { return caption; } set { caption = value; RaisePropertyChanged("Caption"); } }
        /// <summary>
        /// No change notification is raised, unlike Color and Caption. Index is the label value
        /// stored in annotations.
        /// </summary>
        public byte Index { get { return index; } set { index = value; } }

        /// <summary>
        /// This is a shallow copy. It keeps the same values, and the copy's own handler list is
        /// inherited from the base.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
