/*
 * Pairs a firmware command header with an array of per-channel ChVal slots whose Value strings
 * start empty. The constructors decide how the slots are numbered. Under XML serialization,
 * CmdHeader, Type and each slot's Ch are written as attributes, while the Ch0 shortcut is left
 * out.
 */
namespace Welbetor.LS.ICM.Model.Models
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class FirmQueryItem
    {
        public FirmQueryItem() { }
        public FirmQueryItem(string header)
        {
            this.CmdHeader = header;
            this.ChVals = new ChVal[] { new ChVal() { Ch = 0} };
        }
        public FirmQueryItem(string header, int ch)
        {
            this.CmdHeader = header;
            // A ch of 0 still gives one slot, numbered 1, not 0. A negative ch reaches the array
            // size and throws OverflowException.
            int slotCount = ch == 0 ? 1 : ch;
            this.ChVals = new ChVal[slotCount];

            for (int i = 0; i < slotCount; i++)
            {
                this.ChVals[i] = new ChVal() { Ch = i + 1 };
            }
        }
        public FirmQueryItem(string header, List<Enum> itemList)
        {
            this.CmdHeader = header;
            var itemNum = itemList.Count;

            this.ChVals = new ChVal[itemNum];
            for (int i = 0; i < itemNum; i++)
            {
                // Convert.ToInt32 on an enum gives its underlying number, so slot numbers follow
                // the enum values in list order. An empty list gives a zero-length array, and Ch0
                // then throws.
                this.ChVals[i] = new ChVal() { Ch = Convert.ToInt32(itemList[i]) };
            }
        }

        [System.Xml.Serialization.XmlAttribute] public string CmdHeader { get; set; }

        [System.Xml.Serialization.XmlAttribute] public string Type { get; set; }

        public ChVal[] ChVals { get; set; }

        /// <summary>
        /// Returns the first slot whatever its Ch number is, which can be 0 or 1 depending on the
        /// constructor.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] public ChVal Ch0 { get { return this.ChVals[0]; } }

        public string Description { get; set; }

        public override string ToString()
        {
            return this.CmdHeader + ", " + this.Type + ", " + this.Description;
        }
    }

    [Serializable]
    public class ChVal
    {
        [System.Xml.Serialization.XmlAttribute] public int Ch { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            return string.Format("Ch:{0}, Value:{1}", this.Ch, this.Value);
        }
    }
}
