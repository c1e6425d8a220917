/*
 * Runs inside the child domain created by ExpressionFeatureCalculator.Compile and turns an
 * ExpressionFeatureInfo into a compiled, callable Expression object. DoCompile builds C# source
 * through CreateSource. CreateSource declares one typed array per used argument via
 * CreateCastValue and inserts the formula converted by ConvertExpression into a per-element loop.
 * DoCompile then compiles the source in memory against the assemblies listed by GetAssemblies. The
 * generated class implements IExpression and derives from MarshalByRefObject, so the ObjectHandle
 * handed to the parent domain unwraps to a proxy. The instance's nameSpace value ties the
 * generated namespace to the type name looked up after compilation.
 */
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Text;
using System.CodeDom.Compiler;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.ImageAnalyzing
{
    public class ExpressionFeatureCompiler : MarshalByRefObject
    {
        /// <summary>
        /// Prefix for argument names in stored expressions and in generated code: argument N,
        /// counted from 1, is written ValueN. ExpressionFeatureCalculator builds the same names.
        /// </summary>
        public const string propertyPrefix = "Value";

        /// <summary>
        /// コンパイラに使用する数式内の「数学関数（初期化値：.NET.Mathで定義されているメソッド））」
        /// </summary>
        private enum MathFunction
        {
            /// <summary>
            /// The member names, through their ToString text, are the function names written in
            /// expressions.
            /// </summary>
            Exp, LN, Log10, Sqrt, Pow
        }

        /// <summary>
        /// Each entry rewrites calls of one function into a System.Math call by plain text
        /// replacement of the name plus its opening parenthesis. Exp(, Log10(, Sqrt( and Pow( gain
        /// a Math. prefix, while LN( becomes Math.Log(, the natural logarithm.
        /// </summary>
        private static Dictionary<MathFunction, Func<String, String>> funcReplaceDic = new Dictionary<MathFunction, Func<string, string>>()
            {
                { MathFunction.Exp,     (expression) => expression.Replace(MathFunction.Exp+"(", "Math." + MathFunction.Exp+"(") },
                { MathFunction.LN,      (expression) => expression.Replace(MathFunction.LN+"(", "Math.Log(") },
                { MathFunction.Log10,   (expression) => expression.Replace(MathFunction.Log10+"(", "Math." + MathFunction.Log10+"("  ) },
                { MathFunction.Sqrt,    (expression) => expression.Replace(MathFunction.Sqrt+"(", "Math." + MathFunction.Sqrt+"(") },
                { MathFunction.Pow,     (expression) => expression.Replace(MathFunction.Pow+"(", "Math." + MathFunction.Pow+"(") },
            };

        private string newLine = Environment.NewLine;
        /// <summary>
        /// A fresh GUID without dashes gives each compiler instance, and so each compiled
        /// expression, its own namespace. DoCompile looks up nameSpace plus .Expression, so both
        /// must come from the same instance.
        /// </summary>
        private string nameSpace = "Expression_" + Guid.NewGuid().ToString().Replace("-", "");
        private string CSCodeClassHeader
        {
            get
            {
                return
@"using System;
using System.Collections.Generic;
using Welbetor.LS.PFAnalysis.ImageAnalyzing;
namespace " + nameSpace + newLine + @"{
	public class Expression : System.MarshalByRefObject, IExpression
	{
";
            }
        }

        private string CSCodeMethodHeader
        {
            get
            {
                // Exec receives the element count and, in parameter, one array per used argument,
                // and returns one result per index.
                return @"	   public double[] Exec(int dataCount, object[] parameter)
       {
";
            }
        }

        private string CSCodeMethodFooter
        {
            get
            {
                return @"		}
";
            }
        }

        private string CSCodeClassFooter
        {
            get
            {
                return @"	}
}
";
            }
        }

        public ExpressionFeatureCompiler()
        {
            //リース期限を無期限にする
            try
            {
                // A LeaseTime of zero gives remoting leases in this domain no expiry, so the
                // proxies held by the parent domain do not time out between calls. Exceptions from
                // either setter are swallowed and the existing settings are kept.
                LifetimeServices.LeaseTime = TimeSpan.Zero;
            }
            catch { ;}

            try
            {
                LifetimeServices.RenewOnCallTime = TimeSpan.Zero;
            }
            catch { ;}
        }

        /// <summary>
        /// 指定されたプロパティ情報の計算式をコンパイルする
        /// </summary>
        /// <param name="featureInfo">プロパティ情報</param>
        /// <returns>インスタンス</returns>
        public ObjectHandle DoCompile(ExpressionFeatureInfo featureInfo)
        {
            var provider = new CSharpCodeProvider();
            CompilerParameters cp = new CompilerParameters();
            cp.GenerateInMemory = true;
            cp.ReferencedAssemblies.AddRange(GetAssemblies());
            cp.IncludeDebugInformation = false;

            string source = CreateSource(featureInfo);
            CompilerResults results = provider.CompileAssemblyFromSource(cp, source);

            // All compiler errors go, one per line, into the message of a single Exception, which
            // Compile rethrows after unloading the domain.
            if (results.Errors.HasErrors)
            {
                StringBuilder sb = new StringBuilder();
                foreach (CompilerError err in results.Errors)
                {
                    sb.AppendLine(err.ToString());
                }
                throw new Exception(sb.ToString());
            }

            // The instance is created in this domain. Wrapping it in ObjectHandle lets the parent
            // unwrap it into a proxy rather than a copy, since the generated class derives from
            // MarshalByRefObject.
            ObjectHandle ret = new ObjectHandle(results.CompiledAssembly.CreateInstance(nameSpace + ".Expression"));
            provider.Dispose();
            return ret;
        }

        /// <summary>
        /// 指定された特徴量の数式ソースを作成する
        /// </summary>
        /// <param name="featureInfo">計算式</param>
        /// <returns>ソース</returns>
        private string CreateSource(ExpressionFeatureInfo featureInfo)
        {
            StringBuilder sourceBuilder = new StringBuilder();
            sourceBuilder.Append(CSCodeClassHeader);
            sourceBuilder.Append(CSCodeMethodHeader); // getterメソッド

            //型指定 + 引数取得
            int validValueCount = 0;
            sourceBuilder.AppendLine();
            for (int i = 0; i < featureInfo.FeatureInfoList.Count; i++)
            {
                var infoItem = featureInfo.FeatureInfoList[i];
                var castValue = CreateCastValue(infoItem, i + 1, validValueCount); // 1から始まる添字にする
                if (castValue != null && castValue != "")
                {
                    sourceBuilder.AppendLine(castValue);
                    validValueCount++;
                }
            }
            sourceBuilder.AppendLine();
            sourceBuilder.AppendLine();

            // 処理
            sourceBuilder.AppendLine("double[] output = new double[dataCount];");
            // In the generated loop, NaN, infinity and any exception, such as an array shorter
            // than dataCount, give 0 for that element instead of failing the whole call.
            sourceBuilder.AppendLine("for(int i = 0; i < dataCount; i++)");
            sourceBuilder.AppendLine("{");
            sourceBuilder.AppendLine("    try");
            sourceBuilder.AppendLine("    {");
            sourceBuilder.AppendLine("        output[i] = " + ConvertExpression(featureInfo) + ";");
            sourceBuilder.AppendLine("        if (double.IsNaN(output[i]) || double.IsInfinity(output[i]))");
            sourceBuilder.AppendLine("        {");
            sourceBuilder.AppendLine("            output[i] = 0;");
            sourceBuilder.AppendLine("        }");
            sourceBuilder.AppendLine("    }");
            sourceBuilder.AppendLine("    catch { output[i] = 0; }");
            sourceBuilder.AppendLine("}");
            sourceBuilder.AppendLine();

            // 戻り値
            sourceBuilder.AppendLine("return output;");

            sourceBuilder.Append(CSCodeMethodFooter); // getterメソッド
            sourceBuilder.Append(CSCodeClassFooter);

            return sourceBuilder.ToString();
        }

        /// <summary>
        /// 型キャストと渡された引数を変数に割り当てるソースを取得
        /// </summary>
        /// <param name="info">プロパティ情報</param>
        /// <param name="infoNumber">1から始まる添字</param>
        /// <param name="validValueCount">有効な引数の数(0から始まる添字)</param>
        /// <returns></returns>
        private string CreateCastValue(FeatureInfo info, int infoNumber, int validValueCount)
        {
            // 数式特徴量で使われていない引数は、このメソッドでは型キャストしないので、このままコンパイルすると使われないという警告がコンパイル結果に出力される
            if (!info.FeatureType.HasValue && !info.GroupFunction.HasValue)
            {
                return "";
            }

            // Type.GetType resolves the stored type name and only its short Name is emitted, which
            // the generated using System covers for System types. For example, System.Double gives
            // Double[] Value1 = (Double[])parameter[0];
            var type = Type.GetType(info.DataType);

            return type.Name + "[] " + propertyPrefix + infoNumber + " = (" + type.Name + "[])parameter[" + validValueCount + "];";
        }

        /// <summary>
        /// アセンブリ情報を取得
        /// </summary>
        /// <returns></returns>
        private string[] GetAssemblies()
        {
            List<string> ret = new List<string>();

            // Domainで作成したアセンブリでは参照しているアセンブリの情報を取得できないため、メインアセンブリから参照している情報を取得する。
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The executing assembly and every assembly it references are passed to the compiler;
            // each reference is loaded only to read its file location.
            ret.Add(assembly.Location);

            foreach (AssemblyName assemblyName in assembly.GetReferencedAssemblies())
            {
                Assembly referencedAssembly = Assembly.Load(assemblyName);
                ret.Add(referencedAssembly.Location);
            }

            // コンパイラ向けの数式計算を使用する場合に必要。
            if (!ret.Contains(typeof(System.Math).Assembly.Location))
            {
                ret.Add(typeof(System.Math).Assembly.Location);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// 数式特徴量の数式を.NET向けの数式に変換する
        /// </summary>
        /// <param name="expressionInfo"></param>
        /// <returns></returns>
        private string ConvertExpression(ExpressionFeatureInfo expressionInfo)
        {
            // 1. ;を除去
            string expression = expressionInfo.Expression.Replace(";", "");

            // 2. 変数名の置換
            var changeDic = new Dictionary<string, string>();

            // Every list entry gets a mapping, used or not. Non-double arrays are read through a
            // cast so the formula is computed in double. For example, Sqrt(Value1)/Value2 with
            // Value2 of type Int32 becomes Math.Sqrt(Value1[i])/(double)Value2[i] after step 3.
            for (int i = 1; i <= expressionInfo.FeatureInfoList.Count; i++)
            {
                bool isDouble = (expressionInfo.FeatureInfoList[i - 1].DataType == typeof(double).FullName);

                string propertyName = propertyPrefix + i;
                // The [i] refers to the loop variable of the generated Exec loop.
                string replacedName = isDouble ? propertyName + "[i]" : "(double)" + propertyName + "[i]";

                changeDic.Add(propertyName, replacedName);
            }
            expression = ExpressionFeatureCalculator.GetExpressionSourceCode(expressionInfo, changeDic);


            // 3. 数学関数を置換
            foreach (var funcPair in funcReplaceDic)
            {
                expression = funcPair.Value(expression);
            }

            return expression;
        }
    }
}
