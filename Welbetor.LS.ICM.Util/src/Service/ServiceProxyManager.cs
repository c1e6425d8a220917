using System;
using System.ServiceModel;
using System.Threading;

namespace Welbetor.LS.ICM.Util.Service
{
    /// <summary>
    /// Opens a channel of the contract T to Address. While connected, KeepAliveAct (read at each
    /// tick, so it may be set after Connect) runs every KeepAliveInterval so that an idle session
    /// is not dropped; its errors go to ErrorAct.
    /// </summary>
    public class ServiceProxyManager<T> : IServiceProxyManager<T> where T : class
    {
        /// <summary>
        /// A tick fires once a minute. The first tick comes one interval after Connect, not
        /// immediately.
        /// </summary>
        private static readonly TimeSpan KeepAliveInterval = TimeSpan.FromSeconds(60);

        private ChannelFactory<T> factory;
        private Timer keepAliveTimer;

        public string Address { get; set; }

        public BindingCreator.BindingMode BindingMode { get; set; }

        public Action<Exception> ErrorAct { get; set; }

        public Action KeepAliveAct { get; set; }

        public T ServiceProxy { get; private set; }

        public void Connect()
        {
            try
            {
                this.factory = new ChannelFactory<T>(BindingCreator.Create(this.BindingMode), new EndpointAddress(this.Address));
                // The channel is opened here so that connection failures reach ErrorAct now, not
                // at the first call.
                this.ServiceProxy = this.factory.CreateChannel();
                ((ICommunicationObject)this.ServiceProxy).Open();
                // The timer is started only after Open succeeds. A failed Connect can leave
                // ServiceProxy set with no keep-alive running.
                this.keepAliveTimer = new Timer(_ => this.KeepAlive(), null, KeepAliveInterval, KeepAliveInterval);
            }
            catch (Exception ex)
            {
                this.ErrorAct?.Invoke(ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. An exception escaping a timer callback ends the process,
        /// so KeepAliveAct's errors are routed to ErrorAct, which must not throw itself.
        /// </summary>
        private void KeepAlive()
        {
            try
            {
                this.KeepAliveAct?.Invoke();
            }
            catch (Exception ex)
            {
                this.ErrorAct?.Invoke(ex);
            }
        }

        /// <summary>
        /// Only the channel is aborted. The timer keeps ticking and ServiceProxy is kept, so
        /// Dispose is still needed.
        /// </summary>
        public void AbortServiceProxy()
        {
            if (this.ServiceProxy is ICommunicationObject channel)
            {
                channel.Abort();
            }
        }

        public void Dispose()
        {
            // Stops further ticks. A tick already running may still finish.
            this.keepAliveTimer?.Dispose();
            this.keepAliveTimer = null;
            if (this.ServiceProxy is ICommunicationObject channel)
            {
                try
                {
                    // A faulted channel throws on Close, so only an Opened channel is closed and
                    // any other is aborted.
                    if (channel.State == CommunicationState.Opened)
                    {
                        channel.Close();
                    }
                    else
                    {
                        channel.Abort();
                    }
                }
                catch (Exception)
                {
                    channel.Abort();
                }
            }
            this.ServiceProxy = null;
            if (this.factory != null)
            {
                try
                {
                    // The factory is closed after its channel.
                    this.factory.Close();
                }
                catch (Exception)
                {
                    this.factory.Abort();
                }
                this.factory = null;
            }
        }
    }
}
