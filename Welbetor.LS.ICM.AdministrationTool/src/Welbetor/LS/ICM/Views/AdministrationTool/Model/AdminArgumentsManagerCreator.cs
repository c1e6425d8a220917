/*
 * Builds the standard argument manager and adds the admin tool's options, each mapped to a handler
 * that fills AdminArgumentModel. Each handler first checks that the parameter count matches the
 * registered count. It then uses the model's Specify flag to reject a second occurrence. Errors go
 * into ExceptionList instead of being thrown, so parsing continues.
 */
using System;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.AdministrationTool;

namespace Welbetor.LS.ICM.Views.AdministrationTool.Model
{
    internal class AdminArgumentsManagerCreator
    {
        /// <summary>
        /// Adds option S with zero parameters, which sets Silent through the handler named
        /// SetArgumentModelFromAutoInitRetryCount.
        /// </summary>
        public static ArgumentsManager<AdminArgumentModel> Create()
        {
            // 標準的な引数設定して返す
            ArgumentsManager<AdminArgumentModel> mng = ArgumentsManagerCreator<AdminArgumentModel>.Create();

            // CV-AdminTool起動特有の引数を追加する。
            mng.ArgumentInfoList.Add(new ArgumentInfo<AdminArgumentModel>("S",0,SetArgumentModelFromAutoInitRetryCount));
            // Both spellings share one handler and the same SpecifyMachineType flag, so giving
            // both counts as an overlap.
            mng.ArgumentInfoList.Add(new ArgumentInfo<AdminArgumentModel>("Macine", 1, SetArgumentModelFromMachineType));
            mng.ArgumentInfoList.Add(new ArgumentInfo<AdminArgumentModel>("Machine", 1, SetArgumentModelFromMachineType));
            mng.ArgumentInfoList.Add(new ArgumentInfo<AdminArgumentModel>("S83", 1, SetArgumentModelFromSetting8dot3));

            return mng;
        }

        static private void SetArgumentModelFromMachineType(AdminArgumentModel model, ArgumentValue<AdminArgumentModel> value)
        {
            // A count mismatch is a parameter error. For example, Machine registered with 1
            // parameter but given none yields 0 against 1.
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (!model.SpecifyMachineType)
                {
                    // The MachineType setter sets SpecifyMachineType, so a second occurrence takes
                    // the overlap branch.
                    model.MachineType = value.Param[0];
                }else
                {
                    model.ExceptionList.Add(new ArgumentException("Overlap Arg:"+value.ToString()));
                }
            }else
            {
                model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
            }
        }

        static private void SetArgumentModelFromAutoInitRetryCount(AdminArgumentModel model, ArgumentValue<AdminArgumentModel> value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (!model.SpecifySilent)
                {
                    // The Silent setter sets SpecifySilent, so a second S is reported as an
                    // overlap.
                    model.Silent = true;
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
        
        static private void SetArgumentModelFromSetting8dot3(AdminArgumentModel model, ArgumentValue<AdminArgumentModel> value)
        {
            if (value.Param.Count == value.Info.ParameterCount)
            {
                if (!model.SpecifySetting8dot3)
                {
                    // The option is marked as given before its value is parsed. A value that fails
                    // to parse still blocks a later S83, and Setting8dot3Value keeps its previous
                    // value.
                    model.Setting8dot3 = true;
                    CQ1AdminToolLauncher.Setting8dot3Option enum8dot3;
                    // If the text is not a member name or number of Setting8dot3Option, TryParse
                    // fails and a parameter error is added instead of storing a value.
                    if (Enum.TryParse(value.Param[0], out enum8dot3))
                    {
                        model.Setting8dot3Value = enum8dot3;
                    }
                    else
                    {
                        model.ExceptionList.Add(new ArgumentException("Parameter error:" + value.ToString()));
                    }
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
    }
}
