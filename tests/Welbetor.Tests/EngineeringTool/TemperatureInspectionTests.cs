using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.EngineeringTool.Model;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The temperature inspection's verdict read back from a saved log (both stage blocks, as the
    /// inspection writes them).
    /// </summary>
    public class TemperatureInspectionTests : IDisposable
    {
        readonly string file = Path.Combine(Path.GetTempPath(), "tempinsp-" + Guid.NewGuid().ToString("N") + ".csv");

        public void Dispose()
        {
            File.Delete(this.file);
        }

        [Fact]
        public void SavedLogPassesOnlyWithThirtyConvergentRowsOfEitherStage()
        {
            // Current-culture text, the same way the log writes times.
            var time = new DateTime(2026, 1, 2, 3, 4, 5).ToString();
            // The first block's data row holds only the two temperatures.
            var lines = new List<string> { "Time,TC_CURRENTTEMP1,TC_CURRENTTEMP2,Diff1-2,ThreeSigma1OK_NG", time + ",37,36" };
            // First stage: no difference column; second stage: a difference and a verdict.
            lines.AddRange(Enumerable.Repeat(time + ",37,36,,0.5,True", 20));
            lines.Add("Time,TC_CURRENTTEMP1,TC_CURRENTTEMP2,Diff1-2,ThreeSigma1OK_NG");
            lines.AddRange(Enumerable.Repeat(time + ",37,36,1,0.5,True", 9));
            // The last row of the second stage is not convergent, so 20 + 9 = 29 rows end in True.
            lines.Add(time + ",37,32,5,0.5,False");
            File.WriteAllLines(this.file, lines);

            List<TempDataBase> shown = null;
            var model = new TemperatureInspectionModel(null) { MassUpdate = list => shown = list };

            Assert.False(model.ReadCSVAndShowDicision(this.file));
            // 31 = 1 + 20 + 10 data rows; the second header is not shown.
            Assert.Equal(31, shown.Count);
            Assert.Null(shown[0].Isconvergent1);
            // First-stage rows have an empty difference field, which reads as null.
            Assert.Null(shown[1].Diff12);
            Assert.Equal(5, shown[30].Diff12);

            // One more convergent row makes 30.
            File.AppendAllLines(this.file, new[] { time + ",37,36,1,0.5,True" });
            Assert.True(model.ReadCSVAndShowDicision(this.file));
        }
    }
}
