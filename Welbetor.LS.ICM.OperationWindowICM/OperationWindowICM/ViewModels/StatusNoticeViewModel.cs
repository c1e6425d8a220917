using GalaSoft.MvvmLight;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Model.ViewModels.R104;
using Welbetor.LS.ICM.OperationWindowICM.Commands;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// The status bar: measurement state, time-lapse condition and post-process progress.
    /// </summary>
    public class StatusNoticeViewModel : ViewModelBase
    {
        public MainCommands MainCommands { get; set; }

        public MeasurementContextViewModel MeasurementContextViewModel { get; set; }

        /// <summary>
        /// MainViewModel.TimelapsConditionViewModel.
        /// </summary>
        public TimelapseConditionViewModel TimelapseConditionViewModel { get; set; }

        public ProgressControlViewModel ProgressControlViewModel { get; } = new ProgressControlViewModel();

        /// <summary>
        /// The target search measurement whose runs the status bar follows.
        /// </summary>
        public TargetSearchProvider TargetSearchProvider { get; private set; }

        public void Initialize(TargetSearchProvider targetSearchProvider)
        {
            this.TargetSearchProvider = targetSearchProvider;
        }
    }
}
