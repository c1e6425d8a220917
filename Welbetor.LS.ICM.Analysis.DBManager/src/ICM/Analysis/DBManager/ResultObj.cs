/*
 * Carries the outcome of a database call: a success flag, the time it returned, any exception, and
 * an optionally auto-assigned row ID. Its setters are internal, so only this assembly fills it in.
 */
using System;

namespace Welbetor.LS.ICM.Analysis.DBManager
{
    public struct ResultObj
    {
        private DateTimeOffset returnTime;
        private bool result;
        private Exception exception;
        private long? autoSetID;
        public DateTimeOffset ReturnTime { get { return returnTime; } internal set { returnTime = value; } }
        public bool Result { get { return result; } internal set { result = value; } }
        public Exception Exception { get { return exception; } internal set { exception = value; } }
        public long? AutoSetID { get { return autoSetID; } internal set { autoSetID = value; } }
        /// <summary>
        /// Each read builds a new failed result stamped with the current time and wrapping an
        /// ArgumentNullException.
        /// </summary>
        public static ResultObj NothingFeatureDB
        {
            get
            {
                return new ResultObj() { Result = false, ReturnTime = DateTimeOffset.Now, Exception = new ArgumentNullException("Nothing FeatureDB") };
            }
        }
    }
}
