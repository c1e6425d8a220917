using System;
using System.Collections.Generic;
using System.Text;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Reads the command line into a model of type T through the setters of ArgumentInfoList.
    /// </summary>
    public class ArgumentsManager<T> where T : ArgumentModel, new()
    {
        private List<ArgumentInfo<T>> argumentInfoList = new List<ArgumentInfo<T>>();

        /// <summary>
        /// Names are matched exactly and are case-sensitive.
        /// </summary>
        public List<ArgumentInfo<T>> ArgumentInfoList
        {
            get { return this.argumentInfoList; }
        }

        /// <summary>
        /// Used for any unrecognised name; its setter only records an error.
        /// </summary>
        private static ArgumentInfo<T> UnknownArgumentInfo = new ArgumentInfo<T>("unknown", 0, SetArgumentModelFromUnknown);

        /// <summary>
        /// Unknown names produce an error with the raw text, so its values are shown as typed.
        /// </summary>
        static void SetArgumentModelFromUnknown(T model, ArgumentValue<T> value)
        {
            model.ExceptionList.Add(new ArgumentException("Unknown argument:" + value.SourceString));
        }

        /// <summary>
        /// Always returns a model; with no options it is the default one.
        /// </summary>
        public T ReadArguments(string[] args)
        {
            var result = new T();
            if (args == null)
            {
                return result;
            }

            // Options are applied in the order given, so duplicates and errors follow that order.
            foreach (var arg in SplitArgument(args))
            {
                arg.Info.Setter(result, arg);
            }

            return result;
        }

        /// <summary>
        /// Groups each prefixed token with the values that follow it. For "a /INDIR x", the
        /// leading "a" is dropped and /INDIR gets ["x"].
        /// </summary>
        List<ArgumentValue<T>> SplitArgument(string[] args)
        {
            var r = new List<ArgumentValue<T>>();
            ArgumentInfo<T> info = null;
            List<string> param = null;
            StringBuilder p = null;
            foreach (var cmd in args)
            {
                // A token with a second prefix character is a path value (as "/tmp/in" under
                // Mono), since no option name holds one.
                if (cmd.StartsWith(ArgumentValue<T>.ArgumentPrefix)
                    && cmd.IndexOf(ArgumentValue<T>.ArgumentPrefix, ArgumentValue<T>.ArgumentPrefix.Length) < 0)
                {
                    if (info != null)
                    {
                        r.Add(new ArgumentValue<T>(info, param, p.ToString()));
                    }

                    info = GetArgumentInfo(cmd.Substring(ArgumentValue<T>.ArgumentPrefix.Length));
                    param = new List<string>();
                    p = new StringBuilder(cmd);
                }
                else if (info != null)
                {
                    param.Add(cmd);
                    p.Append(" " + cmd);
                }
            }

            // Adds the last option, which is never followed by another prefixed token.
            if (info != null)
            {
                r.Add(new ArgumentValue<T>(info, param, p.ToString()));
            }

            return r;
        }

        /// <summary>
        /// Falls back to the unknown entry.
        /// </summary>
        ArgumentInfo<T> GetArgumentInfo(string name)
        {
            foreach (var item in this.argumentInfoList)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }

            return UnknownArgumentInfo;
        }
    }
}
