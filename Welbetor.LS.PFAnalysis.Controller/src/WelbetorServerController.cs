using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// Welbetorサーバ(リモート解析サーバ)との通信
    /// Written from its caller (WelbetorServerProvider) and the login setting it keeps
    /// (WelbetorServerLoginSetting: server name and session cookies). The server is an outside
    /// program reached over HTTP(S):
    ///   POST {server}/login                   form user, password; the session comes back as cookies
    ///   POST {server}/jobs                    an XML Job element (type, measurement, protocol); answers Job ID="..."
    ///   GET  {server}/jobs/{id}               Job Status="Waiting|Running|Completed|Failed|Cancelled" Count MaxCount Message ResultFolder
    ///   POST {server}/jobs/{id}/cancel
    ///   GET  {server}/jobs                    the jobs under way: AnalysisResultJob and TrainResultJob elements
    ///   GET  {server}/results                 the results that can be downloaded, in the same form
    ///   GET  {server}/results/{kind}/{id}     a zip of one result (kind analysis or train)
    /// A started job is followed by polling its status every second; the events report it.
    /// </summary>
    public class WelbetorServerController
    {
        #region イベント

        /// <summary>解析開始 (結果、解析フォルダ名)</summary>
        public event Action<bool, string> Started = (result, message) => { };

        /// <summary>進捗 (件数、総数、メッセージ)</summary>
        public event Action<int?, int?, string> ProgressChange = (count, maxCount, message) => { };

        /// <summary>解析終了 (結果、結果フォルダ)</summary>
        public event Action<bool, string> Complete = (result, message) => { };

        /// <summary>エラー発生</summary>
        public static event Action<HandledException> OccurredError = (ex) => { };

        /// <summary>モニタ完了 (解析中ジョブ、学習中ジョブ、結果、メッセージ)</summary>
        public event Action<List<AnalysisResultJob>, List<AnalysisResultJob>, bool, string> MonitorComplete = (analyze, train, result, message) => { };

        /// <summary>キャンセル完了 (結果、メッセージ)</summary>
        public event Action<bool, string> CancelComplete = (result, message) => { };

        #endregion

        /// <summary>
        /// Only these Status values end polling. Any other Status, including Waiting, Running or
        /// unknown text, keeps WatchJob polling. The comparison is ordinal and case-sensitive.
        /// </summary>
        private const string JobStatusCompleted = "Completed";
        private const string JobStatusFailed = "Failed";
        private const string JobStatusCancelled = "Cancelled";

        /// <summary>状態を問い合わせる間隔(ms)</summary>
        private const int PollingInterval = 1000;

        /// <summary>
        /// Guards currentSetting, currentJobID and isStop. StartJob and Stop touch them on the
        /// caller's thread; Finish touches them on the watcher thread.
        /// </summary>
        private readonly object lockObject = new object();
        private WelbetorServerLoginSetting currentSetting;
        private string currentJobID;
        private bool isStop;

        /// <summary>
        /// 初期化: 実行中のジョブの記録を消す
        /// </summary>
        public void Initialize()
        {
            lock (lockObject)
            {
                // After this, Stop sends no cancel. A watcher still running finds its ID no longer
                // current, so it leaves these fields alone but still raises Complete.
                currentSetting = null;
                currentJobID = null;
                isStop = false;
            }
        }

        #region ログイン

        /// <summary>
        /// サーバにログインする。成功時は、サーバ名、ユーザーとセッションのクッキーを返す。
        /// </summary>
        public Tuple<bool, WelbetorServerLoginSetting, string> Login(string serverURL, string user, string password)
        {
            var setting = new WelbetorServerLoginSetting { ServerName = serverURL == null ? "" : serverURL.TrimEnd('/'), UserID = user };
            if (!setting.CheckServerName())
            {
                return Tuple.Create(false, (WelbetorServerLoginSetting)null, "Server name must begin with http:// or https://.");
            }

            try
            {
                // Only this request gets a container owned by the caller, so only login keeps the
                // cookies the server sets.
                var cookies = new CookieContainer();
                // Escaping keeps '&', '=' and '+' in a user or password from breaking the form
                // fields. A null value counts as empty.
                string body = "user=" + Uri.EscapeDataString(user ?? "") + "&password=" + Uri.EscapeDataString(password ?? "");
                using (var response = Send(setting, cookies, "POST", "login", "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(body)))
                {
                    // GetCookies returns only the cookies that apply to the server URI. Each is
                    // kept as "name=value", which Send splits at the first '=', so a value that
                    // contains '=' survives.
                    foreach (Cookie cookie in cookies.GetCookies(new Uri(setting.ServerName)))
                    {
                        setting.CookieList.Add(cookie.Name + "=" + cookie.Value);
                    }
                }
                return Tuple.Create(true, setting, "Login Success");
            }
            catch (Exception ex)
            {
                // Any failure, including a non-success HTTP status raised by Send, becomes a false
                // result with the exception text and no setting.
                return Tuple.Create(false, (WelbetorServerLoginSetting)null, ex.Message);
            }
        }

        #endregion

        #region 解析の実行

        /// <summary>
        /// 解析を依頼する
        /// </summary>
        public void Analyze(WelbetorServerLoginSetting setting, string measurementFolder, string parentSessionID, string measurementHash,
            string relativeMetaDataPath, string relativeExMetaDataPath, string relativeExperimentInfoPath,
            AnalysisProtocol protocol, MeasurementBlock block, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, string analysisFolderName, string jobType)
        {
            var job = CreateMeasurementJob(jobType, parentSessionID, measurementFolder, measurementHash, relativeMetaDataPath, relativeExMetaDataPath, relativeExperimentInfoPath, protocol, block, analysisFolderName);
            StartJob(setting, job, analysisFolderName, null);
        }

        /// <summary>
        /// プレビュー解析を依頼する
        /// </summary>
        public void Preview(WelbetorServerLoginSetting setting, string measurementFolder, string parentSessionID, string measurementHash,
            string relativeMetaDataPath, string relativeExMetaDataPath, string relativeExperimentInfoPath,
            AnalysisProtocol protocol, MeasurementBlock block, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData, string analysisFolderName,
            bool simpleAnalysis, Action<object, EventArgs> oneFieldCompletedEvent)
        {
            var job = CreateMeasurementJob("Preview", parentSessionID, measurementFolder, measurementHash, relativeMetaDataPath, relativeExMetaDataPath, relativeExperimentInfoPath, protocol, block, analysisFolderName);
            // Only preview jobs carry SimpleAnalysis, as an attribute of the Job element.
            job.SetAttributeValue("SimpleAnalysis", simpleAnalysis);
            StartJob(setting, job, analysisFolderName, oneFieldCompletedEvent);
        }

        /// <summary>
        /// ゲートプレビュー解析を依頼する
        /// </summary>
        public void GatePreview(WelbetorServerLoginSetting setting, string measurementFolder, string parentSessionID, string measurementHash,
            string relativeMetaDataPath, string relativeExMetaDataPath, string relativeExperimentInfoPath,
            AnalysisProtocol protocol, MeasurementBlock block, MeasurementMetaData metaData, ExMeasurementMetaData exMetaData,
            Action<object, EventArgs> oneFieldCompletedEvent)
        {
            // Gate previews have no analysis folder, so the job carries an empty
            // AnalysisFolderName and Started reports null.
            var job = CreateMeasurementJob("GatePreview", parentSessionID, measurementFolder, measurementHash, relativeMetaDataPath, relativeExMetaDataPath, relativeExperimentInfoPath, protocol, block, null);
            StartJob(setting, job, null, oneFieldCompletedEvent);
        }

        /// <summary>
        /// 深層学習の学習を依頼する
        /// </summary>
        public void TrainDeepLearning(WelbetorServerLoginSetting setting, string trainDataPath, string parentSessionID, AnalysisProtocol protocol,
            string analysisFolderName, Action<object, EventArgs> oneFieldCompletedEvent)
        {
            var job = new XElement("Job",
                new XAttribute("Type", "TrainDeepLearning"),
                new XAttribute("ParentSessionID", parentSessionID ?? ""),
                new XAttribute("TrainDataPath", trainDataPath ?? ""),
                new XAttribute("AnalysisFolderName", analysisFolderName ?? ""),
                protocol.GetElement());
            StartJob(setting, job, analysisFolderName, oneFieldCompletedEvent);
        }

        /// <summary>
        /// 実行中のジョブを中止する。中止は状態の問い合わせで Complete(false) として届く。
        /// </summary>
        public void Stop()
        {
            WelbetorServerLoginSetting setting;
            string jobID;
            lock (lockObject)
            {
                isStop = true;
                setting = currentSetting;
                jobID = currentJobID;
            }
            // Nothing is cancelled when no job is recorded: none was started, it already finished,
            // or Initialize cleared it.
            if (setting == null || jobID == null) return;

            try
            {
                // The cancel is only a request. The watcher learns the outcome at its next poll
                // and reports it through Complete.
                Send(setting, null, "POST", "jobs/" + Uri.EscapeDataString(jobID) + "/cancel", null, null).Dispose();
            }
            catch (Exception ex)
            {
                RaiseError(ex);
            }
        }

        private static XElement CreateMeasurementJob(string jobType, string parentSessionID, string measurementFolder, string measurementHash,
            string relativeMetaDataPath, string relativeExMetaDataPath, string relativeExperimentInfoPath,
            AnalysisProtocol protocol, MeasurementBlock block, string analysisFolderName)
        {
            // Null strings become empty attributes and a missing block gives BlockID 0, so every
            // attribute is always sent. protocol must not be null, because GetElement is called on
            // it directly.
            return new XElement("Job",
                new XAttribute("Type", jobType ?? ""),
                new XAttribute("ParentSessionID", parentSessionID ?? ""),
                new XAttribute("MeasurementFolder", measurementFolder ?? ""),
                new XAttribute("MeasurementHash", measurementHash ?? ""),
                new XAttribute("MetaDataPath", relativeMetaDataPath ?? ""),
                new XAttribute("ExMetaDataPath", relativeExMetaDataPath ?? ""),
                new XAttribute("ExperimentInfoPath", relativeExperimentInfoPath ?? ""),
                new XAttribute("BlockID", block != null ? block.ID : 0),
                new XAttribute("AnalysisFolderName", analysisFolderName ?? ""),
                new XAttribute("UserMachineID", Environment.MachineName),
                protocol.GetElement());
        }

        /// <summary>
        /// ジョブを登録し、別スレッドで終了まで状態を問い合わせる
        /// </summary>
        private void StartJob(WelbetorServerLoginSetting setting, XElement job, string analysisFolderName, Action<object, EventArgs> oneFieldCompletedEvent)
        {
            string jobID;
            try
            {
                using (var response = Send(setting, null, "POST", "jobs", "application/xml", Encoding.UTF8.GetBytes(job.ToString(SaveOptions.DisableFormatting))))
                {
                    // The root element of the answer carries the new job's ID attribute.
                    jobID = (string)ReadXml(response).Attribute("ID");
                }
            }
            catch (Exception ex)
            {
                // A failed submit still raises Started(false) followed by Complete(false), the
                // same pair a running job produces. No watcher is started.
                RaiseError(ex);
                Started(false, analysisFolderName);
                Complete(false, ex.Message);
                return;
            }

            // The job is recorded before Started, so a Stop called from a Started handler already
            // finds it.
            lock (lockObject)
            {
                currentSetting = setting;
                currentJobID = jobID;
                isStop = false;
            }
            // Started is raised on the caller's thread before the watcher starts, so it always
            // comes before any ProgressChange or Complete of this job.
            Started(true, analysisFolderName);

            // This is a background thread, so an unfinished watch does not keep the process alive.
            // ProgressChange, the per-field callback and Complete are raised on this thread.
            var thread = new Thread(() => WatchJob(setting, jobID, oneFieldCompletedEvent)) { IsBackground = true };
            thread.Start();
        }

        private void WatchJob(WelbetorServerLoginSetting setting, string jobID, Action<object, EventArgs> oneFieldCompletedEvent)
        {
            // null means no count has been seen yet, so the first poll that carries a Count fires
            // the per-field callback.
            int? lastCount = null;
            while (true)
            {
                XElement status;
                try
                {
                    using (var response = Send(setting, null, "GET", "jobs/" + Uri.EscapeDataString(jobID), null, null))
                    {
                        status = ReadXml(response);
                    }
                }
                catch (Exception ex)
                {
                    // A single failed poll ends the watch, even though the job may still be
                    // running on the server.
                    RaiseError(ex);
                    Finish(jobID, false, ex.Message);
                    return;
                }

                string state = (string)status.Attribute("Status");
                int? count = (int?)status.Attribute("Count");
                int? maxCount = (int?)status.Attribute("MaxCount");
                // The message falls back to the Status text. Both counts are null when the server
                // omits them.
                ProgressChange(count, maxCount, (string)status.Attribute("Message") ?? state);
                // The callback fires once per change of Count, not once per field. For counts 0,
                // 0, 1, 3 it fires three times. A poll without Count fires nothing and resets the
                // comparison.
                if (oneFieldCompletedEvent != null && count.HasValue && count != lastCount)
                {
                    oneFieldCompletedEvent(this, EventArgs.Empty);
                }
                lastCount = count;

                if (state == JobStatusCompleted)
                {
                    // On success the Complete message is the server's ResultFolder, which may be
                    // null.
                    Finish(jobID, true, (string)status.Attribute("ResultFolder"));
                    return;
                }
                if (state == JobStatusFailed || state == JobStatusCancelled)
                {
                    Finish(jobID, false, (string)status.Attribute("Message") ?? state);
                    return;
                }
                Thread.Sleep(PollingInterval);
            }
        }

        private void Finish(string jobID, bool result, string message)
        {
            lock (lockObject)
            {
                // The record is cleared only when it still names this job, so a newer job started
                // meanwhile keeps its setting and ID for Stop.
                if (currentJobID == jobID)
                {
                    currentJobID = null;
                    currentSetting = null;
                }
            }
            // Complete is raised outside the lock, so handlers run without holding lockObject.
            Complete(result, message);
        }

        #endregion

        #region 結果の取得

        /// <summary>
        /// ダウンロードできる解析結果と学習結果の一覧
        /// </summary>
        public Tuple<List<AnalysisResultJob>, List<AnalysisResultJob>, bool, string> GetDownloadItemList(WelbetorServerLoginSetting setting)
        {
            try
            {
                using (var response = Send(setting, null, "GET", "results", null, null))
                {
                    var lists = ReadJobLists(ReadXml(response));
                    return Tuple.Create(lists.Item1, lists.Item2, true, "");
                }
            }
            catch (Exception ex)
            {
                RaiseError(ex);
                // On failure both lists are empty, never null, and come with false and the
                // exception text.
                return Tuple.Create(new List<AnalysisResultJob>(), new List<AnalysisResultJob>(), false, ex.Message);
            }
        }

        /// <summary>
        /// 結果をダウンロードして展開する。解析結果は元の測定データの PFAnalysis に、学習結果は作業フォルダに
        /// 置き、(結果名、ID、展開したファイルと最後に展開先フォルダ) を返す。
        /// </summary>
        public Tuple<List<Tuple<string, long, List<string>>>, bool, string> Download(WelbetorServerLoginSetting setting, long[] analysisIDs, long[] deepIDs, bool isOverwrite)
        {
            var result = new List<Tuple<string, long, List<string>>>();
            try
            {
                // When the list cannot be fetched, its lists are empty, so every result falls back
                // to the work folder and the kind_id name.
                var available = GetDownloadItemList(setting);
                foreach (var id in analysisIDs)
                {
                    // IDs are matched as decimal text against the server's ID strings.
                    var job = available.Item1.FirstOrDefault(item => item.ID == id.ToString());
                    // Analysis results go under the measurement's PF_Analysis folder when the
                    // server reports its original path, and otherwise under the user work folder.
                    string baseFolder = job != null && !string.IsNullOrEmpty(job.UserOriginalPath)
                        ? Path.Combine(job.UserOriginalPath, MeasurementFolderUtil.PF_Analysis)
                        : Path.Combine(FolderUtil.UserWork, "ServerResult");
                    result.Add(DownloadOne(setting, "analysis", id, job, baseFolder, isOverwrite));
                }
                foreach (var id in deepIDs)
                {
                    var job = available.Item2.FirstOrDefault(item => item.ID == id.ToString());
                    result.Add(DownloadOne(setting, "train", id, job, Path.Combine(FolderUtil.UserWork, "ServerTrain"), isOverwrite));
                }
                return Tuple.Create(result, true, "");
            }
            catch (Exception ex)
            {
                RaiseError(ex);
                // Results downloaded before the failure are still returned, together with false.
                return Tuple.Create(result, false, ex.Message);
            }
        }

        private Tuple<string, long, List<string>> DownloadOne(WelbetorServerLoginSetting setting, string kind, long id, AnalysisResultJob job, string baseFolder, bool isOverwrite)
        {
            // For example, Keyword "A" gives folder "A". With no keyword, kind train and id 42
            // give "train_42".
            string name = job != null && !string.IsNullOrEmpty(job.Keyword) ? job.Keyword : kind + "_" + id;
            string folder = Path.Combine(baseFolder, name);
            if (Directory.Exists(folder) && !isOverwrite)
            {
                // Without overwrite, an existing folder is kept and the id is appended, for
                // example "A" becomes "A_42". The suffixed folder is used whether or not it
                // already exists.
                folder = Path.Combine(baseFolder, name + "_" + id);
            }
            Directory.CreateDirectory(folder);

            // The GUID keeps parallel downloads of the same result from sharing a temp file. The
            // file is deleted in finally, also when a step fails.
            string zipPath = Path.Combine(Path.GetTempPath(), "WelbetorServer_" + kind + "_" + id + "_" + Guid.NewGuid().ToString("N") + ".zip");
            try
            {
                using (var response = Send(setting, null, "GET", "results/" + kind + "/" + id, null, null))
                using (var stream = response.GetResponseStream())
                using (var file = File.Create(zipPath))
                {
                    stream.CopyTo(file);
                }

                var files = new List<string>();
                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    // Entries with an empty Name are directory entries. Folders are created from
                    // the file paths instead.
                    foreach (var entry in archive.Entries.Where(item => item.Name != ""))
                    {
                        string target = Path.GetFullPath(Path.Combine(folder, entry.FullName));
                        // Entries outside the result folder are not extracted.
                        if (!target.StartsWith(Path.GetFullPath(folder), StringComparison.OrdinalIgnoreCase)) continue;
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                        files.Add(target);
                    }
                }
                // The result folder is always the last entry, after the extracted files.
                files.Add(folder);
                return Tuple.Create(name, id, files);
            }
            finally
            {
                if (File.Exists(zipPath)) File.Delete(zipPath);
            }
        }

        /// <summary>
        /// 実行中のジョブの一覧を取得し、MonitorComplete で知らせる
        /// </summary>
        public void Monitor(WelbetorServerLoginSetting setting, bool isTrainOnly)
        {
            // This runs on a background thread. MonitorComplete is raised there exactly once, on
            // success or failure.
            new Thread(() =>
            {
                try
                {
                    using (var response = Send(setting, null, "GET", "jobs", null, null))
                    {
                        var lists = ReadJobLists(ReadXml(response));
                        // isTrainOnly empties only the analysis list; training jobs are always
                        // reported.
                        MonitorComplete(isTrainOnly ? new List<AnalysisResultJob>() : lists.Item1, lists.Item2, true, "");
                    }
                }
                catch (Exception ex)
                {
                    RaiseError(ex);
                    MonitorComplete(new List<AnalysisResultJob>(), new List<AnalysisResultJob>(), false, ex.Message);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// ジョブを中止し、CancelComplete で知らせる
        /// </summary>
        public void Cancel(WelbetorServerLoginSetting setting, string[] analyzeJobNumbers, string[] trainJobNumbers)
        {
            new Thread(() =>
            {
                var failed = new List<string>();
                // Null arrays count as empty. Each ID is cancelled on its own, so one failure does
                // not stop the rest.
                foreach (var id in (analyzeJobNumbers ?? new string[0]).Concat(trainJobNumbers ?? new string[0]))
                {
                    try
                    {
                        Send(setting, null, "POST", "jobs/" + Uri.EscapeDataString(id) + "/cancel", null, null).Dispose();
                    }
                    catch (Exception ex)
                    {
                        RaiseError(ex);
                        failed.Add(id);
                    }
                }
                // The result is true only when every cancel went through; otherwise the failed IDs
                // are listed, for example "Cancel failed: 12,15". With no IDs it reports true.
                CancelComplete(failed.Count == 0, failed.Count == 0 ? "" : "Cancel failed: " + string.Join(",", failed));
            }) { IsBackground = true }.Start();
        }

        #endregion

        #region 通信

        /// <summary>
        /// 要求を送り応答を返す。セッションのクッキーを付け、cookies が渡されたときは応答のクッキーを受け取る。
        /// 成功以外の応答は WebException になる。
        /// </summary>
        private static HttpWebResponse Send(WelbetorServerLoginSetting setting, CookieContainer cookies, string method, string relativePath, string contentType, byte[] body)
        {
            // relativePath must already be escaped; the callers escape job IDs.
            var uri = new Uri(setting.ServerName.TrimEnd('/') + "/" + relativePath);
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            // A container must be set for the session cookies to be sent. When none is passed,
            // this one is dropped with the request, along with any cookies in the response.
            request.CookieContainer = cookies ?? new CookieContainer();
            foreach (var cookie in setting.CookieList)
            {
                int index = cookie.IndexOf('=');
                // Entries with no name before '=' are skipped.
                if (index > 0)
                {
                    request.CookieContainer.Add(uri, new Cookie(cookie.Substring(0, index), cookie.Substring(index + 1)));
                }
            }
            if (setting.CheckOreOreShoumei())
            {
                // 既定のサーバ(https://localhost)は自己署名証明書
                request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            }
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            else if (method == "POST")
            {
                // A POST without a body, such as a cancel, still sends Content-Length: 0.
                request.ContentLength = 0;
            }
            // GetResponse throws WebException for non-success status codes. The caller owns the
            // response and must dispose it.
            return (HttpWebResponse)request.GetResponse();
        }

        private static XElement ReadXml(HttpWebResponse response)
        {
            using (var stream = response.GetResponseStream())
            {
                return XElement.Load(stream);
            }
        }

        private static Tuple<List<AnalysisResultJob>, List<AnalysisResultJob>> ReadJobLists(XElement root)
        {
            // Elements are matched by local name at any depth, so the server's namespace and
            // nesting do not matter.
            var analysis = root.Descendants().Where(item => item.Name.LocalName == AnalysisResultJob.Element_Name).Select(AnalysisResultJob.GetInstance).ToList();
            var train = root.Descendants().Where(item => item.Name.LocalName == AnalysisResultJob.Element_Name_Train).Select(AnalysisResultJob.GetInstance).ToList();
            return Tuple.Create(analysis, train);
        }

        /// <summary>
        /// OccurredError is static, so errors from every instance reach the same handlers.
        /// </summary>
        private static void RaiseError(Exception ex)
        {
            OccurredError((HandledException)AlarmInfoDictionary.GetLogObject(LogDefineEnum.ANALYSIS_SERVER_ERROR, ex));
        }

        #endregion
    }
}
