/*
 * Stores license state, serializes it to text, encrypts that text with DataProtection and
 * caller-supplied entropy, and writes it to FilePath. The write goes through a sibling temp file:
 * the data is written and read back, copied over the target and read back, then one of the two
 * files is deleted. Each file step is retried with short pauses until it succeeds or the retries
 * run out. Failures surface as a false result or through the exception parameter, not as thrown
 * exceptions.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Threading;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// ライセンス情報保存用構造体
    /// (2019/05/15)Version1.0 現行ソフトのそのまま
    /// 暗号化と復号化を同時に実施するため、パブリックプロパティでフィールドを定義している
    /// </summary>
    [Serializable]
    public class LicenseInfo : ICloneable
    {
        #region 定数
        /// <summary>
        /// New objects start at CURRENT_STRUCT_VERSION; deserialized text can overwrite it through
        /// StructVersion.
        /// </summary>
        private string structVersion = CURRENT_STRUCT_VERSION;
        private const string CURRENT_STRUCT_VERSION = "1.0";
        #endregion
        #region プロパティ
        /// <summary>構造体のバージョン</summary>
        public string StructVersion
        {
            get { return this.structVersion; }
            set { this.structVersion = value; }
        }

        /// <summary>
        /// Excluded from XML serialization, so a deserialized instance has no path until one is
        /// set.
        /// </summary>
        [XmlIgnore]
        /// <summary>ファイルパス（保存先）</summary>
        public string FilePath { get; set; }
        /// <summary>初回ライセンス認証日</summary>
        public DateTime CreatedDate { get; set; }
        /// <summary>最終ライセンス更新日</summary>
        public DateTime LastUpdateDate { get; set; }
        /// <summary>ライセンス認証日時</summary>
        public DateTime ActivatedTime { get; set; }
        /// <summary>初回ライセンス認証済みか</summary>
        public bool IsValid { get; set; }
        /// <summary>アプリケーション入力によるライセンス削除解除済みか</summary>
        public bool IsRemoved { get; set; }
        /// <summary>一意に決められたID</summary>
        public string MID { get; set; }
        /// <summary>アクティベーションコード</summary>
        public string ActivationCode { get; set; }
        /// <summary>ライセンス削除キー</summary>
        public string RemovalCode { get; set; }
        #endregion
        #region メソッド
        /// <summary>文字列に変換する</summary>
        /// <returns>文字列表現</returns>
        public string Serialize()
        {
            return Serializer<LicenseInfo>.Serialize(this);
        }

        /// <summary>文字列から変換する</summary>
        /// <param name="str">文字列表現</param>
        /// <returns>ライセンス情報</returns>
        static public LicenseInfo Deserialize(string str)
        {
            return Serializer<LicenseInfo>.DeSerialize(str);
        }
        #endregion
        #region ファイルアクセス
        /// <summary>Licenceファイルを保存します</summary>
        /// <param name="optionalEntropyForLicense">暗号化に使う追加エントロピー</param>
        /// <returns>実行結果</returns>
        public bool SaveWithTempFile(byte[] optionalEntropyForLicense, out bool isCopyCompleted, ref Exception e)
        {
            // Returns true only when encryption, the round-trip check, the write, the copy and the
            // delete all succeed. isCopyCompleted can be true while the result is false if only
            // the final delete fails.
            bool isComplete = false;
            isCopyCompleted = false;
            try
            {
                var dprot = new DataProtection { UserData = this.Serialize() };
                dprot.Protect(optionalEntropyForLicense);

                var enc_dprot_text = dprot.Serialize();

                // Parses the serialized envelope back and compares its encrypted payload with the
                // original. On a mismatch nothing is written and false is returned.
                var check_dprot = DataProtection.Deserialize(enc_dprot_text);
                if (dprot.EncryptedData == check_dprot.EncryptedData)
                {
                    isComplete = WriteTextWithTempFile(this.FilePath, enc_dprot_text, Encoding.UTF8, out isCopyCompleted);
                }
            }
            catch (Exception ex)
            {
                // Any exception is handed back through e instead of being thrown; e is left
                // untouched on success.
                e = ex;
            }

            return isComplete;
        }

        private bool WriteTextWithTempFile(string path, string data, Encoding enc, out bool isCopyCompleted)
        {
            bool isComplete = false;
            isCopyCompleted = false;
            // The temp name toggles the _temp marker. For license.dat the temp is
            // license_temp.dat, and for license_temp.dat it is license.dat, with every _temp
            // occurrence removed. Both stay in the same directory with the same extension.
            string oriFileNameWithoutExt = Path.GetFileNameWithoutExtension(path);
            bool encrypted = oriFileNameWithoutExt.Contains("_temp");
            string newFileNameWithoutExt = encrypted ?
                oriFileNameWithoutExt.Replace("_temp", "") : oriFileNameWithoutExt + "_temp";
            string tempPath = Path.Combine(Path.GetDirectoryName(path), newFileNameWithoutExt + Path.GetExtension(path));

            // Data goes to the temp path first, and path is overwritten only after the temp file's
            // read-back matches.
            if (this.WriteText(tempPath, data, enc, 5))
            {
                isCopyCompleted = this.CopyFile(tempPath, path, data, enc, 5);
                // Without the marker, the temp file is deleted and path remains. With it, path
                // itself is deleted, leaving the unmarked file that now holds the same data.
                if (isCopyCompleted)
                {
                    //オリジナルファイルをバックアップファイルとする
                    isComplete = this.DeleteFile(encrypted ? path : tempPath, 5);
                }
            }

            return isComplete;
        }

        /// <summary>指定したファイルにテキストを書き出す</summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="data">文字列データ</param>
        /// <param name="enc">エンコーデイング形式</param>
        /// <returns>実行結果</returns>
        private bool WriteText(string path, string data, Encoding enc, int retry = 5)
        {
            // FileMode.Create truncates an existing file. The attempt counts as failed unless the
            // read-back text equals data exactly.
            Func<bool> memberFunc = () =>
            {
                using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                using (var sw = new StreamWriter(fs, enc))
                {
                    sw.Write(data);
                    sw.Flush();
                    sw.Close();
                }
                var verify = ReadText(path, enc);

                return data == verify;
            };

            return this.ExecRetryAction(memberFunc, retry);
        }

        /// <summary>指定したファイルをコピーする。</summary>
        /// <param name="src">元のファイル</param>
        /// <param name="dest">コピー先のファイル</param>
        /// <returns>実行結果</returns>
        private bool CopyFile(string src, string dest, string data, Encoding enc, int retry = 5)
        {
            Func<bool> memberFunc = () =>
            {
                // Overwrites dest, then verifies by reading dest back with the same encoding.
                File.Copy(src, dest, true);
                var verify = ReadText(dest, enc);

                return data == verify;
            };

            return this.ExecRetryAction(memberFunc, retry);
        }

        /// <summary>指定したパスにあるファイルを消す。</summary>
        /// <param name="path">削除対象パス</param>
        /// <returns>実行結果</returns>
        private bool DeleteFile(string path, int retry = 5)
        {
            Func<bool> memberFunc = () =>
            {
                // A missing file still counts as success.
                if (File.Exists(path))
                    File.Delete(path);

                return true;
            };

            return this.ExecRetryAction(memberFunc, retry);
        }

        private string ReadText(string path, Encoding enc)
        {
            string readText = null;

            // Throws if the file is missing or locked; callers run it inside ExecRetryAction,
            // which turns that into a failed attempt.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var sr = new StreamReader(fs, enc))
            {
                readText = sr.ReadToEnd();
                sr.Close();
            }

            return readText;
        }

        /// <summary>リトライ回数を指定した場合の処理を実行する。</summary>
        /// <param name="retry">リトライ回数</param>
        /// <returns>実行結果</returns>
        private bool ExecRetryAction(Func<bool> action, int retry)
        {
            // Runs action at most retry times, sleeping 50 ms after each false result or
            // exception, including the last. Retry 5 means up to five attempts and up to 250 ms of
            // sleep. Retry 0 or less returns false without calling action.
            bool isComplete = false;
            //入力された回数分だけ、Try-Catchブロックし、正しく実行できたら抜ける。
            int count = 0;
            while (retry > count)
            {
                try
                {
                    if (action.Invoke())
                    {
                        isComplete = true;
                        break;
                    }
                    else
                    {
                        count++;
                        Thread.Sleep(50);
                    }
                }
                catch
                {
                    //使用中だった場合など
                    count++;
                    Thread.Sleep(50);
                }
            }

            return isComplete;
        }

        #endregion

        #region implement ICloneable

        /// <summary>
        /// A shallow copy of all fields, FilePath included.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
