/*
 * Brings a measurement protocol up to the current structure. Execution works on a clone, applies
 * the migration steps from the protocol's StructVersion onward by falling through each later case,
 * and always finishes with UpdateProtocol. Each migration step stamps the new version on the
 * protocol and, when present, on its analysis protocol. Some steps also add missing default
 * parameters to specific detection methods without changing existing ones.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public static class ProtocolUpdater
    {
        public static MeasurementProtocol Execution(MeasurementProtocol protocol)
        {
            // The version is read from the original protocol, which must be non-null; all changes
            // go to the clone, and the clone is returned.
            var res_protocol = (MeasurementProtocol)protocol.Clone();
            var updater_version = protocol.StructVersion;

            // A protocol starting at "2.0" runs Update20to30, Update30to40 and UpdateProtocol,
            // ending at "4.0". "4.0" or any unlisted string only gets UpdateProtocol and keeps its
            // version.
            switch (updater_version)
            {
                case "1.0":
                    Update10to20(res_protocol);
                    goto case "2.0";
                case "2.0":
                    Update20to30(res_protocol);
                    goto case "3.0";
                case "3.0":
                    Update30to40(res_protocol);
                    goto default;
                default:
                    UpdateProtocol(res_protocol);
                    break;
            }

            return res_protocol;
        }

        /// <summary>
        /// ZTarget is set to CenterOne for every 1.0 analysis protocol, overwriting whatever value
        /// it had.
        /// </summary>
        private static void Update10to20(MeasurementProtocol protocol)
        {
            protocol.StructVersion = "2.0";

            if (protocol.AnalysisProtocol != null)
            {
                protocol.AnalysisProtocol.StructVersion = "2.0";
                protocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget = ZTargetType.CenterOne;

                foreach (var detect_setting in protocol.AnalysisProtocol.ObjectDetectSettingList)
                {
                    foreach (var imaging_method in detect_setting.ImagingAlgorithm)
                    {
                        if (imaging_method.MethodName != "DetectObject_By_DoG"
                            && imaging_method.MethodName != "DetectObject_By_Sobel")
                            continue;
                        // Method names match exactly and case-sensitively. A method that already
                        // has a mode parameter keeps it; otherwise mode is appended with the value
                        // false.
                        var hasModeParameter = false;
                        foreach (var parameter in imaging_method.ParameterList)
                        {
                            if (parameter.Name == "mode")
                                hasModeParameter = true;
                        }

                        if (hasModeParameter)
                            continue;
                        imaging_method.ParameterList.Add(new ValueData<bool> { Name = "mode", Value = false });
                    }
                }
            }
        }

        /// <summary>
        /// Only the version stamps change in this step.
        /// </summary>
        private static void Update30to40(MeasurementProtocol protocol)
        {
            protocol.StructVersion = "4.0";

            if (protocol.AnalysisProtocol != null)
            {
                protocol.AnalysisProtocol.StructVersion = "4.0";
            }
        }

        private static void Update20to30(MeasurementProtocol protocol)
        {
            protocol.StructVersion = "3.0";

            if (protocol.AnalysisProtocol != null)
            {
                protocol.AnalysisProtocol.StructVersion = "3.0";

                foreach (var detect_setting in protocol.AnalysisProtocol.ObjectDetectSettingList)
                {
                    foreach (var imaging_method in detect_setting.ImagingAlgorithm)
                    {
                        if (imaging_method.MethodName != "SplitTouchedObject_By_DistanceTransform"
                            && imaging_method.MethodName != "SplitTouchedObject_By_DistanceTransformWatershed")
                            continue;
                        var hasRatioParameter = false;
                        foreach (var parameter in imaging_method.ParameterList)
                        {
                            if (parameter.Name == "ratio")
                                hasRatioParameter = true;
                        }

                        if (hasRatioParameter)
                            continue;
                        // ratio is added as the double 3, and only to the two distance-transform
                        // split methods that lack it.
                        imaging_method.ParameterList.Add(new ValueData<double> { Name = "ratio", Value = 3 });
                    }
                }
            }
        }

        /// <summary>
        /// Turns stitching on when a stitch parameter exists and both flat-field and geometric
        /// correction are enabled; it never turns stitching off. Wells and FlatFieldCorrectSetting
        /// must be non-null whenever ImagingProtocol is.
        /// </summary>
        private static void UpdateProtocol(MeasurementProtocol protocol)
        {
            if (protocol == null)
                return;

            if (protocol.ImagingProtocol != null)
            {
                var flat_field_correct_setting = protocol.ImagingProtocol.FlatFieldCorrectSetting;
                if (protocol.ImagingProtocol.Wells.StitchParameter != null && flat_field_correct_setting.DoCorrection &&
                    flat_field_correct_setting.DoGeometricCorrection)
                {
                    protocol.ImagingProtocol.Wells.StitchParameter.IsStitchEnabled = true;
                }
            }
        }
    }
}
