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
    }

    /// <summary>
    /// Normal is 0 and is therefore the default; Fast is 1.
    /// </summary>
    public enum ETimelapseSelectType
    {
        Normal,
        Fast,
    }
    #pragma warning restore 1591
}
