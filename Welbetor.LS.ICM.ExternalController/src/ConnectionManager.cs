/*
 * Owns the communication endpoints of this process: a named-pipe host that receives controller
 * events, a proxy that sends commands to the controller, a host that accepts external device
 * commands, and a proxy that forwards events outward. Each Run or Connect method first tears down
 * the earlier instance of the same endpoint and then builds a new one, so a repeated call replaces
 * the endpoint instead of adding another. GetBindingMode picks the binding from the address
 * scheme. ConnectionManagerHolder exposes the live manager statically, so service classes such as
 * EventReceiverService2 can reach the outbound event proxy and the version flag.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.IRobotService;
using Welbetor.LS.ICM.Model.Models.Robot;
using Welbetor.LS.ICM.Util.Service;
using System.Diagnostics;
using Welbetor.LS.ICM.Util.IPC;

namespace Welbetor.LS.ICM.ExternalController
{
    /// <summary>
    /// Static slot for the active manager. Program sets it at startup and sets it back to null
    /// after its run loop. EventReceiverService2 dereferences it on every event, so an event that
    /// arrives while it is null throws.
    /// </summary>
    class ConnectionManagerHolder
    {
        public static ConnectionManager Instance { get; set; }
    }

    class ConnectionManager : IDisposable
    {
        private const string V2 = "V2";

        public ConnectionManager() { }

        public ServiceHostManager<EventReceiverService2, IRobotService.IEventService> InternalEventReceiverHost { get; private set; }
        public ServiceProxyManager<IInternalCommandService> InternalDeviceControl { get; private set; }
        public ServiceHostManager<SilaDeviceService, ICommandService> ExternalDeviceControlHost { get; private set; }
        public IServiceProxyManager<IEventServiceBase> ExternalEventReceiver { get; private set; }
        /// <summary>
        /// Program resets this to false at the start of every wait cycle. Its run loop continues
        /// only if the flag is true again when the wait ends, and then it waits on ResumedProcess
        /// instead of the parent.
        /// </summary>
        public bool IsResumeMode { get; set; }
        public string ResumeFilePath { get; set; }
        public Process ResumedProcess { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// The match against "V2" is exact and case-sensitive, so any other value, including "v2"
        /// or null, selects the V1 event contract.
        /// </summary>
        public bool IsV2Version
        {
            get { return Version == V2; }
        }

        /// <summary>
        /// Controllerから受信用サーバを起動する。
        /// </summary>
        /// <param name="errorAct">クライアント通信用のエラー発生時の動作</param>
        public void RunInternalEventReceiverHost(Action<Exception> errorAct)
        {
            // Without this step the previous host would be overwritten in the property without
            // ever being disposed.
            this.DisposeInternalEventReceiverHost();

            // A fresh GUID in the pipe address gives every call a distinct address, so the host
            // being replaced and the new one never share a pipe name.
            this.InternalEventReceiverHost = new ServiceHostManager<EventReceiverService2, IRobotService.IEventService>()
            {
                BaseAddress = "net.pipe://localhost/" + Guid.NewGuid().ToString(),
                EndPointAddressList = new List<string>(),
                BindingMode = BindingCreator.BindingMode.NetNamedPipe,
                ErrorAct = errorAct
            };
            this.InternalEventReceiverHost.Run();
        }

        /// <summary>
        /// Controllerへのクライアント通信用のProxyを作成する。
        /// </summary>
        /// <param name="address">接続先URL</param>
        /// <param name="errorAct">クライアント通信用のエラー発生時の動作</param>
        public void ConnectToInternalDeviceControl(string address, Action<Exception> errorAct)
        {
            // The existing proxy is aborted and then disposed before a new one takes its place.
            // This is the same abort-before-dispose order that Program uses for the whole manager.
            this.AbortInternalDeviceControl();
            this.DisposeInternalDeviceControl();

            this.InternalDeviceControl = new ServiceProxyManager<IInternalCommandService>()
            {
                Address = address,
                BindingMode = this.GetBindingMode(address),
                ErrorAct = errorAct,
            };
            this.InternalDeviceControl.Connect();
            // This is set after Connect. The lambda reads the InternalDeviceControl property each
            // time it runs instead of capturing the current instance, so KeepAlive goes to
            // whichever proxy is stored at that moment.
            this.InternalDeviceControl.KeepAliveAct = () => { this.InternalDeviceControl.ServiceProxy.KeepAlive(); };
        }
        
        /// <summary>
        /// クライアントからの通信用サーバを起動する。
        /// </summary>
        /// <param name="errorAct">クライアント通信用のエラー発生時の動作</param>
        public void RunExternalDeviceControlHost(string address, Action<Exception> errorAct)
        {
            this.DisposeExternalDeviceControlHost();

            this.ExternalDeviceControlHost = new ServiceHostManager<SilaDeviceService, ICommandService>()
            {
                BaseAddress = address, EndPointAddressList = new List<string>(),
                BindingMode = this.GetBindingMode(address), ErrorAct = errorAct
            };
            this.ExternalDeviceControlHost.Run();
        }
        /// <summary>
        /// クライアントへのクライアント通信用のProxyを作成する。
        /// </summary>
        /// <param name="address">接続先URL</param>
        /// <param name="errorAct">クライアント通信用のエラー発生時の動作</param>
        public void ConnectToExternalEventReceiver(string address, Action<Exception> errorAct)
        {
            this.AbortExternalEventReceiver();
            this.DisposeExternalEventReceiver();

            // Version must be set before this call, because it decides which contract the proxy
            // speaks. EventReceiverService2 later casts the proxy using the same flag, so changing
            // Version after connecting would make that cast return null.
            if(this.IsV2Version)
            {
                this.ExternalEventReceiver = new ServiceProxyManager<IEventServiceV2>();
            }
            else
            {
                this.ExternalEventReceiver = new ServiceProxyManager<IEventServiceV1>();
            }
            this.ExternalEventReceiver.Address = address;
            this.ExternalEventReceiver.BindingMode = this.GetBindingMode(address);
            this.ExternalEventReceiver.ErrorAct = errorAct;
            this.ExternalEventReceiver.Connect();
        }

        /// <summary>
        /// http maps to BasicHttp, https to WSHttp and net.pipe to NetNamedPipe. Anything else,
        /// including net.tcp or an unparseable string, falls back to Tcp.
        /// </summary>
        private BindingCreator.BindingMode GetBindingMode(string addr) 
        {
            var mode = BindingCreator.BindingMode.Tcp;

            Uri uri = null;
            if (Uri.TryCreate(addr, UriKind.Absolute, out uri))
            {
                if (uri.Scheme == "http")
                {
                    mode = BindingCreator.BindingMode.BasicHttp;
                }
                else if (uri.Scheme == "https")
                {
                    mode = BindingCreator.BindingMode.WSHttp;
                }
                else if (uri.Scheme == "net.pipe")
                {
                    mode = BindingCreator.BindingMode.NetNamedPipe;
                }
            }

            return mode;
        }

        public void Dispose()
        {
            // Disposes the two proxies and the internal event host. Each helper leaves its
            // property null, so a repeated Dispose call does nothing more.
            this.DisposeInternalDeviceControl();
            this.DisposeExternalEventReceiver();
            this.DisposeInternalEventReceiverHost();
        }

        /// <summary>
        /// 通信が即座に切断されるようにTransportモードを変更する。
        /// </summary>
        public void Abort()
        {
            // Only the two client proxies are aborted here; neither host is touched.
            this.AbortInternalDeviceControl();
            this.AbortExternalEventReceiver();
        }

        /// <summary>
        /// 通信が即座に切断されるようにTransportモードを変更する。
        /// </summary>
        public void AbortInternalDeviceControl()
        {
            if (this.InternalDeviceControl != null)
            {
                this.InternalDeviceControl.AbortServiceProxy();
            }
        }
        /// <summary>
        /// 通信が即座に切断されるようにTransportモードを変更する。
        /// </summary>
        private void AbortExternalEventReceiver()
        {
            if (this.ExternalEventReceiver != null)
            {
                this.ExternalEventReceiver.AbortServiceProxy();
            }
        }

        /// <summary>
        /// Controller通信用のProxyを解放する。
        /// </summary>
        public void DisposeInternalDeviceControl()
        {
            if (this.InternalDeviceControl != null)
            {
                // The empty using block only calls Dispose on the proxy. Setting the property to
                // null afterwards lets a later Abort or Dispose call skip it.
                using (this.InternalDeviceControl) { }
                this.InternalDeviceControl = null;
            }
        }
        /// <summary>
        /// ExternalDevice通信用のProxyを解放する。
        /// </summary>
        private void DisposeExternalEventReceiver()
        {
            if (this.ExternalEventReceiver != null)
            {
                using (this.ExternalEventReceiver) { }
                this.ExternalEventReceiver = null;
            }
        }

        /// <summary>
        /// Controller/External通信用のHostを解放する。
        /// </summary>
        private void DisposeInternalEventReceiverHost()
        {
            if (this.InternalEventReceiverHost != null)
            {
                using (this.InternalEventReceiverHost) { }
                this.InternalEventReceiverHost = null;
            }
        }
        /// <summary>
        /// External通信用のHostを解放する。
        /// </summary>
        private void DisposeExternalDeviceControlHost()
        {
            if (this.ExternalDeviceControlHost != null)
            {
                using (this.ExternalDeviceControlHost) { }
                this.ExternalDeviceControlHost = null;
            }
        }
     }
}
