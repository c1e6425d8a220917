/*
 * Describes one band of objective lens magnification and the decimal slide ratios used within it,
 * and converts that band to and from XML. The bounds are stored as attributes and the ratios as
 * Value children of a SlideRatios element. GetSlideRatios takes a list of bands and picks the one
 * that holds a given lens's magnification. FlatFieldCorrectionParameter keeps the list of bands
 * that this lookup searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class FieldSlideRatioSetting
    {
        #region "XML Element Name"
        public const string Element_Name = "FieldSlideRatioSetting";
        public const string SlideRatios_Element_Name = "SlideRatios";
        public const string SlideRatiosItem_Element_Name = "Value";
        #endregion

        #region "Fields"
        private int lensMagnificationRangeLow;
        private int lensMagnificationRangeHigh;
        private List<decimal> slideRatios;
        #endregion

        #region "Properties"
        public int LensMagnificationRangeLow
        {
            get { return this.lensMagnificationRangeLow; }
            set { lensMagnificationRangeLow = value; }
        }

        public int LensMagnificationRangeHigh
        {
            get { return this.lensMagnificationRangeHigh; }
            set { lensMagnificationRangeHigh = value; }
        }

        public List<decimal> SlideRatios
        {
            get { return this.slideRatios; }
            set { slideRatios = value; }
        }
        #endregion

        /// <summary>
        /// Bands are half-open, with the low bound included and the high bound excluded. With the
        /// default bands, magnification 10 falls in 10–40 rather than 0–10, and 40 falls in 40–100.
        /// SingleOrDefault returns null when no band holds the magnification; for example 200
        /// matches nothing, because the top default band ends at 200. It throws
        /// InvalidOperationException when two bands overlap at that magnification.
        /// </summary>
        public static FieldSlideRatioSetting GetSlideRatios( ObjectiveLens lens, List<FieldSlideRatioSetting> fieldSlideRatioSettingList )
        {
            var lensMag = lens.Magnification;
            return fieldSlideRatioSettingList.Where( item => ( decimal )(item.LensMagnificationRangeLow ) <= lensMag &&
                    (lensMag < item.LensMagnificationRangeHigh )).SingleOrDefault( );
        }

        #region "Get XML Element From Instance"
        /// <summary>
        /// Starts from a plain constructor, so every value comes from the element; there are no
        /// defaults to fall back on.
        /// </summary>
        public static FieldSlideRatioSetting GetInstance( XElement element )
        {
            FieldSlideRatioSetting instance = new FieldSlideRatioSetting( );
            instance.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return instance;
        }

        /// <summary>
        /// The bounds are written as attributes under the schema namespace, and
        /// SetValuesFromXElement reads the same namespaced names, so the two directions match.
        /// </summary>
        public XElement GetElement( )
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement( ns + Element_Name );
            element.SetAttributeValue( ns + "LensMagnificationRangeLow", LensMagnificationRangeLow );
            element.SetAttributeValue( ns + "LensMagnificationRangeHigh", LensMagnificationRangeHigh );
            element.Add( GetElementSlideRatios() );
            return element;
        }
        #endregion

        #region "Create Instance From XML Element"
        private void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            // Casting an XAttribute to int throws ArgumentNullException when the attribute is
            // missing, so both bounds are required.
            LensMagnificationRangeLow = (int)element.Attribute( ns + "LensMagnificationRangeLow" );
            LensMagnificationRangeHigh = (int)element.Attribute( ns + "LensMagnificationRangeHigh" );
            SlideRatios = GetInstanceSlideRatios( element.Element( ns + SlideRatios_Element_Name ) );
        }
        #endregion

        #region 子要素取得

        /// <summary>
        /// Writes the ratios in list order; SlideRatios must not be null.
        /// </summary>
        private XElement GetElementSlideRatios()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement( ns + SlideRatios_Element_Name );
            for( int i = 0 ; i < SlideRatios.Count ; i++ )
            {
                element.Add( new XElement( ns + SlideRatiosItem_Element_Name, SlideRatios[i] ) );

            }
            return element;
        }

        /// <summary>
        /// Reads every child in document order, whatever its name, and converts its text to
        /// decimal. An empty SlideRatios element gives an empty list. Text that is not a number
        /// throws FormatException, and the SlideRatios element itself must exist.
        /// </summary>
        private static List<decimal> GetInstanceSlideRatios( XElement element )
        {
            List<decimal> list = new List<decimal>( );
            foreach( var item in element.Elements( ) )
            {
                list.Add( ( decimal )item );
            }
            return list;
        }
        #endregion
    }
}
