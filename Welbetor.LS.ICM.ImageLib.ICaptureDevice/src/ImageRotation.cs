/*
 * Describes a rotation in degrees plus horizontal and vertical flips. It converts to and from
 * System.Drawing.RotateFlipType by building or scanning that enum's member names. It reads and
 * writes the values as XML attributes, and equality compares the rotation and both flips.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
    /// <summary>
    /// Rotate image.
    /// </summary>
    [Serializable]
    public class ImageRotation : IEquatable<ImageRotation>
    {
        public const string Element_Name = "ImageRotation";
        private int rotation ;
        private bool horizontalFrip ;
        private bool verticalFrip;

        public static ImageRotation NoRotation
        {
            // Returns a new instance on each read, so a caller that changes the result does not
            // affect other callers.
            get{ return new ImageRotation()
            {
                Rotation = 0,
                HorizontalFrip = false,
                VerticalFrip = false
            };
            }
           	
        }
        public int Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public bool HorizontalFrip
        {
            get { return	horizontalFrip; }
		    set	{ horizontalFrip = value;} 
        }

        public bool VerticalFrip
        {
            get { return	verticalFrip; }
		    set	{ verticalFrip = value;} 
        }

        public static ImageRotation CreateImageRotation(RotateFlipType rotateFlipType)
        {
            var ret = new ImageRotation();
            ret.FromRotateFlipType(rotateFlipType);
            return ret;
        }

        public RotateFlipType ToRotateFlipType()
        {
            // Builds the enum name piece by piece: Rotation 90 with only HorizontalFrip gives
            // "Rotate90FlipX", Rotation 0 with both flips gives "RotateNoneFlipXY", and no flips
            // give "RotateNoneFlipNone". Rotation must be 0, 90, 180 or 270; any other value forms
            // a name that Enum.Parse rejects with ArgumentException.
            var rotateFlipTypeString = Rotation == 0 ? "RotateNone" : "Rotate" + Rotation.ToString();
            rotateFlipTypeString += "Flip";
            rotateFlipTypeString = HorizontalFrip ? rotateFlipTypeString + "X" : rotateFlipTypeString;
            rotateFlipTypeString = VerticalFrip ? rotateFlipTypeString + "Y" : rotateFlipTypeString;
            if (!HorizontalFrip && !VerticalFrip) rotateFlipTypeString += "None";
            return (RotateFlipType)Enum.Parse(typeof(RotateFlipType), rotateFlipTypeString);
        }

        public void FromRotateFlipType(RotateFlipType rotateFlipType)
        {
            var rotateFlipTypeString = rotateFlipType.ToString();
            // Scans the member name; for example, "Rotate270FlipXY" sets Rotation to 270 and turns
            // both flips on below.
            if (rotateFlipTypeString.Contains("RotateNone"))
            {
                Rotation = 0;
            }
            else if(rotateFlipTypeString.Contains("Rotate90"))
            {
                Rotation = 90;
            }
            else if (rotateFlipTypeString.Contains("Rotate180"))
            {
                Rotation = 180;
            }
            else if (rotateFlipTypeString.Contains("Rotate270"))
            {
                Rotation = 270;
            }
            // Flips are only ever set to true here, so an instance that already has a flip keeps
            // it. CreateImageRotation starts from a new instance, whose flips are both false.
            if (rotateFlipTypeString.Contains("X"))
            {
                HorizontalFrip = true;
            }
            if (rotateFlipTypeString.Contains("Y"))
            {
                VerticalFrip = true;
            }
        }

        public static ImageRotation GetInstance(XElement element, XNamespace ns)
        {
            ImageRotation ret = new ImageRotation();
            ret.SetValuesFromXElement(element, ns);
            return ret;
        }
        public XElement GetElement(XNamespace ns)
        {
            XElement ret = new XElement(ns + Element_Name);
            ret.SetAttributeValue(ns + "Rotation", Rotation);
            ret.SetAttributeValue(ns + "HorizontalFrip", HorizontalFrip);
            ret.SetAttributeValue(ns + "VerticalFrip", VerticalFrip);
            return ret;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // All three attributes are required; the casts throw if any is missing or cannot be
            // parsed.
            Rotation = (int)element.Attribute(ns + "Rotation");
            HorizontalFrip = (bool)element.Attribute(ns + "HorizontalFrip");
            VerticalFrip = (bool)element.Attribute(ns + "VerticalFrip");
        }
        public static ImageRotation GenDefault()
        {
            return new ImageRotation
            {
                Rotation = 0,
                VerticalFrip = false,
                HorizontalFrip = false,
            };
        }


        public override int GetHashCode()
        {
            // The shift binds tighter than XOR, so each flip's hash (1 when true, 0 when false)
            // lands on its own bit above the rotation value: Rotation 90 with HorizontalFrip true
            // gives 90 ^ (1 << 22) = 4194394.
            return Rotation.GetHashCode()
                ^ HorizontalFrip.GetHashCode() << 22
                ^ VerticalFrip.GetHashCode() << 24;
        }

        public override Boolean Equals(Object obj)
        {
            return (obj is ImageRotation) && Equals(obj as ImageRotation);
        }

        public Boolean Equals(ImageRotation other)
        {
            // The hash check is only a shortcut; the three field comparisons decide the result.
            return this.GetHashCode() == other.GetHashCode() 
                && this.rotation == other.rotation
                && this.verticalFrip == other.verticalFrip
                && this.horizontalFrip == other.horizontalFrip;
        }
    }
}
