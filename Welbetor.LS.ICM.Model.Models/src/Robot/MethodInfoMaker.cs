/*
 * Builds the method descriptions that MethodInfoChecker looks up by name: one MethodInfo for each
 * EMethodName member, named by the member's text and carrying an ordered parameter set. A switch
 * over the member chooses its parameters, and each parameter gets a name from EParameterName and
 * an allowed type. The list is rebuilt on every call, so each caller gets its own copy.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class MethodInfoMaker
    {

        /// <summary>
        /// Enum.GetValues yields members in order of their underlying values, so the list follows
        /// that order.
        /// </summary>
        public static List<MethodInfo> MakeMethodInfo()
        {
            List<MethodInfo> list = new List<MethodInfo>();

            foreach (EMethodName nm in Enum.GetValues(typeof(EMethodName)))
            {
                // A new list for each member keeps one method's parameters out of the next method.
                List<Parameter> parameter = new List<Parameter>();
                // Members without a case pass through the switch with an empty list, so they are
                // described as taking no parameters.
                switch (nm)
                {
                    // SetGripper and SetLinear each take one string, GripperPos and FocuserPos;
                    // LoadPFA likewise takes AppRunMode as a string.
                    case EMethodName.SetGripper:
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.GripperPos.ToString(),
                            parameterType = AllowedType.String,
                        });
                        break;
                    case EMethodName.SetLinear:
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.FocuserPos.ToString(),
                            parameterType = AllowedType.String,
                        });
                        break;
                    case EMethodName.ShowProber:
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.IsHolder.ToString(),
                            parameterType = AllowedType.String,
                        });
                        // ShowProber takes two parameters in this order: IsHolder as a string,
                        // then UseIonizer as a boolean.
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.UseIonizer.ToString(),
                            parameterType = AllowedType.Boolean,
                        });
                        break;
                    case EMethodName.LoadPFA:
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.AppRunMode.ToString(),
                            parameterType = AllowedType.String,
                        });
                        break;
                    // SetMode ends up with three parameters: AppCmode and AppLayout as strings,
                    // then AppPID as a boolean.
                    case EMethodName.SetMode:
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.AppCmode.ToString(),
                            parameterType = AllowedType.String,
                        });
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.AppLayout.ToString(),
                            parameterType = AllowedType.String,
                        });
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.AppPID.ToString(),
                            parameterType = AllowedType.Boolean,
                        });
                        break;
                    // ExposeCmode, SetImageQuality and SetNaturalLightCamera each take one double,
                    // named ExposingAxis, ExposingReview and ExposingInternal.
                    case EMethodName.ExposeCmode:
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.ExposingAxis.ToString(),
                            parameterType = AllowedType.Double,
                        });
                        break;
                    case EMethodName.SetImageQuality:
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.ExposingReview.ToString(),
                            parameterType = AllowedType.Double,
                        });
                        break;
                    case EMethodName.SetNaturalLightCamera:
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.ExposingInternal.ToString(),
                            parameterType = AllowedType.Double,
                        });
                        break;
                    // MoveTestMode has the longest list: PFAFile and WFProbeFile as strings, then
                    // IsMeasDevice and NaturalLightMode as booleans.
                    case EMethodName.MoveTestMode:
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.PFAFile.ToString(),
                            parameterType = AllowedType.String,
                        });
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.WFProbeFile.ToString(),
                            parameterType = AllowedType.String,
                        });
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.IsMeasDevice.ToString(),
                            parameterType = AllowedType.Boolean,
                        });
                        parameter.Add(new Parameter
                        {
                            name = EParameterName.NaturalLightMode.ToString(),
                            parameterType = AllowedType.Boolean,
                        });
                        break;
                }

                // ToArray copies the list into the set, so the array order matches the order of
                // the Add calls above.
                ParameterSet param = new ParameterSet
                {
                    Parameter = parameter.ToArray()
                };

                // Name is the member's ToString text, which is what CheckMethodName compares
                // against.
                list.Add(new MethodInfo
                {
                    Name = nm.ToString(),
                    ParamTypes = param
                });
            }
            return list;
        }
    }
}
