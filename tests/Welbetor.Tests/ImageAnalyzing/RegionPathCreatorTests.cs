using System;
using System.IO;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.ImageLib.Images;
using Xunit;

namespace Welbetor.Tests
{
    public class RegionPathCreatorTests
    {
        [Fact]
        public void RegionFilesGoIntoTheSubfolderOfTheDividingIndexWhichIsCreatedOnFirstUse()
        {
            string root = Path.Combine(Path.GetTempPath(), "rgn-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Well 3, field 12 and time 0 are padded to four digits: W0003F0012T0000 + "Nuc" +
                // ".rgn".
                string byWell = new RegionPathCreator(EFolderDividingMethod.ByWell, root, "Region").CreateFilePath(3, 12, 0, "Nuc");
                string undivided = new RegionPathCreator(EFolderDividingMethod.None, root, "Region").CreateFilePath(3, 12, 0, "Nuc");

                Assert.Equal(Path.Combine(root, "Region", "Well0003", "W0003F0012T0000Nuc.rgn"), byWell);
                // With ByWell, CreateFilePath creates the Well0003 folder itself.
                Assert.True(Directory.Exists(Path.Combine(root, "Region", "Well0003")));
                // None puts the same file name straight under Region.
                Assert.Equal(Path.Combine(root, "Region", "W0003F0012T0000Nuc.rgn"), undivided);
            }
            finally
            {
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }
    }
}
