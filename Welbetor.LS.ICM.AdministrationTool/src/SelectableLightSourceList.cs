/*
 * Holds a machine target, a file version and a list of light sources, and converts them to and
 * from XML. Load reads a file and passes its root element to GetInstance, which fills a new object
 * through SetValuesFromXElement. Save writes the tree that GetElement builds. GenDefault builds a
 * fresh list stamped with CurrentVersion from the given items, and SortList reorders the items by
 * name in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.RS.Device.LightEngine;
using Welbetor.LS.ICM.RS.Device.LightEngine.WPFControlLibrary;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.Robot;
using Welbetor.LS.ICM.Models.ModelData.Schema.PM;
using Welbetor.LS.ICM.RS.Device.LightEngine.WPFControlLibrary.Mask;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.ICM.FW.Services;
using LightEngineConvert = Welbetor.LS.ICM.RS.Device.LightEngine.LightEngineConvert;
using PMConvert = Welbetor.LS.ICM.RS.Device.LightEngine.PMConvert;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class SelectableLightSourceList
    {
        #region Constant variable

        public const string Element_Name = "SelectableLightSourceList";

        /// <summary>
        /// GenDefault stamps new lists with this version, while Load keeps whatever version text
        /// the file holds without checking it.
        /// </summary>
        public const string CurrentVersion = "1";

        public const string Suffix_File_Name = "SelectableLightSourceList.xml";

        #endregion

        #region Static variable

        /// <summary>
        /// This is a shared placeholder entry named "Nothing", and the setter replaces it for every
        /// user of the class.
        /// </summary>
        private static ILightSource nothingLightSource = new Laser() { Name = "Nothing" };
        public static ILightSource NothingLightSource { get { return nothingLightSource; } set { nothingLightSource = value; } }

        #endregion
        #region Normal variable

        public string FileVersion { get; set; }

        public EMachineType Target { get; set; }

        public LightSourceList LightSource { get; set; }

        #endregion

        #region Function

        public void SortList()
        {
            // The sorted copy must be materialized before Clear, because OrderBy is lazy and would
            // otherwise read the already emptied list.
            var sortList = LightSource.OrderBy(_ => _.Name).ToList();
            LightSource.Clear();
            LightSource.AddRange(sortList);
        }

        #region Open/Save file

        public static SelectableLightSourceList Load(string path)
        {
            return GetInstance(XMLUtil.Load(path));
        }

        public void Save(string path)
        {
            XMLUtil.SerializeXML(path, GetElement());
        }

        #endregion

        #region Xelement

        public static SelectableLightSourceList GetInstance(XElement element)
        {
            SelectableLightSourceList selectableLightSourceList = new SelectableLightSourceList();
            selectableLightSourceList.SetValuesFromXElement(element);
            return selectableLightSourceList;
        }

        public XElement GetElement()
        {
            XElement element = new XElement(Element_Name);
            element.SetAttributeValue("FileVersion", FileVersion);
            element.SetAttributeValue("Target", Target);
            // The light source list is nested as a child element, and the xmlns prefix declared
            // next applies to the whole element tree.
            element.Add(LightSource.GetElement());
            element.SetAttributeValue(XNamespace.Xmlns + "icm", ICMSchemaUtil.NS.NamespaceName);
            return element;
        }

        private void SetValuesFromXElement(XElement element)
        {
            FileVersion = (string)element.Attribute("FileVersion");
            // A missing Target attribute throws when Value is read, and text naming no
            // EMachineType member throws from Enum.Parse. The string cast above instead gives null
            // when FileVersion is absent.
            Target = (EMachineType)Enum.Parse(typeof(EMachineType), element.Attribute("Target").Value);
            // The child is looked up by name within the ICM schema namespace, so an element
            // lacking that namespace is not found.
            LightSource = LightSourceList.GetInstance(element.Element(ICMSchemaUtil.NS + "LightSourceList"));
        }

        #endregion

        #region Use default

        public static SelectableLightSourceList GenDefault(EMachineType target, LightSourceList defaultItems)
        {
            SelectableLightSourceList selectableLightSourceList = new SelectableLightSourceList()
            {
                FileVersion = CurrentVersion,
                Target = target,
                LightSource = new LightSourceList(),
            };
            // Items are copied one by one into a new LightSourceList, so later adds or removes on
            // the result leave defaultItems unchanged.
            foreach (ILightSource LS in defaultItems)
            {
                selectableLightSourceList.LightSource.Add(LS);
            }
            return selectableLightSourceList;
        }

        #endregion

        #endregion
    }
}
