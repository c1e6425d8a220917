// Written for the ExternalController from its one caller (Program); by its namespace it belongs to
// Welbetor.LS.ICM.IRobotService (042) and can move there.
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Welbetor.LS.ICM.IRobotService
{
    /// <summary>
    /// Server-certificate check for https links: a certificate without errors passes, and so does
    /// one issued for this instrument, whose subject names its serial.
    /// </summary>
    public class ConfirmCertificatePolicy
    {
        public string Serial { get; set; }

        public ConfirmCertificatePolicy()
        {
            ServicePointManager.ServerCertificateValidationCallback = this.Validate;
        }

        private bool Validate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }
            return certificate != null && !string.IsNullOrEmpty(this.Serial) && certificate.Subject.Contains(this.Serial);
        }
    }
}
