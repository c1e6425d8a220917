/*
 * Builds two selection lists for a window that picks a pair of object-name settings. Each setting
 * passed to the constructor goes through Clone once, that one result is added to both lists, and
 * each list's first item starts selected. Changing a selected item raises a change notification
 * for binding; replacing a whole list raises none.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.DeepLearningTool
{
    public class ChangeOneColorWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigning these public fields directly bypasses the property setters below and so raises
        /// no change notification.
        /// </summary>
        public TrainObjectNameSettingViewModel selectedObjectNameSettingViewModel1, selectedObjectNameSettingViewModel2;


        List<TrainObjectNameSettingViewModel> objectNameSettingViewModels1 = new List<TrainObjectNameSettingViewModel>();
        public List<TrainObjectNameSettingViewModel> ObjectNameSettingViewModels1 { get => objectNameSettingViewModels1; set => objectNameSettingViewModels1 = value; }
        public TrainObjectNameSettingViewModel SelectedObjectNameSettingViewModel1 { get => selectedObjectNameSettingViewModel1; set { selectedObjectNameSettingViewModel1 = value; this.RaisePropertyChanged("SelectedObjectNameSettingViewModel1"); } }

        List<TrainObjectNameSettingViewModel> objectNameSettingViewModels2 = new List<TrainObjectNameSettingViewModel>();
        public List<TrainObjectNameSettingViewModel> ObjectNameSettingViewModels2 { get => objectNameSettingViewModels2; set => objectNameSettingViewModels2 = value; }
        public TrainObjectNameSettingViewModel SelectedObjectNameSettingViewModel2 { get => selectedObjectNameSettingViewModel2; set { selectedObjectNameSettingViewModel2 = value; this.RaisePropertyChanged("SelectedObjectNameSettingViewModel2"); } }

        /// <summary>
        /// The argument must hold at least one item, because First throws on an empty list.
        /// </summary>
        public ChangeOneColorWindowViewModel(List<TrainObjectNameSettingViewModel> ObjectNameSettingViewModels)
        {
            foreach (var obj in ObjectNameSettingViewModels)
            {
                var newObj = obj.Clone() as TrainObjectNameSettingViewModel;
                // The same object goes into both lists, so a change made through an item of one
                // list shows in the other.
                this.ObjectNameSettingViewModels1.Add(newObj);
                this.ObjectNameSettingViewModels2.Add(newObj);
            }
            this.SelectedObjectNameSettingViewModel1 = this.ObjectNameSettingViewModels1.First();
            this.SelectedObjectNameSettingViewModel2 = this.ObjectNameSettingViewModels2.First();
        }

    }
}
