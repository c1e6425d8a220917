/*
 * Runs DPCImageProjector.SearchZIndex over z positions zMin to zMax of one image location on a
 * thread-pool thread. Exec builds a loader that fixes every coordinate except z, queues the search
 * and returns at once. The caller's callback then gets true and the result array, or false and
 * null if the search threw.
 */
using System;
using System.Linq;
using System.Threading;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class DPCZSearchCommand
    {
        public void Exec(MeasurementDataProvider provider, MeasurementBlock block, int col, int row, int fIndex, int tIndex, ChannelSetting ch, int zIndexRange, int zMin, int zMax, Action<bool, int[]> callBack)
        {
            PFCommands.Logger.Write(null, new TraceLog("DPCZSearchCommand::" + provider.OpenFolder));

            Func<int, IImage> loadImageFunc = (z) =>
            {
                return LoadImage(provider, block, col, row, fIndex, tIndex, z, ch);
            };

            // callBack runs on the pool thread outside the try, so it must be non-null and must
            // not throw; an unhandled exception on a pool thread ends the process.
            ThreadPool.QueueUserWorkItem((context) =>
            {
                int[] result = null;
                try
                {
                    result = DPCImageProjector.SearchZIndex(loadImageFunc, zMin, zMax, zIndexRange);
                }
                catch (Exception ex)
                {
                    PFCommands.Logger.Write(null, new TraceLog("DPCZSearchCommand::" + ex.Message));
                }
                //結果1項目目はズレ量の判定結果表示、2項目目はズレ量
                callBack(result != null, result);
            });
        }

        /// <summary>
        /// Returns an image only when the provider yields exactly one entry: its Info is disposed
        /// and its Data passes to the caller, which then owns it. A null dictionary, no entries or
        /// several entries give null. With several entries, for example two, both entries' Info and
        /// Data are disposed.
        /// </summary>
        private IImage LoadImage(MeasurementDataProvider provider, MeasurementBlock block, int col, int row, int fIndex, int tIndex, int z, ChannelSetting ch)
        {
            IImage image = null;

            var dic = provider.GetImageDic(block, col, row, fIndex, tIndex, z, ch, null, false);

            if (dic != null)
            {
                if (dic.Count == 1)
                {
                    var data = dic.Values.First();

                    image = data.Data;

                    data.Info.Dispose();
                }
                else
                {
                    foreach (var data in dic.Values)
                    {
                        data.Info.Dispose();
                        data.Data.Dispose();
                    }
                }
            }

            return image;
        }
    }
}
