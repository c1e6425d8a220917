using System;
using System.Collections.Generic;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Classifier description for detection by pixel value, the classifier of a new protocol's
    /// default detection. It turns a one-step basic setting into a fixed-value threshold step
    /// followed by labelling.
    /// </summary>
    public class ValueClassifierInformation : ClassifierInformation
    {
        private AnalysisMethodName methodName = AnalysisMethodName.Threshold;

        public override AnalysisMethodName MethodName
        {
            get
            {
                return this.methodName;
            }
        }

        /// <summary>
        /// The value classifier needs no reference regions, so zero is returned.
        /// </summary>
        public override int MinimumReferenceCount
        {
            get
            {
                return 0;
            }
        }

        #region Default Algorithm
        /// <summary>
        /// Builds a single threshold step that reads the previous output (the object's reference
        /// channel, as in the other classifiers), with the threshold's own default. The z target and
        /// reference region arguments are not used here.
        /// </summary>
        public override ImagingAlgorithm GetDefaultBasicAlgorithm(string objName, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            var result = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Basic,
                ClassifierName = ClassifierType.Value
            };

            result.Add(
                new ImagingMethod
                {
                    MethodName = this.MethodName,
                    MethodType = AnalysisMethodType.Classifier,
                    OutputObjectName = string.Concat(objName, "[1]", this.MethodName.ToString()),
                    ParameterList = new List<IValueData>
                    {
                        new ValueData<string>()
                        {
                            Name = "src",
                            Value = ImageAnalyzingInformation.PREVIOUSOUTPUT
                        },
                        new ValueData<double>()
                        {
                            Name = "threshold",
                            Value = DefaultThreshold()
                        }
                    }
                });

            return result;
        }

        /// <summary>
        /// Expands the default basic algorithm against channel ch. No rename map is passed, so
        /// output names are not tracked.
        /// </summary>
        public override ImagingAlgorithm GetDefaultAdvanceAlgorithm(string objName, int ch, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            return this.ConvertAdvanceAlgorithm(objName, ch, this.GetDefaultBasicAlgorithm(objName, zTarget, referenceRegion1, referenceRegion2), null);
        }

        /// <summary>
        /// Expands every value step of the basic algorithm; renamed outputs are recorded in
        /// convertDic so that later references can be rewritten.
        /// </summary>
        public override ImagingAlgorithm ConvertAdvanceAlgorithm(string objName, int ch, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
        {
            var result = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName
            };

            var srcCHName = GetSRCCHName(ch);
            foreach (var method in basicAlgorithm)
            {
                result.AddRange(this.ConvertAdvanceMethod(objName, method, result.Count + 1, convertDic, srcCHName));
                srcCHName = result[result.Count - 1].OutputObjectName;
            }

            return result;
        }

        /// <summary>
        /// Replaces the algorithm of the setting at index in place, then rewrites references across
        /// the whole list. A null list yields an empty map and changes nothing.
        /// </summary>
        public override void ConvertAdvanceAlgorithm(string objName, ObjectDetectSettingList listObjectDetectSetting, out Dictionary<string, string> convertDic, int index)
        {
            convertDic = new Dictionary<string, string>();
            if (listObjectDetectSetting == null)
            {
                return;
            }

            var objDetectSetting = listObjectDetectSetting[index];
            listObjectDetectSetting[index].ImagingAlgorithm = this.ConvertAdvanceAlgorithm(objName, objDetectSetting.ReferenceChannel, objDetectSetting.ImagingAlgorithm, convertDic);
            ClassifierInformation.ConvertOutputObjectName(listObjectDetectSetting, convertDic);
        }
        #endregion

        #region Private Met
        /// <summary>
        /// A value step becomes two steps, Threshold and then Labeling; other methods pass through.
        /// Threshold also names the plain threshold steps of advanced algorithms, which are not
        /// classifier steps and so are kept as they are.
        /// </summary>
        private List<ImagingMethod> ConvertAdvanceMethod(string objName, ImagingMethod method, int number, Dictionary<string, string> convertDic, string previousOutputName)
        {
            if (method.MethodName != this.MethodName || method.MethodType != AnalysisMethodType.Classifier)
            {
                return this.ReturnOriginalMethod(objName, method, number, convertDic);
            }

            var src = previousOutputName;
            var threshold = DefaultThreshold();
            foreach (var param in method.ParameterList)
            {
                switch (param.Name)
                {
                    case "src":
                        src = (string)param.ValueObj;
                        break;
                    case "threshold":
                        threshold = (double)param.ValueObj;
                        break;
                    default:
                        throw new NotImplementedException("Unsupported method are included.");
                }
            }

            var result = new List<ImagingMethod>
            {
                GetThresholdInfo(threshold, objName, src, number, 0),
                GetLabelingInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, 1)
            };

            var lastMethodName = result[result.Count - 1].OutputObjectName;
            if (method.OutputObjectName != lastMethodName && convertDic != null)
            {
                convertDic.Add(method.OutputObjectName, lastMethodName);
            }

            return result;
        }

        private static double DefaultThreshold()
        {
            return (double)((NumericValueInfo)ImageProcessorValueInfo.ValueInfo[AnalysisMethodName.Threshold.ToString()]["threshold"]).Default;
        }
        #endregion
    }
}
