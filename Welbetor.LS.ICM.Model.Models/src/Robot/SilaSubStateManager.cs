/*
 * Defines the sub-state machine, which starts in Processing and raises a public event on entering
 * each sub-state. ResetMgr clears CommandDescriptions and builds a new RobotStateManager with this
 * object as its creator, which fills the table through CreateTransition. ChangeState then goes
 * through that manager and records the state it left in BeforeState. Unlike the main machine,
 * ActiveState has no null check, so both it and ChangeState throw NullReferenceException before
 * the first ResetMgr.
 */
using System.Collections.Generic;
using Welbetor.LS.ICM.IRobotService;
namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class SilaSubStateManager : ITransitionCreatable
    {


        private RobotStateManager maneger = null;

        #region state action events

        public event StateAction AsynchPausedEvent;
        private void OnAsynchPaused(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.AsynchPausedEvent);
        }

        public event StateAction DataWaitingEvent;
        private void OnDataWaiting(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.DataWaitingEvent);
        }

        public event StateAction PauseRequestedEvent;
        private void OnPauseRequested(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.PauseRequestedEvent);
        }

        public event StateAction ProcessingEvent;
        private void OnProcessing(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.ProcessingEvent);
        }

        public event StateAction ResponseWaitingEvent;
        private void OnResponseWaiting(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.ResponseWaitingEvent);
        }

        #endregion state action events

        public void ChangeState(object sender, RobotStateEventArgs arg)
        {
            // The state is read before the change because the manager replaces it. BeforeState is
            // set only after the manager returns, so a rejected trigger leaves BeforeState as it
            // was, and actions that run inside the change still see the older value.
            RobotState tmp = this.ActiveState;
            this.maneger.ChangeState(sender, arg);
            // For example, Processing with PauseRequest gives an ActiveState of PauseRequested and
            // a BeforeState of Processing.
            this.BeforeState = tmp;
        }

        private void DoEvent(object sender, RobotStateEventArgs sevent, StateAction act)
        {
            if (act != null)
            {
                act.Invoke(sender, sevent);
            }
        }

        public RobotState BeforeState { get; private set; }
        public RobotState ActiveState
        {
            get
            {
                return this.maneger.CurrentState;
            }
        }

        /// <summary>
        /// Cleared on each ResetMgr, so descriptions do not outlive a reset.
        /// </summary>
        public List<CommandDescription> CommandDescriptions = new List<CommandDescription>();

        public void ResetMgr()
        {
            this.CommandDescriptions.Clear();
            this.maneger = new RobotStateManager(this);
        }

        /// <summary>
        /// Expects an empty manager: it does not clear the table, so running it twice on one
        /// manager makes Add throw on the first repeated row.
        /// </summary>
        public RobotState CreateTransition(RobotStateManager mgr)
        {
            var asynch = new RobotState(Substate.AsynchPaused.ToString());
            var data = new RobotState(Substate.DataWaiting.ToString());
            var pause_requested = new RobotState(Substate.PauseRequested.ToString());
            var processing = new RobotState(Substate.Processing.ToString());
            var response = new RobotState(Substate.ResponseWaiting.ToString());


            // Each action raises the event of the state its row enters; any row into AsynchPaused,
            // for example, runs OnAsynchPaused.
            var pausereq = new StateAction(OnAsynchPaused);
            var waitdata = new StateAction(OnDataWaiting);
            var wait = new StateAction(OnPauseRequested);
            var process = new StateAction(OnProcessing);
            var wait2 = new StateAction(OnResponseWaiting);

            #region processing transition

            // Wake in Processing stays in Processing and raises ProcessingEvent again.
            mgr.Add(new RoboTransition(processing, new RobotStateEventArgs((int)TransitionSubstate.Wake), processing, process));
            mgr.Add(new RoboTransition(processing, new RobotStateEventArgs((int)TransitionSubstate.PauseRequest), pause_requested, wait));
            mgr.Add(new RoboTransition(processing, new RobotStateEventArgs((int)TransitionSubstate.WaitResponse), response, wait2));
            mgr.Add(new RoboTransition(processing, new RobotStateEventArgs((int)TransitionSubstate.WaitData), data, waitdata));

            #endregion processing transition

            #region pauseRequested transition

            // PauseRequested leaves only on End, to AsynchPaused; ResponseWaiting below does the
            // same.
            mgr.Add(new RoboTransition(pause_requested, new RobotStateEventArgs((int)TransitionSubstate.End), asynch, pausereq));

            #endregion pauseRequested transition

            #region asynchPaused transition

            mgr.Add(new RoboTransition(asynch, new RobotStateEventArgs((int)TransitionSubstate.Wake), processing, process));
            mgr.Add(new RoboTransition(asynch, new RobotStateEventArgs((int)TransitionSubstate.WaitResponse), response, wait2));
            // End in AsynchPaused stays in AsynchPaused and raises AsynchPausedEvent again.
            mgr.Add(new RoboTransition(asynch, new RobotStateEventArgs((int)TransitionSubstate.End), asynch, pausereq));

            #endregion asynchPaused transition

            #region waitingResponse transition

            mgr.Add(new RoboTransition(response, new RobotStateEventArgs((int)TransitionSubstate.End), asynch, pausereq));

            #endregion waitingResponse transition

            #region waitData transition

            // DataWaiting accepts WaitData, End and Wake; any other trigger from it throws
            // KeyNotFoundException in the manager.
            mgr.Add(new RoboTransition(data, new RobotStateEventArgs((int)TransitionSubstate.WaitData), data, waitdata));
            mgr.Add(new RoboTransition(data, new RobotStateEventArgs((int)TransitionSubstate.End), asynch, pausereq));
            mgr.Add(new RoboTransition(data, new RobotStateEventArgs((int)TransitionSubstate.Wake), processing, process));

            #endregion waitData transition

            // Example: Processing, then PauseRequest to PauseRequested, End to AsynchPaused, and
            // Wake back to Processing.
            return processing;
        }
    }
}
