using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Welbetor.LS.ICM.Util.Service
{
    /// <summary>
    /// Makes the WCF binding that host and proxy use; both sides of one link must name the same
    /// mode.
    /// </summary>
    public static class BindingCreator
    {
        public enum BindingMode
        {
            NetNamedPipe,
            Tcp,
            BasicHttp,
            WSHttp,
        }

        public static Binding Create(BindingMode mode)
        {
            switch (mode)
            {
                case BindingMode.NetNamedPipe:
                    return new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                case BindingMode.Tcp:
                    return new NetTcpBinding(SecurityMode.None);
                case BindingMode.BasicHttp:
                    return new BasicHttpBinding();
                case BindingMode.WSHttp:
                    return new WSHttpBinding();
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode));
            }
        }
    }
}
