using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Correction;
using Xunit;

namespace Welbetor.Tests
{
    public class CorrectionTests
    {
        // A 100 x 100 flat field: 800 everywhere, 1000 on the central plateau 30..69.
        private static double[,] FlatField()
        {
            // Arrays are indexed [y, x] throughout.
            var pixels = new double[100, 100];
            for (int y = 0; y < 100; y++)
                for (int x = 0; x < 100; x++)
                    pixels[y, x] = (x >= 30 && x < 70 && y >= 30 && y < 70) ? 1000 : 800;
            return pixels;
        }

        [Fact]
        public void ShadingOfAFlatFieldIsCornerOverCentreAndItsCentreIsTheBrightestArea()
        {
            var reporter = new ShadingRepoter();
            var image = new ImageData(FlatField());

            double[] blocks;
            // 0.8 is a corner's 800 over the centre's 1000. blocks lists the centre first, then
            // the four corners.
            double shading = reporter.CalcShading(image, 0.1, out blocks);
            double x, y;
            reporter.CalcShadingCenter(image, out x, out y);

            Assert.Equal(0.8, shading, 9);
            Assert.Equal(new double[] { 1000, 800, 800, 800, 800 }, blocks);
            // A symmetric 100-pixel image centres at (0 + 99) / 2 = 49.5.
            Assert.Equal(49.5, x, 9);
            Assert.Equal(49.5, y, 9);
        }

        [Fact]
        public void MaskedShadingLeavesOutACornerWithNoValidPixel()
        {
            var reporter = new ShadingRepoter();
            var pixels = FlatField();
            var mask = new bool[100, 100];
            for (int y = 0; y < 100; y++)
                for (int x = 0; x < 100; x++)
                {
                    bool topLeft = x < 20 && y < 20;
                    if (topLeft) pixels[y, x] = 0;
                    // The zeroed corner is masked out, so it does not lower the shading, and its
                    // block value is 0.
                    mask[y, x] = !topLeft;
                }

            double[] blocks;
            double shading = reporter.CalcShading(new ImageData(pixels), mask, 0.1, out blocks);

            Assert.Equal(0.8, shading, 9);
            Assert.Equal(0, blocks[1]);
        }

        [Fact]
        public void DarkAndShadingCorrectionFlattensARawImage()
        {
            // raw = dark + 400 * shading / 4000, with the shading falling from 4000 to 2000.
            const int w = 8, h = 6;
            var dark = new double[h, w];
            var shading = new double[h, w];
            var buffer = new CalculationImageBuffer(w, h, 0);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    dark[y, x] = 100 + x;
                    shading[y, x] = 4000 - 250 * x;
                    // At x = 2: dark 102, shading 3500, raw 102 + 350 = 452; (452 - 102) * 4000 /
                    // 3500 = 400.
                    buffer.Pixels[y, x] = dark[y, x] + 400 * shading[y, x] / 4000;
                }
            // A zero shading value yields 0 at that pixel rather than a division by zero.
            shading[0, 0] = 0;

            Assert.True(buffer.CorrectDarkAndShading(dark, shading, 4000));

            Assert.Equal(0, buffer.Pixels[0, 0]);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    if (x + y > 0) Assert.Equal(400, buffer.Pixels[y, x], 9);

            // A shading frame of another size is refused and leaves the image as it is.
            Assert.False(buffer.CorrectDarkAndShading(dark, new double[h, w + 1], 4000));
            Assert.Equal(400, buffer.Pixels[1, 1], 9);
        }

        [Fact]
        public void AffineParametersAreEstimatedFromKnownPointPairsAndMoveAnImage()
        {
            var convertor = new ImageAffineConvertor();
            // A 3 x 3 matrix with last row 0 0 1: x' = 1.01x - 0.02y + 3, y' = 0.015x + 0.99y - 2.
            double[,] m = { { 1.01, -0.02, 3 }, { 0.015, 0.99, -2 }, { 0, 0, 1 } };
            var sources = new[] { new[] { 10.0, 5.0 }, new[] { 100.0, 20.0 }, new[] { 30.0, 80.0 }, new[] { 100.0, 80.0 }, new[] { 40.0, 30.0 } };
            // Each row is source x, source y, target x, target y.
            var points = new double[sources.Length, 4];
            for (int i = 0; i < sources.Length; i++)
            {
                points[i, 0] = sources[i][0];
                points[i, 1] = sources[i][1];
                convertor.Convert(sources[i][0], sources[i][1], m, out points[i, 2], out points[i, 3]);
            }

            double[,] fitted = convertor.CalcAffineParamter(points);
            // The three-pair overload takes the first three points, which do not lie on one line.
            double[,] exact = convertor.CalcAffineParamter(10, 5, 100, 20, 30, 80,
                points[0, 2], points[0, 3], points[1, 2], points[1, 3], points[2, 2], points[2, 3]);
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                {
                    Assert.Equal(m[r, c], fitted[r, c], 9);
                    Assert.Equal(m[r, c], exact[r, c], 9);
                }

            // A shift by (2, 1) moves the bright pixel from (3, 3) to (5, 4).
            var image = new double[8, 8];
            image[3, 3] = 500;
            // moved is indexed [y, x], so the target (5, 4) is moved[4, 5].
            double[,] moved = convertor.Convert(image, new double[,] { { 1, 0, 2 }, { 0, 1, 1 }, { 0, 0, 1 } });
            Assert.Equal(500, moved[4, 5]);
            Assert.Equal(0, moved[3, 3]);
        }

        [Fact]
        public void GaussJordanSolvesAndInvertsAndRefusesWhatItCannotTake()
        {
            var gj = new GaussJordan();

            // 2x + y = 5, x - y = 1
            Assert.Equal(new[] { 2.0, 1.0 }, gj.CalcParameter(new double[,] { { 2, 1, 5 }, { 1, -1, 1 } }));

            double[,] a = { { 4, 7 }, { 2, 6 } };
            // Checked as A times its inverse giving the identity; the determinant is 4*6 - 7*2 =
            // 10.
            double[,] inv = gj.InverseMatrix(a);
            for (int r = 0; r < 2; r++)
                for (int c = 0; c < 2; c++)
                    Assert.Equal(r == c ? 1 : 0, a[r, 0] * inv[0, c] + a[r, 1] * inv[1, c], 9);

            // No row swapping: a zero on the diagonal stops it; a wrong shape is an argument error.
            Assert.Throws<DivideByZeroException>(() => gj.CalcParameter(new double[,] { { 0, 1, 1 }, { 1, 0, 1 } }));
            Assert.Throws<DivideByZeroException>(() => gj.InverseMatrix(new double[,] { { 0, 1 }, { 1, 0 } }));
            // CalcParameter needs one more column than rows, and InverseMatrix needs a square
            // matrix.
            Assert.Throws<ArgumentException>(() => gj.CalcParameter(new double[,] { { 1, 2 }, { 3, 4 } }));
            Assert.Throws<ArgumentException>(() => gj.InverseMatrix(new double[2, 3]));
        }

        [Fact]
        public void BlobCentreIsFoundAfterOpeningRemovesASpeck()
        {
            // A 6 x 6 block at 10..15 plus a one-pixel speck at x 25, y 3.
            var pixels = new double[30, 30];
            for (int y = 10; y < 16; y++)
                for (int x = 10; x < 16; x++)
                    pixels[y, x] = 1000;
            pixels[3, 25] = 1000;
            var analyzer = new AffineTransAnalyzer();
            var image = new ImageData(pixels);

            // The expected centre is the block's own (12.5, 12.5) shifted by 100 in x and 200 in
            // y.
            AreaCenter centre = analyzer.GetCenterPoint(image, 1, 100, 200, 500);
            int[,] labels = analyzer.GetLabelImage(image, 1, 500);

            Assert.Equal(112.5, centre.X, 9);
            Assert.Equal(212.5, centre.Y, 9);
            // The speck has no label, so opening removed it before labelling.
            Assert.Equal(0, labels[3, 25]);
            Assert.NotEqual(0, labels[12, 12]);
        }

        [Fact]
        public void OtsuThresholdSplitsTwoIntensityGroups()
        {
            var pixels = new double[10, 10];
            for (int y = 0; y < 10; y++)
                for (int x = 0; x < 10; x++)
                    pixels[y, x] = x < 5 ? 100 + y : 900 + y;

            double threshold = Binarizer.GetThreshold(pixels, 4095, -100, ThresholdMode.Otsu);

            Assert.InRange(threshold, 110, 900);
        }

        [Fact]
        public void DownhillSimplexFindsTheMinimumOfABowl()
        {
            // The minimum is at (3, -1). A two-dimensional search starts from three vertices.
            var simplex = new DownhillSimplex(p => (p[0] - 3) * (p[0] - 3) + (p[1] + 1) * (p[1] + 1), 2,
                new double[,] { { 0, 0 }, { 1, 0 }, { 0, 1 } });

            double[] result = simplex.Minimize();

            // Checked to one decimal place only.
            Assert.Equal(3, result[0], 1);
            Assert.Equal(-1, result[1], 1);
        }

        [Fact]
        public void GeometryParameterKeepsAffineParametersParsedFromConsoleOutputThroughSaveAndLoad()
        {
            var geometry = new GeometryParameter();
            // Console output is a label, a colon and six numbers, read as A to F.
            Assert.True(geometry.UpdateAffineParameterFromConsole(1, "m", 2, "10x", 10m, 3, "BP445/45", true, "Result:1.01,-0.02,3,0.015,0.99,-2"));
            // A null output is accepted for an unused parameter and stored with Use false.
            Assert.True(geometry.UpdateAffineParameterFromConsole(1, "m", 2, "10x", 10m, 4, "BP525/50", false, null));
            // A fresh folder per run, removed with its contents in finally.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), GeometryParameter.File_Name);
            try
            {
                geometry.Save(path);
                var loaded = new GeometryParameter(path);

                // Looked up by the first, third and sixth arguments given to the update.
                AffineParameter used = loaded.GetAffineParameter(1, 2, 3);
                Assert.Equal(new double[] { 1.01, -0.02, 3, 0.015, 0.99, -2 }, new[] { used.A, used.B, used.C, used.D, used.E, used.F });
                // Also found by the "10x" and "BP445/45" strings instead of the numbers.
                Assert.Equal("BP445/45", loaded.GetAffineParameter(1, "10x", "BP445/45").Acquisition);
                Assert.False(loaded.GetAffineParameter(1, 2, 4).Use);
                // An unknown key gives null.
                Assert.Null(loaded.GetAffineParameter(9, 2, 3));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        [Fact]
        public void ConsoleOutputIsReadWithADotAsDecimalMarkWhateverTheCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture reads a comma as the decimal mark, so culture-dependent parsing would
            // misread "0.997".
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var geometry = new GeometryParameter();
                Assert.True(geometry.UpdateAffineParameterFromConsole(1, "m", 2, "10x", 10m, 3, "BP445/45", true, "Result:0.997,-0.02,3,0.015,0.99,-2"));
                Assert.Equal(0.997, geometry.GetAffineParameter(1, 2, 3).A, 9);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AffineParametersChainWithTheBinningMatrices()
        {
            var geometry = new GeometryParameter();
            Assert.True(geometry.UpdateAffineParameterFromConsole(1, "m", 2, "10x", 10m, 3, "BP445/45", true, "Result:1,0,4,0,1,-2"));
            var convertor = new ImageAffineConvertor();

            // A shift by (4, -2) unbinned pixels moves a pixel binned by 2 by (2, -1), whether the
            // parameter was parsed from the console or set through A to F as the test values are.
            foreach (AffineParameter parameter in new[] { geometry.GetAffineParameter(1, 2, 3), new AffineParameter { Use = true, C = 4, F = -2 } })
            {
                double x, y;
                // Binning by 2 halves the shift, so (10, 10) moves by (2, -1) to (12, 9).
                convertor.Convert(10, 10, parameter.GetBinningMatrix(2), out x, out y);
                Assert.Equal(12, x, 9);
                Assert.Equal(9, y, 9);
            }
        }

        [Fact]
        public void CentresOfRegionsCoveringALargeImageAreExact()
        {
            // Per axis the coordinate sum is 2200 * 2,418,900 = 5,321,580,000, beyond int range.
            // The centre is 2199 / 2 = 1099.5.
            const int size = 2200;
            var region = new bool[size, size];
            var labels = new int[size, size];
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    region[y, x] = true;
                    labels[y, x] = 1;
                }

            AreaCenter centre = FeatureCalculator.GetAreaCenter(region);
            AreaCenter labelCentre = FeatureCalculator.GetAreaCenter(labels)[0];
            double shadingX, shadingY;
            new ShadingRepoter().CalcShadingCenter(new ImageData(new double[size, size]), out shadingX, out shadingY);

            Assert.Equal(1099.5, centre.X, 9);
            Assert.Equal(1099.5, centre.Y, 9);
            Assert.Equal(1099.5, labelCentre.X, 9);
            Assert.Equal(1099.5, labelCentre.Y, 9);
            Assert.Equal(1099.5, shadingX, 9);
            Assert.Equal(1099.5, shadingY, 9);
        }

        [Fact]
        public void ConsoleOutputNeedsALabelAndSixNumbers()
        {
            var geometry = new GeometryParameter();

            // No label before the numbers.
            Assert.False(geometry.UpdateAffineParameterFromConsole(1, "m", 2, "10x", 10m, 3, "BP445/45", true, "1,0,3,0,1,4"));
            // One field is not a number.
            Assert.False(geometry.UpdateAffineParameterFromConsole(1, "m", 2, "10x", 10m, 3, "BP445/45", true, "ok:1,0,x,0,1,4"));
            Assert.False(geometry.UpdateAffineParameterFromConsole(1, "m", 2, "10x", 10m, 3, "BP445/45", true, null));
            // Refused output stores no parameter.
            Assert.Null(geometry.GetAffineParameter(1, 2, 3));
        }

        [Fact]
        public void AffineAnalysisReportsMissingImagesInsteadOfThrowing()
        {
            var param = new AffineTransParameter();
            // A file name that does not exist.
            param.MainImagePathList = new List<string> { Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tif") };

            AffineParameterReport report = new AffineTransAnalyzer().Analyze(param);

            // The analysis puts the missing file in the report's Exception rather than throwing.
            Assert.NotNull(report.Exception);
            Assert.Contains("FileNotFound", report.Exception.Message);
        }
    }
}
