/*
 * Supplies the shared limits and text for a begin/end range view model, reading them from the
 * RangeValueInfo stored in the NumericValueDataViewModel base. Subclasses hold the actual values
 * through the abstract BeginValue and EndValue. Each end's inner limit is the other end, so begin
 * may run from Minimum to EndValue and end from BeginValue to Maximum.
 */
using System;
using Welbetor.LS.PFAnalysis.Model;
using GalaSoft.MvvmLight;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public abstract class RangeValueDataViewModel : NumericValueDataViewModel
    {
        public RangeValueDataViewModel()
        {
        }

        internal RangeValueInfo rInf
        {
            // Casts the base inf, so an info that is not a RangeValueInfo throws
            // InvalidCastException in every member below that reads rInf.
            get { return (RangeValueInfo)this.inf; }
            set { this._inf = value; }
        }

        /// <summary>
        /// ビューモデルの範囲値の開始値の最小値です。
        /// </summary>
        public decimal BeginMinimum
        {
            get { return rInf.Minimum; }
        }

        /// <summary>
        /// ビューモデルの範囲値の開始値の最大値です。
        /// </summary>
        public decimal BeginMaximum
        {
            // Tied to the current end, so whenever EndValue changes a subclass must also raise
            // BeginMaximum for bindings to see the new limit.
            get { return this.EndValue; }
        }

        /// <summary>
        /// ビューモデルの範囲値の終了値の最小値です。
        /// </summary>
        public decimal EndMinimum
        {
            // Likewise equals the current begin, which is why a BeginValue change also raises
            // EndMinimum.
            get { return BeginValue; }
        }

        /// <summary>
        /// ビューモデルの範囲値の終了値の最大値です。
        /// </summary>
        public decimal EndMaximum
        {
            get { return rInf.Maximum; }
        }

        /// <summary>
        /// ビューモデルの数字型プロパティの少数桁数です。コントロールの編集に利用されます。
        /// </summary>
        public int DecimalPlaces
        {
            // The decimal subclass also uses this as the Math.Round digit count before every begin
            // or end assignment.
            get { return rInf.DecimalPlaces; }
        }

        /// <summary>
        /// ビューモデルの数字型プロパティのキャプション名です。
        /// </summary>
        public string Caption
        {
            get { return this.rInf.Attribute.Caption; }
        }
        /// <summary>
        /// ビューモデルの数字型プロパティの説明文です。
        /// </summary>
        public string Description
        {
            get { return this.rInf.Attribute.Description; }
        }

        /// <summary>
        /// ビューモデルの数字型プロパティの単位情報を含んでいるかどうかです。
        /// </summary>
        public bool WithUnit
        {
            // False for a null or empty unit string.
            get { return !string.IsNullOrEmpty(this.Unit); }
        }

        /// <summary>
        /// ビューモデルの数字型プロパティの単位情報です。
        /// </summary>
        public string Unit
        {
            get { return this.rInf.Attribute.Unit; }
        }
        
        /// <summary>
        /// 範囲の開始値のデフォルト値です。
        /// </summary>
        public decimal BeginDefault { get { return rInf.BeginDefault; } }
        /// <summary>
        /// 範囲の終了値のデフォルト値です。
        /// </summary>
        public decimal EndDefault { get { return rInf.EndDefault; } }

        /// <summary>
        /// 範囲の開始値を返します。
        /// </summary>
        public abstract decimal BeginValue
        {
            get;
            set;
        }

        /// <summary>
        /// 範囲の終了値を返します。
        /// </summary>
        public abstract decimal EndValue
        {
            get;
            set;
        }

        public bool isSuspendValueChanged;

        /// <summary>
        /// 値変更のイベントハンドラを駆動させるかどうかです。
        /// </summary>
        public bool IsSuspendValueChanged
        {
            get { return isSuspendValueChanged; }
            // The decimal subclass sets this true only while it notifies the end it pushed, and
            // false again afterwards.
            set { isSuspendValueChanged = value; }
        }
    }
}
