/*
 * Five list types, for gate settings, feature settings, object link settings, object detection
 * settings and pre-processes, each wrap their item type in the same four steps. GetInstance makes
 * an empty list and fills it from the matching children. GetElement writes one child per item in
 * list order. A private reader takes only the children that carry the item's element name. Clone
 * copies item by item into a new list. The lists hold no state beyond their items, so the order of
 * items is kept through writing and reading.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon.Utility;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class GateSettingList : List<GateSetting>, ICloneable
    {
        public const string Element_Name = "GateSettingList";

        /// <summary>
        /// lightDataMode is passed to each GateSetting and from there to its gates.
        /// </summary>
        public static GateSettingList GetInstance(XElement element, bool lightDataMode = false)
        {
            GateSettingList instance = new GateSettingList();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS, lightDataMode);
            return instance;
        }

        public XElement GetElement(bool lightDataMode = false)
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            foreach (var setting in this)
            {
                element.Add(setting.GetElement(lightDataMode));
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            // Children with other names are ignored, and an element with no matching children
            // gives an empty list.
            foreach (var childElement in element.Elements(ns + GateSetting.Element_Name))
            {
                Add(GateSetting.GetInstance(childElement, lightDataMode));
            }
        }

        public object Clone()
        {
            // Each GateSetting is cloned deeply, so the new list shares neither its list storage
            // nor the gate objects.
            var obj = new GateSettingList();
            foreach (GateSetting setting in this)
            {
                obj.Add((GateSetting)setting.Clone());
            }
            return obj;
        }
    }

    [Serializable]
    public class FeatureSettingList : List<FeatureSetting>, ICloneable
    {
        public const string Element_Name = "FeatureSettingList";

        public static FeatureSettingList GetInstance(XElement element)
        {
            FeatureSettingList instance = new FeatureSettingList();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS);
            return instance;
        }

        public XElement GetElement()
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            foreach (var setting in this)
            {
                // The child element name is supplied here, and reading picks up only children with
                // that same name.
                element.Add(setting.GetElement(FeatureSetting.Element_Name));
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            foreach (var childElement in element.Elements(ns + FeatureSetting.Element_Name))
            {
                Add(FeatureSetting.GetInstance(childElement));
            }
        }

        public object Clone()
        {
            var obj = new FeatureSettingList();
            foreach (FeatureSetting setting in this)
            {
                obj.Add((FeatureSetting)setting.Clone());
            }
            return obj;
        }
    }

    [Serializable]
    public class ObjectLinkSettingList : List<ObjectLinkSetting>, ICloneable
    {
        public const string Element_Name = "ObjectLinkSettingList";

        public static ObjectLinkSettingList GetInstance(XElement element)
        {
            ObjectLinkSettingList instance = new ObjectLinkSettingList();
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
            foreach (var childElement in element.Elements(ns + ObjectLinkSetting.Element_Name))
            {
                // Each child is read by ObjectLinkSetting.GetInstance, which expects a
                // RootLinkSetting element inside it.
                Add(ObjectLinkSetting.GetInstance(childElement));
            }
        }

        public object Clone()
        {
            var obj = new ObjectLinkSettingList();
            foreach (ObjectLinkSetting setting in this)
            {
                obj.Add((ObjectLinkSetting)setting.Clone());
            }
            return obj;
        }
    }

    [Serializable]
    public class ObjectDetectSettingList : List<ObjectDetectSetting>, ICloneable
    {
        public const string Element_Name = "ObjectDetectSettingList";

        /// <summary>
        /// The flag is handed to each ObjectDetectSetting.GetInstance as its lightDataMode
        /// argument.
        /// </summary>
        public static ObjectDetectSettingList GetInstance(XElement element, bool isFullset = true)
        {
            ObjectDetectSettingList instance = new ObjectDetectSettingList();
            instance.SetValuesFromXElement(element, Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS, isFullset);
            return instance;
        }

        public XElement GetElement(bool lightDataMode = false)
        {
            var ns = Welbetor.LS.PF.ModelCommon.PFSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            for (var i = 0; i < Count; i++)
            {
                // In light data mode each setting drops its Description and passes the flag on to
                // its algorithm.
                element.Add(this[i].GetElement(lightDataMode));
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            foreach (var childElement in element.Elements(ns + ObjectDetectSetting.Element_Name))
            {
                Add(ObjectDetectSetting.GetInstance(childElement, lightDataMode));
            }
        }

        public object Clone()
        {
            var obj = new ObjectDetectSettingList();
            foreach (ObjectDetectSetting setting in this)
            {
                // Each setting's clone also copies its ImagingAlgorithm, so the two lists share no
                // algorithm objects.
                obj.Add((ObjectDetectSetting)setting.Clone());
            }
            return obj;
        }
    }


    [Serializable]
    public class PreProcessList : List<PreProcess>, ICloneable
    {
        public const string Element_Name = "PreProcessList";


        public static PreProcessList GetInstance(XElement element)
        {
            PreProcessList instance = new PreProcessList();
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
            foreach (var childElement in element.Elements(ns + PreProcess.Element_Name))
            {
                Add(PreProcess.GetInstance(childElement));
            }
        }

        public object Clone()
        {
            var obj = new PreProcessList();
            foreach (var setting in this)
            {
                // Items keep their order, and each one is replaced by its Clone.
                obj.Add((PreProcess)setting.Clone());
            }
            return obj;
        }
    }
}
