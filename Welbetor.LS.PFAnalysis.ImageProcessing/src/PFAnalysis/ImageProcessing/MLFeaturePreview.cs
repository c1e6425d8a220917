/*
 * Trains an SVM engine when Initialize is called, using MLFeatureParam's labelled feature vectors
 * and gamma. Classify then labels flat feature arrays with that engine. Initialize must precede
 * Classify, and Dispose releases the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp;
using Welbetor.LS.PFAnalysis.Image;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public class MLFeaturePreview
    {
        protected MLFeatureParam mlFeatureParam;
        protected IMachineLearningEngine mlEngine;

        public MLFeatureParam MLFeatureParam
        {
            get { return mlFeatureParam; }
        }

        public IMachineLearningEngine MLEngine
        {
            get { return mlEngine; }
        }
        public MLFeaturePreview()
        {
        }

        public void Initialize(MLFeatureParam param)
        {
            this.mlFeatureParam = param;
            this.mlEngine = new OcvSVM();
            Train(param);
        }

        private void Train(MLFeatureParam param)
        {
            // The engine's training input pairs the labelled feature vectors with gamma, both read
            // from the field set by Initialize.
            Tuple<List<Tuple<int, float[]>>, double> trainedData = new Tuple<List<Tuple<int, float[]>>, double>(mlFeatureParam.featureVectors, mlFeatureParam.gamma);
            mlEngine.Train(trainedData);
        }

        /// <summary>
        /// datas holds sampleCount rows of featureCount floats, row after row. An empty array
        /// returns an empty list without touching the engine. Each predicted float label is read
        /// one matrix step apart and truncated to int; for example, 2.0 gives 2.
        /// </summary>
        public unsafe List<int> Classify(float[] datas, int featureCount, int sampleCount)
        {
            if (datas.Count() == 0)
            {
                return new List<int>();
            }
            CvMat inputVector = new CvMat(sampleCount, featureCount, MatrixType.F32C1, datas);
            CvMat outputLabel = new CvMat(sampleCount, 1, MatrixType.F32C1);
            mlEngine.Predict(inputVector, outputLabel);
            List<int> dstIndices = new List<int>();
            byte* pLable = (byte*)outputLabel.Data.ToPointer();
            int labelOffsetValue = outputLabel.Step;
            for (int i = 0; i < sampleCount; i++)
            {               
                int label = (int) *((float*)pLable);
                pLable += labelOffsetValue;
                dstIndices.Add(label);
            }

            inputVector.Dispose();
            outputLabel.Dispose();

            return dstIndices;
        }

        public void Dispose()
        {
            mlEngine.Dispose();
        }
    }
}
