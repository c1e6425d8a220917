using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// The image viewer; its region adjustment lists the regions drawn over the image.
    /// </summary>
    public class ViewerViewModel : ViewModelBase
    {
        public RegionAdjustViewModel RegionAdjustViewModel { get; } = new RegionAdjustViewModel();
    }

    public class RegionAdjustViewModel : ViewModelBase
    {
        public ObservableCollection<RegionItemViewModel> RegionItems { get; } = new ObservableCollection<RegionItemViewModel>();
    }

    /// <summary>
    /// One region of the viewer; IsEye shows or hides it (the maintenance menu shows them all).
    /// </summary>
    public class RegionItemViewModel : ViewModelBase
    {
        private bool isEye;

        public bool IsEye
        {
            get { return this.isEye; }
            set { this.isEye = value; this.RaisePropertyChanged(nameof(IsEye)); }
        }
    }
}
