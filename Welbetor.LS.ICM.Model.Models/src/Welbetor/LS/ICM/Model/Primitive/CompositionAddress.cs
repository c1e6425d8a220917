/*
 * Wraps a settable list of integers named Address, with no further logic.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Model.Primitive
{
    public class CompositionAddress
    {
        public List<int> Address { get; set; }
    }
}
