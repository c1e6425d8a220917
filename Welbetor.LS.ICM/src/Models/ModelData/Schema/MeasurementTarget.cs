/*
 * Describes what a protocol measures: up to three file paths (attachment, additional attachment
 * and container) and the environment setting captured with the protocol. Each part is optional.
 * GetElement writes only the parts that are non-null, giving each path its own tag name.
 * SetValuesFromXElement fills only the parts whose child element is present and leaves the rest
 * null. Clone builds a fresh instance and copies each part through its own Clone.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// 測定対象情報
    /// </summary>
    [Serializable]
    public class MeasurementTarget : ICloneable
    {
        // Elemet's Attribute Key.
        public const string Element_Name = "MeasurementTarget";

        /// <summary>
        /// All four fields start null, so a default instance writes an empty MeasurementTarget
        /// element.
        /// </summary>
        private PathData attachmentPath;
		private PathData additionalAttachmentPath;
		private PathData containerPath;
        private EnvironmentSetting environmentSetting;     // プロトコル設定時の環境条件

        /// <summary>
        /// 測定対象のプレートファイルパス。
        /// </summary>
        public PathData AttachmentPath
        {
            get {return attachmentPath;}
            set {attachmentPath = value;}
        }
		/// <summary>
		/// 測定対象の補助プレートファイルパス。
		/// </summary>
		public PathData AdditionalAttachmentPath
		{
            get {return additionalAttachmentPath;}
            set {additionalAttachmentPath = value;}
        }
		/// <summary>
		/// 測定対象の容器ファイルパス。
		/// </summary>
		public PathData ContainerPath
		{
            get { return containerPath; }
            set { containerPath = value; }
		}

		/// <summary>
		/// プロトコル設定時の環境条件
		/// </summary>
		public EnvironmentSetting EnvironmentSetting
		{
            get { return environmentSetting; }
            set { environmentSetting = value; }
		}

        public static MeasurementTarget GetInstance(XElement element)
        {
            MeasurementTarget instance = new MeasurementTarget();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }
        public XElement GetElement()
        {
            XNamespace ns = ICMSchemaUtil.NS;
            XElement element = new XElement(ns + Element_Name);

            if (this.AttachmentPath != null)
                element.Add(this.AttachmentPath.GetElement("AttachmentPath"));
            
            if (this.AdditionalAttachmentPath != null)
                element.Add(this.AdditionalAttachmentPath.GetElement("AdditionalAttachmentPath"));

			if (this.ContainerPath != null)
                element.Add(this.ContainerPath.GetElement("ContainerPath"));

			if (this.EnvironmentSetting != null)
                element.Add(this.EnvironmentSetting.GetElement());

            return element;
        }
        private void SetValuesFromXElement(XElement element, XNamespace ns)
		{
            // A missing element leaves the property untouched rather than cleared. Because
            // GetInstance starts from a new instance, untouched means null.
            XElement attachElement = element.Element(ns + "AttachmentPath");
            if (attachElement != null)
                this.AttachmentPath = PathData.GetInstance(attachElement);

            XElement attachAdditionalElement = element.Element(ns + "AdditionalAttachmentPath");
            if (attachAdditionalElement != null)
                this.AdditionalAttachmentPath = PathData.GetInstance(attachAdditionalElement);

			XElement containerElement = element.Element(ns + "ContainerPath");
			if (containerElement != null)
                this.ContainerPath = PathData.GetInstance(containerElement);

			XElement environmentElement = element.Element(ns + "EnvironmentSetting");
			if (environmentElement != null)
                this.EnvironmentSetting = EnvironmentSetting.GetInstance(environmentElement);
        }

        #region ICloneable メンバ

        public object Clone()
        {
            // The copy is built field by field instead of with MemberwiseClone, so only the four
            // properties set here reach it.
            MeasurementTarget clone = new MeasurementTarget();
            clone.AttachmentPath = this.AttachmentPath == null ? null : this.AttachmentPath.Clone() as PathData;
            clone.AdditionalAttachmentPath = this.AdditionalAttachmentPath == null ? null : this.AdditionalAttachmentPath.Clone() as PathData;
            clone.ContainerPath = this.ContainerPath == null ? null : this.ContainerPath.Clone() as PathData;
            clone.EnvironmentSetting = this.EnvironmentSetting == null ? null : this.EnvironmentSetting.Clone() as EnvironmentSetting;
            return clone;
        }

        #endregion
    }
}
