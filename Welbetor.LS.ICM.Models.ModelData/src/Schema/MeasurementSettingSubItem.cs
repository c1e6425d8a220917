/*
 * Groups one Z setting with an ordered list of channels and tags the group with a UniqueID taken
 * from a static counter shared by all instances. Create deep-copies the given setting and channels
 * into a new item with a fresh ID. GetInstanceValue and GetElement convert items to and from XML
 * and keep the stored ID. Equality and hashing use UniqueID alone, so clones and reloaded items
 * match their originals.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    public class MeasurementSettingSubItem : ICloneable
    {
        public const string Element_Name = "ImagingSubItem";

        #region フィールド

        /// <summary>
        /// Highest UniqueID issued or loaded so far; constructors increment it and loading raises
        /// it to any larger stored ID.
        /// </summary>
        static int totalInstanceNewCount = 0;

        #endregion

        /// <summary>
        /// Each new instance takes the next counter value; loading from XML then overwrites
        /// UniqueID with the stored one and advances the counter past it.
        /// </summary>
        public MeasurementSettingSubItem()
        {
            totalInstanceNewCount++;
            this.UniqueID = totalInstanceNewCount;
        }

        #region プロパティー

        /// <summary>
        /// プログラム内部的に利用するUniqueID。
        /// </summary>
        public int UniqueID
        {
            get;
            set;
        }

        /// <summary>
        /// シーケンシャル登録リスト中での登録順を取得または設定します。
        /// </summary>
        public int ListID { get; set; }

        public ZSetting ZSetting
        {
            get;
            set;
        }

        /// <summary>
        /// 計測チャンネルのリスト。
        /// </summary>
        public List<Channel> Channels { get; set; }

        #endregion

        #region インスタンスロジック

        public static MeasurementSettingSubItem Create(ZSetting zSetting, List<Channel> channels)
        {
            // Every channel is cloned, so later edits to the caller's list or channels do not
            // reach this item; zSetting and channels must be non-null.
            var result = new MeasurementSettingSubItem()
            {
                ZSetting = (ZSetting)zSetting.Clone()
            };

            var channelList = new List<Channel>();
            foreach (Channel ch in channels)
            {
                channelList.Add((Channel)ch.Clone());
            }
            result.Channels = channelList;
            return result;
        }

        public static Object GetInstanceKey(XElement element)
        {
            // Returns a Well when the element has a Well child, otherwise an Area, otherwise null;
            // when both are present the Well is returned.
            var well = element.Element(ICMSchemaUtil.NS + "Well");
            if (well != null)
                return Well.GetInstance(well);

            var area = element.Element(ICMSchemaUtil.NS + "Area");
            if (area != null)
                return Area.GetInstance(area);

            return null;
        }

        public static MeasurementSettingSubItem GetInstanceValue(XElement element)
        {
            MeasurementSettingSubItem result = new MeasurementSettingSubItem();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + MeasurementSettingSubItem.Element_Name);

            // ZSetting and Channels must be non-null. Channels are written in list order and read
            // back in document order, so their order survives a round trip.
            element.SetAttributeValue(ns + "UniqueID", this.UniqueID);

            element.SetAttributeValue(ns + "ListID", this.ListID);

            element.Add(this.ZSetting.GetElement());

            for (int i = 0; i < Channels.Count; i++)
            {
                element.Add(Channels[i].GetElement());
            }

            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Example: with the counter at 3, the constructor makes it 4. A stored UniqueID of 10
            // then replaces the ID and lifts the counter to 10, so the next new item gets 11. A
            // stored ID of 2 leaves the counter at 4.
            this.UniqueID = (int)element.Attribute(ns + "UniqueID");
            if (this.UniqueID > totalInstanceNewCount)
                totalInstanceNewCount = this.UniqueID;
            this.ListID = (int)element.Attribute(ns + "ListID");
            ZSetting = ZSetting.GetInstance(element.Element(ns + "ZSetting"));
            Channels = new List<Channel>();
            foreach (XElement el in element.Elements(ns + "Channel"))
            {
                Channels.Add(Channel.GetInstance(el));
            }
        }
        #endregion

        #region overrid method

        public override int GetHashCode()
        {
            // Two items with the same UniqueID are equal and hash alike even when their channels
            // differ.
            return this.UniqueID;
        }

        public override bool Equals(object obj)
        {
            if (obj is MeasurementSettingSubItem)
            {
                var another = (MeasurementSettingSubItem)obj;
                return this.UniqueID.Equals(another.UniqueID);
            }
            return false;
        }

        public override string ToString()
        {
            return "UniquID" + UniqueID.ToString() + base.ToString();
        }
        #endregion

        #region ICloneable メンバー

        public object Clone()
        {
            // The clone keeps UniqueID, so it equals the original; ZSetting and each channel are
            // cloned so edits stay separate, and a null ZSetting or Channels stays null.
            var result = this.MemberwiseClone() as MeasurementSettingSubItem;
            result.ZSetting = this.ZSetting == null ? null : this.ZSetting.Clone() as ZSetting;
            if (this.Channels != null)
            {
                result.Channels = new List<Channel>();
                foreach (Channel val in this.Channels)
                {
                    result.Channels.Add(val.Clone() as Channel);
                }
            }
            return result;
        }
        #endregion
    }
}
