/*
 * Bundles the wait handles shared by an ImageBuffer producer and the threads that read from it:
 * manual-reset start and exit events and an auto-reset new-item event. EventArray pairs start with
 * exit and AutoEventArray pairs new-item with exit, both meant for WaitHandle.WaitAny. Exit sits
 * in slot 1 of both arrays, so a waiter can tell from the returned index which event fired.
 */
using System.Threading;

namespace Welbetor.LS.ICM.ImageLib.Images
{
	/// <summary>
	/// スレッド処理で利用する重要リソースを保護用Eventクラス。
	/// </summary>
	public class ImageBufferSyncEvents
	{
		private EventWaitHandle _autoNewItemEvent;			// 新規アイテム通知用Event
		private EventWaitHandle _exitThreadEvent;			// スレッド終了用Event
		private EventWaitHandle _startThreadEvent;			// スレッドスタート用Event
		private WaitHandle[] _eventArray;					// Event配列
		private WaitHandle[] _autoEventArray;
		/// <summary>
		/// 初期化処理
		/// </summary>
        public ImageBufferSyncEvents()
		{
			this._startThreadEvent = new ManualResetEvent(false);
			this._exitThreadEvent = new ManualResetEvent(false);
            // With an auto-reset event, one Set releases a single waiter and then clears itself,
            // and several Sets before a wait count as one.
            this._autoNewItemEvent = new AutoResetEvent(false);
			this._eventArray = new WaitHandle[2];

            this._autoEventArray = new WaitHandle[2];
            // WaitHandle.WaitAny returns the lowest signalled index, so a pending new item is
            // reported ahead of an exit request.
            this._autoEventArray[ 0 ] = _autoNewItemEvent;
            this._autoEventArray[ 1 ] = _exitThreadEvent;
            
            this._eventArray[0] = _startThreadEvent;
			this._eventArray[1] = _exitThreadEvent;
		}
		/// <summary>
		/// 読込み書込み用スレッド終了用ハンドル
		/// </summary>
		public EventWaitHandle ExitThreadEvent
		{
			get
			{
				return this._exitThreadEvent;
			}
		}
		/// <summary>
		/// 新規アイテム有通知用ハンドル
		/// </summary>
        /// <remarks>
        ///  リクエストした際に状況によって、まだ画像がキューに溜まっていない場合がある。
        ///  その場合の同期を取る。
        /// </remarks>
        public EventWaitHandle AutoNewItemEvent
        {
            get
            {
                return this._autoNewItemEvent;
            }
        }
		/// <summary>
		/// 読込み書込み用スレッド開始用ハンドル
		/// </summary>
		public EventWaitHandle StartThreadEvent
		{
			get
			{
				return this._startThreadEvent;
			}
		}
		/// <summary>
		/// Event配列
		/// </summary>
		public WaitHandle[] EventArray
		{
			get
			{
				return this._eventArray;
			}
		}
        public WaitHandle[] AutoEventArray
        {
            get
            {
                return this._autoEventArray;
            }
        }

        /// <summary>
        /// 初期状態にします。
        /// </summary>
        public void Reset()
        {
            // The new-item event is left alone here; ImageBuffer.Clear is what resets that one.
            _exitThreadEvent.Reset();
            _startThreadEvent.Reset();
        }
	}
}
