/*
 * Builds paths for region files under an analysis folder. Files can be split into per-field,
 * per-well or per-time-point subfolders. CreateFilePath joins the analysis folder, the region
 * folder and the chosen subfolder, creates the directory if it is missing, and appends a name from
 * CreateRegionFileName. Directories this instance creates are remembered so later calls skip the
 * create step.
 */
using Welbetor.LS.ICM.ImageLib.Images;
using System.Collections.Generic;
using System.IO;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    public class RegionPathCreator
    {
        private string analysisFolder;
        private string regionFolderName;
        private EFolderDividingMethod folderDividingMethod;

        /// <summary>
        /// Keyed by full folder path, and filled only with folders this instance created.
        /// </summary>
        private Dictionary<string, DirectoryInfo> DividingDirectoryDic = new Dictionary<string, DirectoryInfo>();

        public RegionPathCreator(EFolderDividingMethod folderDividingMethod, string analysisFolder, string regionFolderName)
        {
            this.folderDividingMethod = folderDividingMethod;
            this.analysisFolder = analysisFolder;
            this.regionFolderName = regionFolderName;
        }

        public EFolderDividingMethod FolderDividingMethod
        {
            get
            {
                return this.folderDividingMethod;
            }
        }

        /// <summary>
        /// Pads each number to at least four digits: w=3, f=12, t=0, objectName "Nuc" gives
        /// W0003F0012T0000Nuc.rgn; values above 9999 keep all their digits.
        /// </summary>
        public static string CreateRegionFileName(int w, int f, int t, string objectName)
        {
            return "W" + w.ToString("0000") + "F" + f.ToString("0000") + "T" + t.ToString("0000") + objectName + ".rgn";
        }

        private static string CreateSubFolderName(int w, int f, int t, string defaultName, EFolderDividingMethod folderDividingMethod)
        {
            string subFolderName = "";
            // Any other dividing method leaves files directly in the region folder, e.g. ByWell
            // with w=5 gives regionFolder/Well0005 while other methods give regionFolder.
            switch (folderDividingMethod)
            {
                case EFolderDividingMethod.ByField:
                    subFolderName = "Field" + f.ToString("0000");
                    subFolderName = Path.Combine(defaultName, subFolderName);
                    break;
                case EFolderDividingMethod.ByWell:
                    subFolderName = "Well" + w.ToString("0000");
                    subFolderName = Path.Combine(defaultName, subFolderName);
                    break;
                case EFolderDividingMethod.ByTimePoint:
                    subFolderName = "TimePoint" + t.ToString("0000");
                    subFolderName = Path.Combine(defaultName, subFolderName);
                    break;
                default:
                    subFolderName = defaultName;
                    break;
            }

            return subFolderName;
        }

        public string CreateFilePath(int w, int f, int t, string objectName)
        {
            string subFolderPath = CreateSubFolderName(w, f, t, this.regionFolderName, this.folderDividingMethod);
            string outputFolderPath = Path.Combine(this.analysisFolder, subFolderPath);
            // A folder that already exists on disk is neither created nor cached, so
            // Directory.Exists runs again on every call for it; CreateDirectory also creates
            // missing parent folders.
            if (!this.DividingDirectoryDic.ContainsKey(outputFolderPath) && !Directory.Exists(outputFolderPath))
            {
                DirectoryInfo di = Directory.CreateDirectory(outputFolderPath);
                this.DividingDirectoryDic.Add(outputFolderPath, di);
            }
            string fileName = CreateRegionFileName(w, f, t, objectName);
            // E.g. analysis folder A, region folder R, ByField and f=2 give
            // A/R/Field0002/W…F0002T….rgn.
            return Path.Combine(outputFolderPath, fileName);
        }
    }
}
