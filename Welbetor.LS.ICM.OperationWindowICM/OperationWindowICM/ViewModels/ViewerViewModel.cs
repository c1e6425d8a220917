using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Model.Models;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// The image viewer; its region adjustment lists the regions drawn over the image.
    /// </summary>
    public class ViewerViewModel : ViewModelBase
    {
        private object liveImage;

        public RegionAdjustViewModel RegionAdjustViewModel { get; } = new RegionAdjustViewModel();

        /// <summary>The latest image the acquisition handed on (a frozen bitmap, shown by the view).</summary>
        public object LiveImage
        {
            get { return this.liveImage; }
            private set { this.liveImage = value; this.RaisePropertyChanged(nameof(LiveImage)); }
        }

        /// <summary>
        /// The preview data's live images (MeasurementPrevirewData.LiveImageUpdated) arrive here, on
        /// the deliverer's worker thread, and are shown in grey scale with the contrast of their channel.
        /// </summary>
        public void OnLiveImageUpdated(object sender, ImageUpdateEventArg e)
        {
            var bitmap = e.Image.ToGrayScaledBitmap();
            bitmap.Freeze();
            this.LiveImage = bitmap;
        }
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
