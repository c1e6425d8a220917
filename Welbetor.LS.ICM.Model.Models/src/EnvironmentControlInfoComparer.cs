/*
 * Treats two EnvironmentControlInfo values as equal when cover type, attachment type and table
 * type all match, so both must be non-null. GetHashCode returns the comparer's own hash, which is
 * the same for every object.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Model.Models
{
    public class EnvironmentControlInfoComparer : IEqualityComparer<EnvironmentControlInfo>
    {
        public bool Equals(EnvironmentControlInfo x, EnvironmentControlInfo y)
        {
            if (x.CoverType != y.CoverType) return false;
            if (x.AttachmentType != y.AttachmentType) return false;
            if (x.EnvironmentControlTableType != y.EnvironmentControlTableType) return false;
            return true;
        }

        public int GetHashCode(EnvironmentControlInfo obj)
        {
            return GetHashCode();
        }
    }
}
