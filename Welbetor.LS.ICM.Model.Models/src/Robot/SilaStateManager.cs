/*
 * Defines the main state machine and exposes each state entry as a public event. ResetMgr creates
 * a fresh RobotStateManager with this object as its creator, so CreateTransition fills the new
 * table and sets the start state. ChangeState and ActiveState then go through that manager. Each
 * row's action is a private handler for the state it enters, which raises the matching event
 * through DoEvent only when that event has subscribers. Before the first ResetMgr, ActiveState is
 * null and ChangeState throws NullReferenceException.
 */
using System.Linq;
using Welbetor.LS.ICM.IRobotService;
namespace Welbetor.LS.ICM.Model.Models.Robot
{
    /// <summary>
    /// Builds the main-state table; a new manager starts in Startup, where Reset is the only
    /// accepted trigger.
    /// </summary>
    public class SilaStateManager : ITransitionCreatable
    {
        private RobotStateManager maneger = null;
        #region state action events

        public event StateAction StartupEvent;
        private void OnStartUp(object sender, RobotStateEventArgs sevent)
        {
            this.StartupEvent(sender, sevent);
        }

        public event StateAction ResettingEvent;
        private void OnResetting(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.ResettingEvent);
        }

        public event StateAction StanbyEvent;
        private void OnStanby(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.StanbyEvent);
        }

        public event StateAction InitializingEvent;
        private void OnInitializing(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.InitializingEvent);
        }

        public event StateAction IdleEvent;
        private void OnIdle(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.IdleEvent);
        }

        public event StateAction PauseEvent;
        private void OnPause(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.PauseEvent);
        }

        public event StateAction InErrorEvent;
        private void OnInError(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.InErrorEvent);
        }

        public event StateAction BusyEvent;
        private void OnBusy(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.BusyEvent);
        }

        public event StateAction ErrorHandlingEvent;
        private void OnErrorHandling(object sender, RobotStateEventArgs sevent)
        {
            DoEvent(sender, sevent, this.ErrorHandlingEvent);
        }

        #endregion state action events

        /// <summary>
        /// A null act means the event has no subscribers, and the step is skipped.
        /// </summary>
        private void DoEvent(object sender, RobotStateEventArgs sevent, StateAction act)
        {
            if (act != null)
            {
                act.Invoke(sender, sevent);
            }
        }

        public void ChangeState(object sender, RobotStateEventArgs arg)
        {
            // The manager throws KeyNotFoundException when the active state has no row for this
            // trigger, and the state stays as it was.
            this.maneger.ChangeState(sender, arg);
        }

        public RobotState ActiveState
        {
            get
            {
                RobotState state = null;
                if (this.maneger != null)
                {
                    state = this.maneger.CurrentState;
                }
                return state;
            }
        }

        /// <summary>
        /// Each call discards the old manager and its state, so the machine starts over in Startup.
        /// </summary>
        public void ResetMgr()
        {
            this.maneger = new RobotStateManager(this);
        }

        public RobotState CreateTransition(RobotStateManager mgr)
        {
            // state define
            var unknown = new RobotState(State.Startup.ToString());
            // These states are new objects on every call. The rows below share them, so the
            // FinalState left in CurrentState is the same object used as the InitialState of later
            // rows, and the key lookup matches.
            var reset = new RobotState(State.Resetting.ToString());
            var stanby = new RobotState(State.Standby.ToString());
            var init = new RobotState(State.Initializing.ToString());
            var idle = new RobotState(State.Idle.ToString());
            var pause = new RobotState(State.Paused.ToString());
            var error = new RobotState(State.InError.ToString());
            var busy = new RobotState(State.Busy.ToString());
            var handling = new RobotState(State.ErrorHandling.ToString());

            // Each row's action is the handler for the state it enters; a row into Busy, for
            // example, runs OnBusy, which raises BusyEvent.
            var resetting = new StateAction(OnResetting);
            var stand = new StateAction(OnStanby);
            var initializing = new StateAction(OnInitializing);
            var idling = new StateAction(OnIdle);
            var pausing = new StateAction(OnPause);
            var erroot = new StateAction(OnInError);
            var busying = new StateAction(OnBusy);
            var handler = new StateAction(OnErrorHandling);

            // Clearing first lets the table be rebuilt on the same manager without Add throwing on
            // duplicate rows; each trigger's enum value must also lie in 0–255, or
            // RobotStateEventArgs throws during the build.
            mgr.Clear();

            // unknown -> resetting; by application invoking
            mgr.Add(new RoboTransition(unknown, new RobotStateEventArgs((int)TransitionState.Reset), reset, resetting));

            // resetting -> stanby; by executionManaer task
            mgr.Add(new RoboTransition(reset, new RobotStateEventArgs((int)TransitionState.ResetComp), stanby, stand));
            // Resetting, Initializing and Busy all move to InError on ApplicationError, and no row
            // leaves InError, so only a new table from ResetMgr gets out of it.
            mgr.Add(new RoboTransition(reset, new RobotStateEventArgs((int)TransitionState.ApplicationError), error, erroot));

            // standby activate; receive from EC
            mgr.Add(new RoboTransition(stanby, new RobotStateEventArgs((int)TransitionState.ResetComp), stanby, stand));
            // Standby on ResetComp, just above, stays in Standby and raises StanbyEvent again;
            // Initialize moves on to Initializing.
            mgr.Add(new RoboTransition(stanby, new RobotStateEventArgs((int)TransitionState.Initialize), init, initializing));

            // initializing -> idle; receive application reqest
            mgr.Add(new RoboTransition(init, new RobotStateEventArgs((int)TransitionState.InitializeComp), idle, idling));
            mgr.Add(new RoboTransition(init, new RobotStateEventArgs((int)TransitionState.ApplicationError), error, erroot));

            // idle -> pause; ec request
            mgr.Add(new RoboTransition(idle, new RobotStateEventArgs((int)TransitionState.Pause), pause, pausing));
            // idle -> busy; ec request
            mgr.Add(new RoboTransition(idle, new RobotStateEventArgs((int)TransitionState.Busy), busy, busying));
            // idle -> resetting; ec requset
            mgr.Add(new RoboTransition(idle, new RobotStateEventArgs((int)TransitionState.Reset), reset, resetting));
            // idle activation; task
            mgr.Add(new RoboTransition(idle, new RobotStateEventArgs((int)TransitionState.InitializeComp), idle, idling));

            // pause -> idle; task
            mgr.Add(new RoboTransition(pause, new RobotStateEventArgs((int)TransitionState.InitializeComp), idle, idling));

            // busy -> errorhandling; network error detect and error task request
            mgr.Add(new RoboTransition(busy, new RobotStateEventArgs((int)TransitionState.ErrorrHandling), handling, handler));
            mgr.Add(new RoboTransition(busy, new RobotStateEventArgs((int)TransitionState.ApplicationError), error, erroot));

            // busy -> idle; by task
            mgr.Add(new RoboTransition(busy, new RobotStateEventArgs((int)TransitionState.InitializeComp), idle, idling));
            // Busy while already Busy stays in Busy and raises BusyEvent again. A full run from a
            // new table goes Startup, Reset to Resetting, ResetComp to Standby, Initialize to
            // Initializing, InitializeComp to Idle, Busy to Busy, and InitializeComp back to Idle.
            mgr.Add(new RoboTransition(busy, new RobotStateEventArgs((int)TransitionState.Busy), busy, busying));

            // errorhandling activation; by task
            mgr.Add(new RoboTransition(handling, new RobotStateEventArgs((int)TransitionState.ErrorrHandling), handling, handler));

            // errorhandling -> busy; by task
            mgr.Add(new RoboTransition(handling, new RobotStateEventArgs((int)TransitionState.Busy), busy, busying));

            // Startup is only the start; no transition leads back into it.
            return unknown;

        }
    }
}
