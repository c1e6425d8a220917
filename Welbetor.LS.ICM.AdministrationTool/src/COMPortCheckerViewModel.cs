/*
 * Finds which serial port each configured device answers on. One of the Initialize methods fills
 * CheckPortItemList with one item per device. Each item carries a caption, its configured port, a
 * baud rate and a probe function. ShowCheckCOMPortDialog then runs CheckAllItemCOMPort inside a
 * modal progress window. That walk visits the items in list order and, for each item, tries the
 * ports not yet claimed, starting with its configured port, until a probe succeeds; it writes the
 * winning port or "----" into ConnectedCOMPort. The shared isStop flag, set by the window's cancel
 * button, ends both loops early.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Welbetor.LS.ICM.Devices.DevicesCommunication;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using SS2000Setting = Welbetor.LS.ICM.Models.ModelData.Schema.SS2000Setting;
using Welbetor.LS.ICM.Utility.ConfigHost;
using Welbetor.LS.ICM.Utility.Log;
using Welbetor.LS.ICM.Utility.WpfControlLibrary;

namespace Welbetor.LS.ICM.AdministrationTool
{
	/// <summary>
	/// COMポートチェッカーViewModel
	/// </summary>
	public class COMPortCheckerViewModel : ViewModelBase
	{
		/// <summary>
		/// Shown in ConnectedCOMPort for an item with no answering port. ResetPort and every new
		/// CheckPortItem start from it, and CheckCOMPort returns it when no probe succeeds or the
		/// check is stopped.
		/// </summary>
		private const string no_connected_srt = "----";
		/// <summary>
		/// Cleared at the start of each CheckAllItemCOMPort run and set by the progress window's
		/// cancel handler. The item loop and the per-port loop both read it before each step, so a
		/// cancel takes effect once the probe in progress returns.
		/// </summary>
		private bool isStop;

		/// <summary>
		/// 接続デバイスリスト
		/// </summary>
		public List<CheckPortItem> CheckPortItemList
		{
			get { return checkPortItemList; }
			set
			{
				checkPortItemList = value;
				RaisePropertyChanged("CheckPortItemList");
			}
		}
		private List<CheckPortItem> checkPortItemList;

		/// <summary>
		/// SS2000用　接続リストを初期化します
		/// </summary>
		/// <param name="mainUnitCOM">メインユニットのCOMポート</param>
		/// <param name="mainUnitBaudRate">メインユニットのボーレート</param>
		public void InitializeSS2000(string mainUnitCOM, int mainUnitBaudRate)
		{
			// Items are probed in this order, so Main Unit gets first claim on a port, then Gas
			// Mixer, QR Reader and Laser Sensor; a port claimed by an earlier item is skipped for
			// later ones.
			CheckPortItemList = new List<CheckPortItem>();
			CheckPortItemList.Add(new CheckPortItem()
			{
				TargetCaption = "Main Unit",
				TargetComPort = mainUnitCOM,
				BaudRate = mainUnitBaudRate,
				CheckConnectionFunc = CheckCheckConnectionMainUnit,
				IsSerialComConnected = false
			});
			// Gas Mixer, QR Reader and Laser Sensor take their port and baud rate from the stored
			// settings through LoadOrDefault, while Main Unit takes them from the arguments.
			GasMixerParameters gasMixerAdapter = GasMixerParameters.LoadOrDefault();
			CheckPortItemList.Add(new CheckPortItem()
			{
				TargetCaption = "Gas Mixer",
				TargetComPort = gasMixerAdapter.ComPort,
				BaudRate = gasMixerAdapter.BaudRate,
				CheckConnectionFunc = CheckCheckConnectionGasMixer,
				IsSerialComConnected = false
			});

			SS2000Setting.QRReaderParameters qrreader = SS2000Setting.QRReaderParameters.LoadOrDefault();

			CheckPortItemList.Add(new CheckPortItem()
			{
				TargetCaption = "QR Reader",
				TargetComPort = qrreader.ComPort,
				BaudRate = qrreader.BaudRate,
				CheckConnectionFunc = CheckCheckConnectionQRReader,
				IsSerialComConnected = false
			});

			LaserSensorParameter laserSensor = LaserSensorParameter.LoadOrDefault();
			CheckPortItemList.Add(new CheckPortItem()
			{
				TargetCaption = "Laser Sensor",
				TargetComPort = laserSensor.ComPort,
				BaudRate = laserSensor.BaudRate,
				CheckConnectionFunc = CheckCheckConnectionLaserSensor,
				IsSerialComConnected = false
			});

		}

		/// <summary>
		/// CQV用　接続リストを初期化します
		/// </summary>
		/// <param name="mainUnitCOM">メインユニットのCOMポート</param>
		/// <param name="mainUnitBaudRate">メインユニットのボーレート</param>
		/// <param name="gaxUnitCOM">ガスユニットのCOMポート</param>
		/// <param name="gasBaudRate">ガスユニットのボーレート</param>
		internal List<CheckPortItem> InitializeCQV(string mainUnitCOM, int mainUnitBaudRate, string gaxUnitCOM, int gasBaudRate)
		{
			// Only Main Unit and Gas Mixer are checked here, with the CQ variant of the Gas Mixer
			// probe, and the new list is also returned to the caller.
			CheckPortItemList = new List<CheckPortItem>();
			CheckPortItemList.Add(new CheckPortItem()
			{
				TargetCaption = "Main Unit",
				TargetComPort = mainUnitCOM,
				BaudRate = mainUnitBaudRate,
				CheckConnectionFunc = CheckCheckConnectionMainUnit,
				IsSerialComConnected = false
			});
			//Gas Mixer
			CheckPortItemList.Add(new CheckPortItem()
			{
				TargetCaption = "Gas Mixer",
				TargetComPort = gaxUnitCOM,
				BaudRate = gasBaudRate,
				CheckConnectionFunc = CheckCheckConnectionGasMixerCQ,
				IsSerialComConnected = false
			});

			return CheckPortItemList;
		}

		/// <summary>
		/// COMポートチェックのダイアログ表示
		/// </summary>
		public void ShowCheckCOMPortDialog()
		{
			var progressWindow = new WaitProgressWindow(true)
			{
				Owner = Application.Current.MainWindow,
				Title = "Progress",
				SizeToContent = SizeToContent.Manual,
				ViewBoxMode = true,
				Width = 250,
				Height = 125,
				Percentage = 0,
				Message = "Checking COM Port..."
			};

			Action<WaitProgressWindow> CanceldClick = (x) => { isStop = true; };
			progressWindow.CanceldClick += CanceldClick;

			// Progress is items done out of all items, in integer percent; for example, 3 items
			// after the first gives 100 * 1 / 3 = 33. A zero maxCount yields 0 instead of dividing
			// by zero, and Dispatcher.Invoke applies the update on the UI thread whatever thread
			// calls the callback.
			Action<int, int> progressChangeAct = (count, maxCount) =>
			{
				Action act = () =>
				{
					progressWindow.Percentage = (maxCount != 0) ? 100 * count / maxCount : 0;
				};
				App.Current.Dispatcher.Invoke(act);
			};

			

			// The whole port walk is passed to the progress window as one action, with
			// progressChangeAct reporting each finished item.
			progressWindow.ShowDialog(() =>
				{
					//全ポートチェック
					CheckAllItemCOMPort(progressChangeAct);
				});
			// The handler is taken off once the modal call returns, so a later dialog starts with no
			// leftover subscription.
			progressWindow.CanceldClick -= CanceldClick;
		}
		/// <summary>
		/// デバイスマネージャーを開く
		/// </summary>
		public void ShowDeviceManager()
		{
			// Shows an information notice, titled with the enum name "Information", and then
			// starts devmgmt.msc so port assignments can be changed in Device Manager.
			string message = "If you cannot connect to the port after changing the port,"
					+ Environment.NewLine
					+ "please reboot the workstation and the SS2000.";
			MessageBox.Show(Application.Current.MainWindow, message, MessageBoxImage.Information.ToString(), MessageBoxButton.OK, MessageBoxImage.Information);

			//デバイスマネージャを開く
			System.Diagnostics.Process.Start("devmgmt.msc");
		}

		/// <summary>
		/// すべて接続するポートをチェック
		/// </summary>
		/// <param name="progressCallBack">プログレスコールバック</param>
		private void CheckAllItemCOMPort(Action<int, int> progressCallBack)
		{
			// Reset here so that a cancel from an earlier dialog does not end this run at once.
			isStop = false;

			//使用中のCOMポート一覧
			Dictionary<string, Tuple<bool, string>> useComportDic = new Dictionary<string, Tuple<bool, string>>();
			// Builds the pool of ports from the system list, keyed by port name. Item1 is the
			// claimed flag (starting false) and Item2 is the caption handed to the probe. A
			// repeated name would make Add throw.
			foreach (var com in COMPortSettingViewModel.GetComPortList())
				useComportDic.Add(com.Name, Tuple.Create(false, com.Caption));

			// Every item goes back to "----" first, so items the loop does not reach after a
			// cancel show no stale port.
			ResetPort();
			//取得していく
			for (int index = 0; index < CheckPortItemList.Count; index++)
			{
				if (isStop)
					break;
				var item = CheckPortItemList[index];

				// The pool is shared across iterations, so a port claimed by an earlier item is
				// not offered to this one.
				item.ConnectedCOMPort = CheckCOMPort(item, useComportDic);
				//プログレス
				progressCallBack(index + 1, CheckPortItemList.Count);
			}
		}

		/// <summary>
		/// 指定したポートが使える場合はポート文字列を返却する
		/// </summary>
		private string CheckCOMPort(CheckPortItem target, Dictionary<string, Tuple<bool, string>> useComportDic)
		{
			string connectComPort = no_connected_srt;
			// The sort key item.Key != target.TargetComPort is false only for the configured port,
			// and false orders before true, so that port is tried first and the rest follow by
			// name. For example, target COM3 with COM1, COM3 and COM5 gives COM3, COM1, COM5.
			// Names sort as strings, so COM10 comes before COM2.
			foreach (var com in useComportDic.OrderBy(item => item.Key != target.TargetComPort).ThenBy(item => item.Key))
			{
				if (isStop)
					break;

				// Ports already claimed by an earlier item (Item1 true) are passed over without
				// being opened.
				if (!com.Value.Item1)
				{
					if (target.CheckConnectionFunc(com.Key, com.Value.Item2, target.BaudRate))
					{
						connectComPort = com.Key;
						// Marks the port claimed while keeping its caption; the loop breaks right
						// after, so the first port that answers wins.
						useComportDic[com.Key] = Tuple.Create(true, com.Value.Item2);
						break;
					}
				}
			}

			return connectComPort;
		}

		/// <summary>
		/// 接続ポート表示を初期化する
		/// </summary>
		private void ResetPort()
		{
			foreach (var item in CheckPortItemList)
				item.ConnectedCOMPort = no_connected_srt;
		}

		#region Check

		/// <summary>
		/// Default probe timeout in milliseconds. SendCommand callers pass -1 to use it, and the QR
		/// reader and laser sensor probes pass it directly.
		/// </summary>
		int timeout_ms = 100;
		/// <summary>
		/// Main Unitのポートのチェック
		/// </summary>
		/// <param name="port">ポートネーム</param>
		/// <returns>接続に利用できるか</returns>
		private bool CheckCheckConnectionMainUnit(string port, string caption, int baudRate)
		{
			List<string> testReceivePrefixList = new List<string> { "SYS_VER,1,OK" };
			// Sends SYS_VER,1,? and accepts a reply that begins with SYS_VER,1,OK, treating field
			// 0 as the command name and field 2 as the result. The caption argument is not used by
			// this probe.
			return CheckCheckConnectionWelbetorUnit(port, baudRate, 0, 2, "SYS_VER,1,?", testReceivePrefixList);
		}
		/// <summary>
		/// GasMixerのポートのチェック
		/// </summary>
		/// <param name="port">ポートネーム</param>
		/// <returns>接続に利用できるか</returns>
		private bool CheckCheckConnectionGasMixer(string port, string caption, int baudRate)
		{
			List<string> testReceivePrefixList = new List<string> { "GM_VER,1,OK" };
			return CheckCheckConnectionWelbetorUnit(port, baudRate, 0, 2, "GM_VER,1,?", testReceivePrefixList);
		}
		/// <summary>
		/// GasMixerのポートのチェック
		/// </summary>
		/// <param name="port">ポートネーム</param>
		/// <returns>接続に利用できるか</returns>
		private bool CheckCheckConnectionGasMixerCQ(string port, string caption, int baudRate)
		{
			// Sends the same command as the SS2000 Gas Mixer probe but accepts two reply forms,
			// with and without the 1 field.
			List<string> testReceivePrefixList = new List<string> { "GM_VER,OK","GM_VER,1,OK" };
			return CheckCheckConnectionWelbetorUnit(port, baudRate, 0, 2, "GM_VER,1,?", testReceivePrefixList);
		}

		#region Common

		/// <summary>
		/// コマンドを送信してリターン文字列を返却
		/// </summary>
		/// <param name="port">ポート</param>
		/// <param name="baudRate">ボーレート</param>
		/// <param name="command">コマンド</param>
		/// <param name="command_timeout_ms">タイムアウト時間</param>
		/// <param name="commandNameIndex">コマンド識別インデックス</param>
		/// <param name="resultIndex">結果インデックス</param>
		/// <returns>受信文字列</returns>
		internal string SendCommand(string port, int baudRate, string command, int command_timeout_ms = -1, int? commandNameIndex = null, int? resultIndex = null)
		{
			// Every exception is caught here, so the result stays null when the device cannot be
			// created or the send fails; CheckCheckConnectionWelbetorUnit reads null as no
			// connection.
			string result = null;
			RemoteDeviceSerial device = null;

			try
			{
				device = CreateDevice(port, baudRate, command_timeout_ms, commandNameIndex, resultIndex);

				result = device.TrySendBaseCommandFromSerialComTool(command);
			}
			catch (Exception)
			{
				//出力先がない。
			}
			finally
			{
				// device stays null if CreateDevice threw, so both calls are null-guarded, and the
				// buffers are discarded before Close.
				ResetBuffer(device?.SerialClient.PortObj);
				device?.Close();
			}

			return result;
		}

		/// <summary>
		/// 機器COM ポート利用可能判定
		/// </summary>
		/// <param name="port"></param>
		/// <param name="baudRate"></param>
		/// <param name="commandNameIndex"></param>
		/// <param name="resultIndex"></param>
		/// <param name="command"></param>
		/// <param name="testReceivePrefixList"></param>
		/// <param name="command_timeout_ms"></param>
		/// <returns></returns>
		private bool CheckCheckConnectionWelbetorUnit(string port, int baudRate, int commandNameIndex, int resultIndex, string command, List<string> testReceivePrefixList, int command_timeout_ms = -1)
		{
			bool result = false;

			// A reply counts only when it starts with one of the prefixes, using the
			// culture-sensitive default of StartsWith; a null reply or any other reply gives
			// false.
			string testReceive = SendCommand(port, baudRate, command, command_timeout_ms, commandNameIndex, resultIndex);

			if (testReceive != null)
			{
				foreach (var s in testReceivePrefixList)
				{
					if (testReceive.StartsWith(s))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		#endregion

		/// <summary>
		/// シリアル通信通信用のドライバー作成
		/// </summary>
		/// <param name="port">com名</param>
		/// <param name="baudRate">ボーレート設定</param>
		/// <param name="commandTimeout_ms">通信TimeOut</param>
		/// <param name="commandNameIndex">通信の受信分割したデータのコマンド名のインデックス</param>
		/// <param name="resultIndex">通信の受信分割したデータの結果のインデックス</param>
		/// <returns></returns>
		private RemoteDeviceSerial CreateDevice(string port, int baudRate, int commandTimeout_ms, int? commandNameIndex = null, int? resultIndex = null)
		{
			// A negative timeout selects timeout_ms. For example, -1 gives read and write timeouts
			// of 100 ms and an overall Timeout of 100 * 2 + 1 = 201 ms.
			int timeout = commandTimeout_ms < 0 ? timeout_ms : commandTimeout_ms;
			RemoteDeviceSerial result = new RemoteDeviceSerial(port, baudRate);
			result.SerialClient.propIsTraceable = false; //ログを出力する。不要なので出力しない
			result.Timeout = timeout * 2 + 1;
			result.SerialClient.PropReadTimeout = timeout;
			result.SerialClient.PropWriteTimeout = timeout;
			// After Peer is set, the underlying SerialPort's NewLine becomes a carriage return, so
			// its ReadLine and WriteLine use CR as the line end.
			result.SerialClient.Peer = "PEER";

			((System.IO.Ports.SerialPort)result.SerialClient.PortObj).NewLine = "\r";

			// The indices are assigned only when given; otherwise they are left as the device was
			// constructed.
			if (commandNameIndex.HasValue) result.CommandNameIndex = commandNameIndex.Value;
			if (resultIndex.HasValue) result.ResultIndex = resultIndex.Value;

			return result;
		}

		//	GetVerisonの結果を確認する
		private bool CheckCheckConnectionQRReader(string port, string caption, int baudRate)
		{
			bool result = false;
			Devices.DeviceManager.DeviceQRReader qmDevice = null;
			try
			{
				Models.ModelData.Schema.SS2000Setting.QRReaderParameters parameter = Models.ModelData.Schema.SS2000Setting.QRReaderParameters.GenDefault();
				parameter.ComPort = port;
				parameter.BaudRate = baudRate;

				// Uses a default parameter set with only the port and baud rate replaced. Success
				// means GetVersion returned a string that is neither null nor empty, and any
				// exception leaves result false.
				qmDevice = new Devices.DeviceManager.DeviceQRReader(parameter, timeout_ms);
				var resultString = qmDevice.GetVersion();
				result = !(resultString is null || resultString == string.Empty);
			}
			catch
			{
			}
			finally
			{
				// The finally block also runs when construction failed, so each step is
				// null-guarded; the buffers are discarded before Disconnect.
				var Device = qmDevice?.GetDevice() as RemoteDeviceSerial;
				ResetBuffer(Device?.SerialClient.PortObj);
				qmDevice?.Disconnect();
			}
			return result;
		}
		//	Connect関数を呼んで、例外が発生しなかったらCOMポートが正しく設定されていると判断します。
		private bool CheckCheckConnectionLaserSensor(string port, string caption, int baudRate)
		{
			bool result = false;
			Devices.DeviceManager.DeviceLaserSensor lsDevice = null;
			try
			{
				Models.ModelData.Schema.LaserSensorParameter parameter = Models.ModelData.Schema.LaserSensorParameter.GenDefault();
				parameter.ComPort = port;
				parameter.BaudRate = baudRate;

				lsDevice = new Devices.DeviceManager.DeviceLaserSensor(parameter, false);

				// Success is simply Connect returning without an exception, with retry set to 5
				// and timeout_ms as the timeout; the device's reply is not inspected.
				lsDevice.Connect(null, timeout_ms, retry: 5);

				result = true;
			}
			catch
			{
			}
			finally
			{

				// Runs even when the device was never created, hence the null-conditional calls;
				// the buffers are discarded before Disconnect.
				var Device = lsDevice?.GetDevice() as RemoteDeviceSerial;
				ResetBuffer(Device?.SerialClient.PortObj);
				lsDevice?.Disconnect();
			}
			return result;
		}

		/// <summary>
		/// バッファのリセット
		/// </summary>
		/// <param name="serialPort"></param>
		private void ResetBuffer(System.IO.Ports.SerialPort serialPort)
		{
			// Skips null or closed ports, since SerialPort's discard methods throw on a closed
			// port; any other failure is ignored.
			if (serialPort is null || !serialPort.IsOpen) return;

			try
			{
				serialPort.DiscardInBuffer();
				serialPort.DiscardOutBuffer();
			}
			catch
			{
				//何もしない
			}
		}

		#endregion

		#region 接続リストアイテム

		/// <summary>
		/// 接続リストアイテム
		/// </summary>
		public class CheckPortItem : ViewModelBase
		{
			private string targetCaption;
			private string targetComPort;
			/// <summary>
			/// A new item starts with this baud rate and with "----" as its connected port until an
			/// Initialize method or a check sets them.
			/// </summary>
			private int baudRate = 115600;
			private string connectedCOMPort = no_connected_srt;
			private bool isSerialComConnected;
			/// <summary>
			/// The probe that CheckCOMPort calls with the port name, the port caption and BaudRate;
			/// it returns true when the device answers on that port.
			/// </summary>
			private Func<string, string, int, bool> checkConnectionFunc;

			/// <summary>
			/// キャプション
			/// </summary>
			public string TargetCaption
			{
				get { return targetCaption; }
				set
				{
					targetCaption = value;
					RaisePropertyChanged("TargetCaption");
				}
			}
			/// <summary>
			/// ポート名
			/// </summary>
			public string TargetComPort
			{
				get { return targetComPort; }
				set
				{
					targetComPort = value;
					RaisePropertyChanged("TargetComPort");
				}
			}
			/// <summary>
			/// ボーレート名
			/// </summary>
			public int BaudRate
			{
				get { return baudRate; }
				set
				{
					baudRate = value;
					RaisePropertyChanged("BaudRate");
				}
			}

			/// <summary>
			/// 接続しているCOMポート文字列
			/// </summary>
			public string ConnectedCOMPort
			{
				get { return connectedCOMPort; }
				set
				{
					connectedCOMPort = value;
					RaisePropertyChanged("ConnectedCOMPort");
				}
			}

			/// <summary>
			/// シリアル通信が利用できているか
			/// </summary>
			/// <remarks>COMとして見えているか</remarks>
			internal bool IsSerialComConnected
			{
				get { return isSerialComConnected; }
				set { isSerialComConnected = value; }
			}

			/// <summary>
			/// 対象のポートの使用できるか確認データ
			/// </summary>
			public Func<string, string, int, bool> CheckConnectionFunc
			{
				get { return checkConnectionFunc; }
				set { checkConnectionFunc = value; }
			}
		}
		#endregion
	}
}
