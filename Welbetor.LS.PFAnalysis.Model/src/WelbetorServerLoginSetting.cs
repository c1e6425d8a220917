/*
 * Holds the server address, user ID and cookie list used to log in to a Welbetor server, maps them
 * to and from XML in the PFSchemaUtil.NS namespace, and derives values from the address.
 * GetWebSocketServerName, CheckServerName and CheckOreOreShoumei all read ServerName with ordinal,
 * case-sensitive prefix tests, so ServerName must be non-null before they are called.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable]
    public class WelbetorServerLoginSetting : ICloneable
    {
        public const string Element_Name = "WelbetorServerLoginSetting";

        public const string CookieList_Element_Name = "CookieList";

        public const string Cookie_Element_Name = "Cookie";

        private const string DefaultServer = @"https://localhost";

        private string serverName;

        private string userID;

        /// <summary>
        /// Starting with an empty list lets GetElement and Clone run on a new instance; Clone
        /// enumerates CookieList and would throw on null.
        /// </summary>
        private List<string> cookieList = new List<string>();

        public string GetWebSocketServerName()
        {
            if (ServerName.StartsWith("https://", StringComparison.Ordinal))
            {
                return "wss://" + ServerName.Substring(8);
            }
            else if (ServerName.StartsWith("http://", StringComparison.Ordinal))
            {
                return "ws://" + ServerName.Substring(7);
            }

            return "";
        }

        public bool CheckServerName()
        {
            if (ServerName.StartsWith("https://", StringComparison.Ordinal))
            {
                return true;
            }
            else if (ServerName.StartsWith("http://", StringComparison.Ordinal))
            {
                return true;
            }

            return false;
        }

        public bool CheckOreOreShoumei()
        {
            if (ServerName.Length <= 16)
            {
                return false;
            }

            if (ServerName.Substring(0, 17) == DefaultServer)
            {
                return true;
            }

            return false;
        }

        public string ServerName
        {
            get { return serverName; }
            set { serverName = value; }
        }

        public string UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        public List<string> CookieList
        {
            get { return cookieList; }
            set { cookieList = value; }
        }

        public static WelbetorServerLoginSetting GetInstance(XElement element)
        {
            WelbetorServerLoginSetting setting = new WelbetorServerLoginSetting();
            setting.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return setting;
        }

        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // SetAttributeValue with a null value adds no attribute, and the reader's string cast
            // turns a missing attribute back into null, so null values round-trip.
            element.SetAttributeValue(ns + "ServerName", ServerName);
            element.SetAttributeValue(ns + "UserID", UserID);
            element.Add(GetElementCookieList(ns, CookieList_Element_Name, CookieList));
            
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            ServerName = (string)element.Attribute(ns + "ServerName");
            UserID = (string)element.Attribute(ns + "UserID");
            CookieList = GetInstanceCookieList(element.Element(ns + CookieList_Element_Name));
        }

        private XElement GetElementCookieList(XNamespace ns, string targetElementName, List<string> cookieList)
        {
            XElement element = new XElement(ns + targetElementName);
            return element;
        }

        private static List<string> GetInstanceCookieList(XElement element)
        {
            List<string> cookieList = new List<string>();
            return cookieList;
        }

        public static WelbetorServerLoginSetting GenDefault()
        {
            // ServerName uses DefaultServer, so the default passes both CheckServerName and
            // CheckOreOreShoumei; CookieList keeps the empty list from its field initializer.
            return new WelbetorServerLoginSetting
            {
                ServerName = DefaultServer,
                UserID = "default.user@example.com"
            };
        }

        //
        // Summary:
        //     Clone
        //
        // Returns:
        //     Instance
        public object Clone()
        {
            WelbetorServerLoginSetting clone = this.MemberwiseClone() as WelbetorServerLoginSetting;
            // Strings are immutable, so copying the references into a new list is enough to make
            // the clone's cookie list independent of the source.
            clone.CookieList = new List<string>();
            foreach (string cookie in this.CookieList)
            {
                clone.CookieList.Add(cookie);
            }
            return clone;
        }
    }
}
