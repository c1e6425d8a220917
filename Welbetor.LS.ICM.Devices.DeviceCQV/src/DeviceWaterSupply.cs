/*
 * Reads and writes water supply settings (interval, per-lens duration, pump and automatic control)
 * by building keyword commands with a channel and sending them through the base class. Interval,
 * pump and automatic control are unit-wide and always use channel 1. Only the duration commands
 * take a caller-supplied channel, which the doc comments give as the objective lens ID. Each
 * setter uses the same keyword as its getter, and no state is held between calls.
 */
using Welbetor.LS.ICM.Devices.DeviceInterface;
using Welbetor.LS.ICM.Devices.DevicesCommunication;

namespace Welbetor.LS.ICM.Devices.DeviceCQV
{
	public class DeviceWaterSupply : MiscDeviceBase, IWaterSupply
	{
		protected override string DeviceID
		{
			// Fixed identifier string this unit hands to the base class through the DeviceID
			// override.
			get { return "WS_"; }
		}

		public DeviceWaterSupply( RemoteDeviceSerial remoteDevice )
			: base( remoteDevice )
		{
		}
		///<summary>排水/給水間隔の取得</summary>
		public int GetInterval()
		{
			var commandStr = CombineGetCommandStr( "INTVL", 1 );
			return GetParameter( commandStr );
		}

		///<summary>排水/給水間隔の設定</summary>
		///<param name="intervalTime">0～9999 （ｍ秒）</param>
		public void SetInterval( int intervalTime )
		{
			// The 0–9999 ms range in the doc comment is not enforced here; the value goes to the
			// device as given.
			var commandStr = CombineSetCommandStr( "INTVL", 1, intervalTime );
			SetParameter( commandStr );
		}

		///<summary>排水/給水時間の取得</summary>
		///<param name="ch">対物レンズID  20x：1 40x：2 60x：3</param>
		public int GetTime( int ch )
		{
			// ch is passed straight through, so a lens ID outside 1–3 is sent unchanged.
			var commandStr = CombineGetCommandStr( "DURAT", ch );
			return GetParameter( commandStr );
		}

		///<summary>排水/給水時間の設定</summary>
		///<param name="ch">対物レンズID  20x：1 40x：2 60x：3</param>
		///<param name="durationTime"> 0～60000（ｍ秒）</param>
		public void SetTime( int ch, int durationTime )
		{
			var commandStr = CombineSetCommandStr( "DURAT", ch, durationTime );
			SetParameter( commandStr );
		}

		///<summary>ポンプ稼働の取得</summary>
		///<return>0：停止中 1：稼動中</return>
		public OnOff GetWaterPump()
		{
			var commandStr = CombineGetCommandStr( "PUMP", 1 );
			// The integer reply is cast to OnOff; per the doc comment, 0 means stopped and 1 means
			// running.
			return (OnOff)GetParameter( commandStr );
		}

		///<summary>ポンプ稼働の設定</summary>
		///<param name="onOff">0: off 1: on</param>
		public void SetWaterPump( OnOff onOff )
		{
			var commandStr = CombineSetCommandStr( "PUMP", 1, (int)onOff );
			SetParameter( commandStr );
		}
		///<summary>自動制御オン/オフの取得</summary>
		///<return>0：OFF 1：ON</return>   
		public OnOff GetAutoControl()
		{
			var commandStr = CombineGetCommandStr( "CTRLON", 1 );
			return (OnOff)GetParameter( commandStr );
		}

		///<summary>自動制御オン/オフの設定</summary>
		///<param name="onOff">0: off 1: on</param>
		public void SetAutoControl( OnOff onOff )
		{
			// Sends the enum's integer value on the unit-wide channel 1, the same address
			// GetAutoControl reads.
			var commandStr = CombineSetCommandStr( "CTRLON", 1, (int)onOff );
			SetParameter( commandStr );
		}
	}
}
