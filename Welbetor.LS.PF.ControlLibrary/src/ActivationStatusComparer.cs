using System.Collections;
using System.Collections.Generic;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// use to sort Activation soft!
    /// on status :defined sort order in EActivationStauts
    /// undefined and detail - > order by defined status
    /// </summary>
    public class ActivationStatusComparer : IComparer<EActivationStatus>
    {

        #region 実装されたメンバー
        public int Compare(EActivationStatus x, EActivationStatus y)
        {
            // Sorts ascending by numeric value, so reordering EActivationStatus members changes
            // the sort order.
            int ret = (int)x - (int)y;
            return ret;
        }
        #endregion
    }
}
