/*
 * Describes which folder is moved or copied, where it goes, whether the source is removed, and an
 * optional wildcard filter, and converts this to and from one XML element. GetDefaultValue leaves
 * DestFolder empty, so Validate rejects a default setting until a destination is given.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.CVPP.CVPPModel;

namespace Welbetor.LS.CVPP.CVPPSchema
{
	/// <summary>
	/// 移動アクションの情報を格納します。
	/// </summary>
	[Serializable]
	public class MoveSetting
	{
		/// <summary>
		/// スキーマ名を取得します。
		/// </summary>
		public static readonly string Schema_Name = "MoveSetting";
		private TargetFolderTypeEnum targetInfo;
		private string destFolder;
		private bool removeSource;
		private string fileFilter;

		/// <summary>
		/// 移動、コピーの対象を取得または設定します。
		/// </summary>
		public TargetFolderTypeEnum TargetInfo
		{
			get
			{
				return targetInfo;
			}
			set
			{
				targetInfo = value;
			}
		}

		/// <summary>
		/// 移動、コピー先のパスを取得または設定します。
		/// </summary>
		public string DestFolder
		{
			get
			{
				return destFolder;
			}
			set
			{
				destFolder = value;
			}
		}

		/// <summary>
		/// 移動元フォルダを削除するかどうかを取得または設定します。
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
			}
		}

		/// <summary>
		/// 移動対象のファイル（ワイルドカード指定）を取得または設定します。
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
			XElement moveSettingElement = new XElement(ns + Schema_Name);
			// TargetInfo is written by member name so Enum.Parse can read it back; a null
			// DestFolder produces no attribute and reads back as null.
			moveSettingElement.SetAttributeValue(ns + "TargetInfo", TargetInfo);
			moveSettingElement.SetAttributeValue(ns + "DestFolder", DestFolder);
			moveSettingElement.SetAttributeValue(ns + "RemoveSource", RemoveSource);
			//nullでなくさらに""でないとき
			if (!string.IsNullOrEmpty(FileFilter))
			{
				moveSettingElement.SetAttributeValue(ns + "FileFilter", FileFilter);
			}
			return moveSettingElement;
		}

		/// <summary>
		/// Xml要素オブジェクトからオブジェクトのプロパティを設定する
		/// </summary>
		/// <param name="element">対象Xml要素オブジェクト</param>
		/// <param name="ns">対象XMLネームスペース</param>
		public void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// TargetInfo and RemoveSource must be present: the attribute access or the bool cast
			// fails when either is missing.
			TargetInfo = (TargetFolderTypeEnum)Enum.Parse(typeof(TargetFolderTypeEnum),
				element.Attribute(ns + "TargetInfo").Value);
			DestFolder = (string)element.Attribute(ns + "DestFolder");
			RemoveSource = (bool)element.Attribute(ns + "RemoveSource");
			// A missing filter leaves FileFilter unchanged, which matches GetElement omitting null
			// or empty filters.
			var attr = element.Attribute(ns + "FileFilter");
			if (attr != null)
			{
				FileFilter = attr.Value;
			}
		}
		#endregion

		/// <summary>
		/// 初期値を取得します。
		/// </summary>
		/// <returns>初期値のオブジェクト</returns>
		public static MoveSetting GetDefaultValue()
		{
			MoveSetting setting = new MoveSetting();
			setting.TargetInfo = TargetFolderTypeEnum.MeasurementData;
			setting.DestFolder = "";
			setting.RemoveSource = false;
			// Null means no filter, so GetElement writes no FileFilter attribute.
			setting.FileFilter = null;
			return setting;
		}

		/// <summary>
		/// 各プロパティの値をチェックします。
		/// </summary>
		/// <exception cref="System.Exception">
		/// Folder name is not specified.
		/// </exception>
		public void Validate()
		{
			//移動先
			if (string.IsNullOrEmpty(DestFolder))
			{
				// Both null and empty destinations reach this throw; the message text comes from
				// the resource class.
				throw new Exception(MessageResource.Dest_Folder_Error);
			}
		}
	}
}
