/*
 * Inserts one row set into a FeatureDB table from a parameter array that callers fill in
 * beforehand. Both the DB and InputParameter properties must be set before Execution runs; the
 * array carries the table name, a dictionary of values and a dictionary of arrays, in that order.
 * Errors reported in the returned result are rethrown, and ToString labels the action with the
 * table name.
 */
using Welbetor.LS.ICM.Analysis.DBManager;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    /// <summary>
    /// FeatureDBテーブルにInsertするときに使用するクラス
    /// </summary>
    class FeatureDBInsertAction : IFeatureDBAction
    {
        #region IFeatureDBAction メンバ
        protected FeatureDB db;
        protected object[] inputParameter;

        /// <summary>
        /// テーブルに設定
        /// </summary>
        public FeatureDB DB
        {
            get { return db; }
            set { db = value; }
        }

        /// <summary>
        /// プロパティから値を設定、フィールドから値を取得
        /// </summary>
        public object[] InputParameter
        {
            get { return inputParameter; }
            set { inputParameter = value; }
        }

        /// <summary>
        /// Insert実行
        /// </summary>
        public virtual void Execution()
        {
            // Missing properties raise a plain System.Exception naming the property to set, before
            // any element is read or cast.
            if ( null == db )
            {
                throw new System.Exception("Set DB Property");
            }
            if ( null == inputParameter )
            {
                throw new System.Exception("Set InputParameter Property");
            }

            // Elements are cast by position, so an array with fewer than three elements, or with
            // elements of other types, fails here.
            ResultObj ret = db.InsertData((string)inputParameter[0], (System.Collections.Generic.Dictionary<string, object>)inputParameter[1],
                                          (System.Collections.Generic.Dictionary<string, System.Array>)inputParameter[2]);
            // Failure comes back inside the result rather than as a thrown exception, so it is
            // rethrown here for the caller to see.
            if ( null != ret.Exception )
            {
                throw ret.Exception;
            }
        }
        #endregion

        public override string ToString()
        {
            // The table name is used only when the first element is a string; {"T1", ...} gives
            // "Insert:T1", while a null array gives just "Insert:".
            string tablename = ( null != inputParameter && this.inputParameter[0] is string ) ? (string)this.inputParameter[0] : "";
            return "Insert:" + tablename;
        }
    }
}
