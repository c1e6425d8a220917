/*
 * Extends the shared view settings with a channel number. It serializes them as a
 * ChannelViewSetting element that wraps the ViewSetting element produced by the base class.
 * Reading takes the Ch attribute and hands the nested child back to the base reader, so both
 * levels live in one element tree.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// チャンネル表示設定
    /// </summary>
    [Serializable]
    public class ChannelViewSetting : ViewSetting
    {

        #region Ctor

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public ChannelViewSetting()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ch"></param>
        public ChannelViewSetting(int ch, ViewSetting source)
            : base(source)
        {
            // The source is passed to the ViewSetting constructor first, and then the channel
            // number is stored.
            this.Ch = ch;
        }

        #endregion

        /// <summary>
        /// チャンネル表示設定
        /// </summary>
        public const string Element_Name = "ChannelViewSetting";

        /// <summary>
        /// チャンネル番号
        /// </summary>
        private int ch;

        public int Ch
        {
            get { return ch; }
            set { ch = value; }
        }

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <returns>インスタンス</returns>
        public static ChannelViewSetting GetInstance(XElement element)
        {
            // The parameterless constructor is used, so Ch comes only from the element's
            // attribute.
            var instance = new ChannelViewSetting();

            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// 要素を取得します。
        /// </summary>
        /// <returns>要素</returns>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            // The base element is nested as a child, and Ch is set as an attribute on this
            // wrapper, not on the nested element.
            var element = new XElement(ns + Element_Name);

            // 上位クラス
            element.Add(base.GetElement());

            // チャンネル番号
            element.SetAttributeValue(ns + "Ch", Ch);

            return element;
        }

        /// <summary>
        /// 要素より値を代入します。
        /// </summary>
        /// <param name="element">要素</param>
        /// <param name="ns">名前空間</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // チャンネル番号(必須)
            Ch = (int)element.Attribute(ns + "Ch");

            // 上位クラス
            XElement elemViewSetting = element.Element(ns + ViewSetting.Element_Name);
            // The child is looked up by ViewSetting.Element_Name. A missing Ch attribute has
            // already thrown by this point, since the non-nullable int cast rejects a null
            // attribute.
            base.SetValuesFromXElement(elemViewSetting, ns);
        }
    }
}
