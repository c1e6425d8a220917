/*
 * Holds the addresses and identifiers used for external control, and maps part of them to an
 * ExternalControlSetting XML element. Only ServiceURI and CrlSerialNumberOfEventReceiver go
 * through GetElement and GetInstance. TempServiceURI, ProcessID and PipeAddress exist only in
 * memory and are lost in an XML round trip. GenDefaultICM sets the two stored values to empty
 * strings.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Engine;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema.Robot
{
    /// <summary>
    /// 外部制御の設定
    /// (CQ1 r.6.4) Name="Robot"
    /// </summary>
    [Serializable]
    public class ExternalControlSetting
    {
        /// <summary>
        /// この型のElement名
        /// </summary>
        public const string Element_Name = "ExternalControlSetting";

        private string serviceURI;
        /// <summary>
        /// 測定連携Serverへの登録用URI
        /// </summary>
        public string ServiceURI
        {
            get { return this.serviceURI; }
            set { this.serviceURI = value; }
        }

        // SN管理により追加された要素
        private string crlSerialNumberOfEventReceiver;
        /// <summary>
        /// 連携先プロセスが保持するシリアル番号
        /// </summary>
        public string CrlSerialNumberOfEventReceiver
        {
            get { return this.crlSerialNumberOfEventReceiver; }
            set { this.crlSerialNumberOfEventReceiver = value; }
        }

        /// <summary>
        /// Life連携に使用するテンポラリなサービスURI
        /// ビジョン連携に必要
        /// (CQ1 r.6.1) Name="ProcessConnect"が(CQ1 r.6.2) Name="RemoteControl"の場合に必須
        /// </summary>
        private string tempServiceURI;
        /// <summary>
        /// Neither written by GetElement nor read by GetInstance.
        /// </summary>
        public string TempServiceURI
        {
            get { return this.tempServiceURI; }
            set { this.tempServiceURI = value; }
        }

        /// <summary>
        /// Life連携に使用するプロセスID croidが違うかもしれない
        /// このプロセスIDは、CRLから取得する
        /// (CQ1 r.6.1) Name="ProcessConnect"が(CQ1 r.6.2) Name="RemoteControl"の場合に必須
        /// </summary>
        private Nullable<int> processID;
        /// <summary>
        /// Null means no process ID is held, and like TempServiceURI and PipeAddress it is kept out
        /// of the XML.
        /// </summary>
        public Nullable<int> ProcessID
        {
            get { return this.processID; }
            set { this.processID = value; }
        }

        /// <summary>
        /// Life連携に使用するモニターのパイプアドレス
        /// (CQ1 r.6.1) Name="ProcessConnect"が(CQ1 r.6.2) Name="RemoteControl"の場合に必須
        /// </summary>
        private string pipeAddress;
        public string PipeAddress
        {
            get { return this.pipeAddress; }
            set { this.pipeAddress = value; }
        }

        #region IDataAccess

        #region From XElement

        /// <summary>
        /// インスタンスを生成し、必要な値を設定する
        /// </summary>
        /// <param name="element">XElement</param>
        /// <returns></returns>
        public static ExternalControlSetting GetInstance(XElement element)
        {
            ExternalControlSetting @this = new ExternalControlSetting();
            @this.SetValuesFromXElement(element, ICMSchemaUtil.NS);

            return @this;
        }

        #endregion From XElement

        #region To XElement

        /// <summary>
        /// Xデータを生成する
        /// </summary>
        /// <returns>Xデータ</returns>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement retVal = new XElement(ns + Element_Name);
            // The fields are read directly, which is the same as going through the plain
            // properties. A null value leaves its attribute out, while an empty string is written
            // as an empty attribute.
            retVal.SetAttributeValue(ns + "ServiceURI",
                this.serviceURI);
            retVal.SetAttributeValue(ns + "CrlSerialNumberOfEventReceiver",
                this.crlSerialNumberOfEventReceiver);

            return retVal;
        }

        /// <summary>
        /// XElementから設定
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // A missing attribute reads as null. The three members that are not in the XML keep
            // their defaults: null strings and no ProcessID.
            this.serviceURI = (string)element.Attribute(ns + "ServiceURI");
            this.crlSerialNumberOfEventReceiver = (string)element.Attribute(ns + "CrlSerialNumberOfEventReceiver");
        }

        #endregion To XElement

        #endregion IDataAccess

        #region Generator 

        /// <summary>
        /// デフォルトの設定を生成する
        /// </summary>
        /// <returns>デフォルトの外部制御の設定</returns>
        public static ExternalControlSetting GenDefaultICM()
        {
            // Empty strings rather than null make GetElement write both attributes.
            return new ExternalControlSetting()
            {
                ServiceURI = string.Empty,
                CrlSerialNumberOfEventReceiver = string.Empty,
            };
        }

        #endregion Generator
    }
}
