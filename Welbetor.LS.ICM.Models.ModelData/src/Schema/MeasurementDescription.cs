/*
 * Keeps a list of Description notes for a measurement as a document with a StructVersion
 * attribute, a FileInformation child and a DescriptionList child. Load and GetInstance build an
 * instance from the file. Save first makes sure FileInformation exists and carries the current
 * user and time, then writes the GetElement tree through ICMSchemaUtil.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable]
    public class MeasurementDescription
    {
        public const string Struct_Version = "1.0";     //ドキュメント構造バージョン
        public const string Current_Version = "1.0";    //最新バージョン
        public const string Element_Name = "MeasurementDescription";
		public const string DescriptionList_Element_Name = "DescriptionList";
		public const string File_Name = "MeasurementDescription.xml";

		private string structVersion;
		/// <summary>
		/// Starts empty, and is replaced rather than appended to when a document is loaded.
		/// </summary>
		private List<Description> descriptionList = new List<Description>();
        private FileInformation fileInformation;

        //コンストラクタ
        public MeasurementDescription()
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

		public List<Description> DescriptionList
		{
			get { return this.descriptionList; }
			set { this.descriptionList = value; }
		}
		
		//ファイルから読み込み
        public static MeasurementDescription Load(string path)
        {
			return MeasurementDescription.GetInstance(ICMSchemaUtil.Load(path));
        }

        //ファイルに保存
        public void Save(string path)
        {
			if (this.FileInformation == null)
			{
				// On the first save of an instance that was never loaded, a FileInformation is
				// created with Version set from AnalysisResult.Current_Version, Name set from this
				// class's Element_Name, and the creator set to the current user and time.
				this.FileInformation = new FileInformation()
				{
					Version = AnalysisResult.Current_Version,
					CreateTime = DateTimeOffset.Now,
					CreateUser = Environment.UserName,
					Name = MeasurementDescription.Element_Name,
				};
			}
			// The last-update fields are overwritten on every save. A loaded file keeps its
			// creation data but records the latest saver.
			this.FileInformation.LastUpdateUser = Environment.UserName;
			this.FileInformation.LastUpdateTime = DateTimeOffset.Now;

            ICMSchemaUtil.Save(path, this.GetElement(), null);
        }
		
		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static MeasurementDescription GetInstance(XElement element)
		{
			var instance = new MeasurementDescription();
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
			// GetElement alone needs FileInformation to be set. Save guarantees that, but a direct
			// call on a new instance throws a NullReferenceException.
			element.Add(this.FileInformation.GetElement("FileInformation"));
			element.Add(this.GetElementDescriptionList());

			return element;
		}

        /// <summary>
        /// XElementからメンバを設定
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.StructVersion = (string)element.Attribute(ns + "StructVersion");
			this.FileInformation = FileInformation.GetInstance(element.Element(ns + "FileInformation"));
			// A missing DescriptionList child makes GetInstanceDescriptionList throw on
			// Elements(), so the list element is required on load.
			this.DescriptionList = GetInstanceDescriptionList(element.Element(ns + DescriptionList_Element_Name));
		}

		private XElement GetElementDescriptionList()
		{
			var element = new XElement(ICMSchemaUtil.NS + DescriptionList_Element_Name);
			for (int i = 0; i < this.DescriptionList.Count; i++)
			{
				element.Add(this.DescriptionList[i].GetElement());
			}

			return element;
		}

		private static List<Description> GetInstanceDescriptionList(XElement element)
		{
			var descriptionList = new List<Description>();

			// Each child is parsed as a Description whatever its name, and document order is kept.
			foreach (XElement descriptionElement in element.Elements())
			{
				descriptionList.Add(Description.GetInstance(descriptionElement));
			}

			return descriptionList;
		}
	}
}
