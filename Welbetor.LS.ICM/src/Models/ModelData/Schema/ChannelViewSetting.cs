/*
 * Holds a view setting for one channel: ViewSetting plus a channel number. It is serialized as a
 * ChannelViewSetting element that carries a Ch attribute and wraps the base ViewSetting element as
 * a child.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ChannelViewSettingクラス
    /// </summary>
    [Serializable]
    public class ChannelViewSetting : ViewSetting
    {
        #region 定数

        /// <summary>
        /// エレメント名
        /// </summary>
        public new const string Element_Name = "ChannelViewSetting";

        #endregion

        #region メンバ
        /// <summary>
        /// Ch番号
        /// </summary>
        private int ch;

        #endregion

        #region  コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChannelViewSetting()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChannelViewSetting(int ch, ViewSetting source):base(source)
        {
            // The base constructor takes its values from source, and only the channel number is
            // added.
            this.Ch = ch;
        }

        #endregion

        #region プロパティ

        /// <summary>Ch番号</summary>
        public int Ch
        {
            get { return this.ch; }
            set { this.ch = value; }
        }

        #endregion

        #region メソッド
        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <returns>XML格納モデルのインスタンス</returns>
        public static ChannelViewSetting GetInstance(XElement element)
        {
            ChannelViewSetting channelViewSetting = new ChannelViewSetting();
            channelViewSetting.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return channelViewSetting;
        }

        /// <summary>
        /// XML Element取得
        /// </summary>
        /// <returns>XML Element情報</returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            XElement channelViewSetting = new XElement(ns + Element_Name);

            // The base settings are nested as a child element rather than merged into this one,
            // and SetValuesFromXElement looks for that child. GetElement is declared without
            // override, so this layout is produced only when the call is made through a
            // ChannelViewSetting-typed reference.
            channelViewSetting.Add(base.GetElement());
            channelViewSetting.SetAttributeValue(ns + "Ch", this.Ch);

            return channelViewSetting;
        }

        /// <summary>
        /// XMLから値を取り込むメソッド
        /// </summary>
        /// <param name="element">XML Element情報</param>
        /// <param name="ns">nameSpace</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Ch is required, and a missing attribute makes the int cast throw
            // ArgumentNullException.
            this.Ch = (int)element.Attribute(ns + "Ch");
            // ViewSetting.Element_Name refers to the base type's constant, not the hiding constant
            // in this class, so this matches the nested child.
            XElement elementViewSetting = element.Element(ns + ViewSetting.Element_Name);
            base.SetValuesFromXElement(elementViewSetting, ns);
        }
        #endregion

    }
}
