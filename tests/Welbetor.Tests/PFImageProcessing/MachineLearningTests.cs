using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using OpenCvSharp;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Xunit;

namespace Welbetor.Tests
{
    public class MachineLearningTests
    {
        /// <summary>
        /// Two well-separated clusters: label 1 near the origin, label 2 near (5, 5).
        /// </summary>
        static MLFeature TrainTwoClusters()
        {
            return new MLFeature(new MLFeatureParam
            {
                gamma = 1.0,
                featureVectors = new List<Tuple<int, float[]>>
                {
                    Tuple.Create(1, new[] { 0.0f, 0.1f }), Tuple.Create(1, new[] { 0.2f, 0.0f }), Tuple.Create(1, new[] { 0.1f, 0.3f }),
                    Tuple.Create(2, new[] { 5.0f, 5.1f }), Tuple.Create(2, new[] { 4.8f, 5.0f }), Tuple.Create(2, new[] { 5.2f, 4.9f }),
                },
            });
        }

        [Fact]
        public void FeatureClassifierSplitsTheFramesIntoTheTrainedClasses()
        {
            var ml = TrainTwoClusters();
            // Frames 10, 12 and 13 of the four recorded; features are stored one array per feature,
            // indexed by recorded frame.
            var features = new List<Array> { new[] { 0.1f, 9f, 5.1f, 0.2f }, new[] { 0.2f, 9f, 4.9f, 0.1f } };
            var dst = new Dictionary<int, long[]>();

            // The tuple holds the frames to classify, all recorded frames, and one feature array
            // per feature indexed by recorded frame. Frame 11 (9, 9) is recorded but not asked
            // for, so it lands in no class. Frame 10 reads (0.1, 0.2), frame 12 (5.1, 4.9) and
            // frame 13 (0.2, 0.1).
            ml.Classify(Tuple.Create(new long[] { 10, 12, 13 }, new long[] { 10, 11, 12, 13 }, features), dst);

            Assert.Equal(new long[] { 10, 13 }, dst[1]);
            Assert.Equal(new long[] { 12 }, dst[2]);
        }

        [Fact]
        public void FeatureClassifierGivesEveryClassAnEmptyListWhenThereAreNoFrames()
        {
            var ml = TrainTwoClusters();
            var dst = new Dictionary<int, long[]>();

            // Even with no frames, each trained label gets an entry in dst.
            ml.Classify(Tuple.Create(new long[0], new long[0], new List<Array>()), dst);

            Assert.Empty(dst[1]);
            Assert.Empty(dst[2]);
        }

        /// <summary>
        /// Writes one row at a time at the image's Stride, since a row may hold padding beyond
        /// width floats.
        /// </summary>
        static YImage Plane(int width, int height, Func<int, int, float> valueAtXY)
        {
            var img = new YImage(Welbetor.LS.PFAnalysis.Image.ImageType.F32, width, height);
            for (int y = 0; y < height; y++)
            {
                var row = Enumerable.Range(0, width).Select(x => valueAtXY(x, y)).ToArray();
                Marshal.Copy(row, 0, img.ImageData + y * img.Stride, width);
            }
            return img;
        }

        [Fact]
        public void AreaFinderMarksEachPixelWithTheClassOfTheSamplesItWasTrainedOn()
        {
            // Intensity of one circular area around each pixel, as the protocol builder samples it.
            var param = new AreaFinderParam
            {
                binning = 1,
                averageSizeOut = 3,
                averageSizeIn = 1,
                calculateSize = 5,
                isIntensity = true,
                intensityArea = RecognitionArea.OneArea,
                isMorophology = false,
                morophologyArea = RecognitionArea.None,
                gamma = 1.0,
            };
            var builder = new AreaFinderProtocolBuilder();
            // The builder is initialised with the same parameters before it samples features.
            builder.Initialize(param, 0, 0);
            param.featureVectors = new List<Tuple<int, float[]>>();
            foreach (var (label, value) in new[] { (1, 200f), (1, 180f), (2, 20f), (2, 40f) })
            {
                // A uniform 7 x 7 plane gives exactly one feature vector, whose intensity is the
                // plane's value.
                param.featureVectors.Add(Tuple.Create(label, builder.CalcFeature(Plane(7, 7, (x, y) => value)).Single().ToArray()));
            }

            var finder = new AreaFinder(param);
            // Bright on the left, dark on the right.
            IplImage src = ImageConverter.ConvertFromIImageToIplImage(Plane(12, 6, (x, y) => x < 6 ? 190f : 30f));
            var dst = new IplImage(12, 6, BitDepth.F32, 1);
            finder.Classify(new List<IplImage> { src }, new List<IplImage> { dst });

            // Get2D takes row then column: row 3, column 1 is in the bright half and column 10 in
            // the dark half.
            Assert.Equal(1.0, Cv.Get2D(dst, 3, 1).Val0);
            Assert.Equal(2.0, Cv.Get2D(dst, 3, 10).Val0);
        }

        [Fact]
        public void IntensityFeatureOfATallImageIsTakenAroundItsCentre()
        {
            var param = new AreaFinderParam { binning = 1, averageSizeOut = 3, averageSizeIn = 1, calculateSize = 5, isIntensity = true, intensityArea = RecognitionArea.OneArea, morophologyArea = RecognitionArea.None, gamma = 1.0 };
            var builder = new AreaFinderProtocolBuilder();
            builder.Initialize(param, 0, 0);
            // Dark above and below, bright across the middle rows 7..13 of a 7 x 21 image.
            var img = Plane(7, 21, (x, y) => y >= 7 && y <= 13 ? 200f : 0f);

            // The centre of 21 rows is row 10, three rows inside the bright band 7..13. A sample
            // from the top rows would read 0.
            Assert.Equal(200.0, builder.CalcFeature(img).Single()[0], 3);
        }
    }
}
