/*
 * Holds a set of emission filters as a list and answers lookups on it: by name, by name and wheel
 * index, without the GenDefault_Through filter, and by the lowest wavelength that reaches a
 * requested one. The list converts to and from an EmissionFilters XML element in the
 * ICMSchemaUtil.NS namespace, and EmissionFilter builds and reads each child. Static factories
 * build the filter sets for CQ, ICM and CV1000. The GenDefault factories also number the wheel
 * positions, while the GetAll factories leave positions as the EmissionFilter factories set them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Emission filter list
    /// </summary>
    [System.Serializable]
    public class EmissionFilterList : List<EmissionFilter>
    {
        #region "static Field"

        /// <summary>
        /// Element name
        /// </summary>
        public const string Element_Name = "EmissionFilters";

        #endregion


        /// <summary>
        /// Scans the list in order and returns the first filter whose Name equals name, using an
        /// ordinal, case-sensitive string comparison. If names repeat, the earliest one wins, and
        /// null is returned when nothing matches.
        /// </summary>
        public EmissionFilter GetFilter(string name)
        {
            foreach (EmissionFilter item in this)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Prefers a filter that matches both the wheel index and the name. If none does, it falls
        /// back to GetFilter(name), so the result can sit at a different index; null comes back
        /// only when the name is absent altogether.
        /// </summary>
        public EmissionFilter GetFilter(string name, int index)
        {
            foreach (EmissionFilter item in this)
            {
                if (item.FilterWheelIndex == index && item.Name == name)
                {
                    return item;
                }
            }
            return this.GetFilter(name);
        }

        public List<EmissionFilter> GetEmissionFilter()
        {
            // Takes the name from a freshly generated through filter instead of a literal, so the
            // exclusion follows whatever name GenDefault_Through produces. The result is a new
            // plain List, and changes to it do not touch this list.
            var throwName = EmissionFilter.GenDefault_Through().Name;
            return this.Where(item => item.Name != throwName).ToList();
        }

        /// <summary>
        /// Returns the filter with the smallest WaveLength that is at least lightWave. For example,
        /// with wavelengths 447, 525, 617 and 685 and lightWave 500, the loop skips 447 and returns
        /// 525. It returns null when lightWave is above every WaveLength or the list is empty.
        /// </summary>
        public EmissionFilter GetEmissionFilter(int lightWave)
        {
            EmissionFilter quilifiedFilter = null;
            // OrderBy is stable, so filters with equal WaveLength keep their list order and the
            // earlier one is chosen.
            var sortedList = this.OrderBy(item => item.WaveLength);
            foreach (var item in sortedList)
            {
                if (lightWave <= item.WaveLength)
                {
                    quilifiedFilter = item;
                    break;
                }
            }
            return quilifiedFilter;
        }

        /// <summary>
        /// EmissionFilterList構造体に変換します
        /// </summary>
        /// <param name="element">XElement.XNamespaceを適用しないこと！</param>
        /// <returns>EmissionFilterList object</returns>
        public static EmissionFilterList GetInstance(XElement element)
        {
            EmissionFilterList resObj = new EmissionFilterList();
            resObj.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return resObj;
        }

        /// <summary>
        /// Create XElement object from this object.
        /// </summary>
        /// <returns> XElement object.</returns>
        public XElement GetElement()
        {
            // Children are written in list order, and an empty list yields an empty
            // EmissionFilters element.
            XElement root = new XElement(ICMSchemaUtil.NS + Element_Name);

            for (int i = 0; i < this.Count; i++)
            {
                root.Add(this[i].GetElement());
            }

            return root;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Only children named EmissionFilter in ns are read and any others are ignored. A null
            // element throws here.
            foreach (XElement child in element.Elements(ns + "EmissionFilter"))
            {
                this.Add(EmissionFilter.GetInstance(child));
            }
        }

        /// <summary>
        /// Create default EmissionFilterList for CQ
        /// </summary>
        public static EmissionFilterList GenDefaultCQ()
        {
            EmissionFilterList resFilters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(),
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP599_44(),
                EmissionFilter.GenDefault_BP710_98(),
                EmissionFilter.GenDefault_Through(),
            };

            // Numbers every filter except the last as 1 to 4 and puts the last one at position 10:
            // BP447_60 gets 1, BP525_50 gets 2, BP599_44 gets 3, BP710_98 gets 4 and Through gets
            // 10. This relies on the through filter being added last.
            for (int i = 0; i < resFilters.Count - 1; i++)
            {
                resFilters[i].FilterWheelPosition = i + 1;
            }
            resFilters[resFilters.Count - 1].FilterWheelPosition = 10;

            return resFilters;
        }

        /// <summary>
        /// Same five filters as GenDefaultCQ, but no wheel positions are assigned here.
        /// </summary>
        public static EmissionFilterList GetAllFilterCQ()
        {
            EmissionFilterList resFilters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(),
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP599_44(),
                EmissionFilter.GenDefault_BP710_98(),
                EmissionFilter.GenDefault_Through(),
            };
            return resFilters;
        }

        public static EmissionFilterList GenDefaultICM()
        {
            EmissionFilterList resFilters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(),
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP617_73(),
                EmissionFilter.GenDefault_BP685_40(),
                EmissionFilter.GenDefault_Through(),
            };

            // Same numbering as GenDefaultCQ: BP447_60 1, BP525_50 2, BP617_73 3, BP685_40 4, and
            // the last entry, Through, 10.
            for (int i = 0; i < resFilters.Count - 1; i++)
            {
                resFilters[i].FilterWheelPosition = i + 1;
            }
            resFilters[resFilters.Count - 1].FilterWheelPosition = 10;

            return resFilters;
        }
        /// <summary>
        /// Lists every filter available for ICM, including three not in the default set; wheel
        /// positions are not assigned.
        /// </summary>
        /// <summary>The plain list of all filters (005 TargetEquipmentInfo falls back to it): the ICM one.</summary>
        public static EmissionFilterList GetAllFilter()
        {
            return GetAllFilterICM();
        }

        public static EmissionFilterList GetAllFilterICM()
        {
            EmissionFilterList resFilters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(),
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP617_73(),
                EmissionFilter.GenDefault_BP685_40(),
                EmissionFilter.GenDefault_BP528_38(),
                EmissionFilter.GenDefault_BP520_35(),
                EmissionFilter.GenDefault_BR488_568(),
                EmissionFilter.GenDefault_Through(),
            };

            return resFilters;
        }

        /// <summary>
        /// Create default EmissionFilterList for CV1000
        /// </summary>
        public static EmissionFilterList GenDefaultCV1000()
        {
            EmissionFilterList resFilters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(),
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP617_73(),
                EmissionFilter.GenDefault_Through(),
            };

            // Unlike the CQ and ICM defaults, the through filter is numbered in sequence with the
            // others, so it lands at position 4 rather than 10.
            for (int i = 0; i < resFilters.Count; i++)
            {
                resFilters[i].FilterWheelPosition = i + 1;
            }

            return resFilters;
        }

        /// <summary>
        /// Same four filters as GenDefaultCV1000, with wheel positions left unassigned.
        /// </summary>
        public static EmissionFilterList GetAllFilterCV1000()
        {
            EmissionFilterList resFilters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(),
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP617_73(),
                EmissionFilter.GenDefault_Through(),
            };

            return resFilters;
        }
    }
}
