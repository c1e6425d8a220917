/*
 * A thread-safe first-in, first-out queue that hands YCVImage objects from a producer thread to a
 * consumer thread. Every queue access locks the queue's own SyncRoot. SetImage also signals
 * AutoNewItemEvent of the ImageBufferSyncEvents it owns, so a consumer waiting on that event wakes
 * up and calls GetImage. Instances come only from Create, because the constructor is private.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.ImageLib.Images
{
	/// <summary>
	/// Summary description for ImageBuffer.
	/// </summary>
	public class ImageBuffer
	{
		//---------------------------------------------------------------
		//  Definitions
		//---------------------------------------------------------------
		//ZStack画像のバッファ
        private Queue<YCVImage> queue;
		private ImageBufferSyncEvents syncEvents;
		//---------------------------------------------------------------
		//  Constructors, Factory Methods, and Destructor
		//---------------------------------------------------------------
		public static ImageBuffer Create()
		{
			return new ImageBuffer();
		}
		//---------------------------------------------------------------
		//  Public fields
		//---------------------------------------------------------------
		public ImageBufferSyncEvents SyncEvents
		{
			get
			{
				return syncEvents;
			}
		}
		//---------------------------------------------------------------
		//  Protected and private methods
		//---------------------------------------------------------------
		private ImageBuffer()
		{
			this.queue = new Queue<YCVImage>();
			this.syncEvents = new ImageBufferSyncEvents();
		}
		//---------------------------------------------------------------
		//  Action execute methods
		//---------------------------------------------------------------
		public void Clear()
		{
			lock (((ICollection)this.queue).SyncRoot)
			{
				this.queue.Clear();
				// The reset happens inside the same lock as the clear, so a signal left over from
				// earlier enqueues cannot wake a consumer onto a queue that is now empty.
				this.syncEvents.AutoNewItemEvent.Reset();
			}
		}
		/// <summary>
		/// キューにＣＶ画像データを追加します。
		/// </summary>
		/// <param name="image">YCVImageOriginal</param>
		public void SetImage(ref YCVImage image)
		{
			lock (((ICollection)this.queue).SyncRoot)
			{
				this.queue.Enqueue(image);
                // The event is auto-reset, so several enqueues before the consumer waits can
                // produce a single wake-up. A consumer should therefore drain the queue using
                // GetQueueCount rather than take one image per signal.
                this.syncEvents.AutoNewItemEvent.Set();

				Provider.Current.WriteLog(new TraceLog{
                    Information = "SetImageEnqueuedCount\t:\t" + this.queue.Count.ToString()
				});
			}
		}
		/// <summary>
		/// キューよりＣＶ画像データを取得します。
		/// </summary>
		/// <returns>
		/// YCVImageOriginal
		/// </returns>
		public YCVImage GetImage()
		{
			YCVImage image = null;
			lock (((ICollection)this.queue).SyncRoot)
			{
                // Queue.Dequeue throws InvalidOperationException when the queue is empty, so the
                // caller has to wait for the event or check GetQueueCount first.
                image = this.queue.Dequeue();
			}
			return image;
		}
		/// <summary>
		/// 要素数を取得します。
		/// </summary>
		public int GetQueueCount()
		{
			int count = 0;
			lock (((ICollection)this.queue).SyncRoot)
			{
				// This is only a snapshot: the count can change as soon as the lock is released.
				count = this.queue.Count;
			}
			return count;
		}
	}
}
