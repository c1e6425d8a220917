using Welbetor.LS.ICM.Views.AdministrationTool.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The administration tool's command line, as its App reads it at startup.
    /// </summary>
    public class AdminArgumentsTests
    {
        [Fact]
        public void SilentSwitchAndMachineAreRead()
        {
            // /S sets Silent, and /Machine takes the next argument as its value.
            AdminArgumentModel model = AdminArgumentsManagerCreator.Create().ReadArguments(new[] { "/S", "/Machine", "SS2000" });

            Assert.True(model.Silent);
            Assert.Equal("SS2000", model.MachineType);
            Assert.Empty(model.ExceptionList);
        }

        [Fact]
        public void RepeatedOrIncompleteOptionsAreReportedAndFirstValueKept()
        {
            AdminArgumentModel model = AdminArgumentsManagerCreator.Create().ReadArguments(new[] { "/Machine", "ICM", "/Macine", "CQ", "/S83" });

            // MachineType keeps ICM, the first value, and the other options are reported, two
            // reports in all.
            Assert.Equal("ICM", model.MachineType);
            // /S83 does not set Setting8dot3.
            Assert.False(model.Setting8dot3);
            Assert.Equal(2, model.ExceptionList.Count);
        }
    }
}
