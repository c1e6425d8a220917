/*
 * Declares a disposable engine that trains from an untyped parameter and predicts one sample or a
 * batch into results.
 */
using System;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// IMachineLearningEngine
    /// </summary>
    public interface IMachineLearningEngine : IDisposable
    {
        void Train(object param);
        float Predict(object sample);
        void Predict(object samples, object results);
    }
}
