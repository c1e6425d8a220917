/*
 * Checks a ParameterSet against the parameter list from ParameterInfoMaker.MakeInfos, running the
 * checker registered in Chekers for each incoming parameter whose name matches. The results are
 * folded into one return value whose info text holds the method name, the joined error messages
 * and OK or ERROR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class InfoChecker
    {
        protected const string OK = "OK";
        protected const string ERROR = "ERROR";
        /// <summary>
        /// Must be assigned before a derived checker builds return values.
        /// </summary>
        public ReturnValueMaker ReturnValueMaker;
    }

    public class ParamInfoChecker : InfoChecker
    {
        /// <summary>
        /// Keyed by parameter name; it must be set before CheckParameter runs.
        /// </summary>
        public Dictionary<string, Func<Parameter, SiLAReturnValue>> Chekers { get; set; }
        private List<Parameter> Paraminfos = ParameterInfoMaker.MakeInfos();

        public SiLAReturnValue CheckParameter(ParameterSet ps)
        {
            var ok = false;
            var message = string.Empty;

            if ((ps != null && ps.Parameter != null) && (Paraminfos != null))
            {
                var results = new List<Tuple<Parameter, SiLAReturnValue>>();
                foreach (var PS in ps.Parameter)
                {
                    foreach (var INFO in Paraminfos)
                    {
                        if ((PS != null) && (INFO.name == PS.name))
                        {
                            if (Chekers.ContainsKey(INFO.name))
                            {
                                var result = Chekers[INFO.name](PS);
                                results.Add(new Tuple<Parameter, SiLAReturnValue>(INFO, result));
                                // break stops at the first info with a matching name, so each
                                // incoming parameter is checked at most once.
                                break;
                            }
                        }
                    }
                }

                // The set passes only if the number of OK results equals the number of incoming
                // parameters. An unknown name, an unregistered checker or a null entry therefore
                // fails the check: one unknown among three gives 2 against 3, which is NG. An
                // empty array passes (0 = 0), while a null set returns NG with an empty message.
                ok = results.Where(result => result.Item2.returnCode == ReturnValueMaker.ReturnCode_OK).Count() == ps.Parameter.Count();

                if (ok == false)
                {
                    var StrBuilder = new StringBuilder();
                    foreach (var result in results.Where(result => result.Item2.returnCode != ReturnValueMaker.ReturnCode_OK))
                    {
                        StrBuilder.AppendLine(result.Item2.message);
                    }
                    message = StrBuilder.ToString();
                }
            }
            var info = MethodBase.GetCurrentMethod().Name + " " + message + " " + (ok ? OK : ERROR);
            return ReturnValueMaker.MakeReturnValue(ok ? ReturnValueMaker.ReturnCode_OK : ReturnValueMaker.ReturnCode_NG, info, TimeSpan.Zero);
        }
    }
}
