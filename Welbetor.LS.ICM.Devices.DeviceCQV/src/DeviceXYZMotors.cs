/*
 * Drives an XYZ stage over a serial link, sending each coordinate set as one command with the X, Y
 * and Z values in that order on channel ch, which defaults to 1. Position, move, speed and
 * teaching-position reads return integer lists through GetParameterIntList. After MOVE and MOVE+
 * commands the calling thread is paused for the wait time given to the constructor. Other commands
 * return as soon as SetParameter does. The pause is fixed at construction, since nothing later
 * changes it.
 */
using System;
using System.Collections.Generic;
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
	public class DeviceXYZMotors : MiscDeviceBase, IXYZMotors
	{
		/// <summary>
		/// Pause in milliseconds after move commands, copied from the constructor argument.
		/// </summary>
		private int waitTime;
		/// <summary>
		/// Stays null when the wait is 0 or negative, so the ?.Invoke calls after moves do nothing;
		/// otherwise it blocks the calling thread for waitTime.
		/// </summary>
		private Action waitAct;
		protected override string DeviceID
		{
			get { return "XYZ_"; }
		}

		public DeviceXYZMotors( RemoteDeviceSerial remoteDevice, int wait_ms = 50)
			: base( remoteDevice )
		{
			waitTime = wait_ms;
			// For example, the default wait_ms of 50 creates a 50 ms sleep, while wait_ms = 0
			// leaves waitAct null.
			if (0 < waitTime)
			{
				waitAct = () =>
				{
					System.Threading.Thread.Sleep(waitTime);
					return;
				};
			}
		}

		///<summary>座標を0→0～65535に変更</summary>
		///<param name="ch">1(XYZ) or 2(U)</param>
		///<return>座標の現在位置</return>
		public List<int> GetPos( int ch = 1 )
		{
			var commandStr = CombineGetCommandStr( "POS", ch );
			// The number and order of values in the reply come from the device; nothing here
			// checks that three values come back.
			return GetParameterIntList( commandStr );
		}

		///<summary>座標を0→0～65535に変更</summary>
		///<param name="ch">1(XYZ) or 2(U)</param>
		///<param name="xPos">移動先絶対位置(X)</param>
		///<param name="yPos">移動先絶対位置(Y)</param>
		///<param name="zPos">移動先絶対位置(Z)</param>
		public void SetPos( IStage_Pos xPos, IStage_Pos yPos, IZMotor_Pos zPos, int ch = 1 )
		{
			// The enums are cast to their numeric values and forwarded, so those numbers are sent
			// as raw coordinates.
			SetPos( (int)xPos, (int)yPos, (int)zPos, ch );
		}

		///<summary>座標を0→0～65535に変更</summary>
		///<param name="ch">1(XYZ) or 2(U)</param>
		///<param name="xPos">移動先絶対位置(X)</param>
		///<param name="yPos">移動先絶対位置(Y)</param>
		///<param name="zPos">移動先絶対位置(Z)</param>
		public void SetPos( int xPos, int yPos, int zPos, int ch = 1 )
		{
			// The order X, Y, Z is the command's layout and must not change.
			var list = new List<int>();
			list.Add( xPos );
			list.Add( yPos );
			list.Add( zPos );

			var commandStr = CombineSetCommandStr( "POS", ch, list );
			SetParameter( commandStr );
		}

		/// <summary>
		/// 移動絶対位置（パルス）及び、移動方法を設定できます。
		/// 向きは送り込む数値よって決まります。
		/// </summary>
		public List<int> GetMove( int ch = 1 )
		{
			var commandStr = CombineGetCommandStr( "MOVE", ch );
			return GetParameterIntList( commandStr );
		}

		/// <summary>
		/// 移動絶対位置（パルス）及び、移動方法を設定できます。
		/// 向きは送り込む数値よって決まります。
		/// </summary>
		public void SetMove( int xPulse, int yPulse, int zPulse, int ch = 1 )
		{
			var list = new List<int>();
			list.Add(xPulse);
			list.Add(yPulse);
			list.Add(zPulse);

			var commandStr = CombineSetCommandStr( "MOVE", ch, list );
			SetParameter( commandStr );
			// Blocks for waitTime after the MOVE command returns; the position and speed setters
			// have no such pause.
			waitAct?.Invoke();
		}

		public void SetMovePlus( int xPulse, int yPulse, int zPulse, int ch = 1)
		{
			var list = new List<int>();
			list.Add( xPulse );
			list.Add( yPulse );
			list.Add( zPulse );

			// Same three-axis layout as SetMove but under the MOVE+ keyword, also followed by the
			// pause.
			var commandStr = CombineSetCommandStr( "MOVE+", ch, list );
			SetParameter( commandStr );
			waitAct?.Invoke();
		}

		/// <summary>
		/// X.Y.Z軸の速度（パルス/sec）を取得する
		/// </summary>
		public List<int> GetSpeed( int ch = 1 )
		{
			var commandStr = CombineGetCommandStr( "SPEED", ch );
			return GetParameterIntList( commandStr );
		}

		/// <summary>
		/// X.Y.Z軸の速度（パルス/sec）を設定する
		/// </summary>
		public void SetSpeed( MotorSpeed xSpeed, MotorSpeed ySpeed, MotorSpeed zSpeed, int ch = 1 )
		{
			var list = new List<int>();
			// Each axis speed is sent as its MotorSpeed integer value.
			list.Add( (int)xSpeed );
			list.Add( (int)ySpeed );
			list.Add( (int)zSpeed );

			var commandStr = CombineSetCommandStr( "SPEED", ch, list );
			SetParameter( commandStr );
		}

		public List<int> GetTeachingPos( int xPos, int yPos, int zPos, int ch = 1 )
		{
			var list = new List<int>();
			list.Add( xPos );
			list.Add( yPos );
			list.Add( zPos );

			// The three coordinates are sent as parameters of a get command, so the reply depends
			// on the position given.
			var commandStr = CombineGetCommandStr( "TEACHPOS", ch, list );
			return GetParameterIntList( commandStr );
		}

		/// <summary>
		/// Takes the channel first and without a default, unlike the other methods here.
		/// </summary>
		public void SetTeachingPos( int ch, int xPos, int yPos, int zPos )
		{
			var list = new List<int>();
			list.Add( xPos );
			list.Add( yPos );
			list.Add( zPos );

			var commandStr = CombineSetCommandStr( "TEACHPOS", ch, list );
			SetParameter( commandStr );
		}

		protected static readonly char[] COLON = new char[] { ':' };
	}
}
