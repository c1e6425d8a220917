/*
 * Loads the accepted version strings from the file at the given path through
 * Serializer<LicenseAccepted>, and always hands back an object, which is empty when nothing was
 * loaded.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using Welbetor.LS.PF.Utility;
    using Welbetor.LS.ICM.Util;
    using System.Xml.Serialization;

    /// <summary>
    /// ライセンス承認情報
    /// </summary>
    [Serializable]
    public class LicenseAccepted
    {
        /// <summary>
        /// License.xmlの初期化を行う。
        /// </summary>
        /// <param name="fileName">License.xmlのフルパス</param>
        /// <returns>初期化されたLicense情報</returns>
        internal static LicenseAccepted Initialize(string fileName)
        {
            // When Load returns null, a new instance is used instead. Initialize therefore never
            // returns null, though Ver is then null.
            var lic = Serializer<LicenseAccepted>.Load(fileName);
            if (lic == null)
            {
                lic = new LicenseAccepted();
            }

            return lic;
        }

        /// <summary>
        /// バージョン
        /// </summary>
        [XmlElement("Ver")]
        public string[] Ver
        {
            get;
            set;
        }
    }
}
