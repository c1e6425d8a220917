/*
 * Generic provider that returns a TergetType from a TergetType argument plus an untyped indicator.
 */
namespace Welbetor.LS.ICM.Model.Primitive
{
    public interface ITargetObjectProvider<TergetType>
    {
        TergetType GetObject(TergetType type, object indicator);
    }
}
