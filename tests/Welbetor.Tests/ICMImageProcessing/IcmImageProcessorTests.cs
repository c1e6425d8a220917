using System.Collections.Generic;
using OpenCvSharp.CPlusPlus;
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Xunit;

namespace Welbetor.Tests
{
    // ImageProcessor (Welbetor.LS.ICM.Analysis.ImageProcessing) holds a Point3D field, so Mono (no
    // PresentationCore) cannot load it; the tests reach the parts of the assembly that load.
    public class IcmImageProcessorTests
    {
        /// <summary>
        /// The tests set only Label and NormarizeFeatures. Features stays null.
        /// </summary>
        class Sample : ISVMFeature
        {
            public int Label { get; set; }
            public float[] Features { get; set; }
            public float[] NormarizeFeatures { get; set; }
        }

        static Sample S(int label, float a, float b) { return new Sample { Label = label, NormarizeFeatures = new[] { a, b } }; }

        [Fact]
        public void SvmLearnsTheLabelsOfTheTrainingFeaturesAndPredictsNewSamples()
        {
            using (var svm = new YSVM { SVM = new CvSVM() })
            {
                // The two clusters lie near (0.05, 0.05) and (0.95, 0.95). The labels 1 and 7 are
                // not consecutive, so a result must be the label as given.
                svm.Train(new List<ISVMFeature>
                {
                    S(1, 0.0f, 0.1f), S(1, 0.1f, 0.0f), S(1, 0.05f, 0.05f),
                    S(7, 0.9f, 1.0f), S(7, 1.0f, 0.9f), S(7, 0.95f, 0.95f),
                }, 1.0);

                // Label 0 is not a trained class, so the predicted value can only come from the
                // features.
                Assert.Equal(1, svm.Predict(S(0, 0.08f, 0.02f)));
                Assert.Equal(7, svm.Predict(S(0, 0.92f, 0.97f)));
            }
        }
    }
}
