/*
 * Trains and runs an RBF-kernel C-SVC classifier through OpenCV's CvSVM on the NormarizeFeatures
 * vectors of ISVMFeature items. Train, Predict and Dispose share the CvSVM set through the SVM
 * property, so it must be assigned before training or predicting. Both paths copy the data into
 * temporary OpenCV matrices and free them after use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    #region ISVM
    public interface ISVM : IDisposable
    {
        int Predict(ISVMFeature data);
    }

    public interface ISVMFeature
    {
        int Label { get; set; }
        float[] Features { get; set; }
        float[] NormarizeFeatures { get; set; }
    }
    #endregion

    public class YSVM : ISVM, IDisposable
    {
        private CvSVM svm_sorce;

        public CvSVM SVM
        {
            get { return svm_sorce; }
            set { svm_sorce = value; }
        }

        public void Train(IEnumerable<ISVMFeature> data, double gamma)
        {
            var param = new CvSVMParams();
            param.SVMType = SVMType.CSvc;
            param.KernelType = SVMKernelType.Rbf;
            // Degree and Coef0 are used only by polynomial or sigmoid kernels, so with Rbf they
            // have no effect.
            param.Degree = 1e2;
            param.Gamma = gamma;
            param.Coef0 = 1;
            param.C = 2;
            // Training stops after 100 iterations or at an epsilon of 1e-6, whichever comes first.
            param.TermCrit = new CvTermCriteria(CriteriaType.Iteration | CriteriaType.Epsilon, 100, 1e-6);

            var traningdata = GetTraningData(data);
            // Item2 holds the features and Item1 the labels, matching Train's order of samples
            // before responses.
            SVM.Train(traningdata.Item2, traningdata.Item1, null, null, param);
            traningdata.Item1.Dispose();
            traningdata.Item2.Dispose();
        }

        private Tuple<CvMat, CvMat> GetTraningData(IEnumerable<ISVMFeature> data)
        {
            // The sequence is enumerated three times; empty input throws at First, and the column
            // count comes from the first item only.
            int num = data.Count();
            int feacount = data.First().NormarizeFeatures.Length;
            // For 3 items of 4 features, the labels form a 3x1 integer column and the features a
            // 3x4 float matrix.
            var train_data = new CvMat(num, 1, MatrixType.S32C1);
            var features = new CvMat(num, feacount, MatrixType.F32C1);

            int count = 0;
            foreach (var d in data)
            {
                ((CvArr)train_data)[count] = (CvScalar)(double)d.Label;
               
                for (int i = 0; i < d.NormarizeFeatures.Length; i++)
                {
                    features[count, i] = d.NormarizeFeatures[i];
                }
              count++; 
            }
            return new Tuple<CvMat, CvMat>(train_data, features);
        }

        public int Predict(ISVMFeature data)
        {
            var feacount = data.NormarizeFeatures.Length;
            var test_datas = new CvMat(1, feacount, MatrixType.F32C1);
            
            for(int i=0;i<data.NormarizeFeatures.Length;i++)
            {
                test_datas[0, i] = data.NormarizeFeatures[i];
            }
            // The float result is the predicted class label, cast to int.
            var num = (int)svm_sorce.Predict(test_datas, false);
            test_datas.Dispose();
            return num;
        }

        public void Dispose()
        {
            if (svm_sorce != null)
            {
                svm_sorce.Dispose();
                // Nulling the field makes a second Dispose do nothing.
                svm_sorce = null; 
            }
        }
    }
}
