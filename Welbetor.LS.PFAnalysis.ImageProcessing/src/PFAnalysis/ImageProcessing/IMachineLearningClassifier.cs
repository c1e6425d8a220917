/*
 * Declares a disposable classifier that exposes its engine, trains from an untyped parameter, and
 * classifies a source into a destination with an optional thread count and stop callback.
 */
using System;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// IMachineLearningClassifier
    /// </summary>
    public interface IMachineLearningClassifier : IDisposable
    {
        IMachineLearningEngine MLEngine { get; }

        void Train(object param);

        void Classify(object src, object dst, int numThread = -1, Func<bool> isStopping = null);
    }
}
