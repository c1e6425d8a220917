/*
 * Holds an emission filter's name, wavelength and chart file name without any filter wheel
 * placement. It converts to and from the schema EmissionFilter, which adds wheel index and
 * position, and to and from an XML element. Identity depends only on Name: hashing and equality
 * ignore WaveLength and the chart file name, so two entries with the same name count as equal in
 * sets and dictionaries.
 */
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using System;

namespace Welbetor.LS.ICM.AdministrationTool
{
    public class EmissionFilterBase : IEquatable<EmissionFilterBase>, ICloneable
    {
        public const string Element_Name = "EmissionFilterBase";

        private string name;
        private int waveLength;
        private string characteristicChartFileName;

        public string Name { get => name; set => name = value; }
        public int WaveLength { get => waveLength; set => waveLength = value; }
        public string CharacteristicChartFileName { get => characteristicChartFileName; set => characteristicChartFileName = value; }

        #region static method

        public static EmissionFilterBase FromEmissionFilter(EmissionFilter filter)
        {
            // Drops the source filter's wheel index and position, which ToEmissionFilter takes
            // back as arguments.
            return new EmissionFilterBase() { Name = filter.Name, WaveLength = filter.WaveLength, CharacteristicChartFileName = filter.CharacteristicChartFileName };
        }

        public EmissionFilter ToEmissionFilter(int index, int position)
        {
            return new EmissionFilter() { FilterWheelIndex = index, FilterWheelPosition = position, Name = this.Name, WaveLength = this.WaveLength, CharacteristicChartFileName = this.CharacteristicChartFileName };
        }

        /// <summary>
        /// XElementから初期化
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static EmissionFilterBase GetInstance(XElement element)
        {
            EmissionFilterBase r = new EmissionFilterBase();
            r.SetValuesFromXElement(element);
            return r;
        }



        /// <summary>
        /// XElement取得
        /// </summary>
        /// <returns></returns>
        public System.Xml.Linq.XElement GetElement()
        {
            XElement r = new XElement(Element_Name);
            r.SetAttributeValue("Name", this.Name);
            r.SetAttributeValue("WaveLength", this.WaveLength);
            // The attribute is written only when set. SetValuesFromXElement maps a missing
            // attribute back to null, so null round-trips.
            if (this.CharacteristicChartFileName != null)
            {
                r.SetAttributeValue("CharacteristicChartFileName",this.CharacteristicChartFileName);
            }
            return r;
        }

        /// <summary>
        /// Elementから、値を初期化する
        /// </summary>
        /// <param name="element"></param>
        private void SetValuesFromXElement(XElement element)
        {
            Name = (string) element.Attribute("Name");
            // The explicit int conversion throws if the WaveLength attribute is missing or is not
            // an integer.
            WaveLength = (int)element.Attribute("WaveLength");
            XAttribute attr = element.Attribute("CharacteristicChartFileName");
            CharacteristicChartFileName = (attr != null) ? (string)attr : null;
        }

        public override int GetHashCode()
        {
            // Name must be non-null before this object is hashed or compared, because
            // Name.GetHashCode is called directly.
            return Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is EmissionFilterBase && Equals(obj as EmissionFilterBase);
        }


        public bool Equals(EmissionFilterBase other)
        {
            // The hash comparison rejects most mismatches quickly, and the Name comparison decides
            // the rest.
            return GetHashCode() == other.GetHashCode() && Name == other.Name;
        }


        public object Clone()
        {
            // Copies the three fields. They are two strings and an int, so nothing mutable is
            // shared with the original.
            return this.MemberwiseClone() as EmissionFilterBase;
        }

        #endregion static method

    }
}
