/*
 * Builds SiLAReturnValue objects stamped with this maker's DeviceClassID; the ReturnCodes
 * overloads cast the code to int and hand it to the int overloads.
 */
using Welbetor.LS.ICM.IRobotService;
using System;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class ReturnValueMaker
    {
        // The codes the checkers read through ReturnValueMaker (ParamInfoChecker).
        public const int ReturnCode_OK = (int)ReturnCodes.Success;
        public const int ReturnCode_NG = (int)ReturnCodes.Error;

        /// <summary>
        /// Copied into deviceClass of every value built after it is set; until then it is 0.
        /// </summary>
        public int DeviceClassID { get; set; }


        public SiLAReturnValue MakeReturnValue(ReturnCodes code, string message, TimeSpan duration)
        {
            

            // The cast keeps the code's numeric value, the same form as ReturnCode_OK and
            // ReturnCode_NG.
            return MakeReturnValue((int)code, message, duration);
          
        }
        public SiLAReturnValue MakeReturnValue(ReturnCodes code, string message, string duration)
        {


            return MakeReturnValue((int)code, message, duration);
          
        }

        /// <summary>
        /// Util.ConvertToDuraionString turns the TimeSpan into the duration text; the string
        /// overload below stores its text as given, with no format check.
        /// </summary>
        public SiLAReturnValue MakeReturnValue(int code, string message, TimeSpan duration)
        {
            return new SiLAReturnValue
            {
                deviceClass = DeviceClassID,
                returnCode = code,
                message = message,
                duration = IRobotService.Util.ConvertToDuraionString(duration),
            };
        }


        public SiLAReturnValue MakeReturnValue(int code, string message, string duration)
        {
            return new SiLAReturnValue
            {
                deviceClass = DeviceClassID,
                returnCode = code,
                message = message,
                duration = duration,
            };
        }

    }
}
