namespace Correction
{
    /// <summary>
    /// 閾値モード. Binarizer.GetThreshold_Base picks Otsu or Sigma by name and Ogma otherwise
    /// (the schema of the instrument writes "Ogma" as its default).
    /// </summary>
    public enum ThresholdMode
    {
        Sigma,
        Otsu,
        Ogma,
    }
}
