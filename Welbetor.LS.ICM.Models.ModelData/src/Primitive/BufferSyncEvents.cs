/*
 * Bundles the wait handles for a worker thread. The start and exit signals stay set until reset,
 * while the new-item signal clears itself after releasing one waiter. Two arrays group the handles
 * for waits on several at once, and both arrays hold the exit event, so either wait ends when exit
 * is signalled.
 */
using System.Threading;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// イベントを管理するクラス。
    /// </summary>
    public class BufferSyncEvents
    {
        // スレッド終了時に設定するイベント
        public EventWaitHandle ExitThreadEvent
        {
            get { return _exitThreadEvent; }
        }
        // 新規材料発生時に設定するイベント
        public EventWaitHandle AutoNewItemEvent
        {
            get { return _autoNewItemEvent; }
        }
        // スレッド開始時に設定するイベント
        public EventWaitHandle StartThreadEvent
        {
            get { return _startThreadEvent; }
        }
        // 自動待避中のイベントを選別して監視し、該当のイベントが設定されるまで処理を待つ
        public WaitHandle[] EventArray
        {
            get { return _eventArray; }
        }
        // 自動待避中のイベントを選別して監視し、該当のイベントが設定されるまで処理を待つ
        public WaitHandle[] AutoEventArray
        {
            get { return _autoEventArray; }
        }

        // 構成情報
        private EventWaitHandle _autoNewItemEvent;   // 新規材料発生時に設定するイベント
        private EventWaitHandle _exitThreadEvent;    //  スレッド終了時に設定するイベント
        private EventWaitHandle _startThreadEvent;   // スレッド開始時に設定するイベント
        private WaitHandle[] _eventArray;    // 自動待避中のイベントを選別して監視し、該当のイベントが設定されるまで処理を待つ
        private WaitHandle[] _autoEventArray; // 低速自動待避中のイベントを選別して監視し、該当のイベントが設定されるまで処理を待つ
        /// <summary>
        /// コンストラクタ。
        /// <para>各イベントの作成</para>
        /// </summary>
        public BufferSyncEvents()
        {
            // 各イベントの作成をする。
            _startThreadEvent = new ManualResetEvent(false);
            _exitThreadEvent = new ManualResetEvent(false);
            // Auto-reset, so each Set releases one wait and then clears itself without a call to
            // Reset.
            _autoNewItemEvent = new AutoResetEvent(false);

            // 各イベントを格納する。
            _autoEventArray = new WaitHandle[] { _autoNewItemEvent, _exitThreadEvent }; ;
            // The exit event sits at index 1 in both arrays, and index 0 is the new-item event in
            // one array and the start event in the other.
            _eventArray = new WaitHandle[] { _startThreadEvent, _exitThreadEvent };
        }

        /// <summary>
        /// Clears only the two manual-reset events, since the new-item event clears itself when a
        /// wait consumes it.
        /// </summary>
        public void Reset()
        {
            _exitThreadEvent.Reset();
            _startThreadEvent.Reset();
        }
    }
}
