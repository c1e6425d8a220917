using System;
using System.IO;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    public class ProtocolUpdaterTests
    {
        // An analysis part (AnalysisProtocol) needs WPF types to construct, so the protocol here has none.
        [Fact]
        public void OldProtocol_LoadsThroughTheUpdater_AtTheCurrentVersion()
        {
            var element = new MeasurementProtocol().GetElement(true);
            // Stamping the saved element as version 1.0 makes the file look old, so only the
            // updater can bring it to the current version.
            element.SetAttributeValue(element.Name.Namespace + "StructVersion", "1.0");
            string path = Path.Combine(Path.GetTempPath(), "ProtocolUpdaterTests_" + Guid.NewGuid().ToString("N") + ".xml");
            element.Save(path);
            try
            {
                // A plain load keeps the stamped version, which shows that the 4.0 below comes
                // from the updater and not from loading itself.
                Assert.Equal("1.0", MeasurementProtocol.Load(path).StructVersion);

                var loaded = MeasurementProtocol.Load(path, ProtocolUpdater.Execution);

                Assert.Equal("4.0", loaded.StructVersion);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
