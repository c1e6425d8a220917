/*
 * Holds a single camera position number, 1 by default, reads and writes it as a Position
 * attribute, and compares instances by that number.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// Camera Positions class. 
    /// </summary>
    [Serializable]
    public class CameraPosition : IEquatable<CameraPosition>
    {
        public const string Element_Name = "CameraPosition";

        /// <summary>
        /// Camera position. 
        /// </summary>
        private int position = 1;

        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        public static CameraPosition GetInstance(XElement element, XNamespace ns)
        {
            CameraPosition ret = new CameraPosition();
            ret.SetValuesFromXElement(element, ns);
            return ret;
        }
        public XElement GetElement(XNamespace ns)
        {
            XElement ret = new XElement(ns + Element_Name);
            ret.SetAttributeValue(ns + "Position", Position);
            return ret;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The int cast throws if the Position attribute is missing, so CameraParameter uses
            // GenDefault instead when the whole element is absent.
            Position = (int)element.Attribute(ns + "Position");
        }
        public static CameraPosition GenDefault()
        {
            return new CameraPosition
            {
                Position = 1
            };
        }
        public override int GetHashCode()
        {
            // Hashes an anonymous object that holds only Position, so equal positions always give
            // equal hashes.
            return new { Position }.GetHashCode();
        }

        public override Boolean Equals(Object obj)
        {
            return (obj is CameraPosition) && Equals(obj as CameraPosition);
        }

        public Boolean Equals(CameraPosition other)
        {
            // The hash check runs first, and the position comparison then decides the result.
            return this.GetHashCode() == other.GetHashCode()
                && this.position == other.position;
        }

        public override string ToString()
        {
            // Gives the position as plain text, for example "2".
            return string.Format("{0}", Position);
        }
    }
}
