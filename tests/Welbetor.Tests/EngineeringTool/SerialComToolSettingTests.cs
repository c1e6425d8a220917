using System;
using System.IO;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The serial console's link settings (second port, baud rate, dummy link) as the engineering
    /// tool keeps them in its tool folder.
    /// </summary>
    public class SerialComToolSettingTests
    {
        [Fact]
        public void EditedPortSettingsLoadBackFromTheToolFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "engtool-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                new SerialComToolSetting { SerialPort2 = "COM7", BaudRate2 = 38400, UseDummySerial = true }.Save(folder);

                var loaded = SerialComToolSetting.Load(folder);

                Assert.Equal("COM7", loaded.SerialPort2);
                Assert.Equal(38400, loaded.BaudRate2);
                Assert.True(loaded.UseDummySerial);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
