using System.Linq;
using Welbetor.LS.ICM.StartUpView;
using Xunit;

namespace Welbetor.Tests
{
    public class StartUpArgumentsTests
    {
        /// <summary>
        /// Every call builds a fresh manager through the creator.
        /// </summary>
        private static CQ1ArgumentModel Read(params string[] args)
        {
            return CQ1ArgumentsManagerCreator.Create().ReadArguments(args);
        }

        [Fact]
        public void Options_AreReadIntoTheModel()
        {
            // /M and /OFF take no value, /COM and /WAIT take one, and /EXTCTRL takes two: a
            // process id, then a pipe address.
            var m = Read("/COM", "COM3", "/M", "/OFF", "/EXTCTRL", "1234", "CQ1Pipe", "/WAIT", "1000");

            Assert.Empty(m.ExceptionList);
            Assert.True(m.SpecifyCOM);
            Assert.Equal("COM3", m.COM);
            Assert.True(m.SpecifyMaintenanceMode && m.MaintenanceMode);
            Assert.True(m.SpecifyOfflineMode && m.OfflineMode);
            Assert.True(m.SpecifyExteralControl);
            Assert.Equal("1234", m.ProcessID);
            Assert.Equal("CQ1Pipe", m.PipeAddress);
            Assert.True(m.SpecifyWait);
            Assert.Equal(1000, m.Wait);
        }

        [Fact]
        public void NoArguments_SpecifyNothing()
        {
            var m = Read();

            Assert.Empty(m.ExceptionList);
            Assert.False(m.SpecifyCOM || m.SpecifyMaintenanceMode || m.SpecifyOfflineMode || m.SpecifyExteralControl || m.SpecifyWait);
        }

        [Fact]
        public void WrongOptions_AreReported_AndLeaveTheModelAsItWas()
        {
            // Missing value, extra value, unknown name, a repeat (the first value wins) and a
            // wait that is no number.
            var m = Read("/COM", "COM1", "/COM", "COM4", "/M", "x", "/X", "/EXTCTRL", "1234", "/WAIT", "abc");

            var messages = m.ExceptionList.Select(e => e.Message).ToList();
            // There is one report per fault. /EXTCTRL fails because /WAIT follows its first value,
            // and "/WAIT abc" is reported under "Overlap Arg".
            Assert.Equal(5, messages.Count);
            Assert.Contains(messages, s => s.StartsWith("Overlap Arg:/COM COM4"));
            Assert.Contains(messages, s => s.StartsWith("Parameter error:/M x"));
            Assert.Contains(messages, s => s.StartsWith("Unknown argument:/X"));
            Assert.Contains(messages, s => s.StartsWith("Parameter error:/EXTCTRL 1234"));
            Assert.Contains(messages, s => s.StartsWith("Overlap Arg:/WAIT abc"));
            // A faulty option sets nothing. COM keeps the first value and the other Specify flags
            // stay false.
            Assert.Equal("COM1", m.COM);
            Assert.False(m.SpecifyMaintenanceMode);
            Assert.False(m.SpecifyExteralControl);
            Assert.False(m.SpecifyWait);
        }
    }
}
