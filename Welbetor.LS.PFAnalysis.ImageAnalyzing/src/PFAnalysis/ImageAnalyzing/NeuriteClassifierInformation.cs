/*
 * Supplies the neurite classifier's default pipeline and turns its single compact neurite step
 * into an explicit chain of image-processing steps. GetDefaultBasicAlgorithm builds one Neurite
 * detection method with fixed parameter values. The three conversion entry points each walk a
 * basic algorithm, hand every method to ConvertAdvanceMethod, and append the returned steps to a
 * new Advance-mode algorithm. ConvertAdvanceMethod starts from InitParameter defaults and
 * overwrites them through the name-to-setter map from SetParameterDictionary via GetParameter. It
 * then chooses steps by detection method, train mode, reference region, skeleton and range flags.
 * When a dictionary is supplied, each replaced output name is recorded against the new final name,
 * and the list-based overload passes those pairs to ConvertOutputObjectName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;

#nullable enable

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// 神経突起のクラスの情報
    /// </summary>
    public class NeuriteClassifierInformation : ClassifierInformation
    {
        /// <summary>
        /// メソッドの名前
        /// </summary>
        private AnalysisMethodName methodName = AnalysisMethodName.Neurite;

        /// <summary>
        /// メソッドの名前
        /// </summary>
        public override AnalysisMethodName MethodName => methodName;

        /// <summary>
        /// クラスの最小参照数
        /// </summary>
        public override int MinimumReferenceCount => 0;

        /// <summary>
        /// 基本設定のデフォルトアルゴリズムを取得します。
        /// アルゴリズムで使用するCellObjectはobjNameとします。
        /// アルゴリズムで使用するCellnucleusはreferenceRegionとします。
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="zTarget">Z位置</param>
        /// <param name="referenceRegion1">参照領域1</param>
        /// <param name="referenceRegion2">参照領域2</param>
        /// <returns>デフォルトアルゴリズム</returns>
        public override ImagingAlgorithm GetDefaultBasicAlgorithm(string objName, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            // The basic algorithm holds exactly one Neurite method, which ConvertAdvanceMethod
            // later expands into the step chain.
            ImagingAlgorithm basicAlgorithm = new ImagingAlgorithm()
            {
                Mode = AlgorithmType.Basic,
                ClassifierName = ClassifierType.Neurite,
            };
            // The output name is objName, "[1]" and the enum name, so objName "Cell" gives
            // "Cell[1]Neurite". Every parameter name must be a key in SetParameterDictionary, and
            // each value's type must match that setter's cast. Here minGrayOffset 10.0 ends up in
            // UserThreshold, and the 10 to 50000 range replaces the 5 to 50000 default from
            // InitParameter.
            basicAlgorithm.Add(
                new ImagingMethod()
                {
                    MethodName = AnalysisMethodName.Neurite,
                    MethodType = AnalysisMethodType.Detecting_subjects,
                    OutputObjectName = $"{objName}[1]{AnalysisMethodName.Neurite}",
                    ParameterList = new List<IValueData>()
                    {
                        new ValueData<string>(){Name = "src",Value = ImageAnalyzingInformation.PREVIOUSOUTPUT},
                        new ValueData<KeyDataList>()
                        { 
                            Name = "method",
                            Value = new KeyDataList()
                            {
                                KeyName = "T1",
                                Param = new List<IValueData>()
                                {
                                    new ValueData<double>(){Name = "detectFactor",Value = 1.0},
                                },
                            },
                        },
                        new ValueData<double>(){Name = "neuriteThickness",Value = 5.0},
                        new ValueData<double>(){Name = "minBranchLength",Value = 3.0},
                        new ValueData<string>(){ Name = "referenceRegion", Value = ImageAnalyzingInformation.REFERENCENONE},
                        new ValueData<MinMax<decimal>>()
                        { 
                            Name = "range",
                            Value = new MinMax<decimal>()
                            {
                                Min = 10.0M,
                                Max = 50000.0M,
                            },
                        },
                        new ValueData<double>(){Name = "minGrayOffset",Value = 10.0},
                        new ValueData<bool>(){Name = "skeleton",Value = true},
                        new ValueData<bool>(){Name = "emphasizeSmallObject",Value = true},
                    },
                });
            return basicAlgorithm;
        }
        
        /// <summary>
        /// 詳細設定のデフォルトアルゴリズムを取得します。
        /// 詳細設定は基本設定のデフォルトアルゴリズムを変換させることで生成します。
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="ch">チャンネル</param>
        /// <param name="zTarget">Z位置</param>
        /// <param name="referenceRegion1">参照領域1</param>
        /// <param name="referenceRegion2">参照領域2</param>
        public override ImagingAlgorithm GetDefaultAdvanceAlgorithm(string objName, int ch, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            // The basic default is built first and then expanded, so the advanced default always
            // carries the same parameter values as the basic one.
            ImagingAlgorithm basicAlgorithm = GetDefaultBasicAlgorithm(objName, zTarget, referenceRegion1, referenceRegion2);

            ImagingAlgorithm advanceAlgorithm = new ImagingAlgorithm()
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName,
            };

            string previousOutputObjectName = ClassifierInformation.GetSRCCHName(ch);
            foreach (var item in basicAlgorithm)
            {
                // number is one more than the count of steps already added, so a second basic
                // method following a ten-step expansion would get number 11. With a null
                // dictionary, no old-to-new output name pairs are recorded for defaults.
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, item, advanceAlgorithm.Count + 1, null, previousOutputObjectName));
                previousOutputObjectName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName;
            }
            return advanceAlgorithm;
        }
        
        /// <summary>
        /// 基本設定のアルゴリズムを変換して詳細設定のアルゴリズムを作成します。
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="ch">チャンネル</param>
        /// <param name="basicAlgorithm">基本設定のアルゴリズム</param>
        /// <param name="convertDic">変換辞書</param>
        /// <returns>変換処理が加わった詳細設定のアルゴリズム</returns>
        public override ImagingAlgorithm ConvertAdvanceAlgorithm(string objName, int ch, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
        {
            // This is the same walk as the default conversion, but every old output name that
            // differs from its expansion's final step name is added to the caller's convertDic.
            ImagingAlgorithm advanceAlgorithm = new ImagingAlgorithm() 
            { 
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName,
            };
            string previousOutputObjectName = ClassifierInformation.GetSRCCHName(ch);

            foreach (var item in basicAlgorithm)
            {
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, item, advanceAlgorithm.Count + 1, convertDic, previousOutputObjectName));
                // If the expansion so far produced no steps, as when a train-mode ML method yields
                // nothing, the channel source name is kept.
                if (advanceAlgorithm.Count > 0)
                {
                    previousOutputObjectName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName;
                }
            }
            return advanceAlgorithm;
        }

        /// <summary>
        /// 基本設定のアルゴリズムを変換して詳細設定のアルゴリズムを作成します。
        /// 基本設定のアルゴリズムはObjectIndexから探索します。
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="listObjectDetectSetting">オブジェクト検出設定リスト</param>
        /// <param name="convertDic">変換辞書</param>
        /// <param name="index">Index</param>
        public override void ConvertAdvanceAlgorithm(string objName, ObjectDetectSettingList listObjectDetectSetting, out Dictionary<string, string> convertDic, int index)
        {
            // The out dictionary is assigned before any exit, so a null list yields an empty
            // dictionary and changes nothing.
            convertDic = new Dictionary<string, string>();
            if(listObjectDetectSetting == null)
            {
                return;
            }

            // index selects the single setting to convert, and its ReferenceChannel supplies the
            // source channel name in place of a ch argument.
            ObjectDetectSetting basicAlgorithmInfo = listObjectDetectSetting[index];
            ImagingAlgorithm basicAlgorithm = basicAlgorithmInfo.ImagingAlgorithm;

            ImagingAlgorithm advanceAlgorithm = new ImagingAlgorithm() 
            { 
                Mode = AlgorithmType.Advance, 
                ClassifierName = basicAlgorithm.ClassifierName, 
            };
            string previousOutputObjectName = ClassifierInformation.GetSRCCHName(basicAlgorithmInfo.ReferenceChannel);

            foreach (var item in basicAlgorithm)
            {
                // Every expanded step is appended, and number keeps counting from the steps
                // already present, as in the other overloads.
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, item, advanceAlgorithm.Count + 1, convertDic, previousOutputObjectName));
            }

            // 詳細設定で作成したものに置き換えます。
            listObjectDetectSetting[index].ImagingAlgorithm = advanceAlgorithm;

            // Converting dictionary about OutputObjectName
            ClassifierInformation.ConvertOutputObjectName(listObjectDetectSetting, convertDic);
        }

        /// <summary>
        /// Expands one basic method into the ordered steps that replace it. number labels the whole
        /// expansion, and the convertList.Count passed to each builder gives a step's position
        /// within it. Most steps read PREVIOUSOUTPUT, the prior step's result, so the order of the
        /// Add calls is the data flow. An explicit output name is captured whenever a later step
        /// must reach back past intervening steps.
        /// </summary>
        private List<ImagingMethod> ConvertAdvanceMethod(string objName, ImagingMethod method, int number, Dictionary<string, string>? convertDic, string previousOutputName)
        {
            // Methods with any other name go to ReturnOriginalMethod together with the dictionary.
            if (method.MethodName != this.MethodName)
            {
                return ReturnOriginalMethod(objName, method, number, convertDic);
            }

            // Kept so it can be compared with the final step's name when the rename is recorded.
            string oldOutputObjectName = method.OutputObjectName;
            List<ImagingMethod> convertList = new List<ImagingMethod>();

            // Parameter
            NeuriteClassifierParameter parameter = InitParameter();
            // These name holders default to PREVIOUSOUTPUT and switch to a specific step's output
            // only in the branches that need a non-adjacent input.
            string subRegionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            string skeletonRegionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            string referenceRegionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            string closingRegionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            Dictionary<string, Action<IValueData>> parameterDic = SetParameterDictionary(parameter);
            // Values carried by the method override the InitParameter defaults, and any setting
            // absent from the method keeps its default.
            GetParameter(parameter, parameterDic, method.ParameterList, method.MLParameter, method.DeepParameter);

            // With the default thickness 5.0, the Gaussian and closing sizes are 2.5 and the
            // erosion and dilation size is 15.0.
            double closeFactor = parameter.NeuriteThickness / 2.0;
            double erosionFactor = parameter.NeuriteThickness * 3.0;

            // KeyName is compared with enum names. "ML" and "AdvancedNeuriteDetector" select the
            // learned detectors, and every other key, such as the default "T1", takes the Gaussian
            // path.
            if (parameter.Method.KeyName == BasicBaseMethod.ML.ToString())
            {
                // トレーニングモードのときは学習済みファイルは保存するが、検出結果を求めないので、RoundingとPickupNumberは省略する。
                if(!parameter.IsTrainMode)
                {
                    // In train mode this branch adds nothing and the later block is skipped too,
                    // so the method returns an empty list and records no rename. The Gaussian
                    // path, by contrast, still adds its steps in train mode.
                    convertList.Add(ClassifierInformation.GetMachineLearningImage(parameter.MLParameter!,parameter.Ml, objName, parameter.Src, number, convertList.Count));
                    // Picks regions from the machine learning output by PickupNumber, which
                    // defaults to 1.
                    convertList.Add(ClassifierInformation.GetPickupRegion(parameter.PickupNumber, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, convertList.Count));
                }

            }
            else if (parameter.Method.KeyName == BasicBaseMethod.AdvancedNeuriteDetector.ToString())
            {
                // トレーニングモードのときは学習済みファイルは保存するが、検出結果を求めないので、RoundingとPickupNumberは省略する。
                if(!parameter.IsTrainMode) 
                {
                    // The deep detector gets the thickness and up to three sources. Src2 and Src3
                    // stay REFERENCENONE when the parameter list omits them.
                    convertList.Add(ClassifierInformation.GetDeepAreaFinderImage(parameter.DeepParameter!, parameter.NeuriteThickness, objName, parameter.Src, parameter.Src2, parameter.Src3, number, convertList.Count));
                    convertList.Add(ClassifierInformation.GetPickupRegion(parameter.PickupNumber, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, convertList.Count));
                }
            }
            else
            {

                // Smooths the source with half the neurite thickness, which is 2.5 for the default
                // 5.0.
                convertList.Add(ClassifierInformation.GetGaussianImage(closeFactor, objName, parameter.Src, number, convertList.Count));

                // When set, the smoothed image is eroded and then dilated by erosionFactor, 15.0
                // for the default thickness. A subtraction step then takes the saved Gaussian
                // output and that dilated result.
                if (parameter.IsEmphasizeSmallObject)
                {
                    // The Gaussian output name is saved because the subtraction needs it after two
                    // more steps have run.
                    subRegionName = convertList[convertList.Count - 1].OutputObjectName;

                    // 二値の縮小化
                    convertList.Add(ClassifierInformation.GetErosionImage(erosionFactor, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, convertList.Count));

                    // 二値の膨張
                    convertList.Add(ClassifierInformation.GetDilationImage(erosionFactor, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, convertList.Count));

                    // 二値の差分
                    convertList.Add(ClassifierInformation.GetSubImage(objName, subRegionName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, convertList.Count));
                }
            }

            // トレーニングモードのときは学習済みファイルは保存するが、検出結果を求めないので、Background backgroundRemove, RoundingとPickupNumberは省略する。
            if(!parameter.IsTrainMode)
            {
                // Thresholds the latest image using the method key, thickness, DetectFactor,
                // GrayOffset, PickupNumber and UserThreshold. UserThreshold is the value read from
                // minGrayOffset.
                convertList.Add(ClassifierInformation.GetThresholdMethodInfo(parameter.Method.KeyName, parameter.NeuriteThickness, parameter.DetectFactor, parameter.GrayOffset, parameter.PickupNumber, parameter.UserThreshold, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, convertList.Count));

                subRegionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                // With a reference region, the threshold output is captured by name because the
                // binarized reference step is added in between. That step's output is kept for the
                // line labeling below.
                if (parameter.ReferenceRegion != ImageAnalyzingInformation.REFERENCENONE)
                {
                    subRegionName = convertList[convertList.Count - 1].OutputObjectName;
                    convertList.Add(ClassifierInformation.GetBinarizeRegion(objName, parameter.ReferenceRegion, number, convertList.Count));
                    referenceRegionName = convertList[convertList.Count - 1].OutputObjectName;
                }

                // 二値化画像を同じサイズの円形フィルタで塗りつぶし
                // 濃い線を円形フィルタのサイズで塗りつぶし、じゃっかん、突起状の線を作る
                convertList.Add(ClassifierInformation.GetClosingCircleInfo(closeFactor, objName, subRegionName, number, convertList.Count));
                // Closing uses half the thickness on the threshold output. Its name is kept
                // because the non-skeleton path labels this closed region later.
                closingRegionName = convertList[convertList.Count - 1].OutputObjectName;

                // Skeleton3D
                convertList.Add(ClassifierInformation.GetSkeleton3DInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, convertList.Count));
                // Pruning by MinBranchLength runs only in skeleton mode and is skipped when the
                // length is 0. With defaults it runs with 3.0.
                if (parameter.IsSkeleton && parameter.MinBranchLength != 0)
                {
                    convertList.Add(ClassifierInformation.GetPruning3DInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, parameter.MinBranchLength, number, convertList.Count));
                }

                subRegionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                // Outside skeleton mode, the skeleton output is captured; it is never pruned here.
                // The closed region is then labeled, and that label's name is held in
                // skeletonRegionName for the final steps.
                if (!parameter.IsSkeleton)
                {
                    subRegionName = convertList[convertList.Count - 1].OutputObjectName;
                    convertList.Add(ClassifierInformation.GetLabelingInfo(objName, closingRegionName, number, convertList.Count));
                    skeletonRegionName = convertList[convertList.Count - 1].OutputObjectName;
                }

                // In skeleton mode the labeling input is the pruned or unpruned skeleton via
                // PREVIOUSOUTPUT. Otherwise it is taken by name, because the closing labeling came
                // after it. A reference region switches this step to line labeling against the
                // binarized reference.
                if (parameter.ReferenceRegion != ImageAnalyzingInformation.REFERENCENONE)
                {
                    convertList.Add(ClassifierInformation.GetLineLabelingInfo(objName, subRegionName, referenceRegionName, number, convertList.Count));
                }
                else
                {
                    convertList.Add(ClassifierInformation.GetLabelingInfo(objName, subRegionName, number, convertList.Count ));
                }

                // Filters the labeled objects by skeleton length using Range, which is 10 to 50000
                // in the basic default.
                convertList.Add(ClassifierInformation.GetSkeletonLengthFilterInfo(parameter.Range, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, convertList.Count));

                subRegionName = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                // Final steps are added only when both range mode and skeleton mode are off; in
                // skeleton mode the length filter is the last step. With defaults the chain has
                // ten steps: Gaussian, erosion, dilation, subtraction, threshold, closing,
                // Skeleton3D, pruning, labeling and length filter.
                if (!parameter.IsRangeMode)
                {
                    // With a reference region, the filtered result is captured by name. A
                    // sub-region step then takes the labeled closed region and the raw
                    // ReferenceRegion name rather than the binarized output, and an expand step
                    // takes the filtered result and that sub-region output.
                    if (!parameter.IsSkeleton && parameter.ReferenceRegion != ImageAnalyzingInformation.REFERENCENONE)
                    {
                        subRegionName = convertList[convertList.Count - 1].OutputObjectName;
                        convertList.Add(ClassifierInformation.GetSubRegion(objName, skeletonRegionName, parameter.ReferenceRegion, number, convertList.Count));
                        convertList.Add(ClassifierInformation.GetExpandRegion3DInfo(objName, subRegionName, ImageAnalyzingInformation.PREVIOUSOUTPUT, number, convertList.Count));
                    }
                    else if (!parameter.IsSkeleton)
                    {
                        // Without a reference region, the expand step takes the filtered result
                        // and the labeled closed region.
                        convertList.Add(ClassifierInformation.GetExpandRegion3DInfo(objName, subRegionName, skeletonRegionName, number, convertList.Count));
                    }
                }
            }

            // Only a non-empty expansion can rename, and its last step's output becomes the
            // method's new output name.
            if(convertList.Count != 0)
            {
                string newOutputObjectName = convertList[convertList.Count - 1].OutputObjectName;
                // Dictionary.Add throws if the same old name is recorded twice in one conversion.
                // Equal names and a null dictionary record nothing.
                if (oldOutputObjectName != newOutputObjectName && convertDic != null)
                {
                    convertDic.Add(oldOutputObjectName, newOutputObjectName);
                }
            }

            return convertList;       
        }

        /// <summary>
        /// 神経突起パラメータの初期化
        /// </summary>
        /// <returns>神経突起パラメータ</returns>
        private NeuriteClassifierParameter InitParameter()
        {
            // These are defaults for every setting that the parameter list or the method's Param
            // may leave out, and any value that arrives from them replaces the default here.
            return new NeuriteClassifierParameter()
            {
                Src = ImageAnalyzingInformation.PREVIOUSOUTPUT,
                Src2 = ImageAnalyzingInformation.REFERENCENONE,
                Src3 = ImageAnalyzingInformation.REFERENCENONE,
                Method = new KeyDataList()
                {
                    KeyName = "T1",
                    Param = new List<IValueData>()
                    {
                        new ValueData<double>(){Name = "detectFactor",Value = 1.0},
                    },
                },
                NeuriteThickness = 5.0,
                MinBranchLength = 3.0,
                DetectFactor = 1.0,
                GrayOffset = 50.0,
                PickupNumber = 1,
                Ml = "ml",
                Range = new MinMax<decimal>
                        { 
                            Min = 5.0M,
                            Max = 50000.0M,
                        },
                UserThreshold = 10.0,
                IsSkeleton = true,
                IsEmphasizeSmallObject = true,
                IsRangeMode = false,
                IsTrainMode = false,
            };
        }

        /// <summary>
        /// パラメータ情報の初期化
        /// </summary>
        /// <param name="parameter">神経突起のパラメータ</param>
        /// <returns>パラメータ情報</returns>
        private Dictionary<string, Action<IValueData>> SetParameterDictionary(NeuriteClassifierParameter parameter)
        {
            // Each setter closes over the given parameter instance, so invoking an entry writes
            // straight into it. Keys are case-sensitive. Each cast must match the stored value's
            // exact type, such as a boxed double for a double setter, or it throws.
            return new Dictionary<string, Action<IValueData>>()
            {
                {"src",item => parameter.Src = (string)item.ValueObj },
                {"src2",item => parameter.Src2 = (string)item.ValueObj },
                {"src3",item => parameter.Src3 = (string)item.ValueObj },
                {"method",item => parameter.Method = (KeyDataList)item.ValueObj },
                {"neuriteThickness",item => parameter.NeuriteThickness = (double)item.ValueObj },
                {"minBranchLength",item => parameter.MinBranchLength = (double)item.ValueObj },
                {"ml",item => parameter.Ml = (string)item.ValueObj },
                {"referenceRegion",item => parameter.ReferenceRegion = (string)item.ValueObj },
                {"range",item => parameter.Range = (MinMax<decimal>)item.ValueObj },
                {"minGrayOffset",item => parameter.UserThreshold = (double)item.ValueObj },
                {"skeleton",item => parameter.IsSkeleton = (bool)item.ValueObj },
                {"emphasizeSmallObject",item => parameter.IsEmphasizeSmallObject = (bool)item.ValueObj },
                {"rangeMode",item => parameter.IsRangeMode = (bool)item.ValueObj },
                {"trainMode",item => parameter.IsTrainMode = (bool)item.ValueObj },
            };
        }

        /// <summary>
        /// パラメータを取得します。
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        /// <param name="parameterDic">パラメータ情報</param>
        /// <param name="parameterList">パラメータリスト</param>
        /// <param name="mLParameter">機械学習情報</param>
        private void GetParameter(NeuriteClassifierParameter parameter, Dictionary<string, Action<IValueData>> parameterDic, List<IValueData> parameterList, MLParameter? mLParameter, DeepParameter? deepParameter)
        {
            foreach (var item in parameterList)
            {
                // A name missing from the setter map makes the indexer throw KeyNotFoundException.
                parameterDic[item.Name].Invoke(item);
            }
            // This runs after the list loop, so Param comes from the supplied "method" entry when
            // there is one. Otherwise it comes from the default T1 list with detectFactor 1.0.
            foreach (IValueData item in parameter.Method.Param)
            {
                switch (item.Name)
                {
                    case "detectFactor":
                        parameter.DetectFactor = ((ValueData<double>)item).Value;
                        break;
                    case "grayOffset":
                        parameter.GrayOffset = ((ValueData<double>)item).Value;
                        break;
                    case "pickupNumber":
                        parameter.PickupNumber = ((ValueData<int>)item).Value;
                        break;
                    default:
                        // Only detectFactor, grayOffset and pickupNumber are accepted inside the
                        // method's Param, and any other name stops the conversion with this
                        // exception.
                        throw new NotImplementedException("Unsupported method are included.");
                }
            }

            if(mLParameter!=null)
            {
                // After ParameterClone, the feature vector list and the class list are replaced by
                // Clone() results of the source's lists.
                parameter.MLParameter = mLParameter.ParameterClone();
                parameter.MLParameter.FeatureVectorList = (FeatureVectorList)mLParameter.FeatureVectorList.Clone();
                parameter.MLParameter.MLClassList = (MLClassList)mLParameter.MLClassList.Clone();
            }

            // When no deep parameter is given, parameter.DeepParameter is not set here.
            if (deepParameter!=null)
            {
                parameter.DeepParameter = deepParameter.Clone(true);
            }
        }
    }
}
