/*
 * Holds the image-correction choices (image mode, geometric mode, channel registration and
 * crosstalk) and raises change notifications so bound views update. Each setter stores the value
 * and then notifies, even when the value is unchanged. GetElement writes the four values as
 * attributes, SetValuesFromXElement parses them back, and GetDefaultValue gives the starting
 * combination.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Xml.Linq;

namespace Welbetor.LS.CVPP.CVPPSchema
{
	/// <summary>
	/// 補正アクションの情報を格納します。
	/// </summary>
	[Serializable]
	public class CorrectSetting : INotifyPropertyChanged
	{
		private CorrectImageModeEnum correctImageMode;
		private GeometricCorrectionModeEnum geometricCorrectionMode;
		private ChannelRegistrationModeEnum channelRegistrationMode;
		private bool correctCrosstalk;

		public CorrectImageModeEnum CorrectImageMode
		{
			get
			{
				return correctImageMode;
			}
			set
			{
				correctImageMode = value;
				this.OnPropertyChanged("CorrectImageMode");
			}
		}

		public GeometricCorrectionModeEnum GeometricCorrectionMode
		{
			get
			{
				return geometricCorrectionMode;
			}
			set
			{
				geometricCorrectionMode = value;
				this.OnPropertyChanged("GeometricCorrectionMode");
			}
		}

		public ChannelRegistrationModeEnum ChannelRegistrationMode
		{
			get
			{
				return channelRegistrationMode;
			}
			set
			{
				channelRegistrationMode = value;
				this.OnPropertyChanged("ChannelRegistrationMode");
			}
		}

		public bool CorrectCrosstalk
		{
			get 
			{ 
				return this.correctCrosstalk; 
			}
			set
			{
				this.correctCrosstalk = value;
				this.OnPropertyChanged("CorrectCrosstalk");
			}
		}

		/// <summary>
		/// スキーマ名を取得します。
		/// </summary>
		public static readonly string Schema_Name = "CorrectSetting";

		#region IWriteAndReadXML メンバ

		/// <summary>
		/// Xml要素オブジェクトを返します。
		/// </summary>
		/// <param name="ns">対象XMLネームスペース</param>
		/// <returns></returns>
		public XElement GetElement(XNamespace ns)
		{
			XElement correctActionSettingElement = new XElement(ns + Schema_Name);
			// Enum values are written as their member names so that Enum.Parse can read them back;
			// the boolean is written as lowercase text.
			correctActionSettingElement.SetAttributeValue(ns + "CorrectImageMode", CorrectImageMode);
			correctActionSettingElement.SetAttributeValue(ns + "GeometricCorrectionMode", GeometricCorrectionMode);
			correctActionSettingElement.SetAttributeValue(ns + "ChannelRegistrationMode", ChannelRegistrationMode);
			correctActionSettingElement.SetAttributeValue(ns + "CorrectCrosstalk", CorrectCrosstalk);
			return correctActionSettingElement;
		}

		/// <summary>
		/// Xml要素オブジェクトからオブジェクトのプロパティを設定する
		/// </summary>
		/// <param name="element">対象Xml要素オブジェクト</param>
		/// <param name="ns">対象XMLネームスペース</param>
		public void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// These three attributes must exist and hold valid member names; otherwise the
			// attribute access or the parse fails.
			CorrectImageMode = (CorrectImageModeEnum)Enum.Parse(typeof(CorrectImageModeEnum),
				element.Attribute(ns + "CorrectImageMode").Value);
			GeometricCorrectionMode = (GeometricCorrectionModeEnum)Enum.Parse(typeof(GeometricCorrectionModeEnum),
				element.Attribute(ns + "GeometricCorrectionMode").Value);
			ChannelRegistrationMode = (ChannelRegistrationModeEnum)Enum.Parse(typeof(ChannelRegistrationModeEnum),
				element.Attribute(ns + "ChannelRegistrationMode").Value);
			// CorrectCrosstalk is optional on read: a missing attribute means false, so elements
			// written without it still load.
			var correctCrosstalk = element.Attribute(ns + "CorrectCrosstalk");
			CorrectCrosstalk = (correctCrosstalk == null) ? false : bool.Parse(correctCrosstalk.Value);
		}
		#endregion

		/// <summary>
		/// 初期値を取得します。
		/// </summary>
		/// <returns>初期値のオブジェクト</returns>
		public static CorrectSetting GetDefaultValue()
		{
			CorrectSetting setting = new CorrectSetting();
			setting.CorrectImageMode = CorrectImageModeEnum.DarkAndShading;
			setting.GeometricCorrectionMode = GeometricCorrectionModeEnum.NearestNeighbor;
			setting.ChannelRegistrationMode = ChannelRegistrationModeEnum.OpticalGroup;
			setting.CorrectCrosstalk = false;
			return setting;
		}

		/// <summary>
		/// 各プロパティの値をチェックします。
		/// </summary>
		public void Validate()
		{
		}

		#region INotifyPropertyChanged メンバ
		/// <summary>
		/// NonSerialized on the backing field keeps subscribers out of binary serialisation of this
		/// [Serializable] type.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Nothing happens when there are no subscribers. A call from a background thread is posted
		/// asynchronously to the application dispatcher, while any other thread invokes subscribers
		/// directly and synchronously.
		/// </summary>
		private void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				if (Thread.CurrentThread.IsBackground)
				{
					// The handler is copied before posting, so the queued call reaches the
					// subscribers present when the change was raised, not those present when it
					// runs.
					PropertyChangedEventHandler handler = this.PropertyChanged;
					Action act = () => { handler(this, new PropertyChangedEventArgs(name)); };
					Application.Current.Dispatcher.BeginInvoke(act, null);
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
