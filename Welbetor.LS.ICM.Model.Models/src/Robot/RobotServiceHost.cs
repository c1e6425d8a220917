/*
 * Hosts the internal command service over WCF and links it to an external controller process. The
 * constructor builds a ServiceHost with one endpoint at the pipe address, and Open starts it.
 * CreateFep either launches the controller with that address or attaches to a running one by id.
 * SetDelig passes the endpoint, the device URI and a device service to SilaDeviceProvider. Close
 * stops the process, then the provider and then the host.
 */
using System;
using System.ServiceModel;
using System.IO;
using System.Linq;
using System.Diagnostics;
using Welbetor.LS.ICM.Util;
using System.ServiceModel.Description;
using Welbetor.LS.ICM.Util.IPC;
using Welbetor.LS.ICM.Util.Service;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class RobotServiceHost : IDisposable
    {
        private const string EXTERNAL_CONTROLLER_FILENAME = "ExternalController.exe";
        private ServiceHost host;
        private Process serviceProcess = null;
        private ProcessPriorityClass processPriority;
        public Uri ServiceURI { get; private set; }
        public string PipeAddress { get; private set; }

        public RobotServiceHost(string internalAddr)
        {
            this.CreateHost(internalAddr);
        }

        public void CreateHost(string internalAddr)
        {
            // With no address given, a new GUID is appended to the local pipe base, so each host
            // gets a distinct address.
            this.PipeAddress = string.IsNullOrEmpty(internalAddr) ? "net.pipe://localhost/" + Guid.NewGuid().ToString() : internalAddr;
            this.host = new ServiceHost(typeof(SilaInternalDeviceService));
            // The binding follows the address, as the external controller's link to this host
            // picks it (net.pipe here; net.tcp where no named pipes are served).
            this.host.AddServiceEndpoint(
                typeof(IInternalCommandService),
                BindingCreator.Create(this.PipeAddress.StartsWith("net.pipe:") ? BindingCreator.BindingMode.NetNamedPipe : BindingCreator.BindingMode.Tcp),
                this.PipeAddress);
        }

        public void Open()
        {
            this.host.Open();
        }

        public void CreateFep(Uri uri, int? id, string serial, string str)
        {
            this.ServiceURI = uri;
            // Each value is quoted so that one containing spaces stays a single argument; the
            // controller gets the pipe address, device URI, main assembly path, serial and str in
            // that order.
            string args = "\"" + this.PipeAddress + "\" \"" + uri + "\" \"" + VersionInfoCollecter.MainAssembly.Location + "\" \"" + serial + "\" \"" + str + "\"";
            var folder = FolderUtil.GetAppStartupFolder();
            var path = Path.Combine(folder, EXTERNAL_CONTROLLER_FILENAME);
            if (id == null)
            {
                var IPC = new ProcessLauncher();

                Exception exeption = null;
                // Failures come through this callback; the exception is kept and rethrown after
                // TryLaunch, so the caller sees it.
                IPC.ErrorAct = (ex) => { exeption = ex; };

                if (IPC.TryLaunch(path, args, ProcessPriorityClass.Normal))
                {
                    this.serviceProcess = IPC.Process;
                    // The priority class recorded here is compared again before any kill.
                    this.processPriority = this.serviceProcess.PriorityClass;
                }

                if (exeption != null)
                {
                    throw exeption; // error action called at parent process
                }
            }
            else
            {
                // The attached process is held from here on and is disposed, and possibly killed,
                // by Close.
                this.serviceProcess = Process.GetProcessById((int)id);
                this.processPriority = this.serviceProcess.PriorityClass;
            }

        }

        public void Close()
        {
            this.ExitExternalProcess();
            SilaDeviceProvider.Close();
            this.host.Close();
        }

        public void SetDelig(IExternalDeviceControlable service)
        {
            // Single() relies on CreateHost having added exactly one endpoint; ServiceURI is null
            // until CreateFep sets it.
            SilaDeviceProvider.PowerON(this.host.Description.Endpoints.Single().ListenUri, this.ServiceURI, service);
        }

        public void Dispose()
        {
            if (this.host != null)
            {
                ((IDisposable)this.host).Dispose();
            }
        }

        private void ExitExternalProcess()
        {
            if (this.serviceProcess != null)
            {
                using (this.serviceProcess)
                {
                    try
                    {
                        using (var curProcess = Process.GetProcessById(this.serviceProcess.Id))
                        {
                            // Kill runs only when a fresh lookup by the same id reports the
                            // recorded priority class; otherwise the process keeps running and
                            // only the handle is disposed.
                            if (this.processPriority == curProcess.PriorityClass)
                            {
                                this.serviceProcess.Kill();
                            }
                        }
                    }
                    catch (ArgumentException)
                    {
                        // The process has already exited on its own.
                    }
                    catch (InvalidOperationException)
                    {
                        // The process exited during the lookup or before the kill.
                    }
                }
            }
        }
    }
}
