/*
 * Holds one camera's persisted acquisition settings (display number, connection key, name,
 * caption, binning and a gain parameter) and converts them to and from an XML element in the
 * ICMSchemaUtil.NS namespace. GetInstance builds an instance by reading the element's attributes.
 * GetElement writes them back, storing the gain either as a GainValue attribute or as
 * GainIndex/GainText attributes depending on its concrete type. The Key property is the bridge to
 * CameraConnectionInfo: assigning it parses the key and refreshes Name and Caption, so the order
 * of assignments on load decides which values survive.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using System.Xml.Serialization;


namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable()]
    public class CameraSetting : ICloneable
    {
        /// <summary>
        /// ゲインパラメータ
        /// </summary>        
        private IGainParameter gain;

        #region X書き込みのためのメンバ
        /// <summary>
        /// Tag name of the element GetElement creates; Channel uses the same constant to find this
        /// child when loading.
        /// </summary>
        public  const string Element_Name = "CameraSetting";
        #endregion

        #region プロパティ
        public int Number
        {
            set { this.number = value; }
            get { return this.number; }
        }
        /// <summary>
        /// カメラキー
        /// </summary>
        public string Key
        {
            // Assigning a key replaces the connection info with a freshly parsed one and
            // overwrites Name (serial number followed by product name) and Caption (product name),
            // so any Name or Caption set earlier is lost.
            set
            {
                this.cameraConnectionInfo = CameraConnectionInfo.Parse(value);
                this.Name = CameraConnectionInfo.SerialNo + CameraConnectionInfo.ProductName;
                this.Caption = CameraConnectionInfo.ProductName;
            }
            // Nothing stores the string itself; the key is rebuilt from the parsed connection info
            // each time, so it is not necessarily the exact string that was assigned.
            get
            {
                return this.cameraConnectionInfo.GetCameraParameterKey();
            }
        }

        /// <summary>
        /// カメラ名
        /// </summary>
        public string Name
        {
            set { this.name = value; }
            get { return this.name; }
        }

        /// <summary>
        /// 表示名称
        /// </summary>
        public string Caption 
        {
            set { this.caption = value; }
            get { return this.caption; }
        }      

        /// <summary>
        /// カメラビニング
        /// </summary>
        public int Binning 
        {
            set { this.binning = value; }
            get { return this.binning; }
        }    

        /// <summary>
        /// ゲインプロパティ
        /// </summary>
        [XmlIgnore]
        public IGainParameter Gain 
        {
            get { return gain; }
            set { gain = value; }
        }

        /// <summary>
        /// Typed view of the gain. The getter yields null whenever the gain is not a
        /// GainValueParameter, and the setter ignores null, so assigning null never clears an
        /// existing gain. Because Gain is XmlIgnore, XmlSerializer can reach the gain only through
        /// this property and GainSelect.
        /// </summary>
        public GainValueParameter GainValue
        {
            get 
            {
                return this.gain as GainValueParameter;
            }
            set 
            {
                if(value != null)
                {
                    this.gain = value;
                }
            }
        }

        /// <summary>
        /// Same rules as GainValue for the index/text kind: null when the gain is of the other
        /// type, and a null assignment is ignored.
        /// </summary>
        public GainSelectParameter GainSelect
        {
            get
            {
                return this.gain as GainSelectParameter;
            }
            set
            {
                if (value != null)
                {
                    this.gain = value;
                }
            }
        }

        /// <summary>
        /// Not written to XML, and Clone copies only the reference, so a clone drives the same
        /// accessor.
        /// </summary>
        [XmlIgnore]
        public CameraAccessor Camera { set; get; }

        [XmlIgnore]
        public CameraConnectionInfo CameraConnectionInfo
        {
            set 
            {
                this.cameraConnectionInfo = value; 
            }

            get { return this.cameraConnectionInfo; }
        }
        
        /// <summary>
        /// GetElement writes this value under the Key attribute, rather than the Key getter's
        /// value.
        /// </summary>
        public string SimpleCameraParameterKey
        { 
            get{ return this.cameraConnectionInfo.GetSimpleCameraParameterKey(); }
        }
        #endregion


        #region publicメソッド
        public static CameraSetting GetInstance(XElement element)
        {
            CameraSetting ret = new CameraSetting();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// A null Name or Caption leaves that attribute out, since SetAttributeValue with a null
        /// value removes the attribute; it then reads back as null.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Number", this.Number);
            element.SetAttributeValue(ns + "Key", this.SimpleCameraParameterKey);
            element.SetAttributeValue(ns + "Name", this.Name);
            element.SetAttributeValue(ns + "Caption", this.Caption);
            element.SetAttributeValue(ns + "Binning", this.Binning);
            this.SetGainAttribute(element, ns);
            return element;
        }

        /// <summary>
        /// Key must be assigned before Name and Caption because the Key setter overwrites both; the
        /// stored attributes then win. Number and Binning are required, since an explicit int cast
        /// of a missing attribute throws. A missing Name or Caption reads as null and replaces the
        /// value derived from the key.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            this.Number = (int)element.Attribute(ns + "Number");
            this.Key = (string)element.Attribute(ns + "Key");
            this.Name = (string)element.Attribute(ns + "Name");
            this.Caption = (string)element.Attribute(ns + "Caption");
            this.Binning = (int)element.Attribute(ns + "Binning");
            this.Gain = this.GetGainParameter(element);
        }

        /// <summary>
        /// ゲイン属性設定
        /// </summary>
        private void SetGainAttribute(XElement element, XNamespace ns)
        {
            // Any gain that is not a value gain is treated as a select gain; a null Gain writes
            // no gain attributes.
            if(this.Gain is GainValueParameter)
            {
                (this.Gain as GainValueParameter).SetValuesToXElement(element, ns);
            }
            else if (this.Gain != null)
            {
                (this.Gain as GainSelectParameter).SetValuesToXElement(element, ns);
            }
        }
 
        /// <summary>
        /// ゲインパラメータを取得
        /// </summary>
        private IGainParameter GetGainParameter(XElement element)
        {
            // A GainValue attribute takes precedence: when it is present the result is a
            // GainValueParameter even if GainIndex or GainText also exist. Only when neither kind
            // of attribute exists does this return null, leaving Gain null.
            IGainParameter ret = GainValueParameter.GetInstance(element);

            if (ret == null)
            {
                ret  = GainSelectParameter.GetInstance(element);
            }

            return ret;
        }

        /// <summary>
        /// MemberwiseClone would share the gain and connection info with the original. The gain is
        /// therefore cloned, and the connection info is rebuilt by parsing this.Key, so the copy
        /// gets its own objects; Camera stays shared. Name and Caption of the clone are kept,
        /// because the CameraConnectionInfo setter, unlike Key's, only stores the object.
        /// </summary>
        public Object Clone()
        {
            CameraSetting ret = (CameraSetting)this.MemberwiseClone();
            ret.Gain = (IGainParameter)this.gain.Clone();
            ret.CameraConnectionInfo = ImageLib.ICaptureDevice.CameraConnectionInfo.Parse(this.Key);
            return ret;
        }
        #endregion
        #region Memberメソッド
        #endregion


        /// <summary>
        /// 表示番号
        /// </summary>
        private int number;
        /// <summary>
        /// カメラ名
        /// </summary>
        private string name;
        /// <summary>
        /// 表示名称
        /// </summary>
        private string caption;
        /// <summary>
        /// カメラビニング
        /// </summary>
        private int binning;

        /// <summary>
        /// Initialised so that Key and SimpleCameraParameterKey have an object to call on before
        /// any key has been assigned.
        /// </summary>
        private CameraConnectionInfo cameraConnectionInfo = new CameraConnectionInfo();


    }
}
