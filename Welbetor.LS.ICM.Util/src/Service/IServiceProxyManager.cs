using System;

namespace Welbetor.LS.ICM.Util.Service
{
    /// <summary>
    /// A WCF client proxy to one service address.
    /// </summary>
    public interface IServiceProxyManager<out T> : IDisposable where T : class
    {
        string Address { get; set; }

        BindingCreator.BindingMode BindingMode { get; set; }

        Action<Exception> ErrorAct { get; set; }

        Action KeepAliveAct { get; set; }

        T ServiceProxy { get; }

        void Connect();

        void AbortServiceProxy();
    }
}
