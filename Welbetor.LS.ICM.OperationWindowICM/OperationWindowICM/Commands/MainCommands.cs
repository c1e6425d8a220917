using System;
using GalaSoft.MvvmLight.CommandWpf;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;

namespace Welbetor.LS.ICM.OperationWindowICM.Commands
{
    /// <summary>
    /// The main window's commands.
    /// </summary>
    public class MainCommands
    {
        public MainCommands()
        {
            this.ResetMeasurementStatusCommand = new RelayCommand<object>(this.ResetMeasurementStatus);
            this.ShowLicenseAgreementCommand = new RelayCommand(() => this.ShowLicenseAgreementAct?.Invoke());
        }

        public ImageAcquisition ImageAcquisition { get; set; }

        /// <summary>
        /// Ends the measurement's recording state: the measurement status returns to Idle and the
        /// protocol status tells of the reset (the stage position is read again before the next move).
        /// </summary>
        public RelayCommand<object> ResetMeasurementStatusCommand { get; }

        /// <summary>
        /// Shows the licence agreement (view only); set by LoaderICM.
        /// </summary>
        public Action ShowLicenseAgreementAct { get; set; }

        public RelayCommand ShowLicenseAgreementCommand { get; }

        private void ResetMeasurementStatus(object parameter)
        {
            var context = AppModel.CurrentInstance?.MeasurementContextViewModel;
            if (context != null)
            {
                context.MeasurementStatus.Status = EMeasurementStatus.Idle;
                context.ProtocolStatus.Status = EProtocolStatus.ResetMeasurementStatus;
            }
        }
    }
}
