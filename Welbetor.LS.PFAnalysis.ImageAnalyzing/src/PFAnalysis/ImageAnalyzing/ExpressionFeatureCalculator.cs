/*
 * Compiles an expression feature into its own application domain, keeps what is needed to call it
 * and later unload it, and rewrites expression text between three forms: the stored ValueN form, a
 * caption form for display, and compilable source. Compile creates an AppDomain with a random
 * name, builds an ExpressionFeatureCompiler inside it, and unwraps the returned handle into an
 * IExpression proxy. Dispose unloads that domain, which releases the in-memory assembly. The three
 * text methods all run on ReplaceExpression, which keeps the expression as a list of segments,
 * each flagged as still replaceable or already substituted, so text inserted by one replacement is
 * never matched by a later one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Text;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class ExpressionFeatureCalculator : IDisposable
    {
        /// <summary>
        /// 数式特徴量をコンパイル
        /// </summary>
        /// <param name="featureInfo"></param>
        /// <returns></returns>
        public static ExpressionFeatureCalculator Compile(ExpressionFeatureInfo featureInfo)
        {
            // ret is declared outside the try so that a failure after construction can still
            // unload the domain that was created.
            ExpressionFeatureCalculator ret = null;

            try
            {
                ret = new ExpressionFeatureCalculator();

                ret.Domain = AppDomain.CreateDomain(new Random().Next(Int32.MaxValue).ToString());
                Type compilerType = typeof(ExpressionFeatureCompiler);
                // CreateInstanceAndUnwrap builds the compiler inside the new domain. Because
                // ExpressionFeatureCompiler derives from MarshalByRefObject, this variable is a
                // proxy, and DoCompile runs in that domain together with the assembly it
                // generates.
                ExpressionFeatureCompiler compiler = (ExpressionFeatureCompiler)ret.Domain.CreateInstanceAndUnwrap(compilerType.Assembly.FullName, compilerType.FullName);
                ret.Handle = compiler.DoCompile(featureInfo);
                // Unwrapping the handle gives a proxy to the generated Expression object; calls
                // through Instance cross into the child domain.
                ret.Instance = (IExpression)ret.Handle.Unwrap();
            }
            catch
            {
                // On any failure, including the compile-error exception from DoCompile, the partly
                // built calculator unloads its domain and the original exception is rethrown with
                // its stack intact.
                if (ret != null)
                {
                    ret.Dispose();
                }

                throw;
            }

            return ret;
        }

        /// <summary>
        /// 数式キャプションを取得
        /// </summary>
        /// <param name="featureInfo"></param>
        /// <param name="nameToCaptionDic"></param>
        /// <returns></returns>
        public static string GetExpressionCaption(ExpressionFeatureInfo featureInfo, Dictionary<string, string> nameToCaptionDic)
        {
            // 置換対象の文字列と数式引数を取得
            string expression = featureInfo.Expression;
            List<FeatureInfo> referenceFeatureInfoList = featureInfo.FeatureInfoList;

            // 置換
            var replaceStringList = new List<Tuple<string, bool>>() { new Tuple<string, bool>(expression, true) };

            // Walks the argument list from the last index down so that longer names are replaced
            // first. With 12 arguments, Value12, Value11 and Value10 are substituted before
            // Value1, so Value1 can no longer match the front of Value12, because that text
            // already sits in a flagged segment.
            for (int i = referenceFeatureInfoList.Count - 1; i >= 0; i--)
            {
                if (replaceStringList.Count == 0) { break; }

                var referenceFeatureInfo = referenceFeatureInfoList[i];
                if (!referenceFeatureInfo.FeatureType.HasValue && !referenceFeatureInfo.GroupFunction.HasValue) { continue; } // 数式特徴量に渡される引数には含まれていない。

                // The name is the list position plus one, the same numbering the compiler uses, so
                // a skipped entry leaves a gap rather than shifting the later names.
                string targetString = ExpressionFeatureCompiler.propertyPrefix + (i + 1).ToString();
                // Throws KeyNotFoundException when the target object name has no entry in
                // nameToCaptionDic.
                string replaceString = referenceFeatureInfo.ToCaption(nameToCaptionDic[referenceFeatureInfo.TargetObjectName]);

                ReplaceExpression(ref replaceStringList, targetString, replaceString);
            }

            // Joining all segments in order, substituted or not, gives the final text.
            var sb = new StringBuilder();
            foreach (var replaceString in replaceStringList)
            {
                sb.Append(replaceString.Item1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 数式・数式特徴量の引数情報をキャプションから置換して取得する
        /// </summary>
        /// <param name="featureInfo"></param>
        /// <param name="captionToFeatureInfoList"></param>
        /// <returns></returns>
        public static Tuple<string, List<FeatureInfo>> GetExpressionAndParameterFromCaption(ExpressionFeatureInfo featureInfo, List<Tuple<string, FeatureInfo>> captionToFeatureInfoList)
        {
            // キャプションから置換対象を長い順にソート（1023, 120を240にしてしまう対応）
            var sortedCaptionToFeatureInfoList = from feature in captionToFeatureInfoList
                                                 orderby feature.Item1.Length descending
                                                 select feature;

            // 置換
            var replaceStringList = new List<Tuple<string, bool>>() { new Tuple<string, bool>(featureInfo.ExpressionCaption, true) };
            // Holds only the captions that were actually found; each one's position plus one is
            // its ValueN number, so numbering follows the longest-first order, not the input
            // order. If AreaMean and Area both occur, AreaMean becomes Value1 and Area becomes
            // Value2.
            var replacedFeatureInfoList = new List<FeatureInfo>();
            foreach (var featureTuple in sortedCaptionToFeatureInfoList)
            {
                // Stops early once no segment is left.
                if (replaceStringList.Count == 0) { break; }

                string targetString = featureTuple.Item1;
                string replaceString = ExpressionFeatureCompiler.propertyPrefix + (replacedFeatureInfoList.Count + 1).ToString();

                // A caption that is absent from the text adds no entry, so the next caption found
                // takes the same number.
                if (ReplaceExpression(ref replaceStringList, targetString, replaceString))
                {
                    replacedFeatureInfoList.Add(featureTuple.Item2);
                }
            }

            var sb = new StringBuilder();
            foreach (var replaceString in replaceStringList)
            {
                sb.Append(replaceString.Item1);
            }

            return new Tuple<string, List<FeatureInfo>>(sb.ToString(), replacedFeatureInfoList);
        }

        /// <summary>
        /// 数式ソースコードを取得
        /// </summary>
        /// <param name="featureInfo"></param>
        /// <param name="changeDic"></param>
        /// <returns></returns>
        public static string GetExpressionSourceCode(ExpressionFeatureInfo featureInfo, Dictionary<string, string> changeDic)
        {
            var replaceStringList = new List<Tuple<string, bool>>() { new Tuple<string, bool>(featureInfo.Expression, true) };

            // Longest keys go first, so with keys Value1 and Value12 the whole of Value12 is
            // replaced before Value1 could match its first six characters.
            foreach (var replacePair in changeDic.OrderByDescending(item => item.Key.Length))
            {
                if (replaceStringList.Count == 0) { break; }

                ReplaceExpression(ref replaceStringList, replacePair.Key, replacePair.Value);
            }

            var sb = new StringBuilder();
            foreach (var replaceString in replaceStringList)
            {
                sb.Append(replaceString.Item1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// 置換
        /// </summary>
        /// <param name="replaceStringList"></param>
        /// <param name="target"></param>
        /// <param name="replaceVal"></param>
        /// <returns></returns>
        private static bool ReplaceExpression(ref List<Tuple<string, bool>> replaceStringList, string target, string replaceVal)
        {
            // Splits every still-replaceable segment on target and rebuilds the list with
            // replaceVal, marked non-replaceable, between the pieces; segments already substituted
            // are copied as they are, and empty pieces are dropped. For [("Value1+Value2", true)]
            // with target Value1 and replaceVal A, the split gives "" and "+Value2", which
            // produces [("A", false), ("+Value2", true)] and returns true.
            bool hit = false;

            var replacedList = new List<Tuple<string, bool>>();
            foreach (var replaceString in replaceStringList)
            {
                if (replaceString.Item2)
                {
                    string[] splittedString = replaceString.Item1.Split(new string[] { target }, StringSplitOptions.None);

                    if (splittedString[0] != "")
                    {
                        replacedList.Add(new Tuple<string, bool>(splittedString[0], true));
                    }

                    for (int i = 1; i < splittedString.Length; i++)
                    {
                        replacedList.Add(new Tuple<string, bool>(replaceVal, false));
                        if (splittedString[i] != "")
                        {
                            replacedList.Add(new Tuple<string, bool>(splittedString[i], true));
                        }

                        // hit becomes true when at least one occurrence is found in any segment.
                        hit = true;
                    }
                }
                else
                {
                    replacedList.Add(replaceString);
                }
            }

            replaceStringList = replacedList; // ※割り当てがないと処理が伝播しない。

            return hit;
        }



        #region プロパティ

        /// <summary>
        /// The child domain that holds the compiler and the compiled expression. UnloadDomain sets
        /// it to null once it has been handled, so a second call does nothing.
        /// </summary>
        private AppDomain domain;
        public AppDomain Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        /// <summary>
        /// The handle returned by DoCompile, wrapping the Expression object created in the child
        /// domain.
        /// </summary>
        private ObjectHandle handle;
        public ObjectHandle Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        private IExpression instance;
        public IExpression Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        #endregion


        #region Public関数

        /// <summary>
        /// 作成したアプリケーションドメインをアンロードする
        /// </summary>
        /// <remarks>
        /// アンロードに失敗した場合は参照のみを解除する
        /// </remarks>
        public void UnloadDomain()
        {
            // Exceptions from AppDomain.Unload other than CannotUnloadAppDomainException propagate
            // and leave domain set.
            if (domain != null)
            {
                try
                {
                    //アンロード
                    AppDomain.Unload(domain);
                    domain = null;
                }
                catch (CannotUnloadAppDomainException)
                {
                    //アンロード失敗時は参照解除のみ
                    domain = null;
                }
            }
        }

        #endregion


        #region スレッド処理メソッド

        /// <summary>
        /// Only the domain is released; Handle and Instance keep their references, which then point
        /// into the unloaded domain.
        /// </summary>
        public void Dispose()
        {
            //Unloadによる強制解除
            UnloadDomain();

            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
