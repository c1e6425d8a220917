using System.Linq;
using Welbetor.LS.ICM.CQ1DataExporter;
using Welbetor.LS.ICM.OperationWindowICM.ViewModels;
using Xunit;

namespace Welbetor.Tests
{
    // The data exporter reads its command line through the shared ArgumentsManager<T> into
    // DataExporterArgumentModel; every problem is collected in ExceptionList.
    public class DataExporterArgumentTests
    {
        [Fact]
        public void ReadArguments_MonoPathsAndOptions_FillTheModel()
        {
            // /STITCH takes a channel, an overlap and a target image; channel 2, overlap -1 and
            // TargetImage1 fill the three fields checked below.
            var model = DataExporterArgumentsManagerCreator.ReadArguments(new[]
            {
                "/INDIR", "/tmp/plate/M1", "/OUTDIR", "/tmp/out", "/RMMIP", "/STITCH", "2", "-1", "TargetImage1",
            });

            Assert.Empty(model.ExceptionList);
            Assert.Equal("/tmp/plate/M1", model.InputFolder);
            Assert.Equal("/tmp/out", model.OutputFolder);
            // Only the /RM... option given clears its image kind.
            Assert.True(model.RemoveSlice);
            Assert.False(model.RemoveMip);
            Assert.True(model.RemoveSum);
            Assert.True(model.IsStitch);
            Assert.Equal(2, model.TargetCh);
            // An overlap of -1 leaves OverlapPixel null rather than storing the number.
            Assert.Null(model.OverlapPixel);
            Assert.Equal(TargetImageOfXYTille.TargetImage1, model.TargetImage);
            Assert.False(model.IsTile);
        }

        [Fact]
        public void ReadArguments_MissingInDirRepeatedAndUnknownOptions_AreAllReported()
        {
            // /TILE has the one value "x" and /STITCH the two values "a" and "1"; each bad value
            // rejects its whole option, and the message quotes the option with its values.
            var model = DataExporterArgumentsManagerCreator.ReadArguments(new[]
            {
                "/OUTDIR", "out", "/OUTDIR", "other", "/TILE", "x", "/STITCH", "a", "1", "/NOPE",
            });

            var messages = model.ExceptionList.Select(e => e.Message).ToList();
            Assert.Contains("Parameter error:InDir is not set", messages);
            Assert.Contains("Overlap Arg:/OUTDIR other", messages);
            Assert.Contains("Parameter error:/TILE x", messages);
            Assert.Contains("Parameter error:/STITCH a 1", messages);
            Assert.Contains("Unknown argument:/NOPE", messages);
            // Exactly five: each fault is reported once and no other message is added.
            Assert.Equal(5, messages.Count);
            // The first value stands; the rejected options change nothing.
            Assert.Equal("out", model.OutputFolder);
            Assert.False(model.IsTile);
            Assert.False(model.IsStitch);
        }
    }
}
