/*
 * Fixes the coordinate type to decimal and adds a shared zero value.
 */
using System;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    [Serializable]
    public class Coord : Coord<decimal>
    {
        public static readonly Coord Zero = new Coord() { X = (decimal)0, Y = (decimal)0 };

        public Coord() : base() { }

        /// <summary>
        /// Hides the base factory so that the result is typed as Coord rather than
        /// Coord&lt;decimal&gt;.
        /// </summary>
        public static new Coord GetInstance(System.Xml.Linq.XElement element)
        {
            Coord instance = new Coord();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
    }
}
