/*
 * Passes YCVImage objects from a producer to a consumer thread through a locked FIFO queue plus a
 * set of wait handles. SetImage enqueues and signals the auto-reset new-item event. A consumer
 * waits on AutoEventArray, where index 0 means new items and index 1 means exit, then drains the
 * queue with GetQueueCount and GetImage. EventArray pairs the start event with the same exit event
 * for waiting before work begins, and Clear drops queued images together with any pending new-item
 * signal.
 */
using System.Collections.Generic;
using System.Threading;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    public class ImageBuffer
    {
        // 비동기 방식
        private Queue<YCVImage> queue;
        private ImageBufferSyncEvents syncEvents;

        /// <summary>
        /// The private constructor makes this factory the only way to create a buffer.
        /// </summary>
        public static ImageBuffer Create()
        {
            return new ImageBuffer();
        }

        public ImageBufferSyncEvents SyncEvents { get { return syncEvents; } }

        private ImageBuffer()
        {
            this.queue = new Queue<YCVImage>();
            this.syncEvents = new ImageBufferSyncEvents();
        }

        public void Clear()
        {
            // The queue itself is the lock object for every member, so enqueue, dequeue, count and
            // clear never interleave.
            lock (queue)
            {
                queue.Clear();
                // Resetting inside the lock keeps a waiter from waking for images that were just
                // discarded.
                syncEvents.AutoNewItemEvent.Reset();
            }
        }

        public void SetImage(ref YCVImage image)
        {
            lock (queue)
            {
                queue.Enqueue(image);
                // One auto-reset signal may cover several enqueues, so a consumer woken once
                // should loop until the count reaches zero.
                syncEvents.AutoNewItemEvent.Set();
            }
        }

        public YCVImage GetImage()
        {
            lock (queue)
            {
                // Dequeue on an empty queue throws InvalidOperationException; check GetQueueCount
                // first.
                return queue.Dequeue();
            }
        }

        public int GetQueueCount()
        {
            lock (queue)
            {
                return queue.Count;
            }
        }
    }

    public class ImageBufferSyncEvents
    {
        private EventWaitHandle _autoNewItemEvent;
        private EventWaitHandle _exitThreadEvent;
        private EventWaitHandle _startThreadEvent;
        private WaitHandle[] _eventArray;
        private WaitHandle[] _autoEventArray;

        public ImageBufferSyncEvents()
        {
            this._startThreadEvent = new ManualResetEvent(false);
            this._exitThreadEvent = new ManualResetEvent(false);
            this._autoNewItemEvent = new AutoResetEvent(false);

            // The exit event sits at index 1 of both arrays, so WaitAny returns 1 for exit
            // whichever array is waited on.
            this._autoEventArray = new WaitHandle[2];
            this._autoEventArray[0] = this._autoNewItemEvent;
            this._autoEventArray[1] = this._exitThreadEvent;

            this._eventArray = new WaitHandle[2];
            this._eventArray[0] = this._startThreadEvent;
            this._eventArray[1] = this._exitThreadEvent;
        }

        public EventWaitHandle ExitThreadEvent { get { return _exitThreadEvent; } }
        public EventWaitHandle AutoNewItemEvent { get { return _autoNewItemEvent; } }
        public EventWaitHandle StartThreadEvent { get { return _startThreadEvent; } }
        public WaitHandle[] EventArray { get { return _eventArray; } }
        public WaitHandle[] AutoEventArray { get { return _autoEventArray; } }

        /// <summary>
        /// Only the manual-reset events need clearing; the new-item event resets itself when a wait
        /// consumes it.
        /// </summary>
        public void Reset()
        {
            this._exitThreadEvent.Reset();
            this._startThreadEvent.Reset();
        }
    }
}
