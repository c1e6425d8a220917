/*
 * A single parameterless CheckFolder operation that returns nothing to the caller.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    public interface ISubDataCheckable
    {
        void CheckFolder();
    }
}
