/*
 * An inclusive range of comparable values that is enumerated lazily from Begin to End with a step
 * function the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    public class Interval<T> : IEnumerable<T>, ICloneable
    where T : IComparable<T>
    {
        private T begin;
        public T Begin
        {
            get
            {
                return begin;
            }
            set
            {
                this.begin = value;
            }
        }

        private T end;
        public T End
        {
            get
            {
                return end;
            }
            set
            {
                this.end = value;
            }
        }

        /// <summary>
        /// Called with the current value, Begin and End to get the next value. It must be set
        /// before enumerating, and it must eventually pass End or the loop never stops.
        /// </summary>
        public Func<T, T, T, T> GetNextValue { private get; set; }

        #region IEnumerable<T> メンバ

        public IEnumerator<T> GetEnumerator()
        {
            // With Begin 1, End 6 and a step of +2, this yields 1, 3 and 5; if Begin is past End,
            // nothing is yielded.
            for (T i = this.Begin; i.CompareTo(this.End) <= 0; i = GetNextValue(i, this.Begin, this.End))
            {
                yield return i;
            }
        }

        #endregion

        #region IEnumerable メンバ

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        public override string ToString()
        {
            return Begin + "～" + End;
        }

        #region ICloneable メンバ

        public object Clone()
        {
            // The step delegate is shared with the copy, not duplicated.
            return new Interval<T>
            {
                Begin = this.Begin,
                End = this.End,
                GetNextValue = this.GetNextValue,
            };
        }

        #endregion
    }
}
