/*
 * Holds stitching settings for image acquisition: two flags, two decimal NaX/NaY values and a
 * flat-field correction mode, from which read-only properties work out whether stitching,
 * trimmed-image saving or calibration applies. GetInstance reads the flags and NaX/NaY from
 * namespaced attributes, and GetElement writes the same four. Equality, hashing and XML cover only
 * those four values. The correction mode is static, so every instance shares it, and it passes
 * through neither XML nor comparison.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class StitchParameter : ICloneable, IEquatable<StitchParameter>
    {
        public const string Element_Name = "StitchParameter";

        private bool isStitchEnabled;

        private bool isWritingStitchedImageEnabled;

        private decimal naX;

        private decimal naY;

        /// <summary>
        /// Static, so setting FlatFieldCorrectionMode through any instance changes it for all
        /// instances.
        /// </summary>
        private static R104.EFlatFieldCorrection flatFieldCorrectionMode;

        public bool IsStitchEnabled
        {
            get => isStitchEnabled;
            set => isStitchEnabled = value;
        }

        public bool IsWritingStitchedImageEnabled
        {
            get => isWritingStitchedImageEnabled;
            set => isWritingStitchedImageEnabled = value;
        }

        public decimal NaX
        {
            get => naX;
            set => naX = value;
        }

        public decimal NaY
        {
            get => naY;
            set => naY = value;
        }

        public R104.EFlatFieldCorrection FlatFieldCorrectionMode
        {
            get => flatFieldCorrectionMode;
            set => flatFieldCorrectionMode = value;
        }

        public bool IsRunCalibration => FlatFieldCorrectionMode == R104.EFlatFieldCorrection.Calibration;

        /// <summary>
        /// Calibration mode suppresses stitching even when IsStitchEnabled is true.
        /// </summary>
        public bool CanStitchImage => IsStitchEnabled && FlatFieldCorrectionMode != R104.EFlatFieldCorrection.Calibration;

        public bool CanSaveTrimedImage => IsStitchEnabled && IsWritingStitchedImageEnabled && FlatFieldCorrectionMode != R104.EFlatFieldCorrection.Calibration;

        /// <summary>
        /// True only when stitching is on, writing the stitched image is off, the mode is not
        /// Calibration and at least one of NaX or NaY is below 100; e.g. NaX 80 with NaY 100 gives
        /// true, while the 100/100 defaults give false.
        /// </summary>
        public bool IsEnabledROIWithWriteImage => FlatFieldCorrectionMode != R104.EFlatFieldCorrection.Calibration && IsStitchEnabled && !IsWritingStitchedImageEnabled && (NaX < 100.0m || NaY < 100.0m);

        /// <summary>
        /// The mode is not read, so the new instance sees whatever static mode is already set.
        /// </summary>
        public static StitchParameter GetInstance(XElement element)
        {
            var myParam = new StitchParameter();
            myParam.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return myParam;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name  );
            element.SetAttributeValue(ns + "IsStitchEnabled", IsStitchEnabled);
            element.SetAttributeValue(ns + "IsWritingStitchedImageEnabled", IsWritingStitchedImageEnabled);
            element.SetAttributeValue(ns + "NaX", NaX);
            element.SetAttributeValue(ns + "NaY", NaY);
            return element;
        }

        /// <summary>
        /// The explicit XAttribute casts throw ArgumentNullException when an attribute is absent
        /// and FormatException when its text is not a valid bool or decimal.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            IsStitchEnabled = (bool)element.Attribute(ns + "IsStitchEnabled");
            IsWritingStitchedImageEnabled = (bool)element.Attribute(ns + "IsWritingStitchedImageEnabled");
            NaX = (decimal)element.Attribute(ns + "NaX");
            NaY = (decimal)element.Attribute(ns + "NaY");
        }

        /// <summary>
        /// These defaults make IsEnabledROIWithWriteImage false, because neither NaX nor NaY is
        /// below 100.
        /// </summary>
        public static StitchParameter GenDefault()
        {
            return new StitchParameter
            {
                NaX = 100m,
                NaY = 100m,
                IsStitchEnabled = true,
                IsWritingStitchedImageEnabled = false
            };
        }

        public object Clone()
        {
              // Shallow copy of the four instance fields; the static mode needs no copying since
              // all instances share it.
              return MemberwiseClone();
        }

        public override int GetHashCode()
        {
            // Uses the same four values as Equals, so equal instances hash alike.
            return IsStitchEnabled.GetHashCode()
                ^ NaX.GetHashCode()
                ^ NaY.GetHashCode()
                ^ IsWritingStitchedImageEnabled.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // A null or non-StitchParameter argument becomes null here and yields false.
            StitchParameter stictchParam = obj as StitchParameter;
            return Equals(stictchParam);
        }

        public bool Equals(StitchParameter other)
        {
            return other != null
                && IsStitchEnabled == other.IsStitchEnabled
                && NaX == other.NaX
                && NaY == other.NaY
                && IsWritingStitchedImageEnabled == other.IsWritingStitchedImageEnabled;
        }
    }
}
