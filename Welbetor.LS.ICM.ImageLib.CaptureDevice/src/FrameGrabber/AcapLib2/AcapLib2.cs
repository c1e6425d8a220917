using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    /// <summary>
    /// P/Invoke declarations for the board driver, plus a helper that turns a driver error record
    /// into text. Every entry point here returns 0 on failure; callers must read
    /// AcapGetLastErrorCode to learn why. The struct layouts and fixed array sizes must match what
    /// the driver expects, or marshalling will misread the fields.
    /// </summary>
    public class AcapLib2
    {
        //------------------
        // 構造体
        //------------------
        /// <Summary>
        /// ボードインデックス構造体
        /// </Summary>
        public struct BOARDINDEX
        {
            /// ボード名
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string pBoardName;

            // ボリューム番号
            public Int32 nBoardID;
        };


        /// <Summary>
        /// ボードデバイス数取得情報構造体
        /// </Summary>
        public struct ACAPBOARDINFO
        {
            // 認識数
            public Int32 nBoardNum;

            // ボード情報構造体
            /// <Summary>
            /// ACAP_BOARD_NAME_MAX=16
            /// </Summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public BOARDINDEX[] stBoardIndex;
        };


        /// <Summary>
        /// エラー情報構造体
        /// </Summary>
        public struct ACAPERRORINFO
        {
            /// エラーチャンネル
            public Int32 nChannel;
            /// 共通エラーコード
            public uint dwCommonErrorCode;
            /// ボードエラーコード
            public uint dwBoardErrorCode;
            /// 拡張エラーコード
            public uint dwExtendErrorCode;
        };




        /// <Summary>
        /// ビット配置情報構造体
        /// </Summary>
        public struct BITASSIGNINFO
        {
            /// bit配置モード
            public Int32 nArrangeMode;
            /// カメラリンクからのデータビット幅(8bit / 10bit / 12bit / 14bit)
            public Int32 nCameraBit;
            /// 分配処理後のデータビット幅(8bit / 10bit / 12bit / 14bit)
            public Int32 nBitShift;
            /// 分配数
            public Int32 nTapNum;
            /// クリップするか
            public Int32 nHighClip;
            /// １ライン中の取り込みピクセル数
            public Int32 nTotalXSize;
            /// [ACAPU_MAX_ARRAY_SIZE_TAP_DIRECTION] 最大数8 CH分配方向
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public Int32[] nTapDirection;
            /// ライン反転
            public Int32 nLineReverse;
            /// アッパー陽・下位の取得条件
            public Int32 nDataMaskLower;
            /// アッパー陰・上位の取得条件
            public Int32 nDataMaskUpper;
            /// [ACAPU_MAX_ARRAY_SIZE_RESERVE] 最大数15 リザーブ
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public Int32[] nReserve;
        };





        //--------------
        // プロトタイプ
        //--------------


        /// <Summary>
        /// ボードデバイス数取得
        /// </Summary>
        /// <param name="pAcapBoardInfo"></param>
        /// <returns>0:エラー 0以外：デバイス数</returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGetBoardInfo(ref ACAPBOARDINFO pAcapBoardInfo);


        /// <Summary>
        /// デバイスオープン
        /// </Summary>
        /// <param name="pBoardName">検索したいボード名</param>
        /// <param name="nBoardNo">検索したいボード番号(AcapGetBoardInfoで取得した値)</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <returns>0：エラー 0以外：オープンしたハンドル(各API引数に指する)</returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapOpen(String pBoardName, Int32 nBoardNo, Int32 nChannelID);


        /// <Summary>
        /// デバイスクローズ
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <returns>0：エラー 0以外：正常終了</returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapClose(
            Int32 hDevice,
            Int32 nChannelID);


        /// <Summary>
        /// 設定値の変更
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="ulType">設定タイプ</param>
        /// <param name="nMemNumber">設定するメモリ番号</param>
        /// <param name="nValue">設定する値</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetInfo(
            Int32 hDevice,
            Int32 nChannelID,
            UInt32 ulType,
            Int32 nMemNumber,
            Int32 nValue);

        /// <Summary>
        /// 設定値の取得
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="ulType">設定タイプ</param>
        /// <param name="nMemNumber">設定するメモリ番号</param>
        /// <param name="npValue">設定する値を格納するポインタ</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGetInfo(
            Int32 hDevice,
            Int32 nChannelID,
            UInt32 ulType,
            Int32 nMemNumber,
            ref Int32 npValue);


        /// <Summary>
        ///画像バッファアドレスの設定
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="ulType">設定タイプ</param>
        /// <param name="nMemNumber">設定するメモリ番号</param>
        /// <param name="pAddress">画像格納バッファのポインタ</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetBufferAddress(
            Int32 hDevice,
            Int32 nChannelID,
            UInt32 ulType,
            Int32 nMemNumber,
            IntPtr pAddress);


        /// <Summary>
        /// 画像バッファアドレスの取得
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="ulType">設定タイプ</param>
        /// <param name="nMemNumber">設定するメモリ番号</param>
        /// <param name="pAddress">画像格納バッファのポインタ</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGetBufferAddress(
            Int32 hDevice,
            Int32 nChannelID,
            UInt32 ulType,
            Int32 nMemNumber,
            ref IntPtr pAddress);

        /// <Summary>
        /// カメラパラメータの再反映
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <returns>0：エラー 0以外：正常終了</returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapReflectParam(
            Int32 hDevice,
            Int32 nChannelID);


        /// <Summary>
        /// 連続入力開始
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="nInputNum">0:エラー final limitを超えていた場合、final limitを返り値とする</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGrabStart(
            Int32 hDevice,
            Int32 nChannelID,
            Int32 nInputNum);


        /// <Summary>
        /// 連続停止
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGrabStop(
            Int32 hDevice,
            Int32 nChannelID);

        /// <Summary>
        /// 強制終了要求
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGrabAbort(
            Int32 hDevice,
            Int32 nChannelID);


        /// <Summary>
        /// 初期化ファイル指定
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="pFileName">ファイル名</param>
        /// <param name="nReadWriteFlag">0：読み込み、1：書き込み</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSelectFile(
            Int32 hDevice,
            Int32 nChannelID,
            String pFileName,
            Int32 nReadWriteFlag);


        /// <Summary>
        /// シャッタートリガモード設定 Point Gray
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="ulExpCycle">露光周期</param>
        /// <param name="ulExposure">露光時間</param>
        /// <param name="nExpPol">露光信号の極性 nExpPol:0(Low) / 1(High)</param>
        /// <param name="nExpUnit"></param>
        /// <param name="nCCSel"></param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetShutterTrigger(
            Int32 hDevice,
            Int32 nChannelID,
            UInt32 ulExpCycle,
            UInt32 ulExposure,
            Int32 nExpPol,
            Int32 nExpUnit,
            Int32 nCCSel);


        /// <Summary>
        /// ラインセンサーモード設定
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="ulExpCycle">露光周期</param>
        /// <param name="ulExposure">露光時間</param>
        /// <param name="nExpPol">露光信号の極性 nExpPol:0(Low) / 1(High)</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetLineTrigger(
            Int32 hDevice,
            Int32 nChannelID,
            UInt32 ulExpCycle,
            UInt32 ulExposure,
            Int32 nExpPol);


        /// <Summary>
        /// 外部トリガ設定
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="nExtTrgEn">外部トリガ撮像 nExtTrgEn:0(内部信号トリガ) / 1(外部トリガ)</param>
        /// <param name="nExtTrgPol">外部トリガ信号の極性 nExpPol:0(Low) / 1(High)</param>
        /// <param name="nExtTrgDly">外部トリガ信号からシャッタを切るまでの遅延</param>
        /// <param name="nExtTrgChatter">外部トリガ信号のチャタリング防止時間</param>
        /// <param name="ulTimeout">Acap140LibのAcapGrabStartで、外部信号を待つ場合のタイムアウト時間</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetExternalTrigger(
            Int32 hDevice,
            Int32 nChannelID,
            Int32 nExtTrgEn,
            Int32 nExtTrgPol,
            Int32 nExtTrgDly,
            Int32 nExtTrgChatter,
            UInt32 ulTimeout);


        /// <Summary>
        /// ストロボ発生設定
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="nStrobeEn">ストロボ発生を行うか nStrobeEn:0(発生しない) / 1(発生する)</param>
        /// <param name="wStrobeDelay">露光開始からストロボ発生までの遅延(STANDARD/ADVANCED タイプ)</param>
        /// <param name="wStrobeTime">ストロボ発生カウンタ</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetStrobe(
            Int32 hDevice,
            Int32 nChannelID,
            Int32 nStrobeEn,
            UInt16 wStrobeDelay,
            UInt16 wStrobeTime);


        /// <Summary>
        /// GPIOの設定
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="nInOut">0:入力 1:出力</param>
        /// <param name="nMode">GPIOのモードを設定する nInOutが入力の場合 nMode:0：一定時間待ち 1：負の値を検出待ち 2：正の値を検出待ち</param>
        /// <param name="nLevel">出力レベルを設定 ※nInOutが出力の場合のみ　nLevel：0：Low 1：High 2：High 出力（押している間High）</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetGPIO(
            Int32 hDevice,
            Int32 nChannelID,
            Int32 nInOut,
            Int32 nMode,
            Int32 nLevel
            );


        /// <Summary>
        /// エンコーダの設定
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="nEncEnable">エンコーダの取り込む信号 nEncEnable 0:無効 1:A相のみ 2:B相のみ 3:A相とB相</param>
        /// <param name="nEncMode">クリッピングの条件 0:最大値でCｌip 1:Comp1でClip</param>
        /// <param name="nEncStart">ルートカウントの初期値</param>
        /// <param name="nEncPhase">0:反転しない 1:正転の時反転 2:反転の時反転</param>
        /// <param name="nEncDirection">0:双方向 1:一方向(UP) 2:一方向(DOWN)</param>
        /// <param name="nZPhaseEnable">0:Z相無効 1:Z相有効</param>
        /// <param name="ulCompare1">COMP－1に代入する値</param>
        /// <param name="ulCompare2">COMP－2に代入する値</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetEncoder(
            Int32 hDevice,
            Int32 nChannelID,
            Int32 nEncEnable,
            Int32 nEncMode,
            Int32 nEncStart,
            Int32 nEncPhase,
            Int32 nEncDirection,
            Int32 nZPhaseEnable,
            UInt32 ulCompare1,
            UInt32 ulCompare2);


        /// <Summary>
        /// エンコーダの取得
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="npEncEnable">エンコーダの取り込む信号 nEncEnable 0:無効 1:A相のみ 2:B相のみ 3:A相とB相</param>
        /// <param name="npEncMode">クリッピングの条件 0:最大値でCｌip 1:Comp1でClip</param>
        /// <param name="npEncStart">ルートカウントの初期値</param>
        /// <param name="npEncPhase">0:反転しない 1:正転の時反転 2:反転の時反転</param>
        /// <param name="npEncDirection">0:双方向 1:一方向(UP) 2:一方向(DOWN)</param>
        /// <param name="npZPhaseEnable">0:Z相無効 1:Z相有効</param>
        /// <param name="ulpCompare1">COMP－1に代入する値</param>
        /// <param name="ulpCompare2">COMP－2に代入する値</param>
        /// <param name="ulpComp2Count"></param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGetEncoder(
            Int32 hDevice,
            Int32 nChannelID,
            ref Int32 npEncEnable,
            ref Int32 npEncMode,
            ref Int32 npEncStart,
            ref Int32 npEncPhase,
            ref Int32 npEncDirection,
            ref Int32 npZPhaseEnable,
            ref uint ulpCompare1,
            ref uint ulpCompare2,
            ref uint ulpComp2Count);

        /// <Summary>
        /// ビット変換を行う
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="nSrcBit">変換前のビットデータ(8/10/12)</param>
        /// <param name="pSrcBuffer">変換前のビットデータ</param>
        /// <param name="nDstBit">変換後のビットデータ</param>
        /// <param name="pDstBuffer">変換後のビットデータ</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapImageConvert(
            Int32 hDevice,
            Int32 nChannelID,
            Int32 nSrcBit,
            IntPtr pSrcBuffer,
            Int32 nDstBit,
            IntPtr pDstBuffer);


        /// <Summary>
        /// ビット分配を行う(簡易版)
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="nCameraBit">カメラからの出力bit数(8/10/12/14)</param>
        /// <param name="nBitShift">出力bit数(8/10/12/14)</param>
        /// <param name="nTapNum">分配方法(1/2/4/8)</param>
        /// <param name="nTapDir">分配方向</param>
        /// <param name="nCLMask">CL からのマスク指定 0:全bit 1:下位8bit 2:上位8bit</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetBitAssign(
            Int32 hDevice,
            Int32 nChannelID,
            Int32 nCameraBit,
            Int32 nBitShift,
            Int32 nTapNum,
            Int32 nTapDir,
            Int32 nCLMask);

        /// <Summary>
        /// ビット配置情報の設定
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="pBitAssignInfo">ビット配置情報</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetBitAssignEx(
            Int32 hDevice,
            Int32 nChannelID,
            ref BITASSIGNINFO pBitAssignInfo);

        /// <Summary>
        /// ビット配置情報の取得
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="pBitAssignInfo">ビット配置情報</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGetBitAssignEx(
            Int32 hDevice,
            Int32 nChannelID,
            ref BITASSIGNINFO pBitAssignInfo);

        /// <Summary>
        /// フレーム番号の取得
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="npFramet"></param>
        /// <param name="npLine"></param>
        /// <param name="npIndex"></param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGetFrameNo(
            Int32 hDevice,
            Int32 nChannelID,
            ref Int32 npFramet,
            ref Int32 npLine,
            ref Int32 npIndex);


        /// <Summary>
        /// イベント情報の設定
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="dwEvent">設定するイベント</param>
        /// <param name="bEventEnable">設定する値 TRUE：イベント有効 FALSE：イベント無効</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapSetEvent(
            Int32 hDevice,
            Int32 nChannelID,
            UInt32 dwEvent,
            Int32 bEventEnable);


        /// <Summary>
        /// イベント終了待ち
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">出力CH(1 / 2)</param>
        /// <param name="dwEvent">指定するイベント</param>
        /// <param name="dwTimeout">指定するタイムアウト時間(ミリ秒)</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapWaitEvent(
            Int32 hDevice,
            Int32 nChannelID,
            UInt32 dwEvent,
            UInt32 dwTimeout);


        /// <Summary>
        /// コールバック関数の登録
        /// </Summary>
        /// <param name="hDevice">デバイスハンドル</param>
        /// <param name="nChannelID">CHの種類</param>
        /// <param name="dwEventMask">イベント</param>
        /// <param name="fEventFunc">コールバック関数</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapRegistCallback(
            Int32 hDevice,
            Int32 nChannelID,
            UInt32 dwEventMask,
            IntPtr fEventFunc);

        /// <Summary>
        /// ファイルバージョンの取得
        /// </Summary>
        /// <param name="pFileName">バージョンを取得したいDLL</param>
        /// <param name="pVerRev">バージョン格納先</param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGetFileVersion(
            String pFileName,
            StringBuilder pVerRev);


        /// <Summary>
        /// エラー：最後に発生したエラーの取得
        /// </Summary>
        /// <param name="pAcapErrInfo"></param>
        /// <param name="bErrReset"></param>
        /// <returns></returns>
        [DllImport("AcapLib2.dll")]
        public static extern Int32 AcapGetLastErrorCode(
            ref ACAPERRORINFO pAcapErrInfo,
            Int32 bErrReset);


        /// <summary>
        /// Builds "Common: &lt;text&gt;, 3312: &lt;text&gt;" from the common and board error codes.
        /// The extended code and the channel are not used. A code missing from a dictionary leaves
        /// info null, and adding null to a string yields empty text, so an unknown code gives an
        /// empty part rather than an exception.
        /// </summary>
        public static string GetErrorMessage(ACAPERRORINFO ercd)
        {
            // Both dictionaries are rebuilt on every call. That is acceptable because this only
            // runs on the error path.
            CommonErrorInfoDictionary cl = new CommonErrorInfoDictionary();
            APX_3312ErrorInfoDictionary al = new APX_3312ErrorInfoDictionary();

            string message = "Common: ";
            string info;

            // The uint codes are cast to int to match the dictionary keys. All mapped codes are
            // below 0x10000, so the cast never changes their value.
            cl.ErrorInfoDic.TryGetValue((int)ercd.dwCommonErrorCode, out info);
            message += info;
            message += ", 3312: ";
            // The second TryGetValue overwrites info. If it misses, info becomes null, so the
            // board part does not repeat the common text.
            al.ErrorInfoDic.TryGetValue((int)ercd.dwBoardErrorCode, out info);
            message += info;

            return message;
        }


    }

}
