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
        // The names the core engine (037) and the instrument model (044) use: Standard, Timelaps and
        // MultiTimepoint are the interval time-lapse (Normal); FastTimepoint, FastPhenoLink and FPS the
        // fast, frame-rate one (Fast). Array is a kind of its own (one acquisition per time point).
        Array = 2,
        Standard = Normal,
        Timelaps = Normal,
        MultiTimepoint = Normal,
        FastTimepoint = Fast,
        FastPhenoLink = Fast,
        FPS = Fast,
    }
    #pragma warning restore 1591
}
