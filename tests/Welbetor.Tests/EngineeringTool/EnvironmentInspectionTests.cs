using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface.CQV;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The environment inspection's target temperature on the separate-unit machine, on the
    /// device emulator.
    /// </summary>
    public class EnvironmentInspectionTests : DeviceManagerSite
    {
        [Fact]
        public void TargetTemperatureGoesToEachHeaterOnce()
        {
            var eq = EquipmentConfiguration.GenDefaultCQV();
            eq.ProductInformation.Model = EMachineType.Separate.ToString();
            var mgr = new DeviceCQVManager { Equipment = Saved(eq) };
            var remote = OpenLink();
            mgr.CreateDeviceObjects(remote, true);
            var writes = new Dictionary<int, int>();
            var commands = Emulator(remote).EmurateParams.CommandDictionary;
            // Ids 1 to 20 are hooked; a write to any id outside AnalogHeaterID shows up as an
            // extra key.
            for (int id = 1; id <= 20; id++)
            {
                // A copy per pass, so each handler counts its own heater.
                var heater = id;
                commands["TC_HTRTRGTTEMP," + id] = new CmdResAct("TC_HTRTRGTTEMP," + id, (values, command) =>
                {
                    writes[heater] = writes.TryGetValue(heater, out var n) ? n + 1 : 1;
                    return true;
                });
            }

            new EnvironmentInspection(mgr, true).UpdateTrgtTemp();

            // Distinct, so enum members sharing a value count as one heater.
            var heaters = Enum.GetValues(typeof(AnalogHeaterID)).Cast<int>().Distinct().OrderBy(id => id);
            Assert.Equal(heaters, writes.Keys.OrderBy(id => id));
            Assert.All(writes.Values, count => Assert.Equal(1, count));
            // After the write the entry's reply string holds the target, 37.
            Assert.Equal("37", commands["TC_HTRTRGTTEMP,1"].ResStr);
        }
    }
}
