using System;
using System.Linq;
using Welbetor.LS.ICM.LocalizeResource.Properties;

namespace Welbetor.LS.ICM.ImageLib.CaptureDevice.Camera.Item
{
    internal class NumericSetting<T> where T : struct, IComparable
    {
        #region Constructor

        /// <summary>Constructor for NumericSetting</summary>
        public NumericSetting(T? min, T? max, T? step, T defaultvalue)
        {
            Min = min;
            Max = max;
            Step = step;
            Value = Default = defaultvalue;
        }

        #endregion

        #region Properties

        public T Value { get; set; }

        public T? Max { get; private set; }

        public T? Min { get; private set; }

        public T? Step { get; private set; }

        public T Default { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returning whether in expected range or not
        /// </summary>
        public bool InBoundary(Func<T, bool> checkStep)
        {
            bool isValid = true;

            if (Min != null) isValid &= Value.CompareTo(Min.Value) >= 0;
            if (Max != null) isValid &= Value.CompareTo(Max.Value) <= 0;
            // The caller decides how the step is checked.
            if (Step != null) isValid &= checkStep(Step.Value);

            return isValid;
        }

        /// <summary>
        /// Incrementing value using step
        /// </summary>
        /// <remarks>
        /// It is required to avoid some value by calling <see cref="AdjustTo"/>
        /// </remarks>
        public void Increment(int volume = 1)
        {
            if (0 > volume) throw new InvalidOperationException(Resources.EXEC_Numeric_TimesPositive);
            if (null == Step) return;

            // Snapping onto a step counts as one of the requested steps. For example, with Step 5,
            // Value 12 and volume 2, the snap gives 15 and one more step gives 20.
            if (AdjustTo(true)) volume--;
            // dynamic is used because generic T has no arithmetic operators.
            Value += (dynamic)Step * volume;
            AdjustTo(true);
        }

        /// <summary>
        /// Decrementing value using step
        /// </summary>
        /// <remarks>
        /// It is required to avoid some value by calling <see cref="AdjustTo"/>
        /// </remarks>
        public void Decrement(int volume = 1)
        {
            if (0 > volume) throw new InvalidOperationException(Resources.EXEC_Numeric_TimesPositive);
            if (null == Step) return;

            if (AdjustTo(false)) volume--;
            Value -= (dynamic)Step * volume;
            AdjustTo(false);
        }

        /// <summary>
        /// Adjusting value into steppable from upper or lower side
        /// </summary>
        /// <returns>If value has changed then return true though false</returns>
        public bool AdjustTo(bool upper)
        {
            dynamic current = Value;
            // The remainder is taken from zero, not from Min, so the steps line up with multiples
            // of Step. Step must be non-null here; Increment and Decrement return early when it is
            // null.
            dynamic remainder = current % Step.Value;
            if (remainder < 0) remainder += Step.Value;

            if (0 != remainder)
            {
                if (upper) Value += Step - remainder;
                else Value -= remainder;
            }
            // The value is clamped after snapping, so a Min or Max that is not a multiple of Step
            // can leave the value off a step.
            if (Max != null && (dynamic)Value > Max.Value) Value = Max.Value;
            if (Min != null && (dynamic)Value < Min.Value) Value = Min.Value;

            // This compares against the value from before both snapping and clamping, so a change
            // from either one returns true.
            return current != Value;
        }

        #endregion
    }
}
