/*
 * Holds the settings for flat field correction and maps them to and from one XML element. The
 * settings are an on/off flag, a min/max threshold ratio, a sample diameter, a slide ratio scale,
 * a bead density setting, the per-magnification slide ratio bands, a scale group (minimum image
 * size, minimum bead area, thinning rates) and an abnormal value filter. GetInstance first fills
 * everything from GenDefault and then lets SetValuesFromXElement overwrite whatever the XML holds,
 * so optional parts left out of a file keep their default values. GetElement writes scalars as
 * attributes, each band as its own child, and the scale group as a nested FlatFieldScaleParameter
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class FlatFieldCorrectionParameter
    {
        #region "XML Element Name"
        public const string Element_Name = "FlatFieldCorrectionParameter";
        public const string FlatFieldScaleParameter_Element_Name = "FlatFieldScaleParameter";
        public const string ThinningRateSet_Element_Name = "ThinningRateSet";
        public const string ThinningRateSetItem_Element_Name = "Value";
        #endregion

        #region "Fields"
        private bool isFlatFieldCorrectionEnabled;
        private NumericSettingItemBase<int> densityOfFluorescentBeads;
        private double thresholdMinMaxRatio;
        private List<FieldSlideRatioSetting> fieldSlideRatioSettingList;
        private AbnormalValueFilterParameter abnormalValueFilterParameter;
        private decimal sampleDiameter = 16.2M;
        /// <summary>
        /// GenDefault does not assign this, so 100 from this initializer is the value used whenever
        /// the ScaleOfSlideRatio attribute is absent.
        /// </summary>
        private int scaleOfSlideRatio = 100;
        private int minScaleImageSize_pixel = 512;
        private decimal minScaleBeadsArea_pixel = 4.0M;
        /// <summary>
        /// GenDefault replaces this with a fresh array of the same values.
        /// </summary>
        private decimal[] thinningRateSet = new decimal[] { 1, 2, 4, 8 };
        #endregion

        #region "Properties"
        public bool IsFlatFieldCorrectionEnabled
        {
            get { return this.isFlatFieldCorrectionEnabled; }
            set { isFlatFieldCorrectionEnabled = value; }
        }

        public decimal SampleDiameter
        {
            get { return this.sampleDiameter; }
            set { sampleDiameter = value; }
        }

        public NumericSettingItemBase<int> DensityOfFluorescentBeads
        {
            get { return this.densityOfFluorescentBeads; }
            set { densityOfFluorescentBeads = value; }
        }

        public int ScaleOfSlideRatio
        {
            get { return this.scaleOfSlideRatio; }
            set { scaleOfSlideRatio = value; }
        }

        public int MinScaleImageSize_pixel
        {
            get { return this.minScaleImageSize_pixel; }
            set { minScaleImageSize_pixel = value; }
        }

        public decimal MinScaleBeadsArea_pixel
        {
            get { return this.minScaleBeadsArea_pixel; }
            set { minScaleBeadsArea_pixel = value; }
        }

        /// <summary>
        /// The getter hands out the stored array itself, so a caller writing into its elements
        /// changes this instance.
        /// </summary>
        public decimal[] ThinningRateSet
        {
            get { return this.thinningRateSet; }
            set { thinningRateSet = value; }
        }

        public double ThresholdMinMaxRatio
        {
            get { return thresholdMinMaxRatio; }
            set { thresholdMinMaxRatio = value; }
        }

        public List<FieldSlideRatioSetting> FieldSlideRatioSettingList
        {
            get { return fieldSlideRatioSettingList; }
            set { fieldSlideRatioSettingList = value; }
        }

        public AbnormalValueFilterParameter AbnormalValueFilterParameter
        {
            get { return abnormalValueFilterParameter; }
            set { abnormalValueFilterParameter = value; }
        }
        #endregion

        #region "Get XML Element From Instance"
        /// <summary>
        /// Seeding from GenDefault is what gives optional attributes and children their fallback
        /// values when they are missing from the element.
        /// </summary>
        public static FlatFieldCorrectionParameter GetInstance( XElement element )
        {
            FlatFieldCorrectionParameter instance = GenDefault( );
            instance.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return instance;
        }

        /// <summary>
        /// Needs FieldSlideRatioSettingList, DensityOfFluorescentBeads and
        /// AbnormalValueFilterParameter to be non-null; GenDefault and GetInstance both ensure
        /// that. Reading looks children up by name, so the order written here is not needed for
        /// reading back.
        /// </summary>
        public XElement GetElement( )
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement( ns + Element_Name );
            element.SetAttributeValue( ns + "IsFlatFieldCorrectionEnabled", IsFlatFieldCorrectionEnabled );
            element.SetAttributeValue( ns + "ThresholdMinMaxRatio", ThresholdMinMaxRatio );
            element.SetAttributeValue( ns + "SampleDiameter", SampleDiameter );
            element.SetAttributeValue( ns + "ScaleOfSlideRatio", ScaleOfSlideRatio );
            for( int i = 0; i < FieldSlideRatioSettingList.Count; i++ )
            {
                element.Add( FieldSlideRatioSettingList[ i ].GetElement( ) );
            }
            element.Add( DensityOfFluorescentBeads.GetElement( "DensityOfFluorescentBeads" ) );
            element.Add( this.GetEelemenFlatFieldScaleParameter( ) );
            element.Add( this.AbnormalValueFilterParameter.GetElement( ) );
            return element;
        }
        #endregion

        #region "Create Instance From XML Element"
        private void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            // These two attributes are required; casting a missing attribute to bool or double
            // throws ArgumentNullException.
            IsFlatFieldCorrectionEnabled = (bool)element.Attribute( ns + "IsFlatFieldCorrectionEnabled");
            ThresholdMinMaxRatio = (double)element.Attribute( ns + "ThresholdMinMaxRatio");
            // Optional attributes: when absent, the values seeded by GenDefault remain.
            var sampleDiameterAttribute = element.Attribute( ns + "SampleDiameter" );
            if( sampleDiameterAttribute != null )
            {
                SampleDiameter = (decimal)sampleDiameterAttribute;
            }
            var scaleOfSlideRatioAttribute = element.Attribute( ns + "ScaleOfSlideRatio" );
            if( scaleOfSlideRatioAttribute != null )
            {
                ScaleOfSlideRatio = (int)scaleOfSlideRatioAttribute;
            }

            // The bands are replaced as a whole. If the element has no FieldSlideRatioSetting
            // children, the four default bands give way to an empty list, and
            // FieldSlideRatioSetting.GetSlideRatios will then find no band for any lens.
            List<FieldSlideRatioSetting> tempSettingList = new List<FieldSlideRatioSetting>( );
            foreach( XElement item in element.Elements( ns + FieldSlideRatioSetting.Element_Name ) )
            {
                tempSettingList.Add( FieldSlideRatioSetting.GetInstance(item ) );
            }
            FieldSlideRatioSettingList = tempSettingList;

            XElement densityOfFluorescentBeadsElement = element.Element( ns + "DensityOfFluorescentBeads" );
            if( densityOfFluorescentBeadsElement != null )
            {
                DensityOfFluorescentBeads = NumericSettingItemBase<int>.GetInstance( densityOfFluorescentBeadsElement );
            }

            // When this element is present, it replaces the minimum image size, the minimum bead
            // area and the thinning rates together. When it is absent, GenDefault's 512, 4.0 and
            // {1, 2, 4, 8} stay.
            XElement thinningRateSet = element.Element( ns + FlatFieldScaleParameter_Element_Name );
            if( thinningRateSet != null )
            {
                SetValuesFromXElementFlatFieldScaleParameter( thinningRateSet, ns );
            }

            // A missing filter element falls back to a new GenDefault filter, so the property is
            // never left null after loading.
            var afWithinTilingElement = element.Element( ns + "AbnormalValueFilterParameter" );
            if( afWithinTilingElement != null )
            {
                this.AbnormalValueFilterParameter = AbnormalValueFilterParameter.GetInstance( afWithinTilingElement );
            }
            else
            {
                this.AbnormalValueFilterParameter = AbnormalValueFilterParameter.GenDefault();
            }
        }
        #endregion

        #region 子要素取得

        /// <summary>
        /// The attribute names drop the _pixel suffix of the properties;
        /// SetValuesFromXElementFlatFieldScaleParameter reads the same shorter names.
        /// </summary>
        private XElement GetEelemenFlatFieldScaleParameter()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement( ns + FlatFieldScaleParameter_Element_Name );
            element.SetAttributeValue( ns + "MinScaleImageSize", MinScaleImageSize_pixel );
            element.SetAttributeValue( ns + "MinScaleBeadsArea", MinScaleBeadsArea_pixel );
            element.Add( GetElementThinningRateSet() );        

            return element;
        }

        /// <summary>
        /// The element must hold both attributes and a ThinningRateSet child; a missing attribute
        /// makes the cast throw, and a missing child fails inside GetInstanceThinningRateSet.
        /// </summary>
        private void SetValuesFromXElementFlatFieldScaleParameter( XElement element, XNamespace ns )
        {
            MinScaleImageSize_pixel = (int)element.Attribute( ns + "MinScaleImageSize" );
            MinScaleBeadsArea_pixel = (decimal)element.Attribute( ns + "MinScaleBeadsArea" );
            ThinningRateSet = GetInstanceThinningRateSet(element.Element( ns + ThinningRateSet_Element_Name ) );
        }

        private XElement GetElementThinningRateSet()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement( ns + ThinningRateSet_Element_Name );
            for( int i = 0; i < ThinningRateSet.Length; i++ )
            {
                element.Add( new XElement( ns + ThinningRateSetItem_Element_Name, ThinningRateSet[i] ) );

            }
            return element;
        }

        /// <summary>
        /// Reads every child in order, whatever its name. An empty ThinningRateSet yields an empty
        /// array, which replaces the default rates rather than keeping them.
        /// </summary>
        private static decimal[] GetInstanceThinningRateSet(XElement element)
        {
            List<decimal> list = new List<decimal>( );
            foreach( var item in element.Elements() )
            {
                list.Add( ( decimal )item );
            }
            return list.ToArray( );
        }
        #endregion

        #region "Default values method"
        /// <summary>
        /// The default bands run without gaps from 0 to 200. For example, magnification 20 picks
        /// the 10–40 band with four ratios, and 40 picks the 40–100 band with five ratios including
        /// 0. Density Value 32 lies within Minimum 1 and Maximum 1000000.
        /// </summary>
        public static FlatFieldCorrectionParameter GenDefault()
        {
            FlatFieldCorrectionParameter instance = new FlatFieldCorrectionParameter( );

            instance.IsFlatFieldCorrectionEnabled = true;
            instance.ThresholdMinMaxRatio = 0.01;
            instance.SampleDiameter = 16.2M;
            instance.MinScaleImageSize_pixel = 512;
            instance.MinScaleBeadsArea_pixel = 4.0M;
            instance.ThinningRateSet = new decimal[] { 1, 2, 4, 8 };
            instance.DensityOfFluorescentBeads = new NumericSettingItemBase<int>
            {
                Attribute = new ItemAttr
                {
                    Caption = "Density of beads",
                    Name = "BeadsDensity",
                    Unit = "count / mm2",
                    Description = "Beads density for flat field correction."
                },
                Default = 100,
                Value = 32,
                Minimum = 1,
                Maximum = 1000000
            };
            instance.AbnormalValueFilterParameter = AbnormalValueFilterParameter.GenDefault();
            instance.FieldSlideRatioSettingList = new List<FieldSlideRatioSetting>( );
            instance.FieldSlideRatioSettingList.Add( new FieldSlideRatioSetting( )
            {
                LensMagnificationRangeLow = 0,
                LensMagnificationRangeHigh = 10,
                SlideRatios = new List<decimal>( ) { -0.125M, 0.125M }
            } );
            instance.FieldSlideRatioSettingList.Add( new FieldSlideRatioSetting( )
            {
                LensMagnificationRangeLow = 10,
                LensMagnificationRangeHigh = 40,
                SlideRatios = new List<decimal>( ) { -0.5M, -0.25M, 0.25M, 0.5M }
            } );
            instance.FieldSlideRatioSettingList.Add( new FieldSlideRatioSetting( )
            {
                LensMagnificationRangeLow = 40,
                LensMagnificationRangeHigh = 100,
                SlideRatios = new List<decimal>( ) { -0.5M, -0.25M, 0, 0.25M, 0.5M }
            } );
            instance.FieldSlideRatioSettingList.Add( new FieldSlideRatioSetting( )
            {
                LensMagnificationRangeLow = 100,
                LensMagnificationRangeHigh = 200,
                SlideRatios = new List<decimal>( ) { -0.75M, -0.5M, -0.25M, 0.25M, 0.5M, 0.75M }
            } );
            return instance;
        }
        #endregion
    }
}
