/*
 * Bit flags, so units combine: All is Incubator (1) | Collection (2), giving 3.
 */
using System;

namespace Welbetor.LS.ICM.Model.Models
{
    [Flags]
    public enum IncubationUnit
    {
        Incubator = 0x1,
        Collection = 0x2,
        All = Incubator | Collection
    }
}
