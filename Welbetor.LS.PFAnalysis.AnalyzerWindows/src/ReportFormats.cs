namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// Output of the multi-snapshot report (ReportMultiSnapViewModel): JPG/PNG snapshots with scale bar,
    /// the raw channel images, or the region data.
    /// </summary>
    public enum EReportImageSavingFormat
    {
        JPG,
        PNG,
        RAW,
        Region,
    }

    /// <summary>
    /// Order of the movies of the multi-movie report (ReportMultiMovieViewModel): one movie over the time points,
    /// or one over the Z planes.
    /// </summary>
    public enum MovieFilePriority
    {
        Timepoint,
        Z,
    }
}
