/*
 * Holds one imaging channel's acquisition and display settings and round-trips them through an XML
 * element in the XmlUtil namespace. SerializeToXml writes the required settings as attributes,
 * adds each nullable or optional setting only when it has a value, and appends one LightSourceName
 * child per light source. DeserializeFromXml reads the same names back and turns an absent
 * optional attribute into null. The other members derive values from the stored settings:
 * immersion from ObjectiveID, a WPF Color from the colour string, display text through a shared
 * static callback, and whether two channels share optical conditions. Property setters raise no
 * change events, so NotifyPropertyChanged must be called explicitly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using Welbetor.LS.BTS.Portal;

namespace Welbetor.LS.BTS.Measurement.Data
{
    /// <summary>
    /// チャンネルパラメータ。データのやり取り用。
    /// </summary>
    public class Channel : IXmlDataSerializable, INotifyPropertyChanged
    {
        // Element/Attribute Names
        public static readonly XName ELEMENT_NAME = XmlUtil.NS + "Channel";

        int _Ch = 1;               // [1..n]
        string _Target;
        int _ObjectiveID;
        string _Objective;
        int _Magnification;
        int _MethodID;
        string _Method;
        int _FilterID;
        string _Acquisition;
        int _ExposureTime;
        /// <summary>
        /// The nullable settings from here on are optional: null means the attribute is absent in
        /// XML, and serialization leaves it out.
        /// </summary>
        int? _EMGain;
        int? _CSUID;
        int? _PinholeDiameter;
        int _Binning;
        /// <summary>
        /// Colour as a string that ColorValue parses; the default is opaque white in ARGB hex form.
        /// </summary>
        string _Color = "#ffffffff";
        double _MinLevel;
        double _MaxLevel;
        string _Kind;
        int? _AndorParameterID;
        string _AndorParameter;
        string _CameraType;
        int? _InputLevel;

        /// <summary>
        /// Ordered list of light source names; order matters to LightSourcesEqual, and each entry
        /// becomes its own child element.
        /// </summary>
        List<String> _LightSourceName = new List<string>();
        string _Fluorophore;

        public Channel()
        {
        }

        public int Ch
        {
            get { return _Ch; }
            set { _Ch = value; }
        }

        public string Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        public int ObjectiveID
        {
            get { return _ObjectiveID; }
            set { _ObjectiveID = value; }
        }

        public string Objective
        {
            get { return _Objective; }
            set { _Objective = value; }
        }

        public int Magnification
        {
            get { return _Magnification; }
            set { _Magnification = value; }
        }

        public int MethodID
        {
            get { return _MethodID; }
            set { _MethodID = value; }
        }

        public string Method
        {
            get { return _Method; }
            set { _Method = value; }
        }

        public int FilterID
        {
            get { return _FilterID; }
            set { _FilterID = value; }
        }

        public string Acquisition
        {
            get { return _Acquisition; }
            set { _Acquisition = value; }
        }

        public int ExposureTime
        {
            get { return _ExposureTime; }
            set { _ExposureTime = value; }
        }

        public int? EMGain
        {
            get { return _EMGain; }
            set { _EMGain = value; }
        }

        public int? CSUID
        {
            get { return _CSUID; }
            set { _CSUID = value; }
        }

        public int? PinholeDiameter
        {
            get { return _PinholeDiameter; }
            set { _PinholeDiameter = value; }
        }

        public int Binning
        {
            get { return _Binning; }
            set { _Binning = value; }
        }

        public string Color
        {
            get { return _Color; }
            set { _Color = value; }
        }

        public double MinLevel
        {
            get { return _MinLevel; }
            set { _MinLevel = value; }
        }

        public double MaxLevel
        {
            get { return _MaxLevel; }
            set { _MaxLevel = value; }
        }

        public string Kind
        {
            get { return _Kind; }
            set { _Kind = value; }
        }

        public int? AndorParameterID
        {
            get { return _AndorParameterID; }
            set { _AndorParameterID = value; }
        }

        public string AndorParameter
        {
            get { return _AndorParameter; }
            set { _AndorParameter = value; }
        }


        public string CameraType
        {
            get { return _CameraType; }
            set { _CameraType = value; }
        }

        public int? InputLevel
        {
            get { return _InputLevel; }
            set { _InputLevel = value; }
        }

        /// <summary>
        /// The setter replaces the list instance, so a caller still holding the old list no longer
        /// sees this channel's entries.
        /// </summary>
        public List<string> LightSourceName
        {
            get { return _LightSourceName; }
            set { _LightSourceName = value; }
        }

        public string Fluorophore
        {
            get { return _Fluorophore; }
            set { _Fluorophore = value; }
        }

        // シリアライズ
        public XElement SerializeToXml()
        {
            XNamespace ns = XmlUtil.NS;
            // XAttribute rejects a null value, so Target, Objective, Method, Acquisition and Color
            // must be set before serializing, while the nullable settings below are simply left
            // out.
            var elem = new XElement(ELEMENT_NAME
                , new XAttribute(ns + "Ch", _Ch)
                , new XAttribute(ns + "Target", _Target)
                , new XAttribute(ns + "ObjectiveID", _ObjectiveID)
                , new XAttribute(ns + "Objective", _Objective)
                , new XAttribute(ns + "Magnification", _Magnification)
                , new XAttribute(ns + "MethodID", _MethodID)
                , new XAttribute(ns + "Method", _Method)
                , new XAttribute(ns + "FilterID", _FilterID)
                , new XAttribute(ns + "Acquisition", _Acquisition)
                , new XAttribute(ns + "ExposureTime", _ExposureTime)
                , new XAttribute(ns + "Binning", _Binning)
                , new XAttribute(ns + "Color", _Color)
                , new XAttribute(ns + "MinLevel", _MinLevel)
                , new XAttribute(ns + "MaxLevel", _MaxLevel)
                );

            // Leaving out a null setting lets DeserializeFromXml tell "not set" apart from a value
            // and restore null.
            if (_EMGain != null)
            {
                elem.Add(new XAttribute(ns + "EMGain", _EMGain));
            }

            if (_CSUID != null)
            {
                elem.Add(new XAttribute(ns + "CSUID", _CSUID));
            }

            if (_PinholeDiameter != null)
            {
                elem.Add(new XAttribute(ns + "PinholeDiameter", _PinholeDiameter));
            }
            if (_Kind != null)
            {
                elem.Add(new XAttribute(ns + "Kind", _Kind));
            }

            if (_AndorParameterID != null)
            {
                elem.Add(new XAttribute(ns + "AndorParameterID", _AndorParameterID));
            }

            if (_AndorParameter != null)
            {
                elem.Add(new XAttribute(ns + "AndorParameter", _AndorParameter));
            }

            if (_CameraType != null)
            {
                elem.Add(new XAttribute(ns + "CameraType", _CameraType));
            }

            if (_InputLevel != null)
            {
                elem.Add(new XAttribute(ns + "InputLevel", _InputLevel));
            }

            if (_Fluorophore != null)
            {
                elem.Add(new XAttribute(ns + "Fluorophore", _Fluorophore));
            }
            
            // One element per name in list order, so the order survives a round trip and
            // LightSourcesEqual gives the same answer after reloading.
            foreach (var Name in _LightSourceName)
            {
                elem.Add(new XElement(ns + "LightSourceName", Name));
            }
            
            return elem;
        }

        // デシリアライズ
        public void DeserializeFromXml(XElement element)
        {
            XNamespace ns = XmlUtil.NS;

            // Cleared first because the loop at the end appends; without it, deserializing into a
            // used instance would duplicate the light sources.
            _LightSourceName.Clear();

            // The return values are ignored for these required settings; what a field holds when
            // its attribute is missing depends on XmlUtil.
            XmlUtil.GetAttributeValue(element, ".", "Ch", out _Ch);
            XmlUtil.GetAttributeValue(element, ".", "Target", out _Target);
            XmlUtil.GetAttributeValue(element, ".", "ObjectiveID", out _ObjectiveID);
            XmlUtil.GetAttributeValue(element, ".", "Objective", out _Objective);
            XmlUtil.GetAttributeValue(element, ".", "Magnification", out _Magnification);
            XmlUtil.GetAttributeValue(element, ".", "MethodID", out _MethodID);
            XmlUtil.GetAttributeValue(element, ".", "Method", out _Method);
            XmlUtil.GetAttributeValue(element, ".", "FilterID", out _FilterID);
            XmlUtil.GetAttributeValue(element, ".", "Acquisition", out _Acquisition);
            XmlUtil.GetAttributeValue(element, ".", "ExposureTime", out _ExposureTime);
            XmlUtil.GetAttributeValue(element, ".", "Binning", out _Binning);
            XmlUtil.GetAttributeValue(element, ".", "Color", out _Color);
            XmlUtil.GetAttributeValue(element, ".", "MinLevel", out _MinLevel);
            XmlUtil.GetAttributeValue(element, ".", "MaxLevel", out _MaxLevel);

            int i;
            // For optional settings the boolean result of GetAttributeValue decides between the
            // read value and null, mirroring the omit-when-null rule in SerializeToXml; one
            // scratch variable serves every read.
            _EMGain = XmlUtil.GetAttributeValue(element, ".", "EMGain", out i) ? (int?)i : null;
            _CSUID = XmlUtil.GetAttributeValue(element, ".", "CSUID", out i) ? (int?)i : null;
            _PinholeDiameter = XmlUtil.GetAttributeValue(element, ".", "PinholeDiameter", out i) ? (int?)i : null;
            string s;
            _Kind = XmlUtil.GetAttributeValue(element, ".", "Kind", out s) ? s : null;
            _AndorParameterID = XmlUtil.GetAttributeValue(element, ".", "AndorParameterID", out i) ? (int?)i : null;
            _AndorParameter = XmlUtil.GetAttributeValue(element, ".", "AndorParameter", out s) ? s : null;
            _CameraType = XmlUtil.GetAttributeValue(element, ".", "CameraType", out s) ? s : null;
            _InputLevel = XmlUtil.GetAttributeValue(element, ".", "InputLevel", out i) ? (int?)i : null;
            _Fluorophore = XmlUtil.GetAttributeValue(element, ".", "Fluorophore", out s) ? s : null;
            // Only direct children named LightSourceName in the XmlUtil namespace are read, and
            // each is added in document order.
            foreach (var e in element.Elements(ns + "LightSourceName"))
            {
                string str;
                XmlUtil.GetElementValue(e, ".", out str);
                _LightSourceName.Add(str);
            }
        }

        // Wet/Dry
        public bool IsWaterLens // Water/Dryで判定
        {
            get
            {
                // Only the last decimal digit counts: ObjectiveID 24 gives 4 and means water,
                // while 42 gives 2 and means dry.
                return (ObjectiveID % 10) == 4;
            }
        }

        public bool IsWaterLensOld // 排他判定でないので、単体での判定には利用不可
        {
            get
            {
                // Tests bit 2, which can disagree with IsWaterLens: ObjectiveID 12 has bit 2 set
                // (12 & 4 = 4) although 12 % 10 is 2, and 24 & 4 is 0 although 24 % 10 is 4.
                return (ObjectiveID & 4) > 0;
            }
        }

        public string Immersion
        {
            get
            {
                // Follows IsWaterLens, not IsWaterLensOld.
                return (IsWaterLens) ? "Water" : "Dry";
            }
        }

        // property changed
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for Ch, Acquisition, Target and the computed ColorValue in one
        /// go; other properties, including Color itself, get no notification, so bindings on them
        /// will not refresh.
        /// </summary>
        public void NotifyPropertyChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Ch"));
                PropertyChanged(this, new PropertyChangedEventArgs("Acquisition"));
                PropertyChanged(this, new PropertyChangedEventArgs("Target"));
                PropertyChanged(this, new PropertyChangedEventArgs("ColorValue"));
            }
        }

        #region Add Communication Framework

        /// <summary>
        /// Static, so one formatter is shared by every Channel; assigning it changes how all
        /// channels render through ToString.
        /// </summary>
        public static ChannelFormatCallback ChannelFormatCallback
        {
            get; set;
        }

        // 表示用　文字列
        public override string ToString()
        {
            // With no callback set, this falls back to Object.ToString, which yields the type
            // name.
            if (ChannelFormatCallback != null)
            {
                return ChannelFormatCallback(this);
            }
            return base.ToString();
            
        }

        public Color ColorValue
        {
            get
            {
                Color col = Colors.Black;
                try
                {
                    // Parses the string with the WPF Color converter, so "#ff00ff00" gives opaque
                    // green; any string the converter rejects throws, and the empty catch leaves
                    // the black default.
                    col = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(_Color);
                }
                catch (Exception)
                {
                }
                return col;
            }
        }

        #endregion

        /// <summary>
        /// Two channels share optics when objective, method and light sources match; filter,
        /// exposure, binning and display settings are not compared. The argument must not be null.
        /// </summary>
        public bool OpticsConditionEquals(Channel that)
        {
            if (this.ObjectiveID != that.ObjectiveID)
            {
                return false;
            }

            if (this.MethodID != that.MethodID)
            {
                return false;
            }

            // Reached only when objective and method agree; the light source comparison then
            // decides.
            return this.LightSourcesEqual(that);
        }

        /// <summary>
        /// Order-sensitive, ordinal comparison: ["A","B"] against ["B","A"] fails at index 0 even
        /// though both hold the same names, and two empty lists compare equal.
        /// </summary>
        public bool LightSourcesEqual(Channel that)
        {
            if (this.LightSourceName.Count != that.LightSourceName.Count)
            {
                // Lists of different lengths can never match, so the per-element loop is skipped.
                return false;
            }

            for (int i = 0; i < this.LightSourceName.Count; i++)
            {
                if (this.LightSourceName[i] != that.LightSourceName[i])
                {
                    return false;
                }
            }

            return true;
        }
    }

}
