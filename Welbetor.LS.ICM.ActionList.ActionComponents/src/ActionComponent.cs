/*
 * Base of the action tree: Add and Insert store nothing and return this, and both Exec overloads
 * do no work and return the shared ExecResult.OK.
 */
namespace Welbetor.LS.ICM.ActionList.ActionComponents
{
    public class ActionComponent
    {
        public virtual ActionComponent Add(ActionComponent item)
        {
            return this;
        }

        public virtual ActionComponent Insert(int index, ActionComponent item)
        {
            return this;
        }

        public virtual ExecResult Exec()
        {
            return ExecResult.OK;
        }

        public virtual ExecResult Exec(int index)
        {
            return ExecResult.OK;
        }
    }
}
