/*
 * Holds two integer min/max ranges, one for GAIN and one for RECLEN, and converts them to and from
 * one XML element in the schema namespace. GetInstance reads the two children named GAINLimit and
 * RECLENLimit into the ranges, and GetElement writes them back under the same names. GenDefault
 * supplies the ranges used when no file values exist.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class AutoFocusParameterLimit
    {
        #region "XML Element Name"
        public const string Element_Name = "AutoFocusParameterLimit";
        #endregion

        #region "Fields"
        private MinMax<int> gainLimit;
        private MinMax<int> reclenLimit;
        #endregion

        #region "Properties"
        public MinMax<int> GAINLimit
        {
            get { return this.gainLimit; }
            set { gainLimit = value; }
        }

        public MinMax<int> RECLENLimit
        {
            get { return this.reclenLimit; }
            set { reclenLimit = value; }
        }
        #endregion

        #region "Get XML Element From Instance"
        /// <summary>
        /// Starts from a plain new instance rather than GenDefault, so neither range has a fallback
        /// here; both come only from the child elements.
        /// </summary>
        public static AutoFocusParameterLimit GetInstance( XElement element )
        {
            AutoFocusParameterLimit instance = new AutoFocusParameterLimit( );
            instance.SetValuesFromXElement( element, ICMSchemaUtil.NS );
            return instance;
        }

        /// <summary>
        /// Both ranges must be set before this runs, because GetElement is called on each one
        /// directly; an instance made with the constructor alone has neither.
        /// </summary>
        public XElement GetElement( )
        {
            XElement element = new XElement( ICMSchemaUtil.NS + Element_Name );
            element.Add( GAINLimit.GetElement( "GAINLimit" ) );
            element.Add( RECLENLimit.GetElement( "RECLENLimit" ) );

            return element;
        }
        #endregion

        #region "Create Instance From XML Element"
        private void SetValuesFromXElement( XElement element, XNamespace ns )
        {
            GAINLimit = MinMax<int>.GetInstance( element.Element( ns + "GAINLimit" ) );
            RECLENLimit = MinMax<int>.GetInstance( element.Element( ns + "RECLENLimit" ) );
        }
        #endregion

        #region "Default values method"
        /// <summary>
        /// Default ranges: GAIN 0 to 3 and RECLEN 500 to 12000.
        /// </summary>
        public static AutoFocusParameterLimit GenDefault()
        {
            AutoFocusParameterLimit instance = new AutoFocusParameterLimit
            {
                GAINLimit = new MinMax<int>
                {
                    Min = 0,
                    Max = 3
                },
                RECLENLimit = new MinMax<int>
                {
                    Min = 500,
                    Max = 12000
                }
            };
            return instance;
        }
        #endregion
    }
}
