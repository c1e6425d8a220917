using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Welbetor.LS.PFAnalysis.Region;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// Each test builds its database in its own temp folder, so tests can run side by side. Dispose
    /// removes the folder afterwards.
    /// </summary>
    public class RegionDBTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "pfu-region-" + Guid.NewGuid().ToString("N"));
        private readonly RegionDB db;

        public RegionDBTests()
        {
            db = RegionDB.Create(Path.Combine(folder, "Region.rdb"));
            Assert.True(db.SetDBInfo(new DBInfo() { SoftName = "T", SoftVersion = "1", CreateUser = "u", CreateDate = DateTimeOffset.Now }).Result);
            // Minimum 1, maximum 5 and step 2 make the analysed timepoints 1, 3 and 5.
            Assert.True(db.SetAnalysisRange(new AnalysisRange() { MinTimepoint = 1, MaxTimepoint = 5, StepTimepoint = 2 }).Result);
            // One location holds for every timepoint, one only for timepoint 3.
            Assert.True(db.SetLocation(new Location() { Column = 2, Row = 3, FieldIndex = 1 }).Result);
            Assert.True(db.SetLocation(new Location() { Column = 2, Row = 3, FieldIndex = 1, TimePoint = 3 }).Result);
            // Field 2 shares the well and the timepoint, but it must not turn up in a field 1
            // query.
            Assert.True(db.SetLocation(new Location() { Column = 2, Row = 3, FieldIndex = 2, TimePoint = 3 }).Result);
        }

        public void Dispose()
        {
            // The database is closed before the folder is deleted, since an open file could stop
            // the delete.
            db.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LocationsOfAWellAndTimepointReadBack()
        {
            // The query uses the setup's well and field at timepoint 3. Both the location without
            // a timepoint and the one at 3 must match, and field 2 must not.
            var found = db.GetLocation(2, 3, 1, 3, null);

            Assert.Equal(2, found.Count);
            Assert.Contains(found, l => l.TimePoint == null);
            Assert.Contains(found, l => l.TimePoint == 3);
            // Three locations, one well.
            Assert.Single(db.GetAnalysisWellList());
        }

        /// <summary>
        /// 4 lies inside 1..5 but off the step of 2, and 7 lies past the maximum. Neither finds
        /// anything, not even the location that holds for every timepoint.
        /// </summary>
        [Theory]
        [InlineData(4)]
        [InlineData(7)]
        public void TimepointOffTheAnalysedRangeFindsNothing(int timepoint)
        {
            Assert.Empty(db.GetLocation(2, 3, 1, timepoint, null));
        }

        [Fact]
        public void CreateRefusesAnExistingFile()
        {
            Assert.Throws<Exception>(() => RegionDB.Create(db.Path));
        }
    }

    public class RegionImageTests
    {
        /// <summary>
        /// An object that found no region in a field draws a label image of background only.
        /// </summary>
        [Fact]
        public void LabelImageOfAnObjectWithoutRegionsIsBackground()
        {
            // 4 by 3 pixels make 12 values. The buffer starts at 7, so any pixel left unwritten
            // would fail the check.
            var regions = new YRegions { ObjectName = "Nuc", Width = 4, Height = 3 };
            var image = Enumerable.Repeat(7, 12).ToArray();
            // The array is pinned so that its address stays fixed until Free.
            var handle = GCHandle.Alloc(image, GCHandleType.Pinned);
            try
            {
                regions.ToLabelImagePointer(handle.AddrOfPinnedObject(), 4, 3, 16);
            }
            finally
            {
                handle.Free();
            }

            Assert.All(image, v => Assert.Equal(0, v));
        }
    }
}
