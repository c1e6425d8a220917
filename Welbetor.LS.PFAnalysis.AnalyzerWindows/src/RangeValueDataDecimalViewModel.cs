/*
 * Binds a ValueData<MinMax<decimal>> as a begin/end pair, using the RangeValueInfo for limits,
 * decimal places and text. Each setter rounds the input and drops values outside the info's
 * Minimum..Maximum. When a new value would cross the opposite end, it pushes that end along,
 * raising IsSuspendValueChanged around the push. The same value object is kept in rangeVal and the
 * base val, and Clone keeps that pairing in the copy.
 */
using System;
using Welbetor.LS.PFAnalysis.Model;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class RangeValueDataDecimalViewModel : RangeValueDataViewModel, ICloneable, IValueData, IValueObject
    {
        /// <summary>
        /// rangeVal and val are set to the same object, and rInf stores the info in the base _inf.
        /// </summary>
        public RangeValueDataDecimalViewModel(ValueData<MinMax<decimal>> rangeVal, RangeValueInfo inf)
        {
            this.rangeVal = rangeVal;
            this.rInf = inf;
            this.val = rangeVal;
        }

        private ValueData<MinMax<decimal>> rangeVal;

        /// <summary>
        /// 範囲の開始値です。
        /// </summary>
        public override decimal BeginValue
        {
            get { return rangeVal.Value.Min; }
            // Math.Round on decimal rounds a midpoint to even, so with DecimalPlaces 1 an input of
            // 2.25 becomes 2.2 before the range check.
            set
            {
                //DecimalPlacesに従って丸める処理
                value = Math.Round(value, this.DecimalPlaces);
                // 設定可能範囲内ならばそのまま代入。
                if ((value <= EndMaximum) && (value >= BeginMinimum))
                {
                    // 終了値をこえていたら、終了値の再設定を通知、自身の値を再通知
                    if (value > this.EndValue)
                    {
                        // The upper limit checked is EndMaximum, not BeginMaximum, so a begin
                        // beyond the current end is accepted and drags the end with it. With
                        // limits 0..10, begin 2 and end 5, setting begin 7 first sets Max to 7,
                        // then Min to 7.
                        this.IsSuspendValueChanged = true;
                        rangeVal.Value.Max = value;
                        RaisePropertyChanged("EndValue");
                        RaisePropertyChanged("BeginMaximum");
                        this.IsSuspendValueChanged = false;
                    }
                    // Input outside the limits never reaches here; it is dropped without any
                    // change or notification.
                    rangeVal.Value.Min = value;
                    RaisePropertyChanged("BeginValue");
                    RaisePropertyChanged("EndMinimum");
                }
            }
        }

        /// <summary>
        /// 範囲の終了値です。
        /// </summary>
        public override decimal EndValue
        {
            get { return rangeVal.Value.Max; }
            // Mirrors BeginValue: it rounds, accepts only values within BeginMinimum..EndMaximum,
            // and pulls the begin down when the new end falls below it.
            set
            {
                //DecimalPlacesに従って丸める処理
                value = Math.Round(value, this.DecimalPlaces);
                // 設定可能範囲内ならばそのまま代入。
                if ((value >= BeginMinimum) && (value <= EndMaximum))
                {
                    if (value < BeginValue)
                    {
                        // Example: with begin 4 and end 8, setting end 3 sets Min to 3 and raises
                        // BeginValue and EndMinimum under the suspend flag, then sets Max to 3.
                        this.IsSuspendValueChanged = true;
                        rangeVal.Value.Min = value;
                        RaisePropertyChanged("BeginValue");
                        RaisePropertyChanged("EndMinimum");
                        this.IsSuspendValueChanged = false;
                    }
                    rangeVal.Value.Max = value;
                    RaisePropertyChanged("EndValue");
                    RaisePropertyChanged("BeginMaximum");

                }
            }
        }

        /// <summary>
        /// Because the class lists ICloneable again, ICloneable.Clone maps to this public Clone.
        /// The copy gets one clone of rangeVal placed in both rangeVal and val, so the two fields
        /// stay the same object.
        /// </summary>
        public new object Clone()
        {
 	         RangeValueDataDecimalViewModel clone = (RangeValueDataDecimalViewModel)base.MemberwiseClone();
             ValueData<MinMax<decimal>> v = (ValueData<MinMax<decimal>>)rangeVal.Clone();
             clone.rangeVal = v;
             clone.val = v;
             return clone;
        }

        string IValueData.Name
        {
            get { return ((IValueData)rangeVal).Name; }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// 値の型を取得します。
        /// </summary>
        public new Type ValueType
        {
            // With IValueData listed again on this class, these hiding members are what IValueData
            // callers reach; both delegate to rangeVal.
            get { return ((IValueData)rangeVal).ValueType; }
        }

        /// <summary>
        /// 値を返します。
        /// </summary>
        public new object ValueObj
        {
            get { return ((IValueData)rangeVal).ValueObj; }
        }
    }
}
