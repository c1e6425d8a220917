using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Schema;

using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// Occurs when the file does not conform to the schema.
    /// </summary>
    public class InvalidMeasurementSettingException : Exception
    {
        /// <summary>
        /// パラメータ無しコンストラクタ
        /// </summary>
        public InvalidMeasurementSettingException() { }

        /// <summary>
        /// Messages is not set by this constructor. Validate fills it after construction with every
        /// error found.
        /// </summary>
        public InvalidMeasurementSettingException(string message) : base(message) { }

        /// <summary>
        /// メッセージのリスト
        /// </summary>
        public List<string> Messages { get; set; }
    }

    /// <summary>
    /// Serializes and deserializes the Measurement Setting file
    /// </summary>
    public class MeasurementSetting : DependencyObject, IXmlDataSerializable
    {
        #region format
        /// <summary>
        /// Measurement Setting file extension “.mes”
        /// </summary>
        public const string FILE_EXTENSION = ".mes";
        
        /// <summary>
        /// Key name of the Measurement Setting element
        /// </summary>
        private const string PATH_KEY = "MeasurementSetting";

        /// <summary>
        /// Current version of the measurement setting data format
        /// </summary>
        private static readonly decimal CURRENT_VERSION = 1.0M;
        /// <summary>
        /// Specifies the default column number.
        /// </summary>
        private const int DEFAULT_COLUMNS = 12;
        /// <summary>
        /// Specifies the default row number.
        /// </summary>
        private const int DEFAULT_ROWS = 8;
        /// <summary>
        /// XML element name of this object.
        /// </summary>
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + PATH_KEY;

        /// <summary>
        /// Version of the measurement setting data format
        /// </summary>
        private decimal _Version = 1.0M;
        /// <summary>
        /// Product ID of the device
        /// </summary>
        private int _ProductID = 0;
        /// <summary>
        /// Name of application used to obtain image
        /// </summary>
        private string _Application = null;
        /// <summary>
        /// Specifies how many columns of wells in the plate.
        /// </summary>
        private int _Columns = DEFAULT_COLUMNS;
        /// <summary>
        /// Specifies how many rows of wells in the plate.
        /// </summary>
        private int _Rows = DEFAULT_ROWS;

        /// <summary>
        /// Timelapse
        /// </summary>
        private Timelapse _Timelapse = new Timelapse();
        /// <summary>
        /// List of the Light sources
        /// </summary>
        private LightSourceList _LightSourceList = new LightSourceList();
        /// <summary>
        /// List of the Channels
        /// </summary>
        private ChannelList _ChannelList = new ChannelList();
        #endregion

        #region get/set
        public decimal Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public int ProductID
        {
            get { return _ProductID; }
            set { _ProductID = value; }
        }

        public string Application
        {
            get { return _Application; }
            set { _Application = value; }
        }

        public int Columns
        {
            get { return _Columns; }
            set { _Columns = value; }
        }

        public int Rows
        {
            get { return _Rows; }
            set { _Rows = value; }
        }

        public Timelapse Timelapse
        {
            get { return _Timelapse; }
        }

        public LightSourceList LightSourceList
        {
            get { return _LightSourceList; }
        }

        public ChannelList ChannelList
        {
            get { return _ChannelList; }
        }
        #endregion
        #region Serialize/Deserialize

        /// <summary>
        /// Serializes  this object to XML
        /// </summary>
        /// <returns></returns>
        public XElement SerializeToXml()
        {
            var ns = XmlUtil.NS;
            XElement element = new XElement(ELEMENT_NAME,
                new XAttribute(ns + "Version", _Version),
                new XAttribute(ns + "ProductID", _ProductID),
                new XAttribute(ns + "Application", _Application ?? string.Empty),
                new XAttribute(ns + "Columns", _Columns),
                new XAttribute(ns + "Rows", _Rows)
            );
            element.Add(_Timelapse.SerializeToXml());
            element.Add(_LightSourceList.SerializeToXml());
            element.Add(_ChannelList.SerializeToXml());
            return element;
        }

        /// <summary>
        /// Deserializes this object from XML
        /// </summary>
        /// <param name="element"></param>
        public void DeserializeFromXml(XElement element)
        {
            // Each missing or unparsable attribute sets its field to the out default (0 or null),
            // not the constructor default. For example, a missing Columns attribute gives 0 rather
            // than 12.
            element.GetAttributeValue(".", "Version", out _Version);
            element.GetAttributeValue(".", "ProductID", out _ProductID);
            element.GetAttributeValue(".", "Application", out _Application);
            element.GetAttributeValue(".", "Columns", out _Columns);
            element.GetAttributeValue(".", "Rows", out _Rows);
            // element.Element returns null when the child is missing, and null is then passed to
            // the child deserializers.
            _Timelapse.DeserializeFromXml(element.Element(Timelapse.ELEMENT_NAME));
            _LightSourceList.DeserializeFromXml(element.Element(LightSourceList.ELEMENT_NAME));
            _ChannelList.DeserializeFromXml(element.Element(ChannelList.ELEMENT_NAME));
        }

        /// <summary>
        /// Save a file
        /// </summary>
        /// <param name="filePath"></param>
        public void SaveFile(string filePath, bool validation)
        {
            var element = SerializeToXml();
            var doc = new XDocument(element);
			if (validation)
				Validate(doc);
            XmlUtil.SaveDocument(doc, filePath);
        }

        /// <summary>
        /// Load a file
        /// </summary>
        /// <param name="filePath"></param>
        public static MeasurementSetting LoadFile(string filePath, bool validation)
        {
            var doc = XmlUtil.LoadDocument(filePath);
			if (validation)
				Validate(doc);
            MeasurementSetting ms = new MeasurementSetting();
            // Validation, when requested, runs before any deserialization. With validation off, a
            // root with a different name yields null here.
            ms.DeserializeFromXml(doc.Element(ELEMENT_NAME));
            return ms;
        }

        /// <summary>
        /// Validation
        /// </summary>
        /// <param name="doc"></param>
        /// <exception cref="InvalidMeasurementSettingException">When invalid Measurement Setting</exception>
        private static void Validate(XDocument doc)
        {
            var messages = new List<string>();
            // Only errors are collected; warnings are ignored. If BTSSchema is null because the
            // XSD was not found, this call throws.
            doc.Validate(XmlUtil.BTSSchema, (sender, e) =>
            {
                if (e.Severity == XmlSeverityType.Error)
                    messages.Add(e.Message);
            });

            if (messages.Count > 0)
            {
                // The first error becomes the exception message, and the full list is kept in
                // Messages.
                throw new InvalidMeasurementSettingException(messages[0]) { Messages = messages };
            }
        }
        #endregion


        public static readonly DependencyProperty IsDirtyProperty =
            DependencyProperty.Register("IsDirty", typeof(Boolean), typeof(MeasurementSetting));

        static MeasurementSetting()
        {
            // One history object is shared by every instance.
            history = new MeasurementSettingHistory();
        }

        public MeasurementSetting()
        {
            this.IsDirty = false;
        }

        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        private static MeasurementSettingHistory history;

        public static MeasurementSettingHistory History
        {
            get { return history; }
        }

        private IEnumerable<IHasChannelInAction> GetIHasChannelActions()
        {
            foreach (var timeline in this.Timelapse.Timeline)
            {
                // Yields actions in timeline order, then list order. Duplicates across timelines
                // are not removed.
                foreach (var act in timeline.ActionList.ActionItem.Where(x => x is IHasChannelInAction))
                {
                    yield return act as IHasChannelInAction;
                }
            }
        }

        /// <summary>
        /// Returns the first timeline that has a dispense operation, or null if none does.
        /// </summary>
        public Timeline GetDispenseTimeline()
        {
            foreach (var t in this.Timelapse.Timeline)
            {
                if (t.ContainsDispenseOperation)
                {
                    return t;
                }
            }
            return null;
        }

        public IEnumerable<Channel> GetUsedChannels()
        {
            // The result keeps ChannelList order, and each channel appears at most once. The
            // actions are re-enumerated for each channel, so the cost is channels × actions.
            foreach (var ch in this.ChannelList.Channel.Where(x => GetIHasChannelActions().Any(y => y.Ch.Contains(x.Ch))))
                yield return ch;
        }

        public IEnumerable<Channel> GetImageChannels()
        {
            // Soft-focus actions do not count, so a channel used only for focusing is not returned
            // here.
            IEnumerable<IHasChannelInAction> imageActions = GetIHasChannelActions().Where(act => !(act is ActionSoftFocus));
            foreach (var ch in this.ChannelList.Channel.Where(channel => imageActions.Any(x => x.Ch.Contains(channel.Ch))))
                yield return ch;
        }

        /// <summary>
        /// Get the image processing action you are setting
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ActionItem> GetImageProcessingActions()
        {
            foreach (var act in this.Timelapse.Timeline.SelectMany(x => x.ActionList.ActionItem))
            {
                if (act is ActionAcquire3D)
                {
                    // 3D acquisitions count only when ImageProcessing is non-empty. A DPC
                    // acquisition always counts.
                    if (!string.IsNullOrEmpty(((ActionAcquire3D)act).ImageProcessing))
                        yield return act;
                }
                else if (act is ActionAcquireBF3D)
                {
                    if (!string.IsNullOrEmpty(((ActionAcquireBF3D)act).ImageProcessing))
                        yield return act;
                }
                else if (act is ActionAcquireDPC)
                {
                    yield return act;
                }
            }
        }
    }
}
