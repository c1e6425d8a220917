using System;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// 位置情報
    /// </summary>
    public struct Position : IComparable
    {
        /// <summary>
        /// The zero
        /// </summary>
        public static readonly Position Zero = new Position(0M);

        private decimal milli;

        /// <summary>
        /// Initializes a new instance of the <see cref="Position"/> struct.
        /// </summary>
        /// <param name="mm">The mm.</param>
        public Position(decimal mm)
        {
            this.milli = mm;
        }

        /// <summary>
        /// ミクロンを返します．
        /// </summary>
        /// <value>The micron.</value>
        [System.Xml.Serialization.XmlIgnore]
        public decimal Micron
        {
            // Millimetres are the stored unit; 1.5 mm reads as 1500 microns.
            get { return this.milli * 1000; }
            set { this.milli = value / 1000; }
        }

        /// <summary>
        /// ミリを指定し返します。
        /// </summary>
        /// <value>The milli.</value>
        public decimal Milli
        {
            get { return this.milli; }
            set { this.milli = value; }
        }

        /// <summary>
        /// ミクロ値をパルス値に変換して返します。
        /// </summary>
        /// <param name="micronPerPulse">The micron per pulse.</param>
        public int GetPulse(decimal micronPerPulse)
        {
            // The cast truncates toward zero; 1250 microns at 100 microns per pulse gives 12, and
            // zero micronPerPulse throws.
            return (int)(this.Micron / micronPerPulse);
        }

        /// <summary>
        /// パルスを指定し、ミクロ単位に変換して返します。
        /// </summary>
        /// <param name="micronPerPulse">The micron per pulse.</param>
        /// <param name="pulse">The pulse.</param>
        public void SetPulse(decimal micronPerPulse, decimal pulse)
        {
            // 12 pulses at 100 microns per pulse gives 1200 microns, stored as 1.2 mm.
            this.Micron = pulse * micronPerPulse;
        }

        /// <summary>
        /// 文字列に変換。
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            return this.Milli.ToString() + "[mm]";
        }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Comparing with a non-Position throws an InvalidCastException, and null throws as
            // well.
            Position pos = (Position)obj;
            return this.milli.CompareTo(pos.milli);
        }

        /// <summary>
        /// Implements the +.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns></returns>
        public static Position operator +(Position a, Position b)
        {
            return new Position(a.milli + b.milli);
        }

        /// <summary>
        /// Implements the -.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns></returns>
        public static Position operator -(Position a, Position b)
        {
            return new Position(a.milli - b.milli);
        }
    }

    /// <summary>
    /// 数値型の入力情報
    /// </summary>
    public class NumericValueInfo
        : NumericSettingItemBase<decimal>
    {
        /// <summary>
        /// These fields hide the nullable Minimum and Maximum of the base, so base Clamp and
        /// GetElement do not see these values.
        /// </summary>
        private decimal minimum;
        private decimal maximum = 1000;
        private decimal gamma = 1;
        /// <summary>
        /// Every value passes by default until a constraint is assigned.
        /// </summary>
        private Func<decimal, bool> constraint = (v) => true;
        private string constraintText;

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>
        /// The minimum.
        /// </value>
        public decimal Minimum
        {
            get { return this.minimum; }
            set { this.minimum = value; }
        }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>
        /// The maximum.
        /// </value>
        public decimal Maximum
        {
            get { return this.maximum; }
            set { this.maximum = value; }
        }

        /// <summary>
        /// Gets or sets the decimal places.
        /// </summary>
        /// <value>
        /// The decimal places.
        /// </value>
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the gamma.
        /// </summary>
        /// <value>
        /// The gamma.
        /// </value>
        public decimal Gamma
        {
            get { return this.gamma; }
            set { this.gamma = value; }
        }

        /// <summary>
        /// Gets or sets the constraint.
        /// </summary>
        /// <value>
        /// The constraint.
        /// </value>
        public Func<decimal, bool> Constraint
        {
            get { return constraint; }
            set { constraint = value; }
        }

        /// <summary>
        /// Gets or sets the constraint text.
        /// </summary>
        /// <value>
        /// The constraint text.
        /// </value>
        public string ConstraintText
        {
            get { return constraintText; }
            set { constraintText = value; }
        }
    }

    /// <summary>
    /// 範囲値の入力情報
    /// </summary>
    public class RangeValueInfo : NumericValueInfo
    {
        private decimal beginDefault = 1000;
        private decimal endDefault = 1000;

        /// <summary>
        /// The begin default
        /// </summary>
        public decimal BeginDefault
        {
            get { return beginDefault; }
            set { beginDefault = value; }
        }

        /// <summary>
        /// Gets or sets the end default.
        /// </summary>
        /// <value>
        /// The end default.
        /// </value>
        public decimal EndDefault
        {
            get { return endDefault; }
            set { endDefault = value; }
        }
    }

    /// <summary>
    /// 真偽値の入力情報
    /// </summary>
    public class BoolValueInfo : BoolSettingItemBase
    {
    }

    /// <summary>
    /// 文字列の入力情報
    /// </summary>
    public class StringValueInfo : TextSettingItemBase
    {
        /// <summary>
        /// The constraint takes a decimal even though the item holds text.
        /// </summary>
        private Func<decimal, bool> constraint = (v) => true;
        private string constraintText;

        /// <summary>
        /// Gets or sets the constraint.
        /// </summary>
        /// <value>
        /// The constraint.
        /// </value>
        public Func<decimal, bool> Constraint
        {
            get { return constraint; }
            set { constraint = value; }
        }

        /// <summary>
        /// Gets or sets the constraint text.
        /// </summary>
        /// <value>
        /// The constraint text.
        /// </value>
        public string ConstraintText
        {
            get { return constraintText; }
            set { constraintText = value; }
        }
    }
    /// <summary>
    /// 解析物のファイル入力情報
    /// </summary>
    public class AnalysisObjectValueInfo : TextSettingItemBase
    {
        private EAnalysisObjectType objectType;

        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        /// <value>
        /// The type of the object.
        /// </value>
        public EAnalysisObjectType ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }
        public override object Clone()
        {
            // Needed because the base Clone would still give this type, but the override keeps the
            // attribute copy explicit.
            AnalysisObjectValueInfo cloned = (AnalysisObjectValueInfo)this.MemberwiseClone();
            cloned.Attribute = this.Attribute != null ? (ItemAttr)this.Attribute.Clone() : null;
            return cloned;
        }
    }
}
