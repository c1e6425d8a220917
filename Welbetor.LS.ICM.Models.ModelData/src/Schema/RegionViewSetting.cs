/*
 * Holds how one extracted region is drawn (visibility, fill, stroke thickness, opacity, view mode
 * and a single colour) and converts it to and from a RegionViewSetting XML element.
 * AnalysisViewSetting writes one such element per list entry and parses each child of its list
 * through GetInstance. Every field becomes an attribute, with the colour written as text through
 * the WPF ColorConverter, and all are read back by name in ICMSchemaUtil.NS.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Base;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 領域表示設定
    /// </summary>
    [Serializable]
    public class RegionViewSetting
    {
        public const string Element_Name = "RegionViewSetting";

        /// <summary>
        /// 領域形状名
        /// </summary>
        private string name = null;

        /// <summary>
        /// 領域表示形状説明
        /// </summary>
        private string caption = null;

        /// <summary>
        /// 抽出領域表示
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// 抽出領域塗りつぶし
        /// </summary>
        private bool isFill = false;

        /// <summary>
        /// 抽出領域太さ
        /// </summary>
        private int strokeThickness = 2;

        /// <summary>
        /// 不透明度
        /// </summary>
        private double opacity = 1.0;

        /// <summary>
        /// 表示モード
        /// </summary>
        private RegionViewModeType viewMode = RegionViewModeType.MultiColor;

        /// <summary>
        /// 色設定
        /// </summary>
        private Color singleColor = Colors.Blue;

        /// <summary>
        /// 領域形状名
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// 領域表示
        /// </summary>
        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        /// <summary>
        /// 抽出領域表示
        /// </summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            set { this.isVisible = value; }
        }

        /// <summary>
        /// 抽出領域塗りつぶし
        /// </summary>
        public bool IsFill
        {
            get { return this.isFill; }
            set { this.isFill = value; }
        }

        /// <summary>
        /// 抽出領域太さ
        /// </summary>
        public int StrokeThickness
        {
            get { return this.strokeThickness; }
            set { this.strokeThickness = value; }
        }

        /// <summary>
        /// 不透明度
        /// </summary>
        public double Opacity
        {
            get { return this.opacity; }
            set { this.opacity = value; }
        }

        /// <summary>
        /// 表示モード
        /// </summary>
        public RegionViewModeType ViewMode
        {
            get { return this.viewMode; }
            set { this.viewMode = value; }
        }

        /// <summary>
        /// 色設定
        /// </summary>
        public Color SingleColor
        {
            get { return this.singleColor; }
            set { this.singleColor = value; }
        }

        /// <summary>
        /// XMLのXElement型にシリアライズされた領域表示設定から領域表示設定オブジェクトを取得する
        /// </summary>
        /// <param name="element">XMLのXElement型にシリアライズされた領域表示設定</param>
        /// <returns>領域表示設定オブジェクト</returns>
        public static RegionViewSetting GetInstance(XElement element)
        {
            RegionViewSetting output = new RegionViewSetting();

            output.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return output;
        }

        /// <summary>
        /// 領域表示設定のXMLのXElement型の入れ物を取得する
        /// </summary>
        /// <returns>領域表示設定のXMLのXElement型の入れ物</returns>
        public XElement GetElement()
        {
            // This converter instance turns the colour into text on write, while the read path
            // uses the static ColorConverter.ConvertFromString instead.
            ColorConverter colorConverter = new ColorConverter();

            XNamespace ns = ICMSchemaUtil.NS;

            XElement element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "IsVisible", this.IsVisible);
            element.SetAttributeValue(ns + "IsFill", this.IsFill);
            element.SetAttributeValue(ns + "StrokeThickness", this.StrokeThickness);
            // Doubles use invariant XML formatting, so 0.5 is written as "0.5" on any machine
            // culture.
            element.SetAttributeValue(ns + "Opacity", this.Opacity);
            // The enum is written by member name, which matches the Enum.Parse on read.
            element.SetAttributeValue(ns + "ViewMode", this.ViewMode);
            // ConvertToString yields a colour string that ConvertFromString accepts, so the colour
            // survives a save and load.
            element.SetAttributeValue(ns + "SingleColor", colorConverter.ConvertToString(this.SingleColor));

            return element;
        }

        /// <summary>
        /// XMLのXElement型から領域表示設定オブジェクトへの変換処理
        /// </summary>
        /// <param name="element">領域表示設定の入っているXMLのXElement型</param>
        /// <param name="ns">名前空間</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // ViewMode is read through .Value, so a missing attribute throws. A null Name or
            // Caption is omitted when written and reads back as null.
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            // IsVisible, IsFill, StrokeThickness and Opacity are required, because each explicit
            // conversion throws when its attribute is missing.
            this.IsVisible = (bool)element.Attribute(ns + "IsVisible");
            this.IsFill = (bool)element.Attribute(ns + "IsFill");
            this.StrokeThickness = (int)element.Attribute(ns + "StrokeThickness");
            this.Opacity = (double)element.Attribute(ns + "Opacity");
            this.ViewMode = (RegionViewModeType)Enum.Parse(typeof(RegionViewModeType), element.Attribute(ns + "ViewMode").Value);
            // SingleColor is required as well. A missing attribute gives null, which cannot become
            // a Color, so loading throws, as it does for an unrecognised colour string.
            this.SingleColor = (Color)ColorConverter.ConvertFromString((string)element.Attribute(ns + "SingleColor"));
        }
    }
}
