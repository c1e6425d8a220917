// Written for the data exporter from its one caller (DataExporterArgumentsManagerCreator, the /STITCH
// option, which names TargetImage1); by its namespace it belongs to the instrument program's view
// models (OperationWindowICM), which no part holds yet. The export settings offer two target images
// beside the target channel and overlap (EXPORT_GBX_TargetImagePos: EXPORT_RBTN_MIP, EXPORT_RBTN_Sum),
// taken here in that order.
namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// The image of the target channel on which the stitch shifts of the XY tiles are measured
    /// (third /STITCH value, parsed by name).
    /// </summary>
    public enum TargetImageOfXYTille
    {
        /// <summary>The MIP.</summary>
        TargetImage1,
        /// <summary>The SUM.</summary>
        TargetImage2,
    }
}
