namespace Welbetor.LS.ICM.Model.Models.Robot
{
    /// <summary>
    /// This Interface describes method creating next state.
    /// </summary>
    public interface ITransitionCreatable
    {
        /// <summary>
        /// Create next state instance using manager.
        /// </summary>
        /// <param name="mgr">RobotStateManager in State Machine.</param>
        /// <returns></returns>
        RobotState CreateTransition(RobotStateManager mgr);
    }
}
