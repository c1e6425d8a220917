/*
 * Holds every view target and the name of the selected one, and maintains a synthetic "All Link"
 * target that gathers the region and gate settings of every linked target. GetInstance loads the
 * targets from XML and then calls CreateAllLinkItem. Clone does the same after cloning each
 * target, so the aggregate always refers to the settings of the list it belongs to. GetElement
 * writes the selected name and every target, including the aggregate; on load, RegionViewTarget
 * skips the aggregate's lists and they are rebuilt.
 */
using Welbetor.LS.PF.ModelCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class RegionViewTargetList : List<RegionViewTarget>, ICloneable 
    {

        /// <summary>選択中のターゲット名</summary>
        private string selectedTargetName;
        public string SelectedTargetName
        {
            get { return selectedTargetName; }
            set { selectedTargetName = value; }
        }

        public RegionViewTarget SelectedTarget
        {
            get
            {
                // Returns null if no target has the selected name. SingleOrDefault throws
                // InvalidOperationException if two targets share that name.
                return this.SingleOrDefault(item => item.Name == selectedTargetName);
            }
        }

        public void CreateAllLinkItem()
        {
            // This literal equals RegionViewTarget.AllLink_Name, which RegionViewTarget uses to
            // skip loading this target's lists.
            RegionViewTarget item = this.SingleOrDefault(p => p.Name == "All Link");
            if (item == null)
            {
                // A newly created aggregate is appended at the end of the list, with IsLink true
                // and the Object view mode.
                item = new RegionViewTarget() { Name = "All Link", Caption = "All Link", ViewMode = RegionViewModeType.Object, IsLink = true };
                this.Add(item);
            }
            // Clearing first means repeated calls rebuild the aggregate instead of adding the same
            // settings again.
            item.RegionViewSettingList.Clear();
            item.GateViewSettingList.Clear();

            foreach (RegionViewTarget target in this)
            {
                // The aggregate itself is excluded, so its own settings are not fed back into it.
                if (target.IsLink && target.Name != "All Link")
                {
                    // All Linkアイテム以外の表示状態を表示設定に加える
                    // (All LinkアイテムのObjectsのみ使用しているのでAll Behaviorの設定は不要)
                    foreach (var regionSetting in target.RegionViewSettingList)
                    {
                        // The same setting instances are added rather than clones. A change made
                        // through the aggregate, such as toggling IsVisible, therefore shows on
                        // the owning target too.
                        item.RegionViewSettingList.Add(regionSetting);
                    }
                    foreach (var gateSetting in target.GateViewSettingList)
                    {
                        item.GateViewSettingList.Add(gateSetting);
                    }
                }
            }

        }

        /// <summary>
        /// XElementからRegionViewTargetListを生成します
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static RegionViewTargetList GetInstance(XElement element)
        {
            RegionViewTargetList ret = new RegionViewTargetList();
            ret.SetValuesFromXElement(element, PFSchemaUtil.NS);
            ret.CreateAllLinkItem();
            return ret;
        }

        /// <summary>
        /// RegionViewTargetListのXElementを返します
        /// </summary>
        public XElement GetElement(string element_name)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement ret = new XElement(ns + element_name);
            // SelectedTargetName must be non-null for the result to load again. A null value
            // writes no attribute, and SetValuesFromXElement reads this attribute with .Value.
            ret.SetAttributeValue(ns + "SelectedTargetName", this.SelectedTargetName);
            for (int i = 0; i < this.Count; i++)
            {
                ret.Add(this[i].GetElement());
            }
            return ret;
        }

        /// <summary>
        /// XMLの設定値から表示項目パラメータクラスを設定します。
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.SelectedTargetName = element.Attribute(ns + "SelectedTargetName").Value;
            foreach (XElement item in element.Elements(ns + RegionViewTarget.Element_Name))
            {
                this.Add(RegionViewTarget.GetInstance(item));
            }
        }

        public object Clone()
        {
            RegionViewTargetList ret = new RegionViewTargetList();
            ret.SelectedTargetName = this.SelectedTargetName;
            foreach (var item in this)
            {
                ret.Add((RegionViewTarget)item.Clone());
            }
            // Cloning each target also cloned the old aggregate's settings. CreateAllLinkItem
            // clears those and refills the aggregate with the cloned targets' settings, so the
            // copy's aggregate points at the copy's settings rather than the original's.
            ret.CreateAllLinkItem();
            return ret;
        }

    }
}
