/*
 * Describes an emission filter by its wheel index and position, a name, a wavelength and an
 * optional spectral chart file name. It moves between three forms: this object, a namespaced
 * EmissionFilter XML element, and an EmissionFilterSetting. GetInstance and GetElement read and
 * write the same attribute names, and the chart file name is the only optional one. A wavelength
 * equal to through_wavelength marks the filter as a pass-through, which IsThrough reports. The
 * GenDefault_ methods build preset filters, all on wheel 1.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class EmissionFilter : ICloneable
    {
        public const string Element_Name = "EmissionFilter";

        /// <summary>
        /// The sentinel wavelength that IsThrough tests for. GenDefault_Through is the only preset
        /// that uses it.
        /// </summary>
        public const int through_wavelength = 0;

        /// <summary>
        /// Defaults to wheel 1 for instances built with new. GetInstance overwrites it from the
        /// required attribute.
        /// </summary>
        private int filterWheelIndex = 1;
        private int filterWheelPosition;
        private string name;
        private int waveLength;

        #region Properties
        public int FilterWheelIndex
        {
            get { return filterWheelIndex; }
            set { filterWheelIndex = value; }
        }

        public int FilterWheelPosition
        {
            get { return filterWheelPosition; }
            set { filterWheelPosition = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int WaveLength
        {
            get { return waveLength; }
            set { waveLength = value; }
        }

        private string characteristicChartFileName;
        /// <summary>
        /// 分光特性を記述したファイルのファイル名。
        /// </summary>
        public string CharacteristicChartFileName
        {
            get { return characteristicChartFileName; }
            set { characteristicChartFileName = value; }
        }

        /// <summary>
        /// True only while WaveLength equals through_wavelength, so setting WaveLength to 0 turns
        /// any filter into a through filter.
        /// </summary>
        public bool IsThrough
        {
            get { return WaveLength == through_wavelength; }
        }

        #endregion

        #region データ交換

        /// <summary>
        /// WaveLength and CharacteristicChartFileName are not passed on. The setting receives this
        /// instance itself as Target rather than a clone.
        /// </summary>
        public EmissionFilterSetting ToEmissionFilterSetting()
        {
            return new EmissionFilterSetting
            {
                FilterWheelIndex = this.FilterWheelIndex,
                FilterWheelPosition = this.FilterWheelPosition,
                Name = this.Name,
                Target = this
            };
        }

        #endregion

        public override string ToString()
        {
            // Formats as [index,position]name. For example, index 1, position 2 and name BP525/50
            // give [1,2]BP525/50.
            return string.Format("[{0},{1}]{2}", filterWheelIndex, FilterWheelPosition, Name);
        }

        public static EmissionFilter GetInstance(XElement element)
        {
            EmissionFilter ins = new EmissionFilter();
            ins.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ins;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "FilterWheelIndex", FilterWheelIndex);
            element.SetAttributeValue(ns + "FilterWheelPosition", FilterWheelPosition);
            // A null Name produces no attribute, and reading it back with the string conversion
            // yields null again.
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "WaveLength", WaveLength);
            // The chart file name is written only when set, which is why it has to be treated as
            // optional on read.
            if (CharacteristicChartFileName != null)
            {
                element.SetAttributeValue(ns + "CharacteristicChartFileName", CharacteristicChartFileName);
            }
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing FilterWheelIndex, FilterWheelPosition or WaveLength attribute makes the
            // int conversion throw. Only Name and the chart file name may be absent.
            FilterWheelIndex = (int)element.Attribute(ns + "FilterWheelIndex");
            FilterWheelPosition = (int)element.Attribute(ns + "FilterWheelPosition");
            Name = (string)element.Attribute(ns + "Name");
            WaveLength = (int)element.Attribute(ns + "WaveLength");

            XAttribute aCharacteristicChartFileName = element.Attribute(ns + "CharacteristicChartFileName");
            if (aCharacteristicChartFileName != null)
            {
                CharacteristicChartFileName = (string)aCharacteristicChartFileName;
            }
            else
            {
                // An absent attribute leaves the chart file name null, matching the case
                // GetElement omits.
                CharacteristicChartFileName = null;
            }
        }

        #region Default
        /// <summary>
        /// Presets BP447/60, BP525/50, BP599/44 and BP710/98 take positions 1 to 4 of wheel 1, and
        /// GenDefault_Through takes position 5. The remaining presets use position 0.
        /// </summary>
        public static EmissionFilter GenDefault_BP447_60()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 1,
                Name = "BP447/60",
                WaveLength = 447,
            };
        }
        public static EmissionFilter GenDefault_BP525_50()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 2,
                Name = "BP525/50",
                WaveLength = 525,
            };
        }
        public static EmissionFilter GenDefault_BP599_44()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 3,
                Name = "BP599/44",
                WaveLength = 599,
            };
        }
        public static EmissionFilter GenDefault_BP710_98()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 4,
                Name = "BP710/98",
                WaveLength = 710,
            };
        }
        public static EmissionFilter GenDefault_BP617_73()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 0,
                Name = "BP617/73",
                WaveLength = 617
            };
        }
        public static EmissionFilter GenDefault_BP685_40()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 0,
                Name = "BP685/40",
                WaveLength = 685
            };
        }
        public static EmissionFilter GenDefault_BP528_38()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 0,
                Name = "BP528/38",
                WaveLength = 528
            };
        }
        public static EmissionFilter GenDefault_BP520_35()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 0,
                Name = "BP520/35",
                WaveLength = 520
            };
        }
        public static EmissionFilter GenDefault_BR488_568()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 0,
                Name = "BR488/568",
                WaveLength = 528
            };
        }
        /// <summary>
        /// Uses through_wavelength, so IsThrough is true for this preset.
        /// </summary>
        public static EmissionFilter GenDefault_Through()
        {
            return new EmissionFilter
            {
                FilterWheelIndex = 1,
                FilterWheelPosition = 5,
                Name = "Through",
                WaveLength = through_wavelength,
            };
        }
        #endregion

        public object Clone()
        {
            // Shallow copy. The fields are integers and strings, and strings are immutable, so the
            // copy shares nothing that can change.
            return (EmissionFilter)this.MemberwiseClone();
        }
    }
}
