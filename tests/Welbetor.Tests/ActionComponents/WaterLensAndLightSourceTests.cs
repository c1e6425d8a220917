using System;
using Welbetor.LS.ICM.ActionList.ActionComponents;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;
using Cv1k = Welbetor.LS.ICM.Devices.DeviceCV1k;
using WIL = Welbetor.LS.ICM.Devices.DeviceInterface.CQV;

namespace Welbetor.Tests
{
    /// <summary>
    /// The water-immersion lens rule and the light-source initialisation over the device emulator.
    /// </summary>
    public class WaterLensAndLightSourceTests : DeviceManagerSite
    {
        /// <summary>
        /// Drain on an unfilled lens sends nothing; Insert sends the action and records the fill
        /// time, and Dry sets it back to the "not filled" marker.
        /// </summary>
        [Fact]
        public void WaterLens_DrainSkipsAnUnfilledLens_InsertRecordsTheFillTime()
        {
            var mgr = new DeviceCQVManager { Equipment = Saved(EquipmentConfiguration.GenDefaultCQV()) };
            var remote = OpenLink();
            mgr.CreateDeviceObjects(remote, true);
            var port = Emulator(remote);
            var context = new MeasurementContextViewModel(new MeasurementContext()) { WaterLensFillTime = DateTime.MaxValue };
            var lens = (WIL.WIL)1;
            mgr.DeviceWaterImmersionLens.SetState(lens, WIL.WILState.UNFILLED);

            ActionItemWILControl.ExecWaterLensControl(mgr, lens, WIL.WILActionMode.Drain);
            Assert.False(port.EmurateParams.CommandDictionary.ContainsKey("WIL_CTRLMODE,1"));

            var before = DateTime.Now;
            ActionItemWILControl.ExecWaterLensControl(mgr, lens, WIL.WILActionMode.Insert, context);
            Assert.Equal(((int)WIL.WILActionMode.Insert).ToString(), port.EmurateParams.CommandDictionary["WIL_CTRLMODE,1"].ResStr);
            Assert.InRange(context.WaterLensFillTime, before, DateTime.Now);

            ActionItemWILControl.ExecWaterLensControl(mgr, lens, WIL.WILActionMode.Dry, context);
            Assert.Equal(DateTime.MaxValue, context.WaterLensFillTime);
        }

        /// <summary>
        /// A well change with a water-immersion lens lowers Z by the lens's evacuation from its
        /// observation pulse, clears the lens control and moves the stage to the new well.
        /// </summary>
        [Fact]
        public void WellChange_WithAWaterLens_ClearsTheLensControl()
        {
            KeepStageStatics();
            FieldStageWrap.MicronParPulse = 0.1m;
            var mgr = new DeviceCQVManager { Equipment = Saved(EquipmentConfiguration.GenDefaultCQV()) };
            var remote = OpenLink();
            mgr.CreateDeviceObjects(remote, true);
            var port = Emulator(remote);
            Reply(port, "SYS_OBJOBSPULSE,2", "30000");
            var lens = new ObjectiveLens { Immersion = ImmersionType.Water, RevolverPosition = 2, WaterImmersionLensIndex = 1, ZPulseEvacuation = 5000 };
            var well = new Well { CenterCoord = new Coord { X = 1, Y = 1 } };
            var item = new ActionItemWell
            {
                ZPosDownWhenWellMoving = (uncertain, from, to) => true,
                GetCurrentWAFSi = () => new WAFSi { Well = well },
                StageModel = new StageModel(),
                DeviceManager = mgr,
                ExtendedDeviceManager = mgr,
                DeviceZMotor = mgr.DeviceZMotor,
                DeviceXYStage = mgr.DeviceStage,
                ObjectiveLens = lens,
            };

            item.Exec(0);

            Assert.Equal(25000, mgr.DeviceZMotor.GetMove());
            Assert.Equal(((int)WIL.WILActionMode.NONE).ToString(), port.EmurateParams.CommandDictionary["WIL_CTRLMODE,1"].ResStr);
            Assert.Equal(well.CenterCoord, FieldStageWrap.WellCenterOffset_mm);
        }

        /// <summary>
        /// Initialisation closes and darkens every laser the utility reports and turns the lamp
        /// off; at the start a current-kind laser is powered on, a legacy one (switched per
        /// exposure) is powered off, and a channel with no laser is left alone.
        /// </summary>
        [Fact]
        public void LightSourceInitializer_PowersOnlyCurrentLasersOn_AndSkipsAMissingOne()
        {
            var remote = OpenLink();
            var port = Emulator(remote);
            // Channel 1: a legacy 405 nm laser, channel 2: a current 488 nm one, channel 3: none.
            Reply(port, "SYS_LASERTYPE,1", "1");
            Reply(port, "SYS_LASERTYPE,2", "12");
            Reply(port, "SYS_LASERTYPE,3", "0");
            var item = new ActionItemLightSourceInitializer
            {
                DeviceUtility = new Cv1k.DeviceUtility(remote) { ReturnParam1 = 3 },
                DeviceBeam = new Cv1k.DeviceBeamCombiner(remote),
                DeviceBF = new Cv1k.DeviceBrightField(remote),
                LightSourceList = new LightSourceList
                {
                    new Laser { LightSourceIndex = 1, Name = "L1" },
                    new Laser { LightSourceIndex = 2, Name = "L2" },
                    new Laser { LightSourceIndex = 3, Name = "L3" },
                    new Lamp { LightSourceIndex = 5, Name = "Lamp" },
                },
                IsStart = true,
            };
            Reply(port, "BF_POWER,1", "1");
            Reply(port, "BC_POWER,3", "1");

            item.Exec(0);

            var sent = port.EmurateParams.CommandDictionary;
            Assert.Equal("0", sent["BC_SH,1"].ResStr);
            Assert.Equal(0f, new Cv1k.DeviceBeamCombiner(remote) { ReturnParam1 = 3 }.GetIntensity(2));
            Assert.Equal("0", sent["BC_POWER,1"].ResStr);
            Assert.Equal("2", sent["BC_POWER,2"].ResStr);
            Assert.Equal("1", sent["BC_POWER,3"].ResStr);
            Assert.Equal("0", sent["BF_POWER,1"].ResStr);
        }
    }
}
