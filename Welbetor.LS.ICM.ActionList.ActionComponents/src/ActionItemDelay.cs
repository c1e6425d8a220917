/*
 * Blocks the calling thread for DelayTime milliseconds, then reports OK.
 */
using System.Threading;


namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionItemDelay : ActionItem
    {
        private int delayTime_ms;

        public int DelayTime
        {
            get { return delayTime_ms; }
            set { delayTime_ms = value; }
        }

        public ActionItemDelay(int time)
        {
            delayTime_ms = time;
        }

        public override ExecResult Exec()
        {
            // Zero or negative delays return at once. A running delay cannot be cut short by the
            // composites' cancel checks, which run only between items or indexes.
            if (delayTime_ms > 0)
            {
                Thread.Sleep(delayTime_ms);
            }
            return base.Exec();
        }

        public override ExecResult Exec(int index)
        {
            return Exec();
        }
    }
}
