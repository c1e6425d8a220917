/*
 * Maps the board-specific error codes (the dwBoardErrorCode of an error record) to Japanese text.
 * GetErrorMessage builds a new instance on each call and looks codes up with TryGetValue, so an
 * unlisted code gives no text.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{
    internal class APX_3312ErrorInfoDictionary
    {
        private Dictionary<int, string> errorInfoDic;

        /// <summary>
        /// Exposes the dictionary itself, not a copy. Changes made through it last only as long as
        /// this instance, and GetErrorMessage never reuses an instance.
        /// </summary>
        public Dictionary<int, string> ErrorInfoDic
        {
            get
            {
                return this.errorInfoDic;
            }
        }

        // エラーコードに対応させるためのマッピング
        internal APX_3312ErrorInfoDictionary()
        {
            // ドライバからのエラーメッセージ
            this.errorInfoDic = new Dictionary<int, string>();

            // Key 0 covers the case where the driver reports no board error.
            this.errorInfoDic[0] = @"エラーなし";
            this.errorInfoDic[0xF301] = @"ドライバエラー";
            this.errorInfoDic[0xF302] = @"パラメータが不正";
            this.errorInfoDic[0xF303] = @"デバイスが見つからない";
            this.errorInfoDic[0xF304] = @"イベントが登録エラー";
            this.errorInfoDic[0xF305] = @"ハンドルが不正";
            this.errorInfoDic[0xF306] = @"取り込みが不正";
            this.errorInfoDic[0xF307] = @"取り込み中";
            this.errorInfoDic[0xF308] = @"タイムアウト";
            this.errorInfoDic[0xF309] = @"設定が不足している";
            this.errorInfoDic[0xF30A] = @"カメラが接続されていない";
            this.errorInfoDic[0xF30B] = @"指定されたポインタがNULLです";
            this.errorInfoDic[0xF30C] = @"不正なXサイズが設定された";
            this.errorInfoDic[0xF30D] = @"不正なYサイズが設定された";
            this.errorInfoDic[0xF30E] = @"バッファの登録に失敗した";
            this.errorInfoDic[0xF30F] = @"カメラ種別(エリア・ライン)が間違っている";
            this.errorInfoDic[0xF310] = @"入力を強制停止した";
            this.errorInfoDic[0xF311] = @"設定されたチャンネルはオープンされていない";
            this.errorInfoDic[0xF312] = @"FIFOエラーが発生した";
            this.errorInfoDic[0xF313] = @"DMAエラーが発生した";
            this.errorInfoDic[0xF314] = @"レジストリキーの取得に失敗";

            // The listed keys run without gaps from 0xF301 to 0xF31B.
            this.errorInfoDic[0xF315] = @"CAM1のカメラが接続されていない";
            this.errorInfoDic[0xF316] = @"CAM2のカメラが接続されていない";
            this.errorInfoDic[0xF317] = @"PoCLが異常状態";
            this.errorInfoDic[0xF318] = @"DLLエラー";
            this.errorInfoDic[0xF319] = @"ライブラリエラー";
            this.errorInfoDic[0xF31A] = @"不明なエラー";
            this.errorInfoDic[0xF31B] = @"64bitOSでは使用できない";

            // This key stands apart from that run, so codes from 0xF31C to 0xF3FE find no entry.
            this.errorInfoDic[0xF3FF] = @"サポートされていない";

        }
    }
}
