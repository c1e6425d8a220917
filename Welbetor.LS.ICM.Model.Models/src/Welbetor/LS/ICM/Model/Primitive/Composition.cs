/*
 * Abstract base for tree nodes, with an overridable parent link and child list.
 */
namespace Welbetor.LS.ICM.Model.Primitive
{
    using System.Collections.Generic;


    public abstract class Composition : IComposition
    {
        public virtual IComposition Parent { get; set; }

        public virtual List<IComposition> Children { get; set; }
    }
}
