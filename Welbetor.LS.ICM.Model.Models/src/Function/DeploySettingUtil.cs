/*
 * Decides whether two deploy settings have the same layout by comparing the lists returned by
 * their GetHashCodes position by position.
 */
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models.Function
{
    public class DeploySettingUtil
    {
        /// <summary>
        /// deployAとdeployBの配置が同じかどうかを判定する
        /// </summary>
        /// <param name="deployA"></param>
        /// <param name="deployB"></param>
        /// <returns></returns>
        public static bool CheckDiffDeploy(DeploySetting deployA, DeploySetting deployB)
        {
            // Returns true only when both settings are non-null and their lists match element for
            // element. For example, [3,5] against [3,5] gives true, [3,5] against [3,6] gives
            // false, and two nulls give false.
            if (deployA != null && deployB != null
                && deployB.GetHashCodes().Count == deployA.GetHashCodes().Count)
            {
                for (int i = 0; i < deployB.GetHashCodes().Count; ++i)
                {
                    if (deployB.GetHashCodes()[i] != deployA.GetHashCodes()[i])
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
    }
}
