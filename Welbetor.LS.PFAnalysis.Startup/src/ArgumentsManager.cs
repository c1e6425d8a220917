/*
 * Turns a command-line string array into an ArgumentModel in two passes. SplitArgument groups each
 * token that starts with the prefix with the plain tokens after it into an ArgumentValue, looking
 * the name up in a static table. CreateArgumentModel then calls each value's setter in
 * command-line order. Setters check the token count against the table and reject repeats,
 * recording problems in the model's ExceptionList instead of throwing, so a caller gets a model
 * even for bad arguments and must inspect its errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Welbetor.LS.PFAnalysis.Startup
{    public class ArgumentsManager
    {
        /// <summary>
        /// Marks a token as an option name; also used to rebuild option text in ToString and
        /// WriteHelp.
        /// </summary>
        private static string ArgumentPrefix = "-";

        /// <summary>
        /// Every value-carrying setter has this shape: the token count must equal the table's count
        /// (1 here), and the first occurrence stores Param[0]. A second occurrence leaves the first
        /// value in place and adds an "Overlap Arg" error, e.g. "-train a -train b" keeps Train =
        /// "a" and records "Overlap Arg:-train b".
        /// </summary>
        static void SetArgumentModelFromTrain(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifyTrain == false)
                {
                    model.Train = value.Param[0];
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                // A count mismatch, e.g. "-train" with no folder or "-train a b", adds an error
                // and leaves Train unset.
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        /// <summary>
        /// Shared by the "prefix" and "keyword" table entries, so giving both is reported as an
        /// overlap, the same as giving one twice.
        /// </summary>
        static void SetArgumentModelFromKeyword(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifyKeyword == false)
                {
                    model.Keyword = value.Param[0];
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        static void SetArgumentModelFromProtocol(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifyProtocol == false)
                {
                    model.Protocol = value.Param[0];
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        static void SetArgumentModelFromMeasurement(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifyMeasurement == false)
                {
                    model.Measurement = value.Param[0];
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        /// <summary>
        /// Switch setters expect zero following tokens. "-console x" has one token, so it is
        /// reported as "Parameter error:-console x" and the switch is not enabled.
        /// </summary>
        static void SetArgumentModelFromConsole(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifyConsole == false)
                {
                    model.SpecifyConsole = true;
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        static void SetArgumentModelFromResetRange(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifyResetRange == false)
                {
                    // Assigning through ResetRange also sets SpecifyResetRange, which is what the
                    // repeat check above reads.
                    model.ResetRange = true;
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        static void SetArgumentModelFromPreview(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifyPreview == false)
                {
                    model.SpecifyPreview = true;
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }
        static void SetArgumentModelFromSimple(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifySimple == false)
                {
                    model.SpecifySimple = true;
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        static void SetArgumentModelFromGatePreview(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifyGatePreview == false)
                {
                    model.SpecifyGatePreview = true;
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        static void SetArgumentModelFromSaveWork(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifySaveWork == false)
                {
                    model.SpecifySaveWork = true;
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        static void SetArgumentModelFromMulti(ArgumentModel model, ArgumentValue value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (model.SpecifyMulti == false)
                {
                    model.SpecifyMulti = true;
                }
                else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
                }
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        /// <summary>
        /// Ignores the token count and records the text as typed, taken from SourceString, because
        /// ToString would print the table name "unknown" instead.
        /// </summary>
        static void SetArgumentModelFromUnknown(ArgumentModel model, ArgumentValue value)
        {
            model.ExceptionList.Add(new ArgumentException("Unknown argument:" + value.SourceString));
        }




        /// <summary>
        /// Table of known options. GetArgumentInfo takes the first entry whose name matches, and
        /// WriteHelp prints the entries in this order. The count is the number of plain tokens that
        /// must follow the option.
        /// </summary>
        private static List<ArgumentInfo> ArgumentInfoList = new List<ArgumentInfo>
        {
            new ArgumentInfo("console", 0, SetArgumentModelFromConsole,"is console mode"),
            new ArgumentInfo("protocol", 1, SetArgumentModelFromProtocol,"plate folder."),
            new ArgumentInfo("measurement", 1, SetArgumentModelFromMeasurement, "based image wild card. ex: *C02.tif"),
            new ArgumentInfo("train", 1, SetArgumentModelFromTrain, "train folder"),
            new ArgumentInfo("prefix", 1, SetArgumentModelFromKeyword,"Analysis Folder Keyword"),
            new ArgumentInfo("keyword", 1, SetArgumentModelFromKeyword,"Analysis Folder Keyword"),
            new ArgumentInfo("resetrange", 0, SetArgumentModelFromResetRange, "Reset Range Setting"),
            new ArgumentInfo("preview", 0, SetArgumentModelFromPreview, "PreviewAnalysis mode"),
            new ArgumentInfo("simple", 0, SetArgumentModelFromSimple, "SimpleAnalysis mode"),

            new ArgumentInfo("gatepreview", 0, SetArgumentModelFromGatePreview, "GatePreview mode"),
            new ArgumentInfo("savework", 0, SetArgumentModelFromSaveWork, "simple result data is saved at work folder"),
            new ArgumentInfo("multi", 0, SetArgumentModelFromMulti, "Multiple Launch Mode. Available only in a console mode."),
        };

        /// <summary>
        /// Fallback entry returned for any name not in the table; it routes the value to
        /// SetArgumentModelFromUnknown.
        /// </summary>
        private static ArgumentInfo UnknownArgumentInfo = new ArgumentInfo("unknown", 0, SetArgumentModelFromUnknown, "unknown parameter.");


        /// <summary>
        /// Describes one option: its name without the prefix, the required token count, the setter
        /// that applies it to a model, and its help text.
        /// </summary>
        private struct ArgumentInfo
        {
            public string Name;
            public int ParameterCount;
            public Action<ArgumentModel, ArgumentValue> Setter;
            public string Description;
            public ArgumentInfo(string name, int count, Action<ArgumentModel, ArgumentValue> setter, string description)
            {
                this.Name = name;
                this.ParameterCount = count;
                this.Setter = setter;
                this.Description = description;
            }
        }

        /// <summary>
        /// One parsed option: its table entry, the plain tokens that followed it, and the typed
        /// text joined with single spaces.
        /// </summary>
        private struct ArgumentValue
        {

            public ArgumentInfo Info;
            public List<string> Param;
            public string SourceString;
            public ArgumentValue(ArgumentInfo info, List<string> param, string source)
            {
                this.Info = info;
                this.Param = param;
                this.SourceString = source;
            }

            /// <summary>
            /// Rebuilds the option from its table name rather than from what was typed, e.g. prefix
            /// "-", name "train" and params ["a"] give "-train a".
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

        /// <summary>
        /// Returns null for a null or empty array. It also returns null when no token starts with
        /// the prefix, since SplitArgument then drops every token. Otherwise it returns a model
        /// that may contain errors.
        /// </summary>
        public ArgumentModel ReadArguments(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                return null;
            }

            var splitList = SplitArgument(args);
            if (splitList == null || splitList.Count == 0)
            {
                return null;
            }

            var result = CreateArgumentModel(splitList);

            return result;
        }

        List<ArgumentValue> SplitArgument(string[] args)
        {
            //Split
            var r = new List<ArgumentValue>();
            // Nullable, so that null means no option has been opened yet; plain tokens seen in
            // that state have nowhere to go.
            ArgumentInfo? info = null;
            List<string> param = null;
            StringBuilder p = null;
            for (int i = 0; i < args.Length; i++)
            {
                var cmd = args[i];

                if (cmd.StartsWith(ArgumentPrefix))
                {
                    // A new option closes the one being collected, so each ArgumentValue holds
                    // exactly the tokens between two option names.
                    if (info != null)
                    {
                        r.Add(new ArgumentValue(info.Value, param, p.ToString()));
                        info = null;
                        param = null;
                        p = null;
                    }

                    var name = cmd.Substring(ArgumentPrefix.Length);
                    // An unrecognised name still opens a value, backed by UnknownArgumentInfo, so
                    // the tokens that follow it are gathered and reported with it.
                    info = GetArgumentInfo(name);
                    param = new List<string>();
                    p = new StringBuilder(args[i]);
                }
                else
                {
                    // Tokens before the first option are dropped without any error, e.g. in {"x",
                    // "-console"} the "x" produces neither a value nor an error.
                    if (info != null)
                    {
                        param.Add(args[i]);

                        p.Append(" " + args[i]);
                    }
                }
            }

            // Flushes the last option, which no later prefix token closed; e.g. {"-train", "a",
            // "-console"} yields train ["a"] and then console [].
            if (info != null)
            {
                r.Add(new ArgumentValue(info.Value, param, p.ToString()));
            }

            //return
            return r;
        }

        /// <summary>
        /// Linear search using ordinal, case-sensitive string equality, so "-Train" is treated as
        /// unknown.
        /// </summary>
        ArgumentInfo GetArgumentInfo(string name)
        {
            var result = UnknownArgumentInfo;
            foreach (var item in ArgumentInfoList)
            {
                if (item.Name == name)
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Prints one line per table entry, so "prefix" and "keyword" both appear with the same
        /// description.
        /// </summary>
        public void WriteHelp()
        {
            Console.WriteLine("ArgumentList");
            foreach (var item in ArgumentInfoList)
            {
                Console.WriteLine(ArgumentPrefix + item.Name + ", " + item.Description);
            }
        }
        /// <summary>
        /// Applies the values to a fresh model in command-line order. This is why the first
        /// occurrence of an option wins and later ones become overlap errors.
        /// </summary>
        ArgumentModel CreateArgumentModel(List<ArgumentValue> list)
        {
            var result = new ArgumentModel();
            foreach (var implicitArg in list)
            {
                var arg = implicitArg;
                arg.Info.Setter(result, arg);
            }

            return result;
        }
    }
}
