/*
 * Maps the driver's common error codes (the dwCommonErrorCode of an error record) to Japanese
 * text. GetErrorMessage uses it for the "Common:" part of exception messages. It builds a fresh
 * instance on each call, casts the code to int and looks it up with TryGetValue.
 */
using System.Collections.Generic;
namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.FrameGrabber.AcapLib2
{

    internal class CommonErrorInfoDictionary
    {
        /// <summary>
        /// Filled only in the constructor. Every instance gets its own copy of the same entries.
        /// </summary>
        private Dictionary<int, string> errorInfoDic ;

        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<int, string> ErrorInfoDic
        {
            get
            {
                return this.errorInfoDic;
            }
        }

        // エラーコードに対応させるためのマッピング
        internal CommonErrorInfoDictionary()
        {

            // The indexer assignments below add each key. Assigning the same key twice would keep
            // the later text rather than throw.
            this.errorInfoDic = new Dictionary<int, string>();

            // Code 0 covers the case where no common error was recorded.
            this.errorInfoDic[0x0000] = @"エラーなし";
            // The per-operation failures run without gaps from 0xF101 to 0xF137, one key for each
            // failing kind of call. For example, 0xF10A means the named file was not found.
            this.errorInfoDic[0xF101] = @"ボードが見つからない";
            this.errorInfoDic[0xF102] = @"ボード名が間違っている";
            this.errorInfoDic[0xF103] = @"指定したボード番号がない";
            this.errorInfoDic[0xF104] = @"同じボード番号が複数存在する";
            this.errorInfoDic[0xF105] = @"ハンドルが不正";
            this.errorInfoDic[0xF106] = @"指定したチャンネルが不正";
            this.errorInfoDic[0xF107] = @"メモリ確保に失敗した";
            this.errorInfoDic[0xF108] = @"排他用ハンドルが不正";
            this.errorInfoDic[0xF109] = @"関数が排他状態になっている";
            this.errorInfoDic[0xF10A] = @"指定したファイルが見つからない";
            this.errorInfoDic[0xF10B] = @"イベント待ちでタイムアウト";
            this.errorInfoDic[0xF10C] = @"デバイスのオープンに失敗した";
            this.errorInfoDic[0xF10D] = @"デバイスのクローズに失敗した";
            this.errorInfoDic[0xF10E] = @"ボードの初期化に失敗した";
            this.errorInfoDic[0xF10F] = @"設定値の反映に失敗した";
            this.errorInfoDic[0xF110] = @"一画面入力に失敗した";
            this.errorInfoDic[0xF111] = @"一画面入力待ちに失敗した";
            this.errorInfoDic[0xF112] = @"連続入力に失敗した";
            this.errorInfoDic[0xF113] = @"連続入力停止に失敗した";
            this.errorInfoDic[0xF114] = @"強制停止処理に失敗した";
            this.errorInfoDic[0xF115] = @"フレーム数の取得に失敗した";
            this.errorInfoDic[0xF116] = @"イベント登録に失敗した";
            this.errorInfoDic[0xF117] = @"イベント待機に失敗した";
            this.errorInfoDic[0xF118] = @"コールバック関数の登録に失敗した";
            this.errorInfoDic[0xF119] = @"エンコーダの設定に失敗した";
            this.errorInfoDic[0xF11A] = @"エンコーダの取得に失敗した";
            this.errorInfoDic[0xF11B] = @"トリガの設定に失敗した";
            this.errorInfoDic[0xF11C] = @"ライントリガの設定に失敗した";
            this.errorInfoDic[0xF11D] = @"外部トリガの設定に失敗した";
            this.errorInfoDic[0xF11E] = @"外部トリガ待ちを中止した";
            this.errorInfoDic[0xF11F] = @"ストロボの設定に失敗した";
            this.errorInfoDic[0xF120] = @"GPIOの設定に失敗した";
            this.errorInfoDic[0xF121] = @"画像ビット変換に失敗した";
            this.errorInfoDic[0xF122] = @"カメラリンク設定に失敗した";
            this.errorInfoDic[0xF123] = @"DMA設定に失敗した";
            this.errorInfoDic[0xF124] = @"シリアルオープンに失敗した";
            this.errorInfoDic[0xF125] = @"シリアルクローズに失敗した";
            this.errorInfoDic[0xF126] = @"シリアル送信（書き込み）に失敗した";
            this.errorInfoDic[0xF127] = @"シリアル受信（読み込み）に失敗した";
            this.errorInfoDic[0xF128] = @"シリアルパラメータの設定に失敗した";
            this.errorInfoDic[0xF129] = @"シリアルパラメータの取得に失敗した";
            this.errorInfoDic[0xF12A] = @"シリアルハンドルが不正";
            this.errorInfoDic[0xF12B] = @"指定されたポートは使用できない";
            this.errorInfoDic[0xF12C] = @"バッファアドレスの設定に失敗した";
            this.errorInfoDic[0xF12D] = @"バッファアドレスの取得に失敗した";
            this.errorInfoDic[0xF12E] = @"カメラリンク設定（拡張）に失敗した";
            this.errorInfoDic[0xF12F] = @"イベント待ちを中止した";
            this.errorInfoDic[0xF130] = @"ボード情報の取得に失敗した";
            this.errorInfoDic[0xF131] = @"値の設定に失敗した";
            this.errorInfoDic[0xF132] = @"値の取得に失敗した";
            this.errorInfoDic[0xF133] = @"イニシャルファイルの読み込みに失敗した";
            this.errorInfoDic[0xF134] = @"ファイルバージョンの取得に失敗した";
            this.errorInfoDic[0xF135] = @"コールバック関数登録（拡張）に失敗した";
            this.errorInfoDic[0xF136] = @"ROI画像変換に失敗した";
            // 0xF138 through 0xF200 have no entry. A lookup there leaves the text null, and the
            // string concatenation in GetErrorMessage adds nothing for it.
            this.errorInfoDic[0xF137] = @"カメラリンク設定の取得に失敗した";

            // The argument errors are numbered by position: the low byte is the 1-based index of
            // the bad argument. For example, 0xF203 reports the third argument, and 0xF20B the
            // eleventh.
            this.errorInfoDic[0xF201] = @"パラメータエラー（第1引数）";
            this.errorInfoDic[0xF202] = @"パラメータエラー（第2引数）";
            this.errorInfoDic[0xF203] = @"パラメータエラー（第3引数）";
            this.errorInfoDic[0xF204] = @"パラメータエラー（第4引数）";
            this.errorInfoDic[0xF205] = @"パラメータエラー（第5引数）";
            this.errorInfoDic[0xF206] = @"パラメータエラー（第6引数）";
            this.errorInfoDic[0xF207] = @"パラメータエラー（第7引数）";
            this.errorInfoDic[0xF208] = @"パラメータエラー（第8引数）";
            this.errorInfoDic[0xF209] = @"パラメータエラー（第9引数）";
            this.errorInfoDic[0xF20A] = @"パラメータエラー（第10引数）";
            // 0xF20B is the last argument key, so codes for a twelfth or later argument find no
            // text.
            this.errorInfoDic[0xF20B] = @"パラメータエラー（第11引数）";

        }

    }
}
