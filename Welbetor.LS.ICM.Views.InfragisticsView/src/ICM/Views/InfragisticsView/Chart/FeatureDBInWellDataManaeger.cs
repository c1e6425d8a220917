/*
 * Caches, for one time point at a time, the object lists that a FeatureDB returns per well and
 * data source. GetObjectDataInWell calls Clear(t) first, so a request for a new time point empties
 * the cache, and only a cache miss queries the database.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Analysis.DBManager;

namespace Welbetor.LS.ICM.Views.InfragisticsView.Chart
{
    /// <summary>
    /// t分ごとのFeatureDBからウェル単位でデータ取得
    /// </summary>
    public class FeatureDBInWellDataManaeger
    {
        Dictionary<Tuple<int, int, string>, List<ObjectData>> datasDic = new Dictionary<Tuple<int, int, string>, List<ObjectData>>();

        /// <summary>
        /// タイムポイント
        /// </summary>
        int timePoint;

        /// <summary>
        /// キャッシュをクリアする。
        /// </summary>
        public void Clear()
        {
            timePoint = -1;
            datasDic.Clear();
        }


        /// <summary>
        /// 指定の秒数と異なるときは、キャッシュをクリアする。
        /// </summary>
        public void Clear(int t)
        {
            if (t != timePoint)
            {
                timePoint = t;
                datasDic.Clear();
            }
        }

        /// <summary>
        /// タイムポイントのデータ一覧より該当のウェルのデータを取得する。
        /// </summary>
        public List<ObjectData> GetObjectDataInWell(FeatureDB fDB, TableInfo tbInfo, int row, int col, int t)
        {
            // Must run before the lookup, or lists cached for an earlier time point would be
            // returned for this one.
            Clear(t);

            //PosYの場合行列を逆に指定している。
            var key = Tuple.Create(col, row, tbInfo.SourceName);
            if (datasDic.ContainsKey(key) && datasDic[key] != null) return datasDic[key];

            var datas = fDB.SelectObjectInWell(tbInfo.SourceName, 1, col, row, t, null);

            // A null result is not cached, so the next call for this well queries the database
            // again.
            if (datas == null)
                return null;

            datasDic.Add(key, datas);

            return datasDic[key];
        }


    }
}
