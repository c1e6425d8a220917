/*
 * Runs a table-driven state machine: rows are stored under a key built from the start state and
 * the event Id, and ChangeState follows the row that matches the current state. A creator passed
 * to the constructor fills the table through Add and returns the starting state.
 */
using System;
using System.Collections.Generic;
namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class RobotStateManager
    {
        private Dictionary<int, RoboTransition> transitionDic = new Dictionary<int, RoboTransition>();

        public RobotState CurrentState { get; private set; }

        public delegate void RoboStateChanedEventHandler(object sender, RobotStateEventArgs args);
        public event RoboStateChanedEventHandler StateChanged;

        public RobotStateManager(ITransitionCreatable itc)
        {
            if (itc != null)
            {
                // With a null creator the table stays empty and CurrentState stays null.
                this.CurrentState = itc.CreateTransition(this);
            }
        }

        public void ChangeState(object sender, RobotStateEventArgs arg)
        {
            RoboTransition tran = null;
            if (this.transitionDic.ContainsKey(RoboTransition.GetHashCode(this.CurrentState, arg)))
            {
                this.transitionDic.TryGetValue(RoboTransition.GetHashCode(this.CurrentState, arg), out tran);
                // The state is updated before StateChanged fires and before the action runs, so
                // both see the new state; if the action throws, the change stands.
                this.CurrentState = tran.FinalState;
                if (this.StateChanged != null)
                {
                    this.StateChanged(this, arg);
                }
                if (tran.Action != null)
                {
                    tran.Action(this, arg);
                }
            }
            else
            {
                // With no row for the current state and trigger, the state is left unchanged.
                throw new KeyNotFoundException(LocalizeResource.Properties.Resources.EXEC_StateManager_Transition);

            }
        }

        public void Clear()
        {
            this.transitionDic.Clear();
        }

        public void Add(RoboTransition transition)
        {
            // A second row for the same start state and event Id is rejected, so each pair leads
            // to exactly one end state.
            if (this.transitionDic.ContainsKey(transition.GetHashCode()) == false)
            {
                this.transitionDic.Add(transition.GetHashCode(), transition);
            }
            else
            {
                throw new ArgumentException(
                    string.Format(LocalizeResource.Properties.Resources.EXEC_StateManager_TransitionWithKey, transition.InitialState, transition.EventArgs));
            }
        }

        public bool Remove(RobotState state, RobotStateEventArgs servent)
        {
            return this.transitionDic.Remove(RoboTransition.GetHashCode(state, servent));
        }
    }
}
