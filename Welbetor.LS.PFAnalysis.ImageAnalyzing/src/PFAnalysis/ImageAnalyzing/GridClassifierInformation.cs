/*
 * Builds and converts the imaging algorithms for grid classification. GetDefaultBasicAlgorithm
 * makes a one-step basic algorithm. The advance methods walk a basic algorithm step by step, and
 * ConvertAdvanceMethod expands each Grid step into a Threshold detection step followed by an
 * abstraction step chosen by the method key G1 or G2. Step numbers run on across the whole result,
 * and when a step's final output name differs from its old one, the old-to-new pair is stored in a
 * rename map; the index-based overload then passes that map to
 * ClassifierInformation.ConvertOutputObjectName.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class GridClassifierInformation : ClassifierInformation
    {
        private AnalysisMethodName methodName = AnalysisMethodName.Grid;

        public override AnalysisMethodName MethodName
        {
            get
            {
                return this.methodName;
            }
        }

        public override int MinimumReferenceCount
        {
            get
            {
                return 0;
            }
        }

        #region Default Algorithm
        /// <summary>
        /// Builds one Grid classifier step that reads channel 1, with method key G1 and an empty
        /// method parameter list. For objName "Obj" the output name is "Obj[1]Grid".
        /// </summary>
        public override ImagingAlgorithm GetDefaultBasicAlgorithm(string objName, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            var result = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Basic,
                ClassifierName = ClassifierType.Grid
            };

            result.Add(
                new ImagingMethod
                {
                    MethodName = AnalysisMethodName.Grid,
                    MethodType = AnalysisMethodType.Classifier,
                    OutputObjectName = string.Concat(objName, "[1]", AnalysisMethodName.Grid.ToString()),
                    ParameterList = new List<IValueData>
                    {
                        new ValueData<string>()
                        {
                            Name = "src",
                            Value = GetSRCCHName(1)
                        },
                        new ValueData<KeyDataList>()
                        {
                            Name = "method",
                            Value = new KeyDataList()
                            {
                                KeyName = "G1",
                                Param = new List<IValueData>()
                            }
                        }
                    }
                });

            return result;
        }

        /// <summary>
        /// Builds the default basic algorithm and converts it at once for channel ch. The rename
        /// map passed to ConvertAdvanceMethod is null, so no rename pairs are recorded.
        /// </summary>
        public override ImagingAlgorithm GetDefaultAdvanceAlgorithm(string objName, int ch, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            var basicAlgorithm = this.GetDefaultBasicAlgorithm(objName, zTarget, referenceRegion1, referenceRegion2);
            var result = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName
            };

            // The channel name both replaces the first step's source and seeds the chain. The
            // Single call below throws unless that step has exactly one string parameter named
            // "src".
            var srcCHName = GetSRCCHName(ch);
            // The default basic step reads channel 1, so it is pointed at channel ch first.
            basicAlgorithm[0].ParameterList.OfType<ValueData<string>>().Single(param => param.Name == "src").Value = srcCHName;
            foreach (var method in basicAlgorithm)
            {
                result.AddRange(this.ConvertAdvanceMethod(objName, method, result.Count + 1, null, srcCHName));
                srcCHName = result[result.Count - 1].OutputObjectName;
            }

            return result;
        }

        /// <summary>
        /// Converts a basic algorithm supplied by the caller for channel ch and records renames in
        /// convertDic. If convertDic is null, the Grid conversion skips recording.
        /// </summary>
        public override ImagingAlgorithm ConvertAdvanceAlgorithm(string objName, int ch, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
        {
            var result = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName
            };

            var srcCHName = GetSRCCHName(ch);
            // Each converted block is numbered from result.Count + 1, so numbering runs on: two
            // Grid steps give [1] Threshold and [2] abstraction, then [3] and [4]. The last output
            // name is then passed on with the next step.
            foreach (var method in basicAlgorithm)
            {
                result.AddRange(this.ConvertAdvanceMethod(objName, method, result.Count + 1, convertDic, srcCHName));
                // Reading the last element assumes the conversion added at least one step.
                srcCHName = result[result.Count - 1].OutputObjectName;
            }

            return result;
        }

        /// <summary>
        /// Converts the setting at index in place. The source channel comes from the setting's
        /// ReferenceChannel, and the basic algorithm is replaced by its advance form.
        /// </summary>
        public override void ConvertAdvanceAlgorithm(string objName, ObjectDetectSettingList listObjectDetectSetting, out Dictionary<string, string> convertDic, int index)
        {
            // Created before the null check so that the out parameter is always assigned. A null
            // list returns this empty map and changes nothing.
            convertDic = new Dictionary<string, string>();
            if (listObjectDetectSetting == null)
            {
                return;
            }

            var objDetectSetting = listObjectDetectSetting[index];
            var basicAlgorithm = objDetectSetting.ImagingAlgorithm;

            var result = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName
            };

            var srcCHName = GetSRCCHName(objDetectSetting.ReferenceChannel);
            foreach (var method in basicAlgorithm)
            {
                result.AddRange(this.ConvertAdvanceMethod(objName, method, result.Count + 1, convertDic, srcCHName));
                srcCHName = result[result.Count - 1].OutputObjectName;
            }

            // The new algorithm is stored first, so the list handed over with the rename map
            // already contains the advance steps.
            listObjectDetectSetting[index].ImagingAlgorithm = result;
            ClassifierInformation.ConvertOutputObjectName(listObjectDetectSetting, convertDic);
        }
        #endregion

        #region Private Met
        /// <summary>
        /// Expands one Grid step; a step of any other method goes to ReturnOriginalMethod instead.
        /// A Grid step becomes two steps, Threshold then abstraction, numbered number and number +
        /// 1.
        /// </summary>
        private List<ImagingMethod> ConvertAdvanceMethod(string objName, ImagingMethod method, int number, Dictionary<string, string> convertDic, string previousOutputName)
        {
            if (method.MethodName != this.MethodName)
            {
                return this.ReturnOriginalMethod(objName, method, number, convertDic);
            }
            var correctionOutputObjectName = method.OutputObjectName;
            var result = new List<ImagingMethod>();

            // Defaults come first and the stored parameters then overwrite them, so any parameter
            // missing from the list keeps its InitParameter value.
            var parameter = this.InitParameter();
            var parameterDic = this.SetParameterDictionary(parameter);
            this.GetParameter(parameter, parameterDic, method.ParameterList);

            // result is still empty here, so the name uses number itself: for objName "Obj" and
            // number 1 it is "Obj[1]Threshold".
            var thresholdMethod = new ImagingMethod
            {
                MethodType = AnalysisMethodType.Detection,
                MethodName = AnalysisMethodName.Threshold,
                OutputObjectName = string.Concat(objName, "[", number + result.Count(), "]", AnalysisMethodName.Threshold.ToString()),
                ParameterList = new List<IValueData>()
            };
            thresholdMethod.ParameterList.Add(
                new ValueData<string>()
                {
                    Name = "src",
                    Value = parameter.Src
                });
            // SetParameterDictionary has no threshold key, so this is the InitParameter value 0.
            // It is rounded to the decimal places registered for Threshold's "threshold" entry.
            thresholdMethod.ParameterList.Add(
                new ValueData<double>()
                {
                    Name = "threshold",
                    Value = Math.Round(parameter.Threshold, (ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.Threshold.ToString()]["threshold"] as NumericValueInfo).DecimalPlaces, MidpointRounding.AwayFromZero)
                });

            result.Add(thresholdMethod);

            // Reads the same source as the threshold step, not the threshold step's output.
            var abstractionMethod = new ImagingMethod();
            abstractionMethod.ParameterList.Add(
                new ValueData<string>()
                {
                    Name = "src",
                    Value = parameter.Src
                });

            // With number 1, key G1 gives "Obj[2]HistogramAbstraction", and key G2 gives
            // "Obj[2]GridTileLabeling" plus a rounded gridLength. Any other key leaves the step's
            // name and output as constructed.
            if (parameter.Method.KeyName == BasicBaseMethod.G1.ToString())
            {
                abstractionMethod.MethodName = AnalysisMethodName.HistogramAbstraction;
                abstractionMethod.OutputObjectName = string.Concat(objName, "[", number + result.Count(), "]", AnalysisMethodName.HistogramAbstraction.ToString());
            }
            else if (parameter.Method.KeyName == BasicBaseMethod.G2.ToString())
            {
                abstractionMethod.MethodName = AnalysisMethodName.GridTileLabeling;
                abstractionMethod.OutputObjectName = string.Concat(objName, "[", number + result.Count(), "]", AnalysisMethodName.GridTileLabeling.ToString());

                // Rounds with midpoints away from zero: if the registered DecimalPlaces were 0, a
                // grid length of 50.5 would become 51.
                abstractionMethod.ParameterList.Add(
                    new ValueData<double>()
                    {
                        Name = "gridLength",
                        Value = Math.Round(parameter.GridLength, (ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.GridTileLabeling.ToString()]["gridLength"] as NumericValueInfo).DecimalPlaces, MidpointRounding.AwayFromZero)
                    });
            }
            abstractionMethod.MethodType = AnalysisMethodType.Abstraction;

            result.Add(abstractionMethod);

            if (result.Count != 0)
            {
                var lastMethodName = result[result.Count - 1].OutputObjectName;

                // Records, for example, "Obj[1]Grid" to "Obj[2]HistogramAbstraction".
                // Dictionary.Add throws if the same old name was already recorded in this map.
                if (correctionOutputObjectName != lastMethodName && convertDic != null)
                {
                    convertDic.Add(correctionOutputObjectName, lastMethodName);
                }
            }

            return result;
        }

        /// <summary>
        /// Defaults for values the stored step omits: the channel 1 source, key G1 with no method
        /// parameters, a grid length of 50 and a threshold of 0.
        /// </summary>
        private GridClassifierParameter InitParameter()
        {
            return new GridClassifierParameter()
            {
                Src = GetSRCCHName(1),
                Method = new KeyDataList() { KeyName = "G1", Param = new List<IValueData>() },
                GridLength = 50,
                Threshold = 0
            };
        }

        /// <summary>
        /// Each action writes into the captured parameter instance; these three keys are the only
        /// top-level parameter names accepted.
        /// </summary>
        private Dictionary<string, Action<IValueData>> SetParameterDictionary(GridClassifierParameter parameter)
        {
            return new Dictionary<string, Action<IValueData>>
            {
                { "src", (item) => { parameter.Src = (string)item.ValueObj; }},
                { "method", (item) => { parameter.Method = (KeyDataList)item.ValueObj; }},
                { "gridLength", (item) => { parameter.GridLength = (double)item.ValueObj; }}
            };
        }

        private void GetParameter(GridClassifierParameter parameter, Dictionary<string, Action<IValueData>> parameterDic, List<IValueData> parameterList)
        {
            foreach (var param in parameterList)
            {
                // A name other than src, method or gridLength makes the dictionary lookup throw
                // KeyNotFoundException.
                parameterDic[param.Name](param);
            }

            // Runs after the top-level loop, so a gridLength inside the method's Param overrides a
            // top-level one. Method here is either the one just read or the G1 default.
            var methodParam = parameter.Method.Param;
            foreach (var param in methodParam)
            {
                var paramName = param.Name;
                // Only gridLength is accepted. An entry that is not a ValueData<double> turns into
                // null with the as cast and fails when Value is read.
                switch (paramName)
                {
                    case "gridLength":
                        parameter.GridLength = (param as ValueData<double>).Value;
                        break;
                    default:
                        throw new NotImplementedException("Unsupported method are included.");
                }
            }
        }
        #endregion

    }
}
