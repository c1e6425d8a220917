using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Analysis.DBManager;
using Welbetor.LS.ICM.Models.ModelData.Data;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    /// <summary>
    /// 後処理Provider
    /// Holds the post-processing controllers and the actions through which they report progress
    /// and close the measurement.
    /// </summary>
    public class PostprocessProvider
    {
        private CellSearchController cellSearchController = new CellSearchController();

        /// <summary>
        /// 進捗通知
        /// </summary>
        public Action<ProgressValue> ProgressAct { get; set; }

        /// <summary>
        /// 計測を閉じる
        /// </summary>
        public Action<object> CloseMeasurementAct { get; set; }

        /// <summary>
        /// Passes the setting to the cell search controller that both lookups below also go
        /// through.
        /// </summary>
        public void Initialize(CellPathfinderSetting setting)
        {
            cellSearchController.Initialize(setting);
        }

        public List<Tuple<string, string>> GetObjectHasCenterInfo(FeatureDBWithCPf featureDB, List<ColumnInfo> columnInfo)
        {
            return cellSearchController.GetObjectHasCenterInfo(featureDB, columnInfo);
        }

        /// <summary>
        /// The tuple and isWellCenter come back unchanged from the cell search controller, so this
        /// provider adds no rule of its own.
        /// </summary>
        public Tuple<string, string, string> GetCenterColumnKey(string targetObject, List<ColumnInfo> columnInfo, out bool isWellCenter)
        {
            return cellSearchController.GetCenterColumnKey(targetObject, columnInfo, out isWellCenter);
        }
    }
}
