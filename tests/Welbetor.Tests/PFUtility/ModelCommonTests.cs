using System;
using System.IO;
using Welbetor.LS.PF.ModelCommon;
using Xunit;

namespace Welbetor.Tests
{
    public class ModelCommonTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "pfu-mc-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WellDataListRoundTripsThroughXml()
        {
            var list = new WellDataList() { ColumnCount = 12, RowCount = 8, DensityUnit = "cells/mL" };
            list.Add(new WellData() { Column = 2, Row = 3, ReagentName = "A", ControlType = ControlType.Positive, DoseAmount = 0.1, SampleVolume = 0 });
            // SampleVolume is left unset here, so it reads back as null.
            list.Add(new WellData() { Column = 4, Row = 1, ReagentName = "B", ControlType = ControlType.Negative, DoseAmount = 2.5 });

            // The list is written to an XML element and read back from it.
            var read = WellDataList.GetInstance(list.GetElement());

            Assert.Equal(12, read.ColumnCount);
            Assert.Equal(8, read.RowCount);
            Assert.Equal("cells/mL", read.DensityUnit);
            Assert.Equal(2, read.Count);
            Assert.Equal(ControlType.Positive, read[0].ControlType);
            Assert.Equal(0.1, read[0].DoseAmount);
            // A volume of 0 stays apart from one never entered.
            Assert.Equal(0d, read[0].SampleVolume);
            Assert.Null(read[1].SampleVolume);
        }

        [Fact]
        public void AnalysisInsideTheMeasurementGetsItsOwnReports()
        {
            var util = new MeasurementFolderUtil();
            var measurement = Path.Combine(folder, "M1");
            // The analysis folder lies in the measurement's PF_Analysis folder, so it is no
            // preview.
            var analysis = Path.Combine(measurement, MeasurementFolderUtil.PF_Analysis, "A1");

            util.SetMeasurement(measurement, analysis);

            Assert.False(util.IsPreview);
            Assert.Equal(Path.Combine(analysis, MeasurementFolderUtil.Analysis_Reports), util.Reports);
            // With IsCreateNewFolder at its default, SetMeasurement creates the PF_Analysis
            // folder.
            Assert.True(Directory.Exists(Path.Combine(measurement, MeasurementFolderUtil.PF_Analysis)));
        }

        [Fact]
        public void PreviewAnalysisFallsBackToMeasurementReports()
        {
            // With IsCreateNewFolder false, nothing is created on disk.
            var util = new MeasurementFolderUtil() { IsCreateNewFolder = false };
            var measurement = Path.Combine(folder, "M1");

            // An analysis folder outside the measurement makes this a preview, whose reports go to
            // the measurement.
            util.SetMeasurement(measurement, Path.Combine(folder, "Elsewhere"));

            Assert.True(util.IsPreview);
            Assert.Equal(Path.Combine(measurement, MeasurementFolderUtil.PF_Reports), util.Reports);

            util.RestAnalysisFolder();
            // After the reset IsPreview is null rather than false: no analysis folder is set.
            Assert.Null(util.IsPreview);
        }

        [Fact]
        public void AnAnalysisFolderWithoutAMeasurementIsAPreview()
        {
            var util = new MeasurementFolderUtil() { IsCreateNewFolder = false };

            util.SetAnalysisFolder(Path.Combine(folder, "A1"));

            Assert.True(util.IsPreview);
            // Without a measurement there is no reports folder at all.
            Assert.Null(util.Reports);
        }
    }
}
