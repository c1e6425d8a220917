/*
 * Describes one endpoint pair used to talk to a Python process: a host and port on one side and a
 * backend host and port on the other, plus the name of the machine running Python and a message
 * from it. GetElement and GetInstance map these to attributes of a NetworkNode element, but
 * Message is neither written nor read there. Clone uses MemberwiseClone because every member is a
 * string or an int, so a copy shares only immutable strings.
 */
using System;
using System.Xml.Linq;
using System.Xml;
using System.Security;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PF.Utility.Univ;
using Welbetor.LS.PF.Utility.Univ.Conditions;
using Welbetor.LS.PF.Utility.Univ.Logger;
using Welbetor.LS.PF.ModelCommon;


namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 通信情報クラス
    /// </summary>
    [Serializable]
    public class NetworkNode : ICloneable
    {
        #region Xml Element Name
        /// <summary>
        /// The setting classes write each node as its own element with this name inside a
        /// CommunicationList element.
        /// </summary>
        public const string Element_Name = "NetworkNode";
        #endregion
        #region Fields

        /// <summary>
        /// C#ＩＰアドレス
        /// </summary>
        private string ip;

        /// <summary>
        /// C#ポート番号
        /// </summary>
        private int port;

        /// <summary>
        /// backendIPアドレス
        /// </summary>
        private string localIP;

        /// <summary>
        /// backendポート番号
        /// </summary>
        private int localPort;

        /// <summary>
        /// Pythonが実行されているマシンの名称
        /// </summary>
        private string machineName;

        /// <summary>
        /// Python実行中のメッセージ
        /// </summary>
        private string message;
        #endregion
        #region Property
        /// <summary>
        /// C#ＩＰアドレス
        /// </summary>
        public string IP
        {
            get { return this.ip; }
            set { this.ip = value; }
        }

        /// <summary>
        /// C#ポート番号
        /// </summary>
        public int Port
        {
            get { return this.port; }
            set { this.port = value; }
        }

        /// <summary>
        /// backendIPアドレス
        /// </summary>
        public string LocalIP
        {
            get { return this.localIP; }
            set { this.localIP = value; }
        }

        /// <summary>
        /// backendポート番号
        /// </summary>
        public int LocalPort
        {
            get { return this.localPort; }
            set { this.localPort = value; }
        }

        /// <summary>
        /// Pythonが実行されているマシンの名称
        /// </summary>
        public string MachineName
        {
            get { return this.machineName; }
            set { this.machineName = value; }
        }

        /// <summary>
        /// Python実行中のメッセージ
        /// </summary>
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }
        #endregion
        #region GetInstance
        /// <summary>
        /// Reading requires Port and LocalPort, because the int casts throw when either attribute
        /// is missing. The string casts give null for a missing IP, LocalIP or MachineName.
        /// </summary>
        public static NetworkNode GetInstance(XElement element)
        {
            NetworkNode instance = new NetworkNode();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS);
            return instance;
        }
        #endregion
        #region GetElement
        /// <summary>
        /// Attributes are qualified with PFSchemaUtil.NS. A null IP or LocalIP leaves that
        /// attribute out, because SetAttributeValue with a null value removes the attribute instead
        /// of adding an empty one.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            // C#ＩＰアドレス
            element.SetAttributeValue(ns + "IP", this.IP);

            // C#ポート番号
            element.SetAttributeValue(ns + "Port", this.Port);

            // backendIPアドレス
            element.SetAttributeValue(ns + "LocalIP", this.LocalIP);

            // backendポート番号
            element.SetAttributeValue(ns + "LocalPort", this.LocalPort);

            // Pythonが実行されているマシンの名称
            if(this.MachineName != null)
            {
                // MachineName is optional, so it is written only when set; on reading, a missing
                // attribute turns back into null.
                element.SetAttributeValue(ns + "MachineName", this.MachineName);
            }

            // Message is not part of the XML form, so a round trip through GetElement and
            // GetInstance loses it.
            return element;
        }
        #endregion
        #region SetValuesFromXElement
        /// <summary>
        /// From XELement
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // C#ＩＰアドレス
            this.IP = (string)element.Attribute(ns + "IP");

            // C#ポート番号
            this.Port = (int)element.Attribute(ns + "Port");

            // backendIPアドレス
            this.LocalIP = (string)element.Attribute(ns + "LocalIP");

            // backend IP
            this.LocalIP = (string)element.Attribute(ns + "LocalIP");

            // backendポート番号
            this.LocalPort = (int)element.Attribute(ns + "LocalPort");

            // Pythonが実行されているマシンの名称
            this.MachineName = (string)element.Attribute(ns + "MachineName");
        }
        #endregion
        #region ICloneable Members
        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns>このインスタンスのコピー</returns>
        public object Clone()
        {
            // Port情報はValuetypeとStringのみで構成されるのでMemberwiseCloneでクローンをつくる。
            return this.MemberwiseClone() as NetworkNode;
        }
        #endregion
    }
}
