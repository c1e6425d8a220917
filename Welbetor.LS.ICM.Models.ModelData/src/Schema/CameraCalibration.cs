/*
 * Holds one camera's calibration: an integer position and an X/Y image shift, stored as a data
 * model. GetElement writes the three values as attributes in the ICMSchemaUtil.NS namespace, and
 * GetInstance reads them back from that same namespace, so the output of one can be parsed by the
 * other. Equality and hashing look only at the position, so a calibration acts as a key for its
 * camera.
 */
using System;

using System.Xml.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class CameraCalibration: IEquatable<CameraCalibration>, ICloneable
    {
        public const String Element_Name = "CameraCalibration";

        private Int32 position;
        private Int32 imageShiftX;
        private Int32 imageShiftY;

        public Int32 Position { get { return position; } set { position = value; } }
        public Int32 ImageShiftX { get { return imageShiftX; } set { imageShiftX = value; } }
        public Int32 ImageShiftY { get { return imageShiftY; } set { imageShiftY = value; } }
        /// <summary>
        /// Builds a fresh instance and fills it through SetValuesFromXElement, so every field comes
        /// from the element.
        /// </summary>
        public static CameraCalibration GetInstance(XElement element)
        {
            CameraCalibration calibration = new CameraCalibration();
            calibration.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return calibration;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement calibrationTag = new XElement(ns + Element_Name);

            calibrationTag.SetAttributeValue(ns + "Position", Position);
            calibrationTag.SetAttributeValue(ns + "ImageShiftX", ImageShiftX);
            calibrationTag.SetAttributeValue(ns + "ImageShiftY", ImageShiftY);
            return calibrationTag;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // The explicit Int32 conversion of an XAttribute throws if the attribute is missing or
            // its text is not an integer.
            this.Position = (Int32)element.Attribute(ns + "Position");
            this.ImageShiftX = (Int32)element.Attribute(ns + "ImageShiftX");
            this.ImageShiftY = (Int32)element.Attribute(ns + "ImageShiftY");
        }

        public override int GetHashCode()
        {
            return Position.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj is CameraCalibration) ? this.Equals(obj as CameraCalibration) : false;
        }

        /// <summary>
        /// Only position is compared, so position 2 with shift (5,0) equals position 2 with shift
        /// (0,0); GetHashCode uses the same field to stay consistent.
        /// </summary>
        public Boolean Equals(CameraCalibration other)
        {
            return other != null && this.position == other.position;
        }

        /// <summary>
        /// All fields are value types, so the shallow copy shares no state with the original.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone() as CameraCalibration;
        }

        /// <summary>
        /// With the default index this yields position 1 with zero shift.
        /// </summary>
        public static CameraCalibration GenDefault(Int32 index = 1)
        {
            CameraCalibration calibration = new CameraCalibration();
            calibration.Position = index;
            calibration.ImageShiftX = 0;
            calibration.ImageShiftY = 0;
            return calibration;
        }
    }
}
