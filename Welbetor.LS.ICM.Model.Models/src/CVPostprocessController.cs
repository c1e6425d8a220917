/*
 * Drives the external CV post-processor through the shared CVPPRefObjectAccessor singleton.
 * Initialize detects whether it is installed and either attaches to a running instance or starts
 * one. Validate checks a post-process setting before a measurement, AddJob writes a timestamped
 * parameter file into the measurement folder and queues it, and ChangeStatus suspends or resumes
 * processing. Nearly every public call first goes through CheckAccessorStatus, which reconnects
 * when the link is down and records the outcome in isAvailablePostprocess. When a job asks for
 * synchronization, AddJob blocks the calling thread in SyncJob, polling once a second and
 * reporting progress through the caller's callback until the job leaves the queue, the link fails
 * or IsStop is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Welbetor.LS.CVPP.CVPPSchema;
using Welbetor.LS.CVPP.MeasurementIPCModel;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using MeasurementIPCModel = Welbetor.LS.CVPP.MeasurementIPCModel;
using AnalysisProtocolInfo = Welbetor.LS.ICM.Models.ModelData.Data.AnalysisProtocolInfo;
using AnalysisProtocol = Welbetor.LS.CVPP.CVPPSchema.AnalysisProtocol;

namespace Welbetor.LS.ICM.Model.Models
{
    public class CVPostprocessController
    {
        /// <summary>
        /// Passed unchanged as the timeout argument of RunPostProcessor in Initialize.
        /// </summary>
        private const int run_exe_timeout = 5;
        /// <summary>
        /// Pause between polls in SyncJob, in milliseconds.
        /// </summary>
        private const int job_check_time_ms = 1000;

        private const string mrf_file_name = "MeasurementDetail.mrf";
        /// <summary>
        /// Suffix of the generated parameter file name; CreatePostProcessParameter prefixes it with
        /// a timestamp, giving names of the form yyyyMMddhhmmss_CQTemplate.ppp.
        /// </summary>
        private const string postprocess_parametar_file_name = "CQTemplate.ppp";
        private const string postprocess_file_name = "PostProcess.ppf";

        private const string error_failed_access_CVPostProcessor = "Failed to access CV PostProcessor";
        private const string error_parameter_does_not_exist = "Parameter does not exist";
        private const string error_destination_is_not_absolute_path = "The destination is not an absolute path";
        private const string error_measurement_data_can_not_be_moved_to_the_saving_folder = "Measurement data can not be moved to the saving folder";
        private const string error_analysis_software_not_found = "Analysis software is not found";
        private const string error_analysis_protocol_not_set = "Analysis protocol is not set";
        /// <summary>
        /// Appended to the missing protocol's name, so a missing protocol called Nuclei yields
        /// "Nuclei analysis protocol not found".
        /// </summary>
        private const string error_analysis_protocol_not_found_suffix = " analysis protocol not found";

        #region Property

        /// <summary>
        /// Reads the singleton again on each access, so every controller instance talks to the same
        /// accessor and shares its suspend state and job queue.
        /// </summary>
        CVPPRefObjectAccessor Accessor => CVPPRefObjectAccessor.Instance;

        /// <summary>
        /// Written only by Initialize, so it stays false until Initialize has run; no other method
        /// consults it.
        /// </summary>
        public bool IsInstallede { get { return isInstallede; } }
        /// <summary>
        /// Reflects the most recent connection check, because CheckAccessorStatus overwrites it
        /// each time it runs.
        /// </summary>
        public bool IsAvailablePostprocess { get { return isAvailablePostprocess; } }
        /// <summary>
        /// SyncJob polls this on each iteration. Nothing here resets it, so once it is true every
        /// later synchronous wait ends at once until a caller clears it.
        /// </summary>
        public bool IsStop { get { return isStop; } set { isStop = value; } }
        public bool IsActiveWindow { get { return isActiveWindow; } set { isActiveWindow = value; } }
        /// <summary>
        /// Returns zero when the connection check fails, so 0 can mean either an empty queue or no
        /// connection.
        /// </summary>
        public int WorkJobCount { get { return CheckAccessorStatus() ? Accessor.WorkJobCount : 0; } }

        #endregion

        private bool isInstallede;
        private bool isAvailablePostprocess;
        private bool isStop;
        private bool isActiveWindow;

        /// <summary> 初期化 </summary>
        public void Initialize(bool resetMode = true)
        {
            this.isInstallede = Accessor.IsInstalled;
            // When the post-processor is not installed, isAvailablePostprocess is left untouched.
            if (this.isInstallede)
            {
                // If it is already running and resetMode is set, the ForceNormal request reaches
                // ChangeStatus's last branch, which resumes every outstanding suspend. If it is
                // not running, the availability flag becomes whatever starting the executable
                // reports.
                if (Accessor.IsAvailable)
                {
                    // CVPostProcessorが起動しており使用可
                    this.isAvailablePostprocess = true;
                    // Modeをアクティブに変更
                    if (resetMode) this.ChangeStatus(CVPPMode.ForceNormal);
                }
                else
                {
                    // CVPostProcessorを起動し、成否を取得
                    this.isAvailablePostprocess = Accessor.RunPostProcessor(run_exe_timeout);
                }
            }
        }

        /// <summary>
        /// CVPPとの接続状態を確認する
        /// </summary>
        private bool CheckAccessorStatus()
        {
            // CVPostProcessor更新
            var result = new ResultObj() { Result = true };
            // A refresh is attempted only when the accessor reports itself unavailable; a
            // connected accessor is used as is.
            if (!Accessor.IsAvailable)
            {
                result = Accessor.UpdateRefObject();
            }
            // Both conditions must hold: a refresh that reports success but still leaves the
            // accessor unavailable counts as a failure.
            this.isAvailablePostprocess = result.Result && Accessor.IsAvailable;
            return this.isAvailablePostprocess;
        }

        /// <summary>
        /// 解析装置の有無を取得する
        /// </summary>
        public bool ExistsAnalysisDevices()
        {
            return CheckAccessorStatus() ? Accessor.ExistsAnalysisDevices() : false;
        }

        /// <summary>
        /// 解析プロトコル一覧を取得する
        /// </summary>
        public List<AnalysisProtocolInfo> GetAnalysisProtocol()
        {
            // Returns null when the connection fails, but an empty list when the query fails or
            // returns data of another type; ValidateAnalysis treats null as every protocol being
            // missing.
            if (!CheckAccessorStatus())
            {
                return null;
            }
            var result = Accessor.GetAnalysisProtocols();
            var convResult = new List<AnalysisProtocolInfo>();

            // The type check guards the cast; name, user and date are then copied field by field
            // into the application's own AnalysisProtocolInfo type.
            if (result.Result && result.Data is MeasurementIPCModel.AnalysisProtocolInfo[])
            {
                foreach (MeasurementIPCModel.AnalysisProtocolInfo item in result.Data as MeasurementIPCModel.AnalysisProtocolInfo[])
                {
                    var info = new AnalysisProtocolInfo()
                    {
                        Name = item.Name,
                        User = item.User,
                        Date = item.Date
                    };
                    convResult.Add(info);
                }
            }

            return convResult;
        }

        // 後処理パラメータバリデーション
        public Tuple<bool, string> Validate(string experimentFolder, CVPPPostProcess parameter)
        {
            // With no post-process setting there is nothing to check, so this passes with a null
            // message rather than the empty string used on other success paths.
            if (parameter is null)
                return new Tuple<bool, string>(true, null);
            if (!CheckAccessorStatus())
            {
                return new Tuple<bool, string>(false, error_failed_access_CVPostProcessor);
            }
            var result = new Tuple<bool, string>(true, "");
            if (parameter.HasMoveAction)
            {
                // 移動操作がある場合移動操作指定フォルダを検証
                result = ValidateMoveAction(experimentFolder, parameter);
            }
            // Analysis is checked only after the move check passes, so the caller only ever sees
            // the first failure's message.
            if (result.Item1 && parameter.ToAnalysis)
            {
                // ステップ移動操作指定フォルダの検証に通ったあとで、解析ソフト送信指定を検証
                result = ValidateAnalysis(parameter);
            }
            return result;
        }

        private Tuple<bool, string> ValidateMoveAction(string experimentFolder, CVPPPostProcess parameter)
        {
            // setAnalysisProtocol is false here, so the accessor validates paths and the file
            // operation with an empty protocol list; protocols are checked separately in
            // ValidateAnalysis.
            var cvppParameter = CreateCVPPParameter(experimentFolder, parameter, false);
            var result = Accessor.ValidateParameter(cvppParameter);
            if (result.Result)
            {
                // 移動元フォルダと保存先フォルダが異なることをチェックするように変更
                var experimentFolderFix = experimentFolder.TrimEnd(new char[] { '\\', ' ' });
                var destinationFix = cvppParameter.DestinationPath.TrimEnd(new char[] { '\\', ' ' });
                // Trailing backslashes and spaces are trimmed so that "D:\Exp\" and "D:\Exp"
                // compare equal. The comparison is ordinal, so paths that differ only in letter
                // case count as different folders.
                var isOtherFolder = destinationFix != experimentFolderFix;
                result.Result = isOtherFolder;
                result.Message = isOtherFolder ? "" : error_measurement_data_can_not_be_moved_to_the_saving_folder;
            }
            // Runs only when the earlier checks passed, and overwrites the message with its own
            // result.
            if (result.Result)
            {
                var isRooted = FolderUtil.CheckIsPathRooted(cvppParameter.DestinationPath);
                result.Result = isRooted;
                result.Message = isRooted ? "" : error_destination_is_not_absolute_path;
            }

            return new Tuple<bool, string>(result.Result, result.Message);
        }

        // 解析ソフト送信指定の検証
        private Tuple<bool, string> ValidateAnalysis(CVPPPostProcess parameter)
        {
            // ExistsAnalysisDevices and GetAnalysisProtocol each repeat the connection check.
            if (!this.ExistsAnalysisDevices())
            {
                return new Tuple<bool, string>(false, error_analysis_software_not_found);
            }
            if (parameter.SendProtocolList.Count == 0)
            {
                return new Tuple<bool, string>(false, error_analysis_protocol_not_set);
            }

            var notFound = false;
            string notFoundName = null;
            var protocolList = this.GetAnalysisProtocol();

            // Stops at the first requested name that has no exact, case-sensitive match. For
            // example, requesting A and B when only A exists returns "B analysis protocol not
            // found".
            foreach (var protocol in parameter.SendProtocolList)
            {
                if (protocolList is null || !protocolList.Any(item => item.Name == protocol))
                {
                    notFound = true;
                    notFoundName = protocol;
                    break;
                }
            }
            if (notFound)
            {
                return new Tuple<bool, string>(false, notFoundName + error_analysis_protocol_not_found_suffix);
            }
            return new Tuple<bool, string>(true, "");
        }

        // 後処理追加
        public Tuple<bool, string> AddJob(string input, CVPPPostProcess parameter, Action<ProgressValue> progressAct)
        {
            // Unlike Validate, a missing parameter is an error here. input must be non-null, since
            // it is trimmed unconditionally.
            if (parameter is null)
            {
                return new Tuple<bool, string>(false, error_parameter_does_not_exist);
            }
#pragma warning disable CA1307
            var inputFix = input.TrimEnd(new char[] { '\\', ' ' });
#pragma warning restore CA1307

            // With a move action, a backslash is appended to the untrimmed input, so "D:\Exp"
            // becomes "D:\Exp\"; otherwise trailing backslashes and spaces are removed. The
            // resulting string both places the parameter file and, in SyncJob, identifies the job.
            input = parameter.HasMoveAction ? input + "\\" : inputFix;
            var result = this.AddJob_Main(input, parameter);

            // The call blocks only when the job was accepted and the parameter asks for
            // synchronization. The window is shown first, and on this path the last progress
            // message is left in place. Every other path, including a failed add, sends an empty
            // job message to clear the progress display.
            if (result.Item1 && parameter.GetIsSynchronizationWaiting())
            {
                // CVPostProcessor表示
                Accessor.ShowPostProcessorWindow();

                // 解析完了を待つスレッドを作成
                this.SyncJob(input, progressAct);

                return result;
            }

            // 送信メッセージクリーンアップ
            this.ChangeProgress("", progressAct);

            return result;
        }

        // 後処理追加メイン処理
        private Tuple<bool, string> AddJob_Main(string input, CVPPPostProcess parameter)
        {
            if (!CheckAccessorStatus())
            {
                return new Tuple<bool, string>(false, error_failed_access_CVPostProcessor);
            }

            // CQTemplate.pppを生成
            var dest = parameter.HasMoveAction ? parameter.DestFolder : input;
            // Without a move action the move destination is the input folder itself.
            var ppp = this.CreatePostProcessParameter(dest, parameter);
            // The parameter file is saved inside the input folder, so that folder must exist and
            // be writable before the job is queued.
            var pppFile = System.IO.Path.Combine(input, ppp.Name);
            ppp.Save(pppFile);

            // 後処理実施
            var result = Accessor.AddPostProcess(input, pppFile);

            return new Tuple<bool, string>(result.Result, result.Message);
        }

        // 後処理が完了するまで待つ
        private void SyncJob(string input, Action<ProgressValue> progressAct)
        {
            // Reads the raw WorkJobCount rather than the guarded property, so if the queue is
            // already empty the loop never runs. The loop also ends on IsStop, a failed connection
            // check, a failed job query, or when no queued job has this source folder.
            while (Accessor.WorkJobCount != 0 && !IsStop)
            {
                Thread.Sleep(job_check_time_ms);
                if (!this.CheckAccessorStatus())
                {
                    break;
                }
                var infoObj = Accessor.GetJobInformation();
                if (!infoObj.Result)
                {
                    break;
                }
                // Data of any other type yields null, which makes the count below zero and ends
                // the wait.
                var jobInfos = infoObj.Data is JobInformation[] items ? items : null;
                // Only backslashes are trimmed here, so the separator appended in AddJob is
                // ignored when matching SourceFolderPath.
                var infos = jobInfos?.Where(item => item.SourceFolderPath.TrimEnd('\\') == input.TrimEnd('\\'));
                var info = infos?.FirstOrDefault();

                // Called before the empty-match check; when nothing matches, info is null and no
                // progress is sent.
                this.ChangeProgress(info, progressAct);
                if ((infos?.Count() ?? 0) == 0)
                {
                    break;
                }
            }
        }

        // 進捗状況の送信
        private void ChangeProgress(string jobMessage, Action<ProgressValue> progressAct)
        {
            var pValue = new ProgressValue()
            {
                Status = "Post-Acquisition (CV Post-Processor)",
                MaxJobCount = 0,
                JobMessage = jobMessage
            };
            // progressAct is invoked directly, so callers must pass a non-null callback.
            progressAct(pValue);
        }

        // 進捗状況の送信
        private void ChangeProgress(JobInformation info, Action<ProgressValue> progressAct)
        {
            if (info is null)
            {
                return;
            }
            // IsActive separates the job being processed from one still waiting in the queue.
            var jobMessage = info.IsActive ? "Job is running" : "Job is waiting";
            this.ChangeProgress(jobMessage, progressAct);
        }

        // ダミー測定詳細ファイルの作成
        private void CreateDummyMRFFile(string input)
        {
            // MRFファイルを作成
            var mrfFile = System.IO.Path.Combine(input, mrf_file_name);
            // An existing file is kept as it is; only a missing one is created, and it is left
            // empty.
            if (!System.IO.File.Exists(mrfFile))
            {
                var stream = System.IO.File.Create(mrfFile);
                stream.Close();
                stream.Dispose();
            }
        }

        // パラメータ作成
        private PostProcessParameter CreatePostProcessParameter(string dest, CVPPPostProcess parameter)
        {
            // A single timestamp feeds both the file name and UpdateTime so the two agree; the hh
            // format uses the 12-hour clock.
            var now = DateTime.Now;
            var nowText = now.ToString("yyyyMMddhhmmss_") + postprocess_parametar_file_name;
            // Starts from the default parameter values and then overwrites the move, correction
            // and analysis sections.
            var param = PostProcessParameter.GetDefaultValue();

            param.SettingVersion = PostProcessParameter.Setting_Version;
            param.Name = nowText;
            param.UpdateTime = now;
            param.DoMoveMeasurementData = parameter.HasMoveAction;
            param.DoCorrectImage = false;
            param.ToAnalysisSoft = parameter.ToAnalysis;
            param.Description = "CQ Software Template Setting";
            param.MoveSetting = new MoveSetting()
            {
                TargetInfo = TargetFolderTypeEnum.MeasurementFolder,
                DestFolder = dest, // 移動先を設定
                FileFilter = "*.*",
                RemoveSource = parameter.RemoveSource
            };
            param.CorrectSetting = new CorrectSetting()
            {
                CorrectImageMode = CorrectImageModeEnum.CorrectBeforeSendAnalysisSoft,
                ChannelRegistrationMode = ChannelRegistrationModeEnum.None,
                GeometricCorrectionMode = GeometricCorrectionModeEnum.None,
                CorrectCrosstalk = false
            };
            // The requested protocol names are copied in order, while ActionType stays None and
            // ToAnalysisSoft carries the send flag.
            param.AnalysisSoftActionSetting = new AnalysisSoftActionSetting()
            {
                ActionType = AnalysisActionTypeEnum.None,
                ProtocolList = new List<AnalysisProtocol>()
            };
            foreach (var protocol in parameter.SendProtocolList)
            {
                var item = new AnalysisProtocol() { Name = protocol };
                param.AnalysisSoftActionSetting.ProtocolList.Add(item);
            }
            return param;
        }

        // パラメータ作成
        private CVPPParameter CreateCVPPParameter(string experimentFolder, CVPPPostProcess parameter, bool setAnalysisProtocol)
        {
            // The source path is the experiment folder plus a 24-hour timestamp name of the form
            // yyyyMMddTHHmmss_, in which T is a literal character.
            var source = System.IO.Path.Combine(experimentFolder, DateTime.Now.ToString("yyyyMMddTHHmmss_"));
            var cvPParameter = new CVPPParameter()
            {
                SourcePath = source,
                DestinationPath = parameter.HasMoveAction ? parameter.DestFolder : source,
                FileOperation = parameter.FileMoveAction == CVPPFileMoveAction.Move ? MeasurementIPCModel.FileMode.Move : MeasurementIPCModel.FileMode.Copy,
                ImageCorrection = new ImageCorrectionParameter()
                {
                    DarkShading = MeasurementIPCModel.DarkShadingCorrectionMode.ApplyInfoFile,
                    GeometricCorrection = MeasurementIPCModel.GeometricCorrectionMode.None,
                    ChannelRegistration = MeasurementIPCModel.ChannelRegistrationMode.None,
                    CrosstalkCorrection = new CrosstalkCorrectionParameter()
                    {
                        IsEnabled = false
                    }
                },
                AnalysisProtocolList = (setAnalysisProtocol && parameter.ToAnalysis) ? parameter.SendProtocolList : new List<string>(),
                DataRegistration = null
            };
            return cvPParameter;
        }

        /// <summary>状態変更</summary>
        /// <param name="mode">変更後の状態</param>
        public void ChangeStatus(CVPPMode mode)
        {
            if (!CheckAccessorStatus())
            {
                return;
            }

            // A Suspend request while already suspended falls through, and because the last branch
            // skips Suspend it does nothing; each call therefore adds at most one suspend.
            if (mode == CVPPMode.Suspend && !Accessor.IsSuspend)
            {
                // サスペンド
                Accessor.SuspendPostProcess();
                return;
            }
            // Resume undoes a single suspend level and does nothing when processing is not
            // suspended.
            if (mode == CVPPMode.Resume)
            {
                if (Accessor.IsSuspend)
                {
                    // サスペンド中ならレジューム
                    Accessor.ResumePostProcess();
                }
                return;
            }
            // Any other mode, such as ForceNormal, keeps resuming while processing is suspended.
            // With SuspendCounter at 3, up to three resumes run 100 ms apart, stopping early once
            // IsSuspend turns false.
            if (mode != CVPPMode.Suspend)
            {
                while (Accessor.SuspendCounter > 0 && Accessor.IsSuspend)
                {
                    // サスペンド時はあるだけレジュームする
                    Accessor.ResumePostProcess();
                    Thread.Sleep(100);
                }
            }
        }
    }
}
