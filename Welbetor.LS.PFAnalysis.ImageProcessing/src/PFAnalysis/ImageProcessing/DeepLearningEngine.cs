/*
 * Runs deep learning analysis through a pool of Python worker processes that talk to this side
 * over local TCP. Model parameters are base64-decoded into named memory-mapped files. One
 * DeepLearningProcess is built per port pair on a GPU with enough free memory, and each gets the
 * map names, lengths and ports on its command line. Each process sends comma-separated commands to
 * its SendPort and waits for a reply on its ServerPort whose first field names the same command,
 * or until the process exits. Analyze borrows an idle running process under a lock, blocks on an
 * event when none is free, and on release either wakes one waiter or restarts or retires a process
 * that has died. AddParameter must come before RunProcess for the processes to see the parameters,
 * and RunProcess must come before Analyze.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

using Welbetor.LS.PF.Utility;


namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    #region DeepLearningParameter Class
    // 深層学習のパラメータを保持するクラス
    internal class DeepLearningParameter : IDisposable
    {
        private string identifier;
        private string methodName;
        private string mapPath;
        /// <summary>
        /// Owned by this object: MapParameter creates it and Dispose releases it.
        /// </summary>
        private MemoryMappedFile parameterMap;
        private long binaryLength;
        #region Property
        public string Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        public string MethodName
        {
            get { return methodName; }
            set { methodName = value; }
        }

        /// <summary>
        /// Plain concatenation with no separator, e.g. identifier "cell" and method "Seg" give
        /// "cellSeg"; this is the key sent after --model and in Analyze messages.
        /// </summary>
        public string Key
        {
            get { return GetKey(Identifier, MethodName); }
        }

        public string MapPath
        {
            get { return mapPath; }
            set { mapPath = value; }
        }

        public MemoryMappedFile ParameterMap
        {
            get { return parameterMap; }
        }

        public long BinaryLength
        {
            get { return binaryLength; }
            set { binaryLength = value; }
        }
        #endregion

        #region Method
        public static string GetKey(string identifier, string methodName)
        {
            return identifier + methodName;
        }

        /// <summary>
        /// Decodes the text, creates a new named map sized exactly to the bytes under a fresh GUID
        /// name, and copies the bytes in; MapPath and BinaryLength are what CreateArgment passes so
        /// the Python side can open the same map. Invalid base64 throws FormatException before any
        /// map exists, and empty input gives a zero capacity, which CreateNew rejects.
        /// </summary>
        public void MapParameter(ref string paramBinary)
        {
            byte[] binaryData = Convert.FromBase64String(paramBinary);
            BinaryLength = binaryData.Length;
            MapPath = Guid.NewGuid().ToString();
            parameterMap = MemoryMappedFile.CreateNew(MapPath, BinaryLength);

            MemoryMappedViewStream stream = parameterMap.CreateViewStream();
            stream.Write(binaryData, 0, binaryData.Length);
            stream.Flush();
            stream.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Sets the field to null, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (parameterMap != null)
            {
                parameterMap.Dispose();
                parameterMap = null;
            }
        }
        #endregion
    }
    #endregion

    #region DeepLearningProcess Class
    // 深層学習プロセスクラス（Python呼び出し）
    internal class DeepLearningProcess : IDisposable
    {
        /// <summary>
        /// Member names are sent as text through ToString and are also the reply keys in
        /// commandFuncDic, so renaming a member changes the wire protocol.
        /// </summary>
        private enum Command
        {
            Ready,
            Analyze,
            Exit
        }

        /// <summary>
        /// Maps a command name to a one-shot callback that the listener thread runs when a reply
        /// starting with that name arrives; each callback removes itself when called.
        /// </summary>
        private Dictionary<string, Action<string[]>> commandFuncDic = new Dictionary<string, Action<string[]>>();
        private Process process;
        private TcpListener recieveServer;
        /// <summary>
        /// Ends the ListenMessage loop; cleared again by Run and Recycle.
        /// </summary>
        private bool isStopping;
        private static char[] commandDelimiter = new char[] { ',' };
        /// <summary>
        /// Serializes Stop and Analyze so only one command waits on this process at a time; a
        /// second concurrent Add of the same command name would throw in commandFuncDic.
        /// </summary>
        private object commandLockObject = new object();

        #region Property

        public string PythonPath { get; set; } = null;
        public string RunningPythonFile { get; set; } = null;
        /// <summary>
        /// GPU index, or -1 when no GPU qualified; with -1, CreateArgment leaves out --gpu.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// ServerPort is where this side listens for replies and SendPort is where the Python
        /// process listens; both are passed as "--port SendPort,ServerPort".
        /// </summary>
        public int ServerPort { get; set; } = 0;
        public string SendName { get; set; } = null;
        public int SendPort { get; set; } = 0;
        public int MemorySize { get; set; } = 0;
        public List<DeepLearningParameter> ParameterList { get; set; } = null;
        public string LogFolder { get; set; } = null;

        public bool IsRunning
        {
            get
            {
                return process != null && !process.HasExited;
            }
        }

        /// <summary>
        /// Set and cleared by the engine under its lock to mark the process as lent to one Analyze
        /// call.
        /// </summary>
        public bool IsUsed { get; set; } = false;
        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Called with each newly started process; the default does nothing.
        /// </summary>
        public Action<Process> RegisterProcess = p => { };
        #endregion

        /// <summary>
        /// Starts the listener before the Python process so the process's Ready message cannot
        /// arrive before anyone is listening. The listener takes connections from this machine only,
        /// where the process runs. The method returns true only after the process replies "Ready,1".
        /// </summary>
        public bool Run(out Exception ex)
        {
            if (IsRunning)
            {
                ex = new Exception("Already Running");
                return false;
            }

            bool result = true;
            ex = null;

            // Signalled by the Ready handler on the listener thread to wake the wait loop below.
            var recieveWaitEvent = new AutoResetEvent(false);
            bool isRecieve = false;

            try
            {
                isStopping = false;
                recieveServer = new TcpListener(System.Net.IPAddress.Loopback, ServerPort);
                recieveServer.Start();
                // Polls for reply connections on a pool thread until isStopping is set or the
                // listener is gone.
                ThreadPool.QueueUserWorkItem(state => ListenMessage());

                string readyCommand = Command.Ready.ToString();
                // Ready handler: result is true only when the second field is "1", e.g. "Ready,1"
                // succeeds while "Ready,0" or a bare "Ready" fails.
                Action<string[]> func = (array) =>
                {
                    commandFuncDic.Remove(readyCommand);

                    result = (array != null && array.Length > 1) ? array[1] == "1" : false;
                    isRecieve = true;
                    recieveWaitEvent.Set();
                };
                // Registered before the process starts so that even an immediate Ready reply finds
                // its handler.
                commandFuncDic.Add(readyCommand, func);

                string argments = CreateArgment();

                Debug.WriteLine(">> Message:" + "\"" + PythonPath + "\"" + argments);

                //process start
                Welbetor.LS.PF.Utility.EnviromentUtil.AppendEnvironmentPath(@"cuda\bin");

                // PythonPath is quoted so that a path with spaces stays one file name.
                ProcessStartInfo info = new ProcessStartInfo("\"" + PythonPath + "\"", argments);
                info.CreateNoWindow = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;

                process = Process.Start(info);
                RegisterProcess(process);

                //receive process ready trigger
                do
                {
                    // Waits in 2-second slices so that a process that dies without replying is
                    // noticed; as long as the process keeps running there is no overall timeout.
                    recieveWaitEvent.WaitOne(2000);

                } while (!process.HasExited && !isRecieve);

                // Throwing here sends control to the catch, which kills the process and stops the
                // listener.
                if (!result || process.HasExited)
                    throw new Exception("Python Process Failed Runing." + PythonPath + "," + argments);

                // Drops the Ready handler if the process exited without replying, so a later Run
                // can register it again.
                if (!isRecieve)
                    commandFuncDic.Remove(readyCommand);

            }
            catch (Exception e)
            {
                // Dispose kills the process, stops the listener and sets IsDisposed, so the engine
                // skips this process until Recycle is called.
                Dispose();
                ex = e;
                result = false;

            }
            finally
            {
                recieveWaitEvent.Dispose();

            }

            return result;
        }

        /// <summary>
        /// Sends Exit and waits for its reply before stopping the listener, because the reply
        /// arrives through that listener. Returns whether Exit was acknowledged; the process is
        /// neither killed nor disposed here.
        /// </summary>
        public bool Stop()
        {
            if (IsRunning == false)
                return true;

            bool result = true;

            lock (commandLockObject)
            {
                result = SendExit();
                isStopping = true;
                recieveServer.Stop();
            }

            return result;
        }

        public bool Analyze(string key, int batchCount, string mapName, int mapSize,
            int[] imageWidth, int[] imageHeight, int numImage, int chCount, string type, int objectSize,
            float scoreThresh, float splitFactor)
        {
            bool result = true;

            // The lock is held through the whole send-and-wait, so a second caller waits until the
            // first reply has arrived.
            lock (commandLockObject)
            {
                result = SendAnalyze(key, batchCount, mapName, mapSize,
                    imageWidth, imageHeight, numImage, chCount, type, objectSize,
                    scoreThresh, splitFactor);
            }

            return result;
        }

        /// <summary>
        /// Example: file "run.py", one parameter with key "aSeg", map "g" and length 1024, SendPort
        /// 5000, ServerPort 5001, ID 0, MemorySize 2048 give "\"run.py\" --model aSeg,g,1024 --port
        /// 5000,5001 --gpu 0,2048". ParameterList is read at call time, so only parameters added
        /// before Run appear.
        /// </summary>
        protected virtual string CreateArgment()
        {
            StringBuilder sbArg = new StringBuilder();

            sbArg.Append("\"" + RunningPythonFile + "\"");
            foreach (DeepLearningParameter mapData in ParameterList)
            {
                sbArg.Append(" --model " + mapData.Key
                    + "," + mapData.MapPath
                    + "," + mapData.BinaryLength);
            }
            sbArg.Append(" --port " + SendPort
                + "," + ServerPort
            );

            if (ID >= 0)
            {
                sbArg.Append(" --gpu " + ID
                + "," + MemorySize
                );
            }

            if (LogFolder != null)
            {
                sbArg.Append(" --log " + LogFolder);
            }

            return sbArg.ToString(0, sbArg.Length);
        }

        /// <summary>
        /// Takes one connection per message and reads it to end of stream, so a reply is handled
        /// only after the sender closes its side. Pending is polled every 50 ms instead of blocking
        /// in accept, which lets the loop see isStopping; accept errors after the listener stops
        /// are caught and the loop goes on.
        /// </summary>
        private void ListenMessage()
        {
            while (isStopping == false)
            {
                if (recieveServer == null)
                    break;

                TcpClient client = null;

                try
                {
                    if (recieveServer.Pending() == false)
                    {
                        Thread.Sleep(50);
                        continue;
                    }

                    client = recieveServer.AcceptTcpClient();

                }
                catch (SocketException)
                {

                }
                catch (InvalidOperationException)
                {

                }

                if (client != null)
                {
                    if (client.Connected == false)
                    {
                        client.Dispose();
                        continue;
                    }

                    try
                    {
                    var ns = client.GetStream();
                    var sr = new StreamReader(ns, Encoding.UTF8);

                    //目的のデータを受信する
                    string resMsg = sr.ReadToEnd();

                    if (resMsg != null && resMsg.Length > 0)
                    {
                        // The first field selects the handler, and the handler gets the whole
                        // array including that name; it runs on this listener thread.
                        string[] messageArray = resMsg.Split(commandDelimiter);

                        if (messageArray != null
                            && messageArray.Length >= 1
                            && commandFuncDic.ContainsKey(messageArray[0]))
                            commandFuncDic[messageArray[0]](messageArray);
                    }

                    sr.Close();
                    sr.Dispose();
                    ns.Close();
                    ns.Dispose();
                    client.Close();
                    client.Dispose();
                    }
                    catch (IOException)
                    {
                        client.Close();
                    }
                }

            }//while
        }

        /// <summary>
        /// Registers a one-shot reply handler under the command name, sends the message, then waits
        /// in 2-second slices until the reply arrives or the process exits. Success needs both a
        /// successful send and a reply whose second field is "1", e.g. "Analyze,1" succeeds and
        /// "Analyze,0" fails. Item2 holds the reply fields, or null when no reply came.
        /// </summary>
        private Tuple<bool, string[]> SendCommand(string command, string sendMessage)
        {
            var recieveWaitEvent = new AutoResetEvent(false);
            bool isRecieve = false;
            string returnID = "";
            string[] messageArray = null;

            Action<string[]> func = (array) =>
            {
                commandFuncDic.Remove(command);

                returnID = (array != null && array.Length >= 2) ? array[1] : "";
                messageArray = array;
                isRecieve = true;
                recieveWaitEvent.Set();
            };
            // Add throws if a handler for this command is still registered; the callers' lock
            // keeps that from happening.
            commandFuncDic.Add(command, func);

            bool success = SendMessage(sendMessage);

            if (success)
            {
                do
                {
                    recieveWaitEvent.WaitOne(2000);

                } while (!process.HasExited && !isRecieve);

                success = returnID == "1";
            }

            recieveWaitEvent.Dispose();

            // Removes the handler when no reply came, so the next command of the same name can
            // register.
            if (!isRecieve)
                commandFuncDic.Remove(command);

            return new Tuple<bool, string[]>(success, messageArray);
        }

        /// <summary>
        /// Opens a new TCP connection to SendName:SendPort for each message and closes it after
        /// writing, so the peer sees end of stream as the end of the message. Any failure,
        /// including a refused connection, returns false instead of throwing.
        /// </summary>
        protected bool SendMessage(string message)
        {
            bool result = true;
            TcpClient client = null;
            NetworkStream ws = null;

            try
            {
                client = new System.Net.Sockets.TcpClient(SendName, SendPort);

                if (!client.Connected)
                    return false;

                ws = client.GetStream();
                byte[] byteTarget = System.Text.Encoding.UTF8.GetBytes(message);
                ws.Write(byteTarget, 0, byteTarget.Length);
                ws.Close();

            }
            catch
            {
                result = false;

            }
            finally
            {
                if (ws != null)
                    ws.Dispose();

                if (client != null)
                    client.Dispose();
            }

            return result;
        }

        private bool SendExit()
        {
            // Sends "Exit,0" and reports only whether the reply confirmed it.
            return SendCommand(Command.Exit.ToString(), Command.Exit.ToString() + ",0").Item1;
        }

        /// <summary>
        /// Fields are key, batch, objectSize, map name, size, type, channels, count, then
        /// width,height for each image, then two floats with 2 decimals. For example, a 0.005
        /// threshold is sent as "0.01". The floats use the invariant culture, so the decimal
        /// separator is always a period.
        /// </summary>
        private bool SendAnalyze(string key, int batchCount, string mapName, int mapSize, int[] imageWidth, int[] imageHeight,
            int numImage, int chCount, string type, int objectSize, float scoreThresh, float splitFactor)
        {
            StringBuilder sbArg = new StringBuilder();

            // Every field is written with a trailing comma, and the last comma is cut off when the
            // message is sent.
            sbArg.Append(Command.Analyze.ToString() + ",0,");
            sbArg.Append(key + ",");
            sbArg.Append(batchCount + ",");
            sbArg.Append(objectSize + ",");
            sbArg.Append(mapName + ",");
            sbArg.Append(mapSize + ",");
            sbArg.Append(type + ",");
            sbArg.Append(chCount + ",");
            sbArg.Append(numImage + ",");

            // imageWidth and imageHeight must hold at least numImage entries.
            for (int i = 0; i < numImage; i++)
            {
                sbArg.Append(imageWidth[i] + ",");
                sbArg.Append(imageHeight[i] + ",");
            }

            sbArg.Append(scoreThresh.ToString("F2", CultureInfo.InvariantCulture) + ",");
            sbArg.Append(splitFactor.ToString("F2", CultureInfo.InvariantCulture) + ",");

            // Length - 1 drops the trailing comma. Example: key "k", batch 2, objectSize 30, map
            // "m", size 100, type "t", 1 channel, 1 image of 640x480, 0.01 and 0.25 give
            // "Analyze,0,k,2,30,m,100,t,1,1,640,480,0.01,0.25".
            return SendCommand(Command.Analyze.ToString(), sbArg.ToString(0, sbArg.Length - 1)).Item1;
        }

        private bool isDisposed = false;
        /// <summary>
        /// Kills a live process instead of sending Exit, then stops the listener; once
        /// recieveServer is null the listener thread leaves its loop. The isDisposed flag makes
        /// later calls do nothing until Recycle.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            if (process != null)
            {
                if (!process.HasExited)
                    process.Kill();

                process.Dispose();
                process = null;
            }

            if (recieveServer != null)
            {
                recieveServer.Stop();
                recieveServer = null;
            }

            isDisposed = true;
        }

        /// <summary>
        /// Brings a disposed or dead process back to a state that Run accepts: leftover reply
        /// handlers are cleared so Run can add Ready again, and the process is marked as not in
        /// use.
        /// </summary>
        public void Recycle()
        {
            Dispose();
            isStopping = false;
            commandFuncDic.Clear();
            IsUsed = false;

            isDisposed = false;
        }
    }
    #endregion

    #region DeepLearningEngine Class

    public class DeepLearningEngine : IDisposable
    {
        /// <summary>
        /// Guards IsUsed, changes to the running list during lending and release, and
        /// getProcessWaitEventList.
        /// </summary>
        private object getProcessLockObj = new object();
        /// <summary>
        /// One event per caller blocked in GetDeepLearningProcess; a release wakes the first one in
        /// the list.
        /// </summary>
        private List<AutoResetEvent> getProcessWaitEventList = new List<AutoResetEvent>();

        private List<DeepLearningProcess> deepLearningProcessList = new List<DeepLearningProcess>();
        /// <summary>
        /// Processes started by RunProcess and not yet stopped or retired; only these are lent out.
        /// </summary>
        private List<DeepLearningProcess> runningProcessList = new List<DeepLearningProcess>();
        /// <summary>
        /// Every process gets this same list instance as its ParameterList.
        /// </summary>
        private List<DeepLearningParameter> deepLearningParameterList = new List<DeepLearningParameter>();

        /// <summary>
        /// Builds the process objects but starts none of them; RunProcess starts them.
        /// </summary>
        public DeepLearningEngine(string pythonPath, string pythonFileName,
            Dictionary<int, int> useGPUDic, List<Tuple<int, int>> usePortList, int threadMemorySize, string logFolder, Action<Process> registerProcess)
        {
            InitDeepLearningProcess(pythonPath, pythonFileName, useGPUDic, usePortList, threadMemorySize, logFolder, registerProcess);
        }

        #region Property
        internal List<DeepLearningProcess> DeepLearningProcessList
        {
            get { return deepLearningProcessList; }
            set { deepLearningProcessList = value; }
        }

        internal List<DeepLearningProcess> RunningProcessList
        {
            get { return runningProcessList; }
            set { runningProcessList = value; }
        }

        internal List<DeepLearningParameter> DeepLearningParameterList
        {
            get { return deepLearningParameterList; }
            set { deepLearningParameterList = value; }
        }

        public int DeepLearningProcessCount
        {
            get
            {
                if (deepLearningProcessList == null)
                    return 0;

                return deepLearningProcessList.Count;
            }
        }

        public int RunningProcessCount
        {
            get
            {
                if (runningProcessList == null)
                    return 0;

                return runningProcessList.Count;
            }
        }

        public int DeepLearningParameterCount
        {
            get
            {
                if (deepLearningParameterList == null)
                    return 0;

                return deepLearningParameterList.Count;
            }
        }
        #endregion

        #region Method 

        #region Public Method

        public static string GetKey(string identifier, string methodName)
        {
            return DeepLearningParameter.GetKey(identifier, methodName);
        }

        /// <summary>
        /// Only GPUs with at least threadMemorySize free qualify, sorted by free memory, largest
        /// first. Each pass makes one process and takes port pair processIndex from usePortList
        /// (Item1 send, Item2 server), until the port pairs run out or no GPU has room. At least
        /// one process is always made, with ID -1 when no GPU qualifies.
        /// </summary>
        private void InitDeepLearningProcess(string pythonPath, string pythonFileName, Dictionary<int, int> useGPUDic,
            List<Tuple<int, int>> usePortList, int threadMemorySize, string logFolder, Action<Process> registerProcess)
        {
            // GPUのメモリ使用量が多い順に並び替える
            List<int> gpuIDList = new List<int>();
            Dictionary<int, int> gpuMemoryDic = new Dictionary<int, int>();

            if (logFolder != null && !Directory.Exists(logFolder))
                Directory.CreateDirectory(logFolder);

            foreach (var gpu in useGPUDic.Where(gpu => gpu.Value >= threadMemorySize).OrderByDescending(gpu => gpu.Value))
            {
                gpuIDList.Add(gpu.Key);
                gpuMemoryDic.Add(gpu.Key, gpu.Value);
            }

            int gpuIndexOffset = 0;
            string runningPythonFilePath = GetRunningPythonPath(pythonFileName);

            do
            {
                int processIndex = DeepLearningProcessList.Count;

                Tuple<int, int> gpuInfo = GetGPUID(ref gpuIDList, ref gpuMemoryDic, ref gpuIndexOffset, threadMemorySize);
                DeepLearningProcess process = new DeepLearningProcess()
                {
                    ID = gpuInfo.Item1,
                    PythonPath = pythonPath,
                    RunningPythonFile = runningPythonFilePath,
                    SendName = "localhost",
                    SendPort = usePortList[processIndex].Item1,
                    ServerPort = usePortList[processIndex].Item2,
                    MemorySize = gpuInfo.Item2,
                    ParameterList = DeepLearningParameterList,
                    LogFolder = logFolder,
                    RegisterProcess = registerProcess,
                };

                DeepLearningProcessList.Add(process);

            } while (usePortList.Count > DeepLearningProcessList.Count && gpuMemoryDic.Count > 0);
        }

        /// <summary>
        /// Round-robin over the GPUs: each call charges threadMemorySize to one GPU. A GPU whose
        /// remainder drops below threadMemorySize is removed, and the offset is not advanced
        /// because the next GPU slides into the same index. Example: {0: 8000, 1: 4000} with 3000
        /// gives GPU 0 (5000 left, offset 1), then GPU 1 (1000 left, removed), then 1 % 1 = 0
        /// selects GPU 0 (2000 left, removed), which makes three processes.
        /// </summary>
        private Tuple<int, int> GetGPUID(ref List<int> idList, ref Dictionary<int, int> gpuMemoryDic, ref int indexOffset,
            int threadMemorySize)
        {
            // デバイス無しの場合
            if (DeepLearningProcessList.Count == 0 && idList.Count == 0)
                return new Tuple<int, int>(-1, 0);

            // GPUのメモリ使用量が多いIDから順に取り出す
            int idIndex = indexOffset % idList.Count;
            int gpuID = idList[idIndex];
            gpuMemoryDic[gpuID] -= threadMemorySize;

            // GPUのメモリを使い切ってたら、リストから削除し、次のIDを使う
            if (gpuMemoryDic[gpuID] < threadMemorySize)
            {
                idList.Remove(gpuID);
                gpuMemoryDic.Remove(gpuID);
            }
            else
                indexOffset = indexOffset + 1;

            return new Tuple<int, int>(gpuID, threadMemorySize);
        }

        /// <summary>
        /// A relative name is resolved against the folder of the executing assembly, not the
        /// current directory.
        /// </summary>
        private string GetRunningPythonPath(string path)
        {
            string result;

            if (Path.IsPathRooted(path))
                result = path;
            else
                result = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), path);

            return result;
        }

        /// <summary>
        /// Starts idle processes or stops the last started ones until the running count is
        /// targetCount. Returns true only on an exact match, e.g. a target of 4 with 3 configured
        /// processes returns false. Failures are collected in exList, not thrown.
        /// </summary>
        public bool RunProcess(out List<Exception> exList, int targetCount = 1)
        {
            exList = new List<Exception>();

            // 起動数が設定値よりも少ない場合
            if (runningProcessList.Count < targetCount)
                RunProcess_Main(ref exList, targetCount);

            // 起動数が設定値よりも多い場合
            else if (runningProcessList.Count > targetCount)
                StopProcess_Main(ref exList, targetCount);

            return runningProcessList.Count == targetCount;
        }

        /// <summary>
        /// Goes through the configured processes in order and skips those already running or
        /// disposed; a process whose Run failed was disposed by Run and is skipped on later calls.
        /// </summary>
        private void RunProcess_Main(ref List<Exception> exList, int targetCount)
        {
            foreach (var process in deepLearningProcessList)
            {
                if (runningProcessList.Count >= targetCount)
                    return;

                if (process.IsRunning || process.IsDisposed)
                    continue;

                Exception ex;

                if (process.Run(out ex))
                    runningProcessList.Add(process);

                else if (ex != null)
                    exList.Add(ex);
            }
        }

        /// <summary>
        /// Works backward from the end of the running list. Stop sends Exit and the process is
        /// dropped from the list without being disposed; if Stop throws, the process stays in the
        /// list and the index still moves on.
        /// </summary>
        private void StopProcess_Main(ref List<Exception> exList, int targetCount)
        {
            int index = runningProcessList.Count - 1;
            while (runningProcessList.Count > targetCount && runningProcessList.Count > 0 && index >= 0)
            {
                try
                {
                    runningProcessList[index].Stop();
                    runningProcessList.Remove(runningProcessList[index]);
                }
                catch (Exception ex)
                {
                    exList.Add(ex);
                }
                index--;
            }
        }

        /// <summary>
        /// Maps the data right away; processes started after this call get it on their command
        /// line, and processes already running do not.
        /// </summary>
        public void AddParameter(string identifier, string methodName, ref string parameterBase64)
        {
            var param = new DeepLearningParameter()
            {
                Identifier = identifier,
                MethodName = methodName,
            };

            param.MapParameter(ref parameterBase64);

            deepLearningParameterList.Add(param);
        }

        /// <summary>
        /// Borrows a free process, sends one Analyze, and returns the process; a false result is
        /// retried for up to three attempts in all, each possibly on a different process. Throws
        /// when no process can be had, which happens with no running processes or after Stop or
        /// Dispose.
        /// </summary>
        public bool Analyze(string key, int batchCount, string mapName, int mapSize, int[] imageWidth, int[] imageHeight,
            int numImage, int chCount, string type, int size, float scoreThresh = 0.01f, float splitFactor = 0.25f)
        {
            bool result = false;
            int retryCount = 0; //基本的にはありえないエラーを避けるためのフローなのでリトライ回数を三回に指定
            do
            {
                DeepLearningProcess process = GetDeepLearningProcess();

                if (process == null)
                    throw new Exception("Python process could not be obtained.");

                result = process.Analyze(key, batchCount, mapName, mapSize, imageWidth, imageHeight,
                    numImage, chCount, type, size, scoreThresh, splitFactor);

                ReleaseDeepLearningProcess(process);
                retryCount++;
            } while (result == false && retryCount < 3);

            return result;
        }

        private bool isStoping = false;
        /// <summary>
        /// Makes blocked and future GetDeepLearningProcess calls return null, so Analyze throws,
        /// and wakes every waiting caller; ResetStopFlag allows lending again. The Python processes
        /// keep running.
        /// </summary>
        public void Stop()
        {
            isStoping = true;
            
            lock (getProcessLockObj)
            {
                // Iterates over a copy because entries are removed inside the loop.
                foreach (var waitEvent in getProcessWaitEventList.ToList())
                {
                    waitEvent.Set();
                    waitEvent.Dispose();
                    getProcessWaitEventList.Remove(waitEvent);
                }
            }
        }

        public void ResetStopFlag() { isStoping = false; }

        /// <summary>
        /// Under the lock, takes the first running process not in use and marks it used; otherwise
        /// it queues a new event, blocks until a release, Stop or Dispose sets it, then scans
        /// again. ObjectDisposedException is ignored because the releaser disposes the event right
        /// after setting it, possibly before WaitOne is reached, and the loop simply retries.
        /// </summary>
        private DeepLearningProcess GetDeepLearningProcess()
        {
            DeepLearningProcess process = null;

            while (isDisposed == false && isStoping == false && process == null && runningProcessList.Count > 0)
            {
                AutoResetEvent waitEvent = null;

                lock (getProcessLockObj)
                {
                    foreach (var p in runningProcessList)
                    {
                        if (p.IsUsed == false)
                        {
                            process = p;
                            process.IsUsed = true;
                            break;
                        }
                    }

                    if (process == null && runningProcessList.Count > 0)
                    {
                        waitEvent = new AutoResetEvent(false);
                        getProcessWaitEventList.Add(waitEvent);

                    }
                }

                if (waitEvent != null)
                {
                    try
                    {
                        waitEvent.WaitOne();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }

            }

            return process;
        }

        /// <summary>
        /// Clears IsUsed and, for a live process, wakes one waiter. A dead process is retired if at
        /// least half the configured processes would still be running without it, and otherwise
        /// recycled and restarted. Example: with 4 configured and 3 running, (3-1) &gt;= 2.0
        /// retires it; with 2 running, 1 &lt; 2.0 restarts it. Returns whether the process is
        /// running afterwards.
        /// </summary>
        private bool ReleaseDeepLearningProcess(DeepLearningProcess process)
        {
            lock (getProcessLockObj)
            {
                process.IsUsed = false;

                if (process.IsRunning)
                {
                    ReleaseDeepLearningProcessOfRunning(process);
                    return process.IsRunning;
                }

                if ((runningProcessList.Count - 1) >= (DeepLearningProcessList.Count / 2.0))
                    ReleaseDeepLearningProcessOfStoped(process);
                else
                {
                    process.Recycle();

                    Exception ex;
                    process.Run(out ex);

                    // Run has already disposed the failed process, so it is only taken out of the
                    // running list here.
                    if (ex != null)
                    {
                        ReleaseDeepLearningProcessOfStoped(process);
                        return process.IsRunning;
                    }

                    ReleaseDeepLearningProcessOfRunning(process);
                }
            }

            return process.IsRunning;
        }

        /// <summary>
        /// Wakes exactly one waiter, which then scans again under the lock for a free process.
        /// </summary>
        private void ReleaseDeepLearningProcessOfRunning(DeepLearningProcess process)
        {
            if (getProcessWaitEventList.Count > 0)
            {
                var ev = getProcessWaitEventList[0];
                ev.Set();
                ev.Dispose();
                getProcessWaitEventList.Remove(ev);
            }
        }

        /// <summary>
        /// When no running process is left, every waiter is woken so its loop sees the empty list
        /// and returns null instead of blocking forever.
        /// </summary>
        private void ReleaseDeepLearningProcessOfStoped(DeepLearningProcess process)
        {
            process.Dispose();
            runningProcessList.Remove(process);

            if (runningProcessList.Count == 0)
            {
                foreach (var ev in getProcessWaitEventList)
                {
                    ev.Set();
                    ev.Dispose();
                }
                getProcessWaitEventList.Clear();
            }
        }
        #endregion

        #endregion

        #region IDispose Implementation
        private bool isDisposed = false;
        /// <summary>
        /// Waiters are woken first so their loops see isDisposed. Then each process gets Exit and
        /// is disposed, which kills any that are still running, and the parameter maps are released
        /// last.
        /// </summary>
        public void Dispose()
        {
            isDisposed = true;

            if (getProcessWaitEventList != null)
            {
                foreach (var ev in getProcessWaitEventList)
                {
                    ev.Set();
                    ev.Dispose();
                }
                getProcessWaitEventList = null;
            }

            if (deepLearningProcessList != null)
            {
                foreach (var p in deepLearningProcessList)
                {
                    p.Stop();
                    p.Dispose();
                }
                deepLearningProcessList = null;
            }

            if (deepLearningParameterList != null)
            {
                foreach (var mapData in deepLearningParameterList)
                {
                    mapData.Dispose();
                }
                deepLearningParameterList = null;
            }
        }
        #endregion
    }
    #endregion
}
