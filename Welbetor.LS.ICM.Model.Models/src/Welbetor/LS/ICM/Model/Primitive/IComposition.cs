using Welbetor.LS.ICM.Model.Models.Robot;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Model.Primitive
{
    /// <summary>
    /// Tree node: Parent and Children should be kept consistent, so a child added to Children also
    /// has this node as Parent.
    /// </summary>
    public interface IComposition
    {
        /// <summary>
        /// Gets or Sets parents.
        /// </summary>
        IComposition Parent { get; set; }
        /// <summary>
        /// Gets or Sets children.
        /// </summary>
        List<IComposition> Children { get; set; }
    }
}
