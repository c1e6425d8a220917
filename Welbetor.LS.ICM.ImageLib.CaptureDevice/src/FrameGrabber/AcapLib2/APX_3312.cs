/*
 * Drives one channel of a CameraLink frame-grabber board through the native AcapLib2 API and
 * exposes it as an IFrameGrabber. The constructor reads the board index, channel and first ini
 * file from the camera parameters. Open then looks up the board table, opens the channel, loads
 * the ini file, registers a native callback and reads the frame geometry. It finishes by pinning a
 * ushort buffer and handing its address to the driver, which writes frames into it. Grab start and
 * stop, trigger setup and size changes all use the same handle and channel. Native events 1 and 2
 * are forwarded to the delegate given to RegistCallback, and LockData builds an image from the
 * pinned buffer. Checked calls that fail go through ErrorHandling, which closes the handle and
 * unpins the buffer before throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    using Properties = Welbetor.LS.ICM.LocalizeResource.Properties;

    internal class APX_3312 : IFrameGrabber
    {
        /// <summary>
        /// The values are cast to Int32 and passed as the channel argument of every AcapLib2 call,
        /// so they must stay 1 and 2.
        /// </summary>
        enum CHANNEL
        {
            CH1 = 1,
            CH2 = 2
        }

        /// <summary>
        /// Address of element 0 of fixedFrameBuffer, set in Open after pinning. The driver writes
        /// frames there and LockData reads from it, so it only points at live memory while gch is
        /// allocated.
        /// </summary>
        IntPtr _pImgBuf = IntPtr.Zero;
        /// <summary>
        /// -1 means no open handle. Close tests for it and resets it to -1.
        /// </summary>
        int hDevice = -1;
        /// <summary>
        /// Index into the board table filled by AcapGetBoardInfo. That table is marshalled with 16
        /// entries, so values outside 0–15 throw IndexOutOfRangeException in Open.
        /// </summary>
        int deviceID = -1;
        string iniFileName = "";

        CHANNEL channel = CHANNEL.CH1;
        /// <summary>
        /// Allocated once in Open with width × height of the default frame, e.g. 2048 × 1024 gives
        /// 2,097,152 elements (4 MiB). ChangeFrameInfo never reallocates it, so reduced sizes fit
        /// inside it.
        /// </summary>
        ushort[] fixedFrameBuffer;
        System.Runtime.InteropServices.GCHandle gch;

        uint dwEvent;


        Stopwatch stopWatch = new Stopwatch();
        /// <summary>
        /// Holds the current and default frame sizes, bits per pixel, rotation and grab counters.
        /// Open, ChangeFrameInfo, GrabStart and LockData all share it.
        /// </summary>
        Item.CommonItem item;
        delegate void CallBackDelegate
        (
            Int32 nCamera,
            UInt32 ulEvent,
            Int32 nFrame,
            Int32 nIndex
        );

        /// <summary>
        /// Kept in a field so the delegate behind the native function pointer stays reachable for
        /// as long as the object lives. If the delegate were collected, the driver would be left
        /// holding a dangling pointer.
        /// </summary>
        CallBackDelegate callBack;
        /// <summary>
        /// Consumer handler stored by RegistCallback. CallBack invokes it without a null check, so
        /// it must be registered before a grab raises event 1 or 2.
        /// </summary>
        CameraFunction.CallBackDelegate callback;


        internal APX_3312(ImageLib.ICaptureDevice.CameraParameter param)
        {

            try
            {
                deviceID = param.Grabber.CameraLink.DeviceID;
                // The cast happens before validation. The Channel setter rejects anything other
                // than 1 or 2, e.g. 3, before any device call is made.
                Channel = (CHANNEL)param.Grabber.CameraLink.Channel;
                // Only the first entry is used. It is written to the field directly, so the
                // IniFileName checks do not run, and a bad path only shows up as an AcapSelectFile
                // failure in Open.
                iniFileName = param.Grabber.CameraLink.IniFileList[0];

                Initialize(param);

            }
            catch (Exception e)
            {

                throw e;

            }
        }


        /// <Summary>
        /// 初期化設定
        /// </Summary>
        private void Initialize(ICaptureDevice.CameraParameter param)
        {

            item = new Item.CommonItem();


            InitializeGrabber(param);
        }

        /// <Summary>
        /// グラバー初期設定
        /// </Summary>
        /// <param name="param"></param>
        private void InitializeGrabber(ICaptureDevice.CameraParameter param)
        {
            // The delegate must exist before Open, which turns it into the function pointer
            // registered with the driver.
            callBack = new CallBackDelegate(CallBack);

            // On a new instance hDevice is -1 and gch is unallocated, so this call releases
            // nothing.
            Close();

            item.FlipRotateType = param.ImageRotation.ToRotateFlipType();
            Open(param);
        }

        #region ini設定群
        string IniFileName
        {
            get
            {
                return iniFileName;
            }
            set
            {
                // A null value passes this test. It then fails File.Exists, which returns false
                // for null, so it ends in FileNotFoundException.
                if (value == "")
                {
                    throw new System.ArgumentNullException("iniFile", Properties.Resources.EXEC_APX3312_null);
                }
                if (System.IO.File.Exists(value) == false)
                {
                    throw new System.IO.FileNotFoundException(Properties.Resources.EXEC_APX3312_cantFindFile + value);
                }

                iniFileName = value;
            }
        }

        CHANNEL Channel
        {
            get
            {
                return channel;
            }
            set
            {
                // The range test relies on the enum's numeric order, so any cast integer outside
                // 1–2 is rejected.
                if ((value >= CHANNEL.CH1) && (value <= CHANNEL.CH2))
                {
                    channel = value;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException(
                        Properties.Resources.EXEC_APX3312_ChannelValue + value.ToString()
                        );
                }
            }
        }
        #endregion







        //ライブラリのバージョン確認
        internal string GetFileVirsion()
        {
            System.Text.StringBuilder stVer = new System.Text.StringBuilder();
            // The DLL's return code is ignored. The result is whatever text the DLL writes into
            // the builder, which starts empty.
            AcapLib2.AcapGetFileVersion("AcapLib2.dll", stVer);

            return stVer.ToString();
        }

        #region Open
        //グラバーの初期設定をおこなう
        internal void Open(ICaptureDevice.CameraParameter param)
        {
            AcapLib2.ACAPBOARDINFO AcapBoardInfo = new AcapLib2.ACAPBOARDINFO();
            Int32 nResult = AcapLib2.AcapGetBoardInfo(ref AcapBoardInfo);

            // A result of 0 counts as failure, and ErrorHandling then throws, so the board table
            // is not read after a failed query.
            if (nResult == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }

            // deviceID picks the board name and ID from the table, and Channel picks CH1 or CH2 on
            // that board.
            hDevice =
                AcapLib2.AcapOpen(
                    AcapBoardInfo.stBoardIndex[deviceID].pBoardName,
                    AcapBoardInfo.stBoardIndex[deviceID].nBoardID,
                    (Int32)Channel
                    );

            if (hDevice == -1)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }

            // Runs right after opening. Any status other than idle, busy or waiting for a trigger
            // closes the new handle and throws.
            CheckDeviceStatus();

            //初期化タイプの設定 (YCV)
            if (AcapLib2.AcapSetInfo(hDevice, (Int32)Channel, 12293, 0, 0) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }

            //使うファイルのセット
            if (AcapLib2.AcapSelectFile(hDevice, (Int32)Channel, iniFileName, 0) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }

            dwEvent = 3; // イベント(1 但し、2つ目のイベントを入力した場合、1つ目のイベントは無効になります)若番が優先

            // This pointer stays valid only while callBack is referenced. Registering it routes
            // native events into CallBack.
            IntPtr callbackPointer = Marshal.GetFunctionPointerForDelegate(callBack);
            if (AcapLib2.AcapRegistCallback(hDevice, (Int32)Channel, dwEvent, callbackPointer) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }

            //X-SIZE
            if (AcapLib2.AcapGetInfo(hDevice, (Int32)Channel, 0x1001, 0, ref item.frameWidth) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }
            else
            {
                // The defaults keep the size read at open time, so ChangeFrameInfo always divides
                // the full size. For example, ratio 2 and then ratio 4 on a width of 2048 give
                // 1024 and then 512, not 256.
                item.frameWidthDefault = item.frameWidth;
            }

            //Y-SIZE
            if (AcapLib2.AcapGetInfo(hDevice, (Int32)Channel, 0x1002, 0, ref item.frameHeight) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }
            else
            {
                item.frameHeightDefault = item.frameHeight;
            }

            //BIT/PIXEL
            if (AcapLib2.AcapGetInfo(hDevice, (Int32)Channel, 0x1007, 0, ref item.frameBitPerPix) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }

            if (AcapLib2.AcapSetInfo(hDevice, (Int32)Channel, 0x100A, 0, 1) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }


            //バッファの用意
            //バイトデータの配列を用意する。
            fixedFrameBuffer = new ushort[(Int32)(item.frameWidth * item.frameHeight)];

            // 上で用意した配列が動いてしまうと、Image_prcが画像を参照していた場合、タイミング的に画像が崩れてしまう。
            // そのため、参照先が変わらないように、Image_prcがそのバイトデータを使っている間はそのバイト配列が動かないように
            // する。
            gch = GCHandle.Alloc(fixedFrameBuffer, GCHandleType.Pinned);

            // Image_prcに渡すバイトデータの先頭を入れる。
            _pImgBuf = Marshal.UnsafeAddrOfPinnedArrayElement(fixedFrameBuffer, 0);

            //IcsSetEventBufferの代わり。画像データをポインタの配列に
            if (AcapLib2.AcapSetBufferAddress(hDevice, (Int32)Channel, 0x10A0, 1, _pImgBuf) == 0)
            {
                // If the address cannot be registered, Close inside ErrorHandling unpins the
                // buffer allocated just above.
                ErrorHandling(Properties.Resources.EXEC_APX3312_InitializeGrabber);
            }
        }
        #endregion


        // ハードタップ設定を反映させるための処理
        int SetHflip(bool enable)
        {
            // The flag is converted to 1 or 0. The native result is returned unchecked, so a
            // failure yields 0 rather than an exception.
            return AcapLib2.AcapSetInfo(hDevice, (Int32)Channel, 0x1025, 0, Convert.ToInt32(enable));
        }

        #region Close

        /// <Summary>
        /// デストラクタ
        /// </Summary>
        ~APX_3312()
        {

            // Releases the handle and pin even when Close was never called. Close can run
            // repeatedly because each step checks its state first.
            Close();

        }

        /// <Summary>
        /// エラー発生時の処理
        /// </Summary>
        /// <param name="message"></param>
        void CauseInvalidOperationException(string message)
        {
            AcapLib2.ACAPERRORINFO AcapErrInfo = new AcapLib2.ACAPERRORINFO();
            // Reads the driver's last error record, passing bErrReset as 0.
            AcapLib2.AcapGetLastErrorCode(ref AcapErrInfo, 0);

            // The message is the caller's resource text followed by "Common: …, 3312: …" from the
            // two error dictionaries. A code missing from either dictionary adds no text for that
            // part.
            throw new System.InvalidOperationException(message + AcapLib2.GetErrorMessage(AcapErrInfo));
        }


        /// <Summary>
        /// エラー時の処理
        /// </Summary>
        /// <param name="message"></param>
        void ErrorHandling(string message)
        {
            // The device is closed and the buffer unpinned before the throw. This method always
            // throws, so nothing after an ErrorHandling call in the same branch runs.
            Close();
            CauseInvalidOperationException(message);
        }

        /// <Summary>
        /// 解放処理（Dispose無くしました）
        /// </Summary>
        public void Close()
        {
            if (hDevice != -1)
            {
                // hDevice is reset to -1 afterwards, so a second Close does not call AcapClose
                // again with the same handle.
                AcapLib2.AcapClose(hDevice, (Int32)Channel);
                hDevice = -1;
            }

            // gch.Free clears IsAllocated, so a second Close skips this step.
            if (gch.IsAllocated)
            {
                gch.Free();
            }
        }
        #endregion



        #region トリガ設定
        /// <Summary>
        /// トリガ信号の設定シャッター信号を付加する
        /// </Summary>
        /// <param name="ulExpCycle">露光周期</param>
        /// <param name="ulExposure">露光時間</param>
        /// <param name="level">露光信号の極性 0(低) / 1(高)</param>
        public void SetExternalTriggerParameter(UInt32 ulExpCycle, UInt32 ulExposure, Int32 level)
        {
            //TRIG_EXSHT
            if (AcapLib2.AcapSetShutterTrigger(hDevice, (Int32)Channel, ulExpCycle, ulExposure, level, 0, 1) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_SetShutterTrigger);
            }

            // The read-back values are only logged. The AcapGetInfo results are not checked, so a
            // failed read here does not throw.
            Int32 取得値 = 0;
            AcapLib2.AcapGetInfo(hDevice, (Int32)Channel, 0x100E, 0, ref 取得値);
            Int32 Os = 取得値; //露光
            AcapLib2.AcapGetInfo(hDevice, (Int32)Channel, 0x100D, 0, ref 取得値);
            Int32 St = 取得値; //周期

            TraceLog log = new TraceLog();
            log.Information = "GrabberSetTriggerRes Cycle_um: " + St.ToString() + " ExposureTime_um: " + Os.ToString();
            Provider.Current.WriteLog(log);
        }



        #endregion


        /// <Summary>
        /// 画像サイズの変更
        /// </Summary>
        /// <param name="reductionRatio"></param>
        public void ChangeFrameInfo(uint reductionRatio)
        {
            // Integer division from the defaults, e.g. 2048/2 = 1024 and 1000/3 = 333. A
            // reductionRatio of 0 throws DivideByZeroException before any device call.
            item.frameWidth = item.frameWidthDefault / (Int32)reductionRatio;
            item.frameHeight = item.frameHeightDefault / (Int32)reductionRatio;

            if (AcapLib2.AcapSetInfo(hDevice, (Int32)Channel, 0x1001, -1, item.frameWidth) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_AcapSetInfo + item.frameWidth.ToString());
            }

            if (AcapLib2.AcapSetInfo(hDevice, (Int32)Channel, 0x1002, -1, item.frameHeight) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_AcapSetInfo + item.frameHeight.ToString());
            }

            //IcsReflectCameraParameter相当
            if (AcapLib2.AcapReflectParam(hDevice, (Int32)Channel) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_AcapReflectParam + item.frameHeight.ToString());
            }
        }

        /// <Summary>
        /// 画像取り込み開始
        /// </Summary>
        public void GrabStart(uint inputNumber)
        {
            // Resets the counters kept in item before the driver is started.
            item.CurrentNumber = 0;
            item.GrabEndNumber = inputNumber;

            if ((0 <= inputNumber) && (inputNumber <= UInt16.MaxValue / 4))
            {
                stopWatch.Reset();
                stopWatch.Start();
            }

            // UInt16.MaxValue / 4 is 16383. Larger counts throw ArgumentOutOfRangeException
            // without touching the device.
            if (inputNumber <= UInt16.MaxValue / 4)
            {

                if (AcapLib2.AcapGrabStart(hDevice, (Int32)Channel, (Int32)item.GrabEndNumber) == 0)
                {
                    ErrorHandling(Properties.Resources.EXEC_APX3312_AcapGrabStart);
                }
                // Measures the time spent in AcapGrabStart and logs it. The stopwatch is then
                // restarted without Reset, so it keeps accumulating from the logged value.
                stopWatch.Stop();
                TraceLog log = new TraceLog();
                log.Information = "ACAP Grab Started:" + stopWatch.ElapsedMilliseconds.ToString();
                Provider.Current.WriteLog(log);

                stopWatch.Start();

            }
            else
            {
                string s = string.Format(Properties.Resources.COMMON_ERR_InputNumber, inputNumber, UInt16.MaxValue / 4);
                throw new System.ArgumentOutOfRangeException(s);
            }

        }
        /// <Summary>
        /// 画像取り込み停止
        /// </Summary>
        public void GrabStop()
        {
            if (AcapLib2.AcapGrabStop(hDevice, (Int32)Channel) == 0)
            {
                ErrorHandling(Properties.Resources.EXEC_APX3312_GrabStop);
            }
        }

        /// <Summary>
        /// 無限の取り込み
        /// 流用なので、
        /// 画像取り込み終了要求を送る際は、GrabStop();を使ってください。
        /// </Summary>
        public void GrabStart()
        {
            // 0 passes the range check and is sent as the input count for the endless grab.
            GrabStart(0);
        }

        /// <Summary>
        /// 取り込み画像高さ[pix]
        /// </Summary>
        public int FrameHeight
        {
            // Returns the size after any ChangeFrameInfo reduction, not the default.
            get { return item.frameHeight; }
        }

        /// <Summary>
        /// 取り込み画像幅[pix]
        /// </Summary>
        public int FrameWidth
        {
            get { return item.frameWidth; }
        }


        /// <Summary>
        /// 状態確認 トリガ―待ちまたはアイドル状態まで待つ
        /// </Summary>
        public void CheckDeviceStatus()
        {
            Int32 returnValue = 0;
            // The status value is written and then read back. Neither call's result is checked;
            // only the value read back decides the outcome.
            AcapLib2.AcapSetInfo(hDevice, (Int32)Channel, 0x3001, 0, 0);
            AcapLib2.AcapGetInfo(hDevice, (Int32)Channel, 0x3001, 0, ref returnValue);


            if (returnValue == 0x0001) { return; } //アイドル状態
            if (returnValue == 0x000C) { return; } //イベントトリガ―待ち状態  ※取り込みは行われない
            // Busy falls through and returns normally. Any other value, including 0, closes the
            // device and throws with the channel and value in the message.
            if (returnValue != 0x0004) //0x0004:ビジー状態 // データを取り込み中
            {
                string s = string.Format(Properties.Resources.EXEC_APX3312_CheckDeviceStatus, Channel.ToString(), returnValue.ToString());
                ErrorHandling(s);
            }

        }

        /// <Summary>
        /// タイムアウトの設定
        /// </Summary>
        public int GrabTimeOut_ms { get; set; }


        /// <Summary>
        /// コールバック関数のポインタを設定する
        /// </Summary>
        /// <param name="fEventFunc">取得したデータの処理を行う関数</param>
        public
            void
            RegistCallback(
            CameraFunction.CallBackDelegate fEventFunc
        )
        {
            // Replaces any earlier handler; only one is kept.
            callback = fEventFunc;
        }

        private void CallBack(
            System.Int32 nCamera,
            System.UInt32 ulEvent,
            System.Int32 nFrame,
            System.Int32 nIndex
        )
        {

            // Only events 1 and 2 reach the handler, which receives the event number alone.
            // nCamera, nFrame and nIndex are dropped, and other event values are ignored.
            switch (ulEvent)
            {
                case 1:
                    callback.Invoke(1);
                    break;
                case 2:
                    callback.Invoke(2);
                    break;
            }
        }


        /// <summary>
        /// バイトデータを取得し、それを元にYCVImageを作る。
        /// </summary>
        /// <returns></returns>
        public void LockData(out ImageLib.Images.YCVImage image)
        {
            // Reads from the pinned buffer, so it only works between Open and Close. The copy
            // itself and its sizing are done by item.
            item.ImageCopy(_pImgBuf, out image);
        }

        /// <Summary>
        /// YCVImageを作るために使った、IntPtrの排他処理を解除する。
        /// </Summary>
        public void UnLockData()
        {
            // There is nothing to release, because the buffer stays pinned until Close.
            return;
        }

        /// <Summary>
        /// カメラのグラブを一時中止
        /// </Summary>
        public void SuspendCapturing()
        {

        }

        //取り込み再開

        /// <Summary>
        /// カメラのグラブを再開
        /// </Summary>
        public void ResumeCapturing()
        {

        }

    }
}
