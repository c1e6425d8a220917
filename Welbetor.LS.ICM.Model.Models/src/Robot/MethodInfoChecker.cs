/*
 * Checks a requested robot method against the method list from MethodInfoMaker. CheckMethodName
 * tests that the name exists, and CheckMethodParameter runs the checker registered for that name
 * in Chekers. Both return a Success or Error value whose message names the check and its outcome.
 */
using Welbetor.LS.ICM.IRobotService;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class MethodInfoChecker : InfoChecker

    {
        /// <summary>
        /// Built once per checker from MakeMethodInfo, with one entry for each EMethodName member.
        /// </summary>
        private List<MethodInfo> methodinfos = MethodInfoMaker.MakeMethodInfo();
        /// <summary>
        /// Must be assigned before CheckMethodParameter meets a matching name, or ContainsKey
        /// throws on null.
        /// </summary>
        public Dictionary<string, Func<SiLAReturnValue>> Chekers { get; set; }

        public ParameterHolder Paramholder = new ParameterHolder();

        public void ResetParamHolder()
        {
            Paramholder = new ParameterHolder();
        }

        public SiLAReturnValue CheckMethodName(string name)
        {
            bool result = methodinfos.Where(a => a.Name == name).Count() > 0;
            string message = $"{MethodBase.GetCurrentMethod().Name} {name} {(result ? OK : ERROR)}";
            return ReturnValueMaker.MakeReturnValue(result ? ReturnCodes.Success : ReturnCodes.Error, message, TimeSpan.Zero);
        }

        public SiLAReturnValue CheckMethodParameter(string methodname)
        {
            bool result = false;
            string message = String.Empty;
            if (methodinfos != null)
            {
                List<Tuple<MethodInfo, SiLAReturnValue>> lst = new List<Tuple<MethodInfo, SiLAReturnValue>>();
                foreach (var m in methodinfos)
                {
                    // The loop stops at the first match, so lst holds at most one entry; a name
                    // with no checker leaves it empty and the result false.
                    if (m.Name == methodname && Chekers.ContainsKey(m.Name))
                    {
                        var r = Chekers[m.Name]();
                        lst.Add(new Tuple<MethodInfo, SiLAReturnValue>(m, r));
                        break;
                    }
                }

                result = lst.Count == 1 && lst[0].Item2.returnCode == (int)ReturnCodes.Success;

                // On success the message stays empty; on failure it carries the checker's message,
                // or nothing when no checker ran.
                if (!result)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var d in lst)
                    {
                        sb.AppendLine(d.Item2.message);
                    }

                    message = sb.ToString();
                }
            }


            string m2 = $"{MethodBase.GetCurrentMethod().Name} {message} {(result ? OK : ERROR)}";
            return ReturnValueMaker.MakeReturnValue(result ? ReturnCodes.Success : ReturnCodes.Error, m2, TimeSpan.Zero);
        }


    }
}
