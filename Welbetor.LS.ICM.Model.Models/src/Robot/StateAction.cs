using System;

namespace Welbetor.LS.ICM.Model.Models.Robot
{
    /// <summary>
    /// This Delegate describes Action executed when state about SiLA error occured.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
    public delegate void StateAction(object sender, RobotStateEventArgs eventArgs);
}
