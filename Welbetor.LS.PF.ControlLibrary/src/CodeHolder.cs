/*
 * Holds a byte array and gives it in MrHBase64 text form, either plain or with padding removed and
 * hyphens every four characters, and parses both forms back into Source. The setters return false
 * and leave Source unchanged when the text is empty or not in Base64 shape. The hyphenated form is
 * restored by stripping hyphens and re-padding before the plain parser runs.
 */
namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// コードを保持するクラス
    /// </summary>
    public class CodeHolder
    {
        /// <summary>
        /// コードの元データ
        /// </summary>
        public byte[] Source
        {
            get;
            set;
        }

        /// <summary>
        /// MrHB64コードに変換したデータ
        /// </summary>
        public string MrHBase64
        {
            get
            {
                string result = string.Empty;

                if (this.Source != null)
                {
                    result = MrHBase64Convert.ToBase64String(this.Source);
                }

                return result;
            }
        }

        /// <summary>
        /// HifenedMrHBase64(MrHB64の文字列に4文字区切りのハイフンを入れたデータ)
        /// </summary>
        public string HifenedMrHBase64
        {
            get
            {
                string result = string.Empty;

                if (!string.IsNullOrEmpty(this.MrHBase64))
                {
                    // Padding is dropped before grouping. For example, 4 bytes give 8 characters
                    // ending in "==", which become six characters and then "ABCD-EF" style output.
                    // 6 bytes give "ABCD-EFGH" with nothing removed.
                    result = this.MrHBase64.Replace("=", string.Empty);
                    result = LicenseCodeUtil.JoinhifenBySPLIT_LEN(result);
                }

                return result;
            }
        }

        /// <summary>
        /// ハイフン区切りのMrHB64からコードを登録します
        /// </summary>
        /// <param name="str">ハイフン区切りのMrHB64</param>
        /// <returns>登録の成否</returns>
        public bool SetFromHifenedMrHBase64(string str)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Replace("-", string.Empty);
                // Restores the '=' characters that HifenedMrHBase64 removed; for example, six
                // characters are padded back to eight.
                str = LicenseCodeUtil.PadRightForBase64(str);
                if (this.SetFromMrHBase64(str))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// MrHB64からコードを登録します
        /// </summary>
        /// <param name="str">MrHB64</param>
        /// <returns>登録の成否</returns>
        public bool SetFromMrHBase64(string str)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(str) && LicenseCodeUtil.IsBase64Match(str))
            {
                // Only a FormatException from the decoder becomes a false result; Source is
                // assigned only after decoding succeeds.
                try
                {
                    this.Source = MrHBase64Convert.FromBase64String(str);
                    result = true;
                }
                catch (System.FormatException)
                {
                }
            }

            return result;
        }
    }
}
