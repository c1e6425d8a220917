/*
 * A list of EmissionFilter that adds lookup by name, conversion to and from an EmissionFilters XML
 * element, and factories for preset filter sets. GetInstance appends one filter per EmissionFilter
 * child to a new list, and GetElement writes the entries back in list order. The GenDefault
 * factories also assign filter wheel positions. The GetAllFilter factories leave each filter's
 * position as its EmissionFilter factory set it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Emission Filter List
    /// </summary>
    [Serializable()]
    public class EmissionFilterList : List<EmissionFilter>
    {
        /// <summary>
        /// XML要素名
        /// </summary>
        public const string Element_Name = "EmissionFilters";

        /// <summary>
        /// フィルター情報
        /// </summary>
        public EmissionFilter GetFilter(string name)
        {
            // Linear scan that returns the first filter whose Name equals the argument under
            // ordinal string comparison. Later duplicates are never reached, and null is returned
            // when nothing matches.
            foreach (EmissionFilter filter in this)
            {
                if (filter.Name == name)
                {
                    return filter;
                }
            }
            return null;
        }

        /// <summary>
        /// EmissionFilterList 取得 Throughを返す
        /// </summary>
        /// <returns></returns>
        public List<EmissionFilter> GetEmissionFilter()
        {
            // A Through filter is built only to read its name. The result is a new list that omits
            // every entry with that name, and this list itself is left unchanged.
            var emissionFilter = EmissionFilter.GenDefault_Through();
            return this.Where(item => item.Name != emissionFilter.Name).ToList();
        }

        /// <summary>
        /// XElementからEmissionFilterListオブジェクトを生成する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns>EmissionFilterListオブジェクト</returns>
        /// <remarks>
        /// SetValuesFromXElementを呼び出して引数XElementの値を
        /// EmissionFilterListオブジェクトのプロパティに設定
        /// </remarks>
        public static EmissionFilterList GetInstance(XElement element)
        {
            EmissionFilterList filters = new EmissionFilterList();
            filters.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return filters;
        }

        /// <summary>
        /// EmissionFilterListオブジェクトからXElement要素を生成する
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XElement filterList = new XElement(ICMSchemaUtil.NS + EmissionFilterList.Element_Name);
            for (int i = 0; i < this.Count; i++)
            {
                // Entries are written in list order. Reading appends them in document order, so
                // the order survives a round trip.
                filterList.Add(this[i].GetElement());
            }

            return filterList;
        }

        /// <summary>
        /// XElementの値をEmissionFilterListオブジェクトに設定
        /// </summary>
        /// <param name="element">XElement</param>
        /// <param name="ns">XNamespace</param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Filters
            foreach (XElement filterListElement in element.Elements(ns + "EmissionFilter"))
            {
                // Only EmissionFilter children in ICMSchemaUtil.NS are read, and other children
                // are ignored. Filters are appended to the current contents; GetInstance always
                // starts from an empty list.
                this.Add(EmissionFilter.GetInstance(filterListElement));
            }
        }

        /// <summary>
        /// 初期値取得
        /// </summary>
        /// <returns></returns>
        public static EmissionFilterList GenDefaultICM()
        {
            var filters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(), 
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP617_73(),
                EmissionFilter.GenDefault_BP685_40(),
                EmissionFilter.GenDefault_Through()
            };
            //ポジションを設定
            for (int i = 0; i < filters.Count - 1; i++)
            {
                // The loop stops one short of the end, so the first four filters get positions 1
                // to 4 (i = 0 to 3).
                filters[i].FilterWheelPosition = i + 1;
            }
            // The last entry, Through, is placed at position 10 rather than 5. This relies on
            // Through being last in the initializer.
            filters[filters.Count - 1].FilterWheelPosition = 10;

            return filters;
        }

        /// <summary>
        /// Eight filters, with no positions assigned here.
        /// </summary>
        public static EmissionFilterList GetAllFilterICM()
        {
            var filters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(), 
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP617_73(),
                EmissionFilter.GenDefault_BP685_40(),
                EmissionFilter.GenDefault_BP528_38(),
                EmissionFilter.GenDefault_BP520_35(),
                EmissionFilter.GenDefault_BR488_568(),
                EmissionFilter.GenDefault_Through()
            };

            return filters;
        }

        public static EmissionFilterList GenDefaultCV1000()
        {
            var filters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(), 
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP617_73(),
                EmissionFilter.GenDefault_Through()
            };
            //ポジションを設定
            for (int i = 0; i < filters.Count; i++)
            {
                // All four filters get consecutive positions, so Through sits at 4 here, unlike
                // the position 10 it gets in GenDefaultICM.
                filters[i].FilterWheelPosition = i + 1;
            }

            return filters;

        }

        /// <summary>
        /// The same four filters as GenDefaultCV1000, but filter wheel positions are not assigned.
        /// </summary>
        public static EmissionFilterList GetAllFilterCV1000()
        {
            var filters = new EmissionFilterList()
            {
                EmissionFilter.GenDefault_BP447_60(), 
                EmissionFilter.GenDefault_BP525_50(),
                EmissionFilter.GenDefault_BP617_73(),
                EmissionFilter.GenDefault_Through()
            };

            return filters;
        }
    }
}
