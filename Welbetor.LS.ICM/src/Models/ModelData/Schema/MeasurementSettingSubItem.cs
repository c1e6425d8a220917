/*
 * Stores one imaging sub-item, a Z setting plus a list of channels, with an integer UniqueID that
 * alone decides Equals and GetHashCode. The ID comes from a static counter shared by all
 * instances: construction increments it, and loading raises it to the largest ID read, so items
 * created after a load get higher numbers. GetInstanceKey and GetInstanceValue read the Well or
 * Area key and the sub-item value from XML elements. GetElement writes the value back under the
 * ImagingSubItem tag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	public class MeasurementSettingSubItem : ICloneable
	{
        public const string Element_Name = "ImagingSubItem";
        /// <summary>
        /// Three constructions give IDs 1, 2 and 3 and leave the counter at 3.
        /// </summary>
        private static int totalInstanceNewCount = 0;

		public int UniqueID { get; set; }
		public int ListID { get; set; }
		public ZSetting ZSetting { get; set; }
		public List<Channel> Channels { get; set; }

		public MeasurementSettingSubItem() 
		{
            MeasurementSettingSubItem.totalInstanceNewCount++;
            UniqueID = MeasurementSettingSubItem.totalInstanceNewCount;
		}

		public static MeasurementSettingSubItem Create(
            ZSetting zSetting,
			List<Channel> channels)
		{
			// Create copies the given Z setting and every channel, so later changes to the
			// caller's objects do not reach the item. Both arguments must be non-null.
			MeasurementSettingSubItem instance = new MeasurementSettingSubItem()
            {
                ZSetting = zSetting.Clone() as ZSetting
			};

			List<Channel> channels1 = new List<Channel>();
            foreach (Channel item in channels)
            {
                channels1.Add(item.Clone() as Channel);
            }
            instance.Channels = channels1;

            return instance;
		}

		public static object GetInstanceKey(XElement element)
		{
            // Returns a Well when the element has a Well child, otherwise an Area, otherwise null.
            // A Well wins when both children are present.
            XElement wellElement = element.Element(ICMSchemaUtil.NS + "Well");
            if (wellElement != null)
            {
                return Well.GetInstance(wellElement);
            }

            XElement areaElement = element.Element(ICMSchemaUtil.NS + "Area");
            if (areaElement != null)
            {
                return Area.GetInstance(areaElement);
            }

            return null;
		}

        public static MeasurementSettingSubItem GetInstanceValue(XElement element)
        {
            MeasurementSettingSubItem instance = new MeasurementSettingSubItem();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        // Common.
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
                
            element.SetAttributeValue(ns + "UniqueID", this.UniqueID);
            element.SetAttributeValue(ns + "ListID", this.ListID);
            // ZSetting and Channels must both be set before writing, since neither is checked for
            // null.
            element.Add(this.ZSetting.GetElement());

            for (int i = 0; i < this.Channels.Count; i++)
            {
                element.Add(this.Channels[i].GetElement());
            }

            return element;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // UniqueID and ListID are required attributes, because the int cast of a missing
            // attribute throws.
            this.UniqueID = (int)element.Attribute(ns + "UniqueID");
            // Example: with the counter at 3, constructing this item made it 4 and assigned 4. The
            // file's ID 9 then replaces that and lifts the counter to 9, so the next new item gets
            // 10. A lower ID from the file leaves the counter as it is.
            if (this.UniqueID > MeasurementSettingSubItem.totalInstanceNewCount)
                MeasurementSettingSubItem.totalInstanceNewCount = this.UniqueID;
            this.ListID = (int)element.Attribute(ns + "ListID");
            this.ZSetting = ZSetting.GetInstance(element.Element(ns + "ZSetting"));

            this.Channels = new List<Channel>();
            // Only children named Channel are read, in document order.
            foreach (XElement channelElement in element.Elements(ns + "Channel"))
                this.Channels.Add(Channel.GetInstance(channelElement));
        }

        public override int  GetHashCode()
        {
 	        return this.UniqueID;
        }

        /// <summary>
        /// Two items with different settings but the same UniqueID count as equal, including as
        /// keys in a dictionary or hash set.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is MeasurementSettingSubItem)
            {
                MeasurementSettingSubItem rhs = (MeasurementSettingSubItem)obj;
                return UniqueID.Equals(rhs.UniqueID);
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            return "UniquID" + this.UniqueID.ToString() + base.ToString();
        }


		#region ICloneable メンバ

		public object Clone()
		{
            // MemberwiseClone keeps the UniqueID and does not touch the counter, so a clone equals
            // its original. ZSetting and the channel list are copied deeply.
            MeasurementSettingSubItem clone = this.MemberwiseClone() as MeasurementSettingSubItem;
            clone.ZSetting = this.ZSetting == null ? null : this.ZSetting.Clone() as ZSetting;
            if (this.Channels != null)
            {
                clone.Channels = new List<Channel>();
                foreach (Channel item in this.Channels)
                {
                    clone.Channels.Add(item.Clone() as Channel);
                }
            }
            return clone;
		}

		#endregion
	}
}
