/*
 * Migrates a MeasurementProtocol to struct version 4.0 one step at a time. Execution clones the
 * protocol and switches on the original's StructVersion. Its cases fall through with goto, so each
 * step from that version onward runs in order on the clone. Each step stamps the new version on
 * the protocol and on its AnalysisProtocol. The 1.0 and 2.0 steps also add parameters that older
 * detection methods lack.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Analysis.ImageAnalyzing;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Model.Models
{
    public static class ProtocolUpdater
    {
        public static MeasurementProtocol Execution(MeasurementProtocol protocol)
        {
            //一通りclone
            MeasurementProtocol converted = (MeasurementProtocol)protocol.Clone();

            // For "1.0", Update10to20, Update20to30 and Update30to40 all run, ending at "4.0";
            // "3.0" runs only the last step. Any other value, such as "4.0", matches no case, and
            // the clone is returned unchanged.
            switch(protocol.StructVersion)
            {
                case "1.0":
                    Update10to20(converted);
                    goto case "2.0";
                case "2.0":
                    Update20to30(converted);
                    goto case "3.0";
                case "3.0":
                    Update30to40(converted);
                    break;
            }

            return converted;
        }

        private static void Update10to20(MeasurementProtocol protocol)
        {
            protocol.StructVersion = "2.0";
            // Without an AnalysisProtocol, only the top-level version is raised.
            if (protocol.AnalysisProtocol != null)
            {
                protocol.AnalysisProtocol.StructVersion = "2.0";
                // Every migrated analysis protocol gets ZTarget AllData, whatever it held before.
                protocol.AnalysisProtocol.AnalysisSequenceSetting.ZTarget = ZTargetType.AllData;
                foreach (var settings in protocol.AnalysisProtocol.ObjectDetectSettingList)
                {
                    foreach(var method in settings.ImagingAlgorithm)
                    {
                        if ( ( (method.MethodName == DetectionMethodName.ExpandRegion3D.ToString())
                            || (method.MethodName == DetectionMethodName.OrExpandRegion3D.ToString()) ))
                        {
                        // The "mode" parameter is added as false only when the method has none, so
                        // an existing value, true or false, is kept.
                        bool hasMode = false;
                            foreach(var valDat in method.ParameterList)
                            {
                                if(valDat.Name == "mode")
                                {
                                    hasMode = true;
                                }
                            }
                            if(!hasMode)
                            {
                                method.ParameterList.Add(new ValueData<bool>(){Name="mode", Value=false});
                            }
                        }   
                    }
                }

            }
        }

        private static void Update30to40(MeasurementProtocol protocol)
        {
            // This step changes only version strings; no settings are added.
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
                foreach (var settings in protocol.AnalysisProtocol.ObjectDetectSettingList)
                {
                    foreach (var method in settings.ImagingAlgorithm)
                    {
                        if (method.MethodName == DetectionMethodName.ThresholdSigma.ToString()
                            || method.MethodName == DetectionMethodName.AdaptiveSigmaThreshold.ToString())
                        {
                            bool hasRatio = false;
                            foreach (var valDat in method.ParameterList)
                            {
                                if (valDat.Name == "ratio")
                                {
                                    hasRatio = true;
                                }
                            }
                            if (!hasRatio)
                            {
                                // Ratio defaults to 3 and is stored as a double. As with "mode"
                                // above, an existing "ratio" entry is left as it is.
                                method.ParameterList.Add(new ValueData<double>() { Name = "ratio", Value = 3 });
                            }
                        }
                    }
                }
            }

        }
    }
}
