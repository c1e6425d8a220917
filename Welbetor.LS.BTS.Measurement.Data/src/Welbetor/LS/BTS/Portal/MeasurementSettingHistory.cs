/*
 * Keeps an in-memory list of setting-file entries, each a file name with an application, plus a
 * Changed callback raised through NotifyChanged.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.BTS.Portal
{
    public class MeasurementSettingHistory
    {
        private const string PATH_KEY = "Persistence";
        private const string FILENAME = "MeasurementSettingHistory.xml";
        private const string ELEMENT_ROOT = "MeasurementSettingHistory";
        private const string ELEMENT_ENTRY = "Entry";
        private const string ATTR_FILENAME = "FileName";
        private const string ATTR_APPLICATION = "Application";

        /// <summary>
        /// A public delegate field rather than an event, so callers can replace or invoke it
        /// directly.
        /// </summary>
        public EventHandler Changed;

        /// <summary>
        /// Exposes the list itself, so additions made through it do not raise Changed.
        /// </summary>
        public List<HistoryItem> Items { get { return items; } }
        private List<HistoryItem> items = new List<HistoryItem>();

        public class HistoryItem
        {
            public string FileName { get; set; }
            public string Application { get; set; }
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
