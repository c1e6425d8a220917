using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
	/// <summary>
	/// Defines the timelapse acquisition action.
	/// </summary>
	public class Timelapse : IXmlDataSerializable
	{
		/// <summary>
		/// XML element name
		/// </summary>
		public static readonly XName ELEMENT_NAME = XmlUtil.NS + "Timelapse";

		/// <summary>
		/// List of the Timeline
		/// </summary>
		private List<Timeline> _Timeline = new List<Timeline>();

		/// <summary>
		/// Constructor
		/// </summary>
		public Timelapse()
		{
		}

		public List<Timeline> Timeline { get { return _Timeline; } }

        #region Serialize

        /// <summary>
        /// Serializes  this object to XML
        /// </summary>
        /// <returns></returns>
        public XElement SerializeToXml()
        {
            XElement element = new XElement(ELEMENT_NAME);
            foreach (Timeline t in Timeline)
            {
                element.Add(t.SerializeToXml());
            }
            return element;
        }
        #endregion

        #region Deserialize
        /// <summary>
        /// Deserializes this object from XML
        /// </summary>
        /// <param name="element"></param>
        public void DeserializeFromXml(XElement element)
        {
            // Clearing first makes deserialization replace the timelines, not add to them. A null
            // element throws only after the list is cleared.
            _Timeline.Clear();
            // The type is fully qualified because the Timeline property hides the type name inside
            // this class.
            foreach (var ee in element.Elements(Welbetor.LS.BTS.Measurement.Data.Timeline.ELEMENT_NAME))
            {
                Timeline t = new Timeline();
                t.DeserializeFromXml(ee);
                _Timeline.Add(t);
            }
        }
        #endregion


        /// <summary>
        /// Find Timeline by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns>Return Timeline if found, otherwise null.</returns>
        public Timeline Find(string name)
        {
            foreach (Timeline t in Timeline)
            {
                // Uses ordinal comparison, and the first match wins when names repeat.
                if (t.Name == name)
                {
                    return t;
                }
            }
            return null;
        }

        public List<Timeline.Segment> GetTimePoints()
        {
            List<Timeline.Segment> timelines = new List<Timeline.Segment>();
            foreach (Timeline e in this.Timeline)
            {
                // Each timeline merges its segments into the shared list, in list order.
                e.MergeWith(timelines);
            }
            return timelines;
        }
    }
}
