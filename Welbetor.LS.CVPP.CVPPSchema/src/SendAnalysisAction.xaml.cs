/*
 * Records one analysis request sent for a measurement: the data path, timing, status, extra
 * information, action type, device, logon user and protocol. Setters return early when the new
 * value equals the old one, so notifications fire only on real changes. Notifications raised on
 * background threads are queued on the application dispatcher. GetElement and
 * SetValuesFromXElement map these properties to attributes of one XML element, with Value stored
 * under the attribute name IncidentValues.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welbetor.LS.CVPP.CVPPModel;

namespace Welbetor.LS.CVPP.CVPPSchema
{
	/// <summary>
	/// アナリシス解析の情報を格納します。
	/// </summary>
	[Serializable]
	public class SendAnalysisAction : INotifyPropertyChanged
	{
		private string measurementPath;
		private DateTime? beginTime;
		private DateTime? endTime;
		private StatusEnum status;
		/// <summary>
		/// Backing field for Value; the setter reaches it through this.value because the setter's
		/// implicit parameter is also named value.
		/// </summary>
		private string value;
		private AnalysisActionTypeEnum actionType;
		private string deviceName;
		private string logonUserName;
		private string protocolName;

		/// <summary>
		/// アクション名を取得します。
		/// </summary>
		[XmlIgnore]
		public static string ActionText { get { return "Auto Analysis"; } }
		/// <summary>
		/// スキーマ名を取得します。
		/// </summary>
		public static readonly string Schema_Name = "SendAnalysisAction";
		/// <summary>
		///         計測データ（およびコメントファイル）のパスを取得または設定します。
		/// </summary>
		public string MeasurementPath
		{
			get
			{
				return measurementPath;
			}
			set
			{
				// Strings are compared by content, so assigning an equal path raises no event.
				if (measurementPath == value)
				{
					return;
				}
				measurementPath = value;
				this.OnPropertyChanged("MeasurementPath");
			}
		}

		/// <summary>
		///         アクション開始時刻を取得または設定します。
		/// </summary>
		public DateTime? BeginTime
		{
			get
			{
				return beginTime;
			}
			set
			{
				// In nullable comparison, null equals null and a set value equals only a value
				// with the same ticks, so clearing an already empty time raises nothing.
				if (beginTime == value)
				{
					return;
				}
				beginTime = value;
				this.OnPropertyChanged("BeginTime");
			}
		}

		/// <summary>
		///         アクション終了時刻を取得または設定します。
		/// </summary>
		public DateTime? EndTime
		{
			get
			{
				return endTime;
			}
			set
			{
				if (endTime == value)
				{
					return;
				}
				endTime = value;
				this.OnPropertyChanged("EndTime");
			}
		}

		/// <summary>
		///         アクションのステータスを取得または設定します。
		/// </summary>
		public StatusEnum Status
		{
			get
			{
				return status;
			}
			set
			{
				if (status == value)
				{
					return;
				}
				status = value;
				this.OnPropertyChanged("Status");
			}
		}

		/// <summary>
		///         アクションの付加情報を取得または設定します。
		/// </summary>
		public string Value
		{
			get
			{
				return value;
			}
			set
			{
				if (this.value == value)
				{
					return;
				}
				this.value = value;
				this.OnPropertyChanged("Value");
			}
		}

		/// <summary>
		///         アナリシス解析アクションの種別を取得または設定します。
		/// </summary>
		public AnalysisActionTypeEnum ActionType
		{
			get
			{
				return actionType;
			}
			set
			{
				if (actionType == value)
				{
					return;
				}
				actionType = value;
				this.OnPropertyChanged("ActionType");
			}
		}

		/// <summary>
		///         アナリシスデバイス名を取得または設定します。
		/// </summary>
		public string AnalysisDeviceName
		{
			get
			{
				return deviceName;
			}
			set
			{
				if (deviceName == value)
				{
					return;
				}
				deviceName = value;
				this.OnPropertyChanged("AnalysisDeviceName");
			}
		}

		/// <summary>
		///         Windowsログオンユーザー名を取得または設定します。
		/// </summary>
		/// <value>The name of the log on user.</value>
		public string LogonUserName
		{
			get
			{
				return logonUserName;
			}
			set
			{
				if (logonUserName == value)
				{
					return;
				}
				logonUserName = value;
				this.OnPropertyChanged("LogonUserName");
			}
		}

		/// <summary>
		/// プロトコル名を取得または設定します。
		/// </summary>
		public string ProtocolName
		{
			get
			{
				return protocolName;
			}
			set
			{
				if (protocolName == value)
				{
					return;
				}
				protocolName = value;
				this.OnPropertyChanged("ProtocolName");
			}
		}

		#region IWriteAndReadXML メンバ

		public XElement GetElement(XNamespace ns)
		{
			XElement sendActionElement = new XElement(ns + Schema_Name);
			sendActionElement.SetAttributeValue(ns + "MeasurementPath", MeasurementPath);

			// Unset times and a null Value add no attribute; the other string attributes are also
			// dropped by SetAttributeValue when null.
			if (BeginTime != null)
			{
				sendActionElement.SetAttributeValue(ns + "BeginTime", BeginTime);
			}
			if (EndTime != null)
			{
				sendActionElement.SetAttributeValue(ns + "EndTime", EndTime);
			}
			sendActionElement.SetAttributeValue(ns + "Status", Status);
			if (Value != null)
			{
				// Value is written under the name IncidentValues, and SetValuesFromXElement reads
				// it back from that name.
				sendActionElement.SetAttributeValue(ns + "IncidentValues", Value);
			}
			sendActionElement.SetAttributeValue(ns + "ActionType", ActionType);
			sendActionElement.SetAttributeValue(ns + "ProtocolName", ProtocolName);
			sendActionElement.SetAttributeValue(ns + "AnalysisDeviceName", AnalysisDeviceName);
			sendActionElement.SetAttributeValue(ns + "LogonUserName", LogonUserName);
			return sendActionElement;
		}

		public void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			MeasurementPath = (string)element.Attribute(ns + "MeasurementPath");
			// Absent times and an absent IncidentValues leave the current values unchanged rather
			// than clearing them.
			XAttribute attr = element.Attribute(ns + "BeginTime");
			if (attr != null)
			{
				BeginTime = (DateTime)attr;
			}
			attr = element.Attribute(ns + "EndTime");
			if (attr != null)
			{
				EndTime = (DateTime)attr;
			}
			// Status and ActionType must be present and hold valid enum member names.
			Status = (StatusEnum)Enum.Parse(typeof(StatusEnum), element.Attribute(ns + "Status").Value);
			if (element.Attribute(ns + "IncidentValues") != null)
			{
				Value = (string)element.Attribute(ns + "IncidentValues");
			}
			ActionType = (AnalysisActionTypeEnum)Enum.Parse(typeof(AnalysisActionTypeEnum), element.Attribute(ns + "ActionType").Value);
			// These three attributes are read through .Value, so each must exist, unlike
			// MeasurementPath, which reads as null when absent.
			ProtocolName = (string)element.Attribute(ns + "ProtocolName").Value;
			AnalysisDeviceName = (string)element.Attribute(ns + "AnalysisDeviceName").Value;
			LogonUserName = (string)element.Attribute(ns + "LogonUserName").Value;
		}

		#endregion

		#region INotifyPropertyChanged メンバ
		/// <summary>
		///         プロパティの値が変更されたときに発生します。
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				// Backgroudスレッドで実行される場合が存在する
				if (Thread.CurrentThread.IsBackground)
				{
					// The event is read again when the queued delegate runs, so the call does
					// nothing if all subscribers have gone by then.
					Action protAny = delegate
					{
						this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
					};
					Application.Current.Dispatcher.BeginInvoke(protAny, null);
				}
				else
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(name));
				}
			}
		}
		#endregion
	}
}
