/*
 * Controls a single Z axis on channel 1, translating named positions to device codes through a
 * lookup table. It sends move, speed, sensor, COFF and teaching commands through the base class.
 * SetPos and GetPos keep CurrentZMotorPos in step with the last position set or read. SetPos,
 * SetMove and SetMovePlus use the timeout given to the constructor, and the two move calls then
 * pause for the optional wait time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
	public partial class DeviceZMotor : MiscDeviceBase, IZMotor
	{
		private int waitTime;
		/// <summary>
		/// Stays null unless wait_ms is positive, which means no pause with the default of 0.
		/// </summary>
		private Action waitAct;
		/// <summary>
		/// Used only by SetPos, SetMove and SetMovePlus; the other calls use the overloads without
		/// a timeout.
		/// </summary>
		private int commandTimeOutMs;

		protected override string DeviceID
		{
			get { return "ZM_"; }
		}

		/// <summary>
		/// Maps each named position to the integer the device uses for it, with UNKNOWN as -1; the
		/// codes are distinct, so a reverse lookup finds at most one entry.
		/// </summary>
		private Dictionary<IZMotor_Pos, int> ZMotorPosDic = new Dictionary<IZMotor_Pos, int>()
		{
			{IZMotor_Pos.HOME, 0 },
			{IZMotor_Pos.WORK, 1 },
			{IZMotor_Pos.INIT, 2 },
			{IZMotor_Pos.SAVED1, 3 },
			{IZMotor_Pos.SAVED2, 4 },
			{IZMotor_Pos.SAVED3, 5 },
			{IZMotor_Pos.SAVED4, 6 },
			{IZMotor_Pos.UNKNOWN, -1 },
		};

		/// <summary>
		/// Cached position, UNKNOWN until SetPos or GetPos runs.
		/// </summary>
		private IZMotor_Pos CurrentZMotorPos = IZMotor_Pos.UNKNOWN;
		public DeviceZMotor( RemoteDeviceSerial remoteDevice, int timeout_ms, int wait_ms = 0 )
			: base( remoteDevice )
		{
			waitTime = wait_ms;
			if (0 < waitTime)
			{
				waitAct = () =>
				{
					System.Threading.Thread.Sleep(waitTime);
					return;
				};
			}
			this.commandTimeOutMs = timeout_ms;
		}


		/// <summary>
		/// Z軸のポジション位置の取得。
		/// </summary>
		public IZMotor_Pos GetPos()
		{
			var commandStr = CombineGetCommandStr("POS", 1);
			int pos = GetParameter( commandStr );
			// This is a reverse lookup by value: a reply of 4 gives SAVED2, a reply of -1 gives
			// UNKNOWN, and a reply with no entry, such as 9, also ends as UNKNOWN below.
			var result = ZMotorPosDic.Where(pair => pair.Value == pos);

			if (result == null || !result.Any())
				CurrentZMotorPos = IZMotor_Pos.UNKNOWN;
			else
				CurrentZMotorPos = result.First().Key;

			return CurrentZMotorPos;
		}

		public void SetPos( IZMotor_Pos param )
		{
			// Indexing the table throws KeyNotFoundException for an enum value it does not list;
			// UNKNOWN is listed and sends -1.
			var commandStr = CombineSetCommandStr( "POS", 1, ZMotorPosDic[param] );
			SetParameter( commandStr, commandTimeOutMs );

			// The cache changes only after SetParameter returns, so an exception leaves the
			// previous value in place.
			CurrentZMotorPos = param;
		}

		/// <summary>
		/// 移動絶対位置（パルス）及び、移動方法を設定できます。
		/// </summary>
		public int GetMove( )
		{
			var commandStr = CombineGetCommandStr( "MOVE", 1 );
			return GetParameter( commandStr );
		}
		public void SetMove( int param )
		{
			var commandStr = CombineSetCommandStr( "MOVE", 1, param );
			SetParameter( commandStr, commandTimeOutMs );
			// Blocks for waitTime after the move when a wait was configured; SetPos does not
			// pause.
			waitAct?.Invoke();
		}

		public void SetMovePlus( int param )
		{
			var commandStr = CombineSetCommandStr( "MOVE+", 1, param );
			SetParameter( commandStr, commandTimeOutMs );
			// Same as SetMove but under the MOVE+ keyword, with the same timeout and pause.
			waitAct?.Invoke();
		}
		public int GetSpeed()
		{
			var commandStr = CombineGetCommandStr("SPEED", 1);
			return GetParameter( commandStr );
		}
		/// <summary>
		/// Z軸の速度（パルス/sec)を設定する。
		/// </summary>
		public void SetSpeed( int param )
		{
			var commandStr = CombineSetCommandStr("SPEED", 1, param);
			SetParameter( commandStr );
		}

		public int GetSensor()
		{
			var commandStr = CombineGetCommandStr("SENSOR", 1);
			return GetParameter( commandStr );
		}
		public int GetCoff()
		{
			var commandStr = CombineGetCommandStr("COFF", 1);
			return GetParameter( commandStr );
		}

		public void SetCoff( int param )
		{
			var commandStr = CombineSetCommandStr("COFF", 1, param);
			SetParameter( commandStr );
		}

		public int GetTeachPos( IZMotor_Pos param )
		{
			// Sends the enum's own numeric value as the parameter, not its ZMotorPosDic code.
			var commandStr = CombineGetCommandStr("TEACHPOS", 1, (int)param);
			return GetParameter( commandStr );
		}
		/// <summary>
		/// ZMotorTeachingPosの設定
		/// ZMotor-Watarからの呼び出しのみ想定（Select-1～4）
		/// </summary>
		/// <param name="param"></param>
		public void SetTeachPos( IZMotor_Pos param )
		{
			// Also uses the enum's numeric value, sent as the only value after channel 1.
			var commandStr = CombineSetCommandStr("TEACHPOS", 1, (int)param);
			SetParameter( commandStr );
		}
	}
}
