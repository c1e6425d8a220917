/*
 * Carries viewer and writer image packages for an image-delivery event. DelivererDataPackage can
 * gate work with a one-slot semaphore: between WaitWithSemaphore and ReleaseWithSemaphore, actions
 * sent to ExecIdleStateAction are queued, and they run just before the release. Once
 * IncrementActionCount reaches its limit, the gate is removed, and every later action runs at
 * once.
 */
using Welbetor.LS.ICM.ImageLib.Images;
using System;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 画像配信イベントのパラメータ
    /// </summary>
    public class ImageDelivererEventArgs : EventArgs
    {
        /// <summary>
        /// 画像
        /// </summary>
        public DelivererDataPackage ImageForViewer { get; set; }
        public DelivererDataPackage ImageForWriter { get; set; }

        /// <summary>
        /// 撮影カーソル
        /// </summary>
        public FootPrintCursor FootPrintCursor { get; set; }

        public int SkipCount { get; set; }

        /// <summary>
        /// The path update runs through the writer package's gate, so while the writer holds the
        /// semaphore, the viewer paths wait too.
        /// </summary>
        public void SetImagePath(string relativePath, string fullPath)
        {
            var act = new Action(() =>
            {
                SetImagePath_Main(relativePath, fullPath);
            });

            ImageForWriter.ExecIdleStateAction(act);
        }

        private void SetImagePath_Main(string relativePath, string fullPath)
        {
            ImageForViewer.Image.Description.FileNameRelativePath = relativePath;
            ImageForViewer.Image.Description.FileNameFullPath = fullPath;
            ImageForWriter.Image.Description.FileNameRelativePath = relativePath;
            ImageForWriter.Image.Description.FileNameFullPath = fullPath;
        }
    }

    public class DelivererDataPackage
    {
        private System.Threading.SemaphoreSlim SS = null;

        private int maxSyncActionCount = 0;
        private int syncActionCount = 0;

        /// <summary>
        /// The default delegates are empty lambdas, so invoking them before assignment does
        /// nothing. IncrementActionCount sets them to null at its limit.
        /// </summary>
        public Action<DelivererDataPackage> DoRotateAndCorrection = p => { };
        public Action<DelivererDataPackage, DelivererDataPackage, YCVImage, YCVImage> DoTrimming = (a, b, c, d) => { };
        public Action<YCVImage, YCVImage> SyncImage = (image, dark) => { };

        private object enterIdleLockObj = new object();
        private System.Collections.Generic.List<System.Action> enterIdleAction = new System.Collections.Generic.List<System.Action>();

        /// <summary>
        /// A positive limit creates the semaphore. Zero or less leaves it null, so queuing, waiting
        /// and releasing all run straight through or do nothing.
        /// </summary>
        public DelivererDataPackage(int maxSyncActionCount = 0)
        {
            if (maxSyncActionCount > 0)
            {
                SS = new System.Threading.SemaphoreSlim(1, 1);
                this.maxSyncActionCount = maxSyncActionCount;
                syncActionCount = 0;
            }
        }

        /// <summary>
        /// 画像
        /// </summary>
        public YCVImage Image { get; set; }

        /// <summary>
        /// ダーク画像
        /// </summary>
        public YCVImage DarkImage { get; set; }

        public bool? IsRotateAndCorrectionCompleted { get; set; }

        public bool? IsTrimmingCompleted { get; set; }

        #region Public Mehtod

        public void ExecIdleStateAction(System.Action act)
        {
            lock (enterIdleLockObj)
            {
                // A count of 0 means the semaphore is held, so the action is queued for
                // ReleaseWithSemaphore. Otherwise it runs immediately on the caller's thread.
                if (SS != null && SS.CurrentCount == 0)
                {
                    enterIdleAction.Add(act);
                }
                else
                {
                    act.Invoke();
                }
            }
        }

        public void WaitWithSemaphore()
        {
            var w = false;
            // Only the null check is locked. Waiting inside the lock would block
            // ReleaseWithSemaphore, which needs the same lock.
            lock (enterIdleLockObj)
            {
                w = SS != null;
            }

            if (w) SS.Wait();
        }

        public void ReleaseWithSemaphore()
        {
            if (SS != null)
            {
                lock (enterIdleLockObj)
                {
                    // Queued actions run before the release and under the same lock, so an action
                    // arriving during the flush waits and then runs directly.
                    enterIdleAction.ForEach(x =>
                    {
                        x.Invoke();
                    });

                    enterIdleAction.Clear();

                    SS.Release();
                }
            }
        }

        public void IncrementActionCount()
        {
            if (SS == null) return;

            // Interlocked makes exactly one caller see the count equal the limit. That caller
            // disposes the semaphore, drops the delegates and nulls the gate.
            var e = System.Threading.Interlocked.Increment(ref syncActionCount);
            if (e == maxSyncActionCount && SS != null)
            {
                SS.Dispose();
                DoRotateAndCorrection = null;
                DoTrimming = null;
                SyncImage = null;

                lock (enterIdleLockObj)
                {
                    SS = null;
                }
            }
        }

        /// <summary>
        /// 画像をセットする
        /// </summary>
        public void SetImage(YCVImage image, YCVImage dark)
        {
            Image = image;
            DarkImage = dark;
        }

        #endregion

    }// End Of Class
}
