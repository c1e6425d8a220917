using System;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    /// <summary>
    /// Classifies every pixel of an image with an SVM trained on the vectors that
    /// AreaFinderProtocolBuilder makes. Each pixel's vector is laid out as the builder lays out a
    /// sample's: the Gabor texture values of each morphology area, then the mean and spread of each
    /// intensity area, taken here as whole feature images instead of at the patch centre.
    /// </summary>
    public class AreaFinder : IMachineLearningClassifier
    {
        protected AreaFinderParam areaFinderParam;
        protected IMachineLearningEngine mlEngine;
        protected Dictionary<Tuple<RecognitionArea, RecognitionArea>, Action> feaImgActionMap;

        /// <summary>Arrays (one per morphology area, one slot per Gabor mask) to be bound by SetFeatureImagePointer.</summary>
        protected Func<IplImage[][]> moroInitImgAction;
        /// <summary>Arrays (one per intensity area, slots for mean and spread) to be bound by SetFeatureImagePointer.</summary>
        protected Func<IplImage[][]> inteInitImgAction;
        /// <summary>Fills the bound morphology and intensity images from one source image.</summary>
        protected Action<IplImage, IplImage[][], IplImage[][]> featureImageAction;

        private CvMat[][] gaborMask;
        private Tuple<CvMat, int> globalMask;
        private Tuple<CvMat, int> localMask;
        private Tuple<CvMat, int> holeMask;
        private Tuple<CvMat, int>[] morophologyMasks;
        private Tuple<CvMat, int>[] intensityMasks;

        public AreaFinder(AreaFinderParam param)
        {
            mlEngine = new OcvSVM();
            feaImgActionMap = CreateFeaImgActionMap();
            Train(param);
        }

        protected AreaFinder()
        {
        }

        public IMachineLearningEngine MLEngine
        {
            get { return mlEngine; }
        }

        public virtual void Train(object param)
        {
            ReleaseMask();
            areaFinderParam = (AreaFinderParam)param;
            SetActionParam(areaFinderParam.isMorophology, areaFinderParam.isIntensity, areaFinderParam.morophologyArea, areaFinderParam.intensityArea);
            mlEngine.Train(new Tuple<List<Tuple<int, float[]>>, double>(areaFinderParam.featureVectors, areaFinderParam.gamma));
        }

        /// <summary>
        /// src and dst are lists of one-channel float images of one size; each dst pixel gets the
        /// class predicted for the same src pixel. The images are taken one after another (the
        /// filters run in parallel themselves), and isStopping is asked before each.
        /// </summary>
        public virtual void Classify(object src, object dst, int numThread = -1, Func<bool> isStopping = null)
        {
            var srcImgs = (List<IplImage>)src;
            var dstImgs = (List<IplImage>)dst;
            int lenVector = moroInitImgAction().Sum(a => a.Length) + inteInitImgAction().Sum(a => a.Length);
            for (int i = 0; i < srcImgs.Count; i++)
            {
                if (isStopping != null && isStopping())
                {
                    throw new AbortedException();
                }
                ClassifyImage(srcImgs[i], dstImgs[i], lenVector);
            }
        }

        private unsafe void ClassifyImage(IplImage src, IplImage dst, int lenVector)
        {
            int w = src.Width;
            int h = src.Height;
            IplImage[] processImage = new IplImage[lenVector];
            for (int j = 0; j < lenVector; j++)
            {
                processImage[j] = Cv.CreateImage(new CvSize(w, h), BitDepth.F32, 1);
            }
            IplImage[][] moro = moroInitImgAction();
            IplImage[][] inte = inteInitImgAction();
            SetFeatureImagePointer(processImage, moro, inte);
            featureImageAction(src, moro, inte);

            // One sample row per pixel, one column per feature image.
            CvMat samples = new CvMat(w * h, lenVector, MatrixType.F32C1);
            CvMat results = new CvMat(w * h, 1, MatrixType.F32C1);
            for (int j = 0; j < lenVector; j++)
            {
                int step = processImage[j].WidthStep;
                for (int y = 0; y < h; y++)
                {
                    float* row = (float*)(processImage[j].ImageDataPtr + y * step);
                    for (int x = 0; x < w; x++)
                    {
                        samples.DataSingle[(y * w + x) * lenVector + j] = row[x];
                    }
                }
                Cv.ReleaseImage(processImage[j]);
            }
            mlEngine.Predict(samples, results);
            int dstStep = dst.WidthStep;
            for (int y = 0; y < h; y++)
            {
                float* row = (float*)(dst.ImageDataPtr + y * dstStep);
                for (int x = 0; x < w; x++)
                {
                    row[x] = results.DataSingle[y * w + x];
                }
            }
            Cv.ReleaseMat(samples);
            Cv.ReleaseMat(results);
        }

        /// <summary>
        /// Points the morphology slots and then the intensity slots, area by area, at the flat list
        /// of feature images, in the order of the trained vectors.
        /// </summary>
        protected void SetFeatureImagePointer(IplImage[] processImage, IplImage[][] moro, IplImage[][] inte)
        {
            int k = 0;
            foreach (IplImage[] area in moro.Concat(inte))
            {
                for (int i = 0; i < area.Length; i++)
                {
                    area[i] = processImage[k++];
                }
            }
        }

        /// <summary>
        /// One entry per (morphology area, intensity area) pair. Each builds the masks its areas use,
        /// as AreaFinderProtocolBuilder does: OneArea the global mask, TwoAreas global then local,
        /// OneAreaWithHole the hole mask, TwoAreasWithHole hole then local; morphology also the Gabor
        /// masks.
        /// </summary>
        protected Dictionary<Tuple<RecognitionArea, RecognitionArea>, Action> CreateFeaImgActionMap()
        {
            var map = new Dictionary<Tuple<RecognitionArea, RecognitionArea>, Action>();
            foreach (RecognitionArea m in Enum.GetValues(typeof(RecognitionArea)))
            {
                foreach (RecognitionArea i in Enum.GetValues(typeof(RecognitionArea)))
                {
                    RecognitionArea moroArea = m;
                    RecognitionArea inteArea = i;
                    map.Add(new Tuple<RecognitionArea, RecognitionArea>(m, i), () =>
                    {
                        gaborMask = moroArea == RecognitionArea.None ? null : ConvolutionProcessor.CreateGaborMask(AreaFinderParam.Scale, AreaFinderParam.Rotation, AreaFinderParam.Ul, areaFinderParam.Uh, areaFinderParam.calculateSize);
                        bool useGlobal = moroArea == RecognitionArea.OneArea || moroArea == RecognitionArea.TwoAreas || inteArea == RecognitionArea.OneArea || inteArea == RecognitionArea.TwoAreas;
                        bool useLocal = moroArea == RecognitionArea.TwoAreas || moroArea == RecognitionArea.TwoAreasWithHole || inteArea == RecognitionArea.TwoAreas || inteArea == RecognitionArea.TwoAreasWithHole;
                        bool useHole = moroArea == RecognitionArea.OneAreaWithHole || moroArea == RecognitionArea.TwoAreasWithHole || inteArea == RecognitionArea.OneAreaWithHole || inteArea == RecognitionArea.TwoAreasWithHole;
                        globalMask = useGlobal ? ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeOut) : null;
                        localMask = useLocal ? ConvolutionProcessor.CreateAvgCircleMask(areaFinderParam.averageSizeIn) : null;
                        holeMask = useHole ? ConvolutionProcessor.CreateAvgCircleMaskWithHole(areaFinderParam.averageSizeOut, areaFinderParam.averageSizeIn) : null;
                        morophologyMasks = AreaMasks(moroArea);
                        intensityMasks = AreaMasks(inteArea);
                        int gaborCount = gaborMask == null ? 0 : gaborMask.Length;
                        moroInitImgAction = () => morophologyMasks.Select(a => new IplImage[gaborCount]).ToArray();
                        inteInitImgAction = () => intensityMasks.Select(a => new IplImage[2]).ToArray();
                        featureImageAction = GenerateFeatureImage;
                    });
                }
            }
            return map;
        }

        private Tuple<CvMat, int>[] AreaMasks(RecognitionArea area)
        {
            switch (area)
            {
                case RecognitionArea.None:
                    return new Tuple<CvMat, int>[0];
                case RecognitionArea.OneArea:
                    return new[] { globalMask };
                case RecognitionArea.TwoAreas:
                    return new[] { globalMask, localMask };
                case RecognitionArea.OneAreaWithHole:
                    return new[] { holeMask };
                case RecognitionArea.TwoAreasWithHole:
                    return new[] { holeMask, localMask };
                default:
                    throw new ArgumentException("Invalid Parameter", nameof(area));
            }
        }

        /// <summary>A disabled kind is set to None, as in AreaFinderProtocolBuilder.</summary>
        protected void SetActionParam(bool isMoro, bool isInte, RecognitionArea moroArea, RecognitionArea inteArea)
        {
            RecognitionArea m = isMoro ? moroArea : RecognitionArea.None;
            RecognitionArea i = isInte ? inteArea : RecognitionArea.None;
            feaImgActionMap[new Tuple<RecognitionArea, RecognitionArea>(m, i)]();
        }

        private void GenerateFeatureImage(IplImage src, IplImage[][] moro, IplImage[][] inte)
        {
            for (int a = 0; a < moro.Length; a++)
            {
                ConvolutionProcessor.AvgGaborImage(src, moro[a], gaborMask, morophologyMasks[a].Item1);
            }
            for (int a = 0; a < inte.Length; a++)
            {
                ConvolutionProcessor.AvgSdvImage(src, inte[a][0], inte[a][1], intensityMasks[a].Item1, intensityMasks[a].Item2, areaFinderParam.binning);
            }
        }

        /// <summary>Releases the masks of the last SetActionParam.</summary>
        protected void ReleaseMask()
        {
            if (gaborMask != null)
            {
                foreach (CvMat[] pair in gaborMask)
                {
                    foreach (CvMat mat in pair)
                    {
                        Cv.ReleaseMat(mat);
                    }
                }
            }
            foreach (Tuple<CvMat, int> mask in new[] { globalMask, localMask, holeMask })
            {
                if (mask != null)
                {
                    Cv.ReleaseMat(mask.Item1);
                }
            }
            gaborMask = null;
            globalMask = null;
            localMask = null;
            holeMask = null;
        }

        public void Dispose()
        {
            ReleaseMask();
            if (mlEngine != null)
            {
                mlEngine.Dispose();
                mlEngine = null;
            }
        }
    }
}
