using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// XMLにシリアライズする際、ユーザー固有の情報を暗号化して持つクラス
    /// 暗号化は Windows のデータ保護(ProtectedData)で行い、同じエントロピーでのみ復号できる
    /// </summary>
    [Serializable]
    public class DataProtection
    {
        /// <summary>
        /// 暗号化されるユーザ固有の情報(XMLには書かない)
        /// </summary>
        [XmlIgnore]
        public string UserData { get; set; }

        /// <summary>
        /// 暗号化されたユーザ固有の情報(Base64)
        /// </summary>
        public string EncryptedData { get; set; }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="optionalEntropy">追加エントロピー</param>
        public void Protect(byte[] optionalEntropy)
        {
            // UserData must not be null. CurrentUser scope means only the same Windows user can
            // decrypt, and only with the same entropy bytes.
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(this.UserData), optionalEntropy, DataProtectionScope.CurrentUser);
            // Base64 keeps the arbitrary ciphertext bytes valid as XML text.
            this.EncryptedData = Convert.ToBase64String(data);
        }

        /// <summary>
        /// XMLにシリアライズする(UTF-8)
        /// </summary>
        public string Serialize()
        {
            return Serializer<DataProtection>.Serialize(this);
        }

        /// <summary>
        /// XMLの文字列からデシリアライズする
        /// </summary>
        public static DataProtection Deserialize(string str)
        {
            return Serializer<DataProtection>.DeSerialize(str);
        }
    }
}
