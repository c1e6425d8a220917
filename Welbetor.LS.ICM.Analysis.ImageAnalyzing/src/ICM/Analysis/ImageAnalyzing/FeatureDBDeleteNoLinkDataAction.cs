/*
 * Runs FeatureDB.RemoveNoLinkObjectOfFeatureDB as a database action. After DB and a three-int
 * InputParameter are set, Execution checks both, runs the removal, and rethrows any exception held
 * by the returned ResultObj.
 */
using Welbetor.LS.ICM.Analysis.DBManager;
using System;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    internal class FeatureDBDeleteNoLinkDataAction : IFeatureDBAction
    {
        protected FeatureDB db;
        protected object[] inputParameter;

        public FeatureDB DB
        {
            get
            {
                return this.db;
            }
            set
            {
                this.db = value;
            }
        }

        public object[] InputParameter
        {
            get
            {
                return this.inputParameter;
            }
            set
            {
                this.inputParameter = value;
            }
        }

        public virtual void Execution()
        {
            if (this.db == null)
            {
                throw new Exception("Set DB Property");
            }
            if (this.inputParameter == null)
            {
                throw new Exception("Set InputParameter Property");
            }
            // Indices 0 to 2 must be boxed int values; any further elements are ignored.
            ResultObj ret = db.RemoveNoLinkObjectOfFeatureDB((int)inputParameter[0], (int)inputParameter[1], (int)inputParameter[2]);
            // Errors held in ResultObj are rethrown so the caller sees them as an exception.
            if (ret.Exception != null)
            {
                throw ret.Exception;
            }
        }

        public override string ToString()
        {
            // Comma-joins the three values for a label, e.g. 1, 2, 3 gives "FeatureDB Delete
            // NoLink Data:1,2,3".
            string param = ((int)inputParameter[0]).ToString() + "," + ((int)inputParameter[1]).ToString() + "," + ((int)inputParameter[2]).ToString();
            return "FeatureDB Delete NoLink Data:" + param;
        }
    }
}
