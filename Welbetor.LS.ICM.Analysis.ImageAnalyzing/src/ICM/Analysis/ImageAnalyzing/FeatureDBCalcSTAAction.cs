/*
 * Runs FeatureDB.CalcTimeSTAData as one database action. Callers set DB and a six-element
 * InputParameter, and also set WellNumber, Row, Col, TimePoint and CallBackUpdateWellTable.
 * Execution then runs the calculation, rethrows any exception carried in the returned ResultObj,
 * and invokes the callback with those four properties.
 */
using Welbetor.LS.ICM.Analysis.DBManager;
using System;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    internal class FeatureDBCalcSTAAction : IFeatureDBAction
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
            // Unboxing needs exact types: indices 0 to 3 and 5 must be boxed int and index 4 a
            // boxed DateTimeOffset, so a boxed long at index 0 throws InvalidCastException.
            ResultObj ret = db.CalcTimeSTAData((int)inputParameter[0], (int)inputParameter[1], (int)inputParameter[2], (int)inputParameter[3], (DateTimeOffset)inputParameter[4], (int)inputParameter[5]);
            if (ret.Exception != null)
            {
                throw ret.Exception;
            }
            // Reached only when ResultObj carries no exception. CallBackUpdateWellTable must be
            // set first, since invoking a null delegate throws NullReferenceException.
            CallBackUpdateWellTable(WellNumber, Row, Col, TimePoint);
        }
        public int WellNumber { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        public int TimePoint { get; set; }
        public Action<int, int, int, int> CallBackUpdateWellTable { get; set; }
        public override string ToString()
        {
            // Unboxes the same six values as Execution, so it also needs InputParameter set.
            string param = ((int)inputParameter[0]).ToString() + "," + ((int)inputParameter[1]).ToString() + "," 
                + ((int)inputParameter[2]).ToString() + "," + ((int)inputParameter[3]).ToString() + "," 
                + ((DateTimeOffset)inputParameter[4]).ToString() + "," + ((int)inputParameter[5]).ToString();
            return "Calc Time STA Data:" + param;
        }
    }
}
