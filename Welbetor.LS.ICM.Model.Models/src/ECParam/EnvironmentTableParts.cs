/*
 * These classes map parameter parts to and from XML. Each reads itself from an XElement's
 * attributes through a static CreateInstance and writes the same attributes back through
 * GetXElement. Element names come from each class's ClassName, attribute names come from
 * XMLUtil.GetName over a property-selecting lambda, and the caller supplies the namespace for
 * both. TargetTemperatureCalculator nests TemperatureFormula child elements. TemperatureFormula
 * and SampleTemperatureEstimator also rate, through GetPriority, how well their optional
 * conditions fit the given immersion, water and gas values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models.ECParam
{
    public class LensHeaterSwitch
    {
        /// <summary>
        /// Builds a throwaway instance only to read its type name, which GetXElement uses as the
        /// element name and other classes use to find matching child elements.
        /// </summary>
        public static string ClassName
        {
            get
            {
                return (new LensHeaterSwitch()).GetType().Name;
            }
        }

        public int Ch { get; set; }

        public int SubControlOn { get; set; }

        /// <summary>
        /// Select is lazy, so ToList is what actually parses every element; the first malformed
        /// element throws here and no partial list is returned. A null sequence makes Select throw
        /// ArgumentNullException.
        /// </summary>
        public static List<LensHeaterSwitch> CreateInstances(IEnumerable<XElement> elements, XNamespace ns)
        {
            var ret = elements.Select(p => CreateInstance(p, ns));

            return (ret == null) ? null : ret.ToList();
        }

        /// <summary>
        /// Both attributes are required: the explicit int conversion on XAttribute throws
        /// ArgumentNullException when the attribute is missing and FormatException when its text is
        /// not an integer.
        /// </summary>
        public static LensHeaterSwitch CreateInstance(XElement element, XNamespace ns)
        {
            var ret = new LensHeaterSwitch();
            ret.Ch = (int)element.Attribute(ns + XMLUtil.GetName(() => ret.Ch));
            ret.SubControlOn = (int)element.Attribute(ns + XMLUtil.GetName(() => ret.SubControlOn));

            return ret;
        }

        /// <summary>
        /// Writes the same two attribute names that CreateInstance reads, so the output parses back
        /// into an equal pair of values.
        /// </summary>
        public XElement GetXElement(XNamespace ns)
        {
            var element = new XElement(ns + ClassName);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Ch), this.Ch);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.SubControlOn), this.SubControlOn);

            return element;
        }
    }

    public class TemperatureFormula
    {
        /// <summary>
        /// Holds the Expression text that expressionFunc was last compiled from; comparing the two
        /// tells ExpressionFunc whether the cached delegate is stale.
        /// </summary>
        private string compiledExpression;

        private Func<double, double> expressionFunc;

        public static string ClassName
        {
            get
            {
                return (new TemperatureFormula()).GetType().Name;
            }
        }

        public decimal TemperatureRangeLow_degree { get; set; }

        public decimal TemperatureRangeHigh_degree { get; set; }

        public string Expression { get; set; }

        /// <summary>
        /// Compiles lazily and caches the result. Reassigning Expression to a different string
        /// forces a recompile on the next read, while repeated reads of an unchanged string reuse
        /// the delegate. When Expression has never been set, both strings are null and compare
        /// equal, so the getter returns null without compiling anything.
        /// </summary>
        public Func<double, double> ExpressionFunc
        {
            get
            {
                if (!string.Equals(this.compiledExpression, this.Expression))
                {
                    this.expressionFunc = this.GetExpression(this.Expression);
                    this.compiledExpression = this.Expression;
                }

                return this.expressionFunc;
            }
        }

        public ImmersionType? LensImmersion { get; set; }

        public decimal? GasflowRangeLow_mlPerMin { get; set; }

        public decimal? GasflowRangeHigh_mlPerMin { get; set; }

        public bool? IsWaterSupplyEnbabled { get; set; }

        public static List<TemperatureFormula> CreateInstances(IEnumerable<XElement> elements, XNamespace ns)
        {
            var ret = elements.Select(p => CreateInstance(p, ns));

            return (ret == null) ? null : ret.ToList();
        }

        /// <summary>
        /// The gas flow, immersion and water attributes are optional, and each is assigned only
        /// when present, so absent ones stay null. GetPriority treats a null condition as "no
        /// constraint".
        /// </summary>
        public static TemperatureFormula CreateInstance(XElement element, XNamespace ns)
        {
            var ret = new TemperatureFormula();

            var imm_attr = element.Attribute(ns + XMLUtil.GetName(() => ret.GasflowRangeLow_mlPerMin));
            if (imm_attr != null)
            {
                ret.GasflowRangeLow_mlPerMin = (decimal)imm_attr;
            }

            imm_attr = element.Attribute(ns + XMLUtil.GetName(() => ret.GasflowRangeHigh_mlPerMin));
            if (imm_attr != null)
            {
                ret.GasflowRangeHigh_mlPerMin = (decimal)imm_attr;
            }

            imm_attr = element.Attribute(ns + XMLUtil.GetName(() => ret.LensImmersion));
            if (imm_attr != null)
            {
                // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
                // ImmersionType does not define. GetXElement writes the enum's name, so its output
                // parses back.
                ret.LensImmersion = (ImmersionType)Enum.Parse(typeof(ImmersionType), imm_attr.Value);
            }
            imm_attr = element.Attribute(ns + XMLUtil.GetName(() => ret.IsWaterSupplyEnbabled));
            if (imm_attr != null)
            {
                // The XAttribute bool conversion accepts the XML boolean forms, such as "true",
                // "false", "1" and "0".
                ret.IsWaterSupplyEnbabled = (bool)imm_attr;
            }

            // The two temperature bounds are required, so a missing attribute throws
            // ArgumentNullException, unlike the optional ones above.
            ret.TemperatureRangeLow_degree = (decimal)element.Attribute(ns + XMLUtil.GetName(() => ret.TemperatureRangeLow_degree));
            ret.TemperatureRangeHigh_degree = (decimal)element.Attribute(ns + XMLUtil.GetName(() => ret.TemperatureRangeHigh_degree));


            // The string conversion yields null when the attribute is absent, which matches
            // GetXElement: SetAttributeValue with a null Expression removes the attribute instead
            // of writing it.
            ret.Expression = (string)element.Attribute(ns + XMLUtil.GetName(() => ret.Expression));

            return ret;
        }

        public XElement GetXElement(XNamespace ns)
        {
            var element = new XElement(ns + ClassName);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.TemperatureRangeLow_degree), this.TemperatureRangeLow_degree);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.TemperatureRangeHigh_degree), this.TemperatureRangeHigh_degree);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Expression), this.Expression);


            // Each optional value is written only when set. An unset value therefore leaves no
            // attribute, and CreateInstance leaves it null again on the way back.
            if (this.IsWaterSupplyEnbabled.HasValue)
            {
                element.SetAttributeValue(ns + XMLUtil.GetName(() => this.IsWaterSupplyEnbabled), this.IsWaterSupplyEnbabled);
            }
            if (this.GasflowRangeLow_mlPerMin.HasValue)
            {
                element.SetAttributeValue(ns + XMLUtil.GetName(() => this.GasflowRangeLow_mlPerMin), this.GasflowRangeLow_mlPerMin);
            }
            if (this.GasflowRangeHigh_mlPerMin.HasValue)
            {
                element.SetAttributeValue(ns + XMLUtil.GetName(() => this.GasflowRangeHigh_mlPerMin), this.GasflowRangeHigh_mlPerMin);
            }

            if (this.LensImmersion.HasValue)
            {
                element.SetAttributeValue(ns + XMLUtil.GetName(() => this.LensImmersion), this.LensImmersion);
            }

            return element;
        }

        /// <summary>
        /// Asks CodeDom to turn the lambda text into an expression tree, then compiles it. If that
        /// result is not an Expression&lt;Func&lt;double, double&gt;&gt;, the cast throws
        /// InvalidCastException.
        /// </summary>
        private Func<double, double> GetExpression(string lambda)
        {
            return ((System.Linq.Expressions.Expression<Func<double, double>>)CodeDom.GetExpressionFrom(lambda)).Compile();
        }

        /// <summary>
        /// Returns null as soon as any condition this formula sets disagrees with the inputs.
        /// Otherwise it returns 1 when all three conditions are set and matched, 2 when only some
        /// are, and 3 when none are set, so a smaller number marks a more specific fit. For
        /// example, a formula with only LensImmersion set, called with that same immersion, yields
        /// 2.
        /// </summary>
        public int? GetPriority(ImmersionType imm, bool water, decimal co2)
        {
            bool imm_match = false;
            bool water_match = false;
            bool co2_match = false;

            if (this.LensImmersion.HasValue)
            {
                if (this.LensImmersion != imm)
                {
                    return null;
                }
                else
                {
                    imm_match = true;
                }
            }

            if (this.IsWaterSupplyEnbabled.HasValue)
            {
                if (this.IsWaterSupplyEnbabled != water)
                {
                    return null;
                }
                else
                {
                    water_match = true;
                }
            }

            // The gas flow check applies only when both bounds are set; with a single bound the
            // formula is treated as unconstrained on gas flow.
            if (this.GasflowRangeLow_mlPerMin.HasValue && this.GasflowRangeHigh_mlPerMin.HasValue)
            {
                // The range is half-open. With Low 0 and High 10, a co2 of 0 matches, but a co2 of
                // 10 returns null.
                if (this.GasflowRangeLow_mlPerMin <= co2 && co2 < this.GasflowRangeHigh_mlPerMin)
                {
                    co2_match = true;
                }
                else
                {
                    return null;
                }
            }
            int priority = 0;
            if (imm_match && water_match && co2_match)
            {
                priority = 1;
            }
            else if (imm_match || water_match || co2_match)
            {
                priority = 2;
            }
            else
            {
                priority = 3;
            }

            return priority;
        }
    }

    public class TargetTemperatureCalculator
    {
        private List<TemperatureFormula> temperatureFormulaList;

        public static string ClassName
        {
            get
            {
                return (new TargetTemperatureCalculator()).GetType().Name;
            }
        }

        public EPIDControlDeviceType DeviceType { get; set; }

        public int Ch { get; set; }

        /// <summary>
        /// Created on first read, so callers can add formulas without assigning a list. Assigning
        /// null is allowed; the next read replaces it with a new empty list.
        /// </summary>
        public List<TemperatureFormula> TemperatureFormulaList
        {
            get
            {
                if (this.temperatureFormulaList == null)
                {
                    this.temperatureFormulaList = new List<TemperatureFormula>();
                }

                return this.temperatureFormulaList;
            }

            set
            {
                this.temperatureFormulaList = value;
            }
        }

        public static List<TargetTemperatureCalculator> CreateInstances(IEnumerable<XElement> elements, XNamespace ns)
        {
            var ret = elements.Select(p => CreateInstance(p, ns));

            return (ret == null) ? null : ret.ToList();
        }

        public static TargetTemperatureCalculator CreateInstance(XElement element, XNamespace ns)
        {
            var ret = new TargetTemperatureCalculator();
            // DeviceType is required. A missing attribute makes .Value throw
            // NullReferenceException, and an unknown name makes Enum.Parse throw
            // ArgumentException.
            ret.DeviceType = (EPIDControlDeviceType)Enum.Parse(typeof(EPIDControlDeviceType), element.Attribute(ns + XMLUtil.GetName(() => ret.DeviceType)).Value);
            ret.Ch = (int)element.Attribute(ns + XMLUtil.GetName(() => ret.Ch));
            // Elements reads only direct children whose name is TemperatureFormula.ClassName in
            // the same namespace. These are the children GetXElement appends below, in list order.
            var elements = element.Elements(ns + TemperatureFormula.ClassName);
            ret.TemperatureFormulaList = TemperatureFormula.CreateInstances(elements, ns);

            return ret;
        }

        public XElement GetXElement(XNamespace ns)
        {
            var element = new XElement(ns + ClassName);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.DeviceType), this.DeviceType);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Ch), this.Ch);

            foreach (var p in this.TemperatureFormulaList)
            {
                element.Add(p.GetXElement(ns));
            }

            return element;
        }
    }

    /// <summary>
    /// Keeps two expression strings, each wrapped in its own CvExpression holder. The string
    /// properties pass through to the holder, and the Func properties return the delegate the
    /// holder exposes.
    /// </summary>
    public class CO2ConcentrationFormula
    {
        /// <summary>
        /// Both holders are created with the object, so the properties below can read and write
        /// them without null checks.
        /// </summary>
        private CvExpression<Func<double, double, double>> controlExpression = new CvExpression<Func<double, double, double>>();

        private CvExpression<Func<double, double, double>> estimateExpression = new CvExpression<Func<double, double, double>>();

        public static string ClassName
        {
            get
            {
                return (new CO2ConcentrationFormula()).GetType().Name;
            }
        }

        public string ControlExpression
        {
            get
            {
                return this.controlExpression.Expression;
            }

            set
            {
                this.controlExpression.Expression = value;
            }
        }

        public Func<double, double, double> ControlExpressionFunc
        {
            get
            {
                return this.controlExpression.ExpressionFunc;
            }
        }

        public string EstimateExpression
        {
            get
            {
                return this.estimateExpression.Expression;
            }

            set
            {
                this.estimateExpression.Expression = value;
            }
        }

        public Func<double, double, double> EstimateExpressionFunc
        {
            get
            {
                return this.estimateExpression.ExpressionFunc;
            }
        }

        /// <summary>
        /// Both attributes are optional as far as this method goes: a missing one becomes a null
        /// expression string.
        /// </summary>
        public static CO2ConcentrationFormula CreateInstance(XElement element, XNamespace ns)
        {
            var ret = new CO2ConcentrationFormula();
            ret.ControlExpression = (string)element.Attribute(ns + XMLUtil.GetName(() => ret.ControlExpression));
            ret.EstimateExpression = (string)element.Attribute(ns + XMLUtil.GetName(() => ret.EstimateExpression));

            return ret;
        }

        public XElement GetXElement(XNamespace ns)
        {
            var element = new XElement(ns + ClassName);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.ControlExpression), this.ControlExpression);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.EstimateExpression), this.EstimateExpression);

            return element;
        }
    }

    /// <summary>
    /// A named boolean value with a default, stored as three attributes of one element.
    /// </summary>
    public class BoolSetting
    {
        public static string ClassName
        {
            get
            {
                return (new BoolSetting()).GetType().Name;
            }
        }

        public string Name { get; set; }

        public bool Value { get; set; }

        public bool Default { get; set; }

        public static List<BoolSetting> CreateInstances(IEnumerable<XElement> elements, XNamespace ns)
        {
            var ret = elements.Select(p => CreateInstance(p, ns));

            return (ret == null) ? null : ret.ToList();
        }

        public static BoolSetting CreateInstance(XElement element, XNamespace ns)
        {
            var ret = new BoolSetting();
            ret.Name = (string)element.Attribute(ns + XMLUtil.GetName(() => ret.Name));
            // Value and Default are required and must be XML booleans; Name may be absent and then
            // stays null.
            ret.Value = (bool)element.Attribute(ns + XMLUtil.GetName(() => ret.Value));
            ret.Default = (bool)element.Attribute(ns + XMLUtil.GetName(() => ret.Default));

            return ret;
        }

        public XElement GetXElement(XNamespace ns)
        {
            var element = new XElement(ns + ClassName);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Name), this.Name);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Value), this.Value);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Default), this.Default);

            return element;
        }

        /// <summary>
        /// Copies only Value and Default, so the setting's Name is not carried into the result.
        /// </summary>
        public BoolSettingItemBase ConvertToBoolSettingItemBase()
        {
            return new BoolSettingItemBase() { Default = this.Default, Value = this.Value };
        }
    }

    /// <summary>
    /// A named decimal value with its default and allowed bounds. Every value field is a required
    /// attribute in CreateInstance.
    /// </summary>
    public class NumericSetting
    {
        public static string ClassName
        {
            get
            {
                return (new NumericSetting()).GetType().Name;
            }
        }

        public string Name { get; set; }

        public decimal Value { get; set; }

        public decimal Default { get; set; }

        public decimal Max { get; set; }

        public decimal Min { get; set; }

        public static List<NumericSetting> CreateInstances(IEnumerable<XElement> elements, XNamespace ns)
        {
            var ret = elements.Select(p => CreateInstance(p, ns));

            return (ret == null) ? null : ret.ToList();
        }

        public static NumericSetting CreateInstance(XElement element, XNamespace ns)
        {
            var ret = new NumericSetting();
            ret.Name = (string)element.Attribute(ns + XMLUtil.GetName(() => ret.Name));
            ret.Value = (decimal)element.Attribute(ns + XMLUtil.GetName(() => ret.Value));
            ret.Max = (decimal)element.Attribute(ns + XMLUtil.GetName(() => ret.Max));
            ret.Min = (decimal)element.Attribute(ns + XMLUtil.GetName(() => ret.Min));
            ret.Default = (decimal)element.Attribute(ns + XMLUtil.GetName(() => ret.Default));

            return ret;
        }

        public XElement GetXElement(XNamespace ns)
        {
            var element = new XElement(ns + ClassName);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Name), this.Name);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Value), this.Value);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Min), this.Min);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Max), this.Max);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Default), this.Default);

            return element;
        }

        public NumericSettingItemBase<decimal> ConvertToNumericSettingItemBase()
        {
            return new NumericSettingItemBase<decimal>()
            {
                Default = this.Default,
                Value = this.Value,
                Minimum = this.Min,
                Maximum = this.Max
            };
        }

        /// <summary>
        /// Converts each decimal through Convert.ChangeType, so T must be a type that a decimal can
        /// convert to. A value out of T's range throws OverflowException, for example a Max of 300
        /// with T as byte. Converting to an integer type rounds to the nearest even value, so 2.5
        /// becomes 2 and 3.5 becomes 4.
        /// </summary>
        public NumericSettingItemBase<T> ConvertToNumericSettingItemBase<T>() where T : struct, IComparable
        {
            return new NumericSettingItemBase<T>()
            {
                Default = (T)Convert.ChangeType(this.Default, typeof(T)),
                Value = (T)Convert.ChangeType(this.Value, typeof(T)),
                Minimum = (T)Convert.ChangeType(this.Min, typeof(T)),
                Maximum = (T)Convert.ChangeType(this.Max, typeof(T))
            };
        }
    }

    /// <summary>
    /// Pairs an optional expression with a per-degree factor for one device channel, and can be
    /// restricted to one lens immersion type.
    /// </summary>
    public class SampleTemperatureEstimator
    {
        private CvExpression<Func<double, double, double>> expression = new CvExpression<Func<double, double, double>>();

        public static string ClassName
        {
            get
            {
                return (new SampleTemperatureEstimator()).GetType().Name;
            }
        }

        public static List<SampleTemperatureEstimator> CreateInstances(IEnumerable<XElement> elements, XNamespace ns)
        {
            var ret = elements.Select(p => CreateInstance(p, ns));

            return (ret == null) ? null : ret.ToList();
        }

        public string Expression
        {
            get
            {
                return this.expression.Expression;
            }

            set
            {
                this.expression.Expression = value;
            }
        }

        public Func<double, double, double> ExpressionFunc
        {
            get
            {
                return this.expression.ExpressionFunc;
            }
        }

        public static SampleTemperatureEstimator CreateInstance(XElement element, XNamespace ns)
        {
            var ret = new SampleTemperatureEstimator();
            ret.DeviceType = (EPIDControlDeviceType)Enum.Parse(typeof(EPIDControlDeviceType), element.Attribute(ns + XMLUtil.GetName(() => ret.DeviceType)).Value);
            ret.Ch = (int)element.Attribute(ns + XMLUtil.GetName(() => ret.Ch));
            // The null-conditional read leaves Expression null when the attribute is absent,
            // instead of throwing.
            ret.Expression = element.Attribute(ns + XMLUtil.GetName(() => ret.Expression))?.Value;

            var attr = element.Attribute(ns + XMLUtil.GetName(() => ret.VaryTemperature_degree));
            if (attr != null)
            {
                // Parsed with the invariant culture, so the value is read the same way on any
                // machine. When the attribute is absent, the factor stays 0, and
                // AddTargetTempEstimateValue then returns 0.
                ret.VaryTemperature_degree = decimal.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            var imm_attr = element.Attribute(ns + XMLUtil.GetName(() => ret.LensImmersion));
            if (imm_attr != null)
            {
                ret.LensImmersion = (ImmersionType)Enum.Parse(typeof(ImmersionType), imm_attr.Value);
            }

            return ret;
        }

        public XElement GetXElement(XNamespace ns)
        {
            var element = new XElement(ns + ClassName);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.DeviceType), this.DeviceType);
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Ch), this.Ch);
            // Always written, even when it is 0, so the attribute is present for any later read of
            // this output.
            element.SetAttributeValue(ns + XMLUtil.GetName(() => this.VaryTemperature_degree), this.VaryTemperature_degree);

            if (this.LensImmersion.HasValue)
            {
                element.SetAttributeValue(ns + XMLUtil.GetName(() => this.LensImmersion), this.LensImmersion);
            }
            if (this.Expression != null)
            {
                element.SetAttributeValue(ns + XMLUtil.GetName(() => this.Expression), this.Expression);
            }

            return element;
        }

        /// <summary>
        /// Returns null when a set immersion differs from imm, 1 when it matches, and 2 when the
        /// estimator has no immersion condition, so an estimator for the exact immersion ranks
        /// ahead of an unconditional one.
        /// </summary>
        public int? GetPriority(ImmersionType imm)
        {
            bool imm_match = false;

            if (this.LensImmersion.HasValue)
            {
                if (this.LensImmersion != imm)
                {
                    return null;
                }
                else
                {
                    imm_match = true;
                }
            }

            int priority = 0;
            if (imm_match)
            {
                priority = 1;
            }
            else
            {
                priority = 2;
            }

            return priority;
        }

        public EPIDControlDeviceType DeviceType { get; set; }

        public int Ch { get; set; }

        public decimal VaryTemperature_degree { get; set; }

        public ImmersionType? LensImmersion { get; set; }

        /// <summary>
        /// Scales the difference between the current and control temperatures by the per-degree
        /// factor. For example, with control 37, current 36.5 and a factor of 0.8, the result is
        /// (36.5 − 37) × 0.8 = −0.4.
        /// </summary>
        public decimal AddTargetTempEstimateValue(decimal controlTemp, decimal currentTemp)
        {
            return (currentTemp - controlTemp) * this.VaryTemperature_degree;
        }
    }

    /// <summary>
    /// Treats two environment tables as equal purely by their TemperatureControllerBoard, as judged
    /// by TemperatureControlBoardComparer.
    /// </summary>
    public class EnvironmentTableComparer : IEqualityComparer<EnvironmentTable>
    {
        public bool Equals(EnvironmentTable x, EnvironmentTable y)
        {
            TemperatureControlBoardComparer comparer = new TemperatureControlBoardComparer();
            // Reads the board from both arguments directly, so a null table throws
            // NullReferenceException.
            return comparer.Equals(x.TemperatureControllerBoard, y.TemperatureControllerBoard);
        }

        public int GetHashCode(EnvironmentTable obj)
        {
            // Calls the parameterless object.GetHashCode on the comparer itself and ignores obj.
            // Every table therefore gets the same hash from a given comparer instance, which
            // leaves Equals to decide every hash-based lookup.
            return this.GetHashCode();
        }
    }
}
