using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Provider
{
    /// <summary>
    /// Single instance mode makes WCF dispatch every call to the very object passed to ServiceHost
    /// in CreateServiceHost, so the delegates assigned on that object are the ones the pipe calls
    /// reach.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ArgumentCommunicationService : ICommandLineArgumentService, IDisposable
    {
        #region Fields

        /// <summary>
        /// The service host for WCF
        /// </summary>
        private ServiceHost svc;

        /// <summary>
        /// Action delegate that process path from arguments.
        /// </summary>
        private Func<string[], bool> openMeasurementData = (path) => { return true; };

        /// <summary>
        /// Action delegate that process to check analysis status.
        /// </summary>
        private Func<SendArgsResult> checkStatus = () => { return new SendArgsResult(); };

        #endregion

        #region Properties

        /// <summary>
        /// Action delegate that process path from arguments.
        /// </summary>
        public Func<string[], bool> OpenMeasurementData
        {
            // Defaults to a delegate that accepts anything, so SendArgs never calls a null
            // delegate even before the application assigns one.
            get { return this.openMeasurementData; }
            set { this.openMeasurementData = value; }
        }

        /// <summary>
        /// Action delegate that process to check analysis status.
        /// </summary>
        public Func<SendArgsResult> CheckStatus
        {
            // Defaults to returning a fresh SendArgsResult, so a status check still answers before
            // the application supplies its own check.
            get { return this.checkStatus; }
            set { this.checkStatus = value; }
        }

        #endregion

        #region Methods


        /// <summary>
        /// Create an instance and setting the parameters for WCF service.
        /// </summary>
        /// <returns>An instance of the class.</returns>
        public static ArgumentCommunicationService CreateServiceHost()
        {
            // Setting URL and Pipe configuration.
            Uri openMeasurementServiceaAddress = new Uri(ArgumentCommunicationService.openMeasurementServiceaAddress);
            // The binding must match the client binding in SendCommandLineArgument, or the client
            // cannot connect.
            NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);

            // Create instance and setting parameters
            ArgumentCommunicationService ret = new ArgumentCommunicationService();
            // Hosting an existing instance instead of a type requires the Single instance mode set
            // on the class.
            ret.svc = new ServiceHost(ret);
            // The address ends in the session id, so an instance only receives arguments from
            // processes in the same Windows session.
            ret.svc.AddServiceEndpoint(typeof(ICommandLineArgumentService), binding, openMeasurementServiceaAddress);

            // Return an instance.
            return ret;
        }

        /// <summary>
        /// Sends the arguments model PipeHost.
        /// </summary>
        /// <returns> The result of the request.</returns>
        /// <param name="args">Arguments.</param>
        /// <param name="pipeClientFaultedCallBack">
        ///  The callback for monitoring connection errors.
        /// </param>
        public static SendArgsResult SendCommandLineArgument(string[] args, Action<object, EventArgs> pipeClientFaultedCallBack)
        {
            // Connect to Server(svc).
            NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            // Built from the same static address as the host, so a second launch in the same
            // session reaches the instance already running.
            Uri openMeasurementServiceaAddress = new Uri(ArgumentCommunicationService.openMeasurementServiceaAddress);
            // A new factory and channel are made for each send; nothing here is kept between
            // calls.
            ChannelFactory<ICommandLineArgumentService> factory = new ChannelFactory<ICommandLineArgumentService>(binding, new EndpointAddress(openMeasurementServiceaAddress));
            ICommandLineArgumentService channel = factory.CreateChannel();

            // Pipe error event, attaching Handler
            ((IChannel)channel).Faulted += new EventHandler(pipeClientFaultedCallBack.Invoke);

            // Send arguments data.
            SendArgsResult res;
            // Any failure during the call is swallowed and turned into a default result with
            // Result set to true, so the caller sees a result instead of an exception.
            try
            {
                // Invoke WCF
                res = channel.SendArgs(args);
            }
            catch
            {
                // Error process.
                res = new SendArgsResult();
                // The fault handler is attached only for the duration of the call. A fault during
                // the call raises the callback before the handler is removed.
                res.Result = true;
            }

            // Pipe error event, remove Handler
            ((IChannel)channel).Faulted -= new EventHandler(pipeClientFaultedCallBack.Invoke);

            // Processing for not faulted instance.
            if (((IChannel)channel).State != CommunicationState.Faulted)
            {
                ((IChannel)channel).Close();
            }

            // Result
            return res;
        }
        #endregion

        /// <summary>
        /// Starting service.
        /// </summary>
        public void OpenServer()
        {
            // A faulted host cannot be reopened, so nothing is done for it. A host that is already
            // opened is also left alone, which makes repeated calls harmless.
            if (this.svc != null && this.svc.State != CommunicationState.Faulted)
            {
                // Only the Created and Closed states are opened here; hosts that are opening or
                // closing are skipped.
                if (this.svc.State == CommunicationState.Created || this.svc.State == CommunicationState.Closed)
                {
                    this.svc.Open();
                }
            }
        }

        /// <summary>
        /// Closing service.
        /// </summary>
        public void CloseServer()
        {
            // Only an opened, non-faulted host is closed; in any other state this call does
            // nothing.
            if (this.svc != null && this.svc.State != CommunicationState.Faulted)
            {
                if (this.svc.State == CommunicationState.Opened)
                {
                    // Closing lets the host finish its current work before it shuts down.
                    this.svc.Close();
                }
            }
        }

        #region WCF_Service

        /// <summary>
        /// Computed once when the type loads; both the host and the client build their Uri from it,
        /// so both always use the same session suffix.
        /// </summary>
        private static string openMeasurementServiceaAddress = "net.pipe://local/CellPathfinder/80460458-55C2-431B-A31D-089C1CD2CFD7/" + Process.GetCurrentProcess().SessionId;

        /// <summary>
        /// Service operation called by a second process through the pipe.
        /// </summary>
        public SendArgsResult SendArgs(string[] args)
        {
            // BeginInvoke runs the open request without waiting, so the client gets its answer
            // before the measurement data is opened and never learns whether the open delegate
            // returned false.
            OpenMeasurementData.BeginInvoke(args, null, null);
            // The status returned is whatever checkStatus reports at this moment, possibly before
            // the open request has started running.
            return this.checkStatus();
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Disposing the service host for WCF
        /// </summary>
        public void Dispose()
        {
            // Only the host is closed. A faulted host is not closed or aborted here.
            this.CloseServer();
        }

        #endregion
    }
}
