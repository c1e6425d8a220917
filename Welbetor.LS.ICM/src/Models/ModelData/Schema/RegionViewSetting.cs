using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Welbetor.LS.ICM.Util;
using System.Windows.Media;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 解析ビューで表示するリージョンの情報
    /// </summary>
    [Serializable()]
    public class RegionViewSetting
    {
        /// <summary>
        /// XML要素名
        /// </summary>
        public const string Element_Name = "RegionViewSetting";

        /// <summary>
        /// リージョン名 (データ値)
        /// </summary>
        private string name;

        /// <summary>
        /// リージョン名
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// リージョン名 (ユーザー指定/表示値)
        /// </summary>
        private string caption;

        /// <summary>
        /// リージョン名
        /// </summary>
        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        /// <summary>
        /// 表示するか
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// 表示するか
        /// </summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            set { this.isVisible = value; }
        }

        /// <summary>
        /// 塗りつぶすか
        /// </summary>
        private bool isFill = false;

        /// <summary>
        /// 塗りつぶすか
        /// </summary>
        public bool IsFill
        {
            get { return this.isFill; }
            set { this.isFill = value; }
        }

        /// <summary>
        /// 線の太さ 0で細い1px。太さが1以上は実座標で描画される。3以上は3固定
        /// </summary>
        private int strokeThickness = 2;

        /// <summary>
        /// 線の太さ 0で細い1px。太さが1以上は実座標で描画される。3以上は3固定
        /// </summary>
        public int StrokeThickness
        {
            // There is no range check, so the value is stored and written exactly as given.
            get { return this.strokeThickness; }
            set { this.strokeThickness = value; }
        }

        /// <summary>
        /// 不透明度1 (Fill時は意味なし)
        /// </summary>
        private double opacity = 1.0;

        /// <summary>
        /// 不透明度1 (Fill時は意味なし)
        /// </summary>
        public double Opacity
        {
            get { return this.opacity; }
            set { this.opacity = value; }
        }

        /// <summary>
        /// カラーリングモード MultiColor, SingleColor
        /// </summary>
        private RegionViewModeType viewMode = RegionViewModeType.MultiColor;

        /// <summary>
        /// カラーリングモード MultiColor, SingleColor
        /// </summary>
        public RegionViewModeType ViewMode
        {
            get { return this.viewMode; }
            set { this.viewMode = value; }
        }

        /// <summary>
        /// ColorModeがSingleColorのとき有効な選択色
        /// </summary>
        private Color singleColor = Colors.Blue;

        /// <summary>
        /// ColorModeがSingleColorのとき有効な選択色
        /// </summary>
        public Color SingleColor
        {
            get { return this.singleColor; }
            set { this.singleColor = value; }
        }

        /// <summary>
        /// XElementからRegionViewSettingを生成する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns></returns>
        /// <remarks>
        /// SetValuesFromXElementを呼び出して引数XElementの値を
        /// オブジェクトのプロパティに設定。
        /// </remarks>
        public static RegionViewSetting GetInstance(XElement element)
        {
            RegionViewSetting regionViewSetting = new RegionViewSetting();
            regionViewSetting.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return regionViewSetting;
        }

        /// <summary>
        /// RegionViewSettingからXElement要素を生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            ColorConverter converter = new ColorConverter();
            XNamespace ns = ICMSchemaUtil.NS;
            XElement viewSettingElement = new XElement(ns + Element_Name);
            viewSettingElement.SetAttributeValue(ns + "Name", this.Name);
            viewSettingElement.SetAttributeValue(ns + "Caption", this.Caption);
            viewSettingElement.SetAttributeValue(ns + "IsVisible", this.IsVisible);
            viewSettingElement.SetAttributeValue(ns + "IsFill", this.IsFill);
            viewSettingElement.SetAttributeValue(ns + "StrokeThickness", this.StrokeThickness);
            // Opacity and StrokeThickness go through XmlConvert, which is culture-invariant, so a
            // value such as 0.5 is written as "0.5" on any locale and reads back the same.
            viewSettingElement.SetAttributeValue(ns + "Opacity", this.Opacity);
            // The enum is written by member name, for example "MultiColor". Enum.Parse on read
            // matches that name case-sensitively, so renaming a member makes existing files
            // unreadable.
            viewSettingElement.SetAttributeValue(ns + "ViewMode", this.ViewMode);
            // ColorConverter writes the #AARRGGBB form, so the default Colors.Blue becomes
            // "#FF0000FF". On read, named colours are also accepted.
            viewSettingElement.SetAttributeValue(ns + "SingleColor", converter.ConvertToString(this.SingleColor));

            return viewSettingElement;
        }

        /// <summary>
        /// XElementの値をRegionViewSettingのオブジェクトに設定
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every attribute but Name and Caption is required: a null Name or Caption is omitted
            // when written and reads back as null. The bool, int and double conversions throw
            // ArgumentNullException. The field defaults apply only to instances that are not read
            // from XML.
            this.Name        = (string)element.Attribute(ns + "Name");
            this.Caption     = (string)element.Attribute(ns + "Caption");
            this.IsVisible   = (bool)element.Attribute(ns + "IsVisible");
            this.IsFill      = (bool)element.Attribute(ns + "IsFill");
            this.StrokeThickness = (int)element.Attribute(ns + "StrokeThickness");
            this.Opacity     = (Double)(Double)element.Attribute(ns + "Opacity");
            // An unknown mode name throws ArgumentException.
            this.ViewMode    = (RegionViewModeType)Enum.Parse(typeof(RegionViewModeType), element.Attribute(ns + "ViewMode").Value);
            this.SingleColor = (Color)ColorConverter.ConvertFromString((string)element.Attribute(ns + "SingleColor"));
        }
    }
}
