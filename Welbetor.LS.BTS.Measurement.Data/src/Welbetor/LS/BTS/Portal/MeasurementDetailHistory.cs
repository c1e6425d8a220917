/*
 * Keeps an in-memory list of measurement entries, each with a title, a begin time as text and a
 * file path, plus a Changed callback raised through NotifyChanged.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.BTS.Portal
{
    public class MeasurementDetailHistory
    {
        private const string PATH_KEY = "Persistence";
        private const string FILENAME = "MeasurementDetailHistory.xml";
        private const string ELEMENT_ROOT = "MeasurementDetailHistory";
        private const string ELEMENT_ENTRY = "Entry";
        private const string ATTR_MEASUREMENTTITLE = "MeasurementTitle";
        private const string ATTR_BEGINTIME = "BeginTime";
        private const string ATTR_FILEPATH = "FilePath";

        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign or invoke it
        /// directly.
        /// </summary>
        public EventHandler Changed;

        /// <summary>
        /// Returns the live list, so edits made through it change this history without raising
        /// Changed.
        /// </summary>
        public List<HistoryItem> Items { get { return items; } }
        private List<HistoryItem> items = new List<HistoryItem>();

        public class HistoryItem
        {
            public string MeasurementTitle { get; set; }
            public string BeginTime { get; set; }
            public string FilePath { get; set; }
        }

        private void NotifyChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }
}
