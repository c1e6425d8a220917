/*
 * Lists every parameter name that MethodInfoMaker uses, together with its allowed type, as one
 * flat list that does not record which methods the parameters belong to. Each entry is built into
 * the shared local info and added in turn, so the list holds fifteen entries in the order written.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.IRobotService;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class ParameterInfoMaker
    {
        /// <summary>
        /// Returns a new list on each call, and each name carries the same type it has in
        /// MethodInfoMaker.
        /// </summary>
        public static List<Parameter> MakeInfos()
        {
            List<Parameter> infos = new List<Parameter>();
            // Reassigned before each Add, so every entry is a separate Parameter object.
            Parameter info;

            // The order here follows neither any one method nor MethodInfoMaker's case order:
            // FocuserPos comes after the AppPID entry.
            info = new Parameter
            {
                name = EParameterName.GripperPos.ToString(),
                parameterType = AllowedType.String,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.IsHolder.ToString(),
                parameterType = AllowedType.String,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.UseIonizer.ToString(),
                parameterType = AllowedType.Boolean,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.AppRunMode.ToString(),
                parameterType = AllowedType.String,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.AppCmode.ToString(),
                parameterType = AllowedType.String,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.AppLayout.ToString(),
                parameterType = AllowedType.String,
            };
            infos.Add(info);

            // UseIonizer, AppPID, IsMeasDevice and NaturalLightMode are the four Boolean entries.
            info = new Parameter
            {
                name = EParameterName.AppPID.ToString(),
                parameterType = AllowedType.Boolean,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.FocuserPos.ToString(),
                parameterType = AllowedType.String,
            };
            infos.Add(info);

            // ExposingAxis, ExposingReview and ExposingInternal are the only Double entries; each
            // matches the single parameter of ExposeCmode, SetImageQuality or
            // SetNaturalLightCamera.
            info = new Parameter
            {
                name = EParameterName.ExposingAxis.ToString(),
                parameterType = AllowedType.Double,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.ExposingReview.ToString(),
                parameterType = AllowedType.Double,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.ExposingInternal.ToString(),
                parameterType = AllowedType.Double,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.PFAFile.ToString(),
                parameterType = AllowedType.String,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.WFProbeFile.ToString(),
                parameterType = AllowedType.String,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.IsMeasDevice.ToString(),
                parameterType = AllowedType.Boolean,
            };
            infos.Add(info);

            info = new Parameter
            {
                name = EParameterName.NaturalLightMode.ToString(),
                parameterType = AllowedType.Boolean,
            };
            infos.Add(info);
            // Fifteen entries in all: eight strings, four booleans and three doubles.
            return infos;

        }
    }
}
