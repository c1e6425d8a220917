/*
 * Holds the result of a check: a return code that starts as ReturnCodes.NA, a zero estimated time,
 * and the isimmedeateryReturn flag with its message.
 */
using System;
using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class CheckResult
    {
        public bool isimmedeateryReturn { get; set; }
        public string immedeatedyReturnMessage { get; set; }
        public CheckResult()
        {
            Code = ReturnCodes.NA;
            Estimate = TimeSpan.FromSeconds(0);
        }
        public ReturnCodes Code { get; set; }
        public TimeSpan Estimate { get; set; }

    }
}
