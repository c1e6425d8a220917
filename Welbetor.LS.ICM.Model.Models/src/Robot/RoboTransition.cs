/*
 * One row of a state table: a start state and an event Id lead to an end state and an optional
 * action, and the hash serves as the row's key in the table.
 */
using System;
namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class RoboTransition
    {
        public RobotState InitialState { get; private set; }
        public RobotStateEventArgs EventArgs { get; private set; }
        public RobotState FinalState { get; private set; }
        public StateAction Action { get; private set; }

        public RoboTransition(RobotState iniState, RobotStateEventArgs args, RobotState finState, StateAction act)
        {
            this.InitialState = iniState;
            this.EventArgs = args;
            this.FinalState = finState;
            this.Action = act;
        }

        public override int GetHashCode()
        {
            return GetHashCode(InitialState, EventArgs);
        }

        public static int GetHashCode(RobotState state, RobotStateEventArgs args)
        {
            // Id lies in 0–255, so it fills the zeroed low byte without a carry; a state hash of 3
            // with Id 5 gives 768 + 5 = 773.
            return (state.GetHashCode() << 8) + args.Id;
        }
    }
}
