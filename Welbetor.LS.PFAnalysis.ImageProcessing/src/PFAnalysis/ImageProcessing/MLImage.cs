/*
 * Extends the SVM classifier to work from images. Train stores an MLImageParam, which carries the
 * area-finder settings plus the training vectors and gamma, configures the morphology and
 * intensity feature actions, and trains the engine. Classify builds the feature arrays itself: it
 * runs the feature image actions on each image, samples the resulting float planes at the given
 * centroids, and passes the arrays to the inherited classification. These samples are boxed
 * floats, which the overridden SetSamples unboxes directly.
 */
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// Adds no members to AreaFinderParam; MLImage.Train casts its argument to this type.
    /// </summary>
    public class MLImageParam : AreaFinderParam
    {
    }

    public class MLImage : MLFeature
    {
        protected MLImageParam mlImageParam;

        /// <summary>
        /// コンストラクタ
        /// SVMトレーニングを行う
        /// </summary>
        /// <param name="param"></param>
        public MLImage(MLImageParam param)
        {
            // The action map is built before Train, which configures the actions through
            // SetActionParam.
            mlEngine = new OcvSVM();
            feaImgActionMap = CreateFeaImgActionMap();
            Train(param);
        }

        /// <summary>
        /// コンストラクタ
        /// インスタンスのみ生成
        /// </summary>
        protected MLImage()
        {
        }
        /// <summary>
        /// 教師データ
        /// </summary>
        /// <remarks></remarks>
        /// <value></value>
        /// <returns></returns>
        public MLImageParam MLImageParam
        {
            get
            {
                return mlImageParam;
            }
        }

        /// <summary>
        /// SVMトレーニング
        /// </summary>
        /// <param name="param">トレーニングパラメータ</param>
        public override void Train(object param)
        {
            // Runs on every Train call, before the new parameters replace the old ones.
            ReleaseMask();

            mlImageParam = (MLImageParam)param;
            // The same object is stored both as mlImageParam and as the base areaFinderParam.
            // mlFeatureParam is not set here, so the inherited MLFeatureParam property stays null
            // for this class.
            areaFinderParam = (AreaFinderParam)param;
            SetActionParam(mlImageParam.isMorophology, mlImageParam.isIntensity, mlImageParam.morophologyArea, mlImageParam.intensityArea);
            Train(mlImageParam.featureVectors, mlImageParam.gamma);
        }

        /// <summary>
        ///  クラス分類
        /// </summary>
        /// <param name="src">画像データ、フレーム番号、クラス番号、特徴量</param>
        /// <param name="dst">クラス分類インデックス</param>
        /// <param name="numThread">並列処理</param>
        public override void Classify(object src, object dst, int numThread = -1, Func<bool> isStopping = null)
        {
            // src must be a tuple of frame numbers, lookup numbers, image data and centroid
            // offsets; other types throw InvalidCastException.
            Classify((Tuple<long[], long[], List<IImageData>, Tuple<double[], double[], double[]>>)src, (Dictionary<int, long[]>)dst, numThread, isStopping);
        }

        /// <summary>
        ///  クラス分類用の特徴ベクトル生成
        /// </summary>
        /// <param name="feature">生成元特徴ベクトルリスト</param>
        /// <returns>特徴ベクトル(実数型1列配列)</returns>
        protected override unsafe CvMat SetSamples(List<Array> feature, int[] index, int start, int end)
        {
            int len = feature.Count;
            CvMat samples = new CvMat(end - start, len, MatrixType.F32C1);
            byte* ptr1 = (byte*)samples.Data;
            int step = samples.Step;
            for (int i = start; i < end; i++)
            {
                float* ptr = (float*)(ptr1);
                for (int j = 0; j < len; j++)
                {
                    // Elements must be boxed floats, because the direct unbox throws
                    // InvalidCastException for any other type. The arrays from
                    // GenerateFeatureValueList are float[].
                    object value = feature[j].GetValue(index[i]);
                    *ptr = (float)value;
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
        protected override float ArrayValueToFloat(object value)
        {
            return ((float)value);
        }

        /// <summary>
        ///  クラス分類
        /// </summary>
        /// <param name="src">画像データ、フレーム番号、クラス番号、特徴量</param>
        /// <param name="dst">クラス分類インデックス</param>
        /// <param name="numThread">並列処理</param>
        private void Classify(Tuple<long[], long[], List<IImageData>, Tuple<double[], double[], double[]>> src, Dictionary<int, long[]> dst, int numThread, Func<bool> isStopping)
        {
            long[] frameNumbers = src.Item1;
            long[] classNumbers = src.Item2;
            List<IImageData> imgData = src.Item3;
            Tuple<double[], double[], double[]> centroidOffset = src.Item4;
            // Features are computed on every call and then classified through the base overload,
            // which calls this class's SetSamples.
            List<Array> feature = GenerateFeatureValueList(imgData, centroidOffset, numThread, isStopping);
            Classify(new Tuple<long[], long[], List<Array>>(frameNumbers, classNumbers, feature), dst, numThread, isStopping);
        }


        /// <summary>
        /// 特徴量リストを確保する
        /// </summary>
        /// <param name="imageData">画像データ</param>
        /// <returns>特徴量配列リスト(列が特徴量ベクトル)</returns>
        private unsafe List<Array> GenerateFeatureValueList(List<IImageData> imageData, Tuple<double[], double[], double[]> centroidOffset, int numThread, Func<bool> isStopping)
        {
            int lenImage = imageData.Count;
            // lenVector is the number of feature planes per image: training vectors of length 12
            // with 3 images give 4. Integer division drops any remainder, so the output matches
            // the training length only when it is a multiple of the image count.
            int lenFeature = mlImageParam.featureVectors.First().Item2.Length;
            int lenVector = lenFeature / lenImage;
            List<Array> feature = new List<Array>(lenFeature);
            int w = imageData.First().Width;
            int h = imageData.First().Height;
            int imageAction = imageData.First().NumImages;
            IplImage[][] processImage = new IplImage[imageAction][];
            IplImage[][][] morophologyProcessImage = new IplImage[imageAction][][];
            IplImage[][][] intensityProcessImage = new IplImage[imageAction][][];
            for (int i = 0; i < imageAction; i++)
            {
                processImage[i] = new IplImage[lenVector];
                for (int j = 0; j < lenVector; j++)
                {
                    processImage[i][j] = Cv.CreateImage(new CvSize(w, h), BitDepth.F32, 1);
                }
                morophologyProcessImage[i] = moroInitImgAction();
                intensityProcessImage[i] = inteInitImgAction();
            }
            // The row step in bytes is taken from the first plane and used for every plane, since
            // all planes share w, h and the F32 type.
            int wStep8byte = processImage.First().First().WidthStep;
            int num = centroidOffset.Item1.Length;
            int[] x = new int[num];
            int[] y = new int[num];
            int[] cordInx = new int[num];
            for (int i = 0; i < num; i++)
            {
                // Centroids are rounded by adding 0.5 and truncating, then turned into byte
                // offsets: x times 4 bytes per float and y times the row step. Item3 selects which
                // sub-image's planes to sample. Example: x = 3.6 becomes pixel 4, a byte offset of
                // 16.
                x[i] = ((int)(centroidOffset.Item1[i] + 0.5)) * 4;
                y[i] = ((int)(centroidOffset.Item2[i] + 0.5)) * wStep8byte;
                cordInx[i] = (int)(centroidOffset.Item3[i] + 0.5);
            }

            for (int i = 0; i < lenImage; i++)
            {
                // Each item must be an OcvImageData, and its OImage list must hold at least as
                // many sub-images as the first item.
                List<IplImage> srcImgs = ((OcvImageData)imageData[i]).OImage;
                for (int j = 0; j < imageAction; j++)
                {
                    // Both calls run for every sub-image of the current item before the sampling
                    // loop below reads processImage.
                    SetFeatureImagePointer(processImage[j], morophologyProcessImage[j], intensityProcessImage[j]);
                    featureImageAction(srcImgs[j], morophologyProcessImage[j], intensityProcessImage[j]);
                }
                for (int j = 0; j < lenVector; j++)
                {
                    // 特徴ベクトル算出
                    float[] feaArray = new float[num];
                    // Value k is feature j of centroid k, read from sub-image cordInx[k] at its
                    // rounded position. Centroid k therefore lines up with position k of
                    // src.Item2, which the base Classify indexes.
                    for (int k = 0; k < num; k++)
                    {
                        feaArray[k] = *(float*)(processImage[cordInx[k]][j].ImageDataPtr + y[k] + x[k]);
                    }
                    // Arrays are appended image by image and plane by plane, so feature index
                    // i·lenVector + j is plane j of image i, giving lenImage·lenVector arrays in
                    // all.
                    feature.Add(feaArray);
                }
            }

            for (int i = 0; i < imageAction; i++)
            {
                for (int j = 0; j < lenVector; j++)
                {
                    Cv.ReleaseImage(processImage[i][j]);
                }
            }

            return feature;
        }
    }
}
