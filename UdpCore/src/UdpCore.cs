/*
 * Receives UTF-8 text datagrams on a background thread and sends single UTF-8 datagrams, reporting
 * failures through events rather than throwing them. The constructor only stores an address and
 * port. StartUdpReceive runs udpReceiver on a new thread, which binds the socket and enters
 * udpReceive's blocking loop, raising ReceiveMessageNotice once per datagram. The udpReceived flag
 * is shared between that thread and callers of EndReceive or the UdpReceived setter, and the loop
 * checks it before each Receive. SendMessage is static and independent of any instance, binding
 * its own short-lived client.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UdpCore
{
    public class UdpCore
    {
        #region Exception - Events

        public delegate void
            SocketExceptionNoticeHandler(string message,
                int code); //定义SocketException事件的Handler

        /// <summary>
        /// Raised on the receive thread when binding or receiving fails, and by EndReceive, with
        /// the socket's message and error code.
        /// </summary>
        public event SocketExceptionNoticeHandler SocketExceptionNotice; // 事件

        public delegate void
            SocketExceptionNoticeStaticHandler(string message,
                int code); //定义SocketException事件的Handler静态

        /// <summary>
        /// Static because it serves SendMessage, which has no instance.
        /// </summary>
        public static event SocketExceptionNoticeStaticHandler SocketExceptionStaticNotice;

        public delegate void ExceptionNoticeHandler(string message); //定义Exception事件的Handler

        /// <summary>
        /// Raised for a malformed address in udpReceiver and for any non-socket failure in
        /// SendMessage.
        /// </summary>
        public static event ExceptionNoticeHandler ExceptionStaticNotice;

        #endregion

        #region message set delegate

        public delegate void ReceiveMessageNoticeHandler(string message); //定义接收信息事件的Handler

        /// <summary>
        /// Invoked on the receive thread, not the caller's, so handlers that touch thread-bound
        /// state must marshal back themselves.
        /// </summary>
        public event ReceiveMessageNoticeHandler ReceiveMessageNotice;

        #endregion

        // udp数据收发线程
        private Thread r;
        private IPEndPoint localEP; //本主机IP地址对象
        private IPEndPoint remoteEP; //发送端主机IP地址对象
        // udp数据收发工作
        private UdpClient udp;
        /// <summary>
        /// True while the socket is bound and the loop should keep running; udpReceiver does
        /// nothing when it is already true, so a second StartUdpReceive on a running instance exits
        /// at once.
        /// </summary>
        private bool udpReceived; //udp接收端标志
        private int localPort; // 本地端口
        private string ipAddress; //解析ip地址

        /// <summary>
        /// Setting false stops the loop before its next Receive without closing the socket.
        /// </summary>
        public bool UdpReceived
        {
            set { udpReceived = value; }
        }

        public IPEndPoint LocalEP
        {
            get { return localEP; }
        }

        /// <summary>
        /// Overwritten by each Receive with the latest sender, so it names only the most recent
        /// datagram's source.
        /// </summary>
        public IPEndPoint RemoteEP
        {
            get { return remoteEP; }
        }


        /// <summary>
        /// Parsing and binding are deferred to the receive thread, so a bad address or busy port
        /// surfaces through events, not as an exception here.
        /// </summary>
        public UdpCore(string ipAddress, int localPort)
        {
            this.ipAddress = ipAddress;
            this.localPort = localPort;
        }

        /* ***********************************************************************
         * 函数名称：StartUdpReceive()
         * 描    述：启动接收线程
         * ********************************************************************** */

        public void StartUdpReceive()
        {
            // A new thread per call; it is foreground by default, so it keeps the process alive
            // while blocked in Receive.
            r = new Thread(new ThreadStart(udpReceiver));
            r.Start();
        }

        /* ***********************************************************************
         * 函数名称：udpReceiver()
         * 描    述：启动接收线程
         * ********************************************************************** */

        private void udpReceiver()
        {
            if (udpReceived == false)
            {
                // IPAddress.Parse throws FormatException on a bad address string; that error is
                // reported through ExceptionStaticNotice and the receive thread ends.
                IPAddress ip;
                try
                {
                    ip = IPAddress.Parse(ipAddress);
                }
                catch (FormatException ex)
                {
                    if (ExceptionStaticNotice != null)
                    {
                        ExceptionStaticNotice.Invoke(ex.Message);
                    }
                    return;
                }
                localEP = new IPEndPoint(ip, localPort);
                try
                {
                    udp = new UdpClient(localEP);
                    // Must be set before udpReceive, whose loop runs only while the flag is true.
                    udpReceived = true;
                    udpReceive(); //开始接收
                }
                catch (SocketException ex)
                {
                    // Cleared so a later StartUdpReceive can try to bind again.
                    udpReceived = false;
                    if (udp != null)
                    {
                        udp.Close();
                    }
                    if (SocketExceptionNotice != null)
                    {
                        SocketExceptionNotice.Invoke(ex.Message, ex.ErrorCode);
                    }
                }
            }
        }

        /* ***********************************************************************
         * 函数名称：udpReceive()
         * 描    述：接收数据
         * ********************************************************************** */

        private void udpReceive()
        {
            var udpMassage = "";
            Byte[] receiveUDPBytes;
            Encoding reciveEncoding = Encoding.UTF8;
            try
            {
                // Receive blocks until a datagram arrives, so a cleared flag takes effect only
                // after the next datagram or a socket error.
                while (udpReceived)
                {
                    receiveUDPBytes = udp.Receive(ref remoteEP);
                    // Each datagram is decoded on its own; invalid or split UTF-8 sequences become
                    // replacement characters.
                    udpMassage = reciveEncoding.GetString(receiveUDPBytes);
                    if (ReceiveMessageNotice != null)
                    {
                        ReceiveMessageNotice.Invoke(udpMassage);
                    }
                }
            }
            catch (SocketException ex)
            {
                // A socket error ends receiving for good and closes the socket; StartUdpReceive
                // must be called again to resume.
                udpReceived = false;
                udp.Close();
                if (SocketExceptionNotice != null)
                {
                    SocketExceptionNotice.Invoke(ex.Message, ex.ErrorCode);
                }
            }
        }

        /* ***********************************************************************
         * 函数名称：EndReceive()
         * 描    述：关闭接收线程
         * ********************************************************************** */

        public void EndReceive() //结束udp接收
        {
            try
            {
                // Cleared before closing so the loop will not call Receive again.
                udpReceived = false;
                if (udp != null)
                {
                    udp.Close();
                    udp.Dispose();
                }
            }
            catch (SocketException ex)
            {
                if (SocketExceptionNotice != null)
                {
                    SocketExceptionNotice.Invoke(ex.Message, ex.ErrorCode);
                }
            }
        }

        /* ***********************************************************************
         * 函数名称：SendMessage()
         * 描    述：发送数据
         * @remoteHost:远程目标地址
         * @remotePort:远程目标端口
         * @localPort:本地端口
         * @message:发送数据
         * ********************************************************************** */

        public static void SendMessage(string remoteHost, int remotePort, int localPort, string message)
        {
            try
            {
                Encoding sendEncoding = Encoding.UTF8;
                // A fresh client bound to localPort for every message; if that port is already
                // bound, for instance by a receiving instance, the constructor throws
                // SocketException.
                var sendUdpClient = new UdpClient(localPort);
                var sendUdpBytes = sendEncoding.GetBytes(message);
                // The hostname overload resolves remoteHost before sending.
                sendUdpClient.Send(sendUdpBytes, sendUdpBytes.Length, remoteHost, remotePort);
                sendUdpClient.Close();
            }
            catch (SocketException ex)
            {
                if (SocketExceptionStaticNotice != null)
                {
                    SocketExceptionStaticNotice.Invoke(ex.Message, ex.ErrorCode);
                }
            }
            catch (Exception ex)
            {
                // Catches everything else, e.g. ArgumentNullException from GetBytes when message
                // is null.
                if (ExceptionStaticNotice != null)
                {
                    ExceptionStaticNotice.Invoke(ex.Message);
                }
            }
        }
    }
}
