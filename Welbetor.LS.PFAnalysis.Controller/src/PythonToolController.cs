/*
 * Runs a Python curve-fitting script as a child process and exchanges fit requests and results
 * with it through local TCP messages and named memory-mapped files. Initialize picks free ports,
 * starts a listener on the loopback address, starts the script with both ports, and waits for its
 * ready message before raising Started. FitCurve writes the point data into a new named mapping,
 * sends a text request naming it to SendName and SendPort, waits for the reply on the listener,
 * and reads the fit parameters from the mapping that the reply names. lockObject lets only one
 * request be in flight, so each reply read from the listener belongs to the request waiting for
 * it. If the script exits or writes to stderr the listener is stopped, so a waiting accept fails
 * instead of blocking.
 */
using System;
using System.Diagnostics;
using System.Text;
using Welbetor.LS.PFAnalysis.Model;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO.MemoryMappedFiles;
using System.Collections.Generic;
using System.IO;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class PythonToolController : IDisposable
    {
        #region MemberVariables 
        /// <summary>
        /// Limit on the number of 10-port steps GetAssignPort takes.
        /// </summary>
        private const int portCheckMaxCount = 1000;
        // --------------------------------------
        // private member variables
        // --------------------------------------
        private Process process;
        private bool isUsed;
        private bool isDisposed;
        private TcpListener server;
        private int serverPort;
        private string sendName;
        private int sendPort;
        private PythonSetting pythonSetting;
        private CurveFitSetting curveFitSetting;
        private object lockObject = new object();
        #endregion

        #region PublicProperty

        public Process Process { get { return process; } private set { process = value; } }
        public bool IsRunning { get { return process != null && !process.HasExited; } }
        public bool IsUsed { get { return isUsed; } set { isUsed = value; } }
        public bool IsDisposed { get { return isDisposed; } }
        public TcpListener Server { get { return server; } set { server = value; } }
        public int ServerPort { get { return serverPort; } set { serverPort = value; } }
        public string SendName { get { return sendName; } set { sendName = value; } }
        public int SendPort { get { return sendPort; } set { sendPort = value; } }

        #endregion

        #region PublicMethod
        public PythonSetting PythonSetting { get { return pythonSetting; } set { pythonSetting = value; } }
        public CurveFitSetting CurveFitSetting { get { return curveFitSetting; } set { curveFitSetting = value; } }
        /// <summary>
        /// Starts with a no-op handler; each Initialize raises it once, with true and an empty
        /// message on success.
        /// </summary>
        public event Action<bool, string> Started = new Action<bool, string>((bool result, string msg) => { });
        /// <summary>
        /// Can be called again, because the earlier process and listener are stopped first. The
        /// first PortList entry supplies the remote address and port and the local listening port,
        /// and any failure is reported through Started(false, message) instead of being thrown.
        /// </summary>
        public void Initialize(UserSetting userSetting, PythonSetting pythonSetting, CurveFitSetting curveFitSetting)
        {
            try
            {
                StopProcessAndServer();
                this.pythonSetting = pythonSetting;
                this.curveFitSetting = curveFitSetting;
                var net = this.curveFitSetting.PortList[0];

                this.SendName = net.IP;
                this.SendPort = net.Port;

                this.ServerPort = net.LocalPort;
                var connectionInfo = IPGlobalProperties.GetIPGlobalProperties();

                var ports = connectionInfo.GetActiveTcpListeners();

                // Ports already held by TCP listeners on this machine; the chosen listening port
                // is added before the send port is picked, so the send port is not given the same
                // number.
                HashSet<int> portList = new HashSet<int>();
                foreach (var port in ports)
                {
                    portList.Add(port.Port);
                }
                // A busy port is moved up in steps of 10: 5000 taken and 5010 free gives 5010.
                ServerPort = GetAssignPort(portList, ServerPort);
                portList.Add(ServerPort);
                SendPort = GetAssignPort(portList, SendPort);


                // The listener starts before the script so the script's ready message can connect;
                // it takes connections from this machine only, where the script runs.
                this.server = new TcpListener(System.Net.IPAddress.Loopback, serverPort);

                /* start recive from tcp */
                server.Start();

                Exception ex;
                // Run does not throw. A failed start goes through Dispose, which clears the
                // listener, so the steps below end in an exception that the catch reports.
                Run(out ex);
                ExeManager.Append(Process);

                // The reply is decoded from a 4096-byte buffer and keeps trailing zero characters,
                // so it is tested with Contains rather than compared exactly.
                if (!WaitAndGetReciveMessage().Contains("Ready,1"))
                {
                    throw new Exception();
                }
            }
            catch
            {
                string setting = "It couldn't start python. So you can't use fitting function on postprocess and chart."
                    + Environment.NewLine + "Please kill python process at Task Manager and restart CellPathfinder.";

                Started(false, setting);
                return;
            }

            Started(true, "");
        }


        /// <summary>
        /// Takes one x list and one y list per series and returns one entry per series, in the
        /// order the reply lists them, with null where the script marks a fit as failed.
        /// </summary>
        public List<IFitParameter> FitCurve(List<List<float>> xValsList, List<List<float>> yValsList, int formulaNumber)
        {
            List<IFitParameter> ret = null;
            lock (lockObject)
            {
                // The mapping stays open until the reply has been read, because a named mapping
                // created with CreateNew exists only while a handle to it is open and the script
                // reads the data by its name.
                var tuple = CopyFitCurveOriginalDataToMappedMemory(xValsList, yValsList);
                if (!SendMessage(CreateSendMessage(formulaNumber, tuple.Item2, tuple.Item3, xValsList)))
                {
                    // Not sent: every series is reported as a failed fit (null), as the caller expects.
                    tuple.Item1.Dispose();
                    return new List<IFitParameter>(new IFitParameter[xValsList.Count]);
                }
                string message = WaitAndGetReciveMessage();
                ret = CreateFitCurveResult(message);

                // --------------------------------------
                // 占有していたメモリ空間を開放する
                // --------------------------------------
                tuple.Item1.Dispose();
            }
            return ret;

        }
        #endregion

        #region PrivateMethod
        /// <summary>
        /// Starts the interpreter with the script path and both ports; it returns false with ex set
        /// instead of throwing, and disposes this instance on failure.
        /// </summary>
        private bool Run(out Exception ex)
        {
            if (IsRunning)
            {
                ex = new Exception("Already Running");
                return false;
            }

            var res = true;
            ex = null;
            try
            {
                // stdout is fixed at 0, so both redirect blocks run; standard output is read
                // without a handler, which keeps its pipe from filling.
                var stdout = 0;
                String argment = CreateArgment();

                string path = pythonSetting.PythonExe;

                var proInfo = new ProcessStartInfo("\"" + path + "\"", argment);
                //受信するとき0以外を設定
                if (stdout == 0)
                {
                    //ウィンドウを表示しないように

                    proInfo.CreateNoWindow = true;
                    proInfo.UseShellExecute = false;
                    proInfo.RedirectStandardOutput = true;
                    proInfo.RedirectStandardError = true;
                }
                Process = Process.Start(proInfo);

                //受信するとき0以外を設定
                if (stdout == 0)
                {
                    process.ErrorDataReceived += ErrorDataReceived;

                    process.Exited += Process_Exited;

                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                }
            }
            catch (Exception e)
            {
                Dispose();
                ex = e;
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Stopping the listener makes a pending AcceptTcpClient in WaitAndGetReciveMessage throw
        /// instead of waiting for a reply from an exited script.
        /// </summary>
        private void Process_Exited(object sender, EventArgs e)
        {
            server.Stop();
        }

        /// <summary>
        /// Called for every stderr event, including the null one raised when the stream closes, so
        /// any error output ends listening until Initialize runs again.
        /// </summary>
        private void ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (server != null) server.Stop();
        }

        /// <summary>
        /// Produces the quoted script path followed by --port sendPort,serverPort: the first is
        /// where requests are sent, the second where replies are received.
        /// </summary>
        private string CreateArgment()
        {
            var sb = new StringBuilder();
            string path = CurveFitSetting.CurveFitPythonFile.Value;
            sb.Append("\"" + path + "\"");

            sb.Append(" --port " + sendPort.ToString() + "," + serverPort.ToString());

            return sb.ToString(0, sb.Length);
        }

        /// <summary>
        /// Needs 8 bytes per point, so series of 3 and 5 points take (3 + 5) × 8 = 64 bytes. For
        /// each series all x values come first and then all y values, each float as 4 bytes in the
        /// machine's byte order. Each y list is read with its x list's count. CreateNew rejects a
        /// size of zero, so input without any points throws here.
        /// </summary>
        private Tuple<MemoryMappedFile, string, long> CopyFitCurveOriginalDataToMappedMemory(List<List<float>> xvalsList, List<List<float>> yvalsList)
        {
            long mapSize;
            mapSize = 0;
            foreach (var temp in xvalsList)
            {
                //floatは4バイトで、xvalとyvalが入っているので2倍する 
                mapSize += (temp.Count * 4 * 2);
            }
            int dataNum = xvalsList.Count;
            // A new GUID gives each request its own mapping name.
            String mapName = Guid.NewGuid().ToString();
            MemoryMappedFile mmf = MemoryMappedFile.CreateNew(mapName, mapSize);
            using (var mmfStream = mmf.CreateViewStream())
            {
                for (int i = 0; i < dataNum; i++)
                {
                    var xvalList = xvalsList[i];
                    var yvalList = yvalsList[i];
                    int dataSize = xvalList.Count;
                    //Copy xval
                    for (int j = 0; j < dataSize; j++)
                    {
                        byte[] tempXbytes = BitConverter.GetBytes(xvalList[j]);
                        for (int k = 0; k < 4; k++)
                        {
                            mmfStream.WriteByte(tempXbytes[k]);
                        }
                    }
                    //Copy yval
                    for (int j = 0; j < dataSize; j++)
                    {
                        byte[] tempYbytes = BitConverter.GetBytes(yvalList[j]);
                        for (int k = 0; k < 4; k++)
                        {
                            mmfStream.WriteByte(tempYbytes[k]);
                        }
                    }
                }
            }
            return new Tuple<MemoryMappedFile, string, long>(mmf, mapName, mapSize);
        }

        /// <summary>
        /// Builds a comma-separated header that ends with a comma: formula 1 with series of 3 and 5
        /// points gives Analyze,0,1,&lt;map name&gt;,64,F32,2,3,5, with the series count followed
        /// by one length per series.
        /// </summary>
        private string CreateSendMessage(int formulaNumber, String mapName, long mapSize, List<List<float>> xvalsList)
        {
            StringBuilder messageBuilder = new StringBuilder("Analyze,0,");
            messageBuilder.Append(formulaNumber.ToString() + ",");
            messageBuilder.Append(mapName + ",");
            messageBuilder.Append(mapSize.ToString() + ",");
            messageBuilder.Append("F32,");
            messageBuilder.Append(xvalsList.Count.ToString() + ",");
            foreach (var tempXvals in xvalsList)
            {
                messageBuilder.Append(tempXvals.Count.ToString() + ",");
            }
            return messageBuilder.ToString();
        }

        /// <summary>
        /// Opens a new connection for each message. The TcpClient constructor connects at once and
        /// throws if nothing is listening, and that case is returned as false; stream and client
        /// are disposed in every case.
        /// </summary>
        protected bool SendMessage(String message)
        {
            bool isSuccess = true;
            TcpClient client = null;
            NetworkStream stream = null;
            try
            {
                // --------------------------------------
                // create Client
                // --------------------------------------
                client = new TcpClient(sendName, sendPort);

                if (!client.Connected)
                {
                    return false;
                }

                stream = client.GetStream();
                // --------------------------------------
                // send message via TCP
                // --------------------------------------
                byte[] sendMessage = Encoding.UTF8.GetBytes(message);
                stream.Write(sendMessage, 0, sendMessage.Length);
                stream.Close();
            }
            catch
            {
                // -----------------------
                // if server is not running
                // -----------------------
                isSuccess = false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
                if (client != null)
                {
                    client.Dispose();
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Accepts one connection and reads once, at most 4096 bytes; the whole buffer is decoded,
        /// so unused bytes become trailing zero characters.
        /// </summary>
        private string WaitAndGetReciveMessage()
        {
            NetworkStream stream = server.AcceptTcpClient().GetStream();
            byte[] reciveMessage = new byte[4096];
            stream.Read(reciveMessage, 0, 4096);
            return Encoding.UTF8.GetString(reciveMessage);
        }

        /// <summary>
        /// Reply fields used: index 2 is the parameter kind, 3 the result mapping name and 5 the
        /// number of results. Each result starts with a status byte. Status 0 is followed by floats
        /// (kind 1: four floats, 16 bytes, logistic; kind 2: two floats, 8 bytes, linear), while
        /// any other status is followed by one status-code byte and yields null. Kind 2 with a
        /// success and then a failure spans 1 + 8 + 1 + 1 = 11 bytes.
        /// </summary>
        unsafe private List<IFitParameter> CreateFitCurveResult(String msg)
        {
            List<IFitParameter> fitList = new List<IFitParameter>();
            String[] splitMessage = msg.Split(',');
            int fitParameterSize = int.Parse(splitMessage[2]);
            String mapName = splitMessage[3];
            int fitNum = int.Parse(splitMessage[5]);

            if (fitNum < 0)
            {
                throw new InvalidDataException("Invalid fit result count.");
            }

            byte* fitParamAdress = null;
            using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(mapName))
            {
                using (MemoryMappedViewStream stream = mmf.CreateViewStream())
                {
                    var handle = stream.SafeMemoryMappedViewHandle;
                    long remaining = stream.Length;
                    // The raw pointer walks the view while remaining counts down from the view
                    // length; each read is checked first with EnsureRemaining, and the pointer is
                    // released in finally even when a check throws.
                    handle.AcquirePointer(ref fitParamAdress);
                    try
                    {
                        for (int i = 0; i < fitNum; i++)
                        {
                            EnsureRemaining(remaining, 1);
                            byte status = *fitParamAdress;
                            fitParamAdress += 1;
                            remaining -= 1;
                            // For a kind other than 1 or 2, a successful entry adds nothing to the
                            // list and moves past no bytes.
                            if (status == 0)
                            {
                                float* data = (float*)fitParamAdress;
                                if (fitParameterSize == 1)
                                {
                                    EnsureRemaining(remaining, 16);
                                    float a = *data;
                                    float b = *(data + 1);
                                    float c = *(data + 2);
                                    float d = *(data + 3);
                                    LogisticsRegressionFitParameter tempParameter = new LogisticsRegressionFitParameter(a, b, c, d);
                                    fitList.Add(tempParameter);
                                    fitParamAdress += 16;
                                    remaining -= 16;
                                }
                                else if (fitParameterSize == 2)
                                {
                                    EnsureRemaining(remaining, 8);
                                    float a = *data;
                                    float b = *(data + 1);
                                    LinearFitParameter tempParameter = new LinearFitParameter(a, b);
                                    fitList.Add(tempParameter);
                                    fitParamAdress += 8;
                                    remaining -= 8;
                                }

                            }
                            else
                            {   //Failed
                                EnsureRemaining(remaining, 1);
                                byte statusCode = *(fitParamAdress);
                                fitList.Add(null);
                                fitParamAdress += 1;
                                remaining -= 1;
                            }
                        }
                    }
                    finally
                    {
                        handle.ReleasePointer();
                    }
                }
            }
            return fitList;
        }

        /// <summary>
        /// Throws InvalidDataException when fewer than the required bytes are left, so parsing
        /// stops instead of reading past the view.
        /// </summary>
        private static void EnsureRemaining(long remaining, long required)
        {
            if (remaining < required)
            {
                throw new InvalidDataException("Fit result exceeds the mapped memory size.");
            }
        }

        /// <summary>
        /// Kills the script if it is still alive, releases it, and stops the listener; used before
        /// each new start in Initialize and by Dispose.
        /// </summary>
        private void StopProcessAndServer()
        {
            if (process != null)
            {
                if (!process.HasExited)
                {
                    process.Kill();
                }
                process.Dispose();
                process = null;
            }
            if (this.Server != null)
            {
                Server.Stop();
                Server = null;
            }
        }

        /// <summary>
        /// Returns the first free port among port, port + 10, port + 20 and so on; after 1000 steps
        /// it returns the port reached without checking it.
        /// </summary>
        private int GetAssignPort(HashSet<int> portList, int port)
        {
            int count = 0;
            do
            {
                if (!portList.Contains(port)) break;
                port += 10;
                count++;
            } while (count != portCheckMaxCount);
            return port;
        }

        /// <summary>
        /// Runs once; a failed Run also calls it, after which later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed) return;

            StopProcessAndServer();
            isDisposed = true;
        }
        #endregion
    }
}
