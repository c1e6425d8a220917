/*
 * Migrates a CQ-cover environment-control parameter to version 2. Update returns false and changes
 * nothing for null or non-CQ input. For any other version, it loads a base parameter from
 * basePath, applies the V1-to-V2 table copy only when the version is 1, stamps version 2 and
 * returns true.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Model.Models.ECParam;

namespace Welbetor.LS.ICM.Model.Models
{
    public static class EnvironmentParameterUpdator
    {
        public static bool Update(string basePath, EnvironmentControlParameter target)
        {
            if (target == null)
                return false;
            if (target.CoverType != ECoverType.CQ)
                return false;

            // Any version other than 2 counts as an update, so a version 0 or 3 is also stamped 2,
            // though only version 1 has its tables copied.
            var isUpdated = target.Version != 2;
            if (isUpdated)
            {
                // V1->V2より前の場合内部情報が欠けているので、
                // 読み込み直す
                // 但しV1->V2の変換処理のみを適用
                var baseParam = EnvironmentControlParameterIO.Load(basePath);
                if (target.Version == 1)
                {
                    UpdateV1ToV2(baseParam, target);
                }

                target.Version = 2;
            }

            return isUpdated;
        }

        /// <summary>
        /// Replaces the target's temperature data with the base parameter's, either whole tables or
        /// only each table's calculator lists.
        /// </summary>
        private static void UpdateV1ToV2(EnvironmentControlParameter baseParameter, EnvironmentControlParameter target)
        {
            if (target == null)
                return;
            if (target.CoverType != ECoverType.CQ)
                return;

            // Null防止
            if (target.TemperatureTableList == null)
                return;

            // When the table counts differ, the target's tables are replaced wholesale by the base
            // tables. For example, a base with 3 tables and a target with 2 leaves the target with
            // the base's 3.
            if (baseParameter.TemperatureTableList.Count != target.TemperatureTableList.Count)
            {
                if (target.TemperatureTableList == null)
                    target.TemperatureTableList = new List<EnvironmentTable>();
                target.TemperatureTableList.Clear();
                target.TemperatureTableList.AddRange(baseParameter.TemperatureTableList);
                return;
            }

            // When the counts match, each table keeps its other settings but its calculator list
            // is refilled from the base table at the same index.
            for (int i = 0; i < target.TemperatureTableList.Count; i++)
            {
                var tgtTable = target.TemperatureTableList[i];
                var baseTable = baseParameter.TemperatureTableList[i];
                // Null防止
                if (tgtTable.TargetTemperatureCalculatorList == null)
                    tgtTable.TargetTemperatureCalculatorList = new List<TargetTemperatureCalculator>();
                tgtTable.TargetTemperatureCalculatorList.Clear();
                tgtTable.TargetTemperatureCalculatorList.AddRange(baseTable.TargetTemperatureCalculatorList);
            }
        }
    }
}
