/*
 * Maps well numbers to the image folders shown in the well view. MapRecord is one entry holding a
 * well, a magnification and a folder path, and MapDirectory is a List of those entries that saves
 * and loads as one XML document. Each record becomes a MapRecord element with Well and
 * Magnification attributes and the folder path as its text, and records are written and read in
 * list order. Equality on MapRecord uses only the well and the folder path.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// ウェル番号とそのウェルビューの表示倍率、画像フォルダの対応
	/// </summary>
	[Serializable]
    public class MapRecord : IEquatable<MapRecord>
	{
		public const string Element_Name = "MapRecord";

		private int well;
		private decimal magnification;
		/// <summary>
		/// Starts as an empty string. A null path is written as an empty element and reads back as
		/// an empty string.
		/// </summary>
		private string folderPath = "";

		public int Well
		{
			get { return this.well; }
			set { this.well = value; }
		}
		public decimal Magnification
		{
			get { return this.magnification; }
			set { this.magnification = value; }
		}
		public string FolderPath
		{
			get { return this.folderPath; }
			set { this.folderPath = value; }
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static MapRecord GetInstance(XElement element)
		{
			var instance = new MapRecord();
			instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
			return instance;
		}
		
		/// <summary>
		/// XElementを取得
		/// </summary>
		public XElement GetElement()
		{
			var ns = ICMSchemaUtil.NS;
			var element = new XElement(ns + Element_Name);

			element.SetAttributeValue(ns + "Well", this.Well);
			element.SetAttributeValue(ns + "Magnification", this.Magnification);
			element.Value = (this.FolderPath == null) ? "" : this.FolderPath;

			return element;
		}

		/// <summary>
		/// XElementからメンバを設定
		/// </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			this.Well = (int)element.Attribute(ns + "Well");
			this.Magnification = (decimal)element.Attribute(ns + "Magnification");
			this.FolderPath = element.Value;
		}


		//--------------------------------------------------------------------------------
		//IEquatable<MapRecord>

		public override int GetHashCode()
		{
			// Magnification is left out of the hash to match Equals. Records that differ only in
			// magnification therefore hash alike and compare equal: well 3 at magnification 4 and
			// well 3 at magnification 10 with the same folder are one key in a HashSet.
			return this.Well.GetHashCode() ^ (FolderPath == null ? 0 : FolderPath.GetHashCode());
		}

		public override bool Equals(object obj)
		{
			// The is test rejects null as well as other types before delegating to the typed
			// Equals.
			if (obj is MapRecord == false)
			{ return false; }

			return this.Equals(obj as MapRecord);
		}
		public bool Equals(MapRecord other)
		{
			// Folder paths are compared with ordinal string equality, so paths differing only in
			// letter case make records unequal.
			return other != null && this.Well == other.Well && this.FolderPath == other.FolderPath;
		}
	}

	/// <summary>
	/// ウェルビュー表示上の画像フォルダマップ
	/// </summary>
	[Serializable]
	public class MapDirectory : List<MapRecord>
    {
        public const string Element_Name = "MapDirectory";
		public const string File_Name = "MapDirectory.xml";

		//--------------------------------------------------------------------------------

        //ファイルから読み込み
        public static MapDirectory Load(string path)
        {
            return MapDirectory.GetInstance(ICMSchemaUtil.Load(path));
        }
        //ファイルに保存
        public void Save(string path)
        {
            ICMSchemaUtil.Save(path, this.GetElement(), null);
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// インスタンスを取得
        /// </summary>
        public static MapDirectory GetInstance(XElement element)
        {
            var instance = new MapDirectory();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        
        /// <summary>
        /// XElementを取得
        /// </summary>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
			
            for (int i = 0; i < Count; ++i)
            {
                element.Add(this[i].GetElement());
            }

            return element;
        }

        /// <summary>
        /// XElementからメンバを設定
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every child is read as a MapRecord whatever its name, and each record is appended to
            // this list, so duplicates in the file are kept as separate entries.
            foreach (var item in element.Elements())
            {
				this.Add(MapRecord.GetInstance(item));
            }
        }
    }
}
