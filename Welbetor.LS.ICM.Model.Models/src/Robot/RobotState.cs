namespace Welbetor.LS.ICM.Model.Models.Robot
{
	/// <summary>
	/// Data of robot state
	/// </summary>
	public class RobotState
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public RobotState(string val)
		{
			// Only assignment of State; the private setter keeps it fixed afterwards.
			State = val;
		}

		/// <summary>
		/// Name of state
		/// </summary>
		public string State { get; private set; }
	}
}
