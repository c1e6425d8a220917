/*
 * A versioned list of emission filters for one machine type, stored as an XML file. Load parses
 * the file with XMLUtil and builds the object through GetInstance. Save serializes GetElement.
 * GenDefault builds a list at the current version from schema filters and discards their wheel
 * positions. NothingFilter is a single shared static placeholder named "Nothing".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class SelectableEmissionFilterList
    {
        private static EmissionFilterBase nothingFilter = new EmissionFilterBase() { Name = "Nothing"};
        public static EmissionFilterBase NothingFilter { get => nothingFilter; set => nothingFilter = value; }
        public const string Element_Name = "SelectableEmissionFilterList";
        public string FileVersion { get; set; }
        public EMachineType Target { get; set; }
        public List<EmissionFilterBase> EmissionFilterList { get; set; }

        public const string CurrentVersion = "1";
        public const string Suffix_File_Name = "SelectableEmissionFilterList.xml";

        public void SortList()
        {
            // Orders by Name with the default string comparer. The ordering is stable, so entries
            // with equal names keep their relative order.
            var r = from item in EmissionFilterList
                    orderby item.Name
                    select item;
            // Replaces the list reference instead of sorting in place, so any holder of the old
            // list still sees the old order.
            EmissionFilterList = r.ToList();
        }

        #region static method
        public static SelectableEmissionFilterList Load(string path)
        {
            return GetInstance(XMLUtil.Load(path));
        }

        public void Save(string path)
        {
            XMLUtil.SerializeXML(path, GetElement());
        }
        /// <summary>
        /// XElementから初期化
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static SelectableEmissionFilterList GetInstance(XElement element)
        {
            // The list must exist before SetValuesFromXElement runs, because that method appends
            // to it.
            SelectableEmissionFilterList r = new SelectableEmissionFilterList() { EmissionFilterList = new List<EmissionFilterBase>() };
            r.SetValuesFromXElement(element);
            return r;
        }

        /// <summary>
        /// XElement取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XElement r = new XElement(Element_Name);
            r.SetAttributeValue("FileVersion", this.FileVersion);
            // The enum is written as its member name, which is the form Enum.Parse reads back when
            // loading.
            r.SetAttributeValue("Target", this.Target);
            for (int i = 0; i < EmissionFilterList.Count; i++)
            {
                r.Add(EmissionFilterList[i].GetElement());
            }
            return r;
        }

        /// <summary>
        /// Elementから、値を初期化する
        /// </summary>
        /// <param name="element"></param>
        private void SetValuesFromXElement(System.Xml.Linq.XElement element)
        {
            FileVersion = (string)element.Attribute("FileVersion");
            // Throws if the Target attribute is missing or is not a member name or number of
            // EMachineType.
            Target = (EMachineType)Enum.Parse(typeof(EMachineType), element.Attribute("Target").Value);
            // Only direct children named EmissionFilterBase are read, and other children are
            // ignored.
            var items = element.Elements(EmissionFilterBase.Element_Name);
            foreach (var item in items)
            {
                EmissionFilterList.Add(EmissionFilterBase.GetInstance(item));
            }
        }

        public static SelectableEmissionFilterList GenDefault(EMachineType target, EmissionFilterList filters)
        {
            SelectableEmissionFilterList adminToolFilterSettings = new SelectableEmissionFilterList() { FileVersion = SelectableEmissionFilterList.CurrentVersion, Target = target, EmissionFilterList = new List<EmissionFilterBase>() };
            // Each filter is converted without its wheel index and position. Filters with the same
            // name at different positions become entries that compare equal.
            foreach (var item in filters)
            {
                adminToolFilterSettings.EmissionFilterList.Add(EmissionFilterBase.FromEmissionFilter(item));
            }
            return adminToolFilterSettings;
        }
        #endregion static method

    }
}
