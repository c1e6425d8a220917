/*
 * Supplies a granule-detection classifier in two forms: a one-step Basic algorithm with default
 * granule parameters, and an Advance expansion of each granule step into a chain of image
 * operations. The default basic builder feeds the default advance builder. All three advance entry
 * points pass every method through ConvertAdvanceMethod. That method lays the step's parameter
 * list over the InitParameter defaults, using the setters from SetParameterDictionary inside
 * GetParameter, and then picks steps by threshold key, division mode and flags. When a dictionary
 * is supplied, each expanded step's former output name is mapped to its chain's final output, so
 * references elsewhere in a setting list can be renamed afterwards.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// GranuleClassifier解析情報クラス
    /// </summary>
    public class GranuleClassifierInformation : ClassifierInformation
    {
        #region プロパティ

        /// <summary>
        /// 解析手法名
        /// </summary>
        public override AnalysisMethodName MethodName { get { return methodName; } }

        /// <summary>
        /// MinimumReferenceCount
        /// </summary>
        public override int MinimumReferenceCount { get { return 0; } }

        #endregion
        #region メソッド

        /// <summary>
        /// 基本設定用解析アルゴリズムを取得する
        /// </summary>
        /// <returns>解析アルゴリズム</returns>
        public override ImagingAlgorithm GetDefaultBasicAlgorithm(string objName, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            // The Basic algorithm holds exactly one method, whose output name joins objName, "[1]"
            // and the method name, so "Obj" gives "Obj[1]GranuleClassifier".
            ImagingAlgorithm algorithm = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Basic,
                ClassifierName = ClassifierType.Granule
            };
            // Defaults are threshold key T1 with detectFactor 1, diameter 3, division R1 with
            // splitFactor 1, and minGrayOffset 10, which GetParameter stores in UserThreshold
            // rather than GrayOffset. The size range is 0 to 100, edge objects are kept and
            // small-object emphasis is on. Traced through ConvertAdvanceMethod, these values
            // expand into twelve steps.
            algorithm.Add(
                new ImagingMethod
                {
                    MethodName = AnalysisMethodName.GranuleClassifier,
                    MethodType = AnalysisMethodType.BASIC_CLASSIFIER,
                    OutputObjectName = objName + "[1]" + AnalysisMethodName.GranuleClassifier,
                    ParameterList = new List<IValueData>
                    {
                        new ValueData<string>{Name = "src", Value = ImageAnalyzingInformation.PREVIOUSOUTPUT},
                        new ValueData<KeyDataList>
                        {
                            Name = "method",
                            Value = new KeyDataList
                            {
                                KeyName = "T1",
                                Param = new List<IValueData>
                                {
                                    new ValueData<double>{Name = "detectFactor", Value = 1},
                                }
                            }
                        },
                        new ValueData<double>{Name = "granuleDiameter", Value = 3},
                        new ValueData<KeyDataList>
                        {
                            Name = "divisionMode",
                            Value = new KeyDataList
                            {
                                KeyName = "R1",
                                Param = new List<IValueData>
                                {
                                    new ValueData<double>{Name = "splitFactor", Value = 1}
                                }
                            }

                        },
                        new ValueData<double>{Name = "minGrayOffset", Value = 10},
                        new ValueData<MinMax<decimal>>
                        {
                            Name = "range",
                            Value = new MinMax<decimal>
                            {
                                Min = 0.0M,
                                Max = 100.0M
                            }
                        },
                        new ValueData<bool>{Name = "leaveOutEdge", Value = false},
                        new ValueData<bool>{Name = "emphasizeSmallObject", Value = true},
                    }
                });
            return algorithm;
        }

        /// <summary>
        /// 詳細設定用解析アルゴリズムを取得する
        /// </summary>
        /// <returns>解析アルゴリズム</returns>
        public override ImagingAlgorithm GetDefaultAdvanceAlgorithm(string objName,int ch, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            // The default advance algorithm is always the expansion of the default basic one, so
            // changing the basic defaults changes both.
            ImagingAlgorithm basicAlgorithm = GetDefaultBasicAlgorithm(objName,zTarget, referenceRegion1, referenceRegion2);

            ImagingAlgorithm algorithm = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName
            };

            foreach (ImagingMethod method in basicAlgorithm)
            {
                // number is the count of steps already added plus one, so each method's expanded
                // steps are numbered on from the previous ones. With a null dictionary no renames
                // are recorded.
                algorithm.AddRange(ConvertAdvanceMethod(objName, method, algorithm.Count + 1,null));
            }
            return algorithm;
        }

        /// <summary>
        /// 基本設定用解析アルゴリズムから変換する
        /// </summary>
        /// <param name="objName">OBJECT名</param>
        /// <param name="ch">ch番号</param>
        /// <param name="basicAlgorithm">基本設定用解析アルゴリズム</param>
        /// <returns>変換された解析アルゴリズム</returns>
        public override ImagingAlgorithm ConvertAdvanceAlgorithm(string objName, int ch, ImagingAlgorithm basicAlgorithm,Dictionary<string,string>convertDic)
        {
            // Same expansion as the default advance builder, but works on a caller-supplied basic
            // algorithm and records renames in convertDic.
            ImagingAlgorithm algorithm = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName
            };

            foreach (ImagingMethod method in basicAlgorithm)
            {
                // convertDic must not already contain a basic output name that gets renamed here,
                // because Dictionary.Add throws on a duplicate key.
                algorithm.AddRange(ConvertAdvanceMethod(objName, method, algorithm.Count + 1, convertDic));
            }
            return algorithm;
        }
        /// <summary>
        /// 解析アルゴリズムを変換する
        /// </summary>
        /// <param name="objName">OBJECT名</param>
        /// <param name="listObjectDetectSetting">OBJECT検出設定リスト</param>
        /// <param name="convertDic">変換ディレクトリ</param>
        /// <param name="index">インデックス</param>
        public override void  ConvertAdvanceAlgorithm(string objName, ObjectDetectSettingList listObjectDetectSetting, out Dictionary<string, string> convertDic, int index)
        {
            // The dictionary is created before the null check so the out parameter is always
            // assigned; on a null list it comes back empty.
            convertDic = new Dictionary<string, string>();
            if (listObjectDetectSetting == null)
            {
                return;
            }

            // index must be a valid position in the list; the setting at that position has its
            // algorithm replaced by the expansion.
            ImagingAlgorithm basicAlgorithm = listObjectDetectSetting[index].ImagingAlgorithm;
            ImagingAlgorithm algorithm = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName
            };

            foreach (ImagingMethod method in basicAlgorithm)
            {
                algorithm.AddRange(ConvertAdvanceMethod(objName, method, algorithm.Count + 1, convertDic));
            }
            // OutputObjectName置換
            listObjectDetectSetting[index].ImagingAlgorithm = algorithm;
            // The rename runs after the replacement, so every setting in the list that refers to
            // an old output name can be pointed at the new final step's output.
            ClassifierInformation.ConvertOutputObjectName(listObjectDetectSetting, convertDic);
        }

        /// <summary>
        /// 詳細解析メソッドに変換
        /// </summary>
        /// <param name="objName">OBJECT名</param>
        /// <param name="method">解析メソッド</param>
        /// <param name="number">開始番号</param>
        /// <param name="convertDic">変換ディレクトリ</param>
        /// <returns>変換された解析メソッド</returns>
        private List<ImagingMethod> ConvertAdvanceMethod(string objName, ImagingMethod method, int number,Dictionary<string,string> convertDic)
        {
            // Methods of any other kind go to ReturnOriginalMethod with the same number and
            // dictionary, instead of being expanded.
            if (method.MethodName != MethodName)
            {
                return ReturnOriginalMethod(objName, method, number, convertDic);
            }

            // The basic step's output name is saved before expansion; it is the key recorded in
            // convertDic at the end.
            string previousOutput = method.OutputObjectName;
            List<ImagingMethod> converted = new List<ImagingMethod>();
            GranuleClassifierParameter parameter = InitParameter();
                
            string dilated = string.Empty;

            // opened starts as the previous-output marker. On non-F0 keys it becomes the Gaussian
            // step's output, which the find-maximum step later takes as its second input.
            string opened = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            string closed;

            string labeled;

            // The setters close over this parameter instance, so each invocation in GetParameter
            // writes straight into it.
            var parameterDic = SetParameterDictionary(parameter);
            GetParameter(parameter, parameterDic, method.ParameterList);

            // For the default diameter 3 this gives 0.3 for Gaussian, closing and opening, 9 for
            // erosion and dilation, and 3/3/1 = 1 for region segmentation with splitFactor 1.
            double temporaryDiameter = (double)parameter.GranuleDiameter / 10;
            double erosionDilationDiameter = (double)parameter.GranuleDiameter * 3;
            double dividedDiameter = (double)parameter.GranuleDiameter / 3 / parameter.SplitFactor; 

            // Key F0 follows the Gaussian step with an MPeak step at the full granule diameter,
            // and opened keeps the marker value.
            if (parameter.Method.KeyName == BasicBaseMethod.F0.ToString())
            {
                converted.Add(ClassifierInformation.GetGaussianImage(temporaryDiameter, objName, parameter.Src, number, converted.Count));
                converted.Add(ClassifierInformation.GetMPeakImage((double)parameter.GranuleDiameter, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
            }
            else
            {
                converted.Add(ClassifierInformation.GetGaussianImage(temporaryDiameter, objName, parameter.Src, number, converted.Count));
                opened = converted[converted.Count - 1].OutputObjectName;
            }
            // Small-object emphasis applies only to non-F0 keys. The Gaussian output is eroded and
            // then dilated at three times the diameter, and GetSubImage combines the Gaussian
            // output, kept in dilated, with that result.
            if (parameter.Method.KeyName != BasicBaseMethod.F0.ToString() && parameter.IsEmphasizeSmallObject)
            {
                dilated = converted[converted.Count - 1].OutputObjectName;
                converted.Add(ClassifierInformation.GetErosionImage(erosionDilationDiameter, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
                converted.Add(ClassifierInformation.GetDilationImage(erosionDilationDiameter, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
                converted.Add(ClassifierInformation.GetSubImage(objName, dilated, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
            }
            // A threshold step is always added, taking the key, diameter, detect factor, gray
            // offset, the constant 1 and the user threshold from minGrayOffset.
            converted.Add(ClassifierInformation.GetThresholdMethodInfo(parameter.Method.KeyName, parameter.GranuleDiameter, parameter.DetectFactor, parameter.GrayOffset,
                1, parameter.UserThreshold, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
            // Key F2 skips the closing step; every other key gets closing before opening.
            if (parameter.Method.KeyName != BasicBaseMethod.F2.ToString())
            {
                converted.Add(ClassifierInformation.GetClosingCircleInfo(temporaryDiameter, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
            }
            converted.Add(ClassifierInformation.GetOpeningCircleInfo(temporaryDiameter, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
            // closed receives the opening step's output name, because that step is the last one in
            // the list; the second labeling step reads it.
            closed = converted[converted.Count - 1].OutputObjectName;

            // The find-maximum step is added only for non-F0 keys in division mode R1, combining
            // the previous output with opened.
            if (parameter.Method.KeyName != BasicBaseMethod.F0.ToString())
            {
                if(parameter.DivisionMode.KeyName == DivisionMode.R1.ToString())
                    converted.Add(ClassifierInformation.GetFindMaximumImageInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, opened, 0,number, converted.Count));
            }

            converted.Add(ClassifierInformation.GetLabelingInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,number, converted.Count));
            // labeled keeps the first labeling's output name so the 3D region expansion can use it
            // as its first input.
            labeled = converted[converted.Count - 1].OutputObjectName;

            // Under the same non-F0, R1 condition, the opening result saved in closed is labeled
            // as well, and that label becomes the previous output for the expansion.
            if (parameter.Method.KeyName != BasicBaseMethod.F0.ToString())
            {
                if(parameter.DivisionMode.KeyName == DivisionMode.R1.ToString())
                    converted.Add(ClassifierInformation.GetLabelingInfo(objName, closed,number, converted.Count));
            }

            // In R1, non-F0 keys expand the first labeling into the previous output, while F0
            // segments the labels with dividedDiameter. Any other division mode adds no splitting
            // step.
            if (parameter.DivisionMode.KeyName == DivisionMode.R1.ToString())
            {
                if (parameter.Method.KeyName != BasicBaseMethod.F0.ToString())
                {
                    converted.Add(ClassifierInformation.GetExpandRegion3DInfo(objName, labeled, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
                }
                else
                {
                    converted.Add(ClassifierInformation.GetSegmentRegionInfo(dividedDiameter, 0, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
                }
            }
            // The leaveOutEdge flag adds an edge-exclusion step before size filtering.
            if (parameter.IsExcludeEdge)
            {
                converted.Add(ClassifierInformation.GetExcludeEdgeInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, converted.Count));
            }
            // A size filter with the configured range always ends the chain, so the last step's
            // output is the object result.
            converted.Add(ClassifierInformation.GetSizeFilterInfo(parameter.Range, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,number, converted.Count));
            string convertedName = converted[converted.Count - 1].OutputObjectName;
            // No mapping is recorded when the final name equals the basic output name, or when no
            // dictionary was given.
            if (previousOutput != convertedName && convertDic != null)  
            {
                convertDic.Add(previousOutput, convertedName);
            }

            return converted;
        }

        /// <summary>
        /// パラメータを初期化する
        /// </summary>
        /// <returns>解析パラメータ</returns>
        private GranuleClassifierParameter InitParameter()
        {
            // These defaults stand for any entry missing from the parameter list. GrayOffset 50
            // and the false flags remain unless the list or the method parameters override them.
            return new GranuleClassifierParameter
            {
                Src = ImageAnalyzingInformation.PREVIOUSOUTPUT,
                Method = new KeyDataList
                {
                    KeyName = "T1",
                    Param = new List<IValueData>
                    {
                        new ValueData<double>{Name = "detectFactor", Value = 1.0}
                    }
                },
                GranuleDiameter = 3.0,
                DetectFactor = 1.0,
                GrayOffset = 50.0,
                DivisionMode = new KeyDataList
                {
                    KeyName = "R1",
                    Param = new List<IValueData>
                    {
                        new ValueData<double>{Name = "splitFactor", Value = 1.0}
                    }
                },
                SplitFactor = 1.0,
                Range = new MinMax<decimal>
                {
                    Min = 0.0M,
                    Max = 100.0M
                },
                UserThreshold = 10,
                IsExcludeEdge = false,
                IsEmphasizeSmallObject = false,
                IsRangeMode = false,
                IsTrainMode = false,
            };
        }

        /// <summary>
        /// パラメータ変更用ディクショナリを設定する
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        /// <returns>パラメータ変更用ディクショナリ</returns>
        private Dictionary<string, Action<IValueData>> SetParameterDictionary(GranuleClassifierParameter parameter)
        {
            // Each key is a parameter name from the basic step. The casts expect exactly the
            // stored value type, for example a double for granuleDiameter, and minGrayOffset is
            // written to UserThreshold.
            return new Dictionary<string, Action<IValueData>>
            {
                {"src", (item) => { parameter.Src = (string)item.ValueObj;}},
                {"method", (item) => { parameter.Method = (KeyDataList)item.ValueObj;}},
                {"granuleDiameter", (item) => { parameter.GranuleDiameter = (double)item.ValueObj;}},
                {"divisionMode", (item) => { parameter.DivisionMode = (KeyDataList)item.ValueObj;}},
                {"range", (item) => { parameter.Range = (MinMax<decimal>)item.ValueObj;}},
                {"minGrayOffset", (item) => { parameter.UserThreshold = (double)item.ValueObj;}},
                {"leaveOutEdge", (item) => { parameter.IsExcludeEdge = (bool)item.ValueObj;}},
                {"emphasizeSmallObject", (item) => { parameter.IsEmphasizeSmallObject = (bool)item.ValueObj;}},
                {"rangeMode", (item) => { parameter.IsRangeMode = (bool)item.ValueObj;}},
                {"trainMode",(item) => { parameter.IsTrainMode = (bool)item.ValueObj;}},
            };
        }

        /// <summary>
        /// 解析パラメータを取得する
        /// </summary>
        /// <param name="parameterDic">解析パラメータディクショナリ</param>
        /// <param name="parameterList">解析パラメータ</param>
        private void GetParameter(GranuleClassifierParameter parameter, Dictionary<string, Action<IValueData>> parameterDic, List<IValueData> parameterList)
        {
            // An item name not among the dictionary keys throws KeyNotFoundException; a repeated
            // name lets the later item overwrite the earlier one.
            foreach (IValueData item in parameterList)
            {
                parameterDic[item.Name].Invoke(item);
            }

            // This loop must follow the first one, because a "method" item replaces Method and
            // with it the sub-parameters read here. Only detectFactor and grayOffset are accepted.
            foreach (IValueData item in parameter.Method.Param)
            {
                switch (item.Name)
                {
                    case "detectFactor":
                        parameter.DetectFactor = (item as ValueData<double>).Value;
                        break;
                    case "grayOffset":
                        parameter.GrayOffset = (item as ValueData<double>).Value;
                        break;
                    default:
                        // Any other sub-parameter name aborts the whole expansion.
                        throw new NotImplementedException("Unsupported method are included.");
                }
            }
            // Division sub-parameters accept only splitFactor, which feeds dividedDiameter in
            // ConvertAdvanceMethod.
            foreach (IValueData item in parameter.DivisionMode.Param)
            {
                switch (item.Name)
                {
                    case "splitFactor":
                        parameter.SplitFactor = (item as ValueData<double>).Value;
                        break;
                    default:
                        throw new NotImplementedException("Unsupported method are included.");
                }
            }
        }
        #endregion

        #region private field
        /// <summary>
        /// 解析手法名
        /// </summary>
        private AnalysisMethodName methodName = AnalysisMethodName.GranuleClassifier;
        #endregion
    }
}
