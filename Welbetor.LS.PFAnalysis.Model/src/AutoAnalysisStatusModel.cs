/*
 * Keeps one status manager for each of five message kinds, 2001, 2003, 3001, 3005 and 4001. Each
 * manager is a StatusManager typed by its own status enum, so the manager for one kind holds that
 * kind's values. The managers are created as field initialisers, and the constructor then sets
 * every one to its Idle value before any caller can read it. Callers read or replace each manager
 * through its matching property.
 */
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    public class AutoAnalysisStatusModel
    {
        private No2001MassageProcessStatusManager no2001MsgRcvProcessStatusManager = new No2001MassageProcessStatusManager();
        private No2003MassageProcessStatusManager no2003MsgRcvProcessStatusManager = new No2003MassageProcessStatusManager();
        private No3001MassageProcessStatusManager no3001MsgRcvProcessStatusManager = new No3001MassageProcessStatusManager();
        private No3005MassageProcessStatusManager no3005MsgRcvProcessStatusManager = new No3005MassageProcessStatusManager();
        private No4001MassageProcessStatusManager no4001MsgRcvProcessStatusManager = new No4001MassageProcessStatusManager();

        public AutoAnalysisStatusModel()
        {
            initializeMessageStatus();
        }
        
        /// <summary>
        /// Field initialisers run before the constructor body, so all five managers already exist
        /// when these assignments run. The order of the lines does not matter, since each one
        /// touches a separate object.
        /// </summary>
        private void initializeMessageStatus()
        {
            this.no2001MsgRcvProcessStatusManager.Status = No2001MessageProcessStatus.No2001MsgIdle;
            this.no2003MsgRcvProcessStatusManager.Status = No2003MessageProcessStatus.No2003MsgIdle;
            this.no3001MsgRcvProcessStatusManager.Status = No3001MessageProcessStatus.No3001MsgIdle;
            this.no3005MsgRcvProcessStatusManager.Status = No3005MessageProcessStatus.No3005MsgIdle;
            this.no4001MsgRcvProcessStatusManager.Status = No4001MessageProcessStatus.No4001MsgIdle;
        }

        /// <summary>
        /// The setter stores the given manager as it is. A replacement keeps whatever Status it
        /// already holds and is not reset to Idle. A null value makes later reads of this property
        /// return null.
        /// </summary>
        public No2001MassageProcessStatusManager No2001MsgRcvProcessStatusManager
        {
            get { return no2001MsgRcvProcessStatusManager; }
            set { no2001MsgRcvProcessStatusManager = value; }
        }

        public No2003MassageProcessStatusManager No2003MsgRcvProcessStatusManager
        {
            get { return no2003MsgRcvProcessStatusManager; }
            set { no2003MsgRcvProcessStatusManager = value; }
        }

        public No3001MassageProcessStatusManager No3001MsgRcvProcessStatusManager
        {
            get { return no3001MsgRcvProcessStatusManager; }
            set { no3001MsgRcvProcessStatusManager = value; }
        }

        public No3005MassageProcessStatusManager No3005MsgRcvProcessStatusManager
        {
            get { return no3005MsgRcvProcessStatusManager; }
            set { no3005MsgRcvProcessStatusManager = value; }
        }

        public No4001MassageProcessStatusManager No4001MsgRcvProcessStatusManager
        {
            get { return no4001MsgRcvProcessStatusManager; }
            set { no4001MsgRcvProcessStatusManager = value; }
        }

    }

    /// <summary>
    /// Each empty subclass fixes StatusManager's type argument to one message kind's status enum,
    /// which gives the matching property a named type.
    /// </summary>
    public class No2001MassageProcessStatusManager : StatusManager<No2001MessageProcessStatus> { }

    public class No2003MassageProcessStatusManager : StatusManager<No2003MessageProcessStatus> { }

    public class No3001MassageProcessStatusManager : StatusManager<No3001MessageProcessStatus> { }

    public class No3005MassageProcessStatusManager : StatusManager<No3005MessageProcessStatus> { }

    public class No4001MassageProcessStatusManager : StatusManager<No4001MessageProcessStatus> { }
}
