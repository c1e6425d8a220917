using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The time-lapse tab's estimates (EstimateIndexCalculater): image count, time of one time point and the data drive check.
    /// The size needs Channel.ViewSetting, whose Color field Mono cannot load (no PresentationCore).
    /// </summary>
    public class EstimateIndexCalculaterTests
    {
        // 2 wells x 2 fields x 3 Z slices x 2 channels x 2 time points.
        private static ImagingProtocol MakeProtocol(bool channelsEnabled)
        {
            // With UsesSameSettingParWell set, each enabled well takes its fields from
            // SameSetting, so every well has these two fields.
            var sameWell = new Well { Areas = new List<Area> { new Area { Fields = new List<Field> { new Field(), new Field() } } } };
            var wells = new Wells { UsesSameSettingParWell = true, SameSetting = sameWell };
            wells.Add(new Well { Number = 1, Column = 1, Row = 1, IsEnabled = true });
            wells.Add(new Well { Number = 2, Column = 2, Row = 1, IsEnabled = true });
            // Well 3 and channel 3 are disabled and must add nothing: the estimates count 2 wells
            // and 2 channels.
            wells.Add(new Well { Number = 3, Column = 3, Row = 1, IsEnabled = false });
            var channels = new ChannelList();
            for (int number = 1; number <= 2; number++)
            {
                channels.Add(new Channel
                {
                    Number = number, IsEnabled = channelsEnabled,
                    ZParameter = new ZParameter { ZStackMode = EChannelZStackMode.All },
                    LightSource = new LightSourceParameter { Exposure = 100 },
                });
            }
            channels.Add(new Channel { Number = 3, IsEnabled = false });
            var protocol = new ImagingProtocol { Wells = wells, ChannelList = channels, ZSetting = new ZSetting { Slices = 3, Range = 10 } };
            protocol.TimelapsSetting.TimelapseSelectType = ETimelapseSelectType.Normal;
            protocol.TimelapsSetting.Iteration = 2;
            return protocol;
        }

        [Fact]
        public void CountsEveryEnabledWellFieldSliceChannelAndTimePoint()
        {
            // 2 wells x 2 fields x 3 slices x 2 channels x 2 time points = 48.
            Assert.Equal(48, EstimateIndexCalculater.GetTotalImagesNum(MakeProtocol(true)));
        }

        [Fact]
        public void OneTimePointTakesTheExposureOfEverySliceOfEveryEnabledChannelInEveryField()
        {
            // 4 fields x 2 channels x 3 slices x 100 ms.
            Assert.Equal(TimeSpan.FromMilliseconds(2400), EstimateIndexCalculater.GetEstimatedTimeOfOneTimeLapse(MakeProtocol(true), false));
        }

        [Fact]
        public void StorageCheck_FailsOnceTheDataDriveMarginLeavesNoRoom()
        {
            var experiment = new Experiment { ExperimentFolderPath = Path.GetTempPath() };
            double margin = EstimateIndexCalculater.FreeMarginDataDrive;
            try
            {
                EstimateIndexCalculater.FreeMarginDataDrive = 0;
                // The channels are disabled here so the size estimate does not need
                // Channel.ViewSetting. With no margin, the data drive has room.
                Assert.True(EstimateIndexCalculater.IsEnoughStorageFree(MakeProtocol(false), experiment));

                // A margin 1e12 bytes above the drive's current free space cannot be met, whatever
                // the images need.
                EstimateIndexCalculater.FreeMarginDataDrive = experiment.GetDiskFreeByte().Value + 1e12;
                Assert.False(EstimateIndexCalculater.IsEnoughStorageFree(MakeProtocol(false), experiment));
            }
            finally
            {
                // FreeMarginDataDrive is static, so the old value is put back for the other tests
                // that read it.
                EstimateIndexCalculater.FreeMarginDataDrive = margin;
            }
        }
    }
}
