/*
 * Holds the ordered steps of a measurement together with two mode strings, run mode and AF search,
 * and maps them to and from an ActionList element. DeserializeFromXml picks the concrete
 * ActionItem subclass from each child element's name and lets that object read its own settings,
 * so child order becomes list order. FindActionItemUsingCh and ReplaceCh walk the same list and
 * reach each step's channels through its concrete type, either reading them or rewriting them in
 * place. The two flag properties interpret the mode strings and treat a missing run mode as
 * optimized.
 */
namespace Welbetor.LS.BTS.Measurement.Data
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    using Welbetor.LS.BTS.Portal;

    public class ActionList : IXmlDataSerializable
    {
        //
        // AF Search by AF Param
        //
        public string _AFSearch;

        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "ActionList";

        public static readonly string RUNMODE_OPTIMIZED = "optimized";
        public static readonly string RUNMODE_SEQUENTIAL = "sequential";
        public static readonly string AFSEARCH_BOTTOM = "bottom";
        public static readonly string AFSEARCH_AFPARAM = "afparam";

        /// <summary>
        /// A new list starts sequential. DeserializeFromXml, however, stores null when RunMode is
        /// absent, and IsRunModeOptimized treats null as optimized, so a loaded list without the
        /// attribute runs optimized.
        /// </summary>
        string _RunMode = RUNMODE_SEQUENTIAL;
        List<ActionItem> _ActionItem = new List<ActionItem>();

        public ActionList()
        {
        }

        public string RunMode
        {
            get { return _RunMode; }
            set { _RunMode = value; }
        }

        public string AFSearch
        {
            get { return _AFSearch; }
            set { _AFSearch = value; }
        }

        public List<ActionItem> ActionItem
        {
            get { return _ActionItem; }
        }

        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;

            XElement e = new XElement(ELEMENT_NAME);
            // Null modes are left out rather than written, so a list loaded without them is
            // serialized without them again.
            if (_RunMode != null)
                e.Add(new XAttribute(ns + "RunMode", _RunMode));
            if (_AFSearch != null)
                e.Add(new XAttribute(ns + "AFSearch", _AFSearch));

            foreach (var item in _ActionItem)
            {
                e.Add(item.SerializeToXml());
            }

            return e;
        }

        public void DeserializeFromXml(XElement element)
        {
            // RunMode は省略を許容する
            string attrvalue;
            _RunMode = XmlUtil.GetAttributeValue(element, ".", "RunMode", out attrvalue) ? attrvalue : null;
            _AFSearch = XmlUtil.GetAttributeValue(element, ".", "AFSearch", out attrvalue) ? attrvalue : null;

            // Cleared before parsing; if an unknown element throws below, the steps parsed before
            // it remain in the list.
            _ActionItem.Clear();

            foreach (var child in element.Elements())
            {
                ActionItem action;
                if (child.Name == ActionSoftFocus.ELEMENT_NAME)
                {
                    action = new ActionSoftFocus();
                }
                else if (child.Name == ActionAcquire.ELEMENT_NAME)
                {
                    action = new ActionAcquire();
                }
                else if (child.Name == ActionAcquireBF.ELEMENT_NAME)
                {
                    action = new ActionAcquireBF();
                }
                else if (child.Name == ActionAcquire3D.ELEMENT_NAME)
                {
                    action = new ActionAcquire3D();
                }
                else if (child.Name == ActionAcquireBF3D.ELEMENT_NAME)
                {
                    action = new ActionAcquireBF3D();
                }
                else if (child.Name == ActionDispense.ELEMENT_NAME)
                {
                    action = new ActionDispense();
                }
                else if (child.Name == ActionAcquireDPC.ELEMENT_NAME)
                {
                    action = new ActionAcquireDPC();
                }
                else
                {
                    // Any child element other than the seven known step names stops loading, with
                    // its local name in the message.
                    throw new InvalidMeasurementSettingException("Unknown Action: " + child.Name.LocalName);
                }

                action.DeserializeFromXml(child);

                _ActionItem.Add(action);
            }
        }

        /// <summary>
        /// Returns the indices of steps whose channel list contains ch, each index at most once and
        /// in ascending order; steps of any other type are skipped. Example: with steps [soft focus
        /// Ch {1}, acquire Ch {1,2}], ch 2 gives [1] and ch 3 gives an empty list.
        /// </summary>
        public List<int> FindActionItemUsingCh(int ch)
        {
            List<int> result = new List<int>();

            for (int i = 0; i < this.ActionItem.Count; i++)
            {
                var item = this.ActionItem[i];

                List<int> itemCh;
                if (item is ActionSoftFocus)
                {
                    itemCh = ((ActionSoftFocus)item).Ch;
                }
                else if (item is ActionAcquire)
                {
                    itemCh = ((ActionAcquire)item).Ch;
                }
                else if (item is ActionAcquireBF)
                {
                    itemCh = ((ActionAcquireBF)item).Ch;
                }
                else if (item is ActionAcquire3D)
                {
                    itemCh = ((ActionAcquire3D)item).Ch;
                }
                else if (item is ActionAcquireBF3D)
                {
                    itemCh = ((ActionAcquireBF3D)item).Ch;
                }
                else if (item is ActionAcquireDPC)
                {
                    itemCh = ((ActionAcquireDPC)item).Ch;
                }
                else
                {
                    continue;
                }

                if (itemCh.FindIndex(_ch => _ch == ch) > -1)
                {
                    result.Add(i);
                }
            }

            return result;
        }
        /// <summary>
        /// Each channel is looked up once by its old value and replaced if the map has it, so a
        /// swap works. Example: mapping 1 to 2 and 2 to 1 turns [1,2] into [2,1], and channels not
        /// in the map stay unchanged.
        /// </summary>
        public void ReplaceCh(Dictionary<int, int> map)
        {
            for (int index = 0; index < this.ActionItem.Count; index++)
            {
                var item = this.ActionItem[index];

                List<int> itemCh;
                if (item is ActionSoftFocus)
                {
                    itemCh = ((ActionSoftFocus)item).Ch;
                }
                else if (item is ActionAcquire)
                {
                    itemCh = ((ActionAcquire)item).Ch;
                }
                else if (item is ActionAcquireBF)
                {
                    itemCh = ((ActionAcquireBF)item).Ch;
                }
                else if (item is ActionAcquire3D)
                {
                    itemCh = ((ActionAcquire3D)item).Ch;
                }
                else if (item is ActionAcquireBF3D)
                {
                    itemCh = ((ActionAcquireBF3D)item).Ch;
                }
                else if (item is ActionAcquireDPC)
                {
                    itemCh = ((ActionAcquireDPC)item).Ch;
                }
                else
                {
                    continue;
                }

                for (int i = 0; i < itemCh.Count; i++)
                {
                    if (map.ContainsKey(itemCh[i]))
                    {
                        // Writes into the list that the step's Ch getter returned; for
                        // ActionAcquire and ActionSoftFocus that is the stored list, so the step
                        // itself changes.
                        itemCh[i] = map[itemCh[i]];
                    }
                }
            }
        }

        /// <summary>
        /// 蛍光画像はライブ視野全体撮影する optimize=ライブ全体撮影する
        /// </summary>
        public bool IsRunModeOptimized
        {
            get { return (RunMode == null || RunMode == RUNMODE_OPTIMIZED); }
        }

        public bool OnlyBottomAF
        {
            // Requires an exact, case-sensitive match with AFSEARCH_BOTTOM; null, AFSEARCH_AFPARAM
            // or any other string gives false.
            get { return (AFSearch != null && AFSearch == AFSEARCH_BOTTOM); }
        }
    }
}
