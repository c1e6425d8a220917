/*
 * Groups an attachment folder path, a container folder path and an environment setting for a
 * sampling target. Each of the three is optional and is stored as a child element in the
 * ICMSchemaUtil.NS namespace, named AttachmentPath, ContainerPath or EnvironmentSetting. A null
 * part is not written, and a missing child leaves its property null. Clone builds a new instance,
 * copying each non-null part through that part's Clone.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable()]
   public class CellSamplingTarget : ICloneable
   {


        public const string Element_Name = "CellSamplingTarget";

        /// <summary>
        /// アタッチメントフォルダ
        /// </summary>
        public PathData AttachmentPath { get; set; }



        /// <summary>
        /// コンテナフォルダ
        /// </summary>
        public PathData ContainerPath { get; set; }

        public EnvironmentSetting EnvironmentSetting { get; set; }


       public static CellSamplingTarget GetInstance(XElement element)
       {
            CellSamplingTarget instance = new CellSamplingTarget();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
           return instance;
       }

       public XElement GetElement()
       {
           XElement element = new XElement(ICMSchemaUtil.NS + Element_Name);
           // PathData takes the element name as an argument, so one type serves both paths. These
           // names must match the lookups in SetValuesFromXElement.
           if (this.AttachmentPath != null)
               element.Add(this.AttachmentPath.GetElement("AttachmentPath"));
           if (this.ContainerPath != null)
               element.Add(this.ContainerPath.GetElement("ContainerPath"));
           if (this.EnvironmentSetting != null)
               element.Add(this.EnvironmentSetting.GetElement());
           return element;
       }


       /// <summary>
       /// The element is not checked for null, so GetInstance needs a real element.
       /// </summary>
       private void SetValuesFromXElement(XElement element, XNamespace ns)
       {
           XElement childElement = element.Element(ns + "AttachmentPath");
           if (childElement != null)
               this.AttachmentPath = PathData.GetInstance(childElement);
           childElement = element.Element(ns + "ContainerPath");
           if (childElement != null)
               this.ContainerPath = PathData.GetInstance(childElement);
           childElement = element.Element(ns + "EnvironmentSetting");
           if (childElement != null)
               this.EnvironmentSetting = EnvironmentSetting.GetInstance(childElement);
       }
       public object Clone()
   {
       // Every property is set here by hand rather than through MemberwiseClone, so any new
       // property must also be added to this list.
       return new CellSamplingTarget()
       {
           AttachmentPath = this.AttachmentPath == null ? null : this.AttachmentPath.Clone() as PathData,
           ContainerPath = this.ContainerPath == null ? null : this.ContainerPath.Clone() as PathData,
           EnvironmentSetting = this.EnvironmentSetting == null ? null : this.EnvironmentSetting.Clone() as EnvironmentSetting
       };
   }
   }
}
