/*
 * Stores per-channel view settings as a document. The root element has a StructVersion attribute,
 * a FileInformation child and a ChannelViewSettingList child that holds one ChannelViewSetting
 * element per list entry, in list order. Load goes through ICMSchemaUtil and GetInstance. Save
 * stamps FileInformation and then writes the tree built by GetElement.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable]
	public class ImageViewSetting
	{
		public const string Struct_Version = "1.0";     //ドキュメント構造バージョン
		public const string Current_Version = "1.0";    //最新バージョン
		public const string Element_Name = "ImageViewSetting";
		public const string ChannelViewSettingList_Element_Name = "ChannelViewSettingList";
		public const string File_Name = "ImageViewSetting.xml";

		private string structVersion;
		/// <summary>
		/// Starts empty, so a new instance saves an empty list element. Loading replaces this list
		/// object rather than adding to it.
		/// </summary>
		private List<ChannelViewSetting> channelViewSettingList = new List<ChannelViewSetting>();
		private FileInformation fileInformation;

		//コンストラクタ
		public ImageViewSetting()
		{
			this.StructVersion = Struct_Version;
		}

		//ドキュメント構造バージョン
		public string StructVersion
		{
			get { return this.structVersion; }
			set { this.structVersion = value; }
		}

		/// <summary>
		/// ファイル情報
		/// </summary>
		public FileInformation FileInformation
		{
			get { return this.fileInformation; }
			set { this.fileInformation = value; }
		}

		public List<ChannelViewSetting> ChannelViewSettingList
		{
			get { return this.channelViewSettingList; }
			set { this.channelViewSettingList = value; }
		}

		//ファイルから読み込み
		public static ImageViewSetting Load(string path)
		{
			return ImageViewSetting.GetInstance(ICMSchemaUtil.Load(path));
		}

		//ファイルに保存
		public void Save(string path)
		{
			// An instance built with the constructor and never loaded gets its FileInformation on
			// the first save, as MeasurementDescription does.
			if (this.FileInformation == null)
			{
				// The created FileInformation takes its Version from Struct_Version and its Name
				// from Element_Name. On later saves only the two last-update fields change.
				this.FileInformation = new FileInformation()
				{
					Version = Struct_Version,
					Name = Element_Name,
					CreateTime = DateTimeOffset.Now,
					CreateUser = Environment.UserName
				};
			}
			//変更日時を毎回更新しないと、チェックを入れた時に保存してくれない。
			this.FileInformation.LastUpdateTime = DateTimeOffset.Now;
			// The user is stamped together with the time, so the file records who saved it last as
			// well as when.
			this.FileInformation.LastUpdateUser = Environment.UserName;

			ICMSchemaUtil.Save(path, this.GetElement(), null);
		}

		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static ImageViewSetting GetInstance(XElement element)
		{
			var instance = new ImageViewSetting();
			instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
			return instance;
		}

		/// <summary>
		/// XElementを取得
		/// </summary>
		public XElement GetElement()
		{
			XNamespace ns = ICMSchemaUtil.NS;
			var element = new XElement(ns + Element_Name);

			element.SetAttributeValue(ns + "StructVersion", this.StructVersion);

			// FileInformation is dereferenced without a check. Save fills it in, but a direct
			// GetElement call on a never-loaded instance needs it set first.
			element.Add(this.FileInformation.GetElement("FileInformation"));
			element.Add(this.GetElementChannelViewSettingList());

			return element;
		}

		/// <summary>
		/// XElementからメンバを設定
		/// </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			this.StructVersion = (string)element.Attribute(ns + "StructVersion");

			this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
			
			// The ChannelViewSettingList child is required: when it is missing, the helper
			// receives null and throws on Elements().
			this.ChannelViewSettingList = GetInstanceChannelViewSettingList(element.Element(ns + ChannelViewSettingList_Element_Name));
		}

		//<ChannelViewSettingList> XElement
		private XElement GetElementChannelViewSettingList()
		{
			var element = new XElement(ICMSchemaUtil.NS + ChannelViewSettingList_Element_Name);
			for (int i = 0; i < this.ChannelViewSettingList.Count; i++)
			{
				element.Add(this.ChannelViewSettingList[i].GetElement());
			}

			return element;
		}

		private static List<ChannelViewSetting> GetInstanceChannelViewSettingList(XElement element)
		{
			var channelViewSettingList = new List<ChannelViewSetting>();

			// Every child element is parsed as a ChannelViewSetting whatever its name, and
			// document order is kept, so list index matches position in the file.
			foreach (XElement channelViewSettingElement in element.Elements())
			{
				channelViewSettingList.Add(ChannelViewSetting.GetInstance(channelViewSettingElement));
			}

			return channelViewSettingList;
		}
	}
}
