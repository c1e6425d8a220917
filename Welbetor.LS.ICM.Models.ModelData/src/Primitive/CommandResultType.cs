/*
 * Command outcome levels: Success 0, Warning 1, Error 2.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public enum CommandResultType
    {
        Success = 0,
        Warning = 1,
        Error = 2
    }
}
