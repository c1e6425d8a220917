/*
 * Computes previews of gate results by turning each gate parameter into a call on a
 * GateProcessorPreview, a feature classifier or a deep learning engine. Chart gates are dispatched
 * through a dictionary keyed by the parameter's runtime type. Logic gates combine two id arrays.
 * ML feature gates build a classifier per call. The deep image gate is a two-step protocol:
 * InitializeDeepImageEngine builds the engine and returns a key, and ExecDeepImageGate must then
 * be called with that key. DisposeDeepImageEngine releases the engine, which stays alive between
 * those calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Welbetor.LS.PFAnalysis.GateProcessor;
using Welbetor.LS.PFAnalysis.Image;
using Welbetor.LS.PFAnalysis.ImageProcessing;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.Controller
{
    public class GatePreviewManager
    {

        /// <summary>
        /// Static, so every GatePreviewManager instance shares this one preview processor.
        /// </summary>
        private static GateProcessorPreview gateProPreview = new GateProcessorPreview();
        /// <summary>
        /// Maps an exact parameter type to its handler; each handler casts the parameter back to
        /// that type.
        /// </summary>
        private Dictionary<Type, Func<long[], double[], double[], IGateParameter, long[]>> funcDic;
        /// <summary>
        /// Set by InitializeDeepImageEngine and reset to null by DisposeDeepImageEngine;
        /// ExecDeepImageGate uses whatever engine is current.
        /// </summary>
        private DeepLearningEngine deepLearningEngine;
        /// <summary>
        /// Created lazily on the first engine initialisation and reused afterwards; disposing the
        /// engine does not clear it.
        /// </summary>
        private ImageProcessor imageProcessor;

        public GatePreviewManager()
        {
            // Only the four two-axis gate types are registered; the linear gate takes only x data
            // and is called through Exec_Linear instead.
            funcDic = new Dictionary<Type, Func<long[], double[], double[], IGateParameter, long[]>>()
            {
                { typeof(QuadtreeParameter), Exec_Quad },
                { typeof(QuadtreeWithHingeParameter), Exec_QuadWithHinge },
                { typeof(RectangleParameter), Exec_Rectangle },
                { typeof(PolygonParameter), Exec_Polygon }
            };
        }

        public long[] ExecChartGate(long[] ids, double[] xDatas, double[] yDatas, IGateParameter gateParameter)
        {
            var type = gateParameter.GetType();
            // The lookup uses the exact runtime type, so a derived or unregistered parameter type
            // raises KeyNotFoundException rather than matching a base entry.
            return funcDic[type](ids, xDatas, yDatas, gateParameter);
        }

        public long[] ExecLogicGate(long[] ids1, long[] ids2, IGateParameter gateParameter)
        {
            // The cast throws InvalidCastException for any parameter that is not a
            // LogicGateParameter.
            var lp = (LogicGateParameter)gateParameter;
            // Converts between the two enum types by member name, so both enums must keep the same
            // names; Enum.Parse throws ArgumentException for a name missing from
            // logicalFormulaEnum.
            GateProcessor.logicalFormulaEnum formula = (GateProcessor.logicalFormulaEnum)Enum.Parse(typeof(GateProcessor.logicalFormulaEnum), lp.LogicalFormula.ToString());
            return gateProPreview.LogicGate(formula, ids1, ids2);
        }

        public List<int> ExecMLFeatureGate(float[] vectors, int featureCount, int sampleCount, IGateParameter gateParameter)
        {
            var previewer = new MLFeaturePreview();
            // The as cast yields null for any other parameter type, and the Gamma read below then
            // throws.
            var mlFeature = gateParameter as MLFeatureParameter;

            MLFeatureParam mfp = new MLFeatureParam()
            {
                gamma = mlFeature.Gamma
            };

            // Generate feature vector list dic.
            mfp.featureVectors = new List<Tuple<int, float[]>>();
            // Each bound item becomes a label and data tuple, kept in list order, as the training
            // set for the classifier.
            foreach (var bindData in mlFeature.FeatureVectorList)
            {
                int trainingDataLabel = bindData.Label;
                float[] trainingData = bindData.DataList.ToArray();
                mfp.featureVectors.Add(new Tuple<int, float[]>(trainingDataLabel, trainingData));
            }
            // Initialize must run before Classify, because it hands the classifier its gamma and
            // training vectors.
            previewer.Initialize(mfp);

            var ids = previewer.Classify(vectors, featureCount, sampleCount);

            // Each call builds and disposes its own previewer, so no classifier state carries over
            // between calls.
            previewer.Dispose();

            return ids;
        }


        public string InitializeDeepImageEngine(PythonSetting pythonSetting, DeepLearningEngineSetting setting, DeepImageParameter parameter)
        {
            // Any earlier engine is disposed first, so a manager never holds more than one engine
            // at a time.
            DisposeDeepImageEngine();

            if (this.imageProcessor == null)
            {
                this.imageProcessor = new ImageProcessor();
            }

            string pythonExe = pythonSetting.PythonExe;
            string pythonFile = setting.PredictPythonFile.Value;
            Dictionary<int, int> targetGPUDic = setting.GetTargetGPUListToDic();
            List<Tuple<int, int>> portList = setting.GetPortListToTupleList();


            // Every process the engine hands to this callback is passed to ExeManager.Append.
            Action<Process> addProcess = (p) => ExeManager.Append(p);

            this.deepLearningEngine = new DeepLearningEngine(pythonExe, pythonFile,
                targetGPUDic, portList, setting.ThreadMemorySize, setting.LogFolder.Value, addProcess);

            // A new GUID is generated on each initialisation, so repeated initialisations register
            // distinct parameter keys.
            var paramKey = Guid.NewGuid().ToString();
            // The model's base64 string field is passed by reference under the fixed name
            // "PreviewGate".
            this.deepLearningEngine.AddParameter(paramKey, "PreviewGate", ref parameter.DeepImageParameterBinary.base64Str);
            // The combined key is returned, and callers must pass it as paramKey to
            // ExecDeepImageGate.
            var uniqKey = DeepLearningEngine.GetKey(paramKey, "PreviewGate");

            List<Exception> errors;
            // The engine processes are started here, after the parameter is added.
            this.deepLearningEngine.RunProcess(out errors);

            return uniqKey;
        }

        public void DisposeDeepImageEngine()
        {
            if (this.deepLearningEngine != null)
            {
                this.deepLearningEngine.Dispose();
                this.deepLearningEngine = null;
            }
        }

        /// <summary>
        /// Requires a prior InitializeDeepImageEngine, because it uses both imageProcessor and
        /// deepLearningEngine. It returns the two dictionaries filled by
        /// DeepLearningMethod.DeepImageGate: id arrays first, scores second.
        /// </summary>
        public Tuple<Dictionary<int, long[]>, Dictionary<int, float[]>> ExecDeepImageGate(List<ImageStack> imageList,
            long[] parentGateArray, Dictionary<string, YRegions> regions, LinkTrees linkTrees, string paramKey, int outputLabelCount)
        {
            List<IImageData> iImageDataList = new List<IImageData>();
            foreach (var imageStack in imageList)
            {
                // Each converted image is released after gating, so conversion and release must
                // stay paired.
                iImageDataList.Add(imageProcessor.ConvertImageStackToIImageData(imageStack));
            }

            Dictionary<int, long> dictNetIdToInstID;
            // Builds a label image and minimal rectangles for the objects in parentGateArray, plus
            // a map from net ids to instance ids that the gate call uses to report results.
            var labeLimgAndRect = DeepLearningMethod.CreateGateLabelImageAndMinRect(this.imageProcessor,
                    regions, linkTrees, parentGateArray, out dictNetIdToInstID);

            Dictionary<int, long[]> resultDic = new Dictionary<int, long[]>();
            Dictionary<int, float[]> scoreDic = new Dictionary<int, float[]>();

            DeepLearningMethod.DeepImageGate(iImageDataList, labeLimgAndRect.Item1, labeLimgAndRect.Item2,
                resultDic, scoreDic, this.deepLearningEngine, paramKey, 0, outputLabelCount, dictNetIdToInstID);

            // Native image data and the label image are released only after DeepImageGate has
            // finished with them.
            foreach (var iImageData in iImageDataList)
            {
                this.imageProcessor.ReleaseIImageData(iImageData);
            }
            labeLimgAndRect.Item1.Dispose();

            return new Tuple<Dictionary<int, long[]>, Dictionary<int, float[]>>(resultDic, scoreDic);
        }

        /// <summary>
        /// A one-dimensional gate: ids whose x value falls within XRange are kept, with the log
        /// flag taken from the graph's X scale.
        /// </summary>
        public long[] Exec_Linear(long[] ids, double[] xDatas, IGateParameter gateParameter)
        {
            var lp = (LinearParameter)gateParameter;
            return gateProPreview.GateLinear(ids, xDatas, lp.XRange.Min, lp.XRange.Max, gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic);
        }

        /// <summary>
        /// S1 to S3 are tested explicitly, and any other Section value falls through to the
        /// bottom-right S4 gate.
        /// </summary>
        private long[] Exec_Quad(long[] ids, double[] xDatas, double[] yDatas, IGateParameter gateParameter)
        {
            var qp = (QuadtreeParameter)gateParameter;

            if (qp.Section == SectionType.S1)
            {
                return gateProPreview.GateQuadtreeS1TopRight(ids, xDatas, yDatas, qp.Center.X, qp.Center.Y,
                    gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                    gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
            }
            else if (qp.Section == SectionType.S2)
            {
                return gateProPreview.GateQuadtreeS2TopLeft(ids, xDatas, yDatas, qp.Center.X, qp.Center.Y,
                  gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                  gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
            }
            else if (qp.Section == SectionType.S3)
            {
                return gateProPreview.GateQuadtreeS3BottomLeft(ids, xDatas, yDatas, qp.Center.X, qp.Center.Y,
                  gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                  gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
            }

            return gateProPreview.GateQuadtreeS4BottomRight(ids, xDatas, yDatas, qp.Center.X, qp.Center.Y,
                gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
        }

        /// <summary>
        /// Each hinge section passes its two crossing values and the axis limits of its outer
        /// corner: S1 uses XMax and YMax, S2 uses XMin and YMax, S3 uses XMin and YMin, and S4,
        /// also the fallback for other values, uses XMax and YMin.
        /// </summary>
        private long[] Exec_QuadWithHinge(long[] ids, double[] xDatas, double[] yDatas, IGateParameter gateParameter)
        {
            var qp = (QuadtreeWithHingeParameter)gateParameter;

            if (qp.Section == SectionType.S1)
            {
                return gateProPreview.GateQuadtreeWithHingeS1TopRight(ids, xDatas, yDatas, qp.Center.X, qp.Center.Y,
                                                                       qp.CrossYAxisRight, qp.CrossXAxisTop,
                                                                       qp.GraphParameter.XAxis.Max, qp.GraphParameter.YAxis.Max,
                                                                       gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                                                                       gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
            }
            else if (qp.Section == SectionType.S2)
            {
                return gateProPreview.GateQuadtreeWithHingeS2TopLeft(ids, xDatas, yDatas, qp.Center.X, qp.Center.Y,

                   qp.CrossYAxisLeft, qp.CrossXAxisTop,
                 qp.GraphParameter.XAxis.Min, qp.GraphParameter.YAxis.Max,
                 gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                    gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
            }
            else if (qp.Section == SectionType.S3)
            {
                return gateProPreview.GateQuadtreeWithHingeS3BottomLeft(ids, xDatas, yDatas, qp.Center.X, qp.Center.Y,
                    qp.CrossYAxisLeft, qp.CrossXAxisBottom,
                    qp.GraphParameter.XAxis.Min, qp.GraphParameter.YAxis.Min,
                   gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                   gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
            }

            return gateProPreview.GateQuadtreeWithHingeS4BottomRight(ids, xDatas, yDatas, qp.Center.X, qp.Center.Y,
                qp.CrossYAxisRight, qp.CrossXAxisBottom,
                qp.GraphParameter.XAxis.Max, qp.GraphParameter.YAxis.Min,
                gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
        }

        private long[] Exec_Rectangle(long[] ids, double[] xDatas, double[] yDatas, IGateParameter gateParameter)
        {
            var rectP = (RectangleParameter)gateParameter;
            // The bounds are passed in the order minX, minY, maxX, maxY, not grouped by axis.
            return gateProPreview.GateRectangle(ids, xDatas, yDatas, rectP.XRange.Min, rectP.YRange.Min, rectP.XRange.Max, rectP.YRange.Max,
                gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
        }

        private long[] Exec_Polygon(long[] ids, double[] xDatas, double[] yDatas, IGateParameter gateParameter)
        {
            var pp = (PolygonParameter)gateParameter;

            // The vertices are split into parallel X and Y lists, where the same index in both
            // lists gives the same vertex in PointList order.
            var plX = pp.PointList.Select(item => item.X).ToList();
            var plY = pp.PointList.Select(item => item.Y).ToList();

            return gateProPreview.GatePolygon(ids, xDatas, yDatas, plX, plY,
                gateParameter.GraphParameter.GraphScaleX == GraphScaleType.Logarithmic,
                gateParameter.GraphParameter.GraphScaleY == GraphScaleType.Logarithmic);
        }
    }
}
