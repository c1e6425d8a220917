/*
 * Orders EActivationStatus values by their underlying integer, so sorting follows the enum's
 * numbers.
 */
using System.Collections.Generic;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// EActivationStatus の比較クラス
    /// </summary>
    public class ActivationStatusComparer : IComparer<EActivationStatus>
    {
        #region Methods

        /// <summary>
        /// 比較を行う
        /// </summary>
        public int Compare(EActivationStatus x, EActivationStatus y)
        {
            // Negative, zero or positive as x's number is below, equal to or above y's.
            return (int)x - (int)y;
        }

        #endregion
    }
}
