/*
 * Holds the display settings for one gate entry (name, caption, group, priority, color and
 * visibility) and converts them to and from an XML element in the PFSchemaUtil.NS namespace.
 * GetInstance builds an empty object and fills it through SetValuesFromXElement. GetElement writes
 * the same six values back as namespaced attributes, so the reader and writer must change together
 * whenever a property is added. The Brush property builds a frozen brush from Color on first read,
 * and the Color setter discards it so the next read reflects the new color.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFRegion.Model;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class GateViewSetting : IViewSetting, ICloneable
    {
        /// <summary>XElement名</summary>
        public const string Element_Name = "GateViewSetting";

        /// <summary>「全選択」時に使用する項目名の識別子</summary>
        public const string ALL_Item = "All";


        /// <summary>名称</summary>
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>表示名称</summary>
        private string caption;
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }


        /// <summary>グループ名</summary>
        private string groupName;
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }


        /// <summary>プライオリティ</summary>
        private int priority;
        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        /// <summary>ブラシ</summary>
        private Color color = Colors.Blue;
        public Color Color
        {
            get { return color; }
            // Clearing brush makes the Brush getter build a new brush from the new color on its
            // next read. Without it, the old color would keep being drawn.
            set { color = value; brush = null; }
        }

        /// <summary>表示可能有無</summary>
        private bool isVisible = true;
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        /// <summary>
        /// 「全選択」画用の名称を取得します。
        /// </summary>
        /// <param name="treeName"></param>
        /// <returns></returns>
        public static string GetAllName(string treeName)
        {
            // For treeName "Tree" this returns "Tree_All". A null treeName yields "_All", because
            // string concatenation treats null as empty.
            return treeName + "_" + ALL_Item;
        }


        /// <summary>
        /// Cache for the Brush property. Null means the brush must be rebuilt from color.
        /// </summary>
        private Brush brush;
        /// <summary>
        /// ブラシを取得します。
        /// </summary>
        public Brush Brush
        {
            get
            {
                if (brush == null)
                {
                    brush = new SolidColorBrush(color);
                    // Freezing makes the brush immutable, which lets WPF share it across threads
                    // and skip change tracking. Because a frozen brush cannot be modified, color
                    // changes go through the Color setter and a new brush instead.
                    brush.Freeze();
                }
                return brush;
            }
        }

        /// <summary>
        /// 現在の表示設定を別の表示項目のパラメータにコピーします。
        /// </summary>
        /// <param name="paramSource">コピーを行う表示項目</param>
        public void SyncParameter(GateViewSetting paramSource)
        {
            // Only IsVisible and Color are copied; Name, Caption, GroupName and Priority keep
            // their own values. Going through the Color property also resets the cached brush.
            this.IsVisible = paramSource.IsVisible;
            this.Color = paramSource.Color;
        }

        /// <summary>
        /// XElementからGateViewSettingを生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static GateViewSetting GetInstance(XElement element)
        {
            GateViewSetting ret = new GateViewSetting();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// GateViewSettingのXElementを返します
        /// </summary>
        public XElement GetElement()
        {
            ColorConverter colorConverter = new ColorConverter();

            XNamespace defaultNS = PFSchemaUtil.NS;
            // Attributes carry the namespace too, and SetValuesFromXElement looks them up the same
            // way. Name, Caption and GroupName must be non-null for the element to load again,
            // since SetAttributeValue writes no attribute for a null value and the reader requires
            // each one.
            XElement ret = new XElement(defaultNS + Element_Name);
            ret.SetAttributeValue(defaultNS + "Name", this.Name);
            ret.SetAttributeValue(defaultNS + "Caption", this.Caption);
            ret.SetAttributeValue(defaultNS + "GroupName", this.GroupName);
            ret.SetAttributeValue(defaultNS + "Priority", this.Priority);
            // The color is written as a string that ColorConverter.ConvertFromString in
            // SetValuesFromXElement parses back.
            ret.SetAttributeValue(defaultNS + "Color", colorConverter.ConvertToString(this.Color));
            ret.SetAttributeValue(defaultNS + "IsVisible", this.IsVisible);
            return ret;
        }

        /// <summary>
        /// XMLの設定値から表示項目パラメータクラスを設定します。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Every attribute is required. A missing string attribute fails on .Value, and the
            // explicit int and bool conversions of a missing XAttribute throw
            // ArgumentNullException.
            this.Name = element.Attribute(ns + "Name").Value;
            this.Caption = element.Attribute(ns + "Caption").Value;
            this.GroupName = element.Attribute(ns + "GroupName").Value;
            this.Priority = (int)element.Attribute(ns + "Priority");
            this.Color = (Color)(ColorConverter.ConvertFromString((string)element.Attribute(ns + "Color")));
            this.IsVisible = (bool)element.Attribute(ns + "IsVisible");
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies all fields, including the cached brush reference. Because
            // that brush is frozen, the copy can share it.
            return this.MemberwiseClone();
        }


    }
}
