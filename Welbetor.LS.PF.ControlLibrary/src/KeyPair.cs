/*
 * Holds an elliptic-curve key and a peer's public key, objects that XmlSerializer cannot write,
 * and bridges them to text. Serialize exports the private key as an ECC private blob and the
 * public key as its XML form, stores both as MrHBase64 strings in the data properties, then
 * serializes the whole object. Deserialize reads the XML and rebuilds both key objects from those
 * strings. Dispose releases both key objects and clears their references.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// キーペア
    /// バージョンが上がるとデータ構造がかわる　OKeyPairを参照せよ
    /// </summary>
    [Serializable]
    public class KeyPair : IDisposable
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
        /// Defaults to "1.0" for new instances; XML deserialization overwrites it with the stored
        /// value.
        /// </summary>
        private string structVersion = CURRENT_STRUCT_VERSION;

        /// <summary>
        /// 作成した日時
        /// </summary>
        public DateTime CreatedDate
        {
            get;
            set;
        }

        /// <summary>
        /// 一意な値
        /// </summary>
        public string nonce
        {
            get;
            set;
        }

        /// <summary>
        /// クライアント側のパブリックキー
        /// </summary>
        [XmlIgnore]
        public ECDiffieHellmanPublicKey ReceiverPublicKey
        {
            get;
            set;
        }

        /// <summary>
        /// クライアント側のパブリックキーのデータ
        /// </summary>
        public string ReceiverPublicKeyData
        {
            get;
            set;
        }

        /// <summary>
        /// キー
        /// </summary>
        [XmlIgnore]
        public CngKey Key
        {
            get;
            set;
        }

        /// <summary>
        /// 秘密キーのデータ
        /// </summary>
        public string PrivateKeyData
        {
            get;
            set;
        }

        /// <summary>
        /// XMLにシリアライズする(UTF-8)
        /// </summary>
        public string Serialize()
        {
            // Both key objects must be set before Serialize. The data properties are overwritten
            // on each call, so the XML always reflects the current keys.
            var k = new CodeHolder();
            k.Source = this.Key.Export(CngKeyBlobFormat.EccPrivateBlob);
            this.PrivateKeyData = k.MrHBase64;

            var p = new CodeHolder();
            p.Source = Encoding.UTF8.GetBytes(this.ReceiverPublicKey.ToXmlString());
            this.ReceiverPublicKeyData = p.MrHBase64;

            return UtilSerializer<KeyPair>.Serialize(this);
        }

        /// <summary>
        /// XMLの文字列からデシリアライズする
        /// </summary>
        /// <param name="str">XMLの文字列</param>
        /// <returns>デシリアライズした値</returns>
        public static KeyPair Deserialize(string str)
        {
            var result = UtilSerializer<KeyPair>.DeSerialize(str);

            var s = new CodeHolder();
            // The stored strings must decode, because the blob import and the XML parsing below
            // read Source directly.
            s.SetFromMrHBase64(result.PrivateKeyData);
            result.Key = CngKey.Import(s.Source, CngKeyBlobFormat.EccPrivateBlob);

            var p = new CodeHolder();
            p.SetFromMrHBase64(result.ReceiverPublicKeyData);
            // Serialize stored the public key text as UTF-8 bytes, so it is decoded the same way
            // before parsing.
            result.ReceiverPublicKey = ECDiffieHellmanCngPublicKey.FromXmlString(Encoding.UTF8.GetString(p.Source));
            return result;
        }

        /// <summary>
        /// 保持したキーを破棄する(メモリ解放)
        /// </summary>
        public void Dispose()
        {
            if (this.ReceiverPublicKey != null)
            {
                // The empty using block disposes the key. The reference is then cleared, so a
                // second Dispose call skips it.
                using (this.ReceiverPublicKey)
                {
                }
                this.ReceiverPublicKey = null;
            }

            if (this.Key != null)
            {
                using (this.Key)
                {
                }
                this.Key = null;
            }
        }
    }
}
