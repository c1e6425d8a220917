using System.Collections.Generic;
using Welbetor.LS.ICM.ActionList.ActionComponents;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DeviceManager;
using Welbetor.LS.ICM.FrameWorkService;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.R104;
using Welbetor.LS.ICM.Model.ViewModels;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;
using Cqv = Welbetor.LS.ICM.Devices.DeviceCQV;

namespace Welbetor.Tests
{
    /// <summary>
    /// The channel-change and laser-enhancement items over the device emulator, as the action list
    /// maker joins them: the acquisition item of the index picks the channels, their laser is
    /// checked and the filter wheel turns to each channel's emission position.
    /// </summary>
    public class ChannelItemTests
    {
        static Channel LaserChannel(int number, int laser, int wheelPosition)
        {
            return new Channel
            {
                Number = number, IsEnabled = true,
                CameraSetting = new CameraSetting { Number = 1 },
                LightSource = new LightSourceParameter { Type = LightSourceType.Laser, LightSourceIndex = laser, Power = 40, Target = new Laser { LightSourceIndex = laser, Name = "L" + laser } },
                Emission = new EmissionFilterSetting { FilterWheelIndex = 1, FilterWheelPosition = wheelPosition },
                ZParameter = new ZParameter(),
            };
        }

        internal static void WithItem(System.Action<ActionItemCH, Cqv.DeviceFWExtended, FootPrintCursor> test)
        {
            var remote = DeviceEmulatorSite.Open(out var port);
            try
            {
                var context = new MeasurementContextViewModel(new MeasurementContext());
                var experiment = new Experiment { CurrentMeasurement = new Measurement() };
                experiment.CurrentMeasurement.Protocol.Imaging.Source = new MeasurementProtocol { ImagingProtocol = new ImagingProtocol() };
                var equipment = new EquipmentProvider { Config = EquipmentProvider.GenDefaultEquipmentConfigurationICM() };
                var cursor = new FootPrintCursor();
                var fw = new Cqv.DeviceFWExtended(remote);
                var item = new ActionItemCH
                {
                    ChList = new List<Channel> { LaserChannel(1, 1, 2), LaserChannel(2, 2, 5) },
                    AcqSetting = new AcquisitionSetting { AcquisitionList = new AcquisitionList() },
                    ChannelModel = new SelectedChannelModel(),
                    BeamModel = new BeamModel { Beams = new Dictionary<int, EachBeamModel> { { 1, new EachBeamModel() }, { 2, new EachBeamModel() } } },
                    FwModel = new FilterWheelModel(),
                    DeviceBeamCombiner = new Cqv.DeviceBeamCombiner(remote),
                    DeviceFWExtended = fw,
                    DeviceUtility = new Cqv.DeviceUtility(remote),
                    ImageAquisition = new ImageAcquisition(context, experiment, new SettingProvider(), equipment),
                    FootPrintCursor = cursor,
                };
                item.AcqSetting.AcquisitionList.Add(new AcquisitionItem { ChannelNumberList = new List<int> { 1 } });
                item.AcqSetting.AcquisitionList.Add(new AcquisitionItem { ChannelNumberList = new List<int> { 2, 1 } });
                test(item, fw, cursor);
            }
            finally
            {
                remote.Close();
            }
        }

        /// <summary>
        /// Index 1 takes the second acquisition item: channels 2 and 1 in that order, so the wheel
        /// ends at channel 1's position and both channels become current with their laser power.
        /// </summary>
        [Fact]
        public void ChannelChange_TakesTheChannelsOfTheAcquisitionItem_AndTurnsTheWheelForEach()
        {
            WithItem((item, fw, cursor) =>
            {
                fw.SetPos(IFilterWheelCH.CH1, 7);

                item.Exec(1);

                Assert.Equal(new[] { 2, 1 }, cursor.Cs);
                Assert.Equal(1, cursor.C);
                Assert.Equal(2, fw.GetPos(IFilterWheelCH.CH1));
                Assert.Equal(new[] { 2, 1 }, item.ChannelModel.CurrentChannels.ConvertAll(c => c.Number));
                Assert.Equal(40m, item.BeamModel.Beams[2].Power);
            });
        }

        /// <summary>
        /// A channel whose laser is not in the beam model stops the step with an alarm before the
        /// wheel turns or the current channels change.
        /// </summary>
        [Fact]
        public void ChannelChange_WithALaserMissingFromTheBeamModel_AlarmsBeforeTheWheelTurns()
        {
            WithItem((item, fw, cursor) =>
            {
                fw.SetPos(IFilterWheelCH.CH1, 7);
                item.BeamModel.Beams.Remove(2);

                Assert.Throws<RiseErrorException>(() => item.Exec(1));

                Assert.Equal(7, fw.GetPos(IFilterWheelCH.CH1));
                Assert.Null(cursor.Cs);
            });
        }

        /// <summary>
        /// The laser-enhancement item switches the beam combiner's enhancement on and off.
        /// </summary>
        [Fact]
        public void LaserEnhancement_SwitchesTheBeamCombinersEnhancement()
        {
            var remote = DeviceEmulatorSite.Open(out var port);
            try
            {
                var item = new ActionItemICMLaserEnhancement { DeviceBeam = new Cqv.DeviceBeamCombiner(remote), DoLaserEnhancement = true };
                var unit = new DeviceBeamCombinerSS2K(remote);

                item.Exec(0);
                Assert.Equal(1, (int)unit.GetLaserEnhancement());

                item.DoLaserEnhancement = false;
                item.Exec(0);
                Assert.Equal(0, (int)unit.GetLaserEnhancement());
            }
            finally
            {
                remote.Close();
            }
        }
    }
}
