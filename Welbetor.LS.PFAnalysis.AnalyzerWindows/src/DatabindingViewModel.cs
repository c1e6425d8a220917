/*
 * Maps a measurement value's type to a WPF view model and defines the view models for single
 * numeric values and for integer and double min/max ranges. A caller passes the value's Type, its
 * ValueData, the paired info object and an ImagingMethodViewModel to
 * ValueDataViewModelFactory.Create. Create looks the type up in a static dictionary of lambdas,
 * and each lambda casts the arguments to the concrete types it expects. Most entries return null
 * when the info has no Attribute. NumericValueDataViewModel wraps one ValueData of decimal, int or
 * double behind a decimal Value and records constraint failures in an error dictionary read
 * through IDataErrorInfo. The range view models write Min and Max of a MinMax directly and keep
 * Begin no greater than End, while each Clone replaces the wrapped ValueData with its Clone result
 * and leaves the info object shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welbetor.LS.PFAnalysis.Model;
using System.ComponentModel;
using GalaSoft.MvvmLight.CommandWpf;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using ModelCommon;
using PFAnalysisQiMainCtrlWindow;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    /// <summary>
    /// 計測データに対応したViewModelを返すFactoryクラスのFactory Methodを定義します。
    /// </summary>
    public class ValueDataViewModelFactory
    {
        /// <summary>
        /// FactoryMethodプロパティです。ここにラムダ式でキーに対応したオブジェクトを返す関数を登録します。
        /// </summary>
        public static readonly Dictionary<Type, Func<IValueData, object, ImagingMethodViewModel,  object>> dic = new Dictionary<Type, Func<IValueData, object, ImagingMethodViewModel, object>>()
        {
            //Key:計測データの型からそれをもとに生成するViewModelを得る。

            //decimal型
            { typeof(decimal), 
                new Func<IValueData, object, ImagingMethodViewModel, object>( (val, inf, im)=>{
                // The val and inf arguments are converted with as, so a mismatched object becomes
                // null instead of throwing here. inf must be a NumericValueInfo, because the next
                // line reads i.Attribute and a null i throws NullReferenceException.
                ValueData<decimal> d = val as ValueData<decimal>;
                NumericValueInfo i = inf as NumericValueInfo;
                    if (i.Attribute == null)
                    {
                        // A null Attribute means the item has no caption, description or unit, and
                        // the factory returns null instead of a view model, so every caller of
                        // Create must handle a null result.
                        return null;
                    }
                    else
                    {
                        return new NumericValueDataViewModel(d, i);
                    }
                } ) 
            },

            //bool型
            { typeof(bool), 
                new Func<IValueData, object, ImagingMethodViewModel, object>( (val, inf, im)=>{
                // Only this entry and the KeyDataList-based ones pass the ImagingMethodViewModel
                // on; the numeric, free string and range view models are built without it.
                ValueData<bool> v = val as ValueData<bool>;
                BoolValueInfo i = inf as BoolValueInfo;
                ImagingMethodViewModel _im = im as ImagingMethodViewModel;
                    if (i.Attribute == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new BoolValueDataViewModel(v, i, _im);
                    }
                } ) 
            },

            //int型
            { typeof(int), 
                new Func<IValueData, object, ImagingMethodViewModel, object>( (val, inf, im)=>{
                // int values share NumericValueDataViewModel with decimal and double; the
                // constructor overload chosen here binds setValueInt, which turns the decimal
                // entered in the view back into an int.
                ValueData<int> v = val as ValueData<int>;
                NumericValueInfo i = inf as NumericValueInfo;
                    if (i.Attribute == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new NumericValueDataViewModel(v, i);
                    }
                    
                } ) 
            },

            //double型
            { typeof(double), 
                new Func<IValueData, object, ImagingMethodViewModel, object>( (val, inf, im)=>{
                // double values use the same view model, whose constructor converts the stored
                // double to decimal for display.
                ValueData<double> v = val as ValueData<double>;
                NumericValueInfo i = inf as NumericValueInfo;
                    if (i.Attribute == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new NumericValueDataViewModel(v, i);
                    }
                } ) 
            },

            //string型
            { typeof(string), 
                new Func<IValueData, object, ImagingMethodViewModel, object>( (val, inf, im)=>{

                //KeyDataList選択項目
                if (inf is StringSelectValueInfo)
                {
                    // Although the key is typeof(string), the info object decides the view model:
                    // a StringSelectValueInfo means the value is held as ValueData<KeyDataList>,
                    // so the same view model as the KeyDataList entry is built.
                    ValueData<KeyDataList> v = val as ValueData<KeyDataList>;
                    StringSelectValueInfo i = inf as StringSelectValueInfo;
                    ImagingMethodViewModel _im = im as ImagingMethodViewModel;

                        if (i.Attribute == null)
                        {
                            return null;
                        }
                        else
                        {
                            return new KeyDataListValueDataViewModel(v, i, _im);
                        }
                    }
                //string選択項目
                else
                {
                    // Otherwise the value is treated as a plain ValueData<string>, and the info
                    // type chooses between an analysis object view model and a free string view
                    // model.
                    ValueData<string> v = val as ValueData<string>;
                    if (inf is AnalysisObjectValueInfo)
                    {
                        // This branch returns a view model without checking Attribute, so it is
                        // the one path in the string entry that never yields null.
                        AnalysisObjectValueInfo i = inf as AnalysisObjectValueInfo;
                        return new AnalysisObjectValueInfoViewModel(v, i);
                    }
                    else
                    {
                        StringValueInfo i = inf as StringValueInfo;


                        if (i.Attribute == null)
                        {
                            return null;
                        }
                        else
                        {
                            return new StringValueDataViewModel(v, i);
                        }
                        
                    }
                }
                } ) 
            },

            //KeyDataList型
            { typeof(KeyDataList), 
                new Func<IValueData, object, ImagingMethodViewModel, object>( (val, inf, im)=>{
                // Same construction as the StringSelectValueInfo branch of the string entry, with
                // im passed straight through.
                ValueData<KeyDataList> v = val as ValueData<KeyDataList>;
                StringSelectValueInfo i = inf as StringSelectValueInfo;

                    if (i.Attribute == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new KeyDataListValueDataViewModel(v, i, im);
                    }
                } ) 
            },

            //MinMax<int>型
            { typeof(MinMax<int>), 
                new Func<IValueData, object, ImagingMethodViewModel, object>( (val, inf, im)=>{

                // MinMax<int>, MinMax<double> and MinMax<decimal> each get their own range view
                // model class, and all three require a RangeValueInfo.
                ValueData<MinMax<int>> v = val as ValueData<MinMax<int>>;
                RangeValueInfo i = inf as RangeValueInfo;
                    if (i.Attribute == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new RangeValueDataIntViewModel(v, i);
                    }
                } ) 
            },

            //MinMax<double>型
            { typeof(MinMax<double>), 
                new Func<IValueData, object, ImagingMethodViewModel, object>( (val, inf, im)=>{
                ValueData<MinMax<double>> v = val as ValueData<MinMax<double>>;
                RangeValueInfo i = inf as RangeValueInfo;
                    if (i.Attribute == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new RangeValueDataDoubleViewModel(v, i);
                    }
                } ) 
            },

            //MinMax<decimal>型
            { typeof(MinMax<decimal>), 
                new Func<IValueData, object, ImagingMethodViewModel, object>( (val, inf, im)=>{
                ValueData<MinMax<decimal>> v = val as ValueData<MinMax<decimal>>;
                RangeValueInfo i = inf as RangeValueInfo;
                    if (i.Attribute == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new RangeValueDataDecimalViewModel(v, i);
                    }
                } ) 
            },
        };

        /// <summary>
        /// Factory Methodです。指定のキーに対応するViewModelを返します。
        /// </summary>
        /// <param name="valType">計測データ型。</param>
        /// <param name="val">計測データ。</param>
        /// <param name="inf">計測データと対にペアリングされたinfクラス。</param>
        /// <param name="im">イメージングメソッドビューモデル。</param>
        /// <returns>ViewModel。</returns>
        public static object Create(Type valType, IValueData val, object inf, ImagingMethodViewModel im)
        {
            // The indexer throws KeyNotFoundException when valType has no entry, for example
            // MinMax<float>; a registered type can still yield null when the info's Attribute is
            // null.
            return dic[valType](val, inf, im);
        }
    }

    /// <summary>
    /// decimal型の計測条件ビューモデルです。
    /// </summary>
    public class NumericValueDataViewModel : ViewModelBase, IDataErrorInfo, ICloneable, IValueData, IValueObject, IControlVisibility
    {
        /// <summary>
        /// Shared by all instances. Each constructor and each Clone pre-increments it, so the first
        /// instance gets serial number 1, the next 2, and so on.
        /// </summary>
        static int totalInstanceNewCount = 0;
        public int InstanceSerialNo { get; set; }
        
        /// <summary>
        /// 計測条件データです。
        /// </summary>
        protected object val = null;

        /// <summary>
        /// 計測条件項目付帯情報です。
        /// </summary>
        protected NumericValueInfo _inf;

        /// <summary>
        /// Last value assigned through Value, kept as a decimal apart from the wrapped ValueData so
        /// the getter never needs to know which of the three numeric types is stored.
        /// </summary>
        private decimal rawVal;
        
        /// <summary>
        /// Bound to setValueDecimal, setValueInt or setValueDouble by the typed constructors, so
        /// the Value setter writes to the underlying ValueData without type checks. The
        /// parameterless constructor leaves it null.
        /// </summary>
        private Func<decimal, bool> setValue;
        private bool controlVisibility = false;
        /// <summary>
        /// Maps a property name to its error text, or to null when that property currently passes.
        /// Only the "Value" key is written in this class.
        /// </summary>
        private Dictionary<string, string> errors;

        /// <summary>
        /// Uses a placeholder info with a range of 0 to 1000, one decimal place and caption
        /// "NoName". No ValueData and no setter delegate are attached here.
        /// </summary>
        public NumericValueDataViewModel()
        {
            decimal minutes = 100;//cslの初期値
            _inf = new NumericValueInfo() { Minimum = 0, Maximum = 1000, Default = minutes, DecimalPlaces = 1, Value = 25,
                Attribute = new ItemAttr
                {
                    Caption = "NoName",
                    Description = "N/A",
                    Unit = "N/A"
                }
            };

            errors = new Dictionary<string, string>();

            InstanceSerialNo = ++totalInstanceNewCount;

        }

        public NumericValueDataViewModel(ValueData<decimal> val, NumericValueInfo inf)
        {
            decimal minutes = 100;//cslの初期値
            _inf = new NumericValueInfo() { Minimum = 0, Maximum = 1000, Default = minutes, DecimalPlaces = 1, Value = 25,
                Attribute = new ItemAttr
                {
                    Caption = "NoName",
                    Description = "N/A",
                    Unit = "N/A"
                }
            };

            errors = new Dictionary<string, string>();

            InstanceSerialNo = ++totalInstanceNewCount;

            // The placeholder info built above is replaced by inf here. rawVal is seeded from the
            // stored value so the view shows it before any edit.
            this.val = val;
            rawVal = val.Value;
            _inf = inf;
            setValue = setValueDecimal;
        }

        public NumericValueDataViewModel(ValueData<int> val, NumericValueInfo inf)
        {
            decimal minutes = 100;//cslの初期値
            _inf = new NumericValueInfo() { Minimum = 0, Maximum = 1000, Default = minutes, DecimalPlaces = 1, Value = 25,
                Attribute = new ItemAttr
                {
                    Caption = "NoName",
                    Description = "N/A",
                    Unit = "N/A"
                }
            };

            errors = new Dictionary<string, string>();

            InstanceSerialNo = ++totalInstanceNewCount;

            this.val = val;
            // The implicit int-to-decimal conversion is exact, so the view starts with the stored
            // integer unchanged.
            rawVal = val.Value;
            _inf = inf;
            setValue = setValueInt;
        }

        public NumericValueDataViewModel(ValueData<double> val, NumericValueInfo inf)
        {
            decimal minutes = 100;//cslの初期値
            _inf = new NumericValueInfo() { Minimum = 0, Maximum = 1000, Default = minutes, DecimalPlaces = 1, Value = 25,
                Attribute = new ItemAttr
                {
                    Caption = "NoName",
                    Description = "N/A",
                    Unit = "N/A"
                }
            };

            errors = new Dictionary<string, string>();

            InstanceSerialNo = ++totalInstanceNewCount;

            this.val = val;
            // The explicit conversion throws OverflowException for NaN, infinities or doubles
            // beyond decimal's range.
            rawVal = (decimal)val.Value;
            _inf = inf;
            setValue = setValueDouble;
        }

        public ISettingItemBase inf
        {
            get { return _inf; }
            // A value of any other ISettingItemBase type is stored as null by the as cast.
            set { _inf = value as NumericValueInfo; }
        }

        public string Name
        {
            get { return (val as IValueData).Name; }
        }

        /// <summary>
        /// 値をセットします。decimal型の場合。
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        private bool setValueDecimal(decimal _value)
        {
            (val as ValueData<decimal>).Value = _value;

            // The ValueData is updated even when the constraint fails; the returned result only
            // reports whether the value passed.
            return Constraint(_value);
        }

        /// <summary>
        /// 値をセットします。Int型の場合。
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        private bool setValueInt(decimal _value)
        {
            // Adds 0.5 and truncates, so 2.5 becomes 3 and 2.4 becomes 2. The constraint still
            // sees the decimal, not the rounded int.
            int tmp = (int)(_value + 0.5m);
            (val as ValueData<int>).Value = tmp;

            return Constraint(_value);
        }

        /// <summary>
        /// 値をセットします。Double型の場合。
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        private bool setValueDouble(decimal _value)
        {
            (val as ValueData<double>).Value = (double)_value;

            // The decimal-to-double conversion can drop digits beyond double precision, but the
            // constraint is checked on the exact decimal.
            return Constraint(_value);
        }

        /// <summary>
        /// 対象とする値です。
        /// </summary>
        public decimal Value
        {
            get
            {
                return rawVal;
            }
            set
            {
                // Math.Round uses banker's rounding by default. With DecimalPlaces 1, 12.34
                // becomes 12.3 and 12.25 becomes 12.2, and that rounded number is what gets stored
                // and checked.
                value = Math.Round(value, DecimalPlaces);

                // setValue writes to the wrapped ValueData first and then returns the constraint
                // result.
                bool result = setValue(value);

                if (result)//constraint満たす
                {
                    // A passing value sets the entry to null instead of removing it; both Error
                    // and IsErrorOccuring treat a null entry as no error.
                    errors["Value"] = null;
                }
                else
                {
                    errors["Value"] = ConstraintText;
                }

                // rawVal takes the new value even when the constraint fails, so the view keeps
                // showing what was entered alongside the error text.
                rawVal = value;
                RaisePropertyChanged("Value");

                // Error and IsErrorOccuring are computed from errors, so they get explicit
                // notifications after every assignment.
                RaisePropertyChanged("Error");
                RaisePropertyChanged("IsErrorOccuring");

            }
        }
        
        /// <summary>
        /// 小数点以下の桁数です。
        /// </summary>
        public int DecimalPlaces
        {
            get
            {
                return _inf.DecimalPlaces;
            }
        }

        /// <summary>
        /// 最小値です。
        /// </summary>
        public decimal Minimum
        {
            get
            {
                return _inf.Minimum;
            }
        }

        /// <summary>
        /// 最大値です。
        /// </summary>
        public decimal Maximum
        {
            get
            {
                return _inf.Maximum;
            }
        }

        /// <summary>
        /// デフォルト値です。
        /// </summary>
        public decimal? Default
        {
            get
            {
                return _inf.Default;
            }
        }

        /// <summary>
        /// 名前です。
        /// </summary>
        public string Caption
        {
            get
            {
                return _inf.Attribute.Caption;
            }
        }

        public string CaptionStr
        {
            get
            {
                // With Caption "Exposure" and Unit "ms" this yields "Exposure [ms]"; an empty or
                // null Unit yields the caption alone.
                return Caption + (WithUnit ? " [" + Unit + "]" : "");
            }
        }

        /// <summary>
        /// 説明です。
        /// </summary>
        public string Description
        {
            get
            {
                return _inf.Attribute.Description;
            }
        }

        /// <summary>
        /// Unitが空文字でないときTrueを返します。
        /// Viewモデルのプロパティ。
        /// </summary>
        public bool WithUnit
        {
            get
            {
                return !string.IsNullOrEmpty(Unit);
            }
        }

        /// <summary>
        /// 単位です。
        /// </summary>
        public string Unit
        {
            get
            {
                return _inf.Attribute.Unit;
            }
        }

        public decimal Gamma
        {
            get
            {
                return _inf.Gamma;
            }
            set
            {
                // Writes straight into the info object, which clones share with the original, so a
                // changed Gamma shows through every copy.
                _inf.Gamma = value;
            }
        }

        public bool ControlVisibility
        {
            get { return controlVisibility; }
            set
            {
                controlVisibility = value;
                RaisePropertyChanged("ControlVisibility");
            }
        }

        /// <summary>
        /// フィールド値に対する結果を返す制約関数です。
        /// </summary>
        public Func<decimal, bool> Constraint
        {
            get
            {
                // The Value setter invokes this delegate through whichever setValue method is
                // bound.
                return _inf.Constraint;
            }
        }

        /// <summary>
        /// 制約が満たされていない場合に表示するテキストです。
        /// </summary>
        public string ConstraintText
        {
            get
            {
                return _inf.ConstraintText;
            }
        }
        public bool IsErrorOccuring
        {
            get
            {
                // Counts only non-null entries, which matches how the Value setter clears an
                // error.
                return errors.Values.Where(v => v != null).Count() > 0;
            }
        }

        public string Error
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Only non-null texts are joined. Two messages A and B give "A B " with a trailing
                // space, and when there are none the getter returns null rather than an empty
                // string.
                IEnumerable<string> errs = errors.Values.Where(val => val != null);
                foreach (string err in errs)
                {
                    sb.Append(err + " ");//複数エラーの場合に1個目にスペース終端
                }
                if (errs.Count() > 0)
                {//エラー文を返します。
                    return sb.ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        public string this[string columnName]
        {
            get
            {
                string error = null;
                // TryGetValue leaves error null for a property name that was never written, so
                // unknown columns report no error.
                errors.TryGetValue(columnName, out error);
                return error;
            }
        }

        public object Clone()
        {
            // MemberwiseClone shares _inf with the original; val, the errors dictionary and the
            // setter delegate are replaced below.
            NumericValueDataViewModel cl = this.MemberwiseClone() as NumericValueDataViewModel;
            // The clone gets its own copy of the error entries, so later validation on either
            // object does not change the other's errors.
            cl.errors = new Dictionary<string, string>(errors);

            cl.InstanceSerialNo = ++totalInstanceNewCount;

            // Exactly one of these type checks can match. Each also rebinds setValue to the
            // clone's own method, because the copied delegate still targets the original object
            // and would write into its ValueData.
            if (val is ValueData<decimal>)
            {
                cl.val = (val as ValueData<decimal>).Clone();
                cl.setValue = cl.setValueDecimal;
            }
            if (val is ValueData<double>)
            {
                cl.val = (val as ValueData<double>).Clone();
                cl.setValue = cl.setValueDouble;
            }
            if (val is ValueData<int>)
            {
                cl.val = (val as ValueData<int>).Clone();
                cl.setValue = cl.setValueInt;
            }

            return cl;
        }
        string IValueData.Name
        {
            get
            {

                return (val as IValueData).Name;

            }
            set
            {
                // The name comes from the wrapped ValueData and cannot be changed through this
                // view model.
                throw new NotSupportedException();
            }
        }

        public Type ValueType
        {
            get { return (val as IValueData).ValueType; }
        }

        public object ValueObj
        {
            get { return (val as IValueData).ValueObj; }
        }
        /////IValueObject
        public XElement GetElement()
        {
            // Both GetElement overloads throw NotSupportedException, so this view model cannot be
            // written out as XML.
            throw new NotSupportedException();
        }

        public XElement GetElement(string elementName)
        {
            throw new NotSupportedException();
        }
    }

    public class RangeValueDataIntViewModel : RangeValueDataViewModel, ICloneable, IValueData, IValueObject
    {
        /// <summary>
        /// Holds the integer range edited through BeginValue and EndValue. The properties convert
        /// between int and decimal on every read and write.
        /// </summary>
        private ValueData<MinMax<int>> rangeVal;

        public RangeValueDataIntViewModel(ValueData<MinMax<int>> rangeVal, RangeValueInfo inf)
        {
            this.rangeVal = rangeVal;
            // rInf is the range info held by the base class, and it supplies the limits and
            // DecimalPlaces that the setters read.
            this.rInf = inf;
        }

        public override decimal BeginValue
        {
            get
            {
                return rangeVal.Value.Min;
            }

            set
            {
                // Values outside BeginMinimum to EndMaximum are ignored silently and raise no
                // notification.
                value = Math.Round(value, DecimalPlaces);
                if (value <= EndMaximum && value >= BeginMinimum)
                {
                    //追い越されるとき
                    if (value > EndValue)
                    {
                        IsSuspendValueChanged = true;//FromのvalueChange中はToインスタンスのvalueChangeを止めて、目標値の制約漏れを阻止する

                        // When Begin would pass End, End is moved to the same value first. For a
                        // range of 10 to 20 and a new Begin of 25, Max becomes 25 and then Min
                        // becomes 25. The (int) cast truncates, so 12.7 is stored as 12.
                        rangeVal.Value.Max = (int)value;
                        RaisePropertyChanged("EndValue");
                        RaisePropertyChanged("BeginMaximum");//EndValueのやり取りだけでは通知されない。

                        IsSuspendValueChanged = false;//FromのvalueChange後はToインスタンスのvalueChangeを再開する
                    }

                    //正常に値をセットする。
                    rangeVal.Value.Min = (int)value;
                    // EndMinimum is notified as well, because the lower limit for End follows
                    // BeginValue.
                    RaisePropertyChanged("BeginValue");
                    RaisePropertyChanged("EndMinimum");
                }
            }
        }

        public override decimal EndValue
        {
            get
            {
                return rangeVal.Value.Max;
            }

            set
            {
                // Mirrors BeginValue: a new End below Begin first pulls Begin down to it. A 10 to
                // 20 range given End 5 becomes 5 to 5, provided 5 is not below BeginMinimum.
                value = Math.Round(value, DecimalPlaces);
                if (value >= BeginMinimum && value <= EndMaximum)
                {
                    //追い越されるとき
                    if (value < BeginValue)
                    {
                        IsSuspendValueChanged = true;//FromのvalueChange中はToインスタンスのvalueChangeを止めて、目標値の制約漏れを阻止する

                        rangeVal.Value.Min = (int)value;
                        RaisePropertyChanged("BeginValue");
                        RaisePropertyChanged("EndMinimum");//EndValueのやり取りだけでは通知されない。

                        IsSuspendValueChanged = false;//FromのvalueChange後はToインスタンスのvalueChangeを再開する
                    }

                    //正常に値をセットする。
                    rangeVal.Value.Max = (int)value;
                    RaisePropertyChanged("EndValue");
                    RaisePropertyChanged("BeginMaximum");
                }
            }
        }

        public object Clone()
        {
            // MemberwiseClone shares rInf and the base class fields with the original; only
            // rangeVal is replaced, by the ValueData's own Clone.
            RangeValueDataIntViewModel cl = this.MemberwiseClone() as RangeValueDataIntViewModel;
            ValueData<MinMax<int>> valCl = rangeVal.Clone() as ValueData<MinMax<int>>;
            cl.rangeVal = valCl;

            return cl;
        }
        string IValueData.Name
        {
            get
            {
                // Name, ValueType and ValueObj read the val member inherited from the base class,
                // and setting Name throws NotSupportedException.
                return (val as IValueData).Name;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public Type ValueType
        {
            get { return (val as IValueData).ValueType; }
        }

        public object ValueObj
        {
            get { return (val as IValueData).ValueObj; }
        }
    }

    public class RangeValueDataDoubleViewModel : RangeValueDataViewModel, ICloneable, IValueData, IValueObject
    {
        /// <summary>
        /// Holds the double range. The getters cast to decimal, which throws OverflowException for
        /// NaN or doubles beyond decimal's range.
        /// </summary>
        private ValueData<MinMax<double>> rangeVal;

        public RangeValueDataDoubleViewModel(ValueData<MinMax<double>> rangeVal, RangeValueInfo inf)
        {
            this.rangeVal = rangeVal;
            this.rInf = inf;
        }

        public override decimal BeginValue
        {
            get
            {
                return (decimal)rangeVal.Value.Min;
            }

            set
            {
                // Uses the same range check and the same push-along of End as the int version, but
                // the value is stored as a double without truncation, so 12.7 stays 12.7.
                value = Math.Round(value, DecimalPlaces);
                if (value <= EndMaximum && value >= BeginMinimum)
                {
                    //追い越されるとき
                    if (value > EndValue)
                    {
                        IsSuspendValueChanged = true;//FromのvalueChange中はToインスタンスのvalueChangeを止めて、目標値の制約漏れを阻止する

                        rangeVal.Value.Max = (double)value;
                        RaisePropertyChanged("EndValue");
                        RaisePropertyChanged("BeginMaximum");//EndValueのやり取りだけでは通知されない。

                        IsSuspendValueChanged = false;//FromのvalueChange後はToインスタンスのvalueChangeを再開する
                    }

                    //正常に値をセットする。
                    rangeVal.Value.Min = (double)value;
                    RaisePropertyChanged("BeginValue");
                    RaisePropertyChanged("EndMinimum");
                }
            }
        }

        public override decimal EndValue
        {
            get
            {
                return (decimal)rangeVal.Value.Max;
            }

            set
            {
                // A new End below Begin first drags Begin down to the same value, which raises
                // BeginValue and EndMinimum before EndValue and BeginMaximum.
                value = Math.Round(value, DecimalPlaces);
                if (value >= BeginMinimum && value <= EndMaximum)
                {
                    //追い越されるとき
                    if (value < BeginValue)
                    {
                        IsSuspendValueChanged = true;//FromのvalueChange中はToインスタンスのvalueChangeを止めて、目標値の制約漏れを阻止する

                        rangeVal.Value.Min = (double)value;
                        RaisePropertyChanged("BeginValue");
                        RaisePropertyChanged("EndMinimum");//EndValueのやり取りだけでは通知されない。

                        IsSuspendValueChanged = false;//FromのvalueChange後はToインスタンスのvalueChangeを再開する
                    }

                    //正常に値をセットする。
                    rangeVal.Value.Max = (double)value;
                    RaisePropertyChanged("EndValue");
                    RaisePropertyChanged("BeginMaximum");
                }
            }
        }

        public object Clone()
        {
            // Only rangeVal is cloned; rInf stays shared with the original, so limit changes made
            // through either object affect both.
            RangeValueDataDoubleViewModel cl = this.MemberwiseClone() as RangeValueDataDoubleViewModel;
            ValueData<MinMax<double>> valCl = rangeVal.Clone() as ValueData<MinMax<double>>;
            cl.rangeVal = valCl;

            return cl;
        }
        string IValueData.Name
        {
            get
            {
                // As in the int range class, the name comes from the inherited val member rather
                // than from rangeVal.
                return (val as IValueData).Name;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public Type ValueType
        {
            get { return (val as IValueData).ValueType; }
        }

        public object ValueObj
        {
            get { return (val as IValueData).ValueObj; }
        }
    }
}
