/*
 * Classifies frames with a support vector machine trained on labelled feature vectors. Training
 * records the distinct class labels, then passes the vectors and the Gaussian-kernel gamma to
 * mlEngine. Classification takes frame numbers, a second number array in which each frame is
 * located, and one array per feature dimension. Frames are predicted in parallel chunks and then
 * grouped by predicted class into the output dictionary. Train must run before Classify, because
 * both the label set and the trained engine come from it.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// Training input for MLFeature: gamma for the Gaussian kernel, and vectors whose Item1 is used
    /// as the class label and Item2 as the feature values.
    /// </summary>
    public class MLFeatureParam
    {
        /// <summary>
        /// ガウスカーネルのパラメータ
        /// カーネルよる特徴量変換を行うと
        /// 特徴量のスケールに敏感になる
        /// 特徴量をスケールに非依存にするために、
        /// 特徴量を正規化する必要があり
        /// 固定値ではない
        /// textureGrayFea以下の特徴量を正規化した後の値
        /// </summary>
        public double gamma;
        public List<Tuple<int, float[]>> featureVectors;
    }

    public class MLFeature : AreaFinder
    {
        /// <summary>
        /// 学習パラメータ
        /// </summary>
        private MLFeatureParam mlFeatureParam;
        /// <summary>
        /// クラス番号セット
        /// </summary>
        private HashSet<int> classNumberSet;

        /// <summary>
        /// コンストラクタ
        /// SVMトレーニングを行う
        /// </summary>
        /// <param name="param"></param>
        public MLFeature(MLFeatureParam param)
        {
            // The engine must exist before Train, which passes the vectors to it.
            mlEngine = new OcvSVM();
            Train(param);
        }

        /// <summary>
        /// コンストラクタ
        /// インスタンスのみ生成
        /// </summary>
        protected MLFeature()
        {
        }

        /// <summary>
        /// 教師データ
        /// </summary>
        /// <remarks></remarks>
        /// <value></value>
        /// <returns></returns>
        public MLFeatureParam MLFeatureParam
        {
            get
            {
                return mlFeatureParam;
            }
        }

        /// <summary>
        /// クラスセット
        /// </summary>
        public HashSet<int> ClassNumberSet
        {
            get { return classNumberSet; }
        }

        /// <summary>
        /// 学習
        /// </summary>
        /// <param name="param">学習パラメータ</param>
        public override void Train(object param)
        {
            // A parameter of any other type throws InvalidCastException.
            mlFeatureParam = (MLFeatureParam)param;
            Train(mlFeatureParam.featureVectors, mlFeatureParam.gamma);
        }

        /// <summary>
        ///  クラス分類
        /// </summary>
        /// <param name="src">画像データ、フレーム番号、クラス番号、特徴量</param>
        /// <param name="dst">クラス分類インデックス</param>
        /// <param name="numThread">並列処理</param>
        public override void Classify(object src, object dst, int numThread = -1, Func<bool> isStopping = null)
        {
            // src must be a tuple of frame numbers, lookup numbers and feature arrays, and dst a
            // Dictionary<int, long[]>; other types throw InvalidCastException.
            Classify((Tuple<long[], long[], List<Array>>)src, (Dictionary<int, long[]>)dst, numThread, isStopping);
        }

        /// <summary>
        /// 教師データから学習を行う
        /// </summary>
        /// <param name="featureVectors">教師データ</param>
        /// <param name="gamma">ガウスカーネルのパラメータ</param>
        protected void Train(List<Tuple<int, float[]>> featureVectors, double gamma)
        {
            // クラス番号セット取得
            classNumberSet = GetClassNumberSet(featureVectors);
            // 学習
            Tuple<List<Tuple<int, float[]>>, double> svmParam = new Tuple<List<Tuple<int, float[]>>, double>(featureVectors, gamma);
            // The label set is stored first so that Classify can create an output entry for every
            // class, including classes that receive no frames.
            mlEngine.Train(svmParam);
        }


        /// <summary>
        /// クラス分類
        /// </summary>
        /// <param name="src">読み出したフレーム番号、クラス番号、特徴量</param>
        /// <param name="dst">クラス分類インデックス</param>
        /// <param name="numThread">並列数</param>
        protected unsafe void Classify(Tuple<long[], long[], List<Array>> src, Dictionary<int, long[]> dst, int numThread, Func<bool> isStopping)
        {
            long[] frameNumbers = src.Item1;
            long[] classNumbers = src.Item2;
            List<Array> feature = src.Item3;
            // With no frames, every known class still receives an empty array.
            if (frameNumbers.Length == 0)
            {
                foreach (int classNumber in classNumberSet)
                {
                    dst[classNumber] = new long[0];
                }
                return;
            }
            // A numThread of -1, the default, leaves the degree of parallelism unlimited.
            var parallelOption = new ParallelOptions() { MaxDegreeOfParallelism = numThread };

            int len = frameNumbers.Length;
            int lenFeature = feature.Count;

            int[] index = new int[len];
            // index[i] is the position of frameNumbers[i] within src.Item2. It is found by a
            // forward-only scan that resumes after the previous match, so the frames must appear
            // in Item2 in the same order, or the scan runs past the end and throws. Example:
            // frames [3, 7] in [1, 3, 5, 7] give index [1, 3].
            for (int i = 0, j = 0; i < len; j++, i++)
            {
                while (frameNumbers[i] != classNumbers[j])
                {
                    j++;
                }
                index[i] = j;
            }

            Dictionary<int, List<long>> classDic = new Dictionary<int, List<long>>();
            foreach (int classNumber in classNumberSet)
            {
                classDic[classNumber] = new List<long>();
            }

            CvMat classNum = new CvMat(1, len, MatrixType.S32C1);
            // Each chunk builds its own sample matrix for frames start to end-1, predicts them,
            // and writes the labels into its own slice of classNum, so no two chunks write the
            // same element.
            Parallel.ForEach(Partitioner.Create(0, len), parallelOption, range =>
            {
                int start = range.Item1;
                int end = range.Item2;
                int actualLen = end - start;
                CvMat samples = SetSamples(feature, index, start, end);
                CvMat results = new CvMat(actualLen, 1, MatrixType.F32C1);
                mlEngine.Predict(samples, results);
                Cv.ReleaseMat(samples);
                // Predicted labels come back as floats and are truncated to int.
                byte* resultsPtr = (byte*)results.Data;
                int realStep = results.Step;
                int* numPtr = (int*)(classNum.Data);
                numPtr += start;
                for (int i = start; i < end; i++)
                {
                    *numPtr = (int)(*(float*)(resultsPtr));
                    resultsPtr = resultsPtr + realStep;
                    numPtr++;
                }
                Cv.ReleaseMat(results);
                return;
            });

            // クラス番号分類
            int* classPtr = (int*)(classNum.Data);
            // Grouping runs sequentially in frame order, so each class lists its frames in input
            // order; a predicted label missing from classNumberSet would throw
            // KeyNotFoundException.
            for (int col = 0; col < len; col++)
            {
                classDic[*classPtr].Add(frameNumbers[col]);
                classPtr++;
            }
            Cv.ReleaseMat(classNum);

            // Existing dst entries for these classes are overwritten, and other keys are left as
            // they are.
            foreach (KeyValuePair<int, List<long>> kvp in classDic)
            {
                dst[kvp.Key] = kvp.Value.ToArray();
            }

            return;
        }

        /// <summary>
        ///  クラス分類用の特徴ベクトル生成
        /// </summary>
        /// <param name="feature">生成元特徴ベクトルリスト</param>
        /// <param name="index">抽出対象</param>
        /// <param name="start">開始行</param>
        /// <param name="end">終了行</param>
        /// <returns>特徴ベクトル(実数型1列配列)</returns>
        protected virtual unsafe CvMat SetSamples(List<Array> feature, int[] index, int start, int end)
        {
            int len = feature.Count;
            // The matrix has one row per frame in the chunk and one column per feature array; row
            // r reads position index[start + r] of every array.
            CvMat samples = new CvMat(end - start, len, MatrixType.F32C1);
            byte* ptr1 = (byte*)samples.Data;
            int step = samples.Step;
            for (int i = start; i < end; i++)
            {
                float* ptr = (float*)(ptr1);
                for (int j = 0; j < len; j++)
                {
                    // Convert.ChangeType accepts any numeric element type, such as int or double,
                    // and converts it to float.
                    object value = feature[j].GetValue(index[i]);
                    *ptr = (float)Convert.ChangeType(value, typeof(float));
                    ptr++;
                }
                ptr1 = ptr1 + step;
            }
            return (samples);
        }

        /// <summary>
        /// 配列取得値からfloatへの変換
        /// </summary>
        /// <param name="value">配列取得値</param>
        /// <returns>float値</returns>
        protected virtual float ArrayValueToFloat(object value)
        {
            return ((float)Convert.ChangeType(value, typeof(float)));
        }

        /// <summary>
        /// クラス番号のセットを取得する
        /// </summary>
        /// <param name="featureVectors"></param>
        /// <returns></returns>
        private HashSet<int> GetClassNumberSet(List<Tuple<int, float[]>> featureVectors)
        {
            HashSet<int> set = new HashSet<int>();
            // Duplicate labels collapse, so each class appears only once.
            foreach (Tuple<int, float[]> tup in featureVectors)
            {
                set.Add(tup.Item1);
            }
            return set;
        }
    }
}
