/*
 * Represents a closed range from Begin to End and enumerates its values lazily, calling a stepping
 * function the caller supplies. The same Interval can therefore yield different sequences
 * depending on GetNextValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 区間を表すの要素を列挙する
    /// </summary>
    /// <typeparam name="T">基本的に数値しか考慮していないが、比較可能なら文字列などでも利用可能</typeparam>
    public class Interval<T> : IEnumerable<T>, ICloneable where T : IComparable<T>
    {
        private T begin;

        public T Begin
        {
            get { return this.begin; }
            set { this.begin = value; }
        }

        private T end;

        public T End
        {
            get { return this.end; }
            set { this.end = value; }
        }

        /// <summary>
        /// Called as GetNextValue(Begin, End, current) to produce the next value, and it has to
        /// move past End eventually or enumeration never ends.
        /// </summary>
        public Func<T, T, T, T> GetNextValue { private get; set; }

        /// <summary>
        /// 要素を列挙する
        /// </summary>
        /// <returns>要素の列挙値</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // With Begin 1, End 5 and a step that adds 2, this yields 1, 3 and 5; when Begin is
            // greater than End, nothing is yielded.
            for (T v = this.Begin; v.CompareTo(this.End) <= 0; v = this.GetNextValue(Begin, End, v))
            {
                yield return v;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// 区間を表す文字列
        /// </summary>
        /// <returns>区間を表す文字列</returns>
        public override string ToString()
        {
            return this.Begin + "～" + this.End;
        }

        public object Clone()
        {
            // The clone shares the same stepping delegate as the original.
            return new Interval<T>()
            {
                Begin = this.Begin,
                End = this.End,
                GetNextValue = this.GetNextValue
            };
        }
    }
}
