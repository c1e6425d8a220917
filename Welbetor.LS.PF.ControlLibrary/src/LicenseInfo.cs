/*
 * Stored record of one machine's license, holding its MID, activation and removal codes, validity
 * flags and timestamps. It is serialized to and from text through UtilSerializer. FilePath is
 * marked XmlIgnore and so is not part of the stored text.
 */
using System;

using System.Xml.Serialization;

namespace Welbetor.LS.PF.ControlLibrary
{
    [Serializable]
    public class LicenseInfo
    {

        private const string CURRENT_STRUCT_VERSION = "1.0";
        private string structVersion = CURRENT_STRUCT_VERSION;
        /// <summary>
        /// New records start with the current structure version, "1.0".
        /// </summary>
        public string StructVersion { get { return structVersion; } set { structVersion = value; } }
        [XmlIgnore]
        public string FilePath { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastUpdateDate { get; set; }
        public DateTime ActivatedTime { get; set; }
        public bool IsValid { get; set; }
        public bool IsRemoved { get; set; } // after removing license on this pc.
        public string MID { get; set; }
        public string ActivationCode { get; set; }
        public string RemovalCode { get; set; }

        public string Serialize()
        {
            return UtilSerializer<LicenseInfo>.Serialize(this);
        }

        public static LicenseInfo Deserialize(string str)
        {
            return UtilSerializer<LicenseInfo>.DeSerialize(str);
        }
    }
}
