using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
	/// <summary>
	/// IZMotor speed-profile members that DeviceZMotor.cs does not hold, on channel 1 like the
	/// rest of the Z motor's commands.
	/// </summary>
	public partial class DeviceZMotor
	{
		public int GetSpeedMin()
		{
			var commandStr = CombineGetCommandStr("SPEEDMIN", 1);
			return GetParameter( commandStr );
		}

		/// <summary>
		/// Each limit is its own command, with no check here that min stays below max. Between
		/// SetSpeedMin and SetSpeedMax, the motor holds one new limit and one old one.
		/// </summary>
		public void SetSpeedMin( int param )
		{
			var commandStr = CombineSetCommandStr("SPEEDMIN", 1, param);
			SetParameter( commandStr );
		}

		public int GetSpeedMax()
		{
			var commandStr = CombineGetCommandStr("SPEEDMAX", 1);
			return GetParameter( commandStr );
		}

		public void SetSpeedMax( int param )
		{
			var commandStr = CombineSetCommandStr("SPEEDMAX", 1, param);
			SetParameter( commandStr );
		}

		/// <summary>
		/// Acceleration and deceleration are set independently, so writing one leaves the other as
		/// the unit holds it.
		/// </summary>
		public int GetAcceleration()
		{
			var commandStr = CombineGetCommandStr("ACCELERATION", 1);
			return GetParameter( commandStr );
		}

		public void SetAcceleration( int param )
		{
			var commandStr = CombineSetCommandStr("ACCELERATION", 1, param);
			SetParameter( commandStr );
		}

		public int GetDeceleration()
		{
			var commandStr = CombineGetCommandStr("DECELERATION", 1);
			return GetParameter( commandStr );
		}

		public void SetDeceleration( int param )
		{
			var commandStr = CombineSetCommandStr("DECELERATION", 1, param);
			SetParameter( commandStr );
		}
	}
}
