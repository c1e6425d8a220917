/*
 * Holds a pinhole disk and its rotation speed and maps them to a PinholeDiskSetting element, with
 * Speed as an attribute and the disk as an optional child element.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// ピンホールディスク情報
	/// </summary>
	[Serializable]
	public class PinholeDiskSetting : ICloneable
	{
		public const string Element_Name = "PinholeDiskSetting";

		private PinholeDisk pinholeDisk;
		/// <summary>
		/// 5000 holds only for objects built in code. Reading replaces it from the required Speed
		/// attribute, and a missing attribute makes the int cast throw.
		/// </summary>
		private int speed = 5000;


		/// <summary>
		/// ピンホールディスク情報
		/// </summary>
		public PinholeDisk PinholeDisk
		{
			get {return pinholeDisk;}
			set {pinholeDisk = value;}
		}

		/// <summary>
		/// ディスクの回転速度.
		/// </summary>
		public int Speed
		{
			get {return speed;}
			set {speed = value;}
		}

		public static PinholeDiskSetting GetInstance(XElement element)
		{
			PinholeDiskSetting instance = new PinholeDiskSetting();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
		}
        public XElement GetElement()
		{
			XNamespace ns = ICMSchemaUtil.NS;
			XElement element = new XElement(ns + Element_Name);
				
            element.SetAttributeValue(ns + "Speed", this.Speed);
            // No PinholeDisk child is written when the disk is null, and reading leaves the disk
            // null when that child is missing.
            if (this.PinholeDisk != null)
                element.Add(this.PinholeDisk.GetElement()); 

			return element;
		}
		private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
            this.Speed = (int)element.Attribute(ns + "Speed");

            XElement pinholeDiskElement = element.Element(ns + "PinholeDisk");
            if (pinholeDiskElement != null)
                this.PinholeDisk = PinholeDisk.GetInstance(pinholeDiskElement);
		}
 
		#region ICloneable メンバ

		public object Clone()
		{
            // Speed comes over with MemberwiseClone, and the disk is cloned so that the copy does
            // not share it.
            PinholeDiskSetting clone = this.MemberwiseClone() as PinholeDiskSetting;
            clone.PinholeDisk = this.PinholeDisk == null ? null : this.PinholeDisk.Clone() as PinholeDisk;
			return clone;
		}

		#endregion
	}
}
