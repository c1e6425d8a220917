/*
 * Encrypts a user string for storage in XML. Protect turns UserData into UTF-8 bytes, encrypts
 * them with Rijndael using a key and IV derived from the caller's entropy, and stores the
 * MrHBase64 text in EncryptedData; Unprotect reverses these steps. UserData is excluded from XML,
 * so Serialize writes only StructVersion and EncryptedData. Decryption needs the same entropy
 * given to Protect, because only the entropy varies the derived key and IV.
 */
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// XMLにシリアライズする際、ユーザー固有の情報を暗号化する方法を持つクラス
    /// </summary>
    [System.Serializable]
    public class DataProtection
    {
        private const string CURRENT_STRUCT_VERSION = "1.0";

        /// <summary>
        /// 構成のバージョン
        /// </summary>
        public string StructVersion
        {
            get
            {
                return this.structVersion;
            }
            set
            {
                this.structVersion = value;
            }
        }
        /// <summary>
        /// New instances report "1.0"; deserialization replaces it with the stored value when the
        /// XML contains one.
        /// </summary>
        private string structVersion = CURRENT_STRUCT_VERSION;

        /// <summary>
        /// 暗号化されるユーザ固有の情報
        /// </summary>
        [XmlIgnore]
        public string UserData
        {
            get;
            set;
        }

        /// <summary>
        /// 暗号化されたユーザ固有の情報
        /// </summary>
        public string EncryptedData
        {
            get;
            set;
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="optionalEntropy">シャッフル情報</param>
        public void Protect(byte[] optionalEntropy)
        {
            // A null UserData makes GetBytes throw. An empty UserData still produces one padded
            // 16-byte block, which becomes 24 characters of text.
            var t = new CodeHolder() { Source = Protect(Encoding.UTF8.GetBytes(this.UserData), optionalEntropy) };
            this.EncryptedData = t.MrHBase64;
        }

        /// <summary>
        /// 復号化
        /// </summary>
        /// <param name="optionalEntropy">シャッフル情報</param>
        public void Unprotect(byte[] optionalEntropy)
        {
            var t = new CodeHolder();
            // When EncryptedData is empty or not in Base64 shape, this returns false and Source
            // stays null for the decrypt step.
            t.SetFromMrHBase64(this.EncryptedData);
            this.UserData = Encoding.UTF8.GetString(Unprotect(t.Source, optionalEntropy));
        }

        /// <summary>
        /// XMLにシリアライズする(UTF-8)
        /// </summary>
        public string Serialize()
        {
            return UtilSerializer<DataProtection>.Serialize(this);
        }

        /// <summary>
        /// XMLの文字列からデシリアライズする
        /// </summary>
        /// <param name="str">XMLの文字列</param>
        /// <returns>デシリアライズした値</returns>
        public static DataProtection Deserialize(string str)
        {
            return UtilSerializer<DataProtection>.DeSerialize(str);
        }

        /// <summary>
        /// 32バイトのキーを派生させる
        /// </summary>
        /// <param name="pass">パスワードバイト配列</param>
        /// <param name="keySize">暗号化されたデータ整形キー長</param>
        /// <param name="key">整形したキー(32バイト)</param>
        /// <param name="blocksize">暗号化されたデータ整形ブロックサイズ</param>
        /// <param name="iv">暗号化されたデータ整形ブロックサイズとパスワードが一致するときに設定にされるバイト数</param>
        private static void GenerateKey(byte[] pass, int keySize, out byte[] key, int blocksize, out byte[] iv)
        {
            CodeHolder salt = new CodeHolder();
            // The salt is decoded from a fixed MrHBase64 string, so every call in both Protect and
            // Unprotect uses the same salt.
            salt.SetFromMrHBase64("SaltPlaceholderSaltPlaceholderSaltPlaceholder000");

            // PBKDF2 with 1000 iterations over the entropy bytes. The output stream is read in
            // order, key first and IV next, so both directions must request the same sizes in the
            // same order to get matching values.
            Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(pass, salt.Source, 1000);
            // With RijndaelManaged defaults of a 256-bit key and a 128-bit block, this yields a
            // 32-byte key followed by a 16-byte IV.
            key = rfc2898.GetBytes(keySize / 8);
            iv = rfc2898.GetBytes(blocksize / 8);
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="data">データ配列</param>
        /// <param name="optionalEntropy">シャッフル情報</param>
        private static byte[] Protect(byte[] data, byte[] optionalEntropy)
        {
            using (RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged())
            {
                byte[] key, iv;
                // The IV comes from the same derivation as the key, which is how Unprotect
                // reproduces it without storing it next to the ciphertext.
                GenerateKey(optionalEntropy, aes.KeySize, out key, aes.BlockSize, out iv);
                aes.Key = key;
                aes.IV = iv;

                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        /// <summary>
        /// 復号化
        /// </summary>
        /// <param name="data">データ配列</param>
        /// <param name="optionalEntropy">シャッフル情報</param>
        private static byte[] Unprotect(byte[] data, byte[] optionalEntropy)
        {
            using (RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged())
            {
                byte[] key, iv;
                // Mirrors Protect exactly: the same entropy and the same default key and block
                // sizes give the same key and IV.
                GenerateKey(optionalEntropy, aes.KeySize, out key, aes.BlockSize, out iv);
                aes.Key = key;
                aes.IV = iv;

                using (ICryptoTransform encryptor = aes.CreateDecryptor())
                {
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }
    }
}
