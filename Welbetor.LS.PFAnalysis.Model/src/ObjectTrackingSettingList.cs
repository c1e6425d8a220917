/*
 * Keeps an ordered list of object tracking settings, turns it into one XML element with a child
 * per setting, and reads it back. Reading takes only children named by
 * ObjectTrackingSetting.Element_Name, in document order. An element with no such children gives an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class ObjectTrackingSettingList : List<ObjectTrackingSetting>, ICloneable
    {
        public const string Element_Name = "ObjectTrackingSettingList";

        public static ObjectTrackingSettingList GetInstance(XElement element)
        {
            ObjectTrackingSettingList instance = new ObjectTrackingSettingList();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            foreach (var setting in this)
            {
                element.Add(setting.GetElement());
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            foreach (var childElement in element.Elements(ns + ObjectTrackingSetting.Element_Name))
            {
                Add(ObjectTrackingSetting.GetInstance(childElement));
            }
        }

        public object Clone()
        {
            // A new list holding each setting's Clone, so adding to or removing from the copy
            // leaves the original unchanged.
            ObjectTrackingSettingList obj = new ObjectTrackingSettingList();
            foreach (ObjectTrackingSetting setting in this)
            {
                obj.Add((ObjectTrackingSetting)setting.Clone());
            }
            return obj;
        }
    }
}
