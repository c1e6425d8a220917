/*
 * Records one move or copy step: source and destination paths, whether the source is removed, an
 * optional file filter, start and end times, and a status. Each setter raises a property-change
 * notification, queued on the dispatcher when set from a background thread, so a view can track
 * progress. GetElement and SetValuesFromXElement convert the record to and from one XML element,
 * writing optional values only when they are set. ActionText is excluded from XML serialisation
 * and is derived from RemoveSource.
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
	/// 移動アクションの情報を格納します。
	/// </summary>
	[Serializable]
	public class MoveAction : IMoveAction, INotifyPropertyChanged
	{
		/// <summary>
		/// スキーマ名を取得します。
		/// </summary>
		public static readonly string Schema_Name = "MoveAction";
		private string sourcePath;
		private string destPath;
		private bool removeSource;
		private string fileFilter;
		private DateTime? beginTime;
		private DateTime? endTime;
		private StatusEnum status;

		/// <summary>
		/// スキーマオブジェクトタイプ表示文字列を取得します。
		/// RemoveSourceが論理偽であるならば、スキーマオブジェクトタイプ をCopyと表示。
		/// RemoveSourceが論理真であるならば、スキーマオブジェクトタイプ をMoveと表示。
		/// </summary>
		[XmlIgnore]
		public string ActionText
		{
			get
			{
				// RemoveSource true shows "Move"; false shows "Copy".
				if (this.RemoveSource)
				{
					return "Move";
				}
				else
				{
					return "Copy";
				}
			}
		}

		/// <summary>
		///         移動元フォルダのパスを取得または設定します。
		/// </summary>
		public string SourcePath
		{
			get
			{
				return sourcePath;
			}
			set
			{
				sourcePath = value;
				this.OnPropertyChanged("SourcePath");
			}
		}

		/// <summary>
		///         移動先フォルダのパスを取得または設定します。
		/// </summary>
		public string DestPath
		{
			get
			{
				return destPath;
			}
			set
			{
				destPath = value;
				this.OnPropertyChanged("DestPath");
			}
		}

		/// <summary>
		///         移動元を削除するかを取得または設定します。
		/// </summary>
		public bool RemoveSource
		{
			get
			{
				return removeSource;
			}
			set
			{
				removeSource = value;
				this.OnPropertyChanged("RemoveSource");
			}
		}

		/// <summary>
		///         移動対象のファイルを絞り込むためのファイル指定文字列を取得または設定します。
		/// </summary>
		public string FileFilter
		{
			get
			{
				return fileFilter;
			}
			set
			{
				fileFilter = value;
				this.OnPropertyChanged("FileFilter");
			}
		}

		/// <summary>
		///         アクション開始日時を取得または設定します。
		/// </summary>
		public DateTime? BeginTime
		{
			get
			{
				return beginTime;
			}
			set
			{
				beginTime = value;
				this.OnPropertyChanged("BeginTime");
			}
		}

		/// <summary>
		///         アクション終了日時を取得または設定します。
		/// </summary>
		public DateTime? EndTime
		{
			get
			{
				return endTime;
			}
			set
			{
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
				status = value;
				this.OnPropertyChanged("Status");
			}
		}

		#region IWriteAndReadXML メンバ

		/// <summary>
		/// Xml要素オブジェクトを返します。
		/// </summary>
		/// <param name="ns">対象XMLネームスペース</param>
		/// <returns></returns>
		public XElement GetElement(XNamespace ns)
		{
			XElement element = new XElement(ns + Schema_Name);
			element.SetAttributeValue(ns + "SourcePath", SourcePath);
			element.SetAttributeValue(ns + "DestPath", DestPath);
			element.SetAttributeValue(ns + "RemoveSource", RemoveSource);
			// Null and empty filters are both left out, so on load FileFilter keeps its current
			// value, which is null on a new object.
			if (FileFilter != null && FileFilter != "")
			{
				element.SetAttributeValue(ns + "FileFilter", FileFilter);
			}

			// An unset time produces no attribute; a set time is written in XML date-time form,
			// which the DateTime cast in SetValuesFromXElement parses.
			if (BeginTime != null)
			{
				element.SetAttributeValue(ns + "BeginTime", BeginTime);
			}
			if (EndTime != null)
			{
				element.SetAttributeValue(ns + "EndTime", EndTime);
			}
			element.SetAttributeValue(ns + "Status", Status);
			return element;
		}

		/// <summary>
		/// Xml要素オブジェクトからオブジェクトのプロパティを設定する
		/// </summary>
		/// <param name="element">対象Xml要素オブジェクト</param>
		/// <param name="ns">対象XMLネームスペース</param>
		public void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			SourcePath = (string)element.Attribute(ns + "SourcePath");
			DestPath = (string)element.Attribute(ns + "DestPath");
			// RemoveSource and Status must be present because the bool cast and Enum.Parse fail on
			// a missing attribute; SourcePath and DestPath read as null when absent.
			RemoveSource = (bool)element.Attribute(ns + "RemoveSource");
			var attr = element.Attribute(ns + "FileFilter");
			// Absent optional attributes leave FileFilter, BeginTime and EndTime at their current
			// values rather than clearing them.
			if (attr != null)
			{
				FileFilter = (string)attr;
			}
			attr = element.Attribute(ns + "BeginTime");
			if (attr != null)
			{
				BeginTime = (DateTime)attr;
			}
			attr = element.Attribute(ns + "EndTime");
			if (attr != null)
			{
				EndTime = (DateTime)attr;
			}
			Status = (StatusEnum)Enum.Parse(typeof(StatusEnum), element.Attribute(ns + "Status").Value);
		}
		#endregion

		#region INotifyPropertyChanged メンバ
		/// <summary>
		///         プロパティの値が変更されたときに発生します。
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Calls from a background thread are queued on the application dispatcher; otherwise
		/// subscribers run synchronously on the calling thread.
		/// </summary>
		private void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				// Backgroudスレッドで実行される場合が存在する
				if (Thread.CurrentThread.IsBackground)
				{
					Action protAny = delegate
					{
						// The event is read again when the queued call runs, so subscribers
						// removed in the meantime are skipped, and the call does nothing if none
						// remain.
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
