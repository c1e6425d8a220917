namespace Correction
{
    /// <summary>
    /// Geometry correction mode of GeometryParameter, saved by name in its Mode attribute.
    /// </summary>
    public enum GeometryCorrectionModeEnum
    {
        Affine,
    }
}
