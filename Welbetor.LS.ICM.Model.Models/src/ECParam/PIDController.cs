/*
 * Holds one PID temperature control channel and converts it to and from an XML element named after
 * the class. CreateInstance reads each setting from an attribute of that element, and GetXElement
 * writes the same attributes back, so a board can round-trip its controllers through XML.
 * TargetTemperature_degree is neither read nor written here, so a controller rebuilt from XML has
 * it at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Model.Models.ECParam {
    public class PIDController {
        public static string ClassName {
            get {
                // Builds a throwaway instance only to read its type name, "PIDController", which
                // is the element name for both reading and writing.
                return new PIDController().GetType().Name;
            }
        }
        //子供要素を集合に変換
        public static List<PIDController> CreateInstances(IEnumerable<XElement> elements, XNamespace ns) {
            // Runs CreateInstance on each element in document order; ToList forces the lazy query,
            // so a malformed element throws here.
            var xE = elements.Select(p => { return CreateInstance(p, ns); });
            if (xE != null)
                return xE.ToList();
            else
                return null;
        }
        //要素を構造体に変換
        public static PIDController CreateInstance(XElement element, XNamespace ns) {

            PIDController obj = new PIDController();
            // These attributes are required: the explicit XAttribute casts throw when one is
            // absent or unparsable, and Enum.Parse needs a name or value of EPIDControlDeviceType.
            obj.DeviceType = (EPIDControlDeviceType)Enum.Parse(typeof(EPIDControlDeviceType), element.Attribute(ns + XMLUtil.GetName(() => obj.DeviceType)).Value);
            obj.Ch = (Int32)element.Attribute(ns + XMLUtil.GetName(() => obj.Ch));
            obj.ControlOn = (Int32)element.Attribute(ns + XMLUtil.GetName(() => obj.ControlOn));
            obj.P = (decimal)element.Attribute(ns + XMLUtil.GetName(() => obj.P));
            obj.I = (decimal)element.Attribute(ns + XMLUtil.GetName(() => obj.I));
            obj.D = (decimal)element.Attribute(ns + XMLUtil.GetName(() => obj.D));
            // The attribute is optional; when it is missing, ReferenceThermometerCh stays 0, which
            // matches GetXElement omitting it at 0.
            XAttribute xReferenceThermometerCh = element.Attribute(ns + "ReferenceThermometerCh");
            if (xReferenceThermometerCh != null)
                obj.ReferenceThermometerCh = (Int32)xReferenceThermometerCh;
            return obj;
        }
        //構造体を要素に変換
        public XElement GetXElement(XNamespace ns) {

            XElement ret = new XElement(ns + ClassName);//空のルートノード生成

            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.DeviceType), this.DeviceType);
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.Ch), this.Ch);
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.ControlOn), this.ControlOn);
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.P), this.P);
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.I), this.I);
            ret.SetAttributeValue(ns + XMLUtil.GetName(() => this.D), this.D);
            if (this.ReferenceThermometerCh != 0)
                ret.SetAttributeValue(ns + "ReferenceThermometerCh", this.ReferenceThermometerCh);
            return ret;//1構造体分の要素を返す
        }

        public EPIDControlDeviceType DeviceType { get; set; }
        public Int32 Ch { get; set; }
        public Int32 ControlOn { get; set; }
        public decimal P { get; set; }
        public decimal I { get; set; }
        public decimal D { get; set; }
        public decimal TargetTemperature_degree { get; set; }
        public Int32 ReferenceThermometerCh { get; set; }
    }
}
