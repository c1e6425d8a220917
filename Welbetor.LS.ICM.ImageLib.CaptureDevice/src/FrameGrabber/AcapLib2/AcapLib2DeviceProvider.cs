/*
 * Gives one shared provider that creates grabber objects only when the board is present. The
 * instance is created lazily with double-checked locking on a volatile field. CreateGrabberDevice
 * first queries the board table and checks for a board named "APX-3312" among the reported boards.
 * If one is found, it hands off to DeviceFactory; otherwise it throws ArgumentOutOfRangeException
 * naming the requested grabber.
 */
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <Summary>
    /// インスタンス生成クラス
    /// </Summary>
    internal class AcapLib2DeviceProvider
    {
        static object syncRoot = new object();

        /// <summary>
        /// volatile makes readers outside the lock see the published instance and not a stale null.
        /// </summary>
        static volatile AcapLib2DeviceProvider instance = null;

        /// <Summary>
        /// インスタンス化
        /// </Summary>
        /// <returns></returns>
        public static AcapLib2DeviceProvider Instace
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed the outer check from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            
                            instance = new AcapLib2DeviceProvider();
                        }
                    }
                }
                return instance;
            }
        }

        /// <Summary>
        /// フレームグラバー生成
        /// デバイスの接続はConnect関数で行う
        /// </Summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IFrameGrabber CreateGrabberDevice(CameraParameter param)
        {
            if (!IsEmpty(param))
            {
                return Common.DeviceFactory.CreateGrabberDevice(param);
            }


            // Reached only when no matching board is found.
            throw new System.ArgumentOutOfRangeException(
                string.Format(Resources.COMMON_ERR_cantfind, param.Grabber.Name)
                );
        }
        /// <Summary>
        /// DLLが使用可能であるかを予め判定することで、無駄な処理を減らす
        /// </Summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private static bool IsEmpty(CameraParameter param)
        {
            AcapLib2.ACAPBOARDINFO AcapBoardInfo = new AcapLib2.ACAPBOARDINFO();
            // The return code is ignored; only nBoardNum and the entries read below decide the
            // result.
            AcapLib2.AcapGetBoardInfo(ref AcapBoardInfo);

            // If nBoardNum is 0 the loop never runs and the method returns true.
            for (int i = 0; i < AcapBoardInfo.nBoardNum; i++)
            {
                // This is an exact, case-sensitive string comparison against the marshalled board
                // name.
                if (AcapBoardInfo.stBoardIndex[i].pBoardName == "APX-3312")
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            return "AvalDataGrabber";
        }


    }
}
