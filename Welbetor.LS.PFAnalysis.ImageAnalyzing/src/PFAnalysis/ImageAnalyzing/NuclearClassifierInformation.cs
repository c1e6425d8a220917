/*
 * Expands the nuclear classifier's single basic-mode step into an advanced-mode chain of
 * image-processing steps, and also supplies that basic step's defaults. Every public conversion
 * walks an algorithm's methods through ConvertAdvanceMethod. That method fills a
 * NuclearClassifierParameter in three stages: InitParameter gives defaults,
 * SetParameterDictionary, GetParameter and GetParameterForMethod apply the step's named entries,
 * and derived sizes are computed last. It then emits steps through SetMethodListBase or, for
 * WatershedD2, through SetFilterImageD2 followed by SetMethodListD2. The last output name of each
 * emitted chain becomes the source for the next method, and an optional dictionary maps each basic
 * output name to its advanced replacement.
 */
using Welbetor.LS.PFAnalysis.Model;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// Step factories such as GetMeanImage, GetThresholdInfo and GetLabelingInfo, and
    /// ReturnOriginalMethod, come from ClassifierInformation; this class chooses which of them to
    /// call, in what order, and with which derived values.
    /// </summary>
    public class NuclearClassifierInformation : ClassifierInformation
    {
        /// <summary>
        /// ConvertAdvanceMethod compares each step's MethodName with this value to decide whether
        /// the step is expanded here or passed to ReturnOriginalMethod.
        /// </summary>
        private AnalysisMethodName methodName = AnalysisMethodName.NuclearClassifier;

        public override AnalysisMethodName MethodName => methodName;

        public override int MinimumReferenceCount => 0;

        /// <summary>
        /// Builds a Basic-mode algorithm with one nuclear step whose entry names match the keys in
        /// SetParameterDictionary, so the step can later be expanded without a
        /// KeyNotFoundException.
        /// </summary>
        public override ImagingAlgorithm GetDefaultBasicAlgorithm(string objName, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            var algorithm = new ImagingAlgorithm() { Mode = AlgorithmType.Basic, ClassifierName = ClassifierType.Nuclear };
            // The output name is objName followed by "[1]" and "NuclearClassifier";
            // ConvertAdvanceMethod uses this name as the key when it records the old-to-new name
            // mapping.
            algorithm.Add(new ImagingMethod()
            {
                MethodName = AnalysisMethodName.NuclearClassifier,
                MethodType = AnalysisMethodType.Nuclear,
                OutputObjectName = objName + "[1]" + AnalysisMethodName.NuclearClassifier.ToString(),
                ParameterList = new List<IValueData>()
                {
                    new ValueData<string>()
                    {
                        // PREVIOUSOUTPUT is resolved in GetParameter to the output of the
                        // preceding step, or to the channel source when this is the first step.
                        Name = "src",Value = ImageAnalyzingInformation.PREVIOUSOUTPUT,
                    },
                    new ValueData<KeyDataList>()
                    {
                        Name = "method",
                        Value = new KeyDataList()
                        {
                            KeyName = "T1",
                            Param = new List<IValueData>()
                            {
                                new ValueData<double>()
                                {
                                    // With method T1 and division mode R1, SetMethodListBase takes
                                    // its final else branch; minGrayOffset below is stored as
                                    // UserThreshold, not as GrayOffset.
                                    Name = "detectFactor",
                                    Value = 1,
                                },
                            }
                        },
                    },
                    new ValueData<double>()
                    {
                        Name = "cellDiameter",
                        Value = 20,
                    },
                    new ValueData<KeyDataList>()
                    {
                        Name = "divisionMode",
                        Value = new KeyDataList()
                        {
                            KeyName = "R1",
                            Param = new List<IValueData>()
                            {
                                new ValueData<double>()
                                {
                                    // A splitFactor of 1 gives SplitRatio 1.0 and a SmoothMask
                                    // equal to the cell diameter (20) in GetParameter.
                                    Name = "splitFactor",
                                    Value = 1,
                                },
                            }
                        }
                    },
                    new ValueData<double>()
                    {
                        Name = "minGrayOffset",
                        Value = 10,
                    },
                    new ValueData<MinMax<decimal>>()
                    {
                        Name = "range",
                        Value =new MinMax<decimal>()
                        {
                            Min = 10.0m, Max = 20000.0m,
                        },
                    },
                    new ValueData<bool>()
                    {
                        Name = "leaveOutEdge",
                        Value = false,
                    },
                },
            });

            return algorithm;
        }

        /// <summary>
        /// Builds the default basic algorithm and expands it into an advanced one; no name map is
        /// kept, because convertDic is passed as null.
        /// </summary>
        public override ImagingAlgorithm GetDefaultAdvanceAlgorithm(string objName, int ch, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            var baseAlgorithm = GetDefaultBasicAlgorithm(objName, zTarget, referenceRegion1, referenceRegion2);
            var advanceAlgorithm = new ImagingAlgorithm() { Mode = AlgorithmType.Advance, ClassifierName = baseAlgorithm.ClassifierName };
            // The first method reads from the channel's source name; every later method reads from
            // the last output of the chain built so far.
            string previousOutputName = ClassifierInformation.GetSRCCHName(ch);

            foreach (var item in baseAlgorithm)
            {
                // Count + 1 is the 1-based position that the first new step will take in the
                // advanced list, passed on as the step number.
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, item, advanceAlgorithm.Count + 1, null, previousOutputName));
                // The default T1/R1 step always expands to seven steps (mean, threshold, closing,
                // opening, labeling, division, size filter), so the list is never empty when this
                // line runs.
                previousOutputName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName;
            }

            return advanceAlgorithm;
        }
        /// <summary>
        /// Same expansion as the default version, but applied to a caller-supplied basic algorithm,
        /// with old-to-new output names added to convertDic.
        /// </summary>
        public override ImagingAlgorithm ConvertAdvanceAlgorithm(string objName, int ch, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
        {
            var advanceAlgorithm = new ImagingAlgorithm() { Mode = AlgorithmType.Advance, ClassifierName = basicAlgorithm.ClassifierName };
            string previousOutputName = ClassifierInformation.GetSRCCHName(ch);

            foreach (var item in basicAlgorithm)
            {
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, item, advanceAlgorithm.Count + 1, convertDic, previousOutputName));
                // A step in train mode can yield no advanced steps, so the source name is only
                // advanced once the list holds something to index.
                if (advanceAlgorithm.Count != 0) { previousOutputName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName; }
            }

            return advanceAlgorithm;
        }
        /// <summary>
        /// Expands the setting at index in place and returns the name map through convertDic; the
        /// map exists even when the list is null.
        /// </summary>
        public override void ConvertAdvanceAlgorithm(string objName, ObjectDetectSettingList listObjectDetectSetting, out Dictionary<string, string> convertDic, int index)
        {
            convertDic = new Dictionary<string, string>();
            if (listObjectDetectSetting == null) { return; }

            // index must be valid for the list; the setting's own ReferenceChannel, not a
            // parameter, chooses the first source name.
            var detectSetting = listObjectDetectSetting[index];
            var baseAlgorithm = detectSetting.ImagingAlgorithm;
            var advanceAlgorithm = new ImagingAlgorithm() { Mode = AlgorithmType.Advance, ClassifierName = baseAlgorithm.ClassifierName };
            string previousOutputName = ClassifierInformation.GetSRCCHName(detectSetting.ReferenceChannel);

            foreach (var item in baseAlgorithm)
            {
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, item, advanceAlgorithm.Count + 1, convertDic, previousOutputName));
                if (advanceAlgorithm.Count != 0) { previousOutputName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName; }
            }
            // The basic algorithm of this setting is replaced by the advanced one before output
            // names are rewritten across the list.
            listObjectDetectSetting[index].ImagingAlgorithm = advanceAlgorithm;

            // The whole list and the filled map are handed to ConvertOutputObjectName only after
            // the replacement above.
            ClassifierInformation.ConvertOutputObjectName(listObjectDetectSetting, convertDic);
        }
        private List<ImagingMethod> ConvertAdvanceMethod(string objName, ImagingMethod method, int number, Dictionary<string, string> convertDic, string previousOutputName)
        {
            var returnList = new List<ImagingMethod>();
            // Steps of other classifiers are not expanded here; ReturnOriginalMethod receives the
            // same number and map.
            if (method.MethodName != this.MethodName) { return ReturnOriginalMethod(objName, method, number, convertDic); }

            // The basic step's output name is kept so it can be mapped to the final advanced
            // output below.
            string inputObjectName = method.OutputObjectName;

            // Order matters: defaults first, then the setters bound to this same parameter object,
            // then GetParameter overwrites values and computes the derived ones.
            var parameter = InitParameter();

            var parameterDictionary = SetParameterDictionary(parameter);

            GetParameter(parameter, previousOutputName, parameterDictionary, method.ParameterList, method.MLParameter, method.DeepParameter, method.ExpandDeepParameter);

            // Only WatershedD2 uses the two-image D2 chain; every other method key, including
            // DeepCellMaskD2, goes through SetMethodListBase.
            if (parameter.Method.KeyName != BasicBaseMethod.WatershedD2.ToString())
            {
                SetMethodListBase(returnList, parameter, objName, number);
            }
            else
            {
                // Item1 is the base region name and Item2 the expansion region name; both are null
                // in train mode, and SetMethodListD2 then adds nothing.
                var itemNames = SetFilterImageD2(returnList, parameter, objName, number);
                SetMethodListD2(returnList, parameter, itemNames.Item1, itemNames.Item2, objName, number);
            }

            if (returnList.Count != 0)
            {
                string outputObjectName = returnList[returnList.Count - 1].OutputObjectName;
                // A mapping is recorded only when the name actually changes; Dictionary.Add throws
                // ArgumentException if two basic steps share an output name.
                if (inputObjectName != outputObjectName && convertDic != null) { convertDic.Add(inputObjectName, outputObjectName); }
            }

            return returnList;
        }

        /// <summary>
        /// Emits the preprocessing steps for the chosen method, then, outside train mode, the
        /// common threshold, morphology, labeling, division, edge and size steps. divisionName,
        /// smoothName and noiseName carry the images that these later steps read.
        /// </summary>
        private void SetMethodListBase(List<ImagingMethod> outputList, NuclearClassifierParameter parameter, string objName, int number)
        {
            // PREVIOUSOUTPUT means the output of the step added just before; a branch replaces a
            // name with a concrete output once another step has been appended after it.
            string divisionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            string smoothName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            string noiseName = ImageAnalyzingInformation.PREVIOUSOUTPUT;

            if (parameter.Method.KeyName == BasicBaseMethod.MachineLearning2.ToString())
            {
                // The emphasized image serves as both the smoothing and the noise reference, while
                // division reads the step that comes just before the threshold.
                outputList.Add(GetCellCenterEmphasizingImage(parameter.MaxCellDiameter, parameter.MinCellDistance, parameter.CellRoundnessFactor, objName, parameter.Src, number, outputList.Count()));

                divisionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                smoothName = outputList[outputList.Count - 1].OutputObjectName;
                noiseName = outputList[outputList.Count - 1].OutputObjectName;
            }
            else if (parameter.Method.KeyName == BasicBaseMethod.MachineLearning1.ToString())
            {
                // In train mode ML1 adds no steps at all, and the common block below is skipped
                // too, so the result is empty.
                if (!parameter.IsTrainMode)
                {
                    if (parameter.DivisionMode.KeyName == DivisionMode.Rough3.ToString())
                    {
                        outputList.Add(GetMeanImage(parameter.RemoveNoiseMask, objName, parameter.Src, number, outputList.Count()));
                        noiseName = outputList[outputList.Count - 1].OutputObjectName;
                        // The resolved SoureName is used because the preceding step is now the
                        // noise mean, which PREVIOUSOUTPUT would point to instead of the source
                        // image.
                        outputList.Add(GetMeanImage(parameter.SmoothMask, objName, parameter.SoureName, number, outputList.Count()));
                        smoothName = outputList[outputList.Count - 1].OutputObjectName;
                    }
                    // MLName is the resolved source under Rough3, where mean images come first;
                    // otherwise it is Src, because this is then the first step.
                    outputList.Add(GetMachineLearningImage(parameter.MLParameter, parameter.Ml, objName, parameter.MLName, number, outputList.Count()));
                    outputList.Add(GetPickupRegion(parameter.PickupNumber, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));

                    divisionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                }
            }
            else if (parameter.Method.KeyName == BasicBaseMethod.Threshold1.ToString())
            {
                // Threshold1 thresholds the noise-filtered image under Rough3, or the raw Src
                // otherwise, so no mean step is added outside Rough3.
                if (parameter.DivisionMode.KeyName == DivisionMode.Rough3.ToString())
                {
                    outputList.Add(GetMeanImage(parameter.RemoveNoiseMask, objName, parameter.Src, number, outputList.Count()));
                    divisionName = outputList[outputList.Count - 1].OutputObjectName;
                    noiseName = outputList[outputList.Count - 1].OutputObjectName;
                    outputList.Add(GetMeanImage(parameter.SmoothMask, objName, parameter.SoureName, number, outputList.Count()));
                    smoothName = outputList[outputList.Count - 1].OutputObjectName;
                }
                else
                {
                    divisionName = parameter.Src;
                }
            }
            else if (parameter.Method.KeyName == BasicBaseMethod.DeepCellMask.ToString())
            {
                // DeepCellMask follows the ML1 pattern, with a deep area finder over up to three
                // sources in place of the ML image.
                if (!parameter.IsTrainMode)
                {
                    if (parameter.DivisionMode.KeyName == DivisionMode.Rough3.ToString())
                    {
                        outputList.Add(GetMeanImage(parameter.RemoveNoiseMask, objName, parameter.Src, number, outputList.Count()));
                        noiseName = outputList[outputList.Count - 1].OutputObjectName;
                        outputList.Add(GetMeanImage(parameter.SmoothMask, objName, parameter.SoureName, number, outputList.Count()));
                        smoothName = outputList[outputList.Count - 1].OutputObjectName;
                    }
                    outputList.Add(GetDeepAreaFinderImage(parameter.DeepParameter, parameter.CellDiameter, objName, parameter.Src, parameter.Src2, parameter.Src3,  number, outputList.Count()));
                    outputList.Add(GetPickupRegion(parameter.PickupNumber, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));

                    divisionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                }
            }
            else if (parameter.Method.KeyName != BasicBaseMethod.DeepCellMaskD2.ToString())
            {
                // Reached for every other key except DeepCellMaskD2, including the default T1: a
                // noise mean of the source always precedes the threshold.
                outputList.Add(GetMeanImage(parameter.RemoveNoiseMask, objName, parameter.Src, number, outputList.Count()));
                divisionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                noiseName = outputList[outputList.Count - 1].OutputObjectName;
                if (parameter.DivisionMode.KeyName == DivisionMode.Rough3.ToString())
                {
                    // Under Rough3 the smoothing mean is appended after the noise mean, so
                    // division must name the noise mean explicitly rather than use PREVIOUSOUTPUT.
                    divisionName = outputList[outputList.Count - 1].OutputObjectName;
                    outputList.Add(GetMeanImage(parameter.SmoothMask, objName, parameter.SoureName, number, outputList.Count()));
                    smoothName = outputList[outputList.Count - 1].OutputObjectName;
                }
            }

            // Train mode stops after preprocessing; no threshold or later steps are added.
            if (!parameter.IsTrainMode)
            {
                // The threshold reads divisionName. For T1/R1 this is PREVIOUSOUTPUT, the noise
                // mean just added.
                outputList.Add(GetThresholdMethodInfo(parameter.Method.KeyName, parameter.CellDiameter,
                parameter.DetectFactor, parameter.GrayOffset, parameter.PickupNumber, parameter.UserThreshold, objName,
                divisionName, number, outputList.Count()));

                if (parameter.Method.KeyName != BasicBaseMethod.DeepCellMaskD2.ToString())
                {
                    // Threshold3 skips the closing step and keeps only the opening, both with the
                    // same mask size as the noise mean.
                    if (parameter.Method.KeyName != BasicBaseMethod.Threshold3.ToString())
                    {
                        outputList.Add(GetClosingCircleInfo(parameter.RemoveNoiseMask, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
                    }
                    outputList.Add(GetOpeningCircleInfo(parameter.RemoveNoiseMask, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));

                    if (parameter.DivisionMode.KeyName == DivisionMode.Rough3.ToString())
                    {
                        // Under Rough3, maxima are found on the opened mask against the smoothed
                        // image and then dilated by ExpandCenterSize (cellDiameter / 5), which
                        // gives 4 at the default diameter of 20.
                        outputList.Add(GetFindMaximumImageInfo(objName,
                        ImageAnalyzingInformation.PREVIOUSOUTPUT, smoothName, 0, number, outputList.Count()));
                        outputList.Add(GetDilationCircleInfo(parameter.ExpandCenterSize, objName,
                        ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
                    }

                    outputList.Add(GetLabelingInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));

                    // Rough5 labels the regions but adds no division step; every other mode
                    // divides the labels, using noiseName as the gray image.
                    if (parameter.DivisionMode.KeyName != DivisionMode.Rough5.ToString())
                    {
                        outputList.Add(GetDivisionInfo(parameter.DivisionSize, 0, parameter.SplitRatio,
                            parameter.DivisionMode.KeyName, objName,
                        ImageAnalyzingInformation.PREVIOUSOUTPUT, noiseName, parameter.ExpandGrayOffset, parameter.Iteration, number, outputList.Count()));
                    }
                }
                else
                {
                    // DeepCellMaskD2 replaces the whole morphology, labeling and division sequence
                    // with a single deep cell detector step.
                    outputList.Add(GetDeepCellDetectorImage(parameter.DeepParameter, parameter.CellDiameter, parameter.DetectFactorD3, parameter.SplitFactorD3, parameter.SplitFactorD3Z, objName, parameter.Src, parameter.Src2, parameter.Src3, number, outputList.Count()));
                }

                if (parameter.IsExcludeEdge)
                {
                    outputList.Add(GetExcludeEdgeInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
                }

                // The size filter always ends a non-train chain, so its output becomes the name
                // mapped in convertDic; the default range is 10 to 20000.
                outputList.Add(GetSizeFilterInfo(parameter.Range, objName,
                ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
            }
        }

        /// <summary>
        /// Builds the D2 chain from a base region image and an expansion region image, which are
        /// thresholded at 0, cleaned, labeled and combined by distance expansion. Base and expand
        /// names are tracked separately because their steps interleave, so PREVIOUSOUTPUT is used
        /// only right after the step it should refer to.
        /// </summary>
        internal static void SetMethodListD2(List<ImagingMethod> outputList, IClassifierParameterD2 parameter, string baseItemName, string expandItemName, string objName, int number)
        {
            if (parameter.IsTrainMode) { return; }

            outputList.Add(ClassifierInformation.GetThresholdInfo(0, objName, baseItemName, number, outputList.Count()));
            baseItemName = outputList[outputList.Count - 1].OutputObjectName;
            outputList.Add(ClassifierInformation.GetThresholdInfo(0, objName, expandItemName, number, outputList.Count()));
            expandItemName = outputList[outputList.Count - 1].OutputObjectName;

            // The base is opened and then eroded; the expansion image is closed and then opened,
            // each with RemoveNoiseMask.
            outputList.Add(ClassifierInformation.GetOpeningCircleInfo(parameter.RemoveNoiseMask, objName, baseItemName, number, outputList.Count()));
            outputList.Add(ClassifierInformation.GetErosionCircleInfo(parameter.RemoveNoiseMask, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
            baseItemName = outputList[outputList.Count - 1].OutputObjectName;
            outputList.Add(ClassifierInformation.GetClosingCircleInfo(parameter.RemoveNoiseMask, objName, expandItemName, number, outputList.Count()));
            outputList.Add(ClassifierInformation.GetOpeningCircleInfo(parameter.RemoveNoiseMask, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
            expandItemName = outputList[outputList.Count - 1].OutputObjectName;

            outputList.Add(ClassifierInformation.GetLabelingInfo(objName, baseItemName, number, outputList.Count()));
            baseItemName = outputList[outputList.Count - 1].OutputObjectName;
            outputList.Add(ClassifierInformation.GetLabelingInfo(objName, expandItemName, number, outputList.Count()));
            expandItemName = outputList[outputList.Count - 1].OutputObjectName;

            // With a reference region, the reference labels are first grown inside the base
            // labels, as the cell chain grows them, and that result then becomes the input for
            // the final expansion.
            if (parameter.ReferenceRegion != ImageAnalyzingInformation.REFERENCENONE)
            {
                outputList.Add(ClassifierInformation.GetExpandDistanceImage3DInfo(objName, parameter.ReferenceRegion, baseItemName, parameter.Iteration, number, outputList.Count()));
                baseItemName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            }
            // When a reference region was grown just before, PREVIOUSOUTPUT stands for that grown
            // result; otherwise the labeled base is used directly.
            outputList.Add(GetExpandDistanceImage3DInfo(objName, baseItemName, expandItemName, parameter.Iteration, number, outputList.Count()));

            if (parameter.IsExcludeEdge)
            {
                outputList.Add(GetExcludeEdgeInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
            }

            // Subtracting the reference region applies only when one is set; the flag alone does
            // nothing with REFERENCENONE.
            if (parameter.IsExclusiveOfReferenceRegion && parameter.ReferenceRegion != ImageAnalyzingInformation.REFERENCENONE)
            {
                outputList.Add(GetSubRegion(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, parameter.ReferenceRegion, number, outputList.Count()));
            }

            outputList.Add(GetSizeFilterInfo(parameter.Range, objName,
                ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
        }

        /// <summary>
        /// Adds two deep area finder and pickup pairs: the first gives the base regions from Src,
        /// the second gives the expansion regions from the resolved SoureName with
        /// ExpandDeepParameter.
        /// </summary>
        private Tuple<string, string> SetFilterImageD2(List<ImagingMethod> outputList, IClassifierParameterD2 parameter, string objName, int number)
        {
            // These nulls never reach a step factory, because SetMethodListD2 also returns at once
            // in train mode.
            if (parameter.IsTrainMode) { return new Tuple<string, string>(null, null); }
            string noiseName = ImageAnalyzingInformation.PREVIOUSOUTPUT;

            outputList.Add(ClassifierInformation.GetDeepAreaFinderImage(parameter.DeepParameter, parameter.CellDiameter, objName, parameter.Src, parameter.Src2, parameter.Src3, number, outputList.Count()));
            outputList.Add(ClassifierInformation.GetPickupRegion(parameter.PickupNumber, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));

            string baseItemName = outputList[outputList.Count - 1].OutputObjectName;

            // SoureName is needed because PREVIOUSOUTPUT would now point at the first pickup
            // region rather than the input image.
            outputList.Add(ClassifierInformation.GetDeepAreaFinderImage(parameter.ExpandDeepParameter, parameter.CellDiameter, objName, parameter.SoureName, parameter.Src2, parameter.Src3, number, outputList.Count()));
            outputList.Add(ClassifierInformation.GetPickupRegion(parameter.PickupNumber, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, outputList.Count()));
            noiseName = outputList[outputList.Count - 1].OutputObjectName;

            return new Tuple<string, string>(baseItemName, noiseName);
        }

        private NuclearClassifierParameter InitParameter()
        {
            // Any value not given by the step's entries keeps these defaults. MaxCellDiameter here
            // is always overwritten in GetParameter with 1.2 × CellDiameter.
            return new NuclearClassifierParameter()
            {
                Src = ImageAnalyzingInformation.PREVIOUSOUTPUT,
                Src2 = ImageAnalyzingInformation.REFERENCENONE,
                Src3 = ImageAnalyzingInformation.REFERENCENONE,
                Method = new KeyDataList()
                {
                    KeyName = "T1",
                    Param = new List<IValueData>()
                            {
                                new ValueData<double>()
                                {
                                    Name = "detectFactor",
                                    Value = 1,
                                },
                            }
                },
                CellDiameter = 20,
                DetectFactor = 1,
                DetectFactorD3 = 0.5,
                SplitFactorD3 = 0.25,
                SplitFactorD3Z = 0.5,
                GrayOffset = 50,
                PickupNumber = 1,
                MaxCellDiameter = 10,
                MinCellDistance = 20,
                CellRoundnessFactor = 1d,
                Ml = "ml",
                DivisionMode = new KeyDataList()
                {
                    KeyName = "R1",
                    Param = new List<IValueData>()
                            {
                                new ValueData<double>()
                                {
                                    Name = "splitFactor",
                                    Value = 1,
                                },
                            }
                },
                SplitFactor = 1,
                ExpandGrayOffset = 50,
                Iteration = 3,
                Range = new MinMax<decimal>()
                {
                    Min = 10.0m,
                    Max = 20000.0m,
                },
                UserThreshold = 10,
                IsExcludeEdge = false,
                IsRangeMode = false,
                IsTrainMode = false,
                ReferenceRegion = ImageAnalyzingInformation.REFERENCENONE,
            };
        }

        /// <summary>
        /// Each setter closes over this one parameter object. A key that is missing from the map
        /// makes GetParameter throw KeyNotFoundException, and a value of another type than the cast
        /// makes the setter throw.
        /// </summary>
        private Dictionary<string, Action<IValueData>> SetParameterDictionary(NuclearClassifierParameter parameter)
        {
            return new Dictionary<string, Action<IValueData>>()
            {
                {"src", (item) => parameter.Src = (string)item.ValueObj},
                {"src2", (item) => parameter.Src2 = (string)item.ValueObj},
                {"src3", (item) => parameter.Src3 = (string)item.ValueObj},
                {"method", (item) => parameter.Method = (KeyDataList)item.ValueObj},
                {"cellDiameter", (item) => parameter.CellDiameter = (double)item.ValueObj},
                {"ml", (item) => parameter.Ml = (string)item.ValueObj},
                {"divisionMode", (item) => parameter.DivisionMode = (KeyDataList)item.ValueObj},
                {"range", (item) => parameter.Range = (MinMax<decimal>)item.ValueObj},
                {"iteration", (item) => parameter.Iteration = (int)item.ValueObj},
                {"minGrayOffset", (item) => parameter.UserThreshold = (double)item.ValueObj},
                {"leaveOutEdge", (item) => parameter.IsExcludeEdge = (bool)item.ValueObj},
                {"rangeMode", (item) => parameter.IsRangeMode = (bool)item.ValueObj},
                {"trainMode", (item) => parameter.IsTrainMode = (bool)item.ValueObj},
            };
        }

        /// <summary>
        /// Applies the step's entries, then the method and division sub-entries, copies the ML and
        /// deep settings, and finally derives names and sizes; each stage may overwrite the one
        /// before it.
        /// </summary>
        private void GetParameter(NuclearClassifierParameter parameter, string previousOutputName, Dictionary<string, Action<IValueData>> parameterDic, List<IValueData> parameterList, MLParameter mLParameter, DeepParameter deepParameter, DeepParameter expandDeepParameter)
        {
            foreach (var item in parameterList)
            {
                // Entries are applied in list order, so a repeated name leaves its last value.
                parameterDic[item.Name](item);
            }

            // Method sub-entries are read after the top-level entries, so a method's values
            // replace the defaults for the fields they name.
            GetParameterForMethod(parameter);

            if (mLParameter != null)
            {
                // The feature vector list and class list are cloned and assigned separately onto
                // the cloned parameter.
                parameter.MLParameter = mLParameter.ParameterClone();
                parameter.MLParameter.FeatureVectorList = mLParameter.FeatureVectorList.Clone() as FeatureVectorList;
                parameter.MLParameter.MLClassList = mLParameter.MLClassList.Clone() as MLClassList;
            }

            if (deepParameter != null) { parameter.DeepParameter = deepParameter.Clone(true); }

            if (expandDeepParameter != null) { parameter.ExpandDeepParameter = expandDeepParameter.Clone(true); }

            // This loop runs after the top-level entries, so an iteration inside divisionMode
            // overrides a top-level iteration entry; unknown names throw NotImplementedException.
            foreach (var item in parameter.DivisionMode.Param)
            {
                switch (item.Name)
                {
                    case "splitFactor":
                        parameter.SplitFactor = ((ValueData<double>)item).Value;
                        break;
                    case "expandGrayOffset":
                        parameter.ExpandGrayOffset = ((ValueData<double>)item).Value;
                        break;
                    case "iteration":
                        parameter.Iteration = ((ValueData<int>)item).Value;
                        break;

                    default:
                        throw new NotImplementedException("Unsupported method are included.");
                }
            }

            // Threshold3 forces the expansion gray offset to equal GrayOffset, even if
            // divisionMode gave its own expandGrayOffset.
            if (parameter.Method.KeyName == BasicBaseMethod.Threshold3.ToString()) { parameter.ExpandGrayOffset = parameter.GrayOffset; }
            // Each source left as PREVIOUSOUTPUT is resolved to the chain's current output, so
            // steps that do not directly follow it can still read the input.
            parameter.SoureName = parameter.Src == ImageAnalyzingInformation.PREVIOUSOUTPUT ? previousOutputName : parameter.Src;
            parameter.SoureName2 = parameter.Src2 == ImageAnalyzingInformation.PREVIOUSOUTPUT ? previousOutputName : parameter.Src2;
            parameter.SoureName3 = parameter.Src3 == ImageAnalyzingInformation.PREVIOUSOUTPUT ? previousOutputName : parameter.Src3;
            parameter.MLName = parameter.DivisionMode.KeyName == DivisionMode.Rough3.ToString() ? parameter.SoureName : parameter.Src;
            // With CellDiameter 20 and SplitFactor 1: RemoveNoiseMask 2, SmoothMask 20,
            // ExpandCenterSize 4, SplitRatio 1.0, DivisionSize 40 / 3 ≈ 13.33, MaxCellDiameter 24.
            // A SplitFactor of 0 yields infinite double values rather than an exception.
            parameter.RemoveNoiseMask = parameter.CellDiameter / 10;
            parameter.SmoothMask = parameter.CellDiameter / parameter.SplitFactor;
            parameter.ExpandCenterSize = parameter.CellDiameter / 5;
            parameter.SplitRatio = 1.0d / parameter.SplitFactor;
            parameter.DivisionSize = 2 * parameter.CellDiameter / 3;
            parameter.MaxCellDiameter = parameter.CellDiameter * 1.2;
        }

        /// <summary>
        /// Reads the chosen method's sub-entries into the parameter; each name is cast to a fixed
        /// type, with the two pickup numbers read as int and the rest as double.
        /// </summary>
        private static void GetParameterForMethod(NuclearClassifierParameter parameter)
        {
            foreach (var item in parameter.Method.Param)
            {
                switch (item.Name)
                {
                    case "detectFactor":
                        parameter.DetectFactor = ((ValueData<double>)item).Value;
                        break;
                    case "detectFactorD3":
                        parameter.DetectFactorD3 = ((ValueData<double>)item).Value;
                        break;
                    case "splitFactorD3":
                        parameter.SplitFactorD3 = ((ValueData<double>)item).Value;
                        break;
                    case "splitFactorD3Z":
                        parameter.SplitFactorD3Z = ((ValueData<double>)item).Value;
                        break;
                    case "grayOffset":
                        parameter.GrayOffset = ((ValueData<double>)item).Value;
                        break;
                    case "pickupNumber":
                        parameter.PickupNumber = ((ValueData<int>)item).Value;
                        break;
                    case "pickupNumber2":
                        parameter.PickupNumber2 = ((ValueData<int>)item).Value;
                        break;
                    case "minCellDistance":
                        parameter.MinCellDistance = ((ValueData<double>)item).Value;
                        break;
                    case "cellRoundnessFactor":
                        parameter.CellRoundnessFactor = ((ValueData<double>)item).Value;
                        break;

                    default:
                        // Any sub-entry name outside the cases above stops the whole conversion.
                        throw new NotImplementedException("Unsupported method are included.");
                }
            }
        }
    }
}
