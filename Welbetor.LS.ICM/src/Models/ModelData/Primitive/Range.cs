/*
 * Holds an observable list of Interval<T> pieces and flattens them into either one list of values
 * or one display string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
	/// <summary>
	/// 一連の数値九間を表す機能を提供する式クラス
	/// </summary>
	/// <typeparam name="T">比較可能な型</typeparam>
	public class Range<T> : ObservableCollection<Interval<T>> where T : IComparable<T>
	{
		/// <summary>
		/// 文字列表現されたRange値を返す
		/// </summary>
		/// <returns>Range値の文字列。どんな時も値を返す</returns>
		public override string ToString()
		{
			string text = "";
			foreach (var it in this)
			{
				// Each interval is followed by ", ", so the intervals 1～3 and 5～6 give "1～3, 5～6,
				// ", and an empty collection gives an empty string.
				text = text + it + ", ";
			}
			return text;
		}

		/// <summary>
		/// 列挙型で値を取り出す
		/// </summary>
		/// <param name="getNext">刻み値で増やす関数を渡す。nullは無し</param>
		/// <returns>数値列</returns>
		public List<T> ToList(Func<T, T, T, T> getNext)
		{
			List<T> retVal = new List<T>();
			foreach (Interval<T> item in this)
			{
				// Assigns getNext to every interval, replacing any stepping function it held, then
				// appends each interval's values in collection order. Overlapping intervals add
				// their shared values twice.
				item.GetNextValue = getNext;
				retVal.AddRange(item.ToList());
			}

			return retVal;
		}
	}
}
