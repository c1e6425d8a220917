using System;
using System.Xml.Serialization;
using System.Linq;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// Camera connection information.
    /// </summary>
    public class CameraConnectionInfo
    {
        /// <summary>
        /// Follows the four-field layout of GenCameraparameterKey, including the trailing comma.
        /// </summary>
        public static readonly string R103CameraParameterKey = "Port1,EMCCD 512 x 512,C9100_13,S.No.xxx,";

        /// <summary>
        /// Gets or sets a value indicating whether there is connection.
        /// </summary>
        [XmlIgnore]
        public Boolean IsNoConnection { get; set; } = true;

        #region --- private fields ---

        private string strPort;
        private string strSensorTypeAndResolution;
        private string strSerialNo;
        private string strFullProductName;
        private string strProductName;

        #endregion

        /// <summary>
        /// Gets or sets the port name to which the Camera is connected.
        /// </summary>
        public string Port
        {
            get { return strPort; }
            set { strPort = value; }
        }

        /// <summary>
        /// Gets or sets Camera SensorType and Resolution.
        /// </summary>
        public string SensorTypeAndResolution
        {
            get { return strSensorTypeAndResolution; }
            set { strSensorTypeAndResolution = value; }
        }

        /// <summary>
        /// Gets or sets Serial number.
        /// </summary>
        [XmlIgnore]
        public string SerialNo
        {
            get { return strSerialNo; }
            set { strSerialNo = value; }
        }

        /// <summary>
        /// Gets or sets Camera Product Name.
        /// </summary>
        public string FullProductName
        {
            get { return strFullProductName; }
            set { strFullProductName = value; }
        }

        public string ProductName
        {
            get { return  strProductName; }
            set { strProductName = value; }
        }

        /// <summary>
        /// Gets the key string of camera parameters.
        /// </summary>
        public string GetCameraParameterKey()
        {
            // Returns null whenever IsNoConnection is true, which is the default for a new
            // instance.
            if (!IsNoConnection)
                return GenCameraparameterKey();
            else
                return null;
        }

        /// <summary>
        /// Gets the key string of camera parameters.
        /// </summary>
        public string GetSimpleCameraParameterKey()
        {
            if (!IsNoConnection)
                return GenSimpleCameraParameterKey();
            else
                return null;
        }

        /// <summary>
        /// Fields in order port, sensor type and resolution, product name, serial number, each
        /// followed by a comma. Example: port "P", sensor "S", name "N", serial "1" give
        /// "P,S,N,1,".
        /// </summary>
        private string GenCameraparameterKey()
        {
            return strPort + ","
                + strSensorTypeAndResolution + ","
                + strProductName + ","
                + strSerialNo + ",";
        }

        private string GenSimpleCameraParameterKey()
        {
            return strPort + ","
                + strSensorTypeAndResolution + ","
                + strProductName;
        }

        /// <summary>
        /// Only port and sensor take part in hashing and equality, so infos that differ only in
        /// product or serial number compare equal.
        /// </summary>
        private string GetComparableCameraParameterKey()
        {
            return strPort + ","
                + strSensorTypeAndResolution;
        }
        /// <summary>
        /// Generate CameraConnectionInfo from the camera parameter key string.
        /// </summary>
        public static CameraConnectionInfo Parse(string cameraParameterKeyString)
        {
            // A null key gives an instance with IsNoConnection true and every field null.
            CameraConnectionInfo ret = new CameraConnectionInfo()
            {
                IsNoConnection = cameraParameterKeyString == null
            };

            if (cameraParameterKeyString != null)
            {
                string[] ary = cameraParameterKeyString.Split(new string[] { "," }, StringSplitOptions.None);
                // A key with no comma is taken as a bare product name; port and sensor stay null.
                if (ary.Length == 1)
                    ret.strProductName = cameraParameterKeyString;
                else
                {
                    ret.strPort = ary[0];
                    ret.strSensorTypeAndResolution = ary.Length >= 2 ? ary[1] : "";
                    ret.strFullProductName = ary.Length >= 3 ? ary[2] : "";
                    // Product name is the text after the last dot of the full name; a name without
                    // dots is kept whole. Example: "A.B.C" gives "C".
                    ret.strProductName = ret.strFullProductName.Split('.').Last();
                    // Strips the "Status: OK" text from the serial number field.
                    ret.strSerialNo = ary.Length >= 4 ? ary[3].Replace("Status: OK", "") : "";
                }
            }
            return ret;
        }

        /// <summary>
        /// Determine whether the specified object is equal to this object.
        /// </summary>
        /// <param name="obj">object</param>
        /// <returns>True if equal, false otherwise</returns>
		public override bool Equals(object obj)
		{
			// The result depends only on the port and sensor key.
			CameraConnectionInfo other = obj as CameraConnectionInfo;
			return other != null && string.Equals(GetComparableCameraParameterKey(), other.GetComparableCameraParameterKey());
		}
	
        /// <summary>
        /// Get HashCode.
        /// </summary>
        /// <returns>Hash value</returns>
        public override int GetHashCode()
        {
            return GetComparableCameraParameterKey().GetHashCode();
        }

        /// <summary>
        /// Convert to a string in which object takes on a value.
        /// </summary>
		public override string ToString()
		{
            // Returns null while IsNoConnection is true.
            return GetCameraParameterKey();
		}
    }
}
