using System;
using Welbetor.LS.ICM.Model.Models.Robot;

namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// External (robot) control: the internal robot service that the external controller forwards
    /// the scheduler's commands to.
    /// </summary>
    public partial class MainViewModel
    {
        public RobotServiceHost RobotServiceHost { get; private set; }

        /// <summary>
        /// Started by /EXTCTRL (the external controller restarted the program: its process id and
        /// the address of its link) or by the system setting's enabled external control with a
        /// service URI: the internal service is hosted (at the address given, else a new pipe) and
        /// the external controller joined (the running one, else ExternalController.exe beside the
        /// program is started).
        /// </summary>
        public void StartExternalControl()
        {
            var setting = this.AppModel.SettingProvider.System.ExternalControlSetting;
            if (!setting.ProcessID.HasValue && !(setting.IsEnabled && !string.IsNullOrEmpty(setting.ServiceURI)))
            {
                return;
            }
            var host = new RobotServiceHost(setting.PipeAddress);
            host.Open();
            this.RobotServiceHost = host;
            // /EXTCTRL may come with the setting's empty service URI: the controller runs already,
            // and the device manager takes no URI.
            var serviceUri = string.IsNullOrEmpty(setting.ServiceURI) ? null : new Uri(setting.ServiceURI);
            host.CreateFep(serviceUri, setting.ProcessID, setting.CrlSerialNumberOfEventReceiver, string.Empty);
            // No part holds the instrument's own slave device, so the service's commands are
            // answered by the simulator.
            host.SetDelig(new Simulator());
        }
    }
}
