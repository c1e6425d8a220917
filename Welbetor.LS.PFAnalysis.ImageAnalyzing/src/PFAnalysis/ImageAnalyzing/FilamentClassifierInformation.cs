/*
 * Builds and expands filament-extraction classifier settings for the image analysis pipeline. The
 * default basic algorithm holds a single FilamentExtraction step whose parameter list carries
 * every setting. GetDefaultAdvanceAlgorithm and both ConvertAdvanceAlgorithm overloads walk a
 * basic algorithm and pass each step to ConvertAdvanceMethod. That method loads the step's
 * parameters into a FilamentClassifierParameter and emits an ordered chain of filtering,
 * thresholding, region, skeleton, labeling and length-filter steps built by ClassifierInformation
 * helpers. Most steps read the preceding output through PREVIOUSOUTPUT, and ref string variables
 * hold explicit output names wherever a later step must reach further back.
 */
using Welbetor.LS.PFAnalysis.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class FilamentClassifierInformation : ClassifierInformation
    {
        /// <summary>
        /// ConvertAdvanceMethod compares each incoming step's MethodName with this value to decide
        /// whether to expand the step or hand it to ReturnOriginalMethod.
        /// </summary>
        public override AnalysisMethodName MethodName => methodName;
        private AnalysisMethodName methodName = AnalysisMethodName.FilamentExtraction;

        /// <summary>
        /// Returns 0, so this classifier reports that it needs no reference regions.
        /// </summary>
        public override int MinimumReferenceCount => 0;

        /// <summary>
        /// The zTarget and reference-region arguments are not read: both sub-regions default to
        /// REFERENCENONE, and the output name is objName + "[1]" + the method name, e.g. "Cell"
        /// gives "Cell[1]FilamentExtraction".
        /// </summary>
        public override ImagingAlgorithm GetDefaultBasicAlgorithm(string objName, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            ImagingAlgorithm output = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Basic,
                ClassifierName = ClassifierType.Filament,
            };
            // The parameter names here must match the keys in SetParameterDictionary, because
            // GetParameter looks each one up by name. Note that "minGrayOffset" fills
            // UserThreshold, not GrayOffset.
            output.Add(new ImagingMethod
            {
                MethodName = AnalysisMethodName.FilamentExtraction,
                MethodType = AnalysisMethodType.Classification,
                OutputObjectName = objName + "[1]" + AnalysisMethodName.FilamentExtraction.ToString(),
                ParameterList = new List<IValueData>
                {
                    new ValueData<string>{ Name="src", Value=ImageAnalyzingInformation.PREVIOUSOUTPUT },//String(データ入力元)
                    new ValueData<KeyDataList>{ Name="method", Value=new KeyDataList{ KeyName="T1", Param=new List<IValueData>{ new ValueData<double>{ Name="detectFactor", Value=1.0 } } } },//ListString(データの処理方法)(キー：文字列、値：辞書<String,辞書<String,Variant>>)
                    new ValueData<double>{ Name="filamentThickness", Value=2.0 },//Float(フィラメント太さ)
                    new ValueData<double>{ Name="minBranchLength", Value=3.0 },//Float(枝抽出最小幅)
                    new ValueData<string>{ Name="subRegion1", Value=ImageAnalyzingInformation.REFERENCENONE },//String(参照領域１)
                    new ValueData<string>{ Name="subRegion2", Value=ImageAnalyzingInformation.REFERENCENONE },//String(参照領域２)
                    new ValueData<double>{ Name="minGrayOffset", Value=10.0 },//Float(輝度オフセット(最小))
                    new ValueData<MinMax<decimal>>{ Name="range", Value=new MinMax<decimal> { Min=(decimal)5.0, Max=(decimal)50000.0 } },//MinMax(最小_MinMax)（キー：前後データの共通キー、値；特化分類器用パラメータ: 辞書<String,自分で決めていじくっていいデータ型>）
                    new ValueData<bool>{ Name="skeleton", Value=true },//（デフォルトは、この状態）
                    new ValueData<bool>{ Name="emphasizeSmallObject", Value=true },//（デフォルトは、この状態）
                },
            });

            return output;
        }
        /// <summary>
        /// フィラメント型アルゴリズムの取得
        /// </summary>
        /// <returns></returns>
        public override ImagingAlgorithm GetDefaultAdvanceAlgorithm(string objName, int ch, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2)
        {
            // Builds the default basic algorithm and then expands it. No conversion dictionary is
            // passed, so no old-to-new output names are recorded.
            ImagingAlgorithm basicAlgorithm = GetDefaultBasicAlgorithm(objName, zTarget, referenceRegion1, referenceRegion2);
            ImagingAlgorithm advanceAlgorithm = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName,
            };
            string previousOutputName = ClassifierInformation.GetSRCCHName(ch);
            foreach (var item in basicAlgorithm)
            {
                // The number given to each expanded step is one past the count already emitted.
                // The first step gets 1, and if it expands to nine methods, the next step gets 10.
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, item, advanceAlgorithm.Count + 1, null, previousOutputName));
                previousOutputName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName;
            }

            return advanceAlgorithm;
        }

        /// <summary>
        /// フィラメント型アルゴリズムの変換
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="ch"></param>
        /// <param name="basicAlgorithm"></param>
        /// <param name="convertDic"></param>
        /// <returns></returns>
        public override ImagingAlgorithm ConvertAdvanceAlgorithm(string objName, int ch, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic)
        {
            ImagingAlgorithm advanceAlgorithm = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName,
            };
            string previousOutputName = ClassifierInformation.GetSRCCHName(ch);
            foreach (ImagingMethod method in basicAlgorithm)
            {
                advanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, method, advanceAlgorithm.Count + 1, convertDic, previousOutputName));
                previousOutputName = advanceAlgorithm[advanceAlgorithm.Count - 1].OutputObjectName;
            }

            return advanceAlgorithm;
        }

        /// <summary>
        /// 辞書付きのフィラメント高度型分類器クラス
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="listObjectDetectSetting"></param>
        /// <param name="convertDic"></param>
        /// <param name="index"></param>
        public override void ConvertAdvanceAlgorithm(string objName, ObjectDetectSettingList listObjectDetectSetting, out Dictionary<string, string> convertDic, int index)
        {
            // The out dictionary is assigned before the null check, so a null settings list still
            // returns an empty, usable map.
            convertDic = new Dictionary<string, string>();
            if (listObjectDetectSetting == null) { return; }

            // The index must be valid for listObjectDetectSetting. The chain's source channel is
            // taken from this setting's ReferenceChannel.
            ObjectDetectSetting basicDetectSetting = listObjectDetectSetting[index];//基本型
            ImagingAlgorithm basicAlgorithm = basicDetectSetting.ImagingAlgorithm;

            ImagingAlgorithm advcanceAlgorithm = new ImagingAlgorithm
            {
                Mode = AlgorithmType.Advance,
                ClassifierName = basicAlgorithm.ClassifierName,
            };//高度型の作成

            string previousOutputName = ClassifierInformation.GetSRCCHName(basicDetectSetting.ReferenceChannel);
            foreach (ImagingMethod method in basicAlgorithm)
            {
                advcanceAlgorithm.AddRange(ConvertAdvanceMethod(objName, method,
                    advcanceAlgorithm.Count + 1, convertDic, previousOutputName));//実際の変換作業
                previousOutputName = advcanceAlgorithm[advcanceAlgorithm.Count - 1].OutputObjectName;
            }
            // Replaces the basic algorithm in the list with the expanded one, so the conversion
            // changes the caller's settings in place.
            listObjectDetectSetting[index].ImagingAlgorithm = advcanceAlgorithm;
            // Passes the old-to-new output names collected while expanding, so that the list's
            // output object names can be converted to match.
            ClassifierInformation.ConvertOutputObjectName(listObjectDetectSetting, convertDic);

        }


        /// <summary>
        /// フィラメント型アルゴリズムの変換
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="method"></param>
        /// <param name="number"></param>
        /// <param name="convertDic"></param>
        /// <param name="previousOutputName"></param>
        /// <returns></returns>
        private List<ImagingMethod> ConvertAdvanceMethod(string objName, ImagingMethod method, int number, Dictionary<string, string> convertDic
            , string previousOutputName)
        {
            // Only filament steps are expanded; any other step goes through ReturnOriginalMethod
            // with the same number and dictionary.
            if (method.MethodName != this.MethodName)
            {
                return ReturnOriginalMethod(objName, method, number, convertDic);
            }
            // The step's original output name is saved here so it can later be mapped to the name
            // of the last generated step.
            string outputName = method.OutputObjectName;

            List<ImagingMethod> outputList = new List<ImagingMethod>();
            // Starts from InitParameter's defaults, so any setting missing from the parameter list
            // keeps its default value.
            FilamentClassifierParameter filamentParameter = InitParameter();

            string name = ImageAnalyzingInformation.REFERENCENONE;
            string subRegion1Name = ImageAnalyzingInformation.REFERENCENONE;
            string subRegion2Name = ImageAnalyzingInformation.REFERENCENONE;
            string expandName = ImageAnalyzingInformation.REFERENCENONE;

            // The lambdas capture filamentParameter, so invoking them through GetParameter writes
            // straight into that instance. This is why the dictionary must be built from the same
            // object.
            Dictionary<string, Action<IValueData>> parameterDic = SetParameterDictionary(filamentParameter);

            GetParameter(filamentParameter, parameterDic, method.ParameterList, method.MLParameter);

            // The Gaussian uses half the thickness, and erosion and dilation use three times the
            // thickness. For the default basic thickness of 2.0, these are 1.0 and 6.0.
            double gaussianParam = filamentParameter.FilamentThickness / 2.0;
            double erodilationParam = filamentParameter.FilamentThickness * 3;

            // The T4 key skips Gaussian filtering and applies a Laplace of the source (multiplied
            // by -1). Outside training mode it then adds a machine-learning image step and a
            // pickup-region step.
            if (filamentParameter.Method.KeyName == BasicBaseMethod.T4.ToString())
            {
                outputList.Add(ClassifierInformation.GetLaplaceInfo(filamentParameter.FilamentThickness / 2.0, objName, filamentParameter.Src,
                    number, outputList.Count()));
                outputList.Add(ClassifierInformation.GetMulSImageInfo(-1, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                    number, outputList.Count()));
                if (!filamentParameter.IsTrainMode)
                {
                    outputList.Add(ClassifierInformation.GetMachineLearningImage(filamentParameter.MLParameter, filamentParameter.Ml, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                        number, outputList.Count()));
                    outputList.Add(ClassifierInformation.GetPickupRegion(filamentParameter.PickupNumber, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                    number, outputList.Count()));
                }
            }
            else//フィルタを用いの前処理
            {
                // Every key other than T4 starts with a Gaussian blur of the configured source
                // image.
                outputList.Add(ClassifierInformation.GetGaussianImage(gaussianParam, objName, filamentParameter.Src,
                    number, outputList.Count()));
                // name keeps the Gaussian output because the following erosion and dilation
                // replace PREVIOUSOUTPUT. The subtract step pairs the saved blur with the
                // eroded-then-dilated image.
                if (filamentParameter.IsEmphasizeSmallObject)
                {
                    name = outputList[outputList.Count - 1].OutputObjectName;
                    outputList.Add(ClassifierInformation.GetErosionImage(erodilationParam, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                        number, outputList.Count()));
                    outputList.Add(ClassifierInformation.GetDilationImage(erodilationParam, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                        number, outputList.Count()));
                    outputList.Add(ClassifierInformation.GetSubImage(objName, name, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                        number, outputList.Count()));
                }
                // Only T1 adds the Laplace step, at half the thickness and multiplied by -1. Other
                // keys go straight from the filtering steps to the shared thresholding below.
                if (filamentParameter.Method.KeyName == BasicBaseMethod.T1.ToString())//Laplace 実行
                {
                    outputList.Add(ClassifierInformation.GetLaplaceInfo(filamentParameter.FilamentThickness / 2.0, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                        number, outputList.Count()));
                    outputList.Add(ClassifierInformation.GetMulSImageInfo(-1, objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                        number, outputList.Count()));
                }
            }

            //これより下はやることは一緒

            if (!filamentParameter.IsTrainMode)//教師データ作成モードではない場合（通常の実行）
            {
                // In training mode none of the following steps are added, so the chain ends after
                // preprocessing (or after Laplace and multiply for T4).
                AddThresholdMethod(outputList, objName, filamentParameter, number, ref name, ref subRegion1Name, ref subRegion2Name);//閾値取得
                // This must follow AddThresholdMethod, which sets name and the sub-region names
                // that the closing and NOT/AND steps consume. This call then records expandName as
                // the last region before skeletonization.
                AddThresholdTransformMethod(outputList, objName, filamentParameter, number, ref name, ref subRegion1Name, ref subRegion2Name, ref expandName);

                // Labels the skeleton (or the pruned skeleton) produced by
                // AddThresholdTransformMethod.
                outputList.Add(ClassifierInformation.GetLabelingInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                    number, outputList.Count()));//ラベリング
                name = ImageAnalyzingInformation.PREVIOUSOUTPUT;
                // When objects rather than skeletons are wanted, the labeled skeleton's name is
                // kept. The pre-skeleton region in expandName is labeled as well, and expandName
                // is moved to those labels so that the objects can be restored later.
                if (!filamentParameter.IsSkeleton)//苦肉の策
                {
                    // The region-labeling step is appended next, so PREVIOUSOUTPUT would no longer
                    // point at the labeled skeleton. This is why its explicit name is used.
                    name = outputList[outputList.Count - 1].OutputObjectName;//一つ前をラベリングしている
                    outputList.Add(ClassifierInformation.GetLabelingInfo(objName, expandName,//オブジェクトに拡張している
                        number, outputList.Count()));
                    expandName = outputList[outputList.Count - 1].OutputObjectName;
                }

                // Filters the labeled skeleton pieces by skeleton length within Range. With the
                // default Range this keeps lengths from 5 to 50000.
                outputList.Add(ClassifierInformation.GetSkeletonLengthFilterInfo(filamentParameter.Range, objName, name,
                    number, outputList.Count()));//長さの抽出
                // Outside range mode, object output expands the length-filtered skeleton back over
                // the labeled regions in expandName.
                if (!filamentParameter.IsSkeleton && !filamentParameter.IsRangeMode)//オブジェクトを出す場合は、元の領域に戻す
                {
                    outputList.Add(ClassifierInformation.GetExpandRegion3DInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                        expandName, number, outputList.Count()));
                }
            }

            // If the new last name equals the old one, no entry is added. Dictionary.Add throws if
            // two expanded steps share the same original output name.
            if (outputList.Count != 0)
            {
                var output = outputList[outputList.Count - 1].OutputObjectName;
                if (outputName != output && convertDic != null)
                {//初めて高度型に変換する場合、outputNameはnullである。その時に変換辞書に登録すると不具合が発生するのでこの判定を行っている
                    convertDic.Add(outputName, output);
                }
            }
            return outputList;
        }

        /// <summary>
        /// フィラメントの閾値処理を追加します。
        /// </summary>
        /// <param name="outputList">出力リスト</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="paramater">パラメーター</param>
        /// <param name="number">インデックス</param>
        /// <param name="ref_Name">各処理リストの名前（参照渡しで変更してください。）</param>
        /// <param name="ref_SubRegion1Name">各処理リストのsubRegion1名前（参照渡しで変更してください。）</param>
        /// <param name="ref_SubRegion2Name">各処理リストのsubRegion2名前（参照渡しで変更してください。）</param>
        /// <param name="ref_ExpandName">拡張元の領域の名前（参照渡しで変更してください。）</param>
        private void AddThresholdTransformMethod(List<ImagingMethod> outputList, string objName, FilamentClassifierParameter paramater, int number,
            ref string ref_Name, ref string ref_SubRegion1Name, ref string ref_SubRegion2Name, ref string ref_ExpandName)
        {
            // ref_Name is either the threshold output or PREVIOUSOUTPUT. After this, it becomes
            // the closed region that the sub-region masks are applied to.
            outputList.Add(ClassifierInformation.GetClosingCircleInfo(0.1, objName, ref_Name,
                number, outputList.Count()));//closingを行っている部分
            ref_Name = outputList[outputList.Count - 1].OutputObjectName;


            // The inverted binarized sub-region is AND-ed with the closed region, so that
            // sub-region's area is removed. ref_Name is moved to the result so the second mask
            // builds on it.
            if (paramater.SubRegion1 != null && paramater.SubRegion1 != ImageAnalyzingInformation.REFERENCENONE)
            {
                outputList.Add(ClassifierInformation.GetNotImageInfo(objName, ref_SubRegion1Name,
                    number, outputList.Count()));//NOT領域を作成して、
                outputList.Add(ClassifierInformation.GetAndImage(objName, ref_Name, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                    number, outputList.Count()));//infterfaceと結合して領域を作成
                ref_Name = outputList[outputList.Count() - 1].OutputObjectName;
            }

            // This applies the same exclusion for the second sub-region. ref_Name is not moved
            // afterward, because ref_ExpandName takes the last output below.
            if (paramater.SubRegion2 != null && paramater.SubRegion2 != ImageAnalyzingInformation.REFERENCENONE)
            {
                outputList.Add(ClassifierInformation.GetNotImageInfo(objName, ref_SubRegion2Name,
                    number, outputList.Count()));//NOT領域を作成して、
                outputList.Add(ClassifierInformation.GetAndImage(objName, ref_Name, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                    number, outputList.Count()));//infterfaceと結合して領域を作成
            }

            // Captures the final masked region before skeletonization. The caller labels and
            // expands back onto it when objects are requested.
            ref_ExpandName= outputList[outputList.Count - 1].OutputObjectName;
            outputList.Add(ClassifierInformation.GetSkeleton3DInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                number, outputList.Count()));

            // Pruning runs only for skeleton output and only when a nonzero minimum branch length
            // is set.
            if (paramater.IsSkeleton && paramater.MinBranchLength != 0)
            {
                outputList.Add(ClassifierInformation.GetPruning3DInfo(objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                    paramater.MinBranchLength, number, outputList.Count()));
            }

        }

        /// <summary>
        /// フィラメントの閾値処理を追加します。
        /// </summary>
        /// <param name="outputList">出力リスト</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="parameter">パラメーター</param>
        /// <param name="number">インデックス</param>
        /// <param name="ref_Name">各処理リストの名前（参照渡しで変更してください。）</param>
        /// <param name="ref_SubRegion1Name">各処理リストのsubRegion1名前（参照渡しで変更してください。）</param>
        /// <param name="ref_SubRegion2Name">各処理リストのsubRegion2名前（参照渡しで変更してください。）</param>
        private void AddThresholdMethod(List<ImagingMethod> outputList, string objName, FilamentClassifierParameter parameter, int number,
            ref string ref_Name, ref string ref_SubRegion1Name, ref string ref_SubRegion2Name)
        {
            // GrayOffset is doubled before it is passed. For example, the default of 50 becomes
            // 100. PickupNumber and UserThreshold are passed unchanged.
            outputList.Add(ClassifierInformation.GetThresholdMethodInfo(parameter.Method.KeyName,
                parameter.FilamentThickness, parameter.DetectFactor, parameter.GrayOffset * 2, parameter.PickupNumber, parameter.UserThreshold,
                objName, ImageAnalyzingInformation.PREVIOUSOUTPUT,
                number, outputList.Count()));//実際に閾値を取っている部分
            // With no sub-regions, the closing step reads PREVIOUSOUTPUT, which is the threshold
            // result itself.
            ref_Name = ImageAnalyzingInformation.PREVIOUSOUTPUT;
            if (parameter.SubRegion1 != ImageAnalyzingInformation.REFERENCENONE)
            {
                // The binarize step appended next would displace the threshold as the previous
                // output, so its explicit name is captured first.
                ref_Name = outputList[outputList.Count - 1].OutputObjectName;
                outputList.Add(ClassifierInformation.GetBinarizeRegion(objName,
                    parameter.SubRegion1,
                    number, outputList.Count()));//SubRegionを使用している場合、この処理に
                ref_SubRegion1Name = outputList[outputList.Count - 1].OutputObjectName;
            }

            if (parameter.SubRegion2 != ImageAnalyzingInformation.REFERENCENONE)
            {
                // If sub-region 1 was used, ref_Name already holds the threshold name. Otherwise
                // the threshold is still the last step and is captured here.
                if (parameter.SubRegion1 == ImageAnalyzingInformation.REFERENCENONE)
                {
                    ref_Name = outputList[outputList.Count - 1].OutputObjectName;
                }
                outputList.Add(ClassifierInformation.GetBinarizeRegion(objName,
                    parameter.SubRegion2,
                    number, outputList.Count()));//SubRegionを使用している場合、この処理に
                ref_SubRegion2Name = outputList[outputList.Count - 1].OutputObjectName;
            }
        }

        /// <summary>
        /// Default settings used before the step's own parameters are applied. Thickness 5 is used
        /// only if the parameter list does not set filamentThickness.
        /// </summary>
        private FilamentClassifierParameter InitParameter()
        {
            return new FilamentClassifierParameter()
            {
                Src = ImageAnalyzingInformation.PREVIOUSOUTPUT,
                Method = new KeyDataList { KeyName = "T1", Param = new List<IValueData>() { new ValueData<double> { Name = "detectFactor", Value = 1.0 } } },//ListString(データの処理方法)(キー：文字列、値：辞書<String,辞書<String,Variant>>)
                FilamentThickness = 5,
                MinBranchLength = 3,
                DetectFactor = 1.0,
                GrayOffset = 50.0,
                PickupNumber = 1,
                Ml = "ml",
                Range = new MinMax<decimal> { Min = (decimal)5.0, Max = (decimal)50000.0 },
                UserThreshold = 10.0,
                IsSkeleton = true,
                IsEmphasizeSmallObject = true,
                IsRangeMode=false,
                IsTrainMode=false
            };
        }
        /// <summary>
        /// Maps each parameter name to a setter. Each cast requires ValueObj to hold exactly that
        /// type, or an exception is thrown.
        /// </summary>
        private Dictionary<string, Action<IValueData>> SetParameterDictionary(FilamentClassifierParameter parameter)
        {
            return new Dictionary<string, Action<IValueData>>()
            {
                    {"src",item=>parameter.Src=(string)item.ValueObj},
                    {"method",item=>parameter.Method=(KeyDataList)item.ValueObj},
                    {"filamentThickness",item=>parameter.FilamentThickness=(double)item.ValueObj },
                    {"minBranchLength",item=>parameter.MinBranchLength=(double)item.ValueObj},
                    {"subRegion1",item=>parameter.SubRegion1=(string)item.ValueObj },
                    {"subRegion2",item=>parameter.SubRegion2=(string)item.ValueObj },
                    {"ml",item=>parameter.Ml=(string)item.ValueObj },
                    {"range",item=>parameter.Range=(MinMax<decimal>)item.ValueObj },
                    {"minGrayOffset",item=>parameter.UserThreshold=(double)item.ValueObj },
                    {"skeleton",item=>parameter.IsSkeleton=(bool)item.ValueObj },
                    {"emphasizeSmallObject",item=>parameter.IsEmphasizeSmallObject=(bool)item.ValueObj },
                    {"rangeMode",item=>parameter.IsRangeMode=(bool)item.ValueObj},
                    {"trainMode",item=>parameter.IsTrainMode=(bool)item.ValueObj}
            };
        }
        /// <summary>
        /// Fills parameter from the step's list, then from the method key's own list, then copies
        /// the ML settings when they are present.
        /// </summary>
        private void GetParameter(FilamentClassifierParameter parameter,
            Dictionary<string, Action<IValueData>> parameterDic,
            List<IValueData> parameterList, MLParameter mLParameter)
        {

            foreach (IValueData item in parameterList)
            {
                // An item name that is absent from the dictionary makes the indexer throw
                // KeyNotFoundException, so unknown parameters stop the conversion.
                parameterDic[item.Name].Invoke(item);
            }
            // This runs after the first loop because a "method" entry may have replaced Method.
            // Detection settings nested inside the key are unpacked into separate fields.
            foreach (var item in parameter.Method.Param)//Method内に検出感度が入っているためここで更にパラメータの切り分けをする
            {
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
                    // Any nested name other than the three supported ones throws
                    // NotImplementedException.
                    default: throw new NotImplementedException("Unsupported method are included.");
                }
            }
            // The feature vector list and class list are replaced with their own Clone results
            // after ParameterClone, so the parameter holds cloned lists rather than the caller's.
            if (mLParameter != null)
            {
                parameter.MLParameter = mLParameter.ParameterClone() as MLParameter;
                parameter.MLParameter.FeatureVectorList = mLParameter.FeatureVectorList.Clone() as FeatureVectorList;
                parameter.MLParameter.MLClassList = mLParameter.MLClassList.Clone() as MLClassList;
            }
        }
    }
}
