/*
 * Wraps an OpenCV CvSVM behind IMachineLearningEngine. Train takes labelled feature vectors and a
 * gamma value, computes a per-feature offset (normalParamB) and scale (normalParamA), and trains
 * an RBF C-SVC on each feature mapped to A*(x+B). Both Predict overloads apply the same mapping in
 * place to the caller's matrix before classifying it. The two parameter matrices are the state
 * that Train and Predict share, so Train, or the properties, must set them before any Predict
 * call. Dispose frees the SVM and the native matrices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// OpenCVのSVMインスタンスを管理するクラスです。
    /// </summary>
    internal class OcvSVM : IMachineLearningEngine, IDisposable
    {

        #region メンバー変数

        // SVMインスタンス
        private CvSVM oSVM;
        // 学習データの正規化の有無（出力の正規化の有無でもある）
        private bool isNormalized;
        // 正規化用パラメータ
        private CvMat normalParamA;
        /// <summary>
        /// Per-feature offset, added to each raw value before the value is multiplied by
        /// normalParamA.
        /// </summary>
        private CvMat normalParamB;

        #endregion メンバー変数

        #region インスタンスの初期化

        /// <summary>
        /// OcvSVMクラスのインスタンスを作成します。
        /// </summary>
        public OcvSVM()
        {
            this.oSVM = new CvSVM();
            // Normalization is on by default, and SetNormalParam reads this flag only during
            // Train.
            this.isNormalized = true;
        }
        #endregion インスタンスの初期化

        public CvSVM OSVM
        {
            get
            {
                return this.oSVM;
            }
            set
            {
                this.oSVM = value;
            }
        }

        /// <summary>
        /// A change to this flag takes effect at the next Train, not on parameters already
        /// computed.
        /// </summary>
        public bool IsNormalized
        {
            get
            {
                return this.isNormalized;
            }
            set
            {
                this.isNormalized = value;
            }
        }
        public CvMat NormalParamA
        {
            get
            {
                return this.normalParamA;
            }
            set
            {
                this.normalParamA = value;
            }
        }
        public CvMat NormalParamB
        {
            get
            {
                return this.normalParamB;
            }
            set
            {
                this.normalParamB = value;
            }
        }

        #region 学習処理

        /// <summary>
        /// 学習データを指定して、SVMモデルを作成します。
        /// </summary>
        /// <param name="param">学習データとガンマ値の組み</param>
        public void Train(object param)
        {
            // Throws InvalidCastException unless param is exactly this tuple type: a list of
            // (class label, feature vector) pairs and the RBF gamma.
            var args = (Tuple<List<Tuple<int, float[]>>, double>)param;

            var data = args.Item1;
            var gamma = args.Item2;

            // 正規化用パラメータを作成します。
            this.ReleaseParam();
            // The old matrices are released first, then SetNormalParam writes the new ones
            // straight into the fields. SetNormalParam also throws on an empty list before
            // GetTrainingData calls First().
            this.SetNormalParam(data, out normalParamA, out normalParamB);

            // 学習データと学習パラメータを作る
            var trainingData = GetTrainingData(data);
            var trainData = trainingData.Item1;
            var trainLabel = trainingData.Item2;
            var svmParam = GetSVMParam(gamma);

            // 学習
            this.oSVM.Train(trainingData.Item1, trainingData.Item2, null,
                null, svmParam);

            // CvSVM.Train has already consumed these temporary matrices, so they are freed here
            // while the normalization fields are kept for Predict.
            Cv.ReleaseMat(trainData);
            Cv.ReleaseMat(trainLabel);
        }

        /// <summary>
        /// 与えた特徴データからクラスを分類します。
        /// </summary>
        /// <param name="sample">分類したい特徴データ</param>
        /// <returns>結果</returns>
        public unsafe float Predict(object sample)
        {
            // The sample must be a single-row float matrix whose width does not exceed the length
            // of the normalization rows.
            var matSample = (CvMat)sample;

            var width = matSample.Width;

            var samplePtr = (float*)matSample.Data;
            var normalParamAPtr = (float*)this.normalParamA.Data;
            var normalParamBPtr = (float*)this.normalParamB.Data;

            // Each feature is overwritten in place with A*(x+B), so the caller's matrix holds
            // normalized values once this method returns.
            for (int i = 0; i < width; i++)
            {
                *samplePtr = *normalParamAPtr * (*samplePtr + *normalParamBPtr);
                samplePtr++;
                normalParamAPtr++;
                normalParamBPtr++;
            }

            return this.oSVM.Predict(matSample, false);
        }

        /// <summary>
        /// Batch form: each row of samples is one feature vector, and CvSVM writes one prediction
        /// per row into results.
        /// </summary>
        public unsafe void Predict(object samples, object results)
        {
            var matResults = (CvMat)results;
            var matSample = (CvMat)samples;

            // 領域の数
            int width = matSample.Width;
            // 特徴量の次元数
            int height = matSample.Height;

            // Rows are walked by their byte Step rather than by width times four, because OpenCV
            // rows can be padded.
            byte* msPtr = (byte*)matSample.Data;
            int step = matSample.Step;
            var normalParamAPtr = (float*)this.normalParamA.Data;
            var normalParamBPtr = (float*)this.normalParamB.Data;

            for (int i = 0; i < height; i++)
            {
                var samplePtr = (float*)msPtr;
                // The parameter pointers restart at the first feature for every row, so each
                // column always meets its own A and B.
                var normalParamAPtr1 = normalParamAPtr;
                var normalParamBPtr1 = normalParamBPtr;
                for (int j = 0; j < width; j++)
                {
                    *samplePtr = *normalParamAPtr1 * (*samplePtr + *normalParamBPtr1);
                    samplePtr++;
                    normalParamAPtr1++;
                    normalParamBPtr1++;
                }
                msPtr += step;
            }

            this.oSVM.Predict(matSample, matResults);
        }
        #endregion 学習処理

        #region IDisposable メンバ

        /// <summary>
        /// 使用されているリソースをすべて解放します。
        /// </summary>
        public void Dispose()
        {
            // The field is set to null after disposal, so a second Dispose skips the SVM, and
            // ReleaseParam likewise nulls both matrices.
            if (this.oSVM != null)
            {
                this.oSVM.Dispose();
                this.oSVM = null;
            }

            this.ReleaseParam();
        }

        #endregion IDisposable メンバ

        #region プライベートメソッド

        /// <summary>
        /// 学習データからTraindataとTrainLabelを作成します。
        /// </summary>
        /// <param name="data">学習データ</param>
        /// <returns>Traindataとlablelの組み</returns>
        private unsafe Tuple<CvMat, CvMat> GetTrainingData(List<Tuple<int, float[]>> data)
        {
            // 領域の数
            int width = data.Count();
            // 特徴量の次元数
            int height = data.First().Item2.Length;

            // The matrix has one row per labelled sample and one float column per feature. Every
            // vector is assumed to be as long as the first one.
            CvMat TrainData = new CvMat(width, height, MatrixType.F32C1);
            CvMat TrainLabel = new CvMat(width, 1, MatrixType.S32C1);

            // Rows are advanced by Step in bytes, while labels are packed int32 values advanced
            // one at a time.
            byte* tdp = (byte*)TrainData.Data;
            int step = TrainData.Step;
            int* tlp = (int*)TrainLabel.Data;

            for (int i = 0; i < width; i++)
            {
                var d = data[i];
                float[] feature = d.Item2;
                var tdpPtr2 = (float*)tdp;
                var normalParamAPtr1 = (float*)this.normalParamA.Data;
                var normalParamBPtr1 = (float*)this.normalParamB.Data;
                for (int j = 0; j < height; j++)
                {
                    *tdpPtr2 = *normalParamAPtr1 * (feature[j] + *normalParamBPtr1);
                    tdpPtr2++;
                    normalParamAPtr1++;
                    normalParamBPtr1++;
                }
                *tlp = d.Item1;
                tdp += step;
                tlp++;
            }

            return new Tuple<CvMat, CvMat>(TrainData, TrainLabel);
        }

        /// <summary>
        /// SVMパラメータの初期化
        /// </summary>
        /// <returns><see cref="CvSVMParams"/>オブジェクトのインスタンス</returns>
        private CvSVMParams GetSVMParam(double gamma)
        {
            // With an RBF kernel, OpenCV's SVM ignores Degree and Coef0, so only Gamma and C (set
            // to 4) shape the model.
            CvSVMParams svmParam = new CvSVMParams
            {
                SVMType = OpenCvSharp.CPlusPlus.SVMType.CSvc,  // C-SVCの処理を指定
                KernelType = SVMKernelType.Rbf, // カーネルタイプを指定
                Degree = 100.0,
                Gamma = gamma,
                Coef0 = 1.0,
                C = 4.0
            };

            // Training stops after 100 iterations or once the change falls below 0.001, whichever
            // comes first.
            CvTermCriteria tc = new CvTermCriteria(
                CriteriaType.Epsilon | CriteriaType.Iteration,
                100,
                0.001);

            svmParam.TermCrit = tc;

            return svmParam;
        }

        /// <summary>
        /// 正規化用パラメータをセットします。
        /// </summary>
        /// <param name="data">学習データ</param>
        /// <param name="normalParamA">正規化用パラメータ１</param>
        /// <param name="normalParamB">正規化用パラメータ２</param>
        private unsafe void SetNormalParam(List<Tuple<int, float[]>> data, out CvMat normalParamA, out CvMat normalParamB)
        {
            // An empty list is rejected because the first sample seeds the statistics and fixes
            // the feature count.
            if (data.Count == 0)
            {
                throw new ArgumentException("Invalid Parameter", "data");
            }
            int width = data.Count();
            float[] sample = data.First().Item2;
            int height = sample.Length;

            // 正規化する場合は、各特徴量の最小値、最大値を計算する。
            if (this.isNormalized == true)
            {
                // One-row work matrices hold, for each feature column, a running extreme pair and
                // a sum used for the mean.
                CvMat maxVal = new CvMat(1, height, MatrixType.F32C1);
                CvMat minVal = new CvMat(1, height, MatrixType.F32C1);
                CvMat sumVal = new CvMat(1, height, MatrixType.F32C1);

                float* maxValPtr = (float*)maxVal.Data;
                float* minValPtr = (float*)minVal.Data;
                float* sumValPtr = (float*)sumVal.Data;

                // 初期化
                for (int i = 0; i < height; i++)
                {
                    float data1 = sample[i];
                    *maxValPtr = data1;
                    *minValPtr = data1;
                    *sumValPtr = data1;
                    maxValPtr++;
                    minValPtr++;
                    sumValPtr++;
                }

                // Scanning starts at index 1 because sample 0 already seeded all three rows.
                for (int j = 1; j < width; j++)
                {
                    sample = data[j].Item2;

                    maxValPtr = (float*)maxVal.Data;
                    minValPtr = (float*)minVal.Data;
                    sumValPtr = (float*)sumVal.Data;
                    for (int i = 0; i < height; i++)
                    {
                        float data2 = sample[i];
                        // Going by the comparisons, maxVal ends up with each column's smallest
                        // value and minVal with its largest. The else branch is enough because a
                        // value below the current smallest cannot also exceed the current largest.
                        if (*maxValPtr > data2)
                        {
                            *maxValPtr = data2;
                        }
                        else if (*minValPtr < data2)
                        {
                            *minValPtr = data2;
                        }
                        *sumValPtr = *sumValPtr + data2;
                        maxValPtr++;
                        minValPtr++;
                        sumValPtr++;
                    }
                }

                normalParamA = new CvMat(1, height, MatrixType.F32C1);
                normalParamB = new CvMat(1, height, MatrixType.F32C1);

                maxValPtr = (float*)maxVal.Data;
                minValPtr = (float*)minVal.Data;
                sumValPtr = (float*)sumVal.Data;
                float* normalParamAPtr1 = (float*)normalParamA.Data;
                float* normalParamBPtr1 = (float*)normalParamB.Data;
                for (int i = 0; i < height; i++)
                {
                    *sumValPtr = *sumValPtr / width;
                    float tempL = *minValPtr - *sumValPtr;
                    float tempR = *sumValPtr - *maxValPtr;

                    // The result takes the larger of (largest - mean) and (mean - smallest), so
                    // every training value lands in [-1, 1].
                    float normalpara = tempL > tempR ? tempL : tempR;
                    // A constant column has zero spread, so its scale is set to 0 instead of
                    // dividing by zero, and that feature always maps to 0.
                    normalpara = normalpara == 0.0f ? 0.0f : 1.0f / normalpara;

                    *normalParamAPtr1 = normalpara;
                    *normalParamBPtr1 = -*sumValPtr;
                    maxValPtr++;
                    minValPtr++;
                    sumValPtr++;
                    normalParamAPtr1++;
                    normalParamBPtr1++;
                }
                Cv.ReleaseMat(maxVal);
                Cv.ReleaseMat(minVal);
                Cv.ReleaseMat(sumVal);
                return;
            }

            // Without normalization, a scale of 1 and an offset of 0 make A*(x+B) return x
            // unchanged.
            normalParamA = new CvMat(1, height, MatrixType.F32C1, (CvScalar)1d);
            normalParamB = new CvMat(1, height, MatrixType.F32C1, (CvScalar)0d);
        }

        /// <summary>
        /// Both fields are nulled after release, so later calls see them as absent rather than as
        /// freed native memory.
        /// </summary>
        private void ReleaseParam()
        {
            this.ReleaseCvMat(this.normalParamA);
            this.ReleaseCvMat(this.normalParamB);
            this.normalParamA = null;
            this.normalParamB = null;
        }
        private void ReleaseCvMat(CvMat mat)
        {
            if (mat != null)
            {
                Cv.ReleaseMat(mat);
                mat = null;
            }
        }

        #endregion プライベートメソッド

    }
}
