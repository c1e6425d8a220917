/*
 * Describes one selectable view target: its name, caption, link flag and view mode, plus the
 * region and gate display settings that belong to it. SetValuesFromXElement reads the four
 * attributes and, for every target except the one named "All Link", the nested
 * RegionViewSettingList and GateViewSettingList. It also stamps each region setting with the
 * target's name as its ParentName. GetElement writes the same attributes and both lists, and Clone
 * copies the target with its own cloned lists.
 */
using Welbetor.LS.PF.ModelCommon;
using System;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class RegionViewTarget : ICloneable
    {
        /// <summary>XElement名</summary>
        public const string Element_Name = "RegionViewTarget";

        /// <summary>ViewMode</summary>
        public const string Objects_Name = "Objects";

        /// <summary>AllLinkViewMode</summary>
        public const string AllLink_Name = "All Link";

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

        /// <summary>リンク有無</summary>
        private bool isLink;
        public bool IsLink
        {
            get { return isLink; }
            set { isLink = value; }
        }

        /// <summary>ビューモード</summary>
        private RegionViewModeType viewMode;
        public RegionViewModeType ViewMode
        {
            get { return viewMode; }
            set { viewMode = value; }
        }

        /// <summary>
        /// Both lists start empty, so a target that skips loading them, such as "All Link", still
        /// has non-null lists.
        /// </summary>
        private RegionViewSettingList regionViewSettingList = new RegionViewSettingList();
        public RegionViewSettingList RegionViewSettingList
        {
            get { return regionViewSettingList; }
            set { regionViewSettingList = value; }
        }

        private GateViewSettingList gateViewSettingList = new GateViewSettingList();
        public GateViewSettingList GateViewSettingList
        {
            get { return gateViewSettingList; }
            set { gateViewSettingList = value; }
        }

        /// <summary>
        /// XElementからRegionViewTargetを生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static RegionViewTarget GetInstance(XElement element)
        {
            RegionViewTarget ret = new RegionViewTarget();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// RegionViewTargetのXElementを返します
        /// </summary>
        public XElement GetElement()
        {
            XNamespace defaultNS = PFSchemaUtil.NS;
            XElement ret = new XElement(defaultNS + Element_Name);
            ret.SetAttributeValue(defaultNS + "Name", this.Name);
            ret.SetAttributeValue(defaultNS + "Caption", this.Caption);
            ret.SetAttributeValue(defaultNS + "IsLink", this.IsLink);
            // SetAttributeValue stores the enum by its member name, which Enum.Parse in
            // SetValuesFromXElement turns back into the value.
            ret.SetAttributeValue(defaultNS + "ViewMode", this.ViewMode);
            ret.Add(this.RegionViewSettingList.GetElement());
            ret.Add(this.GateViewSettingList.GetElement());
            return ret;
        }

        /// <summary>
        /// XMLの設定値から表示項目パラメータクラスを設定します。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Name, Caption and ViewMode must exist. IsLink goes through the bool conversion,
            // which throws ArgumentNullException when the attribute is missing.
            this.Name = element.Attribute(ns + "Name").Value;
            this.Caption = element.Attribute(ns + "Caption").Value;
            this.IsLink = (bool)element.Attribute(ns + "IsLink");
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a RegionViewModeType member.
            this.ViewMode = (RegionViewModeType)Enum.Parse(typeof(RegionViewModeType), element.Attribute(ns + "ViewMode").Value);

            // The "All Link" target's lists are not read from XML.
            // RegionViewTargetList.CreateAllLinkItem rebuilds them from the other targets, so
            // anything saved under that target is ignored on load.
            if(this.Name != AllLink_Name)
            {
                // For every other target both list elements are required. A missing one passes
                // null to GetInstance, whose call to Elements then throws.
                this.RegionViewSettingList = RegionViewSettingList.GetInstance(element.Element(ns + "RegionViewSettingList"));
                foreach (RegionViewSetting child in this.RegionViewSettingList) 
                {
                    // ParentName is set after the list is loaded.
                    // RegionViewSettingList.ToDictionary combines it with Name to build its keys.
                    child.ParentName = this.Name;
                }

                this.GateViewSettingList = GateViewSettingList.GetInstance(element.Element(ns + "GateViewSettingList"));
            }

        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone copies the scalar fields. Both lists are then replaced with clones,
            // so the copy's lists are separate from this target's.
            RegionViewTarget ret = this.MemberwiseClone() as RegionViewTarget;
            ret.RegionViewSettingList = this.RegionViewSettingList.Clone() as RegionViewSettingList;
            ret.GateViewSettingList = this.GateViewSettingList.Clone() as GateViewSettingList;
            return ret;
        }

    }
}
