// Written for the data exporter from its one caller (DataExporterArgumentsManagerCreator, the /STITCH
// option); by its namespace it belongs to the instrument program's view models (OperationWindowICM),
// which no part holds yet.
namespace Welbetor.LS.ICM.OperationWindowICM.ViewModels
{
    /// <summary>
    /// Which image of the XY tiles a stitch is made from (third /STITCH value, parsed by name).
    /// </summary>
    public enum TargetImageOfXYTille
    {
        TargetImage1,
    }
}
