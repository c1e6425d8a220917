/*
 * Holds stitching options: whether stitching is on, whether the stitched image is written, the two
 * trimming values and a flat-field correction mode. It also derives whether a stitch or trimmed
 * image can be produced. Only the two flags and the two trimming values travel through XML and
 * take part in equality and hashing. The correction mode is kept in a static field, so every
 * instance shares it, including clones and loaded copies, and it is not saved.
 * TrimmingParameterLimit checks and clamps these values.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class StitchParameter : ICloneable, IEquatable<StitchParameter>
    {
        public const string Element_Name = "StitchParameter";

        /// <summary>Stitch作成</summary>
        private bool isStitchEnabled;

        /// <summary>Stitch画像保存機能</summary>
        private bool isWritingStitchedImageEnabled;

        /// <summary>Trimming値(X)</summary>
        private decimal naX;

        /// <summary>Trimming値(Y)</summary>
        private decimal naY;

        /// <summary>FlatField補正モード</summary>
        private static EFlatFieldCorrection flatFieldCorrectionMode;

        /// <summary>Stitch作成</summary>
        public bool IsStitchEnabled
        {
            get
            {
                return this.isStitchEnabled;
            }

            set
            {
                this.isStitchEnabled = value;
            }
        }

        /// <summary>Stitch画像保存機能</summary>
        public bool IsWritingStitchedImageEnabled
        {
            get
            {
                return this.isWritingStitchedImageEnabled;
            }

            set
            {
                this.isWritingStitchedImageEnabled = value;
            }
        }

        /// <summary>Trimming値(X)</summary>
        public decimal NaX
        {
            get
            {
                return this.naX;
            }

            set
            {
                this.naX = value;
            }
        }

        /// <summary>Trimming値(Y)</summary>
        public decimal NaY
        {
            get
            {
                return this.naY;
            }

            set
            {
                this.naY = value;
            }
        }

        /// <summary>FlatField補正モード</summary>
        public EFlatFieldCorrection FlatFieldCorrectionMode
        {
            get
            {
                return flatFieldCorrectionMode;
            }

            // Assigning on any instance changes the mode seen by all StitchParameter objects.
            set
            {
                flatFieldCorrectionMode = value;
            }
        }

        /// <summary>Stitch画像を作成できるか</summary>
        public bool CanStitchImage
        {
            get
            {
                // Calibration mode blocks stitching even when IsStitchEnabled is true.
                return this.IsStitchEnabled && this.FlatFieldCorrectionMode != EFlatFieldCorrection.Calibration;
            }
        }

        /// <summary>Trim画像を保存できるか</summary>
        public bool CanSaveTrimedImage
        {
            get
            {
                // For example, stitch on, writing on and mode Calibration give false; switching
                // the mode to anything else gives true.
                return this.IsStitchEnabled && this.IsWritingStitchedImageEnabled && this.FlatFieldCorrectionMode != EFlatFieldCorrection.Calibration;
            }
        }

        /// <summary>
        /// インスタンス取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static StitchParameter GetInstance(XElement element)
        {
            var value = new StitchParameter();
            value.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return value;
        }

        /// <summary>
        /// XElement取得
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);

            element.SetAttributeValue(ns + "IsStitchEnabled", this.IsStitchEnabled);
            element.SetAttributeValue(ns + "IsWritingStitchedImageEnabled", this.IsWritingStitchedImageEnabled);
            // Decimals are written with XmlConvert, so 99 becomes "99" and reads back exactly
            // through the decimal cast.
            element.SetAttributeValue(ns + "NaX", this.NaX);
            element.SetAttributeValue(ns + "NaY", this.NaY);

            return element;
        }

        /// <summary>
        /// 要素から値設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All four attributes are required; the casts throw when any of them is missing.
            this.IsStitchEnabled = (bool)element.Attribute(ns + "IsStitchEnabled");
            this.IsWritingStitchedImageEnabled = (bool)element.Attribute(ns + "IsWritingStitchedImageEnabled");
            this.NaX = (decimal)element.Attribute(ns + "NaX");
            this.NaY = (decimal)element.Attribute(ns + "NaY");
        }

        public static StitchParameter GenDefault()
        {
            // The correction mode is not set here, so a default instance sees whatever mode was
            // last assigned to any instance.
            var ret = new StitchParameter()
            {
                NaX = 99,
                NaY = 99,
                IsStitchEnabled = true,
                IsWritingStitchedImageEnabled = false,
            };

            return ret;
        }

        #region ICloneable implementation
        /// <summary>
        /// Make a deep copy of this instance
        /// </summary>
        public object Clone()
        {
            // The instance fields are bools and decimals, so the copy is independent of the
            // original; the static correction mode stays shared.
            return this.MemberwiseClone();
        }
        #endregion

        #region IEquatable<StitchParameter> implementation

        public override int GetHashCode()
        {
            // Uses the same four members as Equals, so equal instances hash alike; the correction
            // mode is left out of both.
            return this.IsStitchEnabled.GetHashCode()
                ^
                this.NaX.GetHashCode()
                ^
                this.NaY.GetHashCode()
                ^
                this.IsWritingStitchedImageEnabled.GetHashCode()
                ;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a StitchParameter becomes null through as and compares
            // unequal.
            return this.Equals(obj as StitchParameter);
        }

        public bool Equals(StitchParameter other)
        {
            // No equality operator is overloaded in this class, so this is a reference check
            // against null.
            if (other == null)
            {
                return false;
            }

            return
                this.IsStitchEnabled == other.IsStitchEnabled &&
                this.NaX == other.NaX &&
                this.NaY == other.NaY &&
                this.IsWritingStitchedImageEnabled == other.IsWritingStitchedImageEnabled;
        }
        #endregion
    }
}
