/*
 * Pairs an indicator object with a provider that resolves it to a target of reference type
 * TergetType. The target is never cached; Target asks the provider again on every read, so a
 * change to Indicator or TargetObjectProvider shows on the next read.
 */
namespace Welbetor.LS.ICM.Model.Primitive
{
    public class AliasObject<TergetType>
        where TergetType : class
    {
        public AliasObject()
        {
                
        }

        public AliasObject(object indicatorObject, ITargetObjectProvider<TergetType> aliasObjectProvider)
        {
            this.Indicator = indicatorObject;
            this.TargetObjectProvider = aliasObjectProvider;
        }

        public object Indicator { get; set; }

        public ITargetObjectProvider<TergetType> TargetObjectProvider { get; set; }

        public TergetType Target
        {
            get
            {
                TergetType target = null;
                if(this.TargetObjectProvider != null)
                {
                    // Target stays null when no provider is set; otherwise the provider receives
                    // null as its first argument, since target is not yet assigned, plus the
                    // indicator.
                    target = this.TargetObjectProvider.GetObject(target, this.Indicator);
                }

                return target;
            }
        }
    }
}
