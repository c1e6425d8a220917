using System.Linq;
using Welbetor.LS.PFAnalysis.Startup;
using Xunit;

namespace Welbetor.Tests
{
    public class PFStartupArgumentsTests
    {
        private static ArgumentModel Read(params string[] args)
        {
            return new ArgumentsManager().ReadArguments(args);
        }

        [Fact]
        public void ConsoleCommand_OfTheInstrumentProgram_IsReadIntoTheModel()
        {
            // The form the instrument program's post-process sends (-prefix is the keyword).
            var m = Read("-console", "-measurement", "/data/m1", "-protocol", "/data/p1.xml", "-prefix", "Run1", "-multi");

            Assert.Empty(m.ExceptionList);
            Assert.True(m.SpecifyConsole && m.SpecifyMulti);
            Assert.Equal("/data/m1", m.Measurement);
            Assert.Equal("/data/p1.xml", m.Protocol);
            Assert.Equal("Run1", m.Keyword);
            Assert.False(m.SpecifyTrain || m.SpecifyPreview || m.SpecifyResetRange);
        }

        [Fact]
        public void WrongOptions_AreReported_AndTheFirstValueWins()
        {
            // keyword after prefix is a repeat (one setter), a value is missing, a switch gets a
            // value, an unknown name; a token before the first option is dropped.
            var m = Read("stray", "-prefix", "A", "-keyword", "B", "-measurement", "-console", "x", "-foo", "1");

            var messages = m.ExceptionList.Select(e => e.Message).ToList();
            Assert.Equal(new[]
            {
                "Overlap Arg:-keyword B",
                "Parameter error:-measurement",
                "Parameter error:-console x",
                "Unknown argument:-foo 1",
            }, messages);
            Assert.Equal("A", m.Keyword);
            Assert.False(m.SpecifyMeasurement || m.SpecifyConsole);

            // Nothing that starts like an option: no model at all.
            Assert.Null(Read("stray"));
        }
    }
}
