using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.CSharp;

namespace Welbetor.LS.ICM.Model.Models.ECParam
{
    /// <summary>
    /// A calibration expression kept as lambda text, e.g. "(s, c) => s", and compiled to a
    /// delegate on first use. Written from its users (EnvironmentTable, EnvironmentControllerAsSS2000,
    /// the engineering tool); it caches the delegate like TemperatureFormula does.
    /// </summary>
    public class CvExpression<TDelegate> where TDelegate : class
    {
        private string compiledExpression;

        private TDelegate expressionFunc;

        public string Expression { get; set; }

        /// <summary>
        /// Compiles Expression when it differs from the last compiled text; null while Expression
        /// is null.
        /// </summary>
        public TDelegate ExpressionFunc
        {
            get
            {
                if (!string.Equals(this.compiledExpression, this.Expression))
                {
                    this.expressionFunc = ((Expression<TDelegate>)CodeDom.GetExpressionFrom(this.Expression)).Compile();
                    this.compiledExpression = this.Expression;
                }

                return this.expressionFunc;
            }
        }

        /// <summary>
        /// Evaluates a one-argument expression text at value.
        /// </summary>
        public static double Func(double value, string expression)
        {
            return new CvExpression<Func<double, double>> { Expression = expression }.ExpressionFunc(value);
        }
    }

    /// <summary>
    /// Turns lambda text over doubles, e.g. "x => 0.5 * x + 1" or "(s, c) => s", into an
    /// Expression&lt;Func&lt;double, ..., double&gt;&gt; by compiling it with the C# code provider.
    /// </summary>
    public static class CodeDom
    {
        public static object GetExpressionFrom(string lambda)
        {
            int arrow = lambda.IndexOf("=>", StringComparison.Ordinal);
            if (arrow < 0)
            {
                throw new ArgumentException("Not a lambda expression: " + lambda);
            }
            string head = lambda.Substring(0, arrow).Trim().TrimStart('(').TrimEnd(')').Trim();
            int count = head.Length == 0 ? 0 : head.Split(',').Length;
            string type = "Func<" + string.Join(", ", Enumerable.Repeat("double", count + 1)) + ">";
            string code = "using System; using System.Linq.Expressions; "
                + "public static class CvExpressionHolder { public static Expression<" + type + "> Value = " + lambda + "; }";

            using (var provider = new CSharpCodeProvider())
            {
                var parameters = new CompilerParameters { GenerateInMemory = true };
                parameters.ReferencedAssemblies.Add("System.dll");
                parameters.ReferencedAssemblies.Add("System.Core.dll");
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, code);
                if (results.Errors.HasErrors)
                {
                    throw new ArgumentException("Cannot compile expression: " + lambda + " (" + results.Errors[0].ErrorText + ")");
                }
                return results.CompiledAssembly.GetType("CvExpressionHolder").GetField("Value").GetValue(null);
            }
        }
    }
}
