namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItem : ActionComponent
    {
        /// <summary>
        /// By default any error aborts the sequence; subclasses override this to retry or recover.
        /// </summary>
        public virtual ExecResult ErrExec(int code)
        {
            return new ExecResult(){ Result = EResult.AbortSequence };
        }
    }
}
