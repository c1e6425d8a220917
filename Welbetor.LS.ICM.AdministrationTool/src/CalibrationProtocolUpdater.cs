using System;
using System.IO;

namespace Welbetor.LS.ICM.CalibrationProtocolUpdater
{
    /// <summary>
    /// Puts the calibration protocols shipped with the tool into the calibration protocol folder.
    /// Written for the build (no part holds it) from its one caller, the administration tool's save:
    /// Exec gives success, a message and the exception, which the caller writes to the desktop on
    /// failure.
    /// </summary>
    public class CalibrationProtocolUpdater
    {
        /// <summary>
        /// Copies every file under baseFolder to outputFolder, keeping the sub folders and
        /// overwriting what is there. A missing baseFolder has nothing to update. The equipment
        /// configuration must exist; the protocols are copied as shipped.
        /// </summary>
        public Tuple<bool, string, Exception> Exec(string baseFolder, string outputFolder, string equipmentConfigurationPath)
        {
            try
            {
                if (!File.Exists(equipmentConfigurationPath))
                {
                    return Tuple.Create(false, "EquipmentConfiguration not found: " + equipmentConfigurationPath, (Exception)null);
                }
                if (!Directory.Exists(baseFolder))
                {
                    return Tuple.Create(true, (string)null, (Exception)null);
                }
                foreach (var source in Directory.GetFiles(baseFolder, "*", SearchOption.AllDirectories))
                {
                    var dest = Path.Combine(outputFolder, source.Substring(baseFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    File.Copy(source, dest, true);
                }
                return Tuple.Create(true, (string)null, (Exception)null);
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, ex.Message, ex);
            }
        }
    }
}
