/*
 * Groups a measurement's attachment, additional attachment and container paths and its environment
 * setting, and converts them to and from an XML element named MeasurementTarget. Each of the four
 * parts is optional. It is written only when set and read only when its child element exists.
 * GetInstance always starts from a new instance, so parts missing from the XML stay null. Clone
 * builds a new instance whose parts are independent clones.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    [Serializable]
    public class MeasurementTarget : ICloneable
    {
        public const string Element_Name = "MeasurementTarget";

        PathData attachmentPath;
        public PathData AttachmentPath { get { return attachmentPath; } set { attachmentPath = value; } }
        /// <summary>
        /// Like the other two paths, this is written under its own element name, because
        /// PathData.GetElement is given the name to use.
        /// </summary>
        PathData additionalAttachmentPath;

        public PathData AdditionalAttachmentPath { get { return additionalAttachmentPath; } set { additionalAttachmentPath = value; } }

        PathData containerPath;
        public PathData ContainerPath { get { return containerPath; } set { containerPath = value; } }

        private EnvironmentSetting environmentSetting;
        public EnvironmentSetting EnvironmentSetting { get { return environmentSetting; } set { environmentSetting = value; } }

        #region XMLシリアライズに関する記述
        /// <summary>
        /// XElementから生成
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static MeasurementTarget GetInstance(XElement element)
        {
            MeasurementTarget result = new MeasurementTarget();
            result.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return result;
        }
        /// <summary>
        /// XElement出力
        /// </summary>
        /// <returns></returns>
        public XElement GetElement()
        {
            XElement element =
                new XElement(ICMSchemaUtil.NS + Element_Name);

            // The names passed here must match the names SetValuesFromXElement looks up, or a
            // saved path would not be read back.
            if (AttachmentPath != null)
            {
                element.Add(AttachmentPath.GetElement("AttachmentPath"));
            }

            if (AdditionalAttachmentPath != null)
            {
                element.Add(AdditionalAttachmentPath.GetElement("AdditionalAttachmentPath"));
            }

            if (ContainerPath != null)
            {
                element.Add(ContainerPath.GetElement("ContainerPath"));
            }

            if (EnvironmentSetting != null)
            {
                element.Add(EnvironmentSetting.GetElement());
            }

            return element;
        }
        /// <summary>
        /// XElementから読み込み
        /// </summary>
        /// <param name="element"></param>
        /// <param name="ns"></param>
        private void SetValuesFromXElement(XElement element, XNamespace ns)
        {
            // Element
            XElement attachmentPathElement = element.Element(ns + "AttachmentPath");
            // A missing element leaves the property untouched rather than setting it to null. That
            // only gives null when this method runs on a fresh instance, as in GetInstance.
            if (attachmentPathElement != null)
            {
                AttachmentPath = PathData.GetInstance(attachmentPathElement);
            }

            XElement additionalAttachmentPathElement = element.Element(ns + "AdditionalAttachmentPath");
            if (additionalAttachmentPathElement != null)
            {
                AdditionalAttachmentPath = PathData.GetInstance(additionalAttachmentPathElement);
            }

            XElement containerPathElement = element.Element(ns + "ContainerPath");
            if (containerPathElement != null)
            {
                ContainerPath = PathData.GetInstance(containerPathElement);
            }

            XElement environmentSettingElement = element.Element(ns + "EnvironmentSetting");
            if (environmentSettingElement != null)
            {
                this.EnvironmentSetting = Schema.EnvironmentSetting.GetInstance(environmentSettingElement);
            }
        }
        #endregion 
        #region ICloneableメンバ
        public object Clone()
        {
            // A null part stays null in the copy. Each other part is replaced by its own Clone, so
            // the copy shares no part with the original.
            return new MeasurementTarget()
            {
                AttachmentPath = AttachmentPath == null ? null : AttachmentPath.Clone() as PathData,
                AdditionalAttachmentPath = AdditionalAttachmentPath == null ? null : AdditionalAttachmentPath.Clone() as PathData,
                ContainerPath = ContainerPath == null ? null : ContainerPath.Clone() as PathData,
                EnvironmentSetting = EnvironmentSetting == null ? null : EnvironmentSetting.Clone() as EnvironmentSetting
            };
        }
        #endregion
    }
}
