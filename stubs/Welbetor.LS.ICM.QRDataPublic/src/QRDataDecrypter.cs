// Stand-in for the QR data decrypter library (Welbetor.LS.ICM.QRDataPublic): the members that the
// engineering tool's tip-rack panel calls. The decrypter's encryption and key are in no part, so
// every code is refused: Result is false and ErrorMessage says the decrypter is not available.
namespace Welbetor.LS.ICM.QRDataPublic
{
    public static class QRDataDecrypter
    {
        public static QRDecryptResult Decrypt(string qrData)
        {
            return new QRDecryptResult
            {
                Result = false,
                ErrorMessage = "The QR data decrypter is not available.",
                DecryptData = null,
            };
        }
    }

    /// <summary>
    /// Result of a decryption: Result tells whether it succeeded, ErrorMessage why not, and
    /// DecryptData holds the decrypted text.
    /// </summary>
    public class QRDecryptResult
    {
        public bool Result { get; set; }

        public string ErrorMessage { get; set; }

        public string DecryptData { get; set; }
    }
}
