/*
 * Outcome of one action: the EResult that ExecAction switches on, an ErrCode handed to ErrExec,
 * and an exception wrapped on abort.
 */
using System;

namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ExecResult
    {
        public EResult Result { get; set; }
        public int ErrCode { get; set; }

        public Exception OccurredException { get; set; }

        /// <summary>
        /// One shared instance, so code that receives it must leave its fields unchanged.
        /// </summary>
        public static readonly ExecResult OK = new ExecResult() { Result = EResult.OK };
    }
}
