/*
 * Groups the five setting lists that make up image analysis (object detection, object linking,
 * features, gates and object tracking) and converts them to and from one XML element. Each list
 * starts as an empty instance, is written as a child in a fixed order, and is rebuilt from the
 * child of the same name when reading. lightDataMode reaches only the detection and gate lists, in
 * both directions; the other three are handled the same way in either mode.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;

namespace Welbetor.LS.PFAnalysis.Model
{
    [Serializable()]
    public class ImagingAnalysisProtocol : ICloneable
    {
        //元素名
        public const string Element_Name = "ImagingAnalysisProtocol";
        
        //スキーマバージョン
        public const string Struct_Version = "1.0";

        public const string Struct_Version1 = "1.0";

        //ファイルメンバ
        private string structVersion;
        /// <summary>
        /// All five lists are created here because GetElement calls GetElement on each one without
        /// a null check. Assigning null to any of them through its property makes serialization
        /// throw.
        /// </summary>
        private ObjectDetectSettingList objectDetectSettingList = new ObjectDetectSettingList();
        private ObjectLinkSettingList objectLinkSettingList = new ObjectLinkSettingList();
        private FeatureSettingList featureSettingList = new FeatureSettingList();
        private GateSettingList gateSettingList = new GateSettingList();
        private ObjectTrackingSettingList objectTrackingSettingList = new ObjectTrackingSettingList();

        //プロパティ
        public string StructVersion { get { return structVersion; } set { structVersion = value; } }
        public ObjectDetectSettingList ObjectDetectSettingList { get { return objectDetectSettingList; } set { objectDetectSettingList = value; } }
        public ObjectLinkSettingList ObjectLinkSettingList { get { return objectLinkSettingList; } set { objectLinkSettingList = value; } }
        public FeatureSettingList FeatureSettingList { get { return featureSettingList; } set { featureSettingList = value; } }
        public GateSettingList GateSettingList { get { return gateSettingList; } set { gateSettingList = value; } }
        public ObjectTrackingSettingList ObjectTrackingSettingList { get { return objectTrackingSettingList; } set { objectTrackingSettingList = value; } }

        //-----------------------------------------------------
        #region XML変換
        public static ImagingAnalysisProtocol GetInstance(XElement element, bool lightDataMode = false)
        {
            ImagingAnalysisProtocol instance = new ImagingAnalysisProtocol();
            instance.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return instance;
        }

        public XElement GetElement(bool lightDataMode = false)
        {
            XNamespace ns = PFSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);
            // StructVersion is null when it was absent from the source element, and
            // SetAttributeValue then omits the attribute.
            element.SetAttributeValue(ns + "StructVersion", StructVersion);
            // Children are written in this order, and SetValuesFromXElement reads them back by
            // name, not position.
            element.Add(ObjectDetectSettingList.GetElement(lightDataMode));
            element.Add(ObjectLinkSettingList.GetElement());
            element.Add(FeatureSettingList.GetElement());
            element.Add(GateSettingList.GetElement(lightDataMode));
            element.Add(ObjectTrackingSettingList.GetElement());
            return element;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            StructVersion = (string)element.Attribute(ns + "StructVersion");
            // Child elements are found by literal name and passed to GetInstance without a
            // presence check, so a missing child arrives there as a null element.
            ObjectDetectSettingList = ObjectDetectSettingList.GetInstance(element.Element(ns + "ObjectDetectSettingList"), lightDataMode);
            ObjectLinkSettingList = ObjectLinkSettingList.GetInstance(element.Element(ns + "ObjectLinkSettingList"));
            FeatureSettingList = FeatureSettingList.GetInstance(element.Element(ns + "FeatureSettingList"));
            GateSettingList = GateSettingList.GetInstance(element.Element(ns + "GateSettingList"), lightDataMode);
            ObjectTrackingSettingList = ObjectTrackingSettingList.GetInstance(element.Element(ns + "ObjectTrackingSettingList"));
            
        }
        
        #endregion
        //-----------------------------------------------------
        #region ICloneable メンバ

        public object Clone()
        {
            // MemberwiseClone copies StructVersion; each list is then replaced by its own clone.
            // The null checks cover lists that were set to null through the properties.
            ImagingAnalysisProtocol obj = this.MemberwiseClone() as ImagingAnalysisProtocol;
            //深いコピーをする処理はここに記載する
            //プロパティ
            obj.ObjectDetectSettingList = this.ObjectDetectSettingList == null ? null : this.ObjectDetectSettingList.Clone() as ObjectDetectSettingList;
            obj.ObjectLinkSettingList = this.ObjectLinkSettingList == null ? null : this.ObjectLinkSettingList.Clone() as ObjectLinkSettingList;
            obj.FeatureSettingList = this.FeatureSettingList == null ? null : this.FeatureSettingList.Clone() as FeatureSettingList;
            obj.GateSettingList = this.GateSettingList == null ? null : this.GateSettingList.Clone() as GateSettingList;
            obj.ObjectTrackingSettingList = this.ObjectTrackingSettingList == null ? null : this.ObjectTrackingSettingList.Clone() as ObjectTrackingSettingList;
            return obj;
        }

        #endregion
    }
}
