/*
 * Holds one analysis device's name, its local and remote host and port, and its logon users, and
 * converts itself to and from an XML element. Each property raises PropertyChanged so bound views
 * update. GetElement writes the five scalars as attributes and appends one child element per
 * LogonUser. SetValuesFromXElement reads them back, turning missing strings into "" and missing or
 * unparsable ports into 0, then appends a LogonUser for each matching child. The event field is
 * kept out of serialization, so subscribers are not carried with the [Serializable] data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.ComponentModel;
using Welbetor.LS.CVPP.CVPPUtil;
using System.Windows;

namespace Welbetor.LS.CVPP.CVPPSchema
{
    [Serializable]
    public class AnalysisDevice : INotifyPropertyChanged
    {
        /// <summary>
        /// The element name is written by GetElement and matched by AnalysisDeviceList when
        /// reading, so changing it stops files already saved from being read.
        /// </summary>
        public static readonly string Schema_Name = "AnalysisDevice";

        /// <summary>
        /// Each setter returns early when the value is unchanged, so PropertyChanged fires only on
        /// a real change. The name string passed must match the property name for bindings to
        /// refresh.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                    return;
                name = value;
                OnPropertyChanged("Name");
            }
        }
        private string name;

        public string LocalHost
        {
            get { return localHost; }
            set
            {
                if (localHost == value)
                    return;
                localHost = value;
                OnPropertyChanged("LocalHost");
            }
        }
        private string localHost;

        public int LocalPort
        {
            get { return localPort; }
            set
            {
                if (localPort == value)
                    return;
                localPort = value;
                OnPropertyChanged("LocalPort");
            }
        }
        private int localPort;

        public string RemoteHost
        {
            get { return remoteHost; }
            set
            {
                if (remoteHost == value)
                    return;
                remoteHost = value;
                OnPropertyChanged("RemoteHost");
            }
        }
        private string remoteHost;

        public int RemotePort
        {
            get { return remotePort; }
            set
            {
                if (remotePort == value)
                    return;
                remotePort = value;
                OnPropertyChanged("RemotePort");
            }
        }
        private int remotePort;

        /// <summary>
        /// The setter compares by reference, so assigning the same list instance raises nothing.
        /// Adding or removing items raises nothing either, because List&lt;T&gt; sends no change
        /// notification.
        /// </summary>
        public List<LogonUser> LogonUserList
        {
            get { return logonUserList; }
            set
            {
                if (logonUserList == value)
                    return;
                logonUserList = value;
                OnPropertyChanged("LogonUserList");
            }
        }
        private List<LogonUser> logonUserList;

        public XElement GetElement(XNamespace ns)
        {
            XElement element = new XElement(ns + Schema_Name);
            // A null string makes SetAttributeValue remove the attribute rather than write it, so
            // a null Name is simply absent from the XML and reads back as "".
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "LocalHost", LocalHost);
            element.SetAttributeValue(ns + "LocalPort", LocalPort);
            element.SetAttributeValue(ns + "RemoteHost", RemoteHost);
            element.SetAttributeValue(ns + "RemotePort", RemotePort);

            // A null list and an empty list both produce an element with no LogonUser children.
            if (LogonUserList != null)
            {
                foreach (var logonUser in LogonUserList)
                {
                    element.Add(logonUser.GetElement(ns));
                }
            }

            return element;
        }

        public void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            int intValue;
            string stringValue;

            // Each value is assigned through its setter, so reading raises PropertyChanged for
            // every value that differs from the current one. For example, a missing LocalPort
            // attribute and LocalPort="abc" both give 0.
            this.Name = (GetAttributeValue_String(element, ns, "Name", out stringValue)) ? stringValue : "";
            this.LocalHost = (GetAttributeValue_String(element, ns, "LocalHost", out stringValue)) ? stringValue : "";
            this.LocalPort = (GetAttributeValue_Int32(element, ns, "LocalPort", out intValue)) ? intValue : 0;
            this.RemoteHost = (GetAttributeValue_String(element, ns, "RemoteHost", out stringValue)) ? stringValue : "";
            this.RemotePort = (GetAttributeValue_Int32(element, ns, "RemotePort", out intValue)) ? intValue : 0;

            // Parsed users are appended to any existing entries rather than replacing them, so
            // reading twice into the same instance doubles the list.
            if (LogonUserList == null)
                LogonUserList = new List<LogonUser>();

            // Only children carrying LogonUser's schema name in the same namespace are taken; any
            // other child is ignored.
            foreach (XElement logonUserElement in element.Elements(ns + LogonUser.Schema_Name))
            {
                LogonUser logonUser = new LogonUser();
                logonUser.SetValuesFromXElement(logonUserElement, ns);
                LogonUserList.Add(logonUser);
            }
        }

        /// <summary>
        /// Returns true only when the attribute exists and parses as Int32; otherwise value is 0.
        /// For example, "2147483648" overflows, so the result is false with value 0.
        /// </summary>
        private bool GetAttributeValue_Int32(XElement element, XNamespace ns, string attributeName, out int value)
        {
            XAttribute attribute = element.Attribute(ns + attributeName);
            value = 0;
            if (attribute != null)
            {
                return int.TryParse(attribute.Value, out value);
            }
            return false;
        }

        /// <summary>
        /// An attribute that is present but empty returns true with "", so by value alone it cannot
        /// be told apart from an absent one.
        /// </summary>
        private bool GetAttributeValue_String(XElement element, XNamespace ns, string attributeName, out string value)
        {
            XAttribute attribute = element.Attribute(ns + attributeName);
            value = "";
            if (attribute != null)
            {
                value = attribute.Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a deep copy of yourself.
        /// </summary>
        public AnalysisDevice DeepCopy()
        {
            return Clone.DeepCopy(this);
        }

        /// <summary>
        /// The field: target applies NonSerialized to the event's backing delegate field, keeping
        /// handlers out of the serialized state.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyname)
        {
            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyname));
            }
        }
    }
}
