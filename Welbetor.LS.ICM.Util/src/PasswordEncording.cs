/*
 * Encrypts and decrypts strings with RijndaelManaged, deriving key and IV from a password.
 * EncryptString turns UTF-8 text into Base64 ciphertext, and DecryptString reverses it. Both call
 * GenerateKeyFromPassword with the same sizes, so one password yields the same key and IV on both
 * sides.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Welbetor.LS.ICM.Util
{
  public class PasswordEncording
  {
    /// <summary>
    /// 文字列を共通鍵暗号化方式で暗号化する。
    /// </summary>
    /// <param name="sourceString"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public static string EncryptString(string sourceString, string password)
    {
      // The default settings apply: 256-bit key, 128-bit block, CBC mode and PKCS7 padding, so the
      // derived key is 32 bytes and the IV 16.
      RijndaelManaged rijndael = new RijndaelManaged();
      byte[] key, iv;
      GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
      rijndael.Key = key;
      rijndael.IV = iv;

      byte[] strBytes = Encoding.UTF8.GetBytes(sourceString);

      ICryptoTransform encryptor = rijndael.CreateEncryptor();
      
      byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
      encryptor.Dispose();

      // Base64 makes the ciphertext storable as text; DecryptString expects exactly this form.
      return Convert.ToBase64String(encBytes);
    }

    /// <summary>
    /// 共通鍵暗号化方式で暗号化された文字列を復号化する。
    /// </summary>
    /// <param name="sourceString"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public static string DecryptString(string sourceString, string password)
    {
      RijndaelManaged rijndael = new RijndaelManaged();
      byte[] key, iv;
      GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
      rijndael.Key = key;
      rijndael.IV = iv;

      // Input that is not valid Base64 throws FormatException; a wrong password usually fails at
      // padding removal with CryptographicException.
      byte[] strBytes = System.Convert.FromBase64String(sourceString);

      ICryptoTransform decryptor = rijndael.CreateDecryptor();
      
      byte[] decBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
      decryptor.Dispose();

      return Encoding.UTF8.GetString(decBytes);
    }

    private static void GenerateKeyFromPassword(
        string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
    {
      // The salt is a fixed constant shared by both directions, so the derived bytes depend only
      // on the password.
      byte[] salt = Encoding.UTF8.GetBytes("saltは必ず8バイト以上");
      Rfc2898DeriveBytes deriveBytes =
          new Rfc2898DeriveBytes(password, salt);

      // Uses 1000 PBKDF2 iterations. The key bytes are drawn first and the IV continues from the
      // same stream, so this order must stay as it is for existing ciphertext to decrypt.
      deriveBytes.IterationCount = 1000;
      key = deriveBytes.GetBytes(keySize / 8);
      iv = deriveBytes.GetBytes(blockSize / 8);
    }
  }
}
