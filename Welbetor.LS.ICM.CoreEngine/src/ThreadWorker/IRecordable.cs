using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData;
using System;
using System.ComponentModel;
using Welbetor.LS.ICM.Util;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.CoreEngine.ThreadWorker
{
    /// <summary>
    /// タスクワーカーの処理状態
    /// </summary>
    public enum EProcessingStatus
    {
        /// <summary>
        /// 待機中
        /// </summary>
        Idle,
        /// <summary>
        /// 処理中
        /// </summary>
        Busy,
        /// <summary>
        /// 処理間待機中
        /// </summary>
        NextTimeWaiting,
        /// <summary>
        /// Overtime 翌日以降待機中
        /// </summary>
        OverTime,
        /// <summary>
        /// 一次停止中
        /// </summary>
        Pause
    }

    /// <summary>
    /// タスクワーカーの動作を表すインターフェースです。
    /// </summary>
    public interface IRecordable
    {
        /// <summary>
        /// タイムラプス撮影までの残り時間が設定された時に発行されます。
        /// </summary>
        event EventHandler TimePointCountUp;

        /// <summary>
        /// シーケンスが完了したときにスレッドの処理完了イベントが発行されます。
        /// </summary>
        event EventHandler Completed;

        /// <summary>
        /// シーケンスが一次停止中に発行されます。
        /// </summary>
        event EventHandler Paused;

        /// <summary>
        /// シーケンスが再開したときに発行されます。
        /// </summary>
        event EventHandler Resumed;

        /// <summary>
        /// シーケンスの処理が開始したときに発行されます。ただし、一次停止からの再開は除きます。
        /// </summary>
        event EventHandler Processing;

        /// <summary>
        /// 空き時間開始を通知します。
        /// </summary>
        event EventHandler<NextTimeWaitingEventArgs> NextTimeWaiting;

        /// <summary>
        /// ジョブが切り替わるタイミングでイベントが発行されます。
        /// </summary>
        event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// オーバータイムが設定された時に発行されます。
        /// </summary>
        event EventHandler<OverTimeProcessingEventArgs> OverTimeProcessing;

        /// <summary>
        /// ジョブサイクルが失敗した際に発行されます。
        /// </summary>
        event EventHandler<JobFailEventArgs> JobFailed;

        /// <summary>
        /// 停止時に発行されます。
        /// next phaseが指定されると発行されます。
        /// </summary>
        event EventHandler Stop;

        /// <summary>
        /// Stopタスクの終了時に発行されます。
        /// Stopが指定されると発行されます。
        /// </summary>
        event EventHandler StopCompleted;

        /// <summary>
        /// ワーカで処理すべきジョブのリストを取得/設定します。
        /// </summary>
        List<Job> TimelapsJobs { get; set; }

        /// <summary>
        /// インターバルタイムを取得/設定します。
        /// </summary>
        TimeSpan Interval { get; set; }

        /// <summary>
        /// 測定処理を開始します。
        /// </summary>
        void StartMeasurement();

        /// <summary>
        /// 測定処理を一次停止するように要求します。
        /// 処理が終了するまえに通知すると、処理が継続して
        /// 中断ではない、Completed イベントが発生します。
        /// </summary>
        void StopMeasurement();

        /// <summary>
        /// 測定処理を一次停止するように要求します。
        /// </summary>
        void PauseMeasurement();

        /// <summary>
        /// 現在実行中のジョブを即座に中断するよう要求して一次停止状態にします。
        /// </summary>
        void PauseImmediatelyMeasurement();

        /// <summary>
        /// 測定処理を停止させるように要求します。
        /// </summary>
        void StopMeasurementImmediately();

        /// <summary>
        /// バックグラウンドワーカーのCancelAsyncを実行し処理をキャンセルする
        /// </summary>
        void CancelBackgroundWorker();

        /// <summary>
        /// StopActionCompositeでstopが起こったかを返します
        /// </summary>
        bool IsStopActionCompositeFunc();

        /// <summary>
        /// 指定したステージ上のフィールドの撮影に対して
        /// 現在のWork,CompletedWork,ExecNextの撮影処理を行う
        /// </summary>
        /// <param name="currentJob">ステージ上のウェル番号</param>
        /// <param name="totalJob">ステージ上のフィールド番号</param>
        void RunNextField(int currentJob, int totalJob);

        /// <summary>
        /// Work, CompletedWork and ExecNext make up the sequence that RunNextField runs for a
        /// field. An implementation may refuse them with NotSupportedException, as
        /// LiveRecordingWorker does for all of these members.
        /// </summary>
        Action Work { get; set; }
        Action<int> CompletedWork { get; set; }
        Func<bool> ExecNext { get; set; }
        /// <summary>
        /// LiveRecordingWorker throws NotSupportedException on both get and set.
        /// </summary>
        int ActCount { get; set; }
        /// <summary>
        /// Not supported by LiveRecordingWorker; a call throws NotSupportedException.
        /// </summary>
        void StartActionCompositeExecIteration();

        /// <summary>
        /// ブロック可能なタスクです. 主にデバイスとの非同期通信を待つ必要がある場合に指定します。
        /// </summary>
        Action BlockingWork { get; set; }
        /// <summary>
        /// In LiveRecordingWorker this sets the status to Idle only when the background worker is
        /// not busy; during a run the call has no effect.
        /// </summary>
        void ResetStatus();
    }
}
