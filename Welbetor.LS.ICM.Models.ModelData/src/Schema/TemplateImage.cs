namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Template images that the buffer detection matches; each is cut from a tip-rack camera image
    /// and saved in the user's buffer template folder (EnumExtendMethod.GetFileName). QRA and
    /// Reflect lie in buffer A.
    /// </summary>
    public enum TemplateImage
    {
        QRA,
        Reflect,
    }
}
