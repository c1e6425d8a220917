/*
 * Builds the ImagingMethod steps that make up a classifier's image-analysis pipeline, and rewires
 * the object names that connect those steps. Concrete subclasses supply the method name, the
 * minimum reference count and the default and conversion algorithms. Each static builder returns a
 * new ImagingMethod whose OutputObjectName joins objName, the sum number + outputListCount and the
 * step's MethodName. Its ParameterList holds input object names under "src"-style keys, plus
 * numeric settings rounded to the decimal places registered in
 * ImageAnalyzingInformation.DetectionValueInfoMap. Steps chain by name: one step's output name
 * becomes a later step's src. ReturnOriginalMethod records old-to-new name pairs when it renames
 * an output, and ConvertOutputObjectName uses such pairs to rewrite matching string parameters
 * across a whole ObjectDetectSettingList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.ImageProcessing;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    /// <summary>
    /// 分類器の情報を保持する基底クラスです
    /// </summary>
    public abstract class ClassifierInformation
    {
        /// <summary>
        /// 分類器を取得します
        /// </summary>
        public abstract AnalysisMethodName MethodName { get; }

        /// <summary>
        /// 分類器に必要な最低基準数を取得します
        /// </summary>
        public abstract int MinimumReferenceCount { get; }

        /// <summary>
        /// 分類器によらず共通となるデフォルトのベーシックアルゴリズム情報を取得します
        /// </summary>
        /// <param name="objName">結果のカテゴリ名</param>
        /// <param name="zTarget">対象ZticのZ情報</param>
        /// <param name="referenceRegion1">Clsファイル指定の参照画像1</param>
        /// <param name="referenceRegion2">Clsファイル指定の参照画像2</param>
        /// <returns>デフォルト値のベーシックアルゴリズム情報</returns>
        public abstract ImagingAlgorithm GetDefaultBasicAlgorithm(string objName, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2);

        /// <summary>
        /// 分類器によらず共通となるデフォルトのアドバンスアルゴリズム情報を取得します
        /// アルゴリズム番号は含まれません。(何度も利用されるため)
        /// </summary>
        /// <param name="objName">結果のカテゴリ名</param>
        /// <param name="ch">先頭のCH番号</param>
        /// <param name="zTarget">対象ZticのZ情報</param>
        /// <param name="referenceRegion1">Clsファイル指定の参照画像1</param>
        /// <param name="referenceRegion2">Clsファイル指定の参照画像2</param>
        /// <returns>デフォルト値のアドバンスアルゴリズム情報</returns>
        public abstract ImagingAlgorithm GetDefaultAdvanceAlgorithm(string objName, int ch, ZTargetEnum zTarget, string referenceRegion1, string referenceRegion2);

        /// <summary>
        /// 分類器によらず共通となるベーシックアルゴリズム情報からアドバンスアルゴリズム情報への変換を行います
        /// </summary>
        /// <param name="objName">結果のカテゴリ名</param>
        /// <param name="ch">先頭のCH番号</param>
        /// <param name="basicAlgorithm">ベーシックアルゴリズム情報</param>
        /// <param name="convertDic">参照オブジェクトの変換情報</param>
        /// <returns>アドバンスアルゴリズム情報</returns>
        public abstract ImagingAlgorithm ConvertAdvanceAlgorithm(string objName, int ch, ImagingAlgorithm basicAlgorithm, Dictionary<string, string> convertDic);

        /// <summary>
        /// オブジェクト検出設定一覧に対してアドバンスアルゴリズム情報への変換を行います
        /// </summary>
        /// <param name="objName">結果のカテゴリ名</param>
        /// <param name="listObjectDetectSetting">オブジェクト検出設定一覧</param>
        /// <param name="convertDic">参照オブジェクトの変換情報</param>
        /// <param name="index">対象インデックス</param>
        public abstract void ConvertAdvanceAlgorithm(string objName, ObjectDetectSettingList listObjectDetectSetting, out Dictionary<string, string> convertDic, int index);

        #region 共用メソッド化している変換処理
        /// <summary>
        /// 分類器におけるオブジェクト情報の変換処理
        /// </summary>
        /// <param name="target">対象画素情報</param>
        /// <param name="method">対象イメージング方法</param>
        /// <returns>入力画像種別</returns>
        public static InputSelectionType GetInputTypeSRCImage(AnalysisObjectValueInfo target, ImagingMethod method)
        {
            // Starts from the target's own default input type. Only the two branches below replace
            // it, so a method without a usable "method" parameter keeps this default.
            InputSelectionType type = target.DefaultInputType;
            // SingleOrDefault returns null when no parameter is named "method" and throws
            // InvalidOperationException when more than one is. A ParameterList must therefore hold
            // at most one entry with that name.
            var param = method.ParameterList.SingleOrDefault(item => item.Name == "method");
            // The type test guards the cast on the next line. A "method" parameter holding any
            // other value type is treated as absent, and the default input type is returned.
            if (param != null && param is Welbetor.LS.PFAnalysis.Model.ValueData<Model.KeyDataList>)
            {
                // KeyName is the selected base method as text. The tests below compare it with the
                // names produced by BasicBaseMethod.ToString(), so a key that differs in case or
                // spelling matches neither branch.
                var key = (param as Welbetor.LS.PFAnalysis.Model.ValueData<Model.KeyDataList>).Value.KeyName;

                // Example: a KeyName of "UserThreshold" selects the blur-filtered image as input.
                // The branches cannot overlap, because a key can equal only one enum member name.
                if (key == BasicBaseMethod.UserThreshold.ToString())
                {
                    type = InputSelectionType.ApplyBlurFilterImage;
                }
                else if (key == BasicBaseMethod.Laplacian.ToString() ||
                    key == BasicBaseMethod.MultiScaleImage.ToString() ||
                    key == BasicBaseMethod.FocusDepthImage.ToString() ||
                    key == BasicBaseMethod.BilateralFilter.ToString() ||
                    key == BasicBaseMethod.ANF.ToString())
                {
                    // Laplacian, MultiScaleImage, FocusDepthImage, BilateralFilter and ANF all
                    // take the smoothed image as input. Any other key, such as "DynamicThreshold",
                    // leaves the default taken from the target unchanged.
                    type = InputSelectionType.ApplySmoothingImage;
                }
            }

            return type;
        }

        /// <summary>
        /// オペレータ出力オブジェクトの入れ替え
        /// </summary>
        /// <param name="listObjectDetectSetting"></param>
        /// <param name="convertDic"></param>
        public static void ConvertOutputObjectName(ObjectDetectSettingList listObjectDetectSetting, Dictionary<string, string> convertDic)
        {
            // i and j count positions in the outer and inner foreach loops, so the write-back can
            // reach the same parameter through the list indexers. Each must advance exactly once
            // per item, at the end of its loop body, or the write lands on the wrong entry.
            int i = 0;
            // Every detection setting in the list is scanned, and every imaging step inside it.
            // Only parameter values are changed; no settings, steps or parameters are added or
            // removed.
            foreach (var od in listObjectDetectSetting)
            {
                // j restarts at 0 for each setting, because it indexes that setting's own
                // ImagingAlgorithm list.
                int j = 0;
                foreach (var method in od.ImagingAlgorithm)
                {
                    // An index loop is used here so that k gives the parameter's position directly
                    // for the write-back through the indexers.
                    for (int k = 0; k < method.ParameterList.Count; k++)
                    {
                        var args = method.ParameterList[k];
                        // Only parameters whose ValueType is string are candidates; numeric,
                        // boolean and range parameters are skipped. Any string parameter is
                        // checked, not only those named src. A value such as "deepEngine" would
                        // also be replaced if convertDic held it as a key.
                        if (args.ValueType != typeof(string))
                        {
                            continue;
                        }
                        // A null string value here makes Dictionary.ContainsKey throw
                        // ArgumentNullException, so every string parameter must be non-null when
                        // this method runs.
                        var s = (string)args.ValueObj;
                        // Each parameter is looked up once, so mappings don't chain: with {"A" →
                        // "B", "B" → "C"}, a parameter holding "A" ends as "B", not "C". A
                        // parameter reporting string ValueType is taken to be a ValueData<string>;
                        // otherwise the as-cast gives null and the assignment throws
                        // NullReferenceException.
                        if (convertDic.ContainsKey(s))
                        {
                            (listObjectDetectSetting[i].ImagingAlgorithm[j].ParameterList[k] as ValueData<string>).Value = convertDic[s];
                        }
                    }
                    // j advances after every step, including steps with no string parameters, so
                    // it stays aligned with the foreach position.
                    j++;
                }
                // i likewise advances once per setting, whether or not anything in that setting
                // was rewritten.
                i++;
            }
        }

        /// <summary>
        /// 入力画像名のために共通で利用するMethodを定義する
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        public static string GetSRCCHName(int ch)
        {
            // Appends the decimal text of ch to the SRCCH constant, so ch 1 and ch 12 give names
            // that differ only in their trailing digits. Building channel input names through this
            // method keeps the text identical wherever those names are compared.
            return ImageAnalyzingInformation.SRCCH + ch.ToString();
        }

        /// <summary>
        /// 2d輪郭抽出 メディアン画像のイメージング情報を取得します
        /// </summary>
        /// <param name="masksize">メディアンマスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetMeanImage(double masksize, string objName, string src, int number, int outputListCount)
        {
            // Each call creates a new ImagingMethod and a new ParameterList. The returned step
            // shares no list with earlier steps and can be edited or renamed on its own.
            ImagingMethod meanMethod = new ImagingMethod();
            // MethodName also supplies the output name suffix and the key for the decimal-places
            // lookup below, so all three must use the same enum member.
            meanMethod.MethodName = AnalysisMethodName.MeanImage;
            meanMethod.MethodType = AnalysisMethodType.Smoothing;
            // Output names follow objName[number + outputListCount]MethodName. For example, "Cell"
            // with number 2 and outputListCount 3 gives "Cell[5]MeanImage". Later steps find this
            // output by that exact string through their "src" parameters.
            meanMethod.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.MeanImage.ToString();
            meanMethod.ParameterList = new List<IValueData>();
            // The input is stored under the key "src". As a string parameter it can later be
            // redirected by ConvertOutputObjectName.
            meanMethod.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // maskSize is rounded to the DecimalPlaces of MeanImage's "maskSize" entry, with
            // midpoints rounded away from zero. With 1 place, 2.25 becomes 2.3 and -2.25 becomes
            // -2.3; with 0 places, 2.5 becomes 3. The cast throws InvalidCastException if that
            // entry is not a NumericValueInfo, and Math.Round throws ArgumentOutOfRangeException
            // for more than 15 places.
            meanMethod.ParameterList.Add(new ValueData<double>
            {
                Name = "maskSize",
                Value = Math.Round(masksize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.MeanImage.ToString()]["maskSize"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return meanMethod;
        }

        /// <summary>
        /// 2d輪郭抽出 ガウシアン画像のイメージング情報を取得します
        /// </summary>
        /// <param name="masksize">ガウシアンマスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetGaussianImage(double masksize, string objName, string src, int number, int outputListCount)
        {
            // Built the same way as GetMeanImage, with Gaussian as the method name, the output
            // suffix and the lookup key. Only the Gaussian entry's decimal places control how
            // maskSize is rounded.
            ImagingMethod gaussMethod = new ImagingMethod();
            gaussMethod.MethodName = AnalysisMethodName.Gaussian;
            // Typed Smoothing, like the mean, MorphologyMinus, erosion, dilation, Laplace and
            // MulSImage builders in this region.
            gaussMethod.MethodType = AnalysisMethodType.Smoothing;
            gaussMethod.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.Gaussian.ToString();
            gaussMethod.ParameterList = new List<IValueData>();
            gaussMethod.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // Example: a maskSize of 4.567 with 2 registered places is stored as 4.57.
            gaussMethod.ParameterList.Add(new ValueData<double>
            {
                Name = "maskSize",
                Value = Math.Round(masksize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.Gaussian.ToString()]["maskSize"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return gaussMethod;
        }

        /// <summary>
        /// 2d輪郭抽出 モルフォロジーマイナス(ThinOut)画像のイメージング情報を取得します
        /// </summary>
        /// <param name="masksize">モルフォロジーマスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetMPeakImage(double masksize, string objName, string src, int number, int outputListCount)
        {
            // Builds a MorphologyMinus step typed Smoothing. Its output suffix is
            // "MorphologyMinus", not the MPeak of the builder's name, so anything looking up this
            // output must use the enum name.
            ImagingMethod mpeakMethod = new ImagingMethod();
            mpeakMethod.MethodName = AnalysisMethodName.MorphologyMinus;
            mpeakMethod.MethodType = AnalysisMethodType.Smoothing;
            mpeakMethod.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.MorphologyMinus.ToString();
            mpeakMethod.ParameterList = new List<IValueData>();
            mpeakMethod.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // Rounded with MorphologyMinus's own "maskSize" entry. That entry is separate from
            // MeanImage's and Gaussian's, so the same input may be stored with a different
            // precision.
            mpeakMethod.ParameterList.Add(new ValueData<double>
            {
                Name = "maskSize",
                Value = Math.Round(masksize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.MorphologyMinus.ToString()]["maskSize"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            // Adds a third parameter, "isRoundZero", set to true for every step this builder
            // returns; callers cannot change it through this method.
            mpeakMethod.ParameterList.Add(new ValueData<bool> { Name = "isRoundZero", Value = true });
            return mpeakMethod;
        }

        /// <summary>
        /// 21d輪郭抽出 機械学習イメージング方法の結果情報を取得します
        /// </summary>
        /// <param name="mLParameter">機械学習決め打ちパラメータ</param>
        /// <param name="ml">機械学習結果入力オブジェクト名</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetMachineLearningImage(MLParameter mLParameter, string ml, string objName, string src, int number, int outputListCount)
        {
            // Builds a MachineLearning step typed DeepLearning. This is the only builder in this
            // class that uses that MethodType.
            ImagingMethod bgMethod = new ImagingMethod();
            bgMethod.MethodName = AnalysisMethodName.MachineLearning;
            bgMethod.MethodType = AnalysisMethodType.DeepLearning;
            bgMethod.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.MachineLearning.ToString();
            bgMethod.ParameterList = new List<IValueData>();
            // There are two string inputs: "src" for the image and "ml" for the other input
            // object. Both are string parameters, so both can be renamed by
            // ConvertOutputObjectName.
            bgMethod.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            bgMethod.ParameterList.Add(new ValueData<string> { Name = "ml", Value = ml });

            // With a null mLParameter, nothing here assigns MLParameter, so the step keeps
            // whatever value a new ImagingMethod starts with.
            if (mLParameter != null)
            {
                // ParameterClone supplies the base copy. The two lists on it are then replaced
                // separately with the results of their own Clone calls.
                bgMethod.MLParameter = mLParameter.ParameterClone();
                // Clone returns object, so its result is cast with as: if that result is not a
                // FeatureVectorList, the property becomes null instead of throwing. A null
                // FeatureVectorList or MLClassList on the input makes this line or the next throw
                // NullReferenceException, so both must be set whenever mLParameter is given.
                bgMethod.MLParameter.FeatureVectorList = mLParameter.FeatureVectorList.Clone() as FeatureVectorList;
                bgMethod.MLParameter.MLClassList = mLParameter.MLClassList.Clone() as MLClassList;
            }
            return bgMethod;
        }

        /// <summary>
        /// 21d輪郭抽出 セル中心強調方法の結果情報を取得します
        /// </summary>
        /// <param name="maxCellDiameter">最大セル径</param>
        /// <param name="minCellDistance">セル間最小距離</param>
        /// <param name="cellRoundnessFactor">セル円形度しきい値</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetCellCenterEmphasizingImage(double maxCellDiameter, double minCellDistance, double cellRoundnessFactor, string objName, string src, int number, int outputListCount)
        {
            // Builds a CellCenterEmphasizing step from three numeric settings. Each setting is
            // rounded with its own entry under CellCenterEmphasizing.
            ImagingMethod bgMethod = new ImagingMethod();
            bgMethod.MethodName = AnalysisMethodName.CellCenterEmphasizing;
            bgMethod.MethodType = AnalysisMethodType.Smoothing;
            bgMethod.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.CellCenterEmphasizing.ToString();
            bgMethod.ParameterList = new List<IValueData>();
            bgMethod.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // Each value is rounded with the entry named like its key. A map lacking any of the
            // three keys makes the lookup fail before the step is returned.
            bgMethod.ParameterList.Add(new ValueData<double>
            {
                Name = "maxCellDiameter",
                Value = Math.Round(maxCellDiameter, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.CellCenterEmphasizing.ToString()]["maxCellDiameter"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            bgMethod.ParameterList.Add(new ValueData<double>
            {
                Name = "minCellDistance",
                Value = Math.Round(minCellDistance, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.CellCenterEmphasizing.ToString()]["minCellDistance"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            // Example: a cellRoundnessFactor of 0.125 with 2 registered places becomes 0.13, since
            // the midpoint rounds away from zero.
            bgMethod.ParameterList.Add(new ValueData<double>
            {
                Name = "cellRoundnessFactor",
                Value = Math.Round(cellRoundnessFactor, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.CellCenterEmphasizing.ToString()]["cellRoundnessFactor"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return bgMethod;
        }

        /// <summary>
        /// 2.2d輪郭抽出 DEEPエリアファインダー情報を取得します
        /// </summary>
        /// <param name="deepParameter">DEEPパラメータ情報</param>
        /// <param name="cellDiameter">セル径</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src1">入力オブジェクト名</param>
        /// <param name="src2">入力オブジェクト名</param>
        /// <param name="src3">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetDeepAreaFinderImage(DeepParameter deepParameter, double cellDiameter, string objName, string src1, string src2, string src3, int number, int outputListCount)
        {
            // Builds a DeepCellFinderArea step with three inputs stored as "src", "src2" and
            // "src3". The first input uses the plain "src" key, as the single-input builders do.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.DeepCellFinderArea;
            method.MethodType = AnalysisMethodType.Smoothing;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.DeepCellFinderArea.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src1 });
            method.ParameterList.Add(new ValueData<string> { Name = "src2", Value = src2 });
            method.ParameterList.Add(new ValueData<string> { Name = "src3", Value = src3 });
            // deepEngine and paramKey are stored with values equal to their own names, not caller
            // input. As string parameters they would also be rewritten if convertDic held those
            // strings as keys.
            method.ParameterList.Add(new ValueData<string> { Name = "deepEngine", Value = "deepEngine" });
            method.ParameterList.Add(new ValueData<string> { Name = "paramKey", Value = "paramKey" });
            // cellDiameter is stored under "size" exactly as given, without the decimal-places
            // rounding that most numeric settings here receive.
            method.ParameterList.Add(new ValueData<double> { Name = "size", Value = cellDiameter });
            // A null deepParameter leaves DeepParameter at its initial value. Otherwise the step
            // holds what Clone(true) returns, not the caller's reference.
            if (deepParameter != null)
            {
                method.DeepParameter = deepParameter.Clone(true);
            }

            return method;
        }

        /// <summary>
        /// 3d侵食情報を取得します
        /// </summary>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetErosionImage(double maskSize, string objName, string src, int number, int outputListCount)
        {
            // Erosion and the dilation builder after it differ only in MethodName. Both are typed
            // Smoothing and take src plus a maskSize rounded by their own map entry.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.ErosionImage;
            method.MethodType = AnalysisMethodType.Smoothing;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.ErosionImage.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // Example: with 0 registered places, a maskSize of 3.5 becomes 4 and 2.4 becomes 2.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "maskSize",
                Value = Math.Round(maskSize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.ErosionImage.ToString()]["maskSize"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 3d膨張情報を取得します
        /// </summary>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetDilationImage(double maskSize, string objName, string src, int number, int outputListCount)
        {
            // Counterpart of GetErosionImage. Passing the erosion step's OutputObjectName as src
            // here chains the two steps by name.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.DilationImage;
            method.MethodType = AnalysisMethodType.Smoothing;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.DilationImage.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "maskSize",
                Value = Math.Round(maskSize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.DilationImage.ToString()]["maskSize"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 3d減算情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src1">入力オブジェクト名1</param>
        /// <param name="src2">入力オブジェクト名2</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetSubImage(string objName, string src1, string src2, int number, int outputListCount)
        {
            // Subtraction takes two inputs under "src1" and "src2" and has no numeric settings.
            // The deep builders use "src" and "src2" instead, so two-input keys differ between
            // builders.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.Subtraction;
            method.MethodType = AnalysisMethodType.Smoothing;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.Subtraction.ToString();
            method.ParameterList = new List<IValueData>();
            // src1 and src2 are stored in the order passed; the builder neither compares nor
            // reorders them.
            method.ParameterList.Add(new ValueData<string> { Name = "src1", Value = src1 });
            method.ParameterList.Add(new ValueData<string> { Name = "src2", Value = src2 });
            return method;
        }

        /// <summary>
        /// 3d2階微分を取得します
        /// </summary>
        /// <param name="maskSize">マスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetLaplaceInfo(double maskSize, string objName, string src, int number, int outputListCount)
        {
            // Builds a Laplace step typed Smoothing, with src and a rounded maskSize. This is the
            // same shape as the mean and Gaussian steps, but with its own lookup key.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.Laplace;
            method.MethodType = AnalysisMethodType.Smoothing;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.Laplace.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "maskSize",
                Value = Math.Round(maskSize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.Laplace.ToString()]["maskSize"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 3d被写界深度を取得します
        /// </summary>
        /// <param name="mulS">被写界深度</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetMulSImageInfo(double mulS, string objName, string src, int number, int outputListCount)
        {
            // MulSImage stores its single setting under the key "value" and rounds it with the
            // "value" entry, not the "maskSize" key the neighbouring filters use.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.MulSImage;
            method.MethodType = AnalysisMethodType.Smoothing;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.MulSImage.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "value",
                Value = Math.Round(mulS, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.MulSImage.ToString()]["value"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 3d閾値情報を取得します
        /// </summary>
        /// <param name="threshold">閾値</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetThresholdTruncation(double threshold, string objName, string src, int number, int outputListCount)
        {
            // MethodName and output suffix are OtsuThreshold, and MethodType is Smoothing.
            // GetThresholdInfo further down produces a Threshold step typed Binarization instead.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.OtsuThreshold;
            method.MethodType = AnalysisMethodType.Smoothing;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.OtsuThreshold.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // threshold is rounded with OtsuThreshold's "threshold" entry, which is a separate map
            // key from the one GetThresholdInfo uses.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "threshold",
                Value = Math.Round(threshold, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.OtsuThreshold.ToString()]["threshold"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 4d画素反転情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetNotImageInfo(string objName, string src, int number, int outputListCount)
        {
            // BitWiseNot takes one input and no settings. It is typed MorphologyGradation, as is
            // BitWiseAnd below.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.BitWiseNot;
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.BitWiseNot.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            return method;
        }

        /// <summary>
        /// 4d画素AND情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src1">入力オブジェクト名</param>
        /// <param name="src2">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetAndImage(string objName, string src1, string src2, int number, int outputListCount)
        {
            // BitWiseAnd combines "src1" and "src2" and, like GetSubImage, carries no numeric
            // parameters.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.BitWiseAnd;
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.BitWiseAnd.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src1", Value = src1 });
            method.ParameterList.Add(new ValueData<string> { Name = "src2", Value = src2 });
            return method;
        }

        /// <summary>
        /// 4d値内情報を取得します
        /// </summary>
        /// <param name="pixelValue">値内（閾値として利用されます）</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetPickupRegion(int pixelValue, string objName, string src, int number, int outputListCount)
        {
            // Builds a PixelRange step whose int pixelValue is stored as given, with no rounding
            // lookup, so any int, including a negative one, passes through unchanged.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.PixelRange;
            method.MethodType = AnalysisMethodType.Smoothing;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.PixelRange.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<int>
            {
                Name = "pixelValue",
                Value = pixelValue
            });
            return method;
        }

        /// <summary>
        /// 4d双方値内情報を取得します
        /// </summary>
        /// <param name="pixelValue">双方値内（閾値として利用されます1）</param>
        /// <param name="pixelValue2">双方値内（閾値として利用されます2）</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetDualPickupRegion(int pixelValue, int pixelValue2, string objName, string src, int number, int outputListCount)
        {
            // DualPixelRange stores two ints as "pixelValue1" and "pixelValue2". The first key is
            // pixelValue1 even though its argument is named pixelValue. No ordering between the
            // two values is enforced.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.DualPixelRange;
            method.MethodType = AnalysisMethodType.Smoothing;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.DualPixelRange.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<int>
            {
                Name = "pixelValue1",
                Value = pixelValue
            });
            method.ParameterList.Add(new ValueData<int>
            {
                Name = "pixelValue2",
                Value = pixelValue2
            });
            return method;
        }

        /// <summary>
        /// 4d2値化情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetBinarizeRegion(string objName, string src, int number, int outputListCount)
        {
            // Binarize is the simplest Binarization step, with only a src input and no settings.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Binarization;
            method.MethodName = AnalysisMethodName.Binarize;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.Binarize.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            return method;
        }

        /// <summary>
        /// 2d輪郭抽出 閾値法画像のイメージング情報を取得します
        /// </summary>
        /// <param name="methodName">閾値法名</param>
        /// <param name="masksize">閾値法に必要なマスクサイズ</param>
        /// <param name="detectFactor">閾値法に必要な検出係数</param>
        /// <param name="grayOffset">画素オフセット</param>
        /// <param name="userThreshold">ユーザー閾値</param>
        /// <param name="pickupNumber">循環係数（暗・明）</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetThresholdMethodInfo(string methodName, double masksize, double detectFactor, double grayOffset, int pickupNumber, double userThreshold, string objName, string src, int number, int outputListCount)
        {
            // Dispatches on the text of methodName against BasicBaseMethod member names.
            // DynamicThreshold and GradThreshold both produce a DynamicThreshold step.
            if (methodName == BasicBaseMethod.DynamicThreshold.ToString() || methodName == BasicBaseMethod.GradThreshold.ToString())
            {
                // The mask size is doubled before rounding, so a masksize of 3 arrives as 6 and
                // 2.5 as 5. detectFactor and userThreshold pass through and are rounded in the
                // helper.
                return GetDynamicThresholdInfo(masksize * 2, detectFactor, userThreshold, objName, src, number, outputListCount);
            }
            else if (methodName == BasicBaseMethod.ThresholdSigma.ToString())
            {
                // ThresholdSigma receives the reciprocal of detectFactor as its ratio: 2 gives 0.5
                // and 4 gives 0.25. A detectFactor of 0 gives positive infinity under double
                // division, and Math.Round returns that unchanged instead of throwing.
                return GetThresholdSigmaInfo(1 / detectFactor, userThreshold, objName, src, number, outputListCount);
            }
            else if (methodName == BasicBaseMethod.Threshold.ToString() || methodName == BasicBaseMethod.OstuThreshold.ToString())
            {
                // Threshold and OstuThreshold both become a plain Threshold step with grayOffset
                // as the threshold. masksize, detectFactor, pickupNumber and userThreshold are not
                // used on this path.
                return GetThresholdInfo(grayOffset, objName, src, number, outputListCount);
            }
            else if (methodName == BasicBaseMethod.UserThreshold.ToString())
            {
                // UserThreshold uses pickupNumber minus one as the threshold, so pickupNumber 1
                // gives 0 and 3 gives 2. The int result converts implicitly to double.
                return GetThresholdInfo(pickupNumber - 1, objName, src, number, outputListCount);
            }
            else if (methodName == BasicBaseMethod.Laplacian.ToString() ||
                methodName == BasicBaseMethod.MultiScaleImage.ToString() ||
                methodName == BasicBaseMethod.FocusDepthImage.ToString())
            {
                // These three method names always get threshold 0, whatever numeric arguments are
                // passed.
                return GetThresholdInfo(0, objName, src, number, outputListCount);
            }
            // Any other name reaches this throw, including BilateralFilter and ANF. Callers must
            // pass only the names handled above.
            throw new System.NotImplementedException("Unsupported method are included.");
        }

        /// <summary>
        /// 5d動的閾値法イメージング情報を取得します
        /// </summary>
        /// <param name="masksize">マスクサイズ</param>
        /// <param name="detectFactor">検出係数</param>
        /// <param name="userThreshold">ユーザー定義数</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        private static ImagingMethod GetDynamicThresholdInfo(double masksize, double detectFactor, double userThreshold, string objName, string src, int number, int outputListCount)
        {
            // Private helper reached only from GetThresholdMethodInfo, so the mask size that
            // arrives here has already been doubled.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Binarization;
            method.MethodName = AnalysisMethodName.DynamicThreshold;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.DynamicThreshold.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // maskSize takes its decimal places from MeanImage's "maskSize" entry. Changing that
            // entry in the map also changes how this value is rounded.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "maskSize",
                Value = Math.Round(masksize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.MeanImage.ToString()]["maskSize"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            // thresholdFactor and userThreshold are each rounded with their own DynamicThreshold
            // entries. Parameter order is src, maskSize, thresholdFactor, userThreshold.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "thresholdFactor",
                Value = Math.Round(detectFactor, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.DynamicThreshold.ToString()]["thresholdFactor"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "userThreshold",
                Value = Math.Round(userThreshold, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.DynamicThreshold.ToString()]["userThreshold"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 5d2σ法画像のイメージング情報を取得します
        /// </summary>
        /// <param name="detectFactor">検出係数</param>
        /// <param name="userThrshold">ユーザー定義数</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        private static ImagingMethod GetThresholdSigmaInfo(double detectFactor, double userThrshold, string objName, string src, int number, int outputListCount)
        {
            // Private helper reached from GetThresholdMethodInfo with the reciprocal already
            // taken, so detectFactor here is the ratio, not the caller's original factor.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Binarization;
            method.MethodName = AnalysisMethodName.ThresholdSigma;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.ThresholdSigma.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // userThreshold is stored as given, with no rounding lookup, and is added before
            // ratio.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "userThreshold",
                Value = userThrshold
            });
            // ratio is rounded with ThresholdSigma's "ratio" entry. Example: 1/3 = 0.333… becomes
            // 0.33 with 2 places.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "ratio",
                Value = Math.Round(detectFactor, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.ThresholdSigma.ToString()]["ratio"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 5d画素別化法画像のイメージング情報を取得します
        /// </summary>
        /// <param name="grayOffset">画素別化数</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetThresholdInfo(double grayOffset, string objName, string src, int number, int outputListCount)
        {
            // Public, and shared by three branches of GetThresholdMethodInfo. The value named
            // grayOffset is whatever threshold that branch chose: grayOffset, pickupNumber - 1 or
            // 0.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Binarization;
            method.MethodName = AnalysisMethodName.Threshold;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.Threshold.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // Rounded with the Threshold "threshold" entry. With 0 places, a threshold of 127.5
            // becomes 128.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "threshold",
                Value = Math.Round(grayOffset, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.Threshold.ToString()]["threshold"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 5d円オープニング情報を取得します
        /// </summary>
        /// <param name="masksize">マスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns>イメージング情報</returns>
        public static ImagingMethod GetOpeningCircleInfo(double masksize, string objName, string src, int number, int outputListCount)
        {
            // The four circle morphology builders (opening, closing, erosion, dilation) share one
            // shape: MorphologyGradation type, a src input, and a rounded setting keyed by their
            // own MethodName.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.MethodName = AnalysisMethodName.OpeningCircle;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.OpeningCircle.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // The key here is "size", not "maskSize", even though the argument is named masksize.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size",
                Value = Math.Round(masksize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.OpeningCircle.ToString()]["size"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 5d円クロージング情報を取得します
        /// </summary>
        /// <param name="masksize">マスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetClosingCircleInfo(double masksize, string objName, string src, int number, int outputListCount)
        {
            // Same as GetOpeningCircleInfo, but with ClosingCircle as name, suffix and lookup key.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.MethodName = AnalysisMethodName.ClosingCircle;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.ClosingCircle.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size",
                Value = Math.Round(masksize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.ClosingCircle.ToString()]["size"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 5d円侵食情報を取得します
        /// </summary>
        /// <param name="masksize">マスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetErosionCircleInfo(double masksize, string objName, string src, int number, int outputListCount)
        {
            // ErosionCircle uses its own map entry. If that entry's DecimalPlaces differs, the
            // same input is rounded differently here than in the Smoothing-typed GetErosionImage.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.MethodName = AnalysisMethodName.ErosionCircle;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.ErosionCircle.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size",
                Value = Math.Round(masksize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.ErosionCircle.ToString()]["size"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 5d円膨張情報を取得します
        /// </summary>
        /// <param name="masksize">マスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetDilationCircleInfo(double masksize, string objName, string src, int number, int outputListCount)
        {
            // Last of the four circle builders; size is rounded with the DilationCircle entry.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.MethodName = AnalysisMethodName.DilationCircle;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.DilationCircle.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size",
                Value = Math.Round(masksize, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.DilationCircle.ToString()]["size"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 5d各画素最大情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src1">入力オブジェクト名</param>
        /// <param name="src2">入力オブジェクト名</param>
        /// <param name="size">膨張最大サイズ</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetFindMaximumImageInfo(string objName, string src1, string src2, double size, int number, int outputListCount)
        {
            // FindMaximumImage takes src1, src2 and a size rounded by its own entry. Its argument
            // list puts objName before the inputs and size, unlike the filter builders, which take
            // the numeric setting first, so check positions when calling.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.MethodName = AnalysisMethodName.FindMaximumImage;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.FindMaximumImage.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src1", Value = src1 });
            method.ParameterList.Add(new ValueData<string> { Name = "src2", Value = src2 });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size",
                Value = Math.Round(size, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.FindMaximumImage.ToString()]["size"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 5d輪郭最大情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="size1">膨張サイズ</param>
        /// <param name="size2">膨張サイズ(無視される)</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetFindMaximumDistanceInfo(string objName, string src, double size1, double size2, int number, int outputListCount)
        {
            // FindMaximumDistance stores both size1 and size2, each rounded with its own entry
            // under FindMaximumDistance, in that order after src.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.MethodName = AnalysisMethodName.FindMaximumDistance;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.FindMaximumDistance.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size1",
                Value = Math.Round(size1, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.FindMaximumDistance.ToString()]["size1"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size2",
                Value = Math.Round(size2, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.FindMaximumDistance.ToString()]["size2"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 5d細線化情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetSkeleton3DInfo(string objName, string src, int number, int outputListCount)
        {
            // Skeletonization takes only src. Its output suffix is "Skeletonization", not the
            // Skeleton3D of the builder's name.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.MethodName = AnalysisMethodName.Skeletonization;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.Skeletonization.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            return method;
        }

        /// <summary>
        /// 5d枝刈り情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="length">枝刈り長さ</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetPruning3DInfo(string objName, string src, double length, int number, int outputListCount)
        {
            // length is stored under its own key and rounded with Pruning3D's "length" entry; with
            // 0 places, 4.5 becomes 5.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.MorphologyGradation;
            method.MethodName = AnalysisMethodName.Pruning3D;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.Pruning3D.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "length",
                Value = Math.Round(length, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.Pruning3D.ToString()]["length"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 6d単純ラベリング情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetLabelingInfo(string objName, string src, int number, int outputListCount)
        {
            // Labeling is typed Labeling and needs only src.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Labeling;
            method.MethodName = AnalysisMethodName.Labeling;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.Labeling.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            return method;
        }

        /// <summary>
        /// 6d単純ラベリング情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="root">根が含まれているラベリングを有するオブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetLineLabelingInfo(string objName, string src, string root, int number, int outputListCount)
        {
            // LineLabeling adds a "root" string input next to src. Because root is a string
            // parameter, ConvertOutputObjectName renames it just like src.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Labeling;
            method.MethodName = AnalysisMethodName.LineLabeling;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.LineLabeling.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<string> { Name = "root", Value = root });
            return method;
        }

        /// <summary>
        /// 7d DEEPセル検出器情報を取得します
        /// </summary>
        /// <param name="deepParameter">DEEPパラメータ情報</param>
        /// <param name="cellDiameter">セル径</param>
        /// <param name="detectFactorD3">検出係数D3</param>
        /// <param name="splitFactorD3">X・Y分割比率D3</param>
        /// <param name="splitFactorD3Z">Z方向分割比率D3Z</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src1">入力オブジェクト名</param>
        /// <param name="src2">入力オブジェクト名</param>
        /// <param name="src3">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetDeepCellDetectorImage(DeepParameter deepParameter, double cellDiameter, double detectFactorD3, double splitFactorD3, double splitFactorD3Z, string objName, string src1, string src2, string src3, int number, int outputListCount)
        {
            // Builds a DeepCellDetector step typed Labeling. It has the same three inputs and
            // literal deepEngine/paramKey values as GetDeepAreaFinderImage, plus three factors.
            ImagingMethod method = new ImagingMethod();
            method.MethodName = AnalysisMethodName.DeepCellDetector;
            method.MethodType = AnalysisMethodType.Labeling;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.DeepCellDetector.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src1 });
            method.ParameterList.Add(new ValueData<string> { Name = "src2", Value = src2 });
            method.ParameterList.Add(new ValueData<string> { Name = "src3", Value = src3 });
            method.ParameterList.Add(new ValueData<string> { Name = "deepEngine", Value = "deepEngine" });
            method.ParameterList.Add(new ValueData<string> { Name = "paramKey", Value = "paramKey" });
            // size, detectFactor, splitFactor and splitFactorZ are all stored exactly as given,
            // with no rounding. The argument names end in D3, but the keys do not.
            method.ParameterList.Add(new ValueData<double> { Name = "size", Value = cellDiameter });
            method.ParameterList.Add(new ValueData<double> { Name = "detectFactor", Value = detectFactorD3 });
            method.ParameterList.Add(new ValueData<double> { Name = "splitFactor", Value = splitFactorD3 });
            method.ParameterList.Add(new ValueData<double> { Name = "splitFactorZ", Value = splitFactorD3Z });
            // Same cloning rule as the area finder: only a non-null deepParameter is copied,
            // through Clone(true).
            if (deepParameter != null)
            {
                method.DeepParameter = deepParameter.Clone(true);
            }

            return method;
        }

        /// <summary>
        /// 7d偏差情報を取得します
        /// </summary>
        /// <param name="size1">中央マスク</param>
        /// <param name="size2">周辺マスク</param>
        /// <param name="spritFactor">中央分率</param>
        /// <param name="divisionMode">分割モード区別</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="expandArea">中央値オブジェクト名</param>
        /// <param name="expandGrayOffset">リコンストラクション閾値</param>
        /// <param name="iteration">繰り返し回数</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetDivisionInfo(double size1, double size2, double spritFactor, string divisionMode, string objName, string src, string expandArea, double expandGrayOffset, int iteration, int number, int outputListCount)
        {
            // Dispatches on the text of divisionMode against DivisionMode member names. Each mode
            // uses a different subset of the arguments.
            if (divisionMode == DivisionMode.CalcRegion.ToString())
            {
                // CalcRegion multiplies size1 by spritFactor before rounding, so size1 10 and
                // spritFactor 0.5 give 5, while size2 passes unscaled. expandArea,
                // expandGrayOffset and iteration are ignored.
                return GetSegmentRegionInfo(size1 * spritFactor, size2, objName, src, number, outputListCount);
            }
            else if (divisionMode == DivisionMode.CalcRegionMorphologically.ToString())
            {
                // CalcRegionMorphologically applies the same scaling to size1 and also passes
                // iteration through.
                return GetSegmentRegionMorphologicallyInfo(size1 * spritFactor, size2, iteration, objName, src, number, outputListCount);
            }
            else if (divisionMode == DivisionMode.ExpandRegion.ToString())
            {
                // ExpandRegion mode produces a step through GetExpandImage3DInfo, using
                // expandArea, expandGrayOffset and iteration. size1, size2 and spritFactor are
                // unused.
                return GetExpandImage3DInfo(objName, src, expandArea, expandGrayOffset, iteration, number, outputListCount);
            }
            // Any mode other than the three above throws NotImplementedException.
            throw new System.NotImplementedException("Unsupported division mode are included.");
        }

        /// <summary>
        /// 7d海風抽出情報を取得します
        /// </summary>
        /// <param name="size1">広域マスクサイズ</param>
        /// <param name="size2">中央マスクサイズ</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetSegmentRegionInfo(double size1, double size2, string objName, string src, int number, int outputListCount)
        {
            // SegmentRegion is typed Division and stores size1 and size2, each rounded with its
            // own entry.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Division;
            method.MethodName = AnalysisMethodName.SegmentRegion;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.SegmentRegion.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // When reached from GetDivisionInfo, size1 is already scaled, so rounding comes after
            // scaling. Example: 5 × 0.25 = 1.25 becomes 1.3 with 1 place.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size1",
                Value = Math.Round(size1, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.SegmentRegion.ToString()]["size1"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size2",
                Value = Math.Round(size2, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.SegmentRegion.ToString()]["size2"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            return method;
        }

        /// <summary>
        /// 7d海風抽出形態学情報を取得します
        /// </summary>
        /// <param name="size1">拡張抽出マスクサイズ</param>
        /// <param name="size2">核抽出マスクサイズ</param>
        /// <param name="iteration">再構成方法での繰り返し回数</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetSegmentRegionMorphologicallyInfo(double size1, double size2, int iteration, string objName, string src, int number, int outputListCount)
        {
            // Like GetSegmentRegionInfo, plus an int "iteration" stored as given. Its rounding
            // entries are looked up under SegmentRegionMorphologically, separately from
            // SegmentRegion's.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Division;
            method.MethodName = AnalysisMethodName.SegmentRegionMorphologically;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.SegmentRegionMorphologically.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size1",
                Value = Math.Round(size1, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.SegmentRegionMorphologically.ToString()]["size1"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "size2",
                Value = Math.Round(size2, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.SegmentRegionMorphologically.ToString()]["size2"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            method.ParameterList.Add(new ValueData<int>
            {
                Name = "iteration",
                Value = iteration
            });
            return method;
        }

        /// <summary>
        /// 7d面積拡張情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="expandArea">拡張中央値オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetExpandRegion3DInfo(string objName, string src, string expandArea, int number, int outputListCount)
        {
            // ExpandRegion takes src and an expandArea object name, both string parameters, plus a
            // "mode" flag.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Division;
            method.MethodName = AnalysisMethodName.ExpandRegion;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.ExpandRegion.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<string> { Name = "expandArea", Value = expandArea });
            // mode is always true from this builder and from the two expand builders after it.
            method.ParameterList.Add(new ValueData<bool>
            {
                Name = "mode",
                Value = true
            });
            return method;
        }

        /// <summary>
        /// 7d面積距離拡張情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="expandArea">拡張中央値オブジェクト名</param>
        /// <param name="iteration">繰り返し回数</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetExpandDistanceImage3DInfo(string objName, string src, string expandArea, int iteration, int number, int outputListCount)
        {
            // Same as GetExpandRegion3DInfo, plus an int iteration stored unrounded between
            // expandArea and mode.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Division;
            method.MethodName = AnalysisMethodName.ExpandDistanceImage;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.ExpandDistanceImage.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<string> { Name = "expandArea", Value = expandArea });
            method.ParameterList.Add(new ValueData<int>
            {
                Name = "iteration",
                Value = iteration
            });
            method.ParameterList.Add(new ValueData<bool>
            {
                Name = "mode",
                Value = true
            });
            return method;
        }

        /// <summary>
        /// 7d拡張抽出情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="expandArea">拡張中央値オブジェクト名</param>
        /// <param name="expandGrayOffset">リコンストラクション閾値</param>
        /// <param name="iteration">繰り返し回数</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetExpandImage3DInfo(string objName, string src, string expandArea, double expandGrayOffset, int iteration, int number, int outputListCount)
        {
            // Adds a threshold, rounded with ExpandImage3D's "threshold" entry, to the expandArea,
            // iteration and mode parameters. This is the step GetDivisionInfo builds for
            // ExpandRegion mode.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Division;
            method.MethodName = AnalysisMethodName.ExpandImage3D;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.ExpandImage3D.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<string> { Name = "expandArea", Value = expandArea });
            // expandGrayOffset is stored under the key "threshold", not under its argument name.
            method.ParameterList.Add(new ValueData<double>
            {
                Name = "threshold",
                Value = Math.Round(expandGrayOffset, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.ExpandImage3D.ToString()]["threshold"]).DecimalPlaces, MidpointRounding.AwayFromZero)
            });
            method.ParameterList.Add(new ValueData<int>
            {
                Name = "iteration",
                Value = iteration
            });
            method.ParameterList.Add(new ValueData<bool>
            {
                Name = "mode",
                Value = true
            });
            return method;
        }

        /// <summary>
        /// 7d域内抽出情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="subImage">依存するオブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetSubRegion(string objName, string src, string subImage, int number, int outputListCount)
        {
            // SubRegion takes two object names, src and subImage, and no numeric settings. Both
            // names can be renamed by ConvertOutputObjectName.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Division;
            method.MethodName = AnalysisMethodName.SubRegion;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.SubRegion.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<string> { Name = "subImage", Value = subImage });
            return method;
        }

        /// <summary>
        /// 7d端起遮蔽情報を取得します
        /// </summary>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetExcludeEdgeInfo(string objName, string src, int number, int outputListCount)
        {
            // ExcludeEdge is typed Division and needs only src.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.Division;
            method.MethodName = AnalysisMethodName.ExcludeEdge;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.ExcludeEdge.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            return method;
        }

        /// <summary>
        /// 8d面積計測情報を取得します
        /// </summary>
        /// <param name="range">面積範囲</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetSizeFilterInfo(MinMax<decimal> range, string objName, string src, int number, int outputListCount)
        {
            // SizeFilter is typed ObjectMeasuring and holds a decimal range instead of a double
            // setting.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.ObjectMeasuring;
            method.MethodName = AnalysisMethodName.SizeFilter;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.SizeFilter.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            // A new MinMax is built from the rounded bounds rather than storing the caller's range
            // instance. Both bounds use the same "range" entry, and decimal rounding accepts 0 to
            // 28 places. Min and Max are not compared, so a reversed range is stored reversed.
            // Example with 1 place: Min 10.25 becomes 10.3, and Max 99.95 becomes 100.0.
            method.ParameterList.Add(new ValueData<MinMax<decimal>>
            {
                Name = "range",
                Value = new MinMax<decimal>
                {
                    Min = Math.Round(range.Min, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.SizeFilter.ToString()]["range"]).DecimalPlaces, MidpointRounding.AwayFromZero),
                    Max = Math.Round(range.Max, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.SizeFilter.ToString()]["range"]).DecimalPlaces, MidpointRounding.AwayFromZero)
                }
            });
            return method;
        }

        /// <summary>
        /// 8d線長計測情報を取得します
        /// </summary>
        /// <param name="range">線長範囲</param>
        /// <param name="objName">オブジェクト名</param>
        /// <param name="src">入力オブジェクト名</param>
        /// <param name="number">番号</param>
        /// <param name="outputListCount">アルゴリズムリストのカウント</param>
        /// <returns></returns>
        public static ImagingMethod GetSkeletonLengthFilterInfo(MinMax<decimal> range, string objName, string src, int number, int outputListCount)
        {
            // Same range handling as GetSizeFilterInfo, with SkeletonLengthFilter's "range" entry
            // deciding the places.
            ImagingMethod method = new ImagingMethod();
            method.MethodType = AnalysisMethodType.ObjectMeasuring;
            method.MethodName = AnalysisMethodName.SkeletonLengthFilter;
            method.OutputObjectName = objName + "[" + (number + outputListCount) + "]" + AnalysisMethodName.SkeletonLengthFilter.ToString();
            method.ParameterList = new List<IValueData>();
            method.ParameterList.Add(new ValueData<string> { Name = "src", Value = src });
            method.ParameterList.Add(new ValueData<MinMax<decimal>>
            {
                Name = "range",
                Value = new MinMax<decimal>
                {
                    Min = Math.Round(range.Min, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.SkeletonLengthFilter.ToString()]["range"]).DecimalPlaces, MidpointRounding.AwayFromZero),
                    Max = Math.Round(range.Max, ((NumericValueInfo)ImageAnalyzingInformation.DetectionValueInfoMap[AnalysisMethodName.SkeletonLengthFilter.ToString()]["range"]).DecimalPlaces, MidpointRounding.AwayFromZero)
                }
            });
            return method;
        }
        #endregion

        /// <summary>
        /// オリジナル画素用のメソッドオブジェクトを準備する
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="method"></param>
        /// <param name="number"></param>
        /// <param name="convertDic"></param>
        /// <returns></returns>
        protected List<ImagingMethod> ReturnOriginalMethod(string objName, ImagingMethod method, int number, Dictionary<string, string> convertDic)
        {
            // The incoming name is saved first, because the method object is renamed in place. The
            // saved value becomes the key recorded in convertDic.
            string tmp = method.OutputObjectName;
            // Names in SkipOutputObjectName (the FLOATIMAGE, BINARYIMAGE, BEFOREIMAGE, AFTERIMAGE,
            // WORKINGDATA and FEATUREVALUE constants) keep their name. The set is an instance
            // field, so a subclass can change it per object.
            if (!SkipOutputObjectName.Contains(tmp))
            {
                // Other names become objName[number]MethodName, using number alone rather than
                // number + outputListCount. Example: objName "Cell", number 3 and MethodName
                // Labeling give "Cell[3]Labeling".
                method.OutputObjectName = objName + "[" + number + "]" + method.MethodName.ToString();
            }
            // A pair is recorded only when the name actually changed and a dictionary was given; a
            // null convertDic renames without recording anything. Pairs take the form
            // ConvertOutputObjectName reads: old name as key, new name as value.
            if (tmp != method.OutputObjectName && convertDic != null)
            {
                // Dictionary.Add throws ArgumentException if the old name is already a key. Two
                // steps with the same incoming output name must not both be renamed through one
                // dictionary.
                convertDic.Add(tmp, method.OutputObjectName);
            }
            // Returns the caller's own method object, now possibly renamed, wrapped in a new
            // one-item list.
            return new List<ImagingMethod> { method };
        }

        /// <summary>
        /// 出力オブジェクト名をアルゴリズム情報をもって変更を適用しない物一覧
        /// </summary>
        protected HashSet<string> SkipOutputObjectName = new HashSet<string>
        {
            ImageAnalyzingInformation.FLOATIMAGE,
            ImageAnalyzingInformation.BINARYIMAGE,
            ImageAnalyzingInformation.BEFOREIMAGE,
            ImageAnalyzingInformation.AFTERIMAGE,
            ImageAnalyzingInformation.WORKINGDATA,
            ImageAnalyzingInformation.FEATUREVALUE
        };
    }
}
