/*
 * Encrypts and decrypts with AES using a key agreed through elliptic-curve Diffie-Hellman. Both
 * directions derive the key and IV the same way, from one's own private key, the peer's public key
 * and a shared nonce. Two parties holding each other's public keys and the same nonce therefore
 * get matching keys.
 */
using System.Security.Cryptography;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// Diffie Hellman鍵交換　= ECDH
    /// </summary>
    public class UtilDiffieHellman
    {
        /// <summary>
        /// AESのキーとIVを作成します
        /// </summary>
        /// <param name="privatekey">Diffie HellmanのCNGクラス</param>
        /// <param name="publickey">相手のパブリックキー</param>
        /// <param name="nonce">乱数</param>
        /// <returns>AES インスタンス</returns>
        private static System.Security.Cryptography.Aes DeriveKeyAndIv(System.Security.Cryptography.ECDiffieHellmanCng privatekey, System.Security.Cryptography.ECDiffieHellmanPublicKey publickey, byte[] nonce)
        {
            // Hashアルゴリズムを使う
            privatekey.KeyDerivationFunction = ECDiffieHellmanKeyDerivationFunction.Hash;
            // These settings are written onto the caller's key object and stay set after the call.
            privatekey.HashAlgorithm = CngAlgorithm.Sha256;

            // 乱数ブロックを２つに分ける
            privatekey.SecretAppend = nonce;
            // With hash derivation, the result is the SHA-256 hash of the shared secret followed
            // by the nonce, 32 bytes in all.
            var r = privatekey.DeriveKeyMaterial(publickey);

            var length = 16;
            var key = new byte[length];
            // Bytes 0 to 15 become a 128-bit AES key and bytes 16 to 31 become the IV, which uses
            // the 32-byte hash exactly.
            System.Array.Copy(r, 0, key, 0, length);

            var vi = new byte[length];
            System.Array.Copy(r, length, vi, 0, length);

            return new AesCryptoServiceProvider() { Key = key, IV = vi };
        }

        /// <summary>
        /// 暗号化します
        /// </summary>
        /// <param name="privatekey">暗号化用のCNGクラス(自分のプライベートキー)</param>
        /// <param name="publickey">暗号化用のCNGクラス(相手のパブリックキー)</param>
        /// <param name="nonce">乱数</param>
        /// <param name="data">元データ</param>
        /// <returns>暗号化したデータ</returns>
        public static byte[] Encrypt(ECDiffieHellmanCng privatekey, ECDiffieHellmanPublicKey publickey, byte[] nonce, byte[] data)
        {
            using (var aes = UtilDiffieHellman.DeriveKeyAndIv(privatekey, publickey, nonce))
            {
                // 暗号化
                var encryptor = aes.CreateEncryptor();

                // Uses the provider's default mode and padding. Decrypt matches them because both
                // methods get their instance from DeriveKeyAndIv.
                var msg = encryptor.TransformFinalBlock(data, 0, data.Length);

                return msg;
            }
        }

        /// <summary>
        /// 複合化します
        /// </summary>
        /// <param name="privatekey">複合化用のCNGクラス(自分のプライベートキー)</param>
        /// <param name="publickey">複合化用のCNGクラス(相手のパブリックキー)</param>
        /// <param name="nonce">乱数</param>
        /// <param name="encryptedData">暗号化したデータ</param>
        /// <returns>複合化したデータ</returns>
        public static byte[] Decrypt(ECDiffieHellmanCng privatekey, ECDiffieHellmanPublicKey publickey, byte[] nonce, byte[] encryptedData)
        {
            using (var aes = UtilDiffieHellman.DeriveKeyAndIv(privatekey, publickey, nonce))
            {
                // 複合化
                var decryptor = aes.CreateDecryptor();

                var msg = decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);

                return msg;
            }
        }
    }
}
