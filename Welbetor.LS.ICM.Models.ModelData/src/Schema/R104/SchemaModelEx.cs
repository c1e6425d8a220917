namespace Welbetor.LS.ICM.Models.ModelData.Schema.R104
{
    #pragma warning disable 1591
    /// <summary>
    /// 通常補正とFlatFieldCalibration補正
    /// </summary>
    public enum EFlatFieldCorrection
    {
        /// <summary>
        /// Normal is 0 by implicit numbering and so is the default value of this type.
        /// </summary>
        Normal,
        Calibration,
        // No flat-field correction (044 MeasurementResultsWriter saves no calibration files then).
        NoCorrection,
    }

    /// <summary>
    /// Normal is 0 and is therefore the default; Fast is 1.
    /// </summary>
    public enum ETimelapseSelectType
    {
        Normal,
        Fast,
        // A kind of its own the instrument model (044) names (one acquisition per time point).
        Array = 2,
    }
    #pragma warning restore 1591
}
