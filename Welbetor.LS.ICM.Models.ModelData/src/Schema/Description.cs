/*
 * Holds one dated note attributed to a user and maps it to an XML element: the date and user are
 * attributes and the text is the element content.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable]
    public class Description
    {
		public const string Element_Name = "Description";

		private DateTimeOffset date;
		private string user;
		private string text = "";

		public DateTimeOffset Date
		{
			get { return this.date; }
			set { this.date = value; }
		}

		public string User
		{
			get { return this.user; }
			set { this.user = value; }
		}

		public string Text
		{
			get { return this.text; }
			set { this.text = value; }
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static Description GetInstance(XElement element)
		{
			var instance = new Description();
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
			
			element.SetAttributeValue(ns + "Date", this.Date);
			element.SetAttributeValue(ns + "User", this.User);
			// A null Text is written as an empty element, so after a round trip it reads back as
			// an empty string, not null.
			element.Value = (this.Text == null) ? "" : this.Text;

			return element;
		}

		/// <summary>
		/// XElementからメンバを設定
		/// </summary>
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Date is required, because the DateTimeOffset cast throws when the attribute is
			// missing. A missing User becomes null, and a null User is left out on write because
			// SetAttributeValue removes the attribute for null.
			this.Date = (DateTimeOffset)element.Attribute(ns + "Date");
			this.User = (string)element.Attribute(ns + "User");
			this.Text = element.Value;
		}
    }
}
