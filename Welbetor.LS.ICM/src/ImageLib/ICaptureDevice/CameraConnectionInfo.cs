/*
 * Describes one camera connection as comma-separated text: Parse splits a key string into port,
 * sensor, product and serial fields, and the getters join them back into a full or short key.
 * IsNoConnection gates both getters, and equality and hashing use only the port and sensor fields.
 */
using System.Linq;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    public class CameraConnectionInfo
    {
        /// <summary>
        /// Starts true, so a new instance returns null keys until Parse is given a non-null string
        /// or the flag is cleared.
        /// </summary>
        private bool isNoConnection = true;
        // CameraParameterKeyは以下の形式
        // ex: "PortA1,EMCCD,C9100_13"
        public static readonly string R103CameraParameterKey = "Port1,EMCCD 512 x 512,C9100_13,S.No.xxx,";

        /// <summary>
        /// XmlSerializer skips this flag, so a deserialized instance keeps the initial true and
        /// yields null keys.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsNoConnection
        {
            get { return isNoConnection; }
            set { isNoConnection = value; }
        }
        
        private string strPort;
        public string Port
        {
            get { return strPort; }
            set { strPort = value; }
        }
        private string strSensorTypeAndResolution;
        public string SensorTypeAndResolution
        {
            get { return strSensorTypeAndResolution; }
            set { strSensorTypeAndResolution = value; }
        }
        private string strSerialNo;
        /// <summary>
        /// XmlSerializer skips this value, so it is null after deserialization and the full key
        /// then ends in two commas.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string SerialNo
        {
            get { return strSerialNo; }
            set { strSerialNo = value; }
        }
        private string strFullProductName;
        public string FullProductName
        {
            get { return strFullProductName; }
            set { strFullProductName = value; }
        }
        private string strProductName;
        public string ProductName
        {
            get { return strProductName; }
            set { strProductName = value; }
        }
        public string GetCameraParameterKey()
        {
            if (!IsNoConnection)
            {
                return GenCameraparameterKey();
            }
            return null;
        }
        public string GetSimpleCameraParameterKey()
        {
            if (!IsNoConnection)
            {
                return GenSimpleCameraParameterKey();
            }
            return null;
        }

        /// <summary>
        /// Uses ProductName rather than FullProductName, so a parsed product field X.Y comes back
        /// as Y; null fields join as empty text and the key always ends with a comma.
        /// </summary>
        private string GenCameraparameterKey()
        {
            return strPort + "," + strSensorTypeAndResolution + "," + strProductName + "," + strSerialNo + ",";
        }

        private string GenSimpleCameraParameterKey()
        {
            return strPort + "," + strSensorTypeAndResolution + "," + strProductName;
        }

        private string GetComparableCameraParameterKey()
        {
            return strPort + "," + strSensorTypeAndResolution;
        }

        /// <summary>
        /// A null string gives a disconnected instance with all fields null. Text without commas
        /// sets only ProductName and leaves Port and SensorTypeAndResolution null. Otherwise, for
        /// example, P1,S,X.Y,123Status: OK gives port P1, sensor S, full product X.Y, product Y and
        /// serial 123.
        /// </summary>
        public static CameraConnectionInfo Parse(string cameraParameterKeyString)
        {
            CameraConnectionInfo retval = new CameraConnectionInfo() { IsNoConnection = cameraParameterKeyString == null };
            if (cameraParameterKeyString != null)
            {
                string[] str = cameraParameterKeyString.Split(new[] { "," }, System.StringSplitOptions.None);
                if (str.Length == 1)
                {
                    retval.strProductName = cameraParameterKeyString;
                }
                else
                {
                    retval.strPort = str[0];
                    retval.strSensorTypeAndResolution = str.Length >= 2 ? str[1] : "";
                    retval.strFullProductName = str.Length >= 3 ? str[2] : "";
                    retval.strProductName = retval.strFullProductName.Split('.').Last();
                    retval.strSerialNo = str.Length >= 4 ? str[3].Replace("Status: OK", "") : "";
                }
            }
            return retval;
        }
        /// <summary>
        /// Equality compares the port and sensor key of another CameraConnectionInfo.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Two instances whose port and sensor are both null also compare equal, because both
            // comparable keys are a lone comma.
            CameraConnectionInfo other = obj as CameraConnectionInfo;
            return other != null && string.Equals(GetComparableCameraParameterKey(), other.GetComparableCameraParameterKey());
        }

        public override int GetHashCode()
        {
            return GetComparableCameraParameterKey().GetHashCode();
        }

        public override string ToString()
        {
            return GetCameraParameterKey();
        }
    }
}
