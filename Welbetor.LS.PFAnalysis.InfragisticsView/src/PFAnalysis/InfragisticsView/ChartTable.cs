/*
 * Describes a chart layout as a row element, a column element and two data elements, each an
 * EChartTableElement, where Unknown marks a slot left out of the menu label. Callers test these
 * slots for Gate, build a menu label from them, match them against element pairs in either order,
 * and copy the whole object through Clone.
 */
using System;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class ChartTable : ICloneable
    {
        public EChartTableElement RowElement { get; set; }
        public EChartTableElement ColElement { get; set; }
        public EChartTableElement DataElement1 { get; set; }
        public EChartTableElement DataElement2 { get; set; }


        /// <summary>
        /// Each Gate check looks only at its own slots; UseDataElementInGate is true when either
        /// data slot holds Gate.
        /// </summary>
        public bool UseColElementInGate
        {
            get
            {
                return ColElement == EChartTableElement.Gate;
            }
        }
        public bool UseRowElementInGate
        {
            get
            {
                return RowElement== EChartTableElement.Gate;
            }
        }
        public bool UseDataElementInGate
        {
            get
            {
                return (DataElement1 == EChartTableElement.Gate || DataElement2 == EChartTableElement.Gate);
            }
        }
        /// <summary>
        /// Joins only the slots that are not Unknown, adding " x " only when both sides of a pair
        /// are set; e.g. row and column set with only DataElement1 set gives "Col x Row (Data:
        /// Data1 )", and all four Unknown gives an empty string.
        /// </summary>
        public string MenuString
        {
            get
            {
                string str = "";
                if (ColElement != EChartTableElement.Unknown)
                    str += ColElement.ToString();
                if (RowElement != EChartTableElement.Unknown && ColElement != EChartTableElement.Unknown)
                    str += " x ";
                if (RowElement != EChartTableElement.Unknown)
                    str += RowElement.ToString();

                if (DataElement1 != EChartTableElement.Unknown || DataElement2 != EChartTableElement.Unknown)
                {
                    str += " (Data: ";
                    if (DataElement1 != EChartTableElement.Unknown)
                        str += DataElement1.ToString();
                    if (DataElement1 != EChartTableElement.Unknown && DataElement2 != EChartTableElement.Unknown)
                        str += " x ";
                    if (DataElement2 != EChartTableElement.Unknown)
                        str += DataElement2.ToString();
                    str += " )";
                }
                return str;
            }
        }
        /// <summary>
        /// Matches the pair in either order; when both arguments are equal, both slots must hold
        /// that value.
        /// </summary>
        public bool TableContains(EChartTableElement value1, EChartTableElement value2)
        {
            return (RowElement == value1 && ColElement == value2) || (RowElement == value2 && ColElement == value1);
        }
        public bool DataContains(EChartTableElement value1, EChartTableElement value2)
        {
            return (DataElement1 == value1 && DataElement2 == value2) || (DataElement1 == value2 && DataElement2 == value1);
        }

        public bool TableContains(EChartTableElement value)
        {
            return RowElement == value || ColElement == value;
        }
        public bool DataContains(EChartTableElement value)
        {
            return DataElement1 == value || DataElement2 == value;
        }
        /// <summary>
        /// Returns a new ChartTable whose four element slots hold the same values as this one.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
