using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The CQ1 of the first commit is the ICM: its branches of the instrument model take the ICM.
    /// </summary>
    public class IcmMachineTypeTests
    {
        /// <summary>
        /// AppModel.CreateDefaultChannelList's lamp method, with the arguments it passes (its
        /// channels hold WPF colours): a phase lamp unit gives phase contrast on the ICM only.
        /// </summary>
        [Fact]
        public void PhaseLampUnitGivesTheIcmsLampChannelsPhaseContrast()
        {
            foreach (var config in new[] { EquipmentConfiguration.GenDefaultICM(), EquipmentConfiguration.GenDefaultCQV() })
            {
                var provider = new EquipmentProvider { Config = config };
                provider.OptionUnits.IsPhaseLampUnit = true;
                var method = new ChannelUtil(config).GetDefaultLampMethod(provider.OptionUnits.IsPhaseLampUnit, provider.MachineType, config.HandlingMachineType);
                Assert.Equal(config.MachineType == EMachineType.ICM ? MethodType.PhaseContrast : MethodType.BrightField, method);
            }
        }

        /// <summary>
        /// A protocol set for an ICM takes the CQ series' cover with the well-plate holder, table 1
        /// (2 with the SS2000 robot).
        /// </summary>
        [Fact]
        public void IcmProtocolTakesTheCQSeriesCover()
        {
            foreach (var config in new[] { EquipmentConfiguration.GenDefaultICM(), EquipmentConfiguration.GenDefaultSS2000() })
            {
                var imaging = new ProtocolProvider().Imaging;
                imaging.SetProtocol(new MeasurementProtocol { ImagingProtocol = new ImagingProtocol { ChannelList = new ChannelList() } }, config);

                var info = imaging.EnvironmentProtocol.EnvironmentControlInfo;
                Assert.Equal(ECoverType.CQ, info.CoverType);
                Assert.Equal((int)EAttachmentType.WellPlate_MoveLens, info.AttachmentType);
                Assert.Equal(config.HandlingMachineType.IsSS2000() ? 2 : 1, info.EnvironmentControlTableType);
            }
        }
    }
}
