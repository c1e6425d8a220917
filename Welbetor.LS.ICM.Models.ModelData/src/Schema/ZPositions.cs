/*
 * Holds the Z-axis position settings and the per-lens step table they carry, and converts each to
 * and from XML in the ICMSchemaUtil namespace. ZProperStep stores a lens name with optional
 * resolution and view step values, and ZProperStepDic keys those steps by lens name. ZPositions
 * holds decimal offsets and clearances together with the step table and two nested parameter
 * objects. Reading goes through GetInstance, which creates an empty object and fills it from the
 * element; writing goes through GetElement. When an optional child is absent, ZPositions fills it
 * from defaults, so files without those elements still load.
 */
namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    using System;
    using Welbetor.LS.ICM.Util;
    using System.Xml.Linq;

    [Serializable]
    public class ZProperStep : ICloneable
    {
        public const string Element_Name = "ZProperStep";
        private string name;
        private decimal? resolutionValue;
        private decimal? viewValue;

        public ZProperStep()
        { }

        /// <summary>
        /// Both values default to null, which means there is no step for that mode.
        /// </summary>
        public ZProperStep( string name, decimal? resolutionValue = null, decimal? viewValue = null )
        {
            this.Name = name;
            this.ResolutionValue = resolutionValue;
            this.ViewValue = viewValue;
        }

        /// <summary>
        /// The name of the lens.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public decimal? ResolutionValue
        {
            get { return this.resolutionValue; }
            set { this.resolutionValue = value; }
        }

        public decimal? ViewValue
        {
            get { return this.viewValue; }
            set { this.viewValue = value; }
        }

        /// <summary>
        /// Return true, if the value has a value.
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool HasValue( ZProperStepMode mode )
        {
            // True when the value selected for mode is non-null. Any mode other than Resolution
            // selects ViewValue.
            return this.GetValue_Main( mode ).HasValue;
        }

        /// <summary>
        /// If a value is null, all return the 0 value.
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public decimal GetValue( ZProperStepMode mode )
        {
            // A null value comes back as 0, so a caller that must tell a missing step from a real
            // zero should check HasValue first.
            var value = this.GetValue_Main( mode );
            return value.HasValue ? value.Value : decimal.Zero;
        }

        private decimal? GetValue_Main( ZProperStepMode mode )
        {
            // Only Resolution selects resolutionValue. Every other ZProperStepMode falls to the
            // default branch and selects viewValue.
            switch ( mode )
            {
                case ZProperStepMode.Resolution:
                    return this.resolutionValue;
                default:
                    return this.viewValue;
            }
        }

        #region  Vartex ICM Overwrite XML

        public static ZProperStep GetInstance( XElement element )
        {
            var target = new ZProperStep();
            target.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return target;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement( ns + Element_Name );
            // Name is always set. If it is null, SetAttributeValue leaves the attribute off. The
            // values are written only when set, so a null value stays null after a round trip.
            element.SetAttributeValue( ns + nameof( this.Name ), this.Name );
            if ( this.ResolutionValue != null )
            {
                element.SetAttributeValue( ns + nameof( this.ResolutionValue ), this.ResolutionValue.Value );
            }
            if ( this.ViewValue != null )
            {
                element.SetAttributeValue( ns + nameof( this.ViewValue ), this.ViewValue.Value );
            }
            return element;
        }

        private void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            // A missing Name attribute reads as null. Each value is cast only when its attribute
            // exists and otherwise stays null; a value that is present but not numeric throws
            // FormatException.
            this.Name = (string)element.Attribute( ns + nameof( this.Name ) );
            var _resolutionValue = element.Attribute( ns + nameof( this.ResolutionValue ) );
            if ( _resolutionValue != null )
            {
                this.ResolutionValue = (decimal)_resolutionValue;
            }
            var _viewValue = element.Attribute( ns + nameof( this.ViewValue ) );
            if ( _viewValue != null )
            {
                this.ViewValue = (decimal)_viewValue;
            }
        }

        #endregion  Vartex ICM Overwrite XML

        #region ICloneable メンバ

        public object Clone()
        {
            // MemberwiseClone copies all three fields. The name string is shared, and the nullable
            // decimals are copied by value.
            return this.MemberwiseClone() as ZProperStep;
        }

        #endregion ICloneable メンバ
    }

    [Serializable]
    public class ZProperStepDic : System.Collections.Generic.Dictionary<string, ZProperStep>
    {
        #region Vartex ICM Approach

        /// <summary>
        /// This element name differs from the class name. ZPositions looks the table up by this
        /// constant.
        /// </summary>
        public const string Element_Name = "ZProperStepList";

        /// <summary>
        /// ContainsKey is checked first, so an unknown lens returns false instead of throwing
        /// KeyNotFoundException. A null lensName throws ArgumentNullException.
        /// </summary>
        public bool HasValue( string lensName, ZProperStepMode mode )
        {
            return
                this.ContainsKey( lensName ) &&
                this[ lensName ].HasValue( mode );
        }

        #endregion Vartex ICM Approach

        #region Vartex ICM Overwrite XML

        public static ZProperStepDic GetInstance( XElement element )
        {
            var target = new ZProperStepDic();
            target.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return target;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement( ns + Element_Name );
            // Steps are written in the dictionary's enumeration order. The key is not written on
            // its own, so on reading it is rebuilt from each step's Name.
            foreach ( var item in this )
            {
                element.Add( item.Value.GetElement() );
            }
            return element;
        }

        private void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            // Every child is parsed as a ZProperStep, whatever its element name. Add throws
            // ArgumentException when two steps share a Name and ArgumentNullException when a Name
            // is missing, and either one fails the whole load.
            foreach ( var child in element.Elements() )
            {
                var lens = ZProperStep.GetInstance( child );
                this.Add( lens.Name, lens );
            }
        }

        #endregion Vartex ICM Overwrite XML
    }

    [Serializable]
    public class ZPositions
    {
        public const string Element_Name = "ZPositions";

        public decimal ZeroPositionUnderMarginFromObsOrg
        {
            get { return this.zeroPositionUnderMarginFromObsOrg; }
            set { this.zeroPositionUnderMarginFromObsOrg = value; }
        }

        public decimal ObsOrgCorrentedDishBottomOffset
        {
            get { return this.obsOrgCorrentedDishBottomOffset; }
            set { this.obsOrgCorrentedDishBottomOffset = value; }
        }

        public decimal AfStartOffset
        {
            get { return this.afStartOffset; }
            set { this.afStartOffset = value; }
        }

        public decimal MaxAfStartOffset
        {
            get { return this.maxAfStartOffset; }
            set { this.maxAfStartOffset = value; }
        }
        public decimal AfEndMinusOffsetFromWD
        {
            get { return this.afEndMinusOffsetFromWD; }
            set { this.afEndMinusOffsetFromWD = value; }
        }

        /// <summary>
        /// This is the only decimal with a fallback when its element is missing on reading.
        /// </summary>
        public decimal BaseAfPrecisionTolerance { get; set; }
        public decimal AttachmentBottomZLensClearance
        {
            get { return this.attachmentBottomZLensClearance; }
            set { this.attachmentBottomZLensClearance = value; }
        }

        public decimal StageXYLensClearance
        {
            get { return this.stageXYLensClearance; }
            set { this.stageXYLensClearance = value; }
        }

        public decimal LWDMiddleRangeRequiredDistance
        {
            get { return this.lwdMiddleRangeRequiredDistance; }
            set { this.lwdMiddleRangeRequiredDistance = value; }
        }

        public decimal WDPlusMargin
        {
            get { return this.wdPlusMargin; }
            set { this.wdPlusMargin = value; }
        }

        public ZProperStepDic ZProperStepDic
        {
            get { return this.zProperStepDic; }
            set { this.zProperStepDic = value; }
        }

        /// <summary>
        /// Initialized from GenDefaultCQV, and that value stays in place when GetInstance reads XML
        /// without this element. GenDefault instead assigns
        /// LensPositionTeachingParameter.GenDefault().
        /// </summary>
        private LensPositionTeachingParameter lensPositionTeachingParameter = LensPositionTeachingParameter.GenDefaultCQV();

        public LensPositionTeachingParameter LensPositionTeachingParameter { get => lensPositionTeachingParameter; set => lensPositionTeachingParameter = value; }
        
        decimal zeroPositionUnderMarginFromObsOrg;
        decimal obsOrgCorrentedDishBottomOffset;
        decimal afStartOffset;
        decimal maxAfStartOffset;
        decimal afEndMinusOffsetFromWD;
        decimal attachmentBottomZLensClearance;
        decimal stageXYLensClearance;
        decimal lwdMiddleRangeRequiredDistance;
        decimal wdPlusMargin;
        /// <summary>
        /// Has no initializer, so it stays null until GenDefault or reading assigns it. GetElement
        /// uses it without a null check.
        /// </summary>
        ZProperStepDic zProperStepDic;
        ZPositionLowBottomPlateLimitParameter zPositionLowBottomPlateLimitParameter = ZPositionLowBottomPlateLimitParameter.GenDefault();

        #region  Vartex ICM Overwrite XML

        public static ZPositions GetInstance( XElement element )
        {
            var target = new ZPositions();
            target.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return target;
        }

        public XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement( ns + Element_Name );
            // Each decimal becomes a child element named after its property. The reader looks
            // these elements up by name, not by position.
            element.Add( new XElement( ns + nameof( this.ZeroPositionUnderMarginFromObsOrg ), this.ZeroPositionUnderMarginFromObsOrg ) );
            element.Add( new XElement( ns + nameof( this.ObsOrgCorrentedDishBottomOffset ), this.ObsOrgCorrentedDishBottomOffset ) );
            element.Add( new XElement( ns + nameof( this.AfStartOffset ), this.AfStartOffset ) );
            element.Add( new XElement( ns + nameof( this.MaxAfStartOffset ), this.MaxAfStartOffset ) );
            element.Add( new XElement( ns + nameof( this.AfEndMinusOffsetFromWD ), this.AfEndMinusOffsetFromWD ) );
            element.Add( new XElement( ns + nameof( this.BaseAfPrecisionTolerance ), this.BaseAfPrecisionTolerance ) );
            element.Add( new XElement( ns + nameof( this.AttachmentBottomZLensClearance ), this.AttachmentBottomZLensClearance ) );
            element.Add( new XElement( ns + nameof( this.StageXYLensClearance ), this.StageXYLensClearance ) );
            element.Add( new XElement( ns + nameof( this.LWDMiddleRangeRequiredDistance ), this.LWDMiddleRangeRequiredDistance ) );
            element.Add( new XElement( ns + nameof( this.WDPlusMargin ), this.WDPlusMargin ) );
            // The step table must be non-null here. The two nested parameters below are skipped
            // when null.
            element.Add( this.ZProperStepDic.GetElement() );
            if ( this.LensPositionTeachingParameter != null )
            {
                element.Add( this.LensPositionTeachingParameter.GetElement() );
            }
            if ( this.ZPositionLowBottomPlateLimitParameter != null )
            {
                element.Add( this.ZPositionLowBottomPlateLimitParameter.GetElement() );
            }
            return element;
        }

        private void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            // Casting a missing element to decimal throws ArgumentNullException, so these values
            // are required. Only BaseAfPrecisionTolerance, the step table and the two nested
            // parameters are optional.
            this.ZeroPositionUnderMarginFromObsOrg = (decimal)element.Element( ns + nameof( this.ZeroPositionUnderMarginFromObsOrg ) );
            this.ObsOrgCorrentedDishBottomOffset = (decimal)element.Element( ns + nameof( this.ObsOrgCorrentedDishBottomOffset ) );
            this.AfStartOffset = (decimal)element.Element( ns + nameof( this.AfStartOffset ) );
            this.MaxAfStartOffset = (decimal)element.Element( ns + nameof( this.MaxAfStartOffset ) );
            this.AfEndMinusOffsetFromWD = (decimal)element.Element( ns + nameof( this.AfEndMinusOffsetFromWD ) );
            XElement _precision = element.Element( ns + nameof( this.BaseAfPrecisionTolerance ) );
            if ( _precision != null )
            {
                this.BaseAfPrecisionTolerance = (decimal)_precision;
            }
            else
            {
                // Falls back to the default of 3.7. This builds a full default ZPositions,
                // including a step table from ObjectiveLens, just to read that one value.
                this.BaseAfPrecisionTolerance = ZPositions.GenDefault().BaseAfPrecisionTolerance;
            }
            this.AttachmentBottomZLensClearance = (decimal)element.Element( ns + nameof( this.AttachmentBottomZLensClearance ) );
            this.StageXYLensClearance = (decimal)element.Element( ns + nameof( this.StageXYLensClearance ) );
            this.LWDMiddleRangeRequiredDistance = (decimal)element.Element( ns + nameof( this.LWDMiddleRangeRequiredDistance ) );
            this.WDPlusMargin = (decimal)element.Element( ns + nameof( this.WDPlusMargin ) );
            // Looked up by ZProperStepDic.Element_Name, which matches what
            // ZProperStepDic.GetElement writes. When the element is absent, the table comes from
            // ObjectiveLens.GetZProperStepDic().
            var zProperSteps = element.Element( ns + Schema.ZProperStepDic.Element_Name );
            this.ZProperStepDic = zProperSteps != null
                ? ZProperStepDic.GetInstance( zProperSteps )
                : ObjectiveLens.GetZProperStepDic();
            XElement lensPosSubaru = element.Element( ns + nameof( this.LensPositionTeachingParameter ) );
            // There is no else branch, so a missing element keeps the value from the field
            // initializer.
            if ( lensPosSubaru != null )
            {
                this.LensPositionTeachingParameter = Schema.LensPositionTeachingParameter.GetInstance( lensPosSubaru );
            }

            XElement zPosLowBottomPlateLimitSubaru = element.Element( ns + nameof( this.ZPositionLowBottomPlateLimitParameter ) );
            // A missing element is replaced with a fresh default, the same value the field
            // initializer gives.
            if( zPosLowBottomPlateLimitSubaru != null )
            {
                this.ZPositionLowBottomPlateLimitParameter = Schema.ZPositionLowBottomPlateLimitParameter.GetInstance( zPosLowBottomPlateLimitSubaru );
            }
            else
            {
                this.ZPositionLowBottomPlateLimitParameter = ZPositionLowBottomPlateLimitParameter.GenDefault();
            }
        }

        #endregion  Vartex ICM Overwrite XML

        public static ZPositions GenDefault()
        {
            // The step table comes from ObjectiveLens.GetZProperStepDic(), the same source the
            // reader falls back to when a file has no table.
            return new ZPositions()
            {
                ZeroPositionUnderMarginFromObsOrg = 0.3m,
                ObsOrgCorrentedDishBottomOffset = 0.0m,
                AfStartOffset = 1.0m,
                MaxAfStartOffset = 2.0m,
                AfEndMinusOffsetFromWD = 0.02m,
                BaseAfPrecisionTolerance= 3.7m,
                AttachmentBottomZLensClearance = 0.0m,
                StageXYLensClearance = 0.5m,
                LWDMiddleRangeRequiredDistance = 1.4m,
                WDPlusMargin = 0.3m,
                ZProperStepDic = ObjectiveLens.GetZProperStepDic(),
                LensPositionTeachingParameter = LensPositionTeachingParameter.GenDefault(),
                ZPositionLowBottomPlateLimitParameter = ZPositionLowBottomPlateLimitParameter.GenDefault()
            };
        }

        /// <summary>
        /// Backed by a field initialized with GenDefault(). GetElement writes this parameter only
        /// when it is non-null.
        /// </summary>
        public ZPositionLowBottomPlateLimitParameter ZPositionLowBottomPlateLimitParameter { get => zPositionLowBottomPlateLimitParameter; set => zPositionLowBottomPlateLimitParameter = value; }
    }
}
