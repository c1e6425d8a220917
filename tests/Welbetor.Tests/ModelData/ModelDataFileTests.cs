using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;
using Xunit;

namespace Welbetor.Tests
{
    public class ModelDataFileTests : IDisposable
    {
        /// <summary>
        /// Guid "N" gives 32 hex digits with no dashes, so each test instance writes into a folder
        /// of its own.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "md-" + Guid.NewGuid().ToString("N"));

        public ModelDataFileTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Deletes recursively, so a test that leaves files behind still cleans up.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MeasurementProtocol_SavesAndLoadsBackEqual()
        {
            var protocol = new MeasurementProtocol()
            {
                MeasurementTarget = new MeasurementTarget() { EnvironmentSetting = new EnvironmentSetting() },
                ImagingProtocol = new ImagingProtocol()
                {
                    ChannelList = new ChannelList(),
                    PinholeDiskSetting = new PinholeDiskSetting() { Speed = 3600 },
                },
                PostProcessList = new PostProcessList(),
                IsValid = true,
            };
            // The protocol is given one objective lens and a timelapse interval, so these survive
            // the save as well.
            protocol.ImagingProtocol.ObjectiveList.Add(EquipmentConfiguration.GenDefaultCQV().ObjectiveLenses.First());
            protocol.ImagingProtocol.TimelapsSetting.Interval = TimeSpan.FromSeconds(600);
            var path = Path.Combine(dir, "Protocol.xml");

            protocol.Save(path);
            var loaded = MeasurementProtocol.Load(path);

            // Compares the serialized text of both objects, so any field that the save drops or
            // the load misreads shows up as a difference.
            Assert.Equal(protocol.GetElement(true).ToString(), loaded.GetElement(true).ToString());
            // The saved root must be in the schema namespace, or readers that look names up under
            // ICMSchemaUtil.NS find nothing.
            Assert.Equal(ICMSchemaUtil.NS, XElement.Load(path).Name.Namespace);
        }

        [Fact]
        public void SystemSetting_SavesAndLoadsBackEqual()
        {
            var setting = SystemSetting.GenDefault();
            var path = Path.Combine(dir, "SystemSetting.xml");

            setting.Save(path);
            var loaded = SystemSetting.Load(path);

            Assert.Equal(setting.GetElement().ToString(), loaded.GetElement().ToString());
        }

        [Fact]
        public void EquipmentConfiguration_SavesAndLoadsBackEqual()
        {
            var configuration = EquipmentConfiguration.GenDefaultCQV();
            var path = Path.Combine(dir, "EquipmentConfiguration.xml");

            configuration.Save(path);
            var loaded = EquipmentConfiguration.Load(path);

            Assert.Equal(configuration.GetElement().ToString(), loaded.GetElement().ToString());
        }
    }
}
