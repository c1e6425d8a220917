using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Models.ModelData.Data;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// Post-process progress shown in the status bar; the post-process provider reports through ChangeProgress.
    /// </summary>
    public class ProgressControlViewModel : ViewModelBase
    {
        private ProgressValue progress;

        public ProgressValue Progress
        {
            get { return this.progress; }
            private set { this.progress = value; this.RaisePropertyChanged(nameof(Progress)); }
        }

        public void ChangeProgress(ProgressValue value)
        {
            this.Progress = value;
        }
    }
}
