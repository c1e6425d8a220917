/*
 * Holds an object detection setting: name, caption, reference channel number and an
 * ImagingAlgorithm. It supports XML reading, writing and deep copy. A shared InvalidObject
 * instance carries the name and caption held in INVALIDOBJECT, channel 1 and a new
 * ImagingAlgorithm.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class ObjectDetectSetting : ICloneable
    {
        /// <summary>
        /// オブジェクト検出設定定義XMLのElement名
        /// </summary>
        public const string Element_Name = "ObjectDetectSetting";

        #region フィールド定義

        private string name;
        private string caption;
        private int referenceChannel;

        private ImagingAlgorithm imagingAlgorithm;

        /// <summary>
        /// This is one shared static object, so a change to its properties is seen by every user of
        /// it; Clone gives an independent copy.
        /// </summary>
        public static readonly ObjectDetectSetting InvalidObject = new ObjectDetectSetting()
        {
            Name="Invalid",
            Caption="Invalid",
            ReferenceChannel=1,
            ImagingAlgorithm = new ImagingAlgorithm()
        };
        /// <summary>
        /// Equals InvalidObject's Name, so a setting's Name can be compared with this constant.
        /// </summary>
        public const string INVALIDOBJECT = "Invalid";

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>
        /// リファレンスチャンネル
        /// </summary>
        public int ReferenceChannel
        {
            get { return referenceChannel; }
            set { referenceChannel = value; }
        }
        public ImagingAlgorithm ImagingAlgorithm
        {
            get { return imagingAlgorithm; }
            set { imagingAlgorithm = value; }
        }
        #endregion

        #region メソッド定義

        public static ObjectDetectSetting GetInstance(XElement element)
        {
            var newIns = new ObjectDetectSetting();
            newIns.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return newIns;
        }

        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement outputElement = new XElement(ns + Element_Name);
            outputElement.SetAttributeValue(ns + "Name", Name);
            outputElement.SetAttributeValue(ns + "Caption", Caption);
            outputElement.SetAttributeValue(ns + "ReferenceChannel", ReferenceChannel);
            // ImagingAlgorithm has to be set, since its element is always added after the three
            // attributes.
            outputElement.Add(this.imagingAlgorithm.GetElement());

            return outputElement;
        }

        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            Name = (string)element.Attribute(ns + "Name");
            Caption = (string)element.Attribute(ns + "Caption");
            // ReferenceChannel is required: the int cast throws for a missing attribute and for
            // text that is not an integer.
            ReferenceChannel = (int)element.Attribute(ns + "ReferenceChannel");
            this.imagingAlgorithm = Schema.ImagingAlgorithm.GetInstance(element.Element(ns + "ImagingAlgorithm"));
        }

        public object Clone()
        {
            ObjectDetectSetting copied = this.MemberwiseClone() as ObjectDetectSetting;
            // The algorithm is cloned so the copy does not share it; the name, caption and channel
            // are copied by MemberwiseClone.
            copied.ImagingAlgorithm = this.imagingAlgorithm == null ? null : this.imagingAlgorithm.Clone() as ImagingAlgorithm;
            return copied;
        }

        #endregion
    }
}
