/*
 * An observable list of intervals that can be flattened into one list of values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public class Range<T> : ObservableCollection<Interval<T>> where T : IComparable<T>
    {
        public override string ToString()
        {
            // Each interval is followed by ", ", so the text ends with a trailing separator.
            string result = "";
            foreach (var value in this.Items)
            {
                result = result + value + ", ";
            }
            return result;
        }
        public List<T> ToList(Func<T, T, T, T> getNext)
        {
            List<T> list = new List<T>();
            foreach (Interval<T> interval in this)
            {
                // Overwrites the step function stored on each interval; the values keep collection
                // order, and overlapping intervals repeat values.
                interval.GetNextValue = getNext;
                list.AddRange(interval.ToList());
            }
            return list;
        }
    }
}
