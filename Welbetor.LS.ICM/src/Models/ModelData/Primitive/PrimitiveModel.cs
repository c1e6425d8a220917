/*
 * Defines small value types and setting descriptors used by the model. EnumeratableSettingItemBase
 * holds a choice from a list of EnumeratValue entries, and CompositContainer builds a tree of
 * contents. Their Clone methods copy nested lists and attributes, so a clone can be edited apart
 * from its source. Position stores a length in millimetres and derives microns and pulse counts
 * from it, and ZPosition names such a length. The ValueInfo classes add bounds, defaults and
 * validation functions to their setting bases.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 単数選択設定項目
    /// </summary>
    /// <typeparam name="T">　選択項目の型</typeparam>
    [Serializable]
    public class EnumeratableSettingItemBase<T> : ICloneable
    {
        private T value;
        /// <summary>
        /// 現在選択されている値
        /// </summary>
        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }

        private List<T> multiSelectValues;
        public List<T> MultiSelectValues
        {
            get { return multiSelectValues; }
            set { multiSelectValues = value; }
        }

        private List<EnumeratValue<T>> selectableValues;
        /// <summary>
        /// 選択可能な値一覧
        /// </summary>
        public List<EnumeratValue<T>> SelectableValues
        {
            get { return selectableValues; }
            set { selectableValues = value; }
        }

        private T defaultVal;
        /// <summary>
        /// デフォルト値
        /// </summary>
        public T Default
        {
            get { return defaultVal; }
            set { defaultVal = value; }
        }

        private ItemAttr attribute;
        public ItemAttr Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }

        public object Clone()
        {
            var clone = new EnumeratableSettingItemBase<T>();
            // The member-wise copy brings over Value and Default. When T is a reference type,
            // these still refer to the source's objects.
            clone = (EnumeratableSettingItemBase<T>)MemberwiseClone();
            clone.Attribute = Attribute != null ? (ItemAttr)Attribute.Clone() : null;
            // A null list, the initial value, stays null in the clone; each list is rebuilt so
            // the clone's list changes never reach the source.
            clone.MultiSelectValues = MultiSelectValues != null ? new List<T>(MultiSelectValues) : null;
            // Each selectable entry is cloned so that its Attribute is copied too, unlike
            // MultiSelectValues, whose elements are shared.
            clone.SelectableValues = SelectableValues != null ? SelectableValues.ConvertAll(val => (EnumeratValue<T>)val.Clone()) : null;
            return clone;
        }
    }

    /// <summary>
    /// 列挙型の値
    /// </summary>
    /// <typeparam name="T">型</typeparam>
    [Serializable]
    public class EnumeratValue<T> : ICloneable
    {
        private T value;
        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Wraps each value in a new entry with a null Attribute, keeping the list order.
        /// </summary>
        public static List<EnumeratValue<T>> GenValues(List<T> valus)
        {
            return valus.ConvertAll<EnumeratValue<T>>(
                val => new EnumeratValue<T>() { Value = val });
        }

        private ItemAttr attribute;

        public ItemAttr Attribute
        {
            get { return attribute; }
            set { attribute = value; }
        }

        public object Clone()
        {
            var clone = new EnumeratValue<T>();
            clone = (EnumeratValue<T>)MemberwiseClone();
            // Value is copied member-wise, so a reference-type Value is shared with the source.
            clone.Attribute = Attribute != null ? (ItemAttr)Attribute.Clone() : null;
            return clone;
        }
    }

    /// <summary>
    /// コンポジションパターン用のコンテナ
    /// </summary>
    [Serializable]
    public class CompositContainer<T> : ICloneable
    {
        private T content;

        public T Content
        {
            get { return content; }
            set { content = value; }
        }

        private List<CompositContainer<T>> children;
        public List<CompositContainer<T>> Children
        {
            get { return children; }
            set { children = value; }
        }

        public object Clone()
        {
            var clone = new CompositContainer<T>();
            // Content is shared with the source when T is a reference type; only the tree of
            // containers is copied.
            clone = (CompositContainer<T>)MemberwiseClone();
            clone.Children = new List<CompositContainer<T>>();
            // A null Children list, as on a new leaf, is cloned as an empty list.
            foreach (var x in Children ?? new List<CompositContainer<T>>())
            {
                // Each child clones its own children in turn, so the whole subtree is copied to
                // any depth.
                clone.Children.Add((CompositContainer<T>)x.Clone());
            }
            return clone;
        }
    }

    /// <summary>
    /// Z座標位置を表す構造体
    /// </summary>
    [Serializable]
    public struct ZPosition : ICloneable
    {
        /// <summary>
        /// Zero is the default value: a null Name and a position of 0.
        /// </summary>
        static public readonly ZPosition Zero;

        private string bd;

        /// <summary>
        /// ZPositionの名前
        /// </summary>
        public string Name
        {
            get { return bd; }
            set { bd = value; }
        }


        /// <summary>
        /// The position is kept as a Position, so Value_um converts through millimetres: setting
        /// 12.5 stores 0.0125 mm. XmlSerializer skips Value_um.
        /// </summary>
        private Position value;
        /// <summary>
        /// [μm]
        /// </summary>
        [XmlIgnoreAttribute]
        public decimal Value_um
        {
            get { return this.value.Micron; }
            set { this.value.Micron = value; }
        }


        public object Clone()
        {
            // MemberwiseClone returns a boxed copy of this struct.
            return this.MemberwiseClone();
        }
    }

    /// <summary>
    /// 位置を表す構造体
    /// </summary>
    public struct Position : IComparable
    {

        /// <summary>
        /// 同一化
        /// </summary>
        public static readonly Position Zero = new Position(Decimal.Zero);

        /// <summary>
        /// Positionを初期化します
        /// </summary>
        /// <param name="mm"> [mm]単位の値</param>
        public Position(decimal mm)
        {
            // Millimetres are the only stored quantity, and microns are derived from them.
            this.milli = mm;
        }

        /// <summary>
        /// 位置からパルス数を求める
        /// </summary>
        /// <param name="micronPerPulse">パルス辺りの距離[μm]</param>
        /// <returns>パルス数</returns>
        public int GetPulse(decimal micronPerPulse)
        {
            // Micron is divided by the pulse size and truncated toward zero. Example: 0.0125 mm is
            // 12.5 µm, which at 0.5 µm per pulse gives 25 pulses; 1.2 µm gives 2.4, truncated to
            // 2. A zero pulse size throws DivideByZeroException, and a quotient outside the int
            // range throws OverflowException.
            return (int)(Micron / micronPerPulse);
        }

        public void SetPulse(decimal micronPerPulse, decimal pulse)
        {
            // Example: 25 pulses at 0.5 µm per pulse set 12.5 µm, stored as 0.0125 mm. As a struct
            // method, it changes only the variable it is called on; called on a copy, such as one
            // returned by a property getter, the change is lost.
            Micron = pulse * micronPerPulse;
        }

        /// <summary>
        /// 文字列にします。
        /// </summary>
        public override string ToString()
        {
            return Milli.ToString() + "[mm]";
        }

        /// <summary>
        /// position
        /// </summary>
        [XmlIgnore]
        public decimal Micron
        {
            // Because Micron is marked XmlIgnore, XML carries the position through Milli only.
            get { return this.milli * 1000M; }
            set { this.milli = value / 1000M; }
        }

        private decimal milli;
        /// <summary>
        /// [mm]
        /// </summary>
        public decimal Milli
        {
            get { return this.milli; }
            set { this.milli = value; }
        }

        /// <summary>
        /// Comparers between this instance and specified value.
        /// </summary>
        /// <param name="obj">A value to compare.</param>
        /// <inheritdoc/>
        public int CompareTo(object obj)
        {
            // The argument must be a boxed Position: any other type throws InvalidCastException,
            // and null throws NullReferenceException. Ordering is by millimetre value.
            var objPos = (Position)obj;
            return milli.CompareTo(objPos.milli);
        }

        /// <summary>
        /// position specified + operation
        /// </summary>
        /// <param name="a">position</param>
        /// <param name="b">position</param>
        /// <returns>Opertion resul.</returns>
        public static Position operator +(Position a, Position b)
        {
            return new Position(a.milli + b.milli);
        }

        /// <summary>
        /// position specified - operation
        /// </summary>
        /// <param name="a">position</param>
        /// <param name="b">position</param>
        /// <returns>Opertion resul.</returns>
        public static Position operator -(Position a, Position b)
        {
            return new Position(a.milli - b.milli);
        }
    }



    /// <summary>
    /// 数値型情報
    /// </summary>
    public class NumericValueInfo : NumericSettingItemBase<decimal>
    {
        private decimal minimum;
        public decimal Minimum
        {
            // While the base Minimum is unset, the field default 0 is returned. The setter writes
            // only to the base, so minimum itself never changes.
            get { return base.Minimum ?? minimum; }
            set { base.Minimum = value; }
        }
        private decimal maximum = 1000;
        public decimal Maximum
        {
            // This uses the same fallback as Minimum, with 1000. A new instance reports 1000 until
            // Maximum is set; after setting 50 it reports 50.
            get { return base.Maximum ?? maximum; }
            set { base.Maximum = value; }
        }

        public int DecimalPlaces { get; set; }
        private decimal gamma = 1M;
        public decimal Gamma
        {
            get { return gamma; }
            set { gamma = value; }
        }

        /// <summary>
        /// The default constraint accepts every value, so validation passes until a narrower
        /// function is assigned.
        /// </summary>
        private Func<decimal, bool> constraint = (v) => true;
        public Func<decimal, bool> Constraint
        {
            get { return constraint; }
            set { constraint = value; }
        }

        private string constraintText;
        public string ConstraintText
        {
            get { return constraintText; }
            set { constraintText = value; }
        }
    }

    /// <summary>
    /// 範囲型情報
    /// </summary>
    public class RangeValueInfo : NumericValueInfo
    {
        /// <summary>
        /// Both range defaults start at 1000, independent of Minimum and Maximum.
        /// </summary>
        private decimal beginDefault = 1000;
        public decimal BeginDefault
        {
            get { return beginDefault; }
            set { beginDefault = value; }
        }

        private decimal endDefault = 1000;
        public decimal EndDefault
        {
            get { return endDefault; }
            set { endDefault = value; }
        }
    }

    /// <summary>
    /// BOOL型情報
    /// </summary>
    public class BoolValueInfo : BoolSettingItemBase
    {

    }

    /// <summary>
    /// 文字列情報
    /// </summary>
    public class StringValueInfo : TextSettingItemBase
    {
        /// <summary>
        /// The function takes a decimal, such as a length, and by default accepts every value.
        /// </summary>
        private Func<decimal, bool> constraint = (v) => true;
        /// <summary>
        /// 文字列MAX文字数を要求する関数
        /// </summary>
        public Func<decimal, bool> Constraint
        {
            get { return constraint; }
            set { constraint = value; }
        }

        private string constraintText;
        public string ConstraintText
        {
            get { return constraintText; }
            set { constraintText = value; }
        }
    }

    /// <summary>
    /// 解析対象に関する情報
    /// </summary>
    public class AnalysisObjectValueInfo : TextSettingItemBase
    {
        /// <summary>
        /// 解析対象の種類
        /// </summary>
        EAnalysisObjectType objectType;
        public EAnalysisObjectType ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }

        public override object Clone()
        {
            // Overrides the base Clone so the copy is an AnalysisObjectValueInfo that keeps
            // ObjectType and has its own copy of Attribute.
            var clone = (AnalysisObjectValueInfo)MemberwiseClone();
            clone.Attribute = Attribute != null ? (ItemAttr)Attribute.Clone() : null;
            return clone;
        }
    }
}
