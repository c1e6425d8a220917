/*
 * Extends ViewSetting with a channel number and serializes it as a wrapper element: the Ch
 * attribute sits on the ChannelViewSetting element, and the inherited settings are nested inside
 * it as a child element produced by the base class.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using System.Windows;
using Welbetor.LS.ICM.Models.ModelData;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// CH指定のViewSettingクラス
	/// </summary>
	[Serializable]
    public class ChannelViewSetting : ViewSetting
    {
        public const string Element_Name = "ChannelViewSetting";

		private int ch;

		public ChannelViewSetting()
		{ 
		}
		/// <summary>
		/// Copies the inherited settings from source through the base constructor, then records
		/// which channel they belong to.
		/// </summary>
		public ChannelViewSetting(int ch, ViewSetting source)
			: base(source)
		{
			this.Ch = ch;
		}

		/// <summary>
		/// センサ毎に設定されてる閾値を所持するため保存
		/// </summary>
		public int Ch
		{
			get { return this.ch; }
			set { this.ch = value; }
		}

		//--------------------------------------------------------------------------------
		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static ChannelViewSetting GetInstance(XElement element)
		{
			var instance = new ChannelViewSetting();
			instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
			return instance;
		}

		/// <summary>
		/// XElementを取得
		/// </summary>
		public XElement GetElement()
		{
			var ns = ICMSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);
			element.Add(base.GetElement());
			element.SetAttributeValue(ns + "Ch", this.Ch);

			return element;
		}

		/// <summary>
		/// XElementからメンバを設定
		/// </summary>
		protected void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// Ch is required, because the int cast throws when the attribute is missing. The base
			// values are read from the child named ViewSetting.Element_Name, so base.GetElement
			// must emit that name for a round trip to work.
			this.Ch = (int)element.Attribute(ns + "Ch");

			var viewSettingElement = element.Element(ns + ViewSetting.Element_Name);
			base.SetValuesFromXElement(viewSettingElement, ns);
		}
	}
}
