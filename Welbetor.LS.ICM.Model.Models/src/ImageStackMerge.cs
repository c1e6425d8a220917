/*
 * Holds one YCVImage per channel number in ChannelImageDic. It merges the images of the visible
 * channels into one BitmapSource with ScreenImageManager.MergeImage. Visibility comes from the
 * channel list passed to each call, indexed by the image's channel number minus one. Each
 * successful merge also advances a static counter shared by every instance. After
 * runningGCCorrectCount merges, it starts a background GC.Collect, logs the call and resets the
 * counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welbetor.LS.ICM.FrameWorkService;
using System.Windows.Media.Imaging;
using Welbetor.LS.ICM.ImageLib.Images;
using System.Collections.ObjectModel;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 各Channelの撮影画像 BitmapSourceをMergeして、Mergeした画像を提供する。
    /// </summary>
    public class ImageStackMerge
    {
        /// <summary>
        /// Static switch for all instances. When false, CheckAndRunGCCorrect neither counts nor
        /// collects.
        /// </summary>
        public static bool isUpdateGCCorrectCounter = true;

        //GCCorrect（GC.Collect）に使用するパラメータ
        //GCCorrectを実行する  条件式：runningGCCorrectCount <= gcCorrectCounter
        private static int gcCorrectCounter = 0;

        /// <summary>
        /// Trace with 1000: the counter starts at 0 and rises by one per merge. The 1001st merge
        /// sees 1000 &lt;= 1000 and starts a collection task, which resets the counter to 0 when it
        /// finishes.
        /// </summary>
        public static int runningGCCorrectCount = 1000;

        //GCCollectタスク実行中のTask数
        private int gcCorrectTaskCount = 0;

        /// <summary>
        /// GCCorrectのCounterを更新して、GC.Collectを呼び出すタスクを実行する
        /// </summary>
        private void CheckAndRunGCCorrect()
        {
            if (isUpdateGCCorrectCounter == false)
            {
                return;
            }
            //runningGCCorrectCountだけ処理したらGCCorrectを実行する
            //いろんなタイミングでGCCorrectを起動するので、同期を取るためのガードはしておく。
            if (runningGCCorrectCount <= ImageStackMerge.gcCorrectCounter)
            {
                // Until a task resets the counter, each further merge that passes the threshold
                // starts another task.
                Task.Run(() =>
                {
                    // The guard reads a per-instance task count, so it only holds back tasks
                    // started by the same ImageStackMerge.
                    if (this.gcCorrectTaskCount > 0)
                    {
                        // This early return comes before the try block, so a skipped task leaves
                        // the shared counter unchanged.
                        return;
                    }

                    try
                    {
                        System.Threading.Interlocked.Increment(ref this.gcCorrectTaskCount);
                        GC.Collect();
                        Provider.Current.WriteLog(new TraceLog() { Information = "Calling GC Collection from ImageStackMerge" });
                    }
                    finally
                    {
                        System.Threading.Interlocked.Decrement(ref this.gcCorrectTaskCount);
                        // Placed in finally, so the counter is reset after the collection even if
                        // writing the log throws.
                        System.Threading.Interlocked.Exchange(ref ImageStackMerge.gcCorrectCounter, 0);
                    }
                });
            }
            else
            {
                // Below the threshold the counter is only incremented; no collection starts.
                System.Threading.Interlocked.Increment(ref gcCorrectCounter);
            }
        }
        /// <summary>
        /// 各ChannをMergeして、Mix画像を返す。直接このメソッドは ColorCoporationクラスから呼んでいるが、実際にどう色を合成するかなので、変化や色合成に使われるカラーパレットを取り出しやすいClassに書いた方が良い。
        /// </summary>
        public BitmapSource GetColorCompositImage(List<Channel> channels)
        {
            // Always uses the screen merge method.
            return GetColorCompositImagebyScreenMergeMethod(channels);
        }

        /// <summary>
        /// Screen合成法によって画像を合成する。
        /// </summary>
        /// <returns></returns>
        public BitmapSource GetColorCompositImagebyScreenMergeMethod(List<Channel> channels)
        {
            List<YCVImage> Images = new List<YCVImage>();
            // Kept parallel to Images, so item i in both lists belongs to the same channel.
            List<ViewSetting> ViewSettings = new List<ViewSetting>();

            // visible check
            foreach (YCVImage image in ChannelImageDic.Values)
            {
                // Channel numbers are 1-based: channel 1 reads channels[0]. An image whose number
                // is above channels.Count throws ArgumentOutOfRangeException.
                Channel channel = channels[image.Description.ChannelNumber - 1];
                if (channel.ViewSetting.IsVisible == true)
                {
                    Images.Add(image);
                    ViewSettings.Add(channel.ViewSetting);
                }
            }
            if (0 == Images.Count)
            {
                // With no visible image, including an empty dictionary, null is returned and the
                // GC counter is not advanced.
                return null;
            }

            var img = ScreenImageManager.MergeImage(Images, ViewSettings);
            // Counting happens only after a merge actually runs.
            CheckAndRunGCCorrect();
            return img;
        }

        private Dictionary<int, YCVImage> channelImageDic = new Dictionary<int, YCVImage>();

        /// <summary>
        /// 各Imageを合成して、カラー画像にするときに使用する各ImageとColorパラメータがpairになったデータ。
        /// </summary>
        public Dictionary<int, YCVImage> ChannelImageDic
        {
            get { return channelImageDic; }
            // The setter replaces the dictionary. Clear then empties the new one.
            set { channelImageDic = value; }
        }

        /// <summary>
        /// 再利用する時はこれを呼ぶ
        /// </summary>
        public void Clear()
        {
            // Only the image dictionary is emptied. The static GC counter keeps its value.
            channelImageDic.Clear();
        }
    }
}
