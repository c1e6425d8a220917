/*
 * Stores an image rotation in degrees plus horizontal and vertical flip flags, converts them to
 * and from System.Drawing.RotateFlipType by building and reading that enum's member names, and
 * writes them as XML attributes.
 */
using System.Xml.Linq;
using System;
using System.Drawing;

namespace Welbetor.LS.ICM.ImageLib.ICaptureDevice
{
	[Serializable]
	public class ImageRotation
	{
		public const string Element_Name = "ImageRotation";
		private int rotation;
		private bool horizontalFrip;
		private bool verticalFrip;

		/// <summary>
		/// NoRotation and GenDefault build a new instance on each call, so changing a returned
		/// object does not affect later ones.
		/// </summary>
		public static ImageRotation NoRotation
		{
			get
			{
				var rot = new ImageRotation { Rotation = 0, HorizontalFrip = false, VerticalFrip = false };
				return rot;
			}
		}

		public int Rotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		public bool HorizontalFrip
		{
			get { return horizontalFrip; }
			set { horizontalFrip = value; }
		}

		public bool VerticalFrip
		{
			get { return verticalFrip; }
			set { verticalFrip = value; }
		}

		public static ImageRotation CreateImageRotation(RotateFlipType rotateFlipType)
		{
			var rot = new ImageRotation();
			rot.FromRotateFlipType(rotateFlipType);
			return rot;
		}

		public RotateFlipType ToRotateFlipType()
		{
			// The name is built piece by piece: Rotation 90 with only HorizontalFrip gives
			// Rotate90FlipX, both flips give FlipXY, and neither gives FlipNone. Rotation must be
			// 0, 90, 180 or 270, otherwise Enum.Parse finds no such member and throws.
			var type = (Rotation == 0 ? "RotateNone" : "Rotate" + Rotation) + "Flip";
			type = HorizontalFrip ? type + "X" : type;
			type = VerticalFrip ? type + "Y" : type;
			if (!HorizontalFrip && !VerticalFrip)
			{
				type = type + "None";
			}
			return (RotateFlipType)Enum.Parse(typeof(RotateFlipType), type);
		}

		public void FromRotateFlipType(RotateFlipType rotateFlipType)
		{
			// RotateFlipType gives each value several names, and this reads whichever name
			// ToString returns; all names of one value describe the same transform. Flags are only
			// ever set to true here, so an instance that already has a flip keeps it.
			var name = rotateFlipType.ToString();
			if (name.Contains("RotateNone"))
			{
				Rotation = 0;
			}
			else if (name.Contains("Rotate90"))
			{
				Rotation = 90;
			}
			else if (name.Contains("Rotate180"))
			{
				Rotation = 180;
			}
			else if (name.Contains("Rotate270"))
			{
				Rotation = 270;
			}

			if (name.Contains("X"))
			{
				HorizontalFrip = true;
			}

			if (name.Contains("Y"))
			{
				VerticalFrip = true;
			}
		}

		#region XML I/O

		public static ImageRotation GetInstance(XElement element, XNamespace ns)
		{
			var target = new ImageRotation();
			target.SetValuesFromXElement(element, ns);
			return target;
		}
		public XElement GetElement(XNamespace ns)
		{
			var element = new XElement(ns + Element_Name);
			element.SetAttributeValue(ns + "Rotation", Rotation);
			element.SetAttributeValue(ns + "HorizontalFrip", HorizontalFrip);
			element.SetAttributeValue(ns + "VerticalFrip", VerticalFrip);
			return element;
		}

		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
			// The casts throw when an attribute is missing, so all three attributes are required.
			Rotation = (int)element.Attribute(ns + "Rotation");
			HorizontalFrip = (bool)element.Attribute(ns + "HorizontalFrip");
			VerticalFrip = (bool)element.Attribute(ns + "VerticalFrip");
		}
		#endregion

		public static ImageRotation GenDefault()
		{
			return new ImageRotation { Rotation = 0, VerticalFrip = false, HorizontalFrip = false };
		}
	}
}
