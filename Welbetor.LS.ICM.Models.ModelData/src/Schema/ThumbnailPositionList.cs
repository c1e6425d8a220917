/*
 * Converts thumbnail grid positions and their list to and from XML elements whose names sit in
 * RSSSchemaUtil.NS. ThumbnailPositionList.GetInstance builds one ThumbnailPosition per matching
 * child element, and GetElement writes them back in list order. The list clones itself by
 * round-tripping through that XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// サムネイル位置情報クラス
	/// </summary>
	[Serializable()]
	public class ThumbnailPosition : System.ICloneable
	{
		/// <summary>
		/// Must match the literal "ThumbnailPosition" that
		/// ThumbnailPositionList.SetValuesFromXElement searches for.
		/// </summary>
		public const string Element_Name = "ThumbnailPosition";

        private int row;
		/// <summary>
		/// 行
		/// </summary>
        public int Row
        {
            get { return this.row; }
            set { this.row = value; }
        }

        private int column;
		/// <summary>
		/// 列
		/// </summary>
        public int Column
        {
            get { return this.column; }
            set { this.column = value; }
        }

        private string imageNumberCaption;
		/// <summary>
		/// 検出物の枝番号（要素番号）キャプション
		/// </summary>
        public string ImageNumberCaption
        {
            get { return this.imageNumberCaption; }
            set { this.imageNumberCaption = value; }
        }

        private string coordinateCaption;
		/// <summary>
		/// 検出物の位置座標（要素番号）キャプション
		/// </summary>
        public string CoordinateCaption
        {
            get { return this.coordinateCaption; }
            set { this.coordinateCaption = value; }
        }

		/// <summary>
		/// サムネイル位置情報クラスのインスタンスを取得する
		/// </summary>
		/// <param name="element">サムネイル位置情報のXElement</param>
		/// <returns>サムネイル位置情報クラス</returns>
		public static ThumbnailPosition GetInstance(XElement element)
		{
			ThumbnailPosition position = new ThumbnailPosition();
			position.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return position;
		}

		/// <summary>
		/// XmlのElementを取得する。
		/// </summary>
		/// <returns>Xmlのc要素</returns>
		public XElement GetElement()
		{
			XNamespace ns = RSSSchemaUtil.NS;
			XElement element = new XElement(ns + ThumbnailPosition.Element_Name);
			// Row and Column are always written; a null caption leaves its attribute out and reads
			// back as null.
			element.SetAttributeValue(ns + "Row", this.Row);
			element.SetAttributeValue(ns + "Column", this.Column);
			element.SetAttributeValue(ns + "ImageNumberCaption", this.ImageNumberCaption);
			element.SetAttributeValue(ns + "CoordinateCaption", this.CoordinateCaption);
			return element;
		}

		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Row and Column are required, since the int casts throw on a missing attribute, while
			// the captions read as null when absent.
			this.Row = (int)element.Attribute(ns + "Row");
			this.Column = (int)element.Attribute(ns + "Column");
			this.ImageNumberCaption = (string)element.Attribute(ns + "ImageNumberCaption");
			this.CoordinateCaption = (string)element.Attribute(ns + "CoordinateCaption");
		}

        /// <summary>
        /// ToStringで変換した文字列を取得します
        /// </summary>
        /// <returns>ToStringで変換した文字列</returns>
        public override string ToString()
        {
            // Column is printed before Row, and a null caption prints as nothing; for Row 2,
            // Column 3 and captions A and B the result is "Column=3,Row=2,
            // ImageNumberCaption=A,CoordinateCaption=B".
            return "Column=" + this.Column.ToString()
                + ",Row=" + this.Row.ToString()
                + ", ImageNumberCaption=" + this.ImageNumberCaption
                + ",CoordinateCaption=" + this.CoordinateCaption;
        }

		public object Clone()
		{
			// Both fields are ints and the other two are strings, so the shallow copy is already
			// independent of the original.
			return MemberwiseClone() as ThumbnailPosition;
		}
	}

	/// <summary>
	/// サムネイル位置情報リストクラス
	/// </summary>
	[Serializable()]
	public class ThumbnailPositionList : List<ThumbnailPosition>, System.ICloneable
	{
		/// <summary>
		/// The list element carries no attributes of its own, only ThumbnailPosition children.
		/// </summary>
		public const string Element_Name = "ThumbnailPositionList";

		/// <summary>
		/// サムネイル位置情報リストクラスのインスタンスを取得する
		/// </summary>
		/// <param name="element">ThumbnailPositionList要素を持つXElement</param>
		/// <returns>サムネイル位置情報リストクラス</returns>
		public static ThumbnailPositionList GetInstance(XElement element)
		{
			ThumbnailPositionList positionList = new ThumbnailPositionList();
			positionList.SetValuesFromXElement(element, RSSSchemaUtil.NS);
			return positionList;
		}

		/// <summary>
		/// XmlのElementを取得する。
		/// </summary>
		/// <returns>Xmlのc要素</returns>
		public XElement GetElement()
		{
			XElement element = new XElement(RSSSchemaUtil.NS + ThumbnailPositionList.Element_Name);
			for (int i = 0; i < this.Count; ++i)
			{
				element.Add(this[i].GetElement());
			}
			return element;
		}

		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Only children named ThumbnailPosition in the schema namespace are read, and they are
			// appended in document order, the same order GetElement writes them.
			foreach (XElement item in element.Elements(ns + "ThumbnailPosition"))
			{
				this.Add(ThumbnailPosition.GetInstance(item));
			}
		}

		public object Clone()
		{
			// Returns a new list with new position objects by writing this list to XML and parsing
			// it back; each position keeps all four properties because GetElement writes every one
			// that is set.
			return ThumbnailPositionList.GetInstance(this.GetElement());
		}
	}
}
