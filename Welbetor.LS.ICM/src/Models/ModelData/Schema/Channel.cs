/*
 * Describes one acquisition channel through scalar attributes (number, name, observation method,
 * enabled flag, objective index and method ID) plus five nested settings: light source, camera,
 * emission filter, Z and view. GetInstance reads the Channel element's attributes and passes each
 * named child element to that type's own GetInstance. GetElement does the reverse by appending
 * each child's GetElement output. Clone deep-copies the five nested settings through their Clone
 * methods, so a copy can be edited without touching the original.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.ImageLib;
using System.Text;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// Capture.xmlの中に存在するChannelクラス
    /// 従来のCaptureParameter.ChannelParameterクラスの情報を保持する
    /// </summary>
    [Serializable()]
    public class Channel : ICloneable
    {
        #region X書き込みのためのメンバ
        /// <summary>
        /// Tag name of the element GetElement creates; on load, the nested settings are found by
        /// their own Element_Name constants in the same namespace.
        /// </summary>
        public  const string Element_Name = "Channel";
        #endregion

        #region public メンバ
        #endregion

        #region protected メンバ
        #endregion

        #region private メンバ

        /// <summary>
        /// チャネル番号、基本１
        /// </summary>
        private int number;

        /// <summary>
        /// チャネル名
        /// </summary>
        private string name;

        /// <summary>
        /// チャネルメソッド
        /// 観察、蛍光、明視野、位相差、偏光
        /// </summary>
        private MethodType method;

        /// <summary>
        /// 使用対物
        /// </summary>
        private int objectiveIndex;

        /// <summary>
        /// 使用光源情報
        /// </summary>
        private LightSourceParameter lightSource;

        /// <summary>
        /// 使用カメラ情報
        /// </summary>
        private CameraSetting cameraSetting;

        /// <summary>
        /// 発光濾光情報
        /// </summary>
        private EmissionFilterSetting emission;

        /// <summary>
        /// Z情報
        /// </summary>
        private ZParameter zParameter;

        /// <summary>
        /// V設定情報
        /// </summary>
        private ViewSetting viewSetting;

        /// <summary>
        /// Starts as true and is overwritten on load only when an IsEnabled attribute exists, so
        /// elements without that attribute load as enabled.
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// メソッドID、基本１
        /// </summary>
        private int methodID = 1;

        #endregion

        #region コンストラクタ
        public Channel()
        {

        }
        #endregion

        #region プロパティ

        /// <summary>
        /// チャネル番号、基本１
        /// </summary>
        public int Number
        {
            set { this.number = value; }
            get { return this.number; }
        }

        /// <summary>
        /// チャネル名
        /// </summary>
        public string Name 
        {
            set { this.name = value; }
            get { return this.name; }
        }
        /// <summary>
        /// チャネルメソッド
        /// 観察、蛍光、明視野、位相差、偏光
        /// </summary>
        public MethodType Method
        {
            set { this.method = value; }
            get { return this.method; }
        }
        
        public bool IsEnabled
        {
            set { this.isEnabled = value; }
            get { return this.isEnabled; }
        }
        
        /// <summary>
        /// 使用対物
        /// </summary>
        public int ObjectiveIndex
        {
            set { this.objectiveIndex = value; }
            get { return this.objectiveIndex; }
        }

        /// <summary>
        /// 使用光源情報
        /// </summary>
        public LightSourceParameter LightSource 
        {
            set { this.lightSource = value; }
            get { return this.lightSource; }
        }


        /// <summary>
        /// 使用カメラ情報
        /// </summary>
        public CameraSetting CameraSetting 
        {
            set {this.cameraSetting = value; }
            get { return this.cameraSetting; }
        }

        /// <summary>
        /// メソッドID、基本１
        /// </summary>
        public int MethodID
        {
            set { this.methodID = value; }
            get { return this.methodID; }
        }

        /// <summary>
        /// 発光濾光情報
        /// </summary>
        public EmissionFilterSetting Emission
        {
            set { this.emission = value; }
            get { return this.emission; }
        }

        /// <summary>
        /// Z情報
        /// </summary>
        public ZParameter ZParameter
        {
            set { this.zParameter = value; }
            get { return this.zParameter; }
        }

        /// <summary>
        /// V設定情報
        /// </summary>
        public ViewSetting ViewSetting
        {
            set { this.viewSetting = value; }
            get { return this.viewSetting; }
        }
        #endregion    
        
        #region publicメソッド

        /// <summary>
        /// Builds a one-line summary and needs LightSource, Emission, CameraSetting and ZParameter
        /// to be set. For example, Number 2 with ZSliceNumber 5 gives "Ch2 &lt;method&gt; &lt;light
        /// source name&gt; &lt;filter name&gt; &lt;camera name&gt; Z5 &lt;stack mode&gt;", with
        /// both enums shown by name.
        /// </summary>
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            ret.Append("Ch" + Number);
            ret.Append(" " + Method);
            ret.Append(" " + LightSource.Name);
            ret.Append(" " + Emission.Name);
            ret.Append(" " + CameraSetting.Name);
            ret.Append(" Z" + ZParameter.ZSliceNumber + " " + ZParameter.ZStackMode);
            return ret.ToString();
        }

        /// <summary>
        /// Creates an empty channel and fills it from the element using the shared schema
        /// namespace; field defaults such as IsEnabled = true remain wherever the element is
        /// silent.
        /// </summary>
        public static Channel GetInstance(XElement element)
        {
            Channel ret = new Channel();
            ret.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return ret;
        }

        /// <summary>
        /// Attributes are written first, then one child element per nested setting in a fixed
        /// order, so every nested setting must be non-null here. Method is stored as its enum name,
        /// which SetValuesFromXElement parses back.
        /// </summary>
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            element.SetAttributeValue(ns + "Number", Number);
            element.SetAttributeValue(ns + "Name", Name);
            element.SetAttributeValue(ns + "Method", Method);
            element.SetAttributeValue(ns + "IsEnabled", IsEnabled);
            element.SetAttributeValue(ns + "ObjectiveIndex", this.ObjectiveIndex);
            element.SetAttributeValue(ns + "MethodID", MethodID);

            element.Add(this.LightSource.GetElement());
            element.Add(this.CameraSetting.GetElement());
            element.Add(this.Emission.GetElement());
            element.Add(this.ZParameter.GetElement());
            element.Add(this.ViewSetting.GetElement());            

            return element;
        }

        /// <summary>
        /// Number, ObjectiveIndex and MethodID are required, because a missing int attribute throws
        /// on the explicit cast. A missing Method throws when its Value is read. Name may be absent
        /// and then becomes null.
        /// </summary>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            Number = (int)element.Attribute(ns + "Number");
            Name = (string)element.Attribute(ns + "Name");
            // Enum.Parse accepts the enum name that GetElement writes; a name that is not a
            // MethodType member throws ArgumentException.
            Method = (MethodType)Enum.Parse(typeof(MethodType), element.Attribute(ns + "Method").Value);
            XAttribute atIsEnabled = element.Attribute(ns + "IsEnabled");
            if (atIsEnabled != null) IsEnabled = (bool)atIsEnabled;
            ObjectiveIndex = (int)element.Attribute(ns + "ObjectiveIndex");
            MethodID = (int)element.Attribute(ns + "MethodID");
            
            // Each child is looked up by its own Element_Name. A missing child passes null to that
            // type's GetInstance, which then throws as soon as it reads an attribute.
            this.LightSource = LightSourceParameter.GetInstance(element.Element(ns + LightSourceParameter.Element_Name));
            this.CameraSetting = CameraSetting.GetInstance(element.Element(ns + CameraSetting.Element_Name));
            this.Emission = EmissionFilterSetting.GetInstance(element.Element(ns + EmissionFilterSetting.Element_Name));
            this.ZParameter = ZParameter.GetInstance(element.Element(ns + ZParameter.Element_Name));
            this.ViewSetting = ViewSetting.GetInstance(element.Element(ns + ViewSetting.Element_Name));
        }

        /// <summary>
        /// MemberwiseClone copies the scalar fields. The five nested settings are then replaced by
        /// their own clones, so the copy shares none of them with the original.
        /// </summary>
        public Object Clone()
        {
            Channel ret = (Channel)this.MemberwiseClone();
            ret.LightSource = (LightSourceParameter)this.LightSource.Clone();
            ret.CameraSetting = (CameraSetting)this.CameraSetting.Clone();
            ret.Emission = (EmissionFilterSetting)this.Emission.Clone();
            ret.ZParameter = (ZParameter)this.ZParameter.Clone();
            ret.ViewSetting = (ViewSetting)this.ViewSetting.Clone();
            return ret;
        }
        #endregion

    }
}
