/*
 * Builds the command-line argument manager for CQ1ArgumentModel by taking a base manager from
 * ArgumentsManagerCreator and registering five switches, each with its name, required parameter
 * count and a callback that fills the model. Every callback follows the same path: check the
 * parameter count against the registered count, check the model's Specify flag to catch a repeated
 * switch, then assign. The property setters raise those flags, and that is what makes later
 * duplicates detectable. Failures do not throw; they are added as ArgumentException entries to the
 * model's ExceptionList.
 */
using System;
using System.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.StartUpView
{
    /// <summary>
    /// ArgumentsManager creator.
    /// </summary>
    internal class CQ1ArgumentsManagerCreator
    {
        /// <summary>
        /// Create ArgumentsManager.
        /// </summary>
        /// <returns>ArgumentsManager</returns>
        public static ArgumentsManager<CQ1ArgumentModel> Create()
        {
            var argumentsManager = ArgumentsManagerCreator<CQ1ArgumentModel>.Create();
            argumentsManager.ArgumentInfoList.Add(new ArgumentInfo<CQ1ArgumentModel>("COM", 1, SetArgumentModelFromCOM));
            argumentsManager.ArgumentInfoList.Add(new ArgumentInfo<CQ1ArgumentModel>("M", 0, SetArgumentModelFromMaintenanceMode));
            argumentsManager.ArgumentInfoList.Add(new ArgumentInfo<CQ1ArgumentModel>("OFF", 0, SetArgumentModelFromOfflineMode));
            // The literal is split on the first character of ArgumentPrefix and the last piece is
            // kept, so a prefix beginning with '/' yields "EXTCTRL", while any other first
            // character leaves "/EXTCTRL" whole.
            argumentsManager.ArgumentInfoList.Add(new ArgumentInfo<CQ1ArgumentModel>("/EXTCTRL".Split(ArgumentValue<CQ1ArgumentModel>.ArgumentPrefix.First()).Last(), 2, SetArgumentModelFromExternalControlMode));
            argumentsManager.ArgumentInfoList.Add(new ArgumentInfo<CQ1ArgumentModel>("WAIT", 1, SetArgumentModelFromWait));
            return argumentsManager;
        }

        /// <summary>
        /// Set com value from argument.
        /// </summary>
        /// <param name="model">the argument setting target</param>
        /// <param name="value">the parsed value</param>
        private static void SetArgumentModelFromCOM(CQ1ArgumentModel model, ArgumentValue<CQ1ArgumentModel> value)
        {
            // ParameterCount is the number registered in Create (1 for COM), so both too few and
            // too many parameters fall through to the parameter error.
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (!model.SpecifyCOM)
                {
                    // The COM setter also sets SpecifyCOM when the value is non-null, which is how
                    // a second COM switch reaches the overlap branch.
                    model.COM = value.Param[0];
                    return;
                }

                model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        /// <summary>
        /// Set maintenance mode from argument.
        /// </summary>
        /// <param name="model">the argument setting target</param>
        /// <param name="value">the parsed value</param>
        private static void SetArgumentModelFromMaintenanceMode(CQ1ArgumentModel model, ArgumentValue<CQ1ArgumentModel> value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (!model.SpecifyMaintenanceMode)
                {
                    // MaintenanceMode's setter always sets SpecifyMaintenanceMode, so a repeated
                    // "M" switch is reported as an overlap.
                    model.MaintenanceMode = true;
                    return;
                }

                model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        /// <summary>
        /// Set offline mode from argument.
        /// </summary>
        /// <param name="model">the argument setting target</param>
        /// <param name="value">the parsed value</param>
        private static void SetArgumentModelFromOfflineMode(CQ1ArgumentModel model, ArgumentValue<CQ1ArgumentModel> value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (!model.SpecifyOfflineMode)
                {
                    // OfflineMode's setter always sets SpecifyOfflineMode, so a repeated "OFF"
                    // switch is reported as an overlap.
                    model.OfflineMode = true;
                    return;
                }

                model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        /// <summary>
        /// Set external control mode from argument.
        /// </summary>
        /// <param name="model">the argument setting target</param>
        /// <param name="value">the parsed value</param>
        private static void SetArgumentModelFromExternalControlMode(CQ1ArgumentModel model, ArgumentValue<CQ1ArgumentModel> value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                // This flag is computed from the stored values, so after an earlier call that
                // stored a non-integer ID or an empty pipe address it is still false, and a later
                // call overwrites both values.
                if (!model.SpecifyExteralControl)
                {
                    model.ProcessID = value.Param[0];
                    model.PipeAddress = value.Param[1];
                    return;
                }

                model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        /// <summary>
        /// Set wait from argument.
        /// </summary>
        /// <param name="model">the argument setting target</param>
        /// <param name="value">the parsed value</param>
        private static void SetArgumentModelFromWait(CQ1ArgumentModel model, ArgumentValue<CQ1ArgumentModel> value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                int parseInt;
                // Both a repeated switch and a value that is not an integer reach the same
                // "Overlap Arg" entry below.
                if (!model.SpecifyWait && int.TryParse(value.Param[0], out parseInt))
                {
                    // The Wait setter sets SpecifyWait only for values above zero: "WAIT 500"
                    // marks it specified, but "WAIT 0" or "WAIT -5" leaves it unset, so a later
                    // WAIT switch is still accepted.
                    model.Wait = parseInt;
                    return;
                }

                model.ExceptionList.Add(new ArgumentException("Overlap Arg:" + value.ToString()));
            }
            else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }
    }
}
