/*
 * Carries a transition trigger Id, limited to 0–255 so it fits the low byte of a transition key;
 * any other value throws ArgumentOutOfRangeException.
 */
using System;
namespace Welbetor.LS.ICM.Model.Models.Robot
{
    public class RobotStateEventArgs : EventArgs
    {
        public RobotStateEventArgs(int val)
        {
            if (0 <= val && val <= 255)
            {
                this.Id = val;
            }
            else
            {
                throw new ArgumentOutOfRangeException(
                    string.Format(LocalizeResource.Properties.Resources.EXEC_State_RequesedID, val));
            }
        }

        public int Id { get; private set; }
    }
}
