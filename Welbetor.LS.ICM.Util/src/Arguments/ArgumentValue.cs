using System.Collections.Generic;
using System.Text;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// One option as given on the command line, with the values that followed it.
    /// </summary>
    public class ArgumentValue<T> where T : ArgumentModel
    {
        /// <summary>
        /// Options are recognised by this leading slash; any other token is a value of the
        /// preceding option.
        /// </summary>
        public static readonly string ArgumentPrefix = "/";

        public ArgumentInfo<T> Info { get; private set; }
        public List<string> Param { get; private set; }
        public string SourceString { get; private set; }

        public ArgumentValue(ArgumentInfo<T> info, List<string> param, string source)
        {
            this.Info = info;
            this.Param = param;
            this.SourceString = source;
        }

        /// <summary>
        /// Rebuilds the option as it is shown in error messages, e.g. "/COM COM1".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(ArgumentPrefix + Info.Name);
            foreach (var p in Param)
            {
                sb.Append(" " + p);
            }

            return sb.ToString();
        }
    }
}
