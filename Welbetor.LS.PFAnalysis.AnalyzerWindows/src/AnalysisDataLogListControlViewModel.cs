/*
 * Shows the log entries recorded for the analysis currently on screen. Two events trigger a
 * refresh: a change of analysis data, or a normal-mode analysis run completing. Each refresh
 * clears the list. If the program is idle and the folders are not in preview, a BackgroundWorker
 * started from a thread-pool item then reads every "<analysis folder name>_*.txt" file in the log
 * folder. Text lines are joined into single XML elements, and the element name picks a converter
 * from logElementConvertDic that builds a LogItemViewModel. isStop, isRunning and autoResetEvent
 * coordinate the two sides: a new refresh or Dispose sets isStop and blocks until the running load
 * signals that it has finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Keeps its entries through the base class's ClearLog and AddLog. Initialize must run before
    /// any provider event arrives, because the handlers use the worker it creates.
    /// </summary>
    public class AnalysisDataLogListControlViewModel : LogListControlViewModel
    {
        #region AnalysisLogファイル関連

        /// <summary>
        /// RootElementを変える場合はこちらも変更が必要
        /// </summary>
        public static Dictionary<string, Func<XElement,LogItemViewModel>> logElementConvertDic = new Dictionary<string, Func<XElement, LogItemViewModel>>() {
            {typeof(CautionLog).Name, ConvertCautionLog},
            { typeof(ErrorLog).Name, ConvertErrorLog},
            { typeof(HandledException).Name, ConvertHandledException},
            {typeof(OperationLog).Name, ConvertOperationLog},
        };

        #region Convert
        /// <summary>
        /// TimeStamp and Code are required attributes, since reading .Value on a missing one
        /// throws. The Code is appended to the title, so Title "X" with Code "100" becomes
        /// "X(100)". The text comes from &lt;Message&gt;; &lt;Information&gt; is ignored, and a
        /// missing &lt;Title&gt; or &lt;Message&gt; becomes an empty string.
        /// </summary>
        private static LogItemViewModel ConvertCautionLog(XElement element)
        {
            /// <CautionLog TimeStamp="2017/11/06 11:02:53 +09:00" Code="100" >
            ///    <Title>出力ファイル無し</Title>
            ///    <Message>指示値フォルダ直下にTrueValue.txtが存在しません。</Message>
            ///     <Information></Information>
            /// </CautionLog>

            var timeStampStr = element.Attribute("TimeStamp").Value;
            var title = element.Element("Title") != null ? element.Element("Title").Value : "";
            var code = element.Attribute("Code").Value;
            var information = element.Element("Message") != null ? element.Element("Message").Value : "";
            return new LogItemViewModel() { TimeStamp = DateTimeOffset.Parse(timeStampStr), Level = LogKindEnum.Caution, Title = title + $"({code})", Message = information };

        }
        /// <summary>
        /// Same inputs as the caution converter, but the code is prefixed in brackets: Code "801"
        /// with Title "X" gives "[801] X". A missing &lt;Title&gt; leaves just "[801] ".
        /// </summary>
        private static LogItemViewModel ConvertErrorLog(XElement element)
        {
            /// <ErrorLog TimeStamp="2017/11/06 11:02:53 +09:00" Code="101">
            ///     <Message>
            ///       指示値フォルダ直下にTrueValue.txtが存在しません。
            ///   </Message>
            ///   <Information></Information>
            /// </ErrorLog>

            var timeStampStr = element.Attribute("TimeStamp").Value;
            var title = element.Element("Title") != null ? element.Element("Title").Value : "";
            var code = element.Attribute("Code").Value;
            var information = element.Element("Message") != null ? element.Element("Message").Value : "";
            return new LogItemViewModel() { TimeStamp = DateTimeOffset.Parse(timeStampStr), Level = LogKindEnum.Error, Title = "[" + code + "] " + title, Message = information };
        }
        /// <summary>
        /// Unlike the other converters, Code is optional here. The title is always "Internal
        /// error", prefixed with "[806] " only when a Code is present. The message joins
        /// Information and InnerException as "Information(InnerException)"; with both missing it
        /// becomes "Exception()".
        /// </summary>
        private static LogItemViewModel ConvertHandledException(XElement element)
        {
            var timeStampStr = element.Attribute("TimeStamp").Value;
            string code = null;
            if (element.Attribute("Code") != null)
            {
                code = element.Attribute("Code").Value;
            }

            var information = element.Element("Information") == null ? "Exception" : element.Element("Information").Value;
            var message = element.Element("InnerException") == null ? "" : element.Element("InnerException").Value;



            return new LogItemViewModel() { TimeStamp = DateTimeOffset.Parse(timeStampStr), Title = (code != null ? $"[{code}] " : "") + "Internal error", Level = LogKindEnum.Error, Message = $"{information}({message})" };
        }
        /// <summary>
        /// Title is left unset. Without a Kind attribute the level is Message.
        /// </summary>
        private static LogItemViewModel ConvertOperationLog(XElement element)
        {
            /// kind="SingleRun開始"などから
            ///LogCategoryDicも兼ねて何を表示すべきか判定可能。本素材では判定が必要。

            var timeStampStr = element.Attribute("TimeStamp").Value;
            var kind = element.Attribute("Kind");
            // The Kind text must be an exact LogKindEnum member name, or Enum.Parse throws. The
            // parsed value must also be a key in AlarmInfoDictionary.LogCategoryDic, or the
            // indexer throws.
            LogKindEnum level = kind == null ? LogKindEnum.Message : AlarmInfoDictionary.LogCategoryDic[(LogKindEnum)Enum.Parse(typeof(LogKindEnum), kind.Value)];
            var information = element.Element("Information") == null ? "" : element.Element("Information").Value;

            return new LogItemViewModel() { TimeStamp = DateTimeOffset.Parse(timeStampStr), Level = level, Message = information };
        }
        #endregion

        #endregion

        #region Provider

        /// <summary>
        /// These three properties read AppProvider.Current on every access. Initialize and Dispose
        /// attach and detach handlers through them, so detaching only works if they return the same
        /// provider objects both times.
        /// </summary>
        public SoftwareStatusProvider StatusProvider
        {
            get
            {
                return AppProvider.Current.StatusProvider;
            }
        }

        public SingleAnalysisProvider Analyzer
        {
            get
            {
                return AppProvider.Current.Analyzer;
            }
        }

        public WindowItemProvider WindowItemProvider
        {
            get
            {
                return AppProvider.Current.WindowItem;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// The worker is created before the event subscriptions, so a handler never finds it null.
        /// </summary>
        public override void Initialize()
        {
            InitializeWorker();

            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData += AnalysisData_ChangeAnalysisData;
            Analyzer.Complete += Analyzer_Complete;

        }

        BackgroundWorker worker;
        void InitializeWorker()
        {
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }

        /// <summary>
        /// Only runs in Normal mode refresh the list; completions in any other mode leave it
        /// unchanged.
        /// </summary>
        private void Analyzer_Complete(AnalysisJobProvider sender, bool arg1, AnalysisJobProvider.Mode mode, string arg2)
        {
            if (mode != AnalysisJobProvider.Mode.Normal)
            {
                return;
            }
            UpdateAnalysisLog();
        }

        private void AnalysisData_ChangeAnalysisData(AnalysisDataProvider obj)
        {
            UpdateAnalysisLog();
        }

        /// <summary>
        /// isStop is polled by the reading iterators between files and lines. isRunning is set just
        /// before a load is queued and cleared only in worker_RunWorkerCompleted.
        /// </summary>
        bool isStop = false;
        volatile bool isRunning = false;

        /// <summary>
        /// When a load is still running, this method sets isStop and blocks the calling thread on
        /// autoResetEvent until worker_RunWorkerCompleted signals it. Only then is isStop cleared,
        /// ready for the next load.
        /// </summary>
        private void UpdateAnalysisLog()
        {
            if (isRunning)
            {
                isStop = true;
                autoResetEvent.WaitOne();
            }

            isStop = false;

            // The list is cleared in both branches, so a busy or operating program leaves it
            // empty; the log is read once the analysis data is idle on screen.
            if (!StatusProvider.IsIdle)
            {
                ClearLog();
                return;
            }

            ClearLog();

            //isPreviewがfalseならロード。

            if (WindowItemProvider.ViewMeasurement.Folders.IsPreview != null
            && !WindowItemProvider.ViewMeasurement.Folders.IsPreview.Value && !isDisposing)
            {
                // worker_RunWorkerCompleted sets the event even when nobody is waiting, which
                // leaves it signaled. Resetting here keeps a later WaitOne from returning while
                // this new load is still running.
                autoResetEvent.Reset();
                isRunning = true;
                // RunWorkerAsync is called from a thread-pool item. DoWork then runs
                // LoadAnalysisDataLog, and completion clears isRunning.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(context =>
                {
                    worker.RunWorkerAsync();

                }));
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            LoadAnalysisDataLog();
        }

        /// <summary>
        /// BackgroundWorker raises RunWorkerCompleted even when DoWork throws, passing the
        /// exception in e.Error. So isRunning is cleared and any waiter released either way.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            isRunning = false;
            autoResetEvent.Set();
        }


        /// <summary>
        /// Log files are matched by the last segment of AnalysisFolder. For example, an
        /// AnalysisFolder ending in "\Trend" gives the pattern "Trend_*.txt", searched in
        /// Folders.Log. Directory.EnumerateFiles throws if that folder does not exist.
        /// </summary>
        private void LoadAnalysisDataLog()
        {
            /// <Root>
            ///  <AnalysisLog RootFolder="D:\Data\Sample\Analysis\Trend">
            ///  <LoadingLog TimeStamp="2017/08/09 14:54:45 +09:00" Path="D:\Data\Sample" />
            ///  <OperationLog TimeStamp="2017/08/09 14:54:46 +09:00" Type="InitializeAnalysisEnd" />
            ///  <OperationLog TimeStamp="2017/08/09 14:54:46 +09:00" Type="RunEnd" />
            ///  </AnalysisLog>
            ///  
            ///  <CautionLog TimeStamp="2017/11/06 11:02:53 +09:00"  Code="100">
            ///    <Title>出力ファイル無し</Title>
            ///    <Message>指示値フォルダ直下にTrueValue.txtが存在しません。</Message>
            ///  </CautionLog>
            /// 
            ///  <ErrorLog TimeStamp="2017/11/06 11:02:53 +09:00" Code="801">
            ///    <Title>XMLパースエラー</Title>
            ///    <Message>
            ///       指示値フォルダ直下にTrueValue.txtが存在しません。
            ///   </Message>
            ///  </ErrorLog>
            ///  
            ///  <HandledException TimeStamp="2017/12/12 12:06:57 +09:00" Code="806">
            ///    <Information>ウィンドウの内部処理でエラー</Information>
            ///    <InnerException>SD4:userVariableList:UserVariable(INTEGER) not found</InnerException>
            ///  </HandledException>
            /// </Root>

            var folder = WindowItemProvider.ViewMeasurement.Folders.Log;
            var analysisName = new DirectoryInfo(WindowItemProvider.ViewMeasurement.AnalysisData.AnalysisFolder).Name;
            var logFiles = Directory.EnumerateFiles(folder, $"{analysisName}_*.txt");
            // The result is a lazy iterator, so no file is opened yet. Reading and parsing happen
            // as the foreach inside the action passed to ExecInSTAThread enumerates it, and each
            // item is added as it is produced.
            var logs = ExtractAnalysisLogFiles(logFiles);

            ViewModelBase.ExecInSTAThread(new Action(() =>
            {
                foreach (var log in logs)
                {
                    AddLog(log);
                }
            }));
        }

        /// <summary>
        /// Files are read one after another, checking isStop before each. Items a file has already
        /// yielded stay in the list.
        /// </summary>
        private IEnumerable<LogItemViewModel> ExtractAnalysisLogFiles(IEnumerable<string> logFiles)
        {
            //分析ログを読み込み、<root>から抽出した文字列から解析

            foreach (var file in logFiles)
            {
                if (isStop) break;

                foreach (var log in ExtractAnalysisLog(file))
                {
                    yield return log;
                }
            }
        }

        /// <summary>
        /// If the file cannot be opened, the exception is swallowed and the file yields nothing.
        /// </summary>
        private IEnumerable<LogItemViewModel> ExtractAnalysisLog(string path)
        {
            FileStream fs = null;
            StreamReader sr = null;

            try
            {
                fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);

            }
            catch
            {

            }
            

            if (fs != null && sr != null)
            {


                // Each pass of this loop reads one XML element, which may span several lines, and
                // yields at most one item.
                while (!sr.EndOfStream)
                {
                    if (isStop) break;

                    /// <OperationLog TimeStamp="2017/07/29 15:23:00 +09:00" Kind="SingleRun開始" Message="SingleRunを開始しました" Information="" />
                    /// <OperationLog TimeStamp="2017/07/29 15:23:01 +09:00" Kind="SingleRun終了" Message="SingleRunが終了しました" Information="" />
                    /// 上記は一行内に全部出力されている。一方でcautionとerror関係は要素に直すと
                    ///  <CautionLog TimeStamp="2017/11/06 11:02:53 +09:00"  Code="100">
                    ///    <Title>出力ファイル無し</Title>
                    ///    <Message>指示値フォルダ直下にTrueValue.txtが存在しません。</Message>
                    ///  </CautionLog>

                    var line = sr.ReadLine();

                    // Lines are appended with no separator until the last one read contains "</"
                    // or "/>" and ends with '>'. A single-line "<OperationLog ... />" meets this
                    // at once, so the inner loop does not run.
                    var builder = new StringBuilder(line);
                    while (line != null && (!line.Contains("</") && !line.Contains("/>")) || line.Last() != '>')
                    {
                        line = sr.ReadLine();
                        builder.Append(line);
                    }

                    // Malformed text makes XElement.Parse throw. That exception is not caught here
                    // and ends the enumeration.
                    var element = XElement.Parse(builder.ToString());

                    // Elements whose name has no converter are skipped, such as AnalysisLog or
                    // LoadingLog in the sample above.
                    if (logElementConvertDic.ContainsKey(element.Name.LocalName))
                    {
                        LogItemViewModel logItem = null;
                        // A converter's exception is rethrown unchanged, ending the enumeration of
                        // this and any later file.
                        try
                        {
                            logItem = logElementConvertDic[element.Name.LocalName](element);
                        }
                        catch
                        {

                            throw;
                        }
                        if (logItem != null)
                        {
                            yield return logItem;
                        }
                    }
                }
            }
            
            
            // Reached once the loop ends, either because the stream ran out or because isStop
            // broke it.
            if (sr != null) sr.Dispose();
            if (fs != null) fs.Dispose();
        }
        #endregion


        /// <summary>
        /// Signaled by worker_RunWorkerCompleted and awaited by UpdateAnalysisLog and Dispose.
        /// isDisposing stops UpdateAnalysisLog from queuing new loads.
        /// </summary>
        AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        bool isDisposing = false;
        /// <summary>
        /// isDisposing is set first, so a refresh arriving during teardown queues nothing. The
        /// method then waits for any running load before detaching and disposing the worker and the
        /// event, and finally unsubscribes from the providers.
        /// </summary>
        public override void Dispose()
        {
            isDisposing = true;
            if (isRunning)
            {
                isStop = true;
                autoResetEvent.WaitOne();
            }

            worker.DoWork -= new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            worker.Dispose();
            worker = null;

            autoResetEvent.Dispose();


            WindowItemProvider.ViewMeasurement.AnalysisData.ChangeAnalysisData -= AnalysisData_ChangeAnalysisData;
            Analyzer.Complete -= Analyzer_Complete;
        }
    }
}
