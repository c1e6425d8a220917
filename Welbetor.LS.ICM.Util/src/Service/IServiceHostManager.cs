using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Util.Service
{
    /// <summary>
    /// A WCF service host that serves one contract at a base address and its endpoint addresses.
    /// </summary>
    public interface IServiceHostManager : IDisposable
    {
        string BaseAddress { get; set; }

        List<string> EndPointAddressList { get; set; }

        BindingCreator.BindingMode BindingMode { get; set; }

        void Run();
    }
}
