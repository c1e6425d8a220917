using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Welbetor.LS.ICM.Util.Service
{
    /// <summary>
    /// Hosts TService under the contract TContract. With no endpoint addresses the service listens
    /// at the base address itself; otherwise one endpoint per address, relative to the base
    /// address (the client connects to BaseAddress + "/" + endpoint).
    /// </summary>
    public class ServiceHostManager<TService, TContract> : IServiceHostManager where TService : TContract
    {
        private ServiceHost host;

        public string BaseAddress { get; set; }

        public List<string> EndPointAddressList { get; set; } = new List<string>();

        public BindingCreator.BindingMode BindingMode { get; set; }

        public Action<Exception> ErrorAct { get; set; }

        public void Run()
        {
            try
            {
                // Every Run builds a new host, so Dispose the previous one first.
                this.host = new ServiceHost(typeof(TService), new Uri(this.BaseAddress));
                // A single binding instance is shared by all endpoints.
                var binding = BindingCreator.Create(this.BindingMode);
                // A null list is treated like an empty one: a single endpoint at the base address.
                if (this.EndPointAddressList == null || this.EndPointAddressList.Count == 0)
                {
                    this.host.AddServiceEndpoint(typeof(TContract), binding, string.Empty);
                }
                else
                {
                    foreach (var endPoint in this.EndPointAddressList)
                    {
                        this.host.AddServiceEndpoint(typeof(TContract), binding, endPoint);
                    }
                }
                this.host.Open();
            }
            catch (Exception ex)
            {
                // Failures do not propagate. A host that failed to open stays assigned, and
                // Dispose aborts it.
                this.ErrorAct?.Invoke(ex);
            }
        }

        public void Dispose()
        {
            if (this.host == null)
            {
                return;
            }
            try
            {
                // Close is only valid from Opened. A Created or Faulted host is aborted instead,
                // because Close would throw.
                if (this.host.State == CommunicationState.Opened)
                {
                    this.host.Close();
                }
                else
                {
                    this.host.Abort();
                }
            }
            catch (Exception)
            {
                // Close can throw on timeout or a communication error. Abort still releases the
                // host.
                this.host.Abort();
            }
            this.host = null;
        }
    }
}
