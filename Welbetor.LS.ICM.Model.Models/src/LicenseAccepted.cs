/*
 * Holds version strings loaded from a file, falling back to a new instance when loading returns
 * null.
 */
using System;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models
{
    [Serializable]
    public class LicenseAccepted
    {
        internal static LicenseAccepted Initialize(string fileName)
        {
            LicenseAccepted info = Serializer<LicenseAccepted>.Load(fileName);
            // The fallback instance has a null Ver, so callers must still check Ver before use.
            if (info == null)
            {
                info = new LicenseAccepted();
            }
            return info;
        }

        [XmlElement("Ver")]
        public string[] Ver { get; set; }
    }
}
