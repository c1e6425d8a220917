/*
 * Turns a cell-classifier step of a basic imaging algorithm into the chain of image operations
 * that carries it out, and builds the default one-step basic setting. Each advance conversion
 * walks the basic methods in order and feeds the last output name of each expansion in as the
 * previous output of the next, starting from the channel source name from GetSRCCHName. For a
 * cell-classifier step, ConvertAdvanceMethod fills a fresh CellClassifierParameter from defaults,
 * the step's parameter list and its method and division sub-parameters. It then builds steps
 * through SetMethodListBase, or for T1_D2 through SetFilterImageD2 and
 * NuclearClassifierInformation.SetMethodListD2. Other steps go to ReturnOriginalMethod, and
 * old-to-new output names are recorded when a dictionary is supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary> Cell Classifier Information </summary>
    public class CellClassifierInformation : ClassifierInformation
    {
        /// <summary>
        /// Backing value for MethodName. ConvertAdvanceMethod compares each incoming method against
        /// it to decide whether to expand the method here or hand it to ReturnOriginalMethod.
        /// </summary>
        private AnalysisMethodName methodName = AnalysisMethodName.CellClassifier;
        /// <summary> Method Name </summary>
        public override AnalysisMethodName MethodName
        {
            get { return methodName; }
        }
        /// <summary> Minimum Reference Count </summary>
        public override int MinimumReferenceCount
        {
            get { return 0; }
        }

        /// <summary> Get Default Basic Algorithm </summary>
        public override ImagingAlgorithm GetDefaultBasicAlgorithm(string objName, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            // The result is a basic-mode algorithm holding exactly one cell-classifier method. The
            // objName, zTarget and reference-region arguments only feed the output name below.
            ImagingAlgorithm algorithm = new ImagingAlgorithm() { Mode = AlgorithmType.Basic, ClassifierName = ClassifierType.Cell };
            // For objName "Cell" the output name becomes "Cell[1]CellClassifier". The parameter
            // names here must match keys in SetParameterDictionary, and the method's Param names
            // must match the switch in GetParameter, or expansion throws.
            algorithm.Add(new ImagingMethod()
            {
                MethodName = AnalysisMethodName.CellClassifier,
                MethodType = AnalysisMethodType.BasicRobustThreshold,
                OutputObjectName = objName + "[1]" + AnalysisMethodName.CellClassifier.ToString(),
                ParameterList = new List<IValueData>()
                {
                    new ValueData<string>(){ Name = "src", Value = ImageAnalyzingInformation.PREVIOUSOUTPUT },
                    new ValueData<KeyDataList>(){ Name = "method", Value = new KeyDataList() { KeyName = BasicBaseMethod.T1.ToString(), Param = new List<IValueData>(){ new ValueData<double>(){ Name = "detectFactor", Value = 1 } } } },
                    new ValueData<double>(){ Name = "cellDiameter", Value = 60 },
                    new ValueData<string>(){ Name = "referenceRegion", Value = ImageAnalyzingInformation.REFERENCENONE },
                    new ValueData<KeyDataList>(){ Name = "divisionMode", Value = new KeyDataList() { KeyName = DivisionMode.R1.ToString(), Param = new List<IValueData>(){ new ValueData<double>(){ Name= "splitFactor", Value = 1 } } } },
                    new ValueData<double>(){ Name = "minGrayOffset", Value = 10 },
                    new ValueData<MinMax<decimal>>(){ Name = "range", Value = new MinMax<decimal>() { Min = Convert.ToDecimal(100.0), Max = Convert.ToDecimal(10000000.0) } },
                    new ValueData<bool>(){ Name = "leaveOutEdge", Value = false }
                }
            });
            return algorithm;
        }

        /// <summary> Get Default Advance Algorithm </summary>
        public override ImagingAlgorithm GetDefaultAdvanceAlgorithm(string objName, int ch, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            // Expands the default basic algorithm right away, so the advance default always
            // matches what ConvertAdvanceAlgorithm would produce for it, minus the name map.
            var basicAlgorithm = GetDefaultBasicAlgorithm(objName, zTarget, referenceRegion1, referenceRegion2);
            ImagingAlgorithm advanceAlgorithm = new ImagingAlgorithm() { Mode = AlgorithmType.Advance, ClassifierName = basicAlgorithm.ClassifierName };
            // Seeds the chain so that a first step whose src is PREVIOUSOUTPUT resolves to this
            // channel's source name.
            var previousOutputName = GetSRCCHName(ch);

            foreach (var method in basicAlgorithm)
            {
                // The step number is the 1-based position of the next step in the whole advance
                // algorithm. If the first method expanded to 6 steps, the second method is
                // numbered 7. A null dictionary means no renames are recorded.
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, method, advanceAlgorithm.Count + 1, null, previousOutputName));
                // The default T1 method, which is not in train mode, always expands to at least
                // threshold, opening, labeling and size-filter steps, so the last entry exists
                // here.
                previousOutputName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName;
            }

            return advanceAlgorithm;
        }

        /// <summary> Convert Advance Algorithm </summary>
        public override ImagingAlgorithm ConvertAdvanceAlgorithm(string objName, int ch, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
        {
            // Keeps the basic algorithm's classifier name but switches the mode to Advance. The
            // basic algorithm itself is not modified.
            ImagingAlgorithm advanceAlgorithm = new ImagingAlgorithm() { Mode = AlgorithmType.Advance, ClassifierName = basicAlgorithm.ClassifierName };
            var previousOutputName = GetSRCCHName(ch);

            foreach (var method in basicAlgorithm)
            {
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, method, advanceAlgorithm.Count + 1, convertDic, previousOutputName));
                // An expansion can add nothing, for example an AI or T1_D2 step in train mode. In
                // that case the previous output name is kept for the next method instead of
                // indexing an empty list.
                if (advanceAlgorithm.Count != 0)
                {
                    previousOutputName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName;
                }
            }

            return advanceAlgorithm;
        }

        /// <summary> Convert Advance Algorithm </summary>
        public override void ConvertAdvanceAlgorithm(string objName, ObjectDetectSettingList listObjectDetectSetting, out Dictionary<string, string> convertDic, int index)
        {
            // The out dictionary is always assigned, so a null list returns an empty map rather
            // than leaving it unset.
            convertDic = new Dictionary<string, string>();

            if (listObjectDetectSetting == null)
            {
                return;
            }

            // index must be a valid position in the list. Only that one setting is converted, but
            // renames are then applied across the whole list.
            var objectDetectSetting = listObjectDetectSetting[index];
            var basicAlgorithm = objectDetectSetting.ImagingAlgorithm;

            ImagingAlgorithm advanceAlgorithm = new ImagingAlgorithm() { Mode = AlgorithmType.Advance, ClassifierName = basicAlgorithm.ClassifierName };
            // Unlike the other overload, the starting source channel comes from the setting's
            // ReferenceChannel rather than from a caller argument.
            var previousOutputName = GetSRCCHName(objectDetectSetting.ReferenceChannel);

            foreach (var method in basicAlgorithm)
            {
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, method, advanceAlgorithm.Count + 1, convertDic, previousOutputName));
                if (advanceAlgorithm.Count != 0)
                {
                    previousOutputName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName;
                }
            }

            // The converted algorithm replaces the setting's basic one before renaming, so
            // ConvertOutputObjectName sees the new names in this setting too.
            listObjectDetectSetting[index].ImagingAlgorithm = advanceAlgorithm;
            ConvertOutputObjectName(listObjectDetectSetting, convertDic);
        }

        /// <summary> Convert Advance Method </summary>
        private List<ImagingMethod> ConvertAdvanceMethod(string objName, ImagingMethod method, int number, Dictionary<string, string> convertDic, string previousOutputName)
        {
            // Steps of other methods are not expanded here. They go through ReturnOriginalMethod
            // with the same number and dictionary.
            if (method.MethodName != MethodName)
            {
                return ReturnOriginalMethod(objName, method, number, convertDic);
            }

            // Captured before expansion, because it is the key under which the new final output
            // name is recorded.
            var originalMethodName = method.OutputObjectName;
            var outputList = new List<ImagingMethod>();

            // パラメータ格納用Classインスタンス初期化
            var parameter = InitParameter();
            // パラメータ格納用Dictionary作成
            var parameterDic = SetParameterDictionary(parameter);

            // Fills parameter in place: list entries first, then method and division
            // sub-parameters, then derived sizes and resolved source names that depend on
            // previousOutputName.
            GetParameter(parameter, previousOutputName, parameterDic, method.ParameterList, method.MLParameter, method.DeepParameter, method.ExpandDeepParameter);

            // Only T1_D2 takes the two-image deep-learning path. Every other method key, including
            // AI_D2, is built by SetMethodListBase.
            if (parameter.Method.KeyName != BasicBaseMethod.T1_D2.ToString())
            {
                SetMethodListBase(outputList, parameter, objName, number);
            }
            else
            {
                var objNames = SetFilterImageD2(outputList, parameter, objName, number);
                // Receives the two pickup-region output names built just before. In train mode
                // both are null because SetFilterImageD2 adds nothing.
                NuclearClassifierInformation.SetMethodListD2(outputList, parameter, objNames.Item1, objNames.Item2, objName, number);
            }

            // 変換前outputObjectNameと現在のoutputObjectNameが異なる場合のみ、変換用Dictionaryへ登録する(2018.11.5)
            if (outputList.Count != 0)
            {
                // The last step of the expansion is the one whose output later methods reference,
                // so its name stands in for the original step's output name.
                var newOutputName = outputList[outputList.Count - 1].OutputObjectName;

                if (originalMethodName != newOutputName && convertDic != null)
                {
                    // Dictionary.Add throws on a repeated key, so two converted steps must not
                    // share an original output name within one conversion.
                    convertDic.Add(originalMethodName, newOutputName);
                }
            }

            return outputList;
        }

        /// <summary> Set Method List(Base) </summary>
        private void SetMethodListBase(List<ImagingMethod> outputList, CellClassifierParameter parameter, string objName, int number)
        {
            // Three names are tracked: sourceName feeds the threshold, sourceNameCenter feeds
            // find-maximum, and divisionMaskSource feeds division. PREVIOUSOUTPUT means the output
            // of the step just before.
            string sourceName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            string sourceNameCenter = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            string divisionMaskSource = ImageAnalyzingInformation.PREVIOUSOUTPUT;

            // Method-specific preprocessing comes first. The shared threshold-to-size-filter tail
            // below uses whichever names each branch leaves set.
            if (parameter.Method.KeyName == BasicBaseMethod.D1.ToString())
            {
                // Uses MaxCellDiameter, which GetParameter always sets to 1.2 times CellDiameter,
                // for example 72 for a diameter of 60.
                outputList.Add(GetCellCenterEmphasizingImage(parameter.MaxCellDiameter, parameter.MinCellDistance, parameter.CellRoundnessFactor, objName, parameter.Src, number, outputList.Count()));
                sourceName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                // The emphasized image is the threshold input (as previous output), the
                // find-maximum source and the division mask.
                sourceNameCenter = outputList[outputList.Count - 1].OutputObjectName;
                divisionMaskSource = outputList[outputList.Count - 1].OutputObjectName;
            }
            else if (parameter.Method.KeyName == BasicBaseMethod.AI.ToString())
            {
                // In train mode AI adds no steps here, and the tail below is also skipped, so the
                // expansion comes out empty.
                if (!parameter.IsTrainMode)
                {
                    // R5 adds a noise-removal mean of Src as the division mask and a smoothing
                    // mean of the resolved source as the center image, before the machine-learning
                    // step.
                    if (parameter.DivisionMode.KeyName == DivisionMode.R5.ToString())
                    {
                        outputList.Add(GetMeanImage(parameter.RemoveNoiseMask, objName, parameter.Src, number, outputList.Count()));
                        divisionMaskSource = outputList[outputList.Count - 1].OutputObjectName;

                        outputList.Add(GetMeanImage(parameter.SmoothMask, objName, parameter.SoureName, number, outputList.Count()));
                        sourceNameCenter = outputList[outputList.Count - 1].OutputObjectName;
                    }

                    // MLName is the resolved source under R5 and the raw Src otherwise, as set at
                    // the end of GetParameter.
                    outputList.Add(GetMachineLearningImage(parameter.MLParameter, parameter.Ml, objName, parameter.MLName, number, outputList.Count()));
                    // The threshold then runs on the picked-up region, because sourceName stays
                    // PREVIOUSOUTPUT.
                    outputList.Add(GetPickupRegion(parameter.PickupNumber, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
                    sourceName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                }
            }
            else if (parameter.Method.KeyName == BasicBaseMethod.T1.ToString())
            {
                // This branch is not gated by train mode, so under R5 its two mean steps are
                // emitted even when training.
                if (parameter.DivisionMode.KeyName == DivisionMode.R5.ToString())
                {
                    outputList.Add(GetMeanImage(parameter.RemoveNoiseMask, objName, parameter.Src, number, outputList.Count()));
                    // The threshold must read the noise-removal mean, not the smoothing mean added
                    // next, so the name is taken before that step is appended.
                    sourceName = outputList[outputList.Count - 1].OutputObjectName;
                    divisionMaskSource = outputList[outputList.Count - 1].OutputObjectName;

                    outputList.Add(GetMeanImage(parameter.SmoothMask, objName, parameter.SoureName, number, outputList.Count()));
                    sourceNameCenter = outputList[outputList.Count - 1].OutputObjectName;
                }
                else
                {
                    // Without R5 there is no preprocessing, and the threshold reads Src directly
                    // as given, not the resolved source name.
                    sourceName = parameter.Src;
                }
            }
            else if (parameter.Method.KeyName == BasicBaseMethod.AI_D2.ToString())
            {
                // Same shape as the AI branch, but deep area finding over up to three sources with
                // a dual pickup replaces the machine-learning step and single pickup.
                if (!parameter.IsTrainMode)
                {
                    if (parameter.DivisionMode.KeyName == DivisionMode.R5.ToString())
                    {
                        outputList.Add(GetMeanImage(parameter.RemoveNoiseMask, objName, parameter.Src, number, outputList.Count()));
                        divisionMaskSource = outputList[outputList.Count - 1].OutputObjectName;

                        outputList.Add(GetMeanImage(parameter.SmoothMask, objName, parameter.SoureName, number, outputList.Count()));
                        sourceNameCenter = outputList[outputList.Count - 1].OutputObjectName;
                    }

                    outputList.Add(GetDeepAreaFinderImage(parameter.DeepParameter, parameter.CellDiameter, objName, parameter.Src, parameter.Src2, parameter.Src3, number, outputList.Count()));
                    outputList.Add(GetDualPickupRegion(parameter.PickupNumber, parameter.PickupNumber2, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));

                    sourceName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                }
            }
            else
            {
                // Every other method key, such as T2 or T3, always starts with a noise-removal
                // mean of Src, which also becomes the division mask.
                outputList.Add(GetMeanImage(parameter.RemoveNoiseMask, objName, parameter.Src, number, outputList.Count()));
                sourceName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                divisionMaskSource = outputList[outputList.Count - 1].OutputObjectName;

                // Center smoothing is only needed when R5 division runs with no reference region,
                // matching the find-maximum condition in the tail.
                if (parameter.DivisionMode.KeyName == DivisionMode.R5.ToString()
                    && parameter.ReferenceRegion == ImageAnalyzingInformation.REFERENCENONE)
                {
                    // Pins the threshold input to the noise-removal mean before the smoothing step
                    // makes PREVIOUSOUTPUT point elsewhere.
                    sourceName = outputList[outputList.Count - 1].OutputObjectName;
                    outputList.Add(GetMeanImage(parameter.SmoothMask, objName, parameter.SoureName, number, outputList.Count()));
                    sourceNameCenter = outputList[outputList.Count - 1].OutputObjectName;
                }
            }

            // Train mode emits none of the segmentation tail, only whatever preprocessing the
            // branch above added.
            if (!parameter.IsTrainMode)
            {
                // For the default T1 and R1 case with no reference region and no edge exclusion,
                // the tail is threshold, closing, opening, labeling, division and size filter: six
                // steps.
                outputList.Add(GetThresholdMethodInfo(parameter.Method.KeyName, parameter.CellDiameter, parameter.DetectFactor, parameter.GrayOffset, parameter.PickupNumber, parameter.UserThreshold, objName, sourceName, number, outputList.Count()));

                // T3 skips the closing step and goes straight to opening.
                if (parameter.Method.KeyName != BasicBaseMethod.T3.ToString())
                {
                    outputList.Add(GetClosingCircleInfo(parameter.RemoveNoiseMask, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
                }

                outputList.Add(GetOpeningCircleInfo(parameter.RemoveNoiseMask, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));

                if (parameter.DivisionMode.KeyName == DivisionMode.R5.ToString()
                    && parameter.ReferenceRegion == ImageAnalyzingInformation.REFERENCENONE)
                {
                    // Find-maximum over the thresholded mask with the smoothed center image, then
                    // dilation by ExpandCenterSize. For a diameter of 60 the dilation size is 6.
                    outputList.Add(GetFindMaximumImageInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, sourceNameCenter, 0.0, number, outputList.Count()));
                    outputList.Add(GetDilationCircleInfo(parameter.ExpandCenterSize, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
                }

                outputList.Add(GetLabelingInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));

                // A reference region replaces division with 3D distance expansion from that
                // region, so the division mode is then ignored.
                if (parameter.ReferenceRegion != ImageAnalyzingInformation.REFERENCENONE)
                {
                    // Iteration may come from the list entry or from the division mode's Param.
                    // The latter wins because GetParameter applies it later.
                    outputList.Add(GetExpandDistanceImage3DInfo(objName, parameter.ReferenceRegion, ImageAnalyzingInformation.PREVIOUSOUTPUT, parameter.Iteration, number, outputList.Count()));
                }
                else if (parameter.DivisionMode.KeyName != DivisionMode.R6.ToString())
                {
                    // T3 divides using its own GrayOffset, and all other methods use
                    // ExpandGrayOffset. Both default to 50.
                    var grayOffset = (parameter.Method.KeyName != BasicBaseMethod.T3.ToString())
                                     ? parameter.ExpandGrayOffset : parameter.GrayOffset;
                    // For a diameter of 60 and splitFactor 1, the division size is 40 and the
                    // split ratio is 1.0.
                    outputList.Add(GetDivisionInfo(parameter.DivisionSize, 0.0, parameter.SplitRatio, parameter.DivisionMode.KeyName, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, divisionMaskSource, grayOffset, parameter.Iteration, number, outputList.Count()));
                }

                if (parameter.IsExcludeEdge)
                {
                    outputList.Add(GetExcludeEdgeInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
                }

                // Subtracting the reference region needs both the flag and an actual reference
                // region. The flag alone does nothing.
                if (parameter.IsExclusiveOfReferenceRegion && parameter.ReferenceRegion != ImageAnalyzingInformation.REFERENCENONE)
                {
                    outputList.Add(GetSubRegion(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, parameter.ReferenceRegion, number, outputList.Count()));
                }
                
                // The size filter always ends the tail, so its output is what ConvertAdvanceMethod
                // records as the new output name.
                outputList.Add(GetSizeFilterInfo(parameter.Range, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
            }

            return;
        }

        /// <summary> Set Filtered Image(D2) </summary>
        private Tuple<string, string> SetFilterImageD2(List<ImagingMethod> outputList, IClassifierParameterD2 parameter, string objName, int number)
        {
            // Returns two nulls and adds no steps in train mode. ConvertAdvanceMethod then records
            // no rename, because the list stays empty.
            if (parameter.IsTrainMode)
            {
                return new Tuple<string, string>(null, null);
            }

            string nearSizeImageName = ImageAnalyzingInformation.PREVIOUSOUTPUT;

            // The first pass uses DeepParameter on the raw Src. The second uses
            // ExpandDeepParameter on the resolved source name. Both use the same pickup numbers.
            outputList.Add(GetDeepAreaFinderImage(parameter.DeepParameter, parameter.CellDiameter, objName, parameter.Src, parameter.Src2, parameter.Src3, number, outputList.Count()));
            outputList.Add(GetDualPickupRegion(parameter.PickupNumber, parameter.PickupNumber2, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
            var nearSizeImage = outputList[outputList.Count - 1].OutputObjectName;

            // This pass's input is SoureName, so a PREVIOUSOUTPUT src resolves to the actual
            // previous step's name here.
            outputList.Add(GetDeepAreaFinderImage(parameter.ExpandDeepParameter, parameter.CellDiameter, objName, parameter.SoureName, parameter.Src2, parameter.Src3, number, outputList.Count()));
            outputList.Add(GetDualPickupRegion(parameter.PickupNumber, parameter.PickupNumber2, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
            nearSizeImageName = outputList[outputList.Count - 1].OutputObjectName;

            // Item1 is the first pickup output and Item2 the second. SetMethodListD2 receives them
            // in that order.
            return new Tuple<string, string>(nearSizeImage, nearSizeImageName);
        }

        /// <summary> Initialize Parameter </summary>
        private CellClassifierParameter InitParameter()
        {
            // Defaults apply for any name missing from the step's parameters. MaxCellDiameter and
            // the derived sizes are overwritten in GetParameter whatever is set here.
            return new CellClassifierParameter()
            {
                Src = ImageAnalyzingInformation.PREVIOUSOUTPUT,
                Src2 = ImageAnalyzingInformation.REFERENCENONE,
                Src3 = ImageAnalyzingInformation.REFERENCENONE,
                ReferenceRegion = ImageAnalyzingInformation.REFERENCENONE,
                Method = new KeyDataList() { KeyName = BasicBaseMethod.T1.ToString(), Param = new List<IValueData>() { new ValueData<double>() { Name = "detectFactor", Value = 1 } } },
                CellDiameter = 60,
                DetectFactor = 1,
                GrayOffset = 50,
                PickupNumber = 1,
                PickupNumber2 = 2,
                MaxCellDiameter = 60,
                MinCellDistance = 120,
                CellRoundnessFactor = 1,
                Ml = "ml",
                DivisionMode = new KeyDataList() { KeyName = DivisionMode.R1.ToString(), Param = new List<IValueData>() { new ValueData<double>() { Name = "splitFactor", Value = 1 } } },
                SplitFactor = 1,
                ExpandGrayOffset = 50,
                Iteration = 3,
                UserThreshold = 10,
                Range = new MinMax<decimal>() { Min = Convert.ToDecimal(100.0), Max = Convert.ToDecimal(10000000.0) },
                IsExcludeEdge = false,
                IsExclusiveOfReferenceRegion = false,
                IsRangeMode = false,
                IsTrainMode = false
            };
        }

        /// <summary> to Set Parameter Dictionary </summary>
        private Dictionary<string, Action<IValueData>> SetParameterDictionary(CellClassifierParameter parameter)
        {
            // Each setter writes into the given parameter instance. minGrayOffset and minThreshold
            // both target UserThreshold, chosen by the method key current when the entry is
            // applied. So a "method" entry placed after them in the list is not taken into
            // account.
            return new Dictionary<string, Action<IValueData>>()
            {
                { "src", item => parameter.Src = (string)item.ValueObj},
                { "src2", item => parameter.Src2 = (string)item.ValueObj},
                { "src3", item => parameter.Src3 = (string)item.ValueObj},
                { "referenceRegion", item => parameter.ReferenceRegion = (string)item.ValueObj},
                { "method", item => parameter.Method = (KeyDataList)item.ValueObj},
                { "cellDiameter", item => parameter.CellDiameter = (double)item.ValueObj},
                { "ml", item => parameter.Ml = (string)item.ValueObj},
                { "mLParameter", item => parameter.MLParameter = (MLParameter)item.ValueObj},
                { "divisionMode", item => parameter.DivisionMode = (KeyDataList)item.ValueObj},
                { "minGrayOffset", item => { if(parameter.Method.KeyName != BasicBaseMethod.T2.ToString()) { parameter.UserThreshold = (double)item.ValueObj; } } },
                { "minThreshold", item => { if(parameter.Method.KeyName == BasicBaseMethod.T2.ToString()) { parameter.UserThreshold = (double)item.ValueObj; } } },
                { "range", item => parameter.Range = (MinMax<decimal>)item.ValueObj},
                { "leaveOutEdge", item => parameter.IsExcludeEdge = (bool)item.ValueObj},
                { "exclusiveOfReferenceRegion", item => parameter.IsExclusiveOfReferenceRegion = (bool)item.ValueObj},
                { "rangeMode", item => parameter.IsRangeMode = (bool)item.ValueObj},
                { "trainMode", item => parameter.IsTrainMode = (bool)item.ValueObj},
                { "iteration", item => parameter.Iteration = (int)item.ValueObj}
            };
        }

        /// <summary> Get Parameter </summary>
        private void GetParameter
        (
            CellClassifierParameter parameter,
            string previousOutputName,
            Dictionary<string, Action<IValueData>> parameterDic,
            List<IValueData> parameterList,
            MLParameter mLParameter,
            DeepParameter deepParameter,
            DeepParameter expandDeepParameter
        )
        {
            // Update Common Parameterr
            foreach (var item in parameterList)
            {
                // A name missing from the dictionary throws KeyNotFoundException, and a value of
                // the wrong boxed type throws InvalidCastException. "method" and "divisionMode"
                // must be applied here before the loops below read their Param lists.
                parameterDic[item.Name](item);
            }

            // Update Origine Parameter
            foreach (var item in parameter.Method.Param)
            {
                // Values come from the method's own Param list. A type mismatch makes the as cast
                // yield null, and reading Value then throws.
                switch (item.Name)
                {
                    case "detectFactor":
                        parameter.DetectFactor = (item as ValueData<double>).Value;
                        break;
                    case "grayOffset":
                        parameter.GrayOffset = (item as ValueData<double>).Value;
                        break;
                    case "pickupNumber":
                        parameter.PickupNumber = (item as ValueData<int>).Value;
                        break;
                    case "pickupNumber2":
                        parameter.PickupNumber2 = (item as ValueData<int>).Value;
                        break;
                    case "minCellDistance":
                        parameter.MinCellDistance = (item as ValueData<double>).Value;
                        break;
                    case "cellRoundnessFactor":
                        parameter.CellRoundnessFactor = (item as ValueData<double>).Value;
                        break;
                    default:
                        // Any parameter name other than those above aborts the whole conversion.
                        throw new NotImplementedException("Unsupported method are included.");
                }
            }

            // 機械学習Classデータをコピーして保持する(2018.10.11)
            if (mLParameter != null)
            {
                // Takes precedence over any "mLParameter" list entry applied earlier. Its
                // feature-vector and class lists are then replaced with their own Clone results.
                parameter.MLParameter = mLParameter.ParameterClone();
                parameter.MLParameter.FeatureVectorList = (mLParameter.FeatureVectorList.Clone()) as FeatureVectorList;
                parameter.MLParameter.MLClassList = (mLParameter.MLClassList.Clone()) as MLClassList;
            }

            // DeepLearningClassデータをコピーして保持する(2019.6.12)
            if (deepParameter != null)
            {
                // Both deep parameters are set only from the method's fields, because
                // SetParameterDictionary has no keys for them.
                parameter.DeepParameter = deepParameter.Clone(true);
            }

            if (expandDeepParameter != null)
            {
                parameter.ExpandDeepParameter = expandDeepParameter.Clone(true);
            }

            // Applied after the list loop, so an "iteration" here overrides a top-level
            // "iteration" entry.
            foreach (var item in parameter.DivisionMode.Param)
            {
                switch (item.Name)
                {
                    case "splitFactor":
                        parameter.SplitFactor = (item as ValueData<double>).Value;
                        break;
                    case "expandGrayOffset":
                        parameter.ExpandGrayOffset = (item as ValueData<double>).Value;
                        break;
                    case "iteration":
                        // Iteration is read as ValueData<int>, unlike the double-valued factors,
                        // so it must be stored with that type.
                        parameter.Iteration = (item as ValueData<int>).Value;
                        break;
                    default:
                        throw new NotImplementedException("Unsupported method are included.");
                }
            }

            // PREVIOUSOUTPUT is resolved to the real name of the prior step's output, or to the
            // channel source for a first step. Any other src is used as given.
            parameter.SoureName = (parameter.Src == ImageAnalyzingInformation.PREVIOUSOUTPUT) ? previousOutputName : parameter.Src;
            parameter.SoureName2 = (parameter.Src2 == ImageAnalyzingInformation.PREVIOUSOUTPUT) ? previousOutputName : parameter.Src2;
            parameter.SoureName3 = (parameter.Src3 == ImageAnalyzingInformation.PREVIOUSOUTPUT) ? previousOutputName : parameter.Src3;
            // The machine-learning input follows the resolved source only under R5. Otherwise it
            // keeps Src unresolved.
            parameter.MLName = (parameter.DivisionMode.KeyName == DivisionMode.R5.ToString()) ? parameter.SoureName : parameter.Src;
            // With a CellDiameter of 60 and splitFactor 1: RemoveNoiseMask 3, SmoothMask 60,
            // ExpandCenterSize 6, SplitRatio 1.0, DivisionSize 40, MaxCellDiameter 72.
            parameter.RemoveNoiseMask = parameter.CellDiameter / 20.0;
            // A splitFactor of 0 yields infinite SmoothMask and SplitRatio instead of an
            // exception, since this is double division.
            parameter.SmoothMask = parameter.CellDiameter / parameter.SplitFactor;
            parameter.ExpandCenterSize = parameter.CellDiameter / 10.0;
            parameter.SplitRatio = 1.0 / parameter.SplitFactor;
            parameter.DivisionSize = 2 * parameter.CellDiameter / 3.0;
            parameter.MaxCellDiameter = parameter.CellDiameter * 1.2;
        }
    }
}
